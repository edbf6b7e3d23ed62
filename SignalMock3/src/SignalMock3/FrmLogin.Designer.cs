namespace SignalMock3
{
    partial class FrmLogin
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLogin));
            this.img_SiteImage = new System.Windows.Forms.ImageList(this.components);
            this.lblUserID = new System.Windows.Forms.Label();
            this.lblPwd = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.lblSiteName = new System.Windows.Forms.Label();
            this.lv_SiteList = new System.Windows.Forms.ListView();
            this.logo = new System.Windows.Forms.ColumnHeader();
            this.chkSaveAccount = new MetroFramework.Controls.MetroCheckBox();
            this.radio_Demo = new MetroFramework.Controls.MetroRadioButton();
            this.radio_Real = new MetroFramework.Controls.MetroRadioButton();
            this.btnLogin = new MetroFramework.Controls.MetroButton();
            this.contextMenuTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.stripMenuSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.stripMenuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.stripMenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.notify = new System.Windows.Forms.NotifyIcon(this.components);
            this.lblSplit = new System.Windows.Forms.Label();
            this.chkAutoLogin = new MetroFramework.Controls.MetroCheckBox();
            this.tmrCheckAutoLogin = new System.Windows.Forms.Timer(this.components);
            this.lblLoginProcessing = new System.Windows.Forms.Label();
            this.btnMinimize = new MetroFramework.Controls.MetroButton();
            this.btnClose = new MetroFramework.Controls.MetroButton();
            this.picProcessing = new System.Windows.Forms.PictureBox();
            this.lblVersionChecking = new System.Windows.Forms.Label();
            this.contextMenuTray.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProcessing)).BeginInit();
            this.SuspendLayout();
            // 
            // img_SiteImage
            // 
            this.img_SiteImage.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.img_SiteImage.ImageSize = new System.Drawing.Size(98, 26);
            this.img_SiteImage.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // lblUserID
            // 
            this.lblUserID.AutoSize = true;
            this.lblUserID.BackColor = System.Drawing.Color.Transparent;
            this.lblUserID.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblUserID.Location = new System.Drawing.Point(31, 203);
            this.lblUserID.Name = "lblUserID";
            this.lblUserID.Size = new System.Drawing.Size(64, 12);
            this.lblUserID.TabIndex = 23;
            this.lblUserID.Text = "ユーザーID";
            this.lblUserID.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPwd
            // 
            this.lblPwd.AutoSize = true;
            this.lblPwd.BackColor = System.Drawing.Color.Transparent;
            this.lblPwd.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblPwd.Location = new System.Drawing.Point(39, 231);
            this.lblPwd.Name = "lblPwd";
            this.lblPwd.Size = new System.Drawing.Size(59, 12);
            this.lblPwd.TabIndex = 25;
            this.lblPwd.Text = "パスワード";
            this.lblPwd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtPassword
            // 
            this.txtPassword.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.txtPassword.Location = new System.Drawing.Point(99, 227);
            this.txtPassword.MaxLength = 24;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(109, 20);
            this.txtPassword.TabIndex = 2;
            this.txtPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtPassword_KeyDown);
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(99, 200);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(109, 20);
            this.txtUsername.TabIndex = 1;
            // 
            // lblSiteName
            // 
            this.lblSiteName.AutoSize = true;
            this.lblSiteName.BackColor = System.Drawing.Color.Transparent;
            this.lblSiteName.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblSiteName.Location = new System.Drawing.Point(50, 135);
            this.lblSiteName.Name = "lblSiteName";
            this.lblSiteName.Size = new System.Drawing.Size(43, 12);
            this.lblSiteName.TabIndex = 34;
            this.lblSiteName.Text = "FX会社";
            this.lblSiteName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lv_SiteList
            // 
            this.lv_SiteList.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.lv_SiteList.AllowColumnReorder = true;
            this.lv_SiteList.BackColor = System.Drawing.Color.White;
            this.lv_SiteList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lv_SiteList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.logo});
            this.lv_SiteList.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lv_SiteList.FullRowSelect = true;
            this.lv_SiteList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lv_SiteList.HideSelection = false;
            this.lv_SiteList.LargeImageList = this.img_SiteImage;
            this.lv_SiteList.Location = new System.Drawing.Point(99, 94);
            this.lv_SiteList.MultiSelect = false;
            this.lv_SiteList.Name = "lv_SiteList";
            this.lv_SiteList.Scrollable = false;
            this.lv_SiteList.Size = new System.Drawing.Size(109, 96);
            this.lv_SiteList.TabIndex = 0;
            this.lv_SiteList.TileSize = new System.Drawing.Size(108, 30);
            this.lv_SiteList.UseCompatibleStateImageBehavior = false;
            this.lv_SiteList.View = System.Windows.Forms.View.Tile;
            this.lv_SiteList.Click += new System.EventHandler(this.lv_SiteList_Click);
            // 
            // logo
            // 
            this.logo.Text = "site_logo";
            // 
            // chkSaveAccount
            // 
            this.chkSaveAccount.AutoSize = true;
            this.chkSaveAccount.BackColor = System.Drawing.Color.Transparent;
            this.chkSaveAccount.Location = new System.Drawing.Point(85, 296);
            this.chkSaveAccount.Name = "chkSaveAccount";
            this.chkSaveAccount.Size = new System.Drawing.Size(126, 14);
            this.chkSaveAccount.Style = MetroFramework.MetroColorStyle.Black;
            this.chkSaveAccount.TabIndex = 5;
            this.chkSaveAccount.Text = "ID、パスワードの保存";
            this.chkSaveAccount.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.chkSaveAccount.UseCustomBackColor = true;
            this.chkSaveAccount.UseCustomForeColor = true;
            this.chkSaveAccount.UseSelectable = true;
            this.chkSaveAccount.UseStyleColors = true;
            // 
            // radio_Demo
            // 
            this.radio_Demo.AutoSize = true;
            this.radio_Demo.BackColor = System.Drawing.Color.Transparent;
            this.radio_Demo.FontSize = MetroFramework.MetroCheckBoxSize.Medium;
            this.radio_Demo.Location = new System.Drawing.Point(86, 265);
            this.radio_Demo.Name = "radio_Demo";
            this.radio_Demo.Size = new System.Drawing.Size(46, 17);
            this.radio_Demo.Style = MetroFramework.MetroColorStyle.Black;
            this.radio_Demo.TabIndex = 3;
            this.radio_Demo.Text = "デモ";
            this.radio_Demo.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.radio_Demo.UseCustomBackColor = true;
            this.radio_Demo.UseCustomForeColor = true;
            this.radio_Demo.UseSelectable = true;
            this.radio_Demo.UseStyleColors = true;
            // 
            // radio_Real
            // 
            this.radio_Real.AutoSize = true;
            this.radio_Real.BackColor = System.Drawing.Color.Transparent;
            this.radio_Real.Enabled = false;
            this.radio_Real.FontSize = MetroFramework.MetroCheckBoxSize.Medium;
            this.radio_Real.ForeColor = System.Drawing.SystemColors.InactiveCaption;
            this.radio_Real.Location = new System.Drawing.Point(165, 265);
            this.radio_Real.Name = "radio_Real";
            this.radio_Real.Size = new System.Drawing.Size(54, 17);
            this.radio_Real.Style = MetroFramework.MetroColorStyle.Black;
            this.radio_Real.TabIndex = 4;
            this.radio_Real.Text = "リアル";
            this.radio_Real.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.radio_Real.UseCustomBackColor = true;
            this.radio_Real.UseCustomForeColor = true;
            this.radio_Real.UseSelectable = true;
            this.radio_Real.UseStyleColors = true;
            // 
            // btnLogin
            // 
            this.btnLogin.BackColor = System.Drawing.Color.Transparent;
            this.btnLogin.BackgroundImage = global::SignalMock3.Properties.Resources.button_login_default;
            this.btnLogin.BackImageDefault = global::SignalMock3.Properties.Resources.button_login_default;
            this.btnLogin.BackImageDown = global::SignalMock3.Properties.Resources.button_login_down;
            this.btnLogin.BackImageOver = global::SignalMock3.Properties.Resources.button_login_over;
            this.btnLogin.FontSize = MetroFramework.MetroButtonSize.Medium;
            this.btnLogin.FontWeight = MetroFramework.MetroButtonWeight.Light;
            this.btnLogin.Location = new System.Drawing.Point(101, 355);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(100, 29);
            this.btnLogin.Style = MetroFramework.MetroColorStyle.Silver;
            this.btnLogin.TabIndex = 6;
            this.btnLogin.Text = "ログイン";
            this.btnLogin.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.btnLogin.UseSelectable = true;
            this.btnLogin.UseStyleColors = true;
            this.btnLogin.Visible = false;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // contextMenuTray
            // 
            this.contextMenuTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stripMenuSetting,
            this.stripMenuAbout,
            this.toolStripSeparator1,
            this.stripMenuExit});
            this.contextMenuTray.Name = "contextMenuStrip1";
            this.contextMenuTray.Size = new System.Drawing.Size(166, 76);
            // 
            // stripMenuSetting
            // 
            this.stripMenuSetting.Name = "stripMenuSetting";
            this.stripMenuSetting.Size = new System.Drawing.Size(165, 22);
            this.stripMenuSetting.Text = "設定";
            this.stripMenuSetting.Click += new System.EventHandler(this.stripMenuSetting_Click);
            // 
            // stripMenuAbout
            // 
            this.stripMenuAbout.Name = "stripMenuAbout";
            this.stripMenuAbout.Size = new System.Drawing.Size(165, 22);
            this.stripMenuAbout.Text = "FxAgentについて";
            this.stripMenuAbout.Click += new System.EventHandler(this.stripMenuAbout_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(162, 6);
            // 
            // stripMenuExit
            // 
            this.stripMenuExit.Name = "stripMenuExit";
            this.stripMenuExit.Size = new System.Drawing.Size(165, 22);
            this.stripMenuExit.Text = "終了";
            this.stripMenuExit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.stripMenuExit.Click += new System.EventHandler(this.stripMenuExit_Click);
            // 
            // notify
            // 
            this.notify.ContextMenuStrip = this.contextMenuTray;
            this.notify.Icon = ((System.Drawing.Icon)(resources.GetObject("notify.Icon")));
            this.notify.Text = "FxAgent";
            this.notify.Visible = true;
            this.notify.DoubleClick += new System.EventHandler(this.notify_DoubleClick);
            // 
            // lblSplit
            // 
            this.lblSplit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblSplit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblSplit.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.lblSplit.Location = new System.Drawing.Point(37, 287);
            this.lblSplit.Name = "lblSplit";
            this.lblSplit.Size = new System.Drawing.Size(218, 1);
            this.lblSplit.TabIndex = 45;
            // 
            // chkAutoLogin
            // 
            this.chkAutoLogin.AutoSize = true;
            this.chkAutoLogin.BackColor = System.Drawing.Color.Transparent;
            this.chkAutoLogin.Location = new System.Drawing.Point(85, 320);
            this.chkAutoLogin.Name = "chkAutoLogin";
            this.chkAutoLogin.Size = new System.Drawing.Size(83, 14);
            this.chkAutoLogin.Style = MetroFramework.MetroColorStyle.Black;
            this.chkAutoLogin.TabIndex = 5;
            this.chkAutoLogin.Text = "自動ログイン";
            this.chkAutoLogin.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.chkAutoLogin.UseCustomBackColor = true;
            this.chkAutoLogin.UseCustomForeColor = true;
            this.chkAutoLogin.UseSelectable = true;
            this.chkAutoLogin.UseStyleColors = true;
            // 
            // tmrCheckAutoLogin
            // 
            this.tmrCheckAutoLogin.Interval = 500;
            this.tmrCheckAutoLogin.Tick += new System.EventHandler(this.tmrCheckAutoLogin_Tick);
            // 
            // lblLoginProcessing
            // 
            this.lblLoginProcessing.AutoSize = true;
            this.lblLoginProcessing.BackColor = System.Drawing.Color.Transparent;
            this.lblLoginProcessing.Font = new System.Drawing.Font("Meiryo UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblLoginProcessing.Location = new System.Drawing.Point(110, 358);
            this.lblLoginProcessing.Name = "lblLoginProcessing";
            this.lblLoginProcessing.Size = new System.Drawing.Size(72, 17);
            this.lblLoginProcessing.TabIndex = 25;
            this.lblLoginProcessing.Text = "ログイン中…";
            this.lblLoginProcessing.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblLoginProcessing.Visible = false;
            // 
            // btnMinimize
            // 
            this.btnMinimize.BackColor = System.Drawing.Color.Transparent;
            this.btnMinimize.BackgroundImage = global::SignalMock3.Properties.Resources.order_minimize_default;
            this.btnMinimize.BackImageDefault = global::SignalMock3.Properties.Resources.order_minimize_default;
            this.btnMinimize.BackImageDown = global::SignalMock3.Properties.Resources.order_minimize_down;
            this.btnMinimize.BackImageOver = global::SignalMock3.Properties.Resources.order_minimize_over;
            this.btnMinimize.Location = new System.Drawing.Point(242, 5);
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.Size = new System.Drawing.Size(21, 20);
            this.btnMinimize.TabIndex = 51;
            this.btnMinimize.TabStop = false;
            this.btnMinimize.UseSelectable = true;
            this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.BackgroundImage = global::SignalMock3.Properties.Resources.order_close_default;
            this.btnClose.BackImageDefault = global::SignalMock3.Properties.Resources.order_close_default;
            this.btnClose.BackImageDown = global::SignalMock3.Properties.Resources.order_close_down;
            this.btnClose.BackImageOver = global::SignalMock3.Properties.Resources.order_close_over;
            this.btnClose.Location = new System.Drawing.Point(263, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(21, 20);
            this.btnClose.TabIndex = 50;
            this.btnClose.TabStop = false;
            this.btnClose.UseSelectable = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // picProcessing
            // 
            this.picProcessing.BackColor = System.Drawing.Color.Transparent;
            this.picProcessing.Image = global::SignalMock3.Properties.Resources.Spinner;
            this.picProcessing.Location = new System.Drawing.Point(126, 302);
            this.picProcessing.Name = "picProcessing";
            this.picProcessing.Size = new System.Drawing.Size(42, 42);
            this.picProcessing.TabIndex = 52;
            this.picProcessing.TabStop = false;
            this.picProcessing.Visible = false;
            // 
            // lblVersionChecking
            // 
            this.lblVersionChecking.AutoSize = true;
            this.lblVersionChecking.BackColor = System.Drawing.Color.Transparent;
            this.lblVersionChecking.Font = new System.Drawing.Font("Meiryo UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblVersionChecking.Location = new System.Drawing.Point(76, 358);
            this.lblVersionChecking.Name = "lblVersionChecking";
            this.lblVersionChecking.Size = new System.Drawing.Size(154, 17);
            this.lblVersionChecking.TabIndex = 25;
            this.lblVersionChecking.Text = "新しいバージョンの確認中…";
            this.lblVersionChecking.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FrmLogin
            // 
            this.ApplyImageInvert = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::SignalMock3.Properties.Resources.background_login;
            this.ClientSize = new System.Drawing.Size(292, 420);
            this.ControlBox = false;
            this.Controls.Add(this.btnMinimize);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblLoginProcessing);
            this.Controls.Add(this.lblVersionChecking);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.lblSplit);
            this.Controls.Add(this.radio_Real);
            this.Controls.Add(this.picProcessing);
            this.Controls.Add(this.lv_SiteList);
            this.Controls.Add(this.txtUsername);
            this.Controls.Add(this.lblSiteName);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPwd);
            this.Controls.Add(this.lblUserID);
            this.Controls.Add(this.radio_Demo);
            this.Controls.Add(this.chkAutoLogin);
            this.Controls.Add(this.chkSaveAccount);
            this.DisplayHeader = false;
            this.GradientBackground = true;
            this.GradientFirst = System.Drawing.Color.White;
            this.GradientSecond = System.Drawing.Color.Silver;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLogin";
            this.Padding = new System.Windows.Forms.Padding(20, 30, 20, 20);
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.AeroShadow;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultLocation;
            this.Style = MetroFramework.MetroColorStyle.Green;
            this.Text = "Fx Agent";
            this.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.TransparencyKey = System.Drawing.Color.ForestGreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmLogin_FormClosing);
            this.Load += new System.EventHandler(this.FrmLogin_Load);
            this.Shown += new System.EventHandler(this.FrmLogin_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmLogin_KeyDown);
            this.contextMenuTray.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picProcessing)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ImageList img_SiteImage;
        private System.Windows.Forms.Label lblUserID;
        private System.Windows.Forms.Label lblPwd;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.Label lblSiteName;
        private System.Windows.Forms.ListView lv_SiteList;
        private MetroFramework.Controls.MetroCheckBox chkSaveAccount;
        private MetroFramework.Controls.MetroRadioButton radio_Demo;
        private MetroFramework.Controls.MetroRadioButton radio_Real;
        private MetroFramework.Controls.MetroButton btnLogin;
        private System.Windows.Forms.ContextMenuStrip contextMenuTray;
        private System.Windows.Forms.ToolStripMenuItem stripMenuExit;
        private System.Windows.Forms.NotifyIcon notify;
        private System.Windows.Forms.ToolStripMenuItem stripMenuSetting;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.Label lblSplit;
        private System.Windows.Forms.ToolStripMenuItem stripMenuAbout;
        private MetroFramework.Controls.MetroButton btnMinimize2;
        private MetroFramework.Controls.MetroCheckBox chkAutoLogin;
        private System.Windows.Forms.Timer tmrCheckAutoLogin;
        private System.Windows.Forms.Label lblLoginProcessing;
        private System.Windows.Forms.ColumnHeader logo;
        private MetroFramework.Controls.MetroButton btnMinimize;
        private MetroFramework.Controls.MetroButton btnClose;
        private System.Windows.Forms.PictureBox picProcessing;
        private System.Windows.Forms.Label lblVersionChecking;
    }
}
