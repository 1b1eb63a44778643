/*
 * Runs the main window's filter toolbar, the per-tab download and popup switches, Migemo
 * incremental search, DDE window queries and tab merging, and loads user scripts and XML settings.
 * Each filter button in tbFilter holds its FilterOption in Memo, and every filter menu action ends
 * by writing that list back to filter.xml. Many handlers act on the tab or button at
 * m_ContextIndex, so a context menu must set it before they run. LoadMigemo and LoadSearchXML load
 * once and cache their result, while LoadScripts and LoadURLMatchingXML rebuild Config.Instance
 * collections from files.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Security;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using Microsoft.Win32;
using callaLio;

namespace fub {
	public partial class MainForm : System.Windows.Forms.Form {

		/// <summary>
		/// Chooses the action by the clicked menu item's text, and m_ContextIndex names the filter
		/// button that was right-clicked. A case that exits early with break still falls through to
		/// the save after the switch. So a cancelled delete or a move at the edge still rewrites
		/// filter.xml.
		/// </summary>
		private void filterMenu_Click(object sender, System.EventArgs e) {
			if(typeof(MenuItem).IsInstanceOfType(sender)) {
				MenuItem item = (MenuItem)sender;
				switch(item.Text) {
					case "アクティブタブに適用(&U)":
						{
							// Applies the right-clicked filter to the active tab only; the toolbar
							// selection and CurrentFilter are left as they are.
							FilterOption filter = (FilterOption)tbFilter.Items[m_ContextIndex].Memo;
							groupTab.ActiveTab.FilterUpdate(filter);
							groupTab.ActiveTabControl.ReloadTab();
						}
						break;
					case "新規作成(&N)":
						{
							// The defaults below are shown in the dialog. The button is added only
							// if the user confirms with OK.
							FilterOption filter = new FilterOption();
							filter.Urls = null;
							filter.Caption = "untitled";
							filter.RequestOpen = false;
							filter.MetaRefresh = true;
							filter.UseTarget = true;
							filter.AlwaysLock = false;
							filter.DeterPopup = 0;
							// A new filter starts with the image, video and sound bits that the
							// tab context menu toggles all set; cmnAllCheck uses the same value.
							filter.Download = (uint)(tagDOWNLOADF.DLCTL_DLIMAGES | tagDOWNLOADF.DLCTL_VIDEOS | tagDOWNLOADF.DLCTL_BGSOUNDS);
							filter.UserAgent = "";
							// FilterOptionForm is a shared instance, so its FilterOption must be
							// set before every ShowDialog and read back right after it.
							FilterOptionForm.Instance.FilterOption = filter;
							if(DialogResult.OK == FilterOptionForm.Instance.ShowDialog(this)) {
								filter = FilterOptionForm.Instance.FilterOption;
								CommandBarItem c = new CommandBarItem(
									filter.Caption
									, new EventHandler(Filter_Click)
									, new MouseEventHandler(Filter_WheelClick)
									, new MouseEventHandler(Filter_RightClick)
									);
								c.Memo = filter;
								tbFilter.Items.Add(c);
							}
							groupTab.ActiveTabControl.SetFocusWB();
						}
						break;
					case "カスタマイズ(&C)...":
						{
							CommandBarItem c = tbFilter.Items[m_ContextIndex];
							FilterOption filter = (FilterOption)c.Memo;
							FilterOptionForm.Instance.FilterOption = filter;
							if(DialogResult.OK == FilterOptionForm.Instance.ShowDialog(this)) {
								c.Memo = FilterOptionForm.Instance.FilterOption;
								// If the edited filter is the selected one, CurrentFilter is
								// updated too, so the change takes effect without reselecting it.
								if(m_ContextIndex == tbFilter.SelectedIndex) {
									CurrentFilter.Filter = FilterOptionForm.Instance.FilterOption;
								}
								// RequestOpen may be on for at most one filter. Turning it on here
								// clears it on every other button, which keeps the rule.
								if(FilterOptionForm.Instance.FilterOption.RequestOpen) {
									for(int i=0; i<tbFilter.Items.Count; i++) {
										if(m_ContextIndex != i) {
											filter = (FilterOption)tbFilter.Items[i].Memo;
											if(filter.RequestOpen) {
												filter.RequestOpen = false;
											}
											tbFilter.Items[i].Memo = filter;
										}
									}
								}
								// The toolbar is laid out again only when the caption changed,
								// because UpdateItems is only needed when the button text differs.
								bool changed = false;
								if(c.Text != FilterOptionForm.Instance.FilterOption.Caption) {
									changed = true;
								}
								c.Text = FilterOptionForm.Instance.FilterOption.Caption;
								if(changed) {
									tbFilter.UpdateItems();
								}
							}
							groupTab.ActiveTabControl.SetFocusWB();
						}
						break;
					case "左へ(&L)":
						{
							// Moving left swaps the button with its neighbour by removing it and
							// inserting it one slot earlier. It does nothing at index 0, and
							// moving right does nothing at the last index.
							if(0 == m_ContextIndex) break;
							CommandBarItem c = tbFilter.Items[m_ContextIndex];
							tbFilter.Items.RemoveAt(m_ContextIndex);
							tbFilter.Items.Insert(m_ContextIndex-1, c);
						}
						break;
					case "右へ(&R)":
						{
							if(tbFilter.Items.Count -1 <= m_ContextIndex) break;
							CommandBarItem c = tbFilter.Items[m_ContextIndex];
							tbFilter.Items.RemoveAt(m_ContextIndex);
							tbFilter.Items.Insert(m_ContextIndex+1, c);
						}
						break;
					case "削除(&D)":
						{
							CommandBarItem c = tbFilter.Items[m_ContextIndex];
							if(DialogResult.Yes != MessageBox.Show(
								"「" + c.Text + "」を削除します。\r\nよろしいですか？"
								,"フィルタの削除"
								,MessageBoxButtons.YesNo, MessageBoxIcon.Question
								)) {
								break;
							}
							// Deleting the checked (selected) filter first selects another one,
							// using indices from before the removal. Deleting button 0 selects
							// button 1, which becomes index 0 after RemoveAt; deleting any other
							// button selects button 0. The delete item is disabled below two
							// buttons, so such a neighbour exists.
							if(c.Checked) {
								if(0 == m_ContextIndex) {
									tbFilter.SelectedIndex = 1;
								} else {
									tbFilter.SelectedIndex = 0;
								}
								CurrentFilter.Filter = (FilterOption)tbFilter.SelectedItem.Memo;
							}
							tbFilter.Items.RemoveAt(m_ContextIndex);
						}
						break;
				}
				// Saves all filters in current button order, so moves, edits and deletions all
				// persist.
				CFilterOption options = new CFilterOption(Config.Instance.ConfigFilePath + @"\filter.xml");
				FilterOption[] filters = new FilterOption[tbFilter.Items.Count];
				for(int i=0; i<filters.Length; i++) {
					filters[i] = (FilterOption)tbFilter.Items[i].Memo;
				}
				options.SaveFilterOption(filters);
			}
		}
		private void CloseURL_Click(object sender, EventArgs e) {
			if(typeof(CommandBarItem).IsInstanceOfType(sender)) {
				CommandBarItem item = (CommandBarItem)sender;
				// The item's Name is the closed page's URL. Memo may hold a pair {back titles,
				// back URLs} that restores that tab's back history.
				object[] param = item.Memo as object[];
				BrowserTabPage tab = groupTab.ActiveTabControl.InsertTab(item.Name, false, Config.Instance.TabOption.ActiveFavorites);
				if(2 == param.Length) {
					tab.BackTitleList = param[0] as string[];
					tab.BackUrlList = param[1] as string[];
				}
			}
		}
		private void CloseURL_Select(object sender, EventArgs e) {
			if(typeof(CommandBarItem).IsInstanceOfType(sender)) {
				CommandBarItem item = (CommandBarItem)sender;
				// Shows the closed tab's URL in the status bar by passing it through the same
				// handler the browser's status-text event uses.
				OnStatusTextChange(sender, (new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent(item.Name)));
			}
		}
		private void cmnGroupClose_Click(object sender, System.EventArgs e) {
			groupTab.CloseGroup(m_ContextIndex);
		}
		private void cmnGroupOpen_Click(object sender, System.EventArgs e) {
			// The last argument is true only when GroupTabInsertPosition is 0, which picks where
			// the new blank group is inserted.
			groupTab.OpenBlankGroup("untitled", Config.Instance.TabOption.ActiveNewTab, Config.Instance.GroupTabOption.GroupTabInsertPosition==0);
		}
		private void cmnGroupCustomize_Click(object sender, System.EventArgs e) {
			BrowserTabControl tc = groupTab.GetTabControl(m_ContextIndex);
			OnCustomize(tc, EventArgs.Empty);
		}
		/// <summary>
		/// Loading is tried only once: _migemoLoaded is set before the attempt, so a missing
		/// dictionary or a failed load is not retried. Later calls just report whether
		/// Config.Instance.migemo exists. It returns true when Migemo is present or was loaded now.
		/// </summary>
		private bool LoadMigemo() {
			if(_migemoLoaded) {
				return null != Config.Instance.migemo;
			}
			_migemoLoaded = true;
			if(null == Config.Instance.migemo) {
				string dictpath;
				// An empty MigemoDictPath setting falls back to dict\migemo-dict under the
				// application folder. A missing file makes the method return false quietly.
				if(Common.IsNull(Config.Instance.MigemoDictPath)) {
					dictpath = Application.StartupPath + @"\dict\migemo-dict";
				} else {
					dictpath = Config.Instance.MigemoDictPath;
				}
				if(!File.Exists(dictpath)) {
					return false;
				}
				SetToolText("Migemo loading...");
				int keyboard = 2; // default
				// Reads OverrideKeyboardSubtype, defaulting to 2 when the key or the value is
				// missing. _isEnglishKey is true for any other subtype.
				RegistryKey kbd = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\i8042prt\\Parameters");
				if(null != kbd) {
					keyboard = (int)kbd.GetValue("OverrideKeyboardSubtype", 2);
					kbd.Close();
				}
				_isEnglishKey = (2 != keyboard);
				try {
					if(!Common.IsNull(Config.Instance.MigemoDictPath)) {
						// migemo-dictは相対パスOKっぽい
		            	Config.Instance.migemo = new Migemo(Config.Instance.MigemoDictPath);
					} else {
						Config.Instance.migemo = new Migemo(Application.StartupPath + @"\dict\migemo-dict");
					}
				} catch(Exception e) {
					// On a load error the status text is cleared, the message is shown, and
					// Config.Instance.migemo stays null.
					SetToolText("");
					MessageBox.Show(this, e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return false;
				}
			}
			return true;
		}
		private void IncrementalSearch() {
			// Each call toggles incremental search. Turning it on first asks groupTab to prepare
			// the document with an empty keyword, and both directions reset _searchKeyword.
			LoadMigemo();
			if(_IsearchMode) {
				SetToolText("");
			} else {
				SetToolText("Document loading...");
				groupTab.IncrementalSearch("");
				SetToolText("I-search: ");
			}
			_searchKeyword = "";
			_IsearchMode = !_IsearchMode;
		}
		/// <summary>
		/// Works like IncrementalSearch but for link search, without the document preparation step.
		/// </summary>
		private void IncrementalLinkSearch() {
			LoadMigemo();
			if(_LsearchMode) {
				SetToolText("");
			} else {
				SetToolText("L-search: ");
			}
			_searchKeyword = "";
			_LsearchMode = !_LsearchMode;
		}
		private void tbFilter_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			if(MouseButtons.Right == e.Button) {
				// The shared context menu is rebuilt on each right-click. New is disabled once
				// there are more than five buttons, so at most six can be made here. Delete is
				// disabled below two buttons, so one filter always remains.
				cmnMain.MenuItems.Clear();
				MenuItem item = cmnMain.MenuItems.Add("新規作成(&N)", new EventHandler(filterMenu_Click));
				if(5 < tbFilter.Items.Count) {
					item.Enabled = false;
				}
				cmnMain.MenuItems.Add("カスタマイズ(&C)...", new EventHandler(filterMenu_Click));
				cmnMain.MenuItems.Add("-");
				item = cmnMain.MenuItems.Add("削除(&D)", new EventHandler(filterMenu_Click));
				if(tbFilter.Items.Count < 2) {
					item.Enabled = false;
				}
				cmnMain.Show(tbFilter, new Point(e.X, e.Y));
			}
		}
		private void mnRestore_Click(object sender, System.EventArgs e) {
			// Restoring from minimized uses the state saved in Config.Instance.BeforeMinimized. It
			// then resyncs the caption and address bar with the active tab, because they may not
			// have been kept current while hidden.
			if(FormWindowState.Minimized == this.WindowState) {
				this.Visible = true;
				this.WindowState = Config.Instance.BeforeMinimized;
				if(null == groupTab.ActiveTabControl) return;
				groupTab.ActiveTabControl.SetFocusWB();
				if(null != groupTab.ActiveTab) {
					this.Text = groupTab.ActiveTab.Title + Caption;
					tbAddress.URL = groupTab.ActiveTab.URL;
				}
			} else {
				// to support virtual desktop software, SetForeground when handles are different
				IntPtr llResult = Win32API.GetForegroundWindow();
				if(llResult != this.Handle)
					Win32API.SetForegroundWindow(this.Handle);
			}
		}
		private void mnExit_Click(object sender, System.EventArgs e) {
			// _Closing is set before Close so the closing logic can tell a real exit from a plain
			// window close.
			_Closing = true;
			this.Close();
		}
		private void niTray_Click(object sender, System.EventArgs e) {
			mnRestore.PerformClick();
		}
		private void mnTabListItem_Click(object sender, EventArgs e) {
			// Memo is {group index, submenu index}, and a negative submenu index means the item
			// sits at the top level of cmdbarMenu. The tab index is taken from the item's position
			// in its menu, so the menu must list tabs in tab order.
			CommandBarItem mn = sender as CommandBarItem;
			int[] ix = mn.Memo as int[];
			groupTab.SelectedIndex = ix[0];
			if(0 <= ix[1]) {
				groupTab.ActiveTabControl.SelectedIndex = cmdbarMenu.Items[ix[1]].Items.IndexOf(mn);
			} else {
				groupTab.ActiveTabControl.SelectedIndex = cmdbarMenu.Items.IndexOf(mn);
			}
		}
		private void cmnPopupStatus_Click(object sender, System.EventArgs e) {
			MenuItem mn = sender as MenuItem;
            BrowserTabPage tab = groupTab.ActiveTabControl.TabFromIndex(m_ContextIndex);
			// The clicked item's position in its menu is passed as the popup index, so the menu
			// order must match the tab's popup list.
			tab.RestorePopup(mn.Index);
		}
		private void CommandBarItem_Select(object sender, EventArgs e) {
			if(typeof(CommandBarItem).IsInstanceOfType(sender)) {
				CommandBarItem item = (CommandBarItem)sender;
				SetStatusText(item.Name);
			}
		}
		/// <summary>
		/// Changes download-control bits on the tab at m_ContextIndex and reloads it so the browser
		/// applies them. bPlus sets the bits and otherwise they are cleared.
		/// </summary>
		private void ChangeFilter(uint DownloadControl, bool bPlus) {
			BrowserTabPage tp = groupTab.ActiveTabControl.TabFromIndex(m_ContextIndex);
			if(bPlus) {
				tp.wb.DownloadControl |= DownloadControl;
			} else {
				// The bits are cleared only when at least one is set; masking clears a two-bit mask
				// such as 1536 (512 + 1024) cleanly when only one of its bits is set.
				if((tp.wb.DownloadControl & DownloadControl) != 0) {
					tp.wb.DownloadControl &= ~DownloadControl;
				}
			}
			groupTab.ActiveTabControl.ReloadTab(tp);
		}
		private void cmnImage_Click(object sender, System.EventArgs e) {
			// Image, video and sound are positive flags, so the inverse of the item's Checked
			// state at click time is passed. A checked item clears its bit and an unchecked one
			// sets it.
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_DLIMAGES, !cmnImage.Checked);
		}
		private void cmnVideo_Click(object sender, System.EventArgs e) {
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_VIDEOS, !cmnVideo.Checked);
		}
		private void cmnSound_Click(object sender, System.EventArgs e) {
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_BGSOUNDS, !cmnSound.Checked);
		}
		private void cmnScript_Click(object sender, System.EventArgs e) {
			// The NO_ flags block features, so Checked is passed without negation. Clicking a
			// checked item sets the blocking bit.
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_NO_SCRIPTS, cmnScript.Checked);
		}
		private void cmnActiveX_Click(object sender, System.EventArgs e) {
			ChangeFilter((uint)(tagDOWNLOADF.DLCTL_NO_RUNACTIVEXCTLS | tagDOWNLOADF.DLCTL_NO_DLACTIVEXCTLS), cmnActiveX.Checked);
		}
		private void cmnJava_Click(object sender, System.EventArgs e) {
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_NO_JAVA, cmnJava.Checked);
		}
		private void cmnMetaRefresh_Click(object sender, System.EventArgs e) {
			ChangeFilter((uint)tagDOWNLOADF.DLCTL_NO_CLIENTPULL, cmnMetaRefresh.Checked);
		}
		private void cmnPopup_Click(object sender, System.EventArgs e) {
			BrowserTabPage tp = groupTab.ActiveTabControl.TabFromIndex(m_ContextIndex);
			// Popups already held by the tab are discarded before the deterrence level changes.
			tp.DisposePopup();
			if(cmnPopup.Checked) {
				tp.DeterPopup = 2;
			} else {
				// Turning popup deterrence off also removes the script bit.
				if((tp.wb.DownloadControl & (uint)tagDOWNLOADF.DLCTL_NO_SCRIPTS) != 0) {
					tp.wb.DownloadControl -= (uint)tagDOWNLOADF.DLCTL_NO_SCRIPTS;
				}
				tp.DeterPopup = 0;
			}
			groupTab.ActiveTabControl.ReloadTab(tp);
		}
		private void cmnAllCheck_Click(object sender, System.EventArgs e) {
			BrowserTabPage tp = groupTab.ActiveTabControl.TabFromIndex(m_ContextIndex);
			tp.DisposePopup();
			// Resets the tab to the same download bits a new filter gets and turns popup
			// deterrence off, dropping every blocking bit.
			tp.wb.DownloadControl = (uint)(tagDOWNLOADF.DLCTL_DLIMAGES | tagDOWNLOADF.DLCTL_VIDEOS | tagDOWNLOADF.DLCTL_BGSOUNDS);
			tp.DeterPopup = 0;
			groupTab.ActiveTabControl.ReloadTab(tp);
		}
		private void Application_Idle(object sender, System.EventArgs e) {
			// Runs once on the first idle moment and then unsubscribes, so Migemo loading waits
			// until the window is up.
			LoadMigemo();
			SetToolText("");
			Application.Idle -= new System.EventHandler(Application_Idle);
		}
		/// <summary>
		/// Reports the window handle of every tab in every group, as ints, for the DDE window list.
		/// Tabs whose URL starts with "about:" are left out.
		/// </summary>
		private void ddeListener_WWW_ListWindows(out int[] windowlist) {
			windowlist = null;
			ArrayList ids = new ArrayList();
			for(int i=0; i<groupTab.TabPages.Count; i++) {
				BrowserTabControl tc = groupTab.GetTabControl(i);
				for(int j=0; j<tc.TabPages.Count; j++) {
					BrowserTabPage tp = tc.TabFromIndex(j);
					if(tp.URL.StartsWith("about:"))
						continue;
					ids.Add((int)tp.Handle);
				}
			}
			windowlist = (int[])(ids.ToArray(typeof(int)));
		}
		/// <summary>
		/// An id of -1 means the active tab. Any other id is matched against tab handles, and an id
		/// with no match leaves title and url null.
		/// </summary>
		private void ddeListener_WWW_GetWindowInfo(out string title, out string url, int id) {
			if(-1 == id) {
				title = groupTab.ActiveTab.Title;
				url = groupTab.ActiveTab.URL;
				return;
			}
			title = null; url = null;
			for(int i=0; i<groupTab.TabPages.Count; i++) {
				BrowserTabControl tc = groupTab.GetTabControl(i);
				for(int j=0; j<tc.TabPages.Count; j++) {
					if(id == (int)tc.TabPages[j].Handle) {
						BrowserTabPage tp = tc.TabFromIndex(j);
						title = tp.Title;
						url = tp.URL;
						return;
					}
				}
			}
		}
		private void cmnMergeX_Click(object sender, EventArgs e) {
			MergeTab("cols");
		}
		private void cmnMergeY_Click(object sender, EventArgs e) {
			MergeTab("rows");
		}
		/// <summary>
		/// Builds a frameset page with the active tab and the context tab side by side ("cols") or
		/// stacked ("rows") at 50% each. The page is written in Shift-JIS to a temp file and the
		/// active tab navigates to it. The context tab is closed afterwards, and any error is
		/// swallowed so nothing changes visibly.
		/// </summary>
		private void MergeTab(string frameset) {
			BrowserTabPage tp = groupTab.ActiveTabControl.TabFromIndex(m_ContextIndex);
			if(null != tp) {
				try {
					string fn = Common.CreateTempFile("mrg");
					using(StreamWriter sw = new StreamWriter(fn, false, Encoding.GetEncoding("sjis"))) {
						sw.WriteLine(
							"<html><head><title>" + System.Net.WebUtility.HtmlEncode(groupTab.ActiveTab.Title) + " + " + System.Net.WebUtility.HtmlEncode(tp.Title) + "</title></head>" +
							"<frameset " + frameset+ "='50%,50%'>" +
							"<frame src='" + System.Net.WebUtility.HtmlEncode(groupTab.ActiveTab.URL) + "' scrolling='auto'>" +
							"<frame src='" + System.Net.WebUtility.HtmlEncode(tp.URL) + "' scrolling='auto'>" +
							"</frameset></html>"
							);
						sw.Close();
					}
					groupTab.ActiveTab.Navigate(fn);
					groupTab.CloseTab(tp);
				} catch {
				}
			}
		}
		private void LoadScripts() {
			Config.Instance.UserScripts.Clear();
			if(Directory.Exists(scriptFolder)) {
				string[] scripts = Directory.GetFiles(scriptFolder, "*.user.js");
				if(null != scripts) {
					Regex pattHeader = new Regex(@"//[ \t]*==UserScript==", RegexOptions.Compiled|RegexOptions.IgnoreCase);
					Regex pattFooter = new Regex(@"//[ \t]*==/UserScript==", RegexOptions.Compiled|RegexOptions.IgnoreCase);
					Regex pattName = new Regex(@"//[ \t]*@name[ \t]*(.*)", RegexOptions.Compiled|RegexOptions.IgnoreCase|RegexOptions.Multiline);
					Regex pattInclude = new Regex(@"//[ \t]*@include[ \t]*(.*)", RegexOptions.Compiled|RegexOptions.IgnoreCase|RegexOptions.Multiline);
					Regex pattExclude = new Regex(@"//[ \t]*@exclude[ \t]*(.*)", RegexOptions.Compiled|RegexOptions.IgnoreCase|RegexOptions.Multiline);
					string s;
					for(int i=0; i<scripts.Length; i++) {
						try {
							string all = "";
							string header = "";
							// ファイル読み込み
							using(StreamReader sr = new StreamReader(scripts[i])) {
								bool isHeader = false;
								// The header keeps lines from the ==UserScript== line up to the
								// line before ==/UserScript==. The opening line is included
								// because the flag is set before appending, and the closing line
								// is left out because the flag is cleared first.
								while(null != (s = sr.ReadLine())) {
									// UserScriptメタ情報の先頭を見つける
									if(pattHeader.IsMatch(s)) {
										isHeader = true;
									}
									// UserScriptメタ情報のお尻の匂いを嗅ぎつける
									if(pattFooter.IsMatch(s)) {
										if(isHeader) {
											isHeader = false;
										}
									}
									if(isHeader) {
										header += s + '\n';
									}
									// 全文をキープしておく
									all += s + "\r\n";
								}
								sr.Close();
							}
							// UserScript以外ならばスルー
							if("" == header) {
								continue;
							}
							// UserScript
							CUserScripts c = new CUserScripts();
							c.FileName = Path.GetFileName(scripts[i]);
							c.Script = ReplaceUserScript(all, c.FileName);
							Match m = pattName.Match(header);
							if(m.Success) {
								s = m.Groups[1].ToString().Trim();
								if("" != s) {
									c.Name = s;
								}
							}
							if(Common.IsNull(c.Name)) {
								c.Name = c.FileName;
							}
							m = pattInclude.Match(header);
							string option = null;
							for(; m.Success; m = m.NextMatch()) {
								s = m.Groups[1].ToString().Trim();
								if("" != s) {
									if("*" == s) {
										break;
									}
									if(null != option) {
										option += "|";
									}
									if(s.StartsWith("(") && s.EndsWith(")")) {
										option += s.Substring(1,s.Length-2);
									} else {
										option += Common.Wildcard2Regex(s);
									}
								}
							}
							if(null != option) {
								try {
									c.Include = new Regex(option, RegexOptions.Compiled);
								} catch(Exception e) {
									MessageBox.Show(
										this
										, "ユーザースクリプト [" + c.Name + "] の@include指定に誤りがあります。\r\n\r\n" + e.Message
										, "正規表現エラー"
										, MessageBoxButtons.OK
										, MessageBoxIcon.Warning
									);
								}
							}
							option = null;
							// Exclude values are joined the same way. An empty value is not
							// skipped and "*" gets no special handling.
							m = pattExclude.Match(header);
							for(; m.Success; m = m.NextMatch()) {
								s = m.Groups[1].ToString().Trim();
								if(null != option) {
									option += "|";
								}
								if(s.StartsWith("(") && s.EndsWith(")")) {
									option += s.Substring(1,s.Length-2);
								} else {
									option += Common.Wildcard2Regex(s);
								}
							}
							if(null != option) {
								try {
									c.Exclude = new Regex(option, RegexOptions.Compiled);
								} catch(Exception e) {
									MessageBox.Show(
										this
										, "ユーザースクリプト [" + c.Name + "] の@exclude指定に誤りがあります。\r\n\r\n" + e.Message
										, "正規表現エラー"
										, MessageBoxButtons.OK
										, MessageBoxIcon.Warning
									);
								}
							}
							Config.Instance.UserScripts.Add(c);
						} catch {
						}
					}
				}
			}
			// The script panel is shown only when at least one script loaded, and its image
			// reflects whether user scripts are disabled.
			pnlExecScripts.Visible = 0 < Config.Instance.UserScripts.Count;
			if(Config.Instance.GeneralOption.DisableUserScript) {
				pnlExecScripts.Image = Properties.Resources.US_D;
			} else {
				pnlExecScripts.Image = Properties.Resources.US_NH;
			}
			Config.Instance.LoadScriptEnv();
		}
		/// <summary>
		/// Rewrites the script line by line with regexes so it can run on the old browser event
		/// model. "window" becomes gm_window first. Then `el.addEventListener('click', f, false)`
		/// becomes `el.attachEvent('on'+'click', f, false)`, and bare "event" becomes
		/// gm_window._event. The result is inserted into the GreaseMonkey compatibility template,
		/// with the file name quoted in __FILE__.
		/// </summary>
		private string ReplaceUserScript(string scriptSource, string fileName) {
			string s = scriptSource;
			// window.を大体gm_window.に置換え
			s = Regex.Replace(s, @"\bwindow\b", @"gm_window");
			// addEventListener を attachEvent に書き換える
			s = Regex.Replace(s, @"\b(?<1>.*)addEventListener\s*\((?<2>.*)\b", @"${1}attachEvent('on'+${2}");
			s = Regex.Replace(s, @"\b(?<1>.*)removeEventListener\s*\((?<2>.*)\b", @"${1}detachEvent('on'+${2}");
			// event を gm_window._event に書き換える
			s = Regex.Replace(s, @"\bevent\b", @"gm_window._event");
			// 対象ファイルを書換える
			string t = Properties.Resources.compatible_GreaseMonkey.Replace("__FILE__", @"'" + fileName + "'");
			return t.Replace("__USERSCRIPT__", s);
		}
		/// <summary>
		/// Loads search.xml once into _searchDoc, copying search.default first if it is missing. A
		/// parse failure resets _searchDoc to null, so the next call tries again. The drop-target
		/// list comes from droptarget.xml when present, and otherwise it shares the search document
		/// and list.
		/// </summary>
		private bool LoadSearchXML() {
			if(null == _searchDoc) {
				// ない場合、とりあえずデフォルトをLoad
				if(!File.Exists(Config.Instance.ConfigFilePath + @"\search.xml")) {
					File.Copy(Application.StartupPath + @"\search.default", Config.Instance.ConfigFilePath + @"\search.xml");
				}
				_searchDoc = new XmlDocument();
				try {
					_searchDoc.Load(Config.Instance.ConfigFilePath + @"\search.xml");
				} catch(Exception e) {
					MessageBox.Show(this, "Web検索定義ファイルの読み込みに失敗しました\r\nXMLが間違っているか、仕様変更なのでご確認ください\r\n\r\n" + e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					_searchDoc = null;
					return false;
				}
				XmlNodeList list = _searchDoc.DocumentElement.ChildNodes;
				ArrayList array;
				if(0 < list.Count) {
					array = new ArrayList();
					// Children are visited from last to first so RemoveChild does not shift
					// unvisited indices. Non-element nodes such as whitespace are removed because
					// they have no attribute collection. Captions are inserted at the front, so
					// list index i matches the i-th remaining child; a node with no Caption gets a
					// placeholder.
					for(int i=list.Count-1; 0<= i; i--) {
						if(null == list[i].Attributes) {
							_searchDoc.DocumentElement.RemoveChild(list[i]);
							continue;
						}
						XmlAttribute attr = list[i].Attributes["Caption"];
						if(null == attr) {
							array.Insert(0, "名称未設定");
						} else {
							array.Insert(0, attr.InnerText);
						}
					}
					WebSearchForm.Instance.SearchList = _searchList = (string[])(array.ToArray(typeof(string)));
					if(null != mnWebSearch) {
						WebSearchForm.Instance.OpenKey = mnWebSearch.Shortcut;
					}
				}
				if(File.Exists(Config.Instance.ConfigFilePath + @"\droptarget.xml")) {
					_dropDoc = new XmlDocument();
					try {
						_dropDoc.Load(Config.Instance.ConfigFilePath + @"\droptarget.xml");
					} catch(Exception e) {
						MessageBox.Show(this, "ドロップターゲット定義ファイルの読み込みに失敗しました\r\nXMLが間違っているか、仕様変更なのでご確認ください\r\n\r\n" + e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						_dropDoc = null;
						// Once _searchDoc is set, a failed droptarget.xml load is not retried:
						// later calls return true at once and leave _dropDoc null.
						return false;
					}
					list = _dropDoc.DocumentElement.ChildNodes;
					if(0 < list.Count) {
						array = new ArrayList();
						for(int i=list.Count-1; 0<= i; i--) {
							if(null == list[i].Attributes) {
								_dropDoc.DocumentElement.RemoveChild(list[i]);
								continue;
							}
							XmlAttribute attr = list[i].Attributes["Caption"];
							if(null == attr) {
								array.Insert(0, "名称未設定");
							} else {
								array.Insert(0, attr.InnerText);
							}
						}
						_dropList = (string[])(array.ToArray(typeof(string)));
					}
				} else {
					_dropDoc = _searchDoc;
					_dropList = _searchList;
				}
			}
			return true;
		}
		/// <summary>
		/// Each matching file is optional and replaces only its own Config.Instance setting when
		/// present. XML errors are swallowed, and a list created before the error keeps the entries
		/// added so far.
		/// </summary>
		private void LoadURLMatchingXML() {
			XmlDocument doc;
			string fn = Config.Instance.ConfigFilePath + @"\MatchingFilter.xml";
			if(File.Exists(fn)) {
				CFilterOption fo = new CFilterOption(fn);
				Config.Instance.MatchingFilter = fo.LoadFilterOption();
			}
			fn = Config.Instance.ConfigFilePath + @"\MatchingUserStyleSheet.xml";
			if(File.Exists(fn)) {
				doc = new XmlDocument();
				try {
					doc.Load(fn);
					XmlNodeList list = doc.DocumentElement.ChildNodes;
					if(0 < list.Count) {
						Config.Instance.MatchingStyleSheet = new List<string[]>();
						foreach(XmlElement elem in list) {
							String path = null;
							XmlAttribute attr = elem.Attributes["Path"];
							if(null != attr)
								path = attr.InnerText;
							// Each style sheet entry is {element text, Path attribute or null}.
							Config.Instance.MatchingStyleSheet.Add( new string[]{elem.InnerText, path});
						}
					}
				} catch {
				}
			}
			fn = Config.Instance.ConfigFilePath + @"\MatchingReplaceUrl.xml";
			if(File.Exists(fn)) {
				doc = new XmlDocument();
				try {
					doc.Load(fn);
					XmlNodeList list = doc.DocumentElement.ChildNodes;
					if(0 < list.Count) {
						Config.Instance.MatchingReplaceUrl = new ArrayList();
						foreach(XmlElement elem in list) {
							// Only elements with exactly two child nodes are kept, as {first child
							// text, second child text}; others are skipped.
							if(2 == elem.ChildNodes.Count) {
								Config.Instance.MatchingReplaceUrl.Add(new Object[]{elem.ChildNodes[0].InnerText, elem.ChildNodes[1].InnerText});
							}
						}
					}
				} catch {
				}
			}
			fn = Config.Instance.ConfigFilePath + @"\MatchingExecApplication.xml";
			if(File.Exists(fn)) {
				doc = new XmlDocument();
				try {
					doc.Load(fn);
					XmlNodeList list = doc.DocumentElement.ChildNodes;
					if(0 < list.Count) {
						Config.Instance.MatchingExecApp = new ArrayList();
						foreach(XmlElement elem in list) {
							String cmdline = null;
							XmlAttribute attr = elem.Attributes["Commandline"];
							if(null != attr)
								cmdline = attr.InnerText;
							// Each entry is {element text, Commandline attribute or null}.
							Config.Instance.MatchingExecApp.Add(new String[]{elem.InnerText, cmdline});
						}
					}
				} catch {
				}
			}
			fn = Config.Instance.ConfigFilePath + @"\MatchingDisableOperakey.lst";
			if(File.Exists(fn)) {
				List<string> array = new List<string>();
				using(StreamReader sr = new StreamReader(fn)) {
					// Each line of the .lst file becomes one entry, and blank lines are kept as
					// empty strings.
					while(sr.Peek() >= 0) {
						array.Add(sr.ReadLine());
					}
					sr.Close();
				}
				Config.Instance.MatchingDisableOperakey = array.ToArray();
			}
			fn = Config.Instance.ConfigFilePath + @"\MatchingExcludeTabSearch.lst";
			if(File.Exists(fn)) {
				List<string> array = new List<string>();
				using(StreamReader sr = new StreamReader(fn)) {
					while(sr.Peek() >= 0) {
						array.Add(sr.ReadLine());
					}
					sr.Close();
				}
				Config.Instance.MatchingExcludeTabSearch = array.ToArray();
			}
		}
	}
}
