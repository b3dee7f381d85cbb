/*
 * Builds a custom title bar on top of SizableForm: a panel holding the icon, the caption label and
 * minimize, maximize and close picture boxes, above ContainterForm for the content. Setting
 * FormBorderStyle records the requested style in FormBorderStyleExt, which drives SizableForm's
 * resize hit testing, while the real border stays None. OnResize and the Text setter size the
 * container and the caption. OnLoad shows only the buttons that MinimizeBox and MaximizeBox allow.
 * The title-bar mouse handlers drag, maximize, minimize or close the form, and translation and
 * style propagation follow the same steps as TwBlankForm.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Resources;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Styles;
using BelreTo.Utils;
using TwLanguage;
using System.Security.Permissions;

namespace BelreTo.Forms
{
    public class TwForm : SizableForm
    {

        public TwLanguageComponent LanguageComponent { get; set; }

        #region  Tw member variables and properties

        private bool showTitleBar = true;
        private ITwStyle TwStyle = new TwDefaultStyle();

        /// <summary>
        /// Reading returns the stored style, not the base one, which this class keeps at None.
        /// </summary>
        public new FormBorderStyle FormBorderStyle
        {
            get
            {
                return FormBorderStyleExt;
            }
            set
            {
                FormBorderStyleExt = value;

                // Set border style to none for prevent inherited form resizes the 
                //   non client area after event resize or maximizing.
                base.FormBorderStyle = FormBorderStyle.None;
            }
        }

        /// <summary>
        /// Gets or sets the location of the form at run time.
        /// </summary>
        public new FormStartPosition StartPosition
        {
            get
            {
                return base.StartPosition;
            }
            set
            {
                base.StartPosition = value;
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ShowTitleBar
        {
            // With the bar shown, ContainterForm docks to the bottom and UpdateFormSize gives it
            // exactly the height left under the bar; with the bar hidden it fills the form.
            get { return showTitleBar; }
            set
            {
                showTitleBar = value;
                TopPanel.Visible = showTitleBar;

                // Update container form's docking.
                if (showTitleBar)
                    ContainterForm.Dock = DockStyle.Bottom;
                else
                    ContainterForm.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// Gets or sets the text title caption of the form.
        /// </summary>
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                formTitle.Text = value;
                // The caption is as wide as the form minus 150 DPI-scaled pixels, which leaves
                // room for the buttons on the right.
                formTitle.Size = new Size(Width - TwUtil.GetDPIScaledValue(150), formTitle.Height);
            }
        }

        /// <summary>
        /// Icon of the form.
        /// </summary>
        public new Icon Icon
        {
            get
            {
                return base.Icon;
            }
            set
            {
                base.Icon = value;
                // The title-bar picture box shows the icon as a bitmap stretched over 24×24.
                windowIcon.BackgroundImage = Icon.ToBitmap();
            }
        }


        #endregion  Tw member variables and properties

        #region  Constructors

        public TwForm()
            : base()
        {
            InitializeComponent();

            // Keeps the system frame off, so the painted border and this title bar are the only
            // chrome.
            base.FormBorderStyle = FormBorderStyle.None;

            TopPanel.BackColor = Color.White;

            // The caption label covers part of the panel, so it gets the same drag and
            // double-click handlers that the designer wires to TopPanel.
            formTitle.MouseDown += new MouseEventHandler(titleBarPanel_MouseDown);
            formTitle.MouseUp += new MouseEventHandler(titleBarPanel_MouseUp);
            formTitle.MouseMove += new MouseEventHandler(titleBarPanel_MouseMove);
            formTitle.MouseDoubleClick += new MouseEventHandler(titleBarPanel_MouseDoubleClick);
        }

        private void UpdateControlsScaling()
        {
            // Caption x is 10 without an icon and 32 with one, times the DPI factor; at a factor
            // of 1.5 with an icon it lands at 48.
            int x = 10;
            if (ShowIcon)
            {
                x = 32;
            }
            formTitle.Location = new Point(((int)(x*TwUtil.GetDPIScalingFactor())), formTitle.Location.Y);
        }

        private void UpdateFormSize()
        {
            // SizableForm's constructor resizes the form before this class's InitializeComponent
            // has created TopPanel and formTitle, and OnResize can reach here then, so the null
            // checks are needed.
            if (ContainterForm != null && TopPanel != null)
            {
                // A 708×450 form with padding 1 and a 32-pixel bar gives a 706×416 container.
                var newSize = new Size(Width - Padding.Left - Padding.Right, Height - TopPanel.Height - Padding.Top - Padding.Bottom);
                if (newSize != ContainterForm.Size)
                {
                    ContainterForm.Size = newSize;
                }
            }

            if (formTitle != null)
            {
                formTitle.Size = new Size(Width - TwUtil.GetDPIScaledValue(150), formTitle.Height);
            }
        }

        #endregion  Constructors

        #region  Events

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateFormSize();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // SizableForm's constructor sets MinimizeBox and MaximizeBox to false, so these
            // buttons appear only if the caller turns the flags back on before load.
            windowIcon.Visible = ShowIcon;
            UpdateControlsScaling();

            formMinimizeButton.Visible = MinimizeBox;
            formMinimizeButton.Enabled = MinimizeBox;
            formMaximizeButton.Visible = MaximizeBox;
            formMaximizeButton.Enabled = MaximizeBox;

            // With no maximize button, minimize takes its slot beside close (x 614 in the designer
            // layout), so no gap is left.
            if (!formMaximizeButton.Visible)
            {
                formMinimizeButton.Location = formMaximizeButton.Location;
            }

            UpdateChildComponentTwStyle(Controls);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            LoadTranslation();
        }
        private void LoadTranslation()
        {
            if (LanguageComponent != null)
            {
                LanguageManager.TranslateControls(this, LanguageComponent.RegistryId);
                TranslateConstantClasses();
            }
        }


        #endregion  Events

        #region  Language

        internal void TranslateConstantClasses()
        {
            if (LanguageComponent.TranslationStringsTypes == null)
                return;
            foreach (string className in LanguageComponent.TranslationStringsTypes)
            {
                try
                {
                    Type type = TwForm.GetType(className);
                    if (type != null)
                        LanguageManager.TranslateConstantClass(type, LanguageComponent.RegistryId);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("TranslateConstantClasses: " + ex.Message);
                }
            }
        }

        public static Type GetType(string typeName)
        {
            var type = Type.GetType(typeName);
            if (type != null) return type;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = a.GetType(typeName);
                if (type != null)
                    return type;
            }
            return null;
        }
        #endregion  Language


        #region Methods
        /// <summary>
        /// Only SetTwStyle calls made before OnLoad reach the children, since this walk runs once
        /// from OnLoad.
        /// </summary>
        private void UpdateChildComponentTwStyle(Control.ControlCollection controls)
        {
            foreach (Control c in controls)
            {
                if (c.GetType() == typeof(TwFlatTabControl))
                {
                    foreach (Control tabPage in ((TwFlatTabControl)c).TabPages)
                    {
                        UpdateChildComponentTwStyle(tabPage.Controls);
                    }
                }
                else if (c.GetType() == typeof(TwPageView) || c.GetType() == typeof(TwImagePageView))
                {
                    ((TwPageView)c).SetTwStyle(TwStyle);
                }
                else if (c.GetType() == typeof(TwButton))
                {
                    ((TwButton)c).SetTwStyle(TwStyle);
                }

                UpdateChildComponentTwStyle(c.Controls);
            }
        }

        public void SetTwStyle(ITwStyle twStyle)
        {
            this.TwStyle = twStyle;
        }
        #endregion

        #region  Title bar Mouse events and common events

        private MouseButtons GetMouseButton(MouseEventArgs e)
        {
            return e.Button;
        }

        #region  Form Title Buttons

        private void formCloseButton_MouseEnter(object sender, EventArgs e)
        {
            // Close and maximize call Refresh to repaint the new image at once; minimize only
            // swaps its image.
            formCloseButton.Image = Properties.TALBEVANResources.FormButtonCloseMouseOver;
            formCloseButton.Refresh();
        }

        private void formCloseButton_MouseLeave(object sender, EventArgs e)
        {
            formCloseButton.Image = Properties.TALBEVANResources.FromButtonClose;
            formCloseButton.Refresh();
        }

        private void formMaximizeButton_MouseEnter(object sender, EventArgs e)
        {
            formMaximizeButton.Image = Properties.TALBEVANResources.FromButtonMinimizeMaximizeMouseOver;
            formMaximizeButton.Refresh();
        }

        private void formMaximizeButton_MouseLeave(object sender, EventArgs e)
        {
            formMaximizeButton.Image = Properties.TALBEVANResources.FormButtonMinimizeMaximize;
            formMaximizeButton.Refresh();
        }

        private void formMinimizeButton_MouseEnter(object sender, EventArgs e)
        {
            formMinimizeButton.Image = Properties.TALBEVANResources.FromButtonMinimizeToTaskbarMouseOver;
        }

        private void formMinimizeButton_MouseLeave(object sender, EventArgs e)
        {
            formMinimizeButton.Image = Properties.TALBEVANResources.FormButtonMinimizeToTaskbar;
        }

        private void formMinimizeButton_Click(object sender, EventArgs e)
        {
            // Click fires for any mouse button, so this check limits the action to the left
            // button. A Click that does not carry MouseEventArgs does nothing.
            if (e is MouseEventArgs && ((MouseEventArgs)e).Button == MouseButtons.Left)
            {
                WindowState = FormWindowState.Minimized;
            }
        }

        private void formCloseButton_Click(object sender, EventArgs e)
        {
            if (e is MouseEventArgs && ((MouseEventArgs)e).Button == MouseButtons.Left)
            {
                Close();
            }
        }

        private void formMaximizeButton_Click(object sender, EventArgs e)
        {
            if (e is MouseEventArgs && ((MouseEventArgs)e).Button == MouseButtons.Left)
            {
                UpdateWindowState();
            }
        }

        private void UpdateWindowState()
        {
            // Switches between maximized and normal with layout suspended; the maximized size is
            // bounded by the MaximumSize that SizableForm sets.
            SuspendLayout();
            if (WindowState == FormWindowState.Maximized)
                WindowState = FormWindowState.Normal;
            else
                WindowState = FormWindowState.Maximized;
            ResumeLayout();

        }

        #endregion  Form Title Buttons

        // Drag properties.
        private bool mouseDown;
        /// <summary>
        /// Cursor position at the left-button press, relative to the pressed control. mouseDown
        /// gates dragging in titleBarPanel_MouseMove.
        /// </summary>
        private Point mouseDownLocation;

        private void titleBarPanel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-click maximizes or restores only when the form offers a maximize box.
            if (!MaximizeBox)
                return;
            UpdateWindowState();
        }

        private void titleBarPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // Store drag information.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                mouseDownLocation = e.Location;
                mouseDown = true;
            }
        }

        private void titleBarPanel_MouseUp(object sender, MouseEventArgs e)
        {
            // Clear drag information.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Releasing the left button ends the drag, so later moves without a press are
                // ignored.
                mouseDownLocation = e.Location;
                mouseDown = false;
            }
        }

        private void titleBarPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // Update window position.
            if (mouseDown && e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // The form moves by the cursor's offset from the press point. Pressing at (100,
                // 10) and moving to (130, 12) shifts it 30 right and 2 down. The bar moves with
                // the form, so the cursor is back near (100, 10) in its coordinates, and the next
                // move again adds only the new offset.
                this.Left = e.X + this.Left - mouseDownLocation.X;
                this.Top = e.Y + this.Top - mouseDownLocation.Y;
            }
        }

        #endregion  Title bar Mouse events

        #region  Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion  Dispose

        #region  Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel TopPanel;
        private System.Windows.Forms.PictureBox windowIcon;
        private System.Windows.Forms.PictureBox formMinimizeButton;
        private System.Windows.Forms.PictureBox formMaximizeButton;
        private System.Windows.Forms.Label formTitle;
        private System.Windows.Forms.PictureBox formCloseButton;

        private void InitializeComponent()
        {
            this.TopPanel = new System.Windows.Forms.Panel();
            this.windowIcon = new System.Windows.Forms.PictureBox();
            this.formMinimizeButton = new System.Windows.Forms.PictureBox();
            this.formMaximizeButton = new System.Windows.Forms.PictureBox();
            this.formTitle = new System.Windows.Forms.Label();
            this.formCloseButton = new System.Windows.Forms.PictureBox();
            this.TopPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.windowIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.formMinimizeButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.formMaximizeButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.formCloseButton)).BeginInit();
            this.SuspendLayout();
            // 
            // ContainterForm
            // 
            this.ContainterForm.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ContainterForm.Location = new System.Drawing.Point(1, 27);
            this.ContainterForm.Size = new System.Drawing.Size(706, 422);
            this.ContainterForm.TabStop = true;
            // 
            // TopPanel
            // 
            this.TopPanel.Controls.Add(this.windowIcon);
            this.TopPanel.Controls.Add(this.formMinimizeButton);
            this.TopPanel.Controls.Add(this.formMaximizeButton);
            this.TopPanel.Controls.Add(this.formTitle);
            this.TopPanel.Controls.Add(this.formCloseButton);
            this.TopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopPanel.Location = new System.Drawing.Point(1, 1);
            this.TopPanel.Margin = new System.Windows.Forms.Padding(0);
            this.TopPanel.Name = "TopPanel";
            this.TopPanel.Size = new System.Drawing.Size(706, 32);
            this.TopPanel.TabStop = true;
            this.TopPanel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.titleBarPanel_MouseDoubleClick);
            this.TopPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.titleBarPanel_MouseDown);
            this.TopPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.titleBarPanel_MouseMove);
            this.TopPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.titleBarPanel_MouseUp);
            // 
            // windowIcon
            // 
            this.windowIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.windowIcon.Location = new System.Drawing.Point(3, 4);
            this.windowIcon.Name = "windowIcon";
            this.windowIcon.Size = new System.Drawing.Size(24, 24);
            this.windowIcon.TabIndex = 9;
            this.windowIcon.TabStop = false;
            // 
            // formMinimizeButton
            // 
            this.formMinimizeButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.formMinimizeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.formMinimizeButton.Image = Properties.TALBEVANResources.FormButtonMinimizeToTaskbar;
            this.formMinimizeButton.Location = new System.Drawing.Point(568, 0);
            this.formMinimizeButton.Name = "formMinimizeButton";
            this.formMinimizeButton.Size = new System.Drawing.Size(46, 32);
            this.formMinimizeButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.formMinimizeButton.TabIndex = 8;
            this.formMinimizeButton.TabStop = false;
            this.formMinimizeButton.Click += new System.EventHandler(this.formMinimizeButton_Click);
            this.formMinimizeButton.MouseEnter += new System.EventHandler(this.formMinimizeButton_MouseEnter);
            this.formMinimizeButton.MouseLeave += new System.EventHandler(this.formMinimizeButton_MouseLeave);
            // 
            // formMaximizeButton
            // 
            this.formMaximizeButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.formMaximizeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.formMaximizeButton.Image = Properties.TALBEVANResources.FormButtonMinimizeMaximize;
            this.formMaximizeButton.Location = new System.Drawing.Point(614, 0);
            this.formMaximizeButton.Name = "formMaximizeButton";
            this.formMaximizeButton.Size = new System.Drawing.Size(46, 32);
            this.formMaximizeButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.formMaximizeButton.TabIndex = 7;
            this.formMaximizeButton.TabStop = false;
            this.formMaximizeButton.Click += new System.EventHandler(this.formMaximizeButton_Click);
            this.formMaximizeButton.MouseEnter += new System.EventHandler(this.formMaximizeButton_MouseEnter);
            this.formMaximizeButton.MouseLeave += new System.EventHandler(this.formMaximizeButton_MouseLeave);
            // 
            // formTitle
            // 
            this.formTitle.AutoEllipsis = true;
            this.formTitle.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.formTitle.ForeColor = System.Drawing.Color.Black;
            this.formTitle.Location = new System.Drawing.Point(29, 6);
            this.formTitle.Name = "formTitle";
            this.formTitle.Size = new System.Drawing.Size(50, 19);
            this.formTitle.TabIndex = 6;
            // 
            // formCloseButton
            // 
            this.formCloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.formCloseButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.formCloseButton.Image = Properties.TALBEVANResources.FromButtonClose;
            this.formCloseButton.Location = new System.Drawing.Point(660, 0);
            this.formCloseButton.Name = "formCloseButton";
            this.formCloseButton.Size = new System.Drawing.Size(46, 32);
            this.formCloseButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.formCloseButton.TabIndex = 5;
            this.formCloseButton.TabStop = false;
            this.formCloseButton.Click += new System.EventHandler(this.formCloseButton_Click);
            this.formCloseButton.MouseEnter += new System.EventHandler(this.formCloseButton_MouseEnter);
            this.formCloseButton.MouseLeave += new System.EventHandler(this.formCloseButton_MouseLeave);
            // 
            // TwForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(708, 450);
            this.Controls.Add(this.TopPanel);
            this.Name = "TwForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TwFormNew";
            this.Controls.SetChildIndex(this.TopPanel, 0);
            this.Controls.SetChildIndex(this.ContainterForm, 0);
            this.TopPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.windowIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.formMinimizeButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.formMaximizeButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.formCloseButton)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion  Component Designer generated code

    }
}
