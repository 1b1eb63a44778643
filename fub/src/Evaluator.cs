using System;
using Jint;

namespace fub
{
	/// <summary>
	/// externalEx の XPath 述語を JavaScript の式として評価する。述語の関数名
	/// (starts-with → startswith など) は呼び出し側が書き換えて渡すので、それらをここで定義する。
	/// </summary>
	public class Evaluator
	{
		private const string FUNCTIONS =
			"function contains(a, b) { return String(a).indexOf(String(b)) >= 0; }" +
			"function concat() { return Array.prototype.join.call(arguments, ''); }" +
			"function startswith(a, b) { return String(a).indexOf(String(b)) == 0; }" +
			"function normalizespace(a) { return String(a).replace(/\\s+/g, ' ').replace(/^ | $/g, ''); }" +
			"function substringbefore(a, b) { a = String(a); var i = a.indexOf(String(b)); return i < 0 ? '' : a.substring(0, i); }" +
			"function substringafter(a, b) { a = String(a); b = String(b); var i = a.indexOf(b); return i < 0 ? '' : a.substring(i + b.length); }" +
			"function stringlength(a) { return String(a).length; }";

		/// <summary>
		/// One engine is shared by all calls, so globals set by one expression stay for the next.
		/// Access is not synchronized.
		/// </summary>
		private static Engine _engine;

		/// <summary>
		/// 式を評価した結果の文字列 ("true", "2" など)。式として評価できない述語
		/// (タグ名など) は null。
		/// </summary>
		public static string EvalToString(string expression)
		{
			if (_engine == null)
			{
				// The helper functions are defined once, on first use.
				_engine = new Engine().Execute(FUNCTIONS);
			}
			try
			{
				// Any exception, including a syntax error, gives null.
				return Jint.Runtime.TypeConverter.ToString(_engine.Execute(expression).GetCompletionValue());
			}
			catch
			{
				return null;
			}
		}
	}
}
