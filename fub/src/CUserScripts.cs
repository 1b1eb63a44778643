using System;
using System.Text.RegularExpressions;

namespace fub
{
	/// <summary>
	/// ユーザースクリプト一つ分。MainForm.LoadScripts が // ==UserScript== の見出しから埋める。
	/// Include が null なら全ページ、Exclude が null なら除外なし。
	/// </summary>
	public class CUserScripts
	{
		public string FileName;
		public string Name;
		public string Script;
		public Regex Include;
		public Regex Exclude;
	}
}
