/*
 * Handles events from the browser tabs, address bar, tab strips and command bars of the main
 * window, turning them into navigation, menus, dialogs and file writes. Adding a search provider
 * appends an Engine element to search.xml and/or droptarget.xml and grows the matching in-memory
 * caption lists, which LoadSearchXML is expected to have filled. The address-bar Enter variants
 * choose between navigating the active tab and inserting a new one, and can wrap the typed text in
 * configured prefix and suffix strings. Right-click handlers rebuild their menus on each call and
 * record the clicked index in m_ContextIndex for the menu click handlers. Closing a tab feeds a
 * closed-URL list of at most 30 entries.
 */
namespace fub
{
	using System;
	using System.ComponentModel;
	using System.Data.SQLite;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Resources;
	using System.Text;
	using System.Web;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.XPath;
	using callaLio;

	public partial class MainForm : System.Windows.Forms.Form
	{
		#region メッセージハンドラ
		/// <summary>
		/// Does nothing unless LoadSearchXML succeeds. e.Data is read as a string array: [0]
		/// caption, [1] URL template stored as CDATA, [2] text shown in parentheses for
		/// confirmation, and an optional [3] encoding name saved lowercased.
		/// </summary>
		private void OnAddSearchProvider(object sender, fub.Common.fubRequestDataEvent e)
		{
			if(LoadSearchXML())
			{
				string[] searchInfo = e.Data as string[];
				// When the search and drop-target lists use the same document object, one Engine
				// element serves both, so a plain OK/Cancel prompt replaces the checkbox dialog.
				if(_searchDoc.Equals(_dropDoc))
				{
					if(DialogResult.OK == MessageBox.Show(this,
						"以下の検索エンジンを追加します。\r\nよろしいですか？\r\n\r\n" + searchInfo[0] + " (" + searchInfo[2] + ")",
						"検索エンジンの追加",
						MessageBoxButtons.OKCancel,
						MessageBoxIcon.Question))
					{
						XmlElement element;
						XmlAttribute attrib;
						XmlAttribute encattrib;
						XmlCDataSection cdata;
						string[] strs;

						element = _searchDoc.CreateElement("Engine");
						attrib = _searchDoc.CreateAttribute("Caption");
						attrib.Value = searchInfo[0];
						element.Attributes.Append(attrib);
						// The Encode attribute is written only when a fourth entry exists and is
						// non-null; otherwise the element has just a Caption.
						if(3 < searchInfo.Length && searchInfo[3] != null)
						{
							encattrib = _searchDoc.CreateAttribute("Encode");
							encattrib.Value = searchInfo[3].ToLower();
							element.Attributes.Append(encattrib);
						}
						cdata = _searchDoc.CreateCDataSection(searchInfo[1]);
						element.AppendChild(cdata);
						_searchDoc.DocumentElement.AppendChild(element);
						_searchDoc.Save(Config.Instance.ConfigFilePath + "\\search.xml");
						// The caption goes last in a copy one longer than the old list, matching
						// the new Engine element's position as the last child. The drop-target
						// menu relies on child index i and list index i naming the same engine.
						strs = new string[_searchList.Length +1];
						Array.Copy(_searchList, strs, _searchList.Length);
						strs[strs.Length -1] = searchInfo[0];
						// The chained assignment makes the web search form, _searchList and
						// _dropList all reference the same new array, mirroring the shared
						// document.
						WebSearchForm.Instance.SearchList
						 = _searchList = _dropList = strs;
						DropTarget.Instance.ResetItems();
					}
				}
				else
				{
					// With separate documents, the dialog's two checkboxes choose independently
					// whether the engine goes to search.xml, droptarget.xml, both or neither.
					AddSearchProviderForm form = new AddSearchProviderForm();
					try
					{
						form.Message.Text = searchInfo[0] + " (" + searchInfo[2] + ")";
						if(DialogResult.OK == form.ShowDialog(this))
						{
							if(form.chkWebSearch.Checked)
							{
								XmlElement element;
								XmlAttribute attrib;
								XmlAttribute encattrib;
								XmlCDataSection cdata;
								string[] strs;

								element = _searchDoc.CreateElement("Engine");
								attrib = _searchDoc.CreateAttribute("Caption");
								attrib.Value = searchInfo[0];
								element.Attributes.Append(attrib);
								if(3 < searchInfo.Length && searchInfo[3] != null)
								{
									encattrib = _searchDoc.CreateAttribute("Encode");
									encattrib.Value = searchInfo[3].ToLower();
									element.Attributes.Append(encattrib);
								}
								cdata = _searchDoc.CreateCDataSection(searchInfo[1]);
								element.AppendChild(cdata);
								_searchDoc.DocumentElement.AppendChild(element);
								_searchDoc.Save(Config.Instance.ConfigFilePath + "\\search.xml");
								strs = new string[_searchList.Length +1];
								Array.Copy(_searchList, strs, _searchList.Length);
								strs[strs.Length -1] = searchInfo[0];
								// Only the search list is replaced here; _dropList is grown
								// separately below when the drop-target box is checked.
								WebSearchForm.Instance.SearchList
								 = _searchList = strs;
							}

							if(form.chkDropTarget.Checked)
							{
								XmlElement element;
								XmlAttribute attrib;
								XmlAttribute encattrib;
								XmlCDataSection cdata;
								string[] strs;

								element = _dropDoc.CreateElement("Engine");
								attrib = _dropDoc.CreateAttribute("Caption");
								attrib.Value = searchInfo[0];
								element.Attributes.Append(attrib);
								if(3 < searchInfo.Length && searchInfo[3] != null)
								{
									encattrib = _dropDoc.CreateAttribute("Encode");
									encattrib.Value = searchInfo[3].ToLower();
									element.Attributes.Append(encattrib);
								}
								cdata = _dropDoc.CreateCDataSection(searchInfo[1]);
								element.AppendChild(cdata);
								_dropDoc.DocumentElement.AppendChild(element);
								_dropDoc.Save(Config.Instance.ConfigFilePath + "\\droptarget.xml");
								strs = new string[_dropList.Length +1];
								Array.Copy(_dropList, strs, _dropList.Length);
								strs[strs.Length -1] = searchInfo[0];
								_dropList = strs;
								DropTarget.Instance.ResetItems();
							}
						}
					}
					finally
					{
						// The dialog is disposed in finally so it is released even if writing the
						// XML throws.
						if(form != null) form.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// On navigation, incremental search ends, the address bar follows the tab, and the
		/// script-error panel and message are cleared. Restore data is saved for every page except
		/// about:blank.
		/// </summary>
		private void OnUrlChange(object sender, System.EventArgs e)
		{
			this.ExitISearch();
			this.tbAddress.URL = this.groupTab.ActiveTab.URL;
			this.pnlError.Visible = false;
			this.groupTab.ActiveTab.wb.ScriptErrorMessage = null;
			if(tbAddress.URL != "about:blank")
			{
				this.groupTab.SaveRestoreData(true, false);
			}
		}

		/// <summary>
		/// Focus moves to the web browser only when this form is the foreground window. If the
		/// sender is hidden while the explorer bar or rebar holds focus, focus is left where it is.
		/// </summary>
		private void OnSetActivate(object sender, System.EventArgs e)
		{
			Control control = sender as Control;
			if(null == control) { return; }
			if(false == control.Visible)
			{
				if(this.explorerBar.ContainsFocus || this.reBar.ContainsFocus)
				{
					return;
				}
			}
			IntPtr handle = Win32API.GetForegroundWindow();
			if(handle == this.Handle)
			{
				this.groupTab.ActiveTabControl.SetFocusWB();
			}
		}

		/// <summary>
		/// Notifies every plugin implementing ISyncActiveTab, but only when the config says such a
		/// plugin exists. plugins is null-checked in the loop condition.
		/// </summary>
		private void OnDocumentComplete(object sender,System.EventArgs e)
		{
			if(Config.Instance.SyncTabPluginExists)
			{
				for( int i=0; (this.plugins != null) && (i < this.plugins.Length); i++ )
				{
					if(this.plugins[i].Plugin is callaLio.ISyncActiveTab)
					{
						(this.plugins[i].Plugin as callaLio.ISyncActiveTab).OnActiveTabNavigated();
					}
				}
			}
		}

		/// <summary>
		/// Plain Enter opens the typed URL in a new tab when OpenNewAddressBar is set, with
		/// ActiveAddressBar deciding whether it becomes active; otherwise the active tab navigates.
		/// </summary>
		private void OnEnterPressed(object sender, System.EventArgs e)
		{
			if(Config.Instance.TabOption.OpenNewAddressBar)
			{
				groupTab.ActiveTabControl.InsertTab(this.tbAddress.URL, false, Config.Instance.TabOption.ActiveAddressBar);
			}
			else
			{
				this.groupTab.ActiveTab.Navigate(this.tbAddress.URL);
			}
		}

		/// <summary>
		/// With CtrlEnter 0 the raw URL is used and the tab choice is the reverse of plain Enter.
		/// Otherwise the text goes through EncodeKeyword and sits between CtrlEnter1 and
		/// CtrlEnter2, using the same tab choice as plain Enter.
		/// </summary>
		private void OnCtrlEnterPressed(object sender, System.EventArgs e)
		{
			if(Config.Instance.AddressBarOption.CtrlEnter == 0)
			{
				if(Config.Instance.TabOption.OpenNewAddressBar)
				{
					this.groupTab.ActiveTab.Navigate(this.tbAddress.URL);
				}
				else
				{
					groupTab.ActiveTabControl.InsertTab(this.tbAddress.URL, false, Config.Instance.TabOption.ActiveAddressBar);
				}
			}
			else
			{
				if(Config.Instance.TabOption.OpenNewAddressBar)
				{
					groupTab.ActiveTabControl.InsertTab(Config.Instance.AddressBarOption.CtrlEnter1 + HtmlFunctions.EncodeKeyword(this.tbAddress.URL)
						 + Config.Instance.AddressBarOption.CtrlEnter2, false, Config.Instance.TabOption.ActiveAddressBar);
				}
				else
				{
					groupTab.ActiveTab.Navigate(Config.Instance.AddressBarOption.CtrlEnter1 + HtmlFunctions.EncodeKeyword(this.tbAddress.URL)
						 + Config.Instance.AddressBarOption.CtrlEnter2);
				}
			}
		}

		/// <summary>
		/// Same scheme as Ctrl+Enter, driven by ShiftEnter, ShiftEnter1 and ShiftEnter2.
		/// </summary>
		private void OnShiftEnterPressed(object sender, System.EventArgs e)
		{
			if(Config.Instance.AddressBarOption.ShiftEnter == 0)
			{
				if(Config.Instance.TabOption.OpenNewAddressBar)
				{
					this.groupTab.ActiveTab.Navigate(this.tbAddress.URL);
				}
				else
				{
					groupTab.ActiveTabControl.InsertTab(this.tbAddress.URL, false, Config.Instance.TabOption.ActiveAddressBar);
				}
			}
			else
			{
				if(Config.Instance.TabOption.OpenNewAddressBar)
				{
					groupTab.ActiveTabControl.InsertTab(Config.Instance.AddressBarOption.ShiftEnter1 + HtmlFunctions.EncodeKeyword(this.tbAddress.URL)
						 + Config.Instance.AddressBarOption.ShiftEnter2, false, Config.Instance.TabOption.ActiveAddressBar);
				}
				else
				{
					groupTab.ActiveTab.Navigate(Config.Instance.AddressBarOption.ShiftEnter1 + HtmlFunctions.EncodeKeyword(this.tbAddress.URL)
						 + Config.Instance.AddressBarOption.ShiftEnter2);
				}
			}
		}

		/// <summary>
		/// Same scheme again for Ctrl+Shift+Enter, using the CtrlShiftEnter settings.
		/// </summary>
		private void OnCtrlShiftEnterPressed(object sender, System.EventArgs e)
		{
			if(Config.Instance.AddressBarOption.CtrlShiftEnter == 0)
			{
				if(Config.Instance.TabOption.OpenNewAddressBar)
				{
					this.groupTab.ActiveTab.Navigate(this.tbAddress.URL);
				}
				else
				{
					groupTab.ActiveTabControl.InsertTab(this.tbAddress.URL, false, Config.Instance.TabOption.ActiveAddressBar);
				}
			}
			else
			{
				if(Config.Instance.TabOption.OpenNewAddressBar)
				{
					groupTab.ActiveTabControl.InsertTab(Config.Instance.AddressBarOption.CtrlShiftEnter1 + HtmlFunctions.EncodeKeyword(this.tbAddress.URL)
						 + Config.Instance.AddressBarOption.CtrlShiftEnter2, false, Config.Instance.TabOption.ActiveAddressBar);
				}
				else
				{
					groupTab.ActiveTab.Navigate(Config.Instance.AddressBarOption.CtrlShiftEnter1 + HtmlFunctions.EncodeKeyword(this.tbAddress.URL)
						 + Config.Instance.AddressBarOption.CtrlShiftEnter2);
				}
			}
		}

		/// <summary>
		/// Starts a drag of tab URLs by writing .url shortcut files to a folder under the startup
		/// path and offering them as a FileDrop.
		/// </summary>
		private void OnURLDragStart(object sender, System.EventArgs e)
		{
			string folder = Application.StartupPath + TEMP;
			if(!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}

			DataObject data = new DataObject();

			string[] files;
			// Leaves room for the four-character ".url" so the full path stays within 258
			// characters. For example, a 40-character folder gives maxlen 214, and 40 + 214 + 4 =
			// 258.
			int maxlen = 258 - folder.Length - 4;

			// With several tabs multi-selected, the first pass counts selected tabs plus the
			// current one to size the array, and the second pass writes their files.
			if(this.groupTab.ActiveTabControl.MultiSelected)
			{
				int count = 0;
				for(int i=0; i<this.groupTab.ActiveTabControl.TabPages.Count; i++)
				{
					if(this.groupTab.ActiveTabControl.TabFromIndex(i).MultiSelected
					 || this.groupTab.ActiveTabControl.SelectedIndex == i)
					{
						count++;
					}
				}
				files = new string[count];
				count = 0;
				for(int i=0; i<this.groupTab.ActiveTabControl.TabPages.Count; i++)
				{
					if(this.groupTab.ActiveTabControl.TabFromIndex(i).MultiSelected
					 || this.groupTab.ActiveTabControl.SelectedIndex == i)
					{
						string name = Common.ReplaceInvalidFileName(this.groupTab.ActiveTabControl.TabFromIndex(i).Title);
						string uri = this.groupTab.ActiveTabControl.TabFromIndex(i).URL;
						if(maxlen < name.Length)
						{
							name = name.Substring(0, maxlen);
						}
						string path = folder + name + ".url";
						try
						{
							// Each file is Shift-JIS text holding an [InternetShortcut] section
							// with a URL= line, overwriting any file of that name. Tabs whose
							// sanitized titles match write to the same path.
							using(StreamWriter sw = new StreamWriter(path, false, Encoding.GetEncoding("sjis")))
							{
								sw.WriteLine("[InternetShortcut]");
								sw.WriteLine("URL=" + uri);
								sw.Close();
							}
							// A failed write is ignored and leaves that array slot null.
							files[count++] = path;
						}
						catch
						{
						}
					}
				}
			}
			else if( 0 > Win32API.GetKeyState((int)Keys.ControlKey) )
			{
				// GetKeyState is negative while Ctrl is held, so every tab in the active tab
				// control is exported, each at its own index.
				files = new string[this.groupTab.ActiveTabControl.TabPages.Count];
				for(int i=0; i<this.groupTab.ActiveTabControl.TabPages.Count; i++)
				{
					string name = Common.ReplaceInvalidFileName(this.groupTab.ActiveTabControl.TabFromIndex(i).Title);
					string uri = this.groupTab.ActiveTabControl.TabFromIndex(i).URL;
					if(maxlen < name.Length)
					{
						name = name.Substring(0, maxlen);
					}
					string path = folder + name + ".url";
					try
					{
						using(StreamWriter sw = new StreamWriter(path, false, Encoding.GetEncoding("sjis")))
						{
							sw.WriteLine("[InternetShortcut]");
							sw.WriteLine("URL=" + uri);
							sw.Close();
						}
						files[i] = path;
					}
					catch
					{
					}
				}
			}
			else
			{
				// Only the active tab is exported. A write failure shows the error and cancels the
				// drag.
				string name = Common.ReplaceInvalidFileName(this.groupTab.ActiveTab.Title);
				string uri = this.groupTab.ActiveTab.URL;
				if(maxlen < name.Length)
				{
					name = name.Substring(0, maxlen);
				}
				string path = folder + name + ".url";
				try
				{
					using(StreamWriter sw = new StreamWriter(path, false, Encoding.GetEncoding("sjis")))
					{
						sw.WriteLine("[InternetShortcut]");
						sw.WriteLine("URL=" + uri);
						sw.Close();
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				files = new string[]{ path };
				// The single-tab drag also carries the URL as convertible text, for drop targets
				// that accept plain text.
				data.SetData(DataFormats.Text, true, this.groupTab.ActiveTab.URL);
			}

			data.SetData(DataFormats.FileDrop, files);

			DoDragDrop(data, DragDropEffects.Copy|DragDropEffects.Move|DragDropEffects.Link);
		}

		/// <summary>
		/// Rebuilds the Go-button menu on each call from built-in entries, SendTo shortcuts and
		/// drop-target engines, shows it, and then frees the item images.
		/// </summary>
		private void OnGoButtonRightClicked(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.cmdbarMenu.Items.Clear();

			CommandBarItem item;

			#region 組込みメニュー
			{
				item = new CommandBarItem("上のディレクトリに移動", "GoUp", new EventHandler(MenuItem_Click));
				this.cmdbarMenu.Items.Add(item);
				this.cmdbarMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
				item = new CommandBarItem("URLからファイルを保存", "DownloadFile", new EventHandler(MenuItem_Click));
				this.cmdbarMenu.Items.Add(item);
				item = new CommandBarItem("IEで開く", "OpenIE", new EventHandler(MenuItem_Click));
				this.cmdbarMenu.Items.Add(item);
			}
			#endregion

			#region SendTo
			{
				if(Directory.Exists(Config.Instance.ConfigFilePath + "\\SendTo"))
				{
					// Each .lnk in the config SendTo folder becomes an item labelled with its file
					// name plus "で開く".
					string[] paths = Directory.GetFiles(Config.Instance.ConfigFilePath + "\\SendTo", "*.lnk");
					if(paths != null)
					{
						for(int i=0; i<paths.Length; i++)
						{
							string strBtnName = Path.GetFileNameWithoutExtension(paths[i]) + "で開く";

							#region 匿名メソッド
							// The click handler runs the shortcut with the current address in
							// double quotes, turning any embedded quote into %22. It reads the
							// shortcut path from the sender's Path because the for-loop variable i
							// is shared by all these anonymous methods.
							item = new CommandBarItem(strBtnName, delegate(object o, EventArgs ea)
							{
								string url = this.tbAddress.URL;
								if(url != null) { url = url.Replace("\"", "%22"); }
								Common.SafeExecute((o as CommandBarItem).Path.ToString(), "\"" + url + "\"");
							});
							item.Image = Common.GetIcon(paths[i]);
							item.Path = paths[i];
							this.cmdbarMenu.Items.Add(item);
							#endregion
						}
					}
				}
			}
			#endregion

			#region DropTargetで拡張
			if(LoadSearchXML())
			{
				bool addSeparator = true;
				// Child index i must line up with _dropList[i]; i is stored in Memo for
				// DropTargetMenu_Click.
				for(int i=0; i<_dropDoc.DocumentElement.ChildNodes.Count; i++)
				{
					XmlNode node = _dropDoc.DocumentElement.ChildNodes[i];
					if(0 < node.ChildNodes.Count)
					{
						for(int j=0; j<node.ChildNodes.Count; j++)
						{
							string cnt = node.ChildNodes[j].InnerText;
							// An engine qualifies only if a child's text contains $URL after its
							// first character. The break adds each engine at most once, and a
							// single separator comes before the first match.
							if(0 < cnt.IndexOf("$URL"))
							{
								if(addSeparator)
								{
									addSeparator = false;
									this.cmdbarMenu.Items.Add(new CommandBarItem(CommandBarItemStyle.Separator));
								}
								item = new CommandBarItem(_dropList[i], new EventHandler(DropTargetMenu_Click));
								item.Memo = i;
								this.cmdbarMenu.Items.Add(item);
								break;
							}
						}
					}
				}
			}
			#endregion

			// A null e places the menu under the address bar, offset by the URL icon width.
			// Otherwise it opens at the mouse position on the sender.
			if(e == null)
			{
				//tbAddress…アイコンから下へ伸ばす
				this.cmdbarMenu.TrackDropDownChild(this.tbAddress, new Point(this.icons.URL.Width, this.tbAddress.Height), this.cmdbarMenu.Items);
			}
			else
			{
				this.cmdbarMenu.TrackDropDownChild(sender as Control, new Point(e.X, e.Y), this.cmdbarMenu.Items);
			}

			#region Icon解放
			// Runs after TrackDropDownChild returns. Each item image is disposed as an Icon, or
			// else as an Image, and its reference is cleared.
			for(int i=0; i<this.cmdbarMenu.Items.Count; i++)
			{
				if(this.cmdbarMenu.Items[i].Image != null)
				{
					Icon ico = this.cmdbarMenu.Items[i].Image as Icon;
					if(ico != null)
					{
						ico.Dispose();
					}
					else
					{
						Image img = this.cmdbarMenu.Items[i].Image as Image;
						if(img != null)
						{
							img.Dispose();
						}
					}
					this.cmdbarMenu.Items[i].Image = null;
				}
			}
			#endregion
		}

		/// <summary>
		/// Syncs the caption, address bar, back/forward buttons and status panels to the newly
		/// selected tab and notifies sync plugins. Returns early when no tab is active.
		/// </summary>
		private void OnSelectedTabChange(object sender, System.EventArgs e)
		{
			this.ExitISearch();
			BrowserTabPage tab = this.groupTab.ActiveTab;
			if(tab == null) { return; }
			this.Text = tab.Title + this.Caption;
			this.tbAddress.URL = tab.URL;
			this.btnBack.Enabled = tab.EnabledBack;
			this.btnForward.Enabled = tab.EnabledForward;
			this.pnlToolStatus.Text = "";
			this.pnlStatus.Text = "";
			// The user-script indicator and tooltip change only while user scripts are enabled.
			if(!Config.Instance.GeneralOption.DisableUserScript)
			{
				if(tab.MatchedScript)
				{
					pnlExecScripts.Image = global::fub.Properties.Resources.US;
				}
				else
				{
					pnlExecScripts.Image = global::fub.Properties.Resources.US_NH;
				}
				pnlExecScripts.ToolTipText = tab.MatchedScriptNames;
			}
			this.pnlSecurity.Visible = tab.Secure;
			this.pnlError.Visible = !(null == tab.ScriptErrorMessage);
			this.pnlError.ToolTipText = tab.ScriptErrorMessage;
			this.pnlProgress.Visible = false;
			this.pnlPercent.Visible = false;
			if(Config.Instance.SyncTabPluginExists)
			{
				for( int i=0; (this.plugins != null) && (i < this.plugins.Length); i++ )
				{
					if(this.plugins[i].Plugin is callaLio.ISyncActiveTab)
					{
						(this.plugins[i].Plugin as callaLio.ISyncActiveTab).OnSelectedTabChange();
					}
				}
			}
		}

		/// <summary>
		/// Records a closing tab in the closed-URL menu, reading its back history from TravelLog
		/// along with its title and URL. about: URLs are skipped.
		/// </summary>
		private void OnAddClosedList(object sender, System.EventArgs e)
		{
			BrowserTabPage tab = sender as BrowserTabPage;
			if(tab == null) { return; }
			string title = tab.Title;
			string uri = tab.URL;
			string[] titles;
			string[] uris;
			TravelLog.GetBackList(tab.wb.GetOcx(), out titles, out uris);
			if(!uri.StartsWith("about:"))
			{
				// The first real entry clears whatever the empty list was showing.
				if(this._ClosedURLEmpty)
				{
					this._ClosedURLEmpty = false;
					this.btnClosedURL.Items.Clear();
				}
				else
				{
					// An existing item with the same URL is removed, so reopening moves it to the
					// top.
					for(int i=0; i<this.btnClosedURL.Items.Count; i++)
					{
						CommandBarItem item = this.btnClosedURL.Items[i];
						if(item.Name == uri)
						{
							item.Click -= new EventHandler(CloseURL_Click);
							item.Select -= new EventHandler(CloseURL_Select);
							this.btnClosedURL.Items.RemoveAt(i);
							break;
						}
					}
					// Trims to 29 items before the insert, so the list never exceeds 30. With 30
					// items one is removed, giving 29, and the insert brings it back to 30.
					while(30 <= this.btnClosedURL.Items.Count)
					{
						CommandBarItem item = this.btnClosedURL.Items[29];
						item.Click -= new EventHandler(CloseURL_Click);
						item.Select -= new EventHandler(CloseURL_Select);
						this.btnClosedURL.Items.RemoveAt(29);
					}
				}
				if(Common.IsNull(title)) { title = uri; }
				// An empty title falls back to the URL, and titles longer than 30 characters are
				// cut to 30 plus "...".
				if(title.Length > 30) { title = title.Substring(0, 30) + "..."; }
				CommandBarItem item2 = new CommandBarItem(title, new EventHandler(CloseURL_Click));
				item2.Select += new EventHandler(CommandBarItem_Select);
				item2.Name = uri;
				// Memo carries the back-history titles and URLs for use when the entry is chosen.
				item2.Memo = new object[]{titles, uris};
				this.btnClosedURL.Items.Insert(0, item2);
			}
		}

		/// <summary>
		/// A browser tab gets the rebuilt tab menu and a group tab gets the group menu.
		/// m_ContextIndex records the clicked index for the menu handlers.
		/// </summary>
		private void OnTabMenu(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(typeof(BrowserTabPage).IsInstanceOfType(sender))
			{
				BrowserTabPage tab = sender as BrowserTabPage;
				cmnTab.MenuItems.Clear();
				cmnTab.MenuItems.AddRange( new MenuItem[]
				{
					cmnClose
					, cmnTabSep1
					, cmnLeftClose
					, cmnOtherClose
					, cmnRightClose
					, cmnTabSep2
					, cmnMoveFirst
					, cmnMoveLast
					, menuItem2
					, cmnLock
					, cmnReload
					, cmnTitleCopy
					, cmnURLCopy
					, cmnMerge
					, cmnTabSep4
					, cmnPopupStatus
					, cmnFilter
				} );
				// Merge is offered only for tabs that are not selected.
				this.cmnMerge.Visible = !tab.Selected;
				m_ContextIndex = this.groupTab.ActiveTabControl.GetTabIndex(tab);
				uint flag = tab.wb.DownloadControl;
				// Image, video and sound are checked when their bit in DownloadControl is set.
				// Script, Java and meta refresh are checked when their bit is clear. ActiveX is
				// checked only when both bits under 0x600 are clear.
				cmnImage.Checked = ((0x10u & flag) == 0x10u);
				cmnVideo.Checked = ((0x20u & flag) == 0x20u);
				cmnSound.Checked = ((0x40u & flag) == 0x40u);
				cmnScript.Checked = ( 0x80u != (0x80u & flag));
				cmnActiveX.Checked = 0 == (flag & 0x600u);
				cmnJava.Checked = ( 0x100u != (0x100u & flag));
				cmnMetaRefresh.Checked = ( 0x20000000u != (0x20000000u & flag));
				// Popup is checked only when DeterPopup is 0 and script is checked.
				cmnPopup.Checked = tab.DeterPopup == 0 && cmnScript.Checked;
				// The popup-status submenu is hidden when the tab has no popup URLs; otherwise it
				// lists one item per URL from GetPopupUrls.
				if(tab.PopupUrlCount == 0)
				{
					cmnPopupStatus.Visible = false;
				}
				else
				{
					cmnPopupStatus.Visible = true;
					cmnPopupStatus.MenuItems.Clear();
					string[] urls = tab.GetPopupUrls();
					for(int i=0; i<urls.Length; i++)
					{
						cmnPopupStatus.MenuItems.Add(urls[i], new EventHandler(cmnPopupStatus_Click));
					}
				}
				// Exceptions from Show are swallowed, as the existing comment notes.
				try
				{
					cmnTab.Show(this.groupTab.ActiveTabControl, new Point(e.X, e.Y));
				}
				catch
				{
				 // 原因は分からないがたまに例外が発生する。
				}
			}
			else if(typeof(fub.Controls.Tab).IsInstanceOfType(sender))
			{
				fub.Controls.Tab tab = sender as fub.Controls.Tab;
				m_ContextIndex = this.groupTab.GetTabIndex(tab);
				try
				{
					cmnGroup.Show(this.groupTab, new Point(e.X, e.Y));
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Lists every tab of the group under the clicked group tab, checks the selected one, and
		/// shows its icon when ImageIndex is non-negative.
		/// </summary>
		private void OnTabList(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(typeof(fub.Controls.Tab).IsInstanceOfType(sender))
			{
				fub.Controls.Tab tab = sender as fub.Controls.Tab;
				m_ContextIndex = this.groupTab.GetTabIndex(tab);
				this.cmdbarMenu.Items.Clear();
				this.cmdbarMenu.MaxMenuWidth = Config.Instance.TabOption.TabListMaxWidth;
				BrowserTabControl btc = this.groupTab.GetTabControl(this.m_ContextIndex);
				{
					string name;
					for(int i=0; i<btc.TabPages.Count; i++)
					{
						BrowserTabPage tabPage = btc.TabFromIndex(i);
						if(Config.Instance.TabOption.AutoMnemonic)
						{
							// AutoMnemonic labels the first nine tabs &1 to &9, the tenth &0, and
							// the next 26 &A to &Z. For example, i = 12 gives 0x41 + 2, which is
							// 'C'. Tabs from index 36 on get no mnemonic.
							if(i < 9)
							{
								name = "&" + Convert.ToChar(0x31 + i) + " " + tabPage.Title;
							}
							else if(i == 9)
							{
								name = "&0 " + tabPage.Title;
							}
							else if(0xA <= i && i < 0x1A + 0xA)
							{
								name = "&" + Convert.ToChar(0x41 + (i - 0xA)) + " " + tabPage.Title;
							}
							else
							{
								name = tabPage.Title;
							}
						}
						else
						{
							name = tabPage.Title;
						}
						CommandBarItem item = new CommandBarItem(name, new EventHandler(this.mnTabListItem_Click));
						item.Select += new EventHandler(this.CommandBarItem_Select);
						// Memo holds the group index and -1 for mnTabListItem_Click.
						item.Memo = new int[]{this.m_ContextIndex, -1};
						item.Name = tabPage.URL;
						item.UseMenuMaxWidth = true;
						if(0 <= tabPage.ImageIndex)
						{
							item.Image = btc.ImageList.Images[tabPage.ImageIndex];
						}
						if(tabPage.Selected)
						{
							item.Checked = true;
						}
						this.cmdbarMenu.Items.Add(item);
					}
				}
				// Items are capped at TabListMaxWidth while the menu is open, then the cap is
				// reset to -1.
				this.cmdbarMenu.TrackDropDownChild(this.groupTab.PointToScreen(this.cmdbarMenu.PointToClient(new Point(e.X, e.Y))), this.cmdbarMenu.Items);
				this.cmdbarMenu.MaxMenuWidth = -1;
			}
		}
		#endregion

		/// <summary>
		/// Opens the group option dialog for the sending tab control, creating listFolder first if
		/// needed. Focus returns to the browser whatever the dialog result.
		/// </summary>
		private void OnCustomize(object sender, System.EventArgs e)
		{
			BrowserTabControl tabControl = sender as BrowserTabControl;
			if(tabControl == null) { return; }

			GroupOption opt = tabControl.GroupOption;
			if(!Directory.Exists(listFolder))
			{
				Directory.CreateDirectory(listFolder);
			}

			using(GroupOptionForm form = new GroupOptionForm(opt, favoritesFolder, listFolder))
			{
				if(DialogResult.OK == form.ShowDialog(this))
				{
					// If the new options turn on RequestOpen or WebSearchOpen, that flag is
					// cleared on every group before the new options are assigned, so at most the
					// edited group keeps it.
					if(form.GroupOption.RequestOpen || form.GroupOption.WebSearchOpen)
					{
						for(int i=0; i < this.groupTab.TabPages.Count; i++)
						{
							opt = this.groupTab.GetGroupOption(i);
							if(opt.RequestOpen && form.GroupOption.RequestOpen)
							{
								opt.RequestOpen = false;
								this.groupTab.SetGroupOption(i, opt);
							}
							if(opt.WebSearchOpen && form.GroupOption.WebSearchOpen)
							{
								opt.WebSearchOpen = false;
								this.groupTab.SetGroupOption(i, opt);
							}
						}
					}
					tabControl.GroupOption = form.GroupOption;
				}
				this.groupTab.ActiveTabControl.SetFocusWB();
			}
		}

		#region CommandBarのR-Clickイベント
		/// <summary>
		/// One popup event refreshes the offline, font-size and user-CSS menu states, in that
		/// order.
		/// </summary>
		private void OnMenuPopup(object sender, EventArgs e)
		{
			Offline_Popup(sender, e);
			FontSize_Popup(sender, e);
			UserCSS_Popup(sender, e);
		}
		#endregion

		/// <summary>
		/// Only when a wheel-open option is on, the active tab handles the click at the cursor
		/// position, and a true result cancels the event.
		/// </summary>
		private void OnWheelClick(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(Config.Instance.MouseOption.UseWheelOpen || Config.Instance.MouseOption.UseSelectedWheelOpen)
			{
				e.Cancel = this.groupTab.ActiveTab.WheelClick(Cursor.Position);
			}
		}

		/// <summary>
		/// Keys are marked handled while the explorer bar holds focus.
		/// </summary>
		private void OnCheckFocus(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			e.Handled = this.explorerBar.ContainsFocus;
		}
	}
}
