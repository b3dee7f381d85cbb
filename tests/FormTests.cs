/*
 * Tests the borderless form family, the tab form, the styled message box and the language manager.
 * Forms.HitTest sends a non-client hit-test message through a form's WndProc and returns its
 * answer, so edge and corner handling can be checked without a mouse; the expected numbers are the
 * standard Win32 hit-test codes. The message box tests show the modal dialog while a timer
 * inspects it and clicks a button. The translation tests write a language file, register its path
 * in the current user's registry and check that creating a form's handle applies it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using BelreTo.Controls;
using BelreTo.Forms;
using Microsoft.Win32;
using TwLanguage;
using Xunit;

namespace BelreTo.Tests
{
    internal static class Forms
    {
        /// <summary>
        /// This is the Win32 message that asks a window which of its parts lies under a screen
        /// point.
        /// </summary>
        public const int WM_NCHITTEST = 0x84;

        /// <summary>
        /// The form's answer to a hit test at the point (client pixels).
        /// </summary>
        public static int HitTest(Form form, int x, int y)
        {
            Point screen = form.PointToScreen(new Point(x, y));
            // The screen point is packed into lParam, with x in the low word and y in the high
            // word.
            object[] args = { Message.Create(form.Handle, WM_NCHITTEST, IntPtr.Zero, (IntPtr)((screen.Y << 16) | screen.X)) };
            // WndProc takes the message by reference, and the reflection call writes the changed
            // message back into the args array, which is why the result is read from there.
            Ui.Call(form, "WndProc", args);
            return ((Message)args[0]).Result.ToInt32();
        }

        /// <summary>
        /// Walks the control tree depth first, yielding each control before its children.
        /// </summary>
        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c)) yield return child;
            }
        }
    }

    public class TwFormTests
    {
        [Fact]
        public void TitleBarButtonsDragAndStyleHandedOn()
        {
            TwForm form = new TwForm { StartPosition = FormStartPosition.Manual, Location = new Point(50, 50), Size = new Size(400, 300), MaximizeBox = true, MinimizeBox = true };
            form.Text = "Scan";
            form.Icon = SystemIcons.Application;
            // The custom title bar mirrors the form's Text and Icon.
            Assert.Equal("Scan", Ui.Get<Label>(form, "formTitle").Text);
            Assert.NotNull(Ui.Get<PictureBox>(form, "windowIcon").BackgroundImage);
            // Window states are checked before the form is shown: without a window manager, X keeps windows normal.
            PictureBox maximize = Ui.Get<PictureBox>(form, "formMaximizeButton");
            // Handlers are called directly with a sender and event args. A double click on the
            // title bar toggles the form back from maximized.
            Ui.Call(form, "formMaximizeButton_Click", maximize, Ui.Left(1, 1));
            Assert.Equal(FormWindowState.Maximized, form.WindowState);
            Ui.Call(form, "titleBarPanel_MouseDoubleClick", maximize, Ui.Left(1, 1));
            Assert.Equal(FormWindowState.Normal, form.WindowState);
            Ui.Call(form, "formMinimizeButton_Click", form, Ui.Left(1, 1));
            Assert.Equal(FormWindowState.Minimized, form.WindowState);
            form.WindowState = FormWindowState.Normal;

            TwButton button = new TwButton();
            TwPageView page = new TwPageView();
            Panel panel = new Panel();
            panel.Controls.Add(page);
            form.Controls.Add(button);
            form.Controls.Add(panel);
            RedStyle style = new RedStyle();
            // Setting the style on the form is expected to reach its child controls; the button
            // shows it once the form is shown.
            form.SetTwStyle(style);
            form.Show();
            Application.DoEvents();
            Assert.Equal(Color.Red, button.BackColor);

            Point start = form.Location;
            // Dragging moves the form by the mouse's offset from the press point, so going from
            // (10,10) to (30,25) shifts it by (20,15). After MouseUp, a further move has no
            // effect.
            Ui.Call(form, "titleBarPanel_MouseDown", form, Ui.Left(10, 10));
            Ui.Call(form, "titleBarPanel_MouseMove", form, Ui.Left(30, 25));
            Ui.Call(form, "titleBarPanel_MouseUp", form, Ui.Left(30, 25));
            Ui.Call(form, "titleBarPanel_MouseMove", form, Ui.Left(90, 90));
            Assert.Equal(new Point(start.X + 20, start.Y + 15), form.Location);

            // Without a title bar, the container fills the form and the top panel is hidden.
            form.ShowTitleBar = false;
            Assert.Equal(DockStyle.Fill, Ui.Get<UserControl>(form, "ContainterForm").Dock);
            Assert.False(Ui.Get<Panel>(form, "TopPanel").Visible);

            // Only a left click closes the form; the right click leaves it alive.
            Ui.Call(form, "formCloseButton_Click", form, Ui.Mouse(MouseButtons.Right, 1, 1));
            Assert.False(form.IsDisposed);
            Ui.Call(form, "formCloseButton_Click", form, Ui.Left(1, 1));
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void EdgesAnswerResizeHitTestsUnlessFixed()
        {
            TwForm form = new TwForm { StartPosition = FormStartPosition.Manual, Location = new Point(50, 50), Size = new Size(400, 300) };
            form.Show();
            // 10, 17 and 12 are the Win32 codes for the left edge, the bottom-right corner and the
            // top edge. A 400 by 300 form answers them within a few pixels of its border.
            Assert.Equal(10, Forms.HitTest(form, 2, 150));
            Assert.Equal(17, Forms.HitTest(form, 395, 295));
            Assert.Equal(12, Forms.HitTest(form, 200, 3));
            Assert.NotEqual(10, Forms.HitTest(form, 200, 150));
            // The interior is painted in the form's back colour.
            Assert.Equal(form.BackColor.ToArgb(), Ui.Paint(form).GetPixel(200, 150).ToArgb());
            // A fixed border style stops the edges from reporting resize codes.
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            Assert.NotEqual(10, Forms.HitTest(form, 2, 150));
            form.Close();
        }
    }

    public class TabFormTests
    {
        [Fact]
        public void SideBarFromPagesBottomButtonsCollapseAndBottomBar()
        {
            // Side buttons are created from the tab pages, named "sideButton" plus the page name
            // and captioned with the page text. Bottom buttons come from the image keys of
            // SideBottomButtons.
            TwTabForm form = new TwTabForm { Title = "Scanner", SubTitle = "Options", Size = new Size(800, 500) };
            form.FlatTabControl.TabPages.Add("general", "General");
            form.FlatTabControl.TabPages.Add("advanced", "Advanced");
            ImageList sideImages = new ImageList();
            sideImages.Images.Add("general", new Bitmap(46, 40));
            form.SideButtonImageList = sideImages;
            ImageList bottom = new ImageList();
            bottom.Images.Add("Settings", new Bitmap(46, 40));
            form.SideBottomButtons = bottom;
            List<string> clicked = new List<string>();
            int collapses = 0;
            // The sender of OnSideButtonClick is the page name or the image key, as a string.
            form.OnSideButtonClick += (s, e) => clicked.Add((string)s);
            form.OnCollapsed += (s, e) => collapses++;
            form.Show();
            Application.DoEvents();

            Control advanced = form.mainPanel.Controls["sideButtonadvanced"];
            Assert.Equal("Advanced", advanced.Text);
            // Clicking a side button selects its page and reports the page name; the bottom button
            // reports its image key.
            Ui.Call(advanced, "OnClick", EventArgs.Empty);
            Assert.Equal(1, form.FlatTabControl.SelectedIndex);
            Ui.Call(form.mainPanel.Controls["sideBottomButtonSettings"], "OnClick", EventArgs.Empty);
            Assert.Equal(new[] { "advanced", "Settings" }, clicked);
            Ui.Paint(advanced).Dispose();
            Ui.Paint(form.mainPanel).Dispose();

            // The menu button collapses the side bar to its scaled collapsed width. Expanding it
            // again restores the scaled full width, and each change raises OnCollapsed.
            Ui.Call(Ui.Get<PictureBox>(form, "menuButton"), "OnClick", EventArgs.Empty);
            Assert.True(form.IsSideBarCollapsed);
            Assert.Equal(BelreTo.Utils.TwUtil.GetDPIScaledValue(TwTabForm.CollapsedSideBarWidth), form.flatTabTableLayout.ColumnStyles[0].Width);
            form.CollapseSideBar(false);
            Assert.Equal(BelreTo.Utils.TwUtil.GetDPIScaledValue(TwTabForm.UnCollapsedSideBarWidth), form.flatTabTableLayout.Width);
            Assert.Equal(2, collapses);

            form.UseBottomBar = true;
            // The bottom bar's height is DPI scaled and taken off the tab control's height.
            form.BottomPanelHeight = 50;
            Assert.Equal(BelreTo.Utils.TwUtil.GetDPIScaledValue(50), Ui.Get<TwPanel>(form, "BottomPanel").Height);
            Assert.Equal(form.mainPanel.Height - BelreTo.Utils.TwUtil.GetDPIScaledValue(50), form.FlatTabControl.Height);

            // Removing a page by its text, "General", also removes the side button keyed by its
            // name, "general".
            form.FlatTabControl.RemoveTabPage("General");
            Assert.False(form.mainPanel.Controls.ContainsKey("sideButtongeneral"));
            form.Close();
        }
    }

    public class BorderlessFormTests
    {
        [Fact]
        public void SizableFormAnswersEdgeHitTests()
        {
            TwSizableForm sizable = new TwSizableForm { StartPosition = FormStartPosition.Manual, Location = new Point(40, 40), Size = new Size(200, 100) };
            sizable.Show();
            // 15, 13 and 11 are the codes for the bottom edge, the top-left corner and the right
            // edge. Masking with 0xF8 checks that the middle answers a code below 8, so none of
            // the edge codes from 10 to 17.
            Assert.Equal(15, Forms.HitTest(sizable, 100, 95));
            Assert.Equal(13, Forms.HitTest(sizable, 2, 2));
            Assert.Equal(11, Forms.HitTest(sizable, 195, 50));
            Assert.Equal(0, Forms.HitTest(sizable, 100, 50) & 0xF8);
            Ui.Paint(sizable).Dispose();
            sizable.Close();
        }

        [Fact]
        public void AeroFrameKeepsInStepWithItsChild()
        {
            Form child = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100), Size = new Size(400, 300) };
            TwSizableAeroForm frame = new TwSizableAeroForm { ChildForm = child, StartPosition = FormStartPosition.Manual };
            child.Show();
            frame.Show();
            // The frame is 16 pixels wider and 9 pixels taller than its 400 by 300 child.
            Assert.Equal(new Size(416, 309), frame.Size);
            frame.Location = new Point(200, 200);
            // Moving the frame places the child 8 pixels right and 1 pixel down inside it. Moving
            // the child and then calling UpdateSizeLoc puts the frame back at that offset, so
            // (50,60) gives (42,59).
            Assert.Equal(new Point(208, 201), child.Location);
            child.Location = new Point(50, 60);
            frame.UpdateSizeLoc();
            Assert.Equal(new Point(42, 59), frame.Location);
            // UpdateChildSizeLoc gives the child the frame's size.
            frame.UpdateChildSizeLoc();
            Assert.Equal(frame.Size, child.Size);

            frame.FixedSizeMode = true;
            // Fixed size mode stops the corner answering with a resize code; 0 is the Win32
            // nowhere code.
            Assert.Equal(0, Forms.HitTest(frame, 1, 1));
            frame.Close();
            child.Close();
        }
    }

    public class MessageBoxTests
    {
        /// <summary>
        /// These are static so the timer callback can hand back what it saw of the dialog after the
        /// modal Show returns.
        /// </summary>
        private static List<string> buttonTexts;
        private static Bitmap shownIcon;
        private static TwMessageBoxForm shownBox;

        /// <summary>
        /// Shows the dialog; once its buttons are up, looks at it and clicks the button with the given text.
        /// </summary>
        private static DialogResult ShowAndClick(Func<DialogResult> show, string buttonText, Action<TwMessageBoxForm> look = null)
        {
            // Show runs a modal loop, so this timer keeps ticking while the dialog is up.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                TwMessageBoxForm box = Application.OpenForms.OfType<TwMessageBoxForm>().FirstOrDefault();
                List<TwButton> buttons = box == null ? new List<TwButton>() : Forms.All(box).OfType<TwButton>().ToList();
                // Later ticks keep waiting until the box exists, is visible and has its buttons.
                if (!buttons.Any() || !box.Visible) return;
                timer.Stop();
                buttonTexts = buttons.Select(b => b.Text).ToList();
                shownIcon = box.MessageIcon;
                shownBox = box;
                if (look != null) look(box);
                // A button with the given text must exist, or First throws inside the timer
                // callback.
                buttons.First(b => b.Text == buttonText).PerformClick();
            };
            timer.Start();
            // The timer is disposed even when Show throws.
            try { return show(); }
            finally { timer.Dispose(); }
        }

        [Fact]
        public void ReturnsTheResultOfEachButtonSet()
        {
            Assert.Equal(DialogResult.Yes, ShowAndClick(() => TwMessageBox.Show("Delete?", "Scan", MessageBoxButtons.YesNo, MessageBoxIcon.Warning), "Yes"));
            // Buttons are listed in control order, which puts the negative one first: No before
            // Yes, Cancel before OK, Cancel before Retry.
            Assert.Equal(new[] { "No", "Yes" }, buttonTexts);
            Assert.NotNull(shownIcon);
            // Closing the dialog also disposes it.
            Assert.True(shownBox.IsDisposed);
            Assert.Equal(DialogResult.No, ShowAndClick(() => TwMessageBox.Show("Delete?", "Scan", MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1), "No"));
            Assert.Equal(DialogResult.Cancel, ShowAndClick(() => TwMessageBox.Show("Saved", "Scan", MessageBoxButtons.OKCancel, MessageBoxIcon.Information), "Cancel"));
            Assert.Equal(new[] { "Cancel", "OK" }, buttonTexts);
            Assert.Equal(DialogResult.Retry, ShowAndClick(() => TwMessageBox.Show("No scanner", "Scan", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error), "Retry"));
            Assert.Equal(DialogResult.Cancel, ShowAndClick(() => TwMessageBox.Show("No scanner", "Scan", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error), "Cancel"));
            Assert.Equal(new[] { "Cancel", "Retry" }, buttonTexts);
            Assert.Equal(DialogResult.OK, ShowAndClick(() => TwMessageBox.Show("Done"), "OK"));
            Assert.Equal(new[] { "OK" }, buttonTexts);
            // The plain overload shows only an OK button and no icon.
            Assert.Null(shownIcon);
        }

        [Fact]
        public void OwnerFormAndSharedStyle()
        {
            Form owner = new Form { TopMost = true };
            owner.Show();
            // The style is set for all message boxes, so it is reset in finally to keep other
            // tests on the default style.
            TwMessageBox.SetTwStyle(new RedStyle());
            try
            {
                Form shownOwner = null;
                bool topMost = false;
                Color confirmColour = Color.Empty;
                Assert.Equal(DialogResult.OK, ShowAndClick(() => TwMessageBox.Show(owner, "Saved", "Scan", MessageBoxButtons.OKCancel, MessageBoxIcon.Information), "OK", box =>
                {
                    shownOwner = box.Owner;
                    topMost = box.TopMost;
                    confirmColour = Forms.All(box).OfType<TwButton>().Single(b => b.Text == "OK").BackColor;
                }));
                Assert.Same(owner, shownOwner);
                // Owned by a top-most form, the dialog is top-most as well, and its confirm button
                // takes the shared red style.
                Assert.True(topMost);
                Assert.Equal(Color.Red, confirmColour);
            }
            finally
            {
                TwMessageBox.SetTwStyle(null);
                owner.Close();
            }
        }
    }

    public static class TranslatedStrings
    {
        /// <summary>
        /// A static field can be translated, while the const is left out of the language file.
        /// </summary>
        public static string Greeting = "Hello";
        public const string Fixed = "Fixed";
    }

    public class TranslationTests
    {
        private const string ProductKey = "Software\\QuaroRio";

        /// <summary>
        /// Nests the label inside a panel, so the tests can tell top-level controls from nested
        /// ones.
        /// </summary>
        private static T WithGreeting<T>(T form) where T : Form
        {
            form.Name = "ScanForm";
            Panel panel = new Panel { Name = "panel", Text = "Panel" };
            panel.Controls.Add(new Label { Name = "lblGreeting", Text = "Hello" });
            form.Controls.Add(panel);
            return form;
        }

        private static TwLanguageComponent Component(RegistryLanguageProductId id)
        {
            // Names the class whose static strings are translated, by its full type name.
            return new TwLanguageComponent { RegistryId = id, TranslationStringsTypes = new[] { typeof(TranslatedStrings).FullName } };
        }

        [Fact]
        public void TemplateListsControlsAndConstants()
        {
            string file = Images.TempFile(".xml");
            TwForm form = WithGreeting(new TwForm { Text = "Scan" });
            // With the last argument false, only top-level controls are listed: the panel but not
            // its label. Greeting is the class's only listed string, because Fixed is a const.
            LanguageManager.GenerateLanguageXml(file, new List<Form> { form }, new List<Type> { typeof(TranslatedStrings) }, false);
            XElement root = XDocument.Load(file).Root;
            XElement formElement = root.Element("Form");
            Assert.Equal("ScanForm", (string)formElement.Attribute("Name"));
            Assert.Equal("Scan", (string)formElement.Attribute("Text"));
            Assert.Contains(formElement.Elements("Control"), e => (string)e.Attribute("Name") == "panel");
            Assert.DoesNotContain(formElement.Elements("Control"), e => (string)e.Attribute("Name") == "lblGreeting");
            Assert.Equal(new[] { "Greeting" }, root.Element("Class").Elements("String").Select(e => (string)e.Attribute("Name")));
            File.Delete(file);
        }

        [Fact]
        public void FormsAndConstantClassesAreTranslatedWhenTheirHandleIsCreated()
        {
            string file = Images.TempFile(".xml");
            // With true, nested controls are listed too, so the label can be given a translation
            // below.
            LanguageManager.GenerateLanguageXml(file, new List<Form> { WithGreeting(new TwForm { Text = "Scan" }) }, new List<Type> { typeof(TranslatedStrings) }, true);
            XDocument doc = XDocument.Load(file);
            doc.Root.Element("Form").SetAttributeValue("Text", "Numériser");
            doc.Root.Element("Form").Elements("Control").Single(e => (string)e.Attribute("Name") == "lblGreeting").SetAttributeValue("Text", "Bonjour");
            doc.Root.Element("Class").Element("String").SetAttributeValue("Text", "Salut");
            doc.Save(file);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProductKey))
            {
                // The registry value named after the product id holds the language file's path.
                key.SetValue(RegistryLanguageProductId.TSScanClient.ToString(), file);
            }
            try
            {
                // A component that is not configured for a product leaves the form and the static
                // strings untranslated.
                TwBlankForm untranslated = WithGreeting(new TwBlankForm { LanguageComponent = Component(RegistryLanguageProductId.NotConfigured) });
                // Reading Handle creates the window, which is the point at which the translation
                // is applied.
                IntPtr handle = untranslated.Handle;
                Assert.Equal("Hello", untranslated.Controls.Find("lblGreeting", true)[0].Text);
                Assert.Equal("Hello", TranslatedStrings.Greeting);

                TwForm form = WithGreeting(new TwForm { LanguageComponent = Component(RegistryLanguageProductId.TSScanClient) });
                handle = form.Handle;
                Assert.Equal("Bonjour", form.Controls.Find("lblGreeting", true)[0].Text);
                Assert.Equal("Numériser", Ui.Get<Label>(form, "formTitle").Text);
                // The translation also reaches the title label and the static field of the strings
                // class.
                Assert.Equal("Salut", TranslatedStrings.Greeting);

                TwBlankForm blank = WithGreeting(new TwBlankForm { LanguageComponent = Component(RegistryLanguageProductId.TSScanClient) });
                handle = blank.Handle;
                Assert.Equal("Bonjour", blank.Controls.Find("lblGreeting", true)[0].Text);
            }
            finally
            {
                // The static field and the registry value are restored, so later tests see the
                // original texts.
                TranslatedStrings.Greeting = "Hello";
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProductKey))
                {
                    key.DeleteValue(RegistryLanguageProductId.TSScanClient.ToString());
                }
                File.Delete(file);
            }
        }
    }
}
