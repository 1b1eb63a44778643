// Stand-in for the named mutex that keeps one running copy per program folder: an exclusive lock on a file in the temporary folder.
using System;
using System.IO;

namespace fub
{
	/// <summary>
	/// 同じ名前で一つだけ動くための印。名前ごとに一時フォルダのロックファイルを
	/// 排他ロックし、持っている間は他のプロセスから取れない。Dispose で放す。
	/// </summary>
	public class SingleProgramInstance : IDisposable
	{
		private readonly string _path;
		private FileStream _lock;

		public SingleProgramInstance(string name)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				name = name.Replace(c, '_');
			}
			_path = Path.Combine(Path.GetTempPath(), name + ".lock");
		}

		/// <summary>
		/// ロックを持っていれば true。持っていなければその場で取りに行き、
		/// 先に持っているプロセスが終わっていれば取れて true になる。
		/// </summary>
		public bool IsSingleInstance
		{
			get
			{
				if (_lock == null)
				{
					FileStream fs = null;
					try
					{
						fs = new FileStream(_path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
						fs.Lock(0, 1);
						_lock = fs;
					}
					catch (IOException)
					{
						if (fs != null) fs.Close();
					}
				}
				return _lock != null;
			}
		}

		public void Dispose()
		{
			if (_lock != null)
			{
				_lock.Close();
				_lock = null;
			}
		}
	}
}
