using System;
using System.Reflection;

namespace fub.Tests
{
	/// <summary>Reaches the program's non-public members, as the program's own code does.</summary>
	static class Reflect
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		/// <summary>fub's settings (the internal Config.Instance).</summary>
		public static object Config
		{
			get { return typeof(GroupTabControl).Assembly.GetType("fub.Config").GetField("Instance", Any).GetValue(null); }
		}

		public static object Get(object o, string name)
		{
			FieldInfo f = o.GetType().GetField(name, Any);
			return f != null ? f.GetValue(o) : o.GetType().GetProperty(name, Any).GetValue(o, null);
		}

		public static void Set(object o, string name, object value)
		{
			FieldInfo f = o.GetType().GetField(name, Any);
			if (f != null) f.SetValue(o, value);
			else o.GetType().GetProperty(name, Any).SetValue(o, value, null);
		}

		public static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, Any).Invoke(o, args);
		}

		/// <summary>Reads the settings of the profile folder, as the program does at start.</summary>
		public static void ReadConfig(string dir)
		{
			Set(Config, "ConfigFilePath", dir);
			Call(Config, "Read");
		}
	}
}
