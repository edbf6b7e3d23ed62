/*
 * Drives the login form through the shared UI thread in Ui. Each test builds a FrmLogin, waits for
 * the version check to reveal the login button, and then works its private controls and handlers
 * through reflection. It checks the message-box texts that Ui.AnswerDialogs records. Settings and
 * saved accounts live in the per-user setting.ini, which Ui.Run rewrites before every test, so
 * SaveAccount must be called inside Run, after that reset. The tests share the static Messages,
 * Answer and OnDialog fields and the global settings, so they run one at a time.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using SignalMock;
using Xunit;

namespace SignalMock3.Tests
{
    public class LoginFormTests
    {
        [Fact]
        public void StartShowsThreeSitesAndRevealsLoginAfterVersionCheck()
        {
            Ui.Run(() =>
            {
                FrmLogin frmLogin = new FrmLogin();
                frmLogin.Show();
                // The checking label is visible right after Show, before the version check
                // finishes. The wait below allows up to 15 seconds for the button to appear, and
                // then the label must be hidden again.
                Assert.True(Ui.Get<Label>(frmLogin, "lblVersionChecking").Visible);
                Assert.True(Ui.WaitFor(() => Ui.Get<Control>(frmLogin, "btnLogin").Visible, 15));
                Assert.False(Ui.Get<Label>(frmLogin, "lblVersionChecking").Visible);
                ListView lvSites = Ui.Get<ListView>(frmLogin, "lv_SiteList");
                // Sites are listed in this fixed order, and the later tests rely on it when they
                // select Items[1].
                Assert.Equal(new[] { "Calnonex", "SbiFx", "Yjfx" }, new[] { lvSites.Items[0].Text, lvSites.Items[1].Text, lvSites.Items[2].Text });
                foreach (ListViewItem item in lvSites.Items)
                {
                    // Every item's image key must exist in the large image list, so no site is
                    // shown without its icon.
                    Assert.True(lvSites.LargeImageList.Images.ContainsKey(item.ImageKey));
                }
                Assert.True(Ui.Get<NotifyIcon>(frmLogin, "notify").Visible);
                Rectangle rcWork = Screen.PrimaryScreen.WorkingArea;
                // The form sits in the bottom-right corner of the primary screen's working area.
                // For example, a 1920x1040 working area and a 300x400 form give (1620, 640).
                Assert.Equal(new Point(rcWork.Width - frmLogin.Width, rcWork.Height - frmLogin.Height), frmLogin.DesktopLocation);
            });
        }

        /// <summary>
        /// A newer version on the server ends the program after a message is shown; an older one
        /// leaves the login form running.
        /// </summary>
        [Theory]
        [InlineData("9.9.9", true)]
        [InlineData("0.0.1", false)]
        public void NewerVersionClosesTheProgram(string sLatest, bool bClosed)
        {
            // A second version server reports the given version, and Run points setting.ini at its
            // URL instead of the default server's.
            Process procVersion = Ui.StartVersionServer(18082, sLatest);
            Ui.Run(() =>
            {
                FrmLogin frmLogin = new FrmLogin();
                frmLogin.Show();
                // Waits for either outcome: the form disposed by the shutdown, or the login button
                // revealed.
                Assert.True(Ui.WaitFor(() => frmLogin.IsDisposed || Ui.Get<Control>(frmLogin, "btnLogin").Visible, 15));
                Assert.Equal(bClosed, frmLogin.IsDisposed);
                Assert.Equal(bClosed, Ui.Messages.Contains("新しいバージョンがリリースされています。"));
            }, "http://127.0.0.1:18082/wordpress/fxagentcheck.php");
            procVersion.Kill();
        }

        [Fact]
        public void LoginIsCheckedBeforeAnySiteIsAsked()
        {
            Ui.Run(() =>
            {
                FrmLogin frmLogin = Ui.StartLogin();
                ListView lvSites = Ui.Get<ListView>(frmLogin, "lv_SiteList");
                Button btnLogin = Ui.Get<Button>(frmLogin, "btnLogin");
                // Each click records one message, in this order: no site selected, no user ID, no
                // password, then the site already having a browser form. A check that fails stops
                // the login before any browser is opened.
                btnLogin.PerformClick();
                lvSites.Items[1].Selected = true;
                btnLogin.PerformClick();
                Ui.Get<TextBox>(frmLogin, "txtUsername").Text = "someone";
                btnLogin.PerformClick();
                // A browser form already open on SbiFx: the same site can't be logged in twice.
                Ui.Get<TextBox>(frmLogin, "txtPassword").Text = "secret";
                // Registers a browser form whose m_siteInfo is the second site, the one selected
                // above, so the next login is refused as a duplicate.
                frmLogin.addWebForm(new FrmWebBrowser { m_siteInfo = (SiteInfo)SiteList.items[1] });
                btnLogin.PerformClick();
                Assert.True(Ui.WaitFor(() => Ui.Messages.Count == 4));
                Assert.Equal(new[] { "ログインしたいFXサイトを選択してください。", "ユーザーIDを入力してください。", "パスワードを入力してください。", "このFXサイトには既にログインされています。" }, Ui.Messages);
                // Only the form added by hand is registered, so the refused login opened no window
                // of its own.
                Assert.Single(frmLogin.m_lstWebForms);
            });
        }

        /// <summary>
        /// Writes an account the way the login form reads it back. The password is encrypted with
        /// DPAPI for the current user and then Base64-encoded. A login section naming the site and
        /// its flags is appended, followed by a &lt;site&gt;_demo section holding the ID and the
        /// password.
        /// </summary>
        internal static void SaveAccount(string strSite, string strUser, string strPwd, bool bAutoLogin)
        {
            string strStored = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(strPwd), null, DataProtectionScope.CurrentUser));
            File.AppendAllText(Ui.IniPath, string.Format("[app_login_user]\nsite_name={0}\nsave_account=True\nauto_login={1}\ndemo_real=True\n[{0}_demo]\nuser_id={2}\nuser_pwd={3}\n", strSite, bAutoLogin, strUser, strStored));
        }

        [Fact]
        public void SavedAccountIsReadBackAndClickingASiteFillsItsAccount()
        {
            Ui.Run(() =>
            {
                // Auto login is off, so StartLogin still finds the form waiting for a click.
                SaveAccount("Yjfx", "yj0001", "demo1234", false);
                // Only a demo section is written for the second site, with no login section, so
                // the saved site above stays the one selected at start.
                File.AppendAllText(Ui.IniPath, "[SbiFx_demo]\nuser_id=sbidemo\nuser_pwd=" + Convert.ToBase64String(Encoding.UTF8.GetBytes("plain")) + "\n");
                FrmLogin frmLogin = Ui.StartLogin();
                ListView lvSites = Ui.Get<ListView>(frmLogin, "lv_SiteList");
                // The saved site is preselected, and its ID and decrypted password are filled in.
                Assert.Equal("Yjfx", lvSites.SelectedItems[0].Text);
                Assert.Equal("yj0001", Ui.Get<TextBox>(frmLogin, "txtUsername").Text);
                Assert.Equal("demo1234", Ui.Get<TextBox>(frmLogin, "txtPassword").Text);
                Assert.True(Ui.Get<CheckBox>(frmLogin, "chkSaveAccount").Checked);
                Assert.False(Ui.Get<CheckBox>(frmLogin, "chkAutoLogin").Checked);
                // A password that isn't DPAPI-protected reads back as plain Base64.
                lvSites.Items[1].Selected = true;
                // Setting Selected raises no click, so the handler is called directly; it loads
                // the account of the selected item.
                Ui.Call(frmLogin, "lv_SiteList_Click", lvSites, EventArgs.Empty);
                Assert.Equal("sbidemo", Ui.Get<TextBox>(frmLogin, "txtUsername").Text);
                Assert.Equal("plain", Ui.Get<TextBox>(frmLogin, "txtPassword").Text);
            });
        }

        [Fact]
        public void SettingsAreSavedAndShowBrowserIsApplied()
        {
            Ui.Run(() =>
            {
                FrmLogin frmLogin = Ui.StartLogin();
                FrmWebBrowser frmWeb = new FrmWebBrowser();
                frmWeb.Show();
                frmLogin.addWebForm(frmWeb);
                // AnswerDialogs passes the settings dialog here. Clicking OK gives the dialog its
                // own result, so it does not close with Cancel.
                Ui.OnDialog = frm =>
                {
                    Ui.Get<CheckBox>(frm, "chkShowBrowser").Checked = false;
                    Ui.Get<Button>(frm, "btnOK").PerformClick();
                };
                Ui.Call(frmLogin, "stripMenuSetting_Click", null, EventArgs.Empty);
                // AppendSpeedOrder keeps the value Run set, while ShowBrowser is now 0, both in
                // the global and in the ini keys.
                Assert.Equal(0, CGlobalVar.m_nShowBrowser);
                Assert.Equal(1, CGlobalVar.m_nAppendSpeedOrder);
                // The browser form registered through addWebForm is hidden as soon as show-browser
                // is turned off.
                Assert.False(frmWeb.Visible);
                string strIni = File.ReadAllText(Ui.IniPath);
                Assert.Contains("ShowBrowser=0", strIni);
                Assert.Contains("AppendSpeedOrder=1", strIni);
                // Read back at the next start.
                CGlobalVar.m_nShowBrowser = 1;
                // Constructing a FrmLogin reads the ini, so the saved 0 replaces the 1 set just
                // before; the form is disposed without being shown.
                new FrmLogin().Dispose();
                Assert.Equal(0, CGlobalVar.m_nShowBrowser);
                // The about item opens the about dialog; a double-click on the tray icon brings the
                // login form back when no order window is open.
                Form frmAbout = null;
                Ui.OnDialog = frm => frmAbout = frm;
                Ui.Call(frmLogin, "stripMenuAbout_Click", null, EventArgs.Empty);
                Assert.IsType<FrmAboutUs>(frmAbout);
                // Removing the only browser form leaves no order window open, which is the
                // condition for the double-click to show the login form.
                frmLogin.removeWebForm(frmWeb);
                frmLogin.Hide();
                Ui.Call(frmLogin, "notify_DoubleClick", null, EventArgs.Empty);
                Assert.True(frmLogin.Visible);
            });
        }

        [Fact]
        public void ClosingAsksAndTrayExitEndsTheProgram()
        {
            Ui.Run(() =>
            {
                FrmLogin frmLogin = Ui.StartLogin();
                // While a session is open, closing only hides the form.
                FrmWebBrowser frmWeb = new FrmWebBrowser();
                frmLogin.addWebForm(frmWeb);
                // With a browser form registered, Close only hides the form and asks nothing.
                frmLogin.Close();
                Assert.False(frmLogin.Visible);
                Assert.Empty(Ui.Messages);
                frmLogin.removeWebForm(frmWeb);
                frmLogin.Show();
                // Answering No to the exit question leaves the form alive.
                Ui.Answer = DialogResult.No;
                frmLogin.Close();
                Assert.False(frmLogin.IsDisposed);
                Assert.Equal("アプリケーションを終了しますか？", Ui.Messages[0]);
                // Enter in the password field logs in (here: stopped by the empty ID check).
                Ui.Call(frmLogin, "txtPassword_KeyDown", null, new KeyEventArgs(Keys.Return));
                // This is the second recorded message, after the exit question.
                Assert.Equal("ログインしたいFXサイトを選択してください。", Ui.Messages[1]);
                Ui.Answer = DialogResult.Yes;
                // With Yes as the answer, the tray menu's exit item disposes the form.
                Ui.Call(frmLogin, "stripMenuExit_Click", null, EventArgs.Empty);
                Assert.True(frmLogin.IsDisposed);
            });
        }
    }
}
