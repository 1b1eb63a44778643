using System;
using System.Collections.Generic;

namespace callaLio
{
	/// <summary>
	/// The items of a CommandBar or the sub-items of a CommandBarItem, in display order.
	/// </summary>
	public class CommandBarItemCollection
	{
		private readonly List<CommandBarItem> list = new List<CommandBarItem>();

		/// <summary>
		/// Raised after every change, so the bar showing the items can rebuild its buttons.
		/// </summary>
		internal event EventHandler Changed;

		public int Count
		{
			get { return list.Count; }
		}

		public CommandBarItem this[int index]
		{
			get { return list[index]; }
		}

		public void Add(CommandBarItem item)
		{
			list.Add(item);
			OnChanged();
		}

		public void AddRange(CommandBarItem[] items)
		{
			list.AddRange(items);
			OnChanged();
		}

		public void Insert(int index, CommandBarItem item)
		{
			list.Insert(index, item);
			OnChanged();
		}

		public void Remove(CommandBarItem item)
		{
			list.Remove(item);
			OnChanged();
		}

		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
			OnChanged();
		}

		public void Clear()
		{
			list.Clear();
			OnChanged();
		}

		public bool Contains(CommandBarItem item)
		{
			return list.Contains(item);
		}

		public int IndexOf(CommandBarItem item)
		{
			return list.IndexOf(item);
		}

		private void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
