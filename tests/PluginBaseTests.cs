using System.Collections.Generic;
using callaLio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace fub.Tests
{
	public class PluginBaseTests
	{
		[Fact]
		public void SplitKeyword_keeps_quoted_words_together()
		{
			PluginBase p = new PluginBase();
			Assert.Equal(new[] { "a", "b c", "d" }, p.SplitKeyword("a \"b c\" d"));
			Assert.Equal(new[] { "a", "b" }, p.SplitKeyword("a　 b"));
			Assert.Null(p.SplitKeyword(null));
		}

		[Fact]
		public void Host_requests_go_through_PluginHandler_and_fall_back_without_one()
		{
			PluginBase p = new PluginBase();
			Assert.Null(p.GetConfigPath());
			Assert.Equal(-1, p.GetTabCount());
			Assert.Equal("abc", p.MigemoQuery("abc"));

			List<string> asked = new List<string>();
			p.PluginHandler += delegate(object sender, PluginEvent e) {
				asked.Add(e.command);
				if (e.command == "GetConfigPath") e.result = "/profile";
				if (e.command == "OpenTab") e.result = "tab:" + e.arags[0];
			};
			Assert.Equal("/profile", p.GetConfigPath());
			Assert.Equal("/profile", p.GetConfigPath());
			Assert.Equal("tab:http://localhost/", p.OpenTab("http://localhost/"));
			Assert.Equal(new[] { "GetConfigPath", "OpenTab" }, asked);
		}
	}
}
