/*
 * Drives TwImageView and its inner TwSelectablePictureBox through loading, fit and zoom,
 * censoring, cropping, and rectangle selection by mouse and keyboard. Input arrives through
 * Ui.Call on handler names such as OnMouseDown, OnMouseMove and OnMouseUp, with some tests hosting
 * the control in a Form first. Expected sizes follow from a 300x200 view showing a 200x100 image,
 * or from a 400x200 box stretching a 200x100 background, where control coordinates are twice image
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using Xunit;

namespace BelreTo.Tests
{
    public class ImageViewTests
    {
        /// <summary>
        /// Reads the private picture box that shows the view's image, so tests can check its size
        /// and position.
        /// </summary>
        private static TwSelectablePictureBox Box(TwImageView view) { return Ui.Get<TwSelectablePictureBox>(view, "imageToEdit"); }

        [Fact]
        public void LoadFitZoomResizeAndReset()
        {
            TwImageView view = new TwImageView { Size = new Size(300, 200) };
            int resizes = 0;
            view.OnImageResize += (s, e) => resizes++;
            view.LoadImage(Images.Filled(200, 100, Color.White));
            Assert.Equal(new Size(200, 100), view.GetImageSize());

            view.FitToPanel = true;
            // Fit leaves 10 pixels each side: width 300 - 20 = 280, height 140 keeps 2:1, and the
            // box is centred vertically at (200 - 140) / 2 = 30.
            Assert.Equal(new Size(280, 140), Box(view).Size);
            Assert.Equal(new Point(10, 30), Box(view).Location);
            view.FitToPanel = false;
            // Turning fit off keeps the fitted size instead of going back to 200x100.
            Assert.Equal(new Size(280, 140), Box(view).Size);
            view.ZoomIn();
            // Zoom in multiplies by 1.1, 280 to 308; zoom out by 0.9, 308 to 277.2 truncated to
            // 277. Every height asserted here is width times 100/200 truncated, e.g. 277 to 138.
            Assert.Equal(new Size(308, 154), Box(view).Size);
            view.ZoomOut();
            Assert.Equal(new Size(277, 138), Box(view).Size);
            Ui.Call(view, "OnMouseWheel", Ui.Mouse(MouseButtons.None, 0, 0, 120)); // Mono passes a plain MouseEventArgs
            // A positive delta zooms in: 277 × 1.1 = 304.7, so 304 wide and 152 high.
            Assert.Equal(new Size(304, 152), Box(view).Size);

            // Corners are given bottom-right first, yet (20,20) inside 10..50 by 10..40 turns
            // black and (60,20) does not, so the points are normalised.
            Bitmap censored = view.DrawRectangle(new KeyValuePair<Point, Point>(new Point(50, 40), new Point(10, 10)), (Bitmap)view.PreviewImage);
            Assert.Equal(Color.Black.ToArgb(), censored.GetPixel(20, 20).ToArgb());
            Assert.Equal(Color.White.ToArgb(), censored.GetPixel(60, 20).ToArgb());
            // Resetting rebuilds the preview from the original, which the drawing left white.
            view.ResetToOriginal();
            Assert.Equal(Color.White.ToArgb(), ((Bitmap)view.PreviewImage).GetPixel(20, 20).ToArgb());

            view.ResizeImage(100, 50);
            Assert.Equal(new Size(100, 50), view.PreviewImage.Size);
            Assert.Equal(new Size(100, 50), view.GetOriginalImage().Size);
            // Only ResizeImage raised OnImageResize; fitting and zooming raised none.
            Assert.Equal(1, resizes);
        }

        [Fact]
        public void CensorToolBlacksOutTheDraggedRectangle()
        {
            TwImageView view = new TwImageView { Size = new Size(300, 200) };
            // Hosting in a Form gives the box a window, so PointToScreen maps to real screen
            // points.
            Form host = Ui.Host(view);
            view.LoadImage(Images.Filled(200, 100, Color.White));
            view.UseCensorTool = true;
            KeyValuePair<Point, Point> censored = new KeyValuePair<Point, Point>();
            view.OnCensor += (s, e) => censored = e.Path;
            TwSelectablePictureBox box = Box(view);

            // The screen cursor is put at the same point each event carries, so the tool sees one
            // position whichever source it reads.
            Cursor.Position = box.PointToScreen(new Point(10, 10));
            Ui.Call(box, "OnMouseDown", Ui.Left(10, 10));
            Cursor.Position = box.PointToScreen(new Point(50, 40));
            Ui.Call(box, "OnMouseMove", Ui.Left(50, 40));
            Ui.Call(box, "OnMouseUp", Ui.Left(50, 40));

            Assert.Equal(new Point(10, 10), censored.Key);
            Assert.Equal(new Point(50, 40), censored.Value);
            Bitmap image = (Bitmap)view.PreviewImage;
            Assert.Equal(Color.Black.ToArgb(), image.GetPixel(30, 20).ToArgb());
            Assert.Equal(Color.White.ToArgb(), image.GetPixel(60, 20).ToArgb());
            // Censoring blacks out the preview only; the original stays white.
            Assert.Equal(Color.White.ToArgb(), ((Bitmap)view.GetOriginalImage()).GetPixel(30, 20).ToArgb());

            view.UseCensorTool = false;
            Point start = box.Location;
            Cursor.Position = box.PointToScreen(new Point(10, 10));
            Ui.Call(box, "OnMouseDown", Ui.Left(10, 10));
            Ui.Call(box, "OnMouseMove", Ui.Left(30, 25));
            Ui.Call(box, "OnMouseUp", Ui.Left(30, 25));
            // Without the censor tool the same gesture pans the box by the mouse delta, (30 - 10,
            // 25 - 10) = (20, 15).
            Assert.Equal(new Point(start.X + 20, start.Y + 15), box.Location);
            host.Close();
        }

        [Fact]
        public void CropFromTheContextMenuReportsTheSelection()
        {
            TwImageView view = new TwImageView { Size = new Size(300, 200) };
            Form host = Ui.Host(view);
            view.LoadImage(Images.Filled(200, 100, Color.White));
            RectangleF cropped = RectangleF.Empty;
            int resizes = 0;
            view.OnImageCrop += (s, e) => cropped = e.Data;
            view.OnImageResize += (s, e) => resizes++;

            // With no selection the crop does nothing and raises no resize.
            view.PerformCrop();
            Assert.Equal(0, resizes);
            view.EnableSelection(true);
            view.SetSelection(new RectangleF(10, 10, 50, 40));
            Assert.Equal(new Rectangle(10, 10, 50, 40), view.GetSelection());
            // The first item of the view's context menu is the crop command.
            MenuItem crop = Ui.Get<ContextMenu>(view, "ImageContextMenu").MenuItems[0];
            Ui.Call(view, "CropItem_Click", crop, EventArgs.Empty);
            Application.DoEvents(); // delivers the Escape that the crop sends, before any later dialog takes it
            Assert.Equal(new RectangleF(10, 10, 50, 40), cropped);
            Assert.Equal(1, resizes);
            // The image shrinks to the 50x40 selection, which is then cleared.
            Assert.Equal(new Size(50, 40), view.GetImageSize());
            Assert.Equal(Rectangle.Empty, view.GetSelection());

            view.SetSelection(new RectangleF(10, 10, 50, 40));
            // Disabling selection also clears an existing one.
            view.EnableSelection(false);
            Assert.Equal(Rectangle.Empty, view.GetSelection());
            host.Close();
        }
    }

    public class SelectablePictureBoxTests
    {
        private static TwSelectablePictureBox NewBox()
        {
            return new TwSelectablePictureBox { Size = new Size(400, 200), BackgroundImage = new Bitmap(200, 100), BackgroundImageLayout = ImageLayout.Stretch, EnableSelection = true };
        }

        /// <summary>
        /// A drag is a press, one move to the end point, then a release, all with the same button.
        /// </summary>
        private static void Drag(Control c, MouseButtons button, Point from, Point to)
        {
            Ui.Call(c, "OnMouseDown", Ui.Mouse(button, from.X, from.Y));
            Ui.Call(c, "OnMouseMove", Ui.Mouse(button, to.X, to.Y));
            Ui.Call(c, "OnMouseUp", Ui.Mouse(button, to.X, to.Y));
        }

        [Fact]
        public void DragSelectsMovesResizesAndEscapeClears()
        {
            TwSelectablePictureBox box = NewBox();
            // Dragging up-left from (100,60) to (20,20) normalises to (20,20,80,40); with true the
            // rectangle is in image pixels, halved to (10,10,40,20).
            Drag(box, MouseButtons.Left, new Point(100, 60), new Point(20, 20));
            Assert.Equal(new RectangleF(20, 20, 80, 40), box.GetSelection(false));
            Assert.Equal(new RectangleF(10, 10, 40, 20), box.GetSelection(true));

            // Starting inside the selection moves it by (20,10).
            Drag(box, MouseButtons.Left, new Point(60, 40), new Point(80, 50));
            Assert.Equal(new RectangleF(40, 30, 80, 40), box.GetSelection(false));
            // (120,50) lies on the right edge at 40 + 80, so dragging it to 160 widens the
            // selection to 120 and leaves the rest.
            Drag(box, MouseButtons.Left, new Point(120, 50), new Point(160, 50));
            Assert.Equal(new RectangleF(40, 30, 120, 40), box.GetSelection(false));
            // Dragging the top-left corner to (30,10) keeps the bottom-right at (160,70), giving
            // 130x60.
            Drag(box, MouseButtons.Left, new Point(40, 30), new Point(30, 10));
            Assert.Equal(new RectangleF(30, 10, 130, 60), box.GetSelection(false));
            // Moving with no button only sets the cursor: diagonal resize near the top-left
            // corner, move inside the selection.
            Ui.Call(box, "OnMouseMove", Ui.Mouse(MouseButtons.None, 31, 11));
            Assert.Equal(Cursors.SizeNWSE, box.Cursor);
            Ui.Call(box, "OnMouseMove", Ui.Mouse(MouseButtons.None, 100, 40));
            Assert.Equal(Cursors.SizeAll, box.Cursor);

            Ui.Call(box, "OnKeyDown", new KeyEventArgs(Keys.Escape));
            Assert.Equal(RectangleF.Empty, box.GetSelection(true));
            // A zero-length drag after Escape creates no selection.
            Drag(box, MouseButtons.Left, new Point(5, 5), new Point(5, 5));
            Assert.Equal(RectangleF.Empty, box.GetSelection(true));

            // MakeSelection takes image coordinates and clips to the 200x100 image, so
            // (150,50,100,100) becomes 50x50.
            box.MakeSelection(new RectangleF(150, 50, 100, 100));
            Assert.Equal(new RectangleF(150, 50, 50, 50), box.GetSelection(true));
            box.EnableSelection = false;
            box.ClearSelection();
            Drag(box, MouseButtons.Left, new Point(100, 60), new Point(20, 20));
            Assert.Equal(RectangleF.Empty, box.GetSelection(true));
        }

        [Fact]
        public void RightClickInsideTheSelectionOnly()
        {
            TwSelectablePictureBox box = NewBox();
            // The right button both draws selections and, inside one, raises
            // OnSelectionRightClick.
            box.SelectionMouseButton = MouseButtons.Right;
            int rightClicks = 0;
            box.OnSelectionRightClick += (s, e) => rightClicks++;

            // The drag that creates the selection is not a right click; the mouse ends on its
            // corner (100,60), which still counts as inside.
            Drag(box, MouseButtons.Right, new Point(20, 20), new Point(100, 60));
            Assert.Equal(0, rightClicks);
            Assert.True(box.MouseInSelectionArea());
            Drag(box, MouseButtons.Right, new Point(300, 150), new Point(300, 150));
            Assert.Equal(0, rightClicks);
            Assert.False(box.MouseInSelectionArea());
            // A right click inside raises the event once and leaves the selection unchanged.
            Drag(box, MouseButtons.Right, new Point(50, 40), new Point(50, 40));
            Assert.Equal(1, rightClicks);
            Assert.Equal(new RectangleF(20, 20, 80, 40), box.GetSelection(false));
        }
    }
}
