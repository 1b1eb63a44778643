using System;
using System.Windows.Forms;

namespace fub
{
	/// <summary>
	/// operakey.xml の一項目。Tag があればそのメニューコマンド、なければ SendKeys の文字列を送る。
	/// </summary>
	public class OperaKeyItem
	{
		public Keys Shortcut;
		public string Tag;
		public string SendKeys;
	}
}
