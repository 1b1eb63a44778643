namespace callaLio
{
	/// <summary>
	/// ツールバーのバンドとして表示するプラグインを示すインターフェイス
	/// </summary>
	public interface IToolbar
	{
	}
}
