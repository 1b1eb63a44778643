// Stand-in for Internet Explorer's browser object: loads a file, an http(s) address on this machine or about:blank into the DOM stand-in, keeps the history, raises IE's events and shows the page as plain text.
using System;
using System.Collections.Generic;
using System.IO;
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
        readonly TextBox text = new TextBox();
        readonly List<string> history = new List<string>();
        int current = -1;
        int pending;
        HTMLDocumentClass document;

        public WebBrowserClass()
        {
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Vertical;
            text.BackColor = System.Drawing.SystemColors.Window;
            text.Dock = DockStyle.Fill;
            view.Controls.Add(text);
        }

        /// <summary>The control that shows the page.</summary>
        public Control View { get { return view; } }

        /// <summary>Connects the event sink (one, as the control has).</summary>
        public void Advise(DWebBrowserEvents2 sink) { this.sink = sink; }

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
            Go(URL, Flags, TargetFrameName, PostData, Headers, 0);
        }

        public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            Go(Convert.ToString(URL), Flags, TargetFrameName, PostData, Headers, 0);
        }

        /// <summary>Reloads the page in place; like IE, without navigation events.</summary>
        public void Refresh2(ref object Level)
        {
            if (current < 0) return;
            Show(history[current]);
        }

        public void GoBack() { if (0 < current) Go(history[current - 1], null, null, null, null, -1); }
        public void GoForward() { if (current < history.Count - 1) Go(history[current + 1], null, null, null, null, 1); }

        public void Stop()
        {
            pending++;
            Busy = false;
        }

        /// <summary>Saving, printing and zoom need IE's renderer: the commands are accepted and do nothing.</summary>
        public void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut) { }

        /// <summary>
        /// BeforeNavigate2 is raised at once and may cancel; the page is loaded when the message
        /// loop next runs (at once while the view has no window), then the rest in IE's order.
        /// step: 0 a new entry, -1 back, 1 forward.
        /// </summary>
        void Go(string url, object flags, object target, object postData, object headers, int step)
        {
            string address = Address(url);
            object u = address;
            bool cancel = false;
            if (sink != null) sink.BeforeNavigate2(this, ref u, ref flags, ref target, ref postData, ref headers, ref cancel);
            if (cancel || address.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) return;
            int id = ++pending;
            Busy = true;
            MethodInvoker load = delegate
            {
                if (id != pending) return;
                if (Show(address)) Record(address);
                if (step == 0)
                {
                    history.RemoveRange(current + 1, history.Count - current - 1);
                    history.Add(address);
                }
                current += step == 0 ? 1 : step;
                Busy = false;
                if (sink == null) return;
                u = address;
                sink.NavigateComplete2(this, ref u);
                sink.TitleChange(LocationName);
                sink.CommandStateChange((int)CommandStateChangeConstants.CSC_NAVIGATEBACK, 0 < current);
                sink.CommandStateChange((int)CommandStateChangeConstants.CSC_NAVIGATEFORWARD, current < history.Count - 1);
                sink.ProgressChange(0, 0);
                sink.StatusTextChange("");
                u = address;
                sink.DocumentComplete(this, ref u);
            };
            if (view.IsHandleCreated) view.BeginInvoke(load);
            else load();
        }

        /// <summary>A path becomes a file: URL; an address without a scheme gets http://.</summary>
        static string Address(string url)
        {
            url = url.Trim();
            Uri u;
            if (url.StartsWith("about:", StringComparison.OrdinalIgnoreCase) || url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) return url;
            if (Path.IsPathRooted(url) && url.IndexOf("://") < 0) return new Uri(Path.GetFullPath(url)).AbsoluteUri;
            if (Uri.TryCreate(url, UriKind.Absolute, out u)) return u.AbsoluteUri;
            return "http://" + url;
        }

        /// <summary>Builds the document and shows it; a page that cannot be had shows why (false).</summary>
        bool Show(string address)
        {
            bool shown = !address.StartsWith("about:");
            string html = "", charset = "utf-8";
            try
            {
                Uri u = address.StartsWith("about:") ? null : new Uri(address);
                if (u == null) { }
                else if (u.IsFile) html = Decode(File.ReadAllBytes(u.LocalPath), null, out charset);
                else if ((u.Scheme == "http" || u.Scheme == "https") && (u.IsLoopback || string.Equals(u.Host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)))
                {
                    using (WebClient wc = new WebClient())
                    {
                        byte[] data = wc.DownloadData(u);
                        Match m = Regex.Match(wc.ResponseHeaders["Content-Type"] ?? "", @"charset=([\w-]+)", RegexOptions.IgnoreCase);
                        html = Decode(data, m.Success ? m.Groups[1].Value : null, out charset);
                    }
                }
                else throw new WebException("Only pages on this machine can be shown: " + address);
            }
            catch (Exception e)
            {
                html = "<html><body><p>" + HTMLDocumentClass.Escape(e.Message) + "</p></body></html>";
                shown = false;
            }
            document = new HTMLDocumentClass(address, html, charset, delegate(string url) { Go(url, null, null, null, null, 0); });
            text.Text = LocationName + "\r\n\r\n" + document.PlainText();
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
