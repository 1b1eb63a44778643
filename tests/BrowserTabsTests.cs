using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AxSHDocVw;
using fubhtml;
using Xunit;

namespace fub.Tests
{
	public class BrowserTabsTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own random folder, so runs never share pages, lists or
		/// favorites.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "fub-tabs-" + Path.GetRandomFileName());
		readonly Form form = new Form();
		readonly GroupTabControl groupTab;

		public BrowserTabsTests()
		{
			Directory.CreateDirectory(dir);
			foreach (string name in new[] { "a", "b", "c", "match" })
				File.WriteAllText(Page(name), "<html><head><title>" + name + "</title></head><body><a href='c.html'>c</a></body></html>");
			// The configuration is read from this folder; the favorites test relies on a Favorites
			// folder placed in it.
			Reflect.ReadConfig(dir);
			groupTab = new GroupTabControl();
			groupTab.Dock = DockStyle.Fill;
			form.Controls.Add(groupTab);
			form.Show();
		}

		public void Dispose()
		{
			// The matching test puts a rule into the shared configuration; clearing it keeps later
			// tests from inheriting it.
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
			// At most 500 rounds of 10 ms, about 5 seconds, before giving up.
			for (int i = 0; i < 500 && !done(); i++) {
				Application.DoEvents();
				Thread.Sleep(10);
			}
			// Checked once more after the loop, so a timeout fails the test instead of passing
			// unnoticed.
			Assert.True(done());
		}

		static string[] Urls(BrowserTabControl btc)
		{
			return Enumerable.Range(0, btc.TabPages.Count).Select(i => btc.TabFromIndex(i).wb.LocationURL).ToArray();
		}

		BrowserTabControl OpenABC()
		{
			BrowserTabControl btc = groupTab.OpenGroup("untitled", new[] { Page("a"), Page("b"), Page("c") }, true, true, true);
			// Tabs load asynchronously; only once all three addresses show are the indexes below
			// stable.
			Wait(() => Urls(btc).SequenceEqual(new[] { Url("a"), Url("b"), Url("c") }));
			return btc;
		}

		[Fact]
		public void Tabs_close_left_right_and_others_links_of_a_locked_tab_open_anew_and_a_closed_tab_comes_back()
		{
			BrowserTabControl btc = OpenABC();
			int closed = 0;
			groupTab.AddClosedList += delegate { closed++; };

			// Closing right of 1 drops c, left of 1 drops a, and others of 0 drops a and c: 1 + 1
			// + 2 = 4 closed tabs.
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
			// With the tab locked, a clicked link opens in a new tab and b keeps its own address.
			btc.LockTab();
			foreach (IHTMLElement link in b.getDocument().links)
				link.click();
			Wait(() => 2 == btc.TabPages.Count && Url("c") == btc.TabFromIndex(1).URL);
			Assert.Equal(Url("b"), b.URL);

			// The last tab closed was a, so it comes back at the end, index 2.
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
		public void A_copied_tab_keeps_its_back_list_and_goes_back_two_pages_at_once()
		{
			BrowserTabControl btc = OpenABC();
			BrowserTabPage tab = btc.TabFromIndex(0);
			tab.Selected = true;
			tab.Navigate(Page("b"));
			Wait(() => Url("b") == tab.wb.LocationURL);
			tab.Navigate(Page("c"));
			Wait(() => Url("c") == tab.wb.LocationURL);
			// The copy must carry the back list b, a; going back two pages then lands on a with b,
			// c ahead.
			btc.CopyTab(true);
			BrowserTabPage copy = btc.ActiveTab;
			Assert.NotSame(tab, copy);
			Wait(() => copy.EnabledBack);
			string[] titles, urls;
			Assert.True(TravelLog.GetBackList(copy.wb.GetOcx(), out titles, out urls));
			Assert.Equal(new[] { "b", "a" }, titles);
			Assert.Equal(new[] { Url("b"), Url("a") }, urls);

			copy.GoHistory(-2);
			Wait(() => Url("a") == copy.wb.LocationURL);
			Assert.True(TravelLog.GetForwardList(copy.wb.GetOcx(), out titles, out urls));
			Assert.Equal(new[] { "b", "c" }, titles);
		}

		[Fact]
		public void An_address_without_a_scheme_is_fetched_from_another_host_with_the_filter_user_agent()
		{
			// Port 0 lets the system pick a free port, read back from LocalEndpoint below.
			TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
			proxy.Start();
			string request = null;
			proxy.BeginAcceptTcpClient(delegate(IAsyncResult ar) {
				using (TcpClient client = proxy.EndAcceptTcpClient(ar)) {
					// Only one connection is accepted; the listener stops as soon as it has one.
					proxy.Stop();
					StreamReader r = new StreamReader(client.GetStream());
					string text = "", line;
					// The request line and headers end at the first empty line; they are joined
					// with "\n" for the asserts below.
					while ((line = r.ReadLine()) != "")
						text += line + "\n";
					request = text;
					byte[] page = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/html\r\n\r\n<title>far</title>");
					client.GetStream().Write(page, 0, page.Length);
				}
			}, null);
			// The default proxy is process-wide, so it is saved here and restored in the finally
			// block.
			IWebProxy own = WebRequest.DefaultWebProxy;
			// The other host is reached through a proxy on this machine.
			WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)proxy.LocalEndpoint).Port);
			try {
				BrowserTabPage tab = OpenABC().ActiveTab;
				FilterOption fo = new FilterOption();
				fo.UserAgent = "fub-test";
				tab.FilterUpdate(fo);
				tab.Navigate("far.invalid:81/p");
				Wait(() => "far" == tab.Title);
				Assert.StartsWith("GET http://far.invalid:81/p HTTP/1.1\n", request);
				Assert.Contains("\nUser-Agent: fub-test\n", request);
			} finally {
				WebRequest.DefaultWebProxy = own;
				proxy.Stop();
			}
		}

		[Fact]
		public void A_link_to_a_new_window_is_blocked_and_opens_on_RestorePopup()
		{
			File.WriteAllText(Page("popup"), "<a href='c.html' target='_blank'>c</a>");
			BrowserTabControl btc = OpenABC();
			BrowserTabPage tab = btc.ActiveTab;
			tab.Navigate(Page("popup"));
			Wait(() => Url("popup") == tab.wb.LocationURL);
			// With this setting the click is held back: the tab count stays at three and the
			// address lands in the popup list.
			tab.DeterPopup = 2;
			foreach (IHTMLElement link in tab.getDocument().links)
				link.click();
			Assert.Equal(new[] { Url("c") }, tab.GetPopupUrls());
			Assert.Equal(3, btc.TabPages.Count);

			// Restoring takes the address off the list and opens it in a new tab, so c then
			// appears twice.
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
			// Kept to show the tab's own download setting returns once it leaves the matching
			// address.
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
			// The surrounding spaces are trimmed from the tab caption.
			option.Caption = "  news ";
			option.Fixed = true;
			btc.GroupOption = option;
			Assert.Equal("news", groupTab.TabPages[groupTab.TabPages.Count - 1].Title);
			FilterOption filter = btc.GetFilter();
			Assert.True(filter.MetaRefresh && filter.UseTarget);
		}
	}
}
