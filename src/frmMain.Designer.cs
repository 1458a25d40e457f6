namespace TrialFlashPlayer
{
    partial class frmMain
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
            this.flashPlayer = new AxShockwaveFlashObjects.AxShockwaveFlash();
            this.SuspendLayout();
            this.flashPlayer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flashPlayer.Name = "flashPlayer";
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.flashPlayer);
            this.Name = "frmMain";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.ResumeLayout(false);
        }

        private AxShockwaveFlashObjects.AxShockwaveFlash flashPlayer;
    }
}
