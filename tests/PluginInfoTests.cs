using callaLio;
using Xunit;

namespace fub.Tests
{
	public class PluginInfoTests
	{
		class ToolbarPlugin : PluginBase, IToolbar { }

		[Fact]
		public void Toolbar_and_explorer_plugins_are_told_apart()
		{
			PluginInfo explorer = new PluginInfo("Historybar", "履歴", new HistoryBar());
			Assert.True(explorer.IsExplorer);
			Assert.False(explorer.IsToolbar);
			PluginInfo toolbar = new PluginInfo("Searchbar", null, new ToolbarPlugin());
			Assert.True(toolbar.IsToolbar);
			Assert.False(toolbar.IsExplorer);
		}
	}
}
