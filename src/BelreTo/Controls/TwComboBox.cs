/*
 * Turns the standard drop-down list into an owner-drawn, flat control with a fixed grey
 * background, a bitmap arrow and a translucent border. The closed face is painted entirely in
 * OnPaint: background, arrow and, when drawPrompt is set, the promptText string, which
 * OnSelectedIndexChanged overwrites with the selected item's text so the face shows the current
 * choice. Rows of the open list are drawn by OnDrawItem, which also records the last item state
 * that OnPaint checks when deciding on the border. Clearing the list through CB_RESETCONTENT with
 * nothing selected, or painting with no items, empties that text again.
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
    [ToolboxBitmap(typeof(ComboBox))]
    public class TwComboBox : ComboBox
    {
        /// <summary>
        /// DisabledTextColor greys the face text when the control is disabled, and backColor is the
        /// only background the control ever uses.
        /// </summary>
        private readonly Color DisabledTextColor = TwUtil.GetColorFromHex("#909090");
        private readonly Color backColor = TwUtil.GetColorFromHex("#D7D7D7");
        private string promptText = "";

        private ITwStyle style = new TwDefaultStyle();

        /// <summary>
        /// Win32 message number for clearing a combo box's list; WndProc watches for it.
        /// </summary>
        private const int CB_RESETCONTENT = 331;
        private const int OCM_COMMAND = 8465;
        private const int WM_PAINT = 15;

        /// <summary>
        /// Set from the selected index; while true, OnPaintForeground draws promptText on the face.
        /// </summary>
        private bool drawPrompt;
        private bool isMouseOver;

        /// <summary>
        /// Hint for user.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue("")]
        [Category("Appearance")]
        public string PromptText
        {
            get
            {
                return this.promptText;
            }
            set
            {
                // Null becomes an empty string and other values are trimmed, so the face never
                // draws leading or trailing blanks; item text copied in by OnSelectedIndexChanged
                // is trimmed the same way.
                if (value != null)
                {
                    this.promptText = value.Trim();
                }
                else
                {
                    this.promptText = "";
                }

                this.Invalidate();
            }
        }

        /// <summary>
        /// This Property is overridden so that the BackColor always stays
        /// the fixed default background color; assigned values are ignored.
        /// </summary>
        public new Color BackColor
        {
            get
            {
                // Reading also writes: the getter re-applies the fixed colour to the base property
                // before returning it.
                base.BackColor = this.backColor;
                return base.BackColor;
            }
            set
            {
                base.BackColor = this.backColor;
            }
        }

        /// <summary>
        /// Gets the current cell State.
        /// </summary>
        public DrawItemState State
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TwComboBox()
        {
            InitializeComponent();

            this.SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.OptimizedDoubleBuffer,
                true
                );

            // DropDownList keeps the face from hosting an edit box, and OwnerDrawFixed routes
            // every list row through OnDrawItem at one shared height.
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DoubleBuffered = true;
            // Keeps the size and style set by InitializeComponent and takes only the family from
            // the style.
            this.Font = new Font(this.style.GetFontFamily(), this.Font.Size, this.Font.Style);
            // No items exist yet, so SelectedIndex is -1 and drawPrompt starts true; a PromptText
            // set before any selection is therefore drawn on the face.
            this.drawPrompt = SelectedIndex == -1;
            AdjustControls();
        }

        /// <summary>
        /// Draw textPrompt for combobox
        /// </summary>
        /// <param name="g">graphics</param>
        private void DrawTextPrompt(Graphics g)
        {
            Color backColor = this.BackColor;
            Color textColor = Color.Black;

            if (!Enabled)
            {
                textColor = DisabledTextColor;
            }

            // Inset 2 pixels from the left and top and 20 pixels short of the right edge, so the
            // text stops before the arrow drawn at Width - 20; longer text ends in an ellipsis.
            Rectangle contentRectMeasure = new Rectangle(2, 2, this.Width - 20, this.Height - 4);
            TextRenderer.DrawText(g, this.promptText,
                this.Font, contentRectMeasure, textColor, backColor,
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Draw textPrompt
        /// </summary>
        private void DrawTextPrompt()
        {
            using (Graphics g = this.CreateGraphics())
            {
                DrawTextPrompt(g);
            }
        }

        /// <summary>
        /// On combobox click
        /// </summary>
        /// <param name="e">event arguments</param>
        protected override void OnClick(EventArgs e)
        {
            // Clearing the hover flag on click drops the hover border once the list opens, until
            // the next mouse move sets the flag again.
            this.isMouseOver = false;

            base.OnClick(e);
        }

        /// <summary>
        /// Window procedure
        /// </summary>
        /// <param name="m">windows message</param>
        protected override void WndProc(ref Message m)
        {
            // The base procedure runs first, so the list is already empty when the check below
            // reads SelectedIndex.
            base.WndProc(ref m);
            if (m.Msg == CB_RESETCONTENT)
            {
                if (this.SelectedIndex < 0)
                {
                    // Clears the face text, including any hint set through PromptText, when the
                    // list is reset with nothing selected.
                    PromptText = "";
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// On combobox gets focus
        /// </summary>
        /// <param name="e">eventargs</param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            this.Invalidate();
        }

        /// <summary>
        /// On combobox selected index changes.
        /// </summary>
        /// <param name="e">eventargs</param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // drawPrompt is true only while an item is selected, so after a selection the face
            // shows that item's text, and once the selection returns to -1 it shows none.
            this.drawPrompt = !(this.SelectedIndex == -1);
            // Mono's GetItemText throws on null (no choice)
            this.PromptText = this.GetItemText(SelectedItem ?? "");
            base.OnSelectedIndexChanged(e);
            this.Invalidate();
        }

        /// <summary>
        /// On items draw.
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            // Stored for OnPaint, which draws the border while the last drawn row carried the
            // Selected flag.
            State = e.State;
            if (e.Index >= 0)
            {
                Color foreColorToUse = this.ForeColor;
                Color backColorToUse = this.BackColor;

                // The highlighted row is shaded Silver only while the list is open; a row drawn
                // with the list closed keeps the plain background.
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected && DroppedDown == true)
                {
                    using (SolidBrush sb = new SolidBrush(Color.Silver))
                    {
                        e.Graphics.FillRectangle(sb, new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height));
                    }
                }
                else
                {
                    using (SolidBrush sb = new SolidBrush(backColorToUse))
                    {
                        // This fill reaches 1 pixel above and below the row bounds, covering the
                        // seam between adjacent rows.
                        e.Graphics.FillRectangle(sb, new Rectangle(e.Bounds.Left, e.Bounds.Top - 1, e.Bounds.Width, e.Bounds.Height + 2));
                    }
                }

                // With DropDownList set in the constructor this branch is the one taken; text
                // starts 2 pixels from the left, in line with the face text.
                if (DropDownStyle != ComboBoxStyle.DropDown)
                {
                    Rectangle contentRectMeasure = new Rectangle(2, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
                    TextRenderer.DrawText(e.Graphics,
                        this.GetItemText(this.Items[e.Index]),
                        this.Font, contentRectMeasure, foreColorToUse,
                        TextFormatFlags.VerticalCenter);
                }
                else
                {
                    Rectangle contentRectMeasure = new Rectangle(2, e.Bounds.Top, this.Width, e.Bounds.Height);
                    TextRenderer.DrawText(e.Graphics,
                        this.GetItemText(this.Items[e.Index]),
                        this.Font, contentRectMeasure, foreColorToUse,
                        TextFormatFlags.VerticalCenter);
                }
            }
            else
            {
                // Index -1, meaning no item, is left to the base class.
                base.OnDrawItem(e);
            }
        }

        /// <summary>
        /// On paint foreground.
        /// </summary>
        /// <param name="e">paint event args</param>
        protected virtual void OnPaintForeground(PaintEventArgs e)
        {
            // The row height follows the preferred height from GetPreferredSize, so list rows
            // match the font-based height of the face.
            int itemHeight = GetPreferredSize(Size.Empty).Height;
            if (ItemHeight != itemHeight) // Mono's setter repaints at once, which would call this again
                ItemHeight = itemHeight;
            // The arrow's top sits 6 pixels above the vertical middle; with Height 32 it is drawn
            // at y = 10.
            using (Bitmap arrow = TALBEVANResources.DropDownArrow)
                e.Graphics.DrawImage(arrow, this.Width - 20, (this.Height / 2) - 6);

            if (this.DropDownStyle != ComboBoxStyle.Simple)
            {
                if (drawPrompt)
                {
                    this.DrawTextPrompt(e.Graphics);
                }
            }
        }

        /// <summary>
        /// On paint back ground
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                Color backColorToUse = this.BackColor;
                // An opaque background with no image is painted with a single Clear; anything else
                // goes to the base implementation so transparency and images still work.
                if (backColorToUse.A == 255 &&
                    this.BackgroundImage == null)
                {
                    e.Graphics.Clear(backColorToUse);
                }
                else
                {
                    base.OnPaintBackground(e);
                }
            }
            catch
            {
                // A painting exception is swallowed and another paint is queued instead of letting
                // the error surface.
                Invalidate();
            }
        }

        /// <summary>
        /// On paint.
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {

                if (Items.Count == 0)
                {
                    // Writes the field, not PromptText, because the setter would call Invalidate
                    // from inside a paint.
                    this.promptText = "";
                }
                Graphics g = e.Graphics;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

                // Background first, then arrow and text, and the border last so it lies on top.
                OnPaintBackground(e);
                OnPaintForeground(e);

                // The border shows while the hover flag set by OnMouseMove is on, or while the
                // last row state recorded in OnDrawItem includes Selected.
                if (isMouseOver ||
                                (State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    PaintBorder(e);
                }
            }
            catch
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Get Preferred Size.
        /// </summary>
        /// <param name="proposedSize">proposed size</param>
        /// <returns>size</returns>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // The base result is discarded; the size is measured here from the text alone.
            base.GetPreferredSize(proposedSize);
            Size preferredSize = new Size();

            using (Graphics g = this.CreateGraphics())
            {
                //This is for the Preferred Width
                string tempString;
                // An empty Text is replaced by a sample word so an empty control still gets a real
                // line height.
                tempString = this.Text.Length > 0 ? this.Text : "MeasureText";
                proposedSize = new Size(int.MaxValue, int.MaxValue);
                // An unbounded proposal yields the single-line size without wrapping; the height
                // then gets GetDPIScaledValue(11) added as padding, so a 15-pixel line becomes 15
                // plus that value.
                preferredSize = TextRenderer.MeasureText(g, tempString,
                    this.Font, proposedSize,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.LeftAndRightPadding);
                //This is for the Preferred height
                preferredSize.Height = preferredSize.Height + TwUtil.GetDPIScaledValue(11);
            }

            return preferredSize;
        }

        private void PaintBorder(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Black at alpha 66 of 255 gives a faint outline, drawn with the same inset geometry
            // as TwButton so the 2-pixel stroke stays inside the client area.
            Brush brush = new SolidBrush(Color.FromArgb(66, 0, 0, 0));
            using (Pen p = new Pen(brush, 2))
            {
                g.DrawRectangle(p, 1, 1, this.Width - 2.50f, this.Height - 2.50f);
            }
            brush.Dispose();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            isMouseOver = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            isMouseOver = true;
        }

        /// <summary>
        /// Adjust Controls
        /// </summary>
        private void AdjustControls()
        {
            if (this.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                return;
            }
            this.Invalidate(false);
        }

        #region Designer Generated Code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // TALBEVANComboBox
            // 
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Name = "TALBEVANComboBox";
            this.Size = new System.Drawing.Size(191, 32);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion
    }
}
