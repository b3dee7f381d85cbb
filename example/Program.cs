/*
 * Builds one TwTabForm with four pages (inputs, lists, side bar, images), wires a few events
 * between controls and then runs the form as the application's message loop. AddPage fills each
 * page by wrapping the given controls in a top-down FlowLayoutPanel inside a named TabPage of
 * form.FlatTabControl. Filled supplies the solid-colour bitmaps used as sample images. Every
 * control is created and wired before Application.Run, which does not return until the form is
 * closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Forms;
using BelreTo.Stubs;

namespace BelreTo.Example
{
    /// <summary>
    /// Opens one TwTabForm whose pages hold the library's controls, joined as an application would join them.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread; the clipboard, drag
        /// and drop and the common dialogs rely on it.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // This must run before any window handle is created, so it comes before the first
            // control.
            Application.EnableVisualStyles();
            TwTabForm form = new TwTabForm { Text = "BelreTo example", Title = "BelreTo", SubTitle = "Controls", Size = new Size(1000, 640) };

            TwButton message = new TwButton { Text = "Message" };
            // The answer of the Yes/No box is not used; the button only shows the box.
            message.Click += (s, e) => TwMessageBox.Show("Scan all pages?", "Example", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            TwComboBox combo = new TwComboBox { PromptText = "Paper size" };
            combo.Items.AddRange(new object[] { "A4", "Letter" });
            AddPage(form, "inputs", "Inputs",
                message,
                new TwButton { Text = "Normal", ConfirmButtonStyle = false },
                new TwCheckBox { Text = "Duplex" },
                new TwToggleSwitch(),
                new TwTrackBar { Width = 200 },
                new TwTextBox { Text = "scan.pdf", Width = 200 },
                new TwNumInputBoxNew { Maximum = 600, Value = 300, Width = 100 },
                combo,
                new TwDevider { Orientation = TALBEVANOrientation.Horizontal, Length = 300, Thickness = 2 });

            TwListBox list = new TwListBox { Size = new Size(300, 250), CheckboxEnabled = true, HeaderVisible = true, HeaderName = "Scanners" };
            list.AddMenuButton("remove", new Bitmap(16, 16));
            // The handler removes the item at SelectedIndex whichever menu button was clicked;
            // only one button is added here.
            list.OnMenuButtonClick += (s, e) => list.RemoveItem(list.SelectedIndex);
            foreach (string scanner in new[] { "Flatbed", "Sheetfed", "Camera" }) list.AddItem(scanner);
            TwFlatTabControl flatTabs = new TwFlatTabControl { Size = new Size(400, 250) };
            flatTabs.TabPages.Add("first", "First");
            flatTabs.TabPages.Add("second", "Second");
            flatTabs.AddTopMenuButton(new Bitmap(40, 40), "refresh");
            AddPage(form, "lists", "Lists", list, flatTabs);

            Panel sideBar = new Panel { Size = new Size(600, 300) };
            TwTabControl sideTabs = new TwTabControl();
            sideTabs.TabPages.Add("scan", "Scan");
            sideTabs.TabPages.Add("settings", "Settings");
            sideBar.Controls.Add(sideTabs);
            AddPage(form, "sidebar", "Side bar", sideBar);

            TwImageListView thumbnails = new TwImageListView { DocumentManager = new MemoryDocumentManager(), Size = new Size(600, 110) };
            thumbnails.AddImage(Filled(Color.SteelBlue));
            thumbnails.AddImage(Filled(Color.Orange));
            TwImageView view = new TwImageView { Size = new Size(600, 300) };
            view.LoadImage(Filled(Color.SeaGreen));
            // A double-clicked thumbnail is fetched again by its position and replaces the image
            // the view started with.
            thumbnails.OnItemDoubleClick += (s, e) => view.LoadImage(thumbnails.GetImageFromSource(e.ImageId));
            AddPage(form, "images", "Images", thumbnails, view);

            ImageList sideImages = new ImageList();
            form.SideButtonImageList = sideImages;
            Application.Run(form);
        }

        /// <summary>
        /// Controls run top to bottom and wrap into a new column when the page is too short; name
        /// is the page's key and text its caption.
        /// </summary>
        private static void AddPage(TwTabForm form, string name, string text, params Control[] controls)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = true };
            panel.Controls.AddRange(controls);
            TabPage page = new TabPage(text) { Name = name };
            page.Controls.Add(panel);
            form.FlatTabControl.TabPages.Add(page);
        }

        /// <summary>
        /// Returns a 320 by 240 bitmap of one colour; only the Graphics is disposed, and the bitmap
        /// belongs to the caller.
        /// </summary>
        private static Bitmap Filled(Color color)
        {
            Bitmap bitmap = new Bitmap(320, 240);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(color);
            return bitmap;
        }
    }
}
