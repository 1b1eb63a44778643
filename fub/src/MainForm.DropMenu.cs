/*
 * Handles drag-and-drop and menu actions on the main browser form. When a page reports an element
 * drag, OnElementDrag does one of two things: a "WebSearch:" payload runs a search at once, and a
 * text or URL drag instead fills DropTarget's tree from the loaded drop XML, places it inside the
 * active browser and installs a thread mouse hook. MouseHookProc uses that hook to hide the menu
 * when a button is released outside it. Dropping onto an entry (DropTarget_ElementDrop) or
 * clicking a drop menu item (DropTargetMenu_Click) turns the chosen XML group's URL templates into
 * tabs, and group-mode settings pick which tab control gets them. The rest of the file saves tabs
 * or files into link folders, forwards favorites requests, runs the user-script status panel,
 * downloads dropped .user.js files, and switches or attaches tabs.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Security.Permissions;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using Microsoft.JScript;
using Microsoft.Win32;
using SHDocVw;

using System.Data;
using System.Data.SQLite;

using callaLio;

namespace fub
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region ドロップメニュー
		/// <summary>
		/// Mouse hook (WH_MOUSE, installed in OnElementDrag) that dismisses the drop menu
		/// when a button is released away from it. It unhooks itself on the first left or right
		/// button-up, so it fires at most once per install.
		/// </summary>
		public static int MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
		{
			// For WH_MOUSE hooks wParam carries the mouse message identifier.
			int wmType = (int)wParam;

			// Only a left or right button-up ends the hook; moves and button-downs pass through
			// with the menu left as it is.
			if ( WM_LBUTTONUP == wmType || WM_RBUTTONUP == wmType )
			{
				// hHook is reset to 0 so that OnElementDrag installs a fresh hook on the next
				// drag.
				UnhookWindowsHookEx(hHook);
				hHook = 0;

				// 座標が範囲内ならキャンセル動作から除外
				Point p = DropTarget.Instance.TopLevelControl.PointToScreen(DropTarget.Instance.Location);
				// This is an inclusive screen-coordinate bounds test, and the menu stays open only
				// if the release lands inside it while a non-default cursor is shown. Example:
				// with the menu at screen (100,200) and size 150x80, a release at (250,280) counts
				// as inside.
				if ( p.X <= Cursor.Position.X && p.X + DropTarget.Instance.Width >= Cursor.Position.X &&
					p.Y <= Cursor.Position.Y && p.Y + DropTarget.Instance.Height >= Cursor.Position.Y &&
					Cursor.Current != Cursors.Default )
				{
					;
				}
				else
				{
					// A release anywhere else, or inside the menu while the default arrow is
					// showing, closes the menu.
					DropTarget.Instance.Hide();
				}
			}

			// Passes the message along the hook chain so that other hooks and the target window
			// still receive it.
			return CallNextHookEx( hHook, nCode, wParam, lParam );
		}

		/// <summary>
		/// Receives a drag notification from the page. A "WebSearch:" payload opens search tabs
		/// directly, and a "Text" or "URL" payload shows the DropTarget menu with entries that suit
		/// that kind of drag.
		/// </summary>
		private void OnElementDrag(object sender, Common.fubRequestDataEvent e)
		{
			// クイック検索の場合
			if (null != e.Data && e.Data.ToString().StartsWith("WebSearch:"))
			{
				// Strips the prefix, so "WebSearch:foo bar" yields "foo bar".
				string strWord = e.Data.ToString().Substring("WebSearch:".Length);

				// LoadSearchXML must succeed before _searchDoc is read; if it fails, no tabs are
				// opened.
				if ( !LoadSearchXML() )
				{
					return;
				}
				
				string strEncodeWord = "";
				// The word is remembered, _lastQuery is cleared, and every plugin receives the
				// keyword before any tab opens.
				m_LastWord = strWord;
				_lastQuery = "";
				for ( int i = 0; null != plugins && i < plugins.Length; i++ )
				{
					plugins[i].Plugin.SetKeyword(strWord);
				}

				// Holds the active tab's URL, encoded with spaces turned into '+'. It fills
				// templates that contain "$URL".
				string strUrl = HtmlFunctions.EncodeKeyword(groupTab.ActiveTab.URL).Replace(" ", "+");
				BrowserTabControl newTabControl;
				string strURL;
				bool select_active = true;

				ArrayList _urlList = new ArrayList();

				// The engine group selected in WebSearchForm is used; each of its child nodes is a
				// URL template that yields one tab.
				XmlNode cnode = _searchDoc.DocumentElement.ChildNodes[WebSearchForm.Instance.SelectedEnginesIndex];

				if ( 0 < cnode.ChildNodes.Count )
				{
					for ( int j = 0; j < cnode.ChildNodes.Count; j++ )
					{
						strURL = cnode.ChildNodes[j].InnerText;
						// A template that contains "$URL" after its first character gets the page
						// URL, and every other template is treated as a keyword search.
						if ( 0 < strURL.IndexOf("$URL") )
						{
							_urlList.Add(strURL.Replace("$URL", strUrl));
						}
						else
						{
							XmlAttribute codecAttr = null;

							// The Encode attribute comes from the child if the child is an Engine
							// element, otherwise from the parent if the parent is one. A missing
							// or empty attribute falls back to the single-argument EncodeKeyword.
							if (cnode.ChildNodes[j].Name == "Engine")
							{
								codecAttr = cnode.ChildNodes[j].Attributes["Encode"];
							}
							else if (cnode.Name == "Engine")
							{
								codecAttr = cnode.Attributes["Encode"];
							}

							if (codecAttr == null || codecAttr.InnerText == "")
							{
								strEncodeWord = HtmlFunctions.EncodeKeyword(m_LastWord);
							}
							else
							{
								strEncodeWord = HtmlFunctions.EncodeKeyword(m_LastWord, codecAttr.InnerText);
							}

							// "{searchTerms}" is replaced in place; otherwise the encoded word is
							// appended, so a template ending in "?q=" becomes that prefix followed
							// by the word.
							if ( 0 < strURL.IndexOf("{searchTerms}") )
							{
								_urlList.Add(strURL.Replace("{searchTerms}", strEncodeWord));
							}
							else
							{
								_urlList.Add(strURL + strEncodeWord);
							}
						}
					}
				}
				
				// With group mode on and NewGroupWebSearch set, a new group named after the word
				// (or "untitled" if the word is empty) receives the tabs. The insert-position
				// setting is passed as a flag that is true when it is 0.
				if (_groupMode && Config.Instance.GroupTabOption.NewGroupWebSearch)
				{
					string groupname = m_LastWord;
					if (Common.IsNull(groupname))
						groupname = "untitled";

					newTabControl = groupTab.OpenGroup(groupname, true, Config.Instance.GroupTabOption.GroupTabInsertPosition == 0);
				}
				else if (_groupMode)
				{
					// In group mode without a new group, the first group whose option has
					// WebSearchOpen is used and selected. If it was not already the selected
					// group, select_active becomes false and is passed to InsertTabsWithoutCheck.
					newTabControl = groupTab.ActiveTabControl;

					for ( int i = 0; i < groupTab.TabPages.Count; i++ )
					{
						if ( groupTab.GetGroupOption(i).WebSearchOpen )
						{
							newTabControl = groupTab.GetTabControl(i);

							if ( groupTab.SelectedIndex != i )
							{
								select_active = false;
							}

							groupTab.SelectedIndex = i;
							break;
						}
					}
				}
				else
				{
					newTabControl = groupTab.ActiveTabControl;
				}

				// The collected URLs are converted from the ArrayList to a string array and
				// inserted together.
				newTabControl.InsertTabsWithoutCheck((string[])_urlList.ToArray(typeof(string)), select_active);
			}
			else
			{
				// The menu path runs only when the menu is not already shown, data is present and
				// UseDropTarget is enabled; otherwise the method returns.
				if ( !DropTarget.Instance.Visible && null != e.Data && Config.Instance.MouseOption.UseDropTarget)
				{
					switch ( e.Data.ToString() )
					{
						// DropType 0 marks a text drag and 1 a URL drag.
						case "Text":
							DropTarget.Instance.DropType = 0;

							// The tree is built only when it is empty; when it is not, the nodes
							// already in it are shown as they stand.
							if ( 0 == DropTarget.Instance.tvDrop.Nodes.Count )
							{
								if ( !LoadSearchXML() )
								{
									return;
								}

								// Each drop-document group gets at most one node, labelled from
								// _dropList at the same index with the index in Tag. The group
								// qualifies if at least one of its templates has no "$URL" after
								// the first character, and break stops after the first such
								// template.
								for ( int i = 0; i < _dropDoc.DocumentElement.ChildNodes.Count; i++ )
								{
									XmlNode cnode = _dropDoc.DocumentElement.ChildNodes[i];
									if ( 0 < cnode.ChildNodes.Count )
									{
										for ( int j = 0; j < cnode.ChildNodes.Count; j++ )
										{
											string strURL = cnode.ChildNodes[j].InnerText;
											if ( 0 > strURL.IndexOf("$URL") )
											{
												TreeNode node = new TreeNode(_dropList[i]);
												node.Tag = i;
												DropTarget.Instance.tvDrop.Nodes.Add(node);
												break;
											}
										}
									}
								}

								// 最後に「URLとみなして開く」を追加
								TreeNode otherNode = new TreeNode("URLとみなして開く");
								// A string Tag marks a special entry; DropTarget_ElementDrop tells
								// it apart from the int index tags.
								otherNode.Tag = "OpenText";
								DropTarget.Instance.tvDrop.Nodes.Add(otherNode);
							}
							break;
						case "URL":
							DropTarget.Instance.DropType = 1;

							if ( 0 == DropTarget.Instance.tvDrop.Nodes.Count )
							{
								if ( !LoadSearchXML() )
								{
									return;
								}

								for ( int i = 0; i < _dropDoc.DocumentElement.ChildNodes.Count; i++ )
								{
									XmlNode cnode = _dropDoc.DocumentElement.ChildNodes[i];
									if ( 0 < cnode.ChildNodes.Count )
									{
										for ( int j = 0; j < cnode.ChildNodes.Count; j++ )
										{
											string strURL = cnode.ChildNodes[j].InnerText;
											// For URL drags the test is reversed: a group
											// qualifies if it has at least one "$URL" template.
											if ( 0 < strURL.IndexOf("$URL") )
											{
												TreeNode node = new TreeNode(_dropList[i]);
												node.Tag = i;
												DropTarget.Instance.tvDrop.Nodes.Add(node);
												break;
											}
										}
									}
								}

								// 最後に「フィルタをかけて開く」を追加
								TreeNode otherNode = new TreeNode("フィルタをかけて開く");
								otherNode.Tag = "FilteringOpen";
								DropTarget.Instance.tvDrop.Nodes.Add(otherNode);
							}
							break;
						default:
							// Any other kind of drag shows no menu.
							return;
					}
				}
				else
				{
					return;
				}

				// If no group qualified, no menu is shown.
				if ( 0 == DropTarget.Instance.tvDrop.Nodes.Count )
				{
					return;
				}

				DropTarget.Instance.Initialize();

				// 表示位置を調整
				Point disp = new Point(Cursor.Position.X + 20, Cursor.Position.Y - 15);

				// ブラウザの大きさを取得
				CWebBrowser wb = groupTab.ActiveTab.wb;
				Point wb_start = wb.PointToScreen(new Point(0, 0));
				// Clamps the menu to the browser's screen rectangle with a 10-pixel margin.
				// Example: for a browser at x=0 and width 800, with a menu 200 wide and the cursor
				// at x 700, disp.X becomes 720; since 720+200+10 exceeds 800, disp.X is set to
				// 800-200-10 = 590.
				if ( (wb_start.X + wb.Width) < (disp.X + DropTarget.Instance.Width + 10) )
				{
					// 右端にめり込んでいる場合は左寄せにする
					disp.X = (wb_start.X + wb.Width) - DropTarget.Instance.Width - 10;
				}
				else if ( wb_start.X > disp.X )
				{
					disp.X = wb_start.X + 10;
				}

				// 下端にめり込んでいる場合は上寄せにする
				if ( (wb_start.Y + wb.Height) < (disp.Y + DropTarget.Instance.Height + 10) )
				{
					// The same clamping is applied vertically using the browser height.
					disp.Y = (wb_start.Y + wb.Height) - DropTarget.Instance.Height - 10;
				}
				else if ( wb_start.Y > disp.Y )
				{
					disp.Y = wb_start.Y + 10;
				}

				// A hook is installed only if none is active. The delegate is stored in
				// MouseHookProcedure so it stays referenced for as long as the hook exists.
				if ( 0 == hHook )
				{
					MouseHookProcedure = new HookProc(MouseHookProc);
					// WH_MOUSE, on this UI thread only. If installation fails, the
					// menu is not shown, since nothing would hide it.
					hHook = SetWindowsHookEx( WH_MOUSE, MouseHookProcedure, IntPtr.Zero, Win32API.GetCurrentThreadId() );

					if ( 0 == hHook )
					{
						System.Console.WriteLine( "SetWindowsHookEx Failed" );
						return;
					}
				}

				// The form is brought to the foreground before the menu is shown.
				IntPtr foreWnd = Win32API.GetForegroundWindow();
				if ( foreWnd != this.Handle )
				{
					Win32API.SetForegroundWindow(this.Handle);
				}

				// disp is in screen coordinates and is converted to this form's client coordinates
				// for the menu's Location.
				DropTarget.Instance.Location = this.PointToClient(disp);
				DropTarget.Instance.Show();
				DropTarget.Instance.BringToFront();
			}
		}

		/// <summary>
		/// Handles a drop onto a drop menu entry. The menu is hidden first, then the handler
		/// branches on the data format: a URL, a file list or plain text.
		/// </summary>
		private void DropTarget_ElementDrop(object sender, DragEventArgs e)
		{
			DropTarget.Instance.Hide();

			string strURL;
			BrowserTabControl newTabControl;

			System.Windows.Forms.TreeNode selectNode = DropTarget.Instance.tvDrop.SelectedNode;

			// An entry with no Tag does nothing.
			if (null == selectNode.Tag)
			{
				return;
			}

			if (e.Data.GetDataPresent("UniformResourceLocator"))
			{
				// Reads the text form of the dragged link.
				string string_value = e.Data.GetData(System.Windows.Forms.DataFormats.Text, true).ToString();

				// A string Tag marks a special entry, and here only "FilteringOpen" acts. It opens
				// the link in a new tab whose DownloadControl flags, set before Navigate, turn off
				// scripts, Java, ActiveX and client pull. Any other string tag simply returns.
				if ( typeof(string).IsInstanceOfType(selectNode.Tag) )
				{
					string SCONNAME = selectNode.Tag.ToString();
					if ("FilteringOpen" == SCONNAME)
					{
						BrowserTabPage newPage = groupTab.ActiveTabControl.CreateTab(groupTab.ActiveTab.GetHashString());
						newPage.wb.DownloadControl = (uint)(tagDOWNLOADF.DLCTL_NO_SCRIPTS|tagDOWNLOADF.DLCTL_NO_JAVA|tagDOWNLOADF.DLCTL_NO_RUNACTIVEXCTLS|tagDOWNLOADF.DLCTL_NO_DLACTIVEXCTLS|tagDOWNLOADF.DLCTL_NO_CLIENTPULL);
						newPage.Navigate(string_value);

						groupTab.ActiveTabControl.InsertTab(newPage);
					}
					return;
				}

				// The dropped URL, encoded with spaces turned into '+', fills the "$URL" templates
				// of the group whose index is in the Tag.
				string strEncodeWord = HtmlFunctions.EncodeKeyword(string_value).Replace(" ", "+");

				ArrayList _urlList = new ArrayList();

				XmlNode cnode = _dropDoc.DocumentElement.ChildNodes[(int)selectNode.Tag];

				// A group with children yields one URL per "$URL" child; a group without children
				// is treated as a single template.
				if ( 0 < cnode.ChildNodes.Count )
				{
					for ( int j = 0; j < cnode.ChildNodes.Count; j++ )
					{
						strURL = cnode.ChildNodes[j].InnerText;
						if ( 0 < strURL.IndexOf("$URL") )
						{
							_urlList.Add(strURL.Replace("$URL", strEncodeWord));
						}
					}
				}
				else
				{
					strURL = cnode.InnerText;
					if ( 0 < strURL.IndexOf("$URL") )
					{
						strURL.Replace("$URL", strEncodeWord);
						_urlList.Add(strURL);
					}
				}

				bool select_active = true;
				// The target is chosen by the same rules as in OnElementDrag, but a new group is
				// named after the dropped URL.
				if (_groupMode && Config.Instance.GroupTabOption.NewGroupWebSearch)
				{
					newTabControl = groupTab.OpenGroup(string_value, true, Config.Instance.GroupTabOption.GroupTabInsertPosition == 0);
				}
				else if (_groupMode)
				{
					newTabControl = groupTab.ActiveTabControl;

					for(int i=0; i<groupTab.TabPages.Count; i++)
					{
						GroupOption gopt = groupTab.GetGroupOption(i);
						if (gopt.WebSearchOpen)
						{
							newTabControl = groupTab.GetTabControl(i);

							if (groupTab.SelectedIndex != i)
							{
								select_active = false;
							}

							groupTab.SelectedIndex = i;
							break;
						}
					}
				}
				else
				{
					newTabControl = groupTab.ActiveTabControl;
				}

				// 登録
				newTabControl.InsertTabsWithoutCheck((string[])_urlList.ToArray(typeof(string)), select_active);
			}
			else if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// For a file drop, paths ending in ".url" are replaced by the URL read from the
				// shortcut and other paths are opened as they are, all in the active tab control.
				string[] strArrURL = (string[])e.Data.GetData(DataFormats.FileDrop);
				for(int i = 0; i < strArrURL.Length; i++)
				{
					if ( strArrURL[i].EndsWith(".url") )
					{
						strArrURL[i] = Common.GetUrlFromFile(strArrURL[i]);
					}
				}

				groupTab.ActiveTabControl.InsertTabs(strArrURL, true, true);
			}
			else if (e.Data.GetDataPresent(DataFormats.Text))
			{
				string string_value = e.Data.GetData(DataFormats.Text).ToString();

				// For text, the "OpenText" entry opens the text as a URL through OpenSelectedText,
				// and other string tags return.
				if ( typeof(string).IsInstanceOfType(selectNode.Tag) )
				{
					string SCONNAME = selectNode.Tag.ToString();
					if ("OpenText" == SCONNAME)
					{
						groupTab.ActiveTabControl.OpenSelectedText(string_value);
					}
					return;
				}

				// Each plugin receives the dropped text. m_LastWord is updated only for non-null
				// text and is what gets encoded below.
				for ( int i = 0; null != plugins && i < plugins.Length; i++ )
				{
					plugins[i].Plugin.SetKeyword(string_value);
				}

				string strEncodeWord = "";
				if (null != string_value)
				{
					m_LastWord = string_value;
					_lastQuery = "";
				}

				ArrayList _urlList = new ArrayList();

				// Every child template is used here without any "$URL" filtering, and the encoding
				// rules are the same as for the quick search.
				XmlNode cnode = _dropDoc.DocumentElement.ChildNodes[(int)selectNode.Tag];

				if ( 0 < cnode.ChildNodes.Count )
				{
					for ( int j = 0; j < cnode.ChildNodes.Count; j++ )
					{
						strURL = cnode.ChildNodes[j].InnerText;

						XmlAttribute codecAttr = null;

						if (cnode.ChildNodes[j].Name == "Engine")
						{
							codecAttr = cnode.ChildNodes[j].Attributes["Encode"];
						}
						else if (cnode.Name == "Engine")
						{
							codecAttr = cnode.Attributes["Encode"];
						}

						if (codecAttr == null || codecAttr.InnerText == "")
						{
							strEncodeWord = HtmlFunctions.EncodeKeyword(m_LastWord);
						}
						else
						{
							strEncodeWord = HtmlFunctions.EncodeKeyword(m_LastWord, codecAttr.InnerText);
						}

						if ( 0 < strURL.IndexOf("{searchTerms}") )
						{
							_urlList.Add(strURL.Replace("{searchTerms}", strEncodeWord));
						}
						else
						{
							_urlList.Add(strURL + strEncodeWord);
						}
					}
				}

				bool select_active = true;
				if (_groupMode && Config.Instance.GroupTabOption.NewGroupWebSearch)
				{
					// A new group created here is named after the dropped text.
					newTabControl = groupTab.OpenGroup(m_LastWord, true, Config.Instance.GroupTabOption.GroupTabInsertPosition == 0);
				}
				else if (_groupMode)
				{
					newTabControl = groupTab.ActiveTabControl;

					for(int i=0; i<groupTab.TabPages.Count; i++)
					{
						if (groupTab.GetGroupOption(i).WebSearchOpen)
						{
							newTabControl = groupTab.GetTabControl(i);

							if (groupTab.SelectedIndex != i)
							{
								select_active = false;
							}

							groupTab.SelectedIndex = i;
							break;
						}
					}
				}
				else
				{
					newTabControl = groupTab.ActiveTabControl;
				}

				newTabControl.InsertTabsWithoutCheck((string[])_urlList.ToArray(typeof(string)), select_active);
			}
		}

		/// <summary>
		/// Menu form of the URL drop. It applies the "$URL" templates of the drop-document group
		/// chosen by the item's index to the address bar URL. A MenuItem carries that index in Tag
		/// and a CommandBarItem in Memo; any other sender is ignored.
		/// </summary>
		private void DropTargetMenu_Click(object sender, EventArgs e)
		{
			string strURL;
			BrowserTabControl newTabControl;

			string name;
			int index;

			if (sender is MenuItem)
			{
				var item = sender as MenuItem;
				name = item.Text;
				index = System.Convert.ToInt32(item.Tag);
			}
			else if (sender is CommandBarItem)
			{
				var item = sender as CommandBarItem;
				name = item.Text;
				index = (int)item.Memo;
			}
			else return;

			// Reads the address bar's URL, encoded with spaces turned into '+'.
			string strEncodeWord = HtmlFunctions.EncodeKeyword(this.tbAddress.URL).Replace(" ", "+");

			ArrayList _urlList = new ArrayList();

			XmlNode cnode = _dropDoc.DocumentElement.ChildNodes[index];

			if ( 0 < cnode.ChildNodes.Count )
			{
				for ( int j = 0; j < cnode.ChildNodes.Count; j++ )
				{
					strURL = cnode.ChildNodes[j].InnerText;
					if ( 0 < strURL.IndexOf("$URL") )
					{
						_urlList.Add(strURL.Replace("$URL", strEncodeWord));
					}
				}
			}
			else
			{
				strURL = cnode.InnerText;
				if ( 0 < strURL.IndexOf("$URL") )
				{
					strURL.Replace("$URL", strEncodeWord);
					_urlList.Add(strURL);
				}
			}

			bool select_active = true;
			if (_groupMode && Config.Instance.GroupTabOption.NewGroupWebSearch)
			{
				// A new group is named "<active tab title> [<menu item text>]".
				newTabControl = groupTab.OpenGroup(groupTab.ActiveTab.Title + " [" + name + "]", true, Config.Instance.GroupTabOption.GroupTabInsertPosition == 0);
			}
			else if (_groupMode)
			{
				newTabControl = groupTab.ActiveTabControl;

				for(int i=0; i<groupTab.TabPages.Count; i++)
				{
					if (groupTab.GetGroupOption(i).WebSearchOpen)
					{
						newTabControl = groupTab.GetTabControl(i);

						if (groupTab.SelectedIndex != i)
						{
							select_active = false;
						}

						groupTab.SelectedIndex = i;
						break;
					}
				}
			}
			else
			{
				newTabControl = groupTab.ActiveTabControl;
			}

			// 登録
			newTabControl.InsertTabsWithoutCheck((string[])_urlList.ToArray(typeof(string)), select_active);
		}

		/// <summary>
		/// Saves items dropped on a links toolbar item into a folder, which is item.Name when set
		/// and otherwise item.Path. The favorites folder is reloaded only in the Path case, when
		/// Name is null.
		/// </summary>
		private void tbLink_FileDrop(object sender, DragEventArgs e)
		{
			CommandBarItem item = sender as CommandBarItem;
			string linksFolder = item.Name != null ? item.Name : item.Path;
			// A single tab becomes a shortcut named after its title with invalid file-name
			// characters replaced. If the file exists, OK overwrites it and Cancel returns without
			// writing.
			if ( e.Data.GetDataPresent(typeof(BrowserTabPage)) )
			{
				BrowserTabPage tabpage = (BrowserTabPage)e.Data.GetData(typeof(BrowserTabPage));

				string title = Common.ReplaceInvalidFileName(tabpage.Title);
				string URL = tabpage.URL;

				string fileName = linksFolder + "\\" + title + ".url";
				if ( File.Exists(fileName) )
				{
					if ( DialogResult.OK !=
						MessageBox.Show(
						this,
						title + " は既に存在します。\r\n" + "上書きしますか？",
						"確認",
						MessageBoxButtons.OKCancel,
						MessageBoxIcon.Question) )
					{
						groupTab.ActiveTabControl.SetFocusWB();
						return;
					}

					groupTab.ActiveTabControl.SetFocusWB();
				}

				// The shortcut is written in Shift-JIS as an "[InternetShortcut]" header and a
				// "URL=" line, replacing any existing file.
				using ( StreamWriter swLink = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("sjis")) )
				{
					swLink.WriteLine("[InternetShortcut]");
					swLink.WriteLine("URL=" + URL);
					swLink.Close();
				}

				if ( null == item.Name )
				{
					ReloadFavoritesFolder(item.Path);
				}
			}
			else if ( e.Data.GetDataPresent(typeof(ArrayList)) )
			{
				// For several tabs, each one has MultiSelected cleared. If a file already exists,
				// Yes overwrites it, No skips that tab, and Cancel stops the rest but still
				// reloads the folder.
				ArrayList collect = (ArrayList)e.Data.GetData(typeof(ArrayList));
				for (int i = 0; i < collect.Count; i++)
				{
					BrowserTabPage tabpage = collect[i] as BrowserTabPage;
					if (tabpage != null)
					{
						tabpage.MultiSelected = false;

						string title = Common.ReplaceInvalidFileName(tabpage.Title);
						string URL = tabpage.URL;

						string fileName = linksFolder + "\\" + title + ".url";
						if (File.Exists(fileName))
						{
							DialogResult ret = MessageBox.Show(
								this,
								title + " は既に存在します。\r\n" + "上書きしますか？",
								"確認",
								MessageBoxButtons.YesNoCancel,
								MessageBoxIcon.Question);

							this.groupTab.ActiveTabControl.SetFocusWB();

							switch (ret)
							{
							case DialogResult.Cancel:
								if (null == item.Name)
								{
									ReloadFavoritesFolder(item.Path);
								}

								return;
							case DialogResult.No:
								continue;
							default:
								break;
							}
						}

						using (StreamWriter swLink = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("sjis")))
						{

							swLink.WriteLine("[InternetShortcut]");
							swLink.WriteLine("URL=" + URL);
							swLink.Close();
						}
					}
				}

				if ( null == item.Name )
				{
					ReloadFavoritesFolder(item.Path);
				}
			}
			else if ( e.Data.GetDataPresent(DataFormats.FileDrop) )
			{
				// Directories are skipped and files are copied with overwrite. No skips a file,
				// and Cancel returns at once without reloading the folder.
				string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

				for ( int cntFile = 0; cntFile < files.Length; cntFile++ )
				{
					string fileName = Path.GetFileName(files[cntFile]);
					if ( Directory.Exists(files[cntFile]) )
					{
						continue;
					}

					if ( File.Exists(linksFolder + "\\" + Path.GetFileName(files[cntFile])) )
					{
						DialogResult ret = MessageBox.Show(
							this,
							fileName + " は既に存在します。\r\n" + "上書きしますか？",
							"確認",
							MessageBoxButtons.YesNoCancel,
							MessageBoxIcon.Question);

						this.groupTab.ActiveTabControl.SetFocusWB();

						switch (ret)
						{
						case DialogResult.Cancel:
							return;
						case DialogResult.No:
							continue;
						default:
							break;
						}
					}

					File.Copy(
						files[cntFile],
						linksFolder + "\\" + Path.GetFileName(files[cntFile]),
						true);
				}
					
				if ( null == item.Name )
				{
					ReloadFavoritesFolder(item.Path);
				}
			}
		}
		#endregion

		#region お気に入りの登録・削除・名前変更
		/// <summary>
		/// お気に入りに登録する
		/// </summary>
		/// <param name="sender">任意のオブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		private void OnAddFavoritesItem(object sender, Common.fubRequestDataEvent e)
		{
			// Null data does nothing; otherwise the data's string form goes to AddFavoritesItem.
			if (e.Data != null)
			{
				AddFavoritesItem(e.Data.ToString());
			}
		}

		/// <summary>
		/// お気に入りから削除する
		/// </summary>
		/// <param name="sender">任意のオブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		private void OnRemoveFavoritesItem(object sender, Common.fubRequestDataEvent e)
		{
			// Null data does nothing; otherwise the data's string form goes to
			// RemoveFavoritesItem.
			if (e.Data != null)
			{
				RemoveFavoritesItem(e.Data.ToString());
			}
		}

		/// <summary>
		/// お気に入りの名前を変更する
		/// </summary>
		/// <param name="sender">任意のオブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		private void OnRenameFavoritesItem(object sender, Common.fubRequestDataEvent e)
		{
			// Null data does nothing; otherwise the data's string form goes to
			// RenameFavoritesItem.
			if (e.Data != null)
			{
				RenameFavoritesItem(e.Data.ToString());
			}
		}
		#endregion

		/// <summary>
		/// Forwards a hooked mouse message to the mouse-hook plugin. msg and captured are passed by
		/// ref so the plugin can change them, and its return value is stored in e.hooked.
		/// </summary>
		private void OnMouseHook(MouseHookEventArgs e)
		{
			callaLio.IMouseHookModule module = mouseHookPlugin.Plugin as callaLio.IMouseHookModule;
			e.hooked = module.PreProcessMouseMessage(ref e.msg, ref e.captured);
		}

		#region イベント
		private void tvTabList_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Shows the selected node's Tag as status bar text.
			SetStatusText(e.Node.Tag.ToString());
		}
		#endregion

		/// <summary>
		/// Toggles DisableUserScript. Disabling shows the disabled icon and clears secure scripts;
		/// enabling picks an icon by whether the active tab matched any script.
		/// </summary>
		private void pnlExecScripts_DoubleClick(object sender, EventArgs e)
		{
			Config.Instance.GeneralOption.DisableUserScript = !Config.Instance.GeneralOption.DisableUserScript;

			if (Config.Instance.GeneralOption.DisableUserScript)
			{
				pnlExecScripts.Image = fub.Properties.Resources.US_D;
				HtmlFunctions.AllClearSecureScript();
			}
			else
			{
				if (groupTab.ActiveTab.MatchedScript)
				{
					pnlExecScripts.Image = fub.Properties.Resources.US;
				}
				else
				{
					pnlExecScripts.Image = fub.Properties.Resources.US_NH;
				}
			}
		}

		private void pnlExecScripts_MouseDown(object sender, MouseEventArgs e)
		{
			// A null e lets code open the menu without a mouse event; in that case it appears at
			// the panel's origin instead of at the cursor offset.
			if (e == null || e.Button == MouseButtons.Right)
			{
				cmnMain.MenuItems.Clear();

				// The first item toggles the setting through the double-click handler, and its
				// check mark shows whether scripts are enabled.
				MenuItem m = new MenuItem("ユーザースクリプトを自動適用する(&D)", delegate(object o, EventArgs ea){ 
					pnlExecScripts_DoubleClick(sender, e); });
				m.Checked = !Config.Instance.GeneralOption.DisableUserScript;
				m.DefaultItem = true;
				cmnMain.MenuItems.Add(m);

				cmnMain.MenuItems.Add("-");

				cmnMain.MenuItems.Add("全てのスクリプトファイルを再読み込み(&R)",
					delegate(object o, EventArgs ea){ 
						// Before reloading, the script error message is cleared and the error
						// display is refreshed.
						Config.Instance.wbScript.ScriptErrorMessage = null;
						OnUserScriptError(null, EventArgs.Empty);

						LoadScripts();
					});
				cmnMain.MenuItems.Add("スクリプトフォルダを開く(&O)",
					delegate(object o, EventArgs ea){
						Common.SafeExecute("explorer.exe", "\"" + scriptFolder + "\"");
					});

				// マッチしたスクリプトがあれば
				if (!Common.IsNull(groupTab.ActiveTab.MatchedScriptNames))
				{
					// The two values are parallel "\r\n"-separated lists, so index i pairs a
					// script's display name with its file name.
					string[] scriptNames = Regex.Split(groupTab.ActiveTab.MatchedScriptNames, "\r\n");
					string[] fileNames = Regex.Split(groupTab.ActiveTab.MatchedScriptFileNames, "\r\n");

					bool separator = false;

					for(int i=0; i<scriptNames.Length; i++)
					{
						MenuItem menu = null;

						foreach(KeyValuePair<string, object> kvp in Config.Instance.ScriptMenu)
						{
							if (kvp.Key.StartsWith(fileNames[i] + ":"))
							{
								if (!separator)
								{
									cmnMain.MenuItems.Add("-");
									separator = true;
								}
								if (menu == null)
								{
									menu = cmnMain.MenuItems.Add(scriptNames[i]);
								}

								// The value is copied into a local for each iteration so that each
								// click handler calls its own object. Its "call" member is invoked
								// by reflection, and any exception is reported in a dialog.
								object script = kvp.Value;

								menu.MenuItems.Add(kvp.Key.Substring(kvp.Key.IndexOf(":") + 1),
									delegate(object o, EventArgs ea) { 
										try
										{
											script.GetType().InvokeMember("call", BindingFlags.InvokeMethod, null, script, null);
										}
										catch (Exception ex)
										{
											MessageBox.Show("命令の実行に失敗しました。\r\n\r\n"+ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
										}
									});
							}
						}
					}
				}

				if ( null != e )
				{
					cmnMain.Show(sbMain, 
						new Point(pnlExecScripts.Bounds.X + e.X,
						pnlExecScripts.Bounds.Y + e.Y),
						LeftRightAlignment.Left);
				}
				else
				{
					cmnMain.Show(sbMain, 
						new Point(pnlExecScripts.Bounds.X,
						pnlExecScripts.Bounds.Y),
						LeftRightAlignment.Left);
				}
			}
		}

		private void pnlExecScripts_MouseEnter(object sender, EventArgs e)
		{
			// The status bar shares one tooltip, which is set on enter and cleared on leave.
			ttMain.SetToolTip(sbMain, pnlExecScripts.ToolTipText);
		}

		private void pnlExecScripts_MouseLeave(object sender, EventArgs e)
		{
			ttMain.SetToolTip(sbMain, null);
		}

		private void pnlError_MouseEnter(object sender, EventArgs e)
		{
			ttMain.SetToolTip(sbMain, pnlError.ToolTipText);
		}

		private void pnlError_MouseLeave(object sender, EventArgs e)
		{
			ttMain.SetToolTip(sbMain, null);
		}

		private void sbMain_DragOver(object sender, DragEventArgs e)
		{
			// Drops are rejected by default. Only URL drags over the script panel whose URL ends
			// in ".user.js" (case-insensitive) are accepted.
			e.Effect = DragDropEffects.None;

			// パネルにドロップ かつ URLを保持
			if (object.ReferenceEquals(pnlExecScripts, sbMain.GetItemAt(sbMain.PointToClient(new Point(e.X, e.Y)))) &&
				e.Data.GetDataPresent("UniformResourceLocator") )
			{
				string strURL = e.Data.GetData(DataFormats.Text, true).ToString(); 

				if (strURL.ToLower().EndsWith(".user.js"))
				{
					e.Effect = DragDropEffects.Copy|DragDropEffects.Link;
				}
			}
		}

		private void sbMain_DragDrop(object sender, DragEventArgs e)
		{
			// ダウンロード
			if (e.Data.GetDataPresent("UniformResourceLocator"))
			{
				string strURL = e.Data.GetData(DataFormats.Text, true).ToString(); 

				if (strURL.ToLower().EndsWith(".user.js"))
				{
					// The path is built by plain concatenation, so scriptFolder is expected to end
					// with a separator.
					string savePath = scriptFolder + Path.GetFileName(strURL);

					if ( File.Exists(savePath) && DialogResult.OK !=
						MessageBox.Show(
						this,
						Path.GetFileName(strURL) + " は既に存在します。\r\n" + "上書きしますか？",
						"確認",
						MessageBoxButtons.OKCancel,
						MessageBoxIcon.Question) )
					{
						return;
					}

					Cursor.Current = Cursors.WaitCursor;

					// URLDownloadToFile returns 0 on success; the saved file is then opened in the
					// source editor. The wait cursor is reset on both paths.
					if ( 0 == Win32API.URLDownloadToFile(groupTab.ActiveTab.wb as IWebBrowser2, strURL, savePath, 0, IntPtr.Zero) )
					{
						Common.SafeExecute(
							Common.GetSourceEditor(),
							"\"" + savePath + "\"");

						Cursor.Current = Cursors.Default;
					}
					else
					{
						Cursor.Current = Cursors.Default;

						MessageBox.Show(
							"ファイルのダウンロードに失敗しました。\r\n\r\n" + strURL,
							"エラー",
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <summary>
		/// sender carries a tab's hash ID as a string. Every group is searched, and the first page
		/// that matches is selected along with its group.
		/// </summary>
		private void MigemoForm_TabChange(object sender, System.EventArgs e)
		{
			string hashID = sender as string;

			for ( int i = 0; i < this.groupTab.TabPages.Count; i++ )
			{
				BrowserTabControl tc = this.groupTab.GetTabControl(i);
				BrowserTabPage page = tc.TabFromID(hashID);
				if (page != null)
				{
					page.Selected = true;
					this.groupTab.SelectedIndex = i;
					return;
				}
			}
		}

		/// <summary>
		/// Wraps an existing browser in a new tab of the active group, copying its title and URL
		/// and the forward and back button states, then inserts the tab and selects it.
		/// </summary>
		public void AttachTab(CWebBrowser wb, bool enableForward, bool enableBack)
		{
			BrowserTabPage page = this.groupTab.ActiveTabControl.CreateTab(wb);
			page.Title = wb.LocationName;
			page.URL = wb.LocationURL;

			page.EnabledForward = enableForward;
			page.EnabledBack = enableBack;

			this.groupTab.ActiveTabControl.InsertTab(page);
			page.Selected = true;
		}
	}
}
