/*
 * Provides a flat push button whose colours come from an ITwStyle and from one of two looks, the
 * confirm look or the normal look, chosen by ConfirmButtonStyle. Setting ConfirmButtonStyle or
 * Enabled, or swapping the style through SetTwStyle, runs UpdateButtonColors, which picks the fore
 * and back colours and matches the flat border to the fill. A separate brush, rebuilt by
 * InitializeBorderBrush, draws a 2-pixel outline in OnPaint only while the mouse-over flag is set;
 * OnMouseMove sets that flag and OnMouseLeave clears it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Properties;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Controls
{
    public class TwButton : Button
    {
        private bool isMouseOver;
        private bool confirmButtonStyle;

        [Obsolete("This property has been deprecated and should no longer be used.", false)]
        [System.ComponentModel.Browsable(false)]
        public new FlatStyle FlatStyle
        {
            get
            {
                return base.FlatStyle;
            }
            set
            {
                base.FlatStyle = value;
            }
        }

        [System.ComponentModel.Description("Button style settings")]
        [System.ComponentModel.Category("Style")]
        public bool ConfirmButtonStyle
        {
            get
            {
                return confirmButtonStyle;
            }
            set
            {
                // Each assignment recolours, replaces the border brush (DarkSlateBlue for the
                // confirm look, the style's dark border colour otherwise) and repaints, even when
                // the value is unchanged.
                confirmButtonStyle = value;
                UpdateButtonColors();
                InitializeBorderBrush();
                Invalidate();
            }
        }

        private SolidBrush borderBrush;

        protected ITwStyle TwStyle = new TwDefaultStyle();

        /// <summary>
        /// Hides Control.Enabled so that toggling it recolours the button, with a Gainsboro fill
        /// when disabled; code that sets Enabled through a Button or Control reference reaches the
        /// base property directly and skips the recolour.
        /// </summary>
        public new bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                UpdateButtonColors();
                this.Invalidate();
            }
        }

        public TwButton()
        {
            SetStyle(
                ControlStyles.ResizeRedraw |
                ControlStyles.Selectable |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true
                );

            FlatAppearance.BorderSize = 0;
            base.FlatStyle = FlatStyle.Flat;
            this.Font = new Font(TwStyle.GetFontFamily(), 9F);
            this.Width = 100;
            this.Height = 32;
            this.TextAlign = ContentAlignment.MiddleCenter;
            this.BackColor = TwStyle.GetControlHighlightColor();
            // Setting the property rather than the field runs UpdateButtonColors and creates the
            // first border brush; the ForeColor assignment just after then replaces the white text
            // colour chosen there.
            ConfirmButtonStyle = true;
            this.ForeColor = TwStyle.GetButtonTextHighlightlColor();
            // Keeping the flat mouse-over colour equal to BackColor, now and on every later
            // BackColor change, means hovering does not change the fill; hover shows only as the
            // border drawn in OnPaint.
            FlatAppearance.MouseOverBackColor = BackColor;
            this.BackColorChanged += (s,e) => this.FlatAppearance.MouseOverBackColor = BackColor;

            InitializeBorderBrush();
        }

        private void InitializeBorderBrush()
        {
            // The previous brush is disposed before it is replaced, so calling this again, as the
            // constructor does after the ConfirmButtonStyle setter, leaves only one brush held.
            if (borderBrush != null)
                borderBrush.Dispose();
            if (confirmButtonStyle)
            {
                borderBrush = new SolidBrush(Color.DarkSlateBlue);
            }
            else
            {
                borderBrush = new SolidBrush(TwStyle.GetControlBorderDarkColor());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && borderBrush != null)
                borderBrush.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Swaps the colour source and recolours at once; the border brush keeps its colour until
        /// ConfirmButtonStyle is set again, because only InitializeBorderBrush reads the style's
        /// border colour.
        /// </summary>
        internal void SetTwStyle(ITwStyle twStyle)
        {
            this.TwStyle = twStyle;
            this.UpdateButtonColors();
        }

        private void UpdateButtonColors()
        {
            if (confirmButtonStyle)                // Confirm button style
            {
                this.ForeColor = Color.White;
                if (Enabled)
                {
                    this.BackColor = TwStyle.GetControlHighlightColor();
                }
                else
                {
                    this.BackColor = Color.Gainsboro;
                }
            }
            else                                   // Normal button style
            {
                this.ForeColor = TwStyle.GetButtonTextNormalColor();
                if (Enabled)
                {
                    this.BackColor = Color.Silver;
                }
                else
                {
                    this.BackColor = Color.Gainsboro;
                }
            }
            // Matching the flat border colour to the fill hides the standard flat border, so the
            // only visible outline is the one PaintBorder draws.
            this.FlatAppearance.BorderColor = this.BackColor;
        }

        private void PaintBorder(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            using (Pen p = new Pen(borderBrush, 2))
            {
                // A 2-pixel pen is centred on the path, so starting at 1 keeps the stroke inside
                // the top-left edge; for Width 100 the right side lies at 1 + 97.5 = 98.5 and its
                // stroke spans 97.5 to 99.5, inside the 100-pixel client area.
                g.DrawRectangle(p, 1, 1, this.Width - 2.50f, this.Height - 2.50f);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            // The border follows the flag at the next repaint; the mouse handlers only change the
            // flag and do not request one themselves.
            if (isMouseOver)
            {
                PaintBorder(e);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.FlatAppearance.BorderSize = 0;
            isMouseOver = false;
        }

        protected override void OnMouseMove(MouseEventArgs mevent)
        {
            base.OnMouseMove(mevent);
            isMouseOver = true;
        }
    }
}
