// Stand-in for the DDE server of the WWW_ topics (Windows DDE, absent here): ListWindows and GetWindowInfo answer the two requests through the handlers.
using System;

namespace fub
{
	public delegate void WWW_ListWindowsHandler(out int[] windowlist);
	public delegate void WWW_GetWindowInfoHandler(out string title, out string url, int id);

	public class DDEListener : IDisposable
	{
		public event WWW_ListWindowsHandler WWW_ListWindows;
		public event WWW_GetWindowInfoHandler WWW_GetWindowInfo;

		/// <summary>WWW_ListWindows の要求: ウィンドウ ID の一覧</summary>
		public int[] ListWindows()
		{
			int[] windowlist = null;
			if (WWW_ListWindows != null) WWW_ListWindows(out windowlist);
			return windowlist;
		}

		/// <summary>WWW_GetWindowInfo の要求: id (-1 は現在のタブ) の URL とタイトル</summary>
		public bool GetWindowInfo(int id, out string title, out string url)
		{
			title = null; url = null;
			if (WWW_GetWindowInfo != null) WWW_GetWindowInfo(out title, out url, id);
			return url != null;
		}

		public void Dispose()
		{
			WWW_ListWindows = null;
			WWW_GetWindowInfo = null;
		}
	}
}
