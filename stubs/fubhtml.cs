// Stand-in for the host's MSHTML interop (namespace fubhtml): the DOM interfaces and members the code uses.
using System.Collections;

namespace fubhtml
{
    /// <summary>
    /// These declare no members in this stub, unlike the MSHTML interfaces of the same names, which
    /// carry the history, navigator, screen, data transfer and event members.
    /// </summary>
    public interface HTMLHistory { }
    public interface HTMLImageElementFactory { }
    public interface HTMLNavigator { }
    public interface HTMLOptionElementFactory { }
    public interface IHTMLDataTransfer { }
    public interface IHTMLEventObj { }
    public interface IHTMLScreen { }
    public interface IHTMLIFrameElement { }

    public interface IHTMLFramesCollection2
    {
        int length { get; }
        object item(ref object pvarIndex);
    }

    public interface FramesCollection : IHTMLFramesCollection2 { }

    public interface IHTMLWindow2 : IHTMLFramesCollection2
    {
        HTMLImageElementFactory Image { get; }
        HTMLOptionElementFactory Option { get; }
        object _newEnum { get; }
        void alert(string message);
        void blur();
        void clearInterval(int timerID);
        void clearTimeout(int timerID);
        HTMLNavigator clientInformation { get; }
        void close();
        bool closed { get; }
        bool confirm(string message);
        string defaultStatus { get; set; }
        IHTMLDocument2 document { get; }
        IHTMLEventObj @event { get; }
        object execScript(string code, string language);
        void focus();
        FramesCollection frames { get; }
        HTMLHistory history { get; }
        string name { get; set; }
        void navigate(string url);
        HTMLNavigator navigator { get; }
        object offscreenBuffering { get; set; }
        object onbeforeunload { get; set; }
        object onblur { get; set; }
        object onerror { get; set; }
        object onfocus { get; set; }
        object onhelp { get; set; }
        object onload { get; set; }
        object onresize { get; set; }
        object onscroll { get; set; }
        object onunload { get; set; }
        IHTMLWindow2 open(string url, string name, string features, bool replace);
        object opener { get; set; }
        IHTMLWindow2 parent { get; }
        object prompt(string message, string defstr);
        IHTMLScreen screen { get; }
        void scroll(int x, int y);
        void scrollBy(int x, int y);
        void scrollTo(int x, int y);
        IHTMLWindow2 self { get; }
        int setInterval(string expression, int msec, ref object language);
        int setTimeout(string expression, int msec, ref object language);
        void showHelp(string helpURL, object helpArg, string features);
        object showModalDialog(string dialog, ref object varArgIn, ref object varOptions);
        string status { get; set; }
        IHTMLWindow2 top { get; }
        string toString();
    }

    public interface IHTMLWindow3
    {
        bool attachEvent(string @event, object pdisp);
        IHTMLDataTransfer clipboardData { get; }
        void detachEvent(string @event, object pdisp);
        object onafterprint { get; set; }
        object onbeforeprint { get; set; }
        void print();
        int screenLeft { get; }
        int screenTop { get; }
        int setInterval(ref object expression, int msec, ref object language);
        int setTimeout(ref object expression, int msec, ref object language);
        IHTMLWindow2 showModelessDialog(string url, ref object varArgIn, ref object options);
    }

    public interface IHTMLLocation
    {
        string href { get; }
    }

    public interface IHTMLDocument2
    {
        IHTMLElement activeElement { get; }
        IHTMLElementCollection all { get; }
        IHTMLElement body { get; }
        string charset { get; }
        IHTMLElement createElement(string eTag);
        IHTMLStyleSheet createStyleSheet(string bstrHref, int lIndex);
        IHTMLElement elementFromPoint(int x, int y);
        bool execCommand(string cmdID, bool showUI, object value);
        IHTMLElementCollection forms { get; }
        FramesCollection frames { get; }
        IHTMLElementCollection images { get; }
        IHTMLElementCollection links { get; }
        IHTMLLocation location { get; }
        IHTMLWindow2 parentWindow { get; }
        string protocol { get; }
        IHTMLSelectionObject selection { get; }
        HTMLStyleSheetsCollection styleSheets { get; }
        string title { get; }
        string url { get; }
    }

    public interface IHTMLDocument3
    {
        IHTMLElement documentElement { get; }
        IHTMLElement getElementById(string v);
    }

    public interface IHTMLDocument5
    {
        string compatMode { get; }
    }

    public interface IDocumentSelector
    {
        IHTMLElement querySelector(string v);
        IHTMLDOMChildrenCollection querySelectorAll(string v);
    }

    public interface IElementSelector
    {
        IHTMLElement querySelector(string v);
        IHTMLDOMChildrenCollection querySelectorAll(string v);
    }

    public interface IHTMLElement
    {
        object all { get; }
        object children { get; }
        string className { get; set; }
        void click();
        object document { get; }
        object getAttribute(string strAttributeName, int lFlags);
        string id { get; set; }
        string innerHTML { get; set; }
        string innerText { get; }
        void insertAdjacentHTML(string where, string html);
        int offsetHeight { get; }
        int offsetLeft { get; }
        IHTMLElement offsetParent { get; }
        int offsetTop { get; }
        int offsetWidth { get; }
        string outerHTML { get; set; }
        IHTMLElement parentElement { get; }
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags);
        string tagName { get; }
    }

    public interface IHTMLElement2
    {
        int clientHeight { get; }
        int clientWidth { get; }
        void focus();
        IHTMLRect getBoundingClientRect();
        IHTMLRectCollection getClientRects();
        IHTMLElementCollection getElementsByTagName(string v);
        IHTMLElement insertAdjacentElement(string where, IHTMLElement insertedElement);
        int scrollHeight { get; }
        int scrollLeft { get; }
        int scrollTop { get; set; }
    }

    public interface IHTMLElement3
    {
        bool isContentEditable { get; }
    }

    public interface IHTMLDOMNode
    {
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
        object childNodes { get; }
        IHTMLDOMNode firstChild { get; }
        IHTMLDOMNode nextSibling { get; }
        string nodeName { get; }
        IHTMLDOMNode parentNode { get; }
        IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; }
        object item(object name, object index);
        object tags(object tagName);
    }

    public interface IHTMLDOMChildrenCollection
    {
        int length { get; }
        object item(int index);
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
        string type { get; }
    }

    public interface IHTMLBodyElement
    {
        IHTMLTxtRange createTextRange();
    }

    public interface IHTMLTxtRange
    {
        void collapse(bool Start);
        IHTMLTxtRange duplicate();
        bool findText(string String, int count, int Flags);
        string htmlText { get; }
        bool inRange(IHTMLTxtRange Range);
        int moveStart(string Unit, int Count);
        void moveToElementText(IHTMLElement element);
        IHTMLElement parentElement();
        void pasteHTML(string html);
        void select();
        string text { get; }
    }

    public interface IHTMLTextRangeMetrics
    {
        int boundingLeft { get; }
        int boundingTop { get; }
        int offsetTop { get; }
    }

    public interface IHTMLAnchorElement
    {
        void focus();
    }

    public interface HTMLAnchorElement
    {
        IHTMLDOMNode firstChild { get; }
        string href { get; }
        IHTMLStyle style { get; }
    }

    public interface HTMLBody
    {
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
        IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
    }

    public interface HTMLIFrame
    {
        IHTMLWindow2 contentWindow { get; }
        string id { get; set; }
        string src { get; set; }
    }

    public interface IHTMLBaseElement { string href { get; } }
    public interface IHTMLLinkElement { string href { get; } }
    public interface IHTMLInputElement { string type { get; } }
    public interface IHTMLImgElement { string useMap { get; } }
    public interface IHTMLMapElement { string name { get; } }

    public interface IHTMLFormElement
    {
        int length { get; }
        object item(object name, object index);
    }

    public interface IHTMLStyle
    {
        string backgroundColor { get; set; }
        string border { get; set; }
        string color { get; set; }
    }

    public interface HTMLStyleSheetsCollection
    {
        int length { get; }
        object item(ref object pvarIndex);
    }

    public interface IHTMLStyleSheet
    {
        string href { get; }
        HTMLStyleSheetRulesCollection rules { get; }
    }

    public interface HTMLStyleSheetRulesCollection
    {
        int length { get; }
        HTMLStyleSheetRule item(int index);
    }

    public interface HTMLStyleSheetRule
    {
        string selectorText { get; }
        IHTMLRuleStyle style { get; }
    }

    public interface IHTMLRuleStyle
    {
        string cssText { get; set; }
    }

    public interface IHTMLRect
    {
        int bottom { get; set; }
        int left { get; set; }
        int right { get; set; }
        int top { get; set; }
    }

    public interface IHTMLRectCollection
    {
        int length { get; }
        object item(ref object pvarIndex);
    }

    public struct tagPOINT
    {
        public int x;
        public int y;
    }

    public enum _CARET_DIRECTION { CARET_DIRECTION_INDETERMINATE = 0, CARET_DIRECTION_SAME = 1, CARET_DIRECTION_BACKWARD = 2, CARET_DIRECTION_FORWARD = 3 }
    public enum _COORD_SYSTEM { COORD_SYSTEM_GLOBAL = 0, COORD_SYSTEM_PARENT = 1, COORD_SYSTEM_CONTAINER = 2, COORD_SYSTEM_CONTENT = 3 }
    public enum _DISPLAY_MOVEUNIT { DISPLAY_MOVEUNIT_PreviousLine = 1, DISPLAY_MOVEUNIT_NextLine = 2, DISPLAY_MOVEUNIT_CurrentLineStart = 3, DISPLAY_MOVEUNIT_CurrentLineEnd = 4 }
    public enum _MOVEUNIT_ACTION { MOVEUNIT_PREVCHAR = 0, MOVEUNIT_NEXTCHAR = 1, MOVEUNIT_PREVBLOCK = 18, MOVEUNIT_NEXTBLOCK = 19 }
    public enum _ELEMENT_ADJACENCY { ELEM_ADJ_BeforeBegin = 0, ELEM_ADJ_AfterBegin = 1, ELEM_ADJ_BeforeEnd = 2, ELEM_ADJ_AfterEnd = 3 }

    /// <summary>Caret, display and markup pointers: the stand-in has no layout and hands out none.</summary>
    public interface IDisplayServices
    {
        void CreateDisplayPointer(out IDisplayPointer ppDispPointer);
        void GetCaret(out IHTMLCaret ppCaret);
    }

    public interface IMarkupServices
    {
        void CreateMarkupPointer(out IMarkupPointer ppPointer);
        void MovePointersToRange(IHTMLTxtRange pIRange, IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish);
        void MoveRangeToPointers(IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish, IHTMLTxtRange pIRange);
    }

    public interface IHTMLCaret
    {
        void GetLocation(ref tagPOINT pPoint, int fTranslate);
        void Hide();
        void IsVisible(out int pIsVisible);
        void MoveCaretToPointerEx(IDisplayPointer pDispPointer, int fVisible, int fScrollIntoView, _CARET_DIRECTION eDir);
        void MoveDisplayPointerToCaret(IDisplayPointer pDispPointer);
        void MoveMarkupPointerToCaret(IMarkupPointer pIMarkupPointer);
        void Show(int fScrollIntoView);
    }

    public interface IDisplayPointer
    {
        void GetFlowElement(ref IHTMLElement ppLayoutElement);
        void MoveToMarkupPointer(IMarkupPointer pPointer, IDisplayPointer pDispLineContext);
        void moveToPoint(tagPOINT ptPoint, _COORD_SYSTEM eCoordSystem, IHTMLElement pElementContext, uint dwHitTestOptions, out uint pdwHitTestResults);
        void MoveUnit(_DISPLAY_MOVEUNIT eMoveUnit, int lXPos);
    }

    public interface IMarkupPointer
    {
        void CurrentScope(out IHTMLElement ppElemCurrent);
        void IsLeftOf(IMarkupPointer pPointerThat, out int pfResult);
        void IsRightOf(IMarkupPointer pPointerThat, out int pfResult);
        void MoveAdjacentToElement(IHTMLElement pElement, _ELEMENT_ADJACENCY eAdj);
        void MoveUnit(_MOVEUNIT_ACTION muAction);
    }

    public interface IMarkupPointer2 : IMarkupPointer
    {
        void MoveToContent(IHTMLElement pIElement, int fAtStart);
    }

    public interface IOleContainer
    {
        void EnumObjects(int grfFlags, out IEnumUnknown ppenum);
    }

    public interface IEnumUnknown
    {
        void RemoteNext(int celt, ref object rgelt, ref uint pceltFetched);
        void Skip(uint celt);
    }
}
