/*
 * Tests the owner-drawn TwListBox and the tab controls TwFlatTabControl and TwTabControl. The list
 * tests paint once so layout exists, then click by pixel using 28-pixel rows below a 35-pixel
 * header when one shows, and send arrow keys through ProcessCmdKey. They check selection, check
 * states, scroll bars and menu buttons. The flat tab test feeds raw mouse messages to the
 * control's private message filter. The side-bar test clicks buttons on the single Panel in the
 * host form and checks that closing the form raises no thread exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelreTo.Controls;
using Xunit;

namespace BelreTo.Tests
{
    public class ListBoxTests
    {
        private static TwListBox NewList(params string[] items)
        {
            // CheckboxEnabled makes a row click also toggle that row's check, which the tests
            // below rely on.
            TwListBox list = new TwListBox { Size = new Size(200, 150), CheckboxEnabled = true };
            foreach (string item in items) list.AddItem(item);
            // Painting once lays out rows and scroll bars before any click by coordinates; the
            // returned object is disposed at once.
            Ui.Paint(list).Dispose();
            return list;
        }

        [Fact]
        public void ItemsClickSelectionChecksKeysAndMenuButtons()
        {
            TwListBox list = NewList("alpha", "beta", "gamma");
            int selectionEvents = 0;
            list.SelectedIndexChanged += (s, e) => selectionEvents++;

            // Rows are 28 pixels high, so y 33 falls in row 1.
            Ui.Call(list, "OnMouseClick", Ui.Left(50, 28 + 5));
            Assert.Equal("beta", list.SelectedItem);
            Assert.Equal(new[] { "beta" }, list.CheckedItems());
            Ui.Call(list, "ProcessCmdKey", new Message(), Keys.Down);
            Assert.Equal(2, list.SelectedIndex);
            Ui.Call(list, "ProcessCmdKey", new Message(), Keys.Up);
            Ui.Call(list, "ProcessCmdKey", new Message(), Keys.Up);
            Ui.Call(list, "ProcessCmdKey", new Message(), Keys.Up);
            Assert.Equal(0, list.SelectedIndex);
            // Click, Down, Up and Up each change the index; the third Up is already at row 0 and
            // raises nothing, hence 4.
            Assert.Equal(4, selectionEvents);

            Assert.True(list.ContainsItem("gamma"));
            Assert.Equal(2, list.ItemIndexOf("gamma"));
            Assert.Equal(-1, list.ItemIndexOf("delta"));
            // Removing row 0 keeps beta's check but clears the selection.
            list.RemoveItem(0);
            Assert.Equal(new[] { "beta", "gamma" }, list.Items);
            Assert.Equal(new[] { "beta" }, list.CheckedItems());
            Assert.Equal(-1, list.SelectedIndex);

            string clicked = null;
            list.OnMenuButtonClick += (s, e) => clicked = e.Text;
            list.AddMenuButton("add", new Bitmap(16, 16));
            // Menu buttons are child controls named "menuButton_" plus their text, which the click
            // event reports back.
            Control button = list.Controls["menuButton_add"];
            Ui.Call(button, "OnMouseClick", Ui.Left(2, 2));
            Assert.Equal("add", clicked);

            list.ClearAll();
            Assert.Empty(list.Items);
            Assert.Null(list.SelectedItem);
        }

        [Fact]
        public void ClickTogglesCheckAndOutsideClearsSelection()
        {
            TwListBox list = NewList("a", "b", "c");
            Ui.Call(list, "OnMouseClick", Ui.Left(5, 5));
            // A second click on the same row unchecks it while keeping it selected.
            Ui.Call(list, "OnMouseClick", Ui.Left(5, 5));
            Assert.Empty(list.CheckedItems());
            Assert.Equal(0, list.SelectedIndex);
            // y 89 is below the third row, so the click clears the selection.
            Ui.Call(list, "OnMouseClick", Ui.Left(5, 3 * 28 + 5));
            Assert.Equal(-1, list.SelectedIndex);

            list.SetItemsChecked(new[] { 0, 2 }, true);
            Assert.Equal(new[] { "a", "c" }, list.CheckedItems());
            list.SetItemCheckState(0, CheckState.Unchecked);
            list.SetItemCheckState(1, CheckState.Checked);
            Assert.Equal(new[] { "b", "c" }, list.CheckedItems());
        }

        [Fact]
        public void HeaderShiftsItemsAndLongListsScroll()
        {
            TwListBox list = new TwListBox { Size = new Size(200, 100), HeaderVisible = true, HeaderName = "Scanners" };
            list.AddItem(Enumerable.Range(0, 10).Select(i => "item " + i).ToList());
            foreach (int i in Enumerable.Range(10, 10)) list.AddItem("item " + i);
            Ui.Paint(list).Dispose();
            // The header adds 35 pixels, so y 40 is row 0.
            Ui.Call(list, "OnMouseClick", Ui.Left(5, 35 + 5));
            Assert.Equal(0, list.SelectedIndex);

            VScrollBar scroll = Ui.Get<VScrollBar>(list, "vScroll");
            Assert.True(scroll.Enabled);
            // Full rows under the header are (100 - 1 - 35) / 28 = 2, so Maximum is 20 - 2 = 18.
            Assert.Equal(20 - (100 - 1 - 35) / 28, scroll.Maximum);
            Ui.Call(list, "OnMouseWheel", Ui.Mouse(MouseButtons.None, 0, 0, -120));
            Assert.Equal(1, scroll.Value);
            // Selecting the last row scrolls it into view, at Maximum.
            list.SelectedIndex = 19;
            Assert.Equal(scroll.Maximum, scroll.Value);

            // A 200-character item is wider than the box and enables the horizontal bar.
            list.AddItem(new List<string> { new string('w', 200) });
            Assert.True(Ui.Get<HScrollBar>(list, "hScroll").Enabled);

            while (list.Items.Length > 2) list.RemoveItem(list.Items.Length - 1);
            // With only two items left the vertical scroll is back at 0.
            Assert.Equal(0, scroll.Value);
        }
    }

    public class FlatTabControlTests
    {
        /// <summary>
        /// Win32 mouse message ids, passed to the filter as the message loop would pass them.
        /// </summary>
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;

        private static Message MouseMessage(Control c, int msg, Point p)
        {
            // Packs the point as a Win32 lParam: y in the high word, x in the low 16 bits.
            return Message.Create(c.Handle, msg, IntPtr.Zero, (IntPtr)((p.Y << 16) | (p.X & 0xFFFF)));
        }

        [Fact]
        public void MenuButtonsClickHoverAndRemoveTabPage()
        {
            TwFlatTabControl tabs = new TwFlatTabControl { Size = new Size(400, 200) };
            tabs.TabPages.Add("first", "First");
            tabs.TabPages.Add("second", "Second");
            tabs.AddTopMenuButton(new Bitmap(40, 40), "save");
            Form host = Ui.Host(tabs);
            Ui.Paint(tabs).Dispose();
            Assert.Equal(Color.White, tabs.TabPages[0].BackColor);

            string clicked = null;
            tabs.OnMenuButtonClick += (s, e) => clicked = e.ButtonId;
            // Top menu buttons are handled through an application message filter, read here from a
            // private field.
            IMessageFilter filter = Ui.Get<IMessageFilter>(tabs, "_messageFilter");
            // 30 pixels left of the right edge and 20 down lies over the save button.
            Point onButton = new Point(tabs.Width - 30, 20);

            Message move = MouseMessage(tabs, WM_MOUSEMOVE, onButton);
            // The filter returns false, so the move is not swallowed, and records the button under
            // the mouse.
            Assert.False(filter.PreFilterMessage(ref move));
            Assert.Equal("save", Ui.Get<string>(tabs, "topMenuMouseOver"));
            Message outside = MouseMessage(host, WM_MOUSEMOVE, new Point(450, 350));
            filter.PreFilterMessage(ref outside);
            // A move outside the control resets the hover name to an empty string.
            Assert.Equal("", Ui.Get<string>(tabs, "topMenuMouseOver"));

            Message elsewhere = MouseMessage(tabs, WM_LBUTTONDOWN, new Point(5, 100));
            filter.PreFilterMessage(ref elsewhere);
            Assert.Null(clicked);
            Message click = MouseMessage(tabs, WM_LBUTTONDOWN, onButton);
            Assert.False(filter.PreFilterMessage(ref click));
            Assert.Equal("save", clicked);
            tabs.Width = 300;
            Ui.Paint(tabs).Dispose();
            clicked = null;
            // After narrowing and repainting, the same offset from the new right edge still hits
            // the button, so its position follows the width.
            Message moved = MouseMessage(tabs, WM_LBUTTONDOWN, new Point(tabs.Width - 30, 20));
            filter.PreFilterMessage(ref moved);
            Assert.Equal("save", clicked);

            tabs.RemoveTabPage("Second");
            Assert.Equal(1, tabs.TabCount);
            Size itemSize = tabs.ItemSize;
            tabs.ShowTabItems = false;
            // Hiding tab items shrinks ItemSize to 0x1; showing them restores the earlier size.
            Assert.Equal(new Size(0, 1), tabs.ItemSize);
            tabs.ShowTabItems = true;
            Assert.Equal(itemSize, tabs.ItemSize);
            host.Close();
        }
    }

    public class TabControlTests
    {
        [Fact]
        public void SideBarButtonsSelectPagesAndMenuCollapses()
        {
            ImageList bottom = new ImageList();
            bottom.Images.Add("Help", new Bitmap(16, 16));
            // SideBottomButtons supplies the images for the side bar's bottom buttons, one per
            // image key.
            TwTabControl tabs = new TwTabControl { SideBottomButtons = bottom };
            tabs.TabPages.Add("scan", "Scan");
            tabs.TabPages.Add("options", "Options");
            Form host = Ui.Host(tabs, 600, 400);
            Panel sideBar = host.Controls.OfType<Panel>().Single();

            List<string> clicked = new List<string>();
            tabs.OnItemClick += (s, e) => clicked.Add((string)s);
            // Side buttons are named "sideButton" plus the page name; clicking one selects that
            // page.
            Ui.Call(sideBar.Controls["sideButtonoptions"], "OnClick", EventArgs.Empty);
            Assert.Equal(1, tabs.SelectedIndex);
            // Bottom buttons are named after their image key and leave the page as it is; both
            // kinds pass their name as the sender of OnItemClick.
            Ui.Call(sideBar.Controls["sideBottomButtonHelp"], "OnClick", EventArgs.Empty);
            Assert.Equal(1, tabs.SelectedIndex);
            Assert.Equal(new[] { "options", "Help" }, clicked);
            Ui.Paint(sideBar).Dispose();

            // The tab control sits right of the side bar, so its Left equals the expanded width
            // until the menu button collapses the bar.
            Assert.Equal(TwTabControl.UnCollapsedSideBarWidth, tabs.Left);
            Ui.Call(Ui.Get<Control>(tabs, "menuButton"), "OnClick", EventArgs.Empty);
            Assert.Equal(TwTabControl.CollapsedSideBarWidth, tabs.Left);
            Assert.Equal(sideBar.Width - TwTabControl.CollapsedSideBarWidth, tabs.Width);

            Exception thrown = null;
            // Exceptions from messages pumped by DoEvents during closing reach
            // Application.ThreadException; this handler records one for the assertion.
            System.Threading.ThreadExceptionEventHandler onException = (s, e) => thrown = e.Exception;
            Application.ThreadException += onException;
            host.Close();
            Application.DoEvents();
            Application.ThreadException -= onException;
            Assert.Null(thrown);
            Assert.True(tabs.IsDisposed);
        }
    }
}
