using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BelreTo.Utils
{
    /// <summary>
    /// Gives a borderless window the desktop window manager's drop shadow (Aero only).
    /// </summary>
    internal static class DwmDropShadow
    {
        private const int DWMWA_NCRENDERING_POLICY = 2;
        private const int DWMNCRP_ENABLED = 2;

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        [DllImport("dwmapi.dll")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Forms.SizableForm.MARGINS pMarInset);

        public static bool DropShadowToWindow(Form form)
        {
            int policy = DWMNCRP_ENABLED;
            if (DwmSetWindowAttribute(form.Handle, DWMWA_NCRENDERING_POLICY, ref policy, 4) != 0)
            {
                return false;
            }
            Forms.SizableForm.MARGINS margins = new Forms.SizableForm.MARGINS { leftWidth = 1, rightWidth = 1, topHeight = 1, bottomHeight = 1 };
            return DwmExtendFrameIntoClientArea(form.Handle, ref margins) == 0;
        }
    }
}
