using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace callaLio
{
	/// <summary>
	/// バンド（ツールバーなどのコントロール）を行に並べるリバー。Docked at the top of its parent,
	/// it takes the height of its rows. A band starts a new row when it asks for a break; a band is
	/// narrowed so the bands after it on its row keep their own width, and the last band of a row
	/// takes the rest of the width.
	/// </summary>
	public class ReBar : Control
	{
		/// <summary>
		/// Width of the gripper drawn at the start of each band, before its control.
		/// </summary>
		private const int GripperWidth = 10;

		private readonly ReBarBandCollection bands;

		public ReBar()
		{
			bands = new ReBarBandCollection(this);
			Dock = DockStyle.Top;
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public ReBarBandCollection Bands
		{
			get { return bands; }
		}

		public void ShowBand(string id)
		{
			SetBandVisible(id, true);
		}

		public void HideBand(string id)
		{
			SetBandVisible(id, false);
		}

		/// <summary>
		/// Bounds of the band at the given position, gripper included; empty while it is hidden.
		/// </summary>
		public Rectangle GetBandRect(int index)
		{
			return bands[index].Bounds;
		}

		/// <summary>
		/// Position of the band in the rows.
		/// </summary>
		public int GetRealIndex(ReBarBand band)
		{
			return bands.IndexOf(band);
		}

		private void SetBandVisible(string id, bool visible)
		{
			for (int i = 0; i < bands.Count; i++)
				if (bands[i].ID == id)
				{
					bands[i].Visible = visible;
					bands[i].Control.Visible = visible;
				}
			PerformLayout();
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			int top = 0;
			List<ReBarBand> row = new List<ReBarBand>();
			for (int i = 0; i < bands.Count; i++)
			{
				ReBarBand band = bands[i];
				band.Bounds = Rectangle.Empty;
				if (!band.Visible)
					continue;
				if (band.Break && 0 < row.Count)
				{
					top += PlaceRow(row, top);
					row.Clear();
				}
				row.Add(band);
			}
			top += PlaceRow(row, top);
			// Like a native rebar, it takes its height once its window exists, so the owner's
			// Resize handler, subscribed after the bands are added, sees it.
			if (IsHandleCreated && Height != top)
				Height = top;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			PerformLayout();
		}

		/// <summary>
		/// Lays out one row from the left and returns its height.
		/// </summary>
		private int PlaceRow(List<ReBarBand> row, int top)
		{
			int height = 0;
			foreach (ReBarBand band in row)
				height = Math.Max(height, BandHeight(band.Control));
			int[] widths = new int[row.Count];
			int rest = 0;
			for (int i = 0; i < row.Count; i++)
				rest += widths[i] = (0 < row[i].Width) ? row[i].Width : GripperWidth + BandWidth(row[i].Control);
			int left = 0;
			for (int i = 0; i < row.Count; i++)
			{
				ReBarBand band = row[i];
				int width = widths[i];
				rest -= width;
				if (i == row.Count - 1)
					width = Math.Max(GripperWidth, ClientSize.Width - left);
				else // squeezed so the bands after it keep their own width
					width = Math.Max(GripperWidth, Math.Min(width, ClientSize.Width - left - rest));
				band.Bounds = new Rectangle(left, top, width, height);
				int h = BandHeight(band.Control);
				band.Control.Bounds = new Rectangle(left + GripperWidth, top + (height - h) / 2, width - GripperWidth, h);
				left += width;
			}
			return height;
		}

		private static int BandWidth(Control control)
		{
			return (control is ToolStrip) ? control.PreferredSize.Width : control.Width;
		}

		private static int BandHeight(Control control)
		{
			return (control is ToolStrip) ? control.PreferredSize.Height : control.Height;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			for (int i = 0; i < bands.Count; i++)
			{
				Rectangle r = bands[i].Bounds;
				if (!r.IsEmpty)
				{
					ControlPaint.DrawBorder3D(e.Graphics, new Rectangle(r.X + 3, r.Y + 2, 3, r.Height - 4), Border3DStyle.RaisedInner);
					ControlPaint.DrawBorder3D(e.Graphics, r, Border3DStyle.Etched, Border3DSide.Bottom);
				}
			}
		}
	}

	/// <summary>
	/// One band of a ReBar: its control and how it is placed.
	/// </summary>
	public class ReBarBand
	{
		public readonly Control Control;
		public readonly string ID;
		/// <summary>
		/// Width asked for, gripper included; 0 or less for the control's own width.
		/// </summary>
		public int Width;
		public bool Visible;
		/// <summary>
		/// True when the band starts a new row.
		/// </summary>
		public bool Break;
		internal Rectangle Bounds;

		internal ReBarBand(Control control, string id, int width, bool visible, bool newRow)
		{
			Control = control;
			ID = id;
			Width = width;
			Visible = visible;
			Break = newRow;
		}
	}

	public class ReBarBandCollection
	{
		private readonly ReBar owner;
		private readonly List<ReBarBand> list = new List<ReBarBand>();

		internal ReBarBandCollection(ReBar owner)
		{
			this.owner = owner;
		}

		public int Count
		{
			get { return list.Count; }
		}

		public ReBarBand this[int index]
		{
			get { return list[index]; }
		}

		/// <summary>
		/// Adds control as a band after the others. Tool strips stop sizing themselves, so the
		/// band can give them its width.
		/// </summary>
		public void Add(Control control, string id, int width, bool visible, bool newRow)
		{
			list.Add(new ReBarBand(control, id, width, visible, newRow));
			control.Dock = DockStyle.None;
			control.Visible = visible;
			if (control is ToolStrip)
				((ToolStrip)control).AutoSize = false;
			owner.Controls.Add(control);
			owner.PerformLayout();
		}

		public int IndexOf(ReBarBand band)
		{
			return list.IndexOf(band);
		}

		public bool GetBandVisible(int index)
		{
			return list[index].Visible;
		}

		public string GetID(int index)
		{
			return list[index].ID;
		}
	}
}
