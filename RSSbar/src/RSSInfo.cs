/*
 * Holds one feed's address, its item list and a flag as public fields, with no checks on what is
 * passed in.
 */
namespace callaLio
{
	using System.Collections;

	public class RSSInfo {
		public ArrayList items;
		public string rssuri;
		public bool opentab;
		public string dt;
		public int hash;

		public RSSInfo(string rssuri, ArrayList items, bool opentab)
		{
			this.rssuri   = rssuri;
			this.items    = items;
			this.opentab  = opentab;
		}

		/// <summary>
		/// Also fills dt and hash; the three-argument constructor leaves them null and zero.
		/// </summary>
		public RSSInfo(string rssuri, ArrayList items, bool opentab, string dt, int hash)
		{
			this.rssuri   = rssuri;
			this.items    = items;
			this.opentab  = opentab;
			this.dt       = dt;
			this.hash     = hash;
		}
	}
}
