using System;
using System.ComponentModel;
using System.Windows.Forms;
using AxSHDocVw;

namespace fub
{
	/// <summary>
	/// ExplorerBar のパネル一つ分。お気に入りやプラグインのコントロール、または Web パネルのブラウザを持つ。
	/// Title, Selected, Hidden が変わると PropertyChanged を出す。
	/// </summary>
	[DefaultProperty("Title"),DefaultEvent("PropertyChanged"), ToolboxItem(false)]
	public class PanelButton : Panel
	{
		public delegate void PropChangeHandler(PanelButton page, PanelButton.Property prop);
		public event PropChangeHandler PropertyChanged;

		// Web パネルのロック中の遷移（とfubscript:）は取り消してここに渡す
		public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
		public event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2;

		public enum Property
		{
			Title, Selected, Hidden
		}

		// お気に入り・プラグインのパネル
		public PanelButton(string title, string id, Control content)
		{
			_title = title;
			_id = id;
			content.Dock = DockStyle.Fill;
			Controls.Add(content);
		}

		// Web パネル（ID は null）
		public PanelButton(string title, bool locked)
		{
			_title = title;
			_locked = locked;
			_wb = new CWebBrowser(false);
			((ISupportInitialize)_wb).BeginInit();
			_wb.Dock = DockStyle.Fill;
			_wb.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(OnBeforeNavigate2);
			_wb.NewWindow2 += new DWebBrowserEvents2_NewWindow2EventHandler(OnNewWindow2);
			Controls.Add(_wb);
			((ISupportInitialize)_wb).EndInit();
			_wb.Initialize();
		}

		public string Title
		{
			get { return _title; }
			set {
				// PropertyChanged fires only on a real change, so assigning the same value is
				// silent.
				if(_title != value)
				{
					_title = value;
					OnPropertyChanged(Property.Title);
				}
			}
		}

		public bool Selected
		{
			get { return _selected; }
			set {
				if(_selected != value)
				{
					_selected = value;
					// SetURL で預かったページは初めて選ばれたときに読み込む
					if(_selected && _wb != null && _url != null && Common.IsNull(_wb.LocationURL))
						Navigate(_url);
					OnPropertyChanged(Property.Selected);
				}
			}
		}

		public bool Hidden
		{
			get { return _hidden; }
			set {
				if(_hidden != value)
				{
					_hidden = value;
					OnPropertyChanged(Property.Hidden);
				}
			}
		}

		public string ID
		{
			get { return _id; }
		}

		public bool Locked
		{
			get { return _locked; }
			// Changing Locked raises no PropertyChanged.
			set { _locked = value; }
		}

		public CWebBrowser wb
		{
			get { return _wb; }
		}

		// パネルのアドレス（パネル内で遷移しても変わらない）
		public string URL
		{
			get { return _url; }
		}

		public void SetURL(string url)
		{
			_url = url;
			// An unselected panel only stores the address. Selected loads it on first selection.
			if(_selected)
				Navigate(url);
		}

		/// <summary>
		/// Only for web panels. _wb is null for content panels, so Navigate and Reload throw there.
		/// </summary>
		public void Navigate(string url)
		{
			// Replaces URL, so the address follows explicit calls but not navigations started
			// inside the page.
			_url = url;
			_ownNavigate = true;
			object empty = null;
			_wb.Navigate(url, ref empty, ref empty, ref empty, ref empty);
		}

		public void Reload()
		{
			_ownNavigate = true;
			object level = 3;
			_wb.Refresh2(ref level);
		}

		public void SetFocus()
		{
			// A content panel's control is added by the constructor as Controls[0].
			if(_wb != null)
				_wb.SetFocus(this.Handle);
			else
				Controls[0].Focus();
		}

		private void OnBeforeNavigate2(object sender, DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			// The flag marks only the first BeforeNavigate2 after Navigate or Reload as the
			// panel's own. It is cleared before any other check, so later navigations are filtered
			// again.
			bool own = _ownNavigate;
			_ownNavigate = false;
			// With no subscriber nothing is cancelled, so a locked panel then navigates freely.
			if(own || BeforeNavigate2 == null)
				return;
			if(_locked || e.uRL.ToString().StartsWith("fubscript:"))
			{
				// Cancel is set before raising, so subscribers already see e.cancel as true.
				e.cancel = true;
				BeforeNavigate2(this, e);
			}
		}

		private void OnNewWindow2(object sender, DWebBrowserEvents2_NewWindow2Event e)
		{
			if(NewWindow2 != null)
				NewWindow2(this, e);
		}

		public void OnPropertyChanged(Property prop)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, prop);
		}

		private string _title;
		private string _id;
		private string _url;
		private bool _selected;
		private bool _hidden;
		private bool _locked;
		private bool _ownNavigate;
		private CWebBrowser _wb;
	}
}
