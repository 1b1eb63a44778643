namespace callaLio
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Net;
	using System.Xml;
	using System.Windows.Forms;

	/// <summary>
	/// RSSバー: RSSbar.xml に書かれたフィードごとに記事のドロップダウンを出すツールバー。
	/// 未読の記事にはチェックが付きます。
	/// </summary>
	public class RSSbar : PluginBase, IToolbar
	{
		/// <summary>
		/// Item 0 of tbRSS is always the RSS menu button, so every loop over the feeds starts at
		/// index 1.
		/// </summary>
		internal CommandBar tbRSS;
		private CommandBarItem btnMenu;
		private Timer timer;
		private System.ComponentModel.Container components = new System.ComponentModel.Container();

		// CSettingForm の値 (RSSbar.ini の [Setting])
		private bool checkStartup;
		private bool autoCheck;
		private int interval;
		/// <summary>
		/// 0: 未読管理を行わない, 1: 未読管理を行う, 2: RSS更新時に以前の未読情報を破棄する
		/// </summary>
		private int unreadMode;
		private bool useUnreadOpen;
		private bool openGroup;
		private int maxWidth;
		private int maxLines;

		public RSSbar()
		{
			PluginName = "RSSバー";

			tbRSS = new CommandBar();
			tbRSS.Dock = DockStyle.Fill;
			btnMenu = new CommandBarItem("RSS");
			btnMenu.Style = CommandBarItemStyle.DropDown;
			btnMenu.Items.Add(new CommandBarItem("今すぐチェック(&C)", new EventHandler(mnCheck_Click)));
			btnMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
			btnMenu.Items.Add(new CommandBarItem("設定(&S)...", new EventHandler(mnSetting_Click)));
			tbRSS.Items.Add(btnMenu);
			this.Controls.Add(tbRSS);
			this.Size = new System.Drawing.Size(328, 22);

			timer = new Timer(components);
			timer.Tick += new EventHandler(mnCheck_Click);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		public override void OnLoad()
		{
			LoadSetting();

			string filename = GetConfigPath() + @"\RSSbar.xml";
			if (File.Exists(filename)) {
				XmlDocument doc = new XmlDocument();
				try {
					doc.Load(filename);
				}
				catch (Exception e) {
					MessageBox.Show(this, "定義ファイルが壊れてます\r\n" + e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				// Each child element with a URL attribute becomes one feed button, in file order.
				// The button shows the URL until the first successful check replaces it with the
				// channel title.
				foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
					// コメントなどのノードと URL の無い要素は読み飛ばす
					if (node.Attributes == null || node.Attributes["URL"] == null) continue;
					XmlAttribute attr = node.Attributes["OpenTab"];
					// OpenTab is true only for "true" in any letter case, or "1". Anything else,
					// or no attribute, gives false.
					bool opentab = (attr != null) && ("true" == attr.InnerText.ToLower() || "1" == attr.InnerText);
					CommandBarItem btn = new CommandBarItem(node.Attributes["URL"].InnerText);
					btn.Style = CommandBarItemStyle.DropDown;
					// rssuri is taken from the button text while it still holds the URL. It keeps
					// that value after the text changes to the title.
					btn.Memo = new RSSInfo(btn.Text, null, opentab);
					tbRSS.Items.Add(btn);
				}
			}
			// This runs after all buttons are added, so a startup check covers every feed in the
			// file.
			if (checkStartup) CheckAll();
		}

		#region 設定
		/// <summary>
		/// RSSbar.ini から設定を読んで反映する。自動チェックは 30 分未満なら行わない。
		/// </summary>
		private void LoadSetting()
		{
			string ini = GetConfigPath() + @"\RSSbar.ini";
			checkStartup  = (0 < GetProfileInt("Setting", "CheckStartup", 1, ini));
			autoCheck     = (0 < GetProfileInt("Setting", "AutoCheck", 0, ini));
			interval      = GetProfileInt("Setting", "Interval", 60, ini);
			unreadMode    = GetProfileInt("Setting", "Unread", 1, ini);
			useUnreadOpen = (0 < GetProfileInt("Setting", "UseUnreadOpen", 1, ini));
			openGroup     = (0 < GetProfileInt("Setting", "OpenGroup", 0, ini));
			maxWidth      = GetProfileInt("Setting", "MaxWidth", 300, ini);
			maxLines      = GetProfileInt("Setting", "MaxLines", 20, ini);

			tbRSS.MaxMenuWidth = maxWidth;
			// The timer is switched off first so that reloading settings can stop it when auto
			// check is turned off or the interval drops below 30.
			timer.Enabled = false;
			if (autoCheck && 30 <= interval) {
				// Interval is in minutes, so 60 gives 3,600,000 ms.
				timer.Interval = interval * 60000;
				timer.Enabled = true;
			}
		}

		/// <summary>
		/// 今の設定を入れた設定フォーム
		/// </summary>
		internal CSettingForm CreateSettingForm()
		{
			CSettingForm frm = new CSettingForm();
			frm.chkCheckStartup.Checked = checkStartup;
			frm.chkAutoCheck.Checked = autoCheck;
			frm.txtInterval.Text = interval.ToString();
			frm.rbUnread1.Checked = (0 == unreadMode);
			frm.rbUnread2.Checked = (1 == unreadMode);
			frm.rbUnread3.Checked = (2 == unreadMode);
			frm.chkUseUnreadOpen.Checked = useUnreadOpen;
			frm.chkOpenGroup.Checked = openGroup;
			frm.txtMaxWidth.Text = maxWidth.ToString();
			frm.txtMaxLines.Text = maxLines.ToString();
			return frm;
		}

		/// <summary>
		/// 設定フォームの値を RSSbar.ini に書いて反映する。数値でない欄は既定値に戻る。
		/// </summary>
		internal void ApplySetting(CSettingForm frm)
		{
			string ini = GetConfigPath() + @"\RSSbar.ini";
			WriteProfileString("Setting", "CheckStartup", frm.chkCheckStartup.Checked ? "1" : "0", ini);
			WriteProfileString("Setting", "AutoCheck", frm.chkAutoCheck.Checked ? "1" : "0", ini);
			WriteProfileString("Setting", "Interval", frm.txtInterval.Text, ini);
			WriteProfileString("Setting", "Unread", frm.rbUnread1.Checked ? "0" : frm.rbUnread2.Checked ? "1" : "2", ini);
			WriteProfileString("Setting", "UseUnreadOpen", frm.chkUseUnreadOpen.Checked ? "1" : "0", ini);
			WriteProfileString("Setting", "OpenGroup", frm.chkOpenGroup.Checked ? "1" : "0", ini);
			WriteProfileString("Setting", "MaxWidth", frm.txtMaxWidth.Text, ini);
			WriteProfileString("Setting", "MaxLines", frm.txtMaxLines.Text, ini);
			LoadSetting();
			// Menus are rebuilt because maxLines, unreadMode and useUnreadOpen may have changed.
			// Feeds are not downloaded again here.
			for (int i = 1; i < tbRSS.Items.Count; i++) UpdateMenu(tbRSS.Items[i]);
		}

		private void mnSetting_Click(object sender, EventArgs e)
		{
			using (CSettingForm frm = CreateSettingForm()) {
				if (DialogResult.OK == frm.ShowDialog(this)) ApplySetting(frm);
			}
		}
		#endregion

		#region フィードの読み込み
		private void mnCheck_Click(object sender, EventArgs e)
		{
			CheckAll();
		}

		internal void CheckAll()
		{
			for (int i = 1; i < tbRSS.Items.Count; i++) CheckFeed(tbRSS.Items[i]);
		}

		/// <summary>
		/// フィード (RSS 2.0 / RSS 1.0) を読み直す。内容が変わっていなければ何もしない。
		/// 新しい記事は未読、前からある記事の未読は未読管理の設定に従う。
		/// </summary>
		private void CheckFeed(CommandBarItem btn)
		{
			RSSInfo info = (RSSInfo)btn.Memo;
			XmlDocument doc = new XmlDocument();
			try {
				byte[] data;
				// A feed address that names an existing local file is read from disk. Any other
				// address is downloaded.
				if (File.Exists(info.rssuri)) {
					data = File.ReadAllBytes(info.rssuri);
				} else {
					using (WebClient wc = new WebClient()) data = wc.DownloadData(info.rssuri);
				}
				// Loading from raw bytes lets XmlDocument take the encoding from the document
				// itself.
				doc.Load(new MemoryStream(data));
			}
			catch (Exception e) {
				// On a read or parse failure only the status text changes. The feed keeps its
				// previous items and menu.
				SetStatusText(info.rssuri + " : " + e.Message);
				return;
			}
			// The whole document is hashed so that unchanged content skips the rebuild and the
			// read marks survive. The items null test makes the first load always parse, even if
			// the hash happens to match the initial value.
			int hash = doc.OuterXml.GetHashCode();
			if (info.items != null && hash == info.hash) return;

			ArrayList items = new ArrayList();
			// local-name() matches item both without a namespace (RSS 2.0) and inside the RSS 1.0
			// namespace.
			foreach (XmlNode node in doc.SelectNodes("//*[local-name()='item']")) {
				string uri = Child(node, "link");
				// Mode 0 marks everything read. New links start unread in modes 1 and 2.
				bool unread = (0 != unreadMode);
				for (int i = 0; unread && info.items != null && i < info.items.Count; i++) {
					RSSItem old = (RSSItem)info.items[i];
					// A link seen before keeps its old flag in mode 1. In mode 2 it becomes read.
					// The loop stops as soon as unread is false.
					if (old.uri == uri) unread = (1 == unreadMode) && old.unread;
				}
				// pubDate is the RSS 2.0 name. date matches dc:date in RSS 1.0, because Child
				// ignores the namespace.
				items.Add(new RSSItem(uri, Child(node, "title"), Child(node, "pubDate") ?? Child(node, "date"), unread));
			}
			XmlNode channel = doc.SelectSingleNode("//*[local-name()='channel']");
			info.items = items;
			info.hash = hash;
			// If there is no channel element, Child returns null. The date is then null and the
			// title falls back to the feed address.
			info.dt = Child(channel, "lastBuildDate") ?? Child(channel, "pubDate") ?? Child(channel, "date");
			btn.Text = Child(channel, "title") ?? info.rssuri;
			UpdateMenu(btn);
		}

		/// <summary>
		/// 名前空間に関係なく name という名前の子要素の文字列
		/// </summary>
		private static string Child(XmlNode node, string name)
		{
			// name is placed straight into the XPath. Callers pass only fixed element names.
			XmlNode child = (node == null) ? null : node.SelectSingleNode("*[local-name()='" + name + "']");
			return (child == null) ? null : child.InnerText.Trim();
		}
		#endregion

		#region 記事のメニュー
		/// <summary>
		/// フィードのドロップダウンを作り直す: 「未読を全て開く」と最大表示記事数までの記事
		/// </summary>
		private void UpdateMenu(CommandBarItem btn)
		{
			RSSInfo info = (RSSInfo)btn.Memo;
			btn.Items.Clear();
			if (info.items == null) return;
			// "Open all unread" appears only when it is enabled and unread tracking is on (mode 1
			// or 2).
			if (useUnreadOpen && 0 != unreadMode) {
				CommandBarItem mn = new CommandBarItem("未読を全て開く(&U)", new EventHandler(mnOpenUnread_Click));
				mn.Memo = btn;
				btn.Items.Add(mn);
				btn.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
			}
			// Only the first maxLines items are shown. Later items stay in info.items.
			for (int i = 0; i < info.items.Count && i < maxLines; i++) {
				RSSItem item = (RSSItem)info.items[i];
				CommandBarItem mn = new CommandBarItem(item.title, new EventHandler(mnItem_Click));
				mn.Checked = item.unread && 0 != unreadMode;
				mn.UseMenuMaxWidth = true;
				// The menu item carries both its feed button and the item, so a click can rebuild
				// the menu of the right feed.
				mn.Memo = new object[] { btn, item };
				btn.Items.Add(mn);
			}
		}

		private void mnItem_Click(object sender, EventArgs e)
		{
			object[] memo = (object[])((CommandBarItem)sender).Memo;
			CommandBarItem btn = (CommandBarItem)memo[0];
			RSSItem item = (RSSItem)memo[1];
			// The item is marked read before opening, and the menu is rebuilt afterwards to clear
			// its check mark.
			item.unread = false;
			OpenTab(item.uri, ((RSSInfo)btn.Memo).opentab);
			UpdateMenu(btn);
		}

		private void mnOpenUnread_Click(object sender, EventArgs e)
		{
			CommandBarItem btn = (CommandBarItem)((CommandBarItem)sender).Memo;
			RSSInfo info = (RSSInfo)btn.Memo;
			ArrayList urls = new ArrayList();
			// Only the first maxLines items are opened, matching what the menu shows. Unread items
			// past that stay unread.
			for (int i = 0; i < info.items.Count && i < maxLines; i++) {
				RSSItem item = (RSSItem)info.items[i];
				if (!item.unread) continue;
				item.unread = false;
				urls.Add(item.uri);
			}
			if (0 == urls.Count) return;
			// With openGroup, the feed title becomes the caption of the new group.
			if (openGroup) OpenTabs((string[])urls.ToArray(typeof(string)), btn.Text);
			else OpenTabs((string[])urls.ToArray(typeof(string)));
			UpdateMenu(btn);
		}
		#endregion
	}
}
