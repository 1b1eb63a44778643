/*
 * Supplies SQLite's REGEXP as a .NET regex match; for text REGEXP pattern, SQLite passes the
 * pattern first, which is why args[0] is the pattern.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace fub {
	[SQLiteFunction(Name = "REGEXP", Arguments = 2, FuncType = FunctionType.Scalar)]
	class MyRegEx : SQLiteFunction {
		public override object Invoke(object[] args) {
			return Regex.IsMatch(Convert.ToString(args[1]), Convert.ToString(args[0]));
		}
	}
}
