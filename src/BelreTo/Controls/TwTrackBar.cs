/*
 * Implements a horizontal slider whose integer value, held between MinValue and MaxValue, is shown
 * as a pointer bitmap over a two-coloured line. Mouse drags, the wheel and the arrow, page, Home
 * and End keys each compute a new value and assign Value, which clamps it, raises OnValueChanged
 * with old and new values and invalidates. Painting draws the line, then the pointer, then a
 * dotted focus rectangle, all placed by GetTrackPointerPosition from the value and width. The
 * height is pinned to a DPI-scaled 32; the width is free.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using BelreTo.Styles;
using BelreTo.Utils;
using BelreTo.Properties;

namespace BelreTo.Controls
{
    /// <summary>
    /// Event data for OnValueChanged; OldValue and NewValue may be equal, since Value raises the
    /// event on every assignment.
    /// </summary>
    public class TALBEVANTrackBarEventArgs : EventArgs
    {
        private int oldValue;
        private int newValue;

        public TALBEVANTrackBarEventArgs(int oldValue, int newValue)
        {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        public int OldValue
        {
            get { return oldValue; }
        }

        public int NewValue
        {
            get { return newValue; }
        }
    }
    
    public class TwTrackBar : TwPanel
    {

        private static readonly Object valueChangedEventKey = new Object();
        /// <summary>
        /// Starting size applied by the constructor; its height is overridden by SetBoundsCore
        /// anyway.
        /// </summary>
        private readonly Size DefaultSize = new Size(120, TwUtil.GetDPIScaledValue(FixedHeight));
        /// <summary>
        /// Default range is -128 to 128, a span of 256 that the wheel, key and drag steps divide
        /// up.
        /// </summary>
        private int minValue = -128;
        private int maxValue = 128;

        private const int FixedHeight = 32;
        /// <summary>
        /// Unscaled pixel inset at each end of the track; position maths scales it, while PaintLine
        /// uses it as is.
        /// </summary>
        private const int HorizontalOffset = 5;

        private int currentValue;

        public ITwStyle Style = new TwDefaultStyle();

        protected EventHandlerList valueChangedEventDelegates = new EventHandlerList();

        private bool mouseOver;

        private IContainer components;

        #region Properties


        [Description("")]
        [Category("Behavior")]
        public int MinValue
        {
            get { return minValue; }
            // Changing a bound does not re-clamp the current value; the next Value assignment
            // applies it.
            set { minValue = value; }
        }

        [Description("")]
        [Category("Behavior")]
        public int MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        /// <summary>
        /// Stores the value without clamping or raising OnValueChanged, so a caller can update the
        /// display without notifying listeners; Refresh repaints at once instead of waiting for the
        /// queued invalidation.
        /// </summary>
        public void SetCurrentValueNoEvent(int value)
        {
            currentValue = value;
            Invalidate();
            this.Refresh();
        }

        [Description("")]
        [Category("Behavior")]
        public int Value
        {
            get { return currentValue; }
            set
            {
                // Clamps first: with the default range, 200 becomes 128 and -300 becomes -128.
                if (value > MaxValue)
                {
                    value = MaxValue;
                }
                else if (value < MinValue)
                {
                    value = MinValue;
                }

                int oldValue = currentValue;
                currentValue = value;
                // Raised even when the clamped value equals the old one.
                ValueChanged(oldValue, value);
                this.Invalidate();
            }
        }

        public bool KeyHandled { get; private set; }
        #endregion

        public event EventHandler<TALBEVANTrackBarEventArgs> OnValueChanged
        {
            add { valueChangedEventDelegates.AddHandler(valueChangedEventKey, value); }
            remove { valueChangedEventDelegates.RemoveHandler(valueChangedEventKey, value); }
        }

        private void ValueChanged(int oldValue, int newValue)
        {
            EventHandler<TALBEVANTrackBarEventArgs> handler = (EventHandler<TALBEVANTrackBarEventArgs>)valueChangedEventDelegates[valueChangedEventKey];
            if (handler != null)
            {
                handler(this, new TALBEVANTrackBarEventArgs(oldValue, newValue));
            }
        }

        public TwTrackBar()
        {
            // Turn on the UserPaint style so windows is not drawing the background
            // UserMouse allows the control to work with mouse clicks
            // Since we are using bitmaps we want to turn doublebuffering on to reduce the flashing as the mouse moves over check box
            // See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dv_vstechart/html/vbtchcontroloptimization.asp
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.UserMouse | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
            DoubleBuffered = true;
            Size = DefaultSize;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            
            // One wheel notch (Delta 120) moves a tenth of the span: with the default range, 1 *
            // 256 / 10 = 25. Integer division means a Delta smaller than 120 in size moves
            // nothing.
            int scrollAmount = ((e.Delta / 120) * (maxValue - minValue) / 10);

            int newValue = Value + scrollAmount;
            if (newValue < minValue)
            {
                Value = minValue;
            }
            else if (newValue > maxValue)
            {
                Value = maxValue;
            }
            else
            {
                Value = newValue;
            }

            Invalidate();
        }

        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            // This will allow us to capture the arrows key for movement   
            if (e.KeyCode == Keys.Prior || e.KeyCode == Keys.Next || e.KeyCode == Keys.End || e.KeyCode == Keys.Home || e.KeyCode == Keys.Right || e.KeyCode == Keys.Left || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                // Marks navigation keys as input keys so they reach OnKeyDown instead of moving
                // focus to another control.
                e.IsInputKey = true;
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Prior || e.KeyCode == Keys.Next || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                int sign = 1;

                // Right, Up and Prior (Page Up) increase the value; Left, Down and Next (Page
                // Down) decrease it.
                if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Next || e.KeyCode == Keys.Down)
                {
                    sign = -1;
                }

                // Each step is a signed tenth of the span: with the default range, -1 * 256 / 10 =
                // -25.
                int change = sign * (maxValue - minValue) / 10;
                int newValue = Value + change;
                if (newValue < minValue)
                {
                    Value = minValue;
                }
                else if (newValue > maxValue)
                {
                    Value = maxValue;
                }
                else
                {
                    Value = newValue;
                }

                Invalidate();
            }
            else if (e.KeyCode == Keys.Home)
            {
                // Home and End jump straight to the bounds.
                Value = MinValue;
                Invalidate();
            }
            else if (e.KeyCode == Keys.End)
            {
                Value = MaxValue;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Invalidate();
            base.OnMouseUp(e);
        }
        #region Event Handling

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Repaints so the pointer can switch to its pressed image.
            if (e.Button == MouseButtons.Left)
            {
                Invalidate();
            }

            // Let the base just in case something else happened
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                // Set capture so that we only track the mouse when it is
                // pressed down in our window
                Capture = true;

                // Let the mouse move handle everything
                OnMouseMove(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Determine where the mouse has been positioned
            base.OnMouseMove(e);
            // Acts only while the control holds capture and the left button is down; == binds
            // before &, so & combines two bools.
            if (Capture & e.Button == MouseButtons.Left)
            {
                Point clientPoint = e.Location;
                int xPos = clientPoint.X;
                // Value units per pixel over the width minus both scaled insets: at width 120 with
                // no DPI scaling, 256 / 110 ≈ 2.33.
                float valuePerPixel = (float)(maxValue - minValue) / (Width - TwUtil.GetDPIScaledValue(HorizontalOffset) * 2);
                // Maps x straight to a value: x = 55 gives 55 * 2.33 - 128 ≈ 0. Every drag step
                // assigns Value, so OnValueChanged fires on each move.
                Value = (int)(xPos * valuePerPixel + minValue);

                // The setter has already clamped; these branches reassign only at a bound, which
                // raises the event once more.
                if (Value <= minValue)
                {
                    Value = minValue;
                }
                else if (Value >= maxValue)
                {
                    Value = maxValue;
                }
            }

            // Hover is tested against the rectangle of whichever pointer image is current.
            if (GetTrackPointerRectangle().Contains(e.Location))
            {
                mouseOver = true;
            }
            else
            {
                mouseOver = false;
            }

            Invalidate();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Only the height is forced; the requested width passes through.
            height = TwUtil.GetDPIScaledValue(FixedHeight);
            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnLeave(EventArgs e)
        {
            // Clears hover when focus leaves so the pointer drops its hover image.
            mouseOver = false;
            base.OnLeave(e);
            Invalidate();
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            // Capture changes when a drag ends on mouse release; clearing hover here resets the
            // pointer image until the next move.
            mouseOver = false;
            base.OnMouseCaptureChanged(e);
            Invalidate();
        }

        #endregion


        private float GetRange()
        {
            // Absolute span returned as a float, so the division in GetSmallChange is floating
            // point.
            return Math.Abs(maxValue - minValue);
        }

        #region Paint

        protected override void OnPaint(PaintEventArgs e)
        {

            // The line goes first so the pointer bitmap covers the point where its two segments
            // meet, and the focus rectangle is drawn last, on top.
            PaintLine(e);
            PaintTrackPointer(e);
            PaintFocus(e);

            base.OnPaint(e);
        }
        private float GetSmallChange()
        {
            // Pixels per unit of value across the width less 20: with width 120 and the default
            // range, 100 / 256 ≈ 0.39.
            return (Width - 20) / GetRange();
        }
        private void PaintFocus(PaintEventArgs e)
        {
            if (Focused)
            {
                Graphics g = e.Graphics;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                Pen p = new Pen(Color.Black, 1);
                p.DashStyle = DashStyle.Custom;
                // Dash lengths are in pen-width units: half a unit drawn, one and a half skipped,
                // giving a dotted line.
                p.DashPattern = new float[] { .5f, 1.5f };


                p.DashStyle = DashStyle.Custom;
                p.DashPattern = new float[] { .5f, 1.5f };
                // Inset by 1, with Width - 3 and Height - 3, so the one-pixel outline stays inside
                // the client area.
                g.DrawRectangle(p, 1, 1, Width - 3, Height - 3);
                p.Dispose();
            }
        }

        private void PaintTrackPointer(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            System.Drawing.Image pointerImage = GetTrackPointerImage();
            Point trackPointerPosition = GetTrackPointerPosition();

            // Drawn at the scaled size, the same size GetTrackPointerRectangle uses for hover
            // testing.
            g.DrawImage(pointerImage, trackPointerPosition.X, trackPointerPosition.Y,
                TwUtil.GetDPIScaledValue(pointerImage.Width),
                TwUtil.GetDPIScaledValue(pointerImage.Height));
        }

        private Rectangle GetTrackPointerRectangle()
        {
            using (Image image = GetTrackPointerImage())
                return new Rectangle(GetTrackPointerPosition(), new Size(TwUtil.GetDPIScaledValue(image.Width), TwUtil.GetDPIScaledValue(image.Height)));
        }

        private Point GetTrackPointerPosition()
        {
            // Left edge of the pointer: (Value - min) * usable width / span in integer maths. At
            // width 120 with no DPI scaling, Value 0 gives 128 * 110 / 256 = 55 and Value 128
            // gives 110.
            int xPosition = (Value - minValue) * (Width - TwUtil.GetDPIScaledValue(HorizontalOffset) * 2) /
                (maxValue - minValue);
            // Centres the scaled bitmap vertically.
            int yPosition = Height / 2 - TwUtil.GetDPIScaledValue(GetTrackPointerImage().Height) / 2;

            return new Point(xPosition, yPosition);
        }

        private System.Drawing.Image GetTrackPointerImage()
        {
            // Disabled and captured states share the pressed image; hover applies only when
            // neither holds.
            if (!Enabled)
            {
                return TALBEVANResources.TrackBarIndicatorPressed;
            }
            else if (Capture)
            {
                return TALBEVANResources.TrackBarIndicatorPressed;
            }
            else if (mouseOver)
            {
                return TALBEVANResources.TrackBarIndicatorHover;
            }

            return TALBEVANResources.TrackBarIndicator;
        }

        private void PaintLine(PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            Point trackPointerPosition = GetTrackPointerPosition();

            // The segment from the left inset to the pointer uses the style's highlight colour, or
            // gray when disabled; the segment from the pointer to the right inset is always gray.
            Brush brush = new SolidBrush(GetTrackBarLineColor());
            using (Pen pen = new Pen(brush, TwUtil.GetDPIScaledValue(2)))
            {
                e.Graphics.DrawLine(pen, HorizontalOffset, Height / 2, trackPointerPosition.X, Height / 2);
            }

            brush.Dispose();

            brush = new SolidBrush(Color.Gray);
            using (Pen pen = new Pen(brush, TwUtil.GetDPIScaledValue(2)))
            {
                e.Graphics.DrawLine(pen, trackPointerPosition.X, Height / 2, Width - HorizontalOffset, Height / 2);
            }

            brush.Dispose();
        }

        private Color GetTrackBarLineColor()
        {
            if (Enabled)
            {
                return Style.GetControlHighlightColor();
            }
            else
            {
                return Color.Gray;
            }
        }

        #endregion

        #region Events

        

        private void TALBEVANTrackBar_Load(object sender, EventArgs e)
        {
            // Copies the parent's background only when a parent exists.
            if (Parent != null)
            {
                BackColor = Parent.BackColor;
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Losing focus also clears hover, and the repaint removes the focus rectangle.
            mouseOver = false;
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Repaints so PaintFocus draws the focus rectangle.
            Invalidate();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Disposes the container only on an explicit Dispose and when one exists, then lets
            // the base release its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Name = "TALBEVANTrackBar";
            Size = new Size(166, FixedHeight);
            ResumeLayout(false);
        }

    }
}
