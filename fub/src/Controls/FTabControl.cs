using System;
using System.Drawing;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using callaLio;
using fub.Collections;
using Microsoft.Win32;

namespace fub.Controls
{
	public class FTabControl : UserControl
	{
        #region Property / Fields

		// Define the indexes into the internal image strip
        protected enum ImageStrip { LeftEnabled, LeftDisabled, RightEnabled, RightDisabled, Close, Error };
        /// <summary>
        /// Sentinel rectangle for tabs scrolled off before _startPage. Painting compares against it
        /// and skips those tabs. Its zero size means Rectangle.Contains never matches it, so hit
        /// tests also skip them.
        /// </summary>
        private readonly Rectangle _nullPosition = new Rectangle(-999, -999, 0, 0);

        /// <summary>
        /// Where the tabs are allowed to appear
        /// </summary>
        public enum TabPositions
        {
            Top = 0,
            Bottom,
            Left,
            Right
        }

		// Define the indexes into the position arrays below
		protected enum PositionIndex 
		{
			BorderTop,
			BorderLeft,
			BorderBottom,
			BorderRight,
			ImageGapTop,
			ImageGapLeft,
			ImageGapBottom,
			ImageGapRight,
			TextOffset,
			TextGapLeft,
			TextGapRight,
			TabsBottomGap,
			ButtonOffset
		};

		/// <summary>
		/// Each table holds one value per PositionIndex entry, in enum order (13 values). Adding or
		/// reordering an enum member means changing all three tables the same way.
		/// </summary>
		static private readonly int[] _position_n = // when Normal (1-liner)
		{
			3, 1, 0, 1, 
			0, 2, 0, 1, 
			1, 1, 4, 3, 
			0
		};

		static private readonly int[] _position_h = // when MultiLine
		{
			2, 1, 0, 1, 
			1, 2, 1, 1, 
			2, 1, 4, 1, 
			2
		};

		static private readonly int[] _position_m = // when Vertical
		{
			3, 1, 0, 1,
			1, 2, 1, 1,
			2, 1, 4, 2,
			2
		};

		private int[] _position;

		static private readonly int _tabsAreaStartInset = 5;
		static private readonly int _tabsAreaEndInset = 5;
		static private readonly int _buttonGap = 3;
		static private readonly int _buttonWidth = 14;
		static private readonly int _buttonHeight = 14;
		static private readonly int _imageButtonWidth = 12;
		static private readonly int _imageButtonHeight = 12;
		static private readonly ImageList _internalImages = new ImageList();

		protected ImageList _imageList = null;
        /// <summary>
        /// Holds boxed Rectangles, one per page at the same index as _tabPages. Painting and hit
        /// testing index it by page number, so its count must always equal _tabPages.Count.
        /// </summary>
        protected ArrayList _tabRects = null;
        protected TabPageCollection _tabPages = null;
        protected InertButton _closeButton = null;
        protected InertButton _leftArrow = null;
        protected InertButton _rightArrow = null;
        protected HostPanel _hostPanel;

		private int _textHeight;
		private int _imageWidth;
		private int _imageHeight;
		private int _imageGapTopExtra;
		private int _imageGapBottomExtra;

		private Rectangle _pageRect;
        private Rectangle _pageAreaRect;
        private Rectangle _tabsAreaRect;

        private int _ctrlTopOffset;
        private int _ctrlLeftOffset;
        private int _ctrlRightOffset;
        private int _ctrlBottomOffset;

        private int _pageSelected;
        private int _startPage;
        private int _hotTrackPage;

        private bool _changed;
        private bool _defaultFont;
        private bool _defaultColor;

        private TabPositions _TabPosition;
		private bool _showClose;
        private bool _showArrows;
        private bool _rightScroll;
        private bool _leftScroll;
        private bool _hideTabsAlways;
        private bool _multiline;
        private bool _recalculate;
        private bool _leftMouseDownDrag;

		private Point _leftMouseDownPos;
		private Color _hotTextColor;
		private Color _textColor;
		private Color _textInactiveColor;
		private Color _backIDE;
		private Color _buttonActiveColor;
		private Color _buttonInactiveColor;
		private Color _backLight;
		private Color _backLightLight;
		private Color _backDark;
		private Color _backDarkDark;

        private ToolTip _ToolTipText;
        public bool DisableSelectionChangeEvent;
        private int _tabWidth;
        private bool _tabLoop;
        private bool _tabWheel;
        private int _maxSingleLine;
        public bool EnableMultiSelect;
        private bool _multiSelectMode;

        private Font _drawFont;
        private SolidBrush _tabsAreaBrush;
        private SolidBrush _pageAreaBrush;
        private SolidBrush _activeTextBrush;
        private SolidBrush _inactiveTextBrush;
        private SolidBrush _whiteBrush;
        private SolidBrush _highlightBrush;
        private Pen _lightPen;
        private Pen _lightlightPen;
        private Pen _highlightPen;
        private Pen _darkdarkPen;
        private Pen _darkPen;
        private Pen _backColorPen;

        private IContainer components = new Container();

        public event EventHandler ClosePressed;
        public event EventHandler SelectionChanged;

        internal event MouseEventHandler TabLeftDoubleClick;
        internal event MouseEventHandler TabWheelClick;
        internal event MouseEventHandler TabRightClick;

        internal event MouseEventHandler TabX1Click;
        internal event MouseEventHandler TabX2Click;

        internal event EventHandler ThroughLeft;
        internal event EventHandler ThroughRight;

		#endregion

		#region Constructors, Destructors & dispose
		static FTabControl()
		{
			_internalImages.ImageSize = new Size(_imageButtonWidth, _imageButtonHeight);
			// The strip is cut into 12x12 images. Their order must match the ImageStrip enum,
			// because buttons and error images are picked by those indexes.
			_internalImages.Images.AddStrip(fub.Properties.Resources.TabControl);
		}

		public FTabControl()
		{
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            this.AllowDrop = true;

			// Create the collections
            _tabRects = new ArrayList();
            _tabPages = new TabPageCollection();

			// Hook into collection changes
			_tabPages.Inserting += new CollectionChange(OnInsertingPage);
			_tabPages.Inserted += new CollectionChange(OnInsertedPage);
			_tabPages.Removing += new CollectionChange(OnRemovingPage);
			_tabPages.Removed += new CollectionChange(OnRemovedPage);

			// Set initial state
			_startPage = -1;
            // -1 means no page is selected. It stays -1 until the first page is inserted.
            _pageSelected = -1;
            _hotTrackPage = -1;
            _imageList = null;
            _leftScroll = false;
            _defaultFont = true;
            _defaultColor = true;
            _rightScroll = false;
            _hideTabsAlways = false;
            _leftMouseDownDrag = false;

            _ctrlTopOffset = 0;
            _ctrlLeftOffset = 0;
            _ctrlRightOffset = 0;
            _ctrlBottomOffset = 0;

			_buttonActiveColor = Color.FromArgb(128, this.ForeColor);
			_buttonInactiveColor = _buttonActiveColor;
			_textColor = DefaultForeColor;
			_textInactiveColor = Color.FromArgb(128, _textColor);

            _hostPanel = new HostPanel();
			_hostPanel.Location = new Point(-1, -1);
			_hostPanel.Size = new Size(0,0);
            
            // Strip indexes: 4 is ImageStrip.Close; 0/1 and 2/3 are the enabled/disabled pairs for
            // the left and right arrows.
            this._closeButton = new InertButton(_internalImages, 4);
            this._leftArrow = new InertButton(_internalImages, 0, 1);
			this._rightArrow = new InertButton(_internalImages, 2, 3);

			this._closeButton.Click += new EventHandler(OnCloseButton);
			this._leftArrow.Click += new EventHandler(OnLeftArrow);
			this._rightArrow.Click += new EventHandler(OnRightArrow);

            this._leftArrow.AutoRepeat = this._rightArrow.AutoRepeat = true;
            this._leftArrow.Size = this._rightArrow.Size = this._closeButton.Size = new Size(_buttonWidth, _buttonHeight);
            
			// Add controls to the collection
			this.Controls.AddRange(new Control[] {this._closeButton, this._leftArrow, this._rightArrow, this._hostPanel});

			// Set initial state
			_imageWidth = 6;      
			_imageHeight = 16;   
			_position = _position_n;

			// We need to know when the user changes the UI
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnPreferenceChanged);

			// Setup the fonts and colors
			_drawFont = SystemInformation.MenuFont;
			DefineBackColor(SystemColors.Control);
            DefineButtonImages();
            this._ToolTipText = new ToolTip(components);
            _ToolTipText.Popup += new PopupEventHandler(ToolTipText_Popup);

			// Recalculate the tab rectangles
			Recalculate();
		}

		protected override void Dispose(bool disposing)
		{
			// SystemEvents is static and keeps a reference to this handler, so the control must
			// unsubscribe here or it stays reachable after disposal.
			if( disposing )
			{
				// We need to know when the user changes the UI
                Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnPreferenceChanged);

                _tabsAreaBrush.Dispose();
                _pageAreaBrush.Dispose();
                _activeTextBrush.Dispose();
                _inactiveTextBrush.Dispose();
                _whiteBrush.Dispose();
                _highlightBrush.Dispose();
                _lightPen.Dispose();
                _highlightPen.Dispose();
                _darkdarkPen.Dispose();
                _darkPen.Dispose();
                _lightlightPen.Dispose();
                _backColorPen.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Public properties
		public virtual TabPageCollection TabPages
		{
			get { return _tabPages; }
		}

		public override Color ForeColor
		{
			get { return _textColor; }
			set 
			{
				if (_textColor != value)
				{
					_textColor = value;
					_activeTextBrush.Color = value;
					_recalculate = true;
					Invalidate();
				}
			}
		}

		public override Color BackColor
		{
			get { return base.BackColor; }
			set 
			{
				if (this.BackColor != value)
				{
					_defaultColor = (value == SystemColors.Control);
					DefineBackColor(value);
					_recalculate = true;
					Invalidate();
				}
			}
		}

		public virtual Color ButtonActiveColor
		{
			get { return _buttonActiveColor; }
			set 
			{
				if (_buttonActiveColor != value)
				{
					_buttonActiveColor = value;
                    DefineButtonImages();
                }
			}
		}

		public virtual Color ButtonInactiveColor
		{
			get { return _buttonInactiveColor; }
			set 
			{
				if (_buttonInactiveColor != value)
				{
					_buttonInactiveColor = value;
                    DefineButtonImages();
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
					_activeTextBrush.Color = value;
					_recalculate = true;
					Invalidate();
				}
			}
		}

        [Category("Appearance")]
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

		public virtual ImageList ImageList
		{
			get { return _imageList; }
			set 
			{
				if (_imageList != value)
				{
					_imageList = value;
					_recalculate = true;
					Invalidate();
				}
			}
		}

		public virtual TabPositions TabPosition
		{
			get { return _TabPosition; }
			set 
			{
				if (_TabPosition != value)
				{
					_TabPosition = value;
					_recalculate = true;

					// Decide which other position to use?
					if (TabPositions.Left   == this._TabPosition ||
						TabPositions.Right  == this._TabPosition)
						_position = _position_m;
					else
						if (_multiline)
						_position = _position_h;
					else
						_position = _position_n;

					Invalidate();
				}
			}
		}

        public virtual bool MultiLine
		{
			get { return _multiline; }
			set 
			{
				if (_multiline != value)
				{
					_multiline = value;
					_position = _position_h;

					if (!VisualStyleAPI.EnableTheme)
					{
						_closeButton.BackColor = _leftArrow.BackColor = _rightArrow.BackColor = BackColor;
					}
					
					_recalculate = true;
					Invalidate();
				}
			}
		}

		public virtual bool ShowClose
		{
			get { return _showClose; }
			set 
			{
				if (_showClose != value)
				{
					_showClose = value;
					_recalculate = true;
					Invalidate();
				}
			}
		}

		public virtual bool ShowArrows
		{
			get { return _showArrows; }
			set 
			{
				if (_showArrows != value)
				{
					_showArrows = value;
					_recalculate = true;
					Invalidate();
				}
			}
		}

        public virtual bool HideTabsAlways
        {
            get { return _hideTabsAlways; }
            set
            {
                if (_hideTabsAlways != value)
                {
                    _hideTabsAlways = value;
                    _recalculate = true;
                    Invalidate();
                }
            }
        }

		[Browsable(false)]
		[DefaultValue(-1)]
		public virtual int SelectedIndex
		{
			get { return _pageSelected; }
			set 
			{
				// Out-of-range values and the current index are ignored, so the selection can
				// never be set back to -1 through this property.
				if ((value >= 0) && (value < _tabPages.Count) && (_pageSelected != value))
				{
					// Is there already a selected page?
					if (_pageSelected != -1)
						DeselectPage(_tabPages[_pageSelected]);

					// Change the actual selection
					_pageSelected = value;

					// Is the new page a valid one?
					if (_pageSelected != -1)
					{
						// _pageSelected is assigned before SelectPage. If the Selected change is
						// reported back through OnPagePropertyChanged, MovePageSelection then sees
						// no change and returns.
						SelectPage(_tabPages[_pageSelected]);

						// Make sure it will be visible 
						if (_pageSelected < _startPage)
							_startPage = _pageSelected;
					}

					// Fire the appropiate event
					RaiseSelectionChanged();
					Invalidate();
				}
			}
		}

		[Browsable(false)]
		[DefaultValue(-1)]
		public virtual Tab SelectedTab
		{
			get 
            { 
                if (this._pageSelected == -1)
                    return null;

                return _tabPages[this._pageSelected]; 
            }
			set 
			{ 
                if( value != null )
                {
				    int index = _tabPages.IndexOf(value);

				    if (index != -1)
					    SelectedIndex = index;
                }
			}
		}

		public bool MultiSelected
		{
			get { return _multiSelectMode; }
		}
		#endregion

		#region Public methods

		public virtual void MakePageVisible(Tab page)
		{
			MakePageVisible(_tabPages.IndexOf(page));   
		}

		/// <summary>
		/// Does nothing in multiline mode or for an invalid index. A tab left of _startPage becomes
		/// the first visible tab. A tab past the right or bottom edge scrolls the strip just far
		/// enough to show it.
		/// </summary>
		public virtual void MakePageVisible(int index)
		{
			// Paramter is correct?
            if (!_multiline && ((index >= 0) && (index < _tabPages.Count)))
            {
				// If already at the from start then move only 
				if (index < _startPage)
				{
					_startPage = index;
					_recalculate = true;
					Invalidate();
				}
				else
				{
					// We need to scroll until page is visible, find out how much space there is to draw tabs
					if ((_TabPosition == TabPositions.Top) || (_TabPosition == TabPositions.Bottom))
					{
						int maxArea = GetMaximumDrawPos();

						// If there is no area then ignore the request
						if (maxArea > 0)
						{
							// Get the rectangle of the tab for the page
							Rectangle tabRect = (Rectangle)_tabRects[index];

							// Is the page not visible?
							if (tabRect.Right >= maxArea)
							{
								// Walks back from the target while the previous tabs still fit.
								// Example: maxArea 500, tab width 100, tab area left 0, inset 5
								// gives 395 free. Three more 100-wide tabs fit, so the target ends
								// up fourth from the start.
								int startPos = index;
								int spaceAvailable = maxArea - tabRect.Width - _tabsAreaRect.Left - _tabsAreaStartInset;

								while ((startPos > 0) &&
									(((Rectangle)_tabRects[startPos-1]).Width <= spaceAvailable))
								{
									startPos--;
									spaceAvailable -= ((Rectangle)_tabRects[startPos]).Width;
								}

								// Start tab and recalculate the areas
								_startPage = startPos;
								_recalculate = true;
								Invalidate();
							}
						}
					}
					else
					{
						int maxArea = _tabsAreaRect.Bottom;

						if (0 != maxArea)
						{
							// Get the rectangle of the tab for the page
							Rectangle tabRect = (Rectangle)_tabRects[index];

							// Is the page not visible?
							if (tabRect.Bottom >= maxArea)
							{
								int startPos = index;
								int spaceAvailable = maxArea - tabRect.Height - _tabsAreaRect.Top;

								while (startPos > 0 &&
									((Rectangle)_tabRects[startPos-1]).Height <= spaceAvailable)
								{
									startPos--;
									spaceAvailable -= ((Rectangle)_tabRects[startPos]).Height;
								}

								// Start tab and recalculate the areas
								_startPage = startPos;
								_recalculate = true;
								Invalidate();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans each page once, starting just after the current selection and wrapping around, so
		/// repeated presses of one key cycle through tabs that share a mnemonic. With no pages the
		/// loop never runs and the key is not handled.
		/// </summary>
		protected override bool ProcessMnemonic(char key)
		{
			int seek = _tabPages.Count;
			int scan = SelectedIndex + 1;

			// Search for a tab that has a mnemonic associated with it
			if (scan >= seek) 
				scan = 0;

			// Search further tabs
			while (seek != 0)
			{
				Tab page = _tabPages[scan];
				int mnemonic = page.Title.IndexOf('&');

				if (IsMnemonic(key, page.Title))
				{
					SelectedTab = page;
					return true;
				}

				seek--;
				scan++;

				// Wrap around?
				if (scan >= _tabPages.Count) 
					scan = 0;
			}

			return false;
		}

		protected override void OnResize(EventArgs e)
		{
			Recalculate();
			Invalidate();
			base.OnResize(e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			Recalculate();
			Invalidate();
			base.OnSizeChanged(e);
		}
		#endregion

		#region Public v2005 methods

		/// <summary>
		/// Any selection change cancels Ctrl-click multi-selection on every tab before listeners
		/// are told.
		/// </summary>
		private void RaiseSelectionChanged()
		{
			// Shortcut, There is only multi-select state, when multi-select tab is ctrl-pressed,
			// So, if it raised selection change event, reset tab's multiselect property.
			if (this._multiSelectMode)
            {
				this._multiSelectMode = false;

                for (int i = 0; i < this._tabPages.Count; i++)
                    this._tabPages[i].MultiSelected = false;
            }

			this.OnSelectionChanged(EventArgs.Empty);
		}

		protected virtual void OnSelectionChanged(EventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}

		protected virtual void OnClosePressed(EventArgs e)
		{
			if (ClosePressed != null)
				ClosePressed(this, e);
		}

        protected virtual void OnCloseButton(object sender, EventArgs e)
		{
			OnClosePressed(EventArgs.Empty);
		}

		private void OnLeftArrow(object sender, EventArgs e)
		{
			if (0 < _startPage)
			{
				_startPage--;
				_recalculate = true;
				Invalidate();
			}
		}

		private void OnRightArrow(object sender, EventArgs e)
		{
			// Increments without checking _rightScroll. Recalculate then lays out tabs from the
			// new start page.
			_startPage++;
			_recalculate = true;
			Invalidate();
		}

		private void DefineFont(Font newFont)
		{
			_drawFont = newFont;
			_textHeight = newFont.Height;

			// if (ImageHeight less than TextHeight) -> adjust for best text position
			if (_imageHeight < _textHeight)
			{
				// Splits the extra height so the image sits centred beside the text. Example: text
				// height 19, image height 16 gives 3 extra, 1 above and 2 below.
				int extra = _textHeight - _imageHeight;
				_imageGapTopExtra = extra / 2;
				_imageGapBottomExtra = extra - _imageGapTopExtra;
			}
			else
			{
				_imageGapTopExtra = 0;
				_imageGapBottomExtra = 0;
			}
		}

		private void DefineBackColor(Color newColor)
		{
			base.BackColor = newColor;

			_backLight = ControlPaint.Light(newColor);
			_backLightLight = ControlPaint.LightLight(newColor);
			_backDark = ControlPaint.Dark(newColor);
			_backDarkDark = ControlPaint.DarkDark(newColor);
			_backIDE = ColorHelper.TabBackgroundFromBaseColor(newColor);

			// Create the brushes needed by the drawing code
            this._tabsAreaBrush = new SolidBrush(_backIDE);
            this._pageAreaBrush = new SolidBrush(this.BackColor);
            this._activeTextBrush = new SolidBrush(this._textColor);
            this._inactiveTextBrush = new SolidBrush(this._textInactiveColor);
            this._whiteBrush = new SolidBrush(Color.White);
            this._highlightBrush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight));

			// Create the pens needed by the drawing code
            this._lightPen = new Pen(this._textInactiveColor);
            this._highlightPen = new Pen(SystemColors.Highlight);
            this._darkdarkPen = new Pen(_backDarkDark);
            this._darkPen = new Pen(_backDark);
            this._lightlightPen = new Pen(_backLightLight);
            this._backColorPen = new Pen(this.BackColor);
		}

        private void DefineButtonImages()
        {
            // Button images generated by InertButton's ImageAttribute.
            ImageAttributes ia = new ImageAttributes();

            ColorMap cm1 = new ColorMap();
            ColorMap cm2 = new ColorMap();

            // The button bitmaps are drawn in black and white. Black is remapped to the active
            // color and white to the inactive color. All three buttons share this one
            // ImageAttributes.
            cm1.OldColor = Color.Black;
            cm1.NewColor = _buttonActiveColor;
            cm2.OldColor = Color.White;
            cm2.NewColor = _buttonInactiveColor;

            ia.SetRemapTable(new ColorMap[] { cm1, cm2 }, ColorAdjustType.Bitmap);

            this._leftArrow.ImageAttributes = ia;
            this._rightArrow.ImageAttributes = ia;
            this._closeButton.ImageAttributes = ia;
        }

		/// <summary>
		/// Recomputes the tab area, page area, host panel bounds, every tab rectangle and the
		/// scroll and button state. Property setters only set _recalculate and invalidate; OnPaint
		/// calls this lazily.
		/// </summary>
		internal void Recalculate()
		{
			_recalculate = false;

			// Start creating first visible tab.
			if (_startPage < 0)
				_startPage = 0;

			// Calculate height of tab.
			_imageGapTopExtra = 0;
			_imageGapBottomExtra = 0;

            // These overwrite whatever DefineFont computed, so the image gaps here depend only on
            // favicon display and the tab side.
            if( this._imageList != null && 
                Config.Instance.TabOption.ShowFavicon )
            {
                switch( this._TabPosition )
                {
                case TabPositions.Top:
			        _imageGapTopExtra = 2;
                    break;
                case TabPositions.Bottom:
			        _imageGapTopExtra = 2;
			        _imageGapBottomExtra = 2;
                    break;
                }
            }

			_imageHeight = 16;

			// Example with _position_n, tabs on top and favicons shown: 0 + 2 + 16 + 0 + 0 + 0 =
			// 18 pixels. With _position_h the same case gives 1 + 2 + 16 + 0 + 1 + 0 = 20.
			int tabHeight = 
				_position[(int)PositionIndex.ImageGapTop] +
				_imageGapTopExtra +
				_imageHeight + _imageGapBottomExtra +
				_position[(int)PositionIndex.ImageGapBottom] +
				_position[(int)PositionIndex.BorderBottom];

			int sowingLine = 1;

			// Get the maximum area that can be used (depends on whether buttons are showing)
			int maxArea = GetMaximumDrawPos();

			// in MultiLine
			int iRealWidth = maxArea;
			// The +1 below is the one-pixel gap left after each tab. Example: 500 pixels and tab
			// width 100 give 500 / 101 = 4 tabs per row, so 10 tabs need 3 rows. If not even one
			// tab fits, a single row is kept.
			if (_multiline && 0 < _tabPages.Count)
			{
				// Calculate the Max TabPage count in single line
				_maxSingleLine = iRealWidth / (_tabWidth + 1);
				if (_maxSingleLine > 0)
				{
					// Obtain sowing line
					sowingLine = _tabPages.Count / _maxSingleLine;

					if (0 < _tabPages.Count % _maxSingleLine)
						sowingLine++;
				}
			}

			// Show in _hideTabsAlways Mode
			if (_hideTabsAlways)
			{
				// Contain all area
				this._pageAreaRect   = new Rectangle(0, 0, this.Width, this.Height);
                // With the strip hidden the page takes the whole control and the tab area is
                // empty.
                this._tabsAreaRect   = new Rectangle();
			}
			else
			{
				// Calculate the areas using parameters above
				if (0 < this.Width)
				{
					switch (_TabPosition)
					{
						case TabPositions.Top:
							// Example with _position_n and one 18-pixel row: 3 + 18 + 3 = 24, so
							// the page starts 24 pixels down.
							int pageTop = _position[(int)PositionIndex.BorderTop] + (tabHeight * sowingLine) + _position[(int)PositionIndex.TabsBottomGap];

                            this._pageAreaRect = new Rectangle(0, pageTop, this.Width, this.Height - pageTop);
                            this._tabsAreaRect = new Rectangle(0, 0, this.Width, pageTop);
							break;
						case TabPositions.Bottom:
							int tabsTop = _position[(int)PositionIndex.BorderTop] + (tabHeight * sowingLine) + _position[(int)PositionIndex.TabsBottomGap];

                            this._tabsAreaRect = new Rectangle(0, this.Height - tabsTop, this.Width, tabsTop);
                            this._pageAreaRect = new Rectangle(0, 0, this.Width, this.Height - tabsTop + 1);
							break;
						case TabPositions.Left:
                            this._pageAreaRect = new Rectangle(_tabWidth, 0, this.Width - _tabWidth, this.Height);
                            this._tabsAreaRect = new Rectangle(0, 0, _tabWidth, this.Height);
							break;
						case TabPositions.Right:
                            this._pageAreaRect = new Rectangle(0, 0, this.Width - _tabWidth, this.Height);
                            this._tabsAreaRect = new Rectangle(this.Width - _tabWidth, 0, _tabWidth, this.Height);
							break;
					}
				}
			}
			// Area of pages is everything left in Controls
			this._pageRect = _pageAreaRect ;

			// Is there a page selected?
			if (this._tabPages.Count > 0)
			{
				int LeftOffset  = _ctrlLeftOffset;
				int RightOffset = _ctrlRightOffset;
				int TopOffset	= _ctrlTopOffset;
				int BottomOffset = _ctrlBottomOffset;
				// Side tabs ignore the control offsets, and the host panel fills the page area.
				if (TabPositions.Left == this._TabPosition ||
					TabPositions.Right == this._TabPosition)
				{
					LeftOffset  = 0;
					RightOffset = 0;
					TopOffset	= 0;
					BottomOffset = 0;
				}

				Point ptHost = new Point(_pageRect.Left  + LeftOffset,
										 _pageRect.Top   + TopOffset);

				Size  szHost = new Size(_pageRect.Width  - LeftOffset - RightOffset,
										_pageRect.Height - TopOffset - BottomOffset);

				// Fixed HostPanel control size and location.
				this._hostPanel.Size	 = szHost;
				this._hostPanel.Location = ptHost;

				// All tabcontrols are set to the same size
                ptHost = new Point(LeftOffset, TopOffset);

				// Page controls are positioned relative to the host panel, so they all get the
				// same offset-only location and the panel's size.
				foreach (Tab page in _tabPages)
				{
                    if( page.Control != null )
                    {
				        page.Control.Size     = szHost;
				        page.Control.Location = ptHost;
                    }
                    else
                    {
                        page.Size     = szHost;
                        page.Location = ptHost;
                    }
				}

				// calculate in advance TabPage position basic Outline.
				Rectangle tabRect = new Rectangle(0, 0, 0, 0);
				// Only side tabs use this start offset. For them this.TabPosition is never 0, so
				// it is always BorderTop * 2, which is 6 with _position_m. The -6 shifts in
				// DrawTabBorder and InternalMouseDown match it.
				int iFixWidth;
				if( VisualStyleAPI.EnableTheme && this.TabPosition == 0 )
                {
					iFixWidth = 0;
                }
				else
                {
					iFixWidth = this._position[(int)PositionIndex.BorderTop] *2;
                }
				switch(_TabPosition)
				{
					case TabPositions.Top:
						tabRect = new Rectangle(0, _tabsAreaRect.Bottom - tabHeight * sowingLine - this._position[(int)PositionIndex.BorderTop],
							_position[(int)PositionIndex.BorderLeft] + _position[(int)PositionIndex.BorderRight], tabHeight);
						break;
					case TabPositions.Bottom:
						tabRect = new Rectangle(0, _tabsAreaRect.Top + this._position[(int)PositionIndex.BorderTop],
							_position[(int)PositionIndex.BorderLeft] + _position[(int)PositionIndex.BorderRight], tabHeight);
						break;
					case TabPositions.Left:
						tabRect = new Rectangle(0, iFixWidth,
							_position[(int)PositionIndex.BorderLeft] + _position[(int)PositionIndex.BorderRight], tabHeight);
						break;
					case TabPositions.Right:
						tabRect = new Rectangle(_tabsAreaRect.Right - _tabWidth, iFixWidth,
							_position[(int)PositionIndex.BorderLeft] + _position[(int)PositionIndex.BorderRight], tabHeight);
						break;
				}

				// Every tab has the same fixed width taken from TabWidth, whatever its title.
				tabRect.Width =  this._tabWidth;

				// Calculate all the tab rectangle positions around page set
				if ((_TabPosition == TabPositions.Top) || (_TabPosition == TabPositions.Bottom))
				{
					int nowPosition = 0;

					// Calculate with each tabPage'xywh
					for (int tabCount=0; tabCount<_tabRects.Count; tabCount++)
					{
						// it needed in Multiline mode.
						if (_multiline)
						{
							// A new row starts every _maxSingleLine tabs. Multiline mode ignores
							// _startPage, so every tab gets a real rectangle.
							if (nowPosition>=_maxSingleLine)
							{
								nowPosition = 0;
								tabRect.Y += tabHeight;
							}
							_tabRects[tabCount] = tabRect;
						}
						else
                        {
							// Tabs before the start page get the sentinel so they are neither
							// drawn nor hit.
							if (tabCount < this._startPage)
								// Before the first visible page mean 'not visible' (flag);
								this._tabRects[tabCount] = _nullPosition;
							else
								this._tabRects[tabCount] = tabRect;
                        }

						nowPosition++;
					}

					// For first Tab's X is at the left edge of the container.
					int left = this._tabsAreaRect.Left;
					left += _tabsAreaStartInset;
						
					if (_multiline)
					{
						int nowSeqLine = 0;

						// Calculate the tab TabPage linked-list X start position
						for (int tabCount=0; tabCount<_tabRects.Count; tabCount++)
						{
							Rectangle rectTab = (Rectangle)this._tabRects[tabCount];

							// X restarts at the left inset at the start of each row.
							if (nowSeqLine >= _maxSingleLine)
							{
								nowSeqLine = 0;
								left = this._tabsAreaRect.Left;
								left += _tabsAreaStartInset;
							}

							rectTab.X = left;
							this._tabRects[tabCount] = rectTab;

							// When are the next pages to show?
							if (0 < rectTab.Width)
								left += rectTab.Width + 1;

							nowSeqLine++;
						}
					}
					else
					{
						// Calculate the tab positions
						for (int tabCount=_startPage; tabCount<_tabRects.Count; tabCount++)
						{
							Rectangle rectTab = (Rectangle)_tabRects[tabCount];

							// Update to new X position
							rectTab.X = left;
							_tabRects[tabCount] = rectTab;

							// When is the next page to be shown?
							if (0 < rectTab.Width)
								left += rectTab.Width + 1;
						}
					}

					// Do we need both scroll buttons?
					if (_tabRects.Count > 0)
					{
						Rectangle final = (Rectangle)_tabRects[_tabRects.Count-1];
						// The right scroll is enabled only while the last tab ends past the usable
						// width.
						_rightScroll = (final.Right > maxArea);
					}
					else
						_rightScroll = false;
				}
				else
				{
					for (int tabCount=0; tabCount<_tabRects.Count; tabCount++)
					{
						if (tabCount < _startPage)
							_tabRects[tabCount] = _nullPosition;
						else
							_tabRects[tabCount] = tabRect;
					}

					int top = _tabsAreaRect.Top;
					int bottom = _tabsAreaRect.Bottom;

					for (int tabCount=_startPage; tabCount<_tabRects.Count; tabCount++)
					{
						Rectangle rectTab = (Rectangle)_tabRects[tabCount];

						// Each tab is stacked below the previous one. Every rectangle already
						// holds the iFixWidth start offset.
						rectTab.Y += top;
						_tabRects[tabCount] = rectTab;

						top += rectTab.Height;
					}

					// Do we need both scroll buttons?
					if (_tabRects.Count > 0)
					{
						Rectangle final = (Rectangle)_tabRects[_tabRects.Count-1];
						_rightScroll = (final.Bottom > bottom);
					}
					else
						_rightScroll = false;
				}

				// _leftScroll and _rightScroll must be set before RecalculateButtons, which copies
				// them into the arrows' Enabled state.
				_leftScroll = (_startPage > 0);
				RecalculateButtons();
			}
		}

		private void RecalculateButtons()
		{
			// Example with _position_n: 0 + (3 + 3) / 2 = 3 pixels from the strip edge. For Bottom
			// it is measured up from the bottom edge.
			int buttonTop = _position[(int)PositionIndex.ButtonOffset] + ((_position[(int)PositionIndex.BorderTop] + _position[(int)PositionIndex.TabsBottomGap]) / 2);
			// Buttons are placed right to left: close, then right arrow, then left arrow, each
			// _buttonWidth apart. Only the close button keeps _buttonGap from the edge.
			int buttonLeft = _tabsAreaRect.Right - _buttonWidth - _buttonGap;
            
            if (_showClose)
            {
				// Reposition the close button
				if (_TabPosition == TabPositions.Bottom)
					_closeButton.Location = new Point(buttonLeft, _tabsAreaRect.Bottom - buttonTop - _closeButton.Height);
				else
					_closeButton.Location = new Point(buttonLeft, _tabsAreaRect.Top + buttonTop);

				// Move left to where next button should go
				buttonLeft -= _buttonWidth;
				_closeButton.Show();
			}
			else
                _closeButton.Hide();

			if (_showArrows)
			{
				// Reposition the buttons
				if (_TabPosition == TabPositions.Bottom)
					_rightArrow.Location = new Point(buttonLeft, _tabsAreaRect.Bottom - buttonTop - _rightArrow.Height);
				else
					_rightArrow.Location = new Point(buttonLeft, _tabsAreaRect.Top + buttonTop);

				// Move left to where next button should go
				buttonLeft -= _buttonWidth;

				// Reposition the buttons
				if (_TabPosition == TabPositions.Bottom)
					_leftArrow.Location = new Point(buttonLeft, _tabsAreaRect.Bottom - buttonTop - _leftArrow.Height);
				else
					_leftArrow.Location = new Point(buttonLeft, _tabsAreaRect.Top + buttonTop);
				
				// Move left to where next button should go
				buttonLeft -= _buttonWidth;

				// Prepare to show them
                _leftArrow.Show();
                _rightArrow.Show();

				// Define current state of buttons
                _leftArrow.Enabled = _leftScroll;
                _rightArrow.Enabled = _rightScroll;
            }
			else
            {
                _leftArrow.Hide();
                _rightArrow.Hide();
            }

			// XP Theme instead of Transparency problem.
			if (VisualStyleAPI.EnableTheme)
			{
				_closeButton.BackColor =_leftArrow.BackColor = _rightArrow.BackColor = this.BackColor;
			}
		}

		/// <summary>
		/// Right-hand limit for tab drawing. Example: tab area right 500 + 5 inset = 505, minus 17
		/// for the close button = 488, minus 28 for both arrows = 460. Side tabs just use the
		/// area's right edge minus 2.
		/// </summary>
		private int GetMaximumDrawPos()
		{
            // Calculate it differently on the vertical
            if (TabPositions.Left == _TabPosition || TabPositions.Right == _TabPosition)
                return _tabsAreaRect.Right - 2;

            // Start with the end of the tab area
            int maxArea = _tabsAreaRect.Right;

            maxArea += _tabsAreaEndInset;

            // Allow space for the close button?
            if (_showClose)
                maxArea -= _buttonWidth + _buttonGap;

            // Allow space for the two scroll buttons?
            if (_showArrows)
                maxArea -= (_buttonWidth * 2);

			return maxArea;
		}

        public int GetTabIndex(Tab page)
        {
            return _tabPages.IndexOf(page);
        }

        public Point GetContextMenuPt(int index)
        {
            // Point just below the tab's bottom-left corner. For a tab scrolled off the start this
            // comes from the sentinel rectangle.
            Rectangle rectTab = (Rectangle)_tabRects[index];
            
            return new Point(rectTab.X, rectTab.Y + rectTab.Height);
        }
		#endregion

		#region Drawing methods
		/// <summary>
		/// Does nothing before the handle exists, because theme drawing needs this.Handle.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!this.IsHandleCreated)
				return;

			// Should we recalculate the tab and button positions?
            if (this._recalculate)
                Recalculate();

			// Should support for XPTheme rendering?
            if (VisualStyleAPI.EnableTheme)
			{
				if (TabPositions.Bottom != this._TabPosition)
					VisualStyleAPI.DrawTabBackground(
						this.Handle, 
						e.Graphics,
						this._tabsAreaRect, 
						VisualStyleAPI.ThemeTabParts.TabBackgroundTopHorizontal,
						VisualStyleAPI.ThemeTabState.Normal);
				else
					e.Graphics.FillRectangle(_tabsAreaBrush, this._tabsAreaRect);
			}
			else
			{
				// Fill in the background of the tab area
				if ((_TabPosition == TabPositions.Top) || (TabPositions.Bottom == this._TabPosition))
					e.Graphics.FillRectangle(_tabsAreaBrush, this._tabsAreaRect);
				else
					e.Graphics.FillRectangle(_pageAreaBrush, this._tabsAreaRect);
			}

			// We do not want any special edges
			if (!_multiline)
			{
				// Check which side will be showing the special edges
				if ((_TabPosition == TabPositions.Top) ||
					(TabPositions.Bottom == _TabPosition))
				{
					int height = _position[(int)PositionIndex.BorderTop];

					if (this._TabPosition == TabPositions.Top)
					{
						if (!VisualStyleAPI.EnableTheme)
                        {
							e.Graphics.FillRectangle(_pageAreaBrush, 0, _tabsAreaRect.Bottom - height, _tabsAreaRect.Width, height);

							e.Graphics.DrawLine(_darkPen, 0, _tabsAreaRect.Top, _tabsAreaRect.Width, _tabsAreaRect.Top);
							if (!_hideTabsAlways)
							{
								e.Graphics.DrawLine(_lightlightPen, 0, _tabsAreaRect.Bottom - height, _tabsAreaRect.Width, _tabsAreaRect.Bottom - height);
							}
						}
						else
						{
							if (!_multiline)
							{
								VisualStyleAPI.DrawTabBackground(
									this.Handle, 
									e.Graphics,
									new Rectangle(0, this._tabsAreaRect.Bottom-2, this._tabsAreaRect.Width, 2), 
									VisualStyleAPI.ThemeTabParts.TabBodyLeft,
									VisualStyleAPI.ThemeTabState.Normal);
							}
						}
					}
					else
					{
                        e.Graphics.FillRectangle(_pageAreaBrush, 0, _tabsAreaRect.Top, _tabsAreaRect.Width, height);

                        e.Graphics.DrawLine(_backColorPen, 0, _tabsAreaRect.Bottom-1, _tabsAreaRect.Width, _tabsAreaRect.Bottom-1);
                        if (!_hideTabsAlways)
                            e.Graphics.DrawLine(_darkdarkPen, 0, _tabsAreaRect.Top+2, _tabsAreaRect.Width, _tabsAreaRect.Top+2);
					}
				}
			}

            // Clip the tabs drawing
            ClipDrawingTabs(e.Graphics);

            // In Bottom mode, We need to reverse tab drawing order
            // For example:
            //  TOP       if 1 2 3 : selected is 1, than tabborder not print 
			//	Bottom    if 1 2 3 : selected is 1, than tabborder must print 
            if (TabPositions.Bottom == this._TabPosition)
            {
                for (int i = _tabPages.Count - 1; 0 <= i; i--)
                {
                    Rectangle rectTab = (Rectangle)_tabRects[i];

				    // Must look at the tabs
				    if (rectTab != _nullPosition)
					    DrawTab(_tabPages[i], rectTab, e.Graphics, false);
                }
            }
            else
            {
                for (int i = 0; i < _tabPages.Count; i++)
                {
                    Rectangle rectTab = (Rectangle)_tabRects[i];

				    // Must look at the tabs
				    if (rectTab != _nullPosition)
					    DrawTab(_tabPages[i], rectTab, e.Graphics, false);
                }
            }
        }

        /// <summary>
        /// When the tab area starts at x 0, the width works out to GetMaximumDrawPos(), so tabs
        /// never paint under the close or scroll buttons.
        /// </summary>
        private Rectangle ClippingRectangle()
        {
            // Calculate the clipping region
            int maxArea = _tabsAreaRect.Width - GetMaximumDrawPos();

            return new Rectangle(_tabsAreaRect.Left, _tabsAreaRect.Top, _tabsAreaRect.Width - maxArea, _tabsAreaRect.Height);
        }

        private void ClipDrawingTabs(Graphics g)
        {
	        // Limit the tab drawing region
	        Rectangle clipRegion = ClippingRectangle();

	        // Limit the tab drawing region
	        g.Clip = new Region(clipRegion);
        }

		/// <summary>
		/// The themed path is used only for single-line top tabs. Every other layout draws its own
		/// borders.
		/// </summary>
		protected virtual void DrawTab(Tab page, Rectangle rectTab, Graphics g, bool bHighlight)
		{	
			StringAlignment strAlign = StringAlignment.Center;
            
			// Should support theme rendering?
            if (VisualStyleAPI.EnableTheme && this.TabPosition == 0 && !this._multiline)
            {
				// Active tab title position fix
				Rectangle tabRect = rectTab;
				if (page.Selected)
				{
					// The selected themed tab is grown 1 pixel on each side and 2 pixels up and
					// down, so it overlaps its neighbours and the strip edge.
					tabRect = new Rectangle(rectTab.X-1, rectTab.Y-2, rectTab.Width+2, rectTab.Height+4);
				}

				VisualStyleAPI.ThemeTabState themeState;

				if (bHighlight && !page.Selected)
				{
					themeState = VisualStyleAPI.ThemeTabState.Hot;
				}
				else
					if (page.Selected)
				{
					themeState = VisualStyleAPI.ThemeTabState.PressedSelected;
				}
				else
				{
					themeState = VisualStyleAPI.ThemeTabState.Normal;
				}

                VisualStyleAPI.DrawTabBackground(
					this.Handle, 
					g, 
					tabRect, 
					VisualStyleAPI.ThemeTabParts.TabItemTopEdge, 
					themeState);

				// For Select Tab, VS.Net 2005 has add blue color-line on tab's bottom
				if(page.Selected)
				{
					Rectangle rectBottom = new Rectangle(tabRect.X, tabRect.Bottom, tabRect.Width, 3);

					VisualStyleAPI.DrawTabBackground(
						this.Handle, 
						g,
						rectBottom, 
						VisualStyleAPI.ThemeTabParts.TabBackgroundTopHorizontal,
						VisualStyleAPI.ThemeTabState.Normal);
				}
			}
			else
				DrawTabBorder(ref rectTab, page, g);
            

			int textLeft   = rectTab.Left  + _position[(int)PositionIndex.BorderLeft];
			int textRight  = rectTab.Right - _position[(int)PositionIndex.BorderRight];

			// Draw the image associated with the tab
			DrawTabImage(rectTab, page, g, textRight, ref textLeft, ref strAlign);

			// Draw the actual tab text
			if (strAlign == StringAlignment.Center)
				strAlign = StringAlignment.Near;

			// strAlign is never Center by now, so titles are always drawn near-aligned.
			DrawTabText(rectTab, page, g, textRight, textLeft, strAlign);
		}

		/// <summary>
		/// Moves xDraw past the image so the text starts after it. The image is drawn only when the
		/// page has an image, an icon or an ImageIndex other than -1.
		/// </summary>
		private void DrawTabImage(Rectangle rectTab, Tab page, Graphics g, int xMax, ref int xDraw, ref StringAlignment strAlign)
		{
			Image img = null;
			// _imageWidth is a shared field that the code below changes per tab, so it is reset on
			// every call.
			_imageWidth = 16;
			int ext = 0;

			if (this._imageList == null)
				return;

			// The image list path is used only when favicons are off and the page has no icon. A
			// bad index falls back to the internal error image.
			if (!Config.Instance.TabOption.ShowFavicon &&
				page.Icon==null &&
				page.ImageIndex != -1)
			{
				// Get hold of the image object
				try
				{
					ImageList imageList = page.ImageList;

					if (imageList == null)
						imageList = _imageList;

					if (imageList != null)
					{
						img = imageList.Images[page.ImageIndex];

						_imageWidth = 6;
						ext = 2;
					}
				}
				catch (Exception)
				{
                    img = _internalImages.Images[(int)ImageStrip.Error];

					_imageWidth = 16;
				} 
			}

            if( null != img || 
                null != page.Icon || 
                -1 != page.ImageIndex )
            {
                // If we also leave space for the image then do that now
                if ((xDraw + _position[(int)PositionIndex.ImageGapLeft] + ext) <= xMax)
                {
                    // Account for space between border and image
                    xDraw += _position[(int)PositionIndex.ImageGapLeft] + ext;

                    // Center images vertically
                    int yDraw = rectTab.Top + _position[(int)PositionIndex.ImageGapTop] + _imageGapTopExtra;

                    if ((xDraw + _imageWidth) <= xMax)
                    {
                        try
                        {
                            // In favicon mode ImageIndex 0 and 1 pick the BeforeNavigate and
                            // NavigateComplete images. Any other index draws the page icon, or
                            // NoFavicon when there is none.
                            if (Config.Instance.TabOption.ShowFavicon)
                            {
                                switch( page.ImageIndex )
                                {
                                case 0:
                                    g.DrawImage(fub.Properties.Resources.BeforeNavigate, new Point(xDraw, yDraw));
                                    break;
                                case 1:
                                    g.DrawImage(fub.Properties.Resources.NavigateComplete, new Point(xDraw, yDraw));
                                    break;
                                default:
                                    if (null != page.Icon)
                                    {
                                        try
                                        {
                                            if (page.Icon is Icon)
                                                g.DrawIcon(page.Icon as Icon, new Rectangle(xDraw, yDraw, 16, 16));
                                            else
                                            {
                                                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                                                g.DrawImage(page.Icon as Image, new Rectangle(xDraw, yDraw, 16, 16));
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else
                                    {
                                        if (-1 != page.ImageIndex)
                                            g.DrawImage(fub.Properties.Resources.NoFavicon, new Rectangle(xDraw, yDraw, 16, 16));
                                        else
                                            _imageWidth = 0;
                                    }
                                    break;
                                }

                                // The overlays are drawn on top of the favicon. The tablock image
                                // is offset by (8, 6) into the lower right of the 16x16 cell.
                                switch (page.ImageIndex)
                                {
                                case 2:
                                    g.DrawImage(fub.Properties.Resources.unread, new Point(xDraw, yDraw));
                                    break;
                                case 3:
                                    g.DrawImage(fub.Properties.Resources.tablock, new Point(xDraw + 8, yDraw + 6));
                                    break;
                                }
                            }
                            else
                            {
                                if (null != img)
						            g.DrawImage(img, new Rectangle(xDraw, yDraw, _imageWidth, _imageHeight));
                                else
							        _imageWidth = 0;
                            }

                            // Need to start text next to the image
				            if (0 < _imageWidth)
					            xDraw += _imageWidth + _position[(int)PositionIndex.ImageGapRight] + _position[(int)PositionIndex.TextGapLeft];
                        }
                        catch
                        {
                        }

                        // Do not need to center text
                        strAlign = StringAlignment.Near;
                    }
                    else
                    {
                        // Without room for the whole image, only its left part that fits before
                        // xMax is drawn.
                        int width = xMax - xDraw;

                        if (0 < width)
                        {
                            try
                            {
                                if (null != page.Icon)
                                {
                                    if (page.Icon is Icon)
                                        img = (page.Icon as Icon).ToBitmap();
                                    else
                                        img = page.Icon as Image;
                                }

                                g.DrawImage(img, new Point[] { new Point(xDraw, yDraw), new Point(xDraw + width, yDraw), new Point(xDraw, yDraw + _imageHeight) }, new Rectangle(0, 0, width, _imageHeight), GraphicsUnit.Pixel);
                            }
                            catch
                            {
                            }

                            strAlign = StringAlignment.Near;
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Nothing is drawn when the image left no room. Drawing errors in the image code above are
		/// swallowed so one bad icon does not stop painting.
		/// </summary>
		private void DrawTabText(Rectangle rectTab, Tab page, Graphics g, 
										int xMax, int xDraw, StringAlignment strAlign)
		{
            // Make sure there is room to actually render the text
            if (xDraw < xMax)
            {
                FontStyle fs = FontStyle.Regular;

                // CheckMark underlines the title and MultiSelected bolds it; the two can combine.
                if (page.CheckMark)
                    fs = FontStyle.Underline;

                if (page.MultiSelected)
                    fs |= FontStyle.Bold;

                Font font;
                try
                {
                    font = new Font(this._drawFont, fs);
                }
                catch
                {
                    font = this._drawFont;
                }

                SolidBrush textBrush;

                if (VisualStyleAPI.EnableTheme && this.TabPosition == 0)
                {
                    // Cannot find any XPTheme based font color info.
                    textBrush = _activeTextBrush;
                }
                else
                {
                    // Select correct brush for drawing tab text
                    if (!page.Selected)
                        textBrush = _inactiveTextBrush;
                    else
                        textBrush = _activeTextBrush;
                }

                StringFormat gdip = new StringFormat();

                gdip.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

                if (Config.Instance.TabOption.EllipsisCharacter)
                    gdip.Trimming = StringTrimming.EllipsisCharacter;
                else
                    gdip.Trimming = StringTrimming.Character;

                // Align in the middle
                gdip.Alignment = strAlign;
                gdip.LineAlignment = StringAlignment.Center;
                // A '&' in a title is drawn literally, but ProcessMnemonic still treats it as a
                // mnemonic marker.
                gdip.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;

                int yTop    = rectTab.Top    + _position[(int)PositionIndex.ImageGapTop];
                int yBottom = rectTab.Bottom - _position[(int)PositionIndex.ImageGapBottom] - _position[(int)PositionIndex.BorderBottom];

                // Example with _position_n: text box from tab top + 1 to tab bottom.
                yTop += _position[(int)PositionIndex.TextOffset];

                // Create the output text rectangle
                Rectangle rectText = new Rectangle(xDraw, yTop, xMax - xDraw, yBottom - yTop);

                // Draw the text using the correct brush
                g.DrawString(page.Title, font, textBrush, rectText, gdip);

                // Undo font creation
                font.Dispose();
            }
		}

		/// <summary>
		/// rectTab is passed by ref, so the 6-pixel shift for side tabs also moves the image and
		/// text that DrawTab draws afterwards.
		/// </summary>
		private void DrawTabBorder(ref Rectangle rectTab, Tab page, Graphics g)
		{
			switch (this._TabPosition)
			{
				case TabPositions.Top:
					if( this._multiline ) 
						DrawMultiBoxBorder(page, g, rectTab);
					else
						DrawIDETabBorder(page, g, rectTab);

					break;
				case TabPositions.Bottom:
					if( this._multiline ) 
						DrawMultiBoxBorder(page, g, rectTab);
					else
						DrawIDETabBorder(page, g, rectTab);
					
					break;
				default:
					rectTab.Y -= 6;
					DrawMultiBoxBorder(page, g, rectTab);

					break;
			}
		}

		private void DrawMultiBoxBorder(Tab page, Graphics g, Rectangle rectPage)
		{
			// Draw Tab.Selected page in MultiLine mode
			if (page.Selected)
			{
				if (TabPositions.Left == _TabPosition || TabPositions.Right == _TabPosition)
				{
					rectPage.Width -= 4;
					rectPage.X += 1;
				}
				if (TabPositions.Bottom == _TabPosition)
				{
					rectPage.Y -= 1;
				}
				// White is filled first so that the translucent highlight (alpha 64) gives the
				// same tint whatever the strip background.
				g.FillRectangle(_whiteBrush, rectPage);
				g.FillRectangle(_highlightBrush, rectPage);
				g.DrawRectangle(_highlightPen, rectPage);
			}
			else
			{
				if (TabPositions.Top == _TabPosition || TabPositions.Bottom == _TabPosition)
				{
					// Do not draw the Tab, that before page selected
					int index = _tabPages.IndexOf(page);
					bool bDrawTab = true;

					// Is there another Tab below?
					if (index < _tabPages.Count-1)						
                    {
                        // The separator on a tab's right is skipped when the next tab is selected
                        // and on the same row. (index + 1) % _maxSingleLine == 0 means the next
                        // tab starts a new row. Example: with 4 per row, tab 3 keeps its separator
                        // even when tab 4 is selected.
                        if(this._maxSingleLine==0)
                        {
						        if (_tabPages[index+1].Selected)
                                bDrawTab = false;
                        }
                        else
                        {
                            // Selected right side.
                            if( _tabPages[index+1].Selected && 
                                ((index+1) % _maxSingleLine)!=0 )
                                bDrawTab = false;
                        }
                    }

					// Draw the Border in rect of the page
					if (bDrawTab)
                    {
						g.DrawLine(_lightPen, rectPage.Right, rectPage.Top + 2, rectPage.Right, rectPage.Bottom - _position[(int)PositionIndex.TabsBottomGap]-1);
                    }
				}
			}
		}

		/// <summary>
		/// Single-line border style: the selected tab is filled with the page color and joins the
		/// page area, and the others get the darker strip color and an edge line.
		/// </summary>
		private void DrawIDETabBorder(Tab page, Graphics g, Rectangle rectPage)
		{
			if (page.Selected)
			{
				g.FillRectangle(_pageAreaBrush, rectPage);

				switch (this._TabPosition)
				{
					case TabPositions.Top:
                        g.DrawLine(_backColorPen, rectPage.Left, rectPage.Bottom, rectPage.Right - 1, rectPage.Bottom);
	                    g.DrawLine(_darkdarkPen, rectPage.Right, rectPage.Top, rectPage.Right, rectPage.Bottom);
						break;
					case TabPositions.Bottom:
						g.DrawLine(_lightlightPen, rectPage.Left, rectPage.Top - 1, rectPage.Left, rectPage.Bottom);
						g.DrawLine(_darkdarkPen, rectPage.Left + 1, rectPage.Bottom, rectPage.Right, rectPage.Bottom);
						g.DrawLine(_darkdarkPen, rectPage.Right, rectPage.Top - 1, rectPage.Right, rectPage.Bottom);
						g.DrawLine(_backColorPen, rectPage.Left + 1, rectPage.Top - 1, rectPage.Right - 1, rectPage.Top - 1);
						break;
				}
			}
			else
			{
				// Fill in the background using a darker shade
				g.FillRectangle(_tabsAreaBrush, rectPage);

				// Draw edges in side containment
				switch (this._TabPosition)
				{
					case TabPositions.Top:
						g.DrawLine(_lightlightPen, rectPage.Left, rectPage.Bottom, rectPage.Right, rectPage.Bottom);
						break;
					case TabPositions.Bottom:
						g.DrawLine(_darkdarkPen, rectPage.Left, rectPage.Top - 1, rectPage.Right, rectPage.Top - 1);
						break;
				}
                

				int index = _tabPages.IndexOf(page);
				bool bDrawTab = true;

				// Is there another Tab below?
				if (index < _tabPages.Count-1)						
				{
                    if(_maxSingleLine==0)
                    {
					    if (_tabPages[index+1].Selected)
                            bDrawTab = false;
                    }
                    else
                    {
                        // Selected right side.
                        if( _tabPages[index+1].Selected && ((index+1) % _maxSingleLine)!=0 )
                            bDrawTab = false;
                    }
				}

				// Draw the Border in rect of the page
				if (bDrawTab)
					g.DrawLine(_lightPen, rectPage.Right, rectPage.Top+2, rectPage.Right, rectPage.Bottom - 2);
            }
		}
		#endregion

		#region Tab management

		/// <summary>
		/// Runs before the collection changes. Inserting at or before the selected index shifts
		/// that index so it still names the same page.
		/// </summary>
		private void OnInsertingPage(int index, object value)
		{
            // Is this page before the currently selected?
            if ((_pageSelected != -1) && (_pageSelected >= index))
                _pageSelected++;
		}

		/// <summary>
		/// The first page inserted, or an inserted page already flagged Selected, becomes the
		/// selection and raises SelectionChanged.
		/// </summary>
		private void OnInsertedPage(int index, object value)
		{
            bool fireSelection = false;

            // Cast to correct type
            Tab page = value as Tab;

            // We need to be informed when the page changes
            page.PropertyChanged += new Tab.PropChangeHandler(OnPagePropertyChanged);

            // Add to the host panel
            AddTabPage(page);
            
            // Is this the first page being added, or is the new page selected?
            if ((_pageSelected == -1) || page.Selected)
            {
                // Remove any existing selection
                if (_pageSelected != -1)
                    DeselectPage(_tabPages[_pageSelected]);

                // Use the new page as the selection
                _pageSelected = _tabPages.IndexOf(page);

                // Fix initial start page
                if (_startPage == -1)
                    _startPage = 0;

                // If the selected page changes then we need to fire the event
                fireSelection = true;
            }

            // Add another rectangle to the tab area array
            _tabRects.Add(new Rectangle ());

            // Resize areas to fit control with new tab added
            if (fireSelection)
            {
                // The new rectangle is already added, so the rectangle and page counts match
                // before Recalculate. The layout runs before SelectPage so the page is shown at
                // its final size.
                Recalculate();
                SelectPage(page);
                RaiseSelectionChanged();
            }

            // Definitely need to update
            this._recalculate = true;
            Invalidate();
		}

		/// <summary>
		/// Runs before removal. _changed records whether the selected page is the one going away,
		/// and OnRemovedPage consumes it.
		/// </summary>
		private void OnRemovingPage(int index, object value)
		{
			Tab page = value as Tab;

			// We no longer need to be informed when the page changes
			page.PropertyChanged -= new Tab.PropChangeHandler(OnPagePropertyChanged);

			// Remove from the host panel
			RemoveTabPage(page);

			// Changes yet to happen
			this._changed = false;

			// Is this the currently selected page?
			if (_pageSelected == index)
			{
				this._changed = true;

				// Remove the selection status from the page
				DeselectPage(page);
			}
		}

		private void OnRemovedPage(int index, object value)
		{
			// Is this page before the currently selected, or currently displayed?
			if (_startPage >= index)
			{
				_startPage--;
				// Support for removing tab in each time
				// All tabs are displayed and are overflowing, when remove one.
				if (_startPage == -1 && _tabPages.Count > 0)
					_startPage = 0;
			}
			else
				// If the remaining tabs fit in the visible area, scroll back by one
				if (_TabPosition == TabPositions.Top ||
					_TabPosition == TabPositions.Bottom)
			{
				// Example: usable width 460 and tab width 100 give 4 tabs. With start page 3 and 6
				// pages left, 3 + 4 > 6, so the strip scrolls back to 2 to fill the gap.
				int maxArea = GetMaximumDrawPos();							// current useable tab area
				int tabCount = maxArea / _tabWidth;							// number of tabs that fit in the area
				if (_startPage + tabCount > _tabPages.Count)				// _startPage is Current Start Page
				{
					if (0 < _startPage)
						_startPage --;										// start page is decrease
				}
			}

			bool fireSelection = false;

			// Is this page before the currently selected?
			if (_pageSelected >= index)
			{
				// Keeps the same page selected when an earlier page is removed. If the first page
				// was selected and removed, the new first page is selected. When the last page
				// goes, the selection becomes -1.
				_pageSelected--;

				// If removing the first page, but others from collection
				if (_pageSelected == -1 && _tabPages.Count > 0)
				    _pageSelected = 0;

				// If the selection then change
				if (_pageSelected != -1)
				    SelectPage(_tabPages[_pageSelected]);
			}

			// Fire the selection event if the selected page was removed
			if (_changed)
			{
				this._changed = false;
				RaiseSelectionChanged();
			}

			// Decrement tab area array
			_tabRects.RemoveAt(0);

			// Definitely need to update
			this._recalculate = true;
			// Which rectangle was dropped does not matter. The next Recalculate rewrites every
			// entry, and only the count has to match the page count.
			Invalidate();
		}

		/// <summary>
		/// Pages start hidden; only SelectPage shows one. A page without its own Control is hosted
		/// directly.
		/// </summary>
		private void AddTabPage(Tab page)
		{
			if (page.Control != null)
			{
				// Hide the control
				page.Hide();

				// Add the Control to the host panel
				this._hostPanel.Controls.Add(page.Control);
			}
			else
			{
				// Hide the Tab
				page.Hide();
				page.Size = this._hostPanel.Size;
				page.Location = this._hostPanel.Location;

				// Add the Tab to the host panel
				this._hostPanel.Controls.Add(page);
			}
		}

		private void RemoveTabPage(Tab page)
		{
			if (page.Control != null)
				ControlHelper.Remove(this._hostPanel.Controls, page.Control);
			else
				ControlHelper.Remove(this._hostPanel.Controls, page);
		}

		private void OnPagePropertyChanged(Tab page, Tab.Property prop, object oldValue)
		{
			switch(prop)
			{
				case Tab.Property.Control:
					// Remove the old object
					Control control;

					control = oldValue as Control;
					if (control != null)
						ControlHelper.Remove(this.Controls, control);
					else
						ControlHelper.Remove(this.Controls, page);

					// Add new
					AddTabPage(page);

					// Own selected page?
					if (this._pageSelected != -1)
					{
						if (page == this._tabPages[this._pageSelected])
							SelectPage(page);
					}

					// Needs updating
					this._recalculate = true;
					Invalidate();

					break;
				case Tab.Property.Title:
				case Tab.Property.ImageIndex:
				case Tab.Property.ImageList:
				case Tab.Property.Icon:
				case Tab.Property.MultiSelected:
				case Tab.Property.CheckMark:
					// Just need to update text/image in the tabs
					Invalidate();
					break;
				// Setting Selected to false on its own does nothing here; a page is deselected
				// only when another one is selected.
				case Tab.Property.Selected:
					// Need ensure page is selected correctly
					if (page.Selected)
					{
						// Set selection but do not fire an event
						MovePageSelection(page);

						// Make sure the selected page is visible
						MakePageVisible(page);
					}
					break;
			}
		}

		private void DeselectPage(Tab page)
		{
			// Do not want a Notify event from this change
			page.Selected = false;

			// Hide the page
			if (page.Control != null)
				page.Control.Hide();
			else
				page.Hide();
		}

		/// <summary>
		/// Exceptions from showing a page are written to the console and swallowed.
		/// </summary>
		private void SelectPage(Tab page)
		{
			// Do not want a Notify event from this change
			page.Selected = true;
			
			// Make page visible
			if (page.Control != null)
				page.Control.Show();
			else
			{
				try 
				{
					page.Show();
				}
				catch(Exception ex)
				{
					Console.WriteLine( ex.Message );
				}
			}
		}

		/// <summary>
		/// Does nothing when the page is already the selection. Otherwise it swaps selection and
		/// raises SelectionChanged.
		/// </summary>
		private void MovePageSelection(Tab page)
		{
			// Get the index of the selection page
			int index = _tabPages.IndexOf(page);

			// Is this a change to what is already selected
			if (index != _pageSelected)
			{
				// Is there already a selected page?
				if (_pageSelected != -1)
					DeselectPage(_tabPages[_pageSelected]);

				// Change the actual selection
				_pageSelected = index;

				// Is the new page a valid one?
				if (_pageSelected != -1)
					SelectPage(_tabPages[_pageSelected]);

				// Fire the appropriate event
				RaiseSelectionChanged();
				Invalidate();
			}
		}
		#endregion
        
		#region Mouse &  Striger methogs.

        /// <summary>
        /// Returns true when hWnd is a visible, enabled button's own handle, after running that
        /// arrow's scroll, or when mousePos falls inside a visible button's bounds.
        /// </summary>
        private bool ControlWantDoubleClick(IntPtr hWnd, Point mousePos, Control check)
        {
	        if( check.Visible )
	        {
		        // Support Button trigger on this.SetStyle(ControlStyles.Selectable, false);
		        if( check.Enabled && ( hWnd == check.Handle ) )
		        {
			        if( check == this._leftArrow  ) 
				        OnLeftArrow( null, EventArgs.Empty)  ;
			        if( check == this._rightArrow  ) 
				        OnRightArrow( null, EventArgs.Empty );

			        return true;
		        }
		        else
		        {
			        Rectangle rectCheck;

                    Point pt = check.Location;
			        rectCheck = new Rectangle(pt.X,
				        check.Location.Y,
				        check.Width,
				        check.Height);

			        if( rectCheck.Contains( mousePos ) )
				        return true;
		        }
	        }

	        return false;
        }

		protected override void OnMouseUp( MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left && this._leftMouseDownDrag)
            {
                this._leftMouseDownDrag = false;
            }

			base.OnMouseUp(e);
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			InternalMouseDown(e );
		}

		private void InternalMouseDown( MouseEventArgs e )
		{
            Point pos = new Point(e.X, e.Y);

			for(int i=0; i<_tabPages.Count; i++)
			{
				Rectangle rect = (Rectangle)_tabRects[i];

				if( this._TabPosition == TabPositions.Left ||
					this._TabPosition == TabPositions.Right)
					rect.Y -= 6;

				if( rect.Contains(pos) )
				{
					// prevent mouse down eve't when click button
					if (_leftArrow.Visible)
					{
						// Mouse action on Tab
						if( pos.X >= this._leftArrow.Left )
							return;
					}
					else
						if (_closeButton.Visible)
					{
						// Mouse action on Tab
						if( pos.X >= this._closeButton.Left )
							return;
					}

					switch(e.Button)
					{
						case MouseButtons.Left:						
							// GetKeyState is negative while Ctrl is down. Ctrl-clicking a tab
							// other than the selected one toggles its multi-select flag without
							// changing the selection.
							if (Win32API.GetKeyState((int)Keys.ControlKey)<0 && this.EnableMultiSelect && !this._tabPages[i].Selected)
							{
								this._tabPages[i].MultiSelected = !this._tabPages[i].MultiSelected;
								this._multiSelectMode = this._tabPages[i].MultiSelected;

								// find multi-select tab page.
								for(int j=0; j<_tabPages.Count; j++)
								{
									// Multi-select mode stays on while any tab is still marked.
									// Only clearing the last marked tab turns it off.
									if (this._multiSelectMode)
										return;

									if (this._tabPages[j].MultiSelected)
									{
										this._multiSelectMode = true;
										return;
									}
								}
								return;
							}


							// A single click records the drag start point and selects the tab. A
							// double click only raises TabLeftDoubleClick.
							if( e.Clicks == 1 )
							{
								this._leftMouseDownPos = pos;	// DragDrop movement standard position.
								this._leftMouseDownDrag = true;

								// Select new page
								MovePageSelection( this._tabPages[i] );
								MakePageVisible( this._tabPages[i] );
							}
							else if( e.Clicks == 2 )
							{
								// Shortcut, double left mouse button with in tab range.
								if( this.TabLeftDoubleClick != null )
									this.TabLeftDoubleClick( this._tabPages[i], e );
							}
							break;

						case MouseButtons.Middle:
							// Shortcut, MiddleButton click on tab range.
							if( this.TabWheelClick != null )
								this.TabWheelClick( this._tabPages[i], e );
							break;

						case MouseButtons.Right:
							// Shortcut, RightButton click on tab range.
							if( this.TabRightClick != null )
								this.TabRightClick( this._tabPages[i], e );
							break;

						case MouseButtons.XButton1:
							// Shortcut, Mouse x1 trigger on tab range.
							if( this.TabX1Click != null )
								this.TabX1Click( this._tabPages[i], e );
							break;

						case MouseButtons.XButton2:
							// Shortcut, Mouse x2 trigger on tab range.
							if( this.TabX2Click != null )
								this.TabX2Click( this._tabPages[i], e );
							break;
					}
					return;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			
            Point mousePos = new Point(e.X, e.Y);
            
			if (e.Button == MouseButtons.Left)
			{
                if (this._leftMouseDownDrag)
                {
                    Tab tab = GetTabPageByPoint( mousePos );

                    if (tab != null && object.ReferenceEquals(tab, this.SelectedTab))
                        return;
        
				
                    // A drag starts only after the pointer moves more than 10 pixels on either
                    // axis from the press point, and not while it is still over the selected tab.
                    // In multi-select mode the payload is an ArrayList of the selected and marked
                    // tabs; otherwise it is the selected Tab.
                    if (10 < Math.Abs(this._leftMouseDownPos.X - mousePos.X) || 
                        10 < Math.Abs(this._leftMouseDownPos.Y - mousePos.Y))
                    {
                        // If Multiselect Mode
                        if (this._multiSelectMode)
                        {
                            // create new multi select tabpage arraylist.
                            ArrayList multiSelTabPages = new ArrayList();

                            for (int i = 0; i < this._tabPages.Count; i++)
                            {
                                if (this._tabPages[i].Selected || this._tabPages[i].MultiSelected)
                                {
                                    multiSelTabPages.Add(this._tabPages[i]);
                                }
                            }

                            this.DoDragDrop(multiSelTabPages, DragDropEffects.All);
                        }
                        else
                        {
                            this.DoDragDrop(this.SelectedTab, DragDropEffects.All);
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Hot tracking while dragging is drawn straight to the screen for themed top tabs only.
		/// The previous hot tab is redrawn normal and the new one hot.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevent) 
		{
			base.OnDragOver(drgevent);

			// Support Hot Track in theme mode
			if (VisualStyleAPI.EnableTheme && _TabPosition == 0)
			{
				Point ptc = new Point(drgevent.X, drgevent.Y);
				int tabIndex = GetTabIndexByPoint( this.PointToClient(ptc) );

				if (tabIndex != _hotTrackPage)
				{
					using( Graphics g = this.CreateGraphics() )
					{
						this.ClipDrawingTabs(g);

						// clear outmost tab.
						Rectangle newTabRect;
						if (0 <= this._hotTrackPage )
						{
							newTabRect = (Rectangle)this._tabRects[this._hotTrackPage];
							this.DrawTab( this._tabPages[this._hotTrackPage], newTabRect, g, false);
						}

						// set hot tab.
						this._hotTrackPage = tabIndex;
						if ( 0 <= this._hotTrackPage )
						{
							newTabRect = (Rectangle)this._tabRects[this._hotTrackPage];
							this.DrawTab( this._tabPages[this._hotTrackPage], newTabRect, g, true);
						}
					}
				}
			}
		}

		// v2005 Tab Selecting by MouseWheel
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);

			// Only wheel turns inside the tab strip count. With TabWheel on the wheel changes the
			// selection, and with Ctrl held it moves the selected tab. Otherwise it scrolls the
			// strip by one tab. A positive delta goes left.
			if (ClippingRectangle().Contains(e.X, e.Y))
			{
				// single move fast navigation tab.
				if (this._tabWheel) 
				{
					if( Win32API.GetKeyState((int)Keys.ControlKey)<0 )
					{
						if( e.Delta > 0 )
							MoveLeftTab();
						else
							MoveRightTab();
					}
					else
					{
						if( e.Delta > 0 )
							LeftTab();
						else
							RightTab();
					}
				}
				else
				{
					if (e.Delta > 0)
						LeftScroll();
					else
						RightScroll();
				}
			}
		}
		#endregion

		#region Events

		private void OnPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Only follows the system menu font while no custom font is in use.
            if (_defaultFont)
            {
				DefineFont(SystemInformation.MenuFont);
                _recalculate = true;
                Invalidate();
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FTabControl
            // 
            this.DoubleBuffered = true;
            this.Name = "FTabControl";
            this.ResumeLayout(false);
        }

		protected override void OnSystemColorsChanged(EventArgs e)
        {
            // Only follows system colors while BackColor is still SystemColors.Control.
            if (_defaultColor)
            {
                DefineBackColor(DefaultBackColor);
                _recalculate = true;
                Invalidate();
            }

            base.OnSystemColorsChanged(e);
        }

		protected override void OnDragDrop(DragEventArgs e)
		{
			// Dropping a single Tab onto another tab moves it to that tab's index.
			if( e.Data.GetDataPresent(typeof(Tab)) )
			{
				Point ptc = new Point(e.X, e.Y);
				ptc = this.PointToClient(ptc); // Convert from screen to client coordinates

				Tab tabPage = GetTabPageByPoint(ptc);
				if( tabPage != null )
				{
					Tab upperPage = (Tab)e.Data.GetData(typeof(Tab));

					MoveTab(GetTabIndex(upperPage), GetTabIndex(tabPage));
				}
			}
		}
										
		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);
			// The Move effect is used only for Tab payloads; any other data gets Copy.
			e.Effect = e.Data.GetDataPresent(typeof(Tab)) ? DragDropEffects.Move : DragDropEffects.Copy;
		}
		#endregion

		#region Public version 2005

		public virtual int TabWidth
		{
			get { return _tabWidth; }
			set 
			{
				if (this._tabWidth != value)
				{
					this._tabWidth = value;
					this._recalculate = true;
					Invalidate();
				}
			}
		}

		public virtual bool TabLoop
		{
			get { return this._tabLoop; }
			set { this._tabLoop = value; }
		}

		public virtual bool TabWheel
		{
			get { return this._tabWheel; }
			set { this._tabWheel = value; }
		}

		public virtual string ToolTipText
		{
			get { return this._ToolTipText.GetToolTip(this); }
			set { this._ToolTipText.SetToolTip(this, value); }
		}

        private void ToolTipText_Popup(object sender, PopupEventArgs e) 
        {
            if (!Config.Instance.TabOption.DisplayTooltip)
                e.Cancel = true;
        }

		/// <summary>v2005 extended LeftScroll by One Tab</summary>
		public void LeftScroll()
		{
			if (this._leftScroll)
			{
				_startPage --;
				this._recalculate = true;
				Invalidate();
			}
		}

		/// <summary>v2005 extended RightScroll by One Tab</summary>
		public void RightScroll()
		{
			if (this._rightScroll)
			{
			
				this._startPage ++;
				this._recalculate = true;
				Invalidate();
			}
		}

		/// <summary>v2005 extended navigate TabPage by one to left with wrap-around,  If tabLoop is true.</summary>
		public void LeftTab()
		{
			// At the first tab a ThroughLeft handler takes priority over TabLoop wrapping. With no
			// selection the index becomes -2, which SelectedIndex ignores.
			int index = this.SelectedIndex;

			// Selection of tab index
			if (index == 0)
			{
                if (this.ThroughLeft != null)
                {
                    this.ThroughLeft(this, EventArgs.Empty);
                    return;
                }
				else if (!this._tabLoop)
				    return;

				index = this.TabPages.Count-1;
			}
			else
			{
				index --;
			}

			this.SelectedIndex = index;
		}

		/// <summary>v2005 extended navigate TabPage by one to right with wrap-around, If tabLoop is true.</summary>
		public void RightTab()
		{
			int index = this.SelectedIndex;

			// Selection of tab index
			if (index >= this.TabPages.Count-1)
			{
                if (this.ThroughRight != null)
                {
                    this.ThroughRight(this, EventArgs.Empty);
                    return;
                }
				else if (!this._tabLoop)
					return;

				index = 0;
			}
			else
			{
				index ++;
			}

			this.SelectedIndex = index;
		}

		/// <summary>v2005 extended TabIndex Move(change)</summary>
		public void MoveTab(int srcIndex, int destIndex)
		{
			if (srcIndex == destIndex)
				return;

			// Do not fire SelectionChanged event
			this.DisableSelectionChangeEvent = true;

			// Tab Change
			Tab tab = this.TabPages[srcIndex];
			// Removing the tab deselects it and raises SelectionChanged, so its Selected state is
			// saved here and set again after reinsertion.
			bool bSelTab = tab.Selected;
			
			// destIndex applies to the list after removal. Example: moving index 1 to 3 in A B C D
			// gives A C D B.
			this.TabPages.RemoveAt(srcIndex);
			this.TabPages.Insert(destIndex, tab);
			this.DisableSelectionChangeEvent = false;

			// restore selection
			if (bSelTab)
				tab.Selected = bSelTab;
		}

		/// <summary>f2005 extended move Shift selected tabpage to left, Restraints to TabLoop.</summary>
		public void MoveLeftTab()
		{
			int dest;

			if (this.SelectedIndex == 0)
			{
				if( !this._tabLoop )
					return;
				dest = this.TabPages.Count-1;
			}
			else
			{
				dest = this.SelectedIndex-1;
			}

			MoveTab(this.SelectedIndex, dest);
		}

		/// <summary>f2005 extended move Shift selected tabpage to right, Restraints to TabLoop.</summary>
		public void MoveRightTab()
		{
			int dest;

			if (this.SelectedIndex == this.TabPages.Count-1)
			{
				if (!this._tabLoop)
					return;

				dest = 0;
			}
			else
			{
				dest = this.SelectedIndex+1;
			}

			MoveTab(this.SelectedIndex, dest);	
		}

		// v2005 DragDrop Support =================================
		// Help Methods
		private Tab GetTabPageByPoint(Point pt)
		{
			int index = GetTabIndexByPoint(pt);

			if (0 <= index)
				return this.TabPages[index];
			else
				return null;
		}

        private int GetTabIndexByPoint(Point pt)
        {
            int index = 0;

            foreach( Tab page in this.TabPages )
            {
                // Indexes _tabRects in step with the pages; sentinel rectangles never match.
                Rectangle rect = (Rectangle)this._tabRects[index];

                if (rect.Contains(pt))
                    return index;

                index++;
            }
            return -1;
        }
		#endregion


		#region Helper class : HostPanel
		protected class HostPanel : Panel
		{
			public HostPanel()
			{
                this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            }

			/// <summary>
			/// Every hosted page is kept at exactly the panel's size.
			/// </summary>
			protected override void OnResize(EventArgs e)
			{
				// Need to make sure all Tabs are the same size
				foreach(Control ctrl in this.Controls)
					ctrl.Size = this.Size;

				base.OnResize(e);
			}
		}
		#endregion
	}
}
