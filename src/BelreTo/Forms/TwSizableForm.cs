/*
 * Draws a borderless host window around a ChildForm and makes its edges act as resize handles. The
 * whole client area is filled with red, which TransparencyKey makes see-through, so only a
 * one-pixel highlight rectangle around the child at ChildOffset stays visible. OnResize clips the
 * window to its own rectangle and repaints it. WndProc answers hit tests in a 10-pixel band along
 * each edge with the matching resize code, which lets the system size the borderless window. Both
 * child values are read on every paint, and with no ChildForm only the transparent fill is drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using BelreTo.Styles;

namespace BelreTo.Forms
{
    public partial class TwSizableForm : Form
    {
        public Form ChildForm { get; internal set; }
        public Point ChildOffset { get; internal set; }

        /// <summary>
        /// Supplies the highlight color for the border drawn in OnPaint.
        /// </summary>
        private BelreTo.Styles.ITwStyle style = new BelreTo.Styles.TwDefaultStyle();

        private bool m_aeroEnabled;

        #region Win32 Native code
        private const int CS_DROPSHADOW = 0x20000;
        private const int WM_NCPAINT = 0x85;
        private const int WM_PAINT = 0xF;
        private const int WM_NCHITTEST = 0x84;
        private const int WM_MOUSEMOVE = 0x200;


        /// <summary>
        /// Hit-test codes returned from WndProc; the system treats each one as the matching edge or
        /// corner of a sizing border.
        /// </summary>
        private const int HTLEFT = 10;
        private const int HTRIGHT = 11;
        private const int HTTOP = 12;
        private const int HTTOPLEFT = 13;
        private const int HTTOPRIGHT = 14;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMLEFT = 16;
        private const int HTBOTTOMRIGHT = 17;

        private const int WM_ACTIVATEAPP = 0x1C;

        #endregion

        #region DWM Functions

        [DllImport("Gdi32.dll",EntryPoint="CreateRoundRectRgn")]
        private static extern IntPtr CreateRoundRectRgn
        (
            int nLeftRect,     // x-coordinate of upper-left corner
            int nTopRect,      // y-coordinate of upper-left corner
            int nRightRect,    // x-coordinate of lower-right corner
            int nBottomRect,   // y-coordinate of lower-right corner
            int nWidthEllipse, // width of ellipse
            int nHeightEllipse // height of ellipse
        );

        /// <summary>
        /// The field order and sequential layout must match the native MARGINS structure passed to
        /// DwmExtendFrameIntoClientArea.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MARGINS
        {
            public int leftWidth;
            public int rightWidth;
            public int topHeight;
            public int bottomHeight;
        }

        [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        public static extern int DwmIsCompositionEnabled(ref int pfEnabled);

        #endregion

        /// <summary>
        /// Pulls the drawn border one pixel outside the child on every side.
        /// </summary>
        private const int borderOffset = 1;

        //constructor
        public TwSizableForm()
        {
            // boolean value which is determined according to the WindowsVista's Aero style
            m_aeroEnabled = false;
            InitializeComponent();

            //sets the transparency color to red.  the form is transparent here. this allows us to create rounded corners
            this.AllowTransparency = true;
            this.TransparencyKey = Color.Red;

            //just in case another form looks for ShowInTaskBar property or in our application we need to minimize it just provide ShowInTaskbar as true
            this.ShowInTaskbar = true;

            //removes the caption bar
            this.FormBorderStyle = FormBorderStyle.None;

            //removes the controlbox.  if this is true, the min,max, and close buttons show up and that is not wanted.
            this.ControlBox = false;

            //make sure the minimize and maximize boxes are off.
            this.MinimizeBox = false;
            this.MaximizeBox = false;


            this.Text = "Sizable";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// WM_NCPAINT always goes to the base class; only hit-test messages, whose LParam holds screen
        /// coordinates, are checked against the edge boxes.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            bool setMessageRes = false;
            if (m.Msg != WM_NCPAINT)
            {
                if (m.Msg == WM_NCHITTEST)
                {
                    Size formSize = this.Size;
                    // The low and high 16 bits of LParam become x and y, which are then converted
                    // from screen to client coordinates.
                    Point screenPoint = new Point(unchecked((int)m.LParam.ToInt64()));
                    Point clientPoint = this.PointToClient(screenPoint);
                    // The eight boxes don't overlap: the corners are 10x10 squares and the edges
                    // stop 10 pixels short of each corner, so dictionary order never decides which
                    // code wins. For a 200x100 form, client point (100, 95) lies in the HTBOTTOM
                    // box (10, 90, 180, 10) and returns 15. A point in the interior matches
                    // nothing and falls through to base.WndProc.
                    Dictionary<uint, Rectangle> boxes = new Dictionary<uint, Rectangle>();

                    boxes.Add(HTBOTTOMLEFT, new Rectangle(0, formSize.Height - 10, 10, 10));
                    boxes.Add(HTBOTTOM, new Rectangle(10, formSize.Height - 10, formSize.Width - 20, 10));
                    boxes.Add(HTBOTTOMRIGHT, new Rectangle(formSize.Width - 10, formSize.Height - 10, 10, 10));
                    boxes.Add(HTRIGHT, new Rectangle(formSize.Width - 10, 10, 10, formSize.Height - 20));
                    boxes.Add(HTTOPRIGHT, new Rectangle(formSize.Width - 10, 0, 10, 10));
                    boxes.Add(HTTOP, new Rectangle(10, 0, formSize.Width - 20, 10));
                    boxes.Add(HTTOPLEFT, new Rectangle(0, 0, 10, 10));
                    boxes.Add(HTLEFT, new Rectangle(0, 10, 10, formSize.Height - 20));

                    foreach (KeyValuePair<uint, Rectangle> hitBox in boxes)
                    {
                        if (hitBox.Value.Contains(clientPoint))
                        {
                            // Setting the result and skipping base.WndProc is what makes the
                            // system start a resize from that edge.
                            m.Result = (IntPtr)hitBox.Key;
                            setMessageRes = true;
                            break;
                        }
                    }
                }
            }

            if (!setMessageRes)
            {
                base.WndProc(ref m);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {   
            //the paint method is very basic at this point.  we just create a red rectangle with a border around the child form.
            e.Graphics.FillRectangle(Brushes.Red, 0, 0, this.Width, this.Height);

            // Example: with ChildOffset (5, 5) and a 300x200 child covering x 5..304, the
            // rectangle runs from (4, 4) to (305, 205), one pixel outside the child on every side.
            if(ChildForm != null)
            {
                using (Pen pen = new Pen(style.GetControlHighlightColor()))
                    e.Graphics.DrawRectangle(pen, ChildOffset.X - borderOffset, ChildOffset.Y - borderOffset, ChildForm.Width + borderOffset, ChildForm.Height + borderOffset);
            }

            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            #region Create Window GraphicsPath
            /* Create GraphicsPath for the window. this graphics path is used for later for creating a region to display our
             * window. the region will display everything inside the region's path.
             */
            GraphicsPath gp = new GraphicsPath();
            // The path traces the full window rectangle, so the region adds no corner rounding; it
            // is rebuilt on every resize to match the new size.
            gp.StartFigure();
            gp.AddLine(0, 0, this.Width, 0);
            gp.AddLine(this.Width, 0, this.Width, this.Height);
            gp.AddLine(this.Width, this.Height, 0, this.Height);
            gp.AddLine(0, this.Height, 0, 0);
            gp.CloseFigure();
            #endregion

            //apply the graphics path to the form's region.
            Region oldRegion = this.Region;
            this.Region = new Region(gp);
            gp.Dispose();
            if (oldRegion != null)
                oldRegion.Dispose();
            //invalidate this so that the OnPaint gets called again.
            this.Invalidate(true);
        }

        /// <summary>
        /// Reports composition as on only for OS major version 6 or later and only when
        /// DwmIsCompositionEnabled sets the flag to 1; dwmapi exists only from that version on, so
        /// the call sits behind the version check.
        /// </summary>
        private bool CheckAeroEnabled()
        {
            int enabled = 0;
            if (Environment.OSVersion.Version.Major >= 6)
            {
                DwmIsCompositionEnabled(ref enabled);

                if (enabled != 1)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
    }
}
