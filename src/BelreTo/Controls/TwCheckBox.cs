/*
 * Draws a custom two-state check box on top of TwPanel, painting the box (or a checked image) and
 * the label itself instead of using a native control. The state lives in currentValue and flips
 * through the Value setter, the Space key or a left-button click; each path raises OnValueChanged
 * outside design mode and repaints. Mouse enter, leave, down and up only set hover and pressed
 * flags that the paint helpers read on the next paint. Setting Text resizes the control to fit the
 * label, because SetBoundsCore always replaces the requested size with a fixed height and a
 * measured width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BelreTo.Properties;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Controls
{
    public class TwCheckBox : TwPanel
    {
        private readonly int BoxHeight = TwUtil.GetDPIScaledValue(20);
        /// <summary>
        /// Label x position: the box width plus a gap, both passed through GetDPIScaledValue.
        /// </summary>
        private readonly int TextOffsetX = TwUtil.GetDPIScaledValue(20) + TwUtil.GetDPIScaledValue(16);
        private static readonly object valueChangedEventKey = new object();

        private ToolTip toolTip = new ToolTip();

        public ITwStyle TwStyle = new TwDefaultStyle();

        private bool currentValue;
        private bool mouseOver;
        private bool mousePressed;
        private string text = "";

        /// <summary>
        /// Handlers for OnValueChanged are stored here under valueChangedEventKey rather than in a
        /// delegate field; ValueChanged looks them up by the same key.
        /// </summary>
        protected EventHandlerList valueChangedEventDelegates = new EventHandlerList();

        /// <summary>
        /// Initialize new instance TwCheckBox
        /// </summary>
        public TwCheckBox()
        {
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.Selectable |
                ControlStyles.UserMouse |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true
                );

            InitializeComponent();
            this.Font = new Font(TwStyle.GetFontFamily(), 9F);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            Name = "TALBEVANCheckBox";
            Size = new System.Drawing.Size(142, TwUtil.GetDPIScaledValue(32));

            Click += TALBEVANCheckBox_Click;

            ResumeLayout(false);
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                return text;
            }
            set
            {
                // The label lives in this private field, not in base.Text, and PaintText and
                // CalculateWidth read the field.
                text = value;
                // The zero width and height are placeholders: the SetBoundsCore override replaces
                // them with CalculateWidth and the fixed height, so this call only refits the
                // width to the new text.
                SetBoundsCore(this.Location.X, this.Location.Y, 0, 0, BoundsSpecified.Width);
                this.OnResize(EventArgs.Empty);
                toolTip.SetToolTip(this, text);
            }
        }

        [System.ComponentModel.Description("")]
        [System.ComponentModel.Category("Behavior")]
        public bool Value
        {
            get
            {
                return this.currentValue;
            }
            set
            {
                // Assigning raises OnValueChanged and repaints even when the new value equals the
                // old one.
                this.currentValue = value;
                ValueChanged(currentValue);
                this.Invalidate();
            }
        }

        private void ValueChanged(bool currentValue)
        {
            // Handlers are not called while the control is hosted in the designer.
            if (this.DesignMode == false)
            {
                EventHandler valueChangedHandler = (EventHandler)valueChangedEventDelegates[TwCheckBox.valueChangedEventKey];
                if (valueChangedHandler != null)
                {
                    valueChangedHandler(this, new EventArgs());
                }
            }
        }

        public event EventHandler OnValueChanged
        {
            add
            {
                valueChangedEventDelegates.AddHandler(valueChangedEventKey, value);
            }
            remove
            {
                valueChangedEventDelegates.RemoveHandler(valueChangedEventKey, value);
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Every bounds change, from code, layout or the designer, ends with
            // GetDPIScaledValue(32) as height and a width fitted to the label; a label measuring
            // 60 pixels gives 60 plus TextOffsetX whatever width was asked for, while position and
            // flags pass through unchanged.
            height = TwUtil.GetDPIScaledValue(32);
            width = CalculateWidth();
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Calculate Best fit width 
        /// </summary>
        /// <returns></returns>
        private int CalculateWidth()
        {
            // A throwaway 1x1 bitmap supplies a Graphics for MeasureString, so the width can be
            // found before the control has a handle; the int cast truncates the fractional width.
            Image img = new Bitmap(1, 1);
            Graphics drawing = Graphics.FromImage(img);
            //measure the string to see how big the image needs to be
            SizeF textSize = drawing.MeasureString(text, this.Font);
            //Free up memory
            int width = TextOffsetX + (int)textSize.Width;
            drawing.Dispose();
            img.Dispose();
            return width;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Space toggles through the Value setter, so it raises OnValueChanged and repaints;
            // returning true stops the key from being processed further.
            if (keyData == Keys.Space)
            {
                Value = !Value;
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            mousePressed = true;
            this.Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mousePressed = false;
            this.Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            mouseOver = true;
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseOver = false;
            this.Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The box and label are drawn before base.OnPaint, so anything the base paint draws
            // lands on top of them.
            PaintBox(e);
            PaintText(e);
            base.OnPaint(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            this.Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            this.Invalidate();
            base.OnLostFocus(e);
        }

        private void PaintText(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            StringFormat format = new StringFormat();
            format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
            g.PageUnit = GraphicsUnit.Pixel;

            // The label is measured with TextRenderer but drawn with Graphics.DrawString; this
            // size only feeds the vertical centring and the focus rectangle.
            Size sz = TextRenderer.MeasureText(g, text, this.Font);
            SolidBrush textBrush = new SolidBrush(Color.Black);
            if (!this.Enabled)
            {
                textBrush.Dispose();
                textBrush = new SolidBrush(Color.Gray);
            }
            // Integer halves centre the text and the +1 nudges it down; with Height 32 and a
            // measured height of 15 the offset is 16 - 7 + 1 = 10.
            float textOffsetY = (Height / 2) - (sz.Height / 2) + 1;
            g.DrawString(text, Font, textBrush, TextOffsetX, textOffsetY, format);

            if (this.Focused)
            {
                Pen dashLine = new Pen(Color.Black, 1);
                // Create our own Pattern
                dashLine.DashStyle = DashStyle.Custom;
                // Dash 0.5 and gap 1.5, in pen widths, draw a fine dotted focus rectangle around
                // the label, made 3 pixels narrower than the measured text.
                dashLine.DashPattern = new float[] { 0.5f, 1.5f };
                float h = sz.Height;
                float w = sz.Width - 3;
                g.DrawRectangle(dashLine, new Rectangle(TextOffsetX, (int)Math.Round(textOffsetY), (int)Math.Round(w), (int)Math.Round(h)));
                dashLine.Dispose();
            }
            textBrush.Dispose();
            format.Dispose();
        }

        private Color GetCheckBoxColor()
        {
            if (mouseOver && !mousePressed)
            {
                return Color.Black;
            }
            // Black at alpha 204 of 255, a little lighter than the solid black used while hovering
            // without pressing.
            return Color.FromArgb(204, 0, 0, 0);
        }

        private void PaintBox(PaintEventArgs e)
        {
            // Copies the parent's background on every paint so the area around the box and label
            // matches what the control sits on; the control needs a parent by the time it paints.
            this.BackColor = this.Parent.BackColor;

            if (currentValue)
            {
                PaintBoxChecked(e);
            }
            else
            {
                PaintBoxUnChecked(e);
            }
        }

        private void PaintBoxUnChecked(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Brush brush = new SolidBrush(GetCheckBoxColor());
            using (Pen p = new Pen(brush, 2))
            {
                // The same value serves as x and y, so the box sits as far from the left edge as
                // from the top; with Height 32 and a box height of 20 that is 16 - 10 = 6.
                int y = ((Height / 2) - BoxHeight / 2);
                g.DrawRectangle(p, y, y, BoxHeight, BoxHeight);

                if (mousePressed)
                {
                    // While pressed the outline is filled with the same colour, giving a solid
                    // box.
                    g.FillRectangle(brush, y, y, BoxHeight, BoxHeight);
                }
            }
            brush.Dispose();
        }

        private void PaintBoxChecked(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            int y = ((Height / 2) - BoxHeight / 2);
            using (Image checkedImage = GetCheckedImage())
                g.DrawImage(checkedImage, y, y, TwUtil.GetDPIScaledValue(checkedImage.Width),
                    TwUtil.GetDPIScaledValue(checkedImage.Height));

            // Hovering without pressing draws the unchecked outline over the checked image as a
            // highlight.
            if (mouseOver && !mousePressed)
            {
                PaintBoxUnChecked(e);
            }
        }

        private Image GetCheckedImage()
        {
            // Disabled and pressed states share the pressed image.
            if (mousePressed || (!Enabled))
            {
                return TALBEVANResources.CheckBoxCheckedPressed;
            }
            else
            {
                return TALBEVANResources.CheckBoxChecked;
            }
        }

        private void TALBEVANCheckBox_Load(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void TALBEVANCheckBox_Click(object sender, EventArgs e)
        {
            // A left click flips the field directly instead of going through Value, then raises
            // the event and repaints just as the setter does.
            if (((MouseEventArgs)e).Button == MouseButtons.Left)
            {
                currentValue = !currentValue;
                ValueChanged(currentValue);
                this.Invalidate();
            }
        }
    }
}
