using System;
using System.Drawing;
using System.Windows.Forms;
using callaLio;
using fub.Controls;
using Xunit;

namespace fub.Tests
{
	public class TabControlTests
	{
		[Fact]
		public void FTabControl_moves_closes_and_steps_through_its_tabs()
		{
			using (Form form = new Form())
			{
				FTabControl tabs = new FTabControl();
				tabs.Dock = DockStyle.Fill;
				tabs.TabWidth = 100;
				form.Controls.Add(tabs);
				form.Show();
				Tab a = new Tab("a"), b = new Tab("b"), c = new Tab("c");
				tabs.TabPages.Add(a);
				tabs.TabPages.Add(b);
				tabs.TabPages.Add(c);
				// The first tab added becomes the selected one.
				Assert.Same(a, tabs.SelectedTab);

				// Moving keeps the selection on the moved tab, whose index follows it to 2.
				tabs.MoveTab(0, 2);
				Assert.Equal(new Tab[] { b, c, a }, new Tab[] { tabs.TabPages[0], tabs.TabPages[1], tabs.TabPages[2] });
				Assert.Same(a, tabs.SelectedTab);
				Assert.Equal(2, tabs.SelectedIndex);

				// Removing the selected last tab selects the tab now last, c at index 1.
				tabs.TabPages.Remove(a);
				Assert.Equal(2, tabs.TabPages.Count);
				Assert.Same(c, tabs.SelectedTab);
				Assert.True(c.Selected);

				tabs.LeftTab();
				Assert.Same(b, tabs.SelectedTab);
				// Without TabLoop, LeftTab on the first tab stays put.
				tabs.LeftTab();
				Assert.Same(b, tabs.SelectedTab);
				tabs.TabLoop = true;
				// With TabLoop, left from the first tab wraps to the last, and right from the last
				// wraps to the first.
				tabs.LeftTab();
				Assert.Same(c, tabs.SelectedTab);
				tabs.RightTab();
				Assert.Same(b, tabs.SelectedTab);
			}
		}

		[Fact]
		public void AddressBar_raises_EnterPressed_with_the_typed_address()
		{
			using (Form form = new Form())
			{
				AddressBar bar = new AddressBar(false, new Bitmap(16, 16));
				form.Controls.Add(bar);
				form.Show();
				string entered = null;
				bar.EnterPressed += delegate { entered = bar.URL; };
				TextBox box = (TextBox)bar.Controls.Find("cmbAddress", true)[0];
				box.Focus();
				bar.URL = "http://localhost/";
				// 0x0100 is WM_KEYDOWN; a true return means the box handled Return itself.
				Message enter = Message.Create(box.Handle, 0x0100, (IntPtr)Keys.Return, IntPtr.Zero);
				Assert.True(box.PreProcessMessage(ref enter));
				Assert.Equal("http://localhost/", entered);
			}
		}
	}
}
