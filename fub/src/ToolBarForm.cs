using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace fub
{
	/// <summary>
	/// ツールバーのカスタマイズ。設定フォルダのtoolbar.xmlにある項目の表示／非表示と並び順を変える。
	/// OKでtoolbar.xmlに書き戻す。呼び出し側がその後ツールバーを読み直す。
	/// </summary>
	public class ToolBarForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.CheckedListBox lstButtons;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		private string _path;
		private XmlDocument _doc;
		// lstButtons の項目と同じ順に並ぶ toolbar.xml の要素
		private ArrayList _elements = new ArrayList();

		public ToolBarForm()
		{
			InitializeComponent();

			// The file is always read from and written back to the same path, so a save replaces
			// the file that was loaded.
			_path = Config.Instance.ConfigFilePath + @"\toolbar.xml";
			_doc = new XmlDocument();
			try
			{
				_doc.Load(_path);
			}
			catch (Exception e)
			{
				MessageBox.Show("ツールバー定義ファイルの読み込みに失敗しました\r\n\r\n" + e.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// With no document, OK stays disabled, so btnOK_Click never runs with a null _doc.
				_doc = null;
				btnOK.Enabled = false;
				return;
			}
			foreach (XmlNode node in _doc.DocumentElement.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element == null)
					continue;
				string text = element.GetAttribute("Text");
				// Separator entries have no caption, so they are shown with a fixed placeholder
				// label.
				if ("-" == text)
					text = "――――――（区切り）";
				else if (Common.IsNull(text))
					text = element.GetAttribute("Tag");
				bool visible = true;
				if (element.HasAttribute("Visible"))
					visible = Convert.ToBoolean(element.GetAttribute("Visible"));
				// _elements and lstButtons.Items must stay index for index. MoveItem and
				// btnOK_Click both rely on this.
				_elements.Add(element);
				lstButtons.Items.Add(text, visible);
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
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
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.lstButtons = new System.Windows.Forms.CheckedListBox();
			this.btnUp = new System.Windows.Forms.Button();
			this.btnDown = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(8, 8);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(304, 16);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.Text = "チェックしたボタンが表示されます(&B)";
			// 
			// lstButtons
			// 
			this.lstButtons.CheckOnClick = true;
			this.lstButtons.IntegralHeight = false;
			this.lstButtons.Location = new System.Drawing.Point(8, 28);
			this.lstButtons.Name = "lstButtons";
			this.lstButtons.Size = new System.Drawing.Size(216, 264);
			this.lstButtons.TabIndex = 1;
			// 
			// btnUp
			// 
			this.btnUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnUp.Location = new System.Drawing.Point(232, 28);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(80, 20);
			this.btnUp.TabIndex = 2;
			this.btnUp.Text = "上へ(&U)";
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnDown
			// 
			this.btnDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDown.Location = new System.Drawing.Point(232, 56);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(80, 20);
			this.btnDown.TabIndex = 3;
			this.btnDown.Text = "下へ(&D)";
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(232, 244);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(80, 20);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(232, 272);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 20);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "キャンセル";
			// 
			// ToolBarForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 301);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnDown);
			this.Controls.Add(this.btnUp);
			this.Controls.Add(this.lstButtons);
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ToolBarForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ツールバーのカスタマイズ";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 選択中の項目を一つ上へ。
		/// </summary>
		private void btnUp_Click(object sender, System.EventArgs e)
		{
			MoveItem(lstButtons.SelectedIndex, lstButtons.SelectedIndex - 1);
		}

		/// <summary>
		/// 選択中の項目を一つ下へ。
		/// </summary>
		private void btnDown_Click(object sender, System.EventArgs e)
		{
			MoveItem(lstButtons.SelectedIndex, lstButtons.SelectedIndex + 1);
		}

		/// <summary>
		/// from の項目を to へ移す。範囲外なら何もしない。
		/// </summary>
		private void MoveItem(int from, int to)
		{
			// from is -1 when nothing is selected. to falls out of range at either end, so "up" on
			// the first item or "down" on the last item does nothing.
			if (from < 0 || to < 0 || lstButtons.Items.Count <= to)
				return;
			object item = lstButtons.Items[from];
			// The check state is lost when the item is removed, so it is read first and set again
			// after the insert.
			bool check = lstButtons.GetItemChecked(from);
			object element = _elements[from];
			lstButtons.Items.RemoveAt(from);
			_elements.RemoveAt(from);
			lstButtons.Items.Insert(to, item);
			lstButtons.SetItemChecked(to, check);
			_elements.Insert(to, element);
			lstButtons.SelectedIndex = to;
		}

		/// <summary>
		/// 表示／非表示と並び順をtoolbar.xmlに書き戻す。
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			XmlElement root = _doc.DocumentElement;
			for (int i = 0; i < _elements.Count; i++)
			{
				XmlElement element = (XmlElement)_elements[i];
				element.SetAttribute("Visible", lstButtons.GetItemChecked(i) ? "true" : "false");
				// 外してから末尾に付け直すと、リストの順に並ぶ
				root.RemoveChild(element);
				root.AppendChild(element);
			}
			_doc.Save(_path);
		}
	}
}
