namespace callaLio
{
	/// <summary>
	/// IModule インターフェイス
	/// </summary>
	/// <remarks>
	/// 実行可能モジュールは、このインターフェイスを実装することができます。
	/// モジュールをコントロールするアプリケーションからの通知は、Execute メソッドで受け取ります。
	/// </remarks>
	public interface IModule
	{
		/// <summary>
		/// The command string is the only channel for host notifications to the module.
		/// </summary>
		void Execute(string command);
	}
}
