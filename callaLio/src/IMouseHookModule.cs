using System.Windows.Forms;

namespace callaLio
{
	/// <summary>
	/// IMouseHookModule インターフェース
	/// </summary>
	/// <remarks>
	/// マウスフックを行うプラグインのインターフェース。
	/// 
	/// UserControlを継承してませんので、別途ユーザコントロールが必要です。
	/// （ドロップした親コントロールのインスタンスを取得して動作させる場合などに使用できます。）
	/// </remarks>
	public interface IMouseHookModule
	{
		/// <summary>
		///  Returns whether the plugin has a configuration dialog.
		/// </summary>
		bool HasSetting();

		/// <summary>
		///  Displays the configuration dialog.
		/// </summary>
		/// <param name="owner"> A Win32 window that will be the owner of the configuration dialog. </param>
		void ShowSetting(IWin32Window owner);

		/// <summary>
		/// Preprocesses a key message.
		/// <para>処理した場合は真を返し、後続の処理をしない</para>
		/// <para>コールバック先はフック処理自身なので、そのまま投げて大丈夫です。</para>
		/// <para>msg:フックが検知したウインドウメッセージ(WM_MOUSEMOVE等)</para>
		///	<para>captured:true(他で処理済み) false(初期値)</para>
		/// </summary>
		/// <returns>
		/// A bool that is true when a message has been processed. This halts processing of the message.
		/// </returns>
		bool PreProcessMouseMessage(ref Message msg, ref bool captured);
	}
}
