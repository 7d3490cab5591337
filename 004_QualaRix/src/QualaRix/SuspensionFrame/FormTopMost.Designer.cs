namespace QualaRix.SuspensionFrame
{
    partial class FormTopMost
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
            // FormTopMost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Name = "FormTopMost";
            this.Text = "FormTopMost";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormTopMost_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormTopMost_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FormTopMost_MouseUp);
            this.ResumeLayout(false);
        }
    }
}
