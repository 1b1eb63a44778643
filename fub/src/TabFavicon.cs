using System;
using System.Drawing;
using System.IO;
using System.Net;

namespace fub
{
	/// <summary>
	/// タブやリンクバーに出す favicon
	/// </summary>
	public class TabFavicon
	{
		/// <summary>
		/// 応答の本文を favicon にする。ICO なら 16x16 の Icon、それ以外の画像は Image。
		/// 画像でなければ null。
		/// </summary>
		public static object FaviconFromResponse(WebResponse response)
		{
			MemoryStream ms = new MemoryStream();
			using (Stream s = response.GetResponseStream())
			{
				byte[] buf = new byte[4096];
				int n;
				while (0 < (n = s.Read(buf, 0, buf.Length)))
				{
					ms.Write(buf, 0, n);
				}
			}
			ms.Position = 0;
			try
			{
				byte[] d = ms.GetBuffer();
				if (4 <= ms.Length && d[0] == 0 && d[1] == 0 && d[2] == 1 && d[3] == 0)
				{
					return new Icon(ms, 16, 16);
				}
				// Image は元のストリームを使い続けるので ms は閉じない
				return Image.FromStream(ms);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}
	}
}
