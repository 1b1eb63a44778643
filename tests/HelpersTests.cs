using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

namespace fub.Tests
{
	public class HelpersTests
	{
		// An IE Order value: 20-byte header ending in the count, then entries led by their length.
		static byte[] Order(params string[] names)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(8); w.Write(2); w.Write(0); w.Write(1); w.Write(names.Length);
			foreach (string n in names) {
				byte[] b = Encoding.Unicode.GetBytes(n + "\0");
				w.Write(12 + b.Length); w.Write(0); w.Write(0); w.Write(b);
			}
			return ms.ToArray();
		}

		[Fact]
		public void Favorites_come_by_name_folders_first_or_in_the_saved_order()
		{
			string fav = Path.Combine(Path.GetTempPath(), "fub-fav-" + Path.GetRandomFileName());
			string rel = "\\" + Path.GetFileName(fav);
			string key = @"Software\Microsoft\Windows\CurrentVersion\Explorer\MenuOrder\Favorites" + rel;
			try {
				Directory.CreateDirectory(Path.Combine(fav, "Links"));
				File.WriteAllText(Path.Combine(fav, "b.url"), "[InternetShortcut]\r\nURL=http://localhost/b\r\n");
				File.WriteAllText(Path.Combine(fav, "a&b.url"), "[InternetShortcut]\r\nURL=http://localhost/a\r\n");

				CFavoritesOrder.FavoritesOrder[] byName = new CFavoritesOrder(fav, rel, false, false).ReadFavorites(fav + "\\Links", "リンク");
				Assert.Equal(new[] { "リンク", "a&b", "b" }, Array.ConvertAll(byName, o => o.Name));
				Assert.Equal(new[] { true, false, false }, Array.ConvertAll(byName, o => o.isDir));
				Assert.Null(byName[0].MenuName);

				using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key)) {
					k.SetValue("Order", Order("b.url", "a&b.url"), RegistryValueKind.Binary);
				}
				CFavoritesOrder.FavoritesOrder[] saved = new CFavoritesOrder(fav, rel, true, true).ReadFavorites(fav + "\\Links", "リンク");
				Assert.Equal(new[] { "b", "a&b", "リンク" }, Array.ConvertAll(saved, o => o.Name));
				Assert.Equal(new[] { "&1 b", "&2 a&&b", "&3 リンク" }, Array.ConvertAll(saved, o => o.MenuName));
				Assert.Equal(fav + "\\b.url", saved[0].Path);
			} finally {
				Registry.CurrentUser.DeleteSubKeyTree(key, false);
				Directory.Delete(fav, true);
			}
		}

		[Fact]
		public void XPath_predicates_evaluate_and_tag_names_give_no_value()
		{
			Assert.Equal("true", Evaluator.EvalToString("startswith('abc', 'ab') && stringlength(normalizespace(' a  b ')) == 3"));
			Assert.Equal("2", Evaluator.EvalToString("3-1"));
			Assert.Null(Evaluator.EvalToString("div"));
		}

		[Fact]
		public void Second_instance_in_another_process_is_not_single_while_the_first_holds()
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "single-check.exe");
			CompilerParameters cp = new CompilerParameters(new[] { typeof(SingleProgramInstance).Assembly.Location }, exe);
			cp.GenerateExecutable = true;
			CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp,
				"static class P { static int Main(string[] a) { return new fub.SingleProgramInstance(a[0]).IsSingleInstance ? 0 : 1; } }");
			Assert.Empty(cr.Errors);
			// Built as MainForm.Main builds it: the startup folder, lower-cased, without backslashes.
			string name = (AppDomain.CurrentDomain.BaseDirectory + Path.GetRandomFileName()).ToLower().Replace(@"\", "") + "fubmutex";
			Func<int> other = () => {
				using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + name + "\"") { UseShellExecute = false })) {
					p.WaitForExit();
					return p.ExitCode;
				}
			};
			using (SingleProgramInstance first = new SingleProgramInstance(name)) {
				Assert.True(first.IsSingleInstance);
				Assert.Equal(1, other());
			}
			Assert.Equal(0, other());
		}
	}
}
