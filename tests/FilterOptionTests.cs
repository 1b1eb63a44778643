using System.IO;
using Xunit;

namespace fub.Tests
{
	public class FilterOptionTests
	{
		[Fact]
		public void Filters_saved_to_filter_xml_come_back()
		{
			string path = Path.Combine(Path.GetTempPath(), "fub-filter-" + Path.GetRandomFileName() + ".xml");
			try {
				CFilterOption store = new CFilterOption(path);
				Assert.Null(store.LoadFilterOption());

				FilterOption fo = new FilterOption();
				fo.Caption = "画像なし";
				fo.Urls = new[] { "http://localhost/?a=1&b=<2>" };
				fo.RequestOpen = true;
				fo.MetaRefresh = false;
				fo.UseTarget = true;
				fo.DeterPopup = 2;
				fo.Download = 0x70;
				fo.UserAgent = "UA";
				FilterOption untitled = new FilterOption();
				untitled.MetaRefresh = untitled.UseTarget = true;
				store.SaveFilterOption(new[] { fo, untitled });

				FilterOption[] back = store.LoadFilterOption();
				Assert.Equal(2, back.Length);
				Assert.Equal("画像なし", back[0].Caption);
				Assert.Equal(fo.Urls, back[0].Urls);
				Assert.True(back[0].RequestOpen);
				Assert.False(back[0].MetaRefresh);
				Assert.True(back[0].UseTarget);
				Assert.Equal(2, back[0].DeterPopup);
				Assert.Equal(0x70u, back[0].Download);
				Assert.Equal("UA", back[0].UserAgent);
				Assert.Equal("untitled", back[1].Caption);
				Assert.Null(back[1].Urls);
			} finally {
				File.Delete(path);
			}
		}
	}
}
