/*
 * Provides design-time support for a TwLanguageComponent placed on a form, adding a designer verb
 * that exports a language XML template. Initialize records the host's root Form and class name,
 * and these fields are needed later when the verb runs. When the verb is invoked, it resolves the
 * component's TranslationStringsTypes names to Types and passes the single root form together with
 * those types to LanguageManager.GenerateLanguageXml.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using BelreTo.Controls;

namespace BelreTo.Forms.Design
{
    public class TwLangComponentDesigner : ComponentDesigner
    {
        private DesignerVerbCollection verbs;
        private Form parentForm;
        private IComponent component;
        private string rootComponentClassName;

        /// <summary>
        /// Throws ApplicationException when the designer root is not a Form, such as a UserControl,
        /// so the component can only be designed on a form.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            this.component = component;
            IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            rootComponentClassName = host.RootComponentClassName;
            parentForm = host.RootComponent as Form;
            if (parentForm == null)
            {
                throw new ApplicationException("A Form host must be a top-level form.");
            }
        }

        /// <summary>
        /// The verb collection is created lazily on first access and then reused, so the single
        /// export verb is never added twice.
        /// </summary>
        public override DesignerVerbCollection Verbs
        {
            get
            {
                if (verbs == null)
                {
                    verbs = new DesignerVerbCollection();

                    verbs.Add(new DesignerVerb("Export Form Language XML", new EventHandler(GenerateXMLTemplateFile)));
                    verbs[0].Enabled = true;
                    verbs[0].Visible = true;
                }

                return verbs;
            }
        }

        /// <summary>
        /// Reminds the user to rebuild first, then suggests a file name of the form
        /// "&lt;RootClassName&gt;_default.xml" and generates the XML only when the save dialog
        /// returns OK.
        /// </summary>
        private void GenerateXMLTemplateFile(object sender, EventArgs args)
        {
            MessageBox.Show("Make sure to re-build project before generating xml.", "Language Component Designer", 
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);

            string controlNamesList = "";
            controlNamesList = ListControls(parentForm, controlNamesList);
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.FileName = rootComponentClassName + "_default.xml";
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                List<Form> rootForms = new List<Form>();
                rootForms.Add(parentForm);
                List<Type> constantTypes = GetConstantTypes();

                TwLanguage.LanguageManager.GenerateLanguageXml(saveDialog.FileName, rootForms, constantTypes, true);
            }
        }

        /// <summary>
        /// An unresolvable name shows an error box and is skipped, so generation still proceeds
        /// with the remaining types; a null name array yields an empty list.
        /// </summary>
        private List<Type> GetConstantTypes()
        {
            List<Type> types = new List<Type>();
            string[] typeNames = ((TwLanguageComponent)Component).TranslationStringsTypes;
            if (typeNames != null)
            {
                foreach (string typeName in typeNames)
                {
                    Type t = TwForm.GetType(typeName); // Type.GetType alone would miss the project's own types
                    if (t == null)
                    {
                        MessageBox.Show("Type " + typeName + " not found! Make sure it contains valid namespace and class name (e.g Namespace.ClassName).", 
                            "Language Component Designer",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                    }
                    else
                    {
                        types.Add(t);
                    }
                }
            }
            return types;
        }

        /// <summary>
        /// Performs a depth-first walk that appends each control's Text and a newline, parent
        /// before children; a panel "P" holding button "B" gives "P\nB\n". The parentForm parameter
        /// is the current control in the recursion, not the field.
        /// </summary>
        private string ListControls(Control parentForm, string controlsList)
        {
            foreach (Control c in parentForm.Controls)
            {
                controlsList += c.Text + "\n";
                controlsList = ListControls(c, controlsList);
            }
            return controlsList;
        }
    }


}
