using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;

namespace TwLanguage
{
    /// <summary>
    /// Translates forms and classes of constant strings from a language XML file:
    /// &lt;Language&gt; holds a &lt;Form Name Text&gt; per form with a &lt;Control Name Text&gt; per
    /// control, and a &lt;Class Name&gt; per class with a &lt;String Name Text&gt; per field. Which
    /// file a product uses is the value named after its RegistryLanguageProductId under
    /// HKCU\Software\QuaroRio.
    /// </summary>
    public static class LanguageManager
    {
        private const string LanguageRegistryKey = "Software\\QuaroRio";

        /// <summary>
        /// Writes the template: the texts of each form's named controls (with listChildControls,
        /// the controls inside them too) and of each type's public static string fields.
        /// </summary>
        public static void GenerateLanguageXml(string fileName, List<Form> forms, List<Type> types, bool listChildControls)
        {
            XElement root = new XElement("Language");
            foreach (Form form in forms)
            {
                XElement formElement = new XElement("Form", new XAttribute("Name", form.Name), new XAttribute("Text", form.Text ?? ""));
                AddControls(formElement, form, listChildControls);
                root.Add(formElement);
            }
            foreach (Type type in types)
            {
                XElement classElement = new XElement("Class", new XAttribute("Name", type.FullName));
                foreach (FieldInfo field in GetStringFields(type))
                {
                    classElement.Add(new XElement("String", new XAttribute("Name", field.Name), new XAttribute("Text", (string)field.GetValue(null) ?? "")));
                }
                root.Add(classElement);
            }
            new XDocument(root).Save(fileName);
        }

        private static void AddControls(XElement formElement, Control parent, bool listChildControls)
        {
            foreach (Control c in parent.Controls)
            {
                if (!string.IsNullOrEmpty(c.Name))
                {
                    formElement.Add(new XElement("Control", new XAttribute("Name", c.Name), new XAttribute("Text", c.Text ?? "")));
                }
                if (listChildControls)
                {
                    AddControls(formElement, c, true);
                }
            }
        }

        private static IEnumerable<FieldInfo> GetStringFields(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(string) && !f.IsLiteral && !f.IsInitOnly);
        }

        /// <summary>
        /// Sets the texts of the form and its named controls from the product's language file.
        /// </summary>
        public static void TranslateControls(Control form, RegistryLanguageProductId productId)
        {
            XElement language = LoadLanguage(productId);
            XElement formElement = language == null ? null : language.Elements("Form").FirstOrDefault(e => (string)e.Attribute("Name") == form.Name);
            if (formElement == null)
            {
                return;
            }
            foreach (XElement controlElement in formElement.Elements("Control"))
            {
                foreach (Control c in form.Controls.Find((string)controlElement.Attribute("Name") ?? "", true))
                {
                    c.Text = (string)controlElement.Attribute("Text") ?? c.Text;
                }
            }
            // Last, through the form's own Text where it hides Control.Text: TwForm's also sets its title bar.
            form.GetType().GetProperty("Text", typeof(string)).SetValue(form, (string)formElement.Attribute("Text") ?? form.Text);
        }

        /// <summary>
        /// Sets the type's public static string fields from the product's language file.
        /// </summary>
        public static void TranslateConstantClass(Type type, RegistryLanguageProductId productId)
        {
            XElement language = LoadLanguage(productId);
            XElement classElement = language == null ? null : language.Elements("Class").FirstOrDefault(e => (string)e.Attribute("Name") == type.FullName);
            if (classElement == null)
            {
                return;
            }
            foreach (FieldInfo field in GetStringFields(type))
            {
                XElement stringElement = classElement.Elements("String").FirstOrDefault(e => (string)e.Attribute("Name") == field.Name);
                if (stringElement != null)
                {
                    field.SetValue(null, (string)stringElement.Attribute("Text"));
                }
            }
        }

        private static XElement LoadLanguage(RegistryLanguageProductId productId)
        {
            if (productId == RegistryLanguageProductId.NotConfigured)
            {
                return null;
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LanguageRegistryKey, false))
            {
                string fileName = key == null ? null : key.GetValue(productId.ToString()) as string;
                if (string.IsNullOrEmpty(fileName) || !System.IO.File.Exists(fileName))
                {
                    return null;
                }
                return XDocument.Load(fileName).Root;
            }
        }
    }
}
