/*
 * Supplies the library's default look through ITwStyle. Every getter returns a fixed colour, and
 * the font family is created once for the type and the same object is handed to every caller.
 */
using System.Drawing;

namespace BelreTo.Styles
{
    public class TwDefaultStyle : ITwStyle
    {
        // Taken through a Font, so that a missing "Segoe UI" falls back to the system's default family.
        private static readonly FontFamily fontFamily = new Font("Segoe UI", 9F).FontFamily;

        /// <summary>
        /// All callers share this one object; it is never disposed here.
        /// </summary>
        public FontFamily GetFontFamily() { return fontFamily; }
        public Color GetControlForeColor() { return Color.FromArgb(242, 242, 242); }
        public Color GetControlDisabledColor() { return Color.FromArgb(230, 230, 230); }
        public Color GetControlBorderColor() { return Color.FromArgb(204, 204, 204); }
        public Color GetControlBorderDarkColor() { return Color.FromArgb(153, 153, 153); }
        public Color GetListItemSelectionColor() { return Color.FromArgb(204, 232, 255); }
        public Color GetControlHighlightColor() { return Color.FromArgb(0, 120, 215); }
        public Color GetControlHighlightDarkColor() { return Color.FromArgb(0, 90, 158); }
        public Color GetButtonNormalColor() { return Color.Silver; }
        public Color GetButtonTextNormalColor() { return Color.Black; }
        public Color GetSideBarMouseOver() { return Color.FromArgb(218, 218, 218); }
        public Color GetButtonTextHighlightlColor() { return Color.White; }
        public Color GetFlatTabPageColor() { return Color.White; }
    }
}
