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
			// A full-width space next to a half-width one is one separator, giving no empty word.
			Assert.Equal(new[] { "a", "b" }, p.SplitKeyword("a　 b"));
			Assert.Null(p.SplitKeyword(null));
		}
	}
}
