using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace fub.Controls
{
	/// <summary>
	/// A flat button showing one image of an ImageList (another one while disabled), with a border
	/// only while the mouse is over it. With AutoRepeat, Click comes on the press and then
	/// repeatedly while the button is held.
	/// </summary>
	public class InertButton : Control
	{
		private readonly ImageList _imageList;
		private readonly int _imageIndexEnabled;
		private readonly int _imageIndexDisabled;
		private readonly Timer _repeat = new Timer();
		private ImageAttributes _imageAttributes;
		private bool _autoRepeat;
		private bool _mouseOver;
		private bool _pushed;

		public InertButton(ImageList imageList, int imageIndexEnabled)
			: this(imageList, imageIndexEnabled, imageIndexEnabled)
		{
		}

		public InertButton(ImageList imageList, int imageIndexEnabled, int imageIndexDisabled)
		{
			_imageList = imageList;
			_imageIndexEnabled = imageIndexEnabled;
			_imageIndexDisabled = imageIndexDisabled;
			// User painting with double buffering avoids flicker on hover redraws.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// StandardClick is off, so Click comes only from OnMouseUp or the repeat timer.
			SetStyle(ControlStyles.StandardClick | ControlStyles.Selectable, false);
			_repeat.Tick += new EventHandler(OnRepeat);
		}

		public bool AutoRepeat
		{
			get { return _autoRepeat; }
			set { _autoRepeat = value; }
		}

		/// <summary>
		/// Applied when the image is drawn (the tab control remaps its colours).
		/// </summary>
		public ImageAttributes ImageAttributes
		{
			get { return _imageAttributes; }
			set { _imageAttributes = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			int index = Enabled ? _imageIndexEnabled : _imageIndexDisabled;
			// An index outside the list draws no image, only the border.
			if (0 <= index && index < _imageList.Images.Count)
			{
				Image image = _imageList.Images[index];
				Rectangle dest = new Rectangle((Width - image.Width) / 2, (Height - image.Height) / 2, image.Width, image.Height);
				e.Graphics.DrawImage(image, dest, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, _imageAttributes);
			}
			if (Enabled && _mouseOver)
				ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, _pushed ? Border3DStyle.SunkenOuter : Border3DStyle.RaisedInner);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			_mouseOver = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_mouseOver = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Only the left button presses the button.
			if (MouseButtons.Left != e.Button)
				return;
			_pushed = true;
			Invalidate();
			if (_autoRepeat)
			{
				// With AutoRepeat, the first Click fires on the press itself.
				OnClick(EventArgs.Empty);
				// KeyboardDelay runs from 0 to 3, giving an initial wait of 250 to 1000 ms. Later
				// ticks come every 50 ms.
				_repeat.Interval = SystemInformation.KeyboardDelay * 250 + 250;
				_repeat.Start();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// A normal click needs the release inside the button. With AutoRepeat the press
			// already clicked, so the release does not.
			bool click = _pushed && !_autoRepeat && ClientRectangle.Contains(e.Location);
			_pushed = false;
			_repeat.Stop();
			Invalidate();
			if (click)
				OnClick(EventArgs.Empty);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// Disabling stops repeating at once.
			if (!Enabled)
				_repeat.Stop();
			Invalidate();
			base.OnEnabledChanged(e);
		}

		private void OnRepeat(object sender, EventArgs e)
		{
			_repeat.Interval = 50;
			// Repeats fire only while the cursor stays over the button.
			if (Enabled && _pushed && ClientRectangle.Contains(PointToClient(Cursor.Position)))
				OnClick(EventArgs.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_repeat.Dispose();
			base.Dispose(disposing);
		}
	}
}
