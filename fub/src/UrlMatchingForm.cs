/*
 * Edits the URL-matching rules in one dialog whose tree view holds six fixed top-level groups:
 * filters with their URLs as children, user style sheets, URL replacements, applications to run,
 * and two plain URL lists, DisableOperakey and ExcludeTabSearch. GetInstance hands out one shared
 * form, and Initialize gives each rule node already in the tree the context menu of its group.
 * Menu handlers, double-click, the Delete key and drag-and-drop edit nodes in place, keeping extra
 * rule data in each node's Tag, and enable Apply. Apply copies every group from the tree into
 * Config.Instance, then SaveURLMatchingXML writes one file per group under ConfigFilePath.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace fub
{
	/// <summary>
	/// The top-level order (0 filter, 1 style sheet, 2 replace, 3 exec app, 4 DisableOperakey, 5
	/// ExcludeTabSearch) is indexed by number in Initialize, btnApply_Click and the double-click
	/// handler, so reordering the nodes in InitializeComponent would break all three.
	/// </summary>
	public class UrlMatchingForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shared instance returned by GetInstance; OnClosing sets it back to null, so the next
		/// call builds a fresh form.
		/// </summary>
		static private UrlMatchingForm Instance;

		/// <summary>
		/// Starts as the URL passed to Initialize and is overwritten by every add or update dialog
		/// that returns text, so it becomes the default text of the next add dialog and the sample
		/// target shown in RegExForm.
		/// </summary>
		private string URL;
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		/// <summary>
		/// Each group header carries an add-only menu and each rule node an edit/delete menu; the
		/// entries of groups 4 and 5 reuse the filter URL menu, and their add items reuse the
		/// filter URL add handler.
		/// </summary>
		private System.Windows.Forms.ContextMenu cmnFilterAdd;
		private System.Windows.Forms.MenuItem mnAddFilter;
		private System.Windows.Forms.ContextMenu cmnFilter;
		private System.Windows.Forms.MenuItem mnCustomizeFilter;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem mnDeleteFilter;
		private System.Windows.Forms.MenuItem mnAddFilterURL;
		private System.Windows.Forms.ContextMenu cmnFilterURL;
		private System.Windows.Forms.MenuItem mnUpdateFilterURL;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem mnDeleteFilterURL;
		private System.Windows.Forms.ContextMenu cmnUserCSSAdd;
		private System.Windows.Forms.MenuItem mnAddCSS;
		private System.Windows.Forms.ContextMenu cmnUserCSS;
		private System.Windows.Forms.MenuItem mnUpdateUserCSS;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mnDeleteUserCSS;
		internal System.Windows.Forms.TreeView tvFunction;
		private System.Windows.Forms.ContextMenu cmnReplaceAdd;
		private System.Windows.Forms.MenuItem mnAddReplace;
		private System.Windows.Forms.ContextMenu cmnReplace;
		private System.Windows.Forms.MenuItem mnReplaceUpdate;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem mnReplaceDelete;
		internal System.Windows.Forms.CheckBox chkEnableUrlMatching;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.ContextMenu cmnExecAppAdd;
		private System.Windows.Forms.MenuItem mnAddApp;
		private System.Windows.Forms.ContextMenu cmnExecApp;
		private System.Windows.Forms.MenuItem mnUpdateApp;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem mnDeleteApp;
		private System.Windows.Forms.MenuItem mnAddDisableOperakey;
		private System.Windows.Forms.ContextMenu cmnDisableOperakey;
		private System.Windows.Forms.ContextMenu cmnExcludeTabSearch;
		private System.Windows.Forms.MenuItem mnAddExcludeTabSearch;

		/// <summary>
		/// Pending drop position computed in DragOver: indices from the root joined by '|', ending
		/// in the insertion index, e.g. 0|2|1 means before child 1 of filter 2. An empty string
		/// means no target is marked; DragEnter and refused positions reset it, DragDrop and
		/// MoveNodeProcess read it.
		/// </summary>
		private string NodeMap = "";

		private UrlMatchingForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// Builds the form on the first call and again after each close; otherwise returns the open
		/// instance with its tree and state as they are.
		/// </summary>
		public static UrlMatchingForm GetInstance() {
			if (Instance == null) {
				Instance = new UrlMatchingForm();
				return Instance;
			}
			else
				return Instance;
		}

		/// <summary>
		/// Clearing the reference here means GetInstance never returns a closed form.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			Instance = null;
			base.OnClosing(e);
		}

		/// <summary>
		/// Filters get the filter menu and their URL children the URL menu; children of groups 4
		/// and 5 also get the URL menu because they are plain URL entries. Apply is disabled
		/// because nothing has changed yet.
		/// </summary>
		public void Initialize(string activeURL) {
			URL = activeURL;

			//フィルタの初期化
			TreeNode topNode = tvFunction.Nodes[0];
			for (int i=0; i<topNode.Nodes.Count; i++) {
				topNode.Nodes[i].ContextMenu = cmnFilter;
				for (int j=0; j<topNode.Nodes[i].Nodes.Count; j++) {
					topNode.Nodes[i].Nodes[j].ContextMenu = cmnFilterURL;
				}
			}

			//ユーザースタイルシートの初期化
			topNode = tvFunction.Nodes[1];
			for (int i=0; i<topNode.Nodes.Count; i++) {
				topNode.Nodes[i].ContextMenu = cmnUserCSS;
			}

			//置換URLの初期化
			topNode = tvFunction.Nodes[2];
			for (int i=0; i<topNode.Nodes.Count; i++) {
				topNode.Nodes[i].ContextMenu = cmnReplace;
			}

			//アプリケーションの実行の初期化
			topNode = tvFunction.Nodes[3];
			for (int i=0; i<topNode.Nodes.Count; i++) {
				topNode.Nodes[i].ContextMenu = cmnExecApp;
			}

			//Opera風キー割り当ての無効化の初期化
			topNode = tvFunction.Nodes[4];
			for (int i=0; i<topNode.Nodes.Count; i++) {
				topNode.Nodes[i].ContextMenu = cmnFilterURL;
			}

			//タブリストから検索の対象外とするの初期化
			topNode = tvFunction.Nodes[5];
			for (int i=0; i<topNode.Nodes.Count; i++) {
				topNode.Nodes[i].ContextMenu = cmnFilterURL;
			}
			btnApply.Enabled = false;
		}

		//マウスでクリックした位置のアイテムを選択されているものとする
		private void tvFunction_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// Selecting the node under the cursor on any mouse press makes right-click menus and
			// the later handlers, which all read SelectedNode, act on the clicked node; a press on
			// blank space sets SelectedNode to null.
			tvFunction.SelectedNode = tvFunction.GetNodeAt(e.X, e.Y);
		}

		//新規フィルタの追加
		private void mnAddFilter_Click(object sender, System.EventArgs e) {
			// FilterOption is a value type filled field by field here: a new filter starts as
			// untitled with no URLs.
			FilterOption filter;
			filter.Urls = null;
			filter.Caption = "untitled";
			filter.RequestOpen = false;
			filter.MetaRefresh = true;
			filter.UseTarget = true;
			filter.AlwaysLock = false;
			filter.DeterPopup = 0;
			// Default download flags let images, videos and background sounds load.
			filter.Download = (uint)(tagDOWNLOADF.DLCTL_DLIMAGES | tagDOWNLOADF.DLCTL_VIDEOS | tagDOWNLOADF.DLCTL_BGSOUNDS);
			filter.UserAgent = "";
			FilterOptionForm.Instance.FilterOption = filter;
			// The RequestOpen check box is disabled while the shared dialog edits a matching
			// filter and re-enabled after it closes, whether the result was OK or not.
			FilterOptionForm.Instance.chkRequestOpen.Enabled = false;
			if (DialogResult.OK == FilterOptionForm.Instance.ShowDialog(this)) {
				filter = FilterOptionForm.Instance.FilterOption;
				// The filter struct is boxed into Tag and the caption shown as Text;
				// btnApply_Click reads both back.
				TreeNode newNode = new TreeNode(filter.Caption);
				newNode.Tag = filter;
				newNode.ContextMenu = cmnFilter;
				tvFunction.Nodes[0].Nodes.Add(newNode);
				tvFunction.Nodes[0].Expand();
				btnApply.Enabled = true;
			}
			FilterOptionForm.Instance.chkRequestOpen.Enabled = true;
		}

		//フィルタのカスタマイズ
		private void mnCustomizeFilter_Click(object sender, System.EventArgs e) {
			TreeNode SelectNode = tvFunction.SelectedNode;
			// The cast needs a filter node selected, which holds because only filter nodes carry
			// cmnFilter.
			FilterOption filter = (FilterOption) SelectNode.Tag;
			FilterOptionForm.Instance.FilterOption = filter;
			FilterOptionForm.Instance.chkRequestOpen.Enabled = false;
			if (DialogResult.OK == FilterOptionForm.Instance.ShowDialog(this)) {
				filter = FilterOptionForm.Instance.FilterOption;
				SelectNode.Text = filter.Caption;
				// Since FilterOption is a value type, the edited copy must be stored back into
				// Tag; changing the local alone would leave the node's data unchanged.
				SelectNode.Tag = filter;
				btnApply.Enabled = true;
			}
			FilterOptionForm.Instance.chkRequestOpen.Enabled = true;
		}

		//アイテム（フィルタ、URL、スタイルシート）の削除
		private void mnDeleteItem_Click(object sender, System.EventArgs e) {
			// Shared by every Delete menu item and the Delete key; removing a filter node also
			// removes all of its URL children.
			TreeNode delNode = tvFunction.SelectedNode;
			DialogResult ret = MessageBox.Show(
				"「" + delNode.Text + "」を削除します。\r\nよろしいですか？",
				"フィルタの削除",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question
				);
			if (DialogResult.Yes == ret) {
				//ノードの削除
				delNode.Remove();
				btnApply.Enabled = true;
			}
		}

		//フィルタURLの追加
		private void mnAddFilterURL_Click(object sender, System.EventArgs e) {
			// Serves the filter's Add URL item and the add items of groups 4 and 5; the new node
			// goes under the selected node, which is the filter or group header the menu was
			// opened on. Input that Common.IsNull rejects adds nothing.
			InputForm.Instance.SetText("URLの追加", "新しいURLを入力してください。",	URL);
			if (DialogResult.OK == InputForm.Instance.ShowDialog(this)) {
				URL = InputForm.Instance.InputText;
				if (!Common.IsNull(URL)) {
					TreeNode newNode = new TreeNode(URL);
					newNode.ContextMenu = cmnFilterURL;
					tvFunction.SelectedNode.Nodes.Add(newNode);
					tvFunction.SelectedNode.Expand();
					btnApply.Enabled = true;
				}
			}
		}

		//フィルタURL or Opera風キー割り当ての無効化URL or タブリストから検索の対象外としたいURLの変更
		private void mnUpdateFilterURL_Click(object sender, System.EventArgs e) {
			TreeNode SelectNode = tvFunction.SelectedNode;
			// Prefills the current URL; input rejected by Common.IsNull leaves the node as it was
			// instead of clearing it.
			InputForm.Instance.SetText("URLの変更", "新しいURLを入力してください。", SelectNode.Text);
			if (DialogResult.OK == InputForm.Instance.ShowDialog(this)) {
				URL = InputForm.Instance.InputText;
				if (!Common.IsNull(URL)) {
					SelectNode.Text = URL;
					btnApply.Enabled = true;
				}
			}
		}

		//ユーザースタイルシートの追加
		private void mnAddCSS_Click(object sender, System.EventArgs e) {
			// A new FilePathForm is made per call and disposed by using; the URL pattern becomes
			// Text and the file path Tag, the same pair btnApply_Click saves as Text and Tag.
			using (FilePathForm filepathForm = new FilePathForm()) {
				filepathForm.DisplayMode = FilePathForm.DisplayType.StyleSheet;
				filepathForm.InputText = URL;
				if (DialogResult.OK == filepathForm.ShowDialog(this)) {
					URL = filepathForm.InputText;
					if (!Common.IsNull(URL)) {
						TreeNode newNode = new TreeNode(URL);
						newNode.Tag = filepathForm.InputPath;
						newNode.ContextMenu = cmnUserCSS;
						tvFunction.SelectedNode.Nodes.Add(newNode);
						tvFunction.SelectedNode.Expand();
						btnApply.Enabled = true;
					}
				}
			}
		}

		//ユーザースタイルシートの変更
		private void mnUpdateUserCSS_Click(object sender, System.EventArgs e) {
			TreeNode SelectNode = tvFunction.SelectedNode;
			using (FilePathForm filepathForm = new FilePathForm()) {
				filepathForm.DisplayMode = FilePathForm.DisplayType.StyleSheet;
				filepathForm.InputText = SelectNode.Text;
				filepathForm.InputPath = SelectNode.Tag as string;
				if (DialogResult.OK == filepathForm.ShowDialog(this)) {
					// The update stores whatever the dialog returns, with no Common.IsNull check,
					// and also updates URL for the next add dialog.
					SelectNode.Text = URL = filepathForm.InputText;
					SelectNode.Tag = filepathForm.InputPath;
					btnApply.Enabled = true;
				}
			}
		}

		//置換URLの追加
		private void mnAddReplace_Click(object sender, System.EventArgs e) {
			// The current URL is shown as the sample target; the match pattern becomes the node's
			// Text and the replacement string its Tag.
			using (RegExForm regForm = new RegExForm()) {
				regForm.txtTargetURL.Text = URL;
				if (DialogResult.OK == regForm.ShowDialog(this)) {
					string matchText = regForm.MatchText;
					if (!Common.IsNull(matchText)) {
						TreeNode newNode = new TreeNode(matchText);
						newNode.Tag = regForm.ReplaceText;
						newNode.ContextMenu = cmnReplace;
						tvFunction.SelectedNode.Nodes.Add(newNode);
						tvFunction.SelectedNode.Expand();
						btnApply.Enabled = true;
					}
				}
			}
		}

		//正規表現の変更
		private void mnReplaceUpdate_Click(object sender, System.EventArgs e) {
			TreeNode SelectNode = tvFunction.SelectedNode;
			using (RegExForm regForm = new RegExForm()) {
				// Both parts of the existing rule are prefilled so the user edits rather than
				// retypes them.
				regForm.MatchText = SelectNode.Text;
				regForm.ReplaceText = SelectNode.Tag as string;
				regForm.txtTargetURL.Text = URL;
				if (DialogResult.OK == regForm.ShowDialog(this)) {
					SelectNode.Text = regForm.MatchText;
					SelectNode.Tag = regForm.ReplaceText;
					btnApply.Enabled = true;
				}
			}
		}

		//アプリケーションの実行の追加
		private void mnAddApp_Click(object sender, System.EventArgs e) {
			// Same flow as the style sheet add, but in ExecApp mode; Tag holds the command line
			// later saved as the Commandline attribute.
			using (FilePathForm filepathForm = new FilePathForm()) {
				filepathForm.DisplayMode = FilePathForm.DisplayType.ExecApp;
				filepathForm.InputText = URL;
				if (DialogResult.OK == filepathForm.ShowDialog(this)) {
					URL = filepathForm.InputText;
					if (!Common.IsNull(URL)) {
						TreeNode newNode = new TreeNode(URL);
						newNode.Tag = filepathForm.InputPath;
						newNode.ContextMenu = cmnExecApp;
						tvFunction.SelectedNode.Nodes.Add(newNode);
						tvFunction.SelectedNode.Expand();
						btnApply.Enabled = true;
					}
				}
			}
		}

		//アプリケーションの実行の変更
		private void mnUpdateApp_Click(object sender, System.EventArgs e) {
			TreeNode SelectNode = tvFunction.SelectedNode;
			using (FilePathForm filepathForm = new FilePathForm()) {
				filepathForm.DisplayMode = FilePathForm.DisplayType.ExecApp;
				filepathForm.InputText = SelectNode.Text;
				filepathForm.InputPath = SelectNode.Tag as string;
				if (DialogResult.OK == filepathForm.ShowDialog(this)) {
					SelectNode.Text = URL = filepathForm.InputText;
					SelectNode.Tag = filepathForm.InputPath;
					btnApply.Enabled = true;
				}
			}
		}

		//Deleteキーで削除
		private void tvFunction_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			// Only non-header nodes are deleted by key, since group headers have no Parent, and
			// nodes whose Name starts with HttpRequest are excluded; Handled stops the tree's own
			// processing of the key.
			if (Keys.Delete == e.KeyData) {
				TreeNode SelectNode = tvFunction.SelectedNode;
				if (SelectNode != null && SelectNode.Parent != null && !SelectNode.Name.StartsWith("HttpRequest")) {
					e.Handled = true;
					mnDeleteItem_Click(sender, e);
				}
			}
		}

		//Drag&Dropによる移動
		private void tvFunction_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e) {
			// Group headers and HttpRequest-named nodes cannot be dragged; the dragged node is
			// selected before the drag starts.
			TreeNode selected = e.Item as TreeNode;
			if (selected.Parent != null && !selected.Name.StartsWith("HttpRequest")) {
				tvFunction.SelectedNode = selected;
				tvFunction.DoDragDrop(e.Item, DragDropEffects.Move);
			}
		}

		private void tvFunction_DragEnter(object sender, System.Windows.Forms.DragEventArgs e) {
			// Clears any marker position left from an earlier drag; only TreeNode data is
			// accepted, so drags from other sources show no-drop.
			NodeMap = "";
			if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode"))
				e.Effect = System.Windows.Forms.DragDropEffects.Move;
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Runs on every mouse move during a drag: checks whether the node under the cursor is a
		/// legal target, records the position in NodeMap and draws an insertion marker straight
		/// onto the tree. The marker is only redrawn when NodeMap changes, so repeated events at
		/// one position do no repainting.
		/// </summary>
		private void tvFunction_DragOver(object sender, System.Windows.Forms.DragEventArgs e) {
			//ドラッグされてきているものを取得
			TreeNode OverNode = tvFunction.GetNodeAt(tvFunction.PointToClient(Cursor.Position));
			TreeNode MoveNode = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");

			//ドラッグしているのが同じグループ内のアイテムかを調べる
			int iMoveTopIndex = -1;
			int iOverTopIndex = -1;
			int iMoveDepth = 0;
			int iOverDepth = 0;
			//ドラッグされているTreeViewNodeのTopNode番号とNode深度を取得
			TreeNode MoveNodeParent = MoveNode.Parent;
			while (MoveNodeParent != null) {
				iMoveDepth++;
				if (MoveNodeParent.Parent == null) {
					iMoveTopIndex = MoveNodeParent.Index;
				}
				MoveNodeParent = MoveNodeParent.Parent;
			}

			if (OverNode != null) {
				//移動先となるTreeViewNodeのTopNode番号とNode深度を取得
				TreeNode OverNodeParent = OverNode.Parent;
				while (OverNodeParent != null) {
					iOverDepth++;
					if (OverNodeParent.Parent == null) {
						iOverTopIndex = OverNodeParent.Index;
					}
					OverNodeParent = OverNodeParent.Parent;
				}
			}

			//別のトップノードで移動している場合移動不可とする
			if (iMoveTopIndex == 0 && iOverTopIndex == 0) {
				//フィルタの中だけでの移動では
				//Node深度が深いものが浅いものに移動することはできない
				//（URLをフィルタの外に出すことはできない）
				//（同じ深さであっても直属の親ならだめ）
				if (iMoveDepth < iOverDepth ||
					(iMoveDepth == 2 && iOverDepth == 1 &&
					OverNode == MoveNode.Parent)) {
					// The marker is erased with a Refresh and no-drop shown only when a position
					// had been marked.
					if (NodeMap != "") {
						e.Effect = DragDropEffects.None;
						NodeMap = "";
						tvFunction.Refresh();
					}
					return;		//移動不可なら以降の処理せず
				}
			}
			else {
				// Other groups are flat, so source and target must share group and depth; a move
				// from group 1 to group 2, or onto any header, is refused.
				if (iMoveTopIndex != iOverTopIndex ||
					iMoveDepth != iOverDepth) {
					if (NodeMap != "") {
						e.Effect = DragDropEffects.None;
						NodeMap = "";
						tvFunction.Refresh();
					}
					return;		//移動不可なら以降の処理せず
				}
			}

			//移動可能
			e.Effect = System.Windows.Forms.DragDropEffects.Move;

			// Draws a marker over any other node, or over the dragged node itself when it is the
			// last of its siblings, so the slot after a last node can still be targeted.
			if (OverNode != null &&
				(OverNode != MoveNode || (null != OverNode.Parent && OverNode.Index == OverNode.Parent.Nodes.Count - 1))) {
				//ドラッグしているカーソルのクリックポイントの座標を取得
				Point pt = tvFunction.PointToClient(Cursor.Position);

				//ドラッグしているカーソルと、ドラッグ先ノードの差を取得
				int iBoundsDef = pt.Y - OverNode.Bounds.Top;
				//カーソルを描画するGraphicsを取得
				using (Graphics mG = tvFunction.CreateGraphics()) {
					// Same depth: the upper half of the target row means insert before it, the
					// lower half after it. With ItemHeight 16, a cursor 5 pixels below the row top
					// gives before (5 < 8), 12 pixels gives after.
					if (iMoveDepth == iOverDepth) {	//階層が同じかどうか
						if (iBoundsDef < OverNode.Bounds.Height / 2) {
							//ドラッグされているノードの位置を調べる
							TreeNode pNode = OverNode;
							// Builds the path upward, e.g. child 1 of filter 2 gives 0|2|1; the
							// last number is the insertion index in the parent's collection.
							int iPos = OverNode.Index;
							string sPos = iPos.ToString();
							while (pNode.Parent != null) {
								pNode = pNode.Parent;
								sPos = pNode.Index + "|" + sPos;
							}
							if (sPos == NodeMap) {
								return;		//予め移動しようとしている位置を計算して処理済みなので何もしない
							}
							//ノードの位置を保存
							NodeMap = sPos;
							//表示をクリアする
							tvFunction.Refresh();
							// The marker is a 2-pixel line along the row top with filled triangles
							// at the node's left edge (clamped to 0 when scrolled) and at the tree
							// width minus 4.
							int iX, iW;
							iX = OverNode.Bounds.Left;			//移動予定先の位置
							if (iX < 0) {
								iX = 0;
							}
							iW = tvFunction.Width - 4;
							Point[] points1 = {
								new Point(iX,								OverNode.Bounds.Top - 4),
								new Point(iX,								OverNode.Bounds.Top + 4),
								new Point(iX + 4,							OverNode.Bounds.Y),
								new Point(iX + 4,							OverNode.Bounds.Top - 1),
								new Point(iX,								OverNode.Bounds.Top - 5)
							};
							Point[] points2 = {
								new Point(iW,								OverNode.Bounds.Top - 4),
								new Point(iW,								OverNode.Bounds.Top + 4),
								new Point(iW - 4,							OverNode.Bounds.Y),
								new Point(iW - 4,							OverNode.Bounds.Top - 1),
								new Point(iW,								OverNode.Bounds.Top - 5)
							};
							mG.FillPolygon(Brushes.Black, points1);
							mG.FillPolygon(Brushes.Black, points2);
							using (Pen pen = new Pen(Color.Black, 2)) {
								mG.DrawLine(pen, new Point(iX, OverNode.Bounds.Top), new Point(iW, OverNode.Bounds.Top));
							}
						}
						else {
							//最後のみ特別処理
							TreeNode MoveTo = null;
							// For a last child with the cursor left of its text, the target climbs
							// to the parent and on through ancestors whose left edge is at or
							// right of the cursor; the drop then goes after that ancestor, e.g.
							// last URL of filter 2 gives 0|3.
							if (OverNode.Parent != null && OverNode.Index == OverNode.Parent.Nodes.Count - 1) {
								Point pt2 = tvFunction.PointToClient(Cursor.Position);
								int mousex = pt2.X;
								if (mousex < OverNode.Bounds.Left) {
									MoveTo = OverNode.Parent;
									while (mousex <= MoveTo.Bounds.Left && MoveTo.Parent != null) {
										MoveTo = MoveTo.Parent;
									}
								}
							}
							TreeNode pNode;
							if (MoveTo != null) {
								pNode = MoveTo;
							} else {
								pNode = OverNode;
							}
							//ドラッグされているノードの位置を調べる
							int iPos = pNode.Index + 1;
							string sPos = iPos.ToString();
							while (pNode.Parent != null) {
								pNode = pNode.Parent;
								sPos = pNode.Index + "|" + sPos;
							}
							if (sPos == NodeMap) {
								return;		//予め移動しようとしている位置を計算して処理済みなので何もしない
							}
							//ノードの位置を保存
							NodeMap = sPos;
							//表示をクリアする
							tvFunction.Refresh();
							int iX, iW;
							// When climbing, the marker starts at the ancestor's left edge but is
							// still drawn at the hovered row's bottom.
							if (MoveTo != null) {
								iX = MoveTo.Bounds.Left;			//移動予定先の位置
							} else {
								iX = OverNode.Bounds.Left;			//移動予定先の位置
							}
							if (iX < 0) {
								iX = 0;
							}
							iW = tvFunction.Width - 4;
							Point[] points1 = {
								new Point(iX,								OverNode.Bounds.Bottom - 4),
								new Point(iX,								OverNode.Bounds.Bottom + 4),
								new Point(iX + 4,							OverNode.Bounds.Bottom),
								new Point(iX + 4,							OverNode.Bounds.Bottom - 1),
								new Point(iX,								OverNode.Bounds.Bottom - 5)
							};
							Point[] points2 = {
								new Point(iW,								OverNode.Bounds.Bottom - 4),
								new Point(iW,								OverNode.Bounds.Bottom + 4),
								new Point(iW - 4,							OverNode.Bounds.Bottom),
								new Point(iW - 4,							OverNode.Bounds.Bottom - 1),
								new Point(iW,								OverNode.Bounds.Bottom - 5)
							};
							mG.FillPolygon(Brushes.Black, points1);
							mG.FillPolygon(Brushes.Black, points2);
							using (Pen pen = new Pen(Color.Black, 2)) {
								mG.DrawLine(pen, new Point(iX, OverNode.Bounds.Bottom), new Point(iW, OverNode.Bounds.Bottom));
							}
						}
					}
					//階層が違うとき
					else {
						//上から1/3
						if (iBoundsDef < OverNode.Bounds.Height / 3) {
							if (NodeMap != "") {
								NodeMap = "";
								tvFunction.Refresh();
							}
							e.Effect = System.Windows.Forms.DragDropEffects.None;
							return;		//移動不可なら以降の処理せず
						}
						// The bottom third (more than 11 of 16 pixels down) is also refused when
						// the hovered filter is first in its group.
						if (iBoundsDef > OverNode.Bounds.Height - OverNode.Bounds.Height / 3 &&	//下から1/3
							OverNode.Parent != null &&
							OverNode.Index == 0) {
							if (NodeMap != "") {
								NodeMap = "";
								tvFunction.Refresh();
							}
							e.Effect = System.Windows.Forms.DragDropEffects.None;
							return;		//移動不可なら以降の処理せず
						}
						//Node深度が深いものが浅いものに移動することはできない
						//（URLをフィルタの外に出すことはできない）
						if (OverNode.Nodes.Count > 0 && !OverNode.IsExpanded) {
							OverNode.Expand();
							e.Effect = System.Windows.Forms.DragDropEffects.None;
						}
						else {
							//自分自身および展開されている子ノードに移動することはできない
							if (MoveNode == OverNode || (OverNode.IsExpanded && OverNode.Nodes.Count > 0)) {
								e.Effect = System.Windows.Forms.DragDropEffects.None;
							}
							else {
								//ドラッグされているノードの位置を調べる
								TreeNode pNode = OverNode;
								int iPos = OverNode.Index;
								string sPos = iPos.ToString();
								while (pNode.Parent != null) {
									pNode = pNode.Parent;
									sPos = pNode.Index + "|" + sPos;
								}
								sPos = sPos + "|" + "0";
								if (sPos == NodeMap) {
									return;		//予め移動しようとしている位置を計算して処理済みなので何もしない
								}
								//ノードの位置を保存
								NodeMap = sPos;
								//表示をクリアする
								tvFunction.Refresh();
								// A triangle 6 pixels past the end of the text at the row's
								// vertical middle; NodeMap ends in |0, e.g. 0|3|0 for the first
								// slot of empty filter 3.
								int iX = OverNode.Bounds.Right + 6;	//移動予定先の位置
								Point[] points1 = {
									new Point(iX, OverNode.Bounds.Y + OverNode.Bounds.Height / 2 + 4),
									new Point(iX, OverNode.Bounds.Y + OverNode.Bounds.Height / 2 + 4),
									new Point(iX - 4, OverNode.Bounds.Y + OverNode.Bounds.Height / 2),
									new Point(iX - 4, OverNode.Bounds.Y + OverNode.Bounds.Height / 2 - 1),
									new Point(iX, OverNode.Bounds.Y + OverNode.Bounds.Height / 2 - 5)
								};
								tvFunction.Refresh();
								mG.FillPolygon(Brushes.Black, points1);
							}
						}
					}
				}
			}
			else {	//ノードの外などでは移動不可とし、端なら自動スクロールする
				// Reached for the dragged node itself when it is not a last child; within 20
				// pixels of the top or bottom a posted WM_VSCROLL scrolls one line up (0) or down
				// (1).
				e.Effect = System.Windows.Forms.DragDropEffects.None;

				//ドラッグしているカーソルのクリックポイントの座標を取得
				Point pt = tvFunction.PointToClient(new Point(e.X,e.Y));
				if (pt.Y < 20) {	//Top以下なら上スクロール
					Win32API.PostMessage(tvFunction.Handle, (int)Win32API.WindowsMessage.WM_VSCROLL, 0, 0);
				}
				else if (tvFunction.Height - pt.Y < 20) {	//Bottom以上なら下スクロール
					Win32API.PostMessage(tvFunction.Handle, (int)Win32API.WindowsMessage.WM_VSCROLL, 1, 0);
				}
			}
		}

		/// <summary>
		/// Refresh erases the marker first. Over a node, the drop needs a marked position; with the
		/// cursor over no node the move proceeds with whatever NodeMap holds.
		/// </summary>
		private void tvFunction_DragDrop(object sender, DragEventArgs e) {
			tvFunction.Refresh();
			if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode")) {
				//ドラッグされているTreeViewNodeを取得
				TreeNode MoveNode = (TreeNode) e.Data.GetData("System.Windows.Forms.TreeNode");
				TreeNode OverNode = tvFunction.GetNodeAt(tvFunction.PointToClient(Cursor.Position));
				if (OverNode != null && NodeMap == "") {
					//移動不可なら移動しない
					return;
				}
				MoveNodeProcess(MoveNode);
				btnApply.Enabled = true;
			}
		}

		//ドラッグされているノードを移動する
		private void MoveNodeProcess(TreeNode nodeMove) {
			//コピー
			TreeNode new_node = nodeMove.Clone() as TreeNode;

			// Moves by cloning: the clone, with its children and Tag, is placed at NodeMap's
			// position before the original is removed. An empty NodeMap appends the clone as a new
			// top-level node.
			if (NodeMap == "") {
				//ノードの追加
				tvFunction.Nodes.Add(new_node);
				tvFunction.SelectedNode = new_node;
			}
			else {
				//移動しようとしているノードの位置を取得
				string[] strDepth = NodeMap.Split(new char[]{'|'});
				//TreeViewNodeCollectionを取得
				TreeNodeCollection coll2 = tvFunction.Nodes;
				//TreeViewNodeCollectionの親ノードを探す
				TreeNode target = null;
				// Walks all indices but the last: 0|2|1 goes to group 0, then filter 2, leaving
				// target as filter 2 and coll2 as its children, with 1 as the insertion index.
				for (int i = 0; i < strDepth.Length - 1 ; i++) {
					target = coll2[int.Parse(strDepth[i])];
					coll2 = target.Nodes;
				}
				if (coll2 != null) {
					// An empty collection, as for 0|3|0, gets the clone as its only child, and the
					// target's ImageIndex is set to 1.
					if (coll2.Count == 0) {
						target.Nodes.Add(new_node);	//なかったらforに入らないで追加
						tvFunction.SelectedNode = new_node;
						nodeMove.Remove();
						target.ImageIndex = 1;
						return;
					}
					else {
						// When the first child has empty text, the clone is not inserted: the
						// target is expanded, the child whose Tag string equals the moved node's
						// Tag is selected, and the original is removed.
						if ("" == coll2[0].Text) {
							//一つだったら[none]
							//フィルタの直下では。境界バーの上下判断を入れたことで、ここがスルーされるようになった
							string key = new_node.Tag as string;
							target.Expand();
							for (int i = 0; i < target.Nodes.Count; i++) {
								if ((target.Nodes[i].Tag as string) == key) {
									tvFunction.SelectedNode = target.Nodes[i];
									break;
								}
							}
							nodeMove.Remove();
							return;
						}
						else {
							//TreeViewNodeCollection中に子ノードがありかつ
							//1：その親ノードが展開していない状態なら、親ノードの下に入れる
							if (target == null || target.IsExpanded) {
								coll2.Insert(int.Parse(strDepth[strDepth.Length - 1]), new_node);
								tvFunction.SelectedNode = coll2[int.Parse(strDepth[strDepth.Length - 1])];
							} else {
								target.Nodes.Add(new_node);
								tvFunction.SelectedNode = new_node;
								nodeMove.Remove();
								target.ImageIndex = 1;
								return;
							}
						}
					}
				}
				else {
					Console.WriteLine("???");
				}
			}
			//ドラッグ元のノードを削除
			nodeMove.Remove();
		}

		private void chkEnableUrlMatching_CheckedChanged(object sender, System.EventArgs e) {
			// Toggling the check box counts as a change that only Apply stores in GeneralOption.
			btnApply.Enabled = true;
		}

		private void btnOK_Click(object sender, System.EventArgs e) {
			// PerformClick does nothing while Apply is disabled, so with no pending change OK only
			// closes; after a failed save the form still closes.
			btnApply.PerformClick();
			Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e) {
			// Closing without Apply leaves Config untouched, and OnClosing drops the instance with
			// the edited tree.
			Close();
		}

		/// <summary>
		/// Rebuilds every Config list from scratch in tree order; an empty group stores null rather
		/// than an empty collection.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e) {
			//フィルタ
			TreeNode topNode = tvFunction.Nodes[0];
			if (topNode.Nodes.Count <= 0) {
				Config.Instance.MatchingFilter = null;
			}
			else {
				Config.Instance.MatchingFilter = new FilterOption[topNode.Nodes.Count];
				for (int i = 0; i < topNode.Nodes.Count; i++) {
					// Copies the struct out of Tag into the array element, so setting Urls below
					// changes only the Config copy, with URLs taken from the child nodes' Text.
					Config.Instance.MatchingFilter[i] = (FilterOption) topNode.Nodes[i].Tag;
					if (topNode.Nodes[i].Nodes.Count == 0) {
						Config.Instance.MatchingFilter[i].Urls = null;
					}
					else {
						Config.Instance.MatchingFilter[i].Urls = new string[topNode.Nodes[i].Nodes.Count];
						for (int j = 0; j < topNode.Nodes[i].Nodes.Count; j++) {
							Config.Instance.MatchingFilter[i].Urls[j] = topNode.Nodes[i].Nodes[j].Text;
						}
					}
				}
			}

			//ユーザースタイルシート
			topNode = tvFunction.Nodes[1];
			if (topNode.Nodes.Count <= 0) {
				Config.Instance.MatchingStyleSheet = null;
			}
			else {
				// Style sheets, replacements and exec apps are each stored as a pair of node Text
				// and the Tag string.
				Config.Instance.MatchingStyleSheet = new System.Collections.Generic.List<string[]>();
				for (int i = 0; i < topNode.Nodes.Count; i++) {
					Config.Instance.MatchingStyleSheet.Add(new string[] { topNode.Nodes[i].Text, topNode.Nodes[i].Tag as string });
				}
			}

			//置換URL
			topNode = tvFunction.Nodes[2];
			if (topNode.Nodes.Count <= 0) {
				Config.Instance.MatchingReplaceUrl = null;
			}
			else {
				Config.Instance.MatchingReplaceUrl = new ArrayList();
				for (int i = 0; i < topNode.Nodes.Count; i++) {
					Config.Instance.MatchingReplaceUrl.Add(
						new object[] { topNode.Nodes[i].Text, topNode.Nodes[i].Tag as string }
						);
				}
			}

			//アプリケーションの実行
			topNode = tvFunction.Nodes[3];
			if (topNode.Nodes.Count <= 0) {
				Config.Instance.MatchingExecApp = null;
			}
			else {
				Config.Instance.MatchingExecApp = new ArrayList();
				for (int i = 0; i < topNode.Nodes.Count; i++) {
					Config.Instance.MatchingExecApp.Add(
						new string[] { topNode.Nodes[i].Text, topNode.Nodes[i].Tag as string }
						);
				}
			}

			//Opera風キー割り当ての無効化
			topNode = tvFunction.Nodes[4];
			if (topNode.Nodes.Count <= 0) {
				Config.Instance.MatchingDisableOperakey = null;
			}
			else {
				// Groups 4 and 5 keep only the node text, one string per entry.
				Config.Instance.MatchingDisableOperakey = new string[topNode.Nodes.Count];
				for (int i = 0; i < topNode.Nodes.Count; i++) {
					Config.Instance.MatchingDisableOperakey[i] = topNode.Nodes[i].Text;
				}
			}

			//タブリストから検索の対象外とする
			topNode = tvFunction.Nodes[5];
			if (topNode.Nodes.Count <= 0) {
				Config.Instance.MatchingExcludeTabSearch = null;
			}
			else {
				Config.Instance.MatchingExcludeTabSearch = new string[topNode.Nodes.Count];
				for (int i = 0; i < topNode.Nodes.Count; i++) {
					Config.Instance.MatchingExcludeTabSearch[i] = topNode.Nodes[i].Text;
				}
			}

			//URLマッチングの有効／無効化
			Config.Instance.GeneralOption.UseUrlMatching = chkEnableUrlMatching.Checked;

			//保存
			btnApply.Enabled = false;
			// Apply is disabled before saving; SaveURLMatchingXML enables it again if the save
			// fails.
			SaveURLMatchingXML();
		}

		/// <summary>
		/// Writes one file per group into ConfigFilePath. A group with no rules has its file
		/// deleted, so old rules are not loaded again. Any exception ends the save with an error
		/// message and leaves Apply enabled, and files after the one that failed stay as they were.
		/// </summary>
		private void SaveURLMatchingXML() {
			try {
				//フィルタ
				string path = Config.Instance.ConfigFilePath + "\\MatchingFilter.xml";	//保存ファイル名

				// Errors from File.Delete are swallowed here and never reach the outer handler.
				if (Config.Instance.MatchingFilter == null) {
					if (File.Exists(path)) {
						try {
							File.Delete(path);
						} catch {
						}
					}
				} else {
					//フィルタの保存
					CFilterOption rcFilterOption = new CFilterOption(path);
					
					//フィルタオプションの保存
					rcFilterOption.SaveFilterOption(Config.Instance.MatchingFilter);
				}

				//ユーザースタイルシート
				path = Config.Instance.ConfigFilePath + "\\MatchingUserStyleSheet.xml";	//保存ファイル名

				if (Config.Instance.MatchingStyleSheet == null || Config.Instance.MatchingStyleSheet.Count == 0) {
					if (File.Exists(path)) {
						try {
							File.Delete(path);
						} catch {
						}
					}
				} else {
					// No XML declaration is written; the root element opens directly, and each
					// StyleSheet element carries the path as its Path attribute and the URL
					// pattern as CDATA text.
					XmlTextWriter xmlTextWriter = new XmlTextWriter(path, System.Text.Encoding.UTF8);
					xmlTextWriter.Formatting = Formatting.Indented;
					xmlTextWriter.WriteStartElement("MatchingUserStyleSheet");
					string[] stresult;
					for (int i = 0; i < Config.Instance.MatchingStyleSheet.Count; i++) {
						stresult = (string[])Config.Instance.MatchingStyleSheet[i];
						xmlTextWriter.WriteStartElement("StyleSheet");
						xmlTextWriter.WriteAttributeString("Path", stresult[1]);
						xmlTextWriter.WriteCData(stresult[0]);		//URL:String
						xmlTextWriter.WriteEndElement();
					}
					xmlTextWriter.WriteEndElement();
					xmlTextWriter.Close();
				}

				//置換URL
				path = Config.Instance.ConfigFilePath + "\\MatchingReplaceUrl.xml";	//保存ファイル名

				if (Config.Instance.MatchingReplaceUrl == null || Config.Instance.MatchingReplaceUrl.Count == 0) {
					if (File.Exists(path)) {
						try {
							File.Delete(path);
						} catch {
						}
					}
				} else {
					XmlTextWriter xmlTextWriter = new XmlTextWriter(path, System.Text.Encoding.UTF8);
					xmlTextWriter.Formatting = Formatting.Indented;
					xmlTextWriter.WriteStartElement("MatchingReplaceUrl");
					object[] oaresult;
					for (int i = 0; i < Config.Instance.MatchingReplaceUrl.Count; i++) {
						// Each Patterns element holds a Match child with the pattern and a Replace
						// child with its substitution, both as CDATA, in tree order.
						oaresult = Config.Instance.MatchingReplaceUrl[i] as object[];
						xmlTextWriter.WriteStartElement("Patterns");
						xmlTextWriter.WriteStartElement("Match");
						xmlTextWriter.WriteCData(oaresult[0] as string);			//Pattern:String
						xmlTextWriter.WriteEndElement();
						xmlTextWriter.WriteStartElement("Replace");
						xmlTextWriter.WriteCData(oaresult[1] as string);			//Substitute:String
						xmlTextWriter.WriteEndElement();
						xmlTextWriter.WriteEndElement();
					}
					xmlTextWriter.WriteEndElement();
					xmlTextWriter.Close();
				}

				//アプリケーションの実行
				path = Config.Instance.ConfigFilePath + "\\MatchingExecApplication.xml";

				if (Config.Instance.MatchingExecApp == null || Config.Instance.MatchingExecApp.Count == 0) {
					if (File.Exists(path)) {
						try {
							File.Delete(path);
						} catch {
						}
					}
				} else {
					XmlTextWriter xmlTextWriter = new XmlTextWriter(path, System.Text.Encoding.UTF8);
					xmlTextWriter.Formatting = Formatting.Indented;
					xmlTextWriter.WriteStartElement("MatchingExecApplication");
					string[] stresult;
					for (int i = 0; i < Config.Instance.MatchingExecApp.Count; i++) {
						stresult = Config.Instance.MatchingExecApp[i] as string[];
						xmlTextWriter.WriteStartElement("Application");
						// The command line goes into the Commandline attribute and the URL pattern
						// into CDATA, mirroring the style sheet file.
						xmlTextWriter.WriteAttributeString("Commandline", stresult[1]);
						xmlTextWriter.WriteCData(stresult[0]);		//URL:String
						xmlTextWriter.WriteEndElement();
					}
					xmlTextWriter.WriteEndElement();
					xmlTextWriter.Close();
				}
				
				//Opera風キー割り当ての無効化
				path = Config.Instance.ConfigFilePath + "\\MatchingDisableOperakey.lst";

				if (Config.Instance.MatchingDisableOperakey == null || Config.Instance.MatchingDisableOperakey.Length == 0) {
					if (File.Exists(path)) {
						try {
							File.Delete(path);
						} catch {
						}
					}
				} else {
					// One URL per line in tree order; StreamWriter created from a path writes
					// UTF-8 without a byte order mark.
					using (StreamWriter sw = new StreamWriter(path)) {
						//ファイルに書き込む
						for (int i=0; i<Config.Instance.MatchingDisableOperakey.Length; i++) {
							sw.WriteLine(Config.Instance.MatchingDisableOperakey[i]);
						}

						//閉じる
						sw.Close();
					}
				}

				//タブリストから検索の対象外とする
				path = Config.Instance.ConfigFilePath + "\\MatchingExcludeTabSearch.lst";

				if (Config.Instance.MatchingExcludeTabSearch == null || Config.Instance.MatchingExcludeTabSearch.Length == 0) {
					if (File.Exists(path)) {
						try {
							File.Delete(path);
						} catch {
						}
					}
				} else {
					using (StreamWriter sw = new StreamWriter(path)) {
						//ファイルに書き込む
						for (int i=0; i<Config.Instance.MatchingExcludeTabSearch.Length; i++) {
							sw.WriteLine(Config.Instance.MatchingExcludeTabSearch[i]);
						}

						//閉じる
						sw.Close();
					}
				}
			} catch (Exception ex) {
				MessageBox.Show(this,
					"設定の保存に失敗しました。\r\n" + ex.Message,
					"URLマッチングの設定",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				// Re-enabling Apply lets the user retry the whole save.
				btnApply.Enabled = true;
			}
		}

		//TreeViewのダブルクリックはデフォルト処理だと展開・折り畳みだけなので
		//パラメータ変更を行えるように
		private void tvFunction_NodeMouseDoubleClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e) {
			//まずフィルタ等の大分類とノードの深さの取得
			int iTopNodeIndex = -1;
			// Depth here counts the node itself, one more than in DragOver: a header is 1, a rule
			// 2 and a filter URL 3.
			int iDepth = 0;
			TreeNode targetNode = e.Node;
			while (targetNode != null) {
				iDepth++;
				if (targetNode.Parent == null) {
					iTopNodeIndex = targetNode.Index;
				}
				targetNode = targetNode.Parent;
			}

			//大分類ごとに、ダブルクリックノードの深さ（ルートから何段か）で判断
			switch (iTopNodeIndex) {
			case 0:																//フィルタ
				// Double-clicking a filter itself opens nothing; only its URLs open the URL
				// dialog, which edits the node that MouseDown selected.
				if (iDepth == 3) {	//子要素のダブルクリックで処理
					mnUpdateFilterURL.PerformClick();
				}
				break;
			case 1:																//ユーザースタイルシートの適用
				if (iDepth == 2) {	//子要素のダブルクリックで処理
					mnUpdateUserCSS.PerformClick();
				}
				break;
			case 2:																//URLの置き換え
				if (iDepth == 2) {	//子要素のダブルクリックで処理
					mnReplaceUpdate.PerformClick();
				}
				break;
			case 3:																//アプリケーションの実行
				if (iDepth == 2) {	//子要素のダブルクリックで処理
					mnUpdateApp.PerformClick();
				}
				break;
			case 4:																//Opera風キー割り当ての無効化
				if (iDepth == 2) {	//子要素のダブルクリックで処理
					// Groups 4 and 5 hold plain URLs, so they reuse the filter URL edit item.
					mnUpdateFilterURL.PerformClick();
				}
				break;
			case 5:																//タブリストから検索の対象外とする
				if (iDepth == 2) {	//子要素のダブルクリックで処理
					mnUpdateFilterURL.PerformClick();
				}
				break;
			}
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container only when disposing and it exists, then lets the
			// base form release its own resources.
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("フィルタの適用");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("ユーザースタイルシートの適用");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("URLの置換");
            System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("アプリケーションの実行");
            System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Opera風キー割り当ての無効化");
            System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("タブリストから検索の対象外とする");
            this.cmnFilterAdd = new System.Windows.Forms.ContextMenu();
            this.mnAddFilter = new System.Windows.Forms.MenuItem();
            this.cmnUserCSSAdd = new System.Windows.Forms.ContextMenu();
            this.mnAddCSS = new System.Windows.Forms.MenuItem();
            this.cmnReplaceAdd = new System.Windows.Forms.ContextMenu();
            this.mnAddReplace = new System.Windows.Forms.MenuItem();
            this.cmnExecAppAdd = new System.Windows.Forms.ContextMenu();
            this.mnAddApp = new System.Windows.Forms.MenuItem();
            this.tvFunction = new System.Windows.Forms.TreeView();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.cmnFilter = new System.Windows.Forms.ContextMenu();
            this.mnAddFilterURL = new System.Windows.Forms.MenuItem();
            this.mnCustomizeFilter = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.mnDeleteFilter = new System.Windows.Forms.MenuItem();
            this.cmnFilterURL = new System.Windows.Forms.ContextMenu();
            this.mnUpdateFilterURL = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.mnDeleteFilterURL = new System.Windows.Forms.MenuItem();
            this.cmnUserCSS = new System.Windows.Forms.ContextMenu();
            this.mnUpdateUserCSS = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mnDeleteUserCSS = new System.Windows.Forms.MenuItem();
            this.cmnReplace = new System.Windows.Forms.ContextMenu();
            this.mnReplaceUpdate = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.mnReplaceDelete = new System.Windows.Forms.MenuItem();
            this.chkEnableUrlMatching = new System.Windows.Forms.CheckBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.cmnExecApp = new System.Windows.Forms.ContextMenu();
            this.mnUpdateApp = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.mnDeleteApp = new System.Windows.Forms.MenuItem();
            this.mnAddDisableOperakey = new System.Windows.Forms.MenuItem();
            this.cmnDisableOperakey = new System.Windows.Forms.ContextMenu();
            this.cmnExcludeTabSearch = new System.Windows.Forms.ContextMenu();
            this.mnAddExcludeTabSearch = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // cmnFilterAdd
            // 
            this.cmnFilterAdd.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnAddFilter});
            // 
            // mnAddFilter
            // 
            this.mnAddFilter.Index = 0;
            this.mnAddFilter.Text = "フィルタの新規作成(&A)...";
            this.mnAddFilter.Click += new System.EventHandler(this.mnAddFilter_Click);
            // 
            // cmnUserCSSAdd
            // 
            this.cmnUserCSSAdd.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnAddCSS});
            // 
            // mnAddCSS
            // 
            this.mnAddCSS.Index = 0;
            this.mnAddCSS.Text = "URLの追加(&A)...";
            this.mnAddCSS.Click += new System.EventHandler(this.mnAddCSS_Click);
            // 
            // cmnReplaceAdd
            // 
            this.cmnReplaceAdd.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnAddReplace});
            // 
            // mnAddReplace
            // 
            this.mnAddReplace.Index = 0;
            this.mnAddReplace.Text = "正規表現の追加(&A)...";
            this.mnAddReplace.Click += new System.EventHandler(this.mnAddReplace_Click);
            // 
            // cmnExecAppAdd
            // 
            this.cmnExecAppAdd.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnAddApp});
            // 
            // mnAddApp
            // 
            this.mnAddApp.Index = 0;
            this.mnAddApp.Text = "URLの追加(&A)...";
            this.mnAddApp.Click += new System.EventHandler(this.mnAddApp_Click);
            // 
            // tvFunction
            // 
            this.tvFunction.AllowDrop = true;
            this.tvFunction.HideSelection = false;
            this.tvFunction.ItemHeight = 16;
            this.tvFunction.Location = new System.Drawing.Point(12, 12);
            this.tvFunction.Name = "tvFunction";
            treeNode7.ContextMenu = this.cmnFilterAdd;
            treeNode7.Name = "Filter";
            treeNode7.Text = "フィルタの適用";
            treeNode7.ToolTipText = "マッチしたURLを開く前にフィルタを適用します";
            treeNode8.ContextMenu = this.cmnUserCSSAdd;
            treeNode8.Name = "UserStyleSheet";
            treeNode8.Text = "ユーザースタイルシートの適用";
            treeNode8.ToolTipText = "マッチしたURLの読み込み完了時にスタイルシートを適用します";
            treeNode9.ContextMenu = this.cmnReplaceAdd;
            treeNode9.Name = "ReplaceUrl";
            treeNode9.Text = "URLの置換";
            treeNode9.ToolTipText = "URLを正規表現で置換してから開きます（CGI経由のリンク等避けに）";
            treeNode10.ContextMenu = this.cmnExecAppAdd;
            treeNode10.Name = "ExecApp";
            treeNode10.Text = "アプリケーションの実行";
            treeNode10.ToolTipText = "URLを別アプリケーションの引数として実行します";
            treeNode11.ContextMenu = this.cmnDisableOperakey;
            treeNode11.Name = "DisableOperakey";
            treeNode11.Text = "Opera風キー割り当ての無効化";
            treeNode11.ToolTipText = "サイト側で用意したショートカットキーとバッティングしていて困る場合に設定してくだ" +
    "さい";
            treeNode12.ContextMenu = this.cmnExcludeTabSearch;
            treeNode12.Name = "ExcludeTabSearch";
            treeNode12.Text = "タブリストから検索の対象外とする";
            treeNode12.ToolTipText = "検索エンジンの検索結果等を対象外にしたい場合に設定してください";
            this.tvFunction.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode7,
            treeNode8,
            treeNode9,
            treeNode10,
            treeNode11,
            treeNode12});
            this.tvFunction.ShowNodeToolTips = true;
            this.tvFunction.Size = new System.Drawing.Size(460, 353);
            this.tvFunction.TabIndex = 0;
            this.tvFunction.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvFunction_NodeMouseDoubleClick);
            this.tvFunction.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvFunction_DragDrop);
            this.tvFunction.DragOver += new System.Windows.Forms.DragEventHandler(this.tvFunction_DragOver);
            this.tvFunction.DragEnter += new System.Windows.Forms.DragEventHandler(this.tvFunction_DragEnter);
            this.tvFunction.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tvFunction_KeyDown);
            this.tvFunction.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tvFunction_ItemDrag);
            this.tvFunction.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvFunction_MouseDown);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(308, 371);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 24);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(222, 371);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 24);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // cmnFilter
            // 
            this.cmnFilter.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnAddFilterURL,
            this.mnCustomizeFilter,
            this.menuItem3,
            this.mnDeleteFilter});
            // 
            // mnAddFilterURL
            // 
            this.mnAddFilterURL.Index = 0;
            this.mnAddFilterURL.Text = "URLの追加(&A)...";
            this.mnAddFilterURL.Click += new System.EventHandler(this.mnAddFilterURL_Click);
            // 
            // mnCustomizeFilter
            // 
            this.mnCustomizeFilter.Index = 1;
            this.mnCustomizeFilter.Text = "カスタマイズ(&C)...";
            this.mnCustomizeFilter.Click += new System.EventHandler(this.mnCustomizeFilter_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.Text = "-";
            // 
            // mnDeleteFilter
            // 
            this.mnDeleteFilter.Index = 3;
            this.mnDeleteFilter.Text = "削除(&D)";
            this.mnDeleteFilter.Click += new System.EventHandler(this.mnDeleteItem_Click);
            // 
            // cmnFilterURL
            // 
            this.cmnFilterURL.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnUpdateFilterURL,
            this.menuItem4,
            this.mnDeleteFilterURL});
            // 
            // mnUpdateFilterURL
            // 
            this.mnUpdateFilterURL.Index = 0;
            this.mnUpdateFilterURL.Text = "URLの変更(&R)...";
            this.mnUpdateFilterURL.Click += new System.EventHandler(this.mnUpdateFilterURL_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 1;
            this.menuItem4.Text = "-";
            // 
            // mnDeleteFilterURL
            // 
            this.mnDeleteFilterURL.Index = 2;
            this.mnDeleteFilterURL.Text = "削除(&D)";
            this.mnDeleteFilterURL.Click += new System.EventHandler(this.mnDeleteItem_Click);
            // 
            // cmnUserCSS
            // 
            this.cmnUserCSS.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnUpdateUserCSS,
            this.menuItem2,
            this.mnDeleteUserCSS});
            // 
            // mnUpdateUserCSS
            // 
            this.mnUpdateUserCSS.Index = 0;
            this.mnUpdateUserCSS.Text = "変更(&R)...";
            this.mnUpdateUserCSS.Click += new System.EventHandler(this.mnUpdateUserCSS_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.Text = "-";
            // 
            // mnDeleteUserCSS
            // 
            this.mnDeleteUserCSS.Index = 2;
            this.mnDeleteUserCSS.Text = "削除(&D)";
            this.mnDeleteUserCSS.Click += new System.EventHandler(this.mnDeleteItem_Click);
            // 
            // cmnReplace
            // 
            this.cmnReplace.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnReplaceUpdate,
            this.menuItem5,
            this.mnReplaceDelete});
            // 
            // mnReplaceUpdate
            // 
            this.mnReplaceUpdate.Index = 0;
            this.mnReplaceUpdate.Text = "変更(&R)...";
            this.mnReplaceUpdate.Click += new System.EventHandler(this.mnReplaceUpdate_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.Text = "-";
            // 
            // mnReplaceDelete
            // 
            this.mnReplaceDelete.Index = 2;
            this.mnReplaceDelete.Text = "削除(&D)";
            this.mnReplaceDelete.Click += new System.EventHandler(this.mnDeleteItem_Click);
            // 
            // chkEnableUrlMatching
            // 
            this.chkEnableUrlMatching.AutoSize = true;
            this.chkEnableUrlMatching.Location = new System.Drawing.Point(12, 376);
            this.chkEnableUrlMatching.Name = "chkEnableUrlMatching";
            this.chkEnableUrlMatching.Size = new System.Drawing.Size(165, 16);
            this.chkEnableUrlMatching.TabIndex = 5;
            this.chkEnableUrlMatching.Text = "URLマッチングを有効にする(&E)";
            this.chkEnableUrlMatching.UseVisualStyleBackColor = true;
            this.chkEnableUrlMatching.CheckedChanged += new System.EventHandler(this.chkEnableUrlMatching_CheckedChanged);
            // 
            // btnApply
            // 
            this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnApply.Location = new System.Drawing.Point(392, 371);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(80, 24);
            this.btnApply.TabIndex = 6;
            this.btnApply.Text = "適用(&A)";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // cmnExecApp
            // 
            this.cmnExecApp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnUpdateApp,
            this.menuItem7,
            this.mnDeleteApp});
            // 
            // mnUpdateApp
            // 
            this.mnUpdateApp.Index = 0;
            this.mnUpdateApp.Text = "変更(&R)...";
            this.mnUpdateApp.Click += new System.EventHandler(this.mnUpdateApp_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 1;
            this.menuItem7.Text = "-";
            // 
            // mnDeleteApp
            // 
            this.mnDeleteApp.Index = 2;
            this.mnDeleteApp.Text = "削除(&D)";
            this.mnDeleteApp.Click += new System.EventHandler(this.mnDeleteItem_Click);
            // 
            // mnAddDisableOperakey
            // 
            this.mnAddDisableOperakey.Index = 0;
            this.mnAddDisableOperakey.Text = "URLの追加(&A)...";
            this.mnAddDisableOperakey.Click += new System.EventHandler(this.mnAddFilterURL_Click);
            // 
            // cmnDisableOperakey
            // 
            this.cmnDisableOperakey.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnAddDisableOperakey});
            // 
            // cmnExcludeTabSearch
            // 
            this.cmnExcludeTabSearch.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnAddExcludeTabSearch});
            // 
            // mnAddExcludeTabSearch
            // 
            this.mnAddExcludeTabSearch.Index = 0;
            this.mnAddExcludeTabSearch.Text = "URLの追加(&A)...";
            this.mnAddExcludeTabSearch.Click += new System.EventHandler(this.mnAddFilterURL_Click);
            // 
            // UrlMatchingForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(485, 404);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.chkEnableUrlMatching);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tvFunction);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UrlMatchingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "URLマッチングの設定";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
