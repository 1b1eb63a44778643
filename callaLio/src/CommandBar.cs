using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace callaLio
{
	/// <summary>
	/// ツールバー。Items の CommandBarItem をボタンとして並べ、ドロップダウンはメニューとして開きます。
	/// While its window has a handle it also watches the keyboard and mouse messages of the form
	/// it sits in: CheckFocus, CheckInput and the items' shortcut keys for keys, MouseHook and
	/// WheelClick for the mouse.
	/// </summary>
	public class CommandBar : ToolStrip, IMessageFilter
	{
		public delegate void MouseHookEventHandler(MouseHookEventArgs e);

		private const int WM_KEYDOWN = 0x0100;
		private const int WM_SYSKEYDOWN = 0x0104;
		private const int WM_MOUSEFIRST = 0x0200;
		private const int WM_MBUTTONDOWN = 0x0207;
		private const int WM_MOUSELAST = 0x020E;

		private readonly CommandBarItemCollection items = new CommandBarItemCollection();
		private readonly List<CommandBarItem> shown = new List<CommandBarItem>();
		private bool updating;
		private int maxMenuWidth = -1;
		/// <summary>
		/// The drop-down menu opened last.
		/// </summary>
		private ContextMenuStrip dropDownMenu;

		/// <summary>
		/// The hint key and whether hint mode is on; kept here for the host's key handling.
		/// </summary>
		public Keys captureKey;
		public bool captureUp;

		/// <summary>
		/// Asked first for each key; Handled skips CheckInput (the shortcuts still run).
		/// </summary>
		public event KeyEventHandler CheckFocus;
		/// <summary>
		/// Each key of the form before the items' shortcuts; Handled swallows the key.
		/// </summary>
		public event KeyEventHandler CheckInput;
		/// <summary>
		/// Something dropped on a link bar; sender is the folder item it goes to (Path), or an item
		/// whose Name is the folder holding the bar's links.
		/// </summary>
		public event DragEventHandler FileDrop;
		/// <summary>
		/// Raised before each drop-down menu opens.
		/// </summary>
		public event EventHandler MenuPopup;
		public event MouseHookEventHandler MouseHook;
		/// <summary>
		/// A middle button press in the form; Cancel swallows it.
		/// </summary>
		public event CancelEventHandler WheelClick;
		/// <summary>
		/// Raised for every button press on the bar, over its buttons too, in bar coordinates.
		/// </summary>
		public new event MouseEventHandler MouseDown;

		public CommandBar() : this(CommandBarStyle.ToolBar)
		{
		}

		public CommandBar(CommandBarStyle style)
		{
			GripStyle = ToolStripGripStyle.Hidden;
			AllowDrop = (CommandBarStyle.LinkBar == style);
			items.Changed += new EventHandler(OnItemsChanged);
		}

		public new CommandBarItemCollection Items
		{
			get { return items; }
		}

		/// <summary>
		/// While true, changes of Items are not shown; setting it false shows them.
		/// </summary>
		public bool Updating
		{
			get { return updating; }
			set
			{
				updating = value;
				if (!updating)
					UpdateItems();
			}
		}

		/// <summary>
		/// Widest caption, in pixels, of menu items with UseMenuMaxWidth; -1 for no limit.
		/// </summary>
		public int MaxMenuWidth
		{
			get { return maxMenuWidth; }
			set { maxMenuWidth = value; }
		}

		/// <summary>
		/// The checked item; setting it checks that item only.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				for (int i = 0; i < items.Count; i++)
					if (items[i].Checked)
						return i;
				return -1;
			}
			set
			{
				for (int i = 0; i < items.Count; i++)
					items[i].Checked = (i == value);
			}
		}

		public CommandBarItem SelectedItem
		{
			get
			{
				int index = SelectedIndex;
				return (index < 0) ? null : items[index];
			}
		}

		public void ShowCursor()
		{
			Cursor.Show();
		}

		/// <summary>
		/// Rebuilds the buttons from Items.
		/// </summary>
		public void UpdateItems()
		{
			SuspendLayout();
			foreach (CommandBarItem item in shown)
				item.Changed -= new EventHandler(OnItemChanged);
			shown.Clear();
			base.Items.Clear();
			for (int i = 0; i < items.Count; i++)
			{
				base.Items.Add(CreateButton(items[i]));
				shown.Add(items[i]);
				items[i].Changed += new EventHandler(OnItemChanged);
			}
			ResumeLayout();
			if (Parent != null)
				Parent.PerformLayout();
		}

		/// <summary>
		/// Opens the drop-down of one of the bar's items as its arrow would.
		/// </summary>
		public void TrackDropDown(CommandBarItem item)
		{
			ToolStripItem button = ButtonOf(item);
			OpenDropDown(item, (button == null) ? Rectangle.Empty : button.Bounds);
		}

		/// <summary>
		/// Shows items as a menu at point, in the client coordinates of control.
		/// </summary>
		public void TrackDropDownChild(Control control, Point point, CommandBarItemCollection items)
		{
			ShowMenu(items, control.PointToScreen(point), -1);
		}

		public void TrackDropDownChild(Point point, CommandBarItemCollection items)
		{
			TrackDropDownChild(point, items, -1);
		}

		/// <summary>
		/// The menu opens with the item at index selected, its sub-menu open.
		/// </summary>
		public void TrackDropDownChild(Point point, CommandBarItemCollection items, int index)
		{
			ShowMenu(items, PointToScreen(point), index);
		}

		/// <summary>
		/// Below the button whose sub-items these are, else at the mouse pointer.
		/// </summary>
		public void TrackDropDownChild(CommandBarItemCollection items)
		{
			foreach (ToolStripItem button in base.Items)
				if (((CommandBarItem)button.Tag).Items == items)
				{
					TrackDropDownChild(new Point(button.Bounds.Left, button.Bounds.Bottom), items);
					return;
				}
			ShowMenu(items, Cursor.Position, -1);
		}

		private static Type ButtonType(CommandBarItem item)
		{
			switch (item.Style)
			{
				case CommandBarItemStyle.Separator:
					return typeof(ToolStripSeparator);
				case CommandBarItemStyle.SplitButton:
					return typeof(ToolStripSplitButton);
				case CommandBarItemStyle.DropDown:
					// A drop-down item with a command of its own gets a separate arrow.
					return item.HasClick ? typeof(ToolStripSplitButton) : typeof(ToolStripDropDownButton);
				case CommandBarItemStyle.DropDownButton:
					return typeof(ToolStripDropDownButton);
			}
			return typeof(ToolStripButton);
		}

		private ToolStripItem CreateButton(CommandBarItem item)
		{
			ToolStripItem button = (ToolStripItem)Activator.CreateInstance(ButtonType(item));
			button.Tag = item;
			if (button is ToolStripSplitButton)
				((ToolStripSplitButton)button).ButtonClick += delegate { item.PerformClick(); };
			else if (button is ToolStripButton)
				button.Click += delegate { item.PerformClick(); };
			if (button is ToolStripDropDownItem)
				((ToolStripDropDownItem)button).DropDownOpening += delegate { OpenDropDown(item, button.Bounds); };
			if (!(button is ToolStripSeparator))
				ApplyItem(button);
			return button;
		}

		private void ApplyItem(ToolStripItem button)
		{
			CommandBarItem item = (CommandBarItem)button.Tag;
			button.Text = item.Text;
			button.Image = ToBitmap(item.Image);
			button.Enabled = item.Enabled;
			if (button is ToolStripButton)
				((ToolStripButton)button).Checked = item.Checked;
		}

		private ToolStripItem ButtonOf(CommandBarItem item)
		{
			foreach (ToolStripItem button in base.Items)
				if (button.Tag == item)
					return button;
			return null;
		}

		/// <summary>
		/// An item with DropDown handlers opens its own menu; otherwise its sub-items show below
		/// the button.
		/// </summary>
		private void OpenDropDown(CommandBarItem item, Rectangle bounds)
		{
			if (item.HasDropDown)
				item.PerformDropDown();
			else
				ShowMenu(item.Items, PointToScreen(new Point(bounds.Left, bounds.Bottom)), -1);
		}

		private void ShowMenu(CommandBarItemCollection menuItems, Point screen, int index)
		{
			if (MenuPopup != null)
				MenuPopup(this, EventArgs.Empty);
			// The previous menu may be the one whose item click led here, so it goes once idle.
			ContextMenuStrip old = dropDownMenu;
			if (old != null)
			{
				EventHandler dispose = null;
				dispose = delegate { Application.Idle -= dispose; old.Dispose(); };
				Application.Idle += dispose;
			}
			dropDownMenu = new ContextMenuStrip();
			AddMenuItems(dropDownMenu.Items, menuItems);
			dropDownMenu.Show(screen);
			if (0 <= index && index < dropDownMenu.Items.Count)
			{
				dropDownMenu.Items[index].Select();
				ToolStripMenuItem sub = dropDownMenu.Items[index] as ToolStripMenuItem;
				if (sub != null && sub.HasDropDownItems)
					sub.ShowDropDown();
			}
		}

		private void AddMenuItems(ToolStripItemCollection target, CommandBarItemCollection source)
		{
			for (int i = 0; i < source.Count; i++)
			{
				CommandBarItem item = source[i];
				if (CommandBarItemStyle.Separator == item.Style)
				{
					target.Add(new ToolStripSeparator());
					continue;
				}
				ToolStripMenuItem menu = new ToolStripMenuItem(MenuText(item), ToBitmap(item.Image));
				menu.Checked = item.Checked;
				menu.Enabled = item.Enabled;
				if (Keys.None != item.Shortcut)
					menu.ShortcutKeyDisplayString = new KeysConverter().ConvertToString(item.Shortcut);
				menu.MouseEnter += delegate { item.PerformSelect(); };
				if (0 < item.Items.Count)
				{
					// Sub-menus are filled when they open, so a large favorites tree costs
					// nothing until it is shown; the placeholder gives the item its arrow.
					bool filled = false;
					menu.DropDownItems.Add(new ToolStripSeparator());
					menu.DropDownOpening += delegate
					{
						if (filled)
							return;
						filled = true;
						menu.DropDownItems.Clear();
						AddMenuItems(menu.DropDownItems, item.Items);
					};
				}
				else
					menu.Click += delegate { item.PerformClick(); };
				target.Add(menu);
			}
		}

		private string MenuText(CommandBarItem item)
		{
			string text = item.Text;
			if (!item.UseMenuMaxWidth || maxMenuWidth <= 0 || text == null)
				return text;
			string cut = text;
			for (int n = text.Length; 1 < n && maxMenuWidth < TextRenderer.MeasureText(cut, SystemInformation.MenuFont).Width; n--)
				cut = text.Substring(0, n - 1) + "...";
			return cut;
		}

		/// <summary>
		/// A copy, so the owner of the item's Image or Icon may dispose it.
		/// </summary>
		private static Image ToBitmap(object image)
		{
			if (image is Icon)
				return ((Icon)image).ToBitmap();
			if (image is Image)
				return new Bitmap((Image)image);
			return null;
		}

		private void OnItemsChanged(object sender, EventArgs e)
		{
			if (!updating)
				UpdateItems();
		}

		private void OnItemChanged(object sender, EventArgs e)
		{
			ToolStripItem button = ButtonOf((CommandBarItem)sender);
			if (button == null)
				return;
			if (button.GetType() != ButtonType((CommandBarItem)sender))
				UpdateItems();
			else if (!(button is ToolStripSeparator))
				ApplyItem(button);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (MouseDown != null)
				MouseDown(this, e);
		}

		/// <summary>
		/// Right and middle clicks go to the item's RightClick and wheel-click handlers, with the
		/// button's index in Delta.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			ToolStripItem button = GetItemAt(e.Location);
			base.OnMouseUp(e);
			if (button != null && MouseButtons.Left != e.Button)
				((CommandBarItem)button.Tag).PerformMouseClick(new MouseEventArgs(e.Button, 1, e.X, e.Y, base.Items.IndexOf(button)));
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			if (FileDrop != null)
				e.Effect = DragDropEffects.Copy;
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			CommandBarItem target = DropTarget(PointToClient(new Point(e.X, e.Y)));
			if (target != null && FileDrop != null)
				FileDrop(target, e);
		}

		/// <summary>
		/// A folder button takes the drop itself; anywhere else it goes to the folder that holds
		/// the bar's links.
		/// </summary>
		private CommandBarItem DropTarget(Point point)
		{
			ToolStripItem button = GetItemAt(point);
			CommandBarItem item = (button == null) ? null : (CommandBarItem)button.Tag;
			if (item != null && item.Path != null && CommandBarItemStyle.Command != item.Style)
				return item;
			for (int i = 0; i < items.Count; i++)
			{
				string path = items[i].Path;
				int slash = (path == null) ? -1 : path.LastIndexOfAny(new char[] { '\\', '/' });
				if (0 < slash)
				{
					CommandBarItem folder = new CommandBarItem();
					folder.Name = path.Substring(0, slash);
					return folder;
				}
			}
			return null;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			Application.AddMessageFilter(this);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			Application.RemoveMessageFilter(this);
			base.OnHandleDestroyed(e);
		}

		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			Control target = Control.FromChildHandle(m.HWnd);
			if (TopLevelControl == null || target == null || target.TopLevelControl != TopLevelControl)
				return false;
			if (WM_KEYDOWN == m.Msg || WM_SYSKEYDOWN == m.Msg)
			{
				Keys keyData = ((Keys)m.WParam.ToInt32() & Keys.KeyCode) | ModifierKeys;
				KeyEventArgs focus = new KeyEventArgs(keyData);
				if (CheckFocus != null)
					CheckFocus(this, focus);
				if (!focus.Handled && CheckInput != null)
				{
					KeyEventArgs e = new KeyEventArgs(keyData);
					CheckInput(this, e);
					if (e.Handled)
						return true;
				}
				return RunShortcut(items, keyData);
			}
			if (WM_MOUSEFIRST <= m.Msg && m.Msg <= WM_MOUSELAST)
			{
				if (MouseHook != null)
				{
					MouseHookEventArgs e = new MouseHookEventArgs(m);
					MouseHook(e);
					m = e.msg;
					if (e.hooked)
						return true;
				}
				if (WM_MBUTTONDOWN == m.Msg && WheelClick != null)
				{
					CancelEventArgs e = new CancelEventArgs();
					WheelClick(this, e);
					return e.Cancel;
				}
			}
			return false;
		}

		/// <summary>
		/// The first enabled item, at any depth, with the key among its shortcuts runs its command,
		/// or opens its drop-down when it has none.
		/// </summary>
		private bool RunShortcut(CommandBarItemCollection source, Keys keyData)
		{
			for (int i = 0; i < source.Count; i++)
			{
				CommandBarItem item = source[i];
				if (item.Enabled && 0 <= Array.IndexOf(item.Shortcuts, keyData))
				{
					if (item.HasClick)
						item.PerformClick();
					else
						TrackDropDown(item);
					return true;
				}
				if (RunShortcut(item.Items, keyData))
					return true;
			}
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && dropDownMenu != null)
				dropDownMenu.Dispose();
			base.Dispose(disposing);
		}
	}
}
