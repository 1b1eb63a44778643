/*
 * Routes the main window's keyboard input and runs several favorites, font size and popup menu
 * actions. OnCheckInput reads the modifiers and key code once, then tries each feature in a fixed
 * order: Shift shortcuts, Hit-a-Hint link numbering, caret movement, incremental text or link
 * search, Alt+V paste, small menu and text-field cases, and finally the Opera-style key table. The
 * first feature that claims the key sets e.Handled and returns, so the order of the blocks decides
 * which feature wins a key. The search and hint blocks share the fields _hahKey, _startKey,
 * _searchKeyword and _lastQuery across keystrokes. The favorites handlers turn menu paths into
 * URLs through Common.GetUrlFromFile and open them in the current tab, in new tabs or in a new
 * group.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Security.Cryptography;
using SHDocVw;
using fubhtml;
using callaLio;
using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;

namespace fub
{
	public partial class MainForm : System.Windows.Forms.Form
	{
			//Key入力時の処理
		private void OnCheckInput(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Each modifier is tested on its own bit of KeyData, and keyCode drops all modifier
			// bits. This way one key code can be compared against every combination below.
			bool isAlt   = ( Keys.Alt     == (e.KeyData & Keys.Alt));
			bool isCtrl  = ( Keys.Control == (e.KeyData & Keys.Control));
			bool isShift = ( Keys.Shift   == (e.KeyData & Keys.Shift));
			Keys keyCode = e.KeyData & Keys.KeyCode;

			// F5 only clears the stored script error message and does not return, so the key still
			// goes on to the browser for its normal handling.
			if (Keys.F5 == keyCode)		// Update ScriptError list
			{
				groupTab.ActiveTab.wb.ScriptErrorMessage = null;
			}

			/* Ctrle + Shift はNG(2005/02/21)
			 * クライアント用のデバッガシステムを動かしている会社があった。
			 * ビューソースでCtrl + Shiftが使われるのが原因かな。
			 */
			if (isShift && !isAlt && !isCtrl)
			{
					/* Shift + A << お気に入り */
				if (Keys.A == keyCode)
				{
					tbMain.TrackDropDownChild(btnFavorites.Items);
					e.Handled = true;
					return;
				}
					/* Shift + K << ブラウザバー(ExplorerBar or Favorites or Plugin or ToolBox) */
				if (Keys.K == keyCode)
				{
					// Shift+K first tries to focus the selected explorer-bar panel, either the
					// favorites bar or the plugin in that panel. If that panel cannot take focus,
					// it tries each toolbar plugin that does not already hold focus.
					if (pnlExplorer.Visible && !explorerBar.ContainsFocus)
					{
						PanelButton tab = explorerBar.SelectedTab;
						if (null != tab.ID)
						{
							switch (tab.ID)
							{
								case "Favorites":
									if (null != _FavoritesBar)
									{
										if (_FavoritesBar.SetFocus())
										{
											e.Handled = true;
											return;
										}
									}
									break;
								default:
									if (null != tab.Controls)
									{
										// Only the first child control of the panel is treated as
										// the plugin.
										PluginBase plugin = tab.Controls[0] as PluginBase;
										if (null != plugin)
										{
											if (plugin.SetFocus())
											{
												e.Handled = true;
												return;
											}
										}
									}
									break;
							}
						}
					}
					for (int i=0; null!=plugins && i<plugins.Length; i++)
					{
						if (plugins[i].IsToolbar && !((Control)plugins[i].Plugin).ContainsFocus)
						{
							plugins[i].Plugin.SetFocus();
							// A toolbar plugin counts as focused only if it actually holds focus
							// after SetFocus. If it does not, the loop moves on to the next
							// toolbar plugin.
							if (((Control)plugins[i].Plugin).ContainsFocus)
							{
								e.Handled = true;
								return;
							}
						}
					}
				}
					/* Shift + Z << Close URL */
				if (Keys.Z == keyCode)
				{
					tbMain.TrackDropDownChild(btnClosedURL.Items);
					e.Handled = true;
					return;
				}
			}

				//ブラウザバー・メニューにフォーカスがあれば何もしない (2005/03/23)
			if (explorerBar.ContainsFocus || reBar.ContainsFocus)
				return;

			// Hint 'hah' Key
			if (!isAlt && !isCtrl && !isShift && tbMain.captureKey == keyCode)
			{
				// Pressing the hint key while hints are already shown, or a hint key bound to
				// Return, ends hint mode. It clears the typed digits and removes the hint labels
				// from the active frame.
				if (tbMain.captureUp || Keys.Return == keyCode)
				{
					_hahKey = "";
					SetToolText("");
					tbMain.captureUp = _startKey = false;
					HtmlFunctions.RemoveHints(groupTab.ActiveFrameDocument, true);
					e.Handled = true;
					return;
				}
				else if (!groupTab.ActiveTab.IsTextEditFocus())
				{
					SetToolText("Hit-a-Hint:");
					HtmlFunctions.ShowHints(groupTab.ActiveFrameDocument);
					tbMain.captureUp = true;
					e.Handled = true;
					return;
				}
			}

			// Return with hint digits already typed, and no modifiers, opens the hinted link in a
			// new tab. The typed digits are cleared, but hint capture is not switched off here.
			if (!isAlt && !isCtrl && !isShift && tbMain.captureUp && Keys.Return == keyCode && 0 < _hahKey.Length)
			{
				_hahKey = "";
				SetToolText("");
				IHTMLDocument2 doc = groupTab.ActiveFrameDocument;
				string url = HtmlFunctions.GetHintsUrl(doc);
				if (!Common.IsNull(url))
				{
					string referrer = null;
					if (Config.Instance.GeneralOption.AddReferrer)
					{
						IHTMLLocation loc = null;
						try
						{
							loc = doc.location;
							referrer = loc.href;
							if (referrer.StartsWith("file://"))
								referrer = null;
							}
						catch
						{
						}
						finally
						{
							if (null != loc)
								Marshal.ReleaseComObject(loc);
						}
					}

					groupTab.ActiveTabControl.InsertTab(url, true, false, referrer);
					e.Handled = true;
					return;
				}
			}

			if (tbMain.captureUp || _startKey)
			{
				// MapVirtualKey turns the virtual key into its unshifted character, so digits are
				// read the same way whatever the modifiers.
				int key = Win32API.MapVirtualKey(e.KeyValue, Win32API.MAPVK_VK_TO_CHAR);
				char keyChar = (char)key;

				// Typed digits build the hint number. For example, keys 1 then 2 give "12", and
				// Back then cuts it to "1".
				if ('0'<=keyChar && keyChar<='9')
				{
					_hahKey += keyChar;
				}
				if (Keys.Back == keyCode && 0 < _hahKey.Length)
				{
					_hahKey = _hahKey.Substring(0, _hahKey.Length - 1);
				}

				// Return with digits: with Ctrl, the hinted link opens in a new tab and hint mode
				// stays active. Without Ctrl, hint mode ends and the labels are removed.
				if (Keys.Return == keyCode && 0 < _hahKey.Length)
				{
					_hahKey = "";
					SetToolText("");

					if (isCtrl)
					{
						IHTMLDocument2 doc = groupTab.ActiveFrameDocument;
						string url = HtmlFunctions.GetHintsUrl(doc);
						if (!Common.IsNull(url))
						{
							string referrer = null;
							if (Config.Instance.GeneralOption.AddReferrer)
							{
								IHTMLLocation loc = null;
								try
								{
									loc = doc.location;
									referrer = loc.href;
									if (referrer.StartsWith("file://"))
										referrer = null;
								}
								catch
								{
								}
								finally
								{
									if (null != loc)
										Marshal.ReleaseComObject(loc);
								}
							}

							groupTab.ActiveTabControl.InsertTab(url, true, false, referrer);
						}
					}
					else
					{
						tbMain.captureUp = _startKey = false;
						HtmlFunctions.RemoveHints(groupTab.ActiveFrameDocument, true);
					}
					e.Handled = true;
				}

				// The tool text and hint focus are refreshed after every key in hint mode. Only
				// digits and Back are consumed here; Return and other keys fall through to the
				// later blocks.
				SetToolText("Hit-a-Hint: " + _hahKey);
				HtmlFunctions.FocusHints(groupTab.ActiveFrameDocument, _hahKey);

				if (('0'<=keyChar && keyChar<='9') || Keys.Back == keyCode)
				{
					e.Handled = true;
					return;
				}
			}

			// キャレットキー操作 2004/01/25
			//**************************************
			if (Config.Instance.GeneralOption.UseCaretMode)
			{
					/* Config設定 = "キャレットブラウジング"
					 *	異常マルチ問題は、イベントの順序(ShowHintsでのイベント発生)が原因っぽい。
					 *	IHTMLElement3::setActive()の代わりに、window.focus()を使ったらマルチは起きなくなった。
					 */
				if (((!isAlt && !isShift && (Keys.Up==keyCode || Keys.Down==keyCode
						|| Keys.Left==keyCode || Keys.Right==keyCode || Keys.Home==keyCode || Keys.End==keyCode))
					|| (isAlt && !isCtrl && !isShift && (Keys.Home==keyCode || Keys.End==keyCode)))
					&& !groupTab.ActiveTab.IsTextEditFocus())
				{
					HtmlFunctions.MoveCaret(groupTab.ActiveFrameDocument, keyCode, isAlt, isCtrl);
					e.Handled = true;
					return;
				}
			}
			else if (isCtrl && !isAlt && !isShift)
			{
					/* Config設定 = 標準(オリジナルfub)操作
					 *   オリジナルfub(0.6.3RC2までのfub)と同じ操作です。
					 *   カーソルキーでLeft、RightのみのX方向のキャレットキー操作と、
					 *   Home、EndのY方向のキャレットキー操作は共通の処理で処理できます。
					 *
					 *   ただし、Defaultの設定でIE6.0(SP1)上でJavaScriptが使われているページでは動作しないことが多いようです。
					 */
				if (Keys.Up == keyCode || Keys.Down == keyCode || Keys.Left == keyCode || Keys.Right == keyCode || Keys.Home == keyCode || Keys.End == keyCode)
				{
					if (!groupTab.ActiveTab.IsTextEditFocus())
					{
						if (HtmlFunctions.MoveCaret(groupTab.ActiveFrameDocument, keyCode))
						{
							e.Handled = true;
							return;
						}
					}
				}
			}

			if (!isAlt && !isShift)
			{
				// Return in search mode: typed keys only trigger a search from three characters
				// on, so a shorter keyword is searched once here before leaving search mode.
				if (_IsearchMode || _LsearchMode)
				{
					if (e.KeyCode == Keys.Return)
					{
						if (_searchKeyword.Length < 3)
						{
							// When migemo is configured, the keyword is first converted by its
							// Query, and the result is what gets searched. Otherwise the keyword
							// is searched as typed.
							if (null == Config.Instance.migemo)
							{
								_lastQuery = _searchKeyword;
							}else
							{
								_lastQuery = Config.Instance.migemo.Query(_searchKeyword);
							}
							if (_IsearchMode)
							{
								// A failed search clears the current selection, so a highlight
								// from an earlier, longer match does not stay on screen.
								if (!groupTab.IncrementalSearch(_lastQuery))
								{
									groupTab.ActiveTab.ClearSelection(false);
								}
							}else
							{
								if (!groupTab.IncrementalLinkSearch(_lastQuery))
								{
									groupTab.ActiveTab.ClearSelection(false);
								}
							}
							e.Handled = true;
							ExitISearch();
							return;
						}
						else
						{
							if (Common.IsNull(groupTab.GetActiveURL()))
							{
								e.Handled = true;
								ExitISearch();
							}
							return;
						}
					}
					// Control characters such as Escape or Tab are not appended and fall through
					// to the later blocks.
					int key = Win32API.MapVirtualKey(e.KeyValue, Win32API.MAPVK_VK_TO_CHAR);
					char keyChar = (char)key;

					// コントロールキーは処理しない 2005/04/15
					// レターボックスなのに、記号扱いで処理していたのがおかしかったっぽい。
					if (!char.IsControl(keyChar))
					{
						// With Ctrl held, a digit or punctuation key is replaced by a shifted
						// symbol. The table differs when _isEnglishKey is false; for example,
						// Ctrl+2 gives '@' in that mode and '"' otherwise.
						if (isCtrl)
						{
							switch (keyChar)
							{
								case '1':
									keyChar = '!';
									break;
								case '2':
									if (_isEnglishKey)
									{
										keyChar = '@';
									}else
									{
										keyChar = '\"';
									}
									break;
								case '3':
									keyChar = '#';
									break;
								case '4':
									keyChar = '$';
									break;
								case '5':
									keyChar = '%';
									break;
								case '6':
									if (_isEnglishKey)
									{
										keyChar = '^';
									}else
									{
										keyChar = '&';
									}
									break;
								case '7':
									if (_isEnglishKey)
									{
										keyChar = '&';
									}else
									{
										keyChar = '\'';
									}
									break;
								case '8':
									if (_isEnglishKey)
									{
										keyChar = '*';
									}else
									{
										keyChar = '(';
									}
									break;
								case '9':
									if (_isEnglishKey)
									{
										keyChar = '(';
									}else
									{
										keyChar = ')';
									}
									break;
								case '0':
									if (_isEnglishKey)
									{
										keyChar = ')';
									}else
									{
										// Ctrl+0 has no symbol when _isEnglishKey is false, so the
										// key is left unhandled.
										return;
									}
									break;
								case '-':
									if (_isEnglishKey)
									{
										keyChar = '_';
									}else
									{
										keyChar = '=';
									}
									break;
								case '=':
									keyChar = '+';
									break;
								case '^':
									keyChar = '~';
									break;
								case '@':
									keyChar = '`';
									break;
								case '`':
									keyChar = '~';
									break;
								case '[':
									keyChar = '{';
									break;
								case ']':
									keyChar = '}';
									break;
								case ';':
									if (_isEnglishKey)
									{
										keyChar = ':';
									}else
									{
										keyChar = '+';
									}
									break;
								case ':':
									keyChar = '*';
									break;
								case '\'':
									keyChar = '\"';
									break;
								case ',':
									keyChar = '<';
									break;
								case '.':
									keyChar = '>';
									break;
								case '/':
									keyChar = '?';
									break;
								// Under Ctrl, letters are kept in the case MapVirtualKey returned,
								// and the two OEM keys get fixed symbols. Any other unmapped
								// character leaves the key unhandled.
								default:
									Keys keydata = e.KeyData & Keys.KeyCode;
									if (char.IsLetter(keyChar))
									{
										break;
									}
									if (Keys.OemPipe == keydata)		// 0xDC | \|
									{
										keyChar = '|';				// USでShift + \で出てくる文字
										break;
									}
									if (Keys.OemBackslash == keydata)	// 0xE2 \_
									{
										keyChar = '_';				// JP106で下線になる方
										break;
									}
									return;
							}
						}
						else
						{
							// Without Ctrl, every typed character is lowered before it is
							// appended.
							keyChar = char.ToLower(keyChar);
						}

						_searchKeyword += keyChar;
						if (_IsearchMode)
						{
							SetToolText("I-search: " + _searchKeyword);
						}else
						{
							SetToolText("L-search: " + _searchKeyword);
						}
						// From the third character on, every keystroke reruns the search with the
						// whole keyword.
						if (3 <= _searchKeyword.Length)
						{
							if (null == Config.Instance.migemo)
							{
								_lastQuery = _searchKeyword;
							}else
							{
								_lastQuery = Config.Instance.migemo.Query(_searchKeyword);
							}
							if (_IsearchMode)
							{
								if (!groupTab.IncrementalSearch(_lastQuery))
								{
									groupTab.ActiveTab.ClearSelection(false);
								}
							}else
							{
								if (!groupTab.IncrementalLinkSearch(_lastQuery))
								{
									groupTab.ActiveTab.ClearSelection(false);
								}
							}
						}
						e.Handled = true;
						return;
					}
				}
			}

			// ペースト対応 2005/04/16
			if (Keys.V == keyCode)
			{
				// Alt+V pastes clipboard text into the search keyword. Text of 1024 characters or
				// more is not added, but the current keyword is still searched again.
				if (isAlt && !isCtrl && !isShift)
				{
					if (_IsearchMode || _LsearchMode)
					{
						IDataObject data = Clipboard.GetDataObject();
						if (data.GetDataPresent(DataFormats.Text))
						{
							string clip = (string)data.GetData(DataFormats.Text);
							if (clip.Length < 1024)
							{
								_searchKeyword += clip.Trim();
							}
							if (_IsearchMode)
							{
								SetToolText("I-search: " + _searchKeyword);
							}else
							{
								SetToolText("L-search: " + _searchKeyword);
							}
							if (null == Config.Instance.migemo)
							{
								_lastQuery = _searchKeyword;
							}else
							{
								_lastQuery = Config.Instance.migemo.Query(_searchKeyword);
							}
							// Unlike typed keys, a paste reruns the search even when the keyword
							// is shorter than three characters.
							if (_IsearchMode)
							{
								if (!groupTab.IncrementalSearch(_lastQuery))
								{
									groupTab.ActiveTab.ClearSelection(false);
								}
							}else
							{
								if (!groupTab.IncrementalLinkSearch(_lastQuery))
								{
									groupTab.ActiveTab.ClearSelection(false);
								}
							}
							e.Handled = true;
							return;
						}
					}
				}
			}

			// Option (fubのプログラム構成を知らなくても書くことができます。)
			if (!isAlt && !isCtrl && isShift)
			{
					// SELECT
				if ((Keys.Up == keyCode || Keys.Down == keyCode) &&
					"SELECT" != groupTab.ActiveTab.GetActiveTagName())
				{
					Point cmnPoint = groupTab.ActiveTabControl.GetContextMenuPt(groupTab.ActiveTabControl.SelectedIndex);
					OnTabMenu(groupTab.ActiveTab, new MouseEventArgs(MouseButtons.Right, 1, cmnPoint.X, cmnPoint.Y, 0));
					e.Handled = true;
					return;
				}
			}
			else if (!isAlt && !isCtrl && !isShift)
			{
				// Back in search mode removes the last character. At three or more characters the
				// shorter keyword is searched again; below that the selection is only cleared.
				if (Keys.Back == keyCode && (_IsearchMode || _LsearchMode))
				{
					if (0 < _searchKeyword.Length)
					{
						_searchKeyword = _searchKeyword.Substring(0, _searchKeyword.Length - 1);
					}
					if (_IsearchMode)
					{
						SetToolText("I-search: " + _searchKeyword);
					}else
					{
						SetToolText("L-search: " + _searchKeyword);
					}
					if (3 <= _searchKeyword.Length)
					{
						if (null == Config.Instance.migemo)
						{
							_lastQuery = _searchKeyword;
						}else
						{
							_lastQuery = Config.Instance.migemo.Query(_searchKeyword);
						}
						if (_IsearchMode)
						{
							if (!groupTab.IncrementalSearch(_lastQuery))
							{
								groupTab.ActiveTab.ClearSelection(false);
							}
						}else
						{
							if (!groupTab.IncrementalLinkSearch(_lastQuery))
							{
								groupTab.ActiveTab.ClearSelection(false);
							}
						}
					}else
					{
						groupTab.ActiveTab.ClearSelection(false);
					}

					e.Handled = true;
					return;
				}
			}
			else if (isAlt && isCtrl && !isShift && Keys.A == keyCode)
			{
				// Ctrl+Alt+A drops down the links folder menu, but only when that menu exists.
				if (null != mnLinkFolder)
				{
					tbLink.TrackDropDownChild(mnLinkFolder.Items);
					e.Handled = true;
					return;
				}
			}
			else if (isAlt && !isCtrl && !isShift)
			{
					// Alt + Back
				if (Keys.Back == keyCode)
				{
					string tag = groupTab.ActiveTab.GetActiveTagName();
					// Alt+Back is swallowed inside INPUT and TEXTAREA elements, and Alt+Left/Right
					// only inside TEXTAREA, so they do not reach the browser.
					if ("INPUT" == tag || "TEXTAREA" == tag)
					{
							/* is Very Strange !!
							 * Alt + Backをキャンセルしないと、入力文字の調子が悪いことになった。
							 */
						e.Handled = true;
						return;
					}
				}else
					// Alt + 左右キー
				if (Keys.Left == keyCode || Keys.Right == keyCode)
				{
					if ("TEXTAREA" == groupTab.ActiveTab.GetActiveTagName())
					{
						e.Handled = true;
						return;
					}
				}
			}

			// Opera-style keys are looked up only without Alt and Shift, and only when both the
			// global option and the active tab's flag allow it. The table is loaded on first use;
			// if loading leaves it null, this block is skipped.
			if (!isAlt && !isShift && Config.Instance.GeneralOption.UseOperaKey && groupTab.ActiveTab.enableOperaKey)
			{
				if (null == _operaKey)
				{
					LoadOperaKey();
				}
				if (null != _operaKey)
				{
					for (int op=0; op<_operaKey.Length; op++)
					{
						// Each entry is matched against the full KeyData, modifiers included. A
						// match while a text field has focus returns unhandled, so the key types
						// into the field.
						if (_operaKey[op].Shortcut == e.KeyData)
						{
							if (groupTab.ActiveTab.IsTextEditFocus())
							{
								return;
							}
							// An entry without a Tag sends its SendKeys string. An invalid string
							// shows a warning and leaves the key unhandled. An entry with a Tag
							// runs that menu command through MenuItem_Click with the Tag as
							// sender.
							if (null == _operaKey[op].Tag)
							{
								if (null != _operaKey[op].SendKeys)
								{
									try
									{
										SendKeys.Send(_operaKey[op].SendKeys);
									}
									catch (Exception ex)
									{
										MessageBox.Show(this, "Opera風キー定義ファイルのSendKeysに指定された文字列が間違っています。\r\n\r\n" + ex.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
										return;
									}
									e.Handled = true;
									return;
								}
							}
							else
							{
								MenuItem_Click(_operaKey[op].Tag, EventArgs.Empty);
								e.Handled = true;
								return;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the offline menu state each time its popup opens, if the menu exists.
		/// </summary>
		private void Offline_Popup(object sender, System.EventArgs e)
		{
			if (null != this.mnOffline)
			{
				GetOfflineState();
			}
		}

		/// <summary>
		/// Checks exactly one font-size item, at index 4 minus the stored size. For example, a
		/// stored size of 2 checks item 2, and a stored size of 0 checks item 4.
		/// </summary>
		private void FontSize_Popup(object sender, System.EventArgs e)
		{
			if (null == this.mnFontSize)
				return;

			int fontSize = GetIEFontSize();			// 2 -> 相対値=0, 

			for (int i=0; i<mnFontSize.Items.Count; i++)
			{
				mnFontSize.Items[i].Checked = (i == (4 - fontSize));
			}
		}

		/// <summary>
		/// Reads the first byte of the binary IEFontSize value under the current user's key. When
		/// the key or value is missing, it returns 2.
		/// </summary>
		private int GetIEFontSize()
		{
			int fontSize = 2;

			using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\International\\Scripts\\24"))
			{
				if (null != key)
				{
					byte[] tmpSize = (byte[])key.GetValue("IEFontSize");
					if (null != tmpSize)
						fontSize = tmpSize[0];

					key.Close();
				}
			}

			return fontSize;
		}

		private void UserCSS_Popup(object sender, System.EventArgs e)
		{
			if (null != this.mnUserCSS)
			{
				mnUserCSS.Checked = GetUserCSS();
			}
		}

		/// <summary>
		/// Shows the URL of the hovered favorites file in the status bar, or clears the status bar
		/// for items without a path.
		/// </summary>
		private void mnFavoritesItem_Select(object sender, System.EventArgs e)
		{
			CommandBarItem menu;
			if (sender is CommandBarItem)
			{
				menu = (CommandBarItem)sender;

				if (null == menu.Path)
				{
					this.SetStatusText("");
					return;
				}

				this.SetStatusText(Common.GetUrlFromFile(menu.Path));
			}
		}

		private void mnFavoritesItem_Click(object sender, System.EventArgs e)
		{
			CommandBarItem menu;
			if (sender is CommandBarItem)
			{
				menu = (CommandBarItem)sender;
				OpenFavoritesItem(menu.Path);
			}
		}

		/// <summary>
		/// Opens a favorites entry. A .js file is read and run as script in the active document
		/// with the tab's hash string; a file that cannot be read or is empty does nothing. A file
		/// with no URL is handed to Common.SafeExecute.
		/// </summary>
		private void OpenFavoritesItem(string path)
		{
			if (Common.IsNull(path))	return;

			if (path.ToLower().EndsWith(".js"))
			{
				string script = null;
				try
				{
					using (StreamReader srSc = new StreamReader(path))
					{
						script = srSc.ReadToEnd();
						srSc.Close();
					}
				}
				catch
				{
				}

				if (Common.IsNull(script))
					return;

				script = ReplaceUserScript(script, Path.GetFileName(path));

				HtmlFunctions.ExecSecureScript(groupTab.ActiveDocument, script, groupTab.ActiveTab.GetHashString());
				return;
			}

			string url = Common.GetUrlFromFile(path);
			if (null != url)
			{
				// Holding Ctrl or Shift, or the right mouse button, inverts the open-in-new-tab
				// option for this click.
				bool ctrl = Config.Instance.TabOption.OpenNewFavorites;

					// Shift, Ctrl
				if (0 > Win32API.GetKeyState((int)Keys.ControlKey) || 0 > Win32API.GetKeyState((int)Keys.ShiftKey) || (Control.MouseButtons & MouseButtons.Right) == MouseButtons.Right)
				{
					ctrl = !ctrl;
				}

				// A URL containing "script:" after its first character, such as "javascript:..."
				// where the match is at index 4, always runs in the current tab instead of a new
				// one.
				if (0 < url.ToLower().IndexOf("script:") || false == ctrl)
				{
					groupTab.ActiveTab.Navigate(url);
				}else
				{
					groupTab.ActiveTabControl.InsertTab(url, false, Config.Instance.TabOption.ActiveFavorites);
				}
			}
			else
			{
				Common.SafeExecute(path);
			}
		}

		/// <summary>
		/// Opens every URL in a favorites folder, either as a new named group or as tabs in the
		/// current group. An empty or unreadable folder does nothing.
		/// </summary>
		private void mnFavoritesFolder_Click(object sender, System.EventArgs e)
		{
			CommandBarItem menu;
			if (sender is CommandBarItem)
			{
				menu = (CommandBarItem)sender;
				if (null == menu.Path)
					return;

				string[] urls = ReadFavoritesFolder(menu.Path);
				if (null == urls || 0 == urls.Length)		return;

				this.Refresh();					// add Plugin Dalog での再描画OSリソース解放バグの回避

				bool newGroup = Config.Instance.GroupTabOption.NewGroupFolder;

				// Ctrl or Shift forces the folder's URLs into the current group even when
				// new-group mode is configured.
				if (0 > Win32API.GetKeyState((int)Keys.ControlKey) || 0 > Win32API.GetKeyState((int)Keys.ShiftKey))
				{
					if (newGroup)
						newGroup = false;
				}

				if (_groupMode && newGroup)
				{
					// The group is named after the folder, and the last argument is true only when
					// the configured insert position is 0.
					groupTab.OpenGroup(Path.GetFileName(menu.Path), urls,
						Config.Instance.TabOption.ActiveFavorites, false, (0 == Config.Instance.GroupTabOption.GroupTabInsertPosition));
				}else
				{
					groupTab.ActiveTabControl.InsertTabs(urls, false, Config.Instance.TabOption.ActiveFavorites);
				}

				// Update
				this.Refresh();
			}
		}

		private void mnAddHere_Click(object sender, System.EventArgs e)
		{
			CommandBarItem menu;
			if (sender is CommandBarItem)
			{
				menu = (CommandBarItem)sender;
				if (null == menu.Path)
					return;

				this.AddFavorites(menu.Path);
			}
		}

		/// <summary>
		/// Adds the active page as a favorite. For the private config Favorites folder, or for any
		/// folder other than favoritesFolder, a save dialog writes the .url file directly.
		/// Otherwise the shell's AddFavorite dialog is used, with the dialog kept as the fallback.
		/// </summary>
		private void AddFavorites(string path)
		{
			string fileName = groupTab.ActiveTab.Title;

			object title = fileName;
			bool titleChange = (fileName != groupTab.ActiveTab.URL);

			if (favoritesFolder == Config.Instance.ConfigFilePath + "\\Favorites" || favoritesFolder != path)
			{
				dlgSave.InitialDirectory = path;
				if (titleChange || 0 > fileName.IndexOf('\\') && 0 > fileName.IndexOf('/'))
				{
					dlgSave.FileName = Common.ReplaceInvalidFileName(fileName);
				}
				else
				{
					dlgSave.FileName = Common.ReplaceInvalidFileName(Path.GetFileNameWithoutExtension(fileName));
				}
				dlgSave.Filter = "URLファイル (*.url)|*.url";
				dlgSave.Title = "お気に入りに追加";

				// _DisplayChildForm is set while the modal dialog is open and reset after it
				// closes, whatever the result.
				_DisplayChildForm = true;

				if (System.Windows.Forms.DialogResult.OK == dlgSave.ShowDialog(this))
				{
					fileName = dlgSave.FileName.Trim();
					if (!Common.IsNull(fileName))
					{
						// The shortcut is written as an INI file with the URL key under the
						// InternetShortcut section.
						Win32API.WritePrivateProfileString("InternetShortcut", "URL", groupTab.ActiveTab.URL, fileName);
					}
				}
				_DisplayChildForm = false;
			} else {
				FileSystemWatcher favoritesWatcher = null;

				try
				{
					// Win98 Que.'98/9月の記事, P.27
					SHDocVw.ShellUIHelper util = new SHDocVw.ShellUIHelperClass();

					// A watcher on .url files under the folder reports changes made while the
					// shell dialog runs. It is disabled and disposed once AddFavorite returns, and
					// set to null so the finally block does not dispose it again.
					favoritesWatcher = new FileSystemWatcher(path, "*.url");
					favoritesWatcher.IncludeSubdirectories = true;
					favoritesWatcher.Changed += new FileSystemEventHandler(favoritesWatcher_Changed);
					favoritesWatcher.EnableRaisingEvents = true;

					((SHDocVw.IShellUIHelper3)util).AddFavorite(groupTab.ActiveTab.URL, ref title);

					favoritesWatcher.EnableRaisingEvents = false;
					favoritesWatcher.Dispose();
					favoritesWatcher = null;
				}
				catch
				{
					dlgSave.InitialDirectory = path;
					if (titleChange || 0 > fileName.IndexOf('\\') && 0 > fileName.IndexOf('/'))
					{
						dlgSave.FileName = Common.ReplaceInvalidFileName(fileName);
					}
					else
					{
						dlgSave.FileName = Common.ReplaceInvalidFileName(Path.GetFileNameWithoutExtension(fileName));
					}
					dlgSave.Filter = "URLファイル (*.url)|*.url";
					dlgSave.Title = "お気に入りに追加";

					_DisplayChildForm = true;

					if (System.Windows.Forms.DialogResult.OK == dlgSave.ShowDialog(this))
					{
						fileName = dlgSave.FileName.Trim();
						if (!Common.IsNull(fileName))
						{
							if (!fileName.EndsWith(".url"))
							{
								fileName += ".url";
							}
							Win32API.WritePrivateProfileString("InternetShortcut", "URL", groupTab.ActiveTab.URL, fileName);
						}
					}
					_DisplayChildForm = false;
				}
				finally
				{
					if (null != favoritesWatcher)
					{
						favoritesWatcher.EnableRaisingEvents = false;
						favoritesWatcher.Dispose();
					}
				}
			}

			// With auto reload on, favorites are reloaded after either path, including when the
			// user cancelled.
			if (Config.Instance.FavoritesOption.AutoReload)
			{
				ReloadFavorites();
			}
		}

		// フォルダ内のURLを読み込む
		private string[] ReadFavoritesFolder(string path)
		{
			// Returns null for a missing folder. Otherwise it returns the URLs of the folder's
			// entries in the order CFavoritesOrder gives, and entries without a URL are skipped.
			if (false == System.IO.Directory.Exists(path + "\\"))
			{
				return null;
			}

			// The search key is the part of path after favoritesFolder, so path must be at least
			// as long as favoritesFolder for Substring to succeed.
			CFavoritesOrder favoritesOrder = new CFavoritesOrder(
							path,										// 開くパス
							path.Substring(favoritesFolder.Length),		// 検索キー
							Config.Instance.FavoritesOption.UseOrder,	// 並びかえの使用の有無
							false);										// 選択をサイレントにする
			if (null == favoritesOrder)
			{
				return null;
			}

			CFavoritesOrder.FavoritesOrder[] fileList = favoritesOrder.ReadFavorites(
					this.linksFolder,		// リンクフォルダのパス
					this.linksFolderName);	// リンクフォルダの名称

			ArrayList urls = new ArrayList();

			for (int i=0; i<fileList.Length; i++)
			{
				string url = Common.GetUrlFromFile(fileList[i].Path);
				if (!Common.IsNull(url))
				{
					urls.Add(url);
				}
			}

			// The result may be an empty array when no entry holds a URL. The caller treats an
			// empty array the same as null.
			return urls.ToArray(typeof(string)) as string[];
		}
	}
}
