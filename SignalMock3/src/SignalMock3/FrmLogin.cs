/*
 * Runs the login window. Loading fills the site list and restores saved choices and credentials
 * from an ini file under the user's application data folder, then starts a background version
 * check that reveals the login button or closes the form. A login click persists the choices,
 * builds a SpeedOrder, opens a browser form and runs the site login synchronously on the UI
 * thread; success hides this form behind the order dialog. Open browser forms are tracked in
 * m_lstWebForms, which decides whether closing hides the form or asks to end the application, and
 * where new order dialogs are placed.
 */
using MetroFramework.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CFxSite;
using Ini;
using SignalMock;

using System.Linq;


namespace SignalMock3
{
    public partial class FrmLogin : MetroForm
    {
        const string VERSIONURL = "http://203.0.113.10/wordpress/fxagentcheck.php";
        //Save to ini file
        private string getIniPath()
        {
            string Path = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            Path += "\\FxAgent";

            try
            {
                //保存要ini文件目录如果没有就创建一个
                if (!Directory.Exists(Path))
                {
                    Directory.CreateDirectory(Path);
                }
            }
            catch (Exception e)
            {
                //当操作系统不允许在windows下的应用程序写目录时，写到当前目录
                Path = Application.StartupPath;
            }

            return (Path + "\\setting.ini");
        }

        /// <summary>
        /// Encrypts with the Windows data protection API for the current user, so only the same
        /// Windows account can read the value back; Base64 makes the bytes storable as ini text.
        /// </summary>
        private static string protectPassword(string strPassword)
        {
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(strPassword), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        private static string unprotectPassword(string strStored)
        {
            // An empty or null value never reaches the decryption step and goes straight to
            // CGlobal.Base64Decode.
            if (string.IsNullOrEmpty(strStored))
            {
                return CGlobal.Base64Decode(strStored);
            }
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(strStored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (CryptographicException)
            {
                // A value that is valid Base64 but was not produced by protectPassword for this
                // user lands here and is handed to CGlobal.Base64Decode instead.
                return CGlobal.Base64Decode(strStored);
            }
            catch (FormatException)
            {
                // Text that is not Base64 at all also falls back to CGlobal.Base64Decode.
                return CGlobal.Base64Decode(strStored);
            }
        }
        /// <summary>
        /// True for the demo account type, false for real; it also picks the ini section suffix for
        /// stored credentials.
        /// </summary>
        public bool bDemo = true;

        // List webbrowser form for Add/Remove
        public List<FrmWebBrowser> m_lstWebForms = new List<FrmWebBrowser>();
        public FrmLogin(bool bLogOut = false)
        {
            InitializeComponent();
            bDemo = true;

            loadSetting();
        }
        
        /// <summary>
        /// In non-modal mode the box is shown and OK is returned at once, so callers must not act
        /// on the answer.
        /// </summary>
        public DialogResult showMessageBox(string sText, string sTitle, bool bModal = true, System.Windows.Forms.MessageBoxButtons DlgButtons = System.Windows.Forms.MessageBoxButtons.OK)
        {
            FrmMsgBox msgBoxForm = new FrmMsgBox(sText, sTitle, DlgButtons);
            msgBoxForm.TopMost = true;
            if (bModal)
            {
                return msgBoxForm.ShowDialog(this);
            }
            else
            {
                msgBoxForm.Show(this);
                return DialogResult.OK;
            }
        }
        private void btnLogin_Click(object sender, EventArgs e)
        {
            if (lv_SiteList.SelectedItems.Count == 0)
            {
                showMessageBox("ログインしたいFXサイトを選択してください。", "警告");
                return;
            }

            // A site counts as logged in when an open browser's site name contains the selected
            // item's text, so one session per site name regardless of user or demo/real.
            for (int i = 0; i < m_lstWebForms.Count; i++)
            {
                SiteInfo siteinfo = m_lstWebForms[i].m_siteInfo;
                ListViewItem item = lv_SiteList.SelectedItems[0];
                if (siteinfo.site_name.Contains(item.Text))
                {
                    showMessageBox("このFXサイトには既にログインされています。", "警告");
                    return;
                }
            }

            if (!validateValues())
            {
                return;                
            }

            // Choices are written before the login attempt, so they persist even when the login
            // then fails.
            IniFile ini = new IniFile(getIniPath());
            ini.IniWriteValue("app_login_user", "site_name", lv_SiteList.SelectedItems[0].SubItems[0].Text);
            ini.IniWriteValue("app_login_user", "save_account", chkSaveAccount.Checked.ToString());
            ini.IniWriteValue("app_login_user", "auto_login", chkAutoLogin.Checked.ToString());
            ini.IniWriteValue("app_login_user", "demo_real", bDemo.ToString());

            // Credentials live in a section named by the site plus the demo or real id, keeping
            // the two account types apart for one site.
            string strSection = lv_SiteList.SelectedItems[0].SubItems[0].Text + (bDemo?Constant.DEMO_ID:Constant.REAL_ID);
            if (chkSaveAccount.Checked)
            {
                ini.IniWriteValue(strSection, "user_id", txtUsername.Text);
                ini.IniWriteValue(strSection, "user_pwd", protectPassword(txtPassword.Text));
            }
            else
            {
                // Unchecking the save option blanks any credentials saved earlier for this site
                // and account type.
                ini.IniWriteValue(strSection, "user_id", "");
                ini.IniWriteValue(strSection, "user_pwd", "");
            }

            // The SpeedOrder must exist before Login_Site, which configures it and links the
            // browser form to it.
            speedOrder = new SpeedOrder(this);
            setLoadingForm(true);

            // Runs synchronously, so the loading controls set just above stay in place until the
            // site answers.
            LOGIN_RESULT result = Login_Site();

            if (result != LOGIN_RESULT.LOGIN_RESULT_SUCCESS)
            {
                // The title stays empty for every failure message.
                string strTitle = "";
                string strMsg = "サイトにログインすることができません。";
                switch (result)
                {
                    case CFxSite.LOGIN_RESULT.LOGIN_RESULT_UNSUPPORTED:
                        strMsg = "ご選択のＦＸサイトはサポートしていません。";
                        break;
                    case CFxSite.LOGIN_RESULT.LOGIN_RESULT_INCORRECT_LOGIN_INFO:
                        strMsg = "ユーザーIDまたはパスワードが正しくありません。";
                        break;
                    case CFxSite.LOGIN_RESULT.LOGIN_RESULT_REPLY_INDEFINITE:
                        strMsg = "不定な応答を受け取りました。";
                        break;
                    case CFxSite.LOGIN_RESULT.LOGIN_RESULT_NO_REPLY:
                        strMsg = "サイトから応答がありません。";
                        break;
                    case CFxSite.LOGIN_RESULT.LOGIN_RESULT_MAINTAINED:
                        strMsg = "メンテナンス中です。";
                        break;
                    case CFxSite.LOGIN_RESULT.LOGIN_RESULT_OTHERWINDOW:
                        strMsg = "別画面でログイン中のためご利用いただけません。";
                        break;
                    case CFxSite.LOGIN_RESULT.LOGIN_RESULT_CAN_NOT_LOGIN:
                        strMsg = "この口座ではログインすることは出来ません。";
                        break;
                    default:
                        break;
                }
                // Login_Site added its browser form to the end of the list, so closing the last
                // form undoes that failed attempt. An unsupported site added none and was already
                // told by Login_Site.
                if (result != LOGIN_RESULT.LOGIN_RESULT_UNSUPPORTED)
                {
                    showMessageBox(strMsg, strTitle);
                    removeLastWebForm();
                }

                // Restores the login controls so the user can retry.
                setLoadingForm(false);
                this.Show();

                return;
            }
            // Only reached on success; the name and site are stored on the order dialog and logged
            // before it is shown.
            speedOrder.strUsername = txtUsername.Text;
            speedOrder.strSitename = lv_SiteList.SelectedItems[0].SubItems[0].Text;
            speedOrder.mLogger.writeLog(SITE_LOG_KIND.SITE_LOG_KIND_LOGIN,false, speedOrder.strSitename + ":" + speedOrder.strUsername);
            ShowSpeedOrderDlg();
        }
        private SpeedOrder speedOrder;

        /// <summary>
        /// Swaps the option checkboxes and login button for the spinner and "processing" label, and
        /// back.
        /// </summary>
        private void setLoadingForm(bool bLoading)
        {
            chkSaveAccount.Visible = !bLoading;
            chkAutoLogin.Visible = !bLoading;
            btnLogin.Visible = !bLoading;
            picProcessing.Visible = bLoading;
            lblLoginProcessing.Visible = bLoading;
        }

        private LOGIN_RESULT Login_Site()
        {

            //Check if this site name is valid or not
            if (!speedOrder.SetSiteName(lv_SiteList.SelectedItems[0].SubItems[0].Text, txtUsername.Text, txtPassword.Text, bDemo))
            {
                showMessageBox("ご選択のＦＸサイトはサポートしていません。", "お知らせ");
                return LOGIN_RESULT.LOGIN_RESULT_UNSUPPORTED;
            }

            //Show webbrowser
            FrmWebBrowser frmWebBrowser = new FrmWebBrowser();
            frmWebBrowser.bLogOut = false;
            // The browser is shown and then hidden when the global setting is 0, so it exists as
            // an open form either way.
            frmWebBrowser.Show();
            if (CGlobalVar.m_nShowBrowser == 0)
            {
                frmWebBrowser.Visible = false;
            }
            // Added before SiteLogin runs, so a failed login can undo it through
            // removeLastWebForm.
            addWebForm(frmWebBrowser);

            //login form when speed order dialog is login mode
            speedOrder.m_linkedwebForm = frmWebBrowser;

            return speedOrder.SiteLogin();
        }

        public void addWebForm(FrmWebBrowser frmWeb)
        {
            // Adding the same form twice is ignored.
            if (!m_lstWebForms.Contains(frmWeb))
            {
                m_lstWebForms.Add(frmWeb);
            }
        }

        public void removeWebForm(FrmWebBrowser frmWeb)
        {
            m_lstWebForms.Remove(frmWeb);
        }

        public void removeLastWebForm()
        {
            int count = m_lstWebForms.Count;
            // An empty list is left alone.
            if (count == 0)
            {
                return;
            }
            // Takes the newest entry, which is the browser from the most recent login attempt.
            FrmWebBrowser frmWeb = m_lstWebForms[count - 1];
            removeWebForm(frmWeb);
            // Removed from the list before closing, so list-based logic no longer sees it.
            frmWeb.Close();
        }

        private bool validateValues()
        {
            // Repeats the selection check from btnLogin_Click; user id and password are rejected
            // when empty or only whitespace.
            if (lv_SiteList.SelectedItems.Count <= 0)
            {
                showMessageBox("FX会社を選択してください。", "警告");
                return false;
            }

            if (txtUsername.Text.Trim() == "")
            {
                showMessageBox("ユーザーIDを入力してください。", "警告");
                return false;
            }

            if (txtPassword.Text.Trim() == "")
            {
                showMessageBox("パスワードを入力してください。", "警告");
                return false;
            }

            return true;
        }

        private void ShowSpeedOrderDlg()
        {
            if (speedOrder != null)
            {
                speedOrder.Show();
            }

            // Hides the login window once the order dialog is up; resetting the loading state
            // means it is ready if shown again later.
            this.Hide();

            setLoadingForm(false);

        }
        /// <summary>
        /// Logo Image List initialize
        /// </summary>
        private void InitLogoImageList()
        {

            Image logoimage = Properties.Resources.calnonex;
            img_SiteImage.Images.Add("calnonex", logoimage);
            logoimage = Properties.Resources.SbiFx;
            img_SiteImage.Images.Add("sbifx", logoimage);
            logoimage = Properties.Resources.Yjfx;
            img_SiteImage.Images.Add("yjfx", logoimage);
        
        }

        /// <summary>
        /// Login Form Loaded Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmLogin_Load(object sender, EventArgs e)
        {
            // Fixing MaximumSize to the current size stops the window from being enlarged.
            this.MaximumSize = this.Size;
            btnMinimize.FlatAppearance.BorderSize = 0;
            btnClose.FlatAppearance.BorderSize = 0;

            InitLogoImageList();

            SiteInfo cursiteInfo = null;
            string[] rowitem = null;

            // Places the window at the bottom-right corner of the primary screen's working area.
            int x = Screen.PrimaryScreen.WorkingArea.Width - this.Width ;
            int y = Screen.PrimaryScreen.WorkingArea.Height - this.Height;
            this.SetDesktopLocation(x, y);

            string strsite = "";
            for (int i = 0; i < SiteList.items.Count; i++)
            {
                cursiteInfo = (SiteInfo)SiteList.items[i];
                strsite = cursiteInfo.site_name;
                rowitem = new string[1] { strsite};
                ListViewItem lvitem = new ListViewItem(rowitem);
                lvitem.Name = strsite;
                // The logo is looked up by the lower-cased site name, so a site without a matching
                // key shows no image.
                lvitem.ImageKey = strsite.ToLower();

                // Find searches by item Name, which is set to the site name, so a repeated name in
                // SiteList is added only once.
                if (lv_SiteList.Items.Find(strsite, true) == null || lv_SiteList.Items.Find(strsite, true).Length <= 0)
                {
                    lv_SiteList.Items.Add(lvitem);
                    rowitem = null;
                }
            }

            //Load account info, if it was saved

            IniFile ini = new IniFile(getIniPath());
            bool bSaveAccount = false;
            bool bAutoLogin = false;
            // Demo is the default; a saved value only takes effect through the radio buttons when
            // the account was saved.
            radio_Demo.Checked = true;
            bDemo = true;
            lv_SiteList.Columns[0].TextAlign = HorizontalAlignment.Center;

            string strLoginUser = ini.IniReadValue("app_login_user", "site_name");
            if (strLoginUser == null || strLoginUser == "")
            {
                bDemo = true;
                bSaveAccount = false;
                bAutoLogin = false;
            }
            else
            {
                // bool.Parse throws on anything other than true or false text, so a site_name
                // entry expects a readable demo_real entry beside it.
                bDemo = bool.Parse(ini.IniReadValue("app_login_user", "demo_real"));

                //Saved user setting

                string strSvAccnt = ini.IniReadValue("app_login_user", "save_account");
                // Empty entries leave the defaults of false in place.
                if (strSvAccnt != "")
                {
                    bSaveAccount = bool.Parse(strSvAccnt);
                }
                string strAutoLogin = ini.IniReadValue("app_login_user", "auto_login");
                if (strAutoLogin != "")
                {
                    bAutoLogin = bool.Parse(strAutoLogin);
                }
            }

            if (bSaveAccount)
            {
                chkSaveAccount.Checked = true;//saved user

                // Uses the same site plus demo/real id section layout that btnLogin_Click writes.
                string strSection = strLoginUser + (bDemo ? Constant.DEMO_ID : Constant.REAL_ID);
                string strName = ini.IniReadValue(strSection, "user_id");
                string strPassword = unprotectPassword(ini.IniReadValue(strSection, "user_pwd"));

                
                // Selects the saved site in the list by exact text match; if none matches, nothing
                // is selected.
                for (int i = 0; i < lv_SiteList.Items.Count; i++)
                {
                    if (lv_SiteList.Items[i].SubItems[0].Text == strLoginUser)
                    {
                        lv_SiteList.Items[i].Selected = true;
                        break;
                    }
                }

                txtUsername.Text = strName;
                txtPassword.Text = strPassword;

                if (bDemo)
                {
                    radio_Demo.Checked = bDemo;
                }
                else
                {
                    radio_Real.Checked = !bDemo;
                }

                if (bAutoLogin)
                {
                    chkAutoLogin.Checked = true;
                }
                else
                {
                    chkAutoLogin.Checked = false;
                }
            }

            // Started last so the settings above are in place; the login button stays hidden until
            // this thread finishes.
            m_versionThread = new Thread(CheckVersionThread);
            m_versionThread.Start();

        }
        /// <summary>
        /// Set by the background check and read on the UI thread; when true, closing skips the exit
        /// confirmation.
        /// </summary>
        public bool m_bOldVersion = false;
        private Thread m_versionThread;
        /// <summary>
        /// Check version of this soft
        /// </summary>
        private void CheckVersionThread()
        {
            // Runs on the background thread, so the network wait does not block the window.
            CheckUpdateVersion();
            if (this.InvokeRequired)
            {
                // UI changes are marshalled to the form's thread; an outdated version shows a
                // notice and closes the form instead of revealing login.
                this.Invoke(new MethodInvoker(delegate
                {
                    if (m_bOldVersion)
                    {
                        showMessageBox("新しいバージョンがリリースされています。", "お知らせ");
                        this.Close();
                        return;
                    }
                    lblVersionChecking.Visible = false;
                    btnLogin.Visible = true;
                }));
                return;
            }
            else
            {
                // Same handling for a call that is already on the UI thread.
                if (m_bOldVersion)
                {
                    showMessageBox("新しいバージョンがリリースされています。", "お知らせ");
                    this.Close();
                    return;
                }
                lblVersionChecking.Visible = false;
                btnLogin.Visible = true;
            }

        }
        private bool CheckUpdateVersion()
        {
            string strVersion = "";
            try
            {
                // An ini entry VERSIONURL under the setting section overrides the built-in
                // address; an empty entry uses the constant.
                string strUrl = new IniFile(getIniPath()).IniReadValue("setting", "VERSIONURL");
                using (var myWebClient = new MyWebClient(10000))
                using (Stream stream = myWebClient.OpenRead(strUrl == "" ? VERSIONURL : strUrl))
                using (StreamReader sr = new StreamReader(stream))
                {
                    // The whole response body is taken as the latest version string.
                    strVersion = sr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                // Any failure, such as no network, leaves m_bOldVersion false, so login is still
                // enabled.
                return false;
            }

            string strCurVersion = Application.ProductVersion;
            if (string.Compare(strCurVersion, strVersion) < 0)
            {
                m_bOldVersion = true;

                return true;
            }
            return false;
        }

        private void tmrCheckAutoLogin_Tick(object sender, EventArgs e)
        {
            // The timer ticks until the version check has revealed the login button, then it is
            // stopped first so a slow login does not trigger another click.
            if (!btnLogin.Visible)
            {
                return;
            }
            tmrCheckAutoLogin.Stop();
            if (txtUsername.Text != "" && txtPassword.Text != "")
            {
                btnLogin.PerformClick();
            }
        }

        private void FrmLogin_Shown(object sender, EventArgs e)
        {
            // Auto login only starts when both saved fields were filled on load; the 500 ms timer
            // then waits for the version check.
            if (chkAutoLogin.Checked && txtUsername.Text != "" && txtPassword.Text != "")
            {
                // start auto login if checked
                tmrCheckAutoLogin.Start();
            }
        }
        /// <summary>
        /// Picks where a new order dialog should appear so it covers others as little as possible.
        /// </summary>
        public Point getOrderDlgPosition(SpeedOrder loadingOrderDlg)
        {
            Point resultPt = new Point();
            // Default is the bottom-right corner of the primary working area, sized by the new
            // dialog; it is returned when no other order dialog is open.
            resultPt.X = Screen.PrimaryScreen.WorkingArea.Width - loadingOrderDlg.Width;
            resultPt.Y = Screen.PrimaryScreen.WorkingArea.Height - loadingOrderDlg.Height;

            List<Rectangle> lstRect = new List<Rectangle>();

            foreach (FrmWebBrowser frmWeb in m_lstWebForms)
            {
                List<SpeedOrder> lstOrder = frmWeb.getOrderDlgList();
                foreach (SpeedOrder dlg in lstOrder)
                {
                    if (dlg != loadingOrderDlg)
                    {
                        Rectangle rect = new Rectangle(dlg.Left, dlg.Top, dlg.Width, dlg.Height);
                        lstRect.Add(rect);
                    }
                }
            }
            if (lstRect.Count == 0)
            {
                return resultPt;
            }

            List<Rectangle> lstPosition = new List<Rectangle>();

            int width = Screen.PrimaryScreen.WorkingArea.Width;
            int height = Screen.PrimaryScreen.WorkingArea.Height;

            // The grid uses the size of the first other dialog found, assuming the dialogs share a
            // size.
            int accentRectWidth = lstRect[0].Width;
            int accentRectHeight = lstRect[0].Height;

            // Cells run right to left and bottom to top; with a 1920x1040 area and 300x200 dialogs
            // that is 5 rows of 6 cells, the first at (1620, 840).
            for (int i = 0; i < height / accentRectHeight; i++)
            {
                for (int j = 0; j < width / accentRectWidth; j++)
                {
                    Rectangle pRect = new Rectangle(width - (j + 1) * accentRectWidth, height - (i + 1) * accentRectHeight, accentRectWidth, accentRectHeight);
                    lstPosition.Add(pRect);
                }
            }

            List<int> nItersectCount = new List<int>();

            for (int i = 0; i < lstPosition.Count; i++)
            {
                nItersectCount.Add(0);
                foreach (Rectangle rect in lstRect)
                {
                    Rectangle rIntersect = Rectangle.Intersect(lstPosition[i], rect);

                    // An open dialog counts against a cell only when their overlap is more than 50
                    // pixels in both width and height.
                    if (rIntersect.Width > 50 && rIntersect.Height > 50)
                    {
                        nItersectCount[i]++;
                    }
                }
            }

            int minCountValue = nItersectCount[0], minIndex = 0;

            // The strict less-than keeps the first minimum, so on a tie the cell nearest the
            // bottom-right corner wins.
            for (int i = 1; i < nItersectCount.Count; i++)
            {
                if (nItersectCount[i] < minCountValue)
                {
                    minCountValue = nItersectCount[i];
                    minIndex = i;
                }
            }
            resultPt.X = lstPosition[minIndex].X;
            resultPt.Y = lstPosition[minIndex].Y;
            return resultPt;
        }

        #region Radio Check Button For Demo/Real
        private void radio_Real_CheckedChanged(object sender, EventArgs e)
        {
            bDemo = false;
        }

        private void radio_Demo_CheckedChanged(object sender, EventArgs e)
        {
            bDemo = true;
        }
        #endregion

        /// <summary>
        /// The login window comes back only when the last browser form has logged out.
        /// </summary>
        public void LogOutWebBrowser(FrmWebBrowser webForm)
        {
            webForm.LogOut();
            removeWebForm(webForm);
            if (m_lstWebForms.Count == 0)
            {
                this.Show();
            }
        }

        private void lv_SiteList_Click(object sender, EventArgs e)
        {
            if (lv_SiteList.SelectedItems.Count == 0)
            {
                return;
            }
            // Fills the fields with saved credentials for the clicked site, using the radio
            // button's current demo/real state for the section.
            IniFile ini = new IniFile(getIniPath());

            string strSection = lv_SiteList.SelectedItems[0].SubItems[0].Text + (radio_Demo.Checked ? Constant.DEMO_ID : Constant.REAL_ID);
            string strName = ini.IniReadValue(strSection, "user_id");
            // With && binding tighter than ||, this returns when the stored id is empty, or when
            // it is null and saving is unchecked.
            if (!chkSaveAccount.Checked && strName == null || strName == "")
            {
                return;
            }
            string strPassword = unprotectPassword(ini.IniReadValue(strSection, "user_pwd"));

            txtUsername.Text = strName;
            txtPassword.Text = strPassword;
        }

        private void metroPanel1_Paint(object sender, PaintEventArgs e)
        {

        }
        //// Event Handlers
        private void notify_DoubleClick(object sender, EventArgs e)
        {
            // confirm speed order dlg
            for (int i = 0; i < m_lstWebForms.Count; i++)
            {
                // Double-clicking the tray icon brings back every browser's order dialogs.
                m_lstWebForms[i].ShowAllSpeedOrder();
            }

            // With no active login, the login window itself is restored from hidden or minimized.
            if (m_lstWebForms.Count == 0 )
            {
                this.Visible = true;
                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                this.Activate();
            }
        }

        private void stripMenuExit_Click(object sender, EventArgs e)
        {
            if (showMessageBox("アプリケーションを終了しますか？", "確認", true, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            // Each open browser is logged out, newest first, before the form is disposed.
            for (int i = m_lstWebForms.Count - 1; i >= 0; i--)
            {
                FrmWebBrowser frmWebBrowser = m_lstWebForms[i];
                frmWebBrowser.LogOut();
            }

            this.Dispose();
        }

        private void stripMenuAbout_Click(object sender, EventArgs e)
        {
            FrmAboutUs aboutus = new FrmAboutUs();
            aboutus.ShowDialog();
        }

        private void stripMenuSetting_Click(object sender, EventArgs e)
        {
            // Settings are saved whatever the dialog returned, but browser visibility is only
            // reapplied on OK.
            DialogResult ret = (new FrmSetting() { TopMost = true }).ShowDialog();
            saveSetting();
            if (ret == DialogResult.OK)
            {
                //apply show browser state to form
                foreach (FrmWebBrowser webbrowser in m_lstWebForms)
                {
                    webbrowser.Visible = CGlobalVar.m_nShowBrowser == 1;
                }
            }
        }

        /// <summary>
        /// Load setting
        /// </summary>
        private void loadSetting()
        {
            IniFile ini = new IniFile(getIniPath());
            // Only the text 0 changes a global; any other value or a missing entry keeps the
            // current value of CGlobalVar.
            if (ini.IniReadValue("setting", "AppendSpeedOrder") == "0")
            {
                CGlobalVar.m_nAppendSpeedOrder = 0;
            }

            if (ini.IniReadValue("setting", "ShowBrowser") == "0")
            {
                CGlobalVar.m_nShowBrowser = 0;
            }
        }

        private void saveSetting()
        {
            IniFile ini = new IniFile(getIniPath());
            // Writes the two globals back as numbers, in the form loadSetting reads.
            ini.IniWriteValue("setting", "AppendSpeedOrder", CGlobalVar.m_nAppendSpeedOrder.ToString());
            ini.IniWriteValue("setting", "ShowBrowser", CGlobalVar.m_nShowBrowser.ToString());
        }

        private void FrmLogin_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While any login is active, closing only hides the form, so the application keeps
            // running behind the tray icon.
            if (m_lstWebForms.Count > 0)
            {
                e.Cancel = true;
                this.Visible = false;
                return;
            }
            else
            {
                // An outdated version closes without asking, because the version notice was
                // already shown.
                if (!m_bOldVersion)
                {
                    if (showMessageBox("アプリケーションを終了しますか？", "確認", true, MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                // A version check still running is stopped so it cannot touch the form after it
                // closes.
                if(m_versionThread != null && m_versionThread.IsAlive)
                {
                    m_versionThread.Abort();
                }
            }
        }

        private void btnMinimize_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void txtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Enter logs in only while the login button is visible, that is after the version
                // check and outside a login in progress.
                if (btnLogin.Visible)
                {
                    e.Handled = true;
                    btnLogin.PerformClick();
                }
            }
        }

        private void FrmLogin_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see F1 from any control, which opens CGlobalVar.SITEURL
            // with the system's default handler.
            if (e.KeyCode == Keys.F1)
            {
                e.Handled = true;
                System.Diagnostics.Process.Start(CGlobalVar.SITEURL);
            }
        }
    }
}
