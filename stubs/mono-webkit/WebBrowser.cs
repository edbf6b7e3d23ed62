// Stand-in for the browser engine that IE is on Windows: mono's WinForms WebBrowser loads it (MONO_BROWSER_ENGINE=webkit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using HarmonyLib;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
#pragma warning disable 0067
    public class WebBrowser : IWebBrowser, INavigation
    {
        internal static readonly object G = new object();
        internal static readonly CookieContainer Jar = new CookieContainer();
        SynchronizationContext m_ctx;
        internal readonly Win Top;

        static WebBrowser()
        {
            ServicePointManager.DefaultConnectionLimit = 32;
            try
            {
                var h = new Harmony("mono-webkit");
                foreach (MethodInfo m in typeof(System.Windows.Forms.HtmlWindow).GetMethods())
                {
                    if (m.Name == "Navigate")
                    {
                        h.Patch(m, new HarmonyMethod(typeof(WebBrowser).GetMethod("NavPatch", BindingFlags.NonPublic | BindingFlags.Static)));
                    }
                }
                h.Patch(typeof(System.Windows.Forms.HtmlElement).GetMethod("Focus"), new HarmonyMethod(typeof(WebBrowser).GetMethod("Skip", BindingFlags.NonPublic | BindingFlags.Static)));
                // mono's WinForms refreshes the page each time the form is disabled or enabled (around every modal
                // dialog) and drops WebBrowser.Document until it reloads; IE does neither. Nothing else refreshes.
                h.Patch(typeof(System.Windows.Forms.WebBrowser).GetMethod("Refresh", new[] { typeof(System.Windows.Forms.WebBrowserRefreshOption) }), new HarmonyMethod(typeof(WebBrowser).GetMethod("Skip", BindingFlags.NonPublic | BindingFlags.Static)));
            }
            catch (System.Exception e)
            {
                Console.Error.WriteLine("mono-webkit: patches not applied: " + e.Message);
            }
        }

        // HtmlWindow.Navigate navigates that frame's own window (mono sends it to the top browser).
        static bool NavPatch(object __instance, object[] __args)
        {
            Win w = AccessTools.Field(typeof(System.Windows.Forms.HtmlWindow), "window").GetValue(__instance) as Win;
            if (w == null)
            {
                return true;
            }
            Uri u = __args[0] as Uri;
            w.Go(w.Abs(u != null ? u.AbsoluteUri : (string)__args[0]));
            return false;
        }

        static bool Skip()
        {
            return false;
        }

        public WebBrowser()
        {
            Top = new Win(this, null, "");
        }

        internal void Raise(Action a)
        {
            if (m_ctx != null)
            {
                m_ctx.Post(s => a(), null);
            }
            else
            {
                a();
            }
        }

        internal void Started(string url) { Raise(() => LoadStarted?.Invoke(this, new LoadStartedEventArgs(url, ""))); }
        internal void Commited(string url) { Raise(() => LoadCommited?.Invoke(this, new LoadCommitedEventArgs(url))); }
        internal void Finished(string url) { Raise(() => LoadFinished?.Invoke(this, new LoadFinishedEventArgs(url))); }

        // One fetch with the process-wide cookies; redirects followed. Returns final url, content type, text, status.
        internal static Tuple<string, string, string, int> Fetch(string url, string method, string body, Dictionary<string, string> hdr)
        {
            try
            {
                HttpWebRequest rq = (HttpWebRequest)WebRequest.Create(url);
                rq.CookieContainer = Jar;
                rq.Method = method;
                rq.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64; Trident/7.0; rv:11.0) like Gecko";
                if (hdr != null)
                {
                    foreach (KeyValuePair<string, string> kv in hdr)
                    {
                        if (kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) rq.ContentType = kv.Value;
                        else if (!WebHeaderCollection.IsRestricted(kv.Key)) rq.Headers[kv.Key] = kv.Value;
                    }
                }
                if (body != null)
                {
                    if (rq.ContentType == null) rq.ContentType = "application/x-www-form-urlencoded";
                    byte[] b = Encoding.UTF8.GetBytes(body);
                    using (Stream s = rq.GetRequestStream()) s.Write(b, 0, b.Length);
                }
                HttpWebResponse rs;
                try
                {
                    rs = (HttpWebResponse)rq.GetResponse();
                }
                catch (WebException e) when (e.Response != null)
                {
                    rs = (HttpWebResponse)e.Response;
                }
                using (rs)
                using (MemoryStream ms = new MemoryStream())
                {
                    rs.GetResponseStream().CopyTo(ms);
                    string type = rs.ContentType ?? "";
                    Match m = Regex.Match(type, @"charset=""?([\w\-]+)", RegexOptions.IgnoreCase);
                    Encoding enc = Encoding.UTF8;
                    try { if (m.Success) enc = Encoding.GetEncoding(m.Groups[1].Value); } catch (System.Exception) { }
                    return Tuple.Create(rs.ResponseUri.AbsoluteUri, type, enc.GetString(ms.ToArray()), (int)rs.StatusCode);
                }
            }
            catch (System.Exception e)
            {
                return Tuple.Create(url, "text/html", "<html><body>ページを表示できません。 " + WebUtility.HtmlEncode(e.Message) + "</body></html>", 0);
            }
        }

        // IWebBrowser
        public bool Load(IntPtr handle, int width, int height)
        {
            m_ctx = SynchronizationContext.Current;
            return true;
        }
        public void Shutdown() { lock (G) Top.Kill(); }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Activate() { }
        public void Deactivate() { }
        public void Resize(int width, int height) { }
        public void Render(byte[] data) { Render(Encoding.UTF8.GetString(data)); }
        public void Render(string html) { lock (G) Top.SetDoc(Win.Parse(html), Top.Url); }
        public void Render(string html, string uri, string contentType) { Render(html); }
        public void ExecuteScript(string script) { Top.Run(script); }
        public bool Initialized => true;
        public IWindow Window => Top;
        public IDocument Document => Top.D;
        public bool Offline { get; set; }
        public INavigation Navigation => this;
        /// <summary>
        /// Apart from the load events, none of these events is ever raised in this stub. A browser
        /// engine reports key, mouse, progress and status changes through them.
        /// </summary>
        public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseClick, MouseDoubleClick, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseUp;
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event ProgressChangedEventHandler ProgressChanged;
        public event LoadFinishedEventHandler LoadFinished;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;

        // INavigation: every WebBrowser.Navigate overload arrives here as Go(url).
        public bool Back() => false;
        /// <summary>
        /// No history is kept in this stub: Back and Forward always give false, the index overloads
        /// of Go do nothing and HistoryCount is 0. A browser moves through the pages it has
        /// visited.
        /// </summary>
        public bool Forward() => false;
        /// <summary>
        /// Home does nothing here; a browser opens its home page.
        /// </summary>
        public void Home() { }
        public void Reload() { Top.Go(Top.Url, "GET", null, true); }
        public void Reload(ReloadOption option) { Reload(); }
        public void Stop() { Interlocked.Increment(ref Top.Seq); }
        public void Go(int index) { }
        public void Go(int index, bool relative) { }
        public void Go(string url) { Top.Go(Top.Abs(url), "GET", null, true); }
        public void Go(string url, LoadFlags flags) { Go(url); }
        public bool CanGoBack => false;
        public bool CanGoForward => false;
        public int HistoryCount => 0;
    }
#pragma warning restore 0067
}
