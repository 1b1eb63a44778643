namespace AxSHDocVw {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// The browser control. It holds the browser object of stubs (SHDocVw.WebBrowserClass), shows
    /// its view and takes its events through an AxWebBrowserEventMulticaster. It is a plain
    /// Control: an AxHost cannot be shown under Mono. A drag out of the page raises ElementDrag.
    /// </summary>
    public class AxWebBrowser : Control, ISupportInitialize {
        private SHDocVw.WebBrowserClass ocx;

        public AxWebBrowser() {
            ocx = new SHDocVw.WebBrowserClass();
            // The multicaster is registered so the browser's events come back through the RaiseOn
            // methods below.
            ocx.Advise(new AxWebBrowserEventMulticaster(this));
            // The drag data is passed on unchanged as ElementDrag, with this control as sender.
            // Nothing is raised when no handler is attached.
            ocx.DragStart += delegate(string data) { if (ElementDrag != null) ElementDrag(this, new fub.Common.fubRequestDataEvent(data)); };
            // The browser view fills this control and is its only child.
            ocx.View.Dock = DockStyle.Fill;
            Controls.Add(ocx.View);
        }

        /// <summary>
        /// These properties pass straight through to the browser object and add no state of their
        /// own.
        /// </summary>
        public object Application { get { return ocx.Application; } }
        public bool Busy { get { return ocx.Busy; } }
        public object Document { get { return ocx.Document; } }
        public string LocationName { get { return ocx.LocationName; } }
        public string LocationURL { get { return ocx.LocationURL; } }
        public bool RegisterAsBrowser { get { return ocx.RegisterAsBrowser; } set { ocx.RegisterAsBrowser = value; } }
        public bool RegisterAsDropTarget { get { return ocx.RegisterAsDropTarget; } set { ocx.RegisterAsDropTarget = value; } }
        public bool TheaterMode { get { return ocx.TheaterMode; } set { ocx.TheaterMode = value; } }

        public void Navigate(string uRL, ref object flags, ref object targetFrameName, ref object postData, ref object headers) {
            ocx.Navigate(uRL, ref flags, ref targetFrameName, ref postData, ref headers);
        }

        public void Navigate2(ref object uRL, ref object flags, ref object targetFrameName, ref object postData, ref object headers) {
            ocx.Navigate2(ref uRL, ref flags, ref targetFrameName, ref postData, ref headers);
        }

        public void Refresh2(ref object level) {
            ocx.Refresh2(ref level);
        }

        public void GoBack() {
            ocx.GoBack();
        }

        public void GoForward() {
            ocx.GoForward();
        }

        public void Stop() {
            ocx.Stop();
        }

        public void ExecWB(SHDocVw.OLECMDID cmdID, SHDocVw.OLECMDEXECOPT cmdexecopt) {
            // This overload is for commands with no input or output. The same null variable is
            // passed by ref for both.
            object none = null;
            ocx.ExecWB(cmdID, cmdexecopt, ref none, ref none);
        }

        public void ExecWB(SHDocVw.OLECMDID cmdID, SHDocVw.OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut) {
            ocx.ExecWB(cmdID, cmdexecopt, ref pvaIn, ref pvaOut);
        }

        /// <summary>
        /// The browser object as a COM object; it answers IServiceProvider (the travel log).
        /// </summary>
        public object GetOcx() {
            return ocx.Ocx;
        }

        /// <summary>
        /// There is nothing to defer during designer initialisation, so both ISupportInitialize
        /// methods do nothing.
        /// </summary>
        public void BeginInit() {
        }

        public void EndInit() {
        }

        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
        public event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2;
        public event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;
        public event DWebBrowserEvents2_CommandStateChangeEventHandler CommandStateChange;
        public event DWebBrowserEvents2_ProgressChangeEventHandler ProgressChange;
        public event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;
        public event DWebBrowserEvents2_StatusTextChangeEventHandler StatusTextChange;
        public event DWebBrowserEvents2_SetSecureLockIconEventHandler SetSecureLockIcon;
        public event DWebBrowserEvents2_WindowSetHeightEventHandler WindowSetHeight;
        public event DWebBrowserEvents2_WindowSetWidthEventHandler WindowSetWidth;
        public event DWebBrowserEvents2_WindowSetTopEventHandler WindowSetTop;
        public event DWebBrowserEvents2_WindowSetLeftEventHandler WindowSetLeft;
        public event DWebBrowserEvents2_WindowSetResizableEventHandler WindowSetResizable;
        public event fub.Common.fubRequestDataEventHandler ElementDrag;

        /// <summary>
        /// The RaiseOn methods forward the sender they receive unchanged. With no subscriber the
        /// event is dropped.
        /// </summary>
        internal void RaiseOnBeforeNavigate2(object sender, DWebBrowserEvents2_BeforeNavigate2Event e) {
            if (BeforeNavigate2 != null) BeforeNavigate2(sender, e);
        }

        internal void RaiseOnNavigateComplete2(object sender, DWebBrowserEvents2_NavigateComplete2Event e) {
            if (NavigateComplete2 != null) NavigateComplete2(sender, e);
        }

        internal void RaiseOnDocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e) {
            if (DocumentComplete != null) DocumentComplete(sender, e);
        }

        internal void RaiseOnNewWindow2(object sender, DWebBrowserEvents2_NewWindow2Event e) {
            if (NewWindow2 != null) NewWindow2(sender, e);
        }

        internal void RaiseOnNewWindow3(object sender, DWebBrowserEvents2_NewWindow3Event e) {
            if (NewWindow3 != null) NewWindow3(sender, e);
        }

        internal void RaiseOnCommandStateChange(object sender, DWebBrowserEvents2_CommandStateChangeEvent e) {
            if (CommandStateChange != null) CommandStateChange(sender, e);
        }

        internal void RaiseOnProgressChange(object sender, DWebBrowserEvents2_ProgressChangeEvent e) {
            if (ProgressChange != null) ProgressChange(sender, e);
        }

        internal void RaiseOnTitleChange(object sender, DWebBrowserEvents2_TitleChangeEvent e) {
            if (TitleChange != null) TitleChange(sender, e);
        }

        internal void RaiseOnStatusTextChange(object sender, DWebBrowserEvents2_StatusTextChangeEvent e) {
            if (StatusTextChange != null) StatusTextChange(sender, e);
        }

        internal void RaiseOnSetSecureLockIcon(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e) {
            if (SetSecureLockIcon != null) SetSecureLockIcon(sender, e);
        }

        internal void RaiseOnWindowSetHeight(object sender, DWebBrowserEvents2_WindowSetHeightEvent e) {
            if (WindowSetHeight != null) WindowSetHeight(sender, e);
        }

        internal void RaiseOnWindowSetWidth(object sender, DWebBrowserEvents2_WindowSetWidthEvent e) {
            if (WindowSetWidth != null) WindowSetWidth(sender, e);
        }

        internal void RaiseOnWindowSetTop(object sender, DWebBrowserEvents2_WindowSetTopEvent e) {
            if (WindowSetTop != null) WindowSetTop(sender, e);
        }

        internal void RaiseOnWindowSetLeft(object sender, DWebBrowserEvents2_WindowSetLeftEvent e) {
            if (WindowSetLeft != null) WindowSetLeft(sender, e);
        }

        internal void RaiseOnWindowSetResizable(object sender, DWebBrowserEvents2_WindowSetResizableEvent e) {
            if (WindowSetResizable != null) WindowSetResizable(sender, e);
        }
    }
}
