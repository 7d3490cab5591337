namespace QualaRix.SuspensionFrame
{
    partial class PerPixelAlphaForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PerPixelAlphaForm
            // 
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Name = "PerPixelAlphaForm";
            this.ResumeLayout(false);
        }
    }
}
