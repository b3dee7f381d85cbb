/*
 * Lays out and runs the dialog body that TwMessageBox fills in. The caller sets Message, Buttons
 * and MessageIcon before showing the form, and OnLoad turns them into the label text, the icon
 * column, a row of styled buttons and a final window size. The table has three rows: a 20-pixel
 * top gap, the message beside its icon, and a 52-pixel button strip. Its three columns hold the
 * icon, the text and a 10-pixel right margin. Each button click stores one of two prepared
 * DialogResult values and closes the form, and ConfigureButtons decides which values those are.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Styles;
using BelreTo.Properties;


namespace BelreTo.Forms
{
    public partial class TwMessageBoxForm : TwForm
    {
        private bool IsClosed = false;
        /// <summary>
        /// The setters are internal, so only code in this assembly can fill the dialog; all three
        /// values are read in OnLoad, so changes made after the form loads have no effect.
        /// </summary>
        public Bitmap MessageIcon { get; internal set; }
        public string Message { get; internal set; }
        public MessageBoxButtons Buttons { get; internal set; }
        public MessageBoxDefaultButton DefaultButton { get; internal set; }

        /// <summary>
        /// These are the results returned by the two click handlers; they start as OK/Cancel, and
        /// ConfigureButtons switches them to Yes/No or Retry/Cancel where those are asked for.
        /// </summary>
        private DialogResult dialogResultNO = DialogResult.Cancel;
        private DialogResult dialogResultOK = DialogResult.OK;

        /// <summary>
        /// TwMessageBox replaces this after construction when a shared style is set. The
        /// constructor's font below therefore always comes from this default style, while the
        /// buttons made in ConfigureButtons use whichever style is current at load.
        /// </summary>
        public ITwStyle Style = new TwDefaultStyle();

        public TwMessageBoxForm()
        {
            InitializeComponent();
            IsClosed = false;

            this.Font = new System.Drawing.Font(Style.GetFontFamily(), 8.5f, System.Drawing.FontStyle.Regular);
            table.CellPaint += new TableLayoutCellPaintEventHandler(Table_CellPaint);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            IsClosed = true;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            IsClosed = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            int totalBtnWidth;
            // Cleared so the form doesn't start with a stale result; the click handlers set the
            // real one.
            DialogResult = DialogResult.None;
            lblMessage.Text = Message;
            pbIcon.BackColor = Color.White;

            if (MessageIcon != null)
            {
                pbIcon.BackgroundImage = MessageIcon;
                pbIcon.BackgroundImageLayout = ImageLayout.Zoom;
            }
            else
            {
                // Without an icon, the 80-pixel icon column shrinks to 10, and CalculateSize adds
                // that 10 back as the left margin.
                table.ColumnStyles[0].Width = 10;
            }

            // Buttons are created first because CalculateSize needs their total width, and the
            // form is centered only after its final size is known.
            totalBtnWidth = ConfigureButtons();
            CalculateSize(totalBtnWidth);
            // Button1 is the confirm button, added last; Button2 the one added before it
            int defaultIndex = buttonFlowPanel.Controls.Count - 1 - (int)DefaultButton / (int)MessageBoxDefaultButton.Button2;
            if (defaultIndex >= 0)
                ActiveControl = buttonFlowPanel.Controls[defaultIndex];

            CenterToScreen();

            base.OnLoad(e);
        }

        /// <summary>
        /// Widens the form by the difference between the wrapped text width (capped at 800) and the
        /// label's current width, plus the icon column. Example: text measuring 300 by 40, a
        /// 120-wide label and an 80-pixel column add 300 - 120 + 80 = 260 to the width. With the
        /// button strip at its designed 52 pixels, the height becomes 40 + 156 = 196. The button
        /// total only sets a minimum width.
        /// </summary>
        private void CalculateSize(int buttonTotalWidth)
        {
            Size textSize = TextRenderer.MeasureText(this.Message, this.Font, new Size(800, 600), TextFormatFlags.WordBreak);
            this.Width += Math.Min(textSize.Width, 800) - lblMessage.Width + (int)table.ColumnStyles[0].Width;
            if (this.Width < buttonTotalWidth)
            {
                this.Width = buttonTotalWidth;
            }
            this.Height = textSize.Height + (buttonFlowPanel.Height * 3);
        }

        private int ConfigureButtons()
        {
            const int space = 10;
            int totWidth = 0;
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            // buttonFlowPanel flows right to left, so the first button added (No or Cancel) ends
            // up rightmost and the confirm-styled button sits to its left.
            if (Buttons == MessageBoxButtons.YesNo)
            {
                dialogResultOK = DialogResult.Yes;
                dialogResultNO = DialogResult.No;

                TwButton noButton = new TwButton();
                noButton.SetTwStyle(Style);
                noButton.Text = TALBEVANResources.MessageBoxButtonNo;
                noButton.ConfirmButtonStyle = false;
                noButton.Margin = new Padding(space, space, 0, 0);
                noButton.Click += new EventHandler(NoButton_Click);

                buttonFlowPanel.Controls.Add(noButton);

                TwButton okButton = new TwButton();
                okButton.SetTwStyle(Style);
                okButton.Text = TALBEVANResources.MessageBoxButtonYes;
                okButton.ConfirmButtonStyle = true;
                okButton.Margin = new Padding(space, space, 0, 0);
                okButton.Click += new EventHandler(OkButton_Click);

                buttonFlowPanel.Controls.Add(okButton);

                // Each button counts its left margin plus an equal gap. For example, a 75-wide
                // button gives (10 + 75 + 10) * 2 = 190, using the second button's width for both.
                totWidth += (space + okButton.Width + space) * 2; // NO button & OK button width calculation
            }
            else if (Buttons == MessageBoxButtons.RetryCancel || Buttons == MessageBoxButtons.OKCancel)
            {
                dialogResultOK = Buttons == MessageBoxButtons.OKCancel ? DialogResult.OK : DialogResult.Retry;
                dialogResultNO = DialogResult.Cancel;

                TwButton noButton = new TwButton();
                noButton.SetTwStyle(Style);
                noButton.Text = TALBEVANResources.MessageBoxButtonCancel;
                noButton.ConfirmButtonStyle = false;
                noButton.Margin = new Padding(space, space, 0, 0);
                noButton.Click += new EventHandler(NoButton_Click);

                buttonFlowPanel.Controls.Add(noButton);

                TwButton okButton = new TwButton();
                okButton.SetTwStyle(Style);
                okButton.Text = Buttons == MessageBoxButtons.OKCancel ? TALBEVANResources.MessageBoxButtonOk : TALBEVANResources.MessageBoxButtonRetry;
                okButton.ConfirmButtonStyle = true;
                okButton.Margin = new Padding(space, space, 0, 0);
                okButton.Click += new EventHandler(OkButton_Click);

                buttonFlowPanel.Controls.Add(okButton);

                totWidth += (space + okButton.Width + space) * 2; // Retry or OK button & Cancel button width calculation
            }
            else
            {
                // Any other value, OK among them, gets a single OK button whose click
                // returns dialogResultOK, which is still DialogResult.OK.
                TwButton btn = new TwButton();
                btn.SetTwStyle(Style);
                btn.Text = TALBEVANResources.MessageBoxButtonOk;
                btn.ConfirmButtonStyle = true;
                btn.Margin = new Padding(space, space, 0, 0);
                btn.Click += new EventHandler(OkButton_Click);

                buttonFlowPanel.Controls.Add(btn);

                totWidth += space + btn.Width + space; // OK button width calculation

            }
            this.ResumeLayout(false);

            return totWidth;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            DialogResult = dialogResultOK;
            Close();
        }

        private void NoButton_Click(object sender, EventArgs e)
        {
            DialogResult = dialogResultNO;
            Close();
        }

        /// <summary>
        /// Paints the top gap and the message row white behind the icon and label, and leaves the
        /// button row (row 2) in the form's own background.
        /// </summary>
        void Table_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
        {
            if (e.Row <= 1)
            {
                e.Graphics.FillRectangle(Brushes.White, e.CellBounds);
            }
        }

        /// <summary>
        /// Maps icons to system icons the same way TwMessageBox.GetIcon maps them to bitmaps, with
        /// Information as the fallback.
        /// </summary>
        private System.Drawing.Icon GetIcon(MessageBoxIcon icon)
        {
            System.Drawing.Icon ret = System.Drawing.SystemIcons.Information;

            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    ret = System.Drawing.SystemIcons.Error;
                    break;
                case MessageBoxIcon.Exclamation:
                    ret = System.Drawing.SystemIcons.Warning;
                    break;

            }

            return ret;
        }
    }
}
