/*
 * Displays one image in a gray, scrollable panel and lets the user zoom, pan, select and crop it,
 * and paint black censor rectangles onto it. LoadImage saves a BMP copy into a memory stream as
 * the original and builds a stretched picture box whose Size, not its bitmap, changes on zoom, so
 * every mouse point must be scaled back to image pixels. Mouse handlers on the picture box switch
 * between censor drawing and dragging. Crop, censor and resize results reach listeners through
 * keyed handler lists.
 */
namespace BelreTo.Controls {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Drawing.Imaging;
    using BelreTo.Utils;
    using BelreTo.Styles;

    /// <summary>
    /// Define new event class to store data for a cropped image event.
    /// </summary>
    public class TALBEVANCropEventArgs : EventArgs {
        /// <summary>
        /// The crop rectangle, as returned by the picture box's GetSelection(true) in PerformCrop.
        /// </summary>
        private RectangleF data;
        public TALBEVANCropEventArgs(RectangleF data) {
            this.data = data;
        }
        public RectangleF Data { get { return data; } }
    }

    /// <summary>
    /// Allows creation of an event for when the drawRect function is called,
    /// so line data will be accessible
    /// </summary>
    public class TALBEVANBrushEventArgs : EventArgs {
        /// <summary>
        /// Key is the drag start and Value the drag end, both already scaled to image pixels by
        /// GetZoomedPoint.
        /// </summary>
        private KeyValuePair<Point, Point> data;
        public TALBEVANBrushEventArgs(KeyValuePair<Point, Point> data) {
            this.data = data;
        }
        public KeyValuePair<Point, Point> Path { get { return data; } }
    } 

    /// <summary>
    /// A panel for editing, censoring, and cropping images.
    /// </summary>
    public class TwImageView : TwPanel {
        private const int ZoomPercent = 2;
        /// <summary>
        /// Each event keeps its handlers in its own EventHandlerList under a static key; raising
        /// code reads the list by that key and casts the delegate back.
        /// </summary>
        protected EventHandlerList imageCropEventDelegates = new EventHandlerList();
        protected EventHandlerList brushEventDelegates = new EventHandlerList();
        protected EventHandlerList imageResizeEventDelegates = new EventHandlerList();
        private static readonly object imageCropEventKey = new object();
        private static readonly object brushEventKey = new object();
        private static readonly object imageResizeEventKey = new object();
        /// <summary>
        /// Size of the last bitmap set through PreviewImage; a change triggers a refit.
        /// </summary>
        private Size PrevImageSize = new Size(0, 0);
        /// <summary>
        /// Null until the first LoadImage; ClearImage disposes it but leaves the field set.
        /// </summary>
        private TwSelectablePictureBox imageToEdit;
        public event EventHandler<TALBEVANCropEventArgs> OnImageCrop {
            add { imageCropEventDelegates.AddHandler(imageCropEventKey, value); }
            remove { imageCropEventDelegates.RemoveHandler(imageCropEventKey, value); }
        }
        public event EventHandler<TALBEVANBrushEventArgs> OnCensor {
            add { brushEventDelegates.AddHandler(brushEventKey, value); }
            remove { brushEventDelegates.RemoveHandler(brushEventKey, value); }
        }
        public event EventHandler OnImageResize {
            add { imageResizeEventDelegates.AddHandler(imageResizeEventKey, value); }
            remove { imageResizeEventDelegates.RemoveHandler(imageResizeEventKey, value); }
        }
        public RectangleF SelectionRectangle {
            get { return new RectangleF(0f, 0f, 0f, 0f); }
            set { }
        }
        /// <summary>
        /// Zoom level in percent, 100 meaning actual pixel size; GetZoomPercent scales it in 10%
        /// steps and AdjustImageToPanel resets it.
        /// </summary>
        private double CurrentZoomRatio = 100;
        private ITwStyle style = new TwDefaultStyle();
        private bool fitToPanel;
        private bool isMouseDown = false;
        private Point LastMouseLocation;
        /// <summary>
        /// Only LoadImage refills this, so censor marks painted onto the preview are not in it,
        /// while crops and resizes become the new original.
        /// </summary>
        private MemoryStream originalImage = new MemoryStream();
        /// <summary>
        /// Guards Zoom against nested calls; the lock alone would not, since a thread can re-enter
        /// a lock it already holds.
        /// </summary>
        private bool zooming = false;
        private object zoomLock = new object();
        private ContextMenu ImageContextMenu;
        public bool ContextMenuEnabled = true;
        /// <summary>
        /// Whether or not the image should be set to fit the panel.
        /// </summary>
        public bool FitToPanel {
            get { 
                return this.fitToPanel; 
            } set {
                // Scrollbars are only needed when the image can be larger than the panel.
                this.AutoScroll = !value;
                // Set before AdjustImageToPanel, which reads FitToPanel to pick its branch.
                this.fitToPanel = value;
                AdjustImageToPanel();
            }
        }
        // Point where brush rect began
        private Point brushDownLocation;
        // The location of the points of the drawn rect
        private KeyValuePair<Point, Point> censorPoints;
        // True while details needed to draw rect are being set
        private bool isCensorActive = false;
        /// <summary>
        /// Read through UseCensorTool, which also sets the cursor when a picture box exists.
        /// </summary>
        private bool _useCensorTool = false;
        /// <summary>
        /// The image being previewed.
        /// </summary>
        public Image PreviewImage {
            get {
                // Returns the picture box's bitmap itself, so drawing on it changes what is shown.
                if (imageToEdit != null && imageToEdit.BackgroundImage != null) {
                    return (Bitmap)this.imageToEdit.BackgroundImage;
                } else {
                    // With nothing loaded, callers get a fresh 1x1 bitmap not tied to the view.
                    return new Bitmap(1, 1);
                }
            } set {
                if (imageToEdit != null) {
                    // Only the bitmap changes here; the box keeps its displayed size and the
                    // original stream is untouched.
                    imageToEdit.BackgroundImage = TwUtil.Indexed2Image(value, PixelFormat.Format32bppArgb);
                    // The new image's size is compared with the last stored size; only a change
                    // triggers a refit, so same-sized edits keep the current zoom and position.
                    if (this.PrevImageSize != value.Size) {
                        AdjustImageToPanel();
                    }
                    this.PrevImageSize = imageToEdit.BackgroundImage.Size;
                }
            }
        }
        /// <summary>
        /// Creates the image view with its context menu.
        /// </summary>
        public TwImageView() {
            // Double buffering avoids flicker while the box is moved and resized; UserPaint makes
            // OnPaint draw the gray background.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            this.AutoScroll = true;
            CreateContextMenu();          
        }
        /// <summary>
        /// Change the editing image to match the saved, original image.
        /// </summary>
        public void ResetToOriginal() {
            // LoadImage saves the copy into a new stream, so the restored image also becomes the
            // original again.
            using (Image original = GetOriginalImage()) // LoadImage closes the stream the image reads from
            using (Image copy = new Bitmap(original))
                LoadImage(copy);
        }
        /// <summary>
        /// Returns the saved, original image.
        /// </summary>
        public Image GetOriginalImage() {
            // Rewinds because the stream is reread on each call; every call returns a new Image
            // the caller must dispose.
            this.originalImage.Position = 0;
            return Image.FromStream(this.originalImage);
        }
        /// <summary>
        /// Puts a copy of the image into memory, and loads it into the editor.
        /// </summary>
        /// <param name="tmpImage">The Image to load.</param>
        public void LoadImage(Image tmpImage) {
            // Disposes the old box and stream before both are replaced.
            this.ClearImage();
            this.originalImage = new MemoryStream();
            // Saved as BMP so GetOriginalImage can rebuild the same pixels later.
            tmpImage.Save(this.originalImage, ImageFormat.Bmp);
            CreateImageBox(tmpImage);
        }
        /// <summary>
        /// Computes the largest scale at which the image fits inside the panel less a 20 pixel
        /// margin on each axis, then applies it as a box size or as a zoom level.
        /// </summary>
        private void AdjustImageToPanel() {
            if (imageToEdit == null || imageToEdit.BackgroundImage == null) return;            
            const int HorizontalMargin = 20;
            const int VerticalMargin = 20;
            // Example: a 1600x1200 image in an 820x620 panel gives 800/1600 = 0.5 and 600/1200 =
            // 0.5, so ratio 0.5.
            var widthRatio = (double)(this.Width - HorizontalMargin) / imageToEdit.BackgroundImage.Width;
            var heightRatio = (double)(this.Height - VerticalMargin) / imageToEdit.BackgroundImage.Height;
            double ratio = Math.Min(widthRatio, heightRatio);
            // Two decimals keep the value usable as a whole percent below.
            ratio = Math.Round(ratio, 2, MidpointRounding.ToEven);
            if (FitToPanel) {
                // In the example this gives an 800x600 box, centred and repainted.
                var tmpHeight = Convert.ToInt32(imageToEdit.BackgroundImage.Height * ratio);
                var tmpWidth = Convert.ToInt32(imageToEdit.BackgroundImage.Width * ratio);
                this.imageToEdit.Size = new Size(tmpWidth, tmpHeight);
                this.CenterImageControl();
                this.Invalidate();
            } else {
                // In the example CurrentZoomRatio becomes 50 and Zoom scales the box to 50% of the
                // image.
                this.CurrentZoomRatio = (int)(ratio * 100);
                this.Zoom(CurrentZoomRatio);
                this.CenterImageControl();
            }
            this.PerformLayout();
        }
        /// <summary>
        /// Resizes the image to the specified size.
        /// </summary>
        /// <param name="newWidth">Pixel width to set the image to.</param>
        /// <param name="newHeight">Pixel height to set the image to.</param>
        public void ResizeImage(int newWidth, int newHeight) {
            // The resized bitmap goes through LoadImage, so it becomes the new original and the
            // box is rebuilt at its pixel size.
            using (Image finished = TwUtil.ResizeBitmap((Bitmap)this.PreviewImage, newWidth, newHeight))
                this.LoadImage(finished);
            // Listeners are told only after the new image is loaded.
            EventHandler handler = (EventHandler)this.imageResizeEventDelegates[imageResizeEventKey];
            if (handler != null) handler(this, new EventArgs());
        }
        /// <summary>
        /// Returns the size of the image being edited.
        /// </summary>
        /// <returns></returns>
        public Size GetImageSize() {
            // The bitmap's pixel size, not the zoomed size of the box on screen; throws if no
            // image is loaded.
            return imageToEdit.BackgroundImage.Size;
        }
        /// <summary>
        /// Builds a picture box at the image's own size; ImageLayout.Stretch is what lets Zoom
        /// rescale the display by changing only the box's Size.
        /// </summary>
        private void CreateImageBox(Image image) {
            imageToEdit = new TwSelectablePictureBox();
            // Selection starts off and is made with the right button, leaving the left button for
            // panning and censoring.
            imageToEdit.EnableSelection = false;
            imageToEdit.SelectionMouseButton = MouseButtons.Right;
            imageToEdit.BackgroundImageLayout = ImageLayout.Stretch;
            imageToEdit.Size = image.Size;
            imageToEdit.BackgroundImage = TwUtil.Indexed2Image(image, PixelFormat.Format32bppArgb);            
            imageToEdit.MouseWheel += ImageToEdit_MouseWheel;
            imageToEdit.MouseMove += ImageToEdit_MouseMove;
            imageToEdit.MouseDown += ImageToEdit_MouseDown;
            imageToEdit.MouseUp += ImageToEdit_MouseUp;
            imageToEdit.Paint += ImageToEdit_Paint;
            imageToEdit.OnSelectionRightClick += ImageToEdit_OnSelectionRightClick;
            // Centred in the panel; unlike PreviewImage's setter, this does not refit to the
            // panel.
            this.Controls.Add(imageToEdit);
            CenterImageControl();
        }

        /// <summary>
        /// Draws a live preview of the censor rectangle while dragging, in box coordinates, since
        /// this paints the zoomed box and not the bitmap.
        /// </summary>
        private void ImageToEdit_Paint(object sender, PaintEventArgs e) {
            if (isCensorActive) {
                var startPoint = this.brushDownLocation;
                var endPoint = this.imageToEdit.PointToClient(Cursor.Position);
                DrawRectangle(e.Graphics, this.PreviewImage.Size, startPoint, endPoint);
            }
        }

        /// <summary>
        /// Ends a censor drag by painting the black rectangle into the bitmap in image pixel
        /// coordinates, or ends a pan.
        /// </summary>
        private void ImageToEdit_MouseUp(object sender, MouseEventArgs e) {
            if (this.imageToEdit.MouseInSelectionArea()) return;
            if (UseCensorTool && e.Button == MouseButtons.Left) {
                // Both points are scaled from box coordinates to bitmap pixels so the mark lands
                // where it was drawn at any zoom.
                var startPoint = this.GetZoomedPoint(PreviewImage.Size, this.brushDownLocation);
                var endPoint = this.GetZoomedPoint(PreviewImage.Size, this.imageToEdit.PointToClient(Cursor.Position));
                using (var g = Graphics.FromImage(this.PreviewImage))
                    DrawRectangle(g, PreviewImage.Size, startPoint, endPoint);
                // Listeners get censorPoints as last set by MouseMove, not the points computed
                // here.
                RaiseDrawRectEvent();
                this.isCensorActive = false;
            } else if(!UseCensorTool) {                
                this.Cursor = Cursors.Default;
            }
            this.isMouseDown = false;
        }

        private void RaiseDrawRectEvent() {
            var handler = (EventHandler<TALBEVANBrushEventArgs>)this.brushEventDelegates[brushEventKey];
            if (handler != null) handler(this, new TALBEVANBrushEventArgs(censorPoints));
        }
        /// <summary>
        /// A left press starts a censor drag when the censor tool is on, or a pan when the image is
        /// not fitted to the panel.
        /// </summary>
        private void ImageToEdit_MouseDown(object sender, MouseEventArgs e) {
            if (this.imageToEdit.MouseInSelectionArea()) return;
            if (UseCensorTool && e.Button == MouseButtons.Left) {             
                imageToEdit.ClearSelection();
                brushDownLocation = imageToEdit.PointToClient(Cursor.Position);
                // Reset so a click without movement reports an empty pair.
                this.censorPoints = new KeyValuePair<Point, Point>();
                isCensorActive = true;                
            } else if (e.Button == MouseButtons.Left && !this.FitToPanel) {
                this.Cursor = Cursors.NoMove2D;
                this.LastMouseLocation = this.imageToEdit.PointToClient(Cursor.Position);
                this.isMouseDown = true;
            } 
        }
        /// <summary>
        /// During a censor drag records the scaled corners and repaints the preview; during a pan
        /// moves the box by the mouse's offset.
        /// </summary>
        private void ImageToEdit_MouseMove(object sender, MouseEventArgs e) {
            if (this.imageToEdit.MouseInSelectionArea()) return;
            if (isCensorActive) {
                var startPoint = this.GetZoomedPoint(PreviewImage.Size, this.brushDownLocation);
                var endPoint = this.GetZoomedPoint(PreviewImage.Size, this.imageToEdit.PointToClient(Cursor.Position));
                censorPoints = new KeyValuePair<Point, Point>(startPoint, endPoint);               
                imageToEdit.Invalidate();
            } else if (isMouseDown && !this.FitToPanel) {
                // Both positions are relative to the box, so moving the box by this delta keeps
                // the grabbed point under the cursor.
                int deltaX = this.LastMouseLocation.X - e.Location.X;
                int deltaY = this.LastMouseLocation.Y - e.Location.Y;
                this.imageToEdit.Location = new Point(imageToEdit.Location.X - deltaX, imageToEdit.Location.Y - deltaY);
                // Adding the delta back yields the previous LastMouseLocation, the point still
                // under the cursor after the move.
                this.LastMouseLocation = new Point(e.Location.X + deltaX, e.Location.Y + deltaY);
            } else {
                LastMouseLocation = e.Location;
            }
        }

        /// <summary>
        /// Paints a stored censor rectangle, such as one from OnCensor, onto another bitmap; with a
        /// null bitmap nothing is drawn and null is returned.
        /// </summary>
        public Bitmap DrawRectangle(KeyValuePair<Point, Point> data, Bitmap dest) {
            if (dest != null) {
                using (Graphics g = Graphics.FromImage(dest))
                    DrawRectangle(g, dest.Size, data.Key, data.Value);
            }
            GC.Collect();
            return dest;
        }

        /// <summary>
        /// Fills with black the rectangle spanned by two corner points given in either order.
        /// </summary>
        private void DrawRectangle(Graphics g, Size originalSize, Point startPoint, Point endPoint) {
            var brush = new SolidBrush(Color.Black);           
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            Rectangle rect = new Rectangle();
            // Normalising corners lets a drag go any direction: start (50,40) and end (10,90) give
            // location (10,40) and size 40x50.
            rect.Location = new Point(Math.Min(startPoint.X, endPoint.X), Math.Min(startPoint.Y, endPoint.Y));
            rect.Size = new System.Drawing.Size(Math.Abs(startPoint.X - endPoint.X), Math.Abs(startPoint.Y - endPoint.Y));
            g.FillRectangle(brush, rect);
            brush.Dispose();
        }

        /// <summary>
        /// Maps a box point to bitmap pixels by the ratio of bitmap size to box size, with integer
        /// division truncating.
        /// </summary>
        private Point GetZoomedPoint(Size originalSize, Point point) {
            // Example: a 1000 pixel wide image shown in a 500 pixel wide box maps x=100 to 200.
            point = new Point((originalSize.Width * point.X) / imageToEdit.Size.Width,
                (originalSize.Height * point.Y) / imageToEdit.Size.Height);
            return point;
        }

        /// <summary>
        /// The menu appears on a right-click over a selection, through
        /// ImageToEdit_OnSelectionRightClick.
        /// </summary>
        private void CreateContextMenu() {
            this.ImageContextMenu = new ContextMenu();
            MenuItem cropItem = this.ImageContextMenu.MenuItems.Add("Crop");
            MenuItem cancelItem = this.ImageContextMenu.MenuItems.Add("Cancel");
            // Attach Events to menu items
            cropItem.Click += CropItem_Click;
            cancelItem.Click += CancelItem_Click;
        }
        /// <summary>
        /// Cuts the preview to the rectangle and loads the result as the new image and original, so
        /// ResetToOriginal afterwards returns the cropped image.
        /// </summary>
        public void CropImage(RectangleF rectangle) {
            this.imageToEdit.ClearSelection();
            using (Image cropped = ((Bitmap)this.PreviewImage).Clone(rectangle, PixelFormat.Format32bppArgb))
                this.LoadImage(cropped);
            CenterImageControl();
        }
        // When crop item is clicked in context menu
        private void CropItem_Click(object sender, EventArgs e) {
            PerformCrop();
        }
        /// <summary>
        /// If there is a valid selection area (doesn't equal RectangleF.Empty) that selection will be cropped off.
        /// If no valid selection has been made this function returns without performing a crop.
        /// </summary>
        public void PerformCrop() {
            // RectangleF.Empty means no selection, so nothing is cropped or raised.
            RectangleF selectionRectangle = this.imageToEdit.GetSelection(true);
            if (selectionRectangle == RectangleF.Empty) return;
            // The args are built before CropImage, which clears the selection and replaces the
            // picture box.
            TALBEVANCropEventArgs args = new TALBEVANCropEventArgs(selectionRectangle);
            this.CropImage(selectionRectangle);
            // The resize event is raised before the crop event.
            EventHandler handler = (EventHandler)this.imageResizeEventDelegates[imageResizeEventKey];
            if (handler != null) handler(this, new EventArgs());
            var cropHandler = (EventHandler<TALBEVANCropEventArgs>)this.imageCropEventDelegates[imageCropEventKey];
            if (cropHandler != null) cropHandler(this, args);
            // Simulate escape key to cancel the crop selection.
            SendKeys.Send("{ESC}");
            imageToEdit.ClearSelection();
        }
        // When save selection is clicked in context menu
        private void SaveSelectionItem_Click(object sender, EventArgs e) {
            SendKeys.Send("{ESC}");
        }
        // When cancel item is clicked in context menu
        private void CancelItem_Click(object sender, EventArgs e) {
            imageToEdit.ClearSelection();
            SendKeys.Send("{ESC}");
        }
        // When right clicking on the selection area
        void ImageToEdit_OnSelectionRightClick(object sender, EventArgs e) {
            if (ContextMenuEnabled == true)
                imageToEdit.ShowPopUpMenu(ImageContextMenu);
        }
        // Allow for zooming image panel with mouse wheel
        void ImageToEdit_MouseWheel(object sender, MouseEventArgs e) {
            // Wheel events over the box and over the panel share MouseWheelAction.
            MouseWheelAction(e);
        }
        /// <summary>
        /// Throws if no image has been loaded yet.
        /// </summary>
        public void SetCursor(Cursor cur) {
            this.imageToEdit.SetDefaultCursor(cur);
        }
        /// <summary>
        /// Removes and disposes the picture box and disposes the original stream; LoadImage calls
        /// this before creating new ones.
        /// </summary>
        public void ClearImage() {
            if (this.imageToEdit != null) {
                if(this.Controls.Contains(imageToEdit))
                    this.Controls.Remove(imageToEdit);
                this.imageToEdit.Dispose();
            }
            if (this.originalImage != null) {
                this.originalImage.Dispose();
            }
        }
        protected override void OnMouseWheel(MouseEventArgs e) {
            MouseWheelAction(e);
        }
        private void MouseWheelAction(MouseEventArgs e) {
            // Marking the event handled stops the default wheel scrolling, so the wheel only
            // zooms.
            if (e is HandledMouseEventArgs) // Mono passes a plain MouseEventArgs
                ((HandledMouseEventArgs)e).Handled = true;
            // One notch is 120; smaller deltas do nothing and each event zooms by one step however
            // large its delta.
            if (e.Delta >= 120) {
                this.Zoom(GetZoomPercent(true));
            } else if (e.Delta <= -120) {
                this.Zoom(GetZoomPercent(false));
            }
        }
        /// <summary>
        /// Resizes the box to the requested percent of the image's pixel size, keeping the point
        /// under the mouse fixed; ignored in fit mode or with no image.
        /// </summary>
        private void Zoom(double zoomPercentage) {
            lock (zoomLock) {
                if (zooming) return;
                zooming = true;
                if (imageToEdit != null && !FitToPanel) {
                    double pictureHeight = Convert.ToInt32(this.PreviewImage.Height);
                    double pictureWidth = Convert.ToInt32(this.PreviewImage.Width);
                    double newHeight = Convert.ToInt32(this.PreviewImage.Height);
                    double newWidth = Convert.ToInt32(this.PreviewImage.Width);
                    // The current box size, used to get how much this step grows or shrinks the
                    // display.
                    double controlHeight = Convert.ToInt32(imageToEdit.Height);
                    double controlWidth = Convert.ToInt32(imageToEdit.Width);
                    double ratio = zoomPercentage / 100;
                    newHeight = (int)(pictureHeight * ratio);
                    newWidth = (int)(pictureWidth * ratio);
                    double deltaRatio = newHeight / controlHeight;
                    // Sizes of 32 pixels or less, or 24000 or more, are refused, leaving box and
                    // location unchanged although CurrentZoomRatio has already moved.
                    if (newWidth > 32 && newHeight > 32 && newWidth < 24000 && newHeight < 24000) {
                        Point mousePosition = PointToClient(Cursor.Position);
                        imageToEdit.Size = new Size((int)newWidth, (int)newHeight);
                        // Scales the mouse-to-box offset by the growth: mouse at x=200, box at
                        // x=100, growth 1.1 gives newX = 200 - 100 * 1.1 = 90.
                        double newX = mousePosition.X - ((mousePosition.X - imageToEdit.Location.X) * deltaRatio);
                        double newY = mousePosition.Y - ((mousePosition.Y - imageToEdit.Location.Y) * deltaRatio);
                        imageToEdit.Location = new Point((int)newX, (int)newY);
                    }
                }
                zooming = false;
            }
        }
        /// <summary>
        /// Places the box's centre at the panel's centre; a box wider than the panel gets a
        /// negative X, e.g. 1000 wide in 800 gives -100, overhanging both sides equally.
        /// </summary>
        private void CenterImageControl() {
            if (imageToEdit != null) {
                int centerX = this.Width / 2 - imageToEdit.Width / 2;
                int centerY = this.Height / 2 - imageToEdit.Height / 2;
                imageToEdit.Location = new Point(centerX, centerY);
            }
        }
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            // Fills the panel gray around the picture box.
            e.Graphics.Clear(Color.Gray);
        }
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            // Only fit mode refits on resize; otherwise the zoom and position stay.
            if (FitToPanel) {
                AdjustImageToPanel();
            }
        }
        public void ZoomOut() {
            Zoom(GetZoomPercent(false));
        }
        public void ZoomIn() {
            Zoom(GetZoomPercent(true));
        }
        /// <summary>
        /// Steps CurrentZoomRatio by 10% and returns it: 100 becomes 110 then 121 going in, 90
        /// going out.
        /// </summary>
        private double GetZoomPercent(bool zoomIn) {
            // The cap is checked before multiplying, so one step can pass 6400, e.g. 6000 becomes
            // 6600.
            if (zoomIn && CurrentZoomRatio < 6400) {
                this.CurrentZoomRatio *= 1.10f;
            } else if (!zoomIn && CurrentZoomRatio > 2) {
                this.CurrentZoomRatio -= (this.CurrentZoomRatio * .10f);
            }
            return this.CurrentZoomRatio;
        }
        /// <summary>
        /// Throws if no image has been loaded yet.
        /// </summary>
        public void SetSelection(RectangleF selectionRect) {
            this.imageToEdit.MakeSelection(selectionRect);
        }
        public Rectangle GetSelection() { 
            // Same selection as PerformCrop uses, rounded to whole pixels.
            return Rectangle.Round(this.imageToEdit.GetSelection(true));
        }
        public void EnableSelection(bool enabled) {
            if (imageToEdit != null) {
                imageToEdit.EnableSelection = enabled;
                // Turning selection off also removes any current selection.
                if (!enabled) {
                    imageToEdit.ClearSelection();
                }
            }
        }
        /// <summary>
        /// When turned on, a left drag censors instead of panning; the cross cursor shows the mode.
        /// </summary>
        public bool UseCensorTool {
            get {
                return _useCensorTool;
            } set {
                if (imageToEdit != null) {
                    if (value) {
                        this.imageToEdit.SetDefaultCursor(Cursors.Cross);
                    } else {
                        this.imageToEdit.SetDefaultCursor(Cursors.Default);
                    }
                }
                this._useCensorTool = value;
            }
        }
    }
}
