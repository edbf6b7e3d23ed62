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
            this.web_Browser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // web_Browser
            // 
            this.web_Browser.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.web_Browser, "web_Browser");
            this.web_Browser.CausesValidation = false;
            this.web_Browser.IsWebBrowserContextMenuEnabled = false;
            this.web_Browser.MinimumSize = new System.Drawing.Size(20, 20);
            this.web_Browser.Name = "web_Browser";
            this.web_Browser.ScriptErrorsSuppressed = true;
            // 
            // FrmWebBrowser
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.web_Browser);
            this.MaximizeBox = false;
            this.Name = "FrmWebBrowser";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmWebBrowser_FormClosing);
            this.Load += new System.EventHandler(this.FrmWebBrowser_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.WebBrowser web_Browser;
    }
}
