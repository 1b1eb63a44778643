using System;
using System.Drawing;
using System.IO;

namespace fub
{
	/// <summary>
	/// ツールバー等の画像。プロファイルフォルダの toolbar.png (ボタン画像を高さと同じ幅の正方形で
	/// 横に並べたもの)、folder.png、openfolder.png、url.png、go.png から読む。
	/// ファイルがなければ 16x16 の空白の画像を使う。
	/// </summary>
	public class IconImages
	{
		private readonly Bitmap _toolbar;
		private readonly Image _folder;
		private readonly Image _openFolder;
		private readonly Image _url;
		private readonly Image _go;

		public IconImages(string folder)
		{
			// The toolbar strip is not replaced by a blank, so ToolbarImage can tell that it is
			// missing.
			_toolbar = Load(folder, "toolbar.png") as Bitmap;
			_folder = Blank(Load(folder, "folder.png"));
			_openFolder = Blank(Load(folder, "openfolder.png"));
			_url = Blank(Load(folder, "url.png"));
			_go = Blank(Load(folder, "go.png"));
		}

		// 読めないファイルは例外のまま呼び出し側へ
		private static Image Load(string folder, string name)
		{
			string path = folder + "\\" + name;
			if (!File.Exists(path))
			{
				return null;
			}
			using (Stream s = File.OpenRead(path))
			using (Image image = Image.FromStream(s))
			{
				// The pixels are copied into a new Bitmap so the stream and file can be closed. An
				// image made by Image.FromStream needs its stream for as long as it lives.
				return new Bitmap(image);
			}
		}

		private static Image Blank(Image image)
		{
			return (image != null) ? image : new Bitmap(16, 16);
		}

		/// <summary>
		/// toolbar.xml の Image 番号のボタン画像。-1 (指定なし) は画像なしで null。
		/// </summary>
		public Image ToolbarImage(int index)
		{
			if (index < 0)
			{
				return null;
			}
			// Each button is a square as wide as the strip is tall. For example, a 64x16 strip
			// holds indexes 0 to 3, while index 4 needs a width of 80 and gets a blank.
			if (_toolbar == null || _toolbar.Width < (index + 1) * _toolbar.Height)
			{
				return new Bitmap(16, 16);
			}
			int size = _toolbar.Height;
			// Clone makes a new bitmap on every call, and the caller owns it.
			return _toolbar.Clone(new Rectangle(index * size, 0, size, size), _toolbar.PixelFormat);
		}

		public Image Folder { get { return _folder; } }
		public Image OpenFolder { get { return _openFolder; } }
		public Image URL { get { return _url; } }
		public Image Go { get { return _go; } }
	}
}
