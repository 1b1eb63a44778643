/*
 * Keeps the title and body text of each open tab in an in-memory SQLite table, but only while the
 * MemoryTabDocument option is on. The connection lives in Config.Instance.conn. OpenSQLite creates
 * it once and can fill it from every tab of every group; when the option is off it closes the
 * connection and clears the shared field. Two event handlers reload the active tab and run a
 * script in it.
 */
using System;
using System.Windows.Forms;
using fub.Properties;
using SHDocVw;
using Microsoft.Win32;
using System.Drawing.Imaging;
using fubhtml;
using Microsoft.JScript;
using System.Data.SQLite;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;

namespace fub {
	public partial class MainForm : Form {

		void OpenSQLite(bool needInsert) {
			if (Config.Instance.TabOption.MemoryTabDocument) {
				// A connection already exists, so the call returns at once, even when needInsert
				// is set; the bulk load only runs when the table is first created.
				if (Config.Instance.conn != null) {
					return;
				}
				SQLiteConnection conn = new SQLiteConnection("Data Source=:memory:;Version=3;New=True;Compress=True;");
				conn.Open();
				SQLiteCommand comm = conn.CreateCommand();
				comm.CommandText = "CREATE TABLE TabDocument(id TEXT PRIMARY KEY ASC, document TEXT);";
				comm.ExecuteNonQuery();
				Config.Instance.conn = conn;
				
				if (needInsert) {
					Cursor.Current = Cursors.WaitCursor;
					SetStatusText("全てのドキュメントをデータベースに格納しています...");
					// Repaints the status bar now, because the loop below blocks the UI thread and
					// the message would not show otherwise.
					sbMain.Refresh();
				
					// Wraps all inserts in one transaction. A failing row is caught and logged, so
					// the commit still runs for the rows that worked.
					SQLiteTransaction trn = conn.BeginTransaction();
					for (int i = 0; i < groupTab.TabPages.Count; i++) {
						BrowserTabControl btc = groupTab.GetTabControl(i);
						for (int j = 0; j < btc.TabPages.Count; j++) {
							BrowserTabPage btp = btc.TabFromIndex(j);
							IHTMLDocument2 doc2 = btp.getDocument();
							if (doc2 != null && doc2.body != null && doc2.body.innerText != null) {
								try {
									//page.title+page.text をデータベース化
									comm.CommandText = "INSERT OR REPLACE INTO TabDocument VALUES (@id, @document)";
									comm.Parameters.Clear();
									// GetHashString is the primary key, so with INSERT OR REPLACE
									// a tab stored twice overwrites its earlier row.
									comm.Parameters.AddWithValue("@id", btp.GetHashString());
									// Title and body are joined with no separator and lose their
									// apostrophes, e.g. title "It's" and body "Hi" give "ItsHi".
									comm.Parameters.AddWithValue("@document", btp.Title.Replace("'", "") + doc2.body.innerText.Replace("'", ""));
									comm.ExecuteNonQuery();
								} catch (Exception ex) {
									Console.WriteLine(ex.Message);
								}
							}
						}
					}
					trn.Commit();
				
					SetStatusText("完了");
					Cursor.Current = Cursors.Default;
				}
				comm.Dispose();
				comm = null;
			} else {
				if (Config.Instance.conn == null) {
					return;
				}
				SQLiteConnection conn = Config.Instance.conn;
				// Clears the shared field before closing, so the rest of the program sees no
				// connection from here on.
				Config.Instance.conn = null;
				conn.Close();
				conn.Dispose();
				conn = null;
			}
		}
		
		private delegate int HookProc(int nCode, IntPtr wParam, IntPtr lParam);


		void ReloadActiveTab(object sender, EventArgs e) {
			groupTab.ActiveTabControl.ReloadTab();
		}
		void ExecScriptInActiveTab(object sender, EventArgs e) {
			if (!groupTab.ActiveTab.wb.EnableScript) {
				MessageBox.Show("アクティブタブはスクリプトが有効になっておりません", "警告", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			
			// The sender's string form is passed as the script text, so the event source must
			// render as the script to run.
			HtmlFunctions.ExecScript(groupTab.ActiveFrameDocument, sender.ToString());
		}
	}
}
