/*
 * Static helpers that drive an MSHTML page hosted in a Windows Forms browser. They cover caret
 * browsing and selection, frame lookup, keyword highlighting, text and regex search, link
 * extraction, URL resolution, user-script frames, and numbered hints with directional focus
 * movement. Frame-aware methods list a document's embedded objects through
 * IOleContainer.EnumObjects, treat each one as an IWebBrowser2, and recurse into its Document.
 * Search methods call FixedHtmlBeforeFindText before findText and finish through SelectAnchor or
 * SelectRange, which scroll, select and focus. Shared static state is the _lastDoc/_lastInnerText
 * text cache for incremental search and the rectCashe list, which CasheRects must build before
 * ShowHints or the MoveFocus helpers read it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using fubhtml;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace fub
{
    /// <summary>
    /// Helper class of HTMLDocument
    /// </summary>
    public class HtmlFunctions
    {
        /// <summary>
        /// Highlight colors for keywords. The length (10) also limits how many keywords and link
        /// filters are used.
        /// </summary>
        private static readonly string[] Colors = { "#ffff66", "#a0ffff", "#99ff99", "#ff9999", "#ff66ff", "#ffff66", "#a0ffff", "#99ff99", "#ff9999", "#ff66ff" };

        /// <summary>
        /// Passed to IOleContainer.EnumObjects in every frame walk below, so that only embedded
        /// objects such as frame windows are listed and not other items the container knows about.
        /// </summary>
        public const int OLECONTF_EMBEDDINGS = 1;

        /// <summary>
        /// _lastDoc holds the URL whose body text is cached in _lastInnerText. Every
        /// IncrementalSearch overload shares the pair and refreshes it only when doc.url differs
        /// from the stored URL.
        /// </summary>
        private static string _lastDoc = null;
		private static string _lastInnerText = null;

        /// <summary>
        /// Cached focusable-element rectangles in page coordinates, sorted by CompareRect. Each
        /// entry pairs an element with one of its rects, so a wrapped link can appear more than
        /// once. CasheRects replaces the list, and ShowHints and the MoveFocus helpers read it.
        /// </summary>
        private static List<ElementsRect> rectCashe = new List<ElementsRect>();
        /// <summary>
        /// Hash code of the current rectCashe list instance. Joined with the document's element
        /// count, it forms the "fub_cashe" key that CasheRects writes on the body and checks on the
        /// next call.
        /// </summary>
        private static int rectCasheHash = 0;

        /// <summary>
        /// bug to re-do innerHTML.
        /// http://support.microsoft.com/kb/949100
        /// </summary>
        /// <param name="doc"></param>
        public static void FixedHtmlBeforeFindText(IHTMLDocument2 doc)
        {
            // Writing body.innerHTML back to itself re-parses the page before text search. It runs
            // only for CSS1Compat (standards mode) documents, once per body, and is marked by the
            // "fub_fixed" attribute.
            if (!Config.Instance.SearchOption.FixTagOnSearch) return;

            IHTMLElement body = null;
            try
            {
                body = doc.body;
                // getAttribute with flag 0 reads the marker back as a string. Any value other than
                // "true", including no attribute at all, means this body has not been handled yet.
                string strFix = body.getAttribute("fub_fixed", 0) as string;
                if (strFix != "true")
                {
                    try
                    {
                        IHTMLDocument5 doc5 = doc as IHTMLDocument5;
                        if (doc5 == null || "CSS1Compat" != doc5.compatMode)
                        {
                            // Non-standards documents are only marked, so the compatMode check is
                            // not repeated on later searches.
                            body.setAttribute("fub_fixed", "true", 0);
                            return;
                        }
                    }
                    catch { }
                    // A failure while reading compatMode falls through to here, so such a document
                    // is rewritten as if it were in standards mode.
                    try
                    {
                        // This rebuilds the whole body DOM. Element references held from before
                        // the rewrite no longer point into the page.
                        body.innerHTML = body.innerHTML;
                        // The mark is set only after the rewrite succeeds. If the assignment
                        // throws, nothing is marked and the next search tries the rewrite again.
                        body.setAttribute("fub_fixed", "true", 0);
                    }
                    catch { }
                }
            }
            finally
            {
                // Only the body reference taken here is released; the document itself stays owned
                // by the caller.
                if (body != null) Marshal.ReleaseComObject(body);
            }
        }

        /// <summary>
        /// Shows the caret at the current selection, or at the focused element if nothing is
        /// selected; passing false hides it.
        /// </summary>
        public static void ShowCaret(IHTMLDocument2 doc, bool bShow)
        {
            // Caret services come from the document's own IDisplayServices interface. A document
            // that does not expose it is left unchanged.
            IDisplayServices dispSvc = doc as IDisplayServices;
            if (dispSvc == null) return;

            IHTMLCaret caret = null;
            IHTMLElement active = null;
            IHTMLSelectionObject sel = null;
            IHTMLTxtRange range = null;
            try
            {
                dispSvc.GetCaret(out caret);
                if (caret == null) return;

                if (bShow)
                {
                    sel = doc.selection;
                    // The selection type "None" means nothing is selected, so the focused element
                    // supplies the caret position. Any other type takes the range path below.
                    if ("None" == sel.type)
                    {
                        active = doc.activeElement;
                        if (active != null)
                        {
                            // SelectElement focuses the element and, in caret mode, puts the caret
                            // just inside its start, or at the top of the visible area when the
                            // element is BODY.
                            SelectElement(doc, active);
                        }
                    }
                    else
                    {
                        try
                        {
                            // For a control selection the range cannot be cast to a text range.
                            // The catch then skips positioning, but the caret is still shown
                            // below.
                            range = (IHTMLTxtRange)sel.createRange();
                            // SelectRange scrolls the range to the middle of the viewport, selects
                            // it again, and in caret mode moves the caret to the range's end.
                            SelectRange(doc, range);
                        }
                        catch { }
                    }
                    // The caret is shown only after it has been positioned, so it appears at the
                    // new place rather than at the old one.
                    caret.Show(1);
                }
                else
                {
                    caret.Hide();
                }
            }
            finally
            {
                // Every COM object fetched here is released, including on the early return.
                // dispSvc is the document under another interface and is not released.
                if (caret != null) Marshal.ReleaseComObject(caret);
                if (active != null) Marshal.ReleaseComObject(active);
                if (sel != null) Marshal.ReleaseComObject(sel);
                if (range != null) Marshal.ReleaseComObject(range);
            }
        }

        /// <summary>
        /// Caret-browsing step for an arrow key, Home or End. Ctrl with Home/End jumps to the
        /// document start or end; Shift extends the selection instead of moving focus.
        /// </summary>
        public static void MoveCaret(IHTMLDocument2 doc, Keys cursor, bool bCtrl, bool bShift)
        {
            // The method needs display services, a display pointer, markup services, a markup
            // pointer and the caret. If any of them cannot be obtained, the key is ignored and
            // nothing changes.
            IDisplayServices dispSvc = doc as IDisplayServices;
            if (dispSvc == null) return;
            IDisplayPointer dispPointer = null;
            dispSvc.CreateDisplayPointer(out dispPointer);
            if (dispPointer == null) return;
            IMarkupServices markSvc = doc as IMarkupServices;
            if (markSvc == null) return;
            IMarkupPointer mPointer = null;
            markSvc.CreateMarkupPointer(out mPointer);
            if (mPointer == null) return;
            IHTMLCaret caret = null;
            dispSvc.GetCaret(out caret);
            if (caret == null) return;

            // IsVisible writes 0 when the caret is hidden. That value chooses between the
            // placement path just below and the normal key handling after it.
            int isVisible = 0;
            caret.IsVisible(out isVisible);
            // A plain move first clears any selection so that only the caret moves. With Shift the
            // selection is kept, because it is extended after the key is applied.
            if (!bShift && "None" != GetSelectionType(doc))
            {
                doc.execCommand("Unselect", false, null);
            }

            tagPOINT p = new tagPOINT();
            // When the caret is hidden, this only places it: at its last location, or at the body
            // start if the location cannot be read. The key is not applied.
            if (isVisible == 0 && !bShift)
            {
                try
                {
                    // GetLocation with 1 reads the caret point in global coordinates, which
                    // matches COORD_SYSTEM_GLOBAL used by moveToPoint a few lines further on.
                    caret.GetLocation(ref p, 1);
                }
                catch
                {
                    // MoveToContent with 1 puts the pointer at the start of the body's content;
                    // the Ctrl+End path passes 0 for the end.
                    IMarkupPointer2 mPointer2 = mPointer as IMarkupPointer2;
                    mPointer2.MoveToContent(doc.body, 1);
                    dispPointer.MoveToMarkupPointer(mPointer2, null);
                    caret.MoveCaretToPointerEx(dispPointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                    // DoEvents lets MSHTML process the caret move before GetLocation reads it
                    // again.
                    Application.DoEvents();
                }

                try
                {
                    caret.GetLocation(ref p, 1);
                    uint hitTest;
                    // The display pointer is moved to the remembered point and the caret follows
                    // it, so a hidden caret reappears where it last was.
                    dispPointer.moveToPoint(p, _COORD_SYSTEM.COORD_SYSTEM_GLOBAL, null, 0, out hitTest);
                    caret.MoveCaretToPointerEx(dispPointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                }
                catch { }
                // Returning here means the first key press after the caret was hidden only shows
                // it again. A second press then moves it.
                return;
            }

            try
            {
                // If the caret position cannot be read, the caret is hidden, so the next key press
                // goes through the placement path above instead.
                caret.GetLocation(ref p, 1);
            }
            catch
            {
                caret.Hide();
                return;
            }

            try
            {
                if (!bShift)
                {
                    int scrollTop = 0;
                    int displayHeight;
                    GetScrollTop(doc, out scrollTop, out displayHeight);
                    // A caret scrolled out of view is first pulled to the top or bottom edge of
                    // the viewport so the key moves it from what is on screen.
                    if (p.y < 0 || p.y > displayHeight)
                    {
                        // Example: scrollTop 500, displayHeight 600, caret at viewport y 700.
                        // Since 700 > 600, y becomes 500 + 600 = 1100 in content coordinates, the
                        // bottom edge of what is on screen.
                        if (p.y < 0)
                        {
                            p.y = scrollTop;
                        }
                        else
                        {
                            p.y = scrollTop + displayHeight;
                        }
                        uint hitTest;
                        // Content coordinates relative to the body are used here because p.y was
                        // just rewritten as the scroll position plus an offset within the
                        // viewport.
                        dispPointer.moveToPoint(p, _COORD_SYSTEM.COORD_SYSTEM_CONTENT, doc.body, 1, out hitTest);
                        caret.MoveCaretToPointerEx(dispPointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                    }
                }

                // For Shift, anchorPointer records the caret position before the key is applied.
                // The selection logic after the switch measures the new caret position against it.
                IMarkupPointer anchorPointer = null;
                if (bShift)
                {
                    markSvc.CreateMarkupPointer(out anchorPointer);
                    if (anchorPointer == null) return;
                    caret.MoveMarkupPointerToCaret(anchorPointer);
                }

                switch (cursor)
                {
                    #region case Keys.Up:
                    case Keys.Up:
                        // MoveDisplayPointerToCaret makes the line move start from the caret's
                        // current position rather than from wherever dispPointer was left.
                        caret.MoveDisplayPointerToCaret(dispPointer);
                        try
                        {
                            // The line moves keep the caret's x position. If a line move throws,
                            // the pointer moves by one block instead.
                            dispPointer.MoveUnit(_DISPLAY_MOVEUNIT.DISPLAY_MOVEUNIT_PreviousLine, p.x);
                        }
                        catch
                        {
                            caret.MoveMarkupPointerToCaret(mPointer);
                            mPointer.MoveUnit(_MOVEUNIT_ACTION.MOVEUNIT_PREVBLOCK);
                            dispPointer.MoveToMarkupPointer(mPointer, null);
                            IHTMLElement element;
                            // If the fallback block move leaves the pointer with no enclosing
                            // element, the method exits and the caret stays where it was.
                            mPointer.CurrentScope(out element);
                            if (element == null)
                            {
                                return;
                            }
                        }
                        break;
                    #endregion
                    #region case Keys.Down:
                    case Keys.Down:
                        // Down mirrors Up: the next line at the same x position, falling back to
                        // the next block when the line move throws.
                        caret.MoveDisplayPointerToCaret(dispPointer);
                        try
                        {
                            dispPointer.MoveUnit(_DISPLAY_MOVEUNIT.DISPLAY_MOVEUNIT_NextLine, p.x);
                        }
                        catch
                        {
                            caret.MoveMarkupPointerToCaret(mPointer);
                            mPointer.MoveUnit(_MOVEUNIT_ACTION.MOVEUNIT_NEXTBLOCK);
                            dispPointer.MoveToMarkupPointer(mPointer, null);
                            IHTMLElement element;
                            mPointer.CurrentScope(out element);
                            if (element == null)
                            {
                                return;
                            }
                        }
                        break;
                    #endregion
                    #region case Keys.Left:
                    case Keys.Left:
                        caret.MoveMarkupPointerToCaret(mPointer);
                        // MOVEUNIT_PREVCHAR steps the markup pointer back one character. The
                        // display pointer is updated only after the scope check below passes.
                        mPointer.MoveUnit(_MOVEUNIT_ACTION.MOVEUNIT_PREVCHAR);
                        IHTMLElement element2;
                        mPointer.CurrentScope(out element2);
                        // A null scope means the pointer left the document, so the key is ignored.
                        if (element2 == null)
                        {
                            return;
                        }
                        dispPointer.MoveToMarkupPointer(mPointer, null);
                        break;
                    #endregion
                    #region case Keys.Right:
                    case Keys.Right:
                        // Right is the forward counterpart of Left and steps the markup pointer
                        // one character ahead.
                        caret.MoveMarkupPointerToCaret(mPointer);
                        mPointer.MoveUnit(_MOVEUNIT_ACTION.MOVEUNIT_NEXTCHAR);
                        IHTMLElement element3;
                        mPointer.CurrentScope(out element3);
                        if (element3 == null)
                        {
                            return;
                        }
                        dispPointer.MoveToMarkupPointer(mPointer, null);
                        break;
                    #endregion
                    #region case Keys.Home:
                    case Keys.Home:
                        // Ctrl+Home jumps to the start of the body content. Without Ctrl, Home
                        // goes only to the start of the caret's current line.
                        if (bCtrl)
                        {
                            IMarkupPointer2 mPointer2 = mPointer as IMarkupPointer2;
                            mPointer2.MoveToContent(doc.body, 1);
                            dispPointer.MoveToMarkupPointer(mPointer2, null);
                        }
                        else
                        {
                            caret.MoveDisplayPointerToCaret(dispPointer);
                            // Unlike the line moves above, the start and end of line moves pass -1
                            // instead of the caret's x position.
                            dispPointer.MoveUnit(_DISPLAY_MOVEUNIT.DISPLAY_MOVEUNIT_CurrentLineStart, -1);
                        }
                        break;
                    #endregion
                    #region case Keys.End:
                    case Keys.End:
                        if (bCtrl)
                        {
                            IMarkupPointer2 mPointer2 = mPointer as IMarkupPointer2;
                            // MoveToContent with 0 puts the pointer at the end of the body
                            // content, the opposite of the 1 used for Ctrl+Home.
                            mPointer2.MoveToContent(doc.body, 0);
                            dispPointer.MoveToMarkupPointer(mPointer2, null);
                        }
                        else
                        {
                            caret.MoveDisplayPointerToCaret(dispPointer);
                            dispPointer.MoveUnit(_DISPLAY_MOVEUNIT.DISPLAY_MOVEUNIT_CurrentLineEnd, -1);
                        }
                        break;
                    #endregion
                }

                // After the switch, dispPointer holds the target position. With Shift it becomes
                // one end of a selection; otherwise the caret simply moves there and focus
                // follows.
                if (bShift)
                {
                    IHTMLTxtRange range = null;
                    // With no selection, the caret position taken before the key became
                    // anchorPointer, and the new range runs from there to the new caret.
                    if ("None" == GetSelectionType(doc))
                    {
                        // A fresh body text range is created only so that MoveRangeToPointers can
                        // reposition it between the anchor and the new caret position.
                        IHTMLBodyElement body = doc.body as IHTMLBodyElement;
                        range = body.createTextRange();
                        // Here the caret is moved with its visibility and scroll-into-view flags
                        // off, because the selection made next shows the position instead.
                        caret.MoveCaretToPointerEx(dispPointer, 0, 0, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                        // DoEvents lets the caret move finish before MoveMarkupPointerToCaret
                        // reads it back into mPointer.
                        Application.DoEvents();
                        caret.MoveMarkupPointerToCaret(mPointer);
                        markSvc.MoveRangeToPointers(anchorPointer, mPointer, range);
                        range.select();
                    }
                    else
                    {
                        range = (IHTMLTxtRange)doc.selection.createRange();

                        IMarkupPointer mPointer2;
                        markSvc.CreateMarkupPointer(out mPointer2);
                        if (mPointer2 == null) return;
                        caret.MoveCaretToPointerEx(dispPointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                        Application.DoEvents();
                        caret.MoveMarkupPointerToCaret(mPointer);
                        // This overwrites the anchor saved before the switch: anchorPointer now
                        // marks the start of the existing selection and mPointer2 its end.
                        markSvc.MovePointersToRange(range, anchorPointer, mPointer2);
                        // With an existing selection, moving backwards extends the start while the
                        // caret is left of the anchor. Otherwise it shrinks the selection from the
                        // end, and the reverse applies for moving forwards.
                        if (Keys.Up == cursor || Keys.Left == cursor || Keys.Home == cursor)
                        {
                            int left;
                            // Example: the selection spans 10..20 and Left moves the caret from 10
                            // to 9. The caret is left of the start, so the range becomes 9..20. If
                            // the caret had moved from 20 to 19, the range becomes 10..19.
                            mPointer.IsLeftOf(anchorPointer, out left);
                            if (left != 0)
                            {
                                markSvc.MoveRangeToPointers(mPointer, mPointer2, range);
                            }
                            else
                            {
                                markSvc.MoveRangeToPointers(anchorPointer, mPointer, range);
                            }

                        }
                        else
                        {
                            int right;
                            // Example: the selection spans 10..20. A caret moved from 20 to 21 is
                            // right of the end, so the range becomes 10..21. A caret moved from 10
                            // to 11 is not, so the range becomes 11..20.
                            mPointer.IsRightOf(mPointer2, out right);
                            if (right != 0)
                            {
                                markSvc.MoveRangeToPointers(anchorPointer, mPointer, range);
                            }
                            else
                            {
                                markSvc.MoveRangeToPointers(mPointer, mPointer2, range);
                            }
                        }
                        range.select();
                    }
                }
                else
                {
                    // For a plain move the caret is made visible and scrolled into view at the
                    // target.
                    caret.MoveCaretToPointerEx(dispPointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                    Application.DoEvents();
                    caret.MoveMarkupPointerToCaret(mPointer);
                    // The pointer is read back from the caret, so the element checked is the one
                    // under the caret's final position and not only the computed target.
                    IHTMLElement element3;
                    mPointer.CurrentScope(out element3);
                    IHTMLElement2 element2 = element3 as IHTMLElement2;
                    if (element2 != null)
                    {
                        // After a plain move, focus goes to the link under the caret; otherwise to
                        // the flow element, so later Tab and Enter start from there.
                        if ("A" == element3.tagName || "AREA" == element3.tagName)
                        {
                            element2.focus();
                            return;
                        }
                    }
                    // GetFlowElement reports the element that lays out the text at the display
                    // pointer. It replaces element3 as the focus target when the caret is not on a
                    // link.
                    dispPointer.GetFlowElement(ref element3);
                    element2 = element3 as IHTMLElement2;
                    if (element2 != null)
                    {
                        // Focus moves without touching the caret, which already sits at the
                        // target.
                        element2.focus();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Link variant: used only while a link has focus. Returns false to let the caller fall
        /// back to normal caret movement.
        /// </summary>
        public static bool MoveCaret(IHTMLDocument2 doc, Keys cursor)
        {
            IHTMLElement active;
            tagPOINT p = new tagPOINT();

            // GetActiveElement gives null when the document cannot report focus, so a failed
            // lookup also hands the key back to the caller.
            active = GetActiveElement(doc);
            if (active == null) return false;
            // Only anchors qualify. A focused AREA or any other element returns false, so the
            // caller's normal caret movement runs.
            if ("A" != active.tagName) return false;

            IDisplayServices dispSvc = doc as IDisplayServices;
            if (dispSvc == null) return false;
            IDisplayPointer dispPointer = null;
            dispSvc.CreateDisplayPointer(out dispPointer);
            if (dispPointer == null) return false;
            IMarkupServices markSvc = doc as IMarkupServices;
            if (markSvc == null) return false;
            IMarkupPointer mPointer = null;
            markSvc.CreateMarkupPointer(out mPointer);
            if (mPointer == null) return false;
            IHTMLCaret caret = null;
            dispSvc.GetCaret(out caret);
            if (caret == null) return false;

            // With no selection, or one unrelated to the focused link, the key only selects the
            // whole link.
            if ("None" == GetSelectionType(doc))
            {
                SelectAnchor(doc, active);
                return true;
            }

            IHTMLTxtRange orgRange = (IHTMLTxtRange)doc.selection.createRange();
            // activeRange starts as a copy of the selection and is then moved to cover exactly the
            // focused link's text, so the two can be compared.
            IHTMLTxtRange activeRange = orgRange.duplicate();
            activeRange.moveToElementText(active);
            // If the selection is exactly the link's text, the caret is first moved to the link's
            // start for backward keys or just after its end for forward keys, so the key moves out
            // of the link.
            bool isMatchActiveRange = (orgRange.htmlText == activeRange.htmlText);
            if (!isMatchActiveRange)
            {
                // inRange checks containment in each direction. A selection that neither contains
                // the link nor lies inside it is unrelated, so the whole link is selected again
                // instead.
                if (!orgRange.inRange(activeRange) && !activeRange.inRange(orgRange))
                {
                    SelectAnchor(doc, active);
                    return true;
                }
            }

            try
            {
                if (isMatchActiveRange)
                {
                    if (Keys.Left == cursor || Keys.Up == cursor || Keys.Home == cursor)
                    {
                        // ELEM_ADJ_AfterBegin places the pointer just inside the link's opening
                        // tag; ELEM_ADJ_AfterEnd places it just after the closing tag.
                        mPointer.MoveAdjacentToElement(active, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterBegin);
                    }
                    else
                    {
                        mPointer.MoveAdjacentToElement(active, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterEnd);
                    }
                    dispPointer.MoveToMarkupPointer(mPointer, null);
                    caret.MoveCaretToPointerEx(dispPointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                    Application.DoEvents();
                }

                // The caret's x position is read after the optional jump, so the line moves below
                // keep the horizontal position the caret has now.
                caret.GetLocation(ref p, 1);
                IMarkupPointer mPointerOrg = null;
                markSvc.CreateMarkupPointer(out mPointerOrg);
                if (mPointerOrg == null) return false;

                // mPointerOrg records the caret position before the key. The selection resizing
                // after the switch uses it as the fixed anchor.
                caret.MoveMarkupPointerToCaret(mPointerOrg);

                switch (cursor)
                {
                    case Keys.Up:
                        caret.MoveDisplayPointerToCaret(dispPointer);
                        try
                        {
                            dispPointer.MoveUnit(_DISPLAY_MOVEUNIT.DISPLAY_MOVEUNIT_PreviousLine, p.x);
                        }
                        catch
                        {
                            caret.MoveMarkupPointerToCaret(mPointer);
                            mPointer.MoveUnit(_MOVEUNIT_ACTION.MOVEUNIT_PREVBLOCK);
                            dispPointer.MoveToMarkupPointer(mPointer, null);
                            IHTMLElement element;
                            mPointer.CurrentScope(out element);
                            if (element == null)
                            {
                                return false;
                            }
                        }
                        break;
                    case Keys.Down:
                        caret.MoveDisplayPointerToCaret(dispPointer);
                        try
                        {
                            dispPointer.MoveUnit(_DISPLAY_MOVEUNIT.DISPLAY_MOVEUNIT_NextLine, p.x);
                        }
                        catch
                        {
                            caret.MoveMarkupPointerToCaret(mPointer);
                            mPointer.MoveUnit(_MOVEUNIT_ACTION.MOVEUNIT_NEXTBLOCK);
                            dispPointer.MoveToMarkupPointer(mPointer, null);
                            IHTMLElement element;
                            mPointer.CurrentScope(out element);
                            if (element == null)
                            {
                                return false;
                            }
                        }
                        break;
                    case Keys.Left:
                        caret.MoveMarkupPointerToCaret(mPointer);
                        mPointer.MoveUnit(_MOVEUNIT_ACTION.MOVEUNIT_PREVCHAR);
                        IHTMLElement element2;
                        mPointer.CurrentScope(out element2);
                        if (element2 == null)
                        {
                            return false;
                        }
                        dispPointer.MoveToMarkupPointer(mPointer, null);
                        break;
                    case Keys.Right:
                        caret.MoveMarkupPointerToCaret(mPointer);
                        mPointer.MoveUnit(_MOVEUNIT_ACTION.MOVEUNIT_NEXTCHAR);
                        IHTMLElement element3;
                        mPointer.CurrentScope(out element3);
                        if (element3 == null)
                        {
                            return false;
                        }
                        dispPointer.MoveToMarkupPointer(mPointer, null);
                        break;
                    case Keys.Home:
                        caret.MoveDisplayPointerToCaret(dispPointer);
                        dispPointer.MoveUnit(_DISPLAY_MOVEUNIT.DISPLAY_MOVEUNIT_CurrentLineStart, -1);
                        break;
                    case Keys.End:
                        caret.MoveDisplayPointerToCaret(dispPointer);
                        dispPointer.MoveUnit(_DISPLAY_MOVEUNIT.DISPLAY_MOVEUNIT_CurrentLineEnd, -1);
                        break;
                }
                IMarkupPointer mPointerCrt = null;
                markSvc.CreateMarkupPointer(out mPointerCrt);
                if (mPointerCrt == null) return false;
                // The caret is moved to the target and read back into mPointer, which becomes the
                // moving end of the selection.
                caret.MoveCaretToPointerEx(dispPointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                Application.DoEvents();
                caret.MoveMarkupPointerToCaret(mPointer);
                // orgRange is grown or shrunk in the same way as the Shift case in the other
                // MoveCaret overload.
                markSvc.MovePointersToRange(orgRange, mPointerOrg, mPointerCrt);
                // MovePointersToRange has just overwritten mPointerOrg with the selection start
                // and filled mPointerCrt with its end, so both comparisons below are against the
                // current selection edges.
                if (Keys.Up == cursor || Keys.Left == cursor || Keys.Home == cursor)
                {
                    int left;

                    mPointer.IsLeftOf(mPointerOrg, out left);
                    if (left != 0)
                    {
                        markSvc.MoveRangeToPointers(mPointer, mPointerCrt, orgRange);
                    }
                    else
                    {
                        markSvc.MoveRangeToPointers(mPointerOrg, mPointer, orgRange);
                    }
                }
                else
                {
                    int right;
                    mPointer.IsRightOf(mPointerCrt, out right);
                    if (right != 0)
                    {
                        markSvc.MoveRangeToPointers(mPointerOrg, mPointer, orgRange);
                    }
                    else
                    {
                        markSvc.MoveRangeToPointers(mPointer, mPointerCrt, orgRange);
                    }
                }
                // Focus is put back on the link after select(), so the next arrow key again
                // reaches this overload while the selection grows.
                orgRange.select();

                ((IHTMLAnchorElement)active).focus();
            }
            catch { return false; }
            // true tells the caller the key has been handled and its own caret movement must not
            // run.
            return true;
        }

        /// <summary>
        /// Returns the document of the embedded frame at position index in OLE enumeration order.
        /// Returns null when index is past the end or on any COM failure.
        /// </summary>
        public static IHTMLDocument2 GetFrameDocument(IHTMLDocument2 doc, int index)
        {
            if (doc == null) return null;
            IEnumUnknown _ienumun = null;
            object unk = null;
            uint fetched = 0;
            try
            {
                IOleContainer ole_container = doc as IOleContainer;
                ole_container.EnumObjects(OLECONTF_EMBEDDINGS, out _ienumun);
                // Skip passes over index objects, so RemoteNext then fetches the object at that
                // position. Index 0 gives the first embedding.
                _ienumun.Skip((uint)index);
                // RemoteNext asks for one object; when the list has no more objects, unk stays
                // null and the method returns null.
                _ienumun.RemoteNext(1, ref unk, ref fetched);
                if (unk == null) return null;
                try
                {
                    // An embedding that is not a browser makes ie null, and reading Document then
                    // throws into the catch, which gives null.
                    SHDocVw.IWebBrowser2 ie = unk as SHDocVw.IWebBrowser2;
                    return ie.Document as IHTMLDocument2;
                }
                catch { }
                return null;
            }
            catch { return null; }
            finally
            {
                // The enumerator and the fetched object are released, while the returned document
                // is left for the caller to manage.
                if (_ienumun != null) Marshal.ReleaseComObject(_ienumun);
                if (unk != null) Marshal.ReleaseComObject(unk);
            }
        }

        /// <summary>
        /// Wraps doc.activeElement so that callers get null instead of an exception when the
        /// document cannot report its focused element.
        /// </summary>
        public static IHTMLElement GetActiveElement(IHTMLDocument2 doc)
        {
            if (doc == null) return null;
            IHTMLElement activeElement = null;
            try
            {
                activeElement = doc.activeElement;
            }
            catch { }
            return activeElement;
        }

        /// <summary>
        /// Finds the document the user is working in: the frame with a text selection first, then
        /// by following the focused FRAME or IFRAME down, then the first leaf frame of a frameset.
        /// </summary>
        public static IHTMLDocument2 GetActiveFrameDoc(IHTMLDocument2 doc)
        {
            if (doc == null) return null;

            // A text selection takes priority over focus, even when it lies in a different frame
            // from the focused one.
            IHTMLDocument2 selDoc = GetSelectedDocument(doc);
            if (selDoc != null) return selDoc;

            IHTMLElement activeFrame = null;
            try
            {
                activeFrame = GetActiveElement(doc);
                // A null active element or a FRAMESET means no single frame holds focus, so the
                // first leaf frame is used.
                if (activeFrame == null || "FRAMESET" == activeFrame.tagName)
                {
                    return GetFirstDoc(doc);
                }
                else if ("FRAME" == activeFrame.tagName)
                {
                    return GetActiveFrameDoc(doc, activeFrame);
                }
                else if ("IFRAME" == activeFrame.tagName)
                {
                    return GetIFrameDoc(doc, activeFrame);
                }
                // Any other focused element means the top document itself is the active one.
                return doc;
            }
            finally
            {
                // The active element is released in finally, after the recursive calls that
                // received it have returned.
                if (activeFrame != null) Marshal.ReleaseComObject(activeFrame);
            }
        }

        /// <summary>
        /// Looks for the embedded object that is the given FRAME element and repeats the search
        /// inside its document. If there is no match it returns doc; any COM error gives null.
        /// </summary>
        public static IHTMLDocument2 GetActiveFrameDoc(IHTMLDocument2 doc, IHTMLElement activeFrame)
        {
            if (doc == null) return null;
            IEnumUnknown _ienumun = null;
            uint fetched = 0;
            try
            {
                // list all frames
                IOleContainer ole_container = doc as IOleContainer;
                ole_container.EnumObjects(OLECONTF_EMBEDDINGS, out _ienumun);
                while (true)
                {
                    object unk = null;
                    IHTMLDocument2 retDoc = null;
                    IHTMLElement frameACtive = null;
                    try
                    {
                        _ienumun.RemoteNext(1, ref unk, ref fetched);
                        if (unk == null) break;

                        // The match is by object identity between the enumerated embedding and the
                        // focused FRAME element.
                        if (object.ReferenceEquals(activeFrame, unk))
                        {
                            SHDocVw.IWebBrowser2 ie = unk as SHDocVw.IWebBrowser2;
                            retDoc = ie.Document as IHTMLDocument2;

                            // Inside the matched frame the same dispatch as in the one-argument
                            // overload repeats, so nested framesets and frames are followed down
                            // by focus.
                            frameACtive = GetActiveElement(retDoc);
                            if (frameACtive == null || "FRAMESET" == frameACtive.tagName)
                            {
                                return GetFirstDoc(retDoc);
                            }
                            else if ("FRAME" == frameACtive.tagName)
                            {
                                return GetActiveFrameDoc(retDoc, frameACtive);
                            }
                            else if ("IFRAME" == frameACtive.tagName)
                            {
                                return GetIFrameDoc(retDoc, frameACtive);
                            }
                            return retDoc;
                        }
                    }
                    finally
                    {
                        if (unk != null) Marshal.ReleaseComObject(unk);
                        if (frameACtive != null) Marshal.ReleaseComObject(frameACtive);
                    }
                }
                // Reaching the end of the enumeration without a match returns the outer document.
                return doc;
            }
            catch { return null; }
            finally
            {
                if (_ienumun != null) Marshal.ReleaseComObject(_ienumun);
            }
        }

        /// <summary>
        /// IFRAME counterpart of the two-argument GetActiveFrameDoc: finds the embedding that is
        /// the given IFRAME element, then keeps following focus inside its document.
        /// </summary>
        public static IHTMLDocument2 GetIFrameDoc(IHTMLDocument2 doc, IHTMLElement activeFrame)
        {
            if (doc == null) return null;
            IEnumUnknown _ienumun = null;
            uint fetched = 0;
            try
            {
                // list all frames
                IOleContainer ole_container = doc as IOleContainer;
                ole_container.EnumObjects(OLECONTF_EMBEDDINGS, out _ienumun);
                while (true)
                {
                    object unk = null;
                    IHTMLDocument2 retDoc = null;
                    IHTMLElement frameACtive = null;
                    try
                    {
                        _ienumun.RemoteNext(1, ref unk, ref fetched);
                        // Unlike the FRAME variant, reaching the end without a match returns null
                        // instead of doc.
                        if (unk == null) return null;

                        // As in the FRAME variant, the embedding and the element are compared by
                        // object identity.
                        if (object.ReferenceEquals(unk, activeFrame))
                        {
                            SHDocVw.IWebBrowser2 ie = unk as SHDocVw.IWebBrowser2;
                            retDoc = ie.Document as IHTMLDocument2;

                            frameACtive = GetActiveElement(retDoc);
                            if (frameACtive == null || "FRAMESET" == frameACtive.tagName)
                            {
                                return GetFirstDoc(retDoc);
                            }
                            else if ("FRAME" == frameACtive.tagName)
                            {
                                return GetActiveFrameDoc(retDoc, frameACtive);
                            }
                            else if ("IFRAME" == frameACtive.tagName)
                            {
                                return GetIFrameDoc(retDoc, frameACtive);
                            }
                            return retDoc;
                        }
                    }
                    finally
                    {
                        if (unk != null) Marshal.ReleaseComObject(unk);
                        if (frameACtive != null) Marshal.ReleaseComObject(frameACtive);
                    }
                }
            }
            catch { return null; }
            finally
            {
                if (_ienumun != null) Marshal.ReleaseComObject(_ienumun);
            }
        }

        /// <summary>
        /// Returns the current selection's type string, or null for a null document. Exceptions
        /// from reading the selection are not caught here. Callers compare the result with "None"
        /// and "Text".
        /// </summary>
        public static string GetSelectionType(IHTMLDocument2 doc)
        {
            if (doc == null) return null;
            IHTMLSelectionObject selection = null;
            try
            {
                selection = doc.selection;
                return selection.type;
            }
            finally
            {
                if (selection != null) Marshal.ReleaseComObject(selection);
            }
        }

        /// <summary>
        /// Returns the first document, depth first through frames, whose selection type is "Text";
        /// otherwise null.
        /// </summary>
        public static IHTMLDocument2 GetSelectedDocument(IHTMLDocument2 doc)
        {
            if (doc == null) return null;
            // The document itself is checked first, so a top-level selection wins over any
            // selection inside a frame.
            if ("Text" == GetSelectionType(doc)) return doc;

            IEnumUnknown _ienumun = null;
            uint fetched = 0;
            try
            {
                // list all frames
                IOleContainer ole_container = doc as IOleContainer;
                ole_container.EnumObjects(OLECONTF_EMBEDDINGS, out _ienumun);
                while (true)
                {
                    object unk = null;
                    IHTMLDocument2 retDoc = null;
                    try
                    {
                        _ienumun.RemoteNext(1, ref unk, ref fetched);
                        if (unk == null) break;
                        SHDocVw.IWebBrowser2 ie = unk as SHDocVw.IWebBrowser2;
                        if (ie == null) continue;

                        retDoc = ie.Document as IHTMLDocument2;
                        if (retDoc == null) continue;
                        // A child with a text selection is returned at once; otherwise its own
                        // frames are searched before the next sibling, giving a depth-first
                        // search.
                        if ("Text" == GetSelectionType(retDoc))
                        {
                            return retDoc;
                        }

                        IHTMLDocument2 active = GetSelectedDocument(retDoc);
                        if (active != null)
                        {
                            return active;
                        }
                    }
                    finally
                    {
                        if (unk != null) Marshal.ReleaseComObject(unk);
                    }
                }
            }
            catch { }
            // Any COM error ends the search with null, just as finding no text selection does.
            return null;
        }

        /// <summary>
        /// Maps a point to the document of the frame under it and changes pt into that document's
        /// coordinates. first is true only at the top level, where the frame's offsetParent chain
        /// is also subtracted.
        /// </summary>
        public static IHTMLDocument2 GetFrameDocFromPoint(IHTMLDocument2 doc, ref System.Drawing.Point pt, bool first)
        {
            if (doc == null) return null;
            IHTMLElement active = null;
            FramesCollection frames = null;
            IEnumUnknown _ienumun = null;
            uint fetched = 0;
            try
            {
                // elementFromPoint gives the element under pt in doc's client coordinates. A FRAME
                // or IFRAME there means the point lies inside a child document.
                active = doc.elementFromPoint(pt.X, pt.Y);
                if (active == null) return null;
                if ("FRAME" == active.tagName)
                {
                    frames = doc.frames;
                    // When the frames collection is empty, pt is left as it is and doc is
                    // returned.
                    if (0 < ((IHTMLFramesCollection2)frames).length)
                    {
                        if (first)
                        {
                            // Example: a frame at offsetLeft 200, offsetTop 50 whose parent has
                            // offsets 10, 10, and pt (300, 100). At the top level pt becomes
                            // (300-10-200, 100-10-50) = (90, 40) inside the frame.
                            for (IHTMLElement el = active.offsetParent; el != null; el = el.offsetParent)
                            {
                                pt.X -= el.offsetLeft;
                                pt.Y -= el.offsetTop;
                            }
                        }
                        pt.X -= active.offsetLeft;
                        pt.Y -= active.offsetTop;
                        try
                        {
                            IOleContainer ole_container = doc as IOleContainer;
                            ole_container.EnumObjects(OLECONTF_EMBEDDINGS, out _ienumun);
                            while (true)
                            {
                                object unk = null;
                                try
                                {
                                    _ienumun.RemoteNext(1, ref unk, ref fetched);
                                    if (unk == null) break;

                                    if (object.ReferenceEquals(active, unk))
                                    {
                                        SHDocVw.IWebBrowser2 ie = unk as SHDocVw.IWebBrowser2;
                                        // The recursion passes first=false, so nested frames
                                        // subtract only their own offsets and not the offsetParent
                                        // chain again.
                                        return GetFrameDocFromPoint(ie.Document as IHTMLDocument2, ref pt, false);
                                    }
                                }
                                finally
                                {
                                    if (unk != null) Marshal.ReleaseComObject(unk);
                                }
                            }
                        }
                        catch { return null; }
                    }
                    // A FRAME whose embedding is not found in the enumeration also ends here and
                    // returns doc, with pt already shifted by the frame's offsets.
                    return doc;
                }
                else if ("IFRAME" == active.tagName)
                {
                    if (first)
                    {
                        for (IHTMLElement el = active.offsetParent; el != null; el = el.offsetParent)
                        {
                            pt.X -= el.offsetLeft;
                            pt.Y -= el.offsetTop;
                        }
                    }
                    pt.X -= active.offsetLeft;
                    pt.Y -= active.offsetTop;
                    int scrollTop, scrollLeft;
                    GetScrollPos(doc, out scrollTop, out scrollLeft);
                    // For an IFRAME the outer document's scroll position is added back. Unlike the
                    // FRAME branch, this does not recurse into nested frames.
                    pt.X += scrollLeft;
                    pt.Y += scrollTop;
                    // GetIFrameDoc may go further down by following focus inside the IFRAME, not
                    // by the point's position.
                    return GetIFrameDoc(doc, active);
                }
                return doc;
            }
            finally
            {
                if (active != null) Marshal.ReleaseComObject(active);
                if (frames != null) Marshal.ReleaseComObject(frames);
                if (_ienumun != null) Marshal.ReleaseComObject(_ienumun);
            }
        }

        /// <summary>
        /// Follows frame index 0 down to the first document that has no frames.
        /// </summary>
        public static IHTMLDocument2 GetFirstDoc(IHTMLDocument2 doc)
        {
            if (doc == null) return null;
            FramesCollection frames = doc.frames;
            try
            {
                if (0 < ((IHTMLFramesCollection2)frames).length)
                {
                    // GetFrameDocument returns null on failure, and the recursive call then
                    // returns null as well.
                    return GetFirstDoc(GetFrameDocument(doc, 0));
                }
                return doc;
            }
            finally
            {
                // The frames collection is released in finally, including when the recursion
                // returns early.
                Marshal.ReleaseComObject(frames);
            }
        }

        public static string GetSelectedText(IHTMLDocument2 doc)
        {
            if (doc == null) return null;
            IHTMLSelectionObject selection = null;
            IHTMLTxtRange range = null;
            try
            {
                selection = doc.selection;
                // No selection gives null rather than an empty string.
                if ("None" == selection.type) return null;
                try
                {
                    // For a control selection the cast to a text range fails, range stays null,
                    // and the method returns null.
                    range = (IHTMLTxtRange)selection.createRange();
                }
                catch { }
                if (range == null) return null;

                return range.text;
            }
            finally
            {
                if (selection != null) Marshal.ReleaseComObject(selection);
                if (range != null) Marshal.ReleaseComObject(range);
            }
        }

        /// <summary>
        /// Turns pasted text into URL candidates, one per line. Unknown schemes are rewritten to
        /// http, and lines that look like neither a URL nor a host name are dropped.
        /// </summary>
        public static string[] GetUrlsFromText(string target)
        {
            if (target == null) return null;
            // The trim set is ASCII space, ideographic space (U+3000), CR and LF. It is applied to
            // the whole text and again to each line.
            char[] a = { ' ', '\u3000', '\r', '\n' };
            target = target.Trim(a);
            char[] b = { '\n' };
            // Lines are split on LF only; a CR left at the end of a line is removed by the
            // per-line trim.
            string[] urls = target.Split(b);
            List<string> urlsList = new List<string>();
            for (int i = 0; i < urls.Length; i++)
            {
                urls[i] = urls[i].Trim(a);
                int schemePos = 0;
                if (!Common.IsNull(urls[i]))
                {
                    // schemePos stays 0 for an empty line. A "://" at position 0 also counts as no
                    // scheme, because the test below needs a positive index.
                    schemePos = urls[i].IndexOf("://");
                    if (0 < schemePos)
                    {
                        string scheme = urls[i].Substring(0, schemePos);
                        if ("http" != scheme &&
                            "https" != scheme &&
                            "ftp" != scheme &&
                            "file" != scheme)
                        {
                            urls[i] = "http" + urls[i].Substring(schemePos);
                        }
                    }
                }

                // A line is kept only if it has a scheme or a dot after the first character, so
                // "example.com" is kept and "hello" is dropped.
                if (0 < urls[i].IndexOf('.') || 0 < schemePos)
                {
                    urlsList.Add(urls[i]);
                }
            }

            // Returns an empty array, not null, when no line qualifies; null is returned only for
            // null input.
            return urlsList.ToArray();
        }

        /// <summary>
        /// Returns the HTML of the current selection with &amp;amp; turned back into &amp;, or null
        /// when nothing is selected or no text range can be made.
        /// </summary>
        public static string GetSelectedHtml(IHTMLDocument2 doc)
        {
            if (doc == null) return null;
            IHTMLSelectionObject selection = null;
            IHTMLTxtRange range = null;
            try
            {
                selection = doc.selection;
                if ("None" == selection.type) return null;
                try
                {
                    range = (IHTMLTxtRange)selection.createRange();
                }
                catch { }
                if (range == null) return null;
                string selectedHtml = range.htmlText;
                if (selectedHtml == null) return null;
                // htmlText escapes & in attributes; undoing it keeps query strings in extracted
                // hrefs usable.
                return selectedHtml.Replace("&amp;", "&");
            }
            finally
            {
                if (selection != null) Marshal.ReleaseComObject(selection);
                if (range != null) Marshal.ReleaseComObject(range);
            }
        }

        /// <summary>
        /// Collects unique absolute hrefs from the selected HTML, skipping backslash paths,
        /// javascript: links and "#". A query lists ';'-separated filters; a filter with * or ?
        /// uses wildcards, otherwise a substring test. Returns null if none match.
        /// </summary>
        public static string[] GetSelectedLink(IHTMLDocument2 doc, string query)
        {
            if (doc == null) return null;
            string html = GetSelectedHtml(doc);
            if (html == null) return null;
            System.Collections.ArrayList urls = new System.Collections.ArrayList();
            // Group 1 holds the href value: the text inside double quotes, or otherwise the run of
            // non-space characters after the equals sign. Matching is case-insensitive, so HREF
            // also counts.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex((@"href\s*=\s*(?:""(?<1>[^""]*)""|(?<1>\S+))"), (System.Text.RegularExpressions.RegexOptions.IgnoreCase | (System.Text.RegularExpressions.RegexOptions.Compiled)));
            System.Text.RegularExpressions.Match m;
            string[] queryFilter = null;
            if (query != null)
            {
                query = query.Trim();
                if (!Common.IsNull(query))
                {
                    // Example: the query " *.zip ; foo " trims to "*.zip ; foo", splits into
                    // "*.zip " and " foo", and the loop trims these to "*.zip" and "foo".
                    queryFilter = query.Split(new char[] { ';' });
                    // Only as many filters as there are highlight colors (10) are trimmed or used.
                    for (int qcount = 0; qcount < queryFilter.Length && qcount < fub.HtmlFunctions.Colors.Length; qcount++)
                    {
                        queryFilter[qcount] = queryFilter[qcount].Trim();
                    }
                }
            }

            for (m = reg.Match(html); m.Success; m = m.NextMatch())
            {
                string tmpStr = m.Groups[1].ToString();
                if (!tmpStr.StartsWith("\\") && !tmpStr.ToLower().StartsWith("javascript:") && tmpStr != "#")
                {
                    // partial directory match
                    tmpStr = fub.HtmlFunctions.CombineUrl(doc, tmpStr);
                    // CombineUrl resolves relative hrefs against the document's base URL and
                    // returns "" when that fails; the length check below drops such results.
                    if (!tmpStr.StartsWith("file:///"))
                    {
                        tmpStr = tmpStr.Replace("file://", "file:///");
                    }
                    if (0 < tmpStr.Length)
                    {
                        if (queryFilter == null)
                        {
                            // Without filters, duplicates are removed by a Contains scan over the
                            // list, which keeps the first-seen order of the links.
                            if (!urls.Contains(tmpStr))
                            {
                                urls.Add(tmpStr);
                            }
                        }
                        else
                        {
                            for (int qcount = 0;
                                qcount < queryFilter.Length && qcount < fub.HtmlFunctions.Colors.Length; qcount++)
                            {
                                bool isMatch = false;
                                // A filter without * or ? is a case-sensitive substring test; a
                                // filter with either wildcard is decided by Common.StrMatch.
                                if (0 > queryFilter[qcount].IndexOf('*') && 0 > queryFilter[qcount].IndexOf('?'))
                                {
                                    isMatch = 0 <= tmpStr.IndexOf(queryFilter[qcount]);
                                }
                                else
                                {
                                    isMatch = Common.StrMatch(queryFilter[qcount], tmpStr);
                                }
                                if (isMatch)
                                {
                                    // The first matching filter decides, so a URL is added at most
                                    // once even when several filters match it.
                                    if (urls.Contains(tmpStr))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        urls.Add(tmpStr);
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
            }

            if (urls.Count == 0) return null;
            return (string[])urls.ToArray(typeof(string));
        }

        /// <summary>
        /// Like GetSelectedLink but over all anchors in the page. Duplicates are kept, and anchors
        /// matching a filter are highlighted yellow in the page.
        /// </summary>
        public static string[] GetLink(IHTMLDocument2 doc, string query)
        {
            if (doc == null) return null;
            string[] queryFilter = null;
            if (query != null)
            {
                query = query.Trim();
                if (!Common.IsNull(query))
                {
                    queryFilter = query.Split(new char[] { ';' });
                    for (int qcount = 0; qcount < queryFilter.Length && qcount < fub.HtmlFunctions.Colors.Length; qcount++)
                    {
                        queryFilter[qcount] = queryFilter[qcount].Trim();
                    }
                }
            }

            System.Collections.ArrayList urls = new System.Collections.ArrayList();
            IHTMLElementCollection links = null;
            try
            {
                // doc.links holds the page's A and AREA elements that have an href; the tagName
                // test below keeps only the anchors.
                links = doc.links;
                string url = null;
                int iAnchorCnt = 0;
                int iAnchorobjCnt = 0;
                int iAnchorurlCnt = 0;
                foreach (IHTMLElement cur in links)
                {
                    try
                    {
                        if (cur.tagName != "A") continue;
                        iAnchorCnt++;

                        // The cast to HTMLAnchorElement gives access to href and style; an element
                        // that cannot be cast is skipped.
                        HTMLAnchorElement anchorObj = cur as HTMLAnchorElement;
                        if (anchorObj == null) continue;
                        iAnchorobjCnt++;

                        try
                        {
                            // If href cannot be read, url keeps the previous anchor's value and
                            // that value is checked again.
                            url = anchorObj.href;
                        }
                        catch
                        {
                        }
                        if (Common.IsNull(url)) continue;

                        iAnchorurlCnt++;

                        if (queryFilter == null)
                        {
                            // Without filters every anchor's href is added, including repeats of
                            // the same URL.
                            urls.Add(url);
                        }
                        else
                        {
                            for (int qcount = 0;
                                qcount < queryFilter.Length && qcount < fub.HtmlFunctions.Colors.Length; qcount++)
                            {
                                bool isMatch = false;
                                if (0 > queryFilter[qcount].IndexOf('*') && 0 > queryFilter[qcount].IndexOf('?'))
                                {
                                    isMatch = 0 <= url.IndexOf(queryFilter[qcount]);
                                }
                                else
                                {
                                    isMatch = Common.StrMatch(queryFilter[qcount], url);
                                }
                                if (isMatch)
                                {
                                    urls.Add(url);

                                    IHTMLDOMNode firstChild = null;
                                    IHTMLStyle style = null;
                                    try
                                    {
                                        // When the anchor's first child is an image, the image
                                        // gets a solid 2px yellow border; the anchor itself always
                                        // gets black text on a yellow background.
                                        firstChild = anchorObj.firstChild as IHTMLDOMNode;
                                        if (firstChild != null && "IMG" == firstChild.nodeName)
                                        {
                                            HTMLImgClass img = firstChild as HTMLImgClass;
                                            if (img != null)
                                            {
                                                style = img.style;
                                                style.border = "solid 2px yellow";
                                                Marshal.ReleaseComObject(style);
                                            }
                                        }
                                        style = anchorObj.style;
                                        style.color = "black";
                                        style.backgroundColor = "yellow";
                                        // break stops at the first matching filter, so each anchor
                                        // is added and styled at most once.
                                        break;
                                    }
                                    finally
                                    {
                                        if (firstChild != null) Marshal.ReleaseComObject(firstChild);
                                        if (style != null) Marshal.ReleaseComObject(style);
                                    }
                                }
                            }

                        }
                    }
                    finally
                    {
                        // Each enumerated element is released in finally, including those skipped
                        // by continue.
                        Marshal.ReleaseComObject(cur);
                    }
                }
            }
            finally
            {
                if (links != null) Marshal.ReleaseComObject(links);
            }

            if (urls.Count == 0) return null;
            return (string[])urls.ToArray(typeof(string));
        }

        /// <summary>
        /// Highlights every keyword in the document and its frames, one color per keyword, at most
        /// 10 keywords. Returns the total number of matches.
        /// </summary>
        public static int HighlightKeyword(IHTMLDocument2 doc, string key)
        {
            int cnt = 0;
            if (doc == null) return 0;
            // SplitKeyword can return empty strings. HighlightFrame skips them, but they still use
            // up a color slot: for keys "" and "a", "a" gets Colors[1].
            string[] keys = SplitKeyword(key);
            if (keys == null) return 0;
            for (int count = 0; count < keys.Length && count < Colors.Length; count++)
            {
                HighlightFrame(doc, ref cnt, keys[count], Colors[count]);
            }
            return cnt;
        }

        /// <summary>
        /// Highlights one keyword in doc, then recurses into every embedded frame document, adding
        /// each frame's matches to cnt.
        /// </summary>
        private static void HighlightFrame(IHTMLDocument2 doc, ref int cnt, string key, string wordColor)
        {
            if (doc == null) return;
            if (Common.IsNull(key)) return;

            // bug to re-do innerHTML
            FixedHtmlBeforeFindText(doc);

            // CSS2.0 not support
            HTMLStyleSheetsCollection styleSheets = null;
            try
            {
                styleSheets = doc.styleSheets;
                // Every stylesheet and rule is visited. An error anywhere in this pass ends it for
                // the remaining sheets, and highlighting still goes on.
                for (int count = 0; count < styleSheets.length; count++)
                {
                    object index = count;
                    IHTMLStyleSheet styleSheet = null;
                    try
                    {
                        styleSheet = styleSheets.item(ref index) as IHTMLStyleSheet;
                        HTMLStyleSheetRulesCollection rules = null;
                        try
                        {
                            rules = styleSheet.rules;
                            for (int rulecount = 0; rulecount < rules.length; rulecount++)
                            {
                                HTMLStyleSheetRule rule = null;
                                try
                                {
                                    rule = rules.item(rulecount);
                                    // Rules ending in first-letter have their style cleared, so
                                    // highlight markup inserted into the text does not pick up
                                    // first-letter styling.
                                    if (rule.selectorText != null && rule.selectorText.ToLower().EndsWith("first-letter"))
                                    {
                                        IHTMLRuleStyle style = rule.style;
                                        style.cssText = null;
                                        Marshal.ReleaseComObject(style);
                                    }
                                }
                                finally
                                {
                                    if (rule != null) Marshal.ReleaseComObject(rule);
                                }
                            }
                        }
                        finally
                        {
                            if (rules != null) Marshal.ReleaseComObject(rules);
                        }
                    }
                    finally
                    {
                        if (styleSheet != null) Marshal.ReleaseComObject(styleSheet);
                    }
                }
            }
            catch { }
            finally
            {
                if (styleSheets != null) Marshal.ReleaseComObject(styleSheets);
            }

            IHTMLBodyElement bodyElement = null;
            IHTMLTxtRange range = null;
            try
            {
                // The while (true) loop runs once; its breaks act as early exits when there is no
                // body or no text range.
                while (true)
                {
                    bodyElement = doc.body as IHTMLBodyElement;
                    if (bodyElement == null) break;
                    range = bodyElement.createTextRange();
                    if (range == null) break;
                    // Each match is replaced by a b.fubHighlight element; findText then continues
                    // after the pasted HTML. The match text is HTML-escaped before it is pasted.
                    while (SafeFindText(range, key, 0))
                    {
                        // Example: key "a<b" found as "a<b" pastes <b class='fubHighlight'
                        // ...>a&lt;b</b>, so the page shows the text rather than parsing it as
                        // markup.
                        string tmpHTML = "<b class='fubHighlight'"
                            + " style='font-weight:normal; background-color:" + wordColor + "; color:black;'>"
                            + range.text.Replace("<", "&lt;").Replace(">", "&gt;")
                            + "</b>";
                        try
                        {
                            range.pasteHTML(tmpHTML);
                        }
                        catch
                        {
                            // If pasteHTML fails, the range start moves one character on so the
                            // same match is not found forever. The count is still increased.
                            range.moveStart("character", 1);
                        }
                        cnt++;

                    }
                    break;
                }
            }
            finally
            {
                if (bodyElement != null) Marshal.ReleaseComObject(bodyElement);
                if (range != null) Marshal.ReleaseComObject(range);
            }

            IEnumUnknown _ienumun = null;
            uint fetched = 0;
            try
            {
                // list all frames
                IOleContainer ole_container = doc as IOleContainer;
                ole_container.EnumObjects(OLECONTF_EMBEDDINGS, out _ienumun);
                while (true)
                {
                    object unk = null;
                    IHTMLDocument2 retDoc = null;
                    try
                    {
                        _ienumun.RemoteNext(1, ref unk, ref fetched);
                        if (unk == null) break;
                        SHDocVw.IWebBrowser2 ie = unk as SHDocVw.IWebBrowser2;
                        if (ie == null) continue;

                        retDoc = ie.Document as IHTMLDocument2;
                        if (retDoc != null)
                        {
                            // Frames get the same key and color, so a keyword looks the same in
                            // every frame.
                            HighlightFrame(retDoc, ref cnt, key, wordColor);
                        }
                    }
                    finally
                    {
                        if (unk != null) Marshal.ReleaseComObject(unk);
                        // The child document is released once its recursion has finished.
                        if (retDoc != null) Marshal.ReleaseComObject(retDoc);
                    }
                }
            }
            catch { }
            finally
            {
                if (_ienumun != null) Marshal.ReleaseComObject(_ienumun);
            }
        }

        /// <summary>
        /// Removes highlights by replacing each b.fubHighlight with its escaped text, in this
        /// document and, recursively, in its frames.
        /// </summary>
        public static void ClearHighlight(IHTMLDocument2 doc)
        {
            if (doc == null) return;

            // querySelectorAll returns a static list, so replacing elements while iterating does
            // not shift the indices.
            IDocumentSelector selector2 = doc as IDocumentSelector;
            IHTMLDOMChildrenCollection collection = selector2.querySelectorAll("b.fubHighlight");
            for (int cnt = 0; cnt < collection.length; cnt++)
            {
                IHTMLElement el = collection.item(cnt) as IHTMLElement;
                // Only the b wrapper is replaced; its text is escaped again so characters such as
                // < stay literal text after the outerHTML assignment.
                if (el.innerText != null)
                    el.outerHTML = el.innerText.Replace("<", "&lt;").Replace(">", "&gt;"); // outerHTML bug fix
                Marshal.ReleaseComObject(el);
            }

            IEnumUnknown _ienumun = null;
            uint fetched = 0;
            try
            {
                // list all frames
                IOleContainer ole_container = doc as IOleContainer;
                ole_container.EnumObjects(OLECONTF_EMBEDDINGS, out _ienumun);
                while (true)
                {
                    object unk = null;
                    IHTMLDocument2 retDoc = null;
                    try
                    {
                        _ienumun.RemoteNext(1, ref unk, ref fetched);
                        if (unk == null) break;
                        SHDocVw.IWebBrowser2 ie = unk as SHDocVw.IWebBrowser2;
                        if (ie == null) continue;

                        retDoc = ie.Document as IHTMLDocument2;
                        if (retDoc != null)
                        {
                            ClearHighlight(retDoc);
                        }
                    }
                    finally
                    {
                        if (unk != null) Marshal.ReleaseComObject(unk);
                        if (retDoc != null) Marshal.ReleaseComObject(retDoc);
                    }
                }
            }
            catch { }
            finally
            {
                if (_ienumun != null) Marshal.ReleaseComObject(_ienumun);
            }
        }

        /// <summary>
        /// Splits a query into keywords on spaces and ideographic spaces; text in double quotes
        /// stays one keyword. Example: a "b c" gives ["a", "b c"].
        /// </summary>
        public static string[] SplitKeyword(string keyword)
        {
            if (keyword == null) return null;
            // Quote mode walks the string one character at a time; bMatch is true between an
            // opening quote and its closing quote.
            if (0 <= keyword.IndexOf('"'))
            {
                System.Collections.ArrayList alist = new System.Collections.ArrayList();
                bool bMatch = false;
                string tmpStr = "";
                for (int count = 0; count < keyword.Length; count++)
                {
                    string tmpChar = keyword.Substring(count, 1);
                    if (bMatch)
                    {
                        // Example: x "y z" w gives "x", then "y z" from inside the quotes, then
                        // "w". An unclosed quote keeps the rest of the string as one keyword.
                        if ("\"" == tmpChar)
                        {
                            bMatch = false;
                            tmpStr = tmpStr.Trim();
                            if ("" != tmpStr)
                            {
                                alist.Add(tmpStr);
                                tmpStr = "";
                            }
                        }
                        else
                        {
                            // Inside quotes, spaces are kept as part of the keyword rather than
                            // ending it.
                            tmpStr += tmpChar;
                        }
                    }
                    else if ("\"" == tmpChar)
                    {
                        bMatch = true;
                    }
                    else if (" " == tmpChar || "\u3000" == tmpChar)
                    {
                        tmpStr = tmpStr.Trim();
                        if ("" != tmpStr)
                        {
                            alist.Add(tmpStr);
                            tmpStr = "";
                        }
                    }
                    else
                    {
                        tmpStr += tmpChar;
                    }
                }
                tmpStr = tmpStr.Trim();
                if ("" != tmpStr)
                {
                    alist.Add(tmpStr);
                }
                return (string[])alist.ToArray(typeof(string));
            }
            // Without quotes, runs of spaces are collapsed first. Leading or trailing spaces still
            // give empty entries, which the callers skip.
            keyword = keyword.Replace("\u3000", " ");
            // The loop repeats until no double space remains; the equality check stops it if
            // Replace makes no progress.
            while (0 <= keyword.IndexOf("  "))
            {
                if (keyword == keyword.Replace("  ", " ")) break;
                keyword = keyword.Replace("  ", " ");
            }
            // Example: "a  b" becomes "a b" and gives "a" and "b"; " a" gives "" and "a".
            return keyword.Split(new char[] { ' ' });
        }

        /// <summary>
        /// Searches with the beep on failure enabled.
        /// </summary>
        public static bool PageSearch(IHTMLDocument2 doc, string key, bool next)
        {
            return PageSearch(doc, key, next, false);
        }
        /// <summary>
        /// Finds the next or previous match after the current selection. With several keywords, the
        /// one whose match is nearest on screen is chosen (smallest top, then left; reversed for a
        /// backward search). Beeps on failure unless silent.
        /// </summary>
        public static bool PageSearch(IHTMLDocument2 doc, string key, bool next, bool silent)
        {
            if (doc == null) return false;
            if (key == null) return false;
            key = key.Trim();
            if (Common.IsNull(key)) return false;

            // bug to re-do innerHTML
            FixedHtmlBeforeFindText(doc);

            IHTMLTxtRange srcRange = null;

            try
            {
                IHTMLSelectionObject sel = null;
                try
                {
                    sel = doc.selection;
                    if ("Text" == sel.type)
                    {
                        srcRange = sel.createRange() as IHTMLTxtRange;
                        // Collapsing to the end for forward or the start for backward keeps the
                        // current match from being found again.
                        srcRange.collapse(!next);
                    }
                }
                catch { }
                finally
                {
                    if (sel != null) Marshal.ReleaseComObject(sel);
                }

                // Without a text selection, the search range is the whole body.
                if (srcRange == null)
                {
                    IHTMLBodyElement body = null;
                    try
                    {
                        body = doc.body as IHTMLBodyElement;
                        if (body == null)
                        {
                            return false;
                        }
                        if ((srcRange = body.createTextRange()) == null)
                        {
                            return false;
                        }
                    }
                    finally
                    {
                        if (body != null) Marshal.ReleaseComObject(body);
                    }
                }

                int searchFlags = next ? 0 : 1;

                string[] keywords = SplitKeyword(key);
                if (keywords == null) return false;
                // A single keyword is searched directly in srcRange, which findText moves onto the
                // match before it is selected.
                if (1 == keywords.Length)
                {
                    if (SafeFindText(srcRange, keywords[0], searchFlags))
                    {
                        SelectAnchor(doc, srcRange);
                        return true;
                    }
                }
                else if (1 < keywords.Length)
                {
                    int matchNo = -1;
                    int minPos = 0;
                    int minLeftPos = 0;
                    // Each keyword is tried on its own copy of srcRange, so the candidates do not
                    // move one another's starting point.
                    for (int count = 0; count < keywords.Length && count < fub.HtmlFunctions.Colors.Length; count++)
                    {
                        if (Common.IsNull(keywords[count])) continue;
                        IHTMLTxtRange rng = null;
                        try
                        {
                            try
                            {
                                rng = srcRange.duplicate();

                                if (SafeFindText(rng, keywords[count], searchFlags))
                                {
                                    IHTMLTextRangeMetrics metrics = rng as IHTMLTextRangeMetrics;
                                    if (metrics != null)
                                    {
                                        if (next)
                                        {
                                            // A minPos or minLeftPos of 0 means no match has been
                                            // chosen yet. A match at exactly 0 can therefore be
                                            // replaced by any later one.
                                            if (metrics.boundingTop < minPos
                                                || minPos == 0
                                                || (metrics.boundingTop == minPos
                                                && (metrics.boundingLeft <= minLeftPos
                                                || minLeftPos == 0)))
                                            {
                                                // Example, forward: keyword A is found at top 120,
                                                // left 300, and B at top 120, left 40. A is taken
                                                // first because minPos is 0, then B replaces it
                                                // because its top equals 120 and 40 <= 300.
                                                minPos = metrics.boundingTop;
                                                minLeftPos = metrics.boundingLeft;
                                                matchNo = count;
                                            }
                                        }
                                        else
                                        {
                                            if (metrics.boundingTop > minPos
                                                || minPos == 0
                                                || (metrics.boundingTop == minPos
                                                && (metrics.boundingLeft >= minLeftPos
                                                || minLeftPos == 0)))
                                            {
                                                minPos = metrics.boundingTop;
                                                minLeftPos = metrics.boundingLeft;
                                                matchNo = count;
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                return false;
                            }
                        }
                        finally
                        {
                            if (rng != null) Marshal.ReleaseComObject(rng);
                        }
                    }
                    if (0 <= matchNo)
                    {
                        // The winning keyword is searched again on srcRange itself, which still
                        // starts at the collapsed selection, so it lands on the same match that
                        // was measured.
                        SafeFindText(srcRange, keywords[matchNo], searchFlags);
                        SelectAnchor(doc, srcRange);
                        return true;
                    }
                }
                if (!silent) Win32API.MessageBeep(0);
                return false;
            }
            finally
            {
                // srcRange is released on every exit path, including the successful ones after the
                // selection is made.
                if (srcRange != null) Marshal.ReleaseComObject(srcRange);
            }
        }

        /// <summary>
        /// Finds the first match of a regex query in the page text and selects it in the page. The
        /// body text is cached per URL with line breaks removed, so the text changes of a page at
        /// the same URL are not seen.
        /// </summary>
        public static bool IncrementalSearch(IHTMLDocument2 doc, string query)
        {
            if (doc == null
                || doc.body == null
                || doc.body.innerText == null) return false;

            if (doc.url != _lastDoc)
            {
                _lastDoc = doc.url;
                _lastInnerText = doc.body.innerText.Replace("\r\n", "");
            }

            if (Common.IsNull(query)) return false;
            if (Common.IsNull(_lastInnerText)) return false;

            System.Text.RegularExpressions.Regex regMigemo = null;
            System.Text.RegularExpressions.Match m = null;
            try
            {
                // Queries are regular expressions; an invalid pattern returns false instead of
                // throwing.
                regMigemo = new System.Text.RegularExpressions.Regex(query,
                    (System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                    (System.Text.RegularExpressions.RegexOptions.Compiled)));
            }
            catch
            {
                return false;
            }

            string tmpKey = "";

            // Only the first regex match in the cached text is used; its literal text is then
            // searched in the live page.
            m = regMigemo.Match(_lastInnerText);
            if (m.Success)
            {
                tmpKey = m.Value;
                // A pattern whose first match is the empty string fails here.
                if (Common.IsNull(tmpKey)) return false;
            }
            else
            {
                return false;
            }

            // bug to re-do innerHTML
            FixedHtmlBeforeFindText(doc);

            IHTMLTxtRange srcRange = null;

            IHTMLBodyElement body = doc.body as IHTMLBodyElement;
            if (body == null)
            {
                // A match in the cached text counts as success even if no text range can be made.
                return true;
            }
            if ((srcRange = body.createTextRange()) == null)
            {
                return true;
            }

            // The matched string, not the pattern, is passed to findText, so regex syntax never
            // reaches MSHTML.
            if (SafeFindText(srcRange, tmpKey, 0))
            {
                SelectAnchor(doc, srcRange);
                return true;
            }

            Win32API.MessageBeep(0);
            return false;
        }

        public static bool IncrementalSearch(IHTMLDocument2 doc, string query, bool next)
        {
            return IncrementalSearch(doc, query, next, false);
        }
        /// <summary>
        /// Finds the next or previous match of a regex after the selection. Each distinct
        /// lowercased match string is searched with findText, and the one nearest on screen wins.
        /// Without a text selection, this falls back to the first-match search.
        /// </summary>
        public static bool IncrementalSearch(IHTMLDocument2 doc, string query, bool next, bool silent)
        {
            if (doc == null
                || doc.body == null
                || doc.body.innerText == null) return false;
            if (Common.IsNull(query)) return false;

            if (doc.url != _lastDoc)
            {
                _lastDoc = doc.url;
                // This overload keeps CR LF in the cached text, while the single-argument overload
                // removes it; whichever runs first for a URL fills the shared cache.
                _lastInnerText = doc.body.innerText;
                // bug to re-do innerHTML
                FixedHtmlBeforeFindText(doc);
            }
            if ("Text" != doc.selection.type)
            {
                return IncrementalSearch(doc, query);
            }
            if (Common.IsNull(_lastInnerText)) return false;

            System.Text.RegularExpressions.Regex regMigemo = null;
            try
            {
                regMigemo = new System.Text.RegularExpressions.Regex(query,
                    (System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                    (System.Text.RegularExpressions.RegexOptions.Compiled)));
            }
            catch
            {
                return false;
            }
            System.Text.RegularExpressions.MatchCollection mx = regMigemo.Matches(_lastInnerText);
            if (mx == null) return false;
            if (mx.Count == 0) return false;
            System.Collections.ArrayList mc = new System.Collections.ArrayList();
            for (int i = 0; i < mx.Count; i++)
            {
                // Lowercasing merges matches that differ only in case: "Foo" and "foo" become one
                // candidate.
                string tmpStr = mx[i].ToString().ToLower();
                if (!mc.Contains(tmpStr))
                {
                    mc.Add(tmpStr);
                }
            }
            IHTMLTxtRange srcRange = null;
            try
            {
                // The selection is collapsed by the same rule as in PageSearch, so the current
                // match is not found again.
                srcRange = doc.selection.createRange() as IHTMLTxtRange;
                srcRange.collapse(!next);
            }
            catch { }
            if (srcRange == null) return false;

            int searchFlags = next ? 0 : 1;

            string tmpKey = "";
            int minPos = 0;
            int minLeftPos = 0;
            for (int i = 0; i < mc.Count; i++)
            {
                if (Common.IsNull((string)mc[i])) continue;
                IHTMLTxtRange rng = null;
                try
                {
                    // Each candidate gets its own copy of the collapsed range, so the measured
                    // positions do not depend on the order of the candidates.
                    rng = srcRange.duplicate();
                }
                catch
                {
                    return false;
                }

                if (SafeFindText(rng, (string)mc[i], searchFlags))
                {
                    IHTMLTextRangeMetrics metrics = rng as IHTMLTextRangeMetrics;
                    if (metrics != null)
                    {
                        if (next)
                        {
                            // The same nearest-on-screen rule as in PageSearch, with 0 meaning no
                            // candidate has been chosen yet.
                            if (metrics.boundingTop < minPos
                                || minPos == 0
                                || (metrics.boundingTop == minPos
                                && (metrics.boundingLeft <= minLeftPos
                                || minLeftPos == 0)))
                            {
                                minPos = metrics.boundingTop;
                                minLeftPos = metrics.boundingLeft;
                                tmpKey = (string)mc[i];
                            }
                        }
                        else
                        {
                            if (metrics.boundingTop > minPos
                                || minPos == 0
                                || (metrics.boundingTop == minPos
                                && (metrics.boundingLeft >= minLeftPos
                                || minLeftPos == 0)))
                            {
                                minPos = metrics.boundingTop;
                                minLeftPos = metrics.boundingLeft;
                                tmpKey = (string)mc[i];
                            }
                        }
                    }
                }
            }
            if (!Common.IsNull(tmpKey))
            {
                // Running findText again with the winning string on srcRange moves it to that
                // match before it is selected.
                SafeFindText(srcRange, tmpKey, searchFlags);
                SelectAnchor(doc, srcRange);
                return true;
            }
            if (!silent) Win32API.MessageBeep(0);
            return false;
        }

        /// <summary>
        /// Focuses the first link in document order that is roughly in the viewport (a 3-pixel
        /// margin) and whose text matches the regex.
        /// </summary>
        public static bool IncrementalLinkSearch(IHTMLDocument2 doc, string query)
        {
            if (doc == null) return false;
            if (Common.IsNull(query)) return false;
            int scrollTop = 0;
            int displayHeight = 0;
            int offsetTop = 0;

            GetScrollTop(doc, out scrollTop, out displayHeight);
            // From here on displayHeight holds the page y of the viewport's bottom edge, not a
            // height.
            displayHeight += scrollTop;
            if (doc.links == null) return false;

            if (doc.links.length == 0) return false;
            System.Text.RegularExpressions.Regex regMigemo = null;
            try
            {
                regMigemo = new System.Text.RegularExpressions.Regex(query,
                    (System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                    (System.Text.RegularExpressions.RegexOptions.Compiled)));
            }
            catch
            {
                return false;
            }

            for (int cnt = 0; cnt < doc.links.length; cnt++)
            {
                // item(cnt, cnt) passes the index as both the name and the index argument.
                IHTMLElement el = doc.links.item(cnt, cnt) as IHTMLElement;
                offsetTop = fub.HtmlFunctions.GetOffsetTop(el);
                // A link taller than the viewport is always treated as visible.
                if (offsetTop + 3 + el.offsetTop + el.offsetHeight >= scrollTop && offsetTop - 3 + el.offsetTop + el.offsetHeight <= displayHeight
                    || el.offsetHeight >= displayHeight - scrollTop)
                {
                    // Example: scrollTop 1000 and viewport bottom 1600. A link with ancestor
                    // offset 900, own offsetTop 120 and height 20 has its bottom at 1040, inside
                    // 997..1603, so it is tested.
                    if (IncrementalLinkSearchSub(doc, el, regMigemo))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IncrementalLinkSearch(IHTMLDocument2 doc, string query, bool next)
        {
            return IncrementalLinkSearch(doc, query, next, false);
        }
        /// <summary>
        /// Moves to the next or previous matching link from the focused one. If no link has focus,
        /// or it is off screen, the search starts again from the top of the viewport.
        /// </summary>
        public static bool IncrementalLinkSearch(IHTMLDocument2 doc, string query, bool next, bool silent)
        {
            if (doc == null) return false;
            if (Common.IsNull(query)) return false;
            if (doc.links == null) return false;

            if (doc.links.length == 0) return false;

            IHTMLElement active = GetActiveElement(doc);
            if (active == null)
            {
                return IncrementalLinkSearch(doc, query);
            }
            if ("A" != active.tagName)
            {
                return IncrementalLinkSearch(doc, query);
            }
            int scrollTop = 0;
            int displayHeight = 0;
            int offsetTop = 0;

            GetScrollTop(doc, out scrollTop, out displayHeight);
            displayHeight += scrollTop;
            offsetTop = GetOffsetTop(active);
            if (offsetTop + 3 + active.offsetTop + active.offsetHeight < scrollTop
                || offsetTop - 3 + active.offsetTop + active.offsetHeight > displayHeight)
            {
                // An off-screen link taller than the viewport is still used as the starting point.
                if (active.offsetHeight < displayHeight - scrollTop)
                {
                    return IncrementalLinkSearch(doc, query);
                }
            }

            System.Text.RegularExpressions.Regex regMigemo = null;
            try
            {
                regMigemo = new System.Text.RegularExpressions.Regex(query,
                    (System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                    (System.Text.RegularExpressions.RegexOptions.Compiled)));
            }
            catch
            {
                return false;
            }

            int currPos = -1;
            // currPos is the index of the focused anchor in doc.links, found by object identity.
            for (int cnt = 0; cnt < doc.links.length; cnt++)
            {
                IHTMLElement el = doc.links.item(cnt, cnt) as IHTMLElement;
                if (object.ReferenceEquals(active, el))
                {
                    currPos = cnt;
                    break;
                }
            }

            // If the focused anchor is not in doc.links, nothing is searched and false is returned
            // without a beep.
            if (currPos < 0) return false;

            if (next)
            {
                // The search starts after the current link and stops at the last one; it does not
                // wrap to the top.
                currPos++;
                for (int cnt = currPos; cnt < doc.links.length; cnt++)
                {
                    IHTMLElement el = doc.links.item(cnt, cnt) as IHTMLElement;
                    offsetTop = fub.HtmlFunctions.GetOffsetTop(el);
                    if (offsetTop + 3 + el.offsetTop + el.offsetHeight >= scrollTop && offsetTop - 3 + el.offsetTop + el.offsetHeight <= displayHeight
                        || el.offsetHeight >= displayHeight - scrollTop)
                    {
                        if (IncrementalLinkSearchSub(doc, el, regMigemo))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                currPos--;
                for (int cnt = currPos; 0 <= cnt; cnt--)
                {
                    IHTMLElement el = doc.links.item(cnt, cnt) as IHTMLElement;
                    offsetTop = fub.HtmlFunctions.GetOffsetTop(el);
                    if (offsetTop + 3 + el.offsetTop + el.offsetHeight >= scrollTop && offsetTop - 3 + el.offsetTop + el.offsetHeight <= displayHeight
                        || el.offsetHeight >= displayHeight - scrollTop)
                    {
                        if (IncrementalLinkSearchSub(doc, el, regMigemo))
                        {
                            return true;
                        }
                    }
                }
            }
            if (!silent) Win32API.MessageBeep(0);
            return false;
        }

        /// <summary>
        /// Tests one link: it must be an anchor with a readable, non-empty href and non-empty text
        /// that the regex matches. On a match the link's text is selected and the link focused.
        /// </summary>
        private static bool IncrementalLinkSearchSub(IHTMLDocument2 doc,
            IHTMLElement el, System.Text.RegularExpressions.Regex regMigemo)
        {
            System.Text.RegularExpressions.Match m = null;
            if (el.tagName == "A")
            {
                HTMLAnchorElement anchorObj = el as HTMLAnchorElement;
                if (anchorObj != null)
                {
                    string url = null;
                    try
                    {
                        url = anchorObj.href;
                    }
                    catch
                    {
                    }
                    if (!Common.IsNull(url))
                    {
                        if (Common.IsNull(el.innerText)) return false;
                        m = regMigemo.Match(el.innerText);
                        if (m.Success)
                        {
                            string tmpKey = m.Value;
                            // An empty match still counts as found, but no selection is made.
                            if (Common.IsNull(tmpKey)) return true;
                            // search success
                            IHTMLTxtRange tmpRange = null;
                            IHTMLBodyElement body = doc.body as IHTMLBodyElement;
                            if (body == null)
                            {
                                return true;
                            }
                            if ((tmpRange = body.createTextRange()) == null)
                            {
                                return true;
                            }

                            try
                            {
                                // The text range is moved onto the link, so the selection shows
                                // which link matched.
                                tmpRange.moveToElementText(el);
                                tmpRange.select();
                                ((IHTMLAnchorElement)el).focus();
                            }
                            catch { }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Scrolls so the range sits in the middle of the viewport, selects it, and moves the caret
        /// to the range's end if caret mode is on.
        /// </summary>
        public static void SelectRange(IHTMLDocument2 doc, IHTMLTxtRange rng)
        {
            try
            {
                int scrollTop;
                int displayHeight;
                GetScrollTop(doc, out scrollTop, out displayHeight);
                displayHeight /= 2;

                // Example: viewport height 600 and a range at offsetTop 900 in viewport
                // coordinates; scrolling by 900 - 300 = 600 brings the range to the middle.
                IHTMLTextRangeMetrics metrics = rng as IHTMLTextRangeMetrics;

                // SetScrollTop adds to the current position, and metrics.offsetTop is relative to
                // the viewport, so subtracting half the height centres the range.
                SetScrollTop(doc, metrics.offsetTop - displayHeight);
                rng.select();

                if (!Config.Instance.GeneralOption.UseCaretMode) return;
                IDisplayServices dispSvc = doc as IDisplayServices;
                if (dispSvc == null) return;
                IDisplayPointer dispPointer = null;
                dispSvc.CreateDisplayPointer(out dispPointer);
                if (dispPointer == null) return;
                IMarkupServices markSvc = doc as IMarkupServices;
                if (markSvc == null) return;
                IMarkupPointer mPointer1 = null, mPointer2 = null;
                markSvc.CreateMarkupPointer(out mPointer1);
                if (mPointer1 == null) return;
                markSvc.CreateMarkupPointer(out mPointer2);
                if (mPointer2 == null) return;
                IHTMLCaret caret = null;
                dispSvc.GetCaret(out caret);
                if (caret == null) return;

                // MovePointersToRange sets mPointer1 to the range start and mPointer2 to its end;
                // only the end is used for the caret.
                markSvc.MovePointersToRange(rng, mPointer1, mPointer2);
                dispPointer.MoveToMarkupPointer(mPointer2, null);

                // The caret is moved with its visibility and scroll flags off, because the
                // selection already marks the spot.
                caret.MoveCaretToPointerEx(dispPointer, 0, 0, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                Application.DoEvents();
            }
            catch { }
        }

        /// <summary>
        /// Focuses el and, in caret mode, puts the caret just inside its start; for BODY the caret
        /// goes to the left edge of the first visible line instead.
        /// </summary>
        public static void SelectElement(IHTMLDocument2 doc, IHTMLElement el)
        {
            try
            {
                IHTMLElement2 el2 = el as IHTMLElement2;
                if (el2 == null) return;
                el2.focus();

                if (!Config.Instance.GeneralOption.UseCaretMode) return;
                IDisplayServices dispSvc = doc as IDisplayServices;
                if (dispSvc == null) return;
                IDisplayPointer dispPointer = null;
                dispSvc.CreateDisplayPointer(out dispPointer);
                if (dispPointer == null) return;
                IMarkupServices markSvc = doc as IMarkupServices;
                if (markSvc == null) return;
                IMarkupPointer mPointer = null;
                markSvc.CreateMarkupPointer(out mPointer);
                if (mPointer == null) return;
                IHTMLCaret caret = null;
                dispSvc.GetCaret(out caret);
                if (caret == null) return;

                if ("BODY" == el.tagName)
                {
                    int scrollTop, displayHeight;
                    GetScrollTop(doc, out scrollTop, out displayHeight);
                    tagPOINT p = new tagPOINT();
                    p.x = 0;
                    p.y = scrollTop;
                    uint hitTest;
                    // moveToPoint uses content coordinates relative to the body, so x 0 and y =
                    // scrollTop mark the start of the visible area.
                    dispPointer.moveToPoint(p, _COORD_SYSTEM.COORD_SYSTEM_CONTENT, el, 1, out hitTest);
                    caret.MoveCaretToPointerEx(dispPointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                }
                else
                {
                    mPointer.MoveAdjacentToElement(el, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterBegin);
                    dispPointer.MoveToMarkupPointer(mPointer, null);
                    caret.MoveCaretToPointerEx(dispPointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                }
                Application.DoEvents();
            }
            catch { }
        }

        /// <summary>
        /// Selects a found text range through SelectRange, then walks up from its parent element
        /// and focuses the first anchor ancestor, if there is one.
        /// </summary>
        public static void SelectAnchor(IHTMLDocument2 doc, IHTMLTxtRange rng)
        {
            try
            {
                SelectRange(doc, rng);
                IHTMLElement el;
                // The walk ends at the first element that exposes IHTMLAnchorElement; if none is
                // found, focus stays unchanged.
                for (el = rng.parentElement(); el != null; el = el.parentElement)
                {
                    if (el is IHTMLAnchorElement)
                    {
                        ((IHTMLAnchorElement)el).focus();
                        break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Focuses the element, puts the caret just inside its end, and selects its text, then
        /// focuses it again because select() can move focus.
        /// </summary>
        public static void SelectAnchor(IHTMLDocument2 doc, IHTMLElement el)
        {
            if (el == null) return;
            try
            {
                ((IHTMLElement2)el).focus();

                IDisplayServices dispSvc = doc as IDisplayServices;
                if (dispSvc == null) return;
                IDisplayPointer dispPointer = null;
                dispSvc.CreateDisplayPointer(out dispPointer);
                if (dispPointer == null) return;
                IMarkupServices markSvc = doc as IMarkupServices;
                if (markSvc == null) return;
                IMarkupPointer mPointer = null;
                markSvc.CreateMarkupPointer(out mPointer);
                if (mPointer == null) return;
                IHTMLCaret caret = null;
                dispSvc.GetCaret(out caret);
                if (caret == null) return;

                // ELEM_ADJ_BeforeEnd is just inside the closing tag, so the caret sits at the end
                // of the element's content.
                mPointer.MoveAdjacentToElement(el, _ELEMENT_ADJACENCY.ELEM_ADJ_BeforeEnd);
                dispPointer.MoveToMarkupPointer(mPointer, null);
                caret.MoveCaretToPointerEx(dispPointer, 1, 1, _CARET_DIRECTION.CARET_DIRECTION_INDETERMINATE);
                Application.DoEvents();

                IHTMLTxtRange rng = null;
                IHTMLBodyElement body = doc.body as IHTMLBodyElement;
                if (body == null)
                {
                    return;
                }
                if ((rng = body.createTextRange()) == null)
                {
                    return;
                }

                rng.moveToElementText(el);
                rng.select();

                ((IHTMLAnchorElement)el).focus();
            }
            catch { }
        }

        /// <summary>
        /// Selects el's text and focuses el without moving the caret; the MoveFocus helpers use it
        /// to show their target.
        /// </summary>
        public static void SelectElementSoft(IHTMLDocument2 doc, IHTMLElement el)
        {
            if (el == null) return;
            try
            {
                IHTMLBodyElement body = doc.body as IHTMLBodyElement;
                // A null body makes createTextRange throw, and the catch then ends the method
                // without changing focus.
                IHTMLTxtRange rng = body.createTextRange();
                if (rng != null)
                {
                    rng.moveToElementText(el);
                    rng.select();
                }
                ((IHTMLElement2)el).focus();
            }
            catch { }
        }

        /// <summary>
        /// Reads the scroll position and viewport height from documentElement in standards mode,
        /// otherwise from body. The -1 start value marks that the standards path did not fill it.
        /// </summary>
        public static void GetScrollTop(IHTMLDocument2 doc, out int scrollTop, out int displayHeight)
        {
            scrollTop = -1;
            displayHeight = 0;
            try
            {
                IHTMLDocument5 doc5 = doc as IHTMLDocument5;
                if (doc5 != null && "CSS1Compat" == doc5.compatMode)
                {
                    IHTMLDocument3 doc3 = doc as IHTMLDocument3;
                    if (doc3 != null)
                    {
                        // In standards mode the documentElement is the scrolling element, so its
                        // scrollTop and clientHeight describe the viewport.
                        scrollTop = ((IHTMLElement2)doc3.documentElement).scrollTop;
                        displayHeight = ((IHTMLElement2)doc3.documentElement).clientHeight;
                    }
                }
            }
            catch { }
            // Quirks mode, a failed read, or a missing IHTMLDocument3 all fall back to the body's
            // values; if those fail too, scrollTop stays 0.
            if (scrollTop < 0)
            {
                scrollTop = 0;
                try
                {
                    scrollTop = ((IHTMLElement2)doc.body).scrollTop;
                    displayHeight = ((IHTMLElement2)doc.body).clientHeight;
                }
                catch { }
            }
        }

        /// <summary>
        /// Scrolls by a relative amount; it adds to the current position, so a negative value
        /// scrolls up.
        /// </summary>
        public static void SetScrollTop(IHTMLDocument2 doc, int scrollTop)
        {
            try
            {
                IHTMLDocument5 doc5 = doc as IHTMLDocument5;
                if (doc5 != null && "CSS1Compat" == doc5.compatMode)
                {
                    IHTMLDocument3 doc3 = doc as IHTMLDocument3;
                    if (doc3 != null)
                    {
                        ((IHTMLElement2)doc3.documentElement).scrollTop += scrollTop;
                        return;
                    }
                }
                ((IHTMLElement2)doc.body).scrollTop += scrollTop;
            }
            catch { }
        }

        /// <summary>
        /// Scrolls the nearest scrollable ancestor of the point to its top or bottom. Returns false
        /// when that element moved fully; if it could not move there, the page itself is scrolled
        /// and true is returned.
        /// </summary>
        public static bool ScrollPage(IHTMLDocument2 doc, System.Drawing.Point pt, bool bottom)
        {
            try
            {
                // The walk starts at the element under pt and follows offsetParent, looking for an
                // element whose content is taller than its box.
                IHTMLElement el = doc.elementFromPoint(pt.X, pt.Y);
                if (el == null) return false;
                for (; el != null; el = el.offsetParent)
                {
                    // offsetHeight smaller than scrollHeight marks an element with content that
                    // can be scrolled.
                    if (el.offsetHeight < ((IHTMLElement2)el).scrollHeight)
                    {
                        int newPos;
                        if (bottom)
                        {
                            // Example: scrollHeight 1000 and clientHeight 300 give a bottom
                            // position of 700.
                            newPos = ((IHTMLElement2)el).scrollHeight - ((IHTMLElement2)el).clientHeight;
                        }
                        else
                        {
                            newPos = 0;
                        }
                        ((IHTMLElement2)el).scrollTop = newPos;
                        if (((IHTMLElement2)el).scrollTop != newPos) break;
                        else return false;
                    }
                }

                IHTMLDocument5 doc5 = doc as IHTMLDocument5;
                if (doc5 != null && "CSS1Compat" == doc5.compatMode) // DTD version
                {
                    IHTMLDocument3 doc3 = doc as IHTMLDocument3;
                    if (doc3 != null)
                    {
                        int newPos;
                        if (bottom)
                        {
                            // For the page, scrollHeight is used as the bottom target, and the
                            // browser clamps it to the largest position it allows.
                            newPos = ((IHTMLElement2)doc3.documentElement).scrollHeight;
                        }
                        else
                        {
                            newPos = 0;
                        }
                        ((IHTMLElement2)doc3.documentElement).scrollTop = newPos;
                        return true;
                    }
                }

                int newPos2;
                if (bottom)
                {
                    newPos2 = ((IHTMLElement2)doc.body).scrollHeight;
                }
                else
                {
                    newPos2 = 0;
                }
                ((IHTMLElement2)doc.body).scrollTop = newPos2;
            }
            catch { }
            // Errors are swallowed, and the method still reports true.
            return true;
        }

        /// <summary>
        /// Like GetScrollTop, but reads the horizontal scroll position in place of the viewport
        /// height; -1 marks values the standards path did not fill.
        /// </summary>
        private static void GetScrollPos(IHTMLDocument2 doc, out int scrollTop, out int scrollLeft)
        {
            scrollTop = -1;
            scrollLeft = -1;
            try
            {
                IHTMLDocument5 doc5 = doc as IHTMLDocument5;
                if (doc5 != null && "CSS1Compat" == doc5.compatMode) // DTD version
                {
                    IHTMLDocument3 doc3 = doc as IHTMLDocument3;
                    if (doc3 != null)
                    {
                        IHTMLElement2 e2 = null;
                        try
                        {
                            e2 = doc3.documentElement as IHTMLElement2;
                            scrollTop = e2.scrollTop;
                            scrollLeft = e2.scrollLeft;
                        }
                        finally
                        {
                            if (e2 != null) Marshal.ReleaseComObject(e2);
                        }
                    }
                }
            }
            catch { }
            if (scrollTop < 0 || scrollLeft < 0)
            {
                scrollTop = scrollLeft = 0;
                IHTMLElement2 e2 = null;
                try
                {
                    e2 = doc.body as IHTMLElement2;
                    scrollTop = e2.scrollTop;
                    scrollLeft = e2.scrollLeft;
                }
                catch { }
                finally
                {
                    if (e2 != null) Marshal.ReleaseComObject(e2);
                }
            }
        }


        /// <summary>
        /// Sums the offsetTop of ancestors, following parentElement instead of offsetParent for a
        /// MAP that has no offsetParent. Ancestors with zero client size are skipped. The element's
        /// own offsetTop is not included.
        /// </summary>
        public static int GetOffsetTop(IHTMLElement el)
        {
            int offsetTop = 0;
            // Example: a link whose offsetParent is a div at offsetTop 300, whose own offsetParent
            // is a body at 0, gives 300 + 0 = 300. The caller adds the link's own offsetTop.
            for (IHTMLElement el2 = el; el2 != null; )
            {
                // When the current element is a MAP with no offsetParent, the walk steps to its
                // parent element and adds that element's offsetTop without the size check.
                if (el2.offsetParent == null && "MAP" == el2.tagName)
                {
                    el2 = el2.parentElement;
                    if (el2 == null) break;
                    IHTMLElement2 el3 = el2 as IHTMLElement2;
                    if (el3 != null)
                    {
                        offsetTop += el2.offsetTop;
                    }
                }
                else
                {

                    el2 = el2.offsetParent;
                    if (el2 == null) break;
                    IHTMLElement2 el3 = el2 as IHTMLElement2;
                    // Ancestors with zero client height or width add nothing, but the walk still
                    // goes on through them.
                    if (el3 != null && 0 < el3.clientHeight && 0 < el3.clientWidth)
                    {
                        offsetTop += el2.offsetTop;
                    }
                }
            }
            return offsetTop;
        }

        /// <summary>
        /// elementFromPoint uses doc's client coordinates; a point with no element under it gives
        /// null through GetUrlFromElement.
        /// </summary>
        public static string GetUrlFromPoint(IHTMLDocument2 doc, int x, int y)
        {
            return GetUrlFromElement(doc, doc.elementFromPoint(x, y));
        }

        /// <summary>
        /// Returns the URL of the focused link, or null when focus is not on or inside a link.
        /// </summary>
        public static string GetUrlFromFocus(IHTMLDocument2 doc)
        {
            return GetUrlFromElement(doc, GetActiveElement(doc));
        }

        /// <summary>
        /// Returns the absolute URL of the nearest link or area at or above el. javascript: URLs
        /// are returned unchanged; results without "://" or ":\" are dropped.
        /// </summary>
        public static string GetUrlFromElement(IHTMLDocument2 doc, IHTMLElement el)
        {
            if (el == null) return null;
            string url = null;
            // Walks up from el through parentElement; the first A or AREA found ends the walk.
            for (; el != null; el = el.parentElement)
            {
                if ("A" == el.tagName)
                {
                    // An A element that does not expose IHTMLAnchorElement yields null at once.
                    if (!(el is IHTMLAnchorElement)) return null;
                    try
                    {
                        // Flag 2 asks getAttribute for the attribute as written, not as resolved,
                        // so it is resolved against the base URL here.
                        url = (el.getAttribute("href", 2) as string).Trim();
                    }
                    catch { }
                    if (Common.IsNull(url)) break;
                    if (url.StartsWith("javascript:"))
                    {
                        return url;
                    }
                    url = CombineUrl(doc, url);
                    break;
                }
                else if ("AREA" == el.tagName)
                {
                    try
                    {
                        url = (el.getAttribute("href", 2) as string).Trim();
                    }
                    catch { }
                    if (Common.IsNull(url)) break;
                    if (url.StartsWith("javascript:"))
                    {
                        return url;
                    }
                    url = CombineUrl(doc, url);
                    break;
                }
            }
            if (Common.IsNull(url)) return null;
            // Example: "mailto:x@y" has neither "://" nor ":\" and is dropped; "C:\a.html"
            // contains ":\" and is kept.
            if (0 > url.IndexOf("://") && 0 > url.IndexOf(":\\")) return null;
            if (!url.StartsWith("file:///"))
            {
                url = url.Replace("file://", "file:///");
            }
            return url;
        }

        /// <summary>
        /// Uses a base element's href when there is one, else the location, else doc.url. The
        /// tags("BASE") path runs only if querySelector throws, and it keeps the last base
        /// element's href.
        /// </summary>
        public static string GetBaseURL(IHTMLDocument2 doc)
        {
            string baseUrl = null;
            try
            {
                IDocumentSelector selector2 = doc as IDocumentSelector;
                // querySelector("base") returns the first base element in document order.
                IHTMLBaseElement therealBase = selector2.querySelector("base") as IHTMLBaseElement;
                if (therealBase != null)
                {
                    try
                    {
                        baseUrl = therealBase.href;
                    }
                    catch { }
                }
            }
            catch
            {
                IHTMLElementCollection bases = (IHTMLElementCollection)doc.all.tags("BASE");
                if (bases != null && 0 < bases.length)
                {
                    foreach (IHTMLBaseElement bEl in bases)
                    {
                        try
                        {
                            baseUrl = bEl.href;
                        }
                        catch { }
                    }
                }
            }
            // it is not required because of frame
            if (Common.IsNull(baseUrl))
            {
                try
                {
                    // location.href is the document's current address; doc.url is used only if
                    // this is empty too.
                    baseUrl = doc.location.href;
                }
                catch { }
            }
            if (Common.IsNull(baseUrl))
            {
                baseUrl = doc.url;
            }
            return baseUrl;
        }

        /// <summary>
        /// Absolute http, https, ftp and file URLs are returned as they are; anything else is
        /// resolved against GetBaseURL(doc).
        /// </summary>
        public static string CombineUrl(IHTMLDocument2 doc, string url)
        {
            if (url.StartsWith("http://")
                || url.StartsWith("https://")
                || url.StartsWith("ftp://")
                || url.StartsWith("file://")) return url;
            return CombineUrl(GetBaseURL(doc), url);
        }
        /// <summary>
        /// Resolves url against baseurl. For an unknown scheme, only the part before "://" is
        /// resolved and the rest is appended. An invalid base gives "".
        /// </summary>
        public static string CombineUrl(string baseurl, string url)
        {
            if (url.StartsWith("http://")
                || url.StartsWith("https://")
                || url.StartsWith("ftp://")
                || url.StartsWith("file://")) return url;
            int sIdx;
            string scheme = "";
            string tail = "";
            if (0 < (sIdx = url.IndexOf("://")))
            {
                scheme = url.Substring(0, sIdx);
                tail = url.Substring(sIdx);
            }
            else
            {
                scheme = url;
            }
            try
            {
                // new Uri throws for a null or relative base, and the catch then returns an empty
                // string.
                Uri blUri = new Uri(baseurl);
                Uri newUri = new Uri(blUri, scheme);
                return newUri.AbsoluteUri + tail;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Adds the stylesheet only if no sheet with the same href is already attached, so repeated
        /// calls do not stack copies.
        /// </summary>
        public static void UseStyleSheet(IHTMLDocument2 doc, string cssPath)
        {
            try
            {
                // Each sheet's href is compared as a plain string, so only an exact text match
                // counts as already attached.
                for (int count = 0; count < doc.styleSheets.length; count++)
                {
                    object index = count;
                    IHTMLStyleSheet styleSheet = doc.styleSheets.item(ref index) as IHTMLStyleSheet;
                    if (styleSheet.href == cssPath)
                    {
                        return;
                    }
                }

                // Index 0 inserts the new sheet at the start of the styleSheets collection.
                doc.createStyleSheet(cssPath, 0);
            }
            catch { }
        }

        /// <summary>
        /// Runs script as JScript in doc's window; a null document or a script error does nothing.
        /// </summary>
        public static void ExecScript(IHTMLDocument2 doc, string script)
        {
            IHTMLWindow2 window = null;
            try
            {
                if (doc != null)
                {
                    window = doc.parentWindow;
                    window.execScript(script, "JScript");
                }
            }
            catch { }
            finally
            {
                if (window != null) Marshal.ReleaseComObject(window);
            }
        }

        /// <summary>
        /// Runs a user script in a hidden iframe of the wbScript browser, one per page window,
        /// keyed by the window's hash code. The frame is named tabID_hash so the script can find
        /// its page. With no page the script runs in the script document itself; file-protocol
        /// pages are skipped.
        /// </summary>
        public static void ExecSecureScript(IHTMLDocument2 doc, string script, string tabID)
        {
            IHTMLDocument2 scriptDoc = null;
            IHTMLWindow2 scriptDocWindow = null;
            IHTMLWindow2 docWindow = null;
            IHTMLWindow2 feedWindow = null;
            HTMLIFrame feedIFrame = null;
            HTMLBody scriptBody = null;
            IHTMLElement curBody = null;
            try
            {
                // wbScript is a separate browser whose document hosts one iframe per page window.
                scriptDoc = Config.Instance.wbScript.Document as IHTMLDocument2;
                scriptDocWindow = scriptDoc.parentWindow;

                if (doc == null)
                {
                    scriptDocWindow.execScript(script, "JScript");
                    return;
                }

                if ("File Protocol" == doc.protocol)
                {
                    return;
                }

                docWindow = doc.parentWindow;
                // The id ties the frame to the page window's hash code; ClearSecureScript builds
                // the same id to find the frame again.
                string iframeID = "fubScriptFrame_" + docWindow.GetHashCode().ToString();
                feedIFrame = ((IDocumentSelector)scriptDoc).querySelector("#" + iframeID) as HTMLIFrame;
                // An existing frame for this window is reused and only runs the new script.
                if (feedIFrame == null)
                {
                    feedIFrame = scriptDoc.createElement("iframe") as HTMLIFrame;
                    feedIFrame.id = "fubScriptFrame_" + docWindow.GetHashCode().ToString();
                    feedIFrame.src = "about:blank";
                    scriptBody = scriptDoc.body as HTMLBody;
                    scriptBody.appendChild(feedIFrame as IHTMLDOMNode);
                    feedWindow = feedIFrame.contentWindow;
                    // The frame window's name joins tabID and the hash with an underscore, for
                    // example tabID "3" gives "3_" followed by the hash.
                    feedWindow.name = tabID + "_" + docWindow.GetHashCode().ToString();
                    // The script runs in the iframe's window, not in the page's own window.
                    feedWindow.execScript(script, "JScript");

                    curBody = doc.body;
                    // The "_fubScript" mark lets ClearSecureScript skip pages that never had a
                    // script frame.
                    curBody.setAttribute("_fubScript", "true", 0);
                }
                else
                {
                    feedWindow = feedIFrame.contentWindow;
                    feedWindow.execScript(script, "JScript");
                }
            }
            catch { }
            finally
            {
                if (scriptDoc != null) Marshal.ReleaseComObject(scriptDoc);
                if (scriptDocWindow != null) Marshal.ReleaseComObject(scriptDocWindow);

                if (feedWindow != null) Marshal.ReleaseComObject(feedWindow);
                if (feedIFrame != null) Marshal.ReleaseComObject(feedIFrame);
                if (scriptBody != null) Marshal.ReleaseComObject(scriptBody);
                if (curBody != null) Marshal.ReleaseComObject(curBody);
                if (docWindow != null) Marshal.ReleaseComObject(docWindow);
            }
        }

        public static void ClearSecureScript(IHTMLDocument2 doc)
        {
            IHTMLElement curBody = null;
            IHTMLDocument2 scriptDoc = null;
            try
            {
                // Nothing is done when no user scripts are configured, or when the page was never
                // marked by ExecSecureScript.
                if (Config.Instance.UserScripts.Count == 0 || doc == null) return;
                curBody = doc.body;
                if (curBody == null || "true" != curBody.getAttribute("_fubScript", 0) as string) return;

                scriptDoc = Config.Instance.wbScript.Document as IHTMLDocument2;

                // Removes every script frame whose id uses this page's window hash, until none is
                // left.
                while (true)
                {
                    IHTMLWindow2 iFramewindow = null;
                    HTMLIFrame feedIFrame = null;
                    HTMLBody scriptBody = null;
                    try
                    {
                        iFramewindow = doc.parentWindow;
                        // The loop looks up the frame by this window's hash each time and removes
                        // it, ending when the lookup finds none.
                        feedIFrame = ((IDocumentSelector)scriptDoc).querySelector("#fubScriptFrame_" + iFramewindow.GetHashCode()) as HTMLIFrame;
                        if (feedIFrame == null) break;
                        scriptBody = scriptDoc.body as HTMLBody;
                        scriptBody.removeChild(feedIFrame as IHTMLDOMNode);
                    }
                    finally
                    {
                        if (scriptBody != null) Marshal.ReleaseComObject(scriptBody);
                        if (feedIFrame != null) Marshal.ReleaseComObject(feedIFrame);
                        // FinalReleaseComObject drops every reference the wrapper holds for the
                        // page window, unlike the single release used elsewhere in this class.
                        if (iFramewindow != null) Marshal.FinalReleaseComObject(iFramewindow);
                    }
                }
            }
            catch { }
            finally
            {
                if (curBody != null) Marshal.ReleaseComObject(curBody);
                if (scriptDoc != null) Marshal.ReleaseComObject(scriptDoc);
            }
        }

        /// <summary>
        /// Navigating the script browser to about:blank drops every script frame at once.
        /// </summary>
        public static void AllClearSecureScript()
        {
            // Navigate2 takes its arguments by reference, so the URL and the unused options are
            // passed as object variables.
            object nothing = null;
            try
            {
                object aboutBlank = "about:blank";
                Config.Instance.wbScript.Navigate2(ref aboutBlank, ref nothing, ref nothing, ref nothing, ref nothing);
            }
            catch { }
        }

        /// <summary>
        /// Calls func on doc and, depth first, on every nested frame document, skipping embedded
        /// objects that are IFRAME elements.
        /// </summary>
        public static void ExecFunctionAllFrame(IHTMLDocument2 doc, documentFunc func)
        {
            // func runs on the parent before its frames, giving a pre-order walk of the frame
            // tree.
            if (doc == null) return;
            func(doc);

            IEnumUnknown _ienumun = null;
            uint fetched = 0;
            try
            {
                // list all frames
                IOleContainer ole_container = doc as IOleContainer;
                ole_container.EnumObjects(OLECONTF_EMBEDDINGS, out _ienumun);
                while (true)
                {
                    object unk = null;
                    IHTMLDocument2 retDoc = null;
                    try
                    {
                        _ienumun.RemoteNext(1, ref unk, ref fetched);
                        if (unk == null) break;
                        SHDocVw.IWebBrowser2 ie = unk as SHDocVw.IWebBrowser2;
                        if (ie == null) continue;
                        // Embedded objects that are IFRAME elements are skipped, so only FRAME
                        // documents are visited below the top.
                        if (ie is IHTMLIFrameElement) continue;

                        retDoc = ie.Document as IHTMLDocument2;
                        if (retDoc != null)
                        {
                            ExecFunctionAllFrame(retDoc, func);
                        }
                    }
                    finally
                    {
                        if (unk != null) Marshal.ReleaseComObject(unk);
                        // Each child document is released once its subtree has been processed.
                        if (retDoc != null) Marshal.ReleaseComObject(retDoc);
                    }
                }
            }
            catch { }
            finally
            {
                if (_ienumun != null) Marshal.ReleaseComObject(_ienumun);
            }
        }

        /// <summary>
        /// Finds the document whose window hash code as text equals tag, searching nested frames
        /// recursively.
        /// </summary>
        public static IHTMLDocument2 DocumentFromWindowHash(IHTMLDocument2 doc, string tag)
        {
            if (doc == null) return null;
            // The tag is compared with parentWindow's GetHashCode formatted as text, the same
            // value ExecSecureScript puts into frame ids and names.
            if (doc.parentWindow.GetHashCode().ToString() == tag)
            {
                return doc;
            }

            IEnumUnknown _ienumun = null;
            uint fetched = 0;
            try
            {
                // list all frames
                IOleContainer ole_container = doc as IOleContainer;
                ole_container.EnumObjects(OLECONTF_EMBEDDINGS, out _ienumun);
                while (true)
                {
                    object unk = null;
                    IHTMLDocument2 retDoc = null;
                    try
                    {
                        _ienumun.RemoteNext(1, ref unk, ref fetched);
                        if (unk == null) break;
                        SHDocVw.IWebBrowser2 ie = unk as SHDocVw.IWebBrowser2;
                        if (ie == null) continue;
                        if (ie is IHTMLIFrameElement) continue;

                        retDoc = ie.Document as IHTMLDocument2;
                        if (retDoc != null)
                        {
                            if (retDoc.parentWindow.GetHashCode().ToString() == tag)
                            {
                                // retDoc is cleared before returning, so the finally block does
                                // not release the document handed back to the caller.
                                IHTMLDocument2 found = retDoc;
                                retDoc = null;
                                return found;
                            }
                            IHTMLDocument2 nested = DocumentFromWindowHash(retDoc, tag);
                            if (nested != null)
                            {
                                return nested;
                            }
                        }
                    }
                    finally
                    {
                        if (unk != null) Marshal.ReleaseComObject(unk);
                        if (retDoc != null) Marshal.ReleaseComObject(retDoc);
                    }
                }
                return null;
            }
            catch { return null; }
            finally
            {
                if (_ienumun != null) Marshal.ReleaseComObject(_ienumun);
            }
        }

        /// <summary>
        /// URL-escapes with UrlEscape into a 2048-character buffer and then escapes # &amp; ? + =.
        /// If UrlEscape fails, only those five replacements are done.
        /// </summary>
        public static string EncodeKeyword(string keyword)
        {
            StringBuilder sbEsc = new StringBuilder(2048);
            int len = sbEsc.Capacity; //2048
            string ret = keyword;
            // UrlEscape returns 0 on success and writes the escaped text into sbEsc; len carries
            // the buffer size in and the written length out.
            if (Win32API.UrlEscape(ret, sbEsc, ref len, 0x00000000) == 0)
            {
                ret = sbEsc.ToString();
            }
            // The replacements run after UrlEscape, and none of them touch '%', so escapes made
            // earlier are not escaped twice. Example: "a&b=c" becomes "a%26b%3Dc".
            ret = ret.Replace("#", "%23").Replace("&", "%26").Replace("?", "%3F").Replace("+", "%2B").Replace("=", "%3D");
            return ret;
        }

        public static string EncodeKeyword(string keyword, string encode)
        {
            try
            {
                // Encoding.GetEncoding throws for an unknown encoding name; the catch shows the
                // exception message in a message box and returns the keyword unchanged.
                return System.Web.HttpUtility.UrlEncode(keyword, System.Text.Encoding.GetEncoding(encode));
            }
            catch (Exception err)
            {
                MessageBox.Show("キーワードのエンコードに失敗しました。\r\n\r\n" + err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return keyword;
            }
        }

        /// <summary>
        /// Every findText call in this class goes through here, so a COM failure reads as no match
        /// instead of an exception.
        /// </summary>
        private static bool SafeFindText(IHTMLTxtRange rng, string key, int iFlags)
        {
            try
            {
                // Flag 1 passed as count makes findText search forward from the range; iFlags 1
                // reverses it. COM errors are treated as no match.
                return rng.findText(key, 1, iFlags);
            }
            catch { return false; }
        }

        /// <summary>
        /// Applies the first matching URL rewrite rule. Rules are [pattern, template]; the compiled
        /// regex is stored back as a third item on first use. In the template, &lt;n&gt; is
        /// replaced by group n.
        /// </summary>
        public static bool ReplaceUrl(string strURLIn, out string pstrURLOut)
        {
            pstrURLOut = null;
            // Both a rule list and the UseUrlMatching option are needed; otherwise pstrURLOut
            // stays null and false is returned.
            if (Config.Instance.MatchingReplaceUrl != null
                && Config.Instance.GeneralOption.UseUrlMatching)
            {
                for (int i = 0; i < Config.Instance.MatchingReplaceUrl.Count; i++)
                {
                    object[] param = Config.Instance.MatchingReplaceUrl[i] as object[];
                    System.Text.RegularExpressions.Regex regMigemo = null;
                    // A rule with three items already carries its compiled regex; a two-item rule
                    // is compiled once and replaced in the list.
                    if (3 == param.Length)
                    {
                        regMigemo = param[2] as System.Text.RegularExpressions.Regex;
                    }
                    else
                    {
                        try
                        {
                            regMigemo = new System.Text.RegularExpressions.Regex(param[0] as string,
                                (System.Text.RegularExpressions.RegexOptions.Compiled));
                        }
                        catch { }
                        // If the pattern fails to compile, null is stored as the third item, so
                        // the rule is skipped now and on every later call without compiling it
                        // again.
                        Config.Instance.MatchingReplaceUrl[i] = new object[] { param[0], param[1], regMigemo };
                    }
                    if (regMigemo != null
                        && regMigemo.IsMatch(strURLIn))
                    {
                        string dest = param[1] as string;
                        System.Text.RegularExpressions.Match m = regMigemo.Match(strURLIn);
                        for (int count = 1; count < m.Groups.Count; count++)
                        {
                            dest = dest.Replace("<" + count.ToString() + ">", m.Groups[count].ToString());
                        }

                        pstrURLOut = dest;
                        return true;
                    }
                }
            }
            return false;
        }

        public static string GetFaviconUrl(string url, IHTMLDocument2 doc)
        {
            string faviconUrl = null;

            if (doc != null)
            {
                IDocumentSelector selector2 = doc as IDocumentSelector;
                try
                {
                    // Only a link whose rel attribute is exactly "shortcut icon" is found; its
                    // href is resolved against the base URL.
                    IHTMLLinkElement favicon = selector2.querySelector("link[rel='shortcut icon']") as IHTMLLinkElement;
                    if (favicon != null)
                    {
                        faviconUrl = CombineUrl(GetBaseURL(doc), favicon.href);
                    }
                }
                catch { }
            }

            // Falls back to /favicon.ico at the host root only for http(s) URLs.
            if (Common.IsNull(faviconUrl) && url.StartsWith("http"))
            {
                try
                {
                    Uri uri = new Uri(url);
                    faviconUrl = uri.Scheme + "://" + uri.Host + "/favicon.ico";
                }
                catch { }
            }
            return faviconUrl;
        }

        public static object GetFaviconFromCache(string url)
        {
            if (Common.IsNull(url)) return null;
            System.Net.WebResponse response = null;
            object favicon = null;
            try
            {
                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                // CacheOnly makes the request read from the local cache without going to the
                // network; a missing entry throws, and the result stays null.
                request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.CacheOnly);
                response = request.GetResponse();
                // Uses the favicon only if it was found in the local cache, has content, and the
                // cached response has no Cache-Control header.
                if (0 < response.ContentLength
                    && response.Headers["Cache-Control"] == null)
                {
                    favicon = TabFavicon.FaviconFromResponse(response);
                }
                response.Close();
                response = null;
            }
            catch { }
            finally
            {
                if (response != null) response.Close();
            }
            return favicon;
        }

        /// <summary>
        /// Numbers visible cached elements from 0 and inserts each number as a span.fub_hints
        /// before its element, styled by hints.css. The CSS file is written from resources on first
        /// use.
        /// </summary>
        public static void ShowHints(IHTMLDocument2 doc)
        {
            if (doc == null || doc.body == null) return;
            IHTMLElement body = null;
            try
            {
                // The body is fetched only to confirm it exists and is released right away.
                body = doc.body;
                if (body == null) return;
            }
            finally
            {
                if (body != null) Marshal.ReleaseComObject(body);
            }
            int scrollTop = 0;
            int displayHeight = 0;
            GetScrollTop(doc, out scrollTop, out displayHeight);
            // CasheRects reuses the current list when the "fub_cashe" key still matches and
            // rebuilds it otherwise.
            CasheRects(doc, scrollTop);
            string cssPath = Config.Instance.ConfigFilePath + "\\hints.css";
            if (!System.IO.File.Exists(cssPath))
            {
                try
                {
                    // hints.css is written once from the embedded resource and reused on later
                    // calls.
                    System.IO.File.WriteAllText(cssPath, Properties.Resources.hints);
                }
                catch { }
            }
            // UseStyleSheet attaches the file only once, however often hints are shown.
            UseStyleSheet(doc, "file:///" + cssPath.Replace('\\', '/'));
            int count = 0;
            for (int i = 0; i < rectCashe.Count; i++)
            {
                IHTMLElement el = rectCashe[i].element;
                IHTMLRect rect = rectCashe[i].rect;
                // Cached rects are in page coordinates and sorted by top, so the first rect below
                // the viewport ends the loop.
                if (rect.top < scrollTop)
                {
                    continue;
                }
                else if (rect.top > scrollTop + displayHeight)
                {
                    break;
                }

                // The same element can get several hints when its rects wrap across lines.
                IHTMLElement inserted = doc.createElement("span");
                // Numbers start at 0 in the sorted order, so the topmost, leftmost visible target
                // gets hint 0.
                inserted.innerHTML = count.ToString();
                count++;

                // Inserting hint spans raises doc.all.length, so the stored "fub_cashe" key no
                // longer matches and the next CasheRects call rebuilds the list.
                inserted.className = "fub_hints";
                ((IHTMLElement2)el).insertAdjacentElement(
                    "BeforeBegin", inserted);
            }
        }

        public static void FocusHints(IHTMLDocument2 doc, string no)
        {
            if (doc == null || doc.body == null) return;
            IDocumentSelector selector2 = doc as IDocumentSelector;
            try
            {
                // Only one hint is focused at a time: the previous focused hint is reset before
                // the new number is looked up.
                IHTMLElement el = selector2.querySelector("span.fub_hints_focused");
                if (el != null)
                {
                    el.className = "fub_hints";
                    Marshal.ReleaseComObject(el);
                }
                // If no hint text equals no, every hint stays unfocused.
                IHTMLDOMChildrenCollection candidates = selector2.querySelectorAll("span.fub_hints");
                for (int cnt = 0; cnt < candidates.length; cnt++)
                {
                    IHTMLElement cel = candidates.item(cnt) as IHTMLElement;
                    // Matches the typed number to the hint text exactly, so "1" never selects hint
                    // "12".
                    if (cel.innerText == no)
                    {
                        cel.className = "fub_hints_focused";
                        Marshal.ReleaseComObject(cel);
                        break;
                    }
                    Marshal.ReleaseComObject(cel);
                }
            }
            catch { }
        }

        /// <summary>
        /// Removes every hint span. When selected is true, the element after the focused hint is
        /// clicked if it is a link, area, button, or an input type other than file, password, text,
        /// checkbox or radio.
        /// </summary>
        public static void RemoveHints(IHTMLDocument2 doc, bool selected)
        {
            if (doc == null || doc.body == null) return;
            IDocumentSelector selector2 = doc as IDocumentSelector;
            try
            {
                // Both plain and focused hints are removed; the static list from querySelectorAll
                // lets removal run during the loop.
                IHTMLDOMChildrenCollection collection = selector2.querySelectorAll("span.fub_hints,span.fub_hints_focused");
                for (int cnt = 0; cnt < collection.length; cnt++)
                {
                    IHTMLElement el = collection.item(cnt) as IHTMLElement;
                    IHTMLDOMNode parent = el.parentElement as IHTMLDOMNode;
                    if (parent != null)
                    {
                        IHTMLDOMNode child = el as IHTMLDOMNode;
                        if (el.className == "fub_hints_focused")
                        {
                            // Hint spans are inserted BeforeBegin, so the span's next sibling is
                            // the element the hint labels.
                            IHTMLElement next = child.nextSibling as IHTMLElement;
                            if (next != null)
                            {
                                string tagName = next.tagName;
                                ((IHTMLElement2)next).focus();
                                if (selected)
                                {
                                    if ("A" == tagName || "AREA" == tagName || "BUTTON" == tagName)
                                    {
                                        next.click();
                                    }
                                    else if ("INPUT" == tagName)
                                    {
                                        IHTMLInputElement input = next as IHTMLInputElement;
                                        if (input != null && "file" != input.type && "password" != input.type &&
                                            "text" != input.type && "checkbox" != input.type && "radio" != input.type)
                                        {
                                            next.click();
                                        }
                                    }
                                }
                            }
                        }
                        // The span is removed whether or not it was focused, so no hint is left
                        // after this call.
                        parent.removeChild(child);
                        Marshal.ReleaseComObject(parent);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the URL of the link after the focused hint and resets that hint to unfocused.
        /// The span itself is left in place. Returns null when nothing is focused or the target is
        /// not a link or area.
        /// </summary>
        public static string GetHintsUrl(IHTMLDocument2 doc)
        {
            string url = null;
            if (doc == null || doc.body == null) return url;
            IDocumentSelector selector2 = doc as IDocumentSelector;
            try
            {
                // When no hint is focused, el is null and the next line throws into the catch, so
                // null is returned.
                IHTMLElement el = selector2.querySelector("span.fub_hints_focused");
                IHTMLDOMNode parent = el.parentElement as IHTMLDOMNode;
                if (parent != null)
                {
                    el.className = "fub_hints";
                    IHTMLDOMNode child = el as IHTMLDOMNode;
                    // As in RemoveHints, the target is the span's next sibling, the element the
                    // hint was inserted before.
                    IHTMLElement next = child.nextSibling as IHTMLElement;
                    if (next != null)
                    {
                        string tagName = next.tagName;
                        if ("A" == tagName || "AREA" == tagName)
                        {
                            url = GetUrlFromElement(doc, next);
                        }
                    }
                    Marshal.ReleaseComObject(parent);
                }
            }
            catch { }
            return url;
        }

        /// <summary>
        /// Moves keyboard focus to the nearest focusable element in the given direction, using the
        /// rect cache. The current focus is used as the starting point only if it is a link, button
        /// or form control whose rect overlaps the viewport; otherwise the search starts from the
        /// viewport edge.
        /// </summary>
        public static void MoveFocus(IHTMLDocument2 doc, FocusMovePositions pos)
        {
            if (doc == null || doc.body == null) return;
            IHTMLElement body = null;
            try
            {
                body = doc.body;
                if (body == null) return;
            }
            finally
            {
                if (body != null) Marshal.ReleaseComObject(body);
            }

            int scrollTop = 0;
            int displayHeight = 0;

            GetScrollTop(doc, out scrollTop, out displayHeight);

            IHTMLElement elActive = null;
            try
            {
                elActive = GetActiveElement(doc);
                if (elActive != null)
                {
                    string tagName = elActive.tagName;
                    // Only links, buttons and form controls can be the starting point; any other
                    // focused element makes the search start from the viewport edge.
                    if ("A" != tagName && "AREA" != tagName && "BUTTON" != tagName && "INPUT" != tagName && "SELECT" != tagName && "TEXTAREA" != tagName)
                    {
                        elActive = null;
                    }
                    else
                    {
                        IHTMLRect rect = getBoundingClientRect(doc, elActive);
                        // The bounding rect is in client coordinates here, so a bottom below 0 or
                        // a top beyond displayHeight means the element is off screen.
                        if (rect.bottom < 0 || displayHeight < rect.top)
                        {
                            Marshal.ReleaseComObject(elActive);
                            elActive = null;
                        }
                        Marshal.ReleaseComObject(rect);

                    }
                }
                // The cache is built after the start element is chosen and before any direction
                // helper reads it.
                CasheRects(doc, scrollTop);

                switch (pos)
                {
                    case FocusMovePositions.Up:
                        MoveFocusUp(doc, elActive, scrollTop, displayHeight);
                        break;
                    case FocusMovePositions.Down:
                        MoveFocusDown(doc, elActive, scrollTop, displayHeight);
                        break;
                    case FocusMovePositions.Left:
                        MoveFocusLeft(doc, elActive, scrollTop, displayHeight);
                        break;
                    case FocusMovePositions.Right:
                        MoveFocusRight(doc, elActive, scrollTop, displayHeight);
                        break;
                }
            }
            finally
            {
                if (elActive != null) Marshal.ReleaseComObject(elActive);
            }
        }

        /// <summary>
        /// Builds the sorted list of focusable link, form-control and image-input rectangles used
        /// by hints and focus movement, in page coordinates (client rect plus scrollTop). The body
        /// attribute "fub_cashe" stores the list's hash code joined with the element count; if it
        /// still matches, the existing list is reused and nothing is rebuilt.
        /// </summary>
        private static void CasheRects(IHTMLDocument2 doc, int scrollTop)
        {
            string cashe = doc.body.getAttribute("fub_cashe", 0) as string;
            // The key changes when the element count changes or another call replaced the list, so
            // a page with the same element count and no rebuild in between keeps its old
            // rectangles.
            if (cashe == rectCasheHash.ToString() + doc.all.length.ToString())
            {
                return;
            }
            rectCashe = new List<ElementsRect>();
            IHTMLElement body = null;
            try
            {
                body = doc.body;
                if (body == null) return;

                IHTMLRectCollection rectCol = ((IHTMLElement2)body).getClientRects();
                object index = 0;
                // index is boxed because item takes its argument by reference as an object.
                IHTMLRect firstRect = rectCol.item(ref index) as IHTMLRect;
                // A positive top on the body's first client rect means the body starts below the
                // viewport origin; subtracting it keeps the stored positions relative to the body.
                if (0 < firstRect.top)
                {
                    scrollTop -= firstRect.top;
                }
            }
            finally
            {
                if (body != null) Marshal.ReleaseComObject(body);
            }


            IHTMLElementCollection collection = doc.links;
            if (collection != null)
            {
                for (int count = 0; count < collection.length; count++)
                {
                    IHTMLElement el = collection.item(count, count) as IHTMLElement;
                    // Links with zero height or width are skipped, so hidden links get no rect.
                    if (el.offsetHeight <= 0 || el.offsetWidth <= 0) continue;
                    int x = 0;
                    int y = 0;
                    // Area rectangles are relative to their image, so the offset of the image
                    // whose useMap is "#" plus the map name is added. If no image matches, the
                    // offset stays 0.
                    if (el.tagName == "AREA" && el.parentElement != null && "MAP" == el.parentElement.tagName)
                    {
                        IHTMLMapElement map = el.parentElement as IHTMLMapElement;
                        IHTMLElementCollection collection2 = doc.images;
                        for (int cnt2 = 0; cnt2 < collection2.length; cnt2++)
                        {
                            IHTMLImgElement img = collection2.item(cnt2, cnt2) as IHTMLImgElement;
                            // The image is found by comparing useMap with "#" plus the map's name,
                            // e.g. useMap "#nav" for a map named "nav".
                            if (img.useMap == "#" + map.name)
                            {
                                IHTMLElement2 mapImg = img as IHTMLElement2;
                                IHTMLRect imgRect = mapImg.getBoundingClientRect();
                                x = imgRect.left;
                                y = imgRect.top;
                                break;
                            }
                        }
                    }
                    IHTMLElement2 el2 = el as IHTMLElement2;
                    IHTMLRectCollection rects = el2.getClientRects();
                    List<ElementsRect> etmp = new List<ElementsRect>();
                    IHTMLRect prevRect = null;
                    bool isTag = false;
                    for (int i = 0; i < rects.length; i++)
                    {
                        object index = i;
                        IHTMLRect rect = rects.item(ref index) as IHTMLRect;
                        // Example: scrollTop 500 and an area over an image at client (100, 20); an
                        // area rect at (5, 5) is stored with left 105 and top 5 + 500 + 20 = 525.
                        rect.top += scrollTop + y;
                        rect.bottom += scrollTop + y;
                        rect.left += x;
                        rect.right += x;
                        etmp.Add(new ElementsRect(el, rect));
                        // The element is flagged when two of its rects differ in top or bottom,
                        // which means it wraps across lines. Such an element keeps every line
                        // rect, so each line can be reached separately.
                        if (prevRect != null)
                        {
                            if (prevRect.top != rect.top || prevRect.bottom != rect.bottom)
                            {
                                isTag = true;
                            }
                        }
                        prevRect = rect;
                    }
                    // An element whose rects all lie on one line is stored once: the first rect
                    // for a link, or the bounding rect with the image offset for an area.
                    if (isTag || 1 == rects.length)
                    {
                        rectCashe.AddRange(etmp);
                    }
                    else if (0 < rects.length)
                    {
                        if (el.tagName != "AREA")
                        {
                            rectCashe.Add(etmp[0]);
                        }
                        else
                        {
                            IHTMLRect rect = getBoundingClientRect(doc, el);
                            rect.top += scrollTop;
                            rect.bottom += scrollTop;
                            rectCashe.Add(new ElementsRect(el, rect));
                        }
                    }
                }
            }
            collection = doc.forms;
            if (collection != null)
            {
                for (int count = 0; count < collection.length; count++)
                {
                    // Each form's controls are visited by index; controls with zero size are
                    // skipped.
                    IHTMLFormElement form = collection.item(count, count) as IHTMLFormElement;
                    // Unlike the link pass, this loop never updates prevRect, so isTag stays false
                    // and each form control is stored once by its bounding rect.
                    for (int cnt2 = 0; cnt2 < form.length; cnt2++)
                    {
                        IHTMLElement el = form.item(cnt2, cnt2) as IHTMLElement;
                        if (el.offsetHeight <= 0 || el.offsetWidth <= 0) continue;
                        IHTMLElement2 el2 = el as IHTMLElement2;
                        IHTMLRectCollection rects = el2.getClientRects();
                        List<ElementsRect> etmp = new List<ElementsRect>();
                        IHTMLRect prevRect = null;
                        bool isTag = false;
                        for (int i = 0; i < rects.length; i++)
                        {
                            object index = i;
                            IHTMLRect rect = rects.item(ref index) as IHTMLRect;
                            rect.top += scrollTop;
                            rect.bottom += scrollTop;
                            etmp.Add(new ElementsRect(el, rect));
                            if (prevRect != null)
                            {
                                if (prevRect.top != rect.top
                                    || prevRect.bottom != rect.bottom)
                                {
                                    isTag = true;
                                }
                            }
                        }
                        if (isTag)
                        {
                            rectCashe.AddRange(etmp);
                        }
                        else
                        {
                            IHTMLRect rect = el2.getBoundingClientRect();
                            rect.top += scrollTop;
                            rect.bottom += scrollTop;
                            rectCashe.Add(new ElementsRect(el, rect));
                        }
                    }
                }
            }
            IDocumentSelector selector2 = doc as IDocumentSelector;
            // This pass takes every input of type image anywhere in the document.
            IHTMLDOMChildrenCollection candidates = selector2.querySelectorAll("input");
            if (candidates != null)
            {
                for (int cnt = 0; cnt < candidates.length; cnt++)
                {
                    IHTMLElement cel = candidates.item(cnt) as IHTMLElement;
                    IHTMLInputElement cinput = cel as IHTMLInputElement;
                    if ("image" != cinput.type) continue;
                    if (cel.offsetHeight <= 0 || cel.offsetWidth <= 0) continue;
                    IHTMLElement2 cel2 = cel as IHTMLElement2;
                    IHTMLRectCollection rects = cel2.getClientRects();
                    List<ElementsRect> etmp = new List<ElementsRect>();
                    IHTMLRect prevRect = null;
                    bool isTag = false;
                    for (int i = 0; i < rects.length; i++)
                    {
                        object index = i;
                        IHTMLRect rect = rects.item(ref index) as IHTMLRect;
                        rect.top += scrollTop;
                        rect.bottom += scrollTop;
                        etmp.Add(new ElementsRect(cel, rect));
                        if (prevRect != null)
                        {
                            if (prevRect.top != rect.top
                                || prevRect.bottom != rect.bottom)
                            {
                                isTag = true;
                            }
                        }
                        prevRect = rect;
                    }
                    if (isTag || 1 == rects.length)
                    {
                        rectCashe.AddRange(etmp);
                    }
                    else
                    {
                        IHTMLRect rect = getBoundingClientRect(doc, cel);
                        rect.top += scrollTop;
                        rect.bottom += scrollTop;
                        rectCashe.Add(new ElementsRect(cel, rect));
                    }
                }
            }
            // The list is sorted top to bottom and then left to right; the MoveFocus searches and
            // the ShowHints early break depend on this order.
            rectCashe.Sort(CompareRect);
            // The hash is taken from the new List instance, so each rebuild gives a new cache key.
            rectCasheHash = rectCashe.GetHashCode();
            try
            {
                // The key written here is what the next call compares with; if writing fails,
                // every later call rebuilds the list.
                doc.body.setAttribute("fub_cashe", rectCasheHash.ToString() + doc.all.length.ToString(), 0);
            }
            catch { }
        }

        /// <summary>
        /// Returns el's bounding client rect, shifted by the position of the image that uses el's
        /// MAP when el is an AREA; other elements get their plain rect.
        /// </summary>
        public static IHTMLRect getBoundingClientRect(IHTMLDocument2 doc, IHTMLElement el)
        {
            int x = 0;
            int y = 0;
            IHTMLElement map = null;
            IHTMLElementCollection collection = null;
            try
            {
                map = el.parentElement;
                if (el.tagName == "AREA" && map != null && "MAP" == map.tagName)
                {
                    IHTMLMapElement cmap = map as IHTMLMapElement;
                    collection = doc.images;
                    for (int cnt2 = 0; cnt2 < collection.length; cnt2++)
                    {
                        IHTMLImgElement img = null;
                        try
                        {
                            img = collection.item(cnt2, cnt2) as IHTMLImgElement;
                            if (img.useMap == "#" + cmap.name)
                            {
                                IHTMLElement2 mapImg = img as IHTMLElement2;
                                IHTMLRect imgRect = mapImg.getBoundingClientRect();
                                x = imgRect.left;
                                y = imgRect.top;
                                Marshal.ReleaseComObject(imgRect);
                                break;
                            }
                        }
                        finally
                        {
                            if (img != null) Marshal.ReleaseComObject(img);
                        }
                    }
                }
            }
            finally
            {
                // map is the parent element fetched for the AREA test and is released for every
                // element type.
                if (map != null) Marshal.ReleaseComObject(map);
                if (collection != null) Marshal.ReleaseComObject(collection);
            }
            IHTMLRect rect = ((IHTMLElement2)el).getBoundingClientRect();
            rect.top += y;
            rect.bottom += y;
            rect.left += x;
            rect.right += x;
            return rect;
        }

        /// <summary>
        /// The same rect moved into page coordinates by adding scrollTop, the form the cache uses.
        /// </summary>
        public static IHTMLRect getBoundingClientRect(IHTMLDocument2 doc, IHTMLElement el, int scrollTop)
        {
            IHTMLRect rect = getBoundingClientRect(doc, el);
            rect.top += scrollTop;
            rect.bottom += scrollTop;
            return rect;
        }

        /// <summary>
        /// Sort comparer: smaller top comes first, then smaller left. On equal top and left, the
        /// wider rect (larger right) comes first. Any other equal-top case, and any greater top,
        /// returns 1.
        /// </summary>
        private static int CompareRect(ElementsRect er1, ElementsRect er2)
        {
            // Example: (top 10, left 50) sorts before (top 10, left 80); (top 10, left 50, right
            // 90) sorts before (top 10, left 50, right 70).
            if (er1.rect.top < er2.rect.top)
            {
                return -1;
            }
            else if (er1.rect.top == er2.rect.top)
            {
                if (er1.rect.left == er2.rect.left)
                {
                    if (er1.rect.right == er2.rect.right)
                    {
                        return 0;
                    }
                    else if (er1.rect.right >= er2.rect.right)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else if (er1.rect.left < er2.rect.left)
                {
                    return -1;
                }
            }
            return 1;
        }

        private static void MoveFocusUp(IHTMLDocument2 doc, IHTMLElement elActive, int scrollTop, int displayHeight)
        {
            IHTMLElement el = null;
            IHTMLRect rect = null;

            if (elActive == null)
            {
                // With no active element, the scan runs from the end for the lowest rect whose
                // bottom is inside the viewport. On that row it keeps moving to the leftmost rect,
                // and it stops at the first rect higher than the chosen one.
                for (int cnt = rectCashe.Count - 1; 0 <= cnt; cnt--)
                {
                    IHTMLElement tmpEl = rectCashe[cnt].element;
                    IHTMLRect tmpRect = rectCashe[cnt].rect;
                    // scrollTop + displayHeight is the page y of the viewport's lower edge; rects
                    // ending above it qualify, including rects above the viewport's top.
                    if (scrollTop + displayHeight >= tmpRect.bottom)
                    {
                        if (el == null)
                        {
                            el = tmpEl;
                            rect = tmpRect;
                        }
                        else
                        {
                            if (tmpRect.top < rect.top)
                            {
                                break;
                            }
                            else if (tmpRect.left < rect.left)
                            {
                                el = tmpEl;
                                rect = tmpRect;
                            }
                        }
                    }
                }
            }
            else
            {
                // The active element's rect is turned into page coordinates the same way as the
                // cached rects, so the two can be compared directly.
                IHTMLRect rectActive = getBoundingClientRect(doc, elActive, scrollTop);
                double minDist = 0;

                int currPos = rectCashe.Count - 1;
                for (; 0 <= currPos; currPos--)
                {
                    // Because the scan runs backward, the last cached rect of the active element
                    // is found.
                    if (rectCashe[currPos].element.Equals(elActive))
                    {
                        break;
                    }
                }
                // The search starts from the entry before the active element's last cached rect.
                // If the element is not cached, currPos ends at -2 and the loop does not run.
                currPos--;

                for (; 0 <= currPos; currPos--)
                {
                    IHTMLElement tmpEl = rectCashe[currPos].element;
                    IHTMLRect tmpRect = rectCashe[currPos].rect;
                    // Only rects lying wholly above the active element's top are candidates.
                    if (rectActive.top >= tmpRect.bottom)
                    {
                        if (tmpEl.Equals(elActive)) continue;
                        if (el == null)
                        {
                            el = tmpEl;
                            rect = tmpRect;
                            // Distance measures from the active element's top edge to the
                            // candidate's bottom edge; the left/right spans decide between a
                            // straight or a diagonal gap.
                            minDist = Distance(
                                rectActive.left, rectActive.right,
                                tmpRect.left, tmpRect.right,
                                rectActive.top, tmpRect.bottom);
                        }
                        else
                        {
                            double dist =
                                Distance(
                                rectActive.left, rectActive.right,
                                tmpRect.left, tmpRect.right,
                                rectActive.top, tmpRect.bottom);

                            if (dist < minDist)
                            {
                                el = tmpEl;
                                rect = tmpRect;
                                minDist = dist;
                            }
                            else if (minDist < Math.Abs(tmpRect.bottom - rectActive.top))
                            {
                                // The scan stops once a candidate's vertical gap alone exceeds the
                                // best distance found so far.
                                break;
                            }
                        }
                    }
                }
            }
            if (el != null)
            {
                fub.HtmlFunctions.SelectElementSoft(doc, el);
            }
        }

        private static void MoveFocusDown(IHTMLDocument2 doc, IHTMLElement elActive, int scrollTop, int displayHeight)
        {
            IHTMLElement el = null;

            if (elActive == null)
            {
                for (int cnt = 0; cnt < rectCashe.Count; cnt++)
                {
                    IHTMLElement tmpEl = rectCashe[cnt].element;
                    IHTMLRect tmpRect = rectCashe[cnt].rect;
                    // Without a start, the first cached rect whose top is at or below the scroll
                    // position is taken.
                    if (tmpRect.top >= scrollTop)
                    {
                        el = tmpEl;
                        break;
                    }
                }
                // If nothing lies at or below the scroll position, focus wraps to the first cached
                // element.
                if (el == null && 0 < rectCashe.Count)
                {
                    el = rectCashe[0].element;
                }
            }
            else
            {
                IHTMLRect rectActive = getBoundingClientRect(doc, elActive, scrollTop);
                double minDist = 0;

                int currPos;

                for (currPos = 0; currPos < rectCashe.Count; currPos++)
                {
                    if (rectCashe[currPos].element.Equals(elActive))
                    {
                        break;
                    }
                }
                // If the active element is not in the list, currPos becomes Count + 1 and the
                // search is skipped.
                currPos++;

                for (; currPos < rectCashe.Count; currPos++)
                {
                    IHTMLElement tmpEl = rectCashe[currPos].element;
                    IHTMLRect tmpRect = rectCashe[currPos].rect;
                    // Only rects starting at or below the active element's bottom are candidates.
                    if (tmpRect.top >= rectActive.bottom)
                    {
                        if (tmpEl.Equals(elActive)) continue;
                        if (el == null)
                        {
                            el = tmpEl;
                            // Distances go from the active element's bottom edge to the
                            // candidate's top edge.
                            minDist = Distance(
                                rectActive.left, rectActive.right,
                                tmpRect.left, tmpRect.right,
                                rectActive.bottom, tmpRect.top);
                        }
                        else
                        {
                            double dist =
                                Distance(
                                rectActive.left, rectActive.right,
                                tmpRect.left, tmpRect.right,
                                rectActive.bottom, tmpRect.top);

                            // A nearer candidate replaces the current one; otherwise the scan
                            // stops once the vertical gap alone exceeds the best distance.
                            if (dist < minDist)
                            {
                                el = tmpEl;
                                minDist = dist;
                            }
                            else if (minDist < Math.Abs(tmpRect.top - rectActive.bottom))
                            {
                                break;
                            }
                        }
                    }
                }
            }
            if (el != null)
            {
                fub.HtmlFunctions.SelectElementSoft(doc, el);
            }
        }

        private static void MoveFocusLeft(IHTMLDocument2 doc, IHTMLElement elActive, int scrollTop, int displayHeight)
        {
            IHTMLElement el = null;
            IHTMLRect rect = null;

            if (elActive == null)
            {
                for (int cnt = 0; cnt < rectCashe.Count; cnt++)
                {
                    IHTMLElement tmpEl = rectCashe[cnt].element;
                    IHTMLRect tmpRect = rectCashe[cnt].rect;
                    // Without a start, only rects inside the viewport count; on the first such row
                    // the rect with the largest right edge wins.
                    if (tmpRect.top < scrollTop)
                    {
                        continue;
                    }
                    if (scrollTop + displayHeight <= tmpRect.top)
                    {
                        break;
                    }
                    if (el == null)
                    {
                        el = tmpEl;
                        rect = tmpRect;
                    }
                    else
                    {
                        if (rect.top != tmpRect.top)
                        {
                            break;
                        }
                        if (rect.right < tmpRect.right)
                        {
                            el = tmpEl;
                            rect = tmpRect;
                        }
                    }
                }
            }
            else
            {
                IHTMLRect rectActive = getBoundingClientRect(doc, elActive, scrollTop);
                double minDist = 0;

                int currPos = 0;
                // currPos marks the first cached index at or below the scroll top, and currMinTop
                // the first index below the viewport. The fallback pass scans only that range.
                int currMinTop = rectCashe.Count;
                for (int cnt = 0; cnt < rectCashe.Count; cnt++)
                {
                    IHTMLElement tmpEl = rectCashe[cnt].element;
                    IHTMLRect tmpRect = rectCashe[cnt].rect;
                    if (tmpEl.Equals(elActive)) continue;
                    if (tmpRect.top < scrollTop)
                    {
                        continue;
                    }
                    if (currPos <= 0)
                    {
                        currPos = cnt;
                    }
                    if (scrollTop + displayHeight <= tmpRect.top)
                    {
                        currMinTop = cnt;
                        break;
                    }

                    // First pass: rects that overlap the active element vertically and lie wholly
                    // to its left. The nearest by horizontal gap wins.
                    if ((rectActive.top <= tmpRect.top && tmpRect.top <= rectActive.bottom)
                        || (rectActive.top <= tmpRect.bottom && tmpRect.bottom <= rectActive.bottom)
                        || (tmpRect.top <= rectActive.top && rectActive.top <= tmpRect.bottom)
                        || (tmpRect.top <= rectActive.bottom && rectActive.bottom <= tmpRect.bottom)
                        )
                    {
                        if (rectActive.left >= tmpRect.right)
                        {
                            if (el == null)
                            {
                                el = tmpEl;
                                rect = tmpRect;
                                minDist = rectActive.left - tmpRect.right;
                            }
                            else
                            {
                                double dist = rectActive.left - tmpRect.right;
                                if (dist < minDist)
                                {
                                    el = tmpEl;
                                    rect = tmpRect;
                                    minDist = dist;
                                }
                            }
                        }
                    }
                }
                if (el == null)
                {
                    for (int cnt = currPos; cnt < currMinTop; cnt++)
                    {
                        IHTMLElement tmpEl = rectCashe[cnt].element;
                        IHTMLRect tmpRect = rectCashe[cnt].rect;
                        // Fallback: the candidate must extend further left on both edges than the
                        // active element.
                        if (rectActive.left <= tmpRect.left) continue;
                        if (rectActive.right <= tmpRect.right) continue;
                        if (tmpEl.Equals(elActive)) continue;

                        // vdiff is the smallest of the four edge-to-edge vertical gaps between the
                        // two rects.
                        int vdiff = Math.Min(Math.Abs(rectActive.top - tmpRect.top),
                            Math.Min(Math.Abs(rectActive.bottom - tmpRect.bottom),
                            Math.Min(Math.Abs(rectActive.top - tmpRect.bottom), Math.Abs(rectActive.bottom - tmpRect.top))
                            )
                            );
                        // Candidates more than MAX_RANGE (200) pixels off vertically are skipped.
                        // Between 100 and 200, a candidate is kept only if its horizontal offset
                        // is at least twice the vertical one, which favours targets closer to
                        // horizontal.
                        if (fub.HtmlFunctions.MAX_RANGE < vdiff) continue;
                        // Example: vdiff 150 with rdiff 250 is skipped because 250 < 300; with
                        // rdiff 320 the candidate is kept.
                        if (fub.HtmlFunctions.MAX_RANGE / 2 < vdiff)
                        {
                            int rdiff = Math.Min(Math.Abs(rectActive.left - tmpRect.left),
                                Math.Min(Math.Abs(rectActive.right - tmpRect.right),
                                Math.Min(Math.Abs(rectActive.left - tmpRect.right), Math.Abs(rectActive.right - tmpRect.left))
                                ));
                            if (rdiff < vdiff * 2) continue;
                        }

                        int xpos = 0;
                        // The candidate edge nearer to the active element's left edge is used as
                        // the target x.
                        if (Math.Abs(rectActive.left - tmpRect.right) < Math.Abs(rectActive.left - tmpRect.left))
                        {
                            xpos = tmpRect.right;
                        }
                        else
                        {
                            xpos = tmpRect.left;
                        }
                        if (el == null)
                        {
                            el = tmpEl;
                            rect = tmpRect;
                            // Here Distance swaps axes: the top/bottom spans are compared, and the
                            // gap runs along x from the active left edge to xpos.
                            minDist = Distance(
                                rectActive.top, rectActive.bottom,
                                tmpRect.top, tmpRect.bottom,
                                rectActive.left, xpos);
                        }
                        else
                        {
                            double dist = Distance(
                                rectActive.top, rectActive.bottom,
                                tmpRect.top, tmpRect.bottom,
                                rectActive.left, xpos);
                            if (dist < minDist)
                            {
                                el = tmpEl;
                                rect = tmpRect;
                                minDist = dist;
                            }
                        }
                    }
                }
            }
            if (el != null)
            {
                fub.HtmlFunctions.SelectElementSoft(doc, el);
            }
        }


        private static void MoveFocusRight(IHTMLDocument2 doc, IHTMLElement elActive, int scrollTop, int displayHeight)
        {
            IHTMLElement el = null;

            if (elActive == null)
            {
                // Without a start, the first rect at or below the scroll top is taken if it lies
                // inside the viewport; otherwise focus does not move.
                for (int cnt = 0; cnt < rectCashe.Count; cnt++)
                {
                    IHTMLElement tmpEl = rectCashe[cnt].element;
                    IHTMLRect tmpRect = rectCashe[cnt].rect;
                    if (tmpRect.top >= scrollTop)
                    {
                        if (scrollTop + displayHeight <= tmpRect.top)
                        {
                            break;
                        }
                        el = tmpEl;
                        break;
                    }
                }
            }
            else
            {
                IHTMLRect rectActive = getBoundingClientRect(doc, elActive, scrollTop);
                double minDist = 0;

                int currPos = 0;
                int currMinTop = rectCashe.Count;
                for (int cnt = 0; cnt < rectCashe.Count; cnt++)
                {
                    IHTMLElement tmpEl = rectCashe[cnt].element;
                    IHTMLRect tmpRect = rectCashe[cnt].rect;
                    if (tmpEl.Equals(elActive)) continue;
                    if (tmpRect.top < scrollTop)
                    {
                        continue;
                    }
                    if (currPos <= 0)
                    {
                        currPos = cnt;
                    }

                    if (scrollTop + displayHeight <= tmpRect.top)
                    {
                        currMinTop = cnt;
                        break;
                    }
                    // Unlike the left search, the overlap test here checks only whether the
                    // candidate's top or bottom falls inside the active element's rect. A
                    // candidate that fully covers the active element's height does not count.
                    if ((rectActive.top <= tmpRect.top && tmpRect.top <= rectActive.bottom)
                        || (rectActive.top <= tmpRect.bottom && tmpRect.bottom <= rectActive.bottom)
                        )
                    {
                        // Candidates must start at or right of the active element's right edge;
                        // the smallest gap wins.
                        if (tmpRect.left >= rectActive.right)
                        {
                            if (el == null)
                            {
                                el = tmpEl;
                                minDist = tmpRect.left - rectActive.right;
                            }
                            else
                            {
                                double dist = tmpRect.left - rectActive.right;
                                if (dist < minDist)
                                {
                                    el = tmpEl;
                                    minDist = dist;
                                }
                            }
                        }
                    }
                }
                if (el == null)
                {
                    // The fallback uses the same index range, vertical limits and angle test as
                    // the left search, mirrored for the right side.
                    for (int cnt = currPos; cnt < currMinTop; cnt++)
                    {
                        IHTMLElement tmpEl = rectCashe[cnt].element;
                        IHTMLRect tmpRect = rectCashe[cnt].rect;
                        // Fallback: the candidate must extend further right on both edges than the
                        // active element.
                        if (tmpRect.right <= rectActive.right) continue;
                        if (tmpRect.left <= rectActive.left) continue;
                        if (tmpEl.Equals(elActive)) continue;

                        int vdiff = Math.Min(Math.Abs(rectActive.top - tmpRect.top),
                            Math.Min(Math.Abs(rectActive.bottom - tmpRect.bottom),
                            Math.Min(Math.Abs(rectActive.top - tmpRect.bottom), Math.Abs(rectActive.bottom - tmpRect.top))
                            )
                            );
                        if (fub.HtmlFunctions.MAX_RANGE < vdiff) continue;
                        if (fub.HtmlFunctions.MAX_RANGE / 2 < vdiff)
                        {
                            int rdiff = Math.Min(Math.Abs(rectActive.left - tmpRect.left),
                                Math.Min(Math.Abs(rectActive.right - tmpRect.right),
                                Math.Min(Math.Abs(rectActive.left - tmpRect.right), Math.Abs(rectActive.right - tmpRect.left))
                                ));
                            if (rdiff < vdiff * 2) continue;
                        }

                        int xpos = 0;
                        // xpos is the candidate edge nearer to the active element's right edge.
                        if (Math.Abs(tmpRect.right - rectActive.right) < Math.Abs(tmpRect.left - rectActive.right))
                        {
                            xpos = tmpRect.right;
                        }
                        else
                        {
                            xpos = tmpRect.left;
                        }
                        if (el == null)
                        {
                            el = tmpEl;
                            minDist = Distance(
                                rectActive.top, rectActive.bottom,
                                tmpRect.top, tmpRect.bottom,
                                rectActive.right, xpos);
                        }
                        else
                        {
                            double dist = Distance(
                                rectActive.top, rectActive.bottom,
                                tmpRect.top, tmpRect.bottom,
                                rectActive.right, xpos);
                            if (dist < minDist)
                            {
                                el = tmpEl;
                                minDist = dist;
                            }
                        }
                    }
                }
            }
            if (el != null)
            {
                fub.HtmlFunctions.SelectElementSoft(doc, el);
            }
        }

        /// <summary>
        /// Gap between two spans. x1..x2 and x3..x4 are the spans on the cross axis; y1 and y2 are
        /// the facing edges. If the spans overlap, only |y2 - y1| counts. Otherwise the shortest
        /// corner-to-corner distance is used: spans 0..10 and 20..30 with y 0 and 40 give sqrt(10²
        /// + 40²) ≈ 41.2.
        /// </summary>
        private static double Distance(int x1, int x2, int x3, int x4, int y1, int y2)
        {
            // The four tests detect any overlap of the spans x1..x2 and x3..x4, including one span
            // containing the other.
            if ((x1 <= x3 && x3 <= x2) || (x1 <= x4 && x4 <= x2) || (x3 <= x1 && x1 <= x4) || (x3 <= x2 && x2 <= x4))
            {
                return Math.Abs(y2 - y1);
            }
            else
            {
                double[] dists = new double[4];
                dists[0] = Distance(x1, y1, x3, y2);
                dists[1] = Distance(x1, y1, x4, y2);
                dists[2] = Distance(x2, y1, x3, y2);
                dists[3] = Distance(x2, y1, x4, y2);
                Array.Sort(dists);
                return dists[0];
            }
        }

        /// <summary>
        /// Plain Euclidean distance between (x1, y1) and (x2, y2).
        /// </summary>
        private static double Distance(int x1, int y1, int x2, int y2)
        {
            double dx = x1 - x2;
            double dy = y1 - y2;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Pixel limit on vertical offset in the left/right fallback searches; half of it is the
        /// point where the angle test starts.
        /// </summary>
        private const int MAX_RANGE = 200;

        /// <summary>
        /// Directions accepted by MoveFocus; each one maps to one of the four MoveFocus helpers.
        /// </summary>
        public enum FocusMovePositions
        {
            Up,
            Down,
            Left,
            Right
        }

        /// <summary>
        /// Callback type for ExecFunctionAllFrame, called once for each document in the frame tree.
        /// </summary>
        public delegate void documentFunc(IHTMLDocument2 doc);
    }
}
