/*
 * Receives notice when the selected tab changes and when the active tab has navigated.
 */
namespace callaLio
{
	/// <summary>
	/// アクティブなタブが切り替わった時に通知を受ける為のインターフェース
	/// </summary>
	public interface ISyncActiveTab {
		void OnSelectedTabChange();
		void OnActiveTabNavigated();
	}
}
