/*
 * Builds, saves and edits the explorer side bar of the main browser window. InitExplorerBar reads
 * explorerbar.xml from the config folder and creates panel buttons for the favorites bar, web-page
 * custom panels and explorer plugins. It then adds a favorites button if the file had none, and
 * adds every explorer plugin the file did not name. SaveExplorerBar writes the buttons back in the
 * element and attribute shape that InitExplorerBar reads. Custom panels send their navigations and
 * new windows into the active tab group, and the add and update handlers create or retarget a
 * panel from the active tab's URL.
 */
namespace fub
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Drawing2D;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;

	using fubhtml;
	using callaLio;
	using Microsoft.JScript;
	using SHDocVw;

    /// <summary>
    /// MainForm の概要の説明です。
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Imports the C runtime call that reads or changes the floating-point control word; only
        /// the bits set in mask are changed to the bits in n.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
        private static extern int _controlfp(int n,int mask);
        /// <summary>
        /// Mask covering every exception-mask bit: the five low bits 0x1f plus the denormal bit
        /// 0x80000.
        /// </summary>
        private const int _MCW_EM     = 0x0008001f;
        private const int _EM_INVALID    = 0x00000010;
        private const int _EM_ZERODIVIDE = 0x00000008;
        private const int _EM_OVERFLOW   = 0x00000004;
        private const int _EM_UNDERFLOW  = 0x00000002;
        private const int _EM_INEXACT    = 0x00000001;
        private const int _EM_DENORMAL   = 0x00080000;
        private const int _RC_NEAR    = 0x00000000;
        private const int _PC_53      = 0x00010000;
        /// <summary>
        /// Round to nearest, 53-bit precision and all exceptions masked: 0x00000 | 0x10000 |
        /// 0x80000 | 0x10 | 0x8 | 0x4 | 0x2 | 0x1 = 0x0009001F.
        /// </summary>
        private const int _CW_DEFAULT = 
            _RC_NEAR | _PC_53 | _EM_DENORMAL |
            _EM_INVALID | _EM_ZERODIVIDE | _EM_OVERFLOW |
            _EM_UNDERFLOW | _EM_INEXACT;

		/// <summary>
		/// Supplies the active tab, its tab control and its document to the panel handlers below.
		/// </summary>
		private GroupTabControl	groupTab;					// グループタブ
		/// <summary>
		/// SaveExplorerBar writes the buttons in the order of its PanelButtons list, so that order
		/// is what the next InitExplorerBar rebuilds.
		/// </summary>
		private ExplorerBar		explorerBar;				// エクスプローラーバー
		/// <summary>
		/// May be null; every loop over it checks for that first.
		/// </summary>
		private PluginInfo[] plugins;

        #region Windows フォーム デザイナで生成されたコード
		private System.Windows.Forms.MenuItem cmnMetaRefresh;
		private System.Windows.Forms.StatusStrip sbMain;
		private System.Windows.Forms.ToolStripStatusLabel pnlToolStatus;		// ワイプ
		private System.Windows.Forms.ToolStripStatusLabel pnlStatus;			// ステータス
		private System.Windows.Forms.ToolStripStatusLabel pnlOffline;			// オフライン作業
		private System.Windows.Forms.ToolStripStatusLabel pnlSecurity;			// ブロックしたポップアップ
		private System.Windows.Forms.ToolStripStatusLabel pnlError;			// エラー
		private System.Windows.Forms.ToolStripStatusLabel pnlCaretMode;		// キャレットブラウズ
		private System.Windows.Forms.ToolStripProgressBar pnlProgress;		// プログレスバー
		private System.Windows.Forms.ToolStripStatusLabel pnlPercent;			// %表示
		private System.Windows.Forms.Panel pnlBody;
		private System.Windows.Forms.Panel pnlMain;
		private System.Windows.Forms.Splitter spMain;
		private System.Windows.Forms.Panel pnlExplorer;
        private System.Windows.Forms.ToolStripStatusLabel pnlExecScripts;		// スクリプトの実行
		private System.Windows.Forms.ToolTip ttMain;

		private PluginInfo mouseHookPlugin;

		/// <summary>
		/// Starts at 0, which is also what SetWindowsHookEx returns when it fails.
		/// </summary>
		private static int hHook = 0;
		/// <summary>
		/// A delegate handed to native code must stay referenced from a field, or the garbage
		/// collector may free it while the hook is still installed.
		/// </summary>
		private HookProc MouseHookProcedure;
		// マウスメッセージ用の定数
		private const int WH_MOUSE = 7;
		/// <summary>
		/// Win32 message numbers: 514 is 0x0202 and 517 is 0x0205.
		/// </summary>
		private const int WM_LBUTTONUP = 514;
		private const int WM_RBUTTONUP = 517;

		[DllImport("user32.dll", EntryPoint = "SetWindowsHookEx", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		private static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);
		[DllImport("user32.dll", EntryPoint = "UnhookWindowsHookEx", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		private static extern bool UnhookWindowsHookEx(int idHook);
		[DllImport("user32.dll", EntryPoint = "CallNextHookEx", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		private static extern int CallNextHookEx(int idHook, int nCode, IntPtr wParam, IntPtr lParam);

		private System.Windows.Forms.ContextMenu cmnTab;
        private System.Windows.Forms.MenuItem cmnClose;
        private System.Windows.Forms.MenuItem cmnLeftClose;
        private System.Windows.Forms.MenuItem cmnOtherClose;
        private System.Windows.Forms.MenuItem cmnRightClose;
        private System.Windows.Forms.MenuItem cmnTabSep1;
        private System.Windows.Forms.MenuItem cmnTabSep2;
        private System.Windows.Forms.MenuItem cmnLock;
        private System.Windows.Forms.MenuItem cmnTitleCopy;
        private System.Windows.Forms.MenuItem cmnURLCopy;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Has a backslash at both ends, so it is meant to be appended to a base folder path.
		/// </summary>
		private const string TEMP = "\\~fub_TemporaryFiles\\";
		private string Caption;
		private bool _DisplayChildForm;


		/// <summary>
		/// Windows sends this message to ask whether the session may end.
		/// </summary>
		private const int WM_QUERYENDSESSION = 0x0011;

		private bool _Closing;
		private bool _Resume;

		private readonly IconImages icons;

		//バーメニュー系
		private CommandBarItem mnOffline;
		private CommandBarItem mnFontSize;
		private CommandBarItem mnUserCSS;
		private CommandBarItem mnAddressBar;
		private CommandBarItem mnLinkBar;
		private CommandBarItem mnFilterBar;
		private CommandBarItem mnGoButton;
		private CommandBarItem mnStatusBar;
		private CommandBarItem mnExplorerBar;
		private CommandBarItem mnLinkFolder;
		private CommandBarItem mnWebSearch;
		private CommandBarItem mnOperaKeyMode;
		private CommandBarItem mnCaretMode;

		private OpenForm	frmOpen;
		private FavoritesBar _FavoritesBar;

		private XmlDocument	_searchDoc;
		private string[]	_searchList;
		private XmlDocument	_dropDoc;
		private string[]	_dropList;
		/// <summary>
		/// Starts as an empty array rather than null.
		/// </summary>
		private OperaKeyItem[] _operaKey = new OperaKeyItem[]{};

		private readonly string listFolder;
		private readonly string logFolder;
		private readonly string scriptFolder;
		private readonly string favoritesFolder;
		private readonly string linksFolder;
		private readonly string linksFolderName;
		private readonly bool _groupMode;
		private System.Windows.Forms.FormWindowState _WindowState;
		private bool _IsearchMode;
		private bool _LsearchMode;
		private bool _migemoLoaded;
		private bool _isEnglishKey;
		private bool _startKey;

		private DDEListener ddeListener;

		//バー系
		private ReBar		 reBar;
		private CommandBar	 tbMain;
		private CommandBar	 tbLink;
		private AddressBar	 tbAddress;
		private CommandBar	 tbFilter;
		private CommandBar	 cmdbarMenu;

		//ボタン系
		private CommandBarItem	btnBack;
		private CommandBarItem	btnForward;
		private CommandBarItem	btnMenu;
		private CommandBarItem	btnNew;
		private CommandBarItem	btnFavorites;
		private CommandBarItem	btnClosedURL;
		private CommandBarItem	btnExplorerBar;
		private CommandBarItem	btnFontSize;
		private CommandBarItem	btnOffline;
		private CommandBarItem	btnUserCSS;
		private CommandBarItem	btnOperaKeyMode;
		private CommandBarItem	btnCaretMode;

		private System.Windows.Forms.SaveFileDialog dlgSave;
		private System.Windows.Forms.OpenFileDialog dlgOpen;
		private System.Windows.Forms.Panel pnlRebar;
		private System.Windows.Forms.ContextMenu cmnGroup;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem cmnGroupClose;
		private System.Windows.Forms.MenuItem cmnGroupOpen;
		private System.Windows.Forms.MenuItem cmnGroupCustomize;
		private System.Windows.Forms.NotifyIcon niTray;
		private System.Windows.Forms.ContextMenu cmnTray;
		private System.Windows.Forms.MenuItem mnRestore;
		private System.Windows.Forms.MenuItem mnExit;

        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem cmnFilter;
        private System.Windows.Forms.MenuItem cmnImage;
        private System.Windows.Forms.MenuItem cmnScript;
        private System.Windows.Forms.MenuItem cmnActiveX;
        private System.Windows.Forms.MenuItem cmnJava;
        private System.Windows.Forms.MenuItem cmnVideo;
        private System.Windows.Forms.MenuItem cmnSound;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem cmnAllCheck;
        private System.Windows.Forms.MenuItem cmnReload;

		private System.Windows.Forms.MenuItem cmnPopup;
		private System.Windows.Forms.MenuItem cmnPopupStatus;
		private System.Windows.Forms.MenuItem cmnTabSep4;
        private System.Windows.Forms.MenuItem cmnMoveFirst;
        private System.Windows.Forms.MenuItem cmnMoveLast;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem cmnMerge;
        private System.Windows.Forms.MenuItem cmnMergeX;
        private System.Windows.Forms.MenuItem cmnMergeY;
        private System.Windows.Forms.ContextMenu cmnMain;

        #endregion

		private void InitExplorerBar()
		{
			PanelButton button;
			bool hasFavorites = false;
			// Starts with every explorer plugin. Each plugin matched by an element in the file is
			// removed, so only the unlisted ones are added at the end.
			ArrayList restPlugins = new ArrayList();
			for (int i = 0; plugins != null && i < plugins.Length; i++)
			{
				if (plugins[i].IsExplorer)
				{
					restPlugins.Add(plugins[i]);
				}
			}

			string configPath = Config.Instance.ConfigFilePath + "\\explorerbar.xml";
			if (File.Exists(configPath))
			{
				XmlDocument doc = new XmlDocument();
				try
				{
					doc.Load(configPath);
				}
				catch (Exception ex)
				{
					// On a load error the method returns at once, so neither the default favorites
					// button nor any plugin button is added.
					MessageBox.Show(this, "エクスプローラーバー定義ファイルがブチ壊れてます\r\n" + ex.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				XmlNodeList nodes = doc.DocumentElement.ChildNodes;
				if (nodes.Count > 0)
				{
					// Declared outside the loop, so values carry over between elements. An element
					// without a Text attribute reuses the previous element's text ("no name" for
					// the first). A CustomPanel without a URL reuses the previous value, which may
					// be a plugin element's name.
					string text = "";
					string value = "";
					for (int i = 0; i < nodes.Count; i++)
					{
						// These flags are reset for each element, unlike text and value.
						bool locked = false;
						bool searchBoxVisible = true;
						bool visible = true;
						// Comments and other non-element nodes have no attribute collection and
						// are skipped.
						if (nodes[i].Attributes == null)
						{
							continue;
						}

						XmlAttribute attr = nodes[i].Attributes["Text"];
						if (attr != null)
						{
							text = attr.InnerText;
						}
						if (Common.IsNull(text))
						{
							text = "no name";
						}
						attr = nodes[i].Attributes["Visible"];
						if (attr != null)
						{
							// Accepts "true" or "false" in any letter case; any other text throws.
							visible = System.Convert.ToBoolean(attr.InnerText);
						}

						switch (nodes[i].Name)
						{
						case "Favorites":
							hasFavorites = true;
							// The button wraps the single shared _FavoritesBar control.
							button = new PanelButton(text, nodes[i].Name, _FavoritesBar);
							button.Hidden = !visible;
							attr = nodes[i].Attributes["SearchBoxVisible"];
							if (attr != null)
							{
								// Lower-cased first, so "True" as written by SaveExplorerBar also
								// matches.
								searchBoxVisible = "true" == attr.InnerText.ToLower();
							}
							_FavoritesBar.SearchBoxVisible = searchBoxVisible;
							explorerBar.PanelButtons.Add(button);
							break;

						case "CustomPanel":
							attr = nodes[i].Attributes["URL"];
							if (attr != null)
							{
								value = attr.InnerText;
							}
							attr = nodes[i].Attributes["Locked"];
							if (attr != null)
							{
								locked = "true" == attr.InnerText.ToLower();
							}
							// Custom panels are built without an ID. SaveExplorerBar and
							// OnPanelDoubleClick treat a null ID as a custom panel.
							button = new PanelButton(text, true);
							button.Hidden = !visible;
							button.Locked = locked;
							button.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(OnPanelBeforeNavigate2);
							button.NewWindow2 += new AxSHDocVw.DWebBrowserEvents2_NewWindow2EventHandler(OnPanelNewWindow2);
							explorerBar.PanelButtons.Add(button);
							button.SetURL(value);
							break;

						default:
							// The element name is matched against the IDs of explorer plugins. The
							// first match is used, and a name with no matching plugin adds
							// nothing.
							value = nodes[i].Name;
							for (int j = 0; plugins != null && j < plugins.Length; j++)
							{
								if (plugins[j].IsExplorer && plugins[j].ID == value)
								{
									button = new PanelButton(text, value, (Control)plugins[j].Plugin);
									button.Hidden = !visible;
									explorerBar.PanelButtons.Add(button);
									// Keeps the plugin from getting a second button in the
									// leftover loop below.
									restPlugins.Remove(plugins[j]);
									break;
								}
							}
							break;
						}
					}
				}
			}

			// Ensures a favorites panel exists even without a config file or a Favorites element.
			if (!hasFavorites)
			{
				button = new PanelButton("favorites", "Favorites", _FavoritesBar);
				explorerBar.PanelButtons.Add(button);
			}

			// Leftover plugins are added visible and titled with the plugin's own Name.
			for (int i = 0; i < restPlugins.Count; i++)
			{
				PluginInfo info = restPlugins[i] as PluginInfo;
				button = new PanelButton(info.Name, info.ID, (Control)info.Plugin);
				explorerBar.PanelButtons.Add(button);
			}
		}

		private void SaveExplorerBar()
		{
			// With no buttons nothing is written, and any existing file is left as it is.
			if (0 < explorerBar.PanelButtons.Count)
			{
				// Creates or overwrites the file; the writer is only closed when every write
				// succeeds.
				XmlTextWriter writer = new XmlTextWriter(Config.Instance.ConfigFilePath + "\\explorerbar.xml", Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartElement("Panels");
				for (int i = 0; i < explorerBar.PanelButtons.Count; i++)
				{
					PanelButton button = explorerBar.PanelButtons[i];
					if (button.ID != null)
					{
						// The ID becomes the element name, which InitExplorerBar matches against
						// "Favorites" or a plugin ID.
						writer.WriteStartElement(button.ID);
						writer.WriteAttributeString("Text", button.Title);
						// Capitalized values read back correctly: Visible through
						// Convert.ToBoolean, the other flags through the lower-case comparison.
						writer.WriteAttributeString("Visible", button.Hidden ? "False" : "True");
						if ("Favorites" == button.ID)
						{
							writer.WriteAttributeString("SearchBoxVisible", _FavoritesBar.SearchBoxVisible ? "True" : "False");
						}
						writer.WriteEndElement();
					}
					else
					{
						writer.WriteStartElement("CustomPanel");
						writer.WriteAttributeString("Text", button.Title);
						writer.WriteAttributeString("URL", button.URL);
						writer.WriteAttributeString("Visible", button.Hidden ? "False" : "True");
						writer.WriteAttributeString("Locked", button.Locked ? "True" : "False");
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
				writer.Close();
			}
		}

		private void OnPanelAdd(object sender, EventArgs e)
		{
			InputForm.Instance.StartPosition = FormStartPosition.CenterParent;
			// The active tab's title is offered as the default panel name.
			InputForm.Instance.SetText("パネルの追加", "パネル名を入力してください。", groupTab.ActiveTab.Title);
			if (DialogResult.OK == InputForm.Instance.ShowDialog(this))
			{
				string title = InputForm.Instance.InputText;
				// An empty name cancels the add, just as the Cancel button does.
				if (!Common.IsNull(title))
				{
					PanelButton button = new PanelButton(title, true);
					button.BeforeNavigate2 += new AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2EventHandler(OnPanelBeforeNavigate2);
					button.NewWindow2 += new AxSHDocVw.DWebBrowserEvents2_NewWindow2EventHandler(OnPanelNewWindow2);
					explorerBar.PanelButtons.Add(button);
					// The new panel is added before it navigates, and it shows the page of the
					// active tab.
					button.Navigate(groupTab.ActiveTab.URL);
				}
			}
		}

		private void OnPanelUpdate(object sender, EventArgs e)
		{
			InputForm.Instance.StartPosition = FormStartPosition.CenterParent;
			InputForm.Instance.SetText("パネルの更新", "パネル名を入力してください。", groupTab.ActiveTab.Title);
			if (DialogResult.OK == InputForm.Instance.ShowDialog(this))
			{
				string title = InputForm.Instance.InputText;
				if (!Common.IsNull(title))
				{
					// ContextIndex selects the panel whose context menu was opened. The rename and
					// reload apply to that panel, not to the selected one.
					explorerBar.PanelButtons[explorerBar.ContextIndex].Title = title;
					explorerBar.PanelButtons[explorerBar.ContextIndex].Navigate(groupTab.ActiveTab.URL);
				}
			}
		}

		private void OnPanelDoubleClick(object sender, MouseEventArgs e)
		{
			PanelButton button = sender as PanelButton;
			if (button == null)
			{
				return;
			}
			// A custom panel reloads its web page.
			if (button.ID == null)
			{
				button.Reload();
				return;
			}
			// The favorites panel ignores double clicks. A plugin panel reloads if its first child
			// control is a PluginBase.
			if ("Favorites" != button.ID)
			{
				PluginBase plugin = button.Controls[0] as PluginBase;
				if (plugin != null)
				{
					plugin.Reload();
				}
			}
		}

		private void OnPanelBeforeNavigate2(object sender, AxSHDocVw.DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			// Every navigation starting in a custom panel either opens a tab or, for the script
			// scheme, joins the panel to the active page.
			string url = (string)e.uRL;
			if (url.StartsWith("fubscript:"))
			{
				// Reads the document of the selected explorer panel, not of the sender.
				IHTMLDocument2 panelDocument = explorerBar.SelectedTab.wb.Document as IHTMLDocument2;
				IHTMLDocument2 activeDocument = groupTab.ActiveDocument;
				if (activeDocument != null && panelDocument != null)
				{
					// Sets the panel window's opener to the active tab's document, so the panel's
					// script can reach that page. Nothing happens when either document is missing.
					panelDocument.parentWindow.opener = activeDocument;
				}
				return;
			}
			// Any other URL opens in a new tab of the active tab control.
			groupTab.ActiveTabControl.InsertTab(url, false, false);
		}

		private void OnPanelNewWindow2(object sender, AxSHDocVw.DWebBrowserEvents2_NewWindow2Event e)
		{
			BrowserTabPage tab = groupTab.ActiveTab;
			// A blank active tab is reused: returning its browser object makes the new window load
			// in that tab.
			if (tab.URL == "about:blank")
			{
				e.ppDisp = tab.wb.Application;
				return;
			}
			// Otherwise a new tab is created, and its browser object is handed back before the tab
			// is inserted, so the new window's page loads into that tab.
			tab = groupTab.ActiveTabControl.CreateTab();
			e.ppDisp = tab.wb.Application;
			groupTab.ActiveTabControl.InsertTab(tab);
		}

		private void OnFloatingModeChanged(object sender, EventArgs e)
		{
			// Z-order decides how the docked sibling panels share space and which one is drawn on
			// top. Floating mode sends pnlMain to the back, and docked mode brings it to the
			// front.
			if (Config.Instance.SidebarOption.FloatingMode)
			{
				pnlMain.SendToBack();
				return;
			}
			pnlMain.BringToFront();
		}
    }
}
