/*
 * Hosts a stack of PanelButton pages as full-width buttons drawn one below another at the top of
 * the control, with the selected page shown in the area beneath them. _pageSelected holds the
 * current index. The collection's Inserting/Inserted/Removing/Removed events, the selection
 * properties, mouse clicks, mnemonics and drag and drop all change it, hiding the old page and
 * showing the new one. Layout is lazy: changes set _recalculate and invalidate, and OnPaint
 * rebuilds the per-tab rectangles in _tabRects before drawing. Hit testing then reuses those
 * rectangles. A right-click menu, rebuilt on each use, lets the user add, overwrite, rename, lock,
 * delete, show or hide panels and switch floating mode.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;

namespace fub
{
    /// <summary>
    /// PanelButtonの入ったスプリッタ
    /// </summary>
	public class ExplorerBar : UserControl
	{
		/// <summary>
		/// Only used to enable the Add menu item, which stays enabled while the page count is at
		/// most this value.
		/// </summary>
		const int MAX_PANELS = 10;
		#region Enum
		/// <summary>
		/// Names the slots of the _position tables; each value is a pixel offset, so the enum order
		/// must match the order of the numbers in both arrays.
		/// </summary>
		protected enum PositionIndex { BorderTop, BorderLeft, BorderBottom, BorderRight,
			ImageGapTop, ImageGapLeft, ImageGapBottom, ImageGapRight, TextOffset,
			TextGapLeft, TextGapRight, TabsBottomGap, ButtonOffset };
		#endregion
		#region Member Variable

		/// <summary>
		/// Offsets used with visual styles: a 5 pixel gap above the image, 3 below and a text
		/// offset of 2, with no borders. With the 18 pixel image height and a font no taller, tabs
		/// are 5 + 18 + 3 = 26 pixels high.
		/// </summary>
		private static int[] _position_theme = new int[] { 0, 0, 0, 0, 5, 0, 3, 0, 2, 0, 0, 0, 0 };
		/// <summary>
		/// Offsets for classic drawing: one pixel side borders and a 2 pixel gap above the image
		/// with none below, giving 2 + 18 = 20 pixel tabs for a font no taller than the image.
		/// </summary>
		private static int[] _position_nontheme = new int[] { 0, 1, 0, 1, 2, 4, 0, 1, 2, 1, 4, 2, 2 };

		/// <summary>
		/// Rectangle stored for hidden tabs: it lies off the control and has zero size, so Contains
		/// never matches it and hidden tabs cannot be clicked or dropped on.
		/// </summary>
		private readonly Rectangle _nullPosition = new Rectangle(-999,-999,0,0);

		/// <summary>
		/// Static, so every ExplorerBar shares the table picked by the most recently constructed
		/// instance; it must be set before Recalculate runs.
		/// </summary>
		private static int[] _position;

		private int _textHeight;
		private int _imageHeight;
		/// <summary>
		/// Extra space split above and below the image when the font is taller than the image, so
		/// tabs grow to fit the text.
		/// </summary>
		private int _imageGapTopExtra;
		private int _imageGapBottomExtra;

		private Rectangle _pageRect;
		/// <summary>
		/// Area below the tab stack where the selected page is placed; Recalculate sizes every page
		/// to it.
		/// </summary>
		private Rectangle _pageAreaRect;
		/// <summary>
		/// Area holding the stacked tabs; OnPaint clips drawing to it and MakePageVisible compares
		/// against its right edge.
		/// </summary>
		private Rectangle _tabsAreaRect;

		/// <summary>
		/// Index of the selected page in _PanelButtons, or -1 when none; the collection event
		/// handlers shift it so it keeps pointing at the same page.
		/// </summary>
		private int _pageSelected;

		/// <summary>
		/// Set by OnRemovingPage when the page being removed is the selected one, and consumed by
		/// OnRemovedPage to decide whether SelectionChanged fires.
		/// </summary>
		private bool _changed;

		/// <summary>
		/// Dirty flag for layout; OnPaint calls Recalculate when it is set, so setters only need to
		/// set it and invalidate.
		/// </summary>
		private bool _recalculate;
		/// <summary>
		/// These two record whether the back color and font follow the system; only then do
		/// OnSystemColorsChanged and OnPreferenceChanged replace them.
		/// </summary>
		private bool _defaultColor;
		private bool _defaultFont;

		private Color _hotTextColor;
		private Color _textColor;
		private Color _textInactiveColor;
		private Color _backLight;
		private Color _backLightLight;
		private Color _backDark;
		private Color _backDarkDark;

		/// <summary>
		/// One rectangle per page at the same index, used for drawing and hit testing;
		/// OnInsertedPage and OnRemovedPage keep its count equal to the page count, and Recalculate
		/// fills in the values.
		/// </summary>
		private ArrayList _tabRects;
		private System.Windows.Forms.ContextMenu cmnExplorerBar;
		private System.Windows.Forms.MenuItem cmnPanelUpdate;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem cmnPanelRename;
		private System.Windows.Forms.MenuItem cmnPanelDelete;
		private System.Windows.Forms.MenuItem cmnPanelAdd;
		private fub.Collections.PanelButtonCollection _PanelButtons;
		private System.Windows.Forms.MenuItem cmnPanelLock;
		private System.Windows.Forms.MenuItem menuItem2;
		private MenuItem cmnPanelVisible;
		private MenuItem cmnPanelVisibleItem;
		private MenuItem menuItem3;
		private MenuItem cmnFloatingMode;
		#endregion

		#region Event
		/// <summary>
		/// Raised after the selection moves through the index setter, a click, a page property
		/// change, an insert that takes the selection, or removal of the selected page.
		/// </summary>
		public event EventHandler SelectionChanged;
		public event EventHandler PanelAdd;
		public event EventHandler PanelUpdate;

        public event EventHandler FloatingModeChanged;
        #endregion
        public ExplorerBar()
		{
			// Double buffered owner drawing; every tab is painted in OnPaint.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitializeComponent();

			_tabRects			= new ArrayList();	
			_PanelButtons		= new fub.Collections.PanelButtonCollection();
			_PanelButtons.Inserting	+= new fub.Collections.CollectionChange(OnInsertingPage);
			_PanelButtons.Inserted	+= new fub.Collections.CollectionChange(OnInsertedPage);
			_PanelButtons.Removing	+= new fub.Collections.CollectionChange(OnRemovingPage);
			_PanelButtons.Removed	+= new fub.Collections.CollectionChange(OnRemovedPage);
			_pageSelected			= -1;

			_defaultFont			= true;
			_defaultColor			= true;

			_textColor				= DefaultForeColor;
			// The inactive color is derived once here at half opacity from the initial text color;
			// later changes to TextColor or ForeColor do not update it.
			_textInactiveColor		= System.Drawing.Color.FromArgb(128, _textColor);
			_hotTextColor			= SystemColors.ActiveCaption;

			// Fixed image height; DefineFont compares the font height against it, so it must be
			// set before DefineFont runs.
			_imageHeight			= 18;

			// Listen for user preference changes to refresh fonts
			SystemEvents.UserPreferenceChanged	+= new UserPreferenceChangedEventHandler(OnPreferenceChanged);

			// Font and color are defined before Recalculate because tab height depends on the
			// image gaps that DefineFont computes.
			DefineFont( SystemInformation.MenuFont );
			DefineBackColor( SystemColors.Control );

			// The position table must be chosen before Recalculate, which indexes it.
			if (callaLio.VisualStyleAPI.EnableTheme)
			{
				_position = _position_theme;
			}
			else
			{
				_position = _position_nontheme;
			}

			// With no pages yet, Recalculate reserves room for one tab height.
			Recalculate();
		}

		#region Property
		/// <summary>
		/// Adding or removing pages through this collection drives the
		/// Inserting/Inserted/Removing/Removed handlers below, which keep selection, child controls
		/// and _tabRects in step.
		/// </summary>
		public virtual fub.Collections.PanelButtonCollection PanelButtons
		{
			get { return _PanelButtons; }
		}

		public override Font Font
		{
			get { return base.Font; }
			set
			{
				// Null and the current font are ignored.
				if ((value != null) && (value != base.Font))
				{
					// Remember we are using our own font
					_defaultFont = (value == SystemInformation.MenuFont);

					DefineFont(value);

					_recalculate = true;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Shares its backing field with TextColor, so setting either changes both.
		/// </summary>
		public override Color ForeColor
		{
			get { return _textColor; }
			set
			{
				if (_textColor != value)
				{
					_textColor = value;

					_recalculate = true;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Stores the color through DefineBackColor, which also derives the shades used for classic
		/// tab borders.
		/// </summary>
		public override Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				if (BackColor != value)
				{
					// Remember we are using our own color
                    _defaultColor = (value == SystemColors.Control);

					DefineBackColor(value);

					_recalculate = true;
					Invalidate();
				}
			}
		}

		public virtual Color HotTextColor
		{
			get { return _hotTextColor; }
			set
			{
				if (_hotTextColor != value)
				{
					_hotTextColor = value;

					_recalculate = true;
					Invalidate();
				}
			}
		}


		public virtual Color TextColor
		{
			get { return _textColor; }
			set
			{
				if (_textColor != value)
				{
					_textColor = value;

					_recalculate = true;
					Invalidate();
				}
			}
		}

		public virtual Color TextInactiveColor
		{
			get { return _textInactiveColor; }
			set
			{
				if (_textInactiveColor != value)
				{
					_textInactiveColor = value;

					_recalculate = true;
					Invalidate();
				}
			}
		}

		[
		Browsable(false),
		DefaultValue(-1)
		]
		public virtual int SelectedIndex
		{
			// Out of range values and the current index are ignored silently. Otherwise the old
			// page is deselected and hidden, the new one selected and shown, and SelectionChanged
			// is raised.
			set
			{
				if ((value >= 0) && (value < _PanelButtons.Count) && (_pageSelected != value))
				{
					if ((_pageSelected >= 0) && (_pageSelected < _PanelButtons.Count))
						DeselectPage(_PanelButtons[_pageSelected]);

					_pageSelected = value;

					if ((_pageSelected >= 0) && (_pageSelected < _PanelButtons.Count))
						SelectPage(_PanelButtons[_pageSelected]);

					OnSelectionChanged(EventArgs.Empty);

					Invalidate();
				}
			}
			get
			{
				return _pageSelected;
			}
		}

		[
        DefaultValue(null),
		Browsable(false)
		]
		public virtual PanelButton SelectedTab
		{
			// Ignores null and pages not in the collection; otherwise routes through
			// SelectedIndex.
			set
			{
				if (value != null)
				{
					int index = _PanelButtons.IndexOf(value);
					if (index != -1)
						SelectedIndex = index;
				}
			}
			// Returns null when nothing is selected or the stored index is out of range.
			get
			{
				if ((_pageSelected >= 0) && (_pageSelected < _PanelButtons.Count))
					return _PanelButtons[_pageSelected];
				else	
					return null;
			}
		}
        #endregion

        #region Method

        /// <summary>
        /// Walks backwards, wrapping from the first page to the last, and selects the first page
        /// that is not hidden. Example: with three pages, the first selected and the third hidden,
        /// it tries index 2, skips it, then selects index 1. The loop runs Count times, so if no
        /// other page is visible it lands back on the current one and the setter ignores it.
        /// </summary>
        public void LeftTab()
        {
            int index = SelectedIndex;
            for(int i=0; i<PanelButtons.Count; i++)
            {
                if (0 == index)
                {
                    index = PanelButtons.Count - 1;
                }
                else {
                    index--;
                }

                if (PanelButtons[index].Hidden == false)
                {
                    SelectedIndex = index;
                    return;
                }
            }
        }

        /// <summary>
        /// Mirror of LeftTab, moving forward and wrapping from the last page to the first.
        /// </summary>
        public void RightTab()
        {
            int index = SelectedIndex;
            for (int i = 0; i < PanelButtons.Count; i++)
            {
                if (PanelButtons.Count - 1 <= index)
                {
                    index = 0;
                }
                else {
                    index++;
                }

                if (PanelButtons[index].Hidden == false)
                {
                    SelectedIndex = index;
                    return;
                }
            }
        }

        public virtual void MakePageVisible(PanelButton page)
		{
			MakePageVisible( _PanelButtons.IndexOf(page) );
		}

		/// <summary>
		/// Acts only when the tab's right edge reaches the tab area's right edge; then it marks the
		/// layout dirty and repaints.
		/// </summary>
		public virtual void MakePageVisible(int index)
		{
			if ((index >= 0) && (index < _PanelButtons.Count))
			{
				// Is the tab completely visible?
				int tabBarRight = _tabsAreaRect.Right;

				Rectangle pageRect = (Rectangle)_tabRects[index];
				if (pageRect.Right >= tabBarRight)
				{
					// We need to scroll until target tab is the last
					// visible fully

					// Start at the required index
					int start = index;

					// Keep going back whilst we have space remaining
					int spaceLeft = tabBarRight - pageRect.Width - _tabsAreaRect.Left;

					while (start > 0)
					{
						Rectangle tabRect = (Rectangle)_tabRects[start-1];
						if (tabRect.Width > spaceLeft)
							break;
						else
						{
							start--;
							spaceLeft -= tabRect.Width;
						}
					}
				
					_recalculate = true;
					Invalidate();
				}
			}
		}
		#endregion

        #region Mnemonic Handling

        /// <summary>
        /// Searches for a page whose title has the pressed key as its '&amp;' mnemonic, starting
        /// just after the selected page and wrapping, so repeated presses of a shared key cycle
        /// through the matching pages. With no selection the search starts at 0. Returns true only
        /// when a page was selected, leaving the key to other controls otherwise.
        /// </summary>
        protected override bool ProcessMnemonic(char key)
		{
			bool ret = false;
			int tabCount = _PanelButtons.Count;
			int startPos = SelectedIndex + 1;
			for (int i=0; i<tabCount; i++, startPos++)
			{
				if (startPos >= tabCount)
					startPos = 0;

				PanelButton page = _PanelButtons[startPos];
				if (IsMnemonic(key, page.Title))
				{
					SelectedTab = page;
					ret = true;
					break;
				}
			}

			return ret;
		}

		#endregion

		#region Layout Spec

		/// <summary>
		/// Both resize notifications only mark the layout dirty; the rectangles are rebuilt at the
		/// next paint.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			_recalculate = true;
			Invalidate();

			base.OnResize(e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			_recalculate = true;
			Invalidate();

			base.OnSizeChanged(e);
		}
		#endregion

		#region Event FIRING
		private void OnSelectionChanged(EventArgs e)
		{
			if (SelectionChanged != null)	
				SelectionChanged(this, e);
		}

		#endregion

        /// <summary>
        /// Stores the font and splits any excess of the font height over the image height into gaps
        /// above and below the image, with the odd pixel going below. Example: a 23 pixel font
        /// against the 18 pixel image gives extra 5, top 2 and bottom 3.
        /// </summary>
        private void DefineFont(Font newFont)
		{
			// Store new font
			base.Font = newFont;

			// Find height of font
			_textHeight = newFont.Height;

			// Calculate gap needed around image
			if (_imageHeight < _textHeight)
			{
				// Find how much gap need to be above/below image
				int extra = _textHeight - _imageHeight;

				_imageGapTopExtra = extra / 2;
				_imageGapBottomExtra = extra - _imageGapTopExtra;
			}
			else
			{
				// No extra gap needed
				_imageGapTopExtra	= 0;
				_imageGapBottomExtra= 0;
			}
		}

		/// <summary>
		/// Derives the lighter and darker shades that DrawMultiBoxBorder uses for tab fills and
		/// outlines.
		/// </summary>
		private void DefineBackColor(Color newColor)
		{
			// Store new color
			base.BackColor = newColor;

			// Define pens that can draw darker and lighter borders
			_backLight			= ControlPaint.Light(newColor);
			_backLightLight		= ControlPaint.LightLight(newColor);
			_backDark			= ControlPaint.Light(newColor);
			_backDarkDark		= ControlPaint.Dark(newColor);
		}

		/// <summary>
		/// Rebuilds the layout in steps: the tab height from the position table and image gaps, a
		/// tab stack tall enough for every visible tab, the page area beneath it, and one rectangle
		/// per page in _tabRects. It clears the dirty flag first and must run only after _tabRects
		/// has an entry for each page.
		/// </summary>
		private void Recalculate()
		{
			_recalculate = false;

			// Example: themed, with a font no taller than the image, 5 + 0 + 18 + 0 + 3 + 0 = 26
			// pixels.
			int tabHeight = _position[(int)PositionIndex.ImageGapTop] +
							_imageGapTopExtra + _imageHeight + _imageGapBottomExtra +
							_position[(int)PositionIndex.ImageGapBottom] +
							_position[(int)PositionIndex.BorderBottom];

			// Calculate top starting area for tab display
			int topHeight = 0;
			// Classic drawing adds 2 pixels to the stack height.
			if (!callaLio.VisualStyleAPI.EnableTheme)
			{
				topHeight = 2;
			}
			
			// Only visible tabs take space. Example: themed, three pages with one hidden gives 2 ×
			// 26 = 52 pixels, and the page area starts at y = 52.
			if (PanelButtons.Count > 0) 
			{
				for (int i=0; i<PanelButtons.Count; i++)
				{
					if (!PanelButtons[i].Hidden)
						topHeight += tabHeight;
				}
			}
			else
			{
				// With no pages, room for one tab is still reserved.
				topHeight += tabHeight;
			}

			// Create the page area rectangle
			_pageAreaRect = new Rectangle(0, topHeight, Width, Height - topHeight);

			// Create the tab area rectangle
			_tabsAreaRect = new Rectangle(0, 0, Width, topHeight);

			// Inflate the pages display rectangle
			_pageRect = _pageAreaRect;

			// Ensure all contained tabPages are the correct size
			if (PanelButtons.Count > 0)
			{
				// Every page gets the same bounds; only the selected one is shown, the rest stay
				// hidden.
				Point location = new Point(_pageRect.Left, _pageRect.Top);
				Size size = new Size(_pageRect.Width, _pageRect.Height);

				foreach(PanelButton page in PanelButtons)
				{
					page.Size		= size;
					page.Location	= location;
				}

				// The left most tab always starts at zero
				Rectangle rect = new Rectangle(0, _position[(int)PositionIndex.BorderTop] * 2,
					_position[(int)PositionIndex.BorderLeft] + _position[(int)PositionIndex.BorderRight],
					tabHeight);

				// Expand tab to cover the entire width of the window					
				rect.Width = ClientSize.Width - 2;

				// Position all the other tabs
				int count = 0;
				// Visible tabs are stacked with no gaps in collection order, each the client width
				// minus 2, and count advances only for visible tabs. Example: pages A, hidden B
				// and C with 26 pixel tabs put A at y = 0 and C at y = 26, while B gets the
				// off-screen rectangle.
				for (int i=0; i<PanelButtons.Count; i++)
				{
					if (PanelButtons[i].Hidden)
						_tabRects[i] = _nullPosition;
					else
						_tabRects[i] = new Rectangle(0, rect.Top + rect.Height * count++, rect.Width, rect.Height);
				}
			}
		}
		#region Paint
		protected override void OnPaint(PaintEventArgs e)
		{
			// Nothing is drawn before the window handle exists, since the themed calls below use
			// Handle.
			if (!IsHandleCreated) return;

			// Do we need to recalculate the internal layout before painting?
			if (_recalculate)
				Recalculate();

			// Draw the toolbars background
			if (callaLio.VisualStyleAPI.EnableTheme)
			{
				// The themed background is painted over the clip rectangle before clipping narrows
				// drawing to the tab stack.
				callaLio.VisualStyleAPI.DrawRebarBackground(Handle, e.Graphics, e.ClipRectangle, 0);
			}

			// Set clip rect to cover drawable area
			e.Graphics.Clip = new Region( _tabsAreaRect );
    
			// Tabs are drawn in collection order with no hover highlight; DrawTab skips hidden
			// pages.
			for(int i=0; i<_PanelButtons.Count; i++)
			{
				DrawTab(_PanelButtons[i], e.Graphics, false);
			}
		}

		#region DrawTab
		/// <summary>
		/// Looks up the tab's rectangle by the page's collection index and paints the button
		/// through visual styles (pressed when selected) or with DrawMultiBoxBorder. It then draws
		/// the title between the left and right borders.
		/// </summary>
		private void DrawTab(PanelButton page, Graphics g, bool highlightText)
		{
            if (!page.Hidden)
            {
                // Tab is not hidden from view
                // Find the display rectangle for current tab
                Rectangle rectTab = (Rectangle)_tabRects[_PanelButtons.IndexOf(page)];

                callaLio.VisualStyleAPI.ThemeButtonState state;
                if (callaLio.VisualStyleAPI.EnableTheme)
                {
                    // Create and paint using visual styles
                    if (page.Selected)
                        state = callaLio.VisualStyleAPI.ThemeButtonState.PBS_PRESSED;
                    else
                        state = callaLio.VisualStyleAPI.ThemeButtonState.PBS_NORMAL;

                    callaLio.VisualStyleAPI.DrawButtonBackground(Handle, g, rectTab, state);
                }
                else
                {
                    // Create and paint using custom code
                    DrawTabBorder(ref rectTab, page, g, highlightText);
                }

                // Calculate size of visible display area for the tab
                int xMin = rectTab.Left + _position[(int)PositionIndex.BorderLeft];
                int xMax = rectTab.Right - _position[(int)PositionIndex.BorderRight];

                DrawTabText(rectTab, page, g, highlightText, xMax, xMin);
            }
        }

		/// <summary>
		/// Draws the title centered on one line, trimmed with an ellipsis when too wide, in bold
		/// for the selected page. With visual styles the text color is always the normal text
		/// color; otherwise highlighted tabs use the hot color and unselected ones the inactive
		/// color. Nothing is drawn when the borders leave no width.
		/// </summary>
		private void DrawTabText(Rectangle rectTab, PanelButton page, Graphics g, bool highlightText, int xMax, int xDraw)
		{
			if (xDraw < xMax)
			{
				// Do we need to draw in bold, i.e. current tab
				Font font = base.Font;

				if (page.Selected)
					font = new Font(base.Font, FontStyle.Bold);

				Color textColor;

				if (callaLio.VisualStyleAPI.EnableTheme)
				{
					textColor = _textColor;
				}
				else if (highlightText)
				{					
					textColor = _hotTextColor;
				}
				else
				{
					if (page.Selected)
						textColor = _textColor;
					else
						textColor = _textInactiveColor;
				}
					
				SolidBrush textBrush = new SolidBrush(textColor);

				// Center text
				StringFormat stringFormat = new StringFormat();
				stringFormat.FormatFlags	= StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
				stringFormat.Trimming		= StringTrimming.EllipsisCharacter;

				stringFormat.Alignment		= StringAlignment.Center;

                // Set '&' as the mnemonic, so that FIT renders underline
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

                // Calculate image and text position
                int yText = rectTab.Top + _position[(int)PositionIndex.ImageGapTop];
				// Vertical text band: it starts at the tab top plus the top image gap and text
				// offset, and ends at the bottom minus the bottom image gap and bottom border.
				// Example, a themed 26 pixel tab at y = 0: text from 7 to 23, 16 pixels high.
				int yHeight = rectTab.Bottom - _position[(int)PositionIndex.ImageGapBottom] -
					_position[(int)PositionIndex.BorderBottom];

				yText += _position[(int)PositionIndex.TextOffset];
    
				Rectangle rectText = new Rectangle(xDraw, yText, xMax - xDraw, yHeight - yText);

				g.DrawString(page.Title, font, textBrush, rectText, stringFormat);

				textBrush.Dispose();
			}
		}

		private void DrawTabBorder(ref Rectangle rectTab, PanelButton page, Graphics g, bool highlightText)
		{
			DrawMultiBoxBorder(page, g, rectTab, highlightText);
		}

		#endregion

		#region DrawBorder

        /// <summary>
        /// Classic tab look: highlighted tabs get white overlaid with the highlight color at alpha
        /// 64 and a highlight outline. The selected tab uses the control color with the darkest
        /// shade as outline, and the others are filled with the _backDark shade.
        /// </summary>
        private void DrawMultiBoxBorder(PanelButton page, Graphics g, Rectangle rectPage, bool highlightText)
        {
            if (highlightText)
            {
                using (SolidBrush brush = new SolidBrush(System.Drawing.Color.White))
                {
                    g.FillRectangle(brush, rectPage);
                }
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight)))
                {
                    g.FillRectangle(brush, rectPage);
                }
                using (Pen pen = new Pen(SystemColors.Highlight))
                {
                    g.DrawRectangle(pen, rectPage);
                }
            }
            else if (page.Selected)
            {
                using (SolidBrush brush = new SolidBrush(SystemColors.Control))
                {
                    g.FillRectangle(brush, rectPage);
                }
                using (Pen pen = new Pen(_backDarkDark))
                {
                    g.DrawRectangle(pen, rectPage);
                }
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(_backDark))
                {
                    g.FillRectangle(brush, rectPage);
                }
                using (Pen pen = new Pen(_backDarkDark))
                {
                    g.DrawRectangle(pen, rectPage);
                }
            }
        }

		#endregion

		#endregion

		#region Collection Events
		/// <summary>
		/// Runs before the insert: if the new page lands at or before the selected one, the index
		/// moves up so it still names the same page. Example: selected 2, insert at 1, selection
		/// becomes 3.
		/// </summary>
		private void OnInsertingPage(int index, object value)
		{
			// Adjust current selection index because of collection addition
			if (_pageSelected != -1)
			{
				if (_pageSelected >= index)
					_pageSelected++;
			}
		}
		
		/// <summary>
		/// Runs after the insert: subscribes to the page's property changes and adds it as a hidden
		/// child control. The page becomes the selection when nothing was selected or it already
		/// reports itself selected.
		/// </summary>
		private void OnInsertedPage(int index, object value)
		{
			bool fireSelection = false;

			// Get access to newly inserted page
			PanelButton page = value as PanelButton;

			// Hook into events of the new page
            page.PropertyChanged +=new PanelButton.PropChangeHandler(OnPagePropertyChanged);

			AddPanelButton( page );

			// This could be the first page added to control?
			if ((_pageSelected == -1) || page.Selected)
			{
				// Remove highlighting from current tab
				if (_pageSelected != -1)
					DeselectPage(_PanelButtons[_pageSelected]);

				// Save as new selection
				_pageSelected = _PanelButtons.IndexOf(page);

				// Make the page selected
				fireSelection = true;
			}

			// Add another rectangle to track tabs size
			_tabRects.Add(new Rectangle());

            // Layout is recalculated before showing the page so it gets its size and position from
            // the current page area; _tabRects already holds the new entry at this point.
            if (fireSelection)
            {
                Recalculate();

                SelectPage(page);

                OnSelectionChanged(EventArgs.Empty);
            }

            _recalculate = true;
			Invalidate();
        }

		/// <summary>
		/// Runs before removal: unsubscribes, removes the child control, and flags whether the
		/// selected page is the one going, deselecting and hiding it.
		/// </summary>
		private void OnRemovingPage(int index, object value)
		{
			// Get access to item being removed
			PanelButton page = value as PanelButton;
			page.PropertyChanged-=new PanelButton.PropChangeHandler(OnPagePropertyChanged);

			RemovePanelButton( page );

			_changed = false;
			if (_pageSelected == index)
			{
				_changed = true;
				DeselectPage(page);
			}
		}
		
		/// <summary>
		/// Runs after removal: when the removed index was at or before the selection, the index
		/// moves down and that page is selected and shown. It falls back to 0 if the first page was
		/// removed while pages remain. Example: selected 3, remove 1, selection becomes 2 on the
		/// same page. SelectionChanged fires only when the selected page itself was removed.
		/// </summary>
		private void OnRemovedPage(int index, object value)
		{
			if (_pageSelected >= index)
			{
				_pageSelected--;

				if (_pageSelected == -1)
				{
					if (_PanelButtons.Count > 0)
						_pageSelected = 0;
				}

				// Move to the new index value
				if (_pageSelected != -1)
					SelectPage(_PanelButtons[_pageSelected]);
			}

			// Did removal mean the selected tab index changed?
			if (_changed)
			{
				_changed = false;
				// Fire the selection changed event
				OnSelectionChanged(EventArgs.Empty);
			}

			// Only the count matters here; Recalculate rewrites every entry before the next paint.
			_tabRects.RemoveAt(0);

			_recalculate = true;

			Invalidate();
		}
		#endregion

		#region Page Events
		/// <summary>
		/// Pages start hidden; SelectPage shows the one that becomes selected.
		/// </summary>
		private void AddPanelButton(PanelButton page)
		{
			// By default make them invisible
			page.Hide();

			// Add to our collection of controls
			Controls.Add(page);
		}

		private void RemovePanelButton(PanelButton page)
		{
			ControlHelper.Remove(Controls, page);
		}
		#endregion

		#region Win Events
		/// <summary>
		/// Title and hidden changes only need a relayout. A page that turns itself selected takes
		/// over the selection through MovePageSelection; a page turning itself unselected is
		/// ignored.
		/// </summary>
		private void OnPagePropertyChanged(PanelButton page, PanelButton.Property prop)
		{
			switch(prop)
			{
				case PanelButton.Property.Title:
					// Title associated with tab has changed
                    _recalculate = true;
                    Invalidate();
					break;
				case PanelButton.Property.Selected:
					// Is this a request for making visible?
					if (page.Selected)
					{
						MovePageSelection( page );

						MakePageVisible( page );
					}
					break;
				case PanelButton.Property.Hidden:
					// Page changed its hidden status
                    _recalculate = true;
                    Invalidate();
					break;
			}
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Selection state and visibility go together: only the selected page is shown.
		/// </summary>
		private void DeselectPage(PanelButton page)
		{
			page.Selected = false;
			page.Hide();
		}

		private void SelectPage(PanelButton page)
		{
			page.Selected = true;
			page.Show();
		}
		#endregion

        /// <summary>
        /// Moves the selection to the given page unless it already holds it. A page not in the
        /// collection gives -1, which deselects the current page and leaves nothing selected.
        /// </summary>
        private void MovePageSelection(PanelButton page)
		{
			int index = _PanelButtons.IndexOf(page);
			if (index != _pageSelected)
			{
				// Remove highlighting from current tab
				if (_pageSelected >= 0)
					DeselectPage(_PanelButtons[_pageSelected]);

				// Save as new selection
				_pageSelected = index;

				// Make the page selected
				if (_pageSelected >= 0)
					SelectPage(_PanelButtons[_pageSelected]);

				OnSelectionChanged(EventArgs.Empty);
				Invalidate();
			}
        }

        /// <summary>
        /// Raised with the double-clicked page as sender.
        /// </summary>
        internal event MouseEventHandler TabLeftDoubleClick;

        /// <summary>
        /// Left presses go to InternalMouseDown. A right press on a tab rebuilds the context menu
        /// for that tab and shows it at the pointer; presses outside every tab show no menu.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
                InternalMouseDown(e);
			}
            else if (e.Button == MouseButtons.Right)
            {
                Point pt = new Point(e.X, e.Y);
                for(int i=0; i<_PanelButtons.Count;i++)
                {
                    if (((Rectangle)_tabRects[i]).Contains(pt))
                    {
                        // The menu is cleared and refilled on each use, which also drops the
                        // designer's placeholder item. The visibility submenu gets one item per
                        // page, in collection order and checked when visible, so an item's Index
                        // equals its page's index.
                        this.cmnExplorerBar.MenuItems.Clear();
                        this.cmnPanelVisible.MenuItems.Clear();

                        this.cmnExplorerBar.MenuItems.AddRange(
                            new System.Windows.Forms.MenuItem[] {
							this.cmnPanelAdd,
							this.cmnPanelUpdate,
							this.menuItem1,
							this.cmnPanelRename,
                            this.cmnPanelLock,
                            this.menuItem2,
							this.cmnPanelDelete,
                            this.cmnPanelVisible,
                            this.menuItem3,
                            this.cmnFloatingMode});

                        for(int j=0; j<_PanelButtons.Count;j++)
                        {
                            MenuItem item = new MenuItem(_PanelButtons[j].Title, new EventHandler(cmnPanelVisibleItem_Click));
                            item.Checked = !_PanelButtons[j].Hidden;
                            this.cmnPanelVisible.MenuItems.Add(item);
                        }

                        // Overwrite, lock and delete are enabled only for pages whose ID is null.
                        cmnPanelLock.Enabled = cmnPanelUpdate.Enabled = cmnPanelDelete.Enabled = (null == PanelButtons[i].ID);
                        cmnPanelAdd.Enabled = (_PanelButtons.Count <= MAX_PANELS);
                        cmnPanelLock.Checked = PanelButtons[i].Locked;
                        cmnFloatingMode.Checked = Config.Instance.SidebarOption.FloatingMode;
                        // Menu handlers act on this index, not on the selected page.
                        ContextIndex = i;
                        cmnExplorerBar.Show(this, pt);
                        break;
                    }
                }
            }

			base.OnMouseDown (e);
		}

        /// <summary>
        /// A single click selects the tab under the pointer; a double click raises
        /// TabLeftDoubleClick with the page as sender. Windows reports the first press of a double
        /// click with Clicks = 1, so the tab is already selected when the double-click event fires.
        /// </summary>
        private void InternalMouseDown(MouseEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            for (int i = 0; i < _PanelButtons.Count; i++)
            {
                if (((Rectangle)_tabRects[i]).Contains(pt))
                {
                    if (MouseButtons.Left != e.Button) break;
                    if (1 == e.Clicks)
                    {
                        MovePageSelection(_PanelButtons[i]);
                        MakePageVisible(_PanelButtons[i]);
                        break;
                    }

                    if (2 == e.Clicks)
                    {
                        if (TabLeftDoubleClick != null)
                        {
                            TabLeftDoubleClick(_PanelButtons[i], e);
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Starts dragging the selected page when the left button is held over a different tab or
        /// outside every tab; DoDragDrop does not return until the drag ends.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
		{
			if ((e.Button == MouseButtons.Left)
				&& (_pageSelected != GetIndexByPoint(new Point(e.X, e.Y)) ) )
			{
				DoDragDrop(SelectedTab, DragDropEffects.All);
			}
			base.OnMouseMove (e);
		}

		/// <summary>
		/// Accepts only PanelButton data, as a move.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver (e);
			if (e.Data.GetDataPresent(typeof(PanelButton)))
			{
				e.Effect = DragDropEffects.Move;
			}
		}

		/// <summary>
		/// Moves the selected page to the tab under the pointer by removing it and inserting it at
		/// that tab's index, which is computed before removal. Example: pages A, B, C with A
		/// selected, dropped on C, gives B, C, A.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(PanelButton)))
			{
				Point screen = new Point(e.X, e.Y);
				Point client = PointToClient(screen);

				int index = GetIndexByPoint(client);
				if (0 <= index)
				{
					// Removal hands the selection to a neighbour; setting Selected afterwards
					// returns it to the moved page through OnPagePropertyChanged if the page
					// raises that change.
					PanelButton pb = SelectedTab;
					PanelButtons.RemoveAt(_pageSelected);
					PanelButtons.Insert(index, pb);
					pb.Selected = true;
				}
			}
		}

		#region Windows Events

		/// <summary>
		/// Reapplies the current system menu font only while the control uses the default font.
		/// </summary>
		private void OnPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
            // Only interested when the menu font changes
			if (_defaultFont)
			{
				DefineFont( SystemInformation.MenuFont );
				_recalculate = true;
				Invalidate();
			}
		}
		#endregion
		#region Component Designer generated code
		private void InitializeComponent() {
            this.cmnExplorerBar = new System.Windows.Forms.ContextMenu();
            this.cmnPanelAdd = new System.Windows.Forms.MenuItem();
            this.cmnPanelUpdate = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.cmnPanelRename = new System.Windows.Forms.MenuItem();
            this.cmnPanelLock = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.cmnPanelDelete = new System.Windows.Forms.MenuItem();
            this.cmnPanelVisible = new System.Windows.Forms.MenuItem();
            this.cmnPanelVisibleItem = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.cmnFloatingMode = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // cmnExplorerBar
            // 
            this.cmnExplorerBar.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.cmnPanelAdd,
            this.cmnPanelUpdate,
            this.menuItem1,
            this.cmnPanelRename,
            this.cmnPanelLock,
            this.menuItem2,
            this.cmnPanelDelete,
            this.cmnPanelVisible,
            this.menuItem3,
            this.cmnFloatingMode});
            // 
            // cmnPanelAdd
            // 
            this.cmnPanelAdd.Index = 0;
            this.cmnPanelAdd.Text = "アクティブタブを新規追加(&A)";
            this.cmnPanelAdd.Click += new System.EventHandler(this.cmnAddPanel_Click);
            // 
            // cmnPanelUpdate
            // 
            this.cmnPanelUpdate.Index = 1;
            this.cmnPanelUpdate.Text = "アクティブタブで上書き(&R)";
            this.cmnPanelUpdate.Click += new System.EventHandler(this.cmnPanelUpdate_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 2;
            this.menuItem1.Text = "-";
            // 
            // cmnPanelRename
            // 
            this.cmnPanelRename.Index = 3;
            this.cmnPanelRename.Text = "パネル名の変更(&N)";
            this.cmnPanelRename.Click += new System.EventHandler(this.cmnPanelRename_Click);
            // 
            // cmnPanelLock
            // 
            this.cmnPanelLock.Index = 4;
            this.cmnPanelLock.Text = "リンクは新しいタブで開く(&L)";
            this.cmnPanelLock.Click += new System.EventHandler(this.cmnPanelLock_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 5;
            this.menuItem2.Text = "-";
            // 
            // cmnPanelDelete
            // 
            this.cmnPanelDelete.Index = 6;
            this.cmnPanelDelete.Text = "パネルを削除(&D)";
            this.cmnPanelDelete.Click += new System.EventHandler(this.cmnPanelDelete_Click);
            // 
            // cmnPanelVisible
            // 
            this.cmnPanelVisible.Index = 7;
            this.cmnPanelVisible.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.cmnPanelVisibleItem});
            this.cmnPanelVisible.Text = "表示切り替え(&V)";
            // 
            // cmnPanelVisibleItem
            // 
            this.cmnPanelVisibleItem.Enabled = false;
            this.cmnPanelVisibleItem.Index = 0;
            this.cmnPanelVisibleItem.Text = "(なし)";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 8;
            this.menuItem3.Text = "-";
            // 
            // cmnFloatingMode
            // 
            this.cmnFloatingMode.Index = 9;
            this.cmnFloatingMode.Text = "ブラウザ部に被せて表示する(&O)";
            this.cmnFloatingMode.Click += new System.EventHandler(this.cmnFloatingMode_Click);
            // 
            // ExplorerBar
            // 
            this.AllowDrop = true;
            this.DoubleBuffered = true;
            this.Name = "ExplorerBar";
            this.Size = new System.Drawing.Size(150, 93);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Reverts to the default back color only while no custom color was set.
		/// </summary>
		protected override void OnSystemColorsChanged(EventArgs e)
		{
			if (_defaultColor)
			{
				DefineBackColor(DefaultBackColor);
				_recalculate = true;
				Invalidate();
			}

			base.OnSystemColorsChanged(e);
		}

        /// <summary>
        /// Requires a selected page; SelectedTab is null when none is selected.
        /// </summary>
        public void SetFocus()
        {
            SelectedTab.SetFocus();
        }

        /// <summary>
        /// Returns the first page whose tab contains the point, or -1; hidden tabs never match.
        /// </summary>
        private int GetIndexByPoint(Point pt)
        {
            for (int i = 0; i < PanelButtons.Count; i++)
            {
                if (((Rectangle)_tabRects[i]).Contains(pt))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Index of the tab last right-clicked, set before the context menu is shown.
        /// </summary>
        public int ContextIndex;
        private void cmnAddPanel_Click(object sender, EventArgs e)
		{
			if (null != PanelAdd) PanelAdd(this, e);
		}

        private void cmnPanelUpdate_Click(object sender, System.EventArgs e)
		{
			if (null != PanelUpdate) PanelUpdate(this, e);
		}

        /// <summary>
        /// Asks for a new name prefilled with the current title; names that Common.IsNull rejects
        /// leave the title unchanged.
        /// </summary>
        private void cmnPanelRename_Click(object sender, EventArgs e)
        {
            InputForm.Instance.SetText("パネル名の変更", "パネル名を入力してください。", PanelButtons[ContextIndex].Title);
            if (DialogResult.OK == InputForm.Instance.ShowDialog(this))
            {
                string NewName = InputForm.Instance.InputText;
                if (false == Common.IsNull(NewName))
                {
                    PanelButtons[ContextIndex].Title = NewName;
                }
            }
        }

        /// <summary>
        /// After confirmation, removes the right-clicked page. When it was selected, the removal
        /// handlers already move the selection and setting index 0 then selects the first page; the
        /// setter ignores this when no pages remain.
        /// </summary>
        private void cmnPanelDelete_Click(object sender, System.EventArgs e)
		{
            if (DialogResult.OK != MessageBox.Show(this, "「" + PanelButtons[ContextIndex].Title + "」を削除します。",
                "パネルの削除", MessageBoxButtons.OKCancel, MessageBoxIcon.Information))
                return;

            if (ContextIndex == this.SelectedIndex)
            {
                PanelButtons.RemoveAt(ContextIndex);
                SelectedIndex = 0;
            }
            else 
            {
                PanelButtons.RemoveAt(this.ContextIndex);
            }
		}

        /// <summary>
        /// Toggles the menu check and copies the new state to the page's Locked flag.
        /// </summary>
        private void cmnPanelLock_Click(object sender, EventArgs e)
        {
            PanelButtons[this.ContextIndex].Locked = cmnPanelLock.Checked = !cmnPanelLock.Checked;
        }
        
        /// <summary>
        /// Each item's Index is its page's index. A checked item hides its page, and an unchecked
        /// one shows it. If the page being hidden is selected, the selection first moves to the
        /// previous visible page, and the last visible page cannot be hidden.
        /// </summary>
        private void cmnPanelVisibleItem_Click(object sender, System.EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (null != item)
            {
                if (item.Checked)
                {
                    if (this.SelectedIndex == item.Index)
                    {
                        int visible = 0;
                        for (int i = 0; i < this.PanelButtons.Count; i++ )
                        {
                            if (false == PanelButtons[i].Hidden) visible++;
                        }
                        // Example: two visible pages with the selected one being hidden gives
                        // visible = 2, so LeftTab selects the other page before this one is
                        // hidden.
                        if (1 < visible)
                        {
                            this.LeftTab();
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                item.Checked = !item.Checked;
                this.PanelButtons[item.Index].Hidden = !item.Checked;
            }
        }

        /// <summary>
        /// Flips the shared sidebar floating setting and raises FloatingModeChanged.
        /// </summary>
        private void cmnFloatingMode_Click(object sender, EventArgs e)
        {
            Config.Instance.SidebarOption.FloatingMode = !Config.Instance.SidebarOption.FloatingMode;
            if (null != FloatingModeChanged) FloatingModeChanged(this, EventArgs.Empty);
        }

    }
}
