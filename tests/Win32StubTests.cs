using System.IO;
using callaLio;
using Xunit;

namespace fub.Tests
{
	// PluginBase's jobs that pass through the Windows DLL stand-in (stubs/native).
	public class Win32StubTests
	{
		[Fact]
		public void Plugin_settings_go_to_its_ini_file_and_come_back()
		{
			string dir = Path.Combine(Path.GetTempPath(), "fub-ini-" + Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			string ini = dir + "\\" + "LinkGrepbar.ini";
			try {
				PluginBase p = new PluginBase();
				Assert.Equal(1, p.GetProfileInt("Setting", "AndSearch", 1, ini));
				p.WriteProfileString("Setting", "GrepType", "2", ini);
				p.WriteProfileString("Setting", "LastKeyword", "検索 語", ini);
				p.WriteProfileString("Other", "GrepType", "5", ini);
				p.WriteProfileString("setting", "GrepType", "3", ini);
				Assert.Equal(3, p.GetProfileInt("Setting", "GrepType", 0, ini));
				Assert.Equal("検索 語", p.GetProfileString("SETTING", "LastKeyword", ini));
				Assert.Equal("[Setting]\r\nGrepType=3\r\nLastKeyword=検索 語\r\n[Other]\r\nGrepType=5\r\n",
					File.ReadAllText(Path.Combine(dir, "LinkGrepbar.ini")));
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void Search_words_are_escaped_for_the_url()
		{
			PluginBase p = new PluginBase();
			Assert.Equal("検索%20a%26b%3C%E9%3E%2B1%3D2%3Fc d%23", p.EncodeKeyword("検索 a&b<é>+1=2?c d#"));
		}
	}
}
