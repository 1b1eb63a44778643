using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace fub.Tests
{
	public class SearchTests
	{
		[Fact]
		public void Migemo_turns_romaji_into_a_pattern_that_finds_kanji()
		{
			// The dictionary the program reads, bin/dict.
			string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
			using (Migemo migemo = new Migemo(Path.Combine(root, "bin", "dict") + @"\migemo-dict")) {
				// Query returns a regular expression, here one that matches the kanji for the
				// romaji.
				Regex regex = new Regex(migemo.Query("kensaku"), RegexOptions.IgnoreCase);
				Assert.Equal("検索", regex.Match("全文検索").Value);
			}
		}
	}
}
