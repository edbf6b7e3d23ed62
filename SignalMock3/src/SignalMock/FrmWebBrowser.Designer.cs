namespace SignalMock
{
    partial class FrmWebBrowser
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmWebBrowser));
            this.bet_Browser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // bet_Browser
            // 
            this.bet_Browser.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.bet_Browser, "bet_Browser");
            this.bet_Browser.CausesValidation = false;
            this.bet_Browser.IsWebBrowserContextMenuEnabled = false;
            this.bet_Browser.MinimumSize = new System.Drawing.Size(20, 20);
            this.bet_Browser.Name = "bet_Browser";
            this.bet_Browser.ScriptErrorsSuppressed = true;
            // 
            // FrmWebBrowser
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.bet_Browser);
            this.MaximizeBox = false;
            this.Name = "FrmWebBrowser";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmWebBrowser_FormClosing);
            this.Load += new System.EventHandler(this.FrmWebBrowser_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.WebBrowser bet_Browser;
    }
}
