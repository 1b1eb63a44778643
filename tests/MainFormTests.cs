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
using System; using System.Collections; using System.Drawing; using System.IO; using System.Reflection; using System.Runtime.InteropServices; using System.Windows.Forms;
static class D {
	[DllImport(""libX11.so.6"")] static extern IntPtr XOpenDisplay(string name);
	[DllImport(""libX11.so.6"")] static extern int XFlush(IntPtr display);
	[DllImport(""libXtst.so.6"")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
	[DllImport(""libXtst.so.6"")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool press, ulong delay);
	static readonly IntPtr x = XOpenDisplay(null);
	// The pointer as a user moves it: to p, then the left button pressed (1), released (-1) or left alone (0).
	static void Mouse(Point p, int button) {
		XTestFakeMotionEvent(x, -1, p.X, p.Y, 0);
		if (button != 0) XTestFakeButtonEvent(x, 1, button > 0, 0);
		XFlush(x);
	}
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
	static object Get(object o, string name) { return o.GetType().GetField(name, Any) != null ? o.GetType().GetField(name, Any).GetValue(o) : o.GetType().GetProperty(name, Any).GetValue(o, null); }
	static object Call(object o, string name, params object[] a) { return o.GetType().GetMethod(name, Any).Invoke(o, a); }
	static object Plugin(Form f, string id) { foreach (object p in (IEnumerable)Get(f, ""plugins"")) if ((string)Get(p, ""ID"") == id) return Get(p, ""Plugin""); return null; }
	static void Name(Control c, string file) { foreach (Control k in c.Controls) { ComboBox b = k as ComboBox; if (b != null && b.DropDownStyle == ComboBoxStyle.DropDown) b.Text = file; Name(k, file); } }
	static int step, ticks;
	static Point row;
	[STAThread] static void Main(string[] args) {
		Type main = Assembly.LoadFrom(Application.StartupPath + ""/fub.exe"").GetType(""fub.MainForm"");
		object drop = main.Assembly.GetType(""fub.DropTarget"").GetField(""Instance"").GetValue(null);
		Timer t = new Timer(); t.Interval = 100;
		t.Tick += delegate {
			if (++ticks > 300) { Console.WriteLine(""timeout\t"" + step); Environment.Exit(2); }
			if (Application.OpenForms.Count == 0 || !main.IsInstanceOfType(Application.OpenForms[0])) return;
			Form f = Application.OpenForms[0];
			object tabs = Get(Get(f, ""groupTab""), ""ActiveTabControl"");
			object tab = Get(tabs, ""ActiveTab"");
			int count = (int)Get(Get(tabs, ""TabPages""), ""Count"");
			if ((bool)Get(Get(tab, ""wb""), ""Busy"")) return;
			TextBox view = (TextBox)((Control)Get(tab, ""wb"")).Controls[0].Controls[0];
			switch (step++) {
			case 0:
				Console.WriteLine(""start\t"" + Get(tab, ""URL"") + ""\t"" + count);
				Console.WriteLine(""scripts\t"" + Get(tab, ""MatchedScriptNames"") + ""\t"" + ((ToolStripItem)Get(f, ""pnlExecScripts"")).ToolTipText);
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
			case 3: Console.WriteLine(""websearch\t"" + count + ""\t"" + Get(tab, ""URL"")); Call(f, ""MenuItem_Click"", ""CloseTab"", EventArgs.Empty); break;
			case 4: {
				float size = view.Font.Size;
				Call(f, ""MenuItem_Click"", ""ZoomIn"", EventArgs.Empty);
				float zoom = view.Font.Size;
				Call(f, ""MenuItem_Click"", ""FontSize0"", EventArgs.Empty);
				Console.WriteLine(""zoom\t"" + size + ""\t"" + zoom + ""\t"" + view.Font.Size);
				// The file name typed into the dialog that SaveTab opens, then its Save button.
				Timer type = new Timer(); type.Interval = 500;
				type.Tick += delegate { type.Dispose(); Form d = Application.OpenForms[1]; Name(d, Path.Combine(Path.GetDirectoryName(args[0]), ""saved.htm"")); d.AcceptButton.PerformClick(); };
				type.Start();
				Call(f, ""MenuItem_Click"", ""SaveTab"", EventArgs.Empty); break; }
			case 5: {
				// A word of the page selected, then dragged out of it.
				int at = view.Text.IndexOf(""manual"");
				view.Select(at, 6);
				Point p = view.PointToScreen(view.GetPositionFromCharIndex(at + 2));
				p.Offset(0, view.Font.Height / 2);
				Mouse(p, 1); Mouse(p + new Size(20, 20), 0); break; }
			case 6: {
				TreeView rows = (TreeView)Get(drop, ""tvDrop"");
				Console.WriteLine(""drop\t"" + ((Control)drop).Visible + ""\t"" + rows.Nodes[0].Text + ""\t"" + rows.Nodes.Count);
				row = rows.PointToScreen(new Point(rows.Nodes[0].Bounds.X + 5, rows.Nodes[0].Bounds.Y + rows.Nodes[0].Bounds.Height / 2));
				Mouse(row, 0); break; }
			case 7: Mouse(row + new Size(2, 0), 0); break;
			case 8: Mouse(row + new Size(2, 0), -1); break;
			default: Console.WriteLine(""dropped\t"" + count + ""\t"" + Get(tab, ""URL"")); Console.Out.Flush(); Environment.Exit(0); break;
			}
		};
		t.Start();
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
			// The status bar names the page's user scripts once the page is complete.
			Assert.Equal(new[] { "scripts", "included", "included" }, lines.Find(l => l[0] == "scripts"));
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
			// Zoom (120%) and the smallest text size scale the page's font; SaveTab writes the page.
			double size = double.Parse(lines[5][1]);
			Assert.Equal(size * 1.2, double.Parse(lines[5][2]), 1);
			Assert.Equal(size * 1.2 * 0.7, double.Parse(lines[5][3]), 1);
			Assert.Contains("<title>page</title>", File.ReadAllText(Path.Combine(dir, "saved.htm")));
			// A word dragged from the page shows the drop menu; dropped on its first engine, it is searched.
			Assert.Equal(new[] { "drop", "True", "local", "3" }, lines[6]);
			Assert.Equal(new[] { "dropped", (count + 1).ToString(), results + "manual" }, lines[7]);
		}
	}
}
