/*
 * Forwards the browser's DWebBrowserEvents2 callbacks to an AxWebBrowser control as .NET events.
 * When the browser calls a method on AxWebBrowserEventMulticaster, that method packs its arguments
 * into one of the mutable event classes declared here. It then calls the matching RaiseOn method
 * on the stored parent, passing the parent as sender. For parameters passed by ref, the method
 * then copies the event object's fields back into those ref arguments, so values a handler changed
 * reach the browser. The parent reference, set in the constructor, is the only state the sink
 * keeps between calls.
 */
namespace AxSHDocVw {
    /// <summary>
    /// Carries the lock icon value from the browser to handlers. The multicaster reads nothing back
    /// from it, so changing the field in a handler has no effect.
    /// </summary>
    public class DWebBrowserEvents2_SetSecureLockIconEvent {
        /// <summary>
        /// The constructor stores the int exactly as received, with no range check or mapping.
        /// </summary>
        public int secureLockIcon;

        public DWebBrowserEvents2_SetSecureLockIconEvent(int secureLockIcon) {
            this.secureLockIcon = secureLockIcon;
        }
    }

    /// <summary>
    /// Like the other window position, size and resizable events here, this only reports a value.
    /// Nothing is ever returned to the browser.
    /// </summary>
    public class DWebBrowserEvents2_WindowSetHeightEvent {
        public int height;

        public DWebBrowserEvents2_WindowSetHeightEvent(int height) {
            this.height = height;
        }
    }

    public class DWebBrowserEvents2_WindowSetWidthEvent {
        public int width;

        public DWebBrowserEvents2_WindowSetWidthEvent(int width) {
            this.width = width;
        }
    }
    public class DWebBrowserEvents2_WindowSetTopEvent {
        public int top;

        public DWebBrowserEvents2_WindowSetTopEvent(int top) {
            this.top = top;
        }
    }
    /// <summary>
    /// Like the width and top events, this holds a single int copied straight from WindowSetLeft's
    /// value parameter.
    /// </summary>
    public class DWebBrowserEvents2_WindowSetLeftEvent {
        public int left;

        public DWebBrowserEvents2_WindowSetLeftEvent(int left) {
            this.left = left;
        }
    }

    public class DWebBrowserEvents2_WindowSetResizableEvent {
        public bool resizable;

        public DWebBrowserEvents2_WindowSetResizableEvent(bool resizable) {
            this.resizable = resizable;
        }
    }

    /// <summary>
    /// Title text as the browser reports it. Nothing a handler writes to it is sent back.
    /// </summary>
    public class DWebBrowserEvents2_TitleChangeEvent {
        public string text;

        public DWebBrowserEvents2_TitleChangeEvent(string text) {
            this.text = text;
        }
    }

    /// <summary>
    /// StatusTextChange passes text by value and reads nothing back after raising, so a handler's
    /// edits to this field stay local.
    /// </summary>
    public class DWebBrowserEvents2_StatusTextChangeEvent {
        public string text;

        public DWebBrowserEvents2_StatusTextChangeEvent(string text) {
            this.text = text;
        }
    }

    /// <summary>
    /// Each field mirrors one argument of BeforeNavigate2 and starts with the value the browser
    /// passed. The multicaster copies back every field except pDisp, so replacing pDisp in a
    /// handler has no effect.
    /// </summary>
    public class DWebBrowserEvents2_BeforeNavigate2Event {
        public object pDisp;
        public object uRL;
        public object flags;
        public object targetFrameName;
        public object postData;
        public object headers;
        /// <summary>
        /// Arrives holding the browser's current value; if a handler sets it to true, that value is
        /// copied into the browser's ref cancel argument.
        /// </summary>
        public bool cancel;

        public DWebBrowserEvents2_BeforeNavigate2Event(object pDisp, object uRL, object flags, object targetFrameName, object postData, object headers, bool cancel) {
            this.pDisp = pDisp;
            this.uRL = uRL;
            this.flags = flags;
            this.targetFrameName = targetFrameName;
            this.postData = postData;
            this.headers = headers;
            this.cancel = cancel;
        }
    }

    /// <summary>
    /// NavigateComplete2 writes only uRL back to the browser; pDisp is carried for handlers to
    /// read.
    /// </summary>
    public class DWebBrowserEvents2_NavigateComplete2Event {
        public object pDisp;
        public object uRL;

        public DWebBrowserEvents2_NavigateComplete2Event(object pDisp, object uRL) {
            this.pDisp = pDisp;
            this.uRL = uRL;
        }
    }

    public class DWebBrowserEvents2_DocumentCompleteEvent {
        public object pDisp;
        public object uRL;

        public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL) {
            this.pDisp = pDisp;
            this.uRL = uRL;
        }
    }

    /// <summary>
    /// ppDisp starts as the object the browser offered. A handler may replace it or set cancel, and
    /// both are written back.
    /// </summary>
    public class DWebBrowserEvents2_NewWindow2Event {
        public object ppDisp;
        public bool cancel;

        public DWebBrowserEvents2_NewWindow2Event(object ppDisp, bool cancel) {
            this.ppDisp = ppDisp;
            this.cancel = cancel;
        }
    }

    /// <summary>
    /// Only ppDisp and cancel are copied back. dwFlags and the two URL strings reach handlers but
    /// return to no one, so changing them does nothing.
    /// </summary>
    public class DWebBrowserEvents2_NewWindow3Event {
        public object ppDisp;
        public bool cancel;
        public uint dwFlags;
        public string bstrUrlContext;
        public string bstrUrl;

        public DWebBrowserEvents2_NewWindow3Event(object ppDisp, bool cancel, uint dwFlags, string bstrUrlContext, string bstrUrl) {
            this.ppDisp = ppDisp;
            this.cancel = cancel;
            this.dwFlags = dwFlags;
            this.bstrUrlContext = bstrUrlContext;
            this.bstrUrl = bstrUrl;
        }
    }

    /// <summary>
    /// Each CommandStateChange call raises one event carrying the command id and the enabled flag
    /// unchanged.
    /// </summary>
    public class DWebBrowserEvents2_CommandStateChangeEvent {
        public int command;
        public bool enable;

        public DWebBrowserEvents2_CommandStateChangeEvent(int command, bool enable) {
            this.command = command;
            this.enable = enable;
        }
    }

    /// <summary>
    /// Nothing ties progress to progressMax, so a handler computing a ratio must handle a
    /// progressMax of zero or less itself. For example, 50 and 200 give 25 percent, but 50 and 0
    /// would divide by zero.
    /// </summary>
    public class DWebBrowserEvents2_ProgressChangeEvent {
        public int progress;
        public int progressMax;

        public DWebBrowserEvents2_ProgressChangeEvent(int progress, int progressMax) {
            this.progress = progress;
            this.progressMax = progressMax;
        }
    }

    /// <summary>
    /// Each delegate pairs with one event class. Its sender is the AxWebBrowser the multicaster
    /// forwards to, and its e is the same object the multicaster reads back after the handlers
    /// return.
    /// </summary>
    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);
    public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
    public delegate void DWebBrowserEvents2_NewWindow2EventHandler(object sender, DWebBrowserEvents2_NewWindow2Event e);
    public delegate void DWebBrowserEvents2_NewWindow3EventHandler(object sender, DWebBrowserEvents2_NewWindow3Event e);
    public delegate void DWebBrowserEvents2_CommandStateChangeEventHandler(object sender, DWebBrowserEvents2_CommandStateChangeEvent e);
    public delegate void DWebBrowserEvents2_ProgressChangeEventHandler(object sender, DWebBrowserEvents2_ProgressChangeEvent e);
    public delegate void DWebBrowserEvents2_TitleChangeEventHandler(object sender, DWebBrowserEvents2_TitleChangeEvent e);
    public delegate void DWebBrowserEvents2_StatusTextChangeEventHandler(object sender, DWebBrowserEvents2_StatusTextChangeEvent e);
    public delegate void DWebBrowserEvents2_SetSecureLockIconEventHandler(object sender, DWebBrowserEvents2_SetSecureLockIconEvent e);
    public delegate void DWebBrowserEvents2_WindowSetHeightEventHandler(object sender, DWebBrowserEvents2_WindowSetHeightEvent e);
    public delegate void DWebBrowserEvents2_WindowSetWidthEventHandler(object sender, DWebBrowserEvents2_WindowSetWidthEvent e);
    public delegate void DWebBrowserEvents2_WindowSetTopEventHandler(object sender, DWebBrowserEvents2_WindowSetTopEvent e);
    public delegate void DWebBrowserEvents2_WindowSetLeftEventHandler(object sender, DWebBrowserEvents2_WindowSetLeftEvent e);
    public delegate void DWebBrowserEvents2_WindowSetResizableEventHandler(object sender, DWebBrowserEvents2_WindowSetResizableEvent e);

    /// <summary>
    /// Event sink for the browser's DWebBrowserEvents2 interface. Events with a body are raised
    /// again on the parent control. Events with an empty body are accepted and dropped, so the
    /// parent never sees them.
    /// </summary>
    public class AxWebBrowserEventMulticaster : SHDocVw.DWebBrowserEvents2 {
    
        /// <summary>
        /// Set once in the constructor. Every forwarded event passes it as the sender.
        /// </summary>
        AxWebBrowser parent;
    
        /// <summary>
        /// There is no null check here. A null parent would raise a NullReferenceException on the
        /// first event that is forwarded.
        /// </summary>
        public AxWebBrowserEventMulticaster(AxWebBrowser parent) {
            this.parent = parent;
        }
    
        /// <summary>
        /// The handler may supply the object for the new window or cancel it. Both ref values are
        /// therefore copied back after raising; without that, the browser would ignore what the
        /// handler decided.
        /// </summary>
        public virtual void NewWindow3(ref object ppDisp, ref bool cancel, uint dwFlags, string bstrUrlContext, string bstrUrl) {
            // Building e from the current ref values lets handlers see the browser's offered
            // ppDisp and incoming cancel before deciding.
            DWebBrowserEvents2_NewWindow3Event e = new DWebBrowserEvents2_NewWindow3Event(ppDisp, cancel, dwFlags, bstrUrlContext, bstrUrl);
            parent.RaiseOnNewWindow3(parent, e);
            ppDisp = e.ppDisp;
            cancel = e.cancel;
        }
    
        /// <summary>
        /// The flag is discarded here, so the parent has no way to observe privacy state changes
        /// through this sink.
        /// </summary>
        public virtual void PrivacyImpactedStateChange(bool bImpacted) {
        }
    
        /// <summary>
        /// Both ref arguments go back to the browser exactly as they arrived.
        /// </summary>
        public virtual void UpdatePageStatus(object pDisp, ref object nPage, ref object fDone) {
        }
    
        public virtual void PrintTemplateTeardown(object pDisp) {
        }
    
        public virtual void PrintTemplateInstantiation(object pDisp) {
        }
    
        /// <summary>
        /// All ref arguments, including cancel, return to the browser unchanged because nothing is
        /// raised or assigned.
        /// </summary>
        public virtual void NavigateError(object pDisp, ref object uRL, ref object frame, ref object statusCode, ref bool cancel) {
        }
    
        /// <summary>
        /// Cancel is left at the value the browser passed, and nothing reaches the parent.
        /// </summary>
        public void NewProcess(int lCauseFlag, object pWB2, ref bool Cancel) {
        }
    
        /// <summary>
        /// Both FileDownload overloads leave cancel as it arrived, so this sink makes no decision
        /// about the download.
        /// </summary>
        public virtual void FileDownload(ref bool cancel) {
        }
    
        public virtual void FileDownload(bool ActiveDocument, ref bool cancel) {
        }
    
        /// <summary>
        /// The URLs, frame and status code are returned untouched, and the parent is not told.
        /// </summary>
        public virtual void RedirectXDomainBlocked(object pDisp, ref object StartURL, ref object RedirectURL, ref object Frame, ref object StatusCode) {
        }
    
        public virtual void SetPhishingFilterStatus(int PhishingFilterStatus) {
        }
    
        public virtual void ThirdPartyUrlBlocked(ref object URL, uint dwCount) {
        }

        public virtual void SetSecureLockIcon(int secureLockIcon) {
            DWebBrowserEvents2_SetSecureLockIconEvent e = new DWebBrowserEvents2_SetSecureLockIconEvent(secureLockIcon);
            parent.RaiseOnSetSecureLockIcon(parent, e);
        }

        /// <summary>
        /// cX and cY return with their incoming values; this sink never adjusts the window size.
        /// </summary>
        public virtual void ClientToHostWindow(ref int cX, ref int cY) {
        }
    
        /// <summary>
        /// cancel is returned as received, so closing is not blocked from here.
        /// </summary>
        public virtual void WindowClosing(bool isChildWindow, ref bool cancel) {
        }

        /// <summary>
        /// The height is a value parameter, so there is nothing to copy back after raising.
        /// </summary>
        public virtual void WindowSetHeight(int height) {
            DWebBrowserEvents2_WindowSetHeightEvent e = new DWebBrowserEvents2_WindowSetHeightEvent(height);
            parent.RaiseOnWindowSetHeight(parent, e);
        }
    
        public virtual void WindowSetWidth(int width) {
            DWebBrowserEvents2_WindowSetWidthEvent e = new DWebBrowserEvents2_WindowSetWidthEvent(width);
            parent.RaiseOnWindowSetWidth(parent, e);
        }
    
        public virtual void WindowSetTop(int top) {
            DWebBrowserEvents2_WindowSetTopEvent e = new DWebBrowserEvents2_WindowSetTopEvent(top);
            parent.RaiseOnWindowSetTop(parent, e);
        }
    
        public virtual void WindowSetLeft(int left) {
            DWebBrowserEvents2_WindowSetLeftEvent e = new DWebBrowserEvents2_WindowSetLeftEvent(left);
            parent.RaiseOnWindowSetLeft(parent, e);
        }
    
        public virtual void WindowSetResizable(bool resizable) {
            DWebBrowserEvents2_WindowSetResizableEvent e = new DWebBrowserEvents2_WindowSetResizableEvent(resizable);
            parent.RaiseOnWindowSetResizable(parent, e);
        }
    
        /// <summary>
        /// Both flag words are discarded without being forwarded.
        /// </summary>
        public virtual void WindowStateChanged(uint dwWindowStateFlags, uint dwValidFlagsMask) {
        }
    
        public virtual void OnTheaterMode(bool theaterMode) {
        }
    
        public virtual void OnFullScreen(bool fullScreen) {
        }
    
        public virtual void OnStatusBar(bool statusBar) {
        }
    
        public virtual void OnMenuBar(bool menuBar) {
        }
    
        public virtual void OnToolBar(bool toolBar) {
        }
    
        public virtual void OnVisible(bool visible) {
        }
    
        /// <summary>
        /// No event reaches the parent when the browser reports quitting.
        /// </summary>
        public virtual void OnQuit() {
        }
    
        /// <summary>
        /// Only the URL is copied back, because pDisp is passed by value.
        /// </summary>
        public virtual void DocumentComplete(object pDisp, ref object uRL) {
            // A new event object is created for each call, so a handler cannot see data left over
            // from an earlier document.
            DWebBrowserEvents2_DocumentCompleteEvent e = new DWebBrowserEvents2_DocumentCompleteEvent(pDisp, uRL);
            parent.RaiseOnDocumentComplete(parent, e);
            // This assignment must follow the raise; placed earlier, it would return the browser's
            // original URL instead of any handler replacement.
            uRL = e.uRL;
        }
    
        public virtual void NavigateComplete2(object pDisp, ref object uRL) {
            DWebBrowserEvents2_NavigateComplete2Event e = new DWebBrowserEvents2_NavigateComplete2Event(pDisp, uRL);
            parent.RaiseOnNavigateComplete2(parent, e);
            // Same order as DocumentComplete: raise first, then copy the possibly replaced URL
            // back into the ref argument.
            uRL = e.uRL;
        }

        /// <summary>
        /// Same copy-back rule as NewWindow3: a handler can replace ppDisp or set cancel to stop
        /// the window.
        /// </summary>
        public virtual void NewWindow2(ref object ppDisp, ref bool cancel) {
            DWebBrowserEvents2_NewWindow2Event e = new DWebBrowserEvents2_NewWindow2Event(ppDisp, cancel);
            parent.RaiseOnNewWindow2(parent, e);
            // ppDisp is written back before cancel, but each comes from its own field, so the
            // order does not change the result.
            ppDisp = e.ppDisp;
            cancel = e.cancel;
        }
    
        /// <summary>
        /// Every ref argument is copied back after the handler runs. A handler can rewrite the URL,
        /// target frame, post data or headers, or stop the navigation by setting cancel. Dropping
        /// any of these copies would silently discard that handler change.
        /// </summary>
        public virtual void BeforeNavigate2(object pDisp, ref object uRL, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel) {
            // Every ref value is captured before raising, so a handler that changes nothing sends
            // the browser's own values back unchanged.
            DWebBrowserEvents2_BeforeNavigate2Event e = new DWebBrowserEvents2_BeforeNavigate2Event(pDisp, uRL, flags, targetFrameName, postData, headers, cancel);
            parent.RaiseOnBeforeNavigate2(parent, e);
            uRL = e.uRL;
            flags = e.flags;
            targetFrameName = e.targetFrameName;
            postData = e.postData;
            headers = e.headers;
            // If several handlers are attached, whichever value cancel holds when the raise
            // returns is the one the browser receives.
            cancel = e.cancel;
        }
    
        /// <summary>
        /// The property name is dropped, so the parent never learns which property changed.
        /// </summary>
        public virtual void PropertyChange(string szProperty) {
        }
    
        public virtual void TitleChange(string text) {
            DWebBrowserEvents2_TitleChangeEvent e = new DWebBrowserEvents2_TitleChangeEvent(text);
            // The title goes out as a one-way notification, with no read-back after the raise.
            parent.RaiseOnTitleChange(parent, e);
        }
    
        /// <summary>
        /// Neither DownloadComplete nor DownloadBegin is forwarded, so the parent cannot track
        /// download start and end through this sink.
        /// </summary>
        public virtual void DownloadComplete() {
        }
    
        public virtual void DownloadBegin() {
        }
    
        public virtual void CommandStateChange(int command, bool enable) {
            DWebBrowserEvents2_CommandStateChangeEvent e = new DWebBrowserEvents2_CommandStateChangeEvent(command, enable);
            // The command id goes to the parent unchanged; this sink does no mapping from id to
            // control.
            parent.RaiseOnCommandStateChange(parent, e);
        }
    
        /// <summary>
        /// Both values are passed through unchanged; nothing is read back.
        /// </summary>
        public virtual void ProgressChange(int progress, int progressMax) {
            DWebBrowserEvents2_ProgressChangeEvent e = new DWebBrowserEvents2_ProgressChangeEvent(progress, progressMax);
            parent.RaiseOnProgressChange(parent, e);
        }
    
        public virtual void StatusTextChange(string text) {
            DWebBrowserEvents2_StatusTextChangeEvent e = new DWebBrowserEvents2_StatusTextChangeEvent(text);
            // Like TitleChange, this forwards the text once per browser call and returns nothing
            // to the browser.
            parent.RaiseOnStatusTextChange(parent, e);
        }
    }
}
