using System.Drawing;

namespace fub
{
    /// <summary>
    /// Text measuring for the drop lists.
    /// </summary>
    public static class TextHelper
    {
        /// <summary>
        /// Size of text drawn in font on g, rounded up to whole pixels.
        /// </summary>
        public static Size GetTextSize(Graphics g, string text, Font font)
        {
            return Size.Ceiling(g.MeasureString(text, font));
        }
    }
}
