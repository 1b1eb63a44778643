using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxSHDocVw;
using callaLio;
using Xunit;

namespace fub.Tests
{
	public class BrowserTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own temp folder, so page.html never clashes with another
		/// run; Dispose deletes the folder.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "fub-page-" + Path.GetRandomFileName());
		readonly string path;
		readonly Form form = new Form();
		readonly AxWebBrowser wb = new AxWebBrowser();
		bool loaded;

		public BrowserTests()
		{
			Directory.CreateDirectory(dir);
			path = Path.Combine(dir, "page.html");
			File.WriteAllText(path, "<html><head><title>Test &amp; page</title></head><body><p>Hello browser world</p>"
				+ "<a href='docs/manual.pdf'>the manual</a> <a href='next.html'>next page</a> <a href='report.PDF'>a report</a>"
				+ "<div class='note'>a note</div><div>no note</div></body></html>");
			Reflect.ReadConfig(dir);
			form.Controls.Add(wb);
			form.Show();
			// The handler is attached before Navigate so a fast load cannot finish unseen.
			wb.DocumentComplete += delegate { loaded = true; };
			object none = null;
			wb.Navigate(path, ref none, ref none, ref none, ref none);
			// Waits at most 500 × 10 ms = 5 s, pumping messages meanwhile so the control can load
			// the page on this thread. If it never loads, the tests go on and fail on their own
			// asserts.
			for (int i = 0; i < 500 && !loaded; i++) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		public void Dispose()
		{
			// The form, and the browser on it, is disposed before the folder holding the page is
			// deleted.
			form.Dispose();
			Directory.Delete(dir, true);
		}

		/// <summary>Answers the plug-in's host requests with this page, as one tab.</summary>
		void Host(PluginBase p)
		{
			// Only these four requests are answered; any other command leaves e.result as it was.
			p.PluginHandler += delegate(object sender, PluginEvent e) {
				switch (e.command) {
					case "GetTabDocument": e.result = wb.Document; break;
					case "GetTabCount": e.result = 1; break;
					case "GetActiveTabIndex": e.result = 0; break;
					case "GetTabID": e.result = "tab0"; break;
				}
			};
		}

		fubhtml.IHTMLDocument2 Doc { get { return (fubhtml.IHTMLDocument2)wb.Document; } }

		[Fact]
		public void PageSearch_selects_a_word_on_the_page_and_misses_an_absent_one()
		{
			Assert.True(HtmlFunctions.PageSearch(Doc, "browser", true));
			Assert.Equal("browser", ((fubhtml.IHTMLTxtRange)Doc.selection.createRange()).text);
			Assert.False(HtmlFunctions.PageSearch(Doc, "absent", true));
		}

		[Fact]
		public void HighlightKeyword_counts_the_marks_and_ClearHighlight_removes_them()
		{
			string text = Doc.body.innerText;
			// The keyword splits into two words, and each appears once in the page text: "browser"
			// in the paragraph and "manual" in a link's text. The href "docs/manual.pdf" is not
			// text, so it adds no mark.
			Assert.Equal(2, HtmlFunctions.HighlightKeyword(Doc, "browser manual"));
			fubhtml.IDocumentSelector selector = (fubhtml.IDocumentSelector)Doc;
			Assert.Equal(2, selector.querySelectorAll("b.fubHighlight").length);
			HtmlFunctions.ClearHighlight(Doc);
			Assert.Equal(0, selector.querySelectorAll("b.fubHighlight").length);
			// Clearing unwraps the marks without losing or adding text.
			Assert.Equal(text, Doc.body.innerText);
		}

		[Fact]
		public void GetLink_returns_the_links_matching_a_wildcard_or_a_part_of_the_address()
		{
			// The trailing slash makes the relative hrefs resolve below dir, e.g.
			// "docs/manual.pdf" becomes baseUrl + "docs/manual.pdf".
			string baseUrl = new Uri(dir + "/").AbsoluteUri;
			// Patterns are split at ";". "*.pdf" takes manual.pdf but not report.PDF, so the
			// wildcard is case-sensitive here. "next" matches as part of next.html. Results follow
			// page order.
			Assert.Equal(new[] { baseUrl + "docs/manual.pdf", baseUrl + "next.html" }, HtmlFunctions.GetLink(Doc, "*.pdf; next"));
		}

		// What a user script hands to window.external.evaluate for the results.
		public class Found : List<object>
		{
			public void push(object o) { Add(o); }
		}

		[Fact]
		public void External_evaluate_finds_the_elements_of_a_class()
		{
			Found found = new Found();
			new externalEx().evaluate("//div[@class='note']", Doc.body, 0, found);
			Assert.Equal(new[] { "a note" }, found.Select(e => ((fubhtml.IHTMLElement)e).innerText));
			// A child step keeps only the children that match; "//" below several elements finds what each holds.
			found.Clear();
			new externalEx().evaluate("div[@class='note']", Doc.body, 0, found);
			Assert.Equal(new[] { "a note" }, found.Select(e => ((fubhtml.IHTMLElement)e).innerText));
			// Two notes, each holding one link, check that matches under every note come back in
			// document order.
			Doc.body.innerHTML = "<div class='note'><a>one</a></div><div class='note'><a>two</a></div>";
			found.Clear();
			new externalEx().evaluate("//div[@class='note']//a", Doc.body, 0, found);
			Assert.Equal(new[] { "one", "two" }, found.Select(e => ((fubhtml.IHTMLElement)e).innerText));
		}

		[Fact]
		public void LinkGrepbar_marks_and_lists_the_links_whose_text_matches()
		{
			LinkGrepbar bar = new LinkGrepbar();
			Host(bar);
			((TextBox)Reflect.Get(bar, "txtGrep")).Text = "MANUAL";
			// "MANUAL" finds "the manual", so the grep ignores case.
			Assert.True((bool)Reflect.Call(bar, "GrepStart"));
			Assert.Equal("1 件見つかりました", ((Label)Reflect.Get(bar, "lblGrep")).Text);
			// The first mark gets the id fubGrep0 and sits inside the link, around its text.
			fubhtml.IHTMLElement mark = ((fubhtml.IHTMLDocument3)wb.Document).getElementById("fubGrep0");
			Assert.Equal("A", mark.parentElement.tagName);
			Assert.Equal("the manual", mark.innerText);
		}
	}
}
