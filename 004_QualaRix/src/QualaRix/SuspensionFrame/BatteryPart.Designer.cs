namespace QualaRix.SuspensionFrame
{
    partial class BatteryPart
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
            this.components = new System.ComponentModel.Container();
            this.frmTopcontextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.HidefrmTop = new System.Windows.Forms.ToolStripMenuItem();
            this.OpenMainForm = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.frmTopcontextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // frmTopcontextMenuStrip
            // 
            this.frmTopcontextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HidefrmTop,
            this.OpenMainForm});
            this.frmTopcontextMenuStrip.Name = "frmTopcontextMenuStrip";
            this.frmTopcontextMenuStrip.Size = new System.Drawing.Size(153, 70);
            // 
            // HidefrmTop
            // 
            this.HidefrmTop.Name = "HidefrmTop";
            this.HidefrmTop.Size = new System.Drawing.Size(152, 22);
            this.HidefrmTop.Text = "隐藏悬浮框";
            this.HidefrmTop.Click += new System.EventHandler(this.HidefrmTop_Click);
            // 
            // OpenMainForm
            // 
            this.OpenMainForm.Name = "OpenMainForm";
            this.OpenMainForm.Size = new System.Drawing.Size(152, 22);
            this.OpenMainForm.Text = "打开主窗体";
            this.OpenMainForm.Click += new System.EventHandler(this.OpenMainForm_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(64, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 12);
            this.label1.TabIndex = 1;
            this.label1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label1_MouseDown);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Location = new System.Drawing.Point(27, 14);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(56, 61);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            // 
            // BatteryPart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ContextMenuStrip = this.frmTopcontextMenuStrip;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.Name = "BatteryPart";
            this.Size = new System.Drawing.Size(183, 93);
            this.frmTopcontextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ContextMenuStrip frmTopcontextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem HidefrmTop;
        private System.Windows.Forms.ToolStripMenuItem OpenMainForm;
        private System.Windows.Forms.Label label1;
    }
}
