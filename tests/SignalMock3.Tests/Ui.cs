/*
 * Runs each test body on one background STA thread that loops forever, taking queued actions and
 * pumping Windows messages, while the test thread blocks until the action ends. While an action
 * runs, a 50 ms timer closes message boxes, recording their text and giving them Answer. It also
 * closes settings and about dialogs after passing them to OnDialog. Run starts the default version
 * server once, rewrites setting.ini and resets the shared fields before each action. Afterwards it
 * disposes every open form and rethrows any failure on the test thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SignalMock3.Tests
{
    /// <summary>
    /// Runs a test as the program's UI thread would, with the stand-ins the README's start command uses,
    /// and answers the program's dialogs as a user would.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// The folder five levels above the test binaries is taken as the repository root, where
        /// the version server script is found.
        /// </summary>
        public static readonly string RepoRoot = Path.GetFullPath(Path.Combine(Application.StartupPath, "../../../../.."));
        /// <summary>
        /// This is the same per-user file the login form reads and writes, and Run overwrites it
        /// before every test.
        /// </summary>
        public static readonly string IniPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FxAgent", "setting.ini");
        public const string VersionUrl = "http://127.0.0.1:18081/wordpress/fxagentcheck.php";
        static Process m_version;
        /// <summary>
        /// Run adds actions to this queue, and only the UI thread takes them.
        /// </summary>
        static BlockingCollection<Action> m_queue = new BlockingCollection<Action>();
        // One UI thread for every test, as in the program: mono's WinForms posts to the first one.
        static Thread m_uiThread = StartUiThread();

        static Thread StartUiThread()
        {
            Thread th = new Thread(() =>
            {
                while (true)
                {
                    Action action;
                    // The 50 ms wait keeps DoEvents running even when the queue is empty, so
                    // timers and forms keep getting messages between tests.
                    if (m_queue.TryTake(out action, 50))
                    {
                        // Run's action catches its own exceptions, so nothing escapes here to end
                        // the loop.
                        action();
                    }
                    Application.DoEvents();
                }
            });
            th.IsBackground = true;
            // The apartment state has to be set before Start, and WinForms controls such as
            // WebBrowser need STA.
            th.SetApartmentState(ApartmentState.STA);
            th.Start();
            return th;
        }

        /// <summary>
        /// Holds the texts of every message box since the last Run, in the order the boxes
        /// appeared.
        /// </summary>
        public static List<string> Messages = new List<string>();
        /// <summary>
        /// The result given to every message box.
        /// </summary>
        public static DialogResult Answer = DialogResult.OK;
        // Answers a dialog other than FrmMsgBox (settings, about); null closes it with Cancel.
        public static Action<Form> OnDialog;

        public static Process StartVersionServer(int nPort, string sVersion)
        {
            // The server script receives the port and the version as arguments, and python3 must
            // be found on the PATH.
            Process proc = Process.Start(new ProcessStartInfo("python3", string.Format("{0}/stubs/version/server.py {1} {2}", RepoRoot, nPort, sVersion)) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Waits a fixed half second for the server to start; nothing checks that it is
            // actually listening.
            Thread.Sleep(500);
            return proc;
        }

        /// <summary>
        /// A fresh setting.ini (only the version URL) and default settings, then the action on the UI thread.
        /// </summary>
        public static void Run(Action action, string sVersionUrl = VersionUrl)
        {
            // The default server is started on the first Run and kept for every later test.
            if (m_version == null)
            {
                m_version = StartVersionServer(18081, "0.0.1");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(IniPath));
            File.WriteAllText(IniPath, "[setting]\nVERSIONURL=" + sVersionUrl + "\n");
            // Both globals are reset because tests and the settings dialog change them.
            CGlobalVar.m_nAppendSpeedOrder = 1;
            CGlobalVar.m_nShowBrowser = 1;
            Messages.Clear();
            Answer = DialogResult.OK;
            OnDialog = null;
            ExceptionDispatchInfo error = null;
            ManualResetEvent evDone = new ManualResetEvent(false);
            m_queue.Add(() =>
            {
                // A WinForms timer ticks on this thread, during DoEvents in WaitFor or inside a
                // modal dialog's own loop. That is how a ShowDialog made by the action gets
                // answered.
                System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer { Interval = 50 };
                tmr.Tick += (s, e) => AnswerDialogs();
                tmr.Start();
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // Captured so that Throw on the test thread keeps the original stack trace.
                    error = ExceptionDispatchInfo.Capture(ex);
                }
                tmr.Dispose();
                // Copied with ToList because disposing forms changes OpenForms during the loop.
                foreach (Form frm in Application.OpenForms.Cast<Form>().ToList())
                {
                    frm.Dispose();
                }
                evDone.Set();
            });
            // Blocks the test thread with no timeout until the action and the cleanup finish.
            evDone.WaitOne();
            if (error != null)
            {
                error.Throw();
            }
        }

        static void AnswerDialogs()
        {
            foreach (Form frm in Application.OpenForms.Cast<Form>().ToList())
            {
                // Hidden or disposed forms are skipped, so a form already closed but still listed
                // is not answered again.
                if (!frm.Visible || frm.IsDisposed)
                {
                    continue;
                }
                if (frm is FrmMsgBox)
                {
                    Messages.Add(Get<Label>(frm, "lblMessage").Text);
                    Close(frm, Answer);
                }
                else if (frm is FrmSetting || frm is FrmAboutUs)
                {
                    if (OnDialog != null)
                    {
                        OnDialog(frm);
                    }
                    // If OnDialog is null or leaves DialogResult at None, the dialog ends as
                    // Cancel.
                    Close(frm, frm.DialogResult == DialogResult.None ? DialogResult.Cancel : frm.DialogResult);
                }
            }
        }

        static void Close(Form frm, DialogResult result)
        {
            // For a modal dialog, setting DialogResult alone ends ShowDialog; a modeless form also
            // has to be closed.
            frm.DialogResult = result;
            if (!frm.Modal)
            {
                frm.Close();
            }
        }

        /// <summary>
        /// Pumps the UI thread until the condition holds; false on timeout.
        /// </summary>
        public static bool WaitFor(Func<bool> cond, int nSeconds = 30)
        {
            DateTime dtStart = DateTime.Now;
            // The condition is checked before each pump, so a condition that already holds returns
            // at once. DoEvents lets the forms and timers run while the test waits.
            while (!cond())
            {
                if ((DateTime.Now - dtStart).TotalSeconds > nSeconds)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static T Get<T>(object obj, string strName)
        {
            // Reads a field by name on the object's runtime type, public or not. A wrong name
            // makes GetField return null, and the call then throws NullReferenceException.
            return (T)obj.GetType().GetField(strName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(obj);
        }

        public static object Call(object obj, string strName, params object[] args)
        {
            // Invokes a method, usually a private event handler, with the given arguments.
            // GetMethod throws AmbiguousMatchException if the name is overloaded.
            return obj.GetType().GetMethod(strName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(obj, args);
        }

        /// <summary>
        /// The login form as Main starts it, shown, after the version check revealed the login button.
        /// </summary>
        public static FrmLogin StartLogin()
        {
            FrmLogin frmLogin = new FrmLogin();
            frmLogin.Show();
            // Fails the test if the button does not become visible within 15 seconds.
            Assert.True(WaitFor(() => Get<Control>(frmLogin, "btnLogin").Visible, 15));
            return frmLogin;
        }
    }
}
