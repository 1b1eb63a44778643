using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AxSHDocVw;
using fubhtml;
using Xunit;

namespace fub.Tests
{
	public class BrowserTabsTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "fub-tabs-" + Path.GetRandomFileName());
		readonly Form form = new Form();
		readonly GroupTabControl groupTab;

		public BrowserTabsTests()
		{
			Directory.CreateDirectory(dir);
			foreach (string name in new[] { "a", "b", "c", "match" })
				File.WriteAllText(Page(name), "<html><head><title>" + name + "</title></head><body><a href='c.html'>c</a></body></html>");
			Reflect.ReadConfig(dir);
			groupTab = new GroupTabControl();
			groupTab.Dock = DockStyle.Fill;
			form.Controls.Add(groupTab);
			form.Show();
		}

		public void Dispose()
		{
			Reflect.Set(Reflect.Config, "MatchingFilter", null);
			form.Dispose();
			Directory.Delete(dir, true);
		}

		string Page(string name)
		{
			return Path.Combine(dir, name + ".html");
		}

		string Url(string name)
		{
			return new Uri(Page(name)).AbsoluteUri;
		}

		// The stand-in browser loads from the message loop.
		static void Wait(Func<bool> done)
		{
			for (int i = 0; i < 500 && !done(); i++) {
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done());
		}

		static string[] Urls(BrowserTabControl btc)
		{
			return Enumerable.Range(0, btc.TabPages.Count).Select(i => btc.TabFromIndex(i).URL).ToArray();
		}

		BrowserTabControl OpenABC()
		{
			BrowserTabControl btc = groupTab.OpenGroup("untitled", new[] { Page("a"), Page("b"), Page("c") }, true, true, true);
			Wait(() => Urls(btc).SequenceEqual(new[] { Url("a"), Url("b"), Url("c") }));
			return btc;
		}

		[Fact]
		public void Tabs_close_left_right_and_others_links_of_a_locked_tab_open_anew_and_a_closed_tab_comes_back()
		{
			BrowserTabControl btc = OpenABC();
			int closed = 0;
			groupTab.AddClosedList += delegate { closed++; };

			btc.CloseRightTab(1);
			Assert.Equal(new[] { Url("a"), Url("b") }, Urls(btc));
			btc.CloseLeftTab(1);
			Assert.Equal(new[] { Url("b") }, Urls(btc));
			btc.InsertTabs(new[] { Page("a"), Page("c") }, false, false);
			Wait(() => Urls(btc).SequenceEqual(new[] { Url("b"), Url("a"), Url("c") }));
			btc.CloseOtherTab(0);
			Assert.Equal(new[] { Url("b") }, Urls(btc));
			Assert.Equal(4, closed);

			BrowserTabPage b = btc.ActiveTab;
			btc.LockTab();
			foreach (IHTMLElement link in b.getDocument().links)
				link.click();
			Wait(() => 2 == btc.TabPages.Count && Url("c") == btc.TabFromIndex(1).URL);
			Assert.Equal(Url("b"), b.URL);

			btc.RestoreTab();
			Wait(() => 3 == btc.TabPages.Count && Url("a") == btc.TabFromIndex(2).URL);
		}

		[Fact]
		public void A_saved_url_list_opens_the_same_addresses()
		{
			BrowserTabControl btc = OpenABC();
			string list = Path.Combine(dir, "list.dat");
			btc.SaveUrlList(list);

			BrowserTabControl other = groupTab.OpenGroup("list", true, true);
			// A list not saved yet (a snapshot before the first one) opens nothing.
			other.OpenUrlLists(new[] { Path.Combine(dir, "none.dat"), list });
			Wait(() => Urls(other).SequenceEqual(Urls(btc)));
		}

		[Fact]
		public void A_blocked_popup_is_listed_and_opens_on_RestorePopup()
		{
			BrowserTabControl btc = OpenABC();
			BrowserTabPage tab = btc.ActiveTab;
			tab.DeterPopup = 2;
			object ppDisp = null;
			bool cancel = false;
			new AxWebBrowserEventMulticaster(tab.wb).NewWindow3(ref ppDisp, ref cancel, 0, tab.URL, Page("c"));
			Assert.True(cancel);
			Assert.Equal(new[] { Page("c") }, tab.GetPopupUrls());
			Assert.Equal(3, btc.TabPages.Count);

			tab.RestorePopup(0);
			Assert.Equal(0, tab.PopupUrlCount);
			Wait(() => 4 == btc.TabPages.Count && Urls(btc).Count(u => u == Url("c")) == 2);
		}

		[Fact]
		public void A_url_matching_rule_gives_a_matching_address_its_filter()
		{
			FilterOption rule = new FilterOption();
			rule.Urls = new[] { "*/match.html" };
			rule.MetaRefresh = rule.UseTarget = true;
			rule.Download = (uint)DownloadFilter.Image;
			rule.UserAgent = "matched";
			Reflect.Set(Reflect.Config, "MatchingFilter", new[] { rule });

			BrowserTabControl btc = OpenABC();
			BrowserTabPage tab = btc.ActiveTab;
			uint own = tab.wb.DownloadControl;
			tab.Navigate(Page("match"));
			Wait(() => Url("match") == tab.URL);
			Assert.Equal((uint)DownloadFilter.Image, tab.wb.DownloadControl);
			Assert.Equal("matched", tab.wb.UserAgent);
			Assert.Equal("*/match.html", tab.matchedFilterURL);

			tab.Navigate(Page("b"));
			Wait(() => Url("b") == tab.URL);
			Assert.Equal(own, tab.wb.DownloadControl);
			Assert.Null(tab.matchedFilterURL);
		}

		[Fact]
		public void The_favorites_tab_shows_the_favorite_selected_in_its_tree()
		{
			Directory.CreateDirectory(Path.Combine(dir, "Favorites"));
			File.WriteAllText(Path.Combine(dir, "Favorites", "b.url"), "[InternetShortcut]\r\nURL=" + Url("b") + "\r\n");
			BrowserTabControl btc = OpenABC();
			btc.OpenFavoritesTab();
			BrowserTabPage tab = btc.ActiveTab;
			Assert.True(tab.isFavoritesTab);
			TreeView tree = tab.Controls.OfType<TreeView>().Single();
			tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "b");
			Wait(() => Url("b") == tab.URL);
		}

		[Fact]
		public void A_group_made_at_run_time_filters_as_one_read_from_group_xml_and_its_tab_shows_a_new_caption()
		{
			BrowserTabControl btc = groupTab.OpenBlankGroup("untitled", true, true);
			// As MainForm does after the group's settings dialog.
			GroupOption option = btc.GroupOption;
			option.Caption = "  news ";
			option.Fixed = true;
			btc.GroupOption = option;
			Assert.Equal("news", groupTab.TabPages[groupTab.TabPages.Count - 1].Title);
			FilterOption filter = btc.GetFilter();
			Assert.True(filter.MetaRefresh && filter.UseTarget);
		}
	}
}
