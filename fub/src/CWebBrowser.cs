using System;
using System.Windows.Forms;
using AxSHDocVw;

namespace fub
{
	/// <summary>
	/// プログラムの設定で動くブラウザ（タブ、ポップアップ、ユーザースクリプト用の隠しブラウザ）。
	/// ダウンロード制御とユーザーエージェントを持ち、ページの window.external の要求を中継する。
	/// </summary>
	public class CWebBrowser : AxWebBrowser
	{
		public event EventHandler ScriptError;
		public event Common.fubRequestDataEventHandler GetUnsafeObjects;
		public event Common.fubRequestDataEventHandler AddSearchProvider;

		private bool _scriptHost;
		private IExternalObject _external;
		// 画像・動画・サウンドを読み込む
		private uint _downloadControl = (uint)(tagDOWNLOADF.DLCTL_DLIMAGES | tagDOWNLOADF.DLCTL_VIDEOS | tagDOWNLOADF.DLCTL_BGSOUNDS);
		private string _userAgent;
		private string _scriptErrorMessage;
		// ページが求めたポップアップの位置と大きさ（求めていなければ -1 と 0）
		private int _popupLeft = -1;
		private int _popupTop = -1;
		private int _popupWidth;
		private int _popupHeight;

		// scriptHost : ユーザースクリプトを動かす隠しブラウザ（window.external は externalEx）
		public CWebBrowser(bool scriptHost)
		{
			_scriptHost = scriptHost;
			// These record the position and size the page requested for the window.
			WindowSetLeft	+= delegate(object sender, DWebBrowserEvents2_WindowSetLeftEvent e){ _popupLeft = e.left; };
			WindowSetTop	+= delegate(object sender, DWebBrowserEvents2_WindowSetTopEvent e){ _popupTop = e.top; };
			WindowSetWidth	+= delegate(object sender, DWebBrowserEvents2_WindowSetWidthEvent e){ _popupWidth = e.width; };
			WindowSetHeight	+= delegate(object sender, DWebBrowserEvents2_WindowSetHeightEvent e){ _popupHeight = e.height; };
		}

		// ポップアップ用：開いたブラウザのダウンロード制御を引き継ぐ
		public CWebBrowser(uint downloadControl) : this(false)
		{
			_downloadControl = downloadControl;
		}

		// ページに渡す window.external を作り、その要求を中継する
		public void Initialize()
		{
			// Only the first call has an effect, so the forwarding handlers are added once.
			if(_external != null){
				return;
			}
			if(_scriptHost){
				_external = new externalEx();
			}else{
				_external = new external(this);
			}
			// Requests are re-raised with this browser as the sender instead of the external
			// object.
			_external.AddSearchProviderEvent += delegate(object sender, Common.fubRequestDataEvent e){
				if(AddSearchProvider != null) AddSearchProvider(this, e);
			};
			_external.GetUnsafeObjectsEvent += delegate(object sender, Common.fubRequestDataEvent e){
				if(GetUnsafeObjects != null) GetUnsafeObjects(this, e);
			};
		}

		public uint DownloadControl
		{
			get { return _downloadControl; }
			set { _downloadControl = value; }
		}

		public bool EnableScript
		{
			// Scripts run unless the NO_SCRIPTS bit is set.
			get { return 0 == (_downloadControl & (uint)tagDOWNLOADF.DLCTL_NO_SCRIPTS); }
		}

		// null ならブラウザ既定のもの
		public string UserAgent
		{
			get { return _userAgent; }
			set { _userAgent = value; }
		}

		public string ScriptErrorMessage
		{
			get { return _scriptErrorMessage; }
			set { _scriptErrorMessage = value; }
		}

		public int PopupLeft
		{
			get { return _popupLeft; }
		}
		public int PopupTop
		{
			get { return _popupTop; }
		}
		public int PopupWidth
		{
			get { return _popupWidth; }
		}
		public int PopupHeight
		{
			get { return _popupHeight; }
		}

		// hWnd（ブラウザを置いたウィンドウ）の中のページにフォーカスを移す
		public void SetFocus(IntPtr hWnd)
		{
			Control parent = Control.FromHandle(hWnd);
			// Focus moves only when this browser is inside that window.
			if(parent != null && parent.Contains(this)){
				this.Focus();
			}
		}

		// ユーザーエージェントを指定してページを開く
		public void Navigate(string url, string referrer)
		{
			object empty = null;
			object headers = null;
			if(!Common.IsNull(referrer)){
				// Each header ends in CRLF, e.g. "Referer: r\r\nUser-Agent: u\r\n". Concatenating
				// to a null headers value gives just the second header.
				headers = "Referer: " + referrer + "\r\n";
			}
			if(!Common.IsNull(_userAgent)){
				headers = headers + "User-Agent: " + _userAgent + "\r\n";
			}
			Navigate(url, ref empty, ref empty, ref empty, ref headers);
		}
	}
}
