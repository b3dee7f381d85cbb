/*
 * Gives a custom-drawn form edge resizing and an optional drop-shadow window. WndProc answers
 * non-client hit tests itself, so a 10-pixel band inside each edge and corner resizes the form
 * unless FormBorderStyleExt names a fixed style, and OnPaint fills the form and draws its border.
 * When TwUtil.IsAeroEnabled reports true, OnShown wraps the form once in a TwSizableAeroForm. The
 * move, visibility, hide and handle-destruction overrides then keep that window in step with the
 * form and dispose it. FormPadding and FormBorderStyleExt are the state that subclasses and these
 * overrides share.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;
using System.Resources;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Forms
{
    public class SizableForm : Form
    {

        #region  Xp Media Center Windows  dwmapi calls

        [DllImport("Gdi32.dll")]
        private static extern IntPtr CreateRoundRectRgn(
         int nLeftRect,     // x-coordinate of upper-left corner
         int nTopRect,      // y-coordinate of upper-left corner
         int nRightRect,    // x-coordinate of lower-right corner
         int nBottomRect,   // y-coordinate of lower-right corner
         int nWidthEllipse, // width of ellipse
         int nHeightEllipse // height of ellipse
        );

        /*
         * Adjust the margins of the form's drawable frame.
         */
        public struct MARGINS
        {
            public int leftWidth;
            public int rightWidth;
            public int topHeight;
            public int bottomHeight;
        }

        /*
         * Tell the DWM to extend the border of the form into the specified margins.
         */
        [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        public static extern int DwmIsCompositionEnabled(ref int pfEnabled);



        /// <summary>
        /// Before OnShown has created the shadow window, or when Aero is off, this yields the form
        /// itself.
        /// </summary>
        public Form ShadowForm
        {
            get
            {
                if (shadowForm != null)
                    return shadowForm;
                else
                    return this;
            }
            set
            {

            }
        }

        #endregion  Xp Media Center Windows  dwmapi calls

        #region  Fields

        /// <summary>
        /// Padding kept on every side in the normal state: 1 pixel, or 0 when the constructor finds
        /// Aero enabled. OnResize drops it to 0 while the form is maximized.
        /// </summary>
        private readonly int FormPadding = 1;
        private const int CS_DROPSHADOW = 0x00020000;
        private const int WM_NCPAINT = 0x85;
        private const int WM_PAINT = 0xf;
        private const int WM_ACTIVATEAPP = 0x1C;
        private const int WM_ACTIVATE = 0x6;
        private const uint WM_NCHITTEST = 0x84;
        private const uint WM_MOUSEMOVE = 0x0200;
        /// <summary>
        /// Codes sent back for WM_NCHITTEST in place of the default answer, telling Windows which
        /// edge or corner is under the cursor so it starts the matching resize.
        /// </summary>
        private const uint HTLEFT = 10;
        private const uint HTRIGHT = 11;
        private const uint HTBOTTOMRIGHT = 17;
        private const uint HTBOTTOM = 15;
        private const uint HTBOTTOMLEFT = 16;
        private const uint HTTOP = 12;
        private const uint HTTOPLEFT = 13;
        private const uint HTTOPRIGHT = 14;
        /// <summary>
        /// Width in pixels of the band inside each edge that WndProc treats as a resize grip; a
        /// corner is where two bands overlap.
        /// </summary>
        private const int RESIZE_HANDLE_SIZE = 10;

        /// <summary>
        /// Null until OnShown creates it, and each use below checks for null first.
        /// </summary>
        private TwSizableAeroForm shadowForm;

        private ITwStyle style = new TwDefaultStyle();

        /// <summary>
        /// Panel that subclasses put their content into; the constructor adds it to Controls and
        /// gives it the form's back color.
        /// </summary>
        protected UserControl ContainterForm = new UserControl();

        /// <summary>
        /// The border style the form behaves as, read by IsFixedDialog. TwForm stores the caller's
        /// choice here and keeps the real FormBorderStyle at None, so this can say Sizable while
        /// the window has no system frame.
        /// </summary>
        protected System.Windows.Forms.FormBorderStyle FormBorderStyleExt = System.Windows.Forms.FormBorderStyle.Sizable;
        private System.ComponentModel.IContainer components;

        #endregion  Fields

        #region  Constructors

        public SizableForm()
            : base()
        {
            // User painting with double buffering and repaint on resize lets OnPaint redraw the
            // whole border on every size change.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            // FormPadding has to be settled here, before the Padding assignment below reads it.
            if (TwUtil.IsAeroEnabled())
                FormPadding = 0;

            InitializeComponent();

            BackColor = style.GetControlForeColor();
            ControlBox = false;
            MinimizeBox = false;
            MaximizeBox = false;
            Padding = new Padding(FormPadding);


            ContainterForm.BackColor = this.BackColor;
            Controls.Add(ContainterForm);
            // Bounds a maximize by the working area of the screen that holds the form's bounds at
            // construction. ShowAero also derives the shadow window's maximum from this value.
            MaximumSize = Screen.FromRectangle(this.Bounds).WorkingArea.Size;
        }

        #endregion  Constructors

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        protected override void WndProc(ref Message m)
        {
            bool ignore = false;

            if (m.Msg == WM_NCPAINT)
            {
            }

            else if (m.Msg == WM_NCHITTEST)
            {
                // Fixed styles skip this block and fall through to base.WndProc, so no edge
                // resizes.
                if (IsFixedDialog() == false)
                {
                    Size formSize = Size;
                    // LParam packs the cursor's screen position, x in the low word and y in the
                    // high word, and the Point(int) constructor splits it that way.
                    Point screenPoint = new Point(unchecked((int)m.LParam.ToInt64()));
                    Point clientPoint = PointToClient(screenPoint);

                    int x = clientPoint.X,
                        y = clientPoint.Y,
                        boxX = formSize.Width,
                        boxY = formSize.Height,
                        bh = RESIZE_HANDLE_SIZE;

                    // For an 800×450 form, client (5, 5) is left and top, giving HTTOPLEFT. (400,
                    // 445) is vcenter and bottom, giving HTBOTTOM. (400, 200) matches no band, so
                    // hit stays 0 and the default handling applies.
                    bool left = x >= 0 && x < bh,
                         right = x >= boxX - bh && x < boxX,
                         top = y >= 0 && y < bh,
                         bottom = y >= boxY - bh && y < boxY,
                         vcenter = x >= bh && x < (boxX - bh),
                         hcenter = y >= bh && y < (boxY - bh);

                    uint hit = 0;

                    if (left & top)
                        hit = HTTOPLEFT;
                    else if (vcenter & top)
                        hit = HTTOP;
                    else if (right & top)
                        hit = HTTOPRIGHT;
                    else if (right & hcenter)
                        hit = HTRIGHT;
                    else if (right & bottom)
                        hit = HTBOTTOMRIGHT;
                    else if (vcenter & bottom)
                        hit = HTBOTTOM;
                    else if (left & bottom)
                        hit = HTBOTTOMLEFT;
                    else if (left & hcenter)
                        hit = HTLEFT;

                    // Only an edge hit sets the result, and skipping base.WndProc keeps the
                    // default code from overwriting it.
                    if (0 != hit)
                    {
                        m.Result = (System.IntPtr)hit;
                        ignore = true;
                    }
                }
            }

            if (!ignore)
            {
                base.WndProc(ref m);
            }
        }



        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            // The fill covers the whole form. The 3-pixel pen is centred on a rectangle inset by
            // 1, so for Width 800 the stroke runs from about x 0 to 799 and the border sits flush
            // with the outer edge.
            using (Brush back = new SolidBrush(BackColor))
                e.Graphics.FillRectangle(back, 0, 0, Width, Height);

            using (Pen borderPen = new Pen(style.GetControlHighlightColor(), 3))
            {
                e.Graphics.DrawRectangle(borderPen, 1, 1, Width - 3, Height - 3);
            }
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            // Keeps the shadow window aligned while the form moves.
            if (shadowForm != null)
                shadowForm.UpdateSizeLoc();
        }

        protected override void OnResize(EventArgs e)
        {
            // Padding is 0 while maximized, so content reaches the screen edge, and FormPadding
            // otherwise. The comparison skips setting it when nothing changed.
            Padding pad = new Padding(0);

            if (WindowState != FormWindowState.Maximized)
            {
                pad = new Padding(FormPadding);
            }

            if (pad.Equals(Padding) == false)
            {
                Padding = pad;
            }

            base.OnResize(e);
        }

        protected override void DestroyHandle()
        {
            // Disposing the shadow here ties its lifetime to the form's window handle.
            base.DestroyHandle();

            // Remove shadow form.
            if (shadowForm != null)
                shadowForm.Dispose();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Create shadow form if not created.
            if ((DesignMode == false) && TwUtil.IsAeroEnabled() && shadowForm == null)
            {
                ShowAero();

                // The form is hidden and shown again with the shadow window as its owner, which
                // keeps it above the shadow. Both visibility changes pass through
                // OnVisibleChanged, which hides the shadow and then shows it again to match.
                Visible = false;
                Show(shadowForm);
            }
        }

        private bool IsFixedDialog()
        {
            // Only the two sizable styles count as resizable; every other value, None included, is
            // treated as fixed.
            if (FormBorderStyleExt == System.Windows.Forms.FormBorderStyle.Sizable || FormBorderStyleExt == System.Windows.Forms.FormBorderStyle.SizableToolWindow)
                return false;
            return true;
        }

        private void ShowAero()
        {
            shadowForm = new TwSizableAeroForm();
            shadowForm.ChildForm = this;
            shadowForm.Text = Text;
            shadowForm.FixedSizeMode = IsFixedDialog();
            // The shadow is 16 pixels wider and 9 taller than the form, and it is placed 8 left
            // and 1 up. That leaves 8 pixels of shadow on the left, the right and below the form,
            // and 1 above. Its size limits carry the same offset.
            shadowForm.Size = new Size(Size.Width + 16, Size.Height + 9);
            shadowForm.MinimumSize = new Size(MinimumSize.Width + 16, MinimumSize.Height + 9);
            shadowForm.MaximumSize = new Size(MaximumSize.Width + 16, MaximumSize.Height + 9);
            // State and topmost setting are copied once, when the shadow is created.
            shadowForm.WindowState = WindowState;
            shadowForm.ShowInTaskbar = false;
            shadowForm.TopMost = TopMost;

            shadowForm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            shadowForm.Location = new Point(Location.X - 8, Location.Y - 1);

            shadowForm.Show();

        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Mirrors each visibility change of the form onto the shadow window.
            base.OnVisibleChanged(e);

            // Update shadow form's visibility.
            if (shadowForm != null)
                shadowForm.Visible = Visible;
        }

        /// <summary>
        /// Declared new rather than override, so it runs only when called through a
        /// SizableForm-typed reference. Other hide paths reach the shadow through OnVisibleChanged.
        /// </summary>
        public new void Hide()
        {
            base.Hide();

            // Update shadow form's visibility.
            if (shadowForm != null)
                shadowForm.Hide();
        }

        #region  Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion  Dispose

        #region  Component Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Text = "SizableForm";
        }


        #endregion  Component Designer generated code
    }
}
