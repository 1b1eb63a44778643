/*
 * Runs the browser end to end in a child process and checks the lines that process prints. The
 * constructor links the build into a fresh temporary program folder with an empty default profile
 * beside it, and each case writes the config, search, script, favorites or filter files it needs
 * there. Start then compiles the Driver source with the case's switch labels spliced in, launches
 * it under mono on a page and parses its tab-separated output. The driver's 100 ms timer runs one
 * case per tick, skipping ticks while the window is missing or the browser is busy, so a step that
 * must wait decrements step and returns. Registry keys a case sets are removed in finally blocks,
 * and Dispose deletes the temporary folder.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Win32;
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
		/// <summary>
		/// A random name per instance, so cases never share a program folder, profile or pages.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "fub-main-" + Path.GetRandomFileName());

		const string Driver = @"
using System; using System.Collections; using System.Diagnostics; using System.Drawing; using System.IO; using System.Reflection; using System.Runtime.InteropServices; using System.Windows.Forms;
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
	static string Urls(object tabs, int count) { string s = """"; for (int i = 0; i < count; i++) s += ""\t"" + Get(Call(tabs, ""TabFromIndex"", i), ""URL""); return s; }
	static void Run(string file, string args) { Process.Start(file, args).WaitForExit(); }
	static void Name(Control c, string file) { foreach (Control k in c.Controls) { ComboBox b = k as ComboBox; if (b != null && b.DropDownStyle == ComboBoxStyle.DropDown) b.Text = file; Name(k, file); } }
	static Point row;
	static int step, hotkey, waits;
	static bool shown;
	// Ends a run that hangs, as in a dialog nobody answers.
	public static System.Threading.Timer Watchdog = new System.Threading.Timer(delegate { Console.WriteLine(""timeout\t"" + step); Environment.Exit(2); }, null, 60000, -1);
	static Process other;
	class HotKey : IMessageFilter { public bool PreFilterMessage(ref Message m) { if (m.Msg == 0x312) hotkey = (int)m.WParam; return false; } }
	[STAThread] static void Main(string[] args) {
		Type main = Assembly.LoadFrom(Application.StartupPath + ""/fub.exe"").GetType(""fub.MainForm"");
		string arg = Environment.GetEnvironmentVariable(""ARG"");
		object drop = main.Assembly.GetType(""fub.DropTarget"").GetField(""Instance"").GetValue(null);
		Timer t = new Timer(); t.Interval = 100;
		t.Tick += delegate {
			if (Application.OpenForms.Count == 0 || !main.IsInstanceOfType(Application.OpenForms[0])) return;
			Form f = Application.OpenForms[0];
			object tabs = Get(Get(f, ""groupTab""), ""ActiveTabControl"");
			object tab = Get(tabs, ""ActiveTab"");
			int count = (int)Get(Get(tabs, ""TabPages""), ""Count"");
			if ((bool)Get(Get(tab, ""wb""), ""Busy"")) return;
			TextBox view = (TextBox)((Control)Get(tab, ""wb"")).Controls[0].Controls[0];
			try {
				switch (step++) {
/*steps*/
				default: Console.Out.Flush(); Environment.Exit(0); break;
				}
			} catch (Exception e) { Console.WriteLine(""error\t"" + e); Environment.Exit(3); }
		};
		t.Start();
		// The page and tab search dialogs are answered with ARG from a timer of their own, as the steps' timer waits in them.
		Timer answer = new Timer(); answer.Interval = 100;
		answer.Tick += delegate {
			foreach (Form d in Application.OpenForms) if (d.Visible && (d.GetType().Name == ""ComboboxForm"" || d.GetType().Name == ""MigemoForm"")) {
				((Control)Get(d, d.GetType().Name == ""MigemoForm"" ? ""txtInput"" : ""cmbInput"")).Text = arg;
				ListBox results = d.GetType().Name == ""MigemoForm"" ? (ListBox)Get(d, ""lbResult"") : null;
				if (results != null) { Console.WriteLine(""found\t"" + results.Items.Count); if (results.Items.Count > 0) results.SelectedIndex = 0; }
				d.DialogResult = DialogResult.OK; break; }
		};
		answer.Start();
		main.GetMethod(""Main"", Any).Invoke(null, new object[] { args });
	}
}";

		/// <summary>
		/// The driver is written into prog, so its Application.StartupPath is the folder it loads
		/// fub.exe from; profile is that folder's default subfolder.
		/// </summary>
		readonly string prog, profile;

		public MainFormTests()
		{
			// bin is two folders above the test output folder.
			string bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "bin"));
			prog = Path.Combine(dir, "prog");
			profile = Path.Combine(prog, "default");
			// The program folder must exist before the copy links files into it.
			Directory.CreateDirectory(prog);
			// The build's files only, not a profile folder a start of bin/fub.exe made there.
			Run("sh", "-c \"cp -s '" + bin + "'/* '" + prog + "' 2>/dev/null; cp -rs '" + bin + "/Plugins' '" + bin + "/dict' '" + prog + "'\"");
			// The profile folder: <program>\default.
			Directory.CreateDirectory(profile);
		}

		/// <summary>
		/// Runs after each case.
		/// </summary>
		public void Dispose()
		{
			// Recursive, so the profile, the pages and any downloads written during the run go
			// with it.
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Waits for the command to finish, so the linked build exists before the constructor makes
		/// the profile folder; output is not captured.
		/// </summary>
		static void Run(string file, string args)
		{
			// UseShellExecute is off, so the command starts directly as a process.
			using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false })) {
				p.WaitForExit();
			}
		}

		/// <summary>
		/// Writes a minimal page whose title is its own file name, which the save step later finds
		/// in saved.htm, and returns its full path for use as a command-line argument or URI.
		/// </summary>
		string Page(string name, string body)
		{
			string page = Path.Combine(dir, name);
			File.WriteAllText(page, "<html><head><title>" + name + "</title></head><body>" + body + "</body></html>");
			return page;
		}

		// Starts the program on the page through a driver whose timer takes the given steps once
		// the window is up, and returns the lines it printed; arg is the steps' ARG.
		List<string[]> Start(string steps, string page, string arg = null)
		{
			// The driver exe is written into the program folder, so the Assembly.LoadFrom in its
			// Main finds fub.exe next to it.
			CompilerParameters cp = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll" }, Path.Combine(prog, "driver.exe"));
			cp.GenerateExecutable = true;
			cp.WarningLevel = 0;
			// Steps are spliced in as text, so a mistake in them shows up as a compile error and
			// fails on the next line rather than at run time.
			CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp, Driver.Replace("/*steps*/", steps));
			Assert.Empty(cr.Errors);

			// The page path is the driver's only argument and is passed on unchanged to
			// MainForm.Main.
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + cp.OutputAssembly + "\" \"" + page + "\"");
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			// ARG carries arg into the driver, where the steps and the dialog answerer read it.
			psi.EnvironmentVariables["ARG"] = arg;
			// Downloads land under the temporary folder; the save-link case reads a.txt from
			// there.
			psi.EnvironmentVariables["XDG_DOWNLOAD_DIR"] = Path.Combine(dir, "downloads");
			List<string[]> lines = new List<string[]>();
			// Lines are read until the driver closes its output, each split on tabs so field 0 is
			// the tag a step printed.
			using (Process p = Process.Start(psi)) {
				string line;
				while ((line = p.StandardOutput.ReadLine()) != null)
					lines.Add(line.Split('\t'));
				p.WaitForExit();
				// A non-zero exit fails with every printed line as the message, so a timeout or
				// error line names the step that stopped.
				Assert.True(0 == p.ExitCode, string.Join("\n", lines.ConvertAll(l => string.Join(" ", l))));
			}
			return lines;
		}

		/// <summary>
		/// One long run walks steps 0 to 11 in order, so later steps see the tabs and state earlier
		/// ones left behind.
		/// </summary>
		[Fact]
		public void Program_starts_with_the_page_given_and_answers_menu_commands_and_plug_in_requests()
		{
			// A local search engine first.
			string results = new Uri(Path.Combine(dir, "results.html")).AbsoluteUri + "?q=";
			// Two engines, one address in CDATA and one as plain text. With no droptarget.xml,
			// LoadSearchXML points the drop list at this same document, so the drop menu's first
			// row is local.
			File.WriteAllText(Path.Combine(profile, "search.xml"),
				"<Search><Engine Caption=\"local\"><![CDATA[" + results + "]]></Engine><Engine Caption=\"other\">" + results + "</Engine></Search>");
			// User scripts, matched as LoadScripts reads their headers: the page is in the first's
			// @include and in the second's @exclude.
			Directory.CreateDirectory(Path.Combine(profile, "Scripts"));
			// LoadScripts keeps lines from the ==UserScript== marker on as the header, takes @name
			// as the shown name and turns each wildcard @include and @exclude into a regular
			// expression, so page.html matches a's include and b's exclude.
			File.WriteAllText(Path.Combine(profile, "Scripts", "a.user.js"),
				"// ==UserScript==\n// @name included\n// @include file://*/page.html\n// @exclude *next.html\n// ==/UserScript==\n");
			File.WriteAllText(Path.Combine(profile, "Scripts", "b.user.js"),
				"// ==UserScript==\n// @name excluded\n// @include file://*\n// @exclude */page.html\n// ==/UserScript==\n");
			// One favorite at the root and one in Links; step 11 renames them to b and m.
			Directory.CreateDirectory(Path.Combine(profile, "Favorites"));
			File.WriteAllText(Path.Combine(profile, "Favorites", "a.url"), "[InternetShortcut]\r\nURL=http://localhost/a\r\n");
			Directory.CreateDirectory(Path.Combine(profile, "Favorites", "Links"));
			File.WriteAllText(Path.Combine(profile, "Favorites", "Links", "l.url"), "[InternetShortcut]\r\nURL=http://localhost/l\r\n");
			// The page holds one PDF link for the link search and a next.html link that a's
			// @exclude names.
			string page = Page("page.html", "<a href='doc/manual.pdf'>manual</a> <a href='next.html'>next</a>");
			// The Links folder by the name IE keeps for it.
			const string toolbar = @"Software\Microsoft\Internet Explorer\Toolbar";
			// Points the favorites code at the Links folder by this value; the finally below
			// removes the key again.
			using (RegistryKey k = Registry.CurrentUser.CreateSubKey(toolbar)) {
				k.SetValue("LinksFolderName", "Links");
			}
			List<string[]> lines;
			try {
			// arg is /manual, which the answer timer types into the dialog that step 10 opens.
			lines = Start(@"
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
				((ComboBox)Get(search, ""cmbKeyword"")).Text = ""fub a&b"";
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
			case 9: {
				Console.WriteLine(""dropped\t"" + count + ""\t"" + Get(tab, ""URL""));
				Control rebar = (Control)Get(f, ""reBar"");
				Console.WriteLine(""filterbar\t"" + (((System.Drawing.Rectangle)Call(rebar, ""GetBandRect"", 1)).Right <= rebar.ClientSize.Width));
				Call(f, ""OnCheckInput"", f, new KeyEventArgs(Keys.Shift | Keys.A));
				ToolStripDropDown menu = (ToolStripDropDown)Get(Get(f, ""tbMain""), ""dropDownMenu"");
				Console.WriteLine(""shifta\t"" + menu.Visible);
				menu.Close();
				Clipboard.Clear();
				Call(f, ""MenuItem_Click"", ""OpenClipboard"", EventArgs.Empty);
				Call(f, ""MenuItem_Click"", ""OperaKeyMode"", EventArgs.Empty);
				KeyEventArgs key = new KeyEventArgs(Keys.D1);
				Call(f, ""OnCheckInput"", f, key);
				Console.WriteLine(""operakey\t"" + key.Handled + ""\t"" + (int)Get(Get(tabs, ""TabPages""), ""Count""));
				break; }
			case 10:
				Call(f, ""MenuItem_Click"", ""SearchKeyword"", EventArgs.Empty);
				Console.WriteLine(""search\t"" + Call(Get(f, ""groupTab""), ""GetSelectedText"")); break;
			case 11: {
				TreeView tree = (TreeView)Get(Get(f, ""_FavoritesBar""), ""tvFavorites"");
				foreach (TreeNode node in tree.Nodes) {
					TreeNode n = node;
					if (((string)n.Tag).EndsWith(""Links\\"")) { n.Expand(); n = n.Nodes[0]; }
					tree.SelectedNode = n;
					Call(Get(f, ""_FavoritesBar""), ""tvFavorites_AfterLabelEdit"", tree, new NodeLabelEditEventArgs(n, ((string)n.Tag).EndsWith(""l.url"") ? ""m"" : ""b""));
					Console.WriteLine(""renamed\t"" + n.Tag);
				}
				object items = Get(Get(f, ""btnFavorites""), ""Items"");
				for (int i = 0; i < (int)Get(items, ""Count""); i++) if ((string)Get(Call(items, ""get_Item"", i), ""Text"") == ""b"") Console.WriteLine(""menu\t"" + Get(Call(items, ""get_Item"", i), ""Path""));
				foreach (ToolStripItem i in ((ToolStrip)Get(f, ""tbLink"")).Items) Console.WriteLine(""linkbar\t"" + i.Text);
				break; }", page, "/manual");
			} finally {
				// Runs even when Start fails; false keeps a missing key from throwing.
				Registry.CurrentUser.DeleteSubKeyTree(toolbar, false);
			}

			// The program reports tab addresses as absolute file URIs, so expectations use the
			// same form.
			string url = new Uri(page).AbsoluteUri;
			// A first start makes no other profile folder; the page opens in its tab.
			Assert.False(Directory.Exists(Path.Combine(prog, Environment.UserName)));
			// The first line is always start, because step 0 prints it before any other tag.
			Assert.Equal(new[] { "start", url }, new[] { lines[0][0], lines[0][1] });
			// Later counts are compared with this one, so the case does not depend on how many
			// tabs a fresh profile opens.
			int count = int.Parse(lines[0][2]);
			// The status bar names the page's user scripts once the page is complete.
			Assert.Equal(new[] { "scripts", "included", "included" }, lines.Find(l => l[0] == "scripts"));
			// The panel of the toolbars takes the rows' height, so every bar shows.
			string[] bars = lines.Find(l => l[0] == "bars");
			// The rebar panel's height equals the rebar's height.
			Assert.Equal(bars[2], bars[1]);
			// Toolbar plug-ins become bands, explorer-bar plug-ins panels.
			List<string> bands = lines.FindAll(l => l[0] == "band").ConvertAll(l => l[1]);
			List<string> panels = lines.FindAll(l => l[0] == "panel").ConvertAll(l => l[1]);
			// Subset only checks that these ids appear among those printed; further plug-ins may
			// be present.
			Assert.Subset(new HashSet<string>(bands), new HashSet<string> { "Searchbar", "RSSbar" });
			Assert.Subset(new HashSet<string>(panels), new HashSet<string> { "LinkSearchbar", "Historybar", "LinkGrepbar" });
			// No plug-in id appears both as a band and as a panel.
			Assert.Empty(bands.FindAll(panels.Contains));
			// Shift+A drops down the favorites.
			Assert.Equal(new[] { "shifta", "True" }, lines.Find(l => l[0] == "shifta"));
			// Removing the tags whose position varies leaves one line per step in order: start,
			// newtab, closetab, link, websearch, zoom, drop, dropped, filterbar, operakey and
			// search, so indexes 1 to 10 below are fixed. This holds only while the link search
			// prints exactly one link line.
			lines.RemoveAll(l => l[0] == "scripts" || l[0] == "bars" || l[0] == "band" || l[0] == "panel" || l[0] == "shifta");
			// OpenBlank adds one tab, and CloseTab in step 1 brings the count back to the start.
			Assert.Equal(new[] { "newtab", (count + 1).ToString() }, lines[1]);
			Assert.Equal(new[] { "closetab", count.ToString(), url }, lines[2]);
			// LinkSearchbar reads the active page through the host.
			Assert.Equal(new[] { "link", new Uri(new Uri(url), "doc/manual.pdf").AbsoluteUri }, lines[3]);
			// Searchbar's web search opens the engine's address with the escaped keyword in a new tab.
			Assert.Equal(new[] { "websearch", (count + 1).ToString(), results + "fub%20a%26b" }, lines[4]);
			// Zoom (120%) and the smallest text size scale the page's font; SaveTab writes the page.
			double size = double.Parse(lines[5][1]);
			// Precision 1 compares after rounding to one decimal: for a 10-point font, ZoomIn
			// gives 12 and FontSize0 then gives 8.4.
			Assert.Equal(size * 1.2, double.Parse(lines[5][2]), 1);
			Assert.Equal(size * 1.2 * 0.7, double.Parse(lines[5][3]), 1);
			// The file name step 4 typed into the save dialog was saved.htm in the page's folder,
			// and Page wrote the title.
			Assert.Contains("<title>page.html</title>", File.ReadAllText(Path.Combine(dir, "saved.htm")));
			// A word dragged from the page shows the drop menu; dropped on its first engine, it is searched.
			Assert.Equal(new[] { "drop", "True", "local", "3" }, lines[6]);
			// The drop opened one tab on the first engine with the dragged word appended, since
			// step 3 had closed the websearch tab.
			Assert.Equal(new[] { "dropped", (count + 1).ToString(), results + "manual" }, lines[7]);
			// The filter bar, on the toolbar's row, is in the window: the toolbar is narrowed for it.
			Assert.Equal(new[] { "filterbar", "True" }, lines[8]);
			// With an empty clipboard, OpenClipboard opens nothing; Opera keys work once the mode is on.
			Assert.Equal(new[] { "operakey", "True", (count + 1).ToString() }, lines[9]);
			// "/" picks incremental search for the rest of the keyword.
			Assert.Equal(new[] { "search", "manual" }, lines[10]);
			// A renamed favorite keeps the path form of the folder's other entries, in the tree and the menu.
			string renamed = prog + "\\default\\Favorites\\b.url";
			// The renamed path uses backslashes like its neighbours, even under mono's
			// forward-slash paths.
			Assert.Contains(renamed, lines.FindAll(l => l[0] == "renamed").ConvertAll(l => l[1]));
			// The favorites menu item's Path is the same string.
			Assert.Equal(new[] { "menu", renamed }, lines.Find(l => l[0] == "menu"));
			// A renamed favorite of the Links folder is renamed on the link bar.
			Assert.Equal(new[] { "linkbar", "m" }, lines.Find(l => l[0] == "linkbar"));
		}

		/// <summary>
		/// The second copy must deliver its page to the running one, and the temporary file used
		/// for the hand-off must be gone afterwards.
		/// </summary>
		[Fact]
		public void A_second_start_hands_its_page_to_the_running_copy()
		{
			// other is the case's arg, passed to the second copy's command line.
			string other = Page("other.html", "other");
			// Step 0 starts a second fub.exe and then sleeps 33 s on the UI thread, so the running
			// copy cannot answer until the sleep ends; step 1 repeats each tick until that process
			// exits. The 60 s watchdog still leaves room for this.
			List<string[]> lines = Start(@"
			case 0: other = Process.Start(""mono"", Application.StartupPath + ""/fub.exe "" + arg); System.Threading.Thread.Sleep(33000); break;
			case 1:
				if (!other.HasExited) { step--; break; }
				Console.WriteLine(""tabs"" + Urls(tabs, count));
				Console.WriteLine(""temp\t"" + Directory.GetFiles(Application.StartupPath + ""/~fub_TemporaryFiles"", ""*.TMP"").Length); break;", Page("page.html", "page"), other);
			// SendMessage returns once the running copy, busy past 30 s, has opened the page and deleted the file.
			Assert.Contains(new Uri(other).AbsoluteUri, lines.Find(l => l[0] == "tabs"));
			// No .TMP file is left in ~fub_TemporaryFiles after the hand-off.
			Assert.Equal(new[] { "temp", "0" }, lines.Find(l => l[0] == "temp"));
		}

		[Fact]
		public void A_drag_out_of_the_page_released_on_it_hides_the_drop_menu_and_files_dropped_on_the_tabs_open()
		{
			// A shortcut file whose URL is target.html; opening the shortcut should open that
			// page, not the .url file itself.
			string target = Page("target.html", "target"), url = Path.Combine(dir, "target.url");
			File.WriteAllText(url, "[InternetShortcut]\r\nURL=" + new Uri(target).AbsoluteUri + "\r\n");
			// arg joins the shortcut and other.html with |, which step 7 splits into the file list
			// it drags onto the first tab.
			List<string[]> lines = Start(@"
			case 0:
				Console.WriteLine(""tabs\t"" + count);
				view.Select(view.Text.IndexOf(""word""), 4);
				row = view.PointToScreen(view.GetPositionFromCharIndex(view.SelectionStart + 2)) + new Size(0, view.Font.Height / 2);
				Mouse(row, 1); Mouse(row + new Size(20, 20), 0); break;
			case 1: Console.WriteLine(""drop\t"" + ((Control)drop).Visible); Mouse(row, 0); break;
			case 2: Mouse(row + new Size(1, 0), 0); break;
			case 3: Mouse(row + new Size(1, 0), -1); break;
			case 4:
				// The hook hides the menu once the program has handled the release.
				if (((Control)drop).Visible && waits++ < 50) { step--; break; }
				Console.WriteLine(""drop\t"" + ((Control)drop).Visible);
				Console.WriteLine(""tabs\t"" + count);
				other = Process.Start(""xmessage"", ""-geometry 200x100-0-0 other"");
				Run(""sh"", ""-c 'xdotool search --sync --onlyvisible --class Xmessage >/dev/null'""); break;
			case 5:
				// Released on another program's window while the program is busy: the release is read before the hook is set.
				waits = 0; view.Select(view.Text.IndexOf(""word""), 4);
				((Control)drop).VisibleChanged += delegate { if (((Control)drop).Visible) { shown = true; Console.WriteLine(""drop\tTrue""); } };
				Mouse(row, 1); Mouse(row + new Size(20, 20), 0); System.Threading.Thread.Sleep(500);
				Mouse(new Point(Screen.PrimaryScreen.Bounds.Right - 100, Screen.PrimaryScreen.Bounds.Bottom - 50), -1);
				System.Threading.Thread.Sleep(500); break;
			case 6:
				if ((!shown || ((Control)drop).Visible) && waits++ < 50) { step--; break; }
				Console.WriteLine(""drop\t"" + ((Control)drop).Visible); other.Kill();
				view.Select(0, 0); Mouse(view.PointToScreen(new Point(5, view.Height - 5)), 1); break;
			case 7: {
				// Files dragged onto the tab strip: the shortcut opens its address, the page itself.
				DataObject data = new DataObject(DataFormats.FileDrop, arg.Split('|'));
				view.BeginInvoke((MethodInvoker)delegate { view.DoDragDrop(data, DragDropEffects.Copy); });
				Rectangle r = (Rectangle)((ArrayList)Get(tabs, ""_tabRects""))[0];
				row = ((Control)tabs).PointToScreen(r.Location + new Size(r.Width / 2, r.Height / 2));
				waits = 0; Mouse(row, 0); break; }
			case 8: Mouse(row + new Size(1, 0), 0); break;
			case 9: Mouse(row + new Size(1, 0), -1); break;
			case 10:
				if (!Urls(tabs, count).Contains(""other.html"") && waits++ < 50) { step--; break; }
				Console.WriteLine(""files"" + Urls(tabs, count)); break;", Page("page.html", "word"), url + "|" + Page("other.html", "other"));
			// The page refuses the text released on it; the second drag is released on another program's window while the program is busy.
			Assert.Equal(new[] { "drop\tTrue", "drop\tFalse", "drop\tTrue", "drop\tFalse" }, lines.FindAll(l => l[0] == "drop").ConvertAll(l => string.Join("\t", l)));
			// The first and last tabs lines match, so neither released drag opened a tab.
			Assert.Equal(lines[0], lines.FindLast(l => l[0] == "tabs"));
			string[] files = lines.Find(l => l[0] == "files");
			// The dropped shortcut opened the address it holds.
			Assert.Contains(new Uri(target).AbsoluteUri, files);
			// The dropped page opened as itself.
			Assert.Contains(new Uri(Path.Combine(dir, "other.html")).AbsoluteUri, files);
		}

		/// <summary>
		/// The hot key comes from config.xml, so this case checks that the options reach
		/// registration.
		/// </summary>
		[Fact]
		public void The_hot_key_of_the_options_reaches_the_main_window()
		{
			// Ctrl+Shift+F12.
			File.WriteAllText(Path.Combine(profile, "config.xml"), "<FubConfig><GeneralOption><HotkeyMod>6</HotkeyMod><Hotkey>123</Hotkey></GeneralOption></FubConfig>");
			// The message filter goes in before xdotool sends the key, so the WM_HOTKEY is seen;
			// step 1 waits up to 50 ticks for both the key and activation.
			List<string[]> lines = Start(@"
			case 0: Application.AddMessageFilter(new HotKey()); Run(""xdotool"", ""key ctrl+shift+F12""); break;
			case 1:
				// The key and the window's activation come through the X server.
				if ((hotkey == 0 || Form.ActiveForm != f) && waits++ < 50) { step--; break; }
				Console.WriteLine(""hotkey\t"" + hotkey + ""\t"" + (Form.ActiveForm == f)); break;", Page("page.html", "page"));
			// WM_HOTKEY with MainForm's id, which brings the window forward.
			Assert.Equal(new[] { "hotkey", "111", "True" }, lines[0]);
		}

		/// <summary>
		/// Shift is held only around the btnGo_Click call, through the X server, so the program
		/// reads the real key state.
		/// </summary>
		[Fact]
		public void Go_with_Shift_held_opens_the_address_in_a_new_tab()
		{
			string next = Page("next.html", "next");
			// Step 0 prints the count before the new tab exists, and step 1 lists every tab.
			List<string[]> lines = Start(@"
			case 0:
				((Control)Get(Get(f, ""tbAddress""), ""cmbAddress"")).Text = arg;
				Run(""xdotool"", ""keydown shift"");
				Call(Get(f, ""tbAddress""), ""btnGo_Click"", null, EventArgs.Empty);
				Run(""xdotool"", ""keyup shift"");
				Console.WriteLine(""count\t"" + count); break;
			case 1: Console.WriteLine(""tabs"" + Urls(tabs, count)); break;", Page("page.html", "page"), next);
			// The tabs line is the tag plus one URL per tab, so Length - 1 is the tab count.
			string[] tabs = lines.Find(l => l[0] == "tabs");
			Assert.Equal(int.Parse(lines[0][1]) + 1, tabs.Length - 1);
			// The address typed into the box opened in the added tab.
			Assert.Contains(new Uri(next).AbsoluteUri, tabs);
		}

		[Fact]
		public void Script_and_shortcut_favorites_start_with_an_icon_in_the_menu_and_the_panel()
		{
			// Three kinds of favorite: an Internet shortcut to the page, a script file and a .lnk
			// file.
			string page = Page("page.html", "page");
			Directory.CreateDirectory(Path.Combine(profile, "Favorites"));
			File.WriteAllText(Path.Combine(profile, "Favorites", "page.url"), "[InternetShortcut]\r\nURL=" + new Uri(page).AbsoluteUri + "\r\n");
			File.WriteAllText(Path.Combine(profile, "Favorites", "tool.js"), "alert(1);");
			// A one-character file, enough for the favorites code to list it by its extension.
			File.WriteAllText(Path.Combine(profile, "Favorites", "shortcut.lnk"), "L");
			List<string[]> lines = Start(@"
			case 0:
				object items = Get(Get(f, ""btnFavorites""), ""Items"");
				for (int i = 0; i < (int)Get(items, ""Count""); i++) Console.WriteLine(""menu\t"" + Get(Call(items, ""get_Item"", i), ""Text""));
				foreach (TreeNode n in ((TreeView)Get(Get(f, ""_FavoritesBar""), ""tvFavorites"")).Nodes) Console.WriteLine(""panel\t"" + n.Text + ""\t"" + n.ImageIndex); break;", page);
			// The menu drops the extension of .url and .lnk entries but keeps the .js name.
			Assert.Subset(new HashSet<string>(lines.FindAll(l => l[0] == "menu").ConvertAll(l => l[1])), new HashSet<string> { "page", "tool.js", "shortcut" });
			// Image slots 0 to 2 are the folder, URL and unknown images; a file's own icon comes after.
			Assert.Subset(new HashSet<string>(lines.FindAll(l => l[0] == "panel").ConvertAll(l => l[1] + "\t" + l[2])), new HashSet<string> { "shortcut\t3", "tool.js\t4" });
		}

		/// <summary>
		/// The download must land in XDG_DOWNLOAD_DIR under the link's own file name, even though
		/// the server redirects it.
		/// </summary>
		[Fact]
		public void Save_with_a_link_focused_downloads_it_into_the_download_folder()
		{
			// The link's address redirects to b.txt, on a server on this machine that answers twice.
			System.Net.Sockets.TcpListener server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			// Port 0 lets the system pick a free port, read back on the next line.
			server.Start();
			string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)server.LocalEndpoint).Port + "/";
			System.Threading.ThreadPool.QueueUserWorkItem(delegate {
				try {
					// Two connections in turn: the first gets a redirect to b.txt and the second
					// an HTTP/1.0 body with no Content-Length, which ends when the connection
					// closes.
					foreach (string answer in new[] { "302 Found\r\nLocation: " + url + "b.txt\r\n\r\n", "200 OK\r\n\r\nb" })
						using (System.Net.Sockets.TcpClient c = server.AcceptTcpClient()) {
							StreamReader r = new StreamReader(c.GetStream());
							// The request headers are read up to the blank line before answering.
							while (!string.IsNullOrEmpty(r.ReadLine())) { }
							byte[] b = Encoding.ASCII.GetBytes("HTTP/1.0 " + answer);
							c.GetStream().Write(b, 0, b.Length);
						}
				} catch (Exception) { }
			});
			// The server is stopped even when Start fails; the worker swallows the exception that
			// AcceptTcpClient throws once the listener stops.
			try {
				// Focusing the link first makes SaveTab save the link's target rather than the
				// page.
				Start(@"
			case 0:
				Call(Call(Call(tab, ""getDocument""), ""getElementById"", ""next""), ""focus"");
				Call(f, ""MenuItem_Click"", ""SaveTab"", EventArgs.Empty); break;", Page("page.html", "<a id='next' href='" + url + "a.txt'>next</a>"));
			} finally {
				// Stops the listener, ending the worker if it is still waiting for a connection.
				server.Stop();
			}
			// Saved as a.txt, the link's name, with b, the redirected body.
			Assert.Equal("b", File.ReadAllText(Path.Combine(dir, "downloads", "a.txt")));
		}

		// More links than the window shows, one a line; link 1 opens a new window.
		string Links()
		{
			// One paragraph per link gives a list taller than the window.
			StringBuilder sb = new StringBuilder();
			// Ids l0 to l99 link to p0.html to p99.html; only link 1 carries target _blank.
			for (int i = 0; i < 100; i++) sb.Append("<p><a id='l" + i + "' href='p" + i + ".html'" + (i == 1 ? " target='_blank'" : "") + ">link " + i + "</a></p>");
			return Page("links.html", sb.ToString());
		}

		/// <summary>
		/// Hints are drawn only beside links in view, and typed digits with Enter follow the
		/// numbered one.
		/// </summary>
		[Fact]
		public void Hit_a_Hint_numbers_the_links_in_view_and_a_number_with_Enter_follows_one()
		{
			// Step 1 waits up to 50 ticks for the view to show hint 0 before link 0, then types 1
			// and Return to follow link 1.
			List<string[]> lines = Start(@"
			case 0: Call(f, ""MenuItem_Click"", ""StartKey"", EventArgs.Empty); break;
			case 1:
				// The view shows the page's new text from the message loop.
				if (!view.Text.Contains(""\n0link 0"") && waits++ < 50) { step--; break; }
				Console.WriteLine(""hints\t"" + Get(Call(Call(tab, ""getDocument""), ""querySelectorAll"", ""span.fub_hints""), ""length"") + ""\t"" + view.Text.Contains(""\n0link 0""));
				Call(f, ""OnCheckInput"", f, new KeyEventArgs(Keys.D1)); Call(f, ""OnCheckInput"", f, new KeyEventArgs(Keys.Return)); break;
			case 2: Console.WriteLine(""tabs"" + Urls(tabs, count)); break;", Links());
			// Numbers beside the links the window shows, not the others; link 1's opens its new window.
			Assert.InRange(int.Parse(lines[0][1]), 2, 99);
			// The view's text shows hint 0 in front of link 0.
			Assert.Equal("True", lines[0][2]);
			// Link 1 has target _blank, so following it opens a tab on p1.html.
			Assert.Contains(new Uri(Path.Combine(dir, "p1.html")).AbsoluteUri, lines.Find(l => l[0] == "tabs"));
		}

		/// <summary>
		/// Each command's effect is read back from the focused element's id and the view's position
		/// of its first character.
		/// </summary>
		[Fact]
		public void Focus_moves_by_position_scrolling_moves_the_page_and_Enter_follows_the_focused_link()
		{
			List<string[]> lines = Start(@"
			case 0:
				foreach (string c in new[] { ""MoveFocusDown"", ""MoveFocusDown"", ""MoveFocusUp"", ""ScrollRight"", ""PageRight"", ""PageBottom"", ""MoveFocusDown"", ""MoveFocusUp"", ""PageTop"", ""ScrollDown"" }) {
					Call(f, ""MenuItem_Click"", c, EventArgs.Empty);
					object a = Get(Call(tab, ""getDocument""), ""activeElement""), r = Call(a, ""getBoundingClientRect"");
					Console.WriteLine(c + ""\t"" + Get(a, ""id"") + ""\t"" + view.GetPositionFromCharIndex(0).Y + ""\t"" + view.GetPositionFromCharIndex(0).X + ""\t"" + ((int)Get(r, ""top"") >= 0 && (int)Get(r, ""bottom"") <= view.ClientSize.Height));
				}
				row = view.PointToScreen(new Point(5, 5)); Mouse(row, 1); Mouse(row, -1); break;
			case 1: Run(""xdotool"", ""key Return""); break;
			case 2:
				// The key reaches the program from the X server, so the page may still be the list.
				if (((string)Get(tab, ""URL"")).EndsWith(""links.html"") && waits++ < 50) { step--; break; }
				Console.WriteLine(""enter\t"" + Get(tab, ""URL"")); break;", Links());
			// The links one under the other; no sideways scrolling of wrapped text; the page's end,
			// the first link in view, the one above it focused and scrolled to, the page's top and a
			// step down (Mono's text box counts a position from the scroll position); a click in the
			// page, Enter.
			Assert.Equal(new[] { "l0", "l1", "l0" }, lines.GetRange(0, 3).ConvertAll(l => l[1]));
			// top is the first reading, taken before any scroll command.
			int top = int.Parse(lines[0][2]);
			Assert.Equal(new[] { lines[0][2], lines[0][3], lines[0][2], lines[0][3] }, new[] { lines[3][2], lines[3][3], lines[4][2], lines[4][3] });
			// bottom is the reading after PageBottom.
			int bottom = int.Parse(lines[5][2]);
			Assert.True(bottom > top + 500);
			Assert.Equal("True", lines[7][4]);
			// The view scrolled back up to show that link.
			Assert.True(int.Parse(lines[7][2]) < bottom);
			// PageTop returns the reading to top.
			Assert.Equal(top, int.Parse(lines[8][2]));
			// ScrollDown moves the reading by 40 pixels.
			Assert.Equal(top + 40, int.Parse(lines[9][2]));
			Assert.Equal(new[] { "enter", new Uri(Path.Combine(dir, "p" + lines[7][1].Substring(1) + ".html")).AbsoluteUri }, lines[10]);
		}

		/// <summary>
		/// Only engines whose address takes the dragged URL are listed when a link is dragged.
		/// </summary>
		[Fact]
		public void A_link_dragged_out_of_the_page_offers_the_engines_for_addresses_and_opens_one()
		{
			// The second engine's address holds $URL, the place for the link's address.
			string results = new Uri(Path.Combine(dir, "results.html")).AbsoluteUri + "?u=";
			File.WriteAllText(Path.Combine(profile, "search.xml"), "<Search><Engine Caption=\"text\">" + results + "</Engine><Engine Caption=\"url\">" + results + "$URL</Engine></Search>");
			// Step 0 first clicks the address box while the program is busy, so the drag must not
			// take that release as its own.
			List<string[]> lines = Start(@"
			case 0: {
				// The address bar clicked and the link pressed while the program is busy: the click's release is not the drag's.
				Point p = ((Control)Get(Get(f, ""tbAddress""), ""cmbAddress"")).PointToScreen(new Point(10, 10));
				Mouse(p, 1); Mouse(p, -1); System.Threading.Thread.Sleep(700);
				p = view.PointToScreen(view.GetPositionFromCharIndex(view.Text.IndexOf(""link 0"") + 2));
				p.Offset(0, view.Font.Height / 2);
				Mouse(p, 1); Mouse(p + new Size(20, 20), 0); System.Threading.Thread.Sleep(500); break; }
			case 1: {
				if (!((Control)drop).Visible && waits++ < 50) { step--; break; }
				TreeView rows = (TreeView)Get(drop, ""tvDrop"");
				foreach (TreeNode n in rows.Nodes) Console.WriteLine(""row\t"" + n.Text);
				row = rows.PointToScreen(new Point(rows.Nodes[0].Bounds.X + 5, rows.Nodes[0].Bounds.Y + rows.Nodes[0].Bounds.Height / 2));
				Mouse(row, 0); break; }
			case 2: Mouse(row + new Size(2, 0), 0); break;
			case 3: Mouse(row + new Size(2, 0), -1); break;
			case 4: Console.WriteLine(""tabs"" + Urls(tabs, count)); break;", Links());
			// The drop menu lists the engines that take an address; the first opens with the link's.
			Assert.Equal(new[] { "url", "フィルタをかけて開く" }, lines.FindAll(l => l[0] == "row").ConvertAll(l => l[1]));
			// The opened tab's address starts with the engine's and contains the link's target.
			Assert.Contains(lines.Find(l => l[0] == "tabs"), u => u.StartsWith(results) && u.Contains("p0.html"));
		}

		/// <summary>
		/// Tab text is kept in SQLite and searched with the Migemo pattern of a romaji word.
		/// </summary>
		[Fact]
		public void The_tab_search_finds_a_tab_by_its_text_in_the_memory_database()
		{
			// MemoryTabDocument turns on storing tab text in memory.
			File.WriteAllText(Path.Combine(profile, "config.xml"), "<FubConfig><TabOption><MemoryTabDocument>true</MemoryTabDocument></TabOption></FubConfig>");
			// Kanji text for the romaji search to match.
			string page = Page("page.html", "全文検索");
			// kensaku is typed by the answer timer into MigemoForm, which prints found with the
			// result count. Step 0 opens a blank tab and moves right, so the page is not active
			// before the search.
			List<string[]> lines = Start(@"
			case 0: Call(f, ""MenuItem_Click"", ""OpenBlank"", EventArgs.Empty); Call(f, ""MenuItem_Click"", ""RightTab"", EventArgs.Empty); break;
			case 1: Console.WriteLine(""before\t"" + Get(tab, ""URL"")); Call(f, ""MenuItem_Click"", ""SearchTabList"", EventArgs.Empty); break;
			case 2: Console.WriteLine(""after\t"" + Get(tab, ""URL"")); break;", page, "kensaku");
			// Migemo's pattern for the romaji finds the page's text in SQLite; the tab comes to the front.
			Assert.NotEqual(new Uri(page).AbsoluteUri, lines.Find(l => l[0] == "before")[1]);
			// Exactly one tab's text matched.
			Assert.Equal(new[] { "found", "1" }, lines.Find(l => l[0] == "found"));
			// The search brought the page's tab to the front.
			Assert.Equal(new[] { "after", new Uri(page).AbsoluteUri }, lines.Find(l => l[0] == "after"));
		}

		[Fact]
		public void Tabs_saved_at_exit_come_back_in_their_groups_and_a_group_without_saved_tabs_gets_a_blank_one()
		{
			// Group tabs on, with two groups named in group.xml and one resume.dat entry.
			File.WriteAllText(Path.Combine(profile, "config.xml"), "<FubConfig><GroupTabOption><UseGroupTab>true</UseGroupTab></GroupTabOption></FubConfig>");
			File.WriteAllText(Path.Combine(profile, "group.xml"), "<Groups><Group Caption=\"saved\"/><Group Caption=\"later\"/></Groups>");
			string saved = Page("saved.html", "saved");
			// resume.dat lists one URL followed by a ### line.
			File.WriteAllText(Path.Combine(profile, "resume.dat"), new Uri(saved).AbsoluteUri + "\r\n###\r\n");
			// Step 0 prints one group line per group, each with that group's tab URLs.
			List<string[]> lines = Start(@"
			case 0:
				object g = Get(f, ""groupTab"");
				for (int i = 0; i < (int)Get(Get(g, ""TabPages""), ""Count""); i++) { object b = Call(g, ""GetTabControl"", i); Console.WriteLine(""group"" + Urls(b, (int)Get(Get(b, ""TabPages""), ""Count""))); } break;", Page("page.html", "page"));
			// resume.dat holds one group's tabs; the second group of group.xml starts blank, the page given opens in a group of its own.
			Assert.Equal(new[] { new[] { "group", new Uri(saved).AbsoluteUri }, new[] { "group", "about:blank" }, new[] { "group", new Uri(Path.Combine(dir, "page.html")).AbsoluteUri } }, lines.FindAll(l => l[0] == "group"));
		}

		/// <summary>
		/// A single engine must be usable for search without a choice being made first.
		/// </summary>
		[Fact]
		public void A_search_definition_with_one_engine_starts_the_search_bar_on_it()
		{
			// The engine address ends in ?q=, so the keyword is appended right after it.
			string results = new Uri(Path.Combine(dir, "results.html")).AbsoluteUri + "?q=";
			File.WriteAllText(Path.Combine(profile, "search.xml"), "<Search><Engine Caption=\"only\">" + results + "</Engine></Search>");
			List<string[]> lines = Start(@"
			case 0: object search = Plugin(f, ""Searchbar""); ((ComboBox)Get(search, ""cmbKeyword"")).Text = ""one""; Call(search, ""WebSearch""); break;
			case 1: Console.WriteLine(""websearch\t"" + Get(tab, ""URL"")); break;", Page("page.html", "page"));
			// The one engine's address followed by the keyword.
			Assert.Equal(new[] { "websearch", results + "one" }, lines.Find(l => l[0] == "websearch"));
		}

		/// <summary>
		/// The filter sets only one of the two ActiveX bits, and the tab menu must still clear it.
		/// </summary>
		[Fact]
		public void The_tab_menu_allows_ActiveX_again_on_a_filter_that_blocks_only_running_it()
		{
			FilterOption only = new FilterOption();
			only.MetaRefresh = only.UseTarget = true;
			// The filter allows images and blocks ActiveX.
			only.Download = (uint)(DownloadFilter.Image | DownloadFilter.ActiveX);
			// Written as filter.xml before start, the same file filterMenu_Click saves.
			new CFilterOption(Path.Combine(profile, "filter.xml")).SaveFilterOption(new[] { only });
			// Shift+Down opens the tab's menu; a timer of its own clicks ActiveX there and closes it with a click beside it.
			List<string[]> lines = Start(@"
			case 0: {
				Console.WriteLine(""flags\t"" + Get(Get(tab, ""wb""), ""DownloadControl""));
				Timer click = new Timer(); click.Interval = 500;
				click.Tick += delegate { click.Dispose(); MenuItem activeX = (MenuItem)Get(f, ""cmnActiveX""); Console.WriteLine(""activex\t"" + activeX.Checked); activeX.PerformClick(); Mouse(new Point(1, 1), 1); Mouse(new Point(1, 1), -1); };
				click.Start();
				Call(f, ""OnCheckInput"", f, new KeyEventArgs(Keys.Shift | Keys.Down)); break; }
			case 1: Console.WriteLine(""flags\t"" + Get(Get(tab, ""wb""), ""DownloadControl"")); break;", Page("page.html", "page"));
			// 528 is 16 + 512; ChangeFilter clears the two-bit ActiveX mask 1536 when at least one
			// of its bits is set, so 528 & ~1536 leaves 16.
			Assert.Equal(new[] { new[] { "flags", "528" }, new[] { "activex", "False" }, new[] { "flags", "16" } }, lines.FindAll(l => l[0] == "flags" || l[0] == "activex"));
		}

		// An IE Order value: 20-byte header ending in the count, then entries led by their length.
		static byte[] Order(params string[] names)
		{
			// The header is five ints, 20 bytes, ending with names.Length.
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(8); w.Write(2); w.Write(0); w.Write(1); w.Write(names.Length);
			foreach (string n in names) {
				byte[] b = Encoding.Unicode.GetBytes(n + "\0");
				// Each entry is its length, two zero ints, then the UTF-16 name with a terminating
				// null: b.url takes 12 bytes, so its length is 24.
				w.Write(12 + b.Length); w.Write(0); w.Write(0); w.Write(b);
			}
			// The bytes go into the registry as a binary value.
			return ms.ToArray();
		}

		/// <summary>
		/// Entries named in the Order value come first in that order, and the rest follow.
		/// </summary>
		[Fact]
		public void The_favorites_menu_follows_the_order_IE_saved()
		{
			// UseOrder reads the registry order; AutoMnemonic numbers the items.
			File.WriteAllText(Path.Combine(profile, "config.xml"), "<FubConfig><FavoritesOption><UseOrder>true</UseOrder><AutoMnemonic>true</AutoMnemonic></FavoritesOption></FubConfig>");
			Directory.CreateDirectory(Path.Combine(profile, "Favorites", "Links"));
			File.WriteAllText(Path.Combine(profile, "Favorites", "b.url"), "[InternetShortcut]\r\nURL=http://localhost/b\r\n");
			// An ampersand in a file name must show as text, not as an access key.
			File.WriteAllText(Path.Combine(profile, "Favorites", "a&b.url"), "[InternetShortcut]\r\nURL=http://localhost/a\r\n");
			const string key = @"Software\Microsoft\Windows\CurrentVersion\Explorer\MenuOrder\Favorites";
			try {
				using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key)) {
					// b.url before a&b.url, unlike alphabetical order.
					k.SetValue("Order", Order("b.url", "a&b.url"), RegistryValueKind.Binary);
				}
				// Step 0 prints every favorites menu item's text.
				List<string[]> lines = Start(@"
			case 0:
				object items = Get(Get(f, ""btnFavorites""), ""Items"");
				for (int i = 0; i < (int)Get(items, ""Count""); i++) Console.WriteLine(""menu\t"" + Get(Call(items, ""get_Item"", i), ""Text"")); break;", Page("page.html", "page"));
				// The saved order with numbered access keys; what it does not name follows.
				List<string> menu = lines.FindAll(l => l[0] == "menu").ConvertAll(l => l[1]);
				// The range starts at &1 b, so fixed items ahead of the favorites are ignored; a&b
				// shows as a&&b, which WinForms draws as a single ampersand, and Links, not named
				// in Order, comes third.
				Assert.Equal(new[] { "&1 b", "&2 a&&b", "&3 Links" }, menu.GetRange(menu.IndexOf("&1 b"), 3));
			} finally {
				// Removed even when an assertion fails.
				Registry.CurrentUser.DeleteSubKeyTree(key, false);
			}
		}
	}
}
