using System;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace fub.Tests
{
	public class SearchTests
	{
		[Theory]
		[InlineData("bin/dict")]
		[InlineData("/usr/share/cmigemo/euc-jp")]
		[InlineData("/usr/share/cmigemo/cp932")]
		public void Migemo_turns_romaji_into_a_pattern_that_finds_kanji(string folder)
		{
			string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
			using (Migemo migemo = new Migemo(Path.Combine(root, folder) + @"\migemo-dict")) {
				Regex regex = new Regex(migemo.Query("kensaku"), RegexOptions.IgnoreCase);
				Assert.Equal("検索", regex.Match("全文検索").Value);
			}
		}

		[Fact]
		public void Tab_text_is_found_with_REGEXP_in_the_memory_database()
		{
			// SQLite registers REGEXP from MyRegEx's attribute once fub is loaded, as in the program.
			Assert.NotNull(typeof(Common).Assembly.GetType("fub.MyRegEx"));
			using (SQLiteConnection conn = new SQLiteConnection("Data Source=:memory:;Version=3;New=True;Compress=True;")) {
				conn.Open();
				SQLiteCommand comm = conn.CreateCommand();
				comm.CommandText = "CREATE TABLE TabDocument(id TEXT PRIMARY KEY ASC, document TEXT);";
				comm.ExecuteNonQuery();
				comm.CommandText = "INSERT OR REPLACE INTO TabDocument VALUES (@id, @document)";
				comm.Parameters.AddWithValue("@id", "tab1");
				comm.Parameters.AddWithValue("@document", "ニュース");
				comm.ExecuteNonQuery();
				comm.Parameters["@id"].Value = "tab2";
				comm.Parameters["@document"].Value = "全文検索";
				comm.ExecuteNonQuery();

				SQLiteCommand cmd = new SQLiteCommand("SELECT id FROM TabDocument WHERE document REGEXP @query", conn);
				cmd.Parameters.AddWithValue("@query", "(けんさく|検索)");
				Assert.Equal("tab2", cmd.ExecuteScalar());
			}
		}
	}
}
