using System;
using System.Drawing;
using System.Windows.Forms;

namespace callaLio
{
	/// <summary>
	/// ツールバーのボタン、またはメニューの項目。CommandBar がボタンやメニュー項目として表示します。
	/// </summary>
	public class CommandBarItem
	{
		private string text;
		private object image;
		private bool isChecked;
		private bool enabled = true;
		private CommandBarItemStyle style = CommandBarItemStyle.Command;
		private Keys[] shortcuts = new Keys[] { Keys.None };
		private readonly bool confirm;
		private readonly CommandBarItemCollection items = new CommandBarItemCollection();

		/// <summary>
		/// Name is the command that the click handler runs; Path a file or ID the command works on.
		/// </summary>
		public string Name;
		public string Path;
		public object Memo;
		public bool BarBreak;
		public bool UseMenuMaxWidth;

		public event EventHandler Click;
		public event EventHandler DropDown;
		public event EventHandler Select;
		public event MouseEventHandler RightClick;
		private event MouseEventHandler WheelClick;
		/// <summary>
		/// Raised when Text, Image, Checked, Enabled or Style change, so bars showing the item follow.
		/// </summary>
		internal event EventHandler Changed;

		public CommandBarItem() { }
		public CommandBarItem(string text) { this.text = text; }
		public CommandBarItem(CommandBarItemStyle style) { this.style = style; }
		public CommandBarItem(string text, EventHandler click) { this.text = text; Click += click; }
		public CommandBarItem(string text, string tag, EventHandler click) : this(text, click) { Name = tag; }
		public CommandBarItem(string text, string tag, EventHandler click, Keys shortcut) : this(text, tag, click) { Shortcut = shortcut; }
		public CommandBarItem(string text, EventHandler click, Keys shortcut, string name, string path) : this(text, name, click, shortcut) { Path = path; }
		public CommandBarItem(string text, EventHandler click, Keys[] shortcuts, string name, string file, bool confirm) : this(text, name, click)
		{
			this.shortcuts = shortcuts;
			Path = file;
			this.confirm = confirm;
		}
		public CommandBarItem(string text, EventHandler click, MouseEventHandler wheelClick, MouseEventHandler rightClick) : this(text, click)
		{
			WheelClick += wheelClick;
			RightClick += rightClick;
		}
		public CommandBarItem(Image image, EventHandler click) { this.image = image; Click += click; }
		public CommandBarItem(Image image, string text, EventHandler click, MouseEventHandler rightClick) : this(image, click)
		{
			this.text = text;
			RightClick += rightClick;
		}
		public CommandBarItem(Image image, string text, string tag, EventHandler click) : this(image, click)
		{
			this.text = text;
			Name = tag;
		}
		public CommandBarItem(Image image, string text, CommandBarItemStyle style)
		{
			this.image = image;
			this.text = text;
			this.style = style;
		}

		public string Text
		{
			get { return text; }
			set { text = value; OnChanged(); }
		}

		/// <summary>
		/// An Image or an Icon; bars draw a copy, so the caller may dispose it after showing a menu.
		/// </summary>
		public object Image
		{
			get { return image; }
			set { image = value; OnChanged(); }
		}

		public bool Checked
		{
			get { return isChecked; }
			set { isChecked = value; OnChanged(); }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; OnChanged(); }
		}

		public CommandBarItemStyle Style
		{
			get { return style; }
			set { style = value; OnChanged(); }
		}

		/// <summary>
		/// The first of the item's shortcut keys; setting it replaces them all.
		/// </summary>
		public Keys Shortcut
		{
			get { return shortcuts[0]; }
			set { shortcuts = new Keys[] { value }; }
		}

		internal Keys[] Shortcuts
		{
			get { return shortcuts; }
		}

		/// <summary>
		/// True when the command asks the user before it runs.
		/// </summary>
		public bool Confirm
		{
			get { return confirm; }
		}

		public CommandBarItemCollection Items
		{
			get { return items; }
		}

		internal bool HasClick
		{
			get { return Click != null; }
		}

		internal bool HasDropDown
		{
			get { return DropDown != null; }
		}

		/// <summary>
		/// Bounds of the button at index among the items of the bar whose window is hwnd, in the
		/// bar's client coordinates; empty when there is no such bar or button.
		/// </summary>
		public Rectangle ItemRectangle(IntPtr hwnd, int index)
		{
			ToolStrip bar = Control.FromHandle(hwnd) as ToolStrip;
			if (bar == null || index < 0 || bar.Items.Count <= index)
				return Rectangle.Empty;
			return bar.Items[index].Bounds;
		}

		internal void PerformClick()
		{
			if (Click != null && enabled)
				Click(this, EventArgs.Empty);
		}

		internal void PerformDropDown()
		{
			if (DropDown != null)
				DropDown(this, EventArgs.Empty);
		}

		internal void PerformSelect()
		{
			if (Select != null)
				Select(this, EventArgs.Empty);
		}

		/// <summary>
		/// e.Delta carries the index of the button in its bar.
		/// </summary>
		internal void PerformMouseClick(MouseEventArgs e)
		{
			MouseEventHandler handler = e.Button == MouseButtons.Right ? RightClick : e.Button == MouseButtons.Middle ? WheelClick : null;
			if (handler != null)
				handler(this, e);
		}

		private void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
