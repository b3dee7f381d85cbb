/*
 * Draws a two-state switch as one of two bitmap resources and flips its boolean state on left
 * mouse clicks. The state lives in currentValue; the Value setter and the Click handler both
 * change it, raise OnValueChanged through a keyed EventHandlerList and invalidate, so OnPaint
 * redraws the matching image. Mouse enter, leave, down and up only update hover and press flags
 * and repaint. SetBoundsCore fixes the size: the height is a DPI-scaled 32 and the width is the
 * current image's scaled width plus a margin.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using System.ComponentModel;
using BelreTo.Utils;
using BelreTo.Styles;
using BelreTo.Properties;



namespace BelreTo.Controls
{

    public class TwToggleSwitch : TwPanel
    {

        /// <summary>
        /// One key object shared by every instance; each instance keeps its own EventHandlerList,
        /// so handlers never cross between switches.
        /// </summary>
        private static readonly Object valueChangedEventKey = new Object();

        private bool currentValue = false;

        /// <summary>
        /// Nominal box height, used only to centre the image vertically in PaintBox.
        /// </summary>
        private readonly int BoxHeight = TwUtil.GetDPIScaledValue(20);
        private readonly int TextOffsetX = TwUtil.GetDPIScaledValue(20) + TwUtil.GetDPIScaledValue(16);

        private ToolTip toolTip = new ToolTip();
        private ITwStyle style = new TwDefaultStyle();

        protected EventHandlerList valueChangedEventDelegates = new EventHandlerList();

        /// <summary>
        /// These hover and press flags are written only by the mouse overrides below and read by
        /// GetCheckBoxColor.
        /// </summary>
        private bool mouseOver = false;
        private bool mousePressed = false;


        // -----------------------------------------------------------------
        public TwToggleSwitch()
        {
            // Turn on the UserPaint style so windows is not drawing the background
            // UserMouse allows the control to work with mouse clicks
            // Since we are using bitmaps we want to turn doublebuffering on to reduce the flashing as the mouse moves over check box
            // See http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dv_vstechart/html/vbtchcontroloptimization.asp
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.UserMouse | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // InitializeComponent subscribes the Click handler, so mouse toggling depends on it
            // running here.
            InitializeComponent();
            // Set after the style field is initialised; 9 is a point size in the style's font
            // family.
            Font = new Font(style.GetFontFamily(), 9);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Name = "TALBEVANCheckBox";
            Size = new Size(142, TwUtil.GetDPIScaledValue(32));
            Click += new EventHandler(TALBEVANToggleSwitch_Click);
            ResumeLayout(false);
        }

        #region Properties

        [Description("")]
        [Category("Behavior")]
        public bool Value
        {
            get { return currentValue; }
            // There is no equality check, so assigning the current value still raises
            // OnValueChanged and repaints.
            set
            {
                currentValue = value;
                ValueChanged(currentValue);
                Invalidate();
            }
        }
        #endregion

        /// <summary>
        /// The add and remove accessors keep handlers in the EventHandlerList under the static key
        /// rather than in a delegate field.
        /// </summary>
        public event EventHandler OnValueChanged
        {
            add { valueChangedEventDelegates.AddHandler(valueChangedEventKey, value); }
            remove { valueChangedEventDelegates.RemoveHandler(valueChangedEventKey, value); }
        }

        /// <summary>
        /// Listeners get empty EventArgs and must read Value for the new state; the event is
        /// skipped in the designer so design-time changes run no application handlers.
        /// </summary>
        private void ValueChanged(bool currentValue)
        {
            if (!DesignMode)
            {
                EventHandler handler = (EventHandler)valueChangedEventDelegates[valueChangedEventKey];
                if (handler != null)
                {
                    handler(this, new EventArgs());
                }
            }
        }


        // -----------------------------------------------------------------
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            mousePressed = true;
            Invalidate();
        }


        // -----------------------------------------------------------------
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mousePressed = false;
            Invalidate();
        }


        // -----------------------------------------------------------------
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            mouseOver = true;
            Invalidate();
        }


        // -----------------------------------------------------------------
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseOver = false;
            Invalidate();
        }


        // -----------------------------------------------------------------
        protected override void OnPaint(PaintEventArgs e)
        {
            // The image is painted before base.OnPaint, so Paint event subscribers draw on top of
            // it.
            PaintBox(e);
            base.OnPaint(e);
        }

        /// <summary>
        /// The requested size is ignored: height is always the scaled 32 and width comes from
        /// CalculateWidth.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            height = TwUtil.GetDPIScaledValue(32);
            width = CalculateWidth();
            base.SetBoundsCore(x, y, width, height, specified);
        }

        private int CalculateWidth()
        {
            
            // Scaled width of the current state's image plus a scaled 10-pixel margin; it is
            // recomputed only when bounds are set, not on toggle.
            return TwUtil.GetDPIScaledValue(GetCheckedImage().Width) + TwUtil.GetDPIScaledValue(10);
        }


        /// <summary>
        /// Opaque black while hovered without a press, otherwise black at alpha 0xCC, about 80
        /// percent.
        /// </summary>
        private Color GetCheckBoxColor()
        {
            if (mouseOver && !mousePressed)
            {
                return Color.Black;
            }
            return Color.FromArgb(0xCC, 0x00, 0x00, 0x00);
        }

        private void PaintBox(PaintEventArgs e)
        {
            // The parent's background is copied on every paint so the switch blends into its
            // container; this reads Parent, so the control must be parented before it paints.
            BackColor = Parent.BackColor;
            Graphics g = e.Graphics;

            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Offset that centres a BoxHeight box: with no DPI scaling, 32 / 2 - 20 / 2 = 6, and
            // the same value is reused as the x offset.
            int y = Height / 2 - BoxHeight / 2;

            g.DrawImage(GetCheckedImage(), y, y, TwUtil.GetDPIScaledValue(GetCheckedImage().Width),
                TwUtil.GetDPIScaledValue(GetCheckedImage().Height));
        }

        /// <summary>
        /// Sizing and painting both pick the on or off bitmap through here, from currentValue.
        /// </summary>
        private System.Drawing.Image GetCheckedImage()
        {
            if (currentValue)
            {
                return TALBEVANResources.Toggle_On;
            }

            return TALBEVANResources.Toggle_Off;
        }


        /// <summary>
        /// Takes the style's control fore colour as background; PaintBox replaces BackColor with
        /// the parent's on the next paint.
        /// </summary>
        private void TALBEVANToggleSwitch_Load(object sender, EventArgs e)
        {
            Invalidate();
            BackColor = style.GetControlForeColor();
        }


        private void TALBEVANToggleSwitch_Click(Object sender, EventArgs e)
        {
            // Relies on Click carrying MouseEventArgs, as WinForms supplies for mouse clicks; only
            // the left button toggles.
            if (((MouseEventArgs)e).Button == MouseButtons.Left)
            {
                // Flips the field directly rather than through Value, then does the same notify
                // and repaint steps.
                currentValue = !currentValue;
                ValueChanged(currentValue);
                Invalidate();
            }
        }
    }

}
