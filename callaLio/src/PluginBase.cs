/*
 * Plugin base control that talks to its host through one event: the host subscribes to
 * PluginHandler, and each method in the two host regions makes a single synchronous call of that
 * handler. A call builds a new PluginEvent holding a command name and, where needed, its arguments
 * in arags in a fixed order, then reads the host's answer from result once the handler returns.
 * With no subscriber, those methods skip the call and return a fixed fallback such as null, -1, 0,
 * false or the input itself. Empty virtual hooks are left for subclasses to override, and helper
 * methods split keywords, escape them for URLs and read or write INI files.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace callaLio
{
	public class PluginBase : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// WIN32 API
		/// </summary>
		public const int MAX_PATH = 260;
		/// <summary>
		/// Character capacity of the StringBuilder buffers used for UrlEscape and the INI reads;
		/// INI values longer than this come back cut short, and a failing escape call makes
		/// EncodeKeyword keep the raw keyword.
		/// </summary>
		public const int MAX_URL_LEN = 2048;

		/// <summary>
		/// size is counted in characters, and CharSet.Auto binds the Unicode entry point on current
		/// Windows, so the StringBuilder capacity can be passed straight through.
		/// </summary>
		[DllImport("kernel32", CharSet=CharSet.Auto)]
		private static extern int GetPrivateProfileString(
			string section,
			string key,
			string def,
			StringBuilder retVal,
			int size,
			string filePath
		);

		[DllImport("kernel32", CharSet=CharSet.Auto)]
		private static extern int WritePrivateProfileString(
			string section,
			string key,
			string strValue,
			string filePath
		);

		/// <summary>
		/// lpdwBufferLength goes in as the buffer size and may come back changed by the call; a
		/// return of 0 (S_OK) means lpszBuffer holds the escaped text.
		/// </summary>
		[DllImport("shlwapi.dll",CharSet=CharSet.Auto)]
		public static extern int UrlEscape(
			string pszURL, StringBuilder lpszBuffer, ref int lpdwBufferLength, int dwFlags);

		/// <summary>
		/// プラグイン通知イベント
		/// </summary>
		public delegate void PluginEventHandler(object sender, PluginEvent e);
		/// <summary>
		/// Backing delegate read directly by every host request; null means no host is attached,
		/// and each request then takes its fallback.
		/// </summary>
		private PluginEventHandler _pluginHandler;
		public event PluginEventHandler PluginHandler {
			// Synchronized locks the PluginBase instance, so concurrent subscribing and
			// unsubscribing cannot lose a handler; the requests themselves invoke the field
			// without taking that lock.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _pluginHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _pluginHandler -= value; }
		}

		/// <summary>
		/// OnLoad()のオーバーライド
		/// </summary>
		public virtual void OnLoad()
		{
		}

		/// <summary>
		/// OnClosing()のオーバーライド
		/// </summary>
		public virtual void OnClosing()
		{
		}

		/// <summary>
		/// フォーカス設定 trueが設定された場合はフォーカスが当たらないプラグイン
		/// </summary>
		public virtual bool SetFocus()
		{
			// Default false; per the summary above, an override that returns true marks a plugin
			// that takes no focus.
			return false;
		}

		/// <summary>
		/// 検索キーワードを設定する
		/// </summary>
		/// <param name="keyword">キーワード</param>
		public virtual void SetKeyword(string keyword)
		{
		}

		/// <summary>
		/// 再ロード
		/// </summary>
		public virtual void Reload()
		{
		}

		/// <summary>
		/// 消去
		/// </summary>
		public virtual void Clear()
		{
		}


		/// <summary>
		/// Plain stored value with no default; virtual, so a subclass can supply its name some
		/// other way.
		/// </summary>
		private string _pluginName;

		/// <summary>
		/// プラグイン名称
		/// </summary>
		public virtual string PluginName {
			set {
				_pluginName = value;
			}
			get {
				return _pluginName;
			}
		}

		/// <summary>
		/// OnLoadのオーバーロード
		/// </summary>
		/// <param name="e">イベント引数</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Runs after base.OnLoad, so the Load event has already been raised when the
			// parameterless hook starts; subclasses override that hook rather than this method.
			OnLoad();
		}

		private string _configFilePath;

		#region ホストからの情報取得

		/// <summary>
		/// 設定格納パスを得る
		/// </summary>
		/// <returns>設定格納パス</returns>
		public string GetConfigPath()
		{
			// Only a non-null path is cached: once the host has answered with a string, later
			// calls never ask again, while a null answer is asked for anew on the next call.
			if (null != _configFilePath) {
				return _configFilePath;
			}

			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetConfigPath";
			// The handler runs synchronously on the calling thread, so result holds the host's
			// final answer as soon as this line returns.
			_pluginHandler(this, e);

			// Anything other than a string in result reads as null here, and null is not cached.
			_configFilePath = e.result as string;
			return _configFilePath;
		}

		/// <summary>
		/// 現在のタブ数を得る
		/// </summary>
		/// <returns>タブ数</returns>
		public int GetTabCount()
		{
			if (null == _pluginHandler) {
				return -1;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabCount";
			_pluginHandler(this, e);
			// The host must put a boxed int in result; null or any other type makes this unboxing
			// cast throw. The -1 above marks the no-host case.
			return (int)e.result;
		}

		/// <summary>
		/// アクティブなタブのインデックスを得る
		/// </summary>
		/// <returns>インデックス</returns>
		public int GetActiveTabIndex()
		{
			if (null == _pluginHandler) {
				return -1;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetActiveTabIndex";
			_pluginHandler(this, e);
			return (int)e.result;
		}

		/// <summary>
		/// アクティブなタブのIDを得る
		/// </summary>
		/// <returns>ID</returns>
		public string GetTabID()
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabID";
			_pluginHandler(this, e);
			return e.result as string;
		}

		/// <summary>
		/// 指定位置のタブのIDを得る
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>ID</returns>
		public string GetTabID(int index)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabID";
			// The index and id overloads share the command name of the active-tab form; the host
			// can tell the three apart only by whether arags is null, or holds an int or a string
			// in arags[0].
			e.arags = new object[] { index };
			_pluginHandler(this, e);
			return e.result as string;
		}

		/// <summary>
		/// アクティブなタブのタイトルを得る
		/// </summary>
		/// <returns>タイトル文字列</returns>
		public string GetTabTitle()
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabTitle";
			_pluginHandler(this, e);
			return e.result as string;
		}

		/// <summary>
		/// 指定位置のタブのタイトルを得る
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>タイトル文字列</returns>
		public string GetTabTitle(int index)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabTitle";
			e.arags = new object[] { index };
			_pluginHandler(this, e);
			return e.result as string;
		}

		/// <summary>
		/// 指定位置のタブのタイトルを得る
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns>タイトル文字列</returns>
		public string GetTabTitle(string id)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabTitle";
			e.arags = new object[] { id };
			_pluginHandler(this, e);
			return e.result as string;
		}

		/// <summary>
		/// アクティブなタブのURLを得る
		/// </summary>
		/// <returns>URL文字列</returns>
		public string GetTabURL()
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabURL";
			_pluginHandler(this, e);
			return e.result as string;
		}

		/// <summary>
		/// 指定位置のタブのURLを得る
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>URL文字列</returns>
		public string GetTabURL(int index)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabURL";
			e.arags = new object[] { index };
			_pluginHandler(this, e);
			return e.result as string;
		}

		/// <summary>
		/// 指定位置のタブのURLを得る
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns>URL文字列</returns>
		public string GetTabURL(string id)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabURL";
			e.arags = new object[] { id };
			_pluginHandler(this, e);
			return e.result as string;
		}

		/// <summary>
		/// アクティブなタブのHTMLドキュメントを得る
		/// </summary>
		/// <returns>HTMLドキュメント</returns>
		public object GetTabDocument()
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabDocument";
			_pluginHandler(this, e);
			return e.result;
		}

		/// <summary>
		/// 指定位置のタブのHTMLドキュメントを得る
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>HTMLドキュメント</returns>
		public object GetTabDocument(int index)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabDocument";
			e.arags = new object[] { index };
			_pluginHandler(this, e);
			return e.result;
		}

		/// <summary>
		/// 指定位置のタブのHTMLドキュメントを得る
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns>HTMLドキュメント</returns>
		public object GetTabDocument(string id)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetTabDocument";
			e.arags = new object[] { id };
			_pluginHandler(this, e);
			return e.result;
		}

		/// <summary>
		/// アクティブなタブのWebBrowserを得る
		/// </summary>
		/// <returns>WebBrowser</returns>
		public object GetWebBrowser()
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetWebBrowser";
			_pluginHandler(this, e);
			return e.result;
		}

		/// <summary>
		/// 指定位置のタブのWebBrowserを得る
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>WebBrowser</returns>
		public object GetWebBrowser(int index)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetWebBrowser";
			e.arags = new object[] { index };
			_pluginHandler(this, e);
			return e.result;
		}

		/// <summary>
		/// 指定位置のタブのWebBrowserを得る
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns>WebBrowser</returns>
		public object GetWebBrowser(string id)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetWebBrowser";
			e.arags = new object[] { id };
			_pluginHandler(this, e);
			return e.result;
		}

		#endregion

		#region ホストへの要求送信

		/// <summary>
		/// タブをアクティベートする
		/// </summary>
		/// <param name="index">インデックス</param>
		public void SetActiveTab(int index)
		{
			// Requests without a reply ignore result and give the caller no sign whether the host
			// acted.
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "SetActiveTab";
				e.arags = new object[] { index };
				_pluginHandler(this, e);
			}
		}
		/// <summary>
		/// タブをアクティベートする
		/// </summary>
		/// <param name="id">ID</param>
		public void SetActiveTab(string id)
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "SetActiveTab";
				e.arags = new object[] { id };
				_pluginHandler(this, e);
			}
		}

		/// <summary>
		/// タブを追加する
		/// </summary>
		/// <param name="url">URL</param>
		/// <returns>開いたタブのID</returns>
		public string OpenTab(string url)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			// The new tab's id comes back only when the host puts a string in result; otherwise
			// the answer is null.
			e.command = "OpenTab";
			e.arags = new object[] { url };
			_pluginHandler(this, e);
			return e.result as string;
		}
		/// <summary>
		/// arags is { url, activate } here, while the one-argument form sends { url } alone and
		/// leaves activation to the host.
		/// </summary>
		public string OpenTab(string url, bool activate)
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "OpenTab";
			e.arags = new object[] { url, activate };
			_pluginHandler(this, e);
			return e.result as string;
		}

		/// <summary>
		/// タブに複数のURLを開く
		/// </summary>
		/// <param name="urls">URL配列</param>
		public void OpenTabs(string[] urls)
		{
			// The whole array travels as the single element of arags, not spread across it.
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "OpenTabs";
				e.arags = new object[] { urls };
				_pluginHandler(this, e);
			}
		}

		/// <summary>
		/// grouptitle goes after the URL array as arags[1]; OpenTabsForWebSearch sends the same
		/// pair under its own command name.
		/// </summary>
		public void OpenTabs(string[] urls, string grouptitle)
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "OpenTabs";
				e.arags = new object[] { urls, grouptitle };
				_pluginHandler(this, e);
			}
		}

		public void OpenTabsForWebSearch(string[] urls, string grouptitle)
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "OpenTabsForWebSearch";
				e.arags = new object[] { urls, grouptitle };
				_pluginHandler(this, e);
			}
		}

		/// <summary>
		/// ステータステキストを設定する
		/// </summary>
		/// <param name="text">文字列</param>
		public void SetStatusText(string text)
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "SetStatusText";
				e.arags = new object[] { text };
				_pluginHandler(this, e);
			}
		}

		/// <summary>
		/// 指定フレームのドキュメントを取得する
		/// </summary>
		/// <param name="doc">ドキュメント</param>
		/// <param name="index">インデックス</param>
		/// <returns>ドキュメント</returns>
		public object GetFrameDocument(object doc, int index)
		{
			// A null doc returns null without reaching the host, just as a missing host does.
			if ((null == _pluginHandler) || (null == doc)) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetFrameDocument";
			e.arags = new object[] { doc, index };
			_pluginHandler(this, e);
			return e.result;
		}

		/// <summary>
		/// 指定レンジを選択状態にする
		/// </summary>
		/// <param name="doc">ドキュメント</param>
		/// <param name="rng">レンジ</param>
		public void SelectRange(object doc, object rng)
		{
			// Nothing is sent unless a host, doc and rng are all present.
			if ((null == _pluginHandler) || (null == doc) || (null == rng)) {
				return;
			}

			PluginEvent e = new PluginEvent();
			e.command = "SelectRange";
			e.arags = new object[] { doc, rng };
			_pluginHandler(this, e);
		}

		/// <summary>
		/// アクティブなドキュメントを得る
		/// </summary>
		/// <returns>ドキュメント</returns>
		public object GetActiveFrameDocument()
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetActiveFrameDocument";
			_pluginHandler(this, e);
			return e.result;
		}

		/// <summary>
		/// 選択中のHTMLを得る
		/// </summary>
		/// <returns>選択中のHTML</returns>
		public string GetSelectedHTML()
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetSelectedHTML";
			_pluginHandler(this, e);
			return e.result as string;
		}

		/// <summary>
		/// 選択中のテキストを得る
		/// </summary>
		/// <returns>選択中のテキスト</returns>
		public string GetSelectedText()
		{
			if (null == _pluginHandler) {
				return null;
			}

			PluginEvent e = new PluginEvent();
			e.command = "GetSelectedText";
			_pluginHandler(this, e);
			return e.result as string;
		}

		public string MigemoQuery(string query)
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "MigemoQuery";
				e.arags = new object[] { query };
				_pluginHandler(this, e);
				return e.result as string;
			}
			// With no host the query comes back unchanged; with one, the host's result is
			// returned, which is null if the host left no string there.
			return query;
		}

		/// <summary>
		/// ページ内検索を行う
		/// </summary>
		/// <param name="keyword"></param>
		/// <param name="next"></param>
		/// <returns></returns>
		public bool PageSearch(string keyword, bool next)
		{
			if (null == _pluginHandler) {
				return false;
			}

			PluginEvent e = new PluginEvent();
			e.command = "PageSearch";
			e.arags = new object[] { keyword, next };
			_pluginHandler(this, e);
			// result must be a boxed bool; null or any other type makes this cast throw.
			return (bool)e.result;
		}

		public int HighlightKeyword(string keyword)
		{
			if (null == _pluginHandler) {
				return 0;
			}

			PluginEvent e = new PluginEvent();
			e.command = "HighlightKeyword";
			e.arags = new object[] { keyword };
			_pluginHandler(this, e);
			// Same rule with a boxed int; 0 is the answer when no host listens.
			return (int)e.result;
		}

		public void ClearHighlight()
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "ClearHighlight";
				_pluginHandler(this, e);
			}
		}

		public void ClearHighlight(string id)
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.arags = new object[] { id };
				e.command = "ClearHighlight";
				_pluginHandler(this, e);
			}
		}

		public void SetPageSearchKeyword(string keyword)
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "SetPageSearchKeyword";
				e.arags = new object[] { keyword };
				_pluginHandler(this, e);
			}
		}

		public void ClearSelection(int index)
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "ClearSelection";
				e.arags = new object[] { index };
				_pluginHandler(this, e);
			}
		}

		public void PageScrollCursorPoint(bool scrollBottom)
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "PageScrollCursorPoint";
				e.arags = new object[] { scrollBottom };
				_pluginHandler(this, e);
			}
		}

		public void ZoomCursorPoint(bool zoomin)
		{
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "ZoomCursorPoint";
				e.arags = new object[] { zoomin };
				_pluginHandler(this, e);
			}
		}

		public void ExecCommand(string command)
		{
			// command is forwarded as the only argument of an ExecCommand request; its meaning is
			// left to the host.
			if (null != _pluginHandler) {
				PluginEvent e = new PluginEvent();
				e.command = "ExecCommand";
				e.arags = new object[] { command };
				_pluginHandler(this, e);
			}
		}

		public bool IsGroupMode()
		{
			if (null == _pluginHandler) {
				return false;
			}

			PluginEvent e = new PluginEvent();
			e.command = "IsGroupMode";
			_pluginHandler(this, e);
			// result must be a boxed bool here too; false is the answer without a host.
			return (bool)e.result;
		}

		#endregion

		#region 補助メソッド

		/// <summary>
		/// 文字列を分割する（スペース、ダブルクォーテーションを考慮）
		/// </summary>
		/// <param name="keyword">分割対象文字列</param>
		/// <returns>分割後の文字列配列</returns>
		public string[] SplitKeyword(string keyword)
		{
			if (null == keyword) {
				return null;
			}
			// A double quote anywhere switches to the character scanner below; otherwise the plain
			// space split further down is used.
			if (0 <= keyword.IndexOf('"')) {
				ArrayList ret = new ArrayList();
				bool flgQ = false;
				string tmp = "";
				for (int i = 0; i < keyword.Length; i++) {
					string ch = keyword.Substring(i, 1);
					// Inside quotes, spaces are kept; the closing quote ends the phrase and adds
					// it only if it is not blank after trimming.
					if (flgQ) {
						if ("\"" == ch) {
							flgQ = false;
							tmp = tmp.Trim();
							if ("" != tmp) {
								ret.Add(tmp);
								tmp = "";
							}
						} else {
							tmp += ch;
						}
					} else {
						// An opening quote does not flush tmp, so text before and inside it forms
						// one token: ab"cd" yields abcd, while a "b c" d yields a, b c and d.
						if ("\"" == ch) {
							flgQ = true;
						} else if ((" " == ch) || ("　" == ch)) {
							tmp = tmp.Trim();
							if ("" != tmp) {
								ret.Add(tmp);
								tmp = "";
							}
						} else {
							tmp += ch;
						}
					}
				}
				// Flushes whatever is left, which also takes in text after an unclosed quote: a "b
				// c yields a and b c.
				tmp = tmp.Trim();
				if ("" != tmp) {
					ret.Add(tmp);
				}
				return (string[])ret.ToArray(typeof(string));
			} else {
				// Full-width spaces count as spaces, and runs of spaces collapse to one before
				// splitting.
				keyword = keyword.Replace("　", " ");
				while (0 <= keyword.IndexOf("  ")) {
					keyword = keyword.Replace("  ", " ");
				}
				// A leading or trailing space survives the collapse, so " a b " splits to an empty
				// string, a, b and another empty string; an empty keyword gives one empty string.
				return keyword.Split(' ');
			}
		}

		/// <summary>
		/// キーワードをエンコード（URLで使用可能な文字列に変換）する
		/// </summary>
		/// <param name="keyword">キーワード</param>
		/// <returns>エンコード後の文字列</returns>
		public string EncodeKeyword(string keyword)
		{
			// len starts at the buffer capacity, 2048, and flag 0 asks UrlEscape for no extra
			// escaping options.
			StringBuilder sb = new StringBuilder(MAX_URL_LEN);
			int len = sb.Capacity;
			string encW = keyword;
			// On any failure encW stays the raw keyword, and the replacements below still run on
			// it.
			if (0 == UrlEscape(encW, sb, ref len, 0)) {
				encW = sb.ToString();
			}
			// These characters are percent-encoded afterwards so they reach a URL as data rather
			// than as query syntax: any & or = left in encW becomes %26 or %3D.
			encW = encW
				.Replace("#", "%23")
				.Replace("&", "%26")
				.Replace("?", "%3F")
				.Replace("+", "%2B")
				.Replace("=", "%3D")
				;

			return encW;
		}

		/// <summary>
		/// キーワードを指定したエンコーディングでエンコード（URLで使用可能な文字列に変換）する
		/// </summary>
		/// <param name="keyword">キーワード</param>
		/// <param name="encode">エンコーディング名</param>
		/// <returns>エンコード後の文字列</returns>
		public string EncodeKeyword(string keyword, string encode)
		{
			try {
				// Encoding.GetEncoding takes a name such as utf-8 or shift_jis;
				// HttpUtility.UrlEncode turns the keyword into that encoding's bytes,
				// percent-encoded, with spaces as +.
				return System.Web.HttpUtility.UrlEncode(keyword, System.Text.Encoding.GetEncoding(encode));
			} catch {
				// An unknown encoding name throws, and the keyword is then returned unencoded.
				return keyword;
			}
		}

		/// <summary>
		/// INIファイルから文字列を取得する
		/// </summary>
		/// <param name="section">セクション名</param>
		/// <param name="key">キー名</param>
		/// <returns>キーの値</returns>
		public string GetProfileString(string section, string key, string filepath)
		{
			StringBuilder tmp = new StringBuilder(MAX_URL_LEN);
			// A missing section or key yields the default "", so an absent entry and an empty
			// value read the same.
			GetPrivateProfileString(section, key, "", tmp, tmp.Capacity, filepath);
			return tmp.ToString();
		}

		/// <summary>
		/// INIファイルから文字列として格納されている数値を取得する
		/// </summary>
		/// <param name="section">セクション名</param>
		/// <param name="key">キー名</param>
		/// <returns>キーの値</returns>
		public int GetProfileInt(string section, string key, int defaultvalue, string filepath)
		{
			StringBuilder tmp = new StringBuilder(MAX_URL_LEN);
			GetPrivateProfileString(section, key, "", tmp, tmp.Capacity, filepath);
			// Both an empty value and text Convert.ToInt32 rejects, such as abc or 99999999999,
			// end in defaultvalue; "42" returns 42.
			if (0 < tmp.Length) {
				try {
					return Convert.ToInt32(tmp.ToString());
				} catch { }
			}
			return defaultvalue;
		}

		/// <summary>
		/// INIファイルに文字列を設定する
		/// </summary>
		/// <param name="section">セクション名</param>
		/// <param name="key">キー名</param>
		/// <param name="keyvalue">キーの値</param>
		public void WriteProfileString(string section, string key, string keyvalue, string filepath)
		{
			// The API's success flag is not passed back, so the caller cannot tell whether the
			// write took effect.
			WritePrivateProfileString(section, key, keyvalue, filepath);
		}

		#endregion

		/// <summary>
		/// Designer-style setup; DoubleBuffered makes the control paint through an off-screen
		/// buffer.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.DoubleBuffered = true;
			this.Name = "PluginBase";
			this.ResumeLayout(false);
		}
	}
}
