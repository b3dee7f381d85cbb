/*
 * Exercises the image strip control TwImageListView and the StorageItem thumbnail holder against
 * an in-memory document manager. Each ImageListViewTests case builds a fresh 400x100 list wired to
 * that manager and counts its item-count and selection events. It then drives clicks and button
 * handlers through Ui.Call, naming item controls "imageControl_" plus their index. Assertions
 * check both the list's items and which storage keys remain in the manager, so adds, moves and
 * discards are judged by what they store and release.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Data;
using BelreTo.Stubs;
using BelreTo.Utils;
using Xunit;

namespace BelreTo.Tests
{
    /// <summary>
    /// Fixtures for the tests: solid-colour bitmaps and temp paths made unique by a new Guid, so
    /// repeated runs do not collide on a file.
    /// </summary>
    internal static class Images
    {
        public static Bitmap Filled(int width, int height, Color color)
        {
            Bitmap bmp = new Bitmap(width, height);
            // Clear fills every pixel, so any GetPixel on the result reads color; the Graphics is
            // disposed here while the bitmap goes to the caller, who owns it.
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(color);
            return bmp;
        }

        public static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }
    }

    public class ImageListViewTests
    {
        /// <summary>
        /// Shared with the list so tests can check which storage keys were written or released.
        /// </summary>
        private readonly MemoryDocumentManager documents = new MemoryDocumentManager();
        private readonly TwImageListView list;
        /// <summary>
        /// Incremented by the handlers hooked in the constructor; xUnit builds a new instance per
        /// test, so both counts start at zero in each case.
        /// </summary>
        private int countEvents;
        private int selectionEvents;

        public ImageListViewTests()
        {
            list = new TwImageListView { DocumentManager = documents, Size = new Size(400, 100) };
            list.OnItemCountChanged += (s, e) => countEvents++;
            list.OnItemSelectedChanged += (s, e) => selectionEvents++;
        }

        private void AddImages(int count)
        {
            for (int i = 0; i < count; i++) list.AddImage(Images.Filled(40, 30, Color.Blue));
        }

        /// <summary>
        /// Item controls are looked up by position, so after a move or discard the same index can
        /// name a different item.
        /// </summary>
        private Control Box(int i) { return list.Controls["imageControl_" + i]; }

        private void Click(int i) { Ui.Call(list, "PictureBox_Click", Box(i), Ui.Left(5, 5)); }

        /// <summary>
        /// Maps selected items back to their positions and sorts them, so assertions compare index
        /// sets whatever order the selection was made in.
        /// </summary>
        private int[] Selected() { return list.SelectedItems.Select(item => list.Items.IndexOf(item)).OrderBy(i => i).ToArray(); }

        [Fact]
        public void AddsFromImagePathsPdfPageAndStorageKey()
        {
            // A 200x100 bitmap is stored under a generated key and thumbnailed at 90x45, keeping
            // the 2:1 ratio.
            list.AddImage(Images.Filled(200, 100, Color.Red));
            Assert.True(documents.ContainsKey(list.Items[0].StorageKey));
            Assert.Equal(new Size(90, 45), list.Items[0].GetThumbnailImage().Size);

            string png = Images.TempFile(".png");
            Images.Filled(50, 40, Color.Blue).Save(png);
            list.AddImage(png);
            Assert.Equal(png, list.Items[1].StorageKey);
            Assert.Equal(png, list.Items[1].FilePath);

            string tif = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "threepages.tif");
            // A three-page TIFF expands into three items keyed by the path plus _Page0, _Page1 and
            // _Page2; item 3 is its second page.
            list.AddImage(tif);
            Assert.Equal(new[] { tif + "_Page0", tif + "_Page1", tif + "_Page2" }, list.Items.Skip(2).Select(i => i.StorageKey));
            Assert.Equal(Color.FromArgb(0, 200, 0), list.Items[3].GetOrginalBitmap().GetPixel(1, 1));

            string pdf = Images.TempFile(".pdf");
            // A minimal PDF whose page tree lists two pages; PageNum 1 picks the second, and its
            // key gets _Page1 appended as the TIFF pages do.
            File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj << /Type /Catalog /Pages 2 0 R >> endobj\n2 0 obj << /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >> endobj\n3 0 obj << /Type /Page /Parent 2 0 R >> endobj\n4 0 obj << /Type /Page /Parent 2 0 R >> endobj\n%%EOF");
            list.AddImage(new PdfImageInfo(documents, "") { FilePath = pdf, PageNum = 1, PDFResolution = 20 });
            Assert.Equal(pdf + "_Page1", list.Items[5].StorageKey);
            Assert.Equal(new Size(170, 220), list.Items[5].GetOrginalBitmap().Size);

            // Reuses the PNG's key, so two items now refer to one stored entry.
            list.AddImage(new FileImageInfo { StorageKey = png, DocumentManager = documents });
            list.AddImage(new FileImageInfo());
            list.AddImage("elsewhere", new Bitmap(9, 9));
            Assert.Equal(8, list.Items.Count);
            // Eight items but only six count events, so not every item added above raised an event
            // of its own.
            Assert.Equal(6, countEvents);
            // A path to a file that was never written is ignored and the count stays at eight.
            list.AddImage(Images.TempFile(".png"));
            Assert.Equal(8, list.Items.Count);

            File.Delete(png);
            File.Delete(pdf);
        }

        [Fact]
        public void ClickControlAndShiftSelect()
        {
            AddImages(5);
            try
            {
                Click(1);
                Assert.Equal(new[] { 1 }, Selected());
                Ui.HoldKeys(Keys.Control);
                Click(3);
                Assert.Equal(new[] { 1, 3 }, Selected());
                // Control-click on an already selected item removes it, leaving only 3.
                Click(1);
                Assert.Equal(new[] { 3 }, Selected());
                Ui.HoldKeys(Keys.Shift);
                // Shift-click on 3 selects 1 through 3, so the range starts at item 1, the last
                // item clicked, even though that click deselected it.
                Click(3);
                Assert.Equal(new[] { 1, 2, 3 }, Selected());
            }
            finally
            {
                // Releasing modifiers in finally keeps a held Control or Shift from reaching later
                // clicks if an assertion fails.
                Ui.HoldKeys(Keys.None);
            }
            Click(4);
            Assert.Equal(new[] { 4 }, Selected());
            // A click on the list itself rather than on an item clears the selection.
            Ui.Call(list, "OnClick", EventArgs.Empty);
            Assert.Empty(Selected());
            // Each of the six clicks changed the selection and raised exactly one event.
            Assert.Equal(6, selectionEvents);
        }

        [Fact]
        public void MovesCarryCustomDataAndButtonsEditOrDiscard()
        {
            AddImages(3);
            string first = list.Items[0].StorageKey;
            // Custom data is attached by index but travels with the item when it moves.
            list.AddImageCustomData(0, "history");
            list.MoveRight("imageControl_0");
            Assert.Equal(first, list.Items[1].StorageKey);
            Assert.Equal("history", list.GetImageCustomData(1));
            Assert.Null(list.GetImageCustomData(0));
            list.MoveLeft("imageControl_1");
            Assert.Equal(first, list.Items[0].StorageKey);
            Assert.Equal("history", list.GetImageCustomData(0));
            // Moving the first item left is a no-op.
            list.MoveLeft("imageControl_0");
            Assert.Equal(first, list.Items[0].StorageKey);
            Click(1);
            // With item 1 selected, swapping items 0 and 1 carries the selection to index 0;
            // moving back restores it to 1.
            list.MoveRight("imageControl_0");
            Assert.Equal(new[] { 0 }, Selected());
            list.MoveLeft("imageControl_1");
            Assert.Equal(new[] { 1 }, Selected());

            TwImageEventArgs edited = null, editClicked = null;
            list.OnItemDoubleClick += (s, e) => edited = e;
            list.OnItemEditClick += (s, e) => editClicked = e;
            // The edit button raises both the double-click and the edit-click events for its item,
            // carrying ImageId 2 and that item's key.
            Ui.Call(list, "MenuButton_Click", Box(2).Controls["editButton"], Ui.Left(1, 1));
            Assert.Equal(2, edited.ImageId);
            Assert.Equal(list.Items[2].StorageKey, edited.StorageKey);
            Assert.Equal(2, editClicked.ImageId);
            Ui.Call(list, "PictureBox_DoubleClick", Box(1), Ui.Left(1, 1));
            Assert.Equal(1, edited.ImageId);

            // Index 0 holds first again after the moves; trashing it removes the item and deletes
            // its stored bytes.
            Ui.Call(list, "MenuButton_Click", Box(0).Controls["trashButton"], Ui.Left(1, 1));
            Assert.Equal(2, list.Items.Count);
            Assert.False(documents.ContainsKey(first));
        }

        [Fact]
        public void DiscardsReleaseStoredObjects()
        {
            AddImages(4);
            string[] keys = list.Items.Select(i => i.StorageKey).ToArray();
            // A fifth item shares keys[3], so that entry is referenced twice.
            list.AddImage(new FileImageInfo { StorageKey = keys[3], DocumentManager = documents });
            list.AddImageCustomData(2, "third");
            list.AddImageCustomData(4, "last");

            // Discarding index 0 shifts the rest down with their custom data: "third" moves from
            // index 2 to 1.
            list.Discard("imageControl_0");
            Assert.False(documents.ContainsKey(keys[0]));
            Assert.Equal("third", list.GetImageCustomData(1));
            // Items are now keys[1], keys[2], keys[3], keys[3]; clicking 0 and Control-clicking 2
            // selects keys[1] and the first keys[3] item.
            Click(0);
            Ui.HoldKeys(Keys.Control);
            Click(2);
            Ui.HoldKeys(Keys.None);
            list.DiscardSelected();
            Assert.Equal(new[] { keys[2], keys[3] }, list.Items.Select(i => i.StorageKey));
            Assert.Equal(new object[] { "third", "last" }, new[] { list.GetImageCustomData(0), list.GetImageCustomData(1) });
            Assert.False(documents.ContainsKey(keys[1]));
            // keys[3] stays stored because the surviving copy, which carries "last", still
            // references it.
            Assert.True(documents.ContainsKey(keys[3]));

            // DiscardAll releases every remaining key, including the once-shared one.
            list.DiscardAll();
            Assert.Empty(list.Items);
            Assert.False(documents.ContainsKey(keys[2]));
            Assert.False(documents.ContainsKey(keys[3]));
        }

        [Fact]
        public void WheelScrollsThroughManyImages()
        {
            AddImages(10);
            ScrollBar scroll = Ui.Get<ScrollBar>(list, "horizontalScrollBar");
            // Ten items overflow the 400-pixel width, so the scroll range exceeds it.
            Assert.True(scroll.Maximum > list.Width);
            // A negative wheel delta scrolls right by one LargeChange, and item 0 moves from x 2
            // to 2 minus that step.
            Ui.Call(list, "OnMouseWheel", Ui.Mouse(MouseButtons.None, 0, 0, -120));
            Assert.Equal(scroll.LargeChange, scroll.Value);
            Assert.Equal(2 - scroll.LargeChange, Box(0).Left);
            list.ScrollToEnd();
            // ScrollToEnd lands on Maximum - LargeChange, the highest value a WinForms scroll bar
            // reaches from user scrolling.
            Assert.Equal(scroll.Maximum - scroll.LargeChange, scroll.Value);
            Ui.Call(list, "OnMouseWheel", Ui.Mouse(MouseButtons.None, 0, 0, 120));
            Assert.Equal(scroll.Maximum - 2 * scroll.LargeChange, scroll.Value);

            // Writes indices 2 to 9 straight into the private selection list, selecting eight of
            // ten items without clicking.
            Ui.Get<List<int>>(list, "selectedItems").AddRange(Enumerable.Range(2, 8));
            list.DiscardSelected();
            Assert.Equal(0, scroll.Value);
            // Finds item 0's control through GetImageId on each "imageControl_" name and checks it
            // is back at x 2.
            Assert.Equal(2, list.Controls.Cast<Control>().Single(c => c.Name.StartsWith("imageControl_") && list.GetImageId(c.Name) == 0).Left);
        }
    }

    public class StorageItemTests
    {
        [Fact]
        public void KeepsThumbnailAndGivesOriginalFromDocumentManager()
        {
            MemoryDocumentManager documents = new MemoryDocumentManager();
            documents.SetObject("page", Images.Filled(60, 50, Color.Red).ImageToByte());
            // The thumbnail is kept as passed, while the original is decoded from the 60x50 bytes
            // stored under "page".
            StorageItem item = new StorageItem(documents, "page", Images.Filled(30, 20, Color.Red), "scan.png");
            Assert.Equal(new Size(30, 20), item.GetThumbnailImage().Size);
            Assert.Equal(new Size(60, 50), item.GetOrginalBitmap().Size);
            // With no entry for "gone", the original comes back as null.
            Assert.Null(new StorageItem(documents, "gone", new Bitmap(5, 5)).GetOrginalBitmap());
        }
    }
}
