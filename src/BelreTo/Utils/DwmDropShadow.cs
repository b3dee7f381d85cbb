/*
 * Turns on desktop-composited non-client rendering for the form and extends the frame one pixel
 * into the client area on each side; it returns true only when both calls return 0.
 */
using System.Windows.Forms;
using BelreTo.Forms;

namespace BelreTo.Utils
{
    /// <summary>
    /// Gives a borderless window the desktop window manager's drop shadow (Aero only).
    /// </summary>
    internal static class DwmDropShadow
    {
        private const int DWMWA_NCRENDERING_POLICY = 2;
        private const int DWMNCRP_ENABLED = 2;

        public static bool DropShadowToWindow(Form form)
        {
            int policy = DWMNCRP_ENABLED;
            // Reading form.Handle creates the window handle if it doesn't exist yet.
            if (SizableForm.DwmSetWindowAttribute(form.Handle, DWMWA_NCRENDERING_POLICY, ref policy, 4) != 0)
            {
                return false;
            }
            SizableForm.MARGINS margins = new SizableForm.MARGINS { leftWidth = 1, rightWidth = 1, topHeight = 1, bottomHeight = 1 };
            return SizableForm.DwmExtendFrameIntoClientArea(form.Handle, ref margins) == 0;
        }
    }
}
