// Stand-in for the browser engine that IE is on Windows: the DOM that mono's HtmlDocument/HtmlElement/HtmlWindow see.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using AngleSharp.Html.Parser;
using Jint;
using Jint.Native;
using Mono.WebBrowser.DOM;
using AE = AngleSharp.Dom.IElement;
using AD = AngleSharp.Dom.IDocument;

namespace Mono.WebKit
{
#pragma warning disable 0067
    abstract class Node : INode
    {
        protected static T L<T>(Func<T> f) { lock (WebBrowser.G) return f(); }
        protected static void L(Action a) { lock (WebBrowser.G) a(); }
        public IAttributeCollection Attributes => null;
        public INodeList ChildNodes => null;
        public INode FirstChild => null;
        public INode LastChild => null;
        public INode Next => null;
        public INode Previous => null;
        public virtual string LocalName => "";
        public abstract IDocument Owner { get; }
        public virtual INode Parent => null;
        public virtual NodeType Type => NodeType.Element;
        public string Value { get => null; set { } }
        public IntPtr AccessibleObject => IntPtr.Zero;
        public INode InsertBefore(INode newChild, INode refChild) { throw new NotImplementedException(); }
        public INode ReplaceChild(INode newChild, INode oldChild) { throw new NotImplementedException(); }
        public INode RemoveChild(INode child) { throw new NotImplementedException(); }
        public INode AppendChild(INode child) { throw new NotImplementedException(); }
        /// <summary>
        /// FireEvent and the handler methods do nothing, and none of these events is ever raised,
        /// so host code that attaches DOM events hears nothing, unlike IE.
        /// </summary>
        public void FireEvent(string eventName) { }
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void AttachEventHandler(string eventName, Delegate handler) { }
        public void DetachEventHandler(string eventName, Delegate handler) { }
        public event NodeEventHandler Click, DoubleClick, KeyDown, KeyPress, KeyUp, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseOver, MouseUp, OnFocus, OnBlur;
    }

    class Elem : Node, IElement
    {
        static readonly ConditionalWeakTable<AE, Elem> s_map = new ConditionalWeakTable<AE, Elem>();
        [ThreadStatic] internal static Elem Last;
        internal readonly AE E;
        internal readonly Win W;
        Elem(AE e, Win w) { E = e; W = w; }
        internal static Elem Of(AE e, Win w) => e == null ? null : s_map.GetValue(e, x => new Elem(x, w));

        // HtmlElement.InvokeMember reads Owner just before it sends "eval ('name()');": remember the element.
        public override IDocument Owner { get { Last = this; return W.D; } }
        public override INode Parent => L(() => Of(E.ParentElement, W));
        public override string LocalName => E.LocalName;
        public IElement AppendChild(IElement child) { L(() => E.AppendChild(((Elem)child).E)); return child; }
        /// <summary>
        /// Blur, focus and scrolling do nothing here, where IE moves the focus or scrolls the page.
        /// </summary>
        public void Blur() { }
        public void Focus() { }
        public bool HasAttribute(string name) => L(() => E.HasAttribute(name));
        public string GetAttribute(string name) => L(() => Ie.Get(W, E, name));
        public IElementCollection GetElementsByTagName(string name) => L(() => W.List(E.GetElementsByTagName(name)));
        public void ScrollIntoView(bool top) { }
        public void SetAttribute(string name, string value) { L(() => Ie.Set(E, name, value)); }
        public IElementCollection All => L(() => W.List(E.GetElementsByTagName("*")));
        public IElementCollection Children => L(() => W.List(E.Children));
        /// <summary>
        /// No layout is done: all client, scroll and offset sizes read 0 and OffsetParent is null,
        /// while IE gives measured pixel values.
        /// </summary>
        public int ClientWidth => 0;
        public int ClientHeight => 0;
        public int ScrollHeight => 0;
        public int ScrollWidth => 0;
        public int ScrollLeft { get => 0; set { } }
        public int ScrollTop { get => 0; set { } }
        public int OffsetHeight => 0;
        public int OffsetWidth => 0;
        public int OffsetLeft => 0;
        public int OffsetTop => 0;
        public IElement OffsetParent => null;
        public string InnerText { get => L(() => Ie.Text(E)); set => L(() => E.TextContent = value); }
        public string InnerHTML { get => L(() => E.InnerHtml); set => L(() => E.InnerHtml = value); }
        /// <summary>
        /// OuterText reads and writes like InnerText, so setting it replaces only the children,
        /// whereas IE's outerText setter replaces the element itself with the text.
        /// </summary>
        public string OuterText { get => InnerText; set => InnerText = value; }
        public string OuterHTML
        {
            get => L(() => E.OuterHtml);
            set => L(() => { if (E == W.Dom.DocumentElement) W.SetDoc(Win.Parse(value), W.Url); else E.OuterHtml = value; });
        }
        public string Style { get => L(() => E.GetAttribute("style") ?? ""); set => L(() => E.SetAttribute("style", value)); }
        public int TabIndex { get => 0; set { } }
        public string TagName => E.TagName;
        public bool Disabled { get => L(() => E.HasAttribute("disabled")); set => L(() => Ie.Set(E, "disabled", value ? "true" : "false")); }
        public Stream ContentStream => null;
    }

    // One per window, always showing the window's current document.
    class Doc : Node, IDocument
    {
        internal readonly Win W;
        internal Doc(Win w) { W = w; }
        public override IDocument Owner => this;
        public override NodeType Type => NodeType.Document;
        public IAttribute CreateAttribute(string name) { throw new NotImplementedException(); }
        public IElement CreateElement(string tagName) => L(() => Elem.Of(W.Dom.CreateElement(tagName), W));
        public IElement GetElementById(string id) => L(() => Elem.Of(W.Dom.GetElementById(id), W));
        /// <summary>
        /// Always null, since nothing is laid out.
        /// </summary>
        public IElement GetElement(int x, int y) => null;
        public IElementCollection GetElementsByTagName(string name) => L(() => W.List(W.Dom.GetElementsByTagName(name)));
        /// <summary>
        /// The text is discarded, unlike document.write in IE.
        /// </summary>
        public void Write(string text) { }
        public string InvokeScript(string script) => W.InvokeScript(script);
        public IElement Active => null;
        public string ActiveLinkColor { get; set; } = "";
        public IElementCollection Anchors => L(() => W.List(W.Dom.Anchors));
        public IElementCollection Applets => new ElemList();
        public string Background { get; set; } = "";
        public string BackColor { get; set; } = "";
        public IElement Body => L(() => Elem.Of(W.Dom.Body, W));
        public string Charset { get; set; } = "utf-8";
        /// <summary>
        /// Read from the shared jar for http pages and empty elsewhere; setting it is ignored,
        /// unlike IE, which stores the cookie.
        /// </summary>
        public string Cookie { get => W.Url.StartsWith("http") ? WebBrowser.Jar.GetCookieHeader(new Uri(W.Url)) : ""; set { } }
        public IElement DocumentElement => L(() => Elem.Of(W.Dom.DocumentElement, W));
        public IDocumentType DocType => null;
        public string Domain => W.Url.StartsWith("http") ? new Uri(W.Url).Host : "";
        public string ForeColor { get; set; } = "";
        public IElementCollection Forms => L(() => W.List(W.Dom.Forms));
        public IElementCollection Images => L(() => W.List(W.Dom.Images));
        public IDOMImplementation Implementation => null;
        public string LinkColor { get; set; } = "";
        public IElementCollection Links => L(() => W.List(W.Dom.Links));
        public IStylesheetList Stylesheets => null;
        /// <summary>
        /// Setting the title is ignored, unlike IE.
        /// </summary>
        public string Title { get => L(() => W.Dom.Title ?? ""); set { } }
        public string Url => W.Url;
        public string VisitedLinkColor { get; set; } = "";
        public IWindow Window => W;
        /// <summary>
        /// Never raised.
        /// </summary>
        public event EventHandler LoadStopped;
    }

    class ElemList : ArrayList, IElementCollection
    {
        public new IElement this[int index] { get => (IElement)base[index]; set => base[index] = value; }
        INode INodeList.this[int index] { get => (INode)base[index]; set => base[index] = value; }
    }

    class WinList : ArrayList, IWindowCollection
    {
        public new IWindow this[int index] { get => (IWindow)base[index]; set => base[index] = value; }
    }

    // A top window or a frame: its document, its script engine, its frames; loads run on background threads.
    partial class Win : IWindow
    {
        internal readonly WebBrowser B;
        internal readonly Win Par;
        internal string N;
        internal readonly Doc D;
        internal AD Dom;
        internal string Url = "about:blank";
        internal AE FrameEl;
        internal List<Win> Kids = new List<Win>();
        internal Engine En;
        internal int Gen, Seq, TimerId;
        internal bool Dead;
        internal Dictionary<int, Timer> Timers = new Dictionary<int, Timer>();
        internal Dictionary<AE, JsValue> Wraps = new Dictionary<AE, JsValue>();
        internal JsValue Loc;

        internal Win(WebBrowser b, Win par, string name)
        {
            B = b;
            Par = par;
            N = name ?? "";
            D = new Doc(this);
            SetDoc(Parse(""), "about:blank");
        }

        internal Win TopW => Par == null ? this : Par.TopW;
        internal static AD Parse(string html) => new HtmlParser().ParseDocument(html ?? "");
        internal ElemList List(IEnumerable<AE> items)
        {
            ElemList l = new ElemList();
            foreach (AE e in items) l.Add(Elem.Of(e, this));
            return l;
        }

        internal string Abs(string u)
        {
            u = (u ?? "").Trim();
            for (Win w = this; w != null; w = w.Par)
            {
                Uri b, r;
                if (Uri.TryCreate(w.Url, UriKind.Absolute, out b) && b.Scheme.StartsWith("http") && Uri.TryCreate(b, u, out r)) return r.AbsoluteUri;
            }
            return u;
        }

        internal Win Find(string t)
        {
            if (string.IsNullOrEmpty(t) || t == "_self") return this;
            // A _blank target reuses the top window here, where IE opens a new one.
            if (t == "_top" || t == "_blank") return TopW;
            if (t == "_parent") return Par ?? this;
            return TopW.Named(t) ?? this;
        }

        Win Named(string n) => N == n ? this : Kids.Select(k => k.Named(n)).FirstOrDefault(k => k != null);

        internal void Kill()
        {
            Dead = true;
            foreach (Timer t in Timers.Values) t.Dispose();
            Timers.Clear();
            foreach (Win k in Kids) k.Kill();
        }

        // Under the lock: show a new document, make its frames' windows and run its scripts.
        internal void SetDoc(AD dom, string url)
        {
            foreach (Timer t in Timers.Values) t.Dispose();
            Timers.Clear();
            foreach (Win k in Kids) k.Kill();
            Gen++;
            Dom = dom;
            Url = url;
            Wraps.Clear();
            Kids = new List<Win>();
            En = Script.NewEngine(this);
            foreach (AE f in dom.QuerySelectorAll("frame,iframe"))
            {
                Kids.Add(new Win(B, this, f.GetAttribute("name") ?? f.Id ?? "") { FrameEl = f });
            }
            Script.FrameNames(this);
            // Scripts run only after the whole page is parsed, in document order, so each already
            // sees the full DOM, where IE runs a script as the parser reaches it.
            foreach (AE s in dom.QuerySelectorAll("script").ToList())
            {
                string src = s.GetAttribute("src");
                Run(string.IsNullOrEmpty(src) ? s.TextContent : WebBrowser.Fetch(Abs(src), "GET", null, null).Item3);
            }
        }

        // bStart: raise LoadStarted (Navigating) only for WebBrowser.Navigate, which nulls WebBrowser.Document itself; mono
        // would null it for page-started navigations too, where IE keeps a document.
        internal void Go(string url, string method = "GET", string body = null, bool bStart = false)
        {
            if (url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                Run(Uri.UnescapeDataString(url.Substring(11)));
                return;
            }
            int n = Interlocked.Increment(ref Seq);
            new Thread(() => Open(n, url, method, body, bStart)) { IsBackground = true }.Start();
        }

        // Fetch, show, load the frames (each raises its LoadFinished), run onload, raise LoadFinished.
        void Open(int seq, string url, string method, string body, bool bStart)
        {
            try
            {
                Show(seq, url, method, body, bStart);
            }
            catch (System.Exception e)
            {
                Console.Error.WriteLine("mono-webkit: loading " + url + " failed: " + e);
            }
        }

        void Show(int seq, string url, string method, string body, bool bStart)
        {
            Uri u;
            if (!Uri.TryCreate(url, UriKind.Absolute, out u)) url = "about:blank";
            if (Par == null && bStart) B.Started(url);
            Tuple<string, string, string, int> r = url.StartsWith("about:") ? Tuple.Create(url, "text/html", "", 200) : WebBrowser.Fetch(url, method, body, null);
            List<Tuple<Win, string>> kids;
            lock (WebBrowser.G)
            {
                if (Dead || seq != Seq) return;
                bool bHtml = r.Item2 == "" || r.Item2.IndexOf("html", StringComparison.OrdinalIgnoreCase) >= 0;
                SetDoc(bHtml ? Parse(r.Item3) : Source(r.Item3), r.Item1);
                kids = Kids.Select(k => Tuple.Create(k, k.FrameEl.GetAttribute("src"))).Where(k => !string.IsNullOrEmpty(k.Item2)).ToList();
            }
            if (Par == null) B.Commited(r.Item1);
            foreach (Tuple<Win, string> k in kids)
            {
                if (!k.Item1.Dead) k.Item1.Show(k.Item1.Seq, Abs(k.Item2), "GET", null, false);
            }
            string sUrl;
            lock (WebBrowser.G)
            {
                if (Dead || seq != Seq) return;
                int gen = Gen;
                if (Dom.Body != null) Ie.Fire(this, Dom.Body, "onload");
                JsValue h = En.Global.Get("onload");
                if (gen == Gen && h.IsCallable()) Call(h, En.Global);
                sUrl = Url;
            }
            B.Finished(sUrl);
        }

        // Non-HTML answers are shown as their source text, as IE shows XML and plain text.
        static AD Source(string text)
        {
            AD d = Parse("<html><head></head><body><pre></pre></body></html>");
            d.QuerySelector("pre").TextContent = text;
            return d;
        }

        internal string Run(string code)
        {
            lock (WebBrowser.G)
            {
                try
                {
                    JsValue v = En.Evaluate(code);
                    return v.IsUndefined() || v.IsNull() ? null : v.ToString();
                }
                catch (System.Exception e)
                {
                    Console.Error.WriteLine("mono-webkit: script error in " + Url + ": " + e.Message);
                    return null;
                }
            }
        }

        internal JsValue Call(JsValue fn, JsValue self, params JsValue[] args)
        {
            lock (WebBrowser.G)
            {
                try
                {
                    return En.Call(fn, self, args);
                }
                catch (System.Exception e)
                {
                    Console.Error.WriteLine("mono-webkit: script error in " + Url + ": " + e.Message);
                    return JsValue.Undefined;
                }
            }
        }

        // mono sends "eval ('name(args)');"; HtmlDocument.InvokeScript("eval", {code}) arrives unescaped as eval ('eval("code")');
        internal string InvokeScript(string script)
        {
            Elem el = Elem.Last;
            Elem.Last = null;
            string code = script.Trim();
            if (code.StartsWith("eval ('") && code.EndsWith("');")) code = code.Substring(7, code.Length - 10);
            if (code.StartsWith("eval(\"") && code.EndsWith("\")")) return Run(code.Substring(6, code.Length - 8));
            Match m = Regex.Match(code, @"^(\w+)\(\)$");
            string name = m.Groups[1].Value.ToLowerInvariant();
            if (m.Success && el != null && el.W == this && (name == "click" || name == "submit" || name == "focus" || name == "blur" || name.StartsWith("on")))
            {
                lock (WebBrowser.G)
                {
                    if (name == "click") Ie.Click(this, el.E);
                    else if (name == "submit") Ie.Submit(this, el.E, null);
                    else if (name.StartsWith("on")) Ie.Fire(this, el.E, name);
                }
                return null;
            }
            return Run(code);
        }

        // IWindow
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void Focus() { }
        /// <summary>
        /// Loads the address into this same window, while IE's window.open makes a new window.
        /// </summary>
        public void Open(string url) { Go(Abs(url)); }
        public void ScrollTo(int x, int y) { }
        public IDocument Document => D;
        public IWindowCollection Frames { get { lock (WebBrowser.G) { WinList l = new WinList(); l.AddRange(Kids); return l; } } }
        public string Name { get => N; set => N = value ?? ""; }
        public IWindow Parent => Par ?? this;
        /// <summary>
        /// The status text is always empty and History is null here.
        /// </summary>
        public string StatusText => "";
        public IWindow Top => TopW;
        public IHistory History => null;
        /// <summary>
        /// None of these window events is ever raised.
        /// </summary>
        public event EventHandler Load, Unload, OnFocus, OnBlur, Error, Scroll;
    }
#pragma warning restore 0067
}
