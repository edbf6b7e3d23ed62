// Stand-in for the browser engine that IE is on Windows: IE's innerText, attributes, clicks and form submission.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using AngleSharp.Html.Dom;
using Jint;
using Jint.Native;
using AE = AngleSharp.Dom.IElement;
using AN = AngleSharp.Dom.INode;

namespace Mono.WebKit
{
    static class Ie
    {
        static readonly HashSet<string> s_block = new HashSet<string>("address blockquote body caption center dd div dl dt fieldset form frameset h1 h2 h3 h4 h5 h6 hr html li ol option p pre table tbody tfoot thead tr ul".Split(' '));
        static readonly HashSet<string> s_skip = new HashSet<string>("head noscript script style template title".Split(' '));
        const string Ctl = "input,select,textarea,button";

        // IE's innerText: <br> and block ends become "\r\n", cells are tab-separated, each line trimmed.
        internal static string Text(AE e)
        {
            StringBuilder sb = new StringBuilder();
            Walk(e, sb, false, true);
            return string.Join("\r\n", sb.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None).Select(l => l.Trim(' '))).Trim();
        }

        static void Walk(AN n, StringBuilder sb, bool pre, bool root)
        {
            if (n.NodeType == AngleSharp.Dom.NodeType.Text)
            {
                string t = n.TextContent;
                if (pre)
                {
                    sb.Append(t.Replace("\r\n", "\n").Replace("\n", "\r\n"));
                    return;
                }
                t = Regex.Replace(t, @"[ \t\r\n\f]+", " ");
                if (t.StartsWith(" ") && (sb.Length == 0 || " \t\n".IndexOf(sb[sb.Length - 1]) >= 0)) t = t.Substring(1);
                sb.Append(t);
                return;
            }
            AE e = n as AE;
            if (e == null) return;
            string tag = e.LocalName;
            if (s_skip.Contains(tag) && !root) return;
            if (tag == "br")
            {
                sb.Append("\r\n");
                return;
            }
            if (!root && (tag == "td" || tag == "th") && e.PreviousElementSibling != null)
            {
                if (sb.Length > 0 && sb[sb.Length - 1] == ' ') sb.Length--;
                sb.Append('\t');
            }
            bool bBlock = s_block.Contains(tag);
            if (bBlock) Line(sb);
            foreach (AN c in e.ChildNodes) Walk(c, sb, pre || tag == "pre" || tag == "textarea", false);
            if (bBlock) Line(sb);
        }

        static void Line(StringBuilder sb)
        {
            if (sb.Length > 0 && sb[sb.Length - 1] != '\n') sb.Append("\r\n");
        }

        static bool Truthy(string v) => !(string.IsNullOrEmpty(v) || v.Equals("false", StringComparison.OrdinalIgnoreCase));

        // IE's getAttribute: live value, "true"/"false" for checked/selected/disabled, absolute href, "" when missing.
        internal static string Get(Win w, AE e, string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "value": return Val(e);
                case "checked": return (e is IHtmlInputElement i ? i.IsChecked : e.HasAttribute("checked")) ? "true" : "false";
                case "selected": return (e is IHtmlOptionElement o ? o.IsSelected : e.HasAttribute("selected")) ? "true" : "false";
                case "disabled": return e.HasAttribute("disabled") ? "true" : "false";
                case "href":
                    string h = e.GetAttribute("href");
                    return h == null ? "" : h.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase) ? h : w.Abs(h);
                case "type": if (e is IHtmlInputElement ii) return ii.Type; break;
                case "classname": name = "class"; break;
            }
            return e.GetAttribute(name) ?? "";
        }

        // IE's setAttribute: value/checked/selected set the live property.
        internal static void Set(AE e, string name, string v)
        {
            switch (name.ToLowerInvariant())
            {
                case "value": SetVal(e, v); return;
                case "checked": if (e is IHtmlInputElement) { Check(e, Truthy(v)); return; } break;
                case "selected": if (e is IHtmlOptionElement) { Sel(e, Truthy(v)); return; } break;
                case "disabled": if (Truthy(v)) e.SetAttribute("disabled", "disabled"); else e.RemoveAttribute("disabled"); return;
                case "classname": name = "class"; break;
            }
            e.SetAttribute(name, v);
        }

        internal static string Val(AE e)
        {
            IHtmlInputElement i = e as IHtmlInputElement;
            if (i != null) return (i.Type == "checkbox" || i.Type == "radio") && !e.HasAttribute("value") ? "on" : i.Value;
            if (e is IHtmlSelectElement)
            {
                int n = SelIdx(e);
                return n < 0 ? "" : Opts(e)[n].Value;
            }
            if (e is IHtmlTextAreaElement t) return t.Value;
            if (e is IHtmlOptionElement o) return o.Value;
            return e.GetAttribute("value") ?? "";
        }

        internal static void SetVal(AE e, string v)
        {
            if (e is IHtmlInputElement i) i.Value = v;
            else if (e is IHtmlTextAreaElement t) t.Value = v;
            else if (e is IHtmlSelectElement) foreach (IHtmlOptionElement o in Opts(e)) o.IsSelected = o.Value == v;
            else e.SetAttribute("value", v);
        }

        internal static List<IHtmlOptionElement> Opts(AE s) => s.QuerySelectorAll("option").OfType<IHtmlOptionElement>().ToList();

        internal static int SelIdx(AE s)
        {
            List<IHtmlOptionElement> l = Opts(s);
            int n = l.FindIndex(o => o.IsSelected);
            return n < 0 && l.Count > 0 && !s.HasAttribute("multiple") ? 0 : n;
        }

        internal static void Sel(AE e, bool b)
        {
            IHtmlOptionElement o = e as IHtmlOptionElement;
            if (o == null) return;
            AE s = Anc(e, "select");
            if (b && s != null && !s.HasAttribute("multiple")) foreach (IHtmlOptionElement x in Opts(s)) x.IsSelected = false;
            o.IsSelected = b;
        }

        internal static void Check(AE e, bool b)
        {
            IHtmlInputElement i = e as IHtmlInputElement;
            if (i == null) return;
            if (b && i.Type == "radio")
            {
                AE f = FormOf(e);
                IEnumerable<AE> group = f != null ? Controls(f) : e.Owner.QuerySelectorAll("input").ToList();
                foreach (IHtmlInputElement x in group.OfType<IHtmlInputElement>()) if (x.Type == "radio" && x.Name == i.Name) x.IsChecked = false;
            }
            i.IsChecked = b;
        }

        internal static AE Anc(AE e, string tag)
        {
            for (AE p = e.ParentElement; p != null; p = p.ParentElement) if (p.LocalName == tag) return p;
            return null;
        }

        // A form's controls; a form the parser closed at once (a form inside a table) owns the loose controls after it.
        internal static List<AE> Controls(AE form)
        {
            List<AE> l = form.QuerySelectorAll(Ctl).ToList();
            if (l.Count > 0) return l;
            bool bOn = false;
            foreach (AE x in form.Owner.QuerySelectorAll("form," + Ctl))
            {
                if (x.LocalName == "form") bOn = x == form;
                else if (bOn && Anc(x, "form") == null) l.Add(x);
            }
            return l;
        }

        internal static AE FormOf(AE e) => Anc(e, "form") ?? e.Owner.QuerySelectorAll("form").FirstOrDefault(f => Controls(f).Contains(e));

        // Runs an on... handler (a function set by script, or the attribute's code); false when it returned false.
        internal static bool Fire(Win w, AE e, string ev)
        {
            ev = ev.ToLowerInvariant();
            JsValue js = w.JsOf(e);
            JsValue fn = js.AsObject().Get(ev);
            if (!fn.IsCallable())
            {
                string code = e.GetAttribute(ev);
                if (string.IsNullOrEmpty(code)) return true;
                try
                {
                    // The code gets an event parameter, but Call passes no arguments, so event is
                    // undefined inside it, unlike IE, where event names the current event.
                    fn = w.En.Evaluate("(function(event){" + code + "\n})");
                }
                catch (System.Exception x)
                {
                    Console.Error.WriteLine("mono-webkit: script error in " + w.Url + ": " + x.Message);
                    return true;
                }
            }
            JsValue r = w.Call(fn, js);
            return !(r.IsBoolean() && !r.AsBoolean());
        }

        // A click as IE does it: checkbox/radio state, onclick, then the link, or the form's onsubmit and submission.
        internal static void Click(Win w, AE e)
        {
            string tag = e.LocalName;
            string type = (e.GetAttribute("type") ?? (tag == "button" ? "submit" : "")).ToLowerInvariant();
            IHtmlInputElement i = e as IHtmlInputElement;
            bool bWas = i != null && i.IsChecked;
            if (i != null && type == "checkbox") i.IsChecked = !bWas;
            else if (i != null && type == "radio") Check(e, true);
            if (!Fire(w, e, "onclick"))
            {
                if (i != null && type == "checkbox") i.IsChecked = bWas;
                return;
            }
            if (tag == "a")
            {
                string href = e.GetAttribute("href");
                // A link to # or to a fragment does nothing, while IE scrolls to the target and
                // updates the address.
                if (string.IsNullOrEmpty(href) || href.StartsWith("#")) return;
                if (href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) w.Run(Uri.UnescapeDataString(href.Substring(11)));
                else w.Find(e.GetAttribute("target")).Go(w.Abs(href));
            }
            else if ((tag == "input" && (type == "submit" || type == "image")) || (tag == "button" && type == "submit"))
            {
                AE f = FormOf(e);
                if (f != null && Fire(w, f, "onsubmit")) Submit(w, f, e);
            }
        }

        // Submits a form (urlencoded GET or POST) into its target window, with the clicked button's name=value.
        internal static void Submit(Win w, AE form, AE by)
        {
            if (form.LocalName != "form") return;
            List<string> data = new List<string>();
            Action<string, string> add = (n, v) => data.Add(WebUtility.UrlEncode(n) + "=" + WebUtility.UrlEncode(v));
            foreach (AE c in Controls(form))
            {
                string name = c.GetAttribute("name");
                string type = (c.GetAttribute("type") ?? (c.LocalName == "button" ? "submit" : "")).ToLowerInvariant();
                // File inputs are left out of the data, while IE sends them, empty when no file is
                // chosen.
                if (string.IsNullOrEmpty(name) || c.HasAttribute("disabled") || type == "file" || type == "reset") continue;
                if (c.LocalName == "select")
                {
                    List<IHtmlOptionElement> os = Opts(c);
                    int n = SelIdx(c);
                    foreach (IHtmlOptionElement o in os.Where((o, k) => o.IsSelected || k == n)) add(name, o.Value);
                }
                else if (c.LocalName == "button" || type == "submit" || type == "button" || type == "image")
                {
                    if (c != by) continue;
                    if (type == "image")
                    {
                        // Image buttons always report 0,0, where IE sends the click's coordinates.
                        add(name + ".x", "0");
                        add(name + ".y", "0");
                    }
                    else add(name, Val(c));
                }
                else if ((type == "checkbox" || type == "radio") && !((IHtmlInputElement)c).IsChecked) continue;
                else add(name, Val(c));
            }
            // The form's enctype is not read: data is always urlencoded, while IE sends multipart
            // data for multipart/form-data forms.
            string q = string.Join("&", data);
            string action = form.GetAttribute("action");
            string url = w.Abs(string.IsNullOrEmpty(action) ? w.Url : action);
            Win t = w.Find(form.GetAttribute("target"));
            if ((form.GetAttribute("method") ?? "").Equals("post", StringComparison.OrdinalIgnoreCase)) t.Go(url, "POST", q);
            else t.Go(url.Split('?', '#')[0] + "?" + q);
        }
    }
}
