// Stand-in for the browser engine that IE is on Windows: the pages' JavaScript (Jint) with the DOM bindings they use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AngleSharp.Html.Dom;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Interop;
using AE = AngleSharp.Dom.IElement;

namespace Mono.WebKit
{
    // A script object whose properties come from get/set callbacks; other properties are ordinary expandos.
    class JsObj : ObjectInstance
    {
        readonly Func<string, JsValue> m_get;
        readonly Func<string, JsValue, bool> m_set;

        internal JsObj(Engine en, Func<string, JsValue> get, Func<string, JsValue, bool> set = null) : base(en)
        {
            m_get = get;
            m_set = set;
        }

        public override JsValue Get(JsValue p, JsValue r) => (p is JsSymbol ? null : m_get(TypeConverter.ToString(p))) ?? base.Get(p, r);
        public override bool Set(JsValue p, JsValue v, JsValue r) => (!(p is JsSymbol) && m_set != null && m_set(TypeConverter.ToString(p), v)) || base.Set(p, v, r);
    }

    partial class Win
    {
        internal JsValue JsOf(AE e)
        {
            if (e == null) return JsValue.Null;
            JsValue o;
            if (!Wraps.TryGetValue(e, out o)) Wraps[e] = o = Script.El(this, e);
            return o;
        }
    }

    static class Script
    {
        static JsValue A(JsValue[] a, int i) => i < a.Length ? a[i] : JsValue.Undefined;
        static string S(JsValue v) => TypeConverter.ToString(v);
        static ClrFunction F(Win w, Func<JsValue[], JsValue> f) => new ClrFunction(w.En, "f", (t, a) => f(a) ?? JsValue.Undefined);
        static ClrFunction F(Win w, Action<JsValue[]> f) => new ClrFunction(w.En, "f", (t, a) => { f(a); return JsValue.Undefined; });

        static void Acc(Win w, string name, Func<JsValue> get, Action<JsValue> set = null)
        {
            w.En.Global.DefineOwnProperty(name, new GetSetPropertyDescriptor(F(w, a => get()), set == null ? JsValue.Undefined : F(w, a => set(A(a, 0))), true, true));
        }

        // A fresh global (window) per document: document, location, frames, parent, top, timers, XMLHttpRequest.
        internal static Engine NewEngine(Win w)
        {
            Engine en = new Engine();
            w.En = en;
            w.Loc = Location(w);
            en.SetValue("window", en.Global);
            en.SetValue("self", en.Global);
            en.SetValue("document", Document(w));
            en.SetValue("frames", new JsObj(en, k =>
            {
                int n;
                if (k == "length") return w.Kids.Count;
                Win c = int.TryParse(k, out n) ? (n < w.Kids.Count ? w.Kids[n] : null) : w.Kids.FirstOrDefault(x => x.N == k);
                return c == null ? null : c.En.Global;
            }));
            Acc(w, "parent", () => (w.Par ?? w).En.Global);
            Acc(w, "top", () => w.TopW.En.Global);
            Acc(w, "name", () => w.N, v => w.N = S(v));
            Acc(w, "location", () => w.Loc, v => w.Go(w.Abs(S(v))));
            en.SetValue("setTimeout", F(w, a => Timer(w, a, false)));
            en.SetValue("setInterval", F(w, a => Timer(w, a, true)));
            en.SetValue("clearTimeout", F(w, a => Clear(w, A(a, 0))));
            en.SetValue("clearInterval", F(w, a => Clear(w, A(a, 0))));
            // alert does nothing in this stub; a browser shows the message in a modal box and
            // waits for it to be closed.
            en.SetValue("alert", F(w, a => { }));
            // confirm always answers true here without asking, whereas a browser shows the
            // question and returns the user's OK or Cancel.
            en.SetValue("confirm", F(w, a => JsBoolean.True));
            // console here has only log, and it discards whatever it is given instead of writing
            // it out.
            en.SetValue("console", new JsObj(en, k => k == "log" ? F(w, a => { }) : null));
            en.SetValue("__xhr", F(w, a => Xhr(w)));
            en.Execute("function XMLHttpRequest(){ return __xhr(); }");
            return en;
        }

        // IE lets a page name its frames directly (parent.main); each name reads the frame's current window.
        internal static void FrameNames(Win w)
        {
            foreach (Win k in w.Kids.Where(k => k.N != ""))
            {
                Win c = k;
                Acc(w, c.N, () => c.En.Global);
            }
        }

        /// <summary>
        /// Arguments after the delay are not passed to the callback here, unlike browsers, which
        /// hand them to the function.
        /// </summary>
        static JsValue Timer(Win w, JsValue[] a, bool bRepeat)
        {
            JsValue fn = A(a, 0);
            double d = TypeConverter.ToNumber(A(a, 1));
            int ms = double.IsNaN(d) || d < 0 ? 0 : (int)d;
            int gen = w.Gen;
            int id = ++w.TimerId;
            w.Timers[id] = new Timer(s =>
            {
                lock (WebBrowser.G)
                {
                    if (w.Dead || w.Gen != gen || !w.Timers.ContainsKey(id)) return;
                    if (!bRepeat)
                    {
                        w.Timers[id].Dispose();
                        w.Timers.Remove(id);
                    }
                    if (fn.IsCallable()) w.Call(fn, w.En.Global);
                    else w.Run(S(fn));
                }
            }, null, ms, bRepeat ? Math.Max(ms, 10) : Timeout.Infinite);
            return id;
        }

        static void Clear(Win w, JsValue id)
        {
            int n = (int)TypeConverter.ToNumber(id);
            Timer t;
            if (w.Timers.TryGetValue(n, out t))
            {
                t.Dispose();
                w.Timers.Remove(n);
            }
        }

        // An array-like, live list that is also indexed by id or name, as IE's collections are.
        static JsObj Coll(Win w, Func<IEnumerable<AE>> items)
        {
            return new JsObj(w.En, k =>
            {
                List<AE> l = items().ToList();
                if (k == "length") return l.Count;
                if (k == "item" || k == "namedItem") return F(w, a => Pick(w, l, S(A(a, 0))));
                return Pick(w, l, k);
            });
        }

        static JsValue Pick(Win w, List<AE> l, string k)
        {
            int n;
            if (int.TryParse(k, out n)) return n >= 0 && n < l.Count ? w.JsOf(l[n]) : JsValue.Undefined;
            AE e = l.FirstOrDefault(x => x.Id == k || x.GetAttribute("name") == k);
            return e == null ? null : w.JsOf(e);
        }

        static JsObj Document(Win w)
        {
            return new JsObj(w.En, k =>
            {
                AngleSharp.Dom.IDocument d = w.Dom;
                switch (k)
                {
                    case "getElementById": return F(w, a => w.JsOf(d.GetElementById(S(A(a, 0)))));
                    case "getElementsByTagName": return F(w, a => Coll(w, () => d.GetElementsByTagName(S(A(a, 0)))));
                    case "getElementsByName": return F(w, a => Coll(w, () => d.GetElementsByName(S(A(a, 0)))));
                    case "createElement": return F(w, a => w.JsOf(d.CreateElement(S(A(a, 0)))));
                    case "forms": return Coll(w, () => d.Forms);
                    case "all": return Coll(w, () => d.All);
                    case "body": return w.JsOf(d.Body);
                    case "documentElement": return w.JsOf(d.DocumentElement);
                    case "location": return w.Loc;
                    case "URL": return w.Url;
                    case "title": return d.Title ?? "";
                    case "cookie": return w.D.Cookie;
                    // write, writeln, open and close do nothing in this stub; in a browser, write
                    // and writeln add markup to the document.
                    case "write": case "writeln": case "open": case "close": return F(w, a => { });
                }
                AE f = d.Forms.FirstOrDefault(x => x.Name == k);
                return f == null ? null : w.JsOf(f);
            }, (k, v) =>
            {
                if (k == "location") w.Go(w.Abs(S(v)));
                return k == "location";
            });
        }

        static JsObj Location(Win w)
        {
            return new JsObj(w.En, k =>
            {
                Uri u;
                Uri.TryCreate(w.Url, UriKind.Absolute, out u);
                switch (k)
                {
                    case "href": return w.Url;
                    case "toString": return F(w, a => w.Url);
                    case "replace": case "assign": return F(w, a => w.Go(w.Abs(S(A(a, 0)))));
                    case "reload": return F(w, a => w.Go(w.Url));
                    case "protocol": return u.Scheme + ":";
                    case "host": return u.Authority;
                    case "hostname": return u.Host;
                    case "port": return u.IsDefaultPort ? "" : u.Port.ToString();
                    case "pathname": return u.AbsolutePath;
                    case "search": return u.Query;
                    case "hash": return u.Fragment;
                }
                return null;
            }, (k, v) =>
            {
                if (k == "href") w.Go(w.Abs(S(v)));
                return k == "href";
            });
        }

        internal static JsObj El(Win w, AE e)
        {
            JsObj style = null;
            return new JsObj(w.En, k =>
            {
                switch (k)
                {
                    case "value": return Ie.Val(e);
                    case "checked": return e is IHtmlInputElement i && i.IsChecked;
                    case "selected": return e is IHtmlOptionElement o && o.IsSelected;
                    case "selectedIndex": return Ie.SelIdx(e);
                    case "options": return Coll(w, () => Ie.Opts(e));
                    case "elements": return Coll(w, () => Ie.Controls(e));
                    case "length": if (e.LocalName == "select") return Ie.Opts(e).Count; if (e.LocalName == "form") return Ie.Controls(e).Count; break;
                    case "text": return e is IHtmlOptionElement op ? op.Text : e.TextContent;
                    case "innerText": return Ie.Text(e);
                    case "textContent": return e.TextContent;
                    case "innerHTML": return e.InnerHtml;
                    case "outerHTML": return e.OuterHtml;
                    case "id": return e.Id ?? "";
                    case "name": return e.GetAttribute("name") ?? "";
                    case "type": return e is IHtmlInputElement t ? t.Type : e.GetAttribute("type") ?? "";
                    case "tagName": return e.TagName;
                    case "className": return e.GetAttribute("class") ?? "";
                    case "href": return e.HasAttribute("href") ? Ie.Get(w, e, "href") : null;
                    case "action": case "method": case "target": case "src": return e.GetAttribute(k) ?? "";
                    case "disabled": return e.HasAttribute("disabled");
                    case "form": return w.JsOf(Ie.FormOf(e));
                    case "parentNode": case "parentElement": return w.JsOf(e.ParentElement);
                    case "children": return Coll(w, () => e.Children);
                    // style here reads null for every name, so only values a script set on it come
                    // back. In a browser, style reflects the element's style attribute and changes
                    // how the element is drawn.
                    case "style": return style ?? (style = new JsObj(w.En, s => null));
                    case "getAttribute": return F(w, a => { string s = e.GetAttribute(S(A(a, 0))); return s == null ? JsValue.Null : (JsValue)s; });
                    case "setAttribute": return F(w, a => e.SetAttribute(S(A(a, 0)), S(A(a, 1))));
                    case "removeAttribute": return F(w, a => e.RemoveAttribute(S(A(a, 0))));
                    case "getElementsByTagName": return F(w, a => Coll(w, () => e.GetElementsByTagName(S(A(a, 0)))));
                    case "click": return F(w, a => Ie.Click(w, e));
                    case "submit": return F(w, a => Ie.Submit(w, e, null));
                    // focus, blur and select do nothing here; a browser moves the focus or selects
                    // the field's text.
                    case "focus": case "blur": case "select": return F(w, a => { });
                }
                if (e.LocalName == "form")
                {
                    AE c = Ie.Controls(e).FirstOrDefault(x => x.GetAttribute("name") == k || x.Id == k);
                    if (c != null) return w.JsOf(c);
                }
                return null;
            }, (k, v) =>
            {
                switch (k)
                {
                    case "value": Ie.SetVal(e, S(v)); return true;
                    case "checked": Ie.Check(e, TypeConverter.ToBoolean(v)); return true;
                    case "selected": Ie.Sel(e, TypeConverter.ToBoolean(v)); return true;
                    case "selectedIndex":
                        List<IHtmlOptionElement> os = Ie.Opts(e);
                        int n = (int)TypeConverter.ToNumber(v);
                        for (int j = 0; j < os.Count; j++) os[j].IsSelected = j == n;
                        return true;
                    case "innerText": case "textContent": e.TextContent = S(v); return true;
                    case "innerHTML": e.InnerHtml = S(v); return true;
                    case "disabled": Ie.Set(e, "disabled", TypeConverter.ToBoolean(v) ? "true" : "false"); return true;
                    case "className": e.SetAttribute("class", S(v)); return true;
                    case "action": case "method": case "target": case "id": case "name": case "href": case "src": e.SetAttribute(k, S(v)); return true;
                }
                return false;
            });
        }

        // XMLHttpRequest with the shared cookies; async answers arrive on a background thread, handled under the lock.
        static JsObj Xhr(Win w)
        {
            string method = "GET", url = null, text = "";
            bool bAsync = true;
            int state = 0, status = 0;
            Dictionary<string, string> hdr = new Dictionary<string, string>();
            JsObj o = null;
            Action<Tuple<string, string, string, int>> done = r =>
            {
                status = r.Item4;
                text = r.Item3;
                state = 4;
                foreach (string h in new[] { "onreadystatechange", "onload" })
                {
                    JsValue fn = o.Get(h);
                    if (fn.IsCallable()) w.Call(fn, o);
                }
            };
            o = new JsObj(w.En, k =>
            {
                switch (k)
                {
                    case "readyState": return state;
                    case "status": return status;
                    // statusText is "OK" only for 200 and empty otherwise, while a browser gives
                    // the server's reason phrase.
                    case "statusText": return status == 200 ? "OK" : "";
                    case "responseText": return text;
                    case "open": return F(w, a =>
                    {
                        method = S(A(a, 0)).ToUpperInvariant();
                        url = w.Abs(S(A(a, 1)));
                        bAsync = a.Length < 3 || TypeConverter.ToBoolean(a[2]);
                        state = 1;
                    });
                    case "setRequestHeader": return F(w, a => { hdr[S(A(a, 0))] = S(A(a, 1)); });
                    // abort is ignored here, so a sent request still completes and calls its
                    // handlers; a browser's abort cancels it.
                    case "abort": case "overrideMimeType": return F(w, a => { });
                    case "send": return F(w, a =>
                    {
                        string body = A(a, 0).IsNull() || A(a, 0).IsUndefined() ? null : S(A(a, 0));
                        if (!bAsync)
                        {
                            done(WebBrowser.Fetch(url, method, body, hdr));
                            return;
                        }
                        int gen = w.Gen;
                        new Thread(() =>
                        {
                            Tuple<string, string, string, int> r = WebBrowser.Fetch(url, method, body, hdr);
                            lock (WebBrowser.G)
                            {
                                if (!w.Dead && w.Gen == gen) done(r);
                            }
                        }) { IsBackground = true }.Start();
                    });
                }
                return null;
            });
            return o;
        }
    }
}
