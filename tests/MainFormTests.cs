using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using Xunit;

namespace fub.Tests
{
	/// <summary>
	/// The program as Main starts it, in a program folder of its own (links to bin/) with a
	/// profile folder the test makes: a small driver calls MainForm.Main with the page on the
	/// command line, then works the window from a timer and prints what it sees.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "fub-main-" + Path.GetRandomFileName());

		const string Driver = @"
using System; using System.Collections; using System.Reflection; using System.Windows.Forms;
static class D {
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
	static object Get(object o, string name) { return o.GetType().GetField(name, Any) != null ? o.GetType().GetField(name, Any).GetValue(o) : o.GetType().GetProperty(name, Any).GetValue(o, null); }
	static object Call(object o, string name, params object[] a) { return o.GetType().GetMethod(name, Any).Invoke(o, a); }
	static object Plugin(Form f, string id) { foreach (object p in (IEnumerable)Get(f, ""plugins"")) if ((string)Get(p, ""ID"") == id) return Get(p, ""Plugin""); return null; }
	static int step;
	// Ends a run that hangs, as in an error dialog of the program.
	public static System.Threading.Timer Watchdog = new System.Threading.Timer(delegate { Console.WriteLine(""timeout\t"" + step); Environment.Exit(2); }, null, 60000, -1);
	[STAThread] static void Main(string[] args) {
		Type main = Assembly.LoadFrom(Application.StartupPath + ""/fub.exe"").GetType(""fub.MainForm"");
		Timer t = new Timer(); t.Interval = 100;
		t.Tick += delegate {
			if (Application.OpenForms.Count == 0 || !main.IsInstanceOfType(Application.OpenForms[0])) return;
			Form f = Application.OpenForms[0];
			object tabs = Get(Get(f, ""groupTab""), ""ActiveTabControl"");
			object tab = Get(tabs, ""ActiveTab"");
			int count = (int)Get(Get(tabs, ""TabPages""), ""Count"");
			if ((bool)Get(Get(tab, ""wb""), ""Busy"")) return;
			switch (step++) {
			case 0:
				Console.WriteLine(""start\t"" + Get(tab, ""URL"") + ""\t"" + count);
				Console.WriteLine(""scripts\t"" + Get(tab, ""MatchedScriptNames""));
				Console.WriteLine(""bars\t"" + ((Control)Get(f, ""pnlRebar"")).Height + ""\t"" + ((Control)Get(f, ""reBar"")).Height);
				object bands = Get(Get(f, ""reBar""), ""Bands""), panels = Get(Get(f, ""explorerBar""), ""PanelButtons"");
				for (int i = 0; i < (int)Get(bands, ""Count""); i++) Console.WriteLine(""band\t"" + Call(bands, ""GetID"", i));
				foreach (object p in (IEnumerable)panels) Console.WriteLine(""panel\t"" + Get(p, ""ID""));
				Call(f, ""MenuItem_Click"", ""OpenBlank"", EventArgs.Empty); break;
			case 1: Console.WriteLine(""newtab\t"" + count); Call(f, ""MenuItem_Click"", ""CloseTab"", EventArgs.Empty); break;
			case 2: {
				Console.WriteLine(""closetab\t"" + count + ""\t"" + Get(tab, ""URL""));
				object links = Plugin(f, ""LinkSearchbar"");
				((ComboBox)Get(links, ""cmbFilter"")).Text = "".pdf"";
				Call(links, ""btnSearch_Click"", links, EventArgs.Empty);
				foreach (ListViewItem i in ((ListView)Get(links, ""lvResult"")).Items) Console.WriteLine(""link\t"" + i.SubItems[2].Text);
				object search = Plugin(f, ""Searchbar"");
				((ComboBox)Get(search, ""cmbKeyword"")).Text = ""fub"";
				Call(search, ""WebSearch"");
				break; }
			case 3: {
				Console.WriteLine(""websearch\t"" + count + ""\t"" + Get(tab, ""URL""));
				Control rebar = (Control)Get(f, ""reBar"");
				Console.WriteLine(""filterbar\t"" + (((System.Drawing.Rectangle)Call(rebar, ""GetBandRect"", 1)).Right <= rebar.ClientSize.Width));
				Clipboard.Clear();
				Call(f, ""MenuItem_Click"", ""OpenClipboard"", EventArgs.Empty);
				Call(f, ""MenuItem_Click"", ""OperaKeyMode"", EventArgs.Empty);
				KeyEventArgs key = new KeyEventArgs(Keys.D1);
				Call(f, ""OnCheckInput"", f, key);
				Console.WriteLine(""operakey\t"" + key.Handled + ""\t"" + (int)Get(Get(tabs, ""TabPages""), ""Count""));
				Call(f, ""MenuItem_Click"", ""SearchKeyword"", EventArgs.Empty);
				Console.WriteLine(""search\t"" + Call(Get(f, ""groupTab""), ""GetSelectedText""));
				break; }
			default: {
				TreeView tree = (TreeView)Get(Get(f, ""_FavoritesBar""), ""tvFavorites"");
				tree.SelectedNode = tree.Nodes[0];
				Call(Get(f, ""_FavoritesBar""), ""tvFavorites_AfterLabelEdit"", tree, new NodeLabelEditEventArgs(tree.Nodes[0], ""b""));
				Console.WriteLine(""renamed\t"" + tree.Nodes[0].Tag);
				object items = Get(Get(f, ""btnFavorites""), ""Items"");
				for (int i = 0; i < (int)Get(items, ""Count""); i++) if ((string)Get(Call(items, ""get_Item"", i), ""Text"") == ""b"") Console.WriteLine(""menu\t"" + Get(Call(items, ""get_Item"", i), ""Path""));
				Console.Out.Flush(); Environment.Exit(0); break; }
			}
		};
		t.Start();
		// The page search's dialog is answered from a timer of its own, as the step's timer waits in it.
		Timer answer = new Timer(); answer.Interval = 100;
		answer.Tick += delegate {
			foreach (Form d in Application.OpenForms) if (d.GetType().Name == ""ComboboxForm"" && d.Visible) {
				((ComboBox)Get(d, ""cmbInput"")).Text = ""/manual""; d.DialogResult = DialogResult.OK; break; }
		};
		answer.Start();
		main.GetMethod(""Main"", Any).Invoke(null, new object[] { args });
	}
}";

		public MainFormTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		static void Run(string file, string args)
		{
			using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false })) {
				p.WaitForExit();
			}
		}

		[Fact]
		public void Program_starts_with_the_page_given_and_answers_menu_commands_and_plug_in_requests()
		{
			string bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin"));
			string prog = Path.Combine(dir, "prog");
			Directory.CreateDirectory(prog);
			// The build's files only, not a profile folder a start of bin/fub.exe made there.
			Run("sh", "-c \"cp -s '" + bin + "'/* '" + prog + "' 2>/dev/null; cp -rs '" + bin + "/Plugins' '" + bin + "/dict' '" + prog + "'\"");
			// The profile folder: <program>\default, with a local search engine first.
			Directory.CreateDirectory(Path.Combine(prog, "default"));
			string results = new Uri(Path.Combine(dir, "results.html")).AbsoluteUri + "?q=";
			File.WriteAllText(Path.Combine(prog, "default", "search.xml"),
				"<Search><Engine Caption=\"local\"><![CDATA[" + results + "]]></Engine><Engine Caption=\"other\">" + results + "</Engine></Search>");
			// User scripts, matched as LoadScripts reads their headers: the page is in the first's
			// @include and in the second's @exclude.
			Directory.CreateDirectory(Path.Combine(prog, "default", "Scripts"));
			File.WriteAllText(Path.Combine(prog, "default", "Scripts", "a.user.js"),
				"// ==UserScript==\n// @name included\n// @include file://*/page.html\n// @exclude *next.html\n// ==/UserScript==\n");
			File.WriteAllText(Path.Combine(prog, "default", "Scripts", "b.user.js"),
				"// ==UserScript==\n// @name excluded\n// @include file://*\n// @exclude */page.html\n// ==/UserScript==\n");
			Directory.CreateDirectory(Path.Combine(prog, "default", "Favorites"));
			File.WriteAllText(Path.Combine(prog, "default", "Favorites", "a.url"), "[InternetShortcut]\r\nURL=http://localhost/a\r\n");
			string page = Path.Combine(dir, "page.html");
			File.WriteAllText(page, "<html><head><title>page</title></head><body>" +
				"<a href='doc/manual.pdf'>manual</a> <a href='next.html'>next</a></body></html>");

			CompilerParameters cp = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" }, Path.Combine(prog, "driver.exe"));
			cp.GenerateExecutable = true;
			CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp, Driver);
			Assert.Empty(cr.Errors);

			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + cp.OutputAssembly + "\" \"" + page + "\"");
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			List<string[]> lines = new List<string[]>();
			using (Process p = Process.Start(psi)) {
				string line;
				while ((line = p.StandardOutput.ReadLine()) != null)
					lines.Add(line.Split('\t'));
				p.WaitForExit();
				Assert.True(0 == p.ExitCode, string.Join("\n", lines.ConvertAll(l => string.Join(" ", l))));
			}

			string url = new Uri(page).AbsoluteUri;
			// A first start makes no other profile folder; the page opens in its tab.
			Assert.False(Directory.Exists(Path.Combine(prog, Environment.UserName)));
			Assert.Equal(new[] { "start", url }, new[] { lines[0][0], lines[0][1] });
			int count = int.Parse(lines[0][2]);
			Assert.Equal(new[] { "scripts", "included" }, lines.Find(l => l[0] == "scripts"));
			// The panel of the toolbars takes the rows' height, so every bar shows.
			string[] bars = lines.Find(l => l[0] == "bars");
			Assert.Equal(bars[2], bars[1]);
			// Toolbar plug-ins become bands, explorer-bar plug-ins panels.
			List<string> bands = lines.FindAll(l => l[0] == "band").ConvertAll(l => l[1]);
			List<string> panels = lines.FindAll(l => l[0] == "panel").ConvertAll(l => l[1]);
			Assert.Subset(new HashSet<string>(bands), new HashSet<string> { "Searchbar", "RSSbar" });
			Assert.Subset(new HashSet<string>(panels), new HashSet<string> { "LinkSearchbar", "Historybar", "LinkGrepbar" });
			Assert.Empty(bands.FindAll(panels.Contains));
			lines.RemoveAll(l => l[0] == "scripts" || l[0] == "bars" || l[0] == "band" || l[0] == "panel");
			Assert.Equal(new[] { "newtab", (count + 1).ToString() }, lines[1]);
			Assert.Equal(new[] { "closetab", count.ToString(), url }, lines[2]);
			// LinkSearchbar reads the active page through the host.
			Assert.Equal(new[] { "link", new Uri(new Uri(url), "doc/manual.pdf").AbsoluteUri }, lines[3]);
			// Searchbar's web search opens the engine's address in a new tab.
			Assert.Equal(new[] { "websearch", (count + 1).ToString(), results + "fub" }, lines[4]);
			// The filter bar, on the toolbar's row, is in the window: the toolbar is narrowed for it.
			Assert.Equal(new[] { "filterbar", "True" }, lines[5]);
			// With an empty clipboard, OpenClipboard opens nothing; Opera keys work once the mode is on.
			Assert.Equal(new[] { "operakey", "True", (count + 1).ToString() }, lines[6]);
			// "/" picks incremental search for the rest of the keyword.
			Assert.Equal(new[] { "search", "manual" }, lines[7]);
			// A renamed favorite keeps the path form of the folder's other entries, in the tree and the menu.
			string renamed = prog + "\\default\\Favorites\\b.url";
			Assert.Equal(new[] { "renamed", renamed }, lines[8]);
			Assert.Equal(new[] { "menu", renamed }, lines[9]);
		}
	}
}
