using System;
using callaLio;

namespace fub
{
	/// <summary>
	/// 読み込んだプラグイン一つ分。ID は DLL の名前。
	/// </summary>
	public class PluginInfo
	{
		private readonly string _id;
		private string _name;
		private readonly PluginBase _plugin;
		/// <summary>
		/// Stays null until assigned from outside.
		/// </summary>
		private CommandBarItem _visibleMenu;

		public PluginInfo(string assemblyName, string pluginName, PluginBase plugin)
		{
			_id = assemblyName;
			_name = pluginName;
			_plugin = plugin;
		}

		public string ID { get { return _id; } }
		public string Name { get { return _name; } set { _name = value; } }
		/// <summary>
		/// IsToolbar and IsExplorer test the plugin's type on each call. A plugin implementing both
		/// reports true for both.
		/// </summary>
		public PluginBase Plugin { get { return _plugin; } }
		/// <summary>ツールバーのバンドになるプラグイン</summary>
		public bool IsToolbar { get { return _plugin is IToolbar; } }
		/// <summary>エクスプローラバーのパネルになるプラグイン</summary>
		public bool IsExplorer { get { return _plugin is IExplorerbar; } }
		/// <summary>表示の切り替えメニュー (ツールバーのプラグインのみ)</summary>
		public CommandBarItem VisibleMenu { get { return _visibleMenu; } set { _visibleMenu = value; } }
	}
}
