namespace callaLio
{
	/// <summary>
	/// エクスプローラバーのパネルとして表示するプラグインを示すインターフェイス
	/// </summary>
	public interface IExplorerbar
	{
	}
}
