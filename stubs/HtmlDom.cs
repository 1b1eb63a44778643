// Stand-in for Internet Explorer's document object model: a page parsed with HtmlAgilityPack behind the fubhtml and mshtml interfaces; no script, no layout: sizes, positions and scrolling are those of the browser's text view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace fubhtml
{
    /// <summary>
    /// One loaded page. Each node of the parsed tree is handed out as one object (same node, same
    /// object). Text ranges count characters in the body's text: each text node decoded, runs of
    /// white space made one space, script and style left out.
    /// </summary>
    public class HTMLDocumentClass : IHTMLDocument2, IHTMLDocument3, IHTMLDocument5, IDocumentSelector,
        IDisplayServices, IMarkupServices, IOleContainer, IEnumUnknown, mshtml.IHTMLDocument2
    {
        internal readonly HtmlDocument Html = new HtmlDocument();
        internal readonly Action<string, bool> Navigate;
        internal HTMLElementClass Active;
        readonly Dictionary<HtmlNode, HTMLDOMNodeClass> nodes = new Dictionary<HtmlNode, HTMLDOMNodeClass>();
        readonly string address, encoding;
        readonly HTMLWindowClass window;
        readonly HTMLSelectionObjectClass sel;

        /// <param name="navigate">what window.navigate and a link's click do (with true for a new window); null for none</param>
        public HTMLDocumentClass(string url, string html, string charset, Action<string, bool> navigate)
        {
            address = url;
            encoding = charset;
            Navigate = navigate;
            Html.LoadHtml(html);
            HtmlNode root = Html.DocumentNode, top = root.Element("html");
            if (top == null)
            {
                top = Html.CreateElement("html");
                foreach (HtmlNode n in root.ChildNodes.Where(n => !IsDoctype(n)).ToList()) { n.Remove(); top.AppendChild(n); }
                root.AppendChild(top);
            }
            if (top.Element("body") == null)
            {
                HtmlNode b = Html.CreateElement("body");
                foreach (HtmlNode n in top.ChildNodes.Where(n => n.Name != "head").ToList()) { n.Remove(); b.AppendChild(n); }
                top.AppendChild(b);
            }
            if (top.Element("head") == null) top.PrependChild(Html.CreateElement("head"));
            window = new HTMLWindowClass(this);
            sel = new HTMLSelectionObjectClass(this);
        }

        static bool IsDoctype(HtmlNode n)
        {
            return n.NodeType == HtmlNodeType.Comment && n.OuterHtml.StartsWith("<!doctype", StringComparison.OrdinalIgnoreCase);
        }

        internal HTMLDOMNodeClass Wrap(HtmlNode n)
        {
            if (n == null || n.NodeType == HtmlNodeType.Document) return null;
            HTMLDOMNodeClass o;
            if (!nodes.TryGetValue(n, out o))
            {
                if (n.NodeType != HtmlNodeType.Element) o = new HTMLDOMNodeClass(this, n);
                else if (n.Name == "a") o = new HTMLAnchorElementClass(this, n);
                else if (n.Name == "img") o = new HTMLImgClass(this, n);
                else o = new HTMLElementClass(this, n);
                nodes[n] = o;
            }
            return o;
        }

        internal HTMLElementClass Element(HtmlNode n)
        {
            return Wrap(n) as HTMLElementClass;
        }

        internal HTMLElementCollectionClass Elements(IEnumerable<HtmlNode> list)
        {
            return new HTMLElementCollectionClass(list.Where(n => n.NodeType == HtmlNodeType.Element).Select(n => (object)Wrap(n)));
        }

        internal IEnumerable<HtmlNode> AllNodes { get { return Html.DocumentNode.Descendants().Where(n => n.NodeType == HtmlNodeType.Element); } }
        internal HtmlNode Top { get { return Html.DocumentNode.Element("html"); } }
        internal HtmlNode Body { get { return Top.Element("body"); } }

        /// <summary>Nodes parsed from an HTML fragment, not yet in the tree.</summary>
        internal List<HtmlNode> Fragment(string html)
        {
            HtmlNode tmp = Html.CreateElement("div");
            tmp.InnerHtml = html ?? "";
            List<HtmlNode> list = tmp.ChildNodes.ToList();
            foreach (HtmlNode n in list) n.Remove();
            return list;
        }

        internal string Resolve(string v)
        {
            HtmlNode b = AllNodes.FirstOrDefault(n => n.Name == "base" && n.Attributes["href"] != null);
            Uri bu, r;
            if (Uri.TryCreate(b != null ? b.GetAttributeValue("href", "") : address, UriKind.Absolute, out bu) && Uri.TryCreate(bu, v, out r)) return r.AbsoluteUri;
            return v;
        }

        #region text model
        internal class Seg { public HtmlNode Node; public int Start; public string Text; public int End { get { return Start + Text.Length; } } }

        /// <summary>The body's text: its text nodes in order, and the span of each element.</summary>
        internal class TextModel
        {
            public readonly List<Seg> Segs = new List<Seg>();
            public readonly Dictionary<HtmlNode, int[]> Spans = new Dictionary<HtmlNode, int[]>();
            public readonly StringBuilder Text = new StringBuilder();

            public TextModel(HtmlNode root) { Walk(root); }

            void Walk(HtmlNode n)
            {
                if (n.NodeType == HtmlNodeType.Text)
                {
                    string t = NodeText(n);
                    if (t.Length == 0) return;
                    Segs.Add(new Seg { Node = n, Start = Text.Length, Text = t });
                    Text.Append(t);
                }
                else if (n.NodeType == HtmlNodeType.Element && n.Name != "script" && n.Name != "style" && n.Name != "title")
                {
                    int s = Text.Length;
                    foreach (HtmlNode c in n.ChildNodes) Walk(c);
                    Spans[n] = new int[] { s, Text.Length };
                }
            }

            public Seg At(int pos)
            {
                return Segs.FirstOrDefault(g => g.Start <= pos && pos < g.End);
            }

            /// <summary>The deepest element holding both ends.</summary>
            public HtmlNode Parent(int start, int end, HtmlNode body)
            {
                Seg g = At(start) ?? Segs.LastOrDefault(x => x.End <= start);
                HtmlNode n = g == null ? body : g.Node.ParentNode;
                int[] s;
                while (n != body && !(Spans.TryGetValue(n, out s) && s[0] <= start && end <= s[1])) n = n.ParentNode;
                return n;
            }
        }

        internal static string NodeText(HtmlNode n)
        {
            return Regex.Replace(HtmlEntity.DeEntitize(((HtmlTextNode)n).Text), @"[ \t\r\n\f]+", " ");
        }

        internal static string Escape(string t)
        {
            return t.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        internal TextModel Model() { return new TextModel(Body); }

        internal string TextOf(HtmlNode n)
        {
            return n.NodeType == HtmlNodeType.Element ? new TextModel(n).Text.ToString() : n.NodeType == HtmlNodeType.Text ? NodeText(n) : "";
        }

        /// <summary>Splits the text node holding pos so that pos falls between two nodes.</summary>
        void Split(int pos)
        {
            Seg g = Model().At(pos);
            if (g == null || g.Start == pos) return;
            int k = pos - g.Start;
            ((HtmlTextNode)g.Node).Text = Escape(g.Text.Substring(0, k));
            g.Node.ParentNode.InsertAfter(Html.CreateTextNode(Escape(g.Text.Substring(k))), g.Node);
        }

        /// <summary>Puts html in place of the text from start to end; returns where the pasted text ends.</summary>
        internal int Paste(int start, int end, string html)
        {
            Split(end);
            Split(start);
            TextModel m = Model();
            Seg at = m.Segs.FirstOrDefault(g => g.Start >= start);
            List<HtmlNode> list = Fragment(html);
            foreach (HtmlNode n in list)
            {
                if (at != null) at.Node.ParentNode.InsertBefore(n, at.Node);
                else Body.AppendChild(n);
            }
            foreach (Seg g in m.Segs.Where(g => g.Start >= start && g.End <= end)) g.Node.Remove();
            Changed();
            return start + list.Sum(n => TextOf(n).Length);
        }

        internal string HtmlOf(int start, int end)
        {
            TextModel m = Model();
            HtmlNode p = m.Parent(start, end, Body);
            StringBuilder sb = new StringBuilder();
            int[] s = m.Spans[p];
            if (p != Body && s[0] == start && s[1] == end) Emit(p, start, end, m, sb);
            else foreach (HtmlNode c in p.ChildNodes) Emit(c, start, end, m, sb);
            return sb.ToString();
        }

        static void Emit(HtmlNode n, int start, int end, TextModel m, StringBuilder sb)
        {
            int[] s;
            if (n.NodeType == HtmlNodeType.Text)
            {
                Seg g = m.Segs.FirstOrDefault(x => x.Node == n);
                if (g == null) return;
                int a = Math.Max(start, g.Start), b = Math.Min(end, g.End);
                if (a < b) sb.Append(Escape(g.Text.Substring(a - g.Start, b - a)));
            }
            else if (m.Spans.TryGetValue(n, out s) && (s[0] == s[1] ? start <= s[0] && s[0] < end : s[1] > start && s[0] < end))
            {
                if (start <= s[0] && s[1] <= end) { sb.Append(n.OuterHtml); return; }
                sb.Append("<" + n.Name + string.Concat(n.Attributes.Select(x => " " + x.Name + "=\"" + x.Value + "\"")) + ">");
                foreach (HtmlNode c in n.ChildNodes) Emit(c, start, end, m, sb);
                sb.Append("</" + n.Name + ">");
            }
        }

        /// <summary>The page as plain lines, for the browser's view.</summary>
        internal string PlainText()
        {
            StringBuilder sb = new StringBuilder();
            Plain(Body, sb);
            return Regex.Replace(sb.ToString(), @" *\r\n[ \r\n]*", "\r\n").Trim();
        }

        static readonly string[] Blocks = { "br", "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "table", "ul", "ol", "dl", "dt", "dd", "pre", "blockquote", "form", "hr" };

        static void Plain(HtmlNode n, StringBuilder sb)
        {
            if (n.NodeType == HtmlNodeType.Text) sb.Append(NodeText(n));
            if (n.NodeType != HtmlNodeType.Element || n.Name == "script" || n.Name == "style" || n.Name == "title") return;
            bool block = Blocks.Contains(n.Name);
            if (block) sb.Append("\r\n");
            foreach (HtmlNode c in n.ChildNodes) Plain(c, sb);
            if (block) sb.Append("\r\n");
        }
        #endregion

        #region view
        /// <summary>The browser's text view, which shows the title and the page's text; where a job needs geometry, the page answers what it shows.</summary>
        internal System.Windows.Forms.TextBox View;
        TextModel shown;        // the body's text as the view shows it
        int[] at;               // where each of its characters shows in the view's text, -1 where a space is left out
        bool stale;

        /// <summary>Shows the title and the page's text in the view.</summary>
        internal void Render()
        {
            stale = false;
            shown = Model();
            string t = shown.Text.ToString(), head = (title != "" ? title : address) + "\r\n\r\n", v = head + PlainText();
            Scroll = Point.Empty;   // Mono's text box fails on a shorter text while scrolled
            View.Text = v;
            at = new int[t.Length];
            for (int i = 0, j = head.Length; i < t.Length; i++)
            {
                while (j < v.Length && v[j] != t[i] && (v[j] == '\r' || v[j] == '\n')) j++;
                at[i] = j < v.Length && v[j] == t[i] ? j++ : -1;
            }
        }

        /// <summary>A change of the DOM: the view shows the page again once the message loop runs, or before geometry is read.</summary>
        internal void Changed()
        {
            if (View == null || stale) return;
            stale = true;
            System.Windows.Forms.Timer next = new System.Windows.Forms.Timer { Interval = 1 };
            next.Tick += delegate { next.Dispose(); Layout(); };
            next.Start();
        }

        /// <summary>Shows a changed page again at the same scroll position and selection.</summary>
        void Layout()
        {
            if (!stale || View == null) return;
            Point o = Scroll;
            int s = View.SelectionStart, l = View.SelectionLength;
            Render();
            View.Select(s, l);
            Scroll = o;
        }

        static readonly FieldInfo[] bars = { typeof(System.Windows.Forms.TextBoxBase).GetField("hscroll", BindingFlags.NonPublic | BindingFlags.Instance), typeof(System.Windows.Forms.TextBoxBase).GetField("vscroll", BindingFlags.NonPublic | BindingFlags.Instance) };

        /// <summary>The view's scroll position (Mono's scroll bars of the text box), within 0 and the scroll size less the client size.</summary>
        internal Point Scroll
        {
            get { return View == null ? Point.Empty : new Point(((System.Windows.Forms.ScrollBar)bars[0].GetValue(View)).Value, ((System.Windows.Forms.ScrollBar)bars[1].GetValue(View)).Value); }
            set
            {
                if (View == null) return;
                int[] v = { value.X, value.Y }, max = { ScrollSize.Width - ClientSize.Width, ScrollSize.Height - ClientSize.Height };
                for (int i = 0; i < 2; i++)
                {
                    System.Windows.Forms.ScrollBar b = (System.Windows.Forms.ScrollBar)bars[i].GetValue(View);
                    b.Value = Math.Max(b.Minimum, Math.Min(Math.Min(v[i], max[i]), b.Maximum - b.LargeChange + 1));
                }
            }
        }

        internal Size ClientSize { get { return View == null ? Size.Empty : View.ClientSize; } }
        internal Size ScrollSize { get { return View == null ? Size.Empty : new Size(View.ClientSize.Width, Pos(View.TextLength).Y + View.Font.Height); } }

        /// <summary>Where a character of the view's text shows, from the text's start.</summary>
        Point Pos(int i)
        {
            return View.GetPositionFromCharIndex(i) - (Size)View.GetPositionFromCharIndex(0);
        }

        /// <summary>Where the view shows the text of a node, [start, end) in the view's text (the body and the document element: all of it); null if nowhere.</summary>
        int[] Shown(HtmlNode n)
        {
            int[] s;
            if (View == null) return null;
            Layout();
            if (n == Body || n == Top) return new int[] { 0, View.TextLength };
            if (!shown.Spans.TryGetValue(n, out s)) return null;
            int a = s[0], b = s[1];
            while (a < b && at[a] < 0) a++;
            while (a < b && at[b - 1] < 0) b--;
            return a == b ? null : new int[] { at[a], at[b - 1] + 1 };
        }

        /// <summary>The lines where the view shows a node's text, relative to the view's client area as IE's client rects are; none if it shows no text.</summary>
        internal List<HTMLRectClass> Rects(HtmlNode n)
        {
            List<HTMLRectClass> list = new List<HTMLRectClass>();
            int[] r = Shown(n);
            if (r == null) return list;
            Point p = Pos(r[0]), q = Pos(r[1]), o = Scroll;
            int h = View.Font.Height;
            for (int y = p.Y; y <= q.Y; y += h)
            {
                int left = y == p.Y ? p.X : 0, right = y == q.Y ? q.X : View.ClientSize.Width;
                if (left < right) list.Add(new HTMLRectClass { left = left - o.X, top = y - o.Y, right = right - o.X, bottom = y + h - o.Y });
            }
            return list;
        }

        /// <summary>Where the view shows a character of the body's text, relative to its client area.</summary>
        internal Point ClientPoint(int i)
        {
            if (View == null) return Point.Empty;
            Layout();
            while (i < at.Length && at[i] < 0) i++;
            return Pos(i < at.Length ? at[i] : View.TextLength) - (Size)Scroll;
        }

        /// <summary>The address of the link whose text the view shows at a point of its client area; null if none.</summary>
        internal string LinkAt(Point p)
        {
            if (View == null) return null;
            int i = View.GetCharIndexFromPosition(p + (Size)Scroll);     // Mono's text box takes the point from the text's start
            HtmlNode a = AllNodes.Where(n => n.Name == "a" && n.Attributes["href"] != null).FirstOrDefault(n => { int[] r = Shown(n); return r != null && r[0] <= i && i < r[1]; });
            return a == null ? null : Element(a).href;
        }
        #endregion

        public IHTMLElement activeElement { get { return Active ?? body; } }
        public IHTMLElementCollection all { get { return Elements(AllNodes); } }
        public IHTMLElement body { get { return Element(Body); } }
        public string charset { get { return encoding; } }
        public IHTMLElement createElement(string eTag) { return Element(Html.CreateElement(eTag.ToLowerInvariant())); }

        /// <summary>Adds a link to the sheet in the head, as IE does; the sheet is not read.</summary>
        public IHTMLStyleSheet createStyleSheet(string bstrHref, int lIndex)
        {
            HtmlNode link = Html.CreateElement("link");
            link.SetAttributeValue("rel", "stylesheet");
            link.SetAttributeValue("href", bstrHref);
            Top.Element("head").AppendChild(link);
            return new HTMLStyleSheetClass(link);
        }

        /// <summary>
        /// Gives the body for any point, even one outside the view; IE gives the element drawn at
        /// that point, and null for a point outside the client area.
        /// </summary>
        public IHTMLElement elementFromPoint(int x, int y) { return body; }

        /// <summary>Only "Unselect" does something here.</summary>
        public bool execCommand(string cmdID, bool showUI, object value)
        {
            // Any other command, including those IE carries out such as Copy, SelectAll or Bold,
            // changes nothing here and gives false.
            if (!string.Equals(cmdID, "Unselect", StringComparison.OrdinalIgnoreCase)) return false;
            sel.Range = null;
            return true;
        }

        public IHTMLElementCollection forms { get { return Elements(AllNodes.Where(n => n.Name == "form")); } }
        public FramesCollection frames { get { return window; } }
        public IHTMLElementCollection images { get { return Elements(AllNodes.Where(n => n.Name == "img")); } }
        public IHTMLElementCollection links { get { return Elements(AllNodes.Where(n => (n.Name == "a" || n.Name == "area") && n.Attributes["href"] != null)); } }
        public IHTMLLocation location { get { return new HTMLLocationClass(address); } }
        public IHTMLWindow2 parentWindow { get { return window; } }

        public string protocol
        {
            get
            {
                string s = address.Split(':')[0].ToLowerInvariant();
                return s == "file" ? "File Protocol" : s == "http" ? "HyperText Transfer Protocol" : s == "https" ? "HyperText Transfer Protocol with Privacy" : "Unknown Protocol";
            }
        }

        public IHTMLSelectionObject selection { get { return sel; } }

        public HTMLStyleSheetsCollection styleSheets
        {
            get
            {
                return new HTMLElementCollectionClass(AllNodes.Where(n => n.Name == "style" || n.Name == "link" && n.GetAttributeValue("rel", "").ToLowerInvariant().Split(' ').Contains("stylesheet"))
                    .Select(n => (object)new HTMLStyleSheetClass(n)));
            }
        }

        public string title
        {
            get
            {
                HtmlNode t = Top.Descendants("title").FirstOrDefault();
                return t == null ? "" : Regex.Replace(HtmlEntity.DeEntitize(t.InnerText), @"\s+", " ").Trim();
            }
        }

        public string url { get { return address; } }

        public IHTMLElement documentElement { get { return Element(Top); } }
        public IHTMLElement getElementById(string v) { return Element(AllNodes.FirstOrDefault(n => n.GetAttributeValue("id", null) == v)); }

        public string compatMode { get { return Html.DocumentNode.ChildNodes.Any(IsDoctype) ? "CSS1Compat" : "BackCompat"; } }

        public IHTMLElement querySelector(string v) { return Element(Selector.Select(AllNodes, v).FirstOrDefault()); }
        public IHTMLDOMChildrenCollection querySelectorAll(string v) { return Elements(Selector.Select(AllNodes, v)); }

        // No layout: there is no caret and there are no pointers.
        public void CreateDisplayPointer(out IDisplayPointer ppDispPointer) { ppDispPointer = null; }
        public void GetCaret(out IHTMLCaret ppCaret) { ppCaret = null; }
        public void CreateMarkupPointer(out IMarkupPointer ppPointer) { ppPointer = null; }
        public void MovePointersToRange(IHTMLTxtRange pIRange, IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish) { }
        public void MoveRangeToPointers(IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish, IHTMLTxtRange pIRange) { }

        // Frames are not loaded: the enumeration of embedded objects is empty.
        public void EnumObjects(int grfFlags, out IEnumUnknown ppenum) { ppenum = this; }
        public void RemoteNext(int celt, ref object rgelt, ref uint pceltFetched) { rgelt = null; pceltFetched = 0; }
        public void Skip(uint celt) { }

        mshtml.IHTMLElementCollection mshtml.IHTMLDocument2.all { get { return Elements(AllNodes); } }
        mshtml.IHTMLElement mshtml.IHTMLDocument2.body { get { return Element(Body); } }
        mshtml.IHTMLElementCollection mshtml.IHTMLDocument2.links { get { return (mshtml.IHTMLElementCollection)links; } }
    }

    /// <summary>A node of the tree; text and comment nodes are only this.</summary>
    public class HTMLDOMNodeClass : IHTMLDOMNode
    {
        internal readonly HTMLDocumentClass Doc;
        internal readonly HtmlNode Node;

        internal HTMLDOMNodeClass(HTMLDocumentClass doc, HtmlNode node)
        {
            Doc = doc;
            Node = node;
        }

        public IHTMLDOMNode appendChild(IHTMLDOMNode newChild)
        {
            HtmlNode n = ((HTMLDOMNodeClass)newChild).Node;
            if (n.ParentNode != null) n.Remove();
            Node.AppendChild(n);
            Doc.Changed();
            return newChild;
        }

        public object childNodes { get { return new HTMLElementCollectionClass(Node.ChildNodes.Select(n => (object)Doc.Wrap(n))); } }
        public IHTMLDOMNode firstChild { get { return Doc.Wrap(Node.FirstChild); } }
        public IHTMLDOMNode nextSibling { get { return Doc.Wrap(Node.NextSibling); } }
        public string nodeName { get { return Node.NodeType == HtmlNodeType.Element ? Node.Name.ToUpperInvariant() : Node.Name; } }
        public IHTMLDOMNode parentNode { get { return Doc.Wrap(Node.ParentNode); } }

        public IHTMLDOMNode removeChild(IHTMLDOMNode oldChild)
        {
            Node.RemoveChild(((HTMLDOMNodeClass)oldChild).Node);
            Doc.Changed();
            return oldChild;
        }
    }

    /// <summary>
    /// An element. The element-kind interfaces (body, iframe, form, input, ...) answer from the
    /// element's own attributes, so every element has them; anchors and images have their own class.
    /// </summary>
    public class HTMLElementClass : HTMLDOMNodeClass, IHTMLElement, IHTMLElement2, IHTMLElement3, IElementSelector,
        IHTMLBodyElement, HTMLBody, HTMLIFrame, IHTMLBaseElement, IHTMLLinkElement, IHTMLInputElement, IHTMLImgElement,
        IHTMLMapElement, IHTMLFormElement, mshtml.IHTMLElement, mshtml.IHTMLBodyElement
    {
        HTMLWindowClass frameWindow;

        internal HTMLElementClass(HTMLDocumentClass doc, HtmlNode node) : base(doc, node) { }

        string Attr(string name) { return Node.Attributes[name] == null ? null : HtmlEntity.DeEntitize(Node.Attributes[name].Value); }

        IEnumerable<HtmlNode> Descendants { get { return Node.Descendants().Where(n => n.NodeType == HtmlNodeType.Element); } }

        void Insert(string where, List<HtmlNode> list)
        {
            switch (where.ToLowerInvariant())
            {
                case "beforebegin": foreach (HtmlNode n in list) Node.ParentNode.InsertBefore(n, Node); break;
                case "afterbegin": for (int i = list.Count - 1; 0 <= i; i--) Node.PrependChild(list[i]); break;
                case "beforeend": foreach (HtmlNode n in list) Node.AppendChild(n); break;
                case "afterend": for (int i = list.Count - 1; 0 <= i; i--) Node.ParentNode.InsertAfter(list[i], Node); break;
                default: throw new ArgumentException(where);
            }
            Doc.Changed();
        }

        public object all { get { return Doc.Elements(Descendants); } }
        public object children { get { return Doc.Elements(Node.ChildNodes); } }
        public string className { get { return Attr("class") ?? ""; } set { Node.SetAttributeValue("class", value); } }

        /// <summary>No script runs; a link's click follows the link, in a new window when its target names no frame of the page.</summary>
        public void click()
        {
            string t = Attr("target") ?? "";
            bool blank = t != "" && !Regex.IsMatch(t, "^_(self|parent|top)$", RegexOptions.IgnoreCase) && !Doc.AllNodes.Any(n => (n.Name == "frame" || n.Name == "iframe") && n.GetAttributeValue("name", "") == t);
            if ((Node.Name == "a" || Node.Name == "area") && Attr("href") != null && Doc.Navigate != null) Doc.Navigate(Doc.Resolve(Attr("href")), blank);
        }

        public object document { get { return Doc; } }
        public object getAttribute(string strAttributeName, int lFlags) { string n = strAttributeName.ToLowerInvariant(); return Attr(n == "classname" ? "class" : n == "htmlfor" ? "for" : n); }
        public string id { get { return Attr("id") ?? ""; } set { Node.SetAttributeValue("id", value); } }
        public string innerHTML { get { return Node.InnerHtml; } set { Node.InnerHtml = value ?? ""; Doc.Changed(); } }
        public string innerText { get { return Doc.TextOf(Node); } }
        public void insertAdjacentHTML(string where, string html) { Insert(where, Doc.Fragment(html)); }
        public int offsetHeight { get { HTMLRectClass b = Bounds(false); return b.bottom - b.top; } }
        public int offsetLeft { get { return Bounds(true).left; } }
        /// <summary>
        /// Always null here; IE gives the nearest positioned ancestor, or the body.
        /// </summary>
        public IHTMLElement offsetParent { get { return null; } }
        public int offsetTop { get { return Bounds(true).top; } }
        public int offsetWidth { get { HTMLRectClass b = Bounds(false); return b.right - b.left; } }
        public string outerHTML
        {
            get { return Node.OuterHtml; }
            set
            {
                Insert("beforebegin", Doc.Fragment(value));
                Node.Remove();
            }
        }
        public IHTMLElement parentElement { get { return Doc.Element(Node.ParentNode); } }
        public void setAttribute(string strAttributeName, object AttributeValue, int lFlags) { Node.SetAttributeValue(strAttributeName.ToLowerInvariant(), Convert.ToString(AttributeValue)); }
        public string tagName { get { return Node.Name.ToUpperInvariant(); } }

        /// <summary>The body and the document element: their client size is the view's, their scroll size and position the view's text's.</summary>
        bool Page { get { return Node == Doc.Body || Node == Doc.Top; } }

        /// <summary>The bounds of the element's client rects, in the page's coordinates (scrolled) if page; empty if it shows no text.</summary>
        HTMLRectClass Bounds(bool page)
        {
            List<HTMLRectClass> r = Doc.Rects(Node);
            Point o = page ? Doc.Scroll : Point.Empty;
            return r.Count == 0 ? new HTMLRectClass() : new HTMLRectClass { left = r.Min(x => x.left) + o.X, top = r.Min(x => x.top) + o.Y, right = r.Max(x => x.right) + o.X, bottom = r.Max(x => x.bottom) + o.Y };
        }

        /// <summary>
        /// Only the body and the document element have a client size here; any other element gives
        /// 0, where IE gives the size of a block element's content area.
        /// </summary>
        public int clientHeight { get { return Page ? Doc.ClientSize.Height : 0; } }
        public int clientWidth { get { return Page ? Doc.ClientSize.Width : 0; } }
        /// <summary>Focuses the element and, as IE, scrolls the view so that it shows when it is outside.</summary>
        public void focus()
        {
            HTMLRectClass b = Bounds(false);
            int h = Doc.ClientSize.Height;
            Doc.Active = this;
            if (b.top < b.bottom && (b.top < 0 || b.bottom > h)) Doc.Scroll = new Point(Doc.Scroll.X, Doc.Scroll.Y + (b.top < 0 ? b.top : Math.Min(b.top, b.bottom - h)));
        }
        public IHTMLRect getBoundingClientRect() { return Bounds(false); }
        public IHTMLRectCollection getClientRects() { List<HTMLRectClass> r = Doc.Rects(Node); return new HTMLElementCollectionClass(r.Count == 0 ? new object[] { new HTMLRectClass() } : r.ToArray()); }
        public IHTMLElementCollection getElementsByTagName(string v) { return Doc.Elements(Descendants.Where(n => v == "*" || string.Equals(n.Name, v, StringComparison.OrdinalIgnoreCase))); }
        public IHTMLElement insertAdjacentElement(string where, IHTMLElement insertedElement)
        {
            HtmlNode n = ((HTMLElementClass)insertedElement).Node;
            if (n.ParentNode != null) n.Remove();
            Insert(where, new List<HtmlNode> { n });
            return insertedElement;
        }
        public int scrollHeight { get { return Page ? Doc.ScrollSize.Height : 0; } }
        public int scrollWidth { get { return Page ? Doc.ScrollSize.Width : 0; } }
        public int scrollLeft { get { return Page ? Doc.Scroll.X : 0; } set { if (Page) Doc.Scroll = new Point(value, Doc.Scroll.Y); } }
        public int scrollTop { get { return Page ? Doc.Scroll.Y : 0; } set { if (Page) Doc.Scroll = new Point(Doc.Scroll.X, value); } }

        public bool isContentEditable
        {
            get
            {
                if (Node.Name == "textarea" || Node.Name == "input") return true;
                for (HtmlNode n = Node; n != null && n.NodeType == HtmlNodeType.Element; n = n.ParentNode)
                {
                    string v = n.GetAttributeValue("contenteditable", null);
                    if (v != null) return v == "" || v.ToLowerInvariant() == "true";
                }
                return false;
            }
        }

        public IHTMLElement querySelector(string v) { return Doc.Element(Selector.Select(Descendants, v).FirstOrDefault()); }
        public IHTMLDOMChildrenCollection querySelectorAll(string v) { return Doc.Elements(Selector.Select(Descendants, v)); }

        /// <summary>A range over the whole body, as the body's range is in IE.</summary>
        public IHTMLTxtRange createTextRange() { return new HTMLTxtRangeClass(Doc, 0, Doc.Model().Text.Length); }

        public IHTMLStyle style { get { return new HTMLStyleClass(Node); } }
        public string href { get { string v = Attr("href"); return v == null ? "" : Doc.Resolve(v); } }
        public string src { get { return Attr("src") ?? ""; } set { Node.SetAttributeValue("src", value); } }

        /// <summary>An iframe's window holds a blank page: frames are not loaded.</summary>
        public IHTMLWindow2 contentWindow
        {
            get
            {
                if (Node.Name != "iframe") return null;
                if (frameWindow == null) frameWindow = (HTMLWindowClass)new HTMLDocumentClass("about:blank", "", Doc.charset, null).parentWindow;
                return frameWindow;
            }
        }

        public string type { get { return (Attr("type") ?? (Node.Name == "input" ? "text" : "")).ToLowerInvariant(); } }
        public string useMap { get { return Attr("usemap") ?? ""; } }
        public string name { get { return Attr("name") ?? ""; } }

        IEnumerable<HtmlNode> Controls
        {
            get { return Descendants.Where(n => (n.Name == "input" && n.GetAttributeValue("type", "") != "image") || n.Name == "select" || n.Name == "textarea" || n.Name == "button"); }
        }
        public int length { get { return Controls.Count(); } }
        public object item(object name, object index) { return Doc.Elements(Controls).item(name, index); }

        mshtml.IHTMLTxtRange mshtml.IHTMLBodyElement.createTextRange() { return (HTMLTxtRangeClass)createTextRange(); }
    }

    public class HTMLAnchorElementClass : HTMLElementClass, IHTMLAnchorElement, HTMLAnchorElement, mshtml.HTMLAnchorElement
    {
        internal HTMLAnchorElementClass(HTMLDocumentClass doc, HtmlNode node) : base(doc, node) { }
    }

    public class HTMLImgClass : HTMLElementClass
    {
        internal HTMLImgClass(HTMLDocumentClass doc, HtmlNode node) : base(doc, node) { }
    }

    /// <summary>Every list the DOM hands out: elements, nodes, rectangles, style sheets, rules.</summary>
    public class HTMLElementCollectionClass : IHTMLElementCollection, IHTMLDOMChildrenCollection, IHTMLRectCollection,
        HTMLStyleSheetsCollection, HTMLStyleSheetRulesCollection, mshtml.IHTMLElementCollection
    {
        readonly List<object> items;

        internal HTMLElementCollectionClass(IEnumerable<object> list) { items = list.ToList(); }

        public int length { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public object item(int index) { return 0 <= index && index < items.Count ? items[index] : null; }
        public object item(ref object pvarIndex) { return item(pvarIndex, null); }
        HTMLStyleSheetRule HTMLStyleSheetRulesCollection.item(int index) { return (HTMLStyleSheetRule)item(index); }

        /// <summary>By position, or the index-th element whose id or name is the given string.</summary>
        public object item(object name, object index)
        {
            string s = name as string;
            if (s == null) return name is IConvertible ? item(Convert.ToInt32(name)) : null;
            int i = index is int ? (int)index : 0;
            return items.OfType<HTMLElementClass>().Where(e => e.id == s || e.name == s).ElementAtOrDefault(i);
        }

        public object tags(object tagName)
        {
            return new HTMLElementCollectionClass(items.OfType<HTMLElementClass>().Where(e => string.Equals(e.tagName, tagName as string, StringComparison.OrdinalIgnoreCase)));
        }
    }

    public class HTMLRectClass : IHTMLRect
    {
        public int bottom { get; set; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
    }

    /// <summary>Reads and writes properties in the element's style attribute.</summary>
    public class HTMLStyleClass : IHTMLStyle
    {
        readonly HtmlNode node;

        internal HTMLStyleClass(HtmlNode node) { this.node = node; }

        List<string[]> Props()
        {
            return node.GetAttributeValue("style", "").Split(';').Select(p => p.Split(new char[] { ':' }, 2))
                .Where(p => p.Length == 2).Select(p => new string[] { p[0].Trim().ToLowerInvariant(), p[1].Trim() }).ToList();
        }

        string Get(string name) { return Props().Where(p => p[0] == name).Select(p => p[1]).LastOrDefault() ?? ""; }

        void Set(string name, string value)
        {
            List<string[]> props = Props().Where(p => p[0] != name).ToList();
            if (!string.IsNullOrEmpty(value)) props.Add(new string[] { name, value });
            node.SetAttributeValue("style", string.Join("; ", props.Select(p => p[0] + ": " + p[1])));
        }

        public string backgroundColor { get { return Get("background-color"); } set { Set("background-color", value); } }
        public string border { get { return Get("border"); } set { Set("border", value); } }
        public string color { get { return Get("color"); } set { Set("color", value); } }
    }

    /// <summary>A style sheet of the page; sheets are not read, so they have no rules.</summary>
    public class HTMLStyleSheetClass : IHTMLStyleSheet
    {
        readonly HtmlNode node;

        internal HTMLStyleSheetClass(HtmlNode node) { this.node = node; }

        public string href { get { return node.GetAttributeValue("href", null); } }
        public HTMLStyleSheetRulesCollection rules { get { return new HTMLElementCollectionClass(new object[0]); } }
    }

    public class HTMLLocationClass : IHTMLLocation
    {
        readonly string address;

        internal HTMLLocationClass(string address) { this.address = address; }

        public string href { get { return address; } }
    }

    public class HTMLSelectionObjectClass : IHTMLSelectionObject
    {
        readonly HTMLDocumentClass doc;
        internal HTMLTxtRangeClass Range;

        internal HTMLSelectionObjectClass(HTMLDocumentClass doc) { this.doc = doc; }

        public object createRange() { return Range != null ? Range.duplicate() : new HTMLTxtRangeClass(doc, 0, 0); }
        public string type { get { return Range != null && Range.Start < Range.End ? "Text" : "None"; } }
    }

    /// <summary>A stretch of the body's text (see HTMLDocumentClass).</summary>
    public class HTMLTxtRangeClass : IHTMLTxtRange, IHTMLTextRangeMetrics, mshtml.IHTMLTxtRange
    {
        readonly HTMLDocumentClass doc;
        internal int Start, End;

        internal HTMLTxtRangeClass(HTMLDocumentClass doc, int start, int end)
        {
            this.doc = doc;
            Start = start;
            End = end;
        }

        string Text()
        {
            string t = doc.Model().Text.ToString();
            End = Math.Min(End, t.Length);
            Start = Math.Min(Start, End);
            return t;
        }

        public void collapse(bool Start) { if (Start) End = this.Start; else this.Start = End; }
        public IHTMLTxtRange duplicate() { return new HTMLTxtRangeClass(doc, Start, End); }

        /// <summary>
        /// Searches forward from the range's start to the end of the page, or with flag 1 backward
        /// from its end; flag 4 matches case. A hit becomes the range.
        /// </summary>
        public bool findText(string String, int count, int Flags)
        {
            // The count argument is not used and flag 2 (whole word) is ignored; in IE count
            // bounds how far the search goes, and a negative count searches backward.
            string t = Text();
            if (string.IsNullOrEmpty(String)) return false;
            StringComparison cmp = (Flags & 4) != 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int i = (Flags & 1) == 0 ? t.IndexOf(String, Start, cmp) : End == 0 ? -1 : t.LastIndexOf(String, End - 1, End, cmp);
            if (i < 0) return false;
            Start = i;
            End = i + String.Length;
            return true;
        }

        public string htmlText { get { Text(); return doc.HtmlOf(Start, End); } }
        public bool inRange(IHTMLTxtRange Range) { HTMLTxtRangeClass r = (HTMLTxtRangeClass)Range; return Start <= r.Start && r.End <= End; }

        public int moveStart(string Unit, int Count)
        {
            // Unit is ignored, so every move counts characters. The given count comes back even
            // when the range stops at an end of the text; IE moves by the unit named ("word",
            // "sentence", "textedit") and returns how many units it actually moved.
            int len = Text().Length;
            Start = Math.Max(0, Math.Min(len, Start + Count));
            End = Math.Max(Start, End);
            return Count;
        }

        public void moveToElementText(IHTMLElement element)
        {
            int[] s;
            if (!doc.Model().Spans.TryGetValue(((HTMLElementClass)element).Node, out s)) throw new ArgumentException("not in the body");
            Start = s[0];
            End = s[1];
        }

        public void moveToElementText(mshtml.IHTMLElement element) { moveToElementText((IHTMLElement)element); }
        public IHTMLElement parentElement() { Text(); return doc.Element(doc.Model().Parent(Start, End, doc.Body)); }
        public void pasteHTML(string html) { Text(); Start = End = doc.Paste(Start, End, html); }
        public void select() { ((HTMLSelectionObjectClass)doc.selection).Range = (HTMLTxtRangeClass)duplicate(); }
        public string text { get { string t = Text(); return t.Substring(Start, End - Start); } }

        public int boundingLeft { get { Text(); return doc.ClientPoint(Start).X; } }
        public int boundingTop { get { Text(); return doc.ClientPoint(Start).Y; } }
        public int offsetTop { get { return boundingTop; } }
    }

    /// <summary>The page's window (and its frames collection, which holds no frames). No script runs: script calls do nothing.</summary>
    public class HTMLWindowClass : IHTMLWindow2, IHTMLWindow3, FramesCollection
    {
        readonly HTMLDocumentClass doc;

        internal HTMLWindowClass(HTMLDocumentClass doc) { this.doc = doc; }

        public int length { get { return 0; } }
        public object item(ref object pvarIndex) { return null; }
        public HTMLImageElementFactory Image { get { return null; } }
        public HTMLOptionElementFactory Option { get { return null; } }
        public object _newEnum { get { return null; } }
        public void alert(string message) { }
        public void blur() { }
        public void clearInterval(int timerID) { }
        public void clearTimeout(int timerID) { }
        public HTMLNavigator clientInformation { get { return null; } }
        public void close() { }
        public bool closed { get { return false; } }
        /// <summary>
        /// Gives false without asking; IE shows a dialog and returns the user's answer.
        /// </summary>
        public bool confirm(string message) { return false; }
        public string defaultStatus { get; set; }
        public IHTMLDocument2 document { get { return doc; } }
        public IHTMLEventObj @event { get { return null; } }
        public object execScript(string code, string language) { return null; }
        public void focus() { }
        public FramesCollection frames { get { return this; } }
        public HTMLHistory history { get { return null; } }
        public string name { get; set; }
        public void navigate(string url) { if (doc.Navigate != null) doc.Navigate(doc.Resolve(url), false); }
        public HTMLNavigator navigator { get { return null; } }
        public object offscreenBuffering { get; set; }
        public object onbeforeunload { get; set; }
        public object onblur { get; set; }
        public object onerror { get; set; }
        public object onfocus { get; set; }
        public object onhelp { get; set; }
        public object onload { get; set; }
        public object onresize { get; set; }
        public object onscroll { get; set; }
        public object onunload { get; set; }
        public IHTMLWindow2 open(string url, string name, string features, bool replace) { return null; }
        public object opener { get; set; }
        public IHTMLWindow2 parent { get { return this; } }
        public object prompt(string message, string defstr) { return null; }
        public IHTMLScreen screen { get { return null; } }
        public void scroll(int x, int y) { doc.Scroll = new Point(x, y); }
        public void scrollBy(int x, int y) { doc.Scroll += new Size(x, y); }
        public void scrollTo(int x, int y) { scroll(x, y); }
        public IHTMLWindow2 self { get { return this; } }
        public int setInterval(string expression, int msec, ref object language) { return 0; }
        public int setTimeout(string expression, int msec, ref object language) { return 0; }
        public void showHelp(string helpURL, object helpArg, string features) { }
        public object showModalDialog(string dialog, ref object varArgIn, ref object varOptions) { return null; }
        public string status { get; set; }
        public IHTMLWindow2 top { get { return this; } }
        public string toString() { return "[object Window]"; }

        /// <summary>
        /// Gives true but keeps no handler, so it is never called; IE calls it each time the event
        /// fires.
        /// </summary>
        public bool attachEvent(string @event, object pdisp) { return true; }
        public IHTMLDataTransfer clipboardData { get { return null; } }
        public void detachEvent(string @event, object pdisp) { }
        public object onafterprint { get; set; }
        public object onbeforeprint { get; set; }
        public void print() { }
        /// <summary>
        /// Always 0; IE gives where the window's client area sits on the screen.
        /// </summary>
        public int screenLeft { get { return 0; } }
        public int screenTop { get { return 0; } }
        public int setInterval(ref object expression, int msec, ref object language) { return 0; }
        public int setTimeout(ref object expression, int msec, ref object language) { return 0; }
        public IHTMLWindow2 showModelessDialog(string url, ref object varArgIn, ref object options) { return null; }
    }

    /// <summary>CSS selectors: lists, descendant and child combinators, tag, #id, .class, [attr] with = ~= ^= $= *=.</summary>
    static class Selector
    {
        static readonly Regex Part = new Regex(@"\G(?:(?<tag>\*|[\w-]+)|#(?<id>[\w-]+)|\.(?<cls>[\w-]+)|\[\s*(?<attr>[\w-]+)\s*(?:(?<op>[~^$*]?=)\s*(?<val>""[^""]*""|'[^']*'|[^\]]*?)\s*)?\])");

        /// <summary>
        /// A selector that does not parse, or uses anything beyond the list above (pseudo-classes,
        /// sibling combinators), matches nothing here; IE's querySelector throws on a selector it
        /// cannot parse.
        /// </summary>
        public static IEnumerable<HtmlNode> Select(IEnumerable<HtmlNode> nodes, string selectors)
        {
            List<List<string>> groups = selectors.Split(',').Select(Parse).ToList();
            return nodes.Where(n => groups.Any(g => Match(n, g, g.Count - 1))).ToList();
        }

        /// <summary>Compounds with the combinator (" " or ">") that stands before each.</summary>
        static List<string> Parse(string s)
        {
            return Regex.Matches(s.Trim(), @"(>|\s)?\s*((?:[^\s>\[]|\[[^\]]*\])+)").Cast<Match>().Select(m => (m.Groups[1].Value == ">" ? ">" : " ") + m.Groups[2].Value).ToList();
        }

        static bool Match(HtmlNode n, List<string> parts, int i)
        {
            if (i < 0 || !Compound(n, parts[i].Substring(1))) return false;
            if (i == 0) return true;
            for (HtmlNode p = n.ParentNode; p != null && p.NodeType == HtmlNodeType.Element; p = p.ParentNode)
            {
                if (Match(p, parts, i - 1)) return true;
                if (parts[i][0] == '>') return false;
            }
            return false;
        }

        static bool Compound(HtmlNode n, string c)
        {
            int at = 0;
            for (Match m = Part.Match(c); m.Success && m.Length > 0; m = Part.Match(c, at))
            {
                at += m.Length;
                if (m.Groups["tag"].Success && m.Groups["tag"].Value != "*" && !string.Equals(n.Name, m.Groups["tag"].Value, StringComparison.OrdinalIgnoreCase)) return false;
                if (m.Groups["id"].Success && n.GetAttributeValue("id", null) != m.Groups["id"].Value) return false;
                if (m.Groups["cls"].Success && !n.GetAttributeValue("class", "").Split(' ', '\t', '\r', '\n').Contains(m.Groups["cls"].Value)) return false;
                if (m.Groups["attr"].Success)
                {
                    string v = n.GetAttributeValue(m.Groups["attr"].Value, null), want = m.Groups["val"].Value.Trim('"', '\'');
                    if (v == null) return false;
                    switch (m.Groups["op"].Value)
                    {
                        case "=": if (v != want) return false; break;
                        case "~=": if (!v.Split(' ').Contains(want)) return false; break;
                        case "^=": if (!v.StartsWith(want)) return false; break;
                        case "$=": if (!v.EndsWith(want)) return false; break;
                        case "*=": if (!v.Contains(want)) return false; break;
                    }
                }
            }
            return at == c.Length;
        }
    }
}
