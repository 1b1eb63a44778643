/*
 * Shows the favorites folder as a tree and applies each tree action to the file system. Folder
 * nodes carry a Tag path ending in a backslash, and item nodes carry a file path. Rename, delete,
 * URL change and drag-and-drop change files or folders on disk first, then update the node, then
 * tell the host through the public delegate fields. The search box gathers matching leaf nodes
 * into a list that the arrow keys step through. Pressing Enter again with the same text opens the
 * current selection.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace fub
{
    /// <summary>
    /// Favorites フォルダを表示するコントロール
    /// </summary>
    public class FavoritesBar : System.Windows.Forms.UserControl
    {
		/// <summary>
		/// These are plain delegate fields, not events, so assigning one replaces any earlier
		/// handler; each call site checks for null first.
		/// </summary>
		public Common.fubOpenItemEventHandler		 OpenItem;
        public Common.fubRequestDataEventHandler	 AddFavoritesItem;
        public Common.fubRequestDataEventHandler	 RemoveFavoritesItem;
        public Common.fubRequestDataEventHandler	 RenameFavoritesItem;
		public  AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEventHandler	 StatusTextChange;
		/// <summary>
		/// The constructor appends a backslash. Drag-and-drop trims it off again and uses the
		/// folder as the drop target when the drop is not on a node.
		/// </summary>
		private string			 _favoritesFolder;
		/// <summary>
		/// Null until the first search. It then holds the matching leaf nodes in tree order, and
		/// Up/Down move through that order.
		/// </summary>
		private ArrayList		 _searchNode;
		internal System.Windows.Forms.TreeView tvFavorites;
		public  System.Windows.Forms.ImageList ilFavorites;
		/// <summary>
		/// Lowercased key of the last search. Entering the same key again opens the selected node
		/// instead of searching again.
		/// </summary>
		private string			 _lastSearchText = "";
		/// <summary>
		/// Starts true to match the designer, where the search panel is visible and the menu item
		/// is checked.
		/// </summary>
		private bool			 _SearchBoxVisible = true;
		public  ArrayList		ImageInfo = new ArrayList();

        public FavoritesBar(string favoritesFolder)
        {
            InitializeComponent();

            // Example: "C:\Fav" becomes "C:\Fav\", the same form folder Tags use.
            _favoritesFolder = favoritesFolder + @"\";
        }

		protected override void Dispose(bool disposing)
		{
			if(disposing && components!=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
 
        #region Component Designer generated code
        /// <summary> 
        /// 必要なデザイナ変数です。 
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ContextMenu cmnFavoritesBar;
		private System.Windows.Forms.MenuItem cmnFolderOpen;
		private System.Windows.Forms.MenuItem cmnRename;
		private System.Windows.Forms.MenuItem cmnDelete;
		private System.Windows.Forms.MenuItem cmnFolderOpenSep;
		private System.Windows.Forms.Panel pnlSearch;
		private System.Windows.Forms.TextBox txtSearch;
		private System.Windows.Forms.MenuItem cmnSearchBox;
		private System.Windows.Forms.Label lbl;
		private System.Windows.Forms.MenuItem cmnSep1;
		private System.Windows.Forms.MenuItem cmnSep2;
		private System.Windows.Forms.MenuItem cmnURL;
     
        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.tvFavorites = new System.Windows.Forms.TreeView();
			this.cmnFavoritesBar = new System.Windows.Forms.ContextMenu();
			this.cmnFolderOpen = new System.Windows.Forms.MenuItem();
			this.cmnFolderOpenSep = new System.Windows.Forms.MenuItem();
			this.cmnRename = new System.Windows.Forms.MenuItem();
			this.cmnURL = new System.Windows.Forms.MenuItem();
			this.cmnSep1 = new System.Windows.Forms.MenuItem();
			this.cmnDelete = new System.Windows.Forms.MenuItem();
			this.cmnSep2 = new System.Windows.Forms.MenuItem();
			this.cmnSearchBox = new System.Windows.Forms.MenuItem();
			this.ilFavorites = new System.Windows.Forms.ImageList(this.components);
			this.pnlSearch = new System.Windows.Forms.Panel();
			this.txtSearch = new System.Windows.Forms.TextBox();
			this.lbl = new System.Windows.Forms.Label();
			this.pnlSearch.SuspendLayout();
			this.SuspendLayout();
			// 
			// tvFavorites
			// 
			this.tvFavorites.AllowDrop = true;
			this.tvFavorites.ContextMenu = this.cmnFavoritesBar;
			this.tvFavorites.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvFavorites.FullRowSelect = true;
			this.tvFavorites.HideSelection = false;
			this.tvFavorites.HotTracking = true;
			this.tvFavorites.ImageIndex = 0;
			this.tvFavorites.ImageList = this.ilFavorites;
			this.tvFavorites.Indent = 19;
			this.tvFavorites.Location = new System.Drawing.Point(0, 22);
			this.tvFavorites.Name = "tvFavorites";
			this.tvFavorites.SelectedImageIndex = 0;
			this.tvFavorites.ShowLines = false;
			this.tvFavorites.ShowNodeToolTips = true;
			this.tvFavorites.ShowPlusMinus = false;
			this.tvFavorites.ShowRootLines = false;
			this.tvFavorites.Size = new System.Drawing.Size(192, 446);
			this.tvFavorites.TabIndex = 1;
			this.tvFavorites.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvFavorites_DragDrop);
			this.tvFavorites.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFavorites_BeforeExpand);
			this.tvFavorites.DragOver += new System.Windows.Forms.DragEventHandler(this.tvFavorites_DragOver);
			this.tvFavorites.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFavorites_BeforeCollapse);
			this.tvFavorites.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvFavorites_AfterLabelEdit);
			this.tvFavorites.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvFavorites_AfterSelect);
			this.tvFavorites.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvFavorites_MouseUp);
			this.tvFavorites.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tvFavorites_KeyPress);
			this.tvFavorites.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvFavorites_DragEnter);
			this.tvFavorites.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvFavorites_KeyDown);
			this.tvFavorites.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvFavorites_MouseDown);
			// 
			// cmnFavoritesBar
			// 
			this.cmnFavoritesBar.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.cmnFolderOpen,
																							this.cmnFolderOpenSep,
																							this.cmnRename,
																							this.cmnURL,
																							this.cmnSep1,
																							this.cmnDelete,
																							this.cmnSep2,
																							this.cmnSearchBox});
			this.cmnFavoritesBar.Popup += new System.EventHandler(this.cmnFavoritesBar_Popup);
			// 
			// cmnFolderOpen
			// 
			this.cmnFolderOpen.Index = 0;
			this.cmnFolderOpen.Text = "フォルダ配下を全て開く(&A)";
			this.cmnFolderOpen.Click += new System.EventHandler(this.cmnFolderOpen_Click);
			// 
			// cmnFolderOpenSep
			// 
			this.cmnFolderOpenSep.Index = 1;
			this.cmnFolderOpenSep.Text = "-";
			// 
			// cmnRename
			// 
			this.cmnRename.Index = 2;
			this.cmnRename.Text = "名前の変更(&M)";
			this.cmnRename.Click += new System.EventHandler(this.cmnRename_Click);
			// 
			// cmnURL
			// 
			this.cmnURL.Index = 3;
			this.cmnURL.Text = "URLの変更(&U)";
			this.cmnURL.Click += new System.EventHandler(this.cmnURL_Click);
			// 
			// cmnSep1
			// 
			this.cmnSep1.Index = 4;
			this.cmnSep1.Text = "-";
			// 
			// cmnDelete
			// 
			this.cmnDelete.Index = 5;
			this.cmnDelete.Text = "削除(&D)";
			this.cmnDelete.Click += new System.EventHandler(this.cmnDelete_Click);
			// 
			// cmnSep2
			// 
			this.cmnSep2.Index = 6;
			this.cmnSep2.Text = "-";
			// 
			// cmnSearchBox
			// 
			this.cmnSearchBox.Checked = true;
			this.cmnSearchBox.Index = 7;
			this.cmnSearchBox.Text = "検索ボックス(&S)";
			this.cmnSearchBox.Click += new System.EventHandler(this.cmnSearchBox_Click);
			// 
			// ilFavorites
			// 
			this.ilFavorites.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.ilFavorites.ImageSize = new System.Drawing.Size(16, 16);
			this.ilFavorites.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pnlSearch
			// 
			this.pnlSearch.Controls.Add(this.txtSearch);
			this.pnlSearch.Controls.Add(this.lbl);
			this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlSearch.Location = new System.Drawing.Point(0, 0);
			this.pnlSearch.Name = "pnlSearch";
			this.pnlSearch.Size = new System.Drawing.Size(192, 22);
			this.pnlSearch.TabIndex = 0;
			this.pnlSearch.Resize += new System.EventHandler(this.pnlSearch_Resize);
			// 
			// txtSearch
			// 
			this.txtSearch.Location = new System.Drawing.Point(44, 0);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new System.Drawing.Size(148, 19);
			this.txtSearch.TabIndex = 1;
			this.txtSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSearch_KeyPress);
			this.txtSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearch_KeyDown);
			// 
			// lbl
			// 
			this.lbl.AutoSize = true;
			this.lbl.Location = new System.Drawing.Point(0, 0);
			this.lbl.Name = "lbl";
			this.lbl.Size = new System.Drawing.Size(44, 12);
			this.lbl.TabIndex = 0;
			this.lbl.Text = "検索(&K)";
			this.lbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbl.Resize += new System.EventHandler(this.lbl_Resize);
			// 
			// FavoritesBar
			// 
			this.Controls.Add(this.tvFavorites);
			this.Controls.Add(this.pnlSearch);
			this.DoubleBuffered = true;
			this.Name = "FavoritesBar";
			this.Size = new System.Drawing.Size(192, 468);
			this.VisibleChanged += new System.EventHandler(this.FavoritesBar_VisibleChanged);
			this.pnlSearch.ResumeLayout(false);
			this.pnlSearch.PerformLayout();
			this.ResumeLayout(false);

		}
        #endregion
 
		public bool SearchBoxVisible
		{
			get { return _SearchBoxVisible; }
			set
			{
				if(_SearchBoxVisible==value){return;}
				// One assignment keeps the panel, the menu check mark and the field in step.
				pnlSearch.Visible=cmnSearchBox.Checked=_SearchBoxVisible=value;
			}
		}

		private void tvFavorites_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Selecting on press makes the context menu and the release handler act on the node
			// under the pointer. Pressing on empty space clears the selection.
			tvFavorites.SelectedNode=tvFavorites.GetNodeAt(e.X,e.Y);
		}

		private void tvFavorites_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(MouseButtons.Left!=e.Button) {return;}
			TreeNode trnode=tvFavorites.GetNodeAt(e.X,e.Y);
			if(trnode==null){return;}
			// Opens only when the button is released on the node selected at press, so a press
			// that drifts to another node does nothing. It reuses the Enter handling.
			if(!object.ReferenceEquals(trnode,tvFavorites.SelectedNode)){return;}
			tvFavorites_KeyPress(sender,new KeyPressEventArgs('\r'));
		}

		private void tvFavorites_BeforeCollapse(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// The icon is swapped before the state changes: image index 0 while collapsed.
			e.Node.ImageIndex=e.Node.SelectedImageIndex=0;
		}

		private void tvFavorites_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Image index 1 while expanded.
			e.Node.ImageIndex=e.Node.SelectedImageIndex=1;
		}

		private void cmnFolderOpen_Click(object sender, System.EventArgs e)
		{
			// Only direct children are read, not deeper levels. Children for which no URL is found
			// are skipped, and nothing is raised if none have one.
			if((null!=OpenItem)
			&& (null!=tvFavorites.SelectedNode)
			&& (0<tvFavorites.SelectedNode.Nodes.Count))
			{
				ArrayList al;
				al=new ArrayList();

				string path;
				for(int i=0;i<tvFavorites.SelectedNode.Nodes.Count;i++)
				{
					path=Common.GetUrlFromFile((string)tvFavorites.SelectedNode.Nodes[i].Tag);
					if(!Common.IsNull(path)){al.Add(path);}
				}
				if(al.Count==0){return;}

				// Event title is the folder name: "C:\Fav\News\" loses its trailing backslash, and
				// GetFileName gives "News".
				path=(string)tvFavorites.SelectedNode.Tag;
				OpenItem(this,new Common.fubOpenItemEvent(
						System.IO.Path.GetFileName(path.Substring(0,path.Length-1)),
					(string[])al.ToArray(typeof(string)))
					);
			}
		}

		private void cmnRename_Click(object sender, System.EventArgs e)
		{
			if(null==tvFavorites.SelectedNode){return;}
			// Label editing is switched on only for this edit; AfterLabelEdit switches it off
			// again.
			tvFavorites.LabelEdit=true;
			tvFavorites.SelectedNode.BeginEdit();
		}

		private void cmnURL_Click(object sender, System.EventArgs e)
		{
			if(null==tvFavorites.SelectedNode){return;}
			string URL;
			URL=Common.GetUrlFromFile((string)tvFavorites.SelectedNode.Tag);
			
			InputForm.Instance.SetText("URLの変更","新しいURLを入力してください。",URL);
			if(DialogResult.OK==InputForm.Instance.ShowDialog(this))
			{
				URL=InputForm.Instance.InputText;
				if(!Common.IsNull(URL))
				{
					// Rewrites the URL key in the InternetShortcut section of the selected file.
					// Empty input leaves the file unchanged.
					Win32API.WritePrivateProfileString("InternetShortcut","URL",URL,
						(string)(tvFavorites.SelectedNode.Tag));
				}
			}
			tvFavorites.Focus();
		}

		private void cmnDelete_Click(object sender, System.EventArgs e)
		{
			if(null==tvFavorites.SelectedNode){return;}
			if(DialogResult.OK!=	MessageBox.Show(this,
				"'" + tvFavorites.SelectedNode.Text + "'を削除します。\r\nよろしいですか？",
				"削除",MessageBoxButtons.OKCancel,MessageBoxIcon.Question))
			{
				tvFavorites.Focus();
				return;
			}
			
			string path=(string)tvFavorites.SelectedNode.Tag;
			// A Tag ending in a backslash marks a folder, which is removed with everything under
			// it.
			if(path.EndsWith(@"\"))
			{
				//フォルダなら配下の項目も含めて削除
				System.IO.Directory.Delete(path,true);
				// The trailing backslash is dropped so listeners get the same path form for
				// folders and files.
				path=path.Substring(0,path.Length-1);
			}
			else
			{
				System.IO.File.Delete(path);
			}

			tvFavorites.SelectedNode.Remove();
			if(null!=RemoveFavoritesItem){RemoveFavoritesItem(sender,new Common.fubRequestDataEvent(path));}

			tvFavorites.Focus();
		}

		private void tvFavorites_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// e.Label is null when the edit ends without a change, and that case is cancelled.
			tvFavorites.LabelEdit=false;
			if(Common.IsNull(e.Label)){e.CancelEdit=true;return;}

			//名前を変更
			string oldfile=(string)tvFavorites.SelectedNode.Tag;
		
			if(oldfile.EndsWith(@"\"))
			{
				// Example: "C:\Fav\News\" becomes "C:\Fav\News", the parent is "C:\Fav", and label
				// "Sports" gives "C:\Fav\Sports".
				oldfile=oldfile.TrimEnd(new char[]{'\\'});
				string path=oldfile.Substring(0,oldfile.LastIndexOf('\\'));
				path=oldfile.Substring(0,oldfile.LastIndexOf('\\'));
				path=path + @"\" + e.Label;

				// An unchanged name is cancelled, so no move is tried and nothing is raised.
				if(oldfile==path){e.CancelEdit=true;return;}
				try
				{
					System.IO.Directory.Move(oldfile,path);
				}
				catch(System.Exception ex)
				{
					// Cancelling puts the old label back so the tree still matches the disk.
					e.CancelEdit=true;
					MessageBox.Show(this,
						"名前の変更に失敗しました\r\n" + ex.Message,
						"エラー",MessageBoxButtons.OK,MessageBoxIcon.Hand);
					tvFavorites.Focus();
					return;
				}
				//フォルダの場合、配下のアイテムのパスも新しいフォルダに付け替える
				UpdateChildTags(tvFavorites.SelectedNode,oldfile + @"\",path + @"\");
				// Children are rebased before the folder's own Tag changes. Listeners get one
				// string in the form "old>new".
				tvFavorites.SelectedNode.Tag=path + @"\";
				if(null!=RenameFavoritesItem)
				{
					RenameFavoritesItem(sender,new Common.fubRequestDataEvent(oldfile + ">" + path));
				}
			}
			else
			{
				// The label replaces only the base name and the extension is kept: "C:\Fav\a.url"
				// with label "b" gives "C:\Fav\b.url".
				string path=oldfile.Substring(0,oldfile.LastIndexOf('\\'));
				string ext=System.IO.Path.GetExtension(oldfile);
				path=path + @"\" + e.Label;
				if(oldfile==path + ext){e.CancelEdit=true;return;}
				try
				{
					System.IO.File.Move(oldfile,path+ext);
				}
				catch(System.Exception ex)
				{
					e.CancelEdit=true;
					MessageBox.Show(this,
						"名前の変更に失敗しました\r\n" + ex.Message,
						"エラー",MessageBoxButtons.OK,MessageBoxIcon.Hand);
					tvFavorites.Focus();
					return;
				}
				path+=ext;
				tvFavorites.SelectedNode.Tag=path;
				if(null!=RenameFavoritesItem)
				{
					RenameFavoritesItem(sender,new Common.fubRequestDataEvent(oldfile + ">" + path));
				}
			}
		}

		private void UpdateChildTags(TreeNode node,string oldprefix,string newprefix)
		{
			// Recurses through every level. Example: "C:\Fav\News\x.url" with prefixes
			// "C:\Fav\News\" and "C:\Fav\Sports\" becomes "C:\Fav\Sports\x.url". Nodes without the
			// prefix keep their Tag, but their children are still visited.
			foreach(TreeNode child in node.Nodes)
			{
				string tag=child.Tag as string;
				if(tag!=null && tag.StartsWith(oldprefix,StringComparison.Ordinal))
				{
					child.Tag=newprefix + tag.Substring(oldprefix.Length);
				}
				UpdateChildTags(child,oldprefix,newprefix);
			}
		}

		private void tvFavorites_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if('\r'==e.KeyChar)
			{
				TreeNode trnode;
				trnode=tvFavorites.SelectedNode;
				if(null!=trnode)
				{
					e.Handled=true;
					string path=(string)trnode.Tag;
		
					//フォルダであれば開く(閉じる)
					if(path.EndsWith(@"\"))
					{
						// BeginUpdate/EndUpdate hide the collapse-all and re-expand steps so only
						// the final state is drawn.
						tvFavorites.BeginUpdate();
						trnode.Toggle();
						// With CloseOtherFolder set, opening a folder collapses all others and
						// leaves only the chain down to it open.
						if(trnode.IsExpanded && Config.Instance.FavoritesOption.CloseOtherFolder)
						{
							tvFavorites.CollapseAll();
							tvFavorites.SelectedNode=trnode;
							// Walks from the node up to the root and expands each ancestor, since
							// CollapseAll closed them.
							for(;trnode!=null;trnode=trnode.Parent){trnode.Expand();}
						}
						tvFavorites.EndUpdate();
						return;
					}

					// Any non-folder Tag goes to the host as a path to open.
					if(null!=OpenItem){OpenItem(this,new Common.fubOpenItemEvent(path,false));}
				}
			}
		}

		private void tvFavorites_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Accepts a single tab, a list of tabs or dropped files, always as a copy. Any other
			// data leaves the effect unset, and DragOver then ignores it.
			if(e.Data.GetDataPresent(typeof(BrowserTabPage)))
			{
				e.Effect=DragDropEffects.Copy;
			}
			else if(e.Data.GetDataPresent(typeof(ArrayList)))
			{
				e.Effect=DragDropEffects.Copy;
			}
			else if(e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effect=DragDropEffects.Copy;
			}
		}

		private void tvFavorites_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			TreeNode trnode=tvFavorites.GetNodeAt(tvFavorites.PointToClient(new Point(e.X,e.Y)));
			tvFavorites.SelectedNode=null;
			// The target folder is chosen here. A folder node means that folder, an item means its
			// parent folder, and empty space or a top-level item means the favorites root. The
			// selection is moved to show the target.
			string path=_favoritesFolder.TrimEnd(new char[]{'\\'});
			if(null!=trnode)
			{
				string nodepath=(string)trnode.Tag;
				if(nodepath.EndsWith(@"\"))
				{
					tvFavorites.SelectedNode=trnode;
					path=nodepath.TrimEnd(new char[]{'\\'});
				}
				else
				{
					if(null!=trnode.Parent)
					{
						tvFavorites.SelectedNode=trnode.Parent;
						nodepath=(string)tvFavorites.SelectedNode.Tag;
						path=nodepath.TrimEnd(new char[]{'\\'});
					}
				}
			}

			if(e.Data.GetDataPresent(typeof(BrowserTabPage)))
			{
				//BrowserTabPage
				BrowserTabPage btpage;
				btpage=(BrowserTabPage)e.Data.GetData(typeof(BrowserTabPage));
			
				// The tab title is made into a file name and written as a .url shortcut in "sjis"
				// encoding. An existing file is overwritten only after OK.
				string filename=Common.ReplaceInvalidFileName(btpage.Title);
				string url=btpage.wb.LocationURL;

				//重複チェック
				string failpath=path+@"\"+filename+".url";
				if(System.IO.File.Exists(failpath))
				{
					if(DialogResult.OK!=MessageBox.Show(this,
						filename + " は既に存在します。\r\n上書きしますか？","確認",MessageBoxButtons.OKCancel,MessageBoxIcon.Question))
					{
						tvFavorites.Focus();
						return;
					}
				}

				using(StreamWriter sw = new StreamWriter(failpath, false, System.Text.Encoding.GetEncoding("sjis"))){
					sw.WriteLine("[InternetShortcut]");
					sw.WriteLine("URL="+url);
					sw.Close();
				}
			}
			else if(e.Data.GetDataPresent(typeof(ArrayList)))
			{
				//BrowserTabPageの配列
				ArrayList alBtpage=(ArrayList)e.Data.GetData(typeof(ArrayList));
				// For several tabs, No skips one tab, and Cancel stops the rest and also skips the
				// AddFavoritesItem notice.
				for(int i=0;i<alBtpage.Count;i++)
				{
					BrowserTabPage btpage;
					btpage=alBtpage[i] as BrowserTabPage;
					if(null!=btpage)
					{
						// The tab's multi-select mark is cleared whether or not it gets written.
						btpage.MultiSelected=false;
						string filename=Common.ReplaceInvalidFileName(btpage.Title);
						string url=btpage.wb.LocationURL;

						//重複チェック
						string failpath=path+@"\"+filename+".url";
						if(System.IO.File.Exists(failpath))
						{
							DialogResult ret=MessageBox.Show(this,
								filename + " は既に存在します。\r\n上書きしますか？","確認",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
							switch(ret){
							case DialogResult.Cancel:	return;
							case DialogResult.No:		continue;
							}
						}

						using(StreamWriter sw = new StreamWriter(failpath, false, System.Text.Encoding.GetEncoding("sjis"))){
							sw.WriteLine("[InternetShortcut]");
							sw.WriteLine("URL="+url);
							sw.Close();
						}
					}
				}
			}
			else if(e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				//ファイルのドロップ
				string[] filenames=(string[])e.Data.GetData(DataFormats.FileDrop);
				for(int i=0;i<filenames.Length;i++)
				{
					string filename=System.IO.Path.GetFileName(filenames[i]);
					// Dropped folders are skipped. Files are copied under their own names,
					// overwriting only after Yes.
					if(System.IO.Directory.Exists(filenames[i])){continue;}
					//重複チェック
					if(System.IO.File.Exists(path+@"\"+ System.IO.Path.GetFileName(filenames[i])))
					{
						DialogResult ret=MessageBox.Show(this,
							path+@"\"+filename+" は既に存在します。\r\n上書きしますか？",
							"確認",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question);
						switch(ret){
						case DialogResult.Cancel:	return;
						case DialogResult.No:		continue;
						}
					}
					System.IO.File.Copy(filenames[i],
						path + @"\" + System.IO.Path.GetFileName(filenames[i]),
						true);
				}
				tvFavorites.Focus();
			}

			// Listeners get the target folder without its trailing backslash.
			if(AddFavoritesItem!=null) {AddFavoritesItem(sender,new Common.fubRequestDataEvent(path));}
		}

		private void tvFavorites_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Drags rejected by DragEnter get no highlight, hint or scrolling.
			if(e.Effect==DragDropEffects.None){return;}
            
			Point pt=tvFavorites.PointToClient(new Point(e.X,e.Y));
			TreeNode trnode=tvFavorites.GetNodeAt(pt);
			if(null!=trnode)
			{
				if(StatusTextChange!=null)
				{
					string statustxt="";
					//このノードが展開されていなければ
					if(!trnode.IsExpanded && 0!=trnode.Nodes.Count)
					{
						//"Ctrlキーを押すとフォルダを開きます"を表示
						statustxt="Ctrlキーを押すとフォルダを開きます";
					}
					StatusTextChange(this,new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent(statustxt));
				}
				string path=(string)trnode.Tag;
				if(path.EndsWith(@"\"))
				{
					// While dragging, the selection follows the pointer to the folder that would
					// receive the drop. GetKeyState returns a negative value while the key is
					// down.
					tvFavorites.SelectedNode=trnode;
					//Ctrlキーが押されていたら
					if(0>Win32API.GetKeyState(17)	//Ctrl
					|| 0>Win32API.GetKeyState(16))	//Shift
					{
						//展開する
						if(trnode.Nodes.Count>0 && !trnode.IsExpanded){trnode.Expand();}
					}
				}
				else
				{
					// Over an item the parent is highlighted. For a top-level item that is null,
					// which matches the root being the target.
					tvFavorites.SelectedNode=trnode.Parent;
				}
			}
			else
			{
				tvFavorites.SelectedNode=null;
				//スクロールしちゃうぞっ
                if (pt.Y < 20)
                {
					const int WM_VSCROLL = 0x0115;
					const int SB_LINEUP = 0;
					Win32API.PostMessage(this.tvFavorites.Handle, WM_VSCROLL, SB_LINEUP, 0);
                }
                else if (tvFavorites.Height - pt.Y < 20)
                {
					const int WM_VSCROLL = 0x0115;
					const int SB_LINEDOWN = 1;
					Win32API.PostMessage(this.tvFavorites.Handle, WM_VSCROLL, SB_LINEDOWN, 0);
                }
			}
		}

		private void tvFavorites_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			string path=(string)e.Node.Tag;
			// Folders clear the status text; items show the URL read from their file.
			if(path.EndsWith(@"\")){path="";}
			else
			{
				path=Common.GetUrlFromFile(path);
			}
			
			if(StatusTextChange!=null)
			{
				StatusTextChange(this,new AxSHDocVw.DWebBrowserEvents2_StatusTextChangeEvent(path));
			}
		}

		private void FavoritesBar_VisibleChanged(object sender, System.EventArgs e)
		{
			// Focus goes to the tree whenever the bar is shown.
			if(this.Visible){this.tvFavorites.Focus();}
		}

		private void txtSearch_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch(e.KeyData)
			{
			case Keys.Return:			//検索/1つの場合はオープン
				e.Handled=true;
				// Blank or whitespace-only input does nothing. Matching is case-insensitive
				// because both sides are lowercased.
				string key=txtSearch.Text.Trim();
				if(Common.IsNull(key)){break;}
				e.Handled=true;
				string keylow=key.ToLower();
				if(_lastSearchText==keylow)
				{
					//再検索(１つの場合はオープン）
					tvFavorites_KeyPress(null,new KeyPressEventArgs('\r'));
					return;
				}

				_lastSearchText=keylow;
				Cursor.Current=Cursors.WaitCursor;
				_searchNode=new ArrayList();
				// A new search walks every root, replaces the hit list and selects the first hit.
				// If there are no hits, the selection stays where it was.
				for(int i=0;i<tvFavorites.Nodes.Count;i++)
				{
					SearchFavorites(tvFavorites.Nodes[i],keylow);
				}
				if(0<_searchNode.Count)
				{
					tvFavorites.SelectedNode=_searchNode[0] as TreeNode;
				}

				Cursor.Current=Cursors.Default;
				break;
            case Keys.Up:				//選択をひとつ上へ
            case Keys.Down:				//選択をひとつ下へ
                e.Handled = true;
                if (null == _searchNode) { return; }
				if(0==_searchNode.Count){return;}
                if (null == tvFavorites.SelectedNode)
                {
                    // With no selection, either arrow goes to the first hit.
                    tvFavorites.SelectedNode = _searchNode[0] as TreeNode;
                    return;
                }
				if(1==_searchNode.Count)
				{
					tvFavorites.SelectedNode=_searchNode[0] as TreeNode;
					break;
				}
                // If the selection was moved off the hits, IndexOf returns -1. Down then goes to
                // the first hit, and Up also goes to the first hit.
                int now = _searchNode.IndexOf(tvFavorites.SelectedNode);
                if (Keys.Up == e.KeyData)
                {
                    if (0<now) { now--; }
                    else { now = 0; }
                }
                else
                {
                    // Down on the last hit stays there.
                    if (now + 1 < _searchNode.Count) { now++; }
                }
                tvFavorites.SelectedNode = _searchNode[now] as TreeNode;
                break;
			case Keys.Right:
				break;
			}
		}

		private void txtSearch_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if('\r'==e.KeyChar)
			{
				// Enter was already handled in KeyDown; marking the character handled stops the
				// text box from processing it too.
				e.Handled=true;
			}
		}

		private void SearchFavorites(TreeNode node,string key)
		{
			// Any node with children is only a container and is never matched itself. A folder
			// with no children is tested like an item.
			if(0<node.Nodes.Count)
			{
				for(int i=0;i<node.Nodes.Count;i++)
				{
					SearchFavorites(node.Nodes[i],key);
				}
				return;
			}
			// A text match wins, so the file is not read for that node. Example: key "news"
			// matches the label "Daily News".
			if(0 <= node.Text.ToLower().IndexOf(key))
			{
				_searchNode.Add(node);
				return;
			}
			string url=(string)node.Tag;
			url=Common.GetUrlFromFile(url);	//フォルダはnullが返る
			if(null!=url && 0 <= url.ToLower().IndexOf(key))
			{
				_searchNode.Add(node);
			}
		}

		/// <summary>
		/// 検索窓があれば編集可能な状態にする。無ければなにもしない
		/// </summary>
		/// <returns></returns>
		public bool SetFocus()
		{
			// Returns false when the box is hidden, and focus is not moved.
			if(_SearchBoxVisible)
			{
				txtSearch.Focus();
				txtSearch.SelectAll();
			}
			return _SearchBoxVisible;
		}

		private void cmnSearchBox_Click(object sender, System.EventArgs e)
		{
			SearchBoxVisible=!SearchBoxVisible;
		}

		private void tvFavorites_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(null==tvFavorites.SelectedNode){return;}
			// Delete and F2 go through the same paths as the context menu, so the confirmation and
			// rename rules are shared.
			if(Keys.Delete==e.KeyData)
			{
				e.Handled=true;
				cmnDelete.PerformClick();
				return;
			}
			if(Keys.F2==e.KeyData)
			{
				e.Handled=true;
				tvFavorites.LabelEdit=true;
				tvFavorites.SelectedNode.BeginEdit();
				return;
			}
		}

		//ポップアップメニューを開く直前
		private void cmnFavoritesBar_Popup(object sender, System.EventArgs e)
		{
			// With nothing selected, only the search box toggle stays visible.
			if(null==tvFavorites.SelectedNode)
			{
				cmnFolderOpen.Visible=cmnFolderOpenSep.Visible
				=cmnURL.Visible=cmnRename.Visible=cmnDelete.Visible
				=cmnSep1.Visible=cmnSep2.Visible=false;
				return;
			}
			// Rename and delete apply to both folders and items.
			cmnRename.Visible=cmnDelete.Visible=cmnSep1.Visible=cmnSep2.Visible=true;

			string path=(string)tvFavorites.SelectedNode.Tag;
			if(path.EndsWith(@"\"))
			{
				cmnFolderOpen.Visible=cmnFolderOpenSep.Visible=true;
				cmnURL.Visible=false;
				return;
			}
			cmnFolderOpen.Visible=cmnFolderOpenSep.Visible=false;
			// URL change is offered only for files whose name ends in ".url", in any letter case.
			cmnURL.Visible=path.ToLower().EndsWith(".url");
		}

		private void pnlSearch_Resize(object sender, System.EventArgs e)
		{
			// The text box fills the width right of the label, and both are centred vertically.
			// With the designer sizes, a height of 22 and a text box of 19 give a Top of 1, and a
			// label of 12 gives 5.
			txtSearch.Left=lbl.Width;
			txtSearch.Width=pnlSearch.ClientSize.Width - lbl.Width;
			txtSearch.Top=(pnlSearch.ClientSize.Height - txtSearch.Height) / 2;
			lbl.Top=(pnlSearch.ClientSize.Height - lbl.Height) / 2;
		}

		private void lbl_Resize(object sender, System.EventArgs e)
		{
			// The label auto-sizes to its text, so a size change lays the panel out again.
			pnlSearch_Resize(sender,e);
		}
	}
}
