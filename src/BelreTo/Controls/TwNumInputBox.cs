/*
 * Provides an integer entry box drawn as a custom control: a borderless inner text box holds the
 * number as text, and the control paints a border and up and down arrow images at its right edge.
 * The text is the only store of the value: GetValue parses it, falling back to 0, and SetValue,
 * the wheel handlers and the arrow clicks all work by rewriting it. Each text change passes
 * through TextBox_TextChanged, which raises OnValueChanged unless SetValue started the change.
 * Arrow rectangles are set when the handle is created, and the hover flags set by mouse moves are
 * cleared by the leave, focus and mouse-enter handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using BelreTo.Properties;
using BelreTo.Styles;

namespace BelreTo.Controls
{
	internal class TwNumInputBox : Control
	{
		#region /** Attributes **/

		/// <summary>
		/// Layout constants in pixels: the text box starts 6 from the left edge, and each arrow
		/// image is 12 by 12, inset 4 from the right and from the top or bottom edge.
		/// </summary>
		private const int TextBoxOffsetX = 6;
		private const int ButtonHeight = 12;
		private const int ButtonWidth = 12;
		private const int ButtonOffset = 4;

		/// <summary>
		/// SetValue clears this while it rewrites the text, so the nested TextChanged does not
		/// raise OnValueChanged.
		/// </summary>
		private bool enabledEvents = true;

		/// <summary>
		/// Hit and hover areas for the arrows, set only in OnHandleCreated from the size at that
		/// moment; for a 113 by 32 control the up rectangle is (94, 1, 17, 14) and the down one is
		/// (94, 15, 17, 15).
		/// </summary>
		private Rectangle ButtonUpRect;
		private Rectangle ButtonDownRect;
		/// <summary>
		/// Hover flags read by PaintArrows; OnMouseMove clears the other flag whenever it sets one,
		/// so at most one is set, and it repaints on every move.
		/// </summary>
		private bool ButtonUpHover;
		private bool ButtonDownHover;

		private ITwStyle style = new TwDefaultStyle();
		#endregion
		#region /** Events **/
		/// <summary>
		/// Handlers for OnValueChanged are stored here under valueChangedEventKey, and
		/// RaiseValueChanged reads the combined delegate back.
		/// </summary>
		protected EventHandlerList valueChangedEventDelegates = new EventHandlerList();
		private static readonly object valueChangedEventKey = new object();
		#endregion
		#region /** Components **/
		private System.ComponentModel.IContainer components;
		private TwInternalTextBox textBox;
		#endregion
		#region /** Properties **/
		/// <summary>
		/// Reads and writes go through GetValue and SetValue, so setting this property from code
		/// raises no OnValueChanged.
		/// </summary>
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[Bindable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Value
		{
			get
			{
				return this.GetValue();
			}
			set
			{
				this.SetValue(value);
			}
		}
		/// <summary>
		/// Reports the inner text box's focus, since the text box takes the keyboard input.
		/// </summary>
		[Browsable(false)]
		public override bool Focused
		{
			get
			{
				return this.textBox.Focused;
			}
		}
		#endregion

		public event EventHandler OnValueChanged
		{
			add
			{
				this.valueChangedEventDelegates.AddHandler(valueChangedEventKey, value);
			}

			remove
			{
				this.valueChangedEventDelegates.RemoveHandler(valueChangedEventKey, value);
			}
		}
		/// <summary>
		/// InitializeComponent must run first because it creates textBox, which the layout call and
		/// the subscriptions below use.
		/// </summary>
		public TwNumInputBox()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
				ControlStyles.Selectable | ControlStyles.UserMouse |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer, true);

			this.InitializeComponent();
			this.BackColor = Color.White;

			this.SetTextBoxLocationSize();
			this.SetSmallButtonLocationSize();

			this.textBox.TextChanged += new EventHandler(TextBox_TextChanged);
			this.textBox.MouseWheel += new MouseEventHandler(TextBox_MouseWheel);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			// Removing before adding keeps a single subscription when the handle is recreated;
			// this needs the control to have a parent already.
			this.Parent.MouseEnter -= new EventHandler(Parent_MouseEnter);
			this.Parent.MouseEnter += new EventHandler(Parent_MouseEnter);

			this.SetTextBoxLocationSize();
			this.SetSmallButtonLocationSize();
            this.textBox.Font = this.Font;
			this.textBox.MouseEnter += new EventHandler(TextBox_MouseEnter);

			this.ButtonUpRect = new Rectangle(Width - ButtonOffset - ButtonWidth - 3, 1, 17, ButtonHeight + 2);
			this.ButtonDownRect = new Rectangle(Width - ButtonOffset - ButtonWidth - 3, Height - ButtonHeight - ButtonOffset - 1, 17, ButtonHeight + 3);
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
		}

		/// <summary>
		/// Text that parses, e.g. "42", sets Value = 42, which rewrites the same text with events
		/// off, and then OnValueChanged is raised; text that does not parse, such as a lone "-" or
		/// an empty box, makes Value read 0, so the box is reset to "0".
		/// </summary>
		void TextBox_TextChanged(object sender, EventArgs e)
		{
			int i;
			if (int.TryParse(this.textBox.Text, out i))
			{
				this.Value = i;
				this.RaiseValueChanged(e);
			}
			else
			{
				this.textBox.Text = Value.ToString();
			}
		}

		private void RaiseValueChanged(EventArgs e)
		{
			if (this.enabledEvents)
			{
				// The entry is null when no handler was added or all were removed.
				EventHandler eh = (EventHandler)this.valueChangedEventDelegates[valueChangedEventKey];
				if (eh != null)
				{
					eh(this, e);
				}
			}
		}

		private void SetSmallButtonLocationSize()
		{

		}

		/// <summary>
		/// Leaves a 2 pixel margin above and below and 25 pixels on the right for the arrows; at
		/// 113 by 32 this gives an 88 by 28 box at (6, 4).
		/// </summary>
		private void SetTextBoxLocationSize()
		{
			this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox.Size = new Size(Width - ButtonWidth - 13, Height - 4);
			var top = (Height - this.textBox.Size.Height) / 2;
			this.textBox.Location = new Point(TextBoxOffsetX, top + 2);
		}

		/// <summary>
		/// Only the text box follows a resize; the arrow rectangles keep the values from
		/// OnHandleCreated.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			this.SetTextBoxLocationSize();
			this.SetSmallButtonLocationSize();
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.CompositingQuality = CompositingQuality.HighQuality;

			base.OnPaint(e);
			this.PaintBorder(e);
			this.PaintArrows(e);
		}

		/// <summary>
		/// Deltas smaller than one notch (120) in either direction are ignored, and a multi-notch
		/// delta such as 240 still steps by only one.
		/// </summary>
		void TextBox_MouseWheel(object sender, MouseEventArgs e)
		{
			if (e.Delta >= 120)
				this.IncreaseValue();
			else if (e.Delta <= -120)
				this.DecreaseValue();
		}

		/// <summary>
		/// Same stepping as TextBox_MouseWheel, for wheel input over the control outside the text
		/// box.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (e.Delta >= 120)
				this.IncreaseValue();
			else if (e.Delta <= -120)
				this.DecreaseValue();
		}

		/// <summary>
		/// Parses the current text, falling back to 0, and writes the result back; the TextChanged
		/// handler then takes the new value and raises OnValueChanged.
		/// </summary>
		private void DecreaseValue()
		{
			int value;
			int.TryParse(this.textBox.Text, out value);
			this.textBox.Text = (value - 1).ToString();
		}

		private void IncreaseValue()
		{
			int value;
			int.TryParse(this.textBox.Text, out value);
			this.textBox.Text = (value + 1).ToString();
		}

		/// <summary>
		/// A 1.5 pixel pen drawn from (1, 1) with the width and height reduced by 3 keeps the
		/// stroke inside the client area.
		/// </summary>
		private void PaintBorder(PaintEventArgs e)
		{
			var g = e.Graphics;
			var borderBrush = new SolidBrush(style.GetControlBorderColor());
			using (var p = new Pen(borderBrush, 1.5f))
			{
                g.DrawRectangle(p, 1, 1, this.Width-3,this.Height-3);
			}
			borderBrush.Dispose();
		}

		/// <summary>
		/// Hover fills use the rectangles from OnHandleCreated, while the images are placed from
		/// the current size, 4 pixels in from the right and from the top or bottom.
		/// </summary>
		private void PaintArrows(PaintEventArgs e)
		{
			Brush hoverBrush = new SolidBrush(style.GetControlBorderColor());

			if (this.ButtonUpHover)
			{
				e.Graphics.FillRectangle(hoverBrush, ButtonUpRect);
			}

			if (this.ButtonDownHover)
			{
				e.Graphics.FillRectangle(hoverBrush, ButtonDownRect);
			}

			hoverBrush.Dispose();

			e.Graphics.DrawImage(TALBEVANResources.NumInputUp,
				Width - ButtonOffset - ButtonWidth,
				ButtonOffset,
				ButtonWidth,
				ButtonHeight);

			e.Graphics.DrawImage(TALBEVANResources.NumInputDown,
				Width - ButtonOffset - ButtonWidth,
				Height - ButtonHeight - ButtonOffset,
				ButtonWidth,
				ButtonHeight);
		}
		/// <summary>
		/// Lets through digits, '-' anywhere in the text and control keys such as Backspace, and
		/// swallows everything else; a misplaced '-', as in "1-", passes here and is then reset to
		/// "0" by TextBox_TextChanged.
		/// </summary>
		private void textBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (
				Char.IsDigit(e.KeyChar) ||
				(e.KeyChar == '-') ||
				Char.IsControl(e.KeyChar))
				e.Handled = false;
			else
				e.Handled = true;
		}
		private void buttonUp_Click(object sender, EventArgs e)
		{
			if (this.IsEmpty(this.textBox.Text) || !this.IsNumber(this.textBox.Text))
			{
				this.textBox.Text = "0";
				return;
			}
			this.IncreaseValue();
		}

		/// <summary>
		/// Sets the number without raising OnValueChanged: the text write runs the TextChanged
		/// handler with events switched off, the earlier flag is put back, and both controls are
		/// repainted.
		/// </summary>
		public void SetValue(int newValue)
		{

			bool events = this.enabledEvents; // a nested call, from TextChanged, keeps the outer call's events off
			this.enabledEvents = false;
			this.textBox.Text = newValue.ToString();
			this.enabledEvents = events;

			this.textBox.Invalidate();
			this.Invalidate();
		}

		/// <summary>
		/// Same as SetValue, which already raises no OnValueChanged.
		/// </summary>
		public void SetValueNoEvent(int newValue)
		{
			this.SetValue(newValue);
		}

		/// <summary>
		/// Returns 0 when the text does not parse as an int, for example when it is empty or out of
		/// int range.
		/// </summary>
		public int GetValue()
		{
			int value;
			int.TryParse(this.textBox.Text, out value);
			return value;
		}

		private bool IsNumber(string text)
		{
			int i;
			return int.TryParse(text, out i);
		}

		private bool IsEmpty(string s)
		{
			return (s == null) || (s == string.Empty);
		}

		private void buttonDown_Click(object sender, EventArgs e)
		{
			if (this.IsEmpty(this.textBox.Text) || !this.IsNumber(this.textBox.Text))
			{
				this.textBox.Text = "0";
				return;
			}

			this.DecreaseValue();
		}

		/// <summary>
		/// Hit-tests the cursor position rather than e.Location; inside either arrow, empty or
		/// non-numeric text is reset to "0" rather than stepped.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);

			if (this.ButtonUpRect.Contains(this.PointToClient(Cursor.Position)))
			{
				if (this.IsEmpty(this.textBox.Text) || !this.IsNumber(this.textBox.Text))
				{
					this.textBox.Text = "0";
				}
				else
				{
					this.IncreaseValue();
				}
			}

			if (this.ButtonDownRect.Contains(this.PointToClient(Cursor.Position)))
			{
				if (this.IsEmpty(this.textBox.Text) || !this.IsNumber(this.textBox.Text))
				{
					this.textBox.Text = "0";
					return;
				}

				this.DecreaseValue();
			}
		}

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
		/// Clears both hover fills; it runs when the mouse enters the parent or the text box, so
		/// moving off an arrow removes the highlight, and on leave, capture change and focus loss.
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

		protected override void OnLeave(EventArgs e)
		{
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
			this.UpdateMouse();
		}

		private void buttonUp_MouseMove(object sender, MouseEventArgs e)
		{
		}

		private void buttonUp_MouseLeave(object sender, EventArgs e)
		{
		}

		private void buttonDown_MouseMove(object sender, MouseEventArgs e)
		{
		}

		private void buttonDown_MouseLeave(object sender, EventArgs e)
		{
		}
		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Unsubscribing stops the parent from keeping this control reachable through the
			// handler.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				if (this.Parent != null)
					this.Parent.MouseEnter -= new EventHandler(Parent_MouseEnter);
			}
			base.Dispose(disposing);
		}
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox = new TwInternalTextBox();
			this.SuspendLayout();
			// 
			// textBox
			// 
			this.textBox.AutoSize = false;
			this.textBox.BorderStyle = BorderStyle.None;
			this.textBox.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(238)));
			this.textBox.Location = new Point(6, 8);
			this.textBox.Margin = new Padding(3, 10, 3, 3);
			this.textBox.Name = "textBox";
			this.textBox.Size = new Size(88, 17);
			this.textBox.TabIndex = 1;
			this.textBox.KeyPress += new KeyPressEventHandler(this.textBox_KeyPress);
			// 
			// TALBEVANNumInputBox
			// 
			this.Controls.Add(this.textBox);
			this.Name = "TALBEVANNumInputBox";
			this.Size = new Size(113, 32);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
