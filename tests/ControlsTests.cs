using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using callaLio;
using Xunit;

namespace fub.Tests
{
	public class ControlsTests
	{
		[Fact]
		public void CommandBar_buttons_run_their_commands_and_drop_downs_list_the_children()
		{
			List<string> run = new List<string>();
			EventHandler click = delegate(object sender, EventArgs e) { run.Add(((CommandBarItem)sender).Name); };
			using (Form form = new Form())
			{
				CommandBar bar = new CommandBar(CommandBarStyle.ToolBar);
				form.Controls.Add(bar);
				form.Show();
				CommandBarItem caret = new CommandBarItem(null, "キャレット", "CaretMode", click);
				caret.Checked = true;
				CommandBarItem menu = new CommandBarItem(null, "メニュー", CommandBarItemStyle.DropDown);
				menu.Items.Add(new CommandBarItem("新しいタブ(&T)", "NewTab", click, Keys.F2));
				menu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				menu.Items.Add(new CommandBarItem("閉じる(&C)", "CloseTab", click));
				bar.Items.AddRange(new CommandBarItem[] {
					new CommandBarItem(null, "戻る", "GoBack", click), new CommandBarItem(CommandBarItemStyle.Separator), caret, menu });

				// A CommandBar is a ToolStrip, and each CommandBarItem becomes a strip item in the
				// same order.
				ToolStrip strip = bar;
				strip.Items[0].PerformClick();
				Assert.IsType<ToolStripSeparator>(strip.Items[1]);
				Assert.True(((ToolStripButton)strip.Items[2]).Checked);
				// A later change to the CommandBarItem carries over to the strip's button.
				caret.Checked = false;
				Assert.False(((ToolStripButton)strip.Items[2]).Checked);

				// The drop-down is filled from the children, separators included, so it holds 3
				// items.
				bar.TrackDropDownChild(menu.Items);
				ToolStripItemCollection shown = ((ContextMenuStrip)Reflect.Get(bar, "dropDownMenu")).Items;
				Assert.Equal(3, shown.Count);
				Assert.Equal("新しいタブ(&T)", shown[0].Text);
				Assert.IsType<ToolStripSeparator>(shown[1]);
				shown[2].PerformClick();

				// A key of the form goes to CheckInput first, then to the items' shortcuts.
				List<Keys> seen = new List<Keys>();
				// Only F5 is marked handled here, so F2 falls through to NewTab's shortcut.
				bar.CheckInput += delegate(object sender, KeyEventArgs e) { seen.Add(e.KeyData); e.Handled = (Keys.F5 == e.KeyCode); };
				// 0x0100 is WM_KEYDOWN, with the key in wParam.
				Message f5 = Message.Create(form.Handle, 0x0100, (IntPtr)Keys.F5, IntPtr.Zero);
				Message f2 = Message.Create(form.Handle, 0x0100, (IntPtr)Keys.F2, IntPtr.Zero);
				// Both keys are consumed: F5 by CheckInput, F2 by the shortcut.
				Assert.True(((IMessageFilter)bar).PreFilterMessage(ref f5));
				Assert.True(((IMessageFilter)bar).PreFilterMessage(ref f2));
				Assert.Equal(new[] { Keys.F5, Keys.F2 }, seen.ToArray());
				// Clicks ran in order: the GoBack button, then CloseTab from the drop-down, then
				// NewTab from the F2 key.
				Assert.Equal(new[] { "GoBack", "CloseTab", "NewTab" }, run.ToArray());
			}
		}

		[Fact]
		public void ReBar_hides_and_shows_a_band_by_its_id()
		{
			using (Form form = new Form())
			{
				ReBar rebar = new ReBar();
				form.Controls.Add(rebar);
				form.Show();
				TextBox address = new TextBox();
				rebar.Bands.Add(new CommandBar(), "Toolbar", -1, true, true);
				// A width saved from a wider window: the last band of the row gives way to the window.
				rebar.Bands.Add(address, "Addressbar", 3000, true, true);
				int height = rebar.Height;
				Assert.Equal(rebar.ClientSize.Width, rebar.GetBandRect(1).Right);

				rebar.HideBand("Addressbar");
				Assert.False(address.Visible);
				Assert.False(rebar.Bands.GetBandVisible(1));
				// Hiding the band must shrink the rebar and give the band an empty rectangle.
				Assert.True(rebar.Height < height);
				Assert.True(rebar.GetBandRect(1).IsEmpty);

				rebar.ShowBand("Addressbar");
				Assert.True(address.Visible);
				Assert.Equal(height, rebar.Height);
				// GetRealIndex maps the Bands index to the band's position; shown again, the band
				// starts at the left edge.
				Assert.Equal(0, rebar.GetBandRect(rebar.GetRealIndex(rebar.Bands[1])).X);
				Assert.Equal("Addressbar", rebar.Bands.GetID(1));
			}
		}
	}
}
