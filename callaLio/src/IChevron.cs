using System.Drawing;
using System.Windows.Forms;

namespace callaLio
{
	/// <summary>
	/// IChevron を実装したクラスはシェブロンを表示することができます。
	/// </summary>
	public interface IChevron
	{
		/// <summary>
		/// シェブロン ボタンが選択された時に発生するイベントです。
		/// </summary>
		void OnChevronPushed(Control control, Point point);
	}
}
