/*
 * Provides a sizable frame window that is kept in step with a separate ChildForm: the frame's
 * border gives the user resize handles, and the child is moved and resized to sit inside it. With
 * the sizable border, the frame extends 8 pixels past the child on the left and right, 1 above and
 * 8 below. For example, a 400x300 child at (100,100) gets a 416x309 frame at (92,99). ChildForm
 * must be set before the frame loads, because Load reads its size. UpdateSizeLoc moves the frame
 * to the child, UpdateChildSizeLoc moves the child to the frame, and FixedSizeMode turns off the
 * frame's hit testing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Utils;

namespace BelreTo.Forms
{
    public partial class TwSizableAeroForm : Form
    {
        internal Form ChildForm;
        internal bool FixedSizeMode;
        /// <summary>
        /// True only between ResizeBegin and ResizeEnd, so OnResize follows only sizing the user
        /// does by dragging the frame, not sizes set in code.
        /// </summary>
        bool IsResizing;

        public TwSizableAeroForm()
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.ShowInTaskbar = false;

            this.LocationChanged += new EventHandler(TwSizableAeroForm_LocationChanged);
            this.Load += new EventHandler(TwSizableAeroForm_Load);
        }


        internal void UpdateSizeLoc()
        {
            // The -8/-1 offsets match the sizable border; other border styles place the frame
            // exactly on the child.
            if (this.FormBorderStyle == FormBorderStyle.Sizable)
            {
                this.Location = new Point(ChildForm.Location.X - 8, ChildForm.Location.Y - 1);
            }
            else
            {
                this.Location = new Point(ChildForm.Location.X, ChildForm.Location.Y);
            }
        }

        internal void UpdateChildSizeLoc()
        {
            // Without Aero, the child covers the whole frame whatever the border style;
            // BringToFront keeps it above the frame afterwards.
            if (TwUtil.IsAeroEnabled())
            {
                if (this.FormBorderStyle == FormBorderStyle.Sizable)
                {
                    ChildForm.Size = new Size(this.Size.Width - 16, this.Size.Height - 9);
                    ChildForm.Location = new Point(this.Location.X + 8, this.Location.Y + 1);
                }
                else
                {
                    ChildForm.Size = new Size(this.Size.Width, this.Size.Height);
                    ChildForm.Location = new Point(this.Location.X, this.Location.Y);
                }
            }
            else
            {
                ChildForm.Size = new Size(this.Size.Width, this.Size.Height);
                ChildForm.Location = new Point(this.Location.X, this.Location.Y);
            }
            ChildForm.BringToFront();
        }

        void TwSizableAeroForm_Load(object sender, EventArgs e)
        {
            // Uses the fixed +16/+9 border allowance whatever the border style. With Aero, the
            // shadow comes from DwmDropShadow rather than from the class style in CreateParams.
            this.Size = new Size(ChildForm.Size.Width + 16, ChildForm.Size.Height + 9);
            if (TwUtil.IsAeroEnabled())
            {
                DwmDropShadow.DropShadowToWindow(this);
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // A minimized child is refitted to the frame when the frame gets focus.
            if (ChildForm.WindowState == FormWindowState.Minimized)
            {
                UpdateChildSizeLoc();
            }
        }

        protected override void OnResizeBegin(EventArgs e)
        {
            base.OnResizeBegin(e);
            IsResizing = true;
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            IsResizing = false;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (IsResizing)
            {
                ChildForm.Size = new Size(this.Size.Width - 16, this.Size.Height - 9);
            }
        }

        private void TwSizableAeroForm_Resize(object sender, EventArgs e)
        {

        }

        void TwSizableAeroForm_LocationChanged(object sender, EventArgs e)
        {
            // Moving the frame drags the child along at the offset UpdateSizeLoc uses for the border.
            if (this.FormBorderStyle == FormBorderStyle.Sizable)
                ChildForm.Location = new Point(this.Location.X + 8, this.Location.Y + 1);
            else
                ChildForm.Location = this.Location;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // With Aero, the style bit named SHADOW_STYLE is cleared; otherwise CS_DROPSHADOW
                // asks the system to draw a drop shadow around the frame.
                if (TwUtil.IsAeroEnabled())
                {
                    int SHADOW_STYLE = 0x00400000;
                    CreateParams c = base.CreateParams;
                    c.Style = c.Style & ~SHADOW_STYLE;
                    return c;
                }
                else
                {
                    const int CS_DROPSHADOW = 0x00020000;
                    CreateParams cp = base.CreateParams;
                    cp.ClassStyle |= CS_DROPSHADOW;
                    return cp;
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_NCHITTEST = 0x0084;

            // In FixedSizeMode, hit-test messages skip default processing, so no border or caption
            // is reported under the mouse and the user cannot resize or drag the frame.
            if (m.Msg == WM_NCHITTEST)
            {
                if (FixedSizeMode)
                    return;
            }

            base.WndProc(ref m);
        }
    }
}
