/*
 * Restyles a NumericUpDown: the base's own edit and spinner children are found by type name and
 * hidden, and an added borderless TextBox shows the value, while the control paints a white
 * background, a border and arrow images over the hidden spinner area. Clicks are hit-tested
 * against rectangles taken from the spinner's bounds and passed to UpButton and DownButton, so
 * stepping and range limits stay with the base class. Typed text reaches Value only on Enter or
 * when focus leaves, and every Value change writes the text back in OnValueChanged. SetBoundsCore,
 * CreateParams and OnResize hold the height at a DPI-scaled 32.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Text.RegularExpressions;

using BelreTo.Utils;
using BelreTo.Properties;
using BelreTo.Styles;

namespace BelreTo.Controls
{
	public class TwNumInputBoxNew : NumericUpDown
	{
		#region /** Attributes **/
		/// <summary>
		/// The base class's own edit and button children, hidden in the constructor but still used
		/// for layout: their bounds place the text box and the arrow rectangles.
		/// </summary>
		private Control baseUpDownText;
		private Control baseUpDownButtons;

		/// <summary>
		/// Hit and hover areas over the hidden spinner, recomputed in
		/// BaseUpDownText_LocationChanged.
		/// </summary>
		private Rectangle ButtonUpRect;
		private Rectangle ButtonDownRect;
		private bool ButtonUpHover;
		private bool ButtonDownHover;

		private ITwStyle style = new TwDefaultStyle();
		/// <summary>
		/// True on Mono, detected through the Mono.Runtime type; it switches on the layout and
		/// click handling in OnResize and OnMouseUp.
		/// </summary>
		private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
		#endregion

		/// <summary>
		/// The visible editor; its text becomes Value only through TextBox_KeyPress on Enter or
		/// through ValidateValue on leave.
		/// </summary>
		private TextBox textBox = new TextBox();
		public TwNumInputBoxNew()
		{

			SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
				ControlStyles.Selectable | ControlStyles.UserMouse |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer, true);

			this.AutoSize = false;
			this.Height = TwUtil.GetDPIScaledValue(32);

			// Must run before the lines below, which use both base children.
			this.ResolveBaseControls();

			textBox.Text = "0";

			baseUpDownText.Visible = false;
			baseUpDownButtons.Visible = false;
			baseUpDownText.SizeChanged += new EventHandler(BaseUpDownText_SizeChanged);
			baseUpDownText.LocationChanged += new EventHandler(BaseUpDownText_LocationChanged);
			textBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);

			// Starts the text box level with the base edit and narrows it by the spinner's width
			// so it does not run under the arrows.
			textBox.Location = new Point(baseUpDownText.Location.X, 6);
			textBox.Size = new Size(baseUpDownText.Width - baseUpDownButtons.Width, 28);
			textBox.BorderStyle = BorderStyle.None;

			Controls.Add(textBox);
		}

		/// <summary>
		/// Copies Enabled onto the text box but keeps its background white, so the disabled state
		/// shows only as grey text.
		/// </summary>
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			textBox.Enabled = this.Enabled;
			textBox.BackColor = Color.White;
			if (!this.Enabled)
			{
				textBox.ForeColor = SystemColors.GrayText;
			}
			else
			{
				textBox.ForeColor = SystemColors.WindowText;
			}
			Invalidate();
		}

		/// <summary>
		/// Picks the two base children by type-name fragments that cover both the WinForms and the
		/// Mono implementations, checking both indexes because their order in Controls can differ;
		/// if neither name matches, the other index is used. The base must already hold at least
		/// two children.
		/// </summary>
		private void ResolveBaseControls()
		{
			if (this.Controls[1].GetType().ToString().Contains("UpDownEdit") || this.Controls[1].GetType().ToString().Contains("UpDownTextBox")) { baseUpDownText = this.Controls[1]; }
			else { baseUpDownText = this.Controls[0]; }

			if (this.Controls[0].GetType().ToString().Contains("UpDownButtons") || this.Controls[0].GetType().ToString().Contains("UpDownSpinner")) { baseUpDownButtons = this.Controls[0]; }
			else { baseUpDownButtons = this.Controls[1]; }
		}

		/// <summary>
		/// Enter with non-empty text commits a whole number within Minimum and Maximum, so with a
		/// range of 0 to 100 "42" becomes Value and "250" changes nothing; any other printable key
		/// is dropped unless it is a digit or '-'.
		/// </summary>
		void TextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r' && textBox.Text.Length > 0)
			{
                if (IsValidFormat())
                {
                    decimal parsed;
                    if (decimal.TryParse(textBox.Text, out parsed) && parsed >= Minimum && parsed <= Maximum)
                        Value = parsed;
                }
			}
			else if (!Char.IsControl(e.KeyChar))
			{
				bool containsInvalidCharacters = Regex.IsMatch(e.KeyChar.ToString(), "[^0-9\\-]");
				if (containsInvalidCharacters)
                    e.Handled = true;
			}
		}

        /// <summary>
        /// Keeps the text box in step with every Value change, including those from UpButton,
        /// DownButton and code.
        /// </summary>
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            textBox.Text = this.Value.ToString();
        }

        /// <summary>
        /// Runs on leave. For a whole number it assigns Value when in range and then rewrites the
        /// text from Value, so with Maximum 100 a typed "250" is replaced by the current value;
        /// text that fails the format check, such as a lone "-", is left as typed.
        /// </summary>
        private void ValidateValue()
        {
            if (IsValidFormat())
            {
                decimal val = Value;
                if (decimal.TryParse(textBox.Text, out val) && val >= Minimum && val <= Maximum)
                    Value = val;

                textBox.Text = this.Value.ToString();
            }
        }

        /// <summary>
        /// Accepts an optional leading minus followed by digits only, so empty text, a lone "-" or
        /// any decimal separator fails.
        /// </summary>
        private bool IsValidFormat()
        {
            var regEx = new Regex(@"^-?\d+$");
            return regEx.IsMatch(textBox.Text);
        }

		/// <summary>
		/// Keeps the text box as wide as the base edit and 28 high.
		/// </summary>
		void BaseUpDownText_SizeChanged(object sender, EventArgs e)
		{
			textBox.Size = new Size(baseUpDownText.Width, 28);
		}
		/// <summary>
		/// Centres the text box vertically using its current height, so a 28 high box in a 32 high
		/// control gets top 2; it then pins the base edit at a scaled 6 from the top and recomputes
		/// the arrow rectangles from the spinner's current bounds.
		/// </summary>
		void BaseUpDownText_LocationChanged(object sender, EventArgs e)
		{
			var top = (Height - this.textBox.Size.Height) / 2;
			textBox.Location = new Point(baseUpDownText.Location.X, top);
			baseUpDownText.Location = new Point(baseUpDownText.Location.X, TwUtil.GetDPIScaledValue(6));
			ButtonUpRect = GetUpButtonRectangle();
			ButtonDownRect = GetDownButtonRectangle();
		}
		/// <summary>
		/// The native window is created at the DPI-scaled height from the start.
		/// </summary>
		protected override CreateParams CreateParams
		{
			[SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
			get
			{
				CreateParams cp = base.CreateParams;
				cp.Height = TwUtil.GetDPIScaledValue(32);
				return cp;
			}

		}

		/// <summary>
		/// Removing before adding avoids double subscriptions when the handle is recreated; the
		/// text box's MouseEnter shares Parent_MouseEnter, so entering it clears the hover fills.
		/// This needs a parent to exist.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			this.Parent.MouseEnter -= new EventHandler(Parent_MouseEnter);
			this.Parent.MouseEnter += new EventHandler(Parent_MouseEnter);
			this.textBox.MouseEnter -= new EventHandler(Parent_MouseEnter);
			this.textBox.MouseEnter += new EventHandler(Parent_MouseEnter);
		}
		/// <summary>
		/// Removes the parent subscription so the parent keeps no reference to this control through
		/// it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.Parent != null)
				this.Parent.MouseEnter -= new EventHandler(Parent_MouseEnter);
			base.Dispose(disposing);
		}
		/// <summary>
		/// Every bounds change, including layout and designer sizing, ends at the scaled height of
		/// 32 whatever height was requested.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			height = TwUtil.GetDPIScaledValue(32);
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (baseUpDownText != null) // Mono's base constructor already resizes
				baseUpDownText.Location = new Point(baseUpDownText.Location.X, 6);
			if (baseUpDownText != null && IsMono) // Mono lays out no hidden child and keeps an up-down at its font's height
			{
				// Places the spinner flush right and stretches the edit up to it by hand, then
				// runs the location handler directly to move the text box and the rectangles.
				baseUpDownButtons.Left = ClientSize.Width - baseUpDownButtons.Width;
				baseUpDownText.Width = baseUpDownButtons.Left;
				BaseUpDownText_LocationChanged(baseUpDownText, e);
			}
			// Restores the fixed scaled height after the base layout.
			this.Height = TwUtil.GetDPIScaledValue(32);
		}

		/// <summary>
		/// Replaces the base background painting with plain white, matching the white text box.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			e.Graphics.Clear(Color.White);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
			e.Graphics.Clear(Color.White);
			PaintBorder(e);
			PaintArrows(e);
		}

		/// <summary>
		/// The top half of the spinner at full width; with a 30 high spinner each half is 15 high,
		/// the up one at y 0 and the down one at y 16, leaving a 1 pixel gap.
		/// </summary>
		private Rectangle GetUpButtonRectangle()
		{
			int buttonHeight = (int)(baseUpDownButtons.Height / 2f);
			return new Rectangle(
				baseUpDownButtons.Location.X,
				0,
				baseUpDownButtons.Width,
				buttonHeight);
		}

		private Rectangle GetDownButtonRectangle()
		{
			int buttonHeight = (int)(baseUpDownButtons.Height / 2f);
			return new Rectangle(
				baseUpDownButtons.Location.X,
				buttonHeight + 1,
				baseUpDownButtons.Width,
				buttonHeight);
		}

		/// <summary>
		/// Centres the image by subtracting 5 from the spinner's midpoint, so a 16 wide spinner at
		/// X gives X + 3; y is a quarter of the half height, so a 30 high spinner gives 15 / 2 / 2
		/// = 3 with integer division.
		/// </summary>
		private Point GetUpButtonLocation()
		{

			int x = baseUpDownButtons.Location.X + GetUpButtonRectangle().Width / 2 - 5;
			int y = (int)(baseUpDownButtons.Height / 2f) / 2 / 2;
			return new Point(x, y);
		}

		/// <summary>
		/// Places the image near the middle of the lower half: with a 30 high spinner, y = 15 + 7 -
		/// 3 = 19.
		/// </summary>
		private Point GetDownButtonLocation()
		{

			int x = baseUpDownButtons.Location.X + GetDownButtonRectangle().Width / 2 - 5;
			int height = (int)(baseUpDownButtons.Height / 2f);
			int y = height + height / 2 - 3;
			return new Point(x, y);
		}

		/// <summary>
		/// Fills the hovered half in light grey beneath the images, which are drawn at their own
		/// size at the computed points.
		/// </summary>
		private void PaintArrows(PaintEventArgs e)
		{
			Brush hoverBrush = new SolidBrush(Color.LightGray);
			if (ButtonUpHover)
			{
				e.Graphics.FillRectangle(hoverBrush, ButtonUpRect);
			}
			if (ButtonDownHover)
			{
				e.Graphics.FillRectangle(hoverBrush, ButtonDownRect);
			}
			hoverBrush.Dispose();
			e.Graphics.DrawImage(TALBEVANResources.NumInputUp, GetUpButtonLocation());
			e.Graphics.DrawImage(TALBEVANResources.NumInputDown, GetDownButtonLocation());
		}

		/// <summary>
		/// A 1 pixel pen on the outermost pixels, with the size reduced by 1 so the right and
		/// bottom edges stay visible.
		/// </summary>
		private void PaintBorder(PaintEventArgs e)
		{
			var g = e.Graphics;
			var borderBrush = new SolidBrush(style.GetControlBorderColor());
			using (var p = new Pen(borderBrush, 1f))
			{
				g.DrawRectangle(p, 0, 0, this.Width-1, this.Height-1);
			}
			borderBrush.Dispose();
		}

		/// <summary>
		/// Hit-tests the cursor position against the rectangles; the base UpButton and DownButton
		/// step by Increment within Minimum and Maximum, and the resulting value change refreshes
		/// the text.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);

			if (this.ButtonUpRect.Contains(this.PointToClient(Cursor.Position)))
			{
				this.UpButton();
			}
			if (this.ButtonDownRect.Contains(this.PointToClient(Cursor.Position)))
			{
				this.DownButton();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left && IsMono) // Mono's UpDownBase raises no MouseClick
				OnMouseClick(e);
		}

		/// <summary>
		/// Each branch clears the other flag, so at most one fill is drawn; the control repaints on
		/// every move.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (this.ButtonUpRect.Contains(this.PointToClient(Cursor.Position)))
			{
				this.ButtonDownHover = false;
				this.ButtonUpHover = true;
			}
			else
				this.ButtonUpHover = false;

			if (this.ButtonDownRect.Contains(this.PointToClient(Cursor.Position)))
			{
				this.ButtonUpHover = false;
				this.ButtonDownHover = true;
			}
			else
				this.ButtonDownHover = false;

			this.Invalidate();
		}
		/// <summary>
		/// Clears both hover fills; it runs on entering the parent or the text box, and on leave,
		/// capture change and focus loss.
		/// </summary>
		private void UpdateMouse()
		{
			this.ButtonUpHover = false;
			this.ButtonDownHover = false;
			this.Invalidate();
		}
		private void Parent_MouseEnter(object sender, EventArgs e)
		{
			this.UpdateMouse();
		}
		/// <summary>
		/// Commits or reverts the typed text before the hover fills are cleared.
		/// </summary>
		protected override void OnLeave(EventArgs e)
		{
			ValidateValue();
			this.UpdateMouse();
			base.OnLeave(e);
		}
		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			this.UpdateMouse();
			base.OnMouseCaptureChanged(e);
		}
		protected override void OnLostFocus(EventArgs e)
		{
			this.UpdateMouse();
			base.OnLostFocus(e);
		}
		private void TextBox_MouseEnter(object sender, EventArgs e)
		{
			UpdateMouse();
		}
	}
}
