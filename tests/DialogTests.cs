using System.Windows.Forms;
using Xunit;

namespace fub.Tests
{
	public class DialogTests
	{
		[Fact]
		public void OpenForm_gives_several_typed_addresses_as_urls()
		{
			using (OpenForm f = new OpenForm(false)) {
				Control box = f.Controls["txtURL"];
				// The addresses are split at half-width and full-width spaces alike, and runs of
				// spaces give no empty entries.
				box.Text = " http://a/　http://b/  http://c/ ";
				Assert.Equal(new[] { "http://a/", "http://b/", "http://c/" }, f.urls);
				box.Text = " http://a/ ";
				// A single address gives null urls; InputText then holds it trimmed.
				Assert.Null(f.urls);
				Assert.Equal("http://a/", f.InputText);
			}
		}

		[Fact]
		public void FilterOptionForm_gives_back_the_filter_it_was_given()
		{
			FilterOption fo = new FilterOption();
			fo.Caption = "画像なし";
			fo.Urls = new[] { "http://a/*" };
			fo.UseTarget = fo.AlwaysLock = true;
			fo.DeterPopup = 2;
			// video and sound on, scripts and ActiveX off
			fo.Download = (uint)(DownloadFilter.Video | DownloadFilter.BGSound | DownloadFilter.Script | DownloadFilter.ActiveX | DownloadFilter.BHO);
			fo.UserAgent = "UA";
			FilterOptionForm.Instance.FilterOption = fo;
			// Reading back goes through the form, so each field has to survive its controls.
			FilterOption back = FilterOptionForm.Instance.FilterOption;
			Assert.Equal(fo.Download, back.Download);
			Assert.Equal(fo.Urls, back.Urls);
			Assert.Equal("画像なし", back.Caption);
			// MetaRefresh and RequestOpen, never set, stay false.
			Assert.True(back.UseTarget && back.AlwaysLock && !back.MetaRefresh && !back.RequestOpen);
			Assert.Equal(2, back.DeterPopup);
			Assert.Equal("UA", back.UserAgent);
		}
	}
}
