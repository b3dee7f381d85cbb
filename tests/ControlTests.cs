/*
 * Covers the custom WinForms controls: the button's colour states, the check box and toggle
 * switch, the track bar's key, wheel and drag handling, the text box wrapper, both numeric input
 * boxes, the combo box and the divider. Most handlers are invoked directly through reflection
 * rather than through real input. Controls that paint are first placed on a host form. RedStyle
 * makes every colour red, so any colour taken from a style can be told apart from the defaults.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Styles;
using BelreTo.Utils;
using Xunit;

namespace BelreTo.Tests
{
    /// <summary>
    /// Only the colours differ from the default style; the font family is borrowed from it.
    /// </summary>
    internal class RedStyle : ITwStyle
    {
        public FontFamily GetFontFamily() { return new TwDefaultStyle().GetFontFamily(); }
        public Color GetControlForeColor() { return Color.Red; }
        public Color GetControlDisabledColor() { return Color.Red; }
        public Color GetControlBorderColor() { return Color.Red; }
        public Color GetControlBorderDarkColor() { return Color.Red; }
        public Color GetListItemSelectionColor() { return Color.Red; }
        public Color GetControlHighlightColor() { return Color.Red; }
        public Color GetControlHighlightDarkColor() { return Color.Red; }
        public Color GetButtonNormalColor() { return Color.Red; }
        public Color GetButtonTextNormalColor() { return Color.Red; }
        public Color GetSideBarMouseOver() { return Color.Red; }
        public Color GetButtonTextHighlightlColor() { return Color.Red; }
        public Color GetFlatTabPageColor() { return Color.Red; }
    }

    public class ButtonTests
    {
        [Fact]
        public void ConfirmAndNormalStylesDisabledColoursAndHandedStyle()
        {
            TwButton button = new TwButton();
            // A new button starts in the confirm style, with the highlight colour behind white
            // text.
            Assert.Equal(new TwDefaultStyle().GetControlHighlightColor(), button.BackColor);
            Assert.Equal(Color.White, button.ForeColor);

            button.ConfirmButtonStyle = false;
            // The normal style uses a fixed Silver, not a style colour, with the style's normal
            // text colour.
            Assert.Equal(Color.Silver, button.BackColor);
            Assert.Equal(new TwDefaultStyle().GetButtonTextNormalColor(), button.ForeColor);

            button.Enabled = false;
            // Disabling overrides either style with Gainsboro.
            Assert.Equal(Color.Gainsboro, button.BackColor);

            button.Enabled = true;
            button.ConfirmButtonStyle = true;
            // A new style is applied at once to the back colour and to the flat border.
            button.SetTwStyle(new RedStyle());
            Assert.Equal(Color.Red, button.BackColor);
            Assert.Equal(Color.Red, button.FlatAppearance.BorderColor);
        }
    }

    public class CheckBoxTests
    {
        [Fact]
        public void TextSetsWidthAndClickOrSpaceToggleValue()
        {
            TwCheckBox box = new TwCheckBox();
            box.Text = "A";
            // Width follows the caption. Even a one-letter caption must be wider than 36 pixels
            // scaled for DPI.
            int shortWidth = box.Width;
            box.Text = "A much longer caption";
            Assert.True(box.Width > shortWidth);
            Assert.True(shortWidth > TwUtil.GetDPIScaledValue(36));

            int changes = 0;
            box.OnValueChanged += (s, e) => changes++;
            // A left click and the Space key each toggle the value, but a right click does not, so
            // exactly two change events fire.
            Ui.Call(box, "OnClick", Ui.Left(5, 5));
            Assert.True(box.Value);
            Ui.Call(box, "ProcessCmdKey", new Message(), Keys.Space);
            Assert.False(box.Value);
            Ui.Call(box, "OnClick", Ui.Mouse(MouseButtons.Right, 5, 5));
            Assert.False(box.Value);
            Assert.Equal(2, changes);

            Form host = Ui.Host(box);
            // Painting a checked box on a host must not throw.
            box.Value = true;
            Ui.Paint(box).Dispose();
            host.Close();
        }
    }

    public class ToggleSwitchTests
    {
        [Fact]
        public void ClickTogglesValueAndFiresEvent()
        {
            TwToggleSwitch toggle = new TwToggleSwitch();
            int changes = 0;
            toggle.OnValueChanged += (s, e) => changes++;
            // Each left click flips the value and raises one event.
            Ui.Call(toggle, "OnClick", Ui.Left(5, 5));
            Assert.True(toggle.Value);
            Ui.Call(toggle, "OnClick", Ui.Left(5, 5));
            Assert.False(toggle.Value);
            Assert.Equal(2, changes);
        }
    }

    public class TrackBarTests
    {
        [Fact]
        public void KeysWheelAndDragMoveValueWithOldAndNew()
        {
            // The default range runs from -128 to 128, as the End and Home keys show below.
            TwTrackBar bar = new TwTrackBar { Width = 110 };
            List<Tuple<int, int>> changes = new List<Tuple<int, int>>();
            bar.OnValueChanged += (s, e) => changes.Add(Tuple.Create(e.OldValue, e.NewValue));

            Ui.Call(bar, "OnKeyDown", new KeyEventArgs(Keys.Right));
            // One key step is 25: Right moves from 0 to 25, Down goes back to 0, and the event
            // carries both the old and the new value.
            Assert.Equal(Tuple.Create(0, 25), changes.Last());
            Ui.Call(bar, "OnKeyDown", new KeyEventArgs(Keys.Down));
            Assert.Equal(0, bar.Value);
            // A wheel delta of 240 is two notches. Each notch moves a tenth of the 256-wide range,
            // so 2 * 256 / 10 gives 51 in integer arithmetic.
            Ui.Call(bar, "OnMouseWheel", Ui.Mouse(MouseButtons.None, 0, 0, 240));
            Assert.Equal(2 * 256 / 10, bar.Value);
            Ui.Call(bar, "OnKeyDown", new KeyEventArgs(Keys.End));
            Assert.Equal(128, bar.Value);
            Ui.Call(bar, "OnKeyDown", new KeyEventArgs(Keys.Home));
            Assert.Equal(-128, bar.Value);

            Form host = Ui.Host(bar);
            // The expectation maps 100 pixels onto the 256-wide range. x = 50 gives 50 * 2.56 -
            // 128 = 0, and dragging to x = 100 reaches the maximum of 128.
            Ui.Call(bar, "OnMouseDown", Ui.Left(50, 10));
            Assert.Equal((int)(50 * (256f / 100) - 128), bar.Value);
            Ui.Call(bar, "OnMouseMove", Ui.Left(100, 10));
            Assert.Equal(128, bar.Value);
            Ui.Paint(bar).Dispose();
            host.Close();
        }

        [Fact]
        public void ValueIsClampedToRange()
        {
            TwTrackBar bar = new TwTrackBar { MinValue = 0, MaxValue = 10 };
            // The setter clamps in both directions.
            bar.Value = 11;
            Assert.Equal(10, bar.Value);
            bar.Value = -1;
            Assert.Equal(0, bar.Value);
            // Stepping below the minimum stays at it. A wheel delta of 12000, which is 100
            // notches, clamps to the maximum of 10.
            Ui.Call(bar, "OnKeyDown", new KeyEventArgs(Keys.Left));
            Assert.Equal(0, bar.Value);
            Ui.Call(bar, "OnMouseWheel", Ui.Mouse(MouseButtons.None, 0, 0, 12000));
            Assert.Equal(10, bar.Value);
        }
    }

    public class TextBoxTests
    {
        [Fact]
        public void PropertiesAndEventsReachTheInnerBox()
        {
            TwTextBox box = new TwTextBox();
            // The wrapper holds exactly one inner TextBox, which receives the forwarded
            // properties.
            TextBox inner = box.Controls.OfType<TextBox>().Single();
            int textChanges = 0;
            char pressed = ' ';
            Keys down = Keys.None;
            box.TextChanged += (s, e) => textChanges++;
            box.KeyPress += (s, e) => pressed = e.KeyChar;
            box.KeyDown += (s, e) => down = e.KeyCode;

            box.Text = "hello";
            Assert.Equal("hello", inner.Text);
            // Setting Text raises the wrapper's TextChanged exactly once.
            Assert.Equal(1, textChanges);
            // Key events raised on the inner box reappear on the wrapper.
            Ui.Call(inner, "OnKeyPress", new KeyPressEventArgs('x'));
            Ui.Call(inner, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal('x', pressed);
            Assert.Equal(Keys.Enter, down);

            box.MaxLength = 3;
            Assert.Equal(3, inner.MaxLength);
            // A negative length throws from the inner box and leaves the earlier value of 3 in
            // place.
            Assert.Throws<ArgumentOutOfRangeException>(() => box.MaxLength = -1);
            Assert.Equal(3, box.MaxLength);

            box.ReadOnly = true;
            box.UseSystemPasswordChar = true;
            Assert.True(inner.ReadOnly);
            Assert.True(inner.UseSystemPasswordChar);
            Ui.Paint(box).Dispose();
            // After painting, a read-only box shows the style's disabled colour.
            Assert.Equal(new TwDefaultStyle().GetControlDisabledColor(), box.BackColor);
        }
    }

    public class NumInputBoxNewTests
    {
        /// <summary>
        /// Reaches the private inner text box by its field name.
        /// </summary>
        private static TextBox Inner(TwNumInputBoxNew box) { return Ui.Get<TextBox>(box, "textBox"); }

        /// <summary>
        /// Returns whether the box swallowed the character; Handled set to true means it was
        /// rejected.
        /// </summary>
        private static bool Press(TwNumInputBoxNew box, char c)
        {
            KeyPressEventArgs e = new KeyPressEventArgs(c);
            Ui.Call(Inner(box), "OnKeyPress", e);
            return e.Handled;
        }

        [Fact]
        public void EnterTakesValueInsideRangeAndArrowsStep()
        {
            TwNumInputBoxNew box = new TwNumInputBoxNew { Minimum = -10, Maximum = 100, Width = 100 };
            Form host = Ui.Host(box);
            // The inner box fills most of the width and fits vertically inside the control.
            Assert.True(Inner(box).Width > 50);
            Assert.True(Inner(box).Top >= 0 && Inner(box).Bottom <= box.ClientSize.Height);
            // Digits and the minus sign pass through, while letters and other symbols are
            // swallowed.
            Assert.False(Press(box, '7'));
            Assert.False(Press(box, '-'));
            Assert.True(Press(box, 'a'));
            Assert.True(Press(box, '^'));

            Inner(box).Text = "42";
            // Enter commits the text only when it parses within Minimum..Maximum. 42 is taken, but
            // 420 exceeds 100, so the value stays 42.
            Press(box, '\r');
            Assert.Equal(42, box.Value);
            Inner(box).Text = "420";
            Press(box, '\r');
            Assert.Equal(42, box.Value);

            // The arrows sit at the right edge, the up arrow near the top and the down arrow near
            // the bottom.
            Point up = new Point(box.ClientSize.Width - 8, 3), down = new Point(box.ClientSize.Width - 8, box.ClientSize.Height - 3);
            // The cursor is moved onto the arrow as well as passed in the event, so the click
            // lands there whichever position the control reads.
            Cursor.Position = box.PointToScreen(up);
            Ui.Call(box, "OnMouseUp", Ui.Left(up.X, up.Y));
            // A step updates both the value and the text.
            Assert.Equal(43, box.Value);
            Assert.Equal("43", Inner(box).Text);
            Cursor.Position = box.PointToScreen(down);
            Ui.Call(box, "OnMouseUp", Ui.Left(down.X, down.Y));
            Assert.Equal("42", Inner(box).Text);
            host.Close();
        }

        [Fact]
        public void LeavingValidatesTheText()
        {
            TwNumInputBoxNew box = new TwNumInputBoxNew { Minimum = -10, Maximum = 100 };
            Inner(box).Text = "-5";
            // Leaving commits valid text the way Enter does; out-of-range text is replaced by the
            // last accepted value.
            Ui.Call(box, "OnLeave", EventArgs.Empty);
            Assert.Equal(-5, box.Value);
            Inner(box).Text = "500";
            Ui.Call(box, "OnLeave", EventArgs.Empty);
            Assert.Equal(-5, box.Value);
            Assert.Equal("-5", Inner(box).Text);

            Form host = Ui.Host(box);
            int leaves = 0;
            box.Leave += (s, e) => leaves++;
            // Mouse movement over the host must not raise Leave on the box.
            Ui.Call(host, "OnMouseEnter", EventArgs.Empty);
            Assert.Equal(0, leaves);
            host.Close();
        }
    }

    public class NumInputBoxTests
    {
        [Fact]
        public void TextStaysIntegerAndWheelStepsWithEvent()
        {
            TwNumInputBox box = new TwNumInputBox();
            TextBox inner = box.Controls.OfType<TextBox>().Single();
            int changes = 0;
            box.OnValueChanged += (s, e) => changes++;
            // Setting Value from code raises no event; only user steps do.
            box.Value = 5;
            Assert.Equal(0, changes);
            // A wheel notch of 120 steps the value by one, whether it arrives at the box or at the
            // inner text box.
            Ui.Call(box, "OnMouseWheel", Ui.Mouse(MouseButtons.None, 0, 0, 120));
            Assert.Equal(6, box.Value);
            Ui.Call(inner, "OnMouseWheel", Ui.Mouse(MouseButtons.None, 0, 0, -120));
            Assert.Equal(5, box.Value);
            Assert.Equal(2, changes);
            // Non-numeric text is replaced with an integer rather than kept.
            inner.Text = "abc";
            int parsed;
            Assert.True(int.TryParse(inner.Text, out parsed));

            KeyPressEventArgs letter = new KeyPressEventArgs('q');
            Ui.Call(inner, "OnKeyPress", letter);
            Assert.True(letter.Handled);
        }

        [Fact]
        public void ArrowButtonsStepUnderTheCursor()
        {
            TwNumInputBox box = new TwNumInputBox();
            Form host = Ui.Host(box);
            box.Value = 3;
            // The arrow areas lie near the right edge: 5 pixels from the top steps up, and 5
            // pixels from the bottom steps down.
            Cursor.Position = box.PointToScreen(new Point(box.Width - 8, 5));
            Ui.Call(box, "OnMouseClick", Ui.Left(box.Width - 8, 5));
            Assert.Equal(4, box.Value);
            Cursor.Position = box.PointToScreen(new Point(box.Width - 8, box.Height - 5));
            Ui.Call(box, "OnMouseClick", Ui.Left(box.Width - 8, box.Height - 5));
            Assert.Equal(3, box.Value);
            host.Close();
        }
    }

    public class ComboBoxTests
    {
        [Fact]
        public void PromptUntilChosenOwnerDrawnAndFixedBackColour()
        {
            TwComboBox combo = new TwComboBox { PromptText = "  Choose  " };
            // The prompt is stored trimmed.
            Assert.Equal("Choose", combo.PromptText);
            Assert.Equal(DrawMode.OwnerDrawFixed, combo.DrawMode);
            Assert.Equal(ComboBoxStyle.DropDownList, combo.DropDownStyle);
            // The back colour stays the fixed grey whatever is assigned.
            combo.BackColor = Color.Red;
            Assert.Equal(TwUtil.GetColorFromHex("#D7D7D7"), combo.BackColor);

            combo.Items.AddRange(new object[] { "A4", "Letter" });
            // Selecting an item replaces the prompt with its string form, so the integer 300 shows
            // as "300"; clearing the selection gives an empty prompt.
            combo.SelectedIndex = 1;
            Assert.Equal("Letter", combo.PromptText);
            combo.Items.Add(300);
            combo.SelectedIndex = 2;
            Assert.Equal("300", combo.PromptText);
            combo.SelectedIndex = -1;
            Assert.Equal("", combo.PromptText);

            using (Bitmap bmp = new Bitmap(100, 20))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Owner-drawing the first item into an off-screen bitmap must not throw.
                Ui.Call(combo, "OnDrawItem", new DrawItemEventArgs(g, combo.Font, new Rectangle(0, 0, 100, 20), 0, DrawItemState.None));
            }
            Form host = Ui.Host(combo);
            Ui.Paint(combo).Dispose();
            host.Close();
        }
    }

    public class DeviderTests
    {
        [Fact]
        public void OrientationLengthAndThicknessSetSize()
        {
            TwDevider devider = new TwDevider { Orientation = TALBEVANOrientation.Horizontal, Length = 100, Thickness = 3 };
            // Length is scaled for DPI along the orientation, while Thickness is used as given.
            Assert.Equal(new Size(TwUtil.GetDPIScaledValue(100), 3), devider.Size);
            devider.Orientation = TALBEVANOrientation.Vertical;
            Assert.Equal(new Size(3, TwUtil.GetDPIScaledValue(100)), devider.Size);
            // Size follows Orientation, Length and Thickness, so a direct Size assignment is
            // overridden.
            devider.Size = new Size(50, 50);
            Assert.Equal(new Size(3, TwUtil.GetDPIScaledValue(100)), devider.Size);

            // at 150 %, the designer reads Length back and sets it again on each reload
            System.Reflection.FieldInfo factor = typeof(TwUtil).GetField("scalingFactor", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            object screenFactor = factor.GetValue(null);
            // scalingFactor is private and static, so it is swapped through reflection and
            // restored in finally for the other tests.
            factor.SetValue(null, 1.5f);
            try
            {
                // Reading Length must give back the unscaled value. Otherwise each round trip
                // would scale again, turning 100 into 150 and then 225, instead of staying at 150.
                devider.Length = devider.Length;
                devider.Length = devider.Length;
                Assert.Equal(new Size(3, 150), devider.Size);
            }
            finally
            {
                factor.SetValue(null, screenFactor);
            }
        }
    }
}
