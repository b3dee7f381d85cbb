using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using BelreTo.Utils;
using System.Drawing.Imaging;
using BelreTo.Styles;
using BelreTo.Controls;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace BelreTo.Forms
{
    public class TwSizableAeroForm : Form
    {
        internal Form ChildForm;
        internal bool FixedSizeMode;

        public TwSizableAeroForm()
        {
            InitializeComponent();

            FormBorderStyle = FormBorderStyle.Sizable;

            ShowInTaskbar = false;

            this.LocationChanged += new EventHandler(Form1_LocationChanged);
            Load += new EventHandler(Form1_Load1);
        }

        internal void UpdateSizeLoc()
        {
            if (FormBorderStyle == FormBorderStyle.Sizable)
            {
                Location = new Point(ChildForm.Location.X - 8, ChildForm.Location.Y- 1);
            }
            else
            {
                Location = new Point(ChildForm.Location.X, ChildForm.Location.Y);
            }
        }

        internal void UpdateChildSizeLoc()
        {
            if (TwUtil.IsAeroEnabled())
            {
                if (FormBorderStyle == FormBorderStyle.Sizable)
                {
                    ChildForm.Size = new Size((int)Size.Width - 16, (int)Size.Height - 9);
                    ChildForm.Location = new Point((int)Location.X + 8, (int)Location.Y + 1);
                }
                else
                {
                    ChildForm.Size = new Size((int)Size.Width, (int)Size.Height);
                    ChildForm.Location = new Point((int)Location.X, (int)Location.Y);
                }
            }
            else
            {
                ChildForm.Size = new Size((int)Size.Width, (int)Size.Height);
                ChildForm.Location = new Point((int)Location.X, (int)Location.Y);
            }
            ChildForm.BringToFront();
        }

        void Form1_Load1(object sender, EventArgs e)
        {
            Size = new Size(ChildForm.Size.Width + 16, ChildForm.Size.Height + 9);

            if (TwUtil.IsAeroEnabled())
            {
                DwmDropShadow.DropShadowToWindow(this);
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            if (this.ChildForm.WindowState == FormWindowState.Minimized)
            {
                UpdateChildSizeLoc();
            }
        }


        private bool IsResizing;

        protected override void OnResizeBegin(EventArgs e)
        {
            base.OnResizeBegin(e);
            IsResizing = true;
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            IsResizing = false;
        }

        protected override void OnResize(EventArgs e)
        {
            if (IsResizing)
                ChildForm.Size = new Size((int)Size.Width - 16, (int)Size.Height - 9);
        }

        void Form1_Resize(object sender, EventArgs e)
        {

        }

        private void Form1_LocationChanged(object sender, EventArgs e)
        {
            ChildForm.Location = new Point((int)Location.X + 8, (int)Location.Y + 1);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                if (TwUtil.IsAeroEnabled())
                {
                    int WS_DLGFRAME = 0x00400000;
                    CreateParams cp = base.CreateParams;
                    cp.Style &= (~WS_DLGFRAME);
                    return cp;
                }
                else
                {
                    const int CS_DROPSHADOW = 0x00020000;
                    CreateParams cp = base.CreateParams;
                    cp.ClassStyle |= CS_DROPSHADOW;
                    return cp;
                }
            }
        }


        protected override void WndProc(ref Message m)
        {
            int WM_NCHITTEST = 0x0084;
            int msg = m.Msg;
            if (msg == WM_NCHITTEST)
            {
                if (FixedSizeMode)
                    return;
            }
            base.WndProc(ref m);
        }

        private System.ComponentModel.IContainer components;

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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Text = "TALBEVANAeroForm";
        }

        #endregion


    }

    public class TwBlankForm : Form
    {
        public TwLanguageComponent LanguageComponent { get; set; }

        public void SetTwStyle(ITwStyle twStyle)
        {
            this.TwStyle = twStyle;
        }

        ITwStyle TwStyle = new TwDefaultStyle();

        public TwBlankForm()
        {
            InitializeComponent();
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ShowInTaskbar = false;
            MinimizeBox = false;
            this.ControlBox = false;
            MaximizeBox = false;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            LoadTranslation();
        }

        private void LoadTranslation()
        {
            if (this.LanguageComponent != null)
            {

                TwLanguage.LanguageManager.TranslateControls(this, LanguageComponent.RegistryId);
                TranslateConstantClasses();
            }
        }

        internal void TranslateConstantClasses()
        {
            if (this.LanguageComponent.TranslationStringsTypes == null)
                return;
            foreach (var key in LanguageComponent.TranslationStringsTypes)
            {
                try
                {
                    var type = GetType(key);
                    if (type != null)
                        TwLanguage.LanguageManager.TranslateConstantClass(type, LanguageComponent.RegistryId);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("TranslateConstantClasses: " + ex.Message);
                }
            }
        }

        public static Type GetType(string typeName)
        {
            Type type = Type.GetType(typeName);
            if (type != null)
                return type;
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                    return type;
            }
            return null;
        }

        private void Parent_Move(object sender, EventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateChildComponentTwStyle(this.Controls);
        }

        private void UpdateChildComponentTwStyle(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                if (control.GetType() == typeof(TwFlatTabControl))
                {
                    foreach (Control tabPage in ((TwFlatTabControl)control).TabPages)
                    {
                        UpdateChildComponentTwStyle(tabPage.Controls);
                    }
                }
                else if (control.GetType() == typeof(TwPageView) || control.GetType() == typeof(TwImagePageView))
                {
                    ((TwPageView)control).SetTwStyle(TwStyle);
                }
                else if (control.GetType() == typeof(TwButton))
                {
                    ((TwButton)control).SetTwStyle(TwStyle);
                }
                UpdateChildComponentTwStyle(control.Controls);
            }
        }

        private System.ComponentModel.IContainer components;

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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(252, 263);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "TALBEVANInnerForm";
            this.Text = "TALBEVANInnerForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
