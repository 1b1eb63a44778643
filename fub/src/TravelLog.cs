/*
 * Reads and rewrites a web browser control's back/forward history through its COM travel-log
 * storage. Both public readers go through GetHistoryList, and CloneTravelLog writes new entries
 * around an anchor entry. Each method obtains the storage by casting the passed object to
 * IServiceProvider and calling QueryService with the two static GUIDs. A false return signals
 * failure at any step, judged by whether an out object came back null, since the returned HRESULTs
 * are not inspected. No state is kept between calls beyond the two GUID fields.
 */
using System;
using System.Runtime.InteropServices;

namespace fub
{
	public class TravelLog
	{
		public TravelLog()
		{
		}

		/// <summary>
		/// Passed by ref to QueryService, the first as the service id and the second as the
		/// requested interface id.
		/// </summary>
		private static Guid guid1 = new Guid("7EBFDD80-AD18-11d3-A4C5-00C04F72D6B8");
		private static Guid guid2 = new Guid("7EBFDD80-AD18-11d3-A4C5-00C04F72D6B8");

		#region 基本型・構造体

		/// <summary>
		/// Flag values given to EnumEntries and GetCount to choose which entries are covered;
		/// TLEF_ABSOLUTE is the OR of the other three range flags, 0x01 | 0x10 | 0x20 = 0x31.
		/// </summary>
		private enum TLENUMF : int
		{
			TLEF_RELATIVE_INCLUDE_CURRENT    = 0x00000001,
			TLEF_RELATIVE_BACK               = 0x00000010,
			TLEF_RELATIVE_FORE               = 0x00000020,
			TLEF_INCLUDE_UNINVOKEABLE        = 0x00000040,
			TLEF_ABSOLUTE                    = ( 0x00000001 | 0x00000010 | 0x00000020 ),
		}
		#endregion
		#region ITravelLogStg関係のインターフェースクラス定義

		/// <summary>
		/// With InterfaceIsIUnknown, the order of the methods declared in each interface below maps
		/// onto the native vtable slots, so methods must not be reordered, inserted or removed.
		/// QueryService's out parameter is typed as ITravelLogStg, so the marshaller returns that
		/// interface directly.
		/// </summary>
		[ComImport]
		[Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		[ComVisible(true)]
		private interface IServiceProvider
		{
			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int QueryService(ref Guid guidService, ref Guid riid, [Out, MarshalAs(UnmanagedType.Interface)] out ITravelLogStg ppvObject);
		};

		[ComVisible(true)]
		[Guid("7EBFDD80-AD18-11d3-A4C5-00C04F72D6B8")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		private interface ITravelLogStg
		{
			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int CreateEntry([In, MarshalAs(UnmanagedType.LPWStr)] string pszUrl,
							[In, MarshalAs(UnmanagedType.LPWStr)] string pszTitle,
							[In, MarshalAs(UnmanagedType.Interface)] ITravelLogEntry ptleRelativeTo,
							[In, MarshalAs(UnmanagedType.Bool)] bool fPrepend,
							[Out, MarshalAs(UnmanagedType.Interface)] out ITravelLogEntry pptle);

			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int TravelTo([In, MarshalAs(UnmanagedType.Interface)] ITravelLogEntry ptle);

			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int EnumEntries([In, MarshalAs(UnmanagedType.I4)] TLENUMF flags,
							[Out, MarshalAs(UnmanagedType.Interface)] out IEnumTravelLogEntry ppenum);

			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int FindEntries([In, MarshalAs(UnmanagedType.I4)] TLENUMF flags, 
							[In, MarshalAs(UnmanagedType.LPWStr)] string pszUrl,
							[Out, MarshalAs(UnmanagedType.Interface)] out IEnumTravelLogEntry ppenum);

			int GetCount 
			(
				[In, MarshalAs(UnmanagedType.I4)] TLENUMF flags,
				[Out, MarshalAs(UnmanagedType.I4)] out int pcEntries 
			);
			int 
			RemoveEntry( [In, MarshalAs(UnmanagedType.Interface)] ITravelLogEntry ptle);

			int GetRelativeEntry
			(
				[In, MarshalAs(UnmanagedType.I4)] int iOffset,
				[Out, MarshalAs(UnmanagedType.Interface)] out IEnumTravelLogEntry ppenum
			);
		}

		[ComVisible(true)]
		[Guid("7EBFDD85-AD18-11d3-A4C5-00C04F72D6B8")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		private interface IEnumTravelLogEntry
		{
			/// <summary>
			/// Declared with a single out element, and the callers here always pass cElt = 1.
			/// </summary>
			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int Next( [In, MarshalAs(UnmanagedType.U4)] uint cElt,
						[Out, MarshalAs(UnmanagedType.Interface)] out ITravelLogEntry rgElt,
						[Out, MarshalAs(UnmanagedType.U4)] out uint pcEltFetched);

			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int Skip( [In, MarshalAs(UnmanagedType.U4)] uint cElt);

			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int Reset();

			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int Clone([Out, MarshalAs(UnmanagedType.Interface)] out IEnumTravelLogEntry ppEnum);
		}

		[ComVisible(true)]
		[Guid("7EBFDD87-AD18-11d3-A4C5-00C04F72D6B8")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		private interface ITravelLogEntry
		{
			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int GetTitle([Out, MarshalAs(UnmanagedType.LPWStr)] out string ppszTitle);

			[PreserveSig]
			[return: MarshalAs(UnmanagedType.I4)] 
			int GetURL([Out, MarshalAs(UnmanagedType.LPWStr)] out string ppszURL);
		}
		#endregion

		/// <summary>
		/// TravelLogから戻る履歴のリストを取得
		/// </summary>
		/// <param name="ocx">IWebBrowser2</param>
		/// <param name="TitleList">ページタイトルリスト</param>
		/// <param name="UrlList">URLリスト</param>
		/// <returns>成否</returns>
		public static bool GetBackList(object ocx, out string [] TitleList, out string [] UrlList)
		{
			return GetHistoryList(ocx, TLENUMF.TLEF_RELATIVE_BACK, out TitleList, out UrlList);
		}
		/// <summary>
		/// TravelLogから進む履歴のリストを取得
		/// </summary>
		/// <param name="ocx">IWebBrowser2</param>
		/// <param name="TitleList">ページタイトルリスト</param>
		/// <param name="UrlList">URLリスト</param>
		/// <returns>成否</returns>
		public static bool GetForwardList(object ocx, out string [] TitleList, out string [] UrlList)
		{
			return GetHistoryList(ocx, TLENUMF.TLEF_RELATIVE_FORE, out TitleList, out UrlList);
		}
		/// <summary>
		/// TravelLogから履歴のリストを取得
		/// </summary>
		/// <param name="ocx">IWebBrowser2</param>
		/// <param name="tlenum">列挙する条件範囲</param>
		/// <param name="TitleList">ページタイトルリスト</param>
		/// <param name="UrlList">URLリスト</param>
		/// <returns>成否</returns>
		private static bool GetHistoryList(object ocx, TLENUMF tlenum, out string [] TitleList, out string [] UrlList)
		{
			// Both outputs stay null on every false return, so callers must check the result
			// before touching the arrays.
			TitleList = null;
			UrlList = null;

			ITravelLogStg TLStg;
			IEnumTravelLogEntry pEnumTLEntry;
			ITravelLogEntry pTLEntry;

			IServiceProvider pISid = ocx as IServiceProvider;
			if (pISid == null)
				return false;

			pISid.QueryService(ref guid1, ref guid2, out TLStg);
			if (TLStg == null)
				return false;

			TLStg.EnumEntries(tlenum, out pEnumTLEntry);
			if (pEnumTLEntry == null)
				return false;

			int Count;
			// A zero count returns false even though an enumerator exists, so an empty history is
			// reported the same way as a failure.
			TLStg.GetCount(tlenum, out Count);
			if (Count == 0)
				return false;
			// 最大10個
			if (10 < Count)
				Count = 10;

			// リストの配列確保
			TitleList = new string [Count];
			UrlList = new string [Count];
			for (int i = 0; i < Count; i ++)
			{
				uint pceltFetched;
				// Fetches one entry per pass. If the enumerator runs out early, the loop breaks,
				// the remaining array slots stay null, and the method still returns true.
				pEnumTLEntry.Next(1, out pTLEntry, out pceltFetched);
				if (pTLEntry == null)
					break;

				string url;
				string title;

				pTLEntry.GetTitle(out title);
				TitleList[i] = title;
				pTLEntry.GetURL(out url);
				UrlList[i] = url;

				// A fetched entry with no title shows its URL instead, so the title list always
				// has something to display when a URL exists.
				if (title == null || title == "")
					TitleList[i] = url;
			}

			return true;
		}
		// 履歴の複製
		/// <summary>
		/// TravelLogを別のタブにコピー
		/// </summary>
		/// <param name="ocx">IWebBrowser2</param>
		/// <param name="BackUrlList">戻るURL</param>
		/// <param name="BackTitleList">戻るタイトル（省略可）</param>
		/// <param name="ForwardUrlList">進むURL</param>
		/// <param name="ForwardTitleList">進むタイトル（省略可）</param>
		public static bool CloneTravelLog(object ocx, string [] BackUrlList, string [] BackTitleList, string [] ForwardUrlList, string [] ForwardTitleList)
		{
			uint fetch;
			ITravelLogStg TLStg;

			IEnumTravelLogEntry pEnumTLEntry;
			ITravelLogEntry pBaseTLEntry;
			ITravelLogEntry pTLEntry;

			IServiceProvider pISid = ocx as IServiceProvider;
			if (pISid == null)
				return false;

			pISid.QueryService(ref guid1, ref guid2, out TLStg);
			if (TLStg == null)
				return false;

			// The first entry of this include-current enumeration becomes the anchor that both
			// insert chains start from.
			TLStg.EnumEntries(TLENUMF.TLEF_RELATIVE_INCLUDE_CURRENT, out pEnumTLEntry );
			if (pEnumTLEntry == null)
				return false;

			pEnumTLEntry.Next(1, out pBaseTLEntry, out fetch);
			if (pBaseTLEntry == null)
				return false;

			if (BackUrlList != null)
			{
				// Each created entry becomes the reference for the next one, and fPrepend true
				// inserts it before that reference. BackUrlList[0] therefore lands next to the
				// anchor and later items go further back: {A, B} yields B, A, anchor.
				pTLEntry = pBaseTLEntry;	
				for(int i = 0; i < BackUrlList.Length; i ++)
				{
					// A null or shorter title list leaves the title null for the URLs that have no
					// matching title.
					string title = (BackTitleList != null && i < BackTitleList.Length) ? BackTitleList[i] : null;
					TLStg.CreateEntry(BackUrlList[i], title, pTLEntry, true, out pTLEntry);
				}
			}
			if (ForwardUrlList != null)
			{
				// Restarts from the anchor and inserts with fPrepend false, so ForwardUrlList {C,
				// D} yields anchor, C, D.
				pTLEntry = pBaseTLEntry;	
				for(int i = 0; i < ForwardUrlList.Length; i ++)
				{
					string title = (ForwardTitleList != null && i < ForwardTitleList.Length) ? ForwardTitleList[i] : null;
					TLStg.CreateEntry(ForwardUrlList[i], title, pTLEntry, false, out pTLEntry);
				}
			}
			// Returns true once the anchor was found, whatever CreateEntry reported for the
			// individual entries.
			return true;
		}
	}
}
