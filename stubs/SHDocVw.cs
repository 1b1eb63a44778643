// Stand-in for the SHDocVw type library of Internet Explorer: the browser and shell-helper interfaces the code uses.
using System;

namespace SHDocVw
{
    public enum OLECMDID
    {
        OLECMDID_SAVEAS = 4,
        OLECMDID_PRINT = 6,
        OLECMDID_PRINTPREVIEW = 7,
        OLECMDID_PAGESETUP = 8,
        OLECMDID_PROPERTIES = 10,
        OLECMDID_ZOOM = 19,
        OLECMDID_OPTICAL_ZOOM = 63,
    }

    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DODEFAULT = 0,
        OLECMDEXECOPT_PROMPTUSER = 1,
        OLECMDEXECOPT_DONTPROMPTUSER = 2,
        OLECMDEXECOPT_SHOWHELP = 3,
    }

    public enum CommandStateChangeConstants
    {
        CSC_UPDATECOMMANDS = -1,
        CSC_NAVIGATEFORWARD = 1,
        CSC_NAVIGATEBACK = 2,
    }

    public interface IWebBrowser2
    {
        object Application { get; }
        object Parent { get; }
        object Document { get; }
        bool Busy { get; }
        string LocationName { get; }
        string LocationURL { get; }
        bool RegisterAsBrowser { get; set; }
        bool RegisterAsDropTarget { get; set; }
        bool TheaterMode { get; set; }
        void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
        void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
        void Refresh2(ref object Level);
        void GoBack();
        void GoForward();
        void Stop();
        void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut);
    }

    /// <summary>The browser's event sink.</summary>
    public interface DWebBrowserEvents2
    {
        void NewWindow3(ref object ppDisp, ref bool cancel, uint dwFlags, string bstrUrlContext, string bstrUrl);
        void PrivacyImpactedStateChange(bool bImpacted);
        void UpdatePageStatus(object pDisp, ref object nPage, ref object fDone);
        void PrintTemplateTeardown(object pDisp);
        void PrintTemplateInstantiation(object pDisp);
        void NavigateError(object pDisp, ref object uRL, ref object frame, ref object statusCode, ref bool cancel);
        void NewProcess(int lCauseFlag, object pWB2, ref bool Cancel);
        void FileDownload(ref bool cancel);
        void FileDownload(bool ActiveDocument, ref bool cancel);
        void RedirectXDomainBlocked(object pDisp, ref object StartURL, ref object RedirectURL, ref object Frame, ref object StatusCode);
        void SetPhishingFilterStatus(int PhishingFilterStatus);
        void ThirdPartyUrlBlocked(ref object URL, uint dwCount);
        void SetSecureLockIcon(int secureLockIcon);
        void ClientToHostWindow(ref int cX, ref int cY);
        void WindowClosing(bool isChildWindow, ref bool cancel);
        void WindowSetHeight(int height);
        void WindowSetWidth(int width);
        void WindowSetTop(int top);
        void WindowSetLeft(int left);
        void WindowSetResizable(bool resizable);
        void WindowStateChanged(uint dwWindowStateFlags, uint dwValidFlagsMask);
        void OnTheaterMode(bool theaterMode);
        void OnFullScreen(bool fullScreen);
        void OnStatusBar(bool statusBar);
        void OnMenuBar(bool menuBar);
        void OnToolBar(bool toolBar);
        void OnVisible(bool visible);
        void OnQuit();
        void DocumentComplete(object pDisp, ref object uRL);
        void NavigateComplete2(object pDisp, ref object uRL);
        void NewWindow2(ref object ppDisp, ref bool cancel);
        void BeforeNavigate2(object pDisp, ref object uRL, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel);
        void PropertyChange(string szProperty);
        void TitleChange(string text);
        void DownloadComplete();
        void DownloadBegin();
        void CommandStateChange(int command, bool enable);
        void ProgressChange(int progress, int progressMax);
        void StatusTextChange(string text);
    }

    public interface DShellNameSpaceEvents
    {
        void DoubleClick();
        void FavoritesSelectionChange(int cItems, int hItem, string strName, string strUrl, int cVisits, string strDate, int fAvailableOffline);
        void Initialized();
        void SelectionChange();
    }

    /// <summary>
    /// In this stub the interface declares no members, unlike the shell's favorites tree interface,
    /// which carries the selection and folder methods.
    /// </summary>
    public interface IShellFavoritesNameSpace
    {
    }

    public interface ShellUIHelper
    {
        void AddChannel(string URL);
        void AddDesktopComponent(string URL, string Type, ref object Left, ref object Top, ref object Width, ref object Height);
        void AddFavorite(string URL, ref object Title);
        void AutoCompleteSaveForm(ref object Form);
        void AutoScan(string strSearch, string strFailureUrl, ref object pvarTargetFrame);
        void ImportExportFavorites(bool fImport, string strImpExpPath);
        bool IsSubscribed(string URL);
        void NavigateAndFind(string URL, string strQuery, ref object varTargetFrame);
        void ShowBrowserUI(string bstrName, ref object pvarIn);
    }

    public interface IShellUIHelper3
    {
        void AddFavorite(string URL, ref object Title);
    }

    /// <summary>
    /// The shell's dialogs and desktop are not here: every call throws NotSupportedException, so
    /// callers take their own fallback (the program's own favorites dialog) or their catch.
    /// </summary>
    public class ShellUIHelperClass : ShellUIHelper, IShellUIHelper3
    {
        static Exception None() { return new NotSupportedException("no Windows shell"); }

        public void AddChannel(string URL) { throw None(); }
        public void AddDesktopComponent(string URL, string Type, ref object Left, ref object Top, ref object Width, ref object Height) { throw None(); }
        public void AddFavorite(string URL, ref object Title) { throw None(); }
        public void AutoCompleteSaveForm(ref object Form) { throw None(); }
        public void AutoScan(string strSearch, string strFailureUrl, ref object pvarTargetFrame) { throw None(); }
        public void ImportExportFavorites(bool fImport, string strImpExpPath) { throw None(); }
        public bool IsSubscribed(string URL) { throw None(); }
        public void NavigateAndFind(string URL, string strQuery, ref object varTargetFrame) { throw None(); }
        public void ShowBrowserUI(string bstrName, ref object pvarIn) { throw None(); }
    }
}
