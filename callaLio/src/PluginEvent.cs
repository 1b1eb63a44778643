namespace callaLio
{
	/// <summary>
	/// プラグイン通知イベントパラメータクラス
	/// </summary>
	public class PluginEvent
	{
		/// <summary>
		/// コマンド名称
		/// </summary>
		public string command;

		/// <summary>
		/// コマンド引数
		/// </summary>
		public object[] arags;

		/// <summary>
		/// 応答結果
		/// </summary>
		public object result;
	}
}
