/*
 * Shows an XML list of search engines as a two-level tree of engines and groups, lets the user
 * rearrange and edit it, and writes it back to XML. SetData keeps the two documents and builds the
 * tree through CreateTree. Engine nodes carry a string[] Tag of {URL, encoding}, and groups are
 * marked by ImageIndex 1. Context menu, keyboard, label edit and drag-and-drop change the tree and
 * set edited. During a drag, tvList_DragOver records the drop position in NodeMap and
 * tvList_DragDrop hands it to MoveNode. GetData, and switching radio buttons, serialize the tree
 * through Tree2XML only when edited is set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Xml;

namespace fub
{
	/// <summary>
	/// TreeViewを使った 検索エンジンリスト整理ダイアログ
	/// </summary>
	public class SearchEngineListForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TreeView tvList;
		private System.Windows.Forms.ImageList ilTree;
		private System.Windows.Forms.RadioButton rdoWebSearch;
		private System.Windows.Forms.RadioButton rdoDropTarget;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.ContextMenu cmnEngine;
		private System.Windows.Forms.MenuItem mnNew;
		private System.Windows.Forms.MenuItem mnProperty;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem mnDelete;
		private System.Windows.Forms.MenuItem mnAddEngine;
		private System.Windows.Forms.MenuItem mnAddFolder;

		/// <summary>
		/// Set by every change to the tree and cleared by CreateTree; while false, GetData and
		/// rdoWebSearch_CheckedChanged return the documents without serializing the tree.
		/// </summary>
		private bool edited;

		/// <summary>
		/// Drop position as '|'-separated indexes from the root, the last one being the insert
		/// index in the collection reached by the others: "3|0" is slot 0 inside root node 3, "1"
		/// is slot 1 at the root. An empty value means no valid position has been shown.
		/// </summary>
		private string NodeMap = "";

		/// <summary>
		/// When SetData receives the same object for both documents, these two fields refer to one
		/// document and the radio buttons are disabled.
		/// </summary>
		private XmlDocument _searchDoc;

		private XmlDocument _dropDoc;

		// 縦スクロール用メッセージ
		private const int WM_VSCROLL = 0x115;
		/// <summary>
		/// wParam values for WM_VSCROLL, posted to the tree to scroll it one line during a drag.
		/// </summary>
		private const int SB_LINEUP = 0;
		private const int SB_LINEDOWN = 1;

		public SearchEngineListForm()
		{
			//
			// Windows Form デザイナ サポートに必要
			//
			InitializeComponent();

			// The menu opens anywhere in the tree; cmnEngine_Popup enables its items according to
			// the current selection.
			tvList.ContextMenu = cmnEngine;
		}

		/// <summary>
		/// 使用しているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// Designer layout; it also wires every tree, radio and menu event to the handlers below.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchEngineListForm));
			this.tvList = new System.Windows.Forms.TreeView();
			this.ilTree = new System.Windows.Forms.ImageList(this.components);
			this.rdoWebSearch = new System.Windows.Forms.RadioButton();
			this.rdoDropTarget = new System.Windows.Forms.RadioButton();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.cmnEngine = new System.Windows.Forms.ContextMenu();
			this.mnNew = new System.Windows.Forms.MenuItem();
			this.mnAddEngine = new System.Windows.Forms.MenuItem();
			this.mnAddFolder = new System.Windows.Forms.MenuItem();
			this.mnProperty = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mnDelete = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// tvList
			// 
			this.tvList.AllowDrop = true;
			this.tvList.HideSelection = false;
			this.tvList.ImageIndex = 0;
			this.tvList.ImageList = this.ilTree;
			this.tvList.ItemHeight = 16;
			this.tvList.Location = new System.Drawing.Point(12, 30);
			this.tvList.Name = "tvList";
			this.tvList.SelectedImageIndex = 0;
			this.tvList.ShowNodeToolTips = true;
			this.tvList.Size = new System.Drawing.Size(329, 353);
			this.tvList.TabIndex = 2;
			this.tvList.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvList_NodeMouseDoubleClick);
			this.tvList.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvList_DragDrop);
			this.tvList.DragOver += new System.Windows.Forms.DragEventHandler(this.tvList_DragOver);
			this.tvList.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.tvList_AfterLabelEdit);
			this.tvList.DragLeave += new System.EventHandler(this.tvList_DragLeave);
			this.tvList.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvList_DragEnter);
			this.tvList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvList_KeyDown);
			this.tvList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvList_ItemDrag);
			this.tvList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvList_MouseDown);
			// 
			// ilTree
			// 
			this.ilTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilTree.ImageStream")));
			this.ilTree.TransparentColor = System.Drawing.Color.Transparent;
			this.ilTree.Images.SetKeyName(0, "searchweb.ico");
			this.ilTree.Images.SetKeyName(1, "Folder.ico");
			// 
			// rdoWebSearch
			// 
			this.rdoWebSearch.AutoSize = true;
			this.rdoWebSearch.Location = new System.Drawing.Point(12, 8);
			this.rdoWebSearch.Name = "rdoWebSearch";
			this.rdoWebSearch.Size = new System.Drawing.Size(165, 16);
			this.rdoWebSearch.TabIndex = 0;
			this.rdoWebSearch.TabStop = true;
			this.rdoWebSearch.Text = "Web検索ダイアログ、検索バー";
			this.rdoWebSearch.UseVisualStyleBackColor = true;
			this.rdoWebSearch.CheckedChanged += new System.EventHandler(this.rdoWebSearch_CheckedChanged);
			// 
			// rdoDropTarget
			// 
			this.rdoDropTarget.AutoSize = true;
			this.rdoDropTarget.Location = new System.Drawing.Point(200, 8);
			this.rdoDropTarget.Name = "rdoDropTarget";
			this.rdoDropTarget.Size = new System.Drawing.Size(100, 16);
			this.rdoDropTarget.TabIndex = 1;
			this.rdoDropTarget.TabStop = true;
			this.rdoDropTarget.Text = "ドロップターゲット";
			this.rdoDropTarget.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(261, 389);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 24);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "キャンセル";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(173, 389);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 24);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// 
			// cmnEngine
			// 
			this.cmnEngine.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.mnNew,
																					 this.mnProperty,
																					 this.menuItem3,
																					 this.mnDelete});
			this.cmnEngine.Popup += new System.EventHandler(this.cmnEngine_Popup);
			// 
			// mnNew
			// 
			this.mnNew.Index = 0;
			this.mnNew.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				 this.mnAddEngine,
																				 this.mnAddFolder});
			this.mnNew.Text = "新規作成(&N)";
			// 
			// mnAddEngine
			// 
			this.mnAddEngine.Index = 0;
			this.mnAddEngine.Text = "検索エンジン(&S)...";
			this.mnAddEngine.Click += new System.EventHandler(this.mnAddEngine_Click);
			// 
			// mnAddFolder
			// 
			this.mnAddFolder.Index = 1;
			this.mnAddFolder.Text = "フォルダ(&F)";
			this.mnAddFolder.Click += new System.EventHandler(this.mnAddFolder_Click);
			// 
			// mnProperty
			// 
			this.mnProperty.Index = 1;
			this.mnProperty.Text = "プロパティ(&R)...";
			this.mnProperty.Click += new System.EventHandler(this.mnProperty_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "-";
			// 
			// mnDelete
			// 
			this.mnDelete.Index = 3;
			this.mnDelete.Text = "削除(&D)";
			this.mnDelete.Click += new System.EventHandler(this.mnDelete_Click);
			// 
			// SearchEngineListForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(354, 420);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.rdoDropTarget);
			this.Controls.Add(this.rdoWebSearch);
			this.Controls.Add(this.tvList);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SearchEngineListForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "検索エンジンリストの整理";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// プロパティデータからツリービューを作る
		/// </summary>
		/// <param name="searchDoc">検索業プロパティ</param>
		/// <param name="dropDoc">ドロップターゲットプロパティ</param>
		public void SetData(XmlDocument searchDoc, XmlDocument dropDoc)
		{
			_searchDoc = searchDoc;
			_dropDoc = dropDoc;
			// XmlDocument does not override Equals, so this is true only when both arguments are
			// the same object; one tree then edits both lists.
			if(_searchDoc.Equals(_dropDoc))
			{
				rdoWebSearch.Enabled = rdoDropTarget.Enabled = false;
			}
			else
			{
				// Checking the button raises rdoWebSearch_CheckedChanged, which builds the search
				// tree while edited is still false, so nothing is written back.
				rdoWebSearch.Checked = true;
			}
			// Builds the search tree again, so the dialog always opens on the search list.
			CreateTree(_searchDoc.DocumentElement);
		}

		/// <summary>
		/// 編集結果を返す
		/// </summary>
		/// <param name="searchDoc">検索業プロパティ</param>
		/// <param name="dropDoc">ドロップターゲットプロパティ</param>
		public void GetData(ref XmlDocument searchDoc, ref XmlDocument dropDoc)
		{
			if(edited) 
			{
				// Disabled radios mean one shared document, so the serialized tree becomes both
				// results.
				if(!rdoWebSearch.Enabled) 
				{
					Tree2XML(ref _searchDoc);
					_dropDoc = _searchDoc;
				}
				else if(rdoWebSearch.Checked) 
				{
					Tree2XML(ref _searchDoc);
				}
				else 
				{
					Tree2XML(ref _dropDoc);
				}
			}
			// When edited is false, the documents go back unchanged, as the same objects passed to
			// SetData.
			searchDoc = _searchDoc;
			dropDoc = _dropDoc;
		}

		#region ツリーを作り直す
		/// <summary>
		/// 事前に取得しておいた検索エンジン情報からツリーを作成する
		/// ルートノードを再帰的に処理して木を作る
		/// </summary>
		/// <param name="rootNode"> ルートノード </param>
		private void CreateTree(XmlElement rootNode)
		{
			// Loading a document discards unsaved edits, so the flag restarts from a clean state.
			edited = false;
			tvList.Nodes.Clear();
			string nodeName;
			for(int i = 0 ; i < rootNode.ChildNodes.Count ; i++)
			{
				XmlNode node = rootNode.ChildNodes[i];
				// Only Engine and Group elements directly under the root are read. Other elements,
				// and groups nested inside groups, do not appear in the tree.
				if("Engine" == node.Name || "Group" == node.Name) 
				{
					XmlAttribute attr = node.Attributes["Caption"];
					TreeNode parentNode = tvList.Nodes.Add(attr.InnerText);
					if("Engine" == node.Name) 
					{
						parentNode.ToolTipText = node.InnerText;
						string enc = null;
						if(node.Attributes["Encode"] != null)
							enc = node.Attributes["Encode"].InnerText;
						parentNode.Tag = new string[]{node.InnerText, enc};
					}
					else if("Group" == node.Name) 
					{
						// ImageIndex 1 marks a group everywhere else in the form: Tree2XML, drag
						// rules, the menus and the double-click handler all test ImageIndex
						// instead of Tag.
						parentNode.ImageIndex = parentNode.SelectedImageIndex = 1;
						for(int j = 0 ; j < node.ChildNodes.Count ; j++)
						{
							// Engine
							XmlNode child = node.ChildNodes[j];
							if("Engine" == child.Name)
							{
								attr = child.Attributes["Caption"];
								// Child engines with no Caption, or an empty one, get a fixed
								// placeholder name, so the tree never shows an empty label.
								if(attr == null || Common.IsNull(attr.InnerText))
									nodeName = "名称未設定";
								else
									nodeName = attr.InnerText;
								TreeNode childNode = parentNode.Nodes.Add(nodeName);
								childNode.ToolTipText = child.InnerText;
								string enc = null;
								if(child.Attributes["Encode"] != null)
									enc = child.Attributes["Encode"].InnerText;
								childNode.Tag = new string[]{child.InnerText, enc};
							}
						}
					}
				}
			}
		}
		#endregion

		#region ツリーからXMLを作る
		/// <summary>
		/// 現在のツリー情報からdocを再生成する
		/// </summary>
		/// <param name="doc"> xml Documentオブジェクト </param>
		private void Tree2XML(ref XmlDocument doc)
		{
			TreeNode parentNode, childNode;
			// XML文字列
			string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><Search>";
			// Only two levels are written: root nodes and the direct children of groups. This
			// matches what CreateTree reads.
			for(int i = 0 ; i < tvList.Nodes.Count ; i++) 
			{
				parentNode = tvList.Nodes[i];
				// Groups have ImageIndex 1; engines keep the default, which is 0 or less, and
				// carry a string[] Tag that is cast below.
				if(0 < parentNode.ImageIndex) 
				{
					// グループ
					xml += "<Group Caption=\"" + System.Security.SecurityElement.Escape(parentNode.Text) + "\">";
					for(int j = 0 ; j < parentNode.Nodes.Count ; j++)
					{
						// engine
						childNode = parentNode.Nodes[j];
						string[] eng = (string[]) childNode.Tag;
						xml += "<Engine Caption=\"" + System.Security.SecurityElement.Escape(childNode.Text) + "\"";
						// A null encoding, which the menus produce for the "（なし）" choice, is left
						// out, so the element has no Encode attribute.
						if(!Common.IsNull(eng[1])) 
						{
							xml += " Encode=\"" + eng[1] + "\"";
						}
						xml += "><![CDATA[" + eng[0] + "]]></Engine>";
					}
					xml += "</Group>";
				}
				else
				{
					// Engine
					string[] eng = (string[]) parentNode.Tag;
					xml += "<Engine Caption=\"" + System.Security.SecurityElement.Escape(parentNode.Text) + "\"";
					if(!Common.IsNull(eng[1])) 
					{
						xml += " Encode=\"" + eng[1] + "\"";
					}
					xml += "><![CDATA[" + eng[0] + "]]></Engine>";
				}
			}
			xml += "</Search>";
			// Replaces the content of the passed document object in place, so every other
			// reference to that same object sees the new list.
			doc.LoadXml(xml);
		}
		#endregion

		#region ▼アイテムドラッグ関連

		#region マウスを押したときにノードを選択する
		private void tvList_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) 
		{
			// Selects the node under the cursor on any button, so the context menu and the keys
			// act on the clicked node. Clicking blank space sets the selection to null, which
			// disables Delete and Property in the menu.
			tvList.SelectedNode = tvList.GetNodeAt(e.X, e.Y);
		}
		#endregion

		#region キー入力

		#region Deleteキーでノードの削除
		private void tvList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			// Delete
			if(Keys.Delete == e.KeyData) 
			{
				// 選択行を削除
				TreeNode node = tvList.SelectedNode;
				// 削除対象に選択されたのがなければなにもしない
				if(node == null) return;
				e.Handled = true;
				mnDelete_Click(sender, e);
			}
			// F2キーで編集モードに入る
			if(Keys.F2 == e.KeyData) 
			{
				TreeNode node = tvList.SelectedNode;
				// 選択されたのがなければなにもしない
				if(node == null) return;
				e.Handled = true;
				// Label editing is turned on only for this edit; tvList_AfterLabelEdit turns it
				// off again.
				tvList.LabelEdit = true;
				node.BeginEdit();
			}
		}
		#endregion

		#endregion
		
		#region マウスドラッグ関連

		#region ドラッグ（開始）
		/// <summary>
		/// ドラッグを開始
		/// </summary>
		private void tvList_ItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode nodeItem = e.Item as TreeNode;
			tvList.SelectedNode = nodeItem;
			// The TreeNode object itself is the drag data, and tvList_DragOver and tvList_DragDrop
			// read it back by type.
			tvList.DoDragDrop(e.Item, DragDropEffects.Move);
		}
		#endregion

		#region 指定ノードをドラッグ（進入）
		private void tvList_DragEnter(object sender, DragEventArgs e)
		{
			// Clears the position left by an earlier drag, so a drop before any valid position has
			// been shown is ignored.
			NodeMap = "";
			if (e.Data.GetDataPresent(typeof(TreeNode)))
				e.Effect = DragDropEffects.Move;
			else
				e.Effect = DragDropEffects.None;
		}
		#endregion

		#region 指定ノードへのドラッグオーバー（移動中）
		private void tvList_DragOver(object sender, DragEventArgs e)
		{

			// マウス位置から（ドロップ先の）ノードを取得する
			TreeNode destinationNode = tvList.GetNodeAt(tvList.PointToClient(System.Windows.Forms.Cursor.Position));
			// Data that is not a TreeNode gives null here, and no drop is offered for it.
			// DragEnter has already set Effect to None for other data.
			TreeNode nodeMove = (TreeNode) e.Data.GetData(typeof(TreeNode));
			// Data that is not a TreeNode gives null, and no drop is offered for it.
			if(nodeMove == null)
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			int movLevel = nodeMove.Level;
			int desLevel = 0;
			if(destinationNode != null) 
			{
				desLevel = destinationNode.Level;
			}

			// ドロップ先を取得できなかったときは、上端・下端でツリーをスクロールする
			if(destinationNode == null)
			{
				// With no node under the cursor there is no target. The cursor may be in blank
				// space or in the 20-pixel band at the top or bottom edge, where the tree scrolls
				// one line per DragOver event.
				e.Effect = DragDropEffects.None;
				Point clientPos = tvList.PointToClient(new Point(e.X, e.Y));
				if(clientPos.Y < 20)
				{
					Win32API.PostMessage(tvList.Handle, WM_VSCROLL, SB_LINEUP, 0);
					return;
				}
				if(tvList.Height - clientPos.Y < 20)
				{
					Win32API.PostMessage(tvList.Handle, WM_VSCROLL, SB_LINEDOWN, 0);
				}
				return;
			}

			// ドロップ先がドラッグするノードと同じとき、または
			// ドラッグするノードがグループを選択していて、ドロップ先がグループ内のとき
			// または動かそうとするノードの親が移動先のノード
			if( destinationNode == nodeMove ||
				(0 < nodeMove.ImageIndex && 0 < desLevel) ||
				nodeMove.Equals(destinationNode.Parent)
				)
			{
				// The effect and the refresh change only on the first invalid position, so the
				// tree is not repainted at every mouse move. Rejected cases: a node dropped on
				// itself, a group dropped below root level, and a node dropped on its own child.
				if(e.Effect != DragDropEffects.None) 
				{
					e.Effect = DragDropEffects.None;
					tvList.Refresh();
				}
				// ドロップできない場合はドラッグ＆ドロップエフェクト「無し」
				return;
			}
			Point pos = tvList.PointToClient(System.Windows.Forms.Cursor.Position);
			// Offset of the cursor within the target row. With ItemHeight 16, y from 0 to 7 is the
			// upper half, so the drop goes before the target.
			int y = pos.Y - destinationNode.Bounds.Top;
			// ドロップ先のノードの高さを取得し、その半分を上下判定の基準とする（高さはとれてるみたい）
			bool isUpperHalf = (y < destinationNode.Bounds.Height / 2);
			int x,width;
			Graphics g;

			// ドロップ先がグループで、ノードを移動するときは入れ子にする
			// 一番上や一番下は入れ子にしない
			if( 0 < destinationNode.ImageIndex && nodeMove.ImageIndex < 1 &&
				!(0 == destinationNode.Index && isUpperHalf == true 
				|| tvList.Nodes.Count - 1 == destinationNode.Index && isUpperHalf == false))
			{
				if(0 < destinationNode.Nodes.Count) 
				{
					if(e.Effect != DragDropEffects.None) 
					{
						e.Effect = DragDropEffects.None;
						tvList.Refresh();
					}
				}
				else
				{
					e.Effect = DragDropEffects.Move;
					TreeNode tmpNode = destinationNode;
					// Builds the path to the group and appends "|0", meaning the first slot inside
					// it; for root group 3 the result is "3|0".
					string node = destinationNode.Index.ToString();
					while( tmpNode.Parent != null ) 
					{
						tmpNode = tmpNode.Parent;
						node = tmpNode.Index + "|" + node;
					}
					node += "|0";
					// The guide is already drawn for this position. Without this check, the
					// Refresh below would erase and redraw it on every mouse move and the tree
					// would flicker.
					if(node == NodeMap) return;
					NodeMap = node;
					tvList.Refresh();
					// A small arrow to the right of the group label marks "into this group". It is
					// drawn with CreateGraphics, outside normal painting, so each Refresh erases
					// it.
					x = destinationNode.Bounds.Right + 6;
					System.Drawing.Point[] dest = {
													  new Point(x,	  destinationNode.Bounds.Y + (destinationNode.Bounds.Height / 2) + 4), 
													  new Point(x,	  destinationNode.Bounds.Y + (destinationNode.Bounds.Height / 2) + 4), 
													  new Point(x - 4,destinationNode.Bounds.Y + (destinationNode.Bounds.Height / 2)), 
													  new Point(x - 4,destinationNode.Bounds.Y + (destinationNode.Bounds.Height / 2) - 1), 
													  new Point(x,	  destinationNode.Bounds.Y + (destinationNode.Bounds.Height / 2) - 5)
												  };
					g = this.tvList.CreateGraphics();
					try
					{
						g.FillPolygon(System.Drawing.Brushes.Black, dest);
					}
					finally
					{
						if(g != null) g.Dispose();
					}
				}
				if(!destinationNode.IsExpanded && nodeMove.ImageIndex < 1) destinationNode.Expand();
			}
			else
			{
				// 場所移動のガイドを表示する
				e.Effect = DragDropEffects.Move;
				g = this.tvList.CreateGraphics();
				try
				{
					if(isUpperHalf) 
					{
						// 移動なら移動先をチェック
						TreeNode tmpNode = destinationNode;
						// The upper half inserts at the target's own index: for child 2 of root
						// group 0 the path is "0|2".
						string tmpMap = destinationNode.Index.ToString();
						while( tmpNode.Parent != null ) 
						{
							tmpNode = tmpNode.Parent;
							tmpMap = tmpNode.Index + "|" + tmpMap;
						}
						// すでに場所移動時のガイドを出してたらそのまま
						if(tmpMap == NodeMap) return;
						NodeMap = tmpMap;
						tvList.Refresh();
						// The guide line runs from 20 pixels left of the label to near the right
						// edge of the tree, with an arrowhead at each end.
						x = destinationNode.Bounds.Left;
						if(x < 0) x = 0;
						x -= 20;
						width = tvList.Width - 4;
						System.Drawing.Point[] dest = {new Point(x,destinationNode.Bounds.Top - 4), 
														  new Point(x,destinationNode.Bounds.Top + 4), 
														  new Point(x + 4,destinationNode.Bounds.Y), 
														  new Point(x + 4,destinationNode.Bounds.Top - 1), 
														  new Point(x,destinationNode.Bounds.Top - 5)};
						System.Drawing.Point[] dest2 = {new Point(width,destinationNode.Bounds.Top - 4), 
														   new Point(width,destinationNode.Bounds.Top + 4), 
														   new Point(width - 4,destinationNode.Bounds.Y), 
														   new Point(width - 4,destinationNode.Bounds.Top - 1), 
														   new Point(width,destinationNode.Bounds.Top - 5)};
						g.FillPolygon(System.Drawing.Brushes.Black, dest);
						g.FillPolygon(System.Drawing.Brushes.Black, dest2);
						using( Pen p = new Pen(Color.Black, 2)) 
						{
							g.DrawLine(p,new Point(x,destinationNode.Bounds.Top),new Point(width,destinationNode.Bounds.Top));
						}
					}
					else
					{
						TreeNode parent = null;
						// On the lower half of the last child in a group, moving the cursor left
						// of the label climbs to outer levels. The drop then goes after the
						// enclosing group instead of at the end of the group.
						if(destinationNode.Parent != null && destinationNode.Index == destinationNode.Parent.Nodes.Count - 1)
						{
							int xx = tvList.PointToClient(System.Windows.Forms.Cursor.Position).X;
							if(xx < destinationNode.Bounds.Left)
							{
								parent = destinationNode.Parent;
								while(xx <= parent.Bounds.Left && null != parent.Parent)
								{
									parent = parent.Parent;
								}
							}
						}
						TreeNode tmpNode;
						if(null != parent) 
						{
							tmpNode = parent;
						}
						else
						{
							tmpNode = destinationNode;
						}
						// The lower half inserts after the node, at index + 1: child 2 of root
						// group 0 gives "0|3". After climbing out of root group 0, the path is
						// "1".
						string tmpMap = (tmpNode.Index + 1).ToString();
						while( tmpNode.Parent != null ) 
						{
							tmpNode = tmpNode.Parent;
							tmpMap = tmpNode.Index + "|" + tmpMap;
						}
						if(tmpMap == NodeMap) return;
						NodeMap = tmpMap;
						tvList.Refresh();

						if(null != parent) 
						{
							x = parent.Bounds.Left;
						}
						else
						{
							x = destinationNode.Bounds.Left;
						}
						if(x < 0) x = 0;
						x -= 20;
						width = tvList.Width - 4;
						System.Drawing.Point[] dest = {
														  new Point(x,destinationNode.Bounds.Bottom - 4), 
														  new Point(x,destinationNode.Bounds.Bottom + 4), 
														  new Point(x + 4,destinationNode.Bounds.Bottom), 
														  new Point(x + 4,destinationNode.Bounds.Bottom - 1), 
														  new Point(x,destinationNode.Bounds.Bottom - 5)};
						System.Drawing.Point[] dest2 = {
														   new Point(width,destinationNode.Bounds.Bottom - 4), 
														   new Point(width,destinationNode.Bounds.Bottom + 4), 
														   new Point(width - 4,destinationNode.Bounds.Bottom), 
														   new Point(width - 4,destinationNode.Bounds.Bottom - 1), 
														   new Point(width,destinationNode.Bounds.Bottom - 5)} ;
						g.FillPolygon(System.Drawing.Brushes.Black, dest);
						g.FillPolygon(System.Drawing.Brushes.Black, dest2);
						using( Pen p = new Pen(Color.Black, 2)) 
						{
							g.DrawLine(p,new Point(x,destinationNode.Bounds.Bottom),new Point(width,destinationNode.Bounds.Bottom));
						}
					}
				}
				finally
				{
					if(g != null) g.Dispose();
				}
			}
		}
		#endregion

		#region マウスドロップ時の処理
		private void tvList_DragDrop(object sender, DragEventArgs e)
		{
			// ドロップが発生した後なので再描画
			tvList.Refresh();
			if(e.Data.GetDataPresent(typeof(TreeNode)))
			{
				// 動かされたとき
				TreeNode nodeMove = (TreeNode)e.Data.GetData(typeof(TreeNode));
				// マウスの位置から、ドロップ先を取得
				TreeNode destinationNode = tvList.GetNodeAt(tvList.PointToClient(System.Windows.Forms.Cursor.Position));
				// ドロップ先があるのに移動先が決まっていないとき
				if(destinationNode != null && "" == NodeMap)
				{
					// 何もしない
					return;
				}

				// The drop position is taken from NodeMap as the last DragOver left it, not from
				// the cursor at the moment of release.
				MoveNode(nodeMove);
				edited = true;
			}
		}

		#region マウスドラッグで指定したノードを移動する。
		private void MoveNode(TreeNode nodeMove) 
		{
			// rootの上に乗せると序列が一番下に移動する（うそ、なぜか序列一位のほうが動いてる）
			TreeNode allNode = nodeMove.Clone() as TreeNode;
			// IndexMapが明らかにおかしい着床（root直結）
			if(NodeMap == "") 
			{
				// An empty map can only come from a drop with no node under the cursor; the node
				// then goes to the end of the root.
				tvList.Nodes.Add(allNode);
				tvList.SelectedNode = allNode;
			}
			else
			{
				// マップから移動先ノードにたどり着く
				string[] map = NodeMap.Split(new char[]{'|'});
				// Follows every segment except the last. nodes ends as the target collection and
				// tn as its owner node; tn stays null when the path has one segment and the target
				// is the root.
				TreeNodeCollection nodes = tvList.Nodes;
				TreeNode tn = null;
				for(int i = 0 ; i < map.Length - 1 ; i++) 
				{
					tn = nodes[int.Parse(map[i])];
					nodes = tn.Nodes;
				}
				// nodes が挿入候補の所属するコレクション
				if(nodes != null)
				{
					// 挿入対象フォルダにノードがない
					if(nodes.Count == 0) 
					{
						// The group was empty, so the node becomes its first child. This is the
						// nesting case from the "|0" path.
						tn.Nodes.Add(allNode);
						tvList.SelectedNode = allNode;
						nodeMove.Remove();
						tn.ImageIndex = 1;
						return;
					}
					// 挿入対象フォルダが空フォルダ
					if("" == nodes[0].Text) 
					{
						// 対象フォルダの中身が追加先かチェック
						// 対象フォルダの中身が追加先と違っていれば実行
						string tag = allNode.Tag as string;
						nodes.Insert(int.Parse(map[map.Length - 1]), allNode);
						if(tn != null) tn.Expand();
						for(int i = 0 ; tn != null && i < tn.Nodes.Count ; i++) 
						{
							if((tn.Nodes[i].Tag as string) == tag)
							{
								tvList.SelectedNode = tn.Nodes[i];
								break;
							}
						}
						tvList.SelectedNode = allNode;
						nodeMove.Remove();
						return;
					}
					// 移動中フォルダに挿入
					if(tn == null || tn.IsExpanded)
					{
						// 移動対象や挿入先はindex情報から移動した先の情報でないと取れない
						nodes.Insert(int.Parse(map[map.Length - 1]), allNode);
						// The node is selected through its insert index, because the map indexes
						// were computed while the original node was still in the tree.
						tvList.SelectedNode = nodes[int.Parse(map[map.Length - 1])];
					}
					else
					{
						// フォルダが展開されてなくて挿入した場合
						tn.Nodes.Add(allNode);
						// In a collapsed group, the node is added at the end of the group instead
						// of at the mapped index.
						tvList.SelectedNode = allNode;
						nodeMove.Remove();
						tn.ImageIndex = 1;
						return;
					}
				}
				else 
				{
					Console.WriteLine("???");
				}
				// 移動したノードの挿入先フォルダが空かチェック
				// ドラッグしたとき現在の親が展開されていれば、空かどうかチェックして空なら「空」を消す
				// ドラッグしたとき親が展開されていない場合空チェックはなしで対象フォルダにノードを追加
				// 移動したノードもしくは入れたフォルダの親が空かチェック
				if(1 < map.Length) 
				{
					nodes = tvList.Nodes;
					for(int i = 0 ; i < map.Length - 2 ; i++) 
					{
						nodes = nodes[int.Parse(map[i])].Nodes;
					}
					if(nodes != null) 
					{
						TreeNodeCollection nodess = nodes[int.Parse(map[map.Length - 2])].Nodes;
					}
					// 移動してきたやつ加えてこいつ以下が空か
				}
			}
			// The original is removed only after the clone is inserted, so indexes computed with
			// the original present stay valid. Root [A,B,C], A dropped below B: the map is "2",
			// the tree becomes [A,B,A',C], then [B,A',C].
			nodeMove.Remove();
		}
		#endregion

		#endregion

		#region マウスがドロップ領域から離れた時の処理
		private void tvList_DragLeave(object sender, System.EventArgs e)
		{
			// Erases any guide drawn by tvList_DragOver when the drag leaves the tree.
			tvList.Refresh();
		}
		#endregion

		#endregion

		#endregion

		#region ▲アイテムドラッグ関連
		private void rdoWebSearch_CheckedChanged(object sender, System.EventArgs e)
		{
			// Reached when either radio changes, because they share a group. The tree being left
			// is first saved into the document it came from, if edited, and then the tree is built
			// from the other document.
			if(rdoWebSearch.Checked) 
			{
				if(edited)
					Tree2XML(ref _dropDoc);
				CreateTree(_searchDoc.DocumentElement);
			}
			else
			{
				if(edited)
					Tree2XML(ref _searchDoc);
				CreateTree(_dropDoc.DocumentElement);
			}
		}

		#region ツリーメニュー
		private void mnAddEngine_Click(object sender, System.EventArgs e)
		{
			using(SearchEngineForm form = new SearchEngineForm())
			{
				form.Text = "検索エンジンの追加";
				form.cmbEncode.SelectedIndex = 0;
				if(form.ShowDialog(this) == DialogResult.OK)
				{
					TreeNode node = new TreeNode(form.txtName.Text);
					node.Tag = new string[]{form.txtURL.Text, form.cmbEncode.Text};
					((string[])node.Tag)[1] = form.cmbEncode.Text;
					// The "（なし）" combo entry is stored as null, so Tree2XML writes no Encode
					// attribute.
					if(((string[])node.Tag)[1] == "（なし）")
						((string[]) node.Tag)[1] = null;
					edited = true;
					// Placement: with nothing selected, at the end of the root; with a group
					// selected, inside that group; with an engine in a group selected, in that
					// engine's group; with a root engine selected, at the end of the root.
					if(tvList.SelectedNode == null)
					{
						tvList.Nodes.Add(node);
					}
					else if(0 < tvList.SelectedNode.ImageIndex)
					{
						tvList.SelectedNode.Nodes.Add(node);
					}
					else if(tvList.SelectedNode.Parent != null)
					{
						tvList.SelectedNode.Parent.Nodes.Add(node);
					}
					else
					{
						tvList.Nodes.Add(node);
					}
				}
			}
		}

		private void mnAddFolder_Click(object sender, System.EventArgs e)
		{
			TreeNode node = new TreeNode("新しいフォルダ");
			node.ImageIndex = node.SelectedImageIndex = 1;
			// New folders always go to the end of the root. edited is set only when the label edit
			// ends in tvList_AfterLabelEdit.
			tvList.Nodes.Add(node);
			tvList.LabelEdit = true;
			node.BeginEdit();
		}

		private void mnProperty_Click(object sender, System.EventArgs e)
		{
			TreeNode node = tvList.SelectedNode;
			string[] tag = (string[])node.Tag;
			using(SearchEngineForm form = new SearchEngineForm())
			{
				form.Text = "検索エンジンのプロパティ";
				form.txtName.Text = node.Text;
				form.txtURL.Text = tag[0];
				form.cmbEncode.SelectedIndex = 0;
				// The stored encoding is compared upper-cased with the combo entries. With no
				// match, the first entry stays selected.
				if(!Common.IsNull(tag[1]))
				{
					for(int i = 0 ; i < form.cmbEncode.Items.Count ; i++)
					{
						if(form.cmbEncode.Items[i].ToString() == tag[1].ToUpper())
						{
							form.cmbEncode.SelectedIndex = i;
							break;
						}
					}
				}
				if(form.ShowDialog(this) == DialogResult.OK)
				{
					node.Text = form.txtName.Text;
					tag[0] = form.txtURL.Text;
					tag[1] = form.cmbEncode.Text;
					if(tag[1] == "（なし）")
						tag[1] = null;
					node.Tag = tag;
					edited = true;
				}
			}
		}

		private void mnDelete_Click(object sender, System.EventArgs e)
		{
			TreeNode node = tvList.SelectedNode;
			if(DialogResult.Yes == MessageBox.Show("「" + node.Text + "」を削除します。\r\nよろしいですか？", "フィルタの削除",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				node.Remove();
				edited = true;
			}
		}
		#endregion

		#region 項目の名称編集
		private void tvList_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// An empty label cancels the edit, and the previous text stays. Any other result marks
			// the tree edited.
			if(e.Label == "") e.CancelEdit = true;
			else edited = true;
			tvList.LabelEdit = false;
		}
		#endregion

		private void cmnEngine_Popup(object sender, System.EventArgs e)
		{
			// Property needs a Tag, so it is enabled for engines only, because groups have a null
			// Tag.
			mnDelete.Enabled = (tvList.SelectedNode != null);
			mnProperty.Enabled = (tvList.SelectedNode != null && null != tvList.SelectedNode.Tag);
		}

		private void tvList_NodeMouseDoubleClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
			// A double click on an engine opens the property dialog, just as the menu item does.
			// Groups are skipped.
			if(e.Node.ImageIndex <= 0) mnProperty.PerformClick();
		}
		#endregion
	}
}
