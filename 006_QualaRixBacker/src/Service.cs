namespace QualaRix.Backer
{
    using System.ServiceProcess;

    partial class Service
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only release the container on an explicit dispose; from a finalizer its members may
            // already be collected.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            // Runs on both paths so the base service still frees its own resources.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service";
        }
        #endregion
    }
}
