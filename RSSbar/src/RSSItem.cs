/*
 * A plain record for one feed entry: its address, title, date text and read flag, stored exactly
 * as given.
 */
namespace callaLio
{
	public class RSSItem {
		public string uri;
		public string title;
		public string date;
		public bool unread;

		public RSSItem(string uri, string title, string date, bool unread) {
			this.uri    = uri;
			this.title  = title;
			this.date   = date;
			this.unread = unread;
		}
	}
}
