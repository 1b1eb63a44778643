using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using callaLio;
using Xunit;

namespace fub.Tests
{
	public class RSSbarTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), "fub-rss-" + Path.GetRandomFileName());
		private readonly List<PluginEvent> asked = new List<PluginEvent>();

		public RSSbarTests()
		{
			Directory.CreateDirectory(dir);
			// Only the first article has a pubDate.
			WriteNews("<item><title>記事1</title><link>http://localhost/1</link><pubDate>Sat, 01 Jun 2024 09:00:00 +0900</pubDate></item>"
				+ "<item><title>記事2</title><link>http://localhost/2</link></item>");
			// A feed in the RSS 1.0 (RDF) form, dated with dc:date.
			File.WriteAllText(Path.Combine(dir, "diary.rdf"), "<rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#' xmlns='http://purl.org/rss/1.0/' xmlns:dc='http://purl.org/dc/elements/1.1/'>"
				+ "<channel rdf:about='http://localhost/'><title>日記</title></channel>"
				+ "<item rdf:about='http://localhost/a'><title>A</title><link>http://localhost/a</link><dc:date>2024-06-01</dc:date></item></rdf:RDF>");
			// The first feed is a file path, the second an address read through WebClient.
			File.WriteAllText(Path.Combine(dir, "RSSbar.xml"), "<RSSbar><!-- feeds --><RSS URL='" + Path.Combine(dir, "news.xml") + "' OpenTab='true' />"
				+ "<RSS URL='" + new Uri(Path.Combine(dir, "diary.rdf")).AbsoluteUri + "' /></RSSbar>");
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private void WriteNews(string items)
		{
			File.WriteAllText(Path.Combine(dir, "news.xml"), "<?xml version='1.0' encoding='utf-8'?><rss version='2.0'><channel><title>ニュース</title>"
				+ "<lastBuildDate>Sat, 01 Jun 2024 10:00:00 +0900</lastBuildDate>" + items + "</channel></rss>");
		}

		private RSSbar Load()
		{
			RSSbar bar = new RSSbar();
			bar.PluginHandler += delegate(object sender, PluginEvent e) {
				// Only the config path is answered; every other request is kept in asked for the
				// asserts.
				if (e.command == "GetConfigPath") e.result = dir;
				else asked.Add(e);
			};
			bar.OnLoad();
			return bar;
		}

		private static CommandBar Bar(RSSbar bar)
		{
			return (CommandBar)Reflect.Get(bar, "tbRSS");
		}

		/// <summary>An input of the settings form by name: a text box's text, else whether it is checked.</summary>
		private static object Input(Form f, string name, object value = null)
		{
			// The search includes nested controls; a name that is not found throws on [0].
			Control c = f.Controls.Find(name, true)[0];
			// Check boxes and radio buttons are both set through Checked.
			if (value != null) Reflect.Set(c, c is TextBox ? "Text" : "Checked", value);
			return Reflect.Get(c, c is TextBox ? "Text" : "Checked");
		}

		private static bool[] Unread(CommandBarItem feed)
		{
			return Array.ConvertAll(((RSSInfo)feed.Memo).items.ToArray(), delegate(object o) { return ((RSSItem)o).unread; });
		}

		[Fact]
		public void Feeds_of_both_formats_are_read_with_their_articles_unread()
		{
			RSSbar bar = Load();
			// The feeds start at Items[1], in the order of RSSbar.xml.
			CommandBarItem news = Bar(bar).Items[1], diary = Bar(bar).Items[2];
			// Reading both feeds asks the host nothing but the config path.
			Assert.Empty(asked);
			Assert.Equal("ニュース", news.Text);
			RSSInfo info = (RSSInfo)news.Memo;
			Assert.True(info.opentab);
			// lastBuildDate is kept as the feed's text, unparsed.
			Assert.Equal("Sat, 01 Jun 2024 10:00:00 +0900", info.dt);
			RSSItem first = (RSSItem)info.items[0];
			Assert.Equal(new[] { "記事1", "http://localhost/1", "Sat, 01 Jun 2024 09:00:00 +0900" }, new[] { first.title, first.uri, first.date });
			Assert.Equal(new[] { true, true }, Unread(news));
			// 未読を全て開く, a separator, then the articles, unread ones checked
			Assert.Equal(4, news.Items.Count);
			// Items[3] is the second article, after the open-all item, the separator and the first
			// article.
			Assert.True(news.Items[3].Checked);

			Assert.Equal("日記", diary.Text);
			Assert.False(((RSSInfo)diary.Memo).opentab);
			RSSItem a = (RSSItem)((RSSInfo)diary.Memo).items[0];
			Assert.Equal(new[] { "A", "http://localhost/a", "2024-06-01" }, new[] { a.title, a.uri, a.date });
			Assert.True(a.unread);
		}

		[Fact]
		public void Opening_articles_asks_the_host_and_leaves_them_read_after_an_update()
		{
			RSSbar bar = Load();
			CommandBarItem news = Bar(bar).Items[1];
			// Opening the second article marks it read and unchecks its item.
			Reflect.Call(news.Items[3], "PerformClick");
			Assert.Equal("OpenTab", asked[0].command);
			Assert.Equal(new object[] { "http://localhost/2", true }, asked[0].arags);
			Assert.False(news.Items[3].Checked);

			// 記事3 is new; 記事1 and 記事2 were seen before.
			WriteNews("<item><title>記事3</title><link>http://localhost/3</link></item>"
				+ "<item><title>記事1</title><link>http://localhost/1</link></item><item><title>記事2</title><link>http://localhost/2</link></item>");
			Reflect.Call(bar, "CheckAll");
			// Read state is kept per article across the update, in the new file's order: 記事3 new
			// and unread, 記事1 still unread, 記事2 read.
			Assert.Equal(new[] { true, true, false }, Unread(news));

			// Items[0] opens every unread article in one OpenTabs request, then marks them all
			// read.
			Reflect.Call(news.Items[0], "PerformClick");
			Assert.Equal("OpenTabs", asked[1].command);
			Assert.Equal(new object[] { new[] { "http://localhost/3", "http://localhost/1" } }, asked[1].arags);
			Assert.Equal(new[] { false, false, false }, Unread(news));
		}

		[Fact]
		public void Settings_from_the_form_come_back_after_a_reload()
		{
			RSSbar bar = Load();
			CSettingForm frm = (CSettingForm)Reflect.Call(bar, "CreateSettingForm");
			Input(frm, "chkCheckStartup", false);
			Input(frm, "chkAutoCheck", true);
			Input(frm, "txtInterval", "45");
			Input(frm, "rbUnread3", true);
			Input(frm, "chkOpenGroup", true);
			Input(frm, "txtMaxWidth", "200");
			Input(frm, "txtMaxLines", "1");
			Reflect.Call(bar, "ApplySetting", frm);
			Assert.Equal(3, Bar(bar).Items[1].Items.Count);
			// 以前の未読情報を破棄する: only the new article is unread after an update.
			WriteNews("<item><title>記事3</title><link>http://localhost/3</link></item><item><title>記事1</title><link>http://localhost/1</link></item>");
			Reflect.Call(bar, "CheckAll");
			Assert.Equal(new[] { true, false }, Unread(Bar(bar).Items[1]));

			RSSbar again = Load();
			// With chkCheckStartup cleared, the reloaded bar holds no articles for the feed.
			Assert.Null(((RSSInfo)Bar(again).Items[1].Memo).items);
			CSettingForm back = (CSettingForm)Reflect.Call(again, "CreateSettingForm");
			Assert.Equal(new object[] { false, true, "45", false, true, true, true, "200", "1" }, new object[] {
				Input(back, "chkCheckStartup"), Input(back, "chkAutoCheck"), Input(back, "txtInterval"), Input(back, "rbUnread2"),
				Input(back, "rbUnread3"), Input(back, "chkUseUnreadOpen"), Input(back, "chkOpenGroup"), Input(back, "txtMaxWidth"), Input(back, "txtMaxLines") });
		}
	}
}
