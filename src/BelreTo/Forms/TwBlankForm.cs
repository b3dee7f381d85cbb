/*
 * Provides a borderless form, kept out of the taskbar, that translates its text and styles its
 * child controls. When the handle is created and LanguageComponent is set, LanguageManager
 * translates the controls and then each type named in TranslationStringsTypes, which GetType finds
 * across the loaded assemblies. OnLoad walks the control tree and hands the form's TwStyle to
 * matching controls, so SetTwStyle must be called before the form loads.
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
    public class TwBlankForm : Form
    {

        /// <summary>
        /// Style given to child controls in OnLoad; it stays a TwDefaultStyle unless SetTwStyle
        /// replaces it before load.
        /// </summary>
        private ITwStyle TwStyle = new TwDefaultStyle();
        /// <summary>
        /// Must be set before the handle is created, because translation runs only from
        /// OnHandleCreated.
        /// </summary>
        public TwLanguageComponent LanguageComponent { get; set; }

        public void SetTwStyle(ITwStyle twStyle)
        {
            this.TwStyle = twStyle;
        }

        public TwBlankForm()
        {
            InitializeComponent();

            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ControlBox = false;
            MaximizeBox = false;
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
        #region  Language

        internal void TranslateConstantClasses()
        {
            // A null name list skips this step. An exception for one name is written to the
            // console and the loop moves on to the next name.
            if (LanguageComponent.TranslationStringsTypes == null)
                return;
            foreach (string className in LanguageComponent.TranslationStringsTypes)
            {
                try
                {
                    Type type = TwBlankForm.GetType(className);
                    if (type != null)
                        LanguageManager.TranslateConstantClass(type, LanguageComponent.RegistryId);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("TranslateConstantClasses: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Type.GetType handles assembly-qualified names and types in the executing assembly or the
        /// core library. Otherwise each loaded assembly is asked in turn and the first match wins;
        /// null means no assembly knows the name.
        /// </summary>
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



        #region  Mouse events

        private void Parent_Move(object sender, EventArgs e)
        {
        }


        #endregion  Mouse events

        #region  Events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateChildComponentTwStyle(Controls);
        }

        private void UpdateChildComponentTwStyle(Control.ControlCollection controls)
        {
            // Matching compares the exact runtime type, so a control whose type is not one of
            // those listed gets no style. TwFlatTabControl has its tab pages walked, and then the
            // children of every control are searched as well.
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

        #endregion  Events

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

        #endregion  Component Designer generated code
        
    }
}
