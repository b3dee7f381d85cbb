namespace BelreTo.Controls {
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Watches the application's mouse messages for a TwFlatTabControl, whose header and top menu
    /// buttons are painted rather than made of controls: a move over the control goes to
    /// OnHeaderMouseMove (anywhere else as (-1, -1)), a left click on it to MouseClicked.
    /// No message is eaten.
    /// </summary>
    internal class TwFlatTabControlFilter : IMessageFilter {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private readonly TwFlatTabControl control;

        public TwFlatTabControlFilter(TwFlatTabControl control) {
            this.control = control;
        }

        public bool PreFilterMessage(ref Message m) {
            if ((m.Msg != WM_MOUSEMOVE && m.Msg != WM_LBUTTONDOWN) || !control.IsHandleCreated || control.IsDisposed) {
                return false;
            }
            Point point = new Point(-1, -1);
            Control source = Control.FromHandle(m.HWnd);
            if (source != null) {
                int lParam = unchecked((int)m.LParam.ToInt64()); // the low 32 bits: on 64-bit Windows ToInt32 throws past its range
                Point screen = source.PointToScreen(new Point((short)(lParam & 0xFFFF), (short)(lParam >> 16)));
                Point client = control.PointToClient(screen);
                if (control.ClientRectangle.Contains(client)) {
                    point = client;
                }
            }
            if (m.Msg == WM_MOUSEMOVE) {
                control.OnHeaderMouseMove(point);
            } else if (point.X >= 0) {
                control.MouseClicked(point);
            }
            return false;
        }
    }
}
