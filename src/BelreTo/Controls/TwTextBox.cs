/*
 * Wraps a borderless inner text box in a panel that draws its own border and fixes its own height.
 * Text, MaxLength, UseSystemPasswordChar, ReadOnly, SelectionStart and the TextChanged, KeyPress
 * and KeyDown events all forward to the inner box. Height is pinned to the scaled value of 32 in
 * SetBoundsCore and AdjustFontSize. On each layout or resize, the inner box's font is rescaled to
 * fit and the box is re-centred. Mouse moves over either the panel or the inner box darken the
 * border. Each paint switches the background to the disabled colour when disabled or read-only.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Controls
{
    public class TwTextBox : TwPanel
    {
        private const int TextBoxOffsetX = 8;
        private ITwStyle style = new TwDefaultStyle();
        /// <summary>
        /// Set by mouse moves over either this panel or the inner box and cleared on leave;
        /// PaintBorder picks the darker border while it is true.
        /// </summary>
        private bool isMouseOver;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Does the actual editing; most public members forward to it, so it must exist before any
        /// of them is used.
        /// </summary>
        private TwInternalTextBox textBox;

        protected EventHandlerList textChangedEventDelegates = new EventHandlerList();
        private static readonly object textChangedEventKey = new Object();

        [Browsable(true)]
        [Bindable(true)]
        public new event EventHandler TextChanged
        {
            // Handlers are attached straight to the inner box, so they receive it as sender rather
            // than this control.
            add { textBox.TextChanged += value; }
            remove { textBox.TextChanged -= value; }
        }

        [Browsable(true)]
        [Bindable(true)]
        public new event KeyPressEventHandler KeyPress
        {
            add { textBox.KeyPress += value; }
            remove { textBox.KeyPress -= value; }
        }

        [Browsable(true)]
        [Bindable(true)]
        public new event KeyEventHandler KeyDown
        {
            add { textBox.KeyDown += value; }
            remove { textBox.KeyDown -= value; }
        }

        public ITwStyle Style
        {
            get
            {
                if (style == null)
                {
                    style = new TwDefaultStyle();
                }

                return style;
            }
            set
            {
                style = value;
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                return textBox.Text;
            }
            set
            {
                textBox.Text = value;
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(32767)]
        public int MaxLength
        {
            get
            {
                return textBox.MaxLength;
            }
            set
            {
                if (value < 0)
                {
                    // Negative lengths are rejected, so -1 throws; zero and larger pass through,
                    // and an unchanged value is not reassigned.
                    throw new System.ArgumentOutOfRangeException("MaxLength", string.Format("Invalid argument provided for 'MaxLength'. Value: {0}. Minimum allowed value: 0.", value));
                }

                if (textBox.MaxLength != value)
                {
                    textBox.MaxLength = value;
                }
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool UseSystemPasswordChar
        {
            get
            {
                return textBox.UseSystemPasswordChar;
            }
            set
            {
                textBox.UseSystemPasswordChar = value;
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // Passes the incoming size through TwUtil.GetDPIScaledValue and gives the inner
                // box the same font; AdjustFontSize later replaces the inner font with a fitted
                // size.
                base.Font = new Font(value.FontFamily, TwUtil.GetDPIScaledValue(value.Size), value.Style);
                textBox.Font = base.Font;
                this.Refresh();
            }
        }

        [Description(""), Category("Behavior"), Browsable(true)]
        public bool ReadOnly
        {
            get
            {
                return textBox.ReadOnly;
            }
            set
            {
                textBox.ReadOnly = value;
            }
        }

        public int SelectionStart
        {
            get
            {
                return textBox.SelectionStart;
            }
            set
            {
                textBox.SelectionStart = value;
            }
        }

        public TwTextBox()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            // Must run first: the Font setter and the lines below all touch textBox.
            InitializeComponent();
            this.AutoSize = false;
            this.BackColor = Color.White;

            this.Height = TwUtil.GetDPIScaledValue(32);

            // Re-sets the font in the style's family, keeping the current size and style; this
            // goes through the Font setter above.
            this.Font = new Font(style.GetFontFamily(), Font.Size, Font.Style);

            textBox.BorderStyle = BorderStyle.None;
            textBox.Location = new System.Drawing.Point(TextBoxOffsetX, 6);
            textBox.Size = new Size(this.Width - 16 - 6, this.Height - 4);

            textBox.MouseMove += new MouseEventHandler(TextBox_MouseMove);
            textBox.MouseLeave += new EventHandler(TextBox_MouseLeave);
            textBox.Font = Font;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            AdjustFontSize();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            isMouseOver = false;
            this.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            isMouseOver = true;
            this.Invalidate();
        }

        private void TextBox_MouseLeave(object sender, EventArgs e)
        {
            isMouseOver = false;
            this.Invalidate();
        }

        private void TextBox_MouseMove(object sender, MouseEventArgs e)
        {
            isMouseOver = true;
            this.Invalidate();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height,
            BoundsSpecified specified)
        {
            // Every bounds change is forced to the scaled height of 32 whatever height was asked
            // for; only position and width follow the caller.
            height = TwUtil.GetDPIScaledValue(32);
            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnResize(EventArgs e)
        {
            // The fit happens before base.OnResize raises Resize, so listeners see the final inner
            // layout.
            AdjustFontSize();
            base.OnResize(e);
        }

        private void AdjustFontSize()
        {
            this.Height = TwUtil.GetDPIScaledValue(32);
            textBox.Width = this.Width - 16 - TwUtil.GetDPIScaledValue(5);          
            // Scales the current inner font by the ratio of usable height to inner box height,
            // then takes 60 % and rounds to the nearest half point. If GetDPIScaledValue returns
            // 32 and 4 unchanged, a 13-point font in a 20-pixel box gives (28 × 13) / 20 = 18.2.
            // That times 0.6 is 10.92, doubled and rounded is 22, and halved is 11.
            float sz = ((this.Height - TwUtil.GetDPIScaledValue(4)) * textBox.Font.Size) / (textBox.Size.Height);
            sz = (float)(Math.Round((double)(sz * 0.6f * 2), MidpointRounding.AwayFromZero) / 2);
            Font oldFont = textBox.Font;
            textBox.Font = new Font(Font.FontFamily, sz, Font.Style);
            if (oldFont != Font) // the control's own font may be shared with the inner box
                oldFont.Dispose();
            // Centres the inner box with a one-pixel downward nudge: a 32-pixel panel and a
            // 20-pixel box give y 6 + 1 = 7.
            int yPos = (this.Height - textBox.Height) / 2;
            textBox.Location = new Point(TextBoxOffsetX, yPos + 1);
            textBox.Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.PaintBorder(e);
            base.OnPaint(e);

            // Disabled or read-only shows the style's disabled colour, otherwise white; the inner
            // box copies the colour so the two blend.
            if (!this.Enabled || this.textBox.ReadOnly)
            {
                this.BackColor = style.GetControlDisabledColor();
            }
            else
            {
                this.BackColor = Color.White;
            }

            this.textBox.BackColor = this.BackColor;
        }

        private void PaintBorder(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            
            Brush borderBrush;
            if (isMouseOver)
            {
                borderBrush = new SolidBrush(style.GetControlBorderDarkColor());
            }
            else
            {
                borderBrush = new SolidBrush(style.GetControlBorderColor());
            }

            if (!this.Enabled || this.textBox.ReadOnly)
            {
                using (Pen borderPen = new Pen(borderBrush, 2))
                {
                    graphics.DrawRectangle(borderPen, 0.5F, 0.5F, this.Width - 2, this.Height - 2);
                }
            }
            else
            {
                using (Pen borderPen = new Pen(borderBrush, 2))
                {
                    graphics.DrawRectangle(borderPen, 0.5F, 0.5F, this.Width - 2, this.Height - 2);
                }
            }

            // The brush made in either branch is disposed here, after the pen that used it.
            borderBrush.Dispose();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // Hands focus to the inner box so keystrokes reach the editor.
            textBox.Focus();
            base.OnGotFocus(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the inner box and adds it as the only child; the constructor afterwards
        /// overrides its location, size and font.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox = new TwInternalTextBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.textBox.Location = new System.Drawing.Point(8, 7);
            this.textBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.textBox.Name = "textBox1";
            this.textBox.Size = new System.Drawing.Size(100, 17);
            this.textBox.TabIndex = 0;
            // 
            // TwTextBox
            // 
            this.Controls.Add(this.textBox);
            this.Name = "TALBEVANTextBox";
            this.Size = new System.Drawing.Size(113, 32);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
