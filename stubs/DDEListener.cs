// Stand-in for the DDE server of the WWW_ topics (Windows DDE, absent here): it keeps the handlers the host subscribes; no request reaches them.
using System;

namespace fub
{
	public delegate void WWW_ListWindowsHandler(out int[] windowlist);
	public delegate void WWW_GetWindowInfoHandler(out string title, out string url, int id);

	public class DDEListener : IDisposable
	{
		public event WWW_ListWindowsHandler WWW_ListWindows;
		public event WWW_GetWindowInfoHandler WWW_GetWindowInfo;

		public void Dispose()
		{
			WWW_ListWindows = null;
			WWW_GetWindowInfo = null;
		}
	}
}
