using System;
using System.IO;
using Xunit;

namespace fub.Tests
{
	public class FilterOptionTests
	{
		[Fact]
		public void Filters_saved_to_filter_xml_come_back()
		{
			// The random name means no earlier file exists; finally deletes it even when an assert
			// fails.
			string path = Path.Combine(Path.GetTempPath(), "fub-filter-" + Path.GetRandomFileName() + ".xml");
			try {
				CFilterOption store = new CFilterOption(path);
				// A missing file loads as null, not as an empty array.
				Assert.Null(store.LoadFilterOption());

				FilterOption fo = new FilterOption();
				fo.Caption = "画像なし";
				// The address holds &, < and >, so the round trip checks their XML escaping.
				fo.Urls = new[] { "http://localhost/?a=1&b=<2>" };
				fo.RequestOpen = true;
				fo.MetaRefresh = false;
				fo.UseTarget = true;
				fo.DeterPopup = 2;
				fo.Download = 0x70;
				fo.UserAgent = "UA";
				FilterOption untitled = new FilterOption();
				// This filter has no caption or Urls set.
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
				// Download is a uint, hence the u suffix.
				Assert.Equal(0x70u, back[0].Download);
				Assert.Equal("UA", back[0].UserAgent);
				// A filter saved without a caption loads as "untitled", and one without Urls loads
				// them as null.
				Assert.Equal("untitled", back[1].Caption);
				Assert.Null(back[1].Urls);
			} finally {
				File.Delete(path);
			}
		}
	}
}

namespace fub.Tests
{
	public class GroupOptionTests
	{
		[Fact]
		public void Group_options_written_to_group_xml_come_back()
		{
			string path = Path.Combine(Path.GetTempPath(), "fub-group-" + Path.GetRandomFileName() + ".xml");
			try {
				CGroupOption store = new CGroupOption(path);
				// As with filters, a missing file loads as null.
				Assert.Null(store.LoadGroupOption());
				GroupOption go = new GroupOption();
				go.Caption = "仕事";
				go.Fixed = go.OpenStartup = true;
				go.StartupType = GroupOption.STARTUP_FILE;
				go.FilePath = "/tmp/list.dat";
				go.Filter.AlwaysLock = true;
				go.Filter.Download = 0x10;
				// Passing false writes both groups, the temporary one included.
				store.SaveGroupOption(new[] { go, new GroupOption() }, false);

				GroupOption[] back = store.LoadGroupOption();
				Assert.Equal(2, back.Length);
				Assert.Equal("仕事", back[0].Caption);
				Assert.True(back[0].Fixed && back[0].OpenStartup && back[0].Filter.AlwaysLock);
				Assert.Equal(GroupOption.STARTUP_FILE, back[0].StartupType);
				Assert.Equal("/tmp/list.dat", back[0].FilePath);
				Assert.Equal(0x10u, back[0].Filter.Download);
				Assert.Equal("untitled", back[1].Caption);
				// As Exit saves when temporary groups are not restored: the fixed groups only, in place of the file's.
				store.SaveGroupOption(back, true);
				Assert.Equal(new[] { "仕事" }, Array.ConvertAll(store.LoadGroupOption(), g => g.Caption));
			} finally {
				File.Delete(path);
			}
		}
	}
}
