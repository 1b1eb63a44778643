// Stand-in for Internet Explorer's browser object: loads a file, an http(s) address or about:blank into the DOM stand-in, keeps the history (and answers it as IE's travel log), raises IE's events, shows the page as plain text (the page's geometry), follows a focused link on Enter, saves it, zooms its text and drags its selection or a link out.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using fubhtml;

namespace SHDocVw
{
    public class WebBrowserClass : IWebBrowser2
    {
        DWebBrowserEvents2 sink;
        readonly Panel view = new Panel();
        readonly TextView text = new TextView();
        readonly List<Entry> history = new List<Entry>();
        int current = -1;
        int position = -1;      // where the back and forward requests so far lead
        int pending;
        int zoom = 100, textSize = 2;
        HTMLDocumentClass document;

        public WebBrowserClass()
        {
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Vertical;
            text.BackColor = System.Drawing.SystemColors.Window;
            text.Dock = DockStyle.Fill;
            text.Link = delegate(Point p) { return document == null ? null : document.LinkAt(p); };
            text.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Return && document != null && document.Active != null) document.Active.click(); };
            // The page is a drop target, as IE's window: nothing dropped on it reaches the controls around it.
            text.AllowDrop = true;
            DragEventHandler accept = delegate(object sender, DragEventArgs e) { e.Effect = Dropped(e.Data) == null ? DragDropEffects.None : (e.AllowedEffect & DragDropEffects.Link) != 0 ? DragDropEffects.Link : e.AllowedEffect & DragDropEffects.Copy; };
            text.DragEnter += accept;
            text.DragOver += accept;
            text.DragDrop += delegate(object sender, DragEventArgs e) { string url = Dropped(e.Data); if (url != null) Go(url, null, null, null, null, -1); };
            view.Controls.Add(text);
        }

        /// <summary>The control that shows the page.</summary>
        public Control View { get { return view; } }

        /// <summary>Connects the event sink (one, as the control has).</summary>
        public void Advise(DWebBrowserEvents2 sink) { this.sink = sink; }

        /// <summary>Raised as a drag out of the page starts, with what is dragged ("Text", or "URL" for a link).</summary>
        public event Action<string> DragStart { add { text.DragStart += value; } remove { text.DragStart -= value; } }

        /// <summary>This object as IE's control hands it out: a COM object that answers IServiceProvider.</summary>
        public object Ocx { get { return ComProxy.Wrap(this, "IServiceProvider"); } }

        public object Application { get { return this; } }
        public object Parent { get { return null; } }
        public object Document { get { return document; } }
        public bool Busy { get; private set; }
        public string LocationName { get { return document == null ? "" : document.title != "" ? document.title : document.url; } }
        public string LocationURL { get { return document == null ? "" : document.url; } }
        public bool RegisterAsBrowser { get; set; }
        public bool RegisterAsDropTarget { get; set; }
        public bool TheaterMode { get; set; }

        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            Go(URL, Flags, TargetFrameName, PostData, Headers, -1);
        }

        public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            Go(Convert.ToString(URL), Flags, TargetFrameName, PostData, Headers, -1);
        }

        /// <summary>Reloads the page in place; like IE, without navigation events.</summary>
        public void Refresh2(ref object Level)
        {
            if (current < 0) return;
            Show(history[current].Url, null);
        }

        public void GoBack() { if (0 < position) Go(history[position - 1].Url, null, null, null, null, position - 1); }
        public void GoForward() { if (position < history.Count - 1) Go(history[position + 1].Url, null, null, null, null, position + 1); }

        public void Stop()
        {
            pending++;
            position = current;
            Busy = false;
        }

        /// <summary>
        /// SAVEAS asks for a file (SaveFileDialog, as IE asks) and writes the page's HTML there;
        /// OPTICAL_ZOOM (a percent) and ZOOM (text size 0 to 4, 2 the default) size the view's
        /// font. Page setup, printing and properties are IE's own dialogs: accepted, nothing done.
        /// </summary>
        public void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
        {
            switch (cmdID)
            {
                case OLECMDID.OLECMDID_SAVEAS: if (document != null) Save(); return;
                case OLECMDID.OLECMDID_OPTICAL_ZOOM: zoom = Convert.ToInt32(pvaIn); break;
                case OLECMDID.OLECMDID_ZOOM: textSize = Convert.ToInt32(pvaIn); break;
                default: return;
            }
            text.Font = new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size * zoom / 100 * (0.7f + 0.15f * textSize));
            view.PerformLayout();  // Mono sizes even a multiline box to one line on a new font
        }

        void Save()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Web ページ、HTML のみ (*.htm;*.html)|*.htm;*.html|すべてのファイル (*.*)|*.*";
                if (dialog.ShowDialog(view) == DialogResult.OK) File.WriteAllText(dialog.FileName, document.Html.DocumentNode.OuterHtml, Encoding.GetEncoding(document.charset));
            }
        }

        /// <summary>
        /// BeforeNavigate2 is raised at once and may cancel; the page is loaded when the message
        /// loop next runs, then the rest in IE's order.
        /// at: the history entry to show, -1 for a new one.
        /// </summary>
        void Go(string url, object flags, object target, object postData, object headers, int at)
        {
            string address = Address(url);
            object u = address;
            bool cancel = false;
            if (sink != null) sink.BeforeNavigate2(this, ref u, ref flags, ref target, ref postData, ref headers, ref cancel);
            if (cancel || address.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) return;
            int id = ++pending;
            if (0 <= at) position = at;
            Busy = true;
            MethodInvoker load = delegate
            {
                if (id != pending) return;
                if (Show(address, headers)) Record(address);
                if (at < 0)
                {
                    history.RemoveRange(current + 1, history.Count - current - 1);
                    history.Add(new Entry { Url = address });
                    at = history.Count - 1;
                }
                current = position = at;
                history[current].Title = document.title;
                Busy = false;
                if (sink == null) return;
                u = address;
                sink.NavigateComplete2(this, ref u);
                sink.TitleChange(LocationName);
                CommandStates();
                sink.ProgressChange(0, 0);
                sink.StatusTextChange("");
                u = address;
                sink.DocumentComplete(this, ref u);
                sink.ProgressChange(0, 0);
            };
            Timer next = new Timer { Interval = 1 };
            next.Tick += delegate { next.Dispose(); load(); };
            next.Start();
        }

        void CommandStates()
        {
            sink.CommandStateChange((int)CommandStateChangeConstants.CSC_NAVIGATEBACK, 0 < current);
            sink.CommandStateChange((int)CommandStateChangeConstants.CSC_NAVIGATEFORWARD, current < history.Count - 1);
        }

        /// <summary>
        /// A link to a new window: IE asks its host with NewWindow2, then NewWindow3; either may
        /// cancel, or hand over a browser to load the page in.
        /// </summary>
        void NewWindow(string url)
        {
            object disp = null, none = null;
            bool cancel = false;
            if (sink == null) return;
            sink.NewWindow2(ref disp, ref cancel);
            if (!cancel) sink.NewWindow3(ref disp, ref cancel, 0, LocationURL, url);
            if (!cancel && disp is IWebBrowser2) ((IWebBrowser2)disp).Navigate(url, ref none, ref none, ref none, ref none);
        }

        /// <summary>
        /// What a drop opens on the page, as IE takes one while RegisterAsDropTarget is on: a link's
        /// address, the target of a .url file, or another file; plain text, and anything while it
        /// is off, is refused (null).
        /// </summary>
        string Dropped(IDataObject data)
        {
            if (!RegisterAsDropTarget) return null;
            if (data.GetDataPresent("UniformResourceLocator")) return Convert.ToString(data.GetData("UniformResourceLocator"));
            string[] files = data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || files.Length == 0) return null;
            return files[0].EndsWith(".url", StringComparison.OrdinalIgnoreCase) ? ShellFavoritesNameSpace.ReadUrl(files[0]) : files[0];
        }

        /// <summary>A path becomes a file: URL; an address whose scheme is not http, https or file gets http://, as IE.</summary>
        static string Address(string url)
        {
            url = url.Trim();
            Uri u;
            if (url.StartsWith("about:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) return url;
            if (Path.IsPathRooted(url) && url.IndexOf("://") < 0) return new Uri(Path.GetFullPath(url)).AbsoluteUri;
            if (Uri.TryCreate(url, UriKind.Absolute, out u) && Regex.IsMatch(u.Scheme, "^(https?|file)$")) return u.AbsoluteUri;
            return "http://" + url;
        }

        /// <summary>Builds the document and shows it; a page that cannot be had shows why (false). headers: "Name: value" lines to send.</summary>
        bool Show(string address, object headers)
        {
            bool shown = !address.StartsWith("about:");
            string html = "", charset = "utf-8";
            try
            {
                Uri u = address.StartsWith("about:") ? null : new Uri(address);
                if (u == null) { }
                else if (u.IsFile) html = Decode(File.ReadAllBytes(u.LocalPath), null, out charset);
                else
                {
                    using (WebClient wc = new WebClient())
                    {
                        foreach (string h in Convert.ToString(headers).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)) wc.Headers.Add(h);
                        byte[] data = wc.DownloadData(u);
                        Match m = Regex.Match(wc.ResponseHeaders["Content-Type"] ?? "", @"charset=([\w-]+)", RegexOptions.IgnoreCase);
                        html = Decode(data, m.Success ? m.Groups[1].Value : null, out charset);
                    }
                }
            }
            catch (Exception e)
            {
                html = "<html><body><p>" + HTMLDocumentClass.Escape(e.Message) + "</p></body></html>";
                shown = false;
            }
            if (document != null) document.View = null;
            document = new HTMLDocumentClass(address, html, charset, delegate(string url, bool blank) { if (blank) NewWindow(url); else Go(url, null, null, null, null, -1); });
            document.View = text;
            document.Render();
            return shown;
        }

        [ComImport, Guid("3C374A41-BAE4-11CF-BF7D-00AA006946EE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IUrlHistoryStg
        {
            [PreserveSig] int AddUrl([MarshalAs(UnmanagedType.LPWStr)] string url, [MarshalAs(UnmanagedType.LPWStr)] string title, int flags);
        }

        [DllImport("ole32.dll")]
        static extern int CoCreateInstance(ref Guid clsid, IntPtr outer, int context, ref Guid iid, [MarshalAs(UnmanagedType.Interface)] out IUrlHistoryStg store);

        /// <summary>Adds the page shown to IE's history (the CUrlHistory class) as a top-level visit, as IE does.</summary>
        void Record(string address)
        {
            Guid clsid = new Guid("3c374a40-bae4-11cf-bf7d-00aa006946ee"), iid = typeof(IUrlHistoryStg).GUID;
            IUrlHistoryStg store;
            if (CoCreateInstance(ref clsid, IntPtr.Zero, 1, ref iid, out store) != 0) return;
            store.AddUrl(address, document.title, 2);
            Marshal.ReleaseComObject(store);
        }

        #region travel log
        // IE's travel log (IServiceProvider, ITravelLogStg), as callers reach it by name through the proxy of Ocx.

        class Entry
        {
            public string Url, Title;
            public int GetTitle(out string title) { title = Title; return 0; }
            public int GetURL(out string url) { url = Url; return 0; }
        }

        class Entries
        {
            public IEnumerator<Entry> List;

            public int Next(uint count, out object entry, out uint fetched)
            {
                fetched = List.MoveNext() ? 1u : 0;
                entry = fetched == 0 ? null : ComProxy.Wrap(List.Current, "ITravelLogEntry");
                return fetched == 0 ? 1 : 0;
            }
        }

        public int QueryService(ref Guid service, ref Guid riid, out object log)
        {
            log = riid == new Guid("7ebfdd80-ad18-11d3-a4c5-00c04f72d6b8") ? ComProxy.Wrap(this, "ITravelLogStg") : null;
            return log == null ? unchecked((int)0x80004002) : 0;
        }

        /// <summary>flags: 0x10 the back entries, nearest first; 1 the current one; 0x20 the forward ones.</summary>
        IEnumerable<Entry> Log(int flags)
        {
            return history.Take(current).Reverse().Where(e => (flags & 0x10) != 0)
                .Concat(history.Skip(current).Take(1).Where(e => (flags & 1) != 0))
                .Concat(history.Skip(current + 1).Where(e => (flags & 0x20) != 0)).ToList();
        }

        public int EnumEntries(int flags, out object list) { list = ComProxy.Wrap(new Entries { List = Log(flags).GetEnumerator() }, "IEnumTravelLogEntry"); return 0; }
        public int GetCount(int flags, out int count) { count = Log(flags).Count(); return 0; }

        /// <summary>A new entry before (prepend) or after the one given.</summary>
        public int CreateEntry(string url, string title, object relativeTo, bool prepend, out object entry)
        {
            Entry e = new Entry { Url = url, Title = title };
            int i = history.IndexOf((Entry)ComProxy.Target(relativeTo)) + (prepend ? 0 : 1);
            history.Insert(i, e);
            if (i <= current) { current++; position++; }
            entry = ComProxy.Wrap(e, "ITravelLogEntry");
            if (sink != null) CommandStates();
            return 0;
        }
        #endregion

        /// <summary>
        /// The page's text. A drag of the selection, or else of a link's text (the left button
        /// pressed in it, then moved out of the drag rectangle) is reported by DragStart and then
        /// started (DoDragDrop): the text, or the link's address as Text and UniformResourceLocator.
        /// </summary>
        class TextView : TextBox
        {
            public event Action<string> DragStart;
            public Func<Point, string> Link;    // the link's address at a point
            Rectangle from;
            string link;

            protected override void OnMouseDown(MouseEventArgs e)
            {
                int i = GetCharIndexFromPosition(e.Location);
                Size s = SystemInformation.DragSize;
                bool selected = SelectionStart <= i && i < SelectionStart + SelectionLength;
                link = selected ? null : Link(e.Location);
                if (e.Button == MouseButtons.Left && (link != null || selected)) from = new Rectangle(e.X - s.Width / 2, e.Y - s.Height / 2, s.Width, s.Height);
                else base.OnMouseDown(e);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                if (from.IsEmpty) base.OnMouseMove(e);
                if (from.IsEmpty || from.Contains(e.Location)) return;
                from = Rectangle.Empty;
                if (DragStart != null) DragStart(link == null ? "Text" : "URL");
                if (link == null) DoDragDrop(SelectedText, DragDropEffects.Copy);
                else
                {
                    DataObject data = new DataObject(DataFormats.Text, link);
                    data.SetData("UniformResourceLocator", link);
                    DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Link);
                }
            }

            /// <summary>A click in the selection or on a link, not dragged, puts the caret there.</summary>
            protected override void OnMouseUp(MouseEventArgs e)
            {
                if (!from.IsEmpty) Select(GetCharIndexFromPosition(e.Location), 0);
                from = Rectangle.Empty;
                base.OnMouseUp(e);
            }
        }

        /// <summary>Text in the charset the server or the page's meta declares; a byte order mark wins.</summary>
        static string Decode(byte[] data, string charset, out string used)
        {
            Encoding enc = new UTF8Encoding(false);
            Match m = Regex.Match(Encoding.ASCII.GetString(data, 0, Math.Min(data.Length, 2048)), @"charset\s*=\s*[""']?([\w-]+)", RegexOptions.IgnoreCase);
            try
            {
                if (charset != null || m.Success) enc = Encoding.GetEncoding(charset ?? m.Groups[1].Value);
            }
            catch (ArgumentException) { }
            using (StreamReader r = new StreamReader(new MemoryStream(data), enc, true))
            {
                string text = r.ReadToEnd();
                used = r.CurrentEncoding.WebName;
                return text;
            }
        }
    }
}
