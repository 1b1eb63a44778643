/*
 * Orders list items by their third subitem text in reverse, so larger timestamp strings sort
 * first.
 */
using System;
using System.Collections;
using System.Windows.Forms;


namespace callaLio
{
	internal class ListViewItemComparer : IComparer
	{
		private int col;
		public ListViewItemComparer()
		{
			col = 2;
		}
		public int Compare(object x, object y)
		{
			return String.Compare(((ListViewItem)y).SubItems[col].Text,((ListViewItem)x).SubItems[col].Text);
		}
	}
}
