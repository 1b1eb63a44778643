/*
 * Dispatches the main form's menu, toolbar and shortcut commands. A command name is taken from the
 * sender: the Name of a CommandBarItem, the Tag of a MenuItem, or the sender's own string. Names
 * of the form "id.proc" are passed to the matching plugin modules. Every other name goes through
 * one large switch that acts on the active group and tab control (groupTab), on the
 * Config.Instance settings and on modal dialogs. Across cases, the search fields (_IsearchMode,
 * _LsearchMode, _lastQuery, m_LastWord) and the _DisplayChildForm guard are shared. Dialog cases
 * set that guard before ShowDialog, clear it afterwards, and then hand focus back to the browser
 * with SetFocusWB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using SHDocVw;
using fubhtml;
using callaLio;

// ソース整理用 右クリック → リージョンの折りたたみ → すべて折りたたみ

namespace fub 
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region メソッド

		/// <summary>
		/// メニューコマンド処理
		/// </summary>
		private void MenuItem_Click(object sender, System.EventArgs e)
		{
			// Only a CommandBarItem sender fills this, unless the "name:path" form below builds a
			// new one. ExecScript, PluginVisible and Refresh read it later and treat null as "no
			// toolbar item".
			CommandBarItem	cmdbar;
			string 		cmd;

			// While a modal child form is open, _DisplayChildForm is true, so shortcuts and menu
			// clicks that arrive meanwhile are dropped.
			if(_DisplayChildForm){
				return;
			}

			cmdbar = null;
			if(sender is CommandBarItem){
				cmdbar = (CommandBarItem)sender;

				// An Escape shortcut does nothing while the explorer bar has focus; the command is
				// only run when the focus is elsewhere.
				if(Keys.Escape == cmdbar.Shortcut
					 && explorerBar.ContainsFocus){
					return;
				}

				// Items marked Confirm ask for OK first. The prompt uses the item text cut at its
				// last '('. For example, "Close(&C)" becomes "Close". When there is no '(' or it
				// is the first character, the full text is kept.
				if(cmdbar.Confirm){
					String Msg = cmdbar.Text;
					int EndIndex = Msg.LastIndexOf('(');
					if(EndIndex > 0){
						Msg = Msg.Substring(0, EndIndex);
					}
					if(DialogResult.OK!=MessageBox.Show(this, "「"+Msg+"」を実行します。\r\nよろしいですか？"
						, "確認", MessageBoxButtons.OKCancel, MessageBoxIcon.Question)){
						// Focus goes back to the browser on both the cancel path and the OK path,
						// because the message box took it away.
						groupTab.ActiveTabControl.SetFocusWB();
						return;
					}
					groupTab.ActiveTabControl.SetFocusWB();
				}
				cmd = cmdbar.Name;
			}else if(sender is MenuItem){
				// For a plain MenuItem, the command name is stored in Tag, so Tag must be non-null
				// for every menu item wired to this handler.
				cmd = ((MenuItem)sender).Tag.ToString();
			}else{
				// Any other sender, for example a string passed in directly, is used through
				// ToString as the command name.
				cmd = sender.ToString();
			}

			// These locals serve several cases. act holds a COM body element in the zoom cases.
			// folderpath and filepath carry the startup target in EditStartup and AddStartup.
			IHTMLElement act = null;
			string folderpath = null;
			string filepath = null;

			// プラグインのプロシージャ
			if(0 < cmd.IndexOf(":")){
				// The form "name:path" keeps the part before the colon as the command and puts the
				// rest in a fresh CommandBarItem's Path. ExecScript uses this to locate its
				// script. The split must give exactly two parts (a colon at index 0 is not
				// matched). Otherwise the whole string stays the command and usually ends in the
				// default warning.
				string[] p = cmd.Split(':');
				if(2==p.Length){
					cmd = p[0];
					cmdbar = new CommandBarItem();
					cmdbar.Path = p[1];
				}
			}
			// A dot after the first character marks a plugin procedure. id[0] is compared with
			// each plugin ID ignoring case, and id[1] is passed to Execute. A third segment such
			// as in "a.b.c" is dropped.
			if(0 < cmd.IndexOf(".")){
				string[] id = cmd.Split('.');
				// The loop does not stop at the first match, so every plugin whose ID matches and
				// that implements IModule runs the procedure. Plugins that do not implement
				// IModule are skipped.
				for(int i=0;(null!=plugins)&&i<plugins.Length;i++){
					if(string.Compare(plugins[i].ID, id[0], true)==0){
						IModule module = plugins[i].Plugin as IModule;
						if(module != null){
							module.Execute(id[1]);
						}
					}
				}
			}else{
				switch(cmd)
				{
					case "DefaultNewTab":
						// The default action of the New button comes from the toolbar settings;
						// NewButtonMenuClick carries it out.
						NewButtonMenuClick( Config.Instance.ToolBarSetting.NewButtonDefault );
						break;
					case "OpenBlank":
						groupTab.ActiveTabControl.InsertTab("about:blank", false, Config.Instance.TabOption.ActiveNewTab);
						// The address box only gets focus when the new blank tab was made active
						// and the address bar is shown, so the user can type a URL at once.
						if(Config.Instance.TabOption.ActiveNewTab && tbAddress.Visible){
							tbAddress.SetFocus();
						}
						break;
					case "OpenCopy":
						groupTab.ActiveTabControl.CopyTab(Config.Instance.TabOption.ActiveNewTab);
						break;
					case "OpenClipboard":
						{
							// If the clipboard holds no text format, the command does nothing.
							System.Windows.Forms.IDataObject dobj = Clipboard.GetDataObject();
							if(null == dobj || false == dobj.GetDataPresent(DataFormats.Text)){
								break;
							}
							string clipText = (string)(dobj.GetData(DataFormats.Text));
							// Clipboard text of 10240 characters or more is ignored. Shorter text
							// is passed whole to InsertTabs.
							if(clipText.Length < 10240){//10KB以下なら
								groupTab.ActiveTabControl.InsertTabs(clipText, false, Config.Instance.TabOption.ActiveNewTab);
							}
							break;
						}
					case "OpenSelectedText"://選択文字列のURIをサーフェス
						groupTab.ActiveTabControl.OpenSelectedText();
						break;
					case "OpenSelectedLink"://選択リンクのURIをサーフェス
						groupTab.ActiveTabControl.OpenSelectedLink();
						break;
					case "OpenGroup"://2画面独立モード
						// Opening an empty group only makes sense in group mode; otherwise the
						// command does nothing.
						if(false == _groupMode){
							break;
						}

						groupTab.OpenBlankGroup(
							"untitled", Config.Instance.TabOption.ActiveNewTab, Config.Instance.GroupTabOption.GroupTabInsertPosition==0);
						break;
					case "OpenTab":
					{
						// The open dialog can return a list of URLs (frmOpen.urls) or a single
						// typed string. The single string is only used when urls is null, and only
						// when it is not empty.
						_DisplayChildForm = true;
						if (DialogResult.OK == frmOpen.ShowDialog(this))
						{
							if (frmOpen.urls == null)
							{
								string url = frmOpen.InputText;
								if (!Common.IsNull(url))
								{
									groupTab.ActiveTabControl.InsertTab(url, false, Config.Instance.TabOption.ActiveNewTab);
								}
							}
							else
							{
								groupTab.ActiveTabControl.InsertTabs(frmOpen.urls, false, Config.Instance.TabOption.ActiveNewTab);
							}
						}
						_DisplayChildForm = false;
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					}
					case "OpenFavorites":
					{
						// MigemoForm is a shared single instance, so Reset clears what a previous
						// use left (such as the tab list from SearchTabList) before it is shown
						// for favorites.
						MigemoForm.Instance.Reset();
						_DisplayChildForm = true;
						if (DialogResult.OK == MigemoForm.Instance.ShowDialog(this))
						{
							string result = MigemoForm.Instance.GetResult();
							OpenFavoritesItem(result);
						}
						_DisplayChildForm = false;
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					}
					case "SaveTab":
					{
						// When GetActiveURL gives a non-empty string, that URL is downloaded.
						// Otherwise the browser's own Save As command runs on the active tab.
						// Errors from that command are only written to the console.
						string url = groupTab.GetActiveURL();
						if(!Common.IsNull(url)){
							Win32API.DoFileDownload(url);
						}else{
							try{
								groupTab.ActiveTab.wb.ExecWB(OLECMDID.OLECMDID_SAVEAS, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
							}catch(Exception e2){
								Console.WriteLine(e2.Message);
							}
						}
						break;
					}
					case "DownloadFile":
					{
						InputForm frmURL = InputForm.Instance;
						frmURL.StartPosition = FormStartPosition.CenterParent;
						// The input box is prefilled with the active tab's URL. Cancel or an empty
						// entry ends the command without a download.
						frmURL.SetText("URLを指定して保存", "URLを入力してください。", groupTab.ActiveTab.URL);
						if(DialogResult.OK != frmURL.ShowDialog(this)){
							break;
						}

						string url = frmURL.InputText;
						if(Common.IsNull(url)){
							break;
						}
						Win32API.DoFileDownload(url);
						break;

					}
					case "CloseTab":
						groupTab.CloseTab();
						break;
					case "CloseAllTab":
						// Closing all tabs closes the whole current group. It then clears each
						// plugin panel in the explorer bar whose ID is set and is not "Favorites".
						// Panels without an ID, and panels whose first control is not a
						// PluginBase, are left alone.
						groupTab.CloseGroup(groupTab.SelectedIndex);

						for(int i=0; i<explorerBar.PanelButtons.Count; i++){
							if(explorerBar.PanelButtons[i].ID!=null && "Favorites" != explorerBar.PanelButtons[i].ID){
								PluginBase plugin = explorerBar.PanelButtons[i].Controls[0] as PluginBase;
								if (plugin != null)
									plugin.Clear();
							}
						}
						break;
					case "CloseOtherTab":
						// CloseOtherTab, CloseLeftTab and CloseRightTab all take the selected
						// index of the active tab control as the pivot tab that is kept.
						groupTab.ActiveTabControl.CloseOtherTab(groupTab.ActiveTabControl.SelectedIndex);
						break;
					case "CloseLeftTab":
						groupTab.ActiveTabControl.CloseLeftTab(groupTab.ActiveTabControl.SelectedIndex);
						break;
					case "CloseRightTab":
						groupTab.ActiveTabControl.CloseRightTab(groupTab.ActiveTabControl.SelectedIndex);
						break;
					case "CloseUnlockTab":
						groupTab.ActiveTabControl.CloseUnlockTab();
						break;
					case "RestoreTab":
						groupTab.ActiveTabControl.RestoreTab();
						break;
					case "PageSetup":
						// PageSetup, PrintPreview, Print and Property hand the matching OLE
						// command to the active tab's WebBrowser with default prompting.
						groupTab.ActiveTab.wb.ExecWB(SHDocVw.OLECMDID.OLECMDID_PAGESETUP, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
						break;
					case "PrintPreview":
						groupTab.ActiveTab.wb.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINTPREVIEW, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
						break;
					case "Print":
						groupTab.ActiveTab.wb.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINT, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
						break;
					case "Property":
						groupTab.ActiveTab.wb.ExecWB(SHDocVw.OLECMDID.OLECMDID_PROPERTIES, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT);
						break;
					case "OpenIE":
					{
						//InternetExplorerでサーフェス
						string ieUrl = tbAddress.URL;
						// The URL is wrapped in double quotes, and any quote inside it becomes
						// %22, so it reaches iexplore.exe as one argument. A null URL is passed
						// unchanged.
						if(ieUrl != null){
							ieUrl = "\"" + ieUrl.Replace("\"", "%22") + "\"";
						}
						Common.SafeExecute("iexplore.exe", ieUrl);
						break;
					}
					case "Offline":
						// The new offline state is the opposite of the menu check mark, so
						// mnOffline.Checked must track the current state.
						SetOfflineState(!mnOffline.Checked);
						break;
					case "MinimizeWindow":
						this.WindowState = FormWindowState.Minimized;
						break;
					case "Exit":
						this.Close();
						break;
					case "CopyURL":
						// The copied text is the title on one line and the URL on the next, each
						// ending in CRLF.
						Common.SafeClipboardCopy( groupTab.ActiveTab.Title + "\r\n" + groupTab.ActiveTab.URL + "\r\n");
						break;
					case "CopyAnchor":
						// The copied text is an HTML anchor with the URL as href and the title as
						// link text. Neither value is escaped.
						Common.SafeClipboardCopy("<a href=\"" + groupTab.ActiveTab.URL + "\">" + groupTab.ActiveTab.Title + "</a>");
						break;
					case "SearchKeywordIE":
						// Any incremental search in progress is ended before the browser's own
						// find dialog opens.
						ExitISearch();
						groupTab.ActiveTabControl.Find();
						break;
					case "SearchKeyword":
					{
						ExitISearch();
						// _lastQuery is cleared first, so MovePrevious/MoveNext fall back to
						// PageSearch with m_LastWord unless a "/" search below sets it again.
						_lastQuery = "";
						string LastWord = m_LastWord;
						// With SelectedDefault on, the selected text is offered in the box. When
						// nothing is selected, the last keyword is offered instead.
						if(Config.Instance.SearchOption.SelectedDefault){
							 LastWord = groupTab.GetSelectedText();
							 if(Common.IsNull(LastWord)){//選択なしなら前と同じ文字列
							 	LastWord = m_LastWord;
							 }
						}
						// CornerInputWindow puts the box against this form's top-right corner: its
						// left edge is this.Right minus its width. Otherwise it is centred on the
						// form.
						if(Config.Instance.SearchOption.CornerInputWindow){
							ComboboxForm frm = ComboboxForm.Instance;
							frm.StartPosition = FormStartPosition.Manual;
							frm.Location = new System.Drawing.Point(this.Right - frm.Width, this.Top);
							frm.SetText("ページ内検索", "キーワードを入力してください\r\n\r\n複数キーワードは空白で区切ってください", LastWord);
						}else{
							ComboboxForm.Instance.StartPosition = FormStartPosition.CenterParent;
							ComboboxForm.Instance.SetText("ページ内検索", "キーワードを入力してください\r\n\r\n複数キーワードは空白で区切ってください", LastWord);
						}
						// _DisplayChildForm blocks other commands while the shared ComboboxForm is
						// modal. It is cleared after the dialog whether it returned OK or not.
						_DisplayChildForm = true;
						if(DialogResult.OK == ComboboxForm.Instance.ShowDialog(this)){
							m_LastWord = ComboboxForm.Instance.InputText;

							// A leading "/" switches to incremental search of the rest, run through
							// migemo when it is configured. When nothing matches, the selection is
							// cleared.
							if(m_LastWord.StartsWith("/")){//漸増的検索
								if(Config.Instance.migemo==null){
									_lastQuery = m_LastWord.Substring(1);
								}else{
									_lastQuery = Config.Instance.migemo.Query(m_LastWord.Substring(1));
								}
								if(false == groupTab.IncrementalSearch(_lastQuery)){
									groupTab.ActiveTab.ClearSelection(false);
								}
							}else{
								// A plain keyword is first given to every plugin through
								// SetKeyword, then searched and selected in the page with forward
								// direction. An empty keyword only updates the plugins.
								for(int i=0;(null!=plugins)&&i<plugins.Length;i++){
									plugins[i].Plugin.SetKeyword(m_LastWord);
								}
								if(false == Common.IsNull(m_LastWord)){
									groupTab.PageSearch(m_LastWord, true);	//検索して選択
								}
							}
						}
						_DisplayChildForm = false;
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					}
					case "HighlightKeyword":
					{
						ExitISearch();
						// As in SearchKeyword, the query used by MoveNext/MovePrevious is cleared,
						// and the initial text comes from the selection or the last keyword.
						_lastQuery = "";
						string LastWord = m_LastWord;
						if(Config.Instance.SearchOption.SelectedDefault){
							 LastWord = groupTab.GetSelectedText();
							 if(Common.IsNull(LastWord)){//選択なしなら前と同じ文字列
							 	LastWord = m_LastWord;
							 }
						}
						if(Config.Instance.SearchOption.CornerInputWindow){
							ComboboxForm frm = ComboboxForm.Instance;
							frm.StartPosition = FormStartPosition.Manual;
							frm.Location = new System.Drawing.Point(this.Right - frm.Width, this.Top);
							frm.SetText("キーワードをハイライト", "キーワードを入力してください\r\n\r\n複数キーワードは空白で区切ってください", LastWord);
						}else{
							ComboboxForm.Instance.StartPosition = FormStartPosition.CenterParent;
							ComboboxForm.Instance.SetText("キーワードをハイライト", "キーワードを入力してください\r\n\r\n複数キーワードは空白で区切ってください", LastWord);
						}
						_DisplayChildForm = true;
						if(DialogResult.OK == ComboboxForm.Instance.ShowDialog(this)){
							m_LastWord = ComboboxForm.Instance.InputText;
							for(int i=0;(null!=plugins)&&i<plugins.Length;i++){
								plugins[i].Plugin.SetKeyword(m_LastWord);
							}
							// HighlightKeyword returns the number of hits.
							int result = groupTab.HighlightKeyword(m_LastWord);
							if(0<result){
								// When there are hits, cmd is reused to hold the count message for
								// both the panel and the status text. Nothing after this line
								// reads cmd as a command name. An empty keyword with no hits shows
								// nothing.
								pnlStatus.Text = cmd = result + " 件見つかりました";
								SetStatusText(cmd);
							}else if(false == Common.IsNull(m_LastWord)){
								SetStatusText("該当無し");
							}
						}
						_DisplayChildForm = false;
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					}
					case "IncrementalSearch":
						// During a link search this command is ignored. During a text search it
						// repeats the last query forward, and only if the query is non-empty. With
						// no search active, it starts a new incremental search.
						if(_LsearchMode){
							break;
						}
						if(_IsearchMode){
							if(Common.IsNull(_lastQuery)){
								break;
							}
							groupTab.IncrementalSearch(_lastQuery, true);
						}else{
							IncrementalSearch();
						}
						break;
					case "IncrementalLinkSearch":
						// This mirrors IncrementalSearch with the roles swapped: it is ignored
						// during a text search and repeats the link query forward during a link
						// search.
						if(_IsearchMode){
							break;
						}
						if(_LsearchMode){
							if(Common.IsNull(_lastQuery)){
								break;
							}
							groupTab.IncrementalLinkSearch(_lastQuery, true);
						}else{
							IncrementalLinkSearch();
						}
						break;
					case "IncrementalSearchPrevious":
						// Searches backward in whichever incremental mode is active. With neither
						// mode active, it starts an incremental text search, not a backward one.
						if(_IsearchMode){
							if(Common.IsNull(_lastQuery)){
								break;
							}
							groupTab.IncrementalSearch(_lastQuery, false);
						}else if(_LsearchMode){
							if(Common.IsNull(_lastQuery)){
								break;
							}
							groupTab.IncrementalLinkSearch(_lastQuery, false);
						}else{
							IncrementalSearch();
						}
						break;
					case "MovePrevious":
					case "MoveNext":
					{
						// The search to repeat is picked in this order: link search when its mode
						// is on and the query is non-empty; then text search when its mode is on
						// or a query remains; otherwise a plain page search with m_LastWord.
						// "MoveNext" searches forward and "MovePrevious" backward.
						if(_LsearchMode && ""!=_lastQuery){
							groupTab.IncrementalLinkSearch(_lastQuery, "MoveNext"==cmd);
						}else if(_IsearchMode || ""!=_lastQuery){
							groupTab.IncrementalSearch(_lastQuery, "MoveNext"==cmd);
						}else{
							groupTab.PageSearch(m_LastWord, "MoveNext"==cmd);
						}
						break;
					}
					case "WebSearch":
					{
						// noselected is true when the page has a non-empty selection. Its name
						// reads the other way. It later also decides the last argument to
						// InsertTabsWithoutCheck.
						string LastWord = groupTab.GetSelectedText();
						bool noselected = !Common.IsNull(LastWord);
						if(!noselected){//選択なしなら
							// Without a selection, ClipboardDefault takes the clipboard text when
							// it is shorter than 1024 characters, keeping only the part before the
							// first CRLF. With ClipboardDefault off, the last keyword is used.
							// Empty or long clipboard text leaves LastWord empty.
							if(Config.Instance.SearchOption.ClipboardDefault){
								System.Windows.Forms.IDataObject dobj = Clipboard.GetDataObject();
								if(null != dobj && dobj.GetDataPresent(DataFormats.Text)){
									string clipText = (string)dobj.GetData(DataFormats.Text);
									if(clipText.Length < 1024){//1KB
										int cr = clipText.IndexOf("\r\n");
										if(0<=cr){
											LastWord = clipText.Substring(0, cr);//1行目
										}else{
											LastWord = clipText;
										}
									}
								}
							}else{//前と同じ文字列
								LastWord = m_LastWord;
							}
						}

						bool notKeywordInput = false;
						// The engine list is loaded into _searchDoc. If loading fails, the command
						// stops.
						if(false == this.LoadSearchXML()){
							break;
						}
						// When the document has exactly one engine entry there is nothing to
						// choose, so notKeywordInput is set.
						if(1==_searchDoc.DocumentElement.ChildNodes.Count){
							notKeywordInput = true;
						}

						// The dialog is skipped only when text is selected and there is exactly
						// one engine. In every other case the user confirms the keyword and
						// engine; Cancel ends the command.
						if(!noselected || !notKeywordInput){
							_DisplayChildForm = true;
							if(Config.Instance.SearchOption.CornerInputWindow){
								WebSearchForm frm = WebSearchForm.Instance;
								frm.StartPosition = FormStartPosition.Manual;
								frm.Location = new System.Drawing.Point(this.Right - frm.Width, this.Top);
							}else{
								WebSearchForm.Instance.StartPosition = FormStartPosition.CenterParent;
							}
							WebSearchForm.Instance.Keyword = LastWord;

							// 検索エンジンを保存しない
							if(!Config.Instance.SearchOption.SaveSelectedEngine){
								// With SaveSelectedEngine off, the dialog always opens on the
								// first engine instead of the one used last time.
								WebSearchForm.Instance.SelectedEnginesIndex = 0;
							}

							if(DialogResult.OK == WebSearchForm.Instance.ShowDialog(this)){
								LastWord = WebSearchForm.Instance.Keyword;
							}else{
								_DisplayChildForm = false;
								groupTab.ActiveTabControl.SetFocusWB();
								break;
							}
							_DisplayChildForm = false;
							groupTab.ActiveTabControl.SetFocusWB();
						}

String urlLog;
string LastEncode;
// The chosen keyword becomes the new last word for later searches, the incremental query is
// cleared, and every plugin is told the keyword.
m_LastWord = LastWord;
_lastQuery = "";
for(int i=0;(null!=plugins)&&i<plugins.Length;i++){
	plugins[i].Plugin.SetKeyword(LastWord);
}
// The current page URL is encoded once, with spaces as '+', for engines whose template contains
// $URL.
string CurrentURL = HtmlFunctions.EncodeKeyword(groupTab.ActiveTab.URL).Replace(" ","+");

ArrayList strList = new ArrayList();

// SelectedEnginesIndex is read even when the dialog was skipped, so the engine used is the one
// last chosen in the dialog (or 0 if the dialog just reset it). Each child node of that entry
// yields one URL, and so one tab.
XmlNode engines = _searchDoc.DocumentElement.ChildNodes[WebSearchForm.Instance.SelectedEnginesIndex];
if(0 < engines.ChildNodes.Count){
	for(int i=0;i < engines.ChildNodes.Count;i++){//このでは処理せず戻り値に文字列リストにしている
		urlLog = engines.ChildNodes[i].InnerText;
		// The "$URL" token must appear after the first character. Such templates get the page URL
		// and ignore the keyword and encoding.
		if(0 < urlLog.IndexOf("$URL")){//webサーチエンジンでURIを使う場合
			strList.Add(urlLog.Replace("$URL", CurrentURL));
		}else{
			XmlAttribute engineEnc = null;
			// The encoding comes from the child's own Encode attribute when the child is an Engine
			// element, or from the parent entry when the parent is an Engine element. A missing or
			// empty attribute uses EncodeKeyword's default encoding.
			if("Engine"==engines.ChildNodes[i].Name){
				engineEnc = engines.ChildNodes[i].Attributes["Encode"];
			}else if("Engine"==engines.Name){
				engineEnc = engines.Attributes["Encode"];
			}
			if(engineEnc==null || ""==engineEnc.InnerText){
				LastEncode = HtmlFunctions.EncodeKeyword(m_LastWord);
			}else{
				LastEncode = HtmlFunctions.EncodeKeyword(m_LastWord, engineEnc.InnerText);
			}
			// A "{searchTerms}" placeholder is replaced by the encoded keyword. Without it, the
			// keyword is appended to the end of the template. For example, a template ending in
			// "q=" becomes "q=" followed by the encoded keyword.
			if(0 < urlLog.IndexOf("{searchTerms}")){
				// %nab対応
				strList.Add(urlLog.Replace("{searchTerms}", LastEncode));
			}else{
				strList.Add(urlLog + LastEncode);
			}
		}
	}
}

BrowserTabControl tc;
// The target tab control depends on the settings. NewGroupWebSearch opens a new group titled with
// the keyword, or "untitled" when the keyword is empty. Otherwise, in group mode, the first group
// whose option has WebSearchOpen is used. Failing both, the active tab control is used.
if(_groupMode && Config.Instance.GroupTabOption.NewGroupWebSearch){
	string title = m_LastWord;
	if(Common.IsNull(title)){
		title = "untitled";
	}
	tc = groupTab.OpenGroup(title, true, Config.Instance.GroupTabOption.GroupTabInsertPosition==0);
}else if(_groupMode){
		tc = groupTab.ActiveTabControl;
		for(int i=0; i<groupTab.TabPages.Count; i++){
			GroupOption go = groupTab.GetGroupOption(i);
			if(go.WebSearchOpen){
				tc = groupTab.GetTabControl(i);
				// When the results go to a group other than the selected one, noselected is forced
				// to false before that group is selected.
				if(groupTab.SelectedIndex!=i){
					noselected = false;
				}
				groupTab.SelectedIndex = i;
				break;
			}
		}
}else{
	tc = groupTab.ActiveTabControl;
}
// All generated URLs open at once. If the engine entry has no children, the array is empty.
tc.InsertTabsWithoutCheck((string[])strList.ToArray(typeof(string)), noselected);
						break;
					}
					case "CopyLink":
					{
						string[] links = null;
						// A non-empty GetActiveURL result is copied alone. Otherwise the links in
						// the selection are collected. A null result means no links were found and
						// a message is shown instead.
						string url = groupTab.GetActiveURL();
						if(!Common.IsNull(url)){
							Common.SafeClipboardCopy(url);
							break;
						}

						links = groupTab.ActiveTabControl.GetSelectedLink(false);
						if(links == null){
							MessageBox.Show(this, "リンクが存在しませんでした。", "リンク抽出", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}else{
							Common.SafeClipboardCopy(String.Join("\r\n", links));
							MessageBox.Show(this, links.Length.ToString() + " 件のURLをクリップボードにコピーしました。", "リンク抽出", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					}
					case "CopyLinkEx":
						InputForm.Instance.StartPosition = FormStartPosition.CenterParent;
						InputForm.Instance.SetText("抽出条件を指定してリンクをクリップボードにコピー",
							"抽出条件を指定してください。\r\n\r\n例：\r\n*.jpg;*.png",
							Config.Instance.SaveData.CopyLinkParameter);
						_DisplayChildForm = true;
						if(DialogResult.OK == InputForm.Instance.ShowDialog(this)){
							// The pattern is saved to SaveData even when it is empty. An empty
							// pattern skips extraction, so no message appears.
							Config.Instance.SaveData.CopyLinkParameter = InputForm.Instance.InputText;

							if(!Common.IsNull(Config.Instance.SaveData.CopyLinkParameter)){
								string[] links = groupTab.ActiveTabControl.GetSelectedLink(Config.Instance.SaveData.CopyLinkParameter, false);
								if(links == null){
									MessageBox.Show(this, "条件にマッチするリンクが存在しませんでした。", "リンク抽出", MessageBoxButtons.OK, MessageBoxIcon.Information);
								}else{
									Common.SafeClipboardCopy(String.Join("\r\n", links));
									MessageBox.Show(this, links.Length.ToString() + " 件のURLをクリップボードにコピーしました。", "リンク抽出", MessageBoxButtons.OK, MessageBoxIcon.Information);
								}
							}
						}
						_DisplayChildForm = false;
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					case "TabLock":
						groupTab.ActiveTabControl.LockTab();
						break;
					case "ExecScript":
						// This command needs a CommandBarItem with a Path. Path usually comes from
						// the "ExecScript:path" form parsed above and is relative to scriptFolder;
						// nothing runs if the file does not exist.
						if(cmdbar==null){
							break;
						}
						if(cmdbar.Path == null){
							break;
						}
						if(!File.Exists(scriptFolder+cmdbar.Path)){
							break;
						}
						//お気に入りの場合もこの形式なので、そのまま使う
						OpenFavoritesItem(scriptFolder+cmdbar.Path);
						break;

					case "CommentVisualization":
						groupTab.ActiveTabControl.CommentVisualization();
						break;
					case "DisableCSS":
						groupTab.ActiveTabControl.DisableCSS();
						break;
					case "UserCSS":
						SetUserCSS(!mnUserCSS.Checked);
						break;
					case "ZoomIn":
					case "ZoomOut":
					case "RestoreZoom":
					{
						act = null;
						try{
							try{
								BrowserTabPage tab = groupTab.ActiveTab;

								string zoom = "";

								// 拡大率取得
								Object arg3 = Type.Missing;
								// The current zoom is kept as a fub_zoom attribute on the document
								// body. A body without the attribute, or a value that does not
								// parse as a number, reads as 0 and becomes 100.
								act = tab.getDocument().body;
								if(act != null)
									zoom = act.getAttribute("fub_zoom", 0) as string;
								int intZoom;
								int.TryParse(zoom, out intZoom);

								// Any value below 10 counts as unset. Stored values never go below
								// 20, so a real zoom is never replaced by 100 here.
								if(intZoom < 10){//ないとき
									intZoom = 100;
								}

								// Steps are 20 percent. ZoomIn only adds while the value is below
								// 400, so from 100 it stops at 400. ZoomOut only subtracts at 30
								// or above, so 100 goes through 80, 60 and 40 down to 20 and stays
								// there. RestoreZoom sets 100.
								switch(cmd){//拡大率計算
									case "ZoomIn":
										if(400 > intZoom)
											intZoom += 20;
										break;
									case "ZoomOut":
										if(30 <= intZoom)
											intZoom -= 20;
										break;
									case "RestoreZoom":
										intZoom = 100;
										break;
								}

								Object arg1 = (object)intZoom;
								// Optical zoom runs without prompting. The value is then written
								// back to the body so the next step starts from it. Any failure in
								// these steps is swallowed.
								tab.wb.ExecWB(OLECMDID.OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref arg1, ref arg3);

								// 倍率をセット
								if(act != null)
									act.setAttribute("fub_zoom", intZoom.ToString(), 0);
							}catch{
							}
						}finally{
							// The body is a COM object, so it is released in finally even when
							// reading or zooming failed.
							if(act!=null)
								Marshal.ReleaseComObject(act);
						}
						break;
					}

					case "SaveUrlList":
					{
						// 自動的に入れられる名前
						DateTime ct = DateTime.Now;
						// The suggested file name is the current month, day, hour and minute, with
						// hyphens because colons are not allowed in file names.
						string fileName = ct.ToString("MM-dd HH-mm");

						// グループ名がある場合はそれを追加
						if (_groupMode && "untitled" != groupTab.SelectedTab.Title)
						{
							// In group mode, a group whose tab title is not "untitled" has its
							// caption, with invalid file-name characters replaced, put in front of
							// the time stamp.
							GroupOption option = groupTab.GetGroupOption(groupTab.SelectedIndex);
							fileName = Common.ReplaceInvalidFileName(option.Caption) + " " + fileName;
						}

						// listFolder is created when missing so the dialog can start in it. The
						// same applies to LoadUrlList and SaveSnapShot.
						if(!Directory.Exists(listFolder)){
							Directory.CreateDirectory(listFolder);
						}
						dlgSave.InitialDirectory = listFolder;
						dlgSave.FileName = fileName;
						dlgSave.Filter = "URLリストファイル (*.dat)|*.dat";
						dlgSave.Title = "URLリストの保存";
						_DisplayChildForm = true;
						if(DialogResult.OK == dlgSave.ShowDialog(this)){
							// The chosen path is trimmed, and a blank result saves nothing.
							fileName = dlgSave.FileName.Trim();
							if(!Common.IsNull(fileName)){
								groupTab.ActiveTabControl.SaveUrlList(fileName);
							}
						}
						_DisplayChildForm = false;
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					}
					case "LoadUrlList":
						if(!Directory.Exists(listFolder)){
							Directory.CreateDirectory(listFolder);
						}
						dlgOpen.InitialDirectory = listFolder;
						dlgOpen.Filter = "URLリストファイル (*.dat)|*.dat";
						dlgOpen.Title = "URLリストを開く";
						_DisplayChildForm = true;
						if(DialogResult.OK == dlgOpen.ShowDialog(this)){
							// NewGroupList decides whether lists open as new groups. Holding
							// either key checked with GetKeyState (a negative result counts as
							// pressed) flips that choice for this one command.
							bool noOpenNew = Config.Instance.GroupTabOption.NewGroupList;
							if((0 > Win32API.GetKeyState(0x11)) 
								|| (0 > Win32API.GetKeyState(0x10))){
								noOpenNew = !noOpenNew;
							}

							// In group mode with the flag set, each chosen file becomes its own
							// group, named after the file name without its extension. Otherwise
							// all files open in the active tab control. Without group mode the
							// files always go to the active tab control.
							if(_groupMode && false != noOpenNew){
								for(int i=0; i<dlgOpen.FileNames.Length; i++){
									groupTab.OpenGroupFromList(
										Path.GetFileNameWithoutExtension(dlgOpen.FileNames[i]), 
										dlgOpen.FileNames[i], 
										Config.Instance.TabOption.ActiveFavorites, 
										Config.Instance.GroupTabOption.GroupTabInsertPosition==0);
								}
							}else{
								groupTab.ActiveTabControl.OpenUrlLists(dlgOpen.FileNames);
							}
						}
						_DisplayChildForm = false;
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					case "SaveSnapShot":
					{
						if(DialogResult.OK != MessageBox.Show(this, "現在開いているタブをスナップショットに保存します", "スナップショット", 
							MessageBoxButtons.OKCancel, MessageBoxIcon.Information)){
							groupTab.ActiveTabControl.SetFocusWB();
							break;
						}
						groupTab.ActiveTabControl.SetFocusWB();

						if(!Directory.Exists(listFolder)){
							Directory.CreateDirectory(listFolder);
						}
						string snapFile = "スナップショット.dat";

						// The snapshot keeps three generations. The previous file is copied over
						// the one before it first, then the current file over the previous one,
						// and only then is the new current file written. Any other order would
						// overwrite a generation before it had been kept.
						if(File.Exists(listFolder+"前回のスナップショット.dat")){
							File.Copy(listFolder+"前回のスナップショット.dat", listFolder+"前々回のスナップショット.dat", true);
						}
						if(File.Exists(listFolder+"スナップショット.dat")){
							File.Copy(listFolder+"スナップショット.dat", listFolder+"前回のスナップショット.dat", true);
						}

						groupTab.ActiveTabControl.SaveUrlList(listFolder + snapFile);
						break;
					}
					case "LoadSnapShot":
						// Whether the snapshot opens as a new group follows the NewGroupFolder
						// setting, not NewGroupList.
						if(_groupMode && Config.Instance.GroupTabOption.NewGroupFolder){
							groupTab.OpenGroupFromList("スナップショット", listFolder+"スナップショット.dat", Config.Instance.TabOption.ActiveFavorites, Config.Instance.GroupTabOption.GroupTabInsertPosition==0);
						}else{
							groupTab.ActiveTabControl.OpenUrlList(listFolder+"スナップショット.dat");
						}
						break;
					case "SaveStartup":
					{
						if (_groupMode)
						{
							// In group mode the settings of the selected group are used. A
							// non-fixed (temporary) group can only be saved when RestoreTempGroup
							// is on.
							GroupOption go = groupTab.GetGroupOption(groupTab.SelectedIndex);
							if(!go.Fixed && !Config.Instance.StartupOption.RestoreTempGroup){
								MessageBox.Show(this, "非固定グループでのスタートアップの保存はできません。", "スタートアップの保存", 
									MessageBoxButtons.OK, MessageBoxIcon.Information);
								groupTab.ActiveTabControl.SetFocusWB();
								break;
							}

							// A temporary group is saved in logFolder under a random .dat name.
							// The name is created once, kept in AutoDataName, and reused on later
							// saves.
							if(!go.Fixed)
							{
								if (!Directory.Exists(logFolder))
								{
									Directory.CreateDirectory(logFolder);
								}
								if (Common.IsNull(go.AutoDataName))
								{
									go.AutoDataName = Common.CreateRandomFileName(logFolder, "log", ".dat");
								}
								groupTab.ActiveTabControl.SaveUrlList(logFolder + go.AutoDataName);
							}
							else
							{
								// For a fixed group, startup type 0 cannot be saved, and type 1
								// needs a file path. Returning here skips the success message and
								// the refocus. Type 2 creates both random names the first time,
								// then writes HTML or a URL list depending on SaveHTML.
								switch(go.StartupType)
								{
									case 0:
										MessageBox.Show(this, "現在のスタートアップ設定では保存できません。", "スタートアップの保存", 
											MessageBoxButtons.OK, MessageBoxIcon.Information);
										return;
									case 1:
										if(Common.IsNull(go.FilePath)){
											MessageBox.Show(this, "現在のスタートアップ設定では保存できません。", "スタートアップの保存", 
												MessageBoxButtons.OK, MessageBoxIcon.Information);
											return;
										}
										groupTab.ActiveTabControl.SaveUrlList(go.FilePath);
										break;
									case 2:
									{
										if (!Directory.Exists(logFolder))
										{
											Directory.CreateDirectory(logFolder);
										}
										if (Common.IsNull(go.AutoDataName))
										{
											go.AutoDataName = Common.CreateRandomFileName(logFolder, "log", ".dat");
										}
										if (Common.IsNull(go.AutoHTMLName))
										{
											go.AutoHTMLName = Common.CreateRandomFileName(logFolder, "log", ".html");
										}
										if(go.SaveHTML){
											groupTab.ActiveTabControl.SaveUrlListToHTML(logFolder + go.AutoHTMLName);
										}else{
											groupTab.ActiveTabControl.SaveUrlList(logFolder + go.AutoDataName);
										}
										break;
									}
								}
							}
							// The option object, which may now carry new AutoDataName or
							// AutoHTMLName values, is stored back on the tab control so the names
							// persist.
							groupTab.ActiveTabControl.GroupOption = go;
						}else{
							// Without group mode the global startup option is used, with the same
							// meaning for types 0 and 1. Type 2 writes to the fixed names log.html
							// or log.dat in logFolder.
							switch(Config.Instance.StartupOption.StartupType)
							{
								case 0:
									MessageBox.Show(this, "現在のスタートアップ設定では保存できません。", "スタートアップの保存", 
										MessageBoxButtons.OK, MessageBoxIcon.Information);
									return;
								case 1:
									if(Common.IsNull(Config.Instance.StartupOption.FilePath)){
										MessageBox.Show(this, "現在のスタートアップ設定では保存できません。", "スタートアップの保存", 
											MessageBoxButtons.OK, MessageBoxIcon.Information);
										return;
									}
									groupTab.ActiveTabControl.SaveUrlList(Config.Instance.StartupOption.FilePath);
									break;
								case 2:
									if(Config.Instance.StartupOption.SaveHTML){
										groupTab.ActiveTabControl.SaveUrlListToHTML(logFolder + "log.html");
									}else{
										groupTab.ActiveTabControl.SaveUrlList(logFolder + "log.dat");
									}
									break;
							}
						}

						// Every path that gets here has saved something, so the confirmation is
						// shown.
						MessageBox.Show(this, "スタートアップを更新しました。", "スタートアップの保存", 
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					}
					case "OpenStartup":
					{
						if(_groupMode){

							// In group mode the selected group's settings decide what opens. Type
							// 0 reads a favorites folder into tabs, type 1 opens a URL list file,
							// and type 2 opens the saved HTML as one tab or the saved .dat list. A
							// missing path or file opens nothing.
							GroupOption go = groupTab.GetGroupOption(groupTab.SelectedIndex);
							switch(go.StartupType){
								case 0:
								{
									if (Common.IsNull(go.FolderPath))
									{
										break;
									}
									string[] urls = this.ReadFavoritesFolder(go.FolderPath);
									groupTab.ActiveTabControl.InsertTabs(urls, false, true);
									break;
								}
								case 1:
								{
									if (Common.IsNull(go.FilePath))
									{
										break;
									}
									groupTab.ActiveTabControl.OpenUrlList(go.FilePath);
									break;
								}
								case 2:
								{
									if(go.SaveHTML){
										if (!File.Exists(logFolder + go.AutoHTMLName))
										{
											break;
										}
										groupTab.ActiveTabControl.InsertTab(logFolder + go.AutoHTMLName, false, true);
									}else{
										if (!File.Exists(logFolder + go.AutoDataName))
										{
											break;
										}
										groupTab.ActiveTabControl.OpenUrlList(logFolder + go.AutoDataName);
									}
									break;
								}
							}
							// This break leaves the outer command case, so the global startup
							// settings below are only used without group mode.
							break;
						}

						// The global startup settings have the same three types. Type 2 uses the
						// fixed log.html or log.dat names.
						switch(Config.Instance.StartupOption.StartupType)
						{
							case 0:
							{
								if (Common.IsNull(Config.Instance.StartupOption.FolderPath))
								{
									break;
								}
								string[] urls = this.ReadFavoritesFolder(Config.Instance.StartupOption.FolderPath);
								groupTab.ActiveTabControl.InsertTabs(urls, false, true);
								break;
							}
							case 1:
							{
								if (Common.IsNull(Config.Instance.StartupOption.FilePath))
								{
									break;
								}
								groupTab.ActiveTabControl.OpenUrlList(Config.Instance.StartupOption.FilePath);
								break;
							}
							case 2:
							{
								if(Config.Instance.StartupOption.SaveHTML){
									if (!File.Exists(logFolder + "log.html"))
									{
										break;
									}
									groupTab.ActiveTabControl.InsertTab(logFolder + "log.html", false, true);
								}else{
									if (!File.Exists(logFolder + "log.dat"))
									{
										break;
									}
									groupTab.ActiveTabControl.OpenUrlList(logFolder + "log.dat");
								}
								break;
							}
						}
						break;
					}
					case "SaveAllStartup":
					{
						// This command needs group mode. It saves every group under the same rules
						// as SaveStartup, but no message is shown for a single group that cannot
						// be saved.
						if(!_groupMode){
							break;
						}

						for(int nIdx=0; nIdx<groupTab.TabPages.Count; nIdx++)
						{
							BrowserTabControl tc = groupTab.GetTabControl(nIdx);
							GroupOption go = tc.GroupOption;
							// Temporary groups are skipped unless RestoreTempGroup is on. Fixed
							// groups of type 0, or of type 1 with no file path, fall through and
							// save nothing.
							if(!go.Fixed && !Config.Instance.StartupOption.RestoreTempGroup){
								continue;
							}

							if(!go.Fixed)
							{
								if (!Directory.Exists(logFolder))
								{
									Directory.CreateDirectory(logFolder);
								}
								if (Common.IsNull(go.AutoDataName))
								{
									go.AutoDataName = Common.CreateRandomFileName(logFolder, "log", ".dat");
								}
								tc.SaveUrlList(logFolder + go.AutoDataName);
							}
							else
							{
								switch(go.StartupType)
								{
									case 1:
										if(Common.IsNull(go.FilePath)){
											break;
										}
										tc.SaveUrlList(go.FilePath);
										break;
									case 2:
									{
										if (!Directory.Exists(logFolder))
										{
											Directory.CreateDirectory(logFolder);
										}
										if (Common.IsNull(go.AutoDataName))
										{
											go.AutoDataName = Common.CreateRandomFileName(logFolder, "log", ".dat");
										}
										if (Common.IsNull(go.AutoHTMLName))
										{
											go.AutoHTMLName = Common.CreateRandomFileName(logFolder, "log", ".html");
										}
										if(go.SaveHTML){
											tc.SaveUrlListToHTML(logFolder + go.AutoHTMLName);
										}else{
											tc.SaveUrlList(logFolder + go.AutoDataName);
										}
										break;
									}
								}
							}
							// The option is assigned back so that any newly created log file names
							// stay with the group.
							tc.GroupOption = go;
						}

						// The confirmation is shown once, after all groups, even if no group was
						// saved.
						MessageBox.Show(this, "スタートアップを更新しました。", "スタートアップの保存", 
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					}
					case "OpenAllStartup":
					{
						if(!_groupMode){
							break;
						}
						for(int nIdx=0; nIdx<groupTab.TabPages.Count; nIdx++)
						{
							BrowserTabControl tc = groupTab.GetTabControl(nIdx);
							GroupOption go = tc.GroupOption;
							// Temporary groups reopen from their AutoDataName file whenever it
							// exists. This does not check RestoreTempGroup.
							if(!go.Fixed){
								if(File.Exists(logFolder + go.AutoDataName)){
									tc.OpenUrlList(logFolder + go.AutoDataName);
								}
								continue;
							}

							// Inside the group loop, continue moves to the next group when the
							// needed path or file is missing. The types have the same meaning as
							// in OpenStartup.
							switch(go.StartupType)
							{
								case 0:
								{
									if (Common.IsNull(go.FolderPath))
									{
										continue;
									}
									string[] urls = this.ReadFavoritesFolder(go.FolderPath);
									tc.InsertTabs(urls, false, true);
									break;
								}
								case 1:
								{
									if (Common.IsNull(go.FilePath))
									{
										continue;
									}
									tc.OpenUrlList(go.FilePath);
									break;
								}
								case 2:
								{
									if(go.SaveHTML){
										if (!File.Exists(logFolder + go.AutoHTMLName))
										{
											continue;
										}
										tc.InsertTab(logFolder + go.AutoHTMLName, false, true);
									}else{
										if (!File.Exists(logFolder + go.AutoDataName))
										{
											continue;
										}
										tc.OpenUrlList(logFolder + go.AutoDataName);
									}
									break;
								}
							}
						}
						break;
					}
					case "AddressBar":
						// The menu check is flipped first, and its new value decides whether the
						// named rebar band is shown or hidden. LinkBar and FilterBar work the same
						// way.
						mnAddressBar.Checked = !mnAddressBar.Checked;
						if(mnAddressBar.Checked){
							reBar.ShowBand("Addressbar");
						}else{
							reBar.HideBand("Addressbar");
						}
						break;
					case "LinkBar":
						mnLinkBar.Checked = !mnLinkBar.Checked;
						if(mnLinkBar.Checked){
							reBar.ShowBand("Linkbar");
						}else{
							reBar.HideBand("Linkbar");
						}
						break;
					case "FilterBar":
						mnFilterBar.Checked = !mnFilterBar.Checked;
						if(mnFilterBar.Checked){
							reBar.ShowBand("Filterbar");
						}else{
							reBar.HideBand("Filterbar");
						}
						break;
					case "StatusBar":
						// Full screen hides the status bar itself and restores it from
						// ViewSetting.StatusBar on exit, so toggling it here is blocked in full
						// screen.
						if(Config.Instance.FullScreen){
							break;
						}
						// The chained assignment flips sbMain.Visible, then copies the new value
						// into the setting and the menu check.
						mnStatusBar.Checked = Config.Instance.ViewSetting.StatusBar = sbMain.Visible = !sbMain.Visible;
						break;
					case "GoButton":
						// The menu check, the go button's visibility and the stored setting all
						// take the negation of the current check mark.
						mnGoButton.Checked = 
							tbAddress.GoButtonVisible = 
							Config.Instance.ViewSetting.GoButton = !mnGoButton.Checked;
						break;
					case "PluginVisible":
					{
						if (cmdbar == null)
						{
							break;
						}
						// The item's Path names the rebar band that belongs to the plugin. The
						// band follows the item's new check state.
						cmdbar.Checked = !cmdbar.Checked;
						if (cmdbar.Checked)
						{
							this.reBar.ShowBand(cmdbar.Path);
						}
						else
						{
							this.reBar.HideBand(cmdbar.Path);
						}
						break;
					}
					case "CustomizeToolBar"://ツールバーのカスタマイズ
					{
						// The toolbar form is disposed in finally. The toolbar settings are
						// reloaded after it closes, whatever the result.
						ToolBarForm frmToolBar = new ToolBarForm();
						_DisplayChildForm = true;
						try
						{
							frmToolBar.ShowDialog(this);
							_DisplayChildForm = false;
						}
						finally
						{
							if (frmToolBar != null)
							{
								((IDisposable)frmToolBar).Dispose();
							}
						}
						ReloadToolBarSetting();
						break;
					}
					case "PanelLeftTab":
						if(false == pnlExplorer.Visible){
							break;
						}
						explorerBar.LeftTab();
						break;

					case "PanelRightTab":
						if(false == pnlExplorer.Visible){
							break;
						}
						explorerBar.RightTab();
						break;

					case "ExplorerBar":
						// Hiding turns off the setting, the toolbar button, the panel and the
						// splitter together. The menu item may be null and is only updated when
						// present. Focus then returns to the browser.
						if(pnlExplorer.Visible){
							Config.Instance.ViewSetting.ExplorerBar = btnExplorerBar.Checked = 
								pnlExplorer.Visible = spMain.Visible = false;
							if(mnExplorerBar != null){
								mnExplorerBar.Checked = false;
							}
							groupTab.ActiveTabControl.SetFocusWB();
						}else{
							Config.Instance.ViewSetting.ExplorerBar = btnExplorerBar.Checked = true;
							// When showing, layout is suspended while both panel and splitter
							// appear, and the current panel tab is then selected.
							pnlExplorer.SuspendLayout();
							pnlExplorer.Visible = spMain.Visible = true;
							pnlExplorer.ResumeLayout(true);
							explorerBar.SelectedTab.Selected = true;
							if(mnExplorerBar != null){
								mnExplorerBar.Checked = true;
							}
						}
						break;
					case "Stop":
						// If the address box has focus and holds text different from the active
						// tab's URL, Stop only restores the URL in the box and does not stop
						// loading.
						if(tbAddress.Visible && tbAddress.ContainsFocus && tbAddress.URL!=groupTab.ActiveTab.URL){
							tbAddress.URL = groupTab.ActiveTab.URL;
							tbAddress.SetFocus();
							break;
						}

						groupTab.ActiveTabControl.StopTab();

						// In an incremental search, the first Stop clears the typed keyword and
						// resets the prompt. A Stop with the keyword already empty ends the
						// search. In both cases the page selection is cleared.
						if(_IsearchMode || _LsearchMode){
							if(Common.IsNull(_searchKeyword)){
								ExitISearch();
							}else{
								_searchKeyword = "";
								if(_IsearchMode){
									SetToolText("I-search: ");
								}else{
									SetToolText("L-search: ");
								}
							}

							groupTab.ActiveTab.ClearSelection(false);
							break;

						}else if(_startKey){
							// In Hit-a-Hint mode, Stop cancels it: the typed hint keys are cleared
							// and the hint marks are removed from the page.
							_startKey = false;
							_hahKey = "";
							SetToolText("");
							HtmlFunctions.RemoveHints(groupTab.ActiveFrameDocument, false);
							break;

						}else{
							// Otherwise the selection is cleared. The flag passed is true only
							// when the document reports no selection. With no active frame
							// document nothing is done.
							if(groupTab.ActiveFrameDocument==null){
								break;
							}

							groupTab.ActiveTab.ClearSelection("None"==groupTab.ActiveFrameDocument.selection.type);
						}
						break;
					case "StopAll":
						groupTab.ActiveTabControl.StopAllTab();
						break;
					case "Refresh":
					{
						// With focus in the explorer bar, the current panel may be refreshed
						// instead of the page. A command item with an image reloads the tab. A
						// panel without ID (history) reloads its items. A plugin panel other than
						// Favorites reloads through its PluginBase. Everything else falls through
						// to reloading the tab.
						if(explorerBar.ContainsFocus){// サイドバーにフォーカスがあるとき
							// アイテムが選択されていたらURIのリロード
							if(cmdbar!=null && cmdbar.Image!=null){
								groupTab.ActiveTabControl.ReloadTab();
								break;
							}
							PanelButton panel = explorerBar.SelectedTab;
							if(panel.ID==null){// 履歴パネルならアイテム更新
								panel.Reload();
								break;
							}
							if("Favorites"!=panel.ID){
								PluginBase plugin = panel.Controls[0] as PluginBase;
								if (plugin != null)
								{
									plugin.Reload();
									break;
								}
							}
						}
						groupTab.ActiveTabControl.ReloadTab();
						break;
					}
					case "RefreshAll":
						groupTab.ActiveTabControl.ReloadAllTab();
						break;
					case "FilterList":
					{
						// The shared cmdbarMenu is rebuilt with one item per filter, each wired to
						// FilterMenuClick, and shown below the filter box.
						cmdbarMenu.Items.Clear();
						for(int i=0; i<tbFilter.Items.Count; i++){
							cmdbarMenu.Items.Add(new CommandBarItem(
								tbFilter.Items[i].Text, 
								new System.EventHandler(this.FilterMenuClick)));
						}
						tbFilter.TrackDropDownChild(new Point(0, tbFilter.Height), cmdbarMenu.Items);
						break;
					}
					case "GoBack":
						groupTab.ActiveTabControl.GoBack();
						break;
					case "BackMenu":
						// The history drop-downs open only while the matching back or forward
						// button is enabled.
						if(false == btnBack.Enabled){
							break;
						}
						tbMain.TrackDropDown(btnBack);
						break;
					case "GoForward":
						groupTab.ActiveTabControl.GoFoward();
						break;
					case "ForwardMenu":
						if(false == btnForward.Enabled){
							break;
						}
						tbMain.TrackDropDown(btnForward);
						break;
					case "GoHome":
					{
						// With NewGroupHome in group mode, the start page opens in a new
						// "untitled" group. Otherwise the active tab control navigates home.
						if(_groupMode && Config.Instance.GroupTabOption.NewGroupHome){//新規グループ
							BrowserTabControl tc = groupTab.OpenGroup(
								"untitled", Config.Instance.TabOption.ActiveHome, Config.Instance.GroupTabOption.GroupTabInsertPosition==0);
							tc.InsertTab(startPage, false, false);
							break;
						}

						groupTab.ActiveTabControl.GoHome(startPage);
						break;
					}
					case "GoUp":
						groupTab.ActiveTab.GoUp();
						break;
					case "FirstGroupTab":
						groupTab.SelectedIndex = 0;
						break;
					case "LeftGroupTab":
						groupTab.LeftTab();
						break;
					case "RightGroupTab":
						groupTab.RightTab();
						break;
					case "LastGroupTab":
						// The last group and the last tab are reached through the page count minus
						// one.
						groupTab.SelectedIndex = groupTab.TabPages.Count-1;
						break;
					case "FirstTab":
						groupTab.ActiveTabControl.SelectedIndex = 0;
						break;
					case "LeftTab":
						// Left and right tab moves go to the explorer bar's panels while it has
						// focus, and to the browser tabs otherwise.
						if(explorerBar.ContainsFocus){
	  						explorerBar.LeftTab();
						}else{
							groupTab.ActiveTabControl.LeftTab();
						}
						break;
					case "RightTab":
						if(explorerBar.ContainsFocus){
							explorerBar.RightTab();
						}else{
							groupTab.ActiveTabControl.RightTab();
						}
						break;
					case "LastTab":
						groupTab.ActiveTabControl.SelectedIndex = groupTab.ActiveTabControl.TabPages.Count-1;
						break;
					case "MoveFirst":
						// MoveFirst and MoveLast move the selected tab to index 0 or to the last
						// index with MoveTab. MoveLeft and MoveRight shift it by one.
						groupTab.ActiveTabControl.MoveTab(groupTab.ActiveTabControl.SelectedIndex, 0);
						break;
					case "MoveLeft":
						groupTab.ActiveTabControl.MoveLeftTab();
						break;
					case "MoveRight":
						groupTab.ActiveTabControl.MoveRightTab();
						break;
					case "MoveLast":
						groupTab.ActiveTabControl.MoveTab(groupTab.ActiveTabControl.SelectedIndex, groupTab.ActiveTabControl.TabPages.Count-1);
						break;
					case "MoveFocusUp":
						HtmlFunctions.MoveFocus(groupTab.ActiveFrameDocument,HtmlFunctions.FocusMovePositions.Up);
						break;
					case "MoveFocusDown":
						HtmlFunctions.MoveFocus(groupTab.ActiveFrameDocument,HtmlFunctions.FocusMovePositions.Down);
						break;
					case "MoveFocusLeft":
						HtmlFunctions.MoveFocus(groupTab.ActiveFrameDocument,HtmlFunctions.FocusMovePositions.Left);
						break;
					case "MoveFocusRight":
						HtmlFunctions.MoveFocus(groupTab.ActiveFrameDocument,HtmlFunctions.FocusMovePositions.Right);
						break;
					case "PreviousLink":
						groupTab.ActiveTabControl.MovePreviousLink();
						break;
					case "NextLink":
						groupTab.ActiveTabControl.MoveNextLink();
						break;
					case "PreviousField":
						groupTab.ActiveTabControl.MovePreviousField();
						break;
					case "NextField":
						groupTab.ActiveTabControl.MoveNextField();
						break;
					case "SwitchFocus":
						// SwitchFocus sends focus to the browser when the explorer bar already has
						// it or is hidden, and to the explorer bar otherwise.
						if(explorerBar.ContainsFocus || false == pnlExplorer.Visible){
							groupTab.ActiveTabControl.SetFocusWB();
						}else{
							explorerBar.SetFocus();
						}
						break;
					case "SwitchAddressBar":
						if(false == tbAddress.Visible){
							break;
						}
						tbAddress.SetFocus();
						break;

					case "FontSize4"://最大
					case "FontSize3":
					case "FontSize2"://標準
					case "FontSize1":
					case "FontSize0"://最小
					{
						// "FontSize" is eight characters long, so Substring(8,1) gives the
						// trailing digit. For example, "FontSize3" passes 3 to the browser's text
						// zoom command.
						object arg1 = Convert.ToInt32(cmd.Substring(8,1));
						Object arg3 = Type.Missing;
						groupTab.ActiveTab.wb.ExecWB(OLECMDID.OLECMDID_ZOOM, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref arg1, ref arg3);
						break;
					}
					case "ViewSource":
						groupTab.ActiveTabControl.ViewSource();
						break;
					case "ViewSelectionSource":
						groupTab.ActiveTabControl.ViewSelectionSource();
						break;
					case "FullScreen":
						// Leaving full screen brings back the rebar, the explorer bar and the
						// status bar as ViewSetting records them, restores the sizable border and
						// the stored bounds, and maximizes again if the window was maximized on
						// entry.
						if(Config.Instance.FullScreen){//-->標準
							this.SuspendLayout();
							this.pnlRebar.Visible = true;
							this.pnlExplorer.Visible = this.spMain.Visible = Config.Instance.ViewSetting.ExplorerBar;
							this.sbMain.Visible = Config.Instance.ViewSetting.StatusBar;
							WindowState = FormWindowState.Normal;
							FormBorderStyle = FormBorderStyle.Sizable;
							if(_WindowState==FormWindowState.Maximized){
								this.SetBounds(Config.Instance.WindowSetting.Left, Config.Instance.WindowSetting.Top, Config.Instance.WindowSetting.Width, Config.Instance.WindowSetting.Height);
	 							WindowState = FormWindowState.Maximized;
							}else{
								this.SetBounds(Config.Instance.WindowSetting.Left, Config.Instance.WindowSetting.Top, Config.Instance.WindowSetting.Width, Config.Instance.WindowSetting.Height);
							}
							this.ResumeLayout();
							Config.Instance.FullScreen = false;
						}else{//-->最大化
							// On entry the window state is saved in _WindowState for the exit
							// path. The rebar and status bar are hidden, and the explorer bar only
							// when HideExplorerBar is set.
							Config.Instance.FullScreen = true;
							this.SuspendLayout();
							this.pnlRebar.Visible = false;
							if(Config.Instance.GeneralOption.HideExplorerBar){
								this.pnlExplorer.Visible = this.spMain.Visible = false;
							}
							sbMain.Visible = false;
							_WindowState = WindowState;
							// A maximized window goes back to Normal before the border is removed
							// and is then maximized again, so maximizing is applied once more to
							// the borderless window.
							if(WindowState==FormWindowState.Maximized){
								WindowState = FormWindowState.Normal;
								FormBorderStyle = FormBorderStyle.None;
								WindowState = FormWindowState.Maximized;
							}else{
	 							FormBorderStyle = FormBorderStyle.None;
								WindowState = FormWindowState.Maximized;
							}
							this.ResumeLayout();
						}
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					case "FavoritesMenu"://ツールバー内にあるフォルダを展開
						tbMain.TrackDropDown(btnFavorites);
						break;
					case "AddFavorites"://お気に入りに追加
						AddFavorites(favoritesFolder);
						break;
					case "OpenFavoritesTab":
						groupTab.ActiveTabControl.OpenFavoritesTab();
						break;
					case "OrganizeFavorites":
						// The favorites folder is reloaded after the organize dialog only when
						// AutoReload is on.
						Win32API.DoOrganizeFavDlg(this.Handle, favoritesFolder);
						if(Config.Instance.FavoritesOption.AutoReload){
							ReloadFavorites();
						}
						break;
					case "OpenFavoritesFolder":
						// The favorites path is quoted so paths with spaces reach explorer.exe as
						// one argument.
						Common.SafeExecute(@"explorer.exe", @"""" + favoritesFolder + @"""");
						break;
					case "ReloadFavorites":
						ReloadFavorites();
						break;
					case "FavoritesMenuCursorPoint":
						tbMain.TrackDropDownChild(tbMain.PointToClient(Cursor.Position), btnFavorites.Items);
						break;
					case "LinkbarMenuCursorPoint":
						if(mnLinkFolder == null){
							break;
						}
						tbLink.TrackDropDownChild(tbLink.PointToClient(Cursor.Position), mnLinkFolder.Items);
						break;
					case "TabList"://タブメニュー
					case "TabListCursorPoint":
					{
						cmdbarMenu.Items.Clear();
						// The tab list uses the configured menu width only while it is built and
						// shown; the width is reset to -1 at the end.
						cmdbarMenu.MaxMenuWidth = Config.Instance.TabOption.TabListMaxWidth;

						int meCIndex = -1;
						int itemcount = 0;
						for(int i=0; i<groupTab.TabPages.Count; i++){
							BrowserTabControl tc = groupTab.GetTabControl(i);
							// Groups other than the selected one are left out when they hold just
							// one about:blank tab. The selected group is always listed.
							if(groupTab.SelectedIndex!=i
								&& 1==tc.TabPages.Count
								&& tc.TabFromIndex(0).URL=="about:blank"){
								continue;
							}

							CommandBarItem group = new CommandBarItem(tc.GroupCaption);
							if(groupTab.SelectedIndex == i){
								// meCIndex records the menu position of the selected group so the
								// drop-down can open with it expanded.
								meCIndex = cmdbarMenu.Items.Count;
							}
							for(int j=0;j<tc.TabPages.Count;j++){
								BrowserTabPage tab = tc.TabFromIndex(j);
								string text;
								if(Config.Instance.TabOption.AutoMnemonic){
									// With AutoMnemonic on, tabs get access keys in order: the
									// first nine get 1 to 9 (49 is the character code of '1'), the
									// tenth gets 0, and the next 26 get A to Z (65 is 'A'). For
									// example, j = 10 gives "&A". Tabs after the 36th have no
									// access key.
									if(j < 9){
										text = "&" + Convert.ToChar(49 + j) + " " + tab.Title;
									}else if(j == 9){
										text = "&0 " + tab.Title;
									}else if(10 <= j && j < 36){
										text = "&" + Convert.ToChar(65 + j - 10) + " " + tab.Title;
									}else{
										text = tab.Title;
									}
								}else{
									text = tab.Title;
								}
								// Labels longer than 83 characters are cut to 80 characters plus
								// "...", so a shortened label is exactly 83 characters long.
								if(null!=text && 83 < text.Length){
									text = text.Substring(0, 80) + "...";
								}
								CommandBarItem cmdbitem = new CommandBarItem(text, new System.EventHandler(mnTabListItem_Click));
								cmdbitem.Select += new System.EventHandler(this.CommandBarItem_Select);
                                // The item's Name holds the tab URL. Memo holds the group index
                                // and itemcount, the count of groups already added to the menu,
                                // for mnTabListItem_Click to use.
                                cmdbitem.Name = tab.URL;
								cmdbitem.UseMenuMaxWidth = true;
								cmdbitem.Memo = new int[]{i, itemcount};
								if(0 <= tab.ImageIndex){
									cmdbitem.Image = tc.ImageList.Images[tab.ImageIndex];
								}
								// Only the selected tab of the selected group is checked.
								if(groupTab.SelectedIndex==i && tab.Selected){
									cmdbitem.Checked = true;
								}
								group.Items.Add(cmdbitem); 
							}
							cmdbarMenu.Items.Add(group);
							itemcount++;
						}

						if(cmd=="TabListCursorPoint"){
							// With more than one group in the menu, the group level is shown with
							// the current group opened. With one group, its tabs are shown
							// directly. The cursor variant opens 10 pixels right of and below the
							// mouse pointer; the other opens at the group tab's context-menu
							// point.
							if(1 < itemcount){
								cmdbarMenu.TrackDropDownChild(
									cmdbarMenu.PointToClient(
										new System.Drawing.Point(
											Cursor.Position.X+10, Cursor.Position.Y+10)), cmdbarMenu.Items, meCIndex);
							}else if(0 < cmdbarMenu.Items.Count){
								cmdbarMenu.TrackDropDownChild(
									cmdbarMenu.PointToClient(
										new System.Drawing.Point(
											Cursor.Position.X+10, Cursor.Position.Y+10)), cmdbarMenu.Items[0].Items);
							}
						}else{
							if(1 < itemcount){
								cmdbarMenu.TrackDropDownChild(
									cmdbarMenu.PointToClient(
										groupTab.PointToScreen(
											groupTab.GetContextMenuPt(groupTab.SelectedIndex))), cmdbarMenu.Items, meCIndex);
							}else if(0 < cmdbarMenu.Items.Count){
								cmdbarMenu.TrackDropDownChild(
									cmdbarMenu.PointToClient(
										groupTab.PointToScreen(
											groupTab.GetContextMenuPt(groupTab.SelectedIndex))), cmdbarMenu.Items[0].Items);
							}
						}

						cmdbarMenu.MaxMenuWidth = -1;
						break;
					}
					case "SearchTabList":
					{
						List<TabListItem> list = new List<TabListItem>();
						for(int i=0; i<groupTab.TabPages.Count; i++){
							BrowserTabControl tc = groupTab.GetTabControl(i);
							// The same rule as the tab list leaves out groups other than the
							// selected one that hold only a blank tab.
							if(groupTab.SelectedIndex!=i
								&& 1==tc.TabPages.Count
								&& tc.TabFromIndex(0).URL=="about:blank"){
								continue;
							}

							for(int j=0;j<tc.TabPages.Count;j++){
								BrowserTabPage tab = tc.TabFromIndex(j);
							    bool bAvailable = true;

							    // When URL matching is on, tabs whose URL matches any
							    // MatchingExcludeTabSearch pattern are left out of the search
							    // list.
							    if(Config.Instance.MatchingExcludeTabSearch != null && Config.Instance.GeneralOption.UseUrlMatching){
									for(int z=0;z<Config.Instance.MatchingExcludeTabSearch.Length;z++){
										if(Common.StrMatch(Config.Instance.MatchingExcludeTabSearch[z], tab.URL)){
											bAvailable = false;
											break;
										}
									}
								}
								if(bAvailable){
									// Each entry's ID is the tab's hash code as a string.
									// TabFromID below finds the tab again through it.
									list.Add(new TabListItem(tab.Title, tab.URL, tab.GetHashCode().ToString()));
								}
							}
						}

						MigemoForm.Instance.Reset(list);
						this._DisplayChildForm = true;
						if(DialogResult.OK == MigemoForm.Instance.ShowDialog(this)){
							string id = MigemoForm.Instance.GetResult();
							if(id != null){
								for(int i=0; i<groupTab.TabPages.Count; i++){
									BrowserTabControl tc = groupTab.GetTabControl(i);
									// The groups are searched in order for the chosen ID. The
									// first match selects that tab and then its group.
									BrowserTabPage tab = tc.TabFromID(id);
									if(tab != null){
										tab.Selected = true;
										groupTab.SelectedIndex = i;
										break;
									}
								}
							}
						}
						this._DisplayChildForm = false;
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					}
					case "ChangeFilter":
					{
						// The filter moves to the next item and wraps round. With three filters,
						// index 2 goes to 0, and a selected index of -1 also becomes 0.
						int n = tbFilter.SelectedIndex;
						if(n+1 < tbFilter.Items.Count){
							n++;
						}else{
							n = 0;
						}
						tbFilter.SelectedIndex = n;
						// The filter option is kept in the item's Memo. It is applied to the
						// active tab at once only when SyncFilter is on.
						CurrentFilter.Filter = (FilterOption)tbFilter.Items[n].Memo;
						if(Config.Instance.FilterOption.SyncFilter){
							groupTab.ActiveTab.FilterUpdate(CurrentFilter.Filter);
						}
						SetStatusText("フィルタ [" + tbFilter.Items[n].Text + "] に切り替えました");
						break;
					}
					case "OperaKeyMode":
						// The setting is flipped, the key mapping is reloaded, and the menu item
						// and toolbar button, when they exist, are checked to match.
						Config.Instance.GeneralOption.UseOperaKey = !Config.Instance.GeneralOption.UseOperaKey;
						LoadOperaKey();
						if(mnOperaKeyMode!=null){
							mnOperaKeyMode.Checked = Config.Instance.GeneralOption.UseOperaKey;
						}
						if(btnOperaKeyMode != null){
							btnOperaKeyMode.Checked = Config.Instance.GeneralOption.UseOperaKey;
						}
						break;
					case "CaretMode":
						Config.Instance.GeneralOption.UseCaretMode = !Config.Instance.GeneralOption.UseCaretMode;
						if(mnCaretMode!=null){
							mnCaretMode.Checked = Config.Instance.GeneralOption.UseCaretMode;
						}
						if(btnCaretMode != null){
							btnCaretMode.Checked = Config.Instance.GeneralOption.UseCaretMode;
						}
						// Caret mode shows or hides its status panel and the page caret together
						// with the flipped setting.
						pnlCaretMode.Visible = Config.Instance.GeneralOption.UseCaretMode;
						HtmlFunctions.ShowCaret(groupTab.ActiveFrameDocument, Config.Instance.GeneralOption.UseCaretMode);
						break;
					case "Option":
						ShowOption();
						break;

					case "UrlMatchingOption"://URLマッチング
					{
						UrlMatchingForm frmMatching = UrlMatchingForm.GetInstance();
						// The URL matching window is a single instance shown without blocking.
						// When it is already visible it is only brought to the front and its tree
						// is not rebuilt.
						if(true == frmMatching.Visible){
							frmMatching.Activate();
							break;
						}
						TreeNode tn;
						// The first tree root gets one node per filter, with the filter object in
						// Tag and its URL patterns as child nodes.
						tn = frmMatching.tvFunction.Nodes[0];
						tn.Nodes.Clear();
						tn.Collapse();
						if(Config.Instance.MatchingFilter != null){
							for(int i=0;i<Config.Instance.MatchingFilter.Length;i++){
								TreeNode tn2 = new TreeNode(Config.Instance.MatchingFilter[i].Caption);
								tn2.Tag = Config.Instance.MatchingFilter[i];
								if(Config.Instance.MatchingFilter[i].Urls!=null){
									for(int j=0; j<Config.Instance.MatchingFilter[i].Urls.Length; j++){
										tn2.Nodes.Add(Config.Instance.MatchingFilter[i].Urls[j]);
									}
								}
								tn.Nodes.Add(tn2);
							}
						}
						// The stylesheet, URL replacement and external application entries are
						// pairs. Element 0 is the node text and element 1 goes into Tag.
						tn = frmMatching.tvFunction.Nodes[1];
						tn.Nodes.Clear();
						tn.Collapse();
						if(Config.Instance.MatchingStyleSheet != null){
							for(int i=0;i<Config.Instance.MatchingStyleSheet.Count;i++){
								string[] tmp = (string[])(Config.Instance.MatchingStyleSheet[i]);
								TreeNode tn2 = new TreeNode(tmp[0]);
								tn2.Tag = tmp[1];
								tn.Nodes.Add(tn2);
							}
						}
						tn = frmMatching.tvFunction.Nodes[2];
						tn.Nodes.Clear();
						tn.Collapse();
						if(Config.Instance.MatchingReplaceUrl != null){
							for(int i=0;i<Config.Instance.MatchingReplaceUrl.Count;i++){
								object[] tmp = Config.Instance.MatchingReplaceUrl[i] as object[];
								TreeNode tn2 = new TreeNode(tmp[0] as string);
								tn2.Tag = tmp[1];
								tn.Nodes.Add(tn2);
							}
						}
						tn = frmMatching.tvFunction.Nodes[3];
						tn.Nodes.Clear();
						tn.Collapse();
						if(Config.Instance.MatchingExecApp != null){
							for(int i=0;i<Config.Instance.MatchingExecApp.Count;i++){
								string[] tmp = Config.Instance.MatchingExecApp[i] as string[];
								TreeNode tn2 = new TreeNode(tmp[0]);
								tn2.Tag = tmp[1];
								tn.Nodes.Add(tn2);
							}
						}
						// The last two roots hold plain pattern strings: pages where the
						// Opera-style keys are off, and URLs left out of the tab search.
						tn = frmMatching.tvFunction.Nodes[4];
						tn.Nodes.Clear();
						tn.Collapse();
						if(Config.Instance.MatchingDisableOperakey != null){
							for(int i=0;i<Config.Instance.MatchingDisableOperakey.Length;i++){
								TreeNode tn2 = new TreeNode(Config.Instance.MatchingDisableOperakey[i]);
								tn.Nodes.Add(tn2);
							}
						}
						tn = frmMatching.tvFunction.Nodes[5];
						tn.Nodes.Clear();
						tn.Collapse();
						if(Config.Instance.MatchingExcludeTabSearch != null){
							for(int i=0;i<Config.Instance.MatchingExcludeTabSearch.Length;i++){
								TreeNode tn2 = new TreeNode(Config.Instance.MatchingExcludeTabSearch[i]);
								tn.Nodes.Add(tn2);
							}
						}

						frmMatching.chkEnableUrlMatching.Checked = Config.Instance.GeneralOption.UseUrlMatching;
						frmMatching.Initialize(groupTab.ActiveTab.URL);
						frmMatching.Owner = this;
						frmMatching.Show();
						break;
					}
					case "EditSearchEngineList"://検索エンジン
					{
						if(false == this.LoadSearchXML()){
							break;
						}
						SearchEngineListForm frmSearchEngineList = new SearchEngineListForm();
						try
						{
							// XmlDocument uses reference equality, so this is true when the search
							// and drop-target lists are separate documents. Only then is
							// droptarget.xml saved separately.
							bool syncDropTarget = !_searchDoc.Equals(_dropDoc);

							frmSearchEngineList.SetData(_searchDoc, _dropDoc);
							if(frmSearchEngineList.ShowDialog(this)==DialogResult.OK){

								frmSearchEngineList.GetData(ref _searchDoc, ref _dropDoc);
								// search.xml is saved before the caption list is rebuilt. Nodes
								// removed in the loop below are therefore still in the saved file.
								_searchDoc.Save(Config.Instance.ConfigFilePath + "\\search.xml");

								XmlNodeList engines = _searchDoc.DocumentElement.ChildNodes;
								ArrayList strList = new ArrayList();
								if(0 < engines.Count){
									// The list is walked backwards so RemoveChild does not shift
									// entries not yet visited. Insert(0) puts every entry, with or
									// without a caption, back in document order.
									for(int i=engines.Count-1; 0 <= i; i--){
										// Attributes is null for nodes that are not elements, such
										// as text or comments. Those nodes are dropped. An element
										// without a Caption attribute gets a placeholder name so
										// the list stays aligned with the entries.
										if(null == engines[i].Attributes){// 不正なタグ
											_searchDoc.DocumentElement.RemoveChild(engines[i]);
										}else{
											XmlAttribute att = engines[i].Attributes["Caption"];
											if(null == att){
												strList.Insert(0, "名称未設定");
											}else{
												strList.Insert(0, att.InnerText);
											}
										}
									}
								}
								// The same caption array goes to the web search dialog and to
								// _searchList, so the dialog's SelectedEnginesIndex matches the
								// child index used in WebSearch.
								WebSearchForm.Instance.SearchList = _searchList = (string[])strList.ToArray(typeof(string));

								if(syncDropTarget){
									_dropDoc.Save(Config.Instance.ConfigFilePath + "\\droptarget.xml");

									engines = _dropDoc.DocumentElement.ChildNodes;
									if(0 < engines.Count){
										strList = new ArrayList();
										for(int i=engines.Count-1; 0 <= i; i--){
											if(null == engines[i].Attributes){// 不正なタグ
												_dropDoc.DocumentElement.RemoveChild(engines[i]);
											}else{
												XmlAttribute att = engines[i].Attributes["Caption"];
												if(null == att){
													strList.Insert(0, "名称未設定");
												}else{
													strList.Insert(0, att.InnerText);
												}
											}
										}
										// _dropList is only rebuilt when the drop document has
										// entries. DropTarget is reset in either case.
										_dropList = (string[])strList.ToArray(typeof(string));
									}
								}
								DropTarget.Instance.ResetItems();
							}
						}
						finally
						{
							if (frmSearchEngineList != null) {
								((IDisposable)frmSearchEngineList).Dispose();
							}
						}
						break;
					}
					case "MouseHookPluginSetting":
						// When no mouse hook plugin is loaded, nothing happens. Otherwise its
						// settings dialog opens through IMouseHookModule.
						if(mouseHookPlugin==null){
							break;
						}
						(mouseHookPlugin.Plugin as IMouseHookModule).ShowSetting(this);
						break;

					case "DebugConsole":
						// An existing console is restored from minimized and activated. A new one
						// gets two handlers: one reloads the active tab, and one runs the sender's
						// text as a script in the active frame, which is refused when scripts are
						// disabled on the active tab.
						if(DebugConsoleForm.IsEnable){
							DebugConsoleForm cf1 = DebugConsoleForm.GetInstance();
							if(cf1.WindowState==FormWindowState.Minimized){
								cf1.WindowState = FormWindowState.Normal;
							}
							cf1.Activate();
						}else{
							DebugConsoleForm cf = DebugConsoleForm.GetInstance();
							cf.ReloadTab += delegate(object sd, EventArgs ea) {
								groupTab.ActiveTabControl.ReloadTab();
							};
							cf.ExecScript += delegate(object sd, EventArgs ea) {
								if(!groupTab.ActiveTab.wb.EnableScript){
									MessageBox.Show(
										"アクティブタブはスクリプトが有効になっておりません", "警告", 
										MessageBoxButtons.OK, MessageBoxIcon.Information);
									return;
								}
								HtmlFunctions.ExecScript(groupTab.ActiveFrameDocument, sd.ToString());
							};
							cf.Show();
						}
						break;
					case "EditStartup":
						if (_groupMode)
						{
							// The startup target comes from the group options in group mode, and
							// from the global option otherwise. Type 0 gives a folder and type 1
							// gives a file; type 2 sets neither, so EditStartup and AddStartup
							// then do nothing.
							if(groupTab.ActiveTabControl.GroupOption.StartupType==0 && groupTab.ActiveTabControl.GroupOption.FolderPath != null){
								folderpath = groupTab.ActiveTabControl.GroupOption.FolderPath;
							}else if(1==groupTab.ActiveTabControl.GroupOption.StartupType && groupTab.ActiveTabControl.GroupOption.FilePath != null){
								filepath = groupTab.ActiveTabControl.GroupOption.FilePath;
							}
						}else{
							if(Config.Instance.StartupOption.StartupType==0 && Config.Instance.StartupOption.FolderPath != null){
								folderpath = Config.Instance.StartupOption.FolderPath;
							}else if(1==Config.Instance.StartupOption.StartupType && Config.Instance.StartupOption.FilePath != null){
								filepath = Config.Instance.StartupOption.FilePath;
							}
						}
						if (filepath != null)
						{
							// A list file opens in the configured source editor and a folder opens
							// in Explorer. Both paths are quoted.
							Common.SafeExecute(Common.GetSourceEditor(), @"""" + filepath + @"""");
						}
						else
						{
							if (folderpath == null)
							{
								break;
							}
							Common.SafeExecute(@"explorer.exe", @"""" + folderpath + @"""");
                        }
						break;
					case "AddStartup":
						if(_groupMode){
							if(groupTab.ActiveTabControl.GroupOption.StartupType==0 && groupTab.ActiveTabControl.GroupOption.FolderPath != null){
								folderpath = groupTab.ActiveTabControl.GroupOption.FolderPath;
							}else if(1==groupTab.ActiveTabControl.GroupOption.StartupType && groupTab.ActiveTabControl.GroupOption.FilePath != null){
								filepath = groupTab.ActiveTabControl.GroupOption.FilePath;
							}
						}else{
							if(Config.Instance.StartupOption.StartupType==0 && Config.Instance.StartupOption.FolderPath != null){
								folderpath = Config.Instance.StartupOption.FolderPath;
							}else if(1==Config.Instance.StartupOption.StartupType && Config.Instance.StartupOption.FilePath != null){
								filepath = Config.Instance.StartupOption.FilePath;
							}
						}
						if (filepath != null)
						{
							// For a list file, after confirmation the active tab's URL is appended
							// as one line in Shift-JIS.
							if (DialogResult.OK != MessageBox.Show("アクティブなタブのURLをスタートアップに追加しますか？", "スタートアップの追加", 
								MessageBoxButtons.OKCancel, MessageBoxIcon.Question)){
								groupTab.ActiveTabControl.SetFocusWB();
								break;
							}

							StreamWriter sw = new StreamWriter(filepath, true, System.Text.Encoding.GetEncoding("sjis"));
							try
							{
								sw.WriteLine(groupTab.ActiveTab.URL);
								sw.Close();
							}
							finally
							{
								if (sw != null)
								{
									((IDisposable)sw).Dispose();
								}
							}
							groupTab.ActiveTabControl.SetFocusWB();
							break;
						}
						else if (folderpath != null)
						{
							// For a favorites folder, a save dialog suggests the tab title with
							// invalid characters replaced. The chosen file receives a two-line
							// Internet shortcut. Write errors are swallowed.
							dlgSave.InitialDirectory = folderpath;
							dlgSave.FileName = Common.ReplaceInvalidFileName(groupTab.ActiveTab.Title);
							dlgSave.Filter = "URLファイル (*.url)|*.url";
							dlgSave.Title = "お気に入りの追加";
							_DisplayChildForm = true;
							if(DialogResult.OK == dlgSave.ShowDialog(this))
							{
								filepath = dlgSave.FileName.Trim();
								if(!Common.IsNull(filepath))
								{
									try
									{
										StreamWriter sr = new StreamWriter(filepath, false, System.Text.Encoding.GetEncoding("sjis"));
										try
										{
											sr.WriteLine("[InternetShortcut]");
											sr.WriteLine("URL=" + groupTab.ActiveTab.URL);
											sr.Close();
										}
										finally
										{
											if (sr != null)
											{
												((IDisposable)sr).Dispose();
											}
										}
									}
									catch
									{
									}
								}
								// Favorites are reloaded after OK when AutoReload is on, even if
								// the name was blank or writing failed.
								if (Config.Instance.FavoritesOption.AutoReload)
								{
									ReloadFavorites();
								}
							}
							_DisplayChildForm = false;

						}
						break;
					case "InternetOption":
						groupTab.ActiveTabControl.InternetOptions();
						break;
					case "CheckVersion":
						// The updater is looked for in the application's startup folder and run
						// with "-c". When it is missing, an error box is shown.
						if(File.Exists(Application.StartupPath+"\\up2date.exe")){
							Common.SafeExecute(Application.StartupPath + "\\up2date.exe", "-c");
						}else{
							MessageBox.Show(this, "更新用プログラム（up2date.exe）が見つかりませんでした。", "実行できません", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
						break;
					case "Version":
					{
						AboutForm frmAbout = new AboutForm();
						try
						{
							frmAbout.ShowDialog(this);
						}
						finally
						{
							if (frmAbout != null)
							{
								((IDisposable)frmAbout).Dispose();
							}
						}
						groupTab.ActiveTabControl.SetFocusWB();
						break;
					}
					case "ScrollUp":
					case "ScrollDown":
					case "PageTop":
					case "PageBottom":
					case "ScrollLeft":
					case "ScrollRight":
					case "PageLeft":
					case "PageRight":
					{
						// All eight scroll commands pass their own name on to PageScroll, which
						// decides the direction.
						groupTab.ActiveTabControl.PageScroll(cmd);
						break;
					}
					case "StartKey":
						// StartKey flips Hit-a-Hint mode and always clears the typed hint keys.
						// Turning it on shows hint marks on the page, and turning it off removes
						// them.
						_startKey = !_startKey;
						_hahKey = "";
						if(_startKey){
							SetToolText("Hit-a-Hint:");
							HtmlFunctions.ShowHints(groupTab.ActiveFrameDocument);
						}else{
							SetToolText("");
							HtmlFunctions.RemoveHints(groupTab.ActiveFrameDocument, false);
						}
						break;
					case "MagicKey":
						// MagicKey is accepted but does nothing here, so it does not reach the
						// default warning.
						break;
					case "ShowScriptsMenu":
						// These commands reuse the mouse and button handlers, passing null
						// arguments.
						pnlExecScripts_MouseDown(null, null);
						break;
					case "ToggleUserScripts":
						pnlExecScripts_DoubleClick(null, null);
						break;
					case "ShowAddressBarMenu":
						OnGoButtonRightClicked(tbAddress, null);
						break;
					default:
						// Any name not handled above shows a warning that includes the command
						// name.
						MessageBox.Show(this, 
							"こんな命令用意してませんよ？\r\n" + cmd,"警告", 
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						break;
				}
			}
		}

		#endregion // メソッド
	}
}
