using System.Drawing;

namespace fub.Controls
{
	/// <summary>
	/// Colours derived from a control's base colour.
	/// </summary>
	public static class ColorHelper
	{
		/// <summary>
		/// Background of the tab strip: the base colour taken halfway to white, so the strip stands
		/// apart from the page area drawn in the base colour.
		/// </summary>
		public static Color TabBackgroundFromBaseColor(Color baseColor)
		{
			return Color.FromArgb((baseColor.R + 255) / 2, (baseColor.G + 255) / 2, (baseColor.B + 255) / 2);
		}
	}
}
