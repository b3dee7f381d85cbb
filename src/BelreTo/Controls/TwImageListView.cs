/*
 * Shows a horizontal, scrollable strip of image thumbnails. The full-size image bytes live in an
 * IDocumentManager store under per-item storage keys, and the list keeps a StorageItem with a
 * thumbnail for each item. Only as many TwImageBox panels exist as are needed to fill the width.
 * UpdateImageControls reuses them on every scroll, resize or list change: it maps the scroll value
 * to a first image index and a pixel offset, then reassigns each box's ImageIndex and thumbnail.
 * The selection, the per-item custom data and the boxes all refer to items by their position in
 * the images list, so adds, removals and moves must keep them in step and then refresh the boxes.
 * Each box carries four bottom buttons that are dispatched by name, and changes are reported
 * through events held in EventHandlerLists.
 */
namespace BelreTo.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Windows.Forms;
    using BelreTo.Data;
    using BelreTo.Interface;
    using BelreTo.Properties;
    using BelreTo.Styles;
    using BelreTo.Utils;

    /// <summary>
    /// Keeps three position-indexed structures in step: images, selectedItems and imageCustomData.
    /// It also keeps the queue of visible boxes, whose ImageIndex points into images. Any code that
    /// reorders or removes images has to update the other structures by the same indices.
    /// </summary>
    public class TwImageListView : TwPanel
    {
        /// <summary>
        /// Static key objects identify each event in its EventHandlerList. AddHandler,
        /// RemoveHandler and the raise methods all look handlers up by these keys, so a handler is
        /// found only under the key it was added with.
        /// </summary>
        private static readonly object itemClickEventKey = new object();
        private static readonly object itemEditEventKey = new object();
        private static readonly object itemCountChangedEventKey = new object();
        private static readonly object itemSelectedChangedEventKey = new object();
        /// <summary>
        /// Holds the OnItemDoubleClick handlers under itemClickEventKey. The double-click path, the
        /// edit button and EditItem_Click all read from this list.
        /// </summary>
        protected EventHandlerList listEventDelegates = new EventHandlerList();
        protected EventHandlerList itemEditEventDelegates = new EventHandlerList();
        protected EventHandlerList itemCountChangeEventDelegates = new EventHandlerList();
        protected EventHandlerList itemSelectedChangeEventDelegates = new EventHandlerList();

        /// <summary>
        /// Left margin in pixels before the first box. StartImageOffset + 2 is also the top of
        /// every box.
        /// </summary>
        private const int StartImageOffset = 2;
        /// <summary>
        /// Subtracted from the control height, together with a further 20 pixels, to get the box
        /// height, which leaves room for the scroll bar underneath.
        /// </summary>
        private const int ScrollBarOffset = 6;
        /// <summary>
        /// Horizontal gap between neighbouring boxes. One box step is ImageBoxSize.Width plus this
        /// value.
        /// </summary>
        private const int ImageOffset = 10;
        private const String ImageControlNamePrefix = "imageControl_";        

        /// <summary>
        /// Size of the thumbnails made when an image is stored from a file, an Image or SetImage.
        /// It does not depend on ImageBoxSize; the boxes scale the thumbnail with ImageLayout.Zoom.
        /// </summary>
        private readonly Size ThumbnailSize = new Size(90, 64);
        /// <summary>
        /// Used in place of AutoScroll. Its Value is a pixel offset along the strip, which
        /// UpdateImageControls turns into a first image index and a shift.
        /// </summary>
        private ScrollBar horizontalScrollBar = new HScrollBar();
        
        /// <summary>
        /// Incremented after each add attempt, once per page for multi-page files.
        /// </summary>
        private int imageKey;
        private ITwStyle style = new TwDefaultStyle();
        /// <summary>
        /// Positions in images that are selected, kept in the order they were selected rather than
        /// sorted. GetSelectedItems returns the items in this same order.
        /// </summary>
        private List<int> selectedItems = new List<int>();
        /// <summary>
        /// Anchor of a Shift range; -1 means there is no anchor. Plain, Ctrl and right clicks in
        /// ImageSelect set it to the clicked position.
        /// </summary>
        private int shiftSelectedFirst = -1;
        /// <summary>
        /// Other end of a Shift range, -1 until a Shift click sets it. Once a range is built, the
        /// pair is ordered so that first is never greater than second.
        /// </summary>
        private int shiftSelectedSecond = -1;
        /// <summary>
        /// Boxes in left-to-right display order. UpdateImageControls rebuilds this queue on every
        /// call, and PaintImageControlSelection walks it to find the boxes that show selected
        /// images.
        /// </summary>
        private Queue<TwImageBox> imageBoxQueue = new Queue<TwImageBox>();
        /// <summary>
        /// Caller data keyed by position in images. MoveLeft and MoveRight swap entries, and the
        /// discard methods remove the entry and pass the index to ShiftKeysDown.
        /// </summary>
        private Dictionary<int, Object> imageCustomData = new Dictionary<int, Object>();
        private List<StorageItem> images = new List<StorageItem>();
        /// <summary>
        /// Store for image bytes and thumbnails. It must be set before any add, SetImage, discard
        /// or GetImageFromSource, because those methods call it directly.
        /// </summary>
        public IDocumentManager DocumentManager;

        /// <summary>
        /// Box size follows the control height at a 4:3 aspect. Example: Height 100 gives 100 - 20
        /// - 6 = 74 high and 74 * 4 / 3 = 98 wide, using integer division.
        /// </summary>
        private Size ImageBoxSize
        {
            get
            {
                int height = this.Height - 20 - ScrollBarOffset;
                return new Size(height * 4 / 3, height);
            }
            set
            {
            }
        }

        /// <summary>
        /// Occurs when item edit button is clicked. Event handler receives an argument of type TwImageEventArgs that will
        /// contain details of Image Id, Image storage key and Image file path.
        /// </summary>
        public event EventHandler<TwImageEventArgs> OnItemEditClick
        {
            add
            {
                this.itemEditEventDelegates.AddHandler(TwImageListView.itemEditEventKey, value);
            }
            remove
            {
                this.itemEditEventDelegates.RemoveHandler(TwImageListView.itemEditEventKey, value);
            }
        }

        /// <summary>
        /// Occurs when item double click. Event handler receives an argument of type TwImageEventArgs that will
        /// contain details of Image Id, Image storage key and Image file path.
        /// </summary>
        public event EventHandler<TwImageEventArgs> OnItemDoubleClick
        {
            add
            {
                // Uses itemClickEventKey. Handlers receive the image index as a string in sender,
                // and TwImageEventArgs with the index, storage key and file path.
                this.listEventDelegates.AddHandler(TwImageListView.itemClickEventKey, value);
            }
            remove
            {
                this.listEventDelegates.RemoveHandler(TwImageListView.itemClickEventKey, value);
            }
        }

        /// <summary>
        /// Occurs when number of items changed. Event handler receives an argument of type EventArgs.
        /// </summary>
        public event EventHandler OnItemCountChanged
        {
            add
            {
                // Raised after adds, discards and clears. It is not raised by SetImage or the
                // moves, since those keep the count the same.
                this.itemCountChangeEventDelegates.AddHandler(TwImageListView.itemCountChangedEventKey, value);
            }
            remove
            {
                this.itemCountChangeEventDelegates.RemoveHandler(TwImageListView.itemCountChangedEventKey, value);
            }
        }

        /// <summary>
        /// Occurs when item is selected/unselected. Event handler receives an argument of type EventArgs.
        /// </summary>
        public event EventHandler OnItemSelectedChanged
        {
            add
            {
                // Raised by ImageSelect, by clicks on the empty panel, by moves and by discards.
                this.itemSelectedChangeEventDelegates.AddHandler(TwImageListView.itemSelectedChangedEventKey, value);
            }
            remove
            {
                this.itemSelectedChangeEventDelegates.RemoveHandler(TwImageListView.itemSelectedChangedEventKey, value);
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                //used to remove Flicker
                cp.ExStyle |= 0x02000000; // WS_EX_COMPOSITED
                return cp;
            }
        }

        public TwImageListView()
        {
            // Uses UserPaint with double buffering and AllPaintingInWmPaint so the selection
            // frames drawn in OnPaint do not flicker. Selectable lets the control take focus,
            // which it needs to receive wheel input.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.UserMouse | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // InitializeComponent turns AutoScroll on, so it must run before the next line turns
            // it off. The control scrolls through its own scroll bar instead.
            InitializeComponent();
            this.AutoScroll = false;
            this.AutoSize = false;

            // Starts with an empty range. UpdateImageControls sets Maximum once enough images
            // exist.
            horizontalScrollBar.Maximum = 0;

            // Both wheel turns and scroll-bar drags end in UpdateImageControls with the new
            // offset.
            this.MouseWheel += new MouseEventHandler(this.TwImageListView_MouseWheel);
            horizontalScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.HorizontalScrollBar_Scroll);
            this.Controls.Add(horizontalScrollBar);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Takes focus on hover so that MouseWheel events, which WinForms sends to the focused
            // control, reach the strip without a click first.
            this.Focus();
            base.OnMouseEnter(e);
        }

        private void TwImageListView_MouseWheel(object sender, MouseEventArgs e)
        {
            WheelToScroll(sender, e);
        }

        /// <summary>
        /// Returns custom data for image item. Use this to set specific info, like history list etc.
        /// </summary>
        /// <param name="imageId">Image position at the collection.</param>
        /// <returns>Custom Data.</returns>
        public Object GetImageCustomData(int imageId)
        {
            // Returns null both when no entry exists for imageId and when the stored value itself
            // is null.
            if (this.imageCustomData.ContainsKey(imageId))
            {
                return this.imageCustomData[imageId];
            }

            return null;
        }


        /// <summary>
        /// Maps a box name, built from ImageControlNamePrefix and a slot number, to the image
        /// position that box shows now. Returns -1 when no control has that name, and also for a
        /// box that currently shows no image.
        /// </summary>
        public int GetImageId(String controlName)
        {
            if (this.Controls.ContainsKey(controlName))
            {
                return ((TwImageBox)this.Controls[controlName]).ImageIndex;
            }

            return -1;
        }

        [Description("")]
        [Category("Data")]
        public List<StorageItem> Items
        {
            // Returns the live list. Changes made through it are not followed by
            // UpdateImageControls or the count event.
            get { return this.images; }
            private set { }
        }

        [Description("")]
        [Category("Data")]
        public List<StorageItem> SelectedItems
        {
            // Builds a new list on each read, in selection order.
            get { return this.GetSelectedItems(); }
            private set { }
        }
    

        /// <summary>
        /// Shown on a right click when exactly one item is selected; when null, nothing is shown.
        /// </summary>
        public ContextMenu SubItemContextMenu { get; set; }

        /// <summary>
        /// Shown on a right click when more than one item is selected.
        /// </summary>
        public ContextMenu SubItemMultiContextMenu { get; set; }

        private List<StorageItem> GetSelectedItems()
        {
            List<StorageItem> selImages = new List<StorageItem>();
            foreach (int t in this.selectedItems)
            {
                // Indexing assumes every entry is a valid position. The discard methods clear the
                // selection after removing items, so no positions from before the removal remain.
                selImages.Add(this.images[t]);
            }

            return selImages;
        }

        public Image GetImageFromSource(int imageId)
        {
            
            // Items with a storage key are read back as bytes from DocumentManager; items without
            // one fall back to their file path. Returns null when neither is available. The stream
            // is not disposed because Image.FromStream needs it open for the life of the image.
            if (!string.IsNullOrEmpty(this.images[imageId].StorageKey))
            {
                return (Bitmap)Image.FromStream(new MemoryStream(DocumentManager.GetObject(this.images[imageId].StorageKey)));
            }
            else if (File.Exists(this.images[imageId].FilePath))
            {
                return Image.FromFile(this.images[imageId].FilePath);
            }

            return null;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScroll = true;
            this.Name = "TALBEVANImageListView";
            this.Size = new Size(0x2a, 0x1f);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Opens the file only to count its pages. Formats with a Page frame dimension, such as
        /// multi-page TIFF, report their page count; others stay at 1. An unreadable file is logged
        /// and nothing is added.
        /// </summary>
        public void AddImage(string fileFullPath)
        {
            int pageCount = 1;
            try
            {
                using (Image image = Image.FromFile(fileFullPath))
                {
                    if (Array.IndexOf(image.FrameDimensionsList, FrameDimension.Page.Guid) >= 0)
                    {
                        pageCount = image.GetFrameCount(FrameDimension.Page);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("AddImage excpetion: " + ex.Message);
                return;
            }

            // A single-page file becomes one item, and a multi-page file becomes one item per
            // page.
            if (pageCount > 1)
            {
                this.AddMultiPageImage(fileFullPath);
            }
            else
            {
                this.AddSingleImage(fileFullPath);
            }
        }

        /// <summary>
        /// Stores the full-size image with the file path as its key, then keeps a 90x64 thumbnail
        /// and the path in the new StorageItem. Any failure is logged and skips the redraw and the
        /// count event.
        /// </summary>
        private void AddSingleImage(string fileFullPath)
        {
            try
            {
                Bitmap image = (Bitmap)Image.FromFile(fileFullPath);
                this.DocumentManager.SetObject(fileFullPath, image.ImageToByte());

                StorageItem si = new StorageItem(DocumentManager, fileFullPath, image.ResizeBitmap(this.ThumbnailSize.Width, this.ThumbnailSize.Height, true, System.Drawing.Imaging.PixelFormat.Format32bppArgb), fileFullPath);
                this.images.Add(si);
                // Disposed only after both the stored bytes and the thumbnail have been made from
                // it. Image.FromFile keeps the file locked for as long as the image exists.
                image.Dispose();
                this.UpdateImageControls();
                this.Invalidate(false);
                this.RaiseItemCountChanged();
            }
            catch (Exception ex)
            {
                Console.WriteLine("AddImage excpetion: " + ex.Message);
            }
            
            this.imageKey++;
            GC.Collect();
        }

        /// <summary>
        /// Each page becomes its own item keyed "&lt;path&gt;_Page&lt;n&gt;", with n starting at 0.
        /// Example: a 3-page scan.tif yields the keys scan.tif_Page0, scan.tif_Page1 and
        /// scan.tif_Page2, all with FilePath scan.tif.
        /// </summary>
        private void AddMultiPageImage(string fileFullPath)
        {
            try
            {
                using (Image image = Image.FromFile(fileFullPath))
                {
                    int pageCount = image.GetFrameCount(FrameDimension.Page);
                    for (int pageNum = 0; pageNum < pageCount; pageNum++)
                    {
                        // Must come before the Bitmap copy, because new Bitmap(image) copies only
                        // the active frame.
                        image.SelectActiveFrame(FrameDimension.Page, pageNum);
                        string storageKey = fileFullPath + "_Page" + pageNum;
                        using (Bitmap page = new Bitmap(image))
                        {
                            this.DocumentManager.SetObject(storageKey, page.ImageToByte());
                            this.images.Add(new StorageItem(DocumentManager, storageKey, page.ResizeBitmap(this.ThumbnailSize.Width, this.ThumbnailSize.Height, true, System.Drawing.Imaging.PixelFormat.Format32bppArgb), fileFullPath));
                        }
                        this.imageKey++;
                    }
                }
                // The redraw and the count event happen once, after all pages. If a page throws,
                // the pages already added stay in the list but no redraw or event follows.
                this.UpdateImageControls();
                this.Invalidate(false);
                this.RaiseItemCountChanged();
            }
            catch (Exception ex)
            {
                Console.WriteLine("AddMultiPageImage excpetion: " + ex.Message);
            }

            GC.Collect();
        }
        

        public void AddImage(Image image)
        {
            // Makes the thumbnail here; the cast throws if image is not a Bitmap.
            this.AddImage(image, ((Bitmap)image).ResizeBitmap(this.ThumbnailSize.Width, this.ThumbnailSize.Height, true, System.Drawing.Imaging.PixelFormat.Format32bppArgb));
        }

        public void AddImage(Image image, Image thumbnailImage)
        {
            // A null thumbnail means one is made the same way as in the one-argument overload.
            if (thumbnailImage == null)
            {
                thumbnailImage = ((Bitmap)image).ResizeBitmap(this.ThumbnailSize.Width, this.ThumbnailSize.Height, true, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            }

            // A fresh GUID key per call, so adding the same Image twice stores two separate
            // objects.
            string storageKey = Guid.NewGuid().ToString();
            StorageItem si;

            // Only a COMException from the store is caught, and then nothing is added. Other
            // exceptions propagate to the caller.
            try
            {
                DocumentManager.SetObject(storageKey, image.ImageToByte());
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
                Console.WriteLine("COM Exception caught: " + ce.Message);
                return;
            }

            // Three-argument StorageItem with no file path, so GetImageFromSource relies on the
            // key alone.
            si = new StorageItem(DocumentManager, storageKey, thumbnailImage);
            this.images.Add(si);

            this.imageKey++;
            this.RaiseItemCountChanged();
            this.UpdateImageControls();
        }

        /// <summary>
        /// Handles three cases. PDF info without a key gets a
        /// "&lt;FilePath&gt;_Page&lt;PageNum&gt;" key and has that page extracted into the store.
        /// Other info with a null key is ignored. Info that has a key adds a reference to the
        /// existing object.
        /// </summary>
        public void AddImage(IImageInfo imageInfo)
        {
            StorageItem si = null;
            string storageKey;

            storageKey = imageInfo.StorageKey;

            if(string.IsNullOrEmpty(storageKey) && imageInfo is PdfImageInfo)
            {
                storageKey = ((PdfImageInfo)imageInfo).FilePath + "_Page" + ((PdfImageInfo)imageInfo).PageNum;

                DocumentManager.ExtractPage(
                    ((PdfImageInfo)imageInfo).FilePath, 
                    ((PdfImageInfo)imageInfo).PDFPassword, 
                    ((PdfImageInfo)imageInfo).PageNum, 
                    ((PdfImageInfo)imageInfo).PDFResolution);
            }
            else if (storageKey == null)
            {
                return;
            }
            else
            {
                imageInfo.DocumentManager.AddObjectRef(storageKey);
            }

            // The thumbnail is requested at the current box size from the info's own
            // DocumentManager, not from this control's field.
            MemoryStream ms = new MemoryStream(imageInfo.DocumentManager.GetThumbnail(storageKey, this.ImageBoxSize.Width, this.ImageBoxSize.Height));

            si = new StorageItem(DocumentManager, storageKey, Image.FromStream(ms));
            this.images.Add(si);

            this.imageKey++;
            this.RaiseItemCountChanged();
            this.UpdateImageControls();
        }

        /// <summary>
        /// Records an existing key and thumbnail only; nothing is written to DocumentManager.
        /// </summary>
        public void AddImage(string storageKey, Image thumbnailImage)
        {
            StorageItem si;

            si = new StorageItem(DocumentManager, storageKey, thumbnailImage);
            this.images.Add(si);

            this.imageKey++;
            this.RaiseItemCountChanged();
            this.UpdateImageControls();
        }

        public void SetImage(int imageId, Image image)
        {
            // Redraws at once. Use the three-argument form with redraw false to replace several
            // images and redraw a single time.
            this.SetImage(imageId, image, true);
        }

        public void SetImage(int imageId, Image image, bool redraw)
        {
            // The old stored object is deleted before the new one is stored under a fresh GUID.
            // The new StorageItem has no file path, and custom data at imageId is left unchanged.
            if (!string.IsNullOrEmpty(this.images[imageId].StorageKey))
            {
                DocumentManager.DeleteObject(this.images[imageId].StorageKey);
            }

            string storageKey = Guid.NewGuid().ToString();
            DocumentManager.SetObject(storageKey, image.ImageToByte());
            this.images[imageId] = new StorageItem(DocumentManager, storageKey, ((Bitmap)image).ResizeBitmap(this.ThumbnailSize.Width, this.ThumbnailSize.Height, true, System.Drawing.Imaging.PixelFormat.Format32bppArgb));

            if (redraw)
            {
                this.UpdateImageControls();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Frames are painted on the panel itself, under the child boxes. Each rectangle starts
            // one pixel outside its box and uses a 3-pixel pen, so most of the frame lies on the
            // panel around the box.
            this.PaintImageControlSelection(e);
            base.OnPaint(e);
        }

        private void PaintImageControlSelection(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Brush highlightBrush = new SolidBrush(this.style.GetControlHighlightColor());
            Pen pen = new Pen(highlightBrush, 3);

            // Only boxes currently in the queue are checked, so selected items scrolled out of
            // view get no frame.
            foreach (int si in this.selectedItems)
            {
                foreach (TwImageBox pb in this.imageBoxQueue)
                {
                    if (pb.ImageIndex == si)
                    {
                        g.DrawRectangle(pen, pb.Location.X - 1, pb.Location.Y - 1, pb.Width + 1, pb.Height + 1);
                    }
                }
            }

            pen.Dispose();
            highlightBrush.Dispose();
        }

        protected override void OnResize(EventArgs e)
        {
            // Scroll-bar steps and position depend on the new size. Boxes are then added or
            // resized to cover the new width.
            this.UpdateScrollBar();
            this.CreateImageControls();
            base.OnResize(e);
        }

        private void UpdateScrollBar()
        {
            // Example: a box width of 98 gives LargeChange 98 and SmallChange 49.
            this.horizontalScrollBar.LargeChange = this.ImageBoxSize.Width;
            this.horizontalScrollBar.SmallChange = this.ImageBoxSize.Width / 2;
            this.horizontalScrollBar.Width = this.Width;
            // Pinned to the bottom edge across the full width.
            this.horizontalScrollBar.Location = new Point(0, this.Height - this.horizontalScrollBar.Height);
        }

        /// <summary>
        /// A positive Delta scrolls left by one box width, stopping at 0. Otherwise the view
        /// scrolls right, and a step at or past Maximum lands on Maximum - LargeChange, with a
        /// floor of 0. Example: Maximum 746, LargeChange 98, Value 700 gives 798, which is not
        /// below 746, so Value becomes 648.
        /// </summary>
        private void WheelToScroll(object sender, MouseEventArgs e)
        {
            if (e.Delta > 0)
            {
                int newValue = this.horizontalScrollBar.Value - this.horizontalScrollBar.LargeChange;

                if (newValue >= 0)
                {
                    this.horizontalScrollBar.Value = newValue;
                }
                else
                {
                    this.horizontalScrollBar.Value = 0;
                }
            }
            else
            {
                int newValue = this.horizontalScrollBar.Value + this.horizontalScrollBar.LargeChange;

                if (newValue < this.horizontalScrollBar.Maximum)
                {
                    this.horizontalScrollBar.Value = newValue;
                }
                else
                {
                    newValue = this.horizontalScrollBar.Maximum - this.horizontalScrollBar.LargeChange;
                    this.horizontalScrollBar.Value = Math.Max(0, newValue);
                }
            }

            this.UpdateImageControls();
            // Refresh paints at once so the selection frames follow the moved boxes.
            this.Refresh();
        }

        private void HorizontalScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Uses e.NewValue because the scroll bar's Value is updated only after the Scroll
            // event returns.
            this.UpdateImageControls(e.NewValue);
            this.Refresh();
        }

        /// <summary>
        /// Makes enough boxes to cover the width. Example: Width 500 and box width 98 give ceil(500
        /// / 98) = 6 boxes, named imageControl_0 to imageControl_5. This method only creates or
        /// resizes boxes; it never removes one.
        /// </summary>
        private void CreateImageControls()
        {
            this.SuspendLayout();

            // Decimal division keeps the fraction so Ceiling rounds a partly visible box up.
            int numberOfItems = (int)Math.Ceiling((decimal)this.Width / this.ImageBoxSize.Width);

            for (int i = 0; i < numberOfItems; i++)
            {
                if (!this.Controls.ContainsKey(TwImageListView.ImageControlNamePrefix + i.ToString()))
                {
                    this.CreateImageControl(i);
                }
                else
                {
                    this.ResizeImageControl(i);
                }
            }

            this.UpdateImageControls();
            this.ResumeLayout();
        }

        public void UpdateImageControls()
        {
            this.UpdateImageControls(this.horizontalScrollBar.Value);
        }

        /// <summary>
        /// The scroll value is a pixel offset, and one step is the box width plus ImageOffset.
        /// Example: box width 98 (step 108) and value 250 give first index 250 / 108 = 2 and
        /// xOffset 250 - 216 = 34. The first box then starts at 2 - 34 = -32, partly hidden, and
        /// shows image 2.
        /// </summary>
        public void UpdateImageControls(int scrollBarValue)
        {
            Queue<TwImageBox> newQueue = new Queue<TwImageBox>();
            
            int currentId = 0;
            int imageIndex = scrollBarValue / (this.ImageBoxSize.Width + TwImageListView.ImageOffset);
            int xOffset = scrollBarValue - (imageIndex * (this.ImageBoxSize.Width + TwImageListView.ImageOffset));
            TwImageBox missingValuePictureBox = null;

            // Number of whole boxes that fit in the width. Example: 500 / 108 = 4.6, floored to 4.
            double imagesPerView = Math.Floor((double)this.Width / (this.ImageBoxSize.Width + TwImageListView.ImageOffset));

            // Scroll range is one step per image beyond those that fit, plus one box width.
            // Example: 10 images with 4 per view give 6 * 98 + 6 * 10 + 98 = 746. With fewer
            // images than fit, the result is negative and Maximum keeps its previous value.
            double imageBoxFullWidth = (this.images.Count - imagesPerView) * this.ImageBoxSize.Width + ((this.images.Count - imagesPerView)*TwImageListView.ImageOffset) + this.ImageBoxSize.Width;

            if (imageBoxFullWidth > this.horizontalScrollBar.Minimum)
            {
                this.horizontalScrollBar.Maximum = (int)imageBoxFullWidth;
            }

            if (this.images.Count > imagesPerView)
            {
                this.horizontalScrollBar.Visible = true;
            }
            else
            {
                this.horizontalScrollBar.Visible = false;
            }

            // When everything fits, the view snaps back to the start, whatever scroll value was
            // passed in.
            if (this.images.Count <= imagesPerView)
            {
                this.horizontalScrollBar.Value = 0;
                imageIndex = xOffset = 0;
            }

            foreach (TwImageBox pb in this.imageBoxQueue)
            {
                // Left edge of slot currentId, shifted left by the partial offset.
                int xPadding = TwImageListView.StartImageOffset + (currentId * (this.ImageBoxSize.Width) + (currentId * TwImageListView.ImageOffset)) - (xOffset);
                // At an exact box boundary past the start (xOffset 0 and first index above 0), the
                // first box in the queue is parked just beyond the last slot and keeps its old
                // image. It is appended to the end of the new queue. currentId drops to -1 so the
                // next box takes slot 0, which rotates the display order by one box.
                if (xOffset == 0 && imageIndex > 0 && currentId == 0 && missingValuePictureBox == null)
                {
                    xPadding = TwImageListView.StartImageOffset + (this.imageBoxQueue.Count * (this.ImageBoxSize.Width) + (this.imageBoxQueue.Count * TwImageListView.ImageOffset)) - (xOffset);
                    missingValuePictureBox = pb;
                    currentId--;
                }
                else
                {
                    int realImageIndex = imageIndex + currentId;
                    // Boxes past the last image are hidden with ImageIndex -1, so they never match
                    // a selected position and GetImageId reports them as empty.
                    if (realImageIndex < this.images.Count)
                    {
                        pb.ImageIndex = realImageIndex;
                        pb.BackgroundImage = this.images[realImageIndex].GetThumbnailImage();
                        pb.Visible = true;
                    }
                    else
                    {
                        pb.ImageIndex = -1;
                        pb.BackgroundImage = null;
                        pb.Visible = false;
                    }

                    // Resizes the box named after this slot number, which after a rotation may not
                    // be pb.
                    this.ResizeImageControl(currentId);

                    pb.Invalidate(false);
                    newQueue.Enqueue(pb);
                }

                // Every box sits at the same top, StartImageOffset + 2.
                pb.Location = new Point(xPadding, StartImageOffset + 2);
                currentId++;
            }

            if (missingValuePictureBox != null)
            {
                newQueue.Enqueue(missingValuePictureBox);
            }

            // The new order becomes the display order used by painting and by the next update.
            this.imageBoxQueue = newQueue;
        }

        public void ScrollToEnd()
        {
            // Maximum - LargeChange is the furthest position used for scrolling. Nothing happens
            // when the range is not larger than one page.
            if (this.horizontalScrollBar.Maximum - this.horizontalScrollBar.LargeChange > 0)
            {
                this.horizontalScrollBar.Value = this.horizontalScrollBar.Maximum - this.horizontalScrollBar.LargeChange;
                this.UpdateImageControls(this.horizontalScrollBar.Value);
                this.Refresh();
            }
        }

        /// <summary>
        /// Looks the box up by name. Each child button is a quarter of the box width and is placed
        /// left to right along the bottom in Controls order. Example: box width 98 gives buttons 24
        /// wide at x = 0, 24, 48 and 72.
        /// </summary>
        private void ResizeImageControl(int id)
        {
            // Button height is 20, scaled for screen DPI by TwUtil.
            Size rightLeftButtonSize = new Size(ImageBoxSize.Width / 4, TwUtil.GetDPIScaledValue(20));

            TwPanel panel = (TwPanel)this.Controls[TwImageListView.ImageControlNamePrefix + id];
            panel.Size = new Size(ImageBoxSize.Width, ImageBoxSize.Height);

            int count = 0;
            foreach (TwPanel p in panel.Controls)
            {
                p.Size = rightLeftButtonSize;
                p.Location = new Point(p.Width * count, panel.Height - p.Size.Height);
                count++;
            }
        }

        /// <summary>
        /// Builds a hidden box with four bottom buttons (left, right, edit, trash) that share click
        /// and hover handlers, which dispatch by button name. The starting x is id * (width +
        /// ImageOffset) + StartImageOffset, the same value UpdateImageControls uses with no scroll.
        /// Example: id 2 and width 98 give 196 + 22 = 218.
        /// </summary>
        private void CreateImageControl(int id)
        {
            Size rightLeftButtonSize = new Size(ImageBoxSize.Width / 4, TwUtil.GetDPIScaledValue(20));

            TwImageBox panel = new TwImageBox();
            panel.Visible = false;
            panel.Name = TwImageListView.ImageControlNamePrefix + id.ToString();
            panel.Size = new Size(ImageBoxSize.Width, ImageBoxSize.Height);
            panel.Location = new Point((id * ImageBoxSize.Width) + Math.Max((id * TwImageListView.ImageOffset) + TwImageListView.StartImageOffset, TwImageListView.StartImageOffset), StartImageOffset + 2);
            panel.BackColor = Color.White;
            panel.BackgroundImageLayout = ImageLayout.Zoom;
            // A double click selects the item and raises OnItemDoubleClick. A single click selects
            // it and may show a context menu.
            panel.DoubleClick += new EventHandler(this.PictureBox_DoubleClick);
            panel.Click += new EventHandler(this.PictureBox_Click);

            TwPanel leftButton = new TwPanel();
            leftButton.Name = "leftButton";
            leftButton.Size = rightLeftButtonSize;
            leftButton.BackgroundImageLayout = ImageLayout.Stretch;
            leftButton.BackgroundImage = TALBEVANResources.importMenuArrowLeft;
            leftButton.Location = new Point(0, panel.Height - leftButton.Size.Height);
            leftButton.Click += new EventHandler(this.MenuButton_Click);
            leftButton.MouseEnter += new EventHandler(this.MenuButton_MouseEnter);
            leftButton.MouseLeave += new EventHandler(this.MenuButton_MouseLeave);

            TwPanel rightButton = new TwPanel();
            rightButton.Name = "rightButton";
            rightButton.Size = rightLeftButtonSize;
            rightButton.BackgroundImageLayout = ImageLayout.Stretch;
            rightButton.BackgroundImage = TALBEVANResources.importMenuArrowRight;
            rightButton.Location = new Point(rightButton.Width, panel.Height - rightButton.Size.Height);
            rightButton.Click += new EventHandler(this.MenuButton_Click);
            rightButton.MouseEnter += new EventHandler(this.MenuButton_MouseEnter);
            rightButton.MouseLeave += new EventHandler(this.MenuButton_MouseLeave);

            TwPanel editButton = new TwPanel();
            editButton.Name = "editButton";
            editButton.Size = rightLeftButtonSize;
            editButton.BackgroundImageLayout = ImageLayout.Stretch;
            editButton.BackgroundImage = TALBEVANResources.importMenuEdit;
            editButton.Location = new Point(rightButton.Width * 2, panel.Height - editButton.Size.Height);
            editButton.Click += new EventHandler(this.MenuButton_Click);
            editButton.MouseEnter += new EventHandler(this.MenuButton_MouseEnter);
            editButton.MouseLeave += new EventHandler(this.MenuButton_MouseLeave);

            TwPanel trashButton = new TwPanel();
            trashButton.Name = "trashButton";
            trashButton.Size = rightLeftButtonSize;
            trashButton.BackgroundImageLayout = ImageLayout.Stretch;
            trashButton.BackgroundImage = TALBEVANResources.importMenuTrash;
            trashButton.Location = new Point(trashButton.Width * 3, panel.Height - trashButton.Size.Height);
            trashButton.Click += new EventHandler(this.MenuButton_Click);
            trashButton.MouseEnter += new EventHandler(this.MenuButton_MouseEnter);
            trashButton.MouseLeave += new EventHandler(this.MenuButton_MouseLeave);

            // Added in this order because ResizeImageControl lays buttons out by their position in
            // Controls, which keeps left, right, edit and trash in place.
            panel.Controls.Add(leftButton);
            panel.Controls.Add(rightButton);
            panel.Controls.Add(editButton);
            panel.Controls.Add(trashButton);
            this.Controls.Add(panel);

            // Enqueued at the end, so a new box joins the right end of the display order.
            this.imageBoxQueue.Enqueue(panel);
        }

        public void RemoveImageCustomData(int imageId)
        {
            if (this.imageCustomData.ContainsKey(imageId))
            {
                this.imageCustomData.Remove(imageId);
            }
        }

        /// <summary>
        /// Replaces any earlier entry for imageId instead of throwing on a duplicate key.
        /// </summary>
        public void AddImageCustomData(int imageId, Object history)
        {
            this.RemoveImageCustomData(imageId);
            this.imageCustomData.Add(imageId, history);
        }

        private void RaiseItemCountChanged()
        {
            // Handlers get this control as sender and empty args.
            EventHandler h = (EventHandler)this.itemCountChangeEventDelegates[TwImageListView.itemCountChangedEventKey];

            if (h != null)
            {
                h(this, new EventArgs());
            }
        }

        private void MenuButton_MouseLeave(object sender, EventArgs e)
        {
            // Restores the normal icon when the pointer leaves, matched by name prefix. Names that
            // match no button are ignored.
            Control senderControl = (Control)sender;
            if (senderControl.Name.StartsWith("rightButton"))
            {
                senderControl.BackgroundImage = TALBEVANResources.importMenuArrowRight;
            }
            else if (senderControl.Name.StartsWith("leftButton"))
            {
                senderControl.BackgroundImage = TALBEVANResources.importMenuArrowLeft;
            }
            else if (senderControl.Name.StartsWith("editButton"))
            {
                senderControl.BackgroundImage = TALBEVANResources.importMenuEdit;
            }
            else if (senderControl.Name.StartsWith("trashButton"))
            {
                senderControl.BackgroundImage = TALBEVANResources.importMenuTrash;
            }
        }

        private void MenuButton_MouseEnter(object sender, EventArgs e)
        {
            // Swaps in the hover variant of the matching button icon.
            Control senderControl = (Control)sender;
            if (senderControl.Name.StartsWith("rightButton"))
            {
                senderControl.BackgroundImage = TALBEVANResources.importMenuArrowRightHover;
            }
            else if (senderControl.Name.StartsWith("leftButton"))
            {
                senderControl.BackgroundImage = TALBEVANResources.importMenuArrowLeftHover;
            }
            else if (senderControl.Name.StartsWith("editButton"))
            {
                senderControl.BackgroundImage = TALBEVANResources.importMenuEditHover;
            }
            else if (senderControl.Name.StartsWith("trashButton"))
            {
                senderControl.BackgroundImage = TALBEVANResources.importMenuTrashHover;
            }
        }

        private void MenuButton_Click(object sender, EventArgs e)
        {
            // The button's Parent is the TwImageBox that holds it, so each action works on the
            // image that box shows.
            Control senderControl = (Control)sender;
            if (senderControl.Name.StartsWith("rightButton"))
            {
                this.MoveRight(senderControl.Parent);
            }
            else if (senderControl.Name.StartsWith("leftButton"))
            {
                this.MoveLeft(senderControl.Parent);
            }
            else if (senderControl.Name.StartsWith("editButton"))
            {
                // Edit selects the item, then raises OnItemDoubleClick and OnItemEditClick, in
                // that order and with the same index. The button's own EventArgs is passed on, and
                // ImageSelect casts it to MouseEventArgs.
                this.ImageSelect(senderControl.Parent, e);
                this.RaiseDoubleClickEvent(senderControl.Parent, e);
                this.RaiseEditClickEvent(senderControl.Parent);
            }
            else if (senderControl.Name.StartsWith("trashButton"))
            {
                this.Discard(senderControl.Parent);
            }
        }

        /// <summary>
        /// Only the left and right buttons change the selection. Ctrl toggles the clicked item and
        /// moves the anchor to it. Shift selects the inclusive range from the anchor to the clicked
        /// item. A plain click selects only the clicked item. Modifier matches are exact, so
        /// Ctrl+Shift falls into the plain-click branch.
        /// </summary>
        private void ImageSelect(object sender, EventArgs e)
        {
            MouseEventArgs me = (MouseEventArgs)e;

            if (me.Button == MouseButtons.Left)
            {
                if (ModifierKeys == Keys.Control)
                {
                    shiftSelectedFirst = ((TwImageBox)sender).ImageIndex;
                    shiftSelectedSecond = -1;

                    if (this.selectedItems.Contains(((TwImageBox)sender).ImageIndex))
                    {
                        this.selectedItems.Remove(((TwImageBox)sender).ImageIndex);
                    }
                    else
                    {
                        this.selectedItems.Add(((TwImageBox)sender).ImageIndex);
                    }
                }
                else if (ModifierKeys == Keys.Shift)
                {
                    // A Shift click with no anchor only sets the anchor.
                    if (shiftSelectedFirst > -1)
                    {
                        shiftSelectedSecond = ((TwImageBox)sender).ImageIndex;
                    }
                    else
                    {
                        shiftSelectedFirst = ((TwImageBox)sender).ImageIndex;
                    }

                    if (shiftSelectedFirst > -1 && shiftSelectedSecond > -1)
                    {
                        this.selectedItems.Clear();

                        // Swaps so the loop runs upward. Example: anchor 5 and a Shift click on 2
                        // select 2, 3, 4 and 5, leaving first at 2 and second at 5.
                        if (shiftSelectedFirst > shiftSelectedSecond)
                        {
                            int tmp = shiftSelectedSecond;
                            shiftSelectedSecond = shiftSelectedFirst;
                            shiftSelectedFirst = tmp;
                        }

                        for (int i = shiftSelectedFirst; i <= shiftSelectedSecond; i++)
                        {
                            this.selectedItems.Add(i);
                        }
                    }
                }
                else
                {
                    shiftSelectedFirst = ((TwImageBox)sender).ImageIndex;
                    shiftSelectedSecond = -1;
                    this.selectedItems.Clear();
                    this.selectedItems.Add(((TwImageBox)sender).ImageIndex);
                }

                this.Invalidate(false);

                RaiseItemSelectedChanged();
            }
            else if (me.Button == MouseButtons.Right && this.selectedItems.Count <= 1)
            {
                shiftSelectedFirst = ((TwImageBox)sender).ImageIndex;
                shiftSelectedSecond = -1;
                this.selectedItems.Clear();
                this.selectedItems.Add(((TwImageBox)sender).ImageIndex);

                this.Invalidate(false);

                RaiseItemSelectedChanged();
            }
        }

        private void RaiseItemSelectedChanged()
        {
            EventHandler h = (EventHandler)this.itemSelectedChangeEventDelegates[TwImageListView.itemSelectedChangedEventKey];

            if (h != null)
            {
                h(this, new EventArgs());
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            // A click on the panel outside every box clears the selection.
            this.selectedItems.Clear();
            this.Invalidate(false);
            RaiseItemSelectedChanged();
        }

        private void PictureBox_Click(object sender, EventArgs e)
        {
            // The selection is updated first, so the count checked below already reflects this
            // click.
            this.ImageSelect(sender, e);

            MouseEventArgs me = (MouseEventArgs)e;

            if (me.Button == MouseButtons.Right && this.selectedItems.Count == 1)
            {
                this.ShowImageContextMenu(this.SubItemContextMenu, sender, e);
            }
            else if (me.Button == MouseButtons.Right && this.selectedItems.Count > 1)
            {
                this.ShowImageContextMenu(this.SubItemMultiContextMenu, sender, e);
            }
        }

        private void ShowImageContextMenu(ContextMenu contextMenu, object sender, EventArgs e)
        {
            // Converts the cursor position into the box's coordinates so the menu opens at the
            // pointer.
            Point pos = ((Control)sender).PointToClient(Cursor.Position);

            if (contextMenu != null)
            {
                contextMenu.Show((Control)sender, pos);
            }
        }

        private void ClearImages()
        {
            if (this.images != null)
            {
                // Resets the scroll range along with the lists, so the next UpdateImageControls
                // starts from an empty strip.
                this.horizontalScrollBar.Maximum = 0;
                this.images.Clear();
                this.imageCustomData.Clear();
                this.selectedItems.Clear();
                this.RaiseItemCountChanged();
            }
        }

        /// <summary>
        /// Context-menu handler. The menu's SourceControl is the right-clicked box, and this raises
        /// the same event as a double click.
        /// </summary>
        private void EditItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                int imageId = ((TwImageBox)menuItem.GetContextMenu().SourceControl).ImageIndex;
                EventHandler<TwImageEventArgs> h = (EventHandler<TwImageEventArgs>)this.listEventDelegates[TwImageListView.itemClickEventKey];

                if (h != null)
                {
                    TwImageEventArgs args = new TwImageEventArgs(
                        imageId,
                        this.images[imageId].StorageKey,
                        this.images[imageId].FilePath);

                    h(imageId.ToString(), args);
                }
            }
        }

        public void Discard(String controlName)
        {
            // Public entry point that works by box name; names of unknown controls are ignored.
            if (this.Controls.ContainsKey(controlName))
            {
                this.Discard(this.Controls[controlName]);
            }
        }

        /// <summary>
        /// Removes the image the box shows. It deletes the stored object, drops the custom data at
        /// that index, passes the index to ShiftKeysDown on the custom data, and clears the whole
        /// selection.
        /// </summary>
        private void Discard(Control sourceControl)
        {
            TwImageBox pb = (TwImageBox)sourceControl;

            if (!string.IsNullOrEmpty(this.images[pb.ImageIndex].StorageKey))
            {
                DocumentManager.DeleteObject(this.images[pb.ImageIndex].StorageKey);
            }

            this.images.RemoveAt(pb.ImageIndex);
            this.imageCustomData.Remove(pb.ImageIndex);
            this.imageCustomData.ShiftKeysDown(pb.ImageIndex);
            this.selectedItems.Clear();
            this.UpdateImageControls();
            this.Invalidate(false);
            this.RaiseItemCountChanged();
            RaiseItemSelectedChanged();
        }

        public void DiscardSelected()
        {
            // Removes positions from highest to lowest so earlier removals do not shift later
            // ones. Example: selection [1, 4, 2] sorts to [4, 2, 1], and removing 4 first leaves
            // positions 1 and 2 pointing at the same items.
            this.selectedItems.Sort((a, b) => b.CompareTo(a));
            foreach (int imageId in this.selectedItems)
            {
                if (!string.IsNullOrEmpty(this.images[imageId].StorageKey))
                {
                    DocumentManager.DeleteObject(this.images[imageId].StorageKey);
                }

                this.images.RemoveAt(imageId);
                this.imageCustomData.Remove(imageId);
                this.imageCustomData.ShiftKeysDown(imageId);
            }

            this.selectedItems.Clear();
            this.UpdateImageControls();
            this.Invalidate(false);
            this.RaiseItemCountChanged();
            RaiseItemSelectedChanged();
        }

        private void DiscardAllItems()
        {
            // Deletes every stored object first. ClearImages then empties the item, custom-data
            // and selection lists.
            for (int i = 0; i < this.images.Count; i++)
            {
                if (!string.IsNullOrEmpty(this.images[i].StorageKey))
                {
                    DocumentManager.DeleteObject(this.images[i].StorageKey);
                }
            }
            this.selectedItems.Clear();
            this.ClearImages();
            this.UpdateImageControls();
            this.Invalidate(false);
            this.RaiseItemCountChanged();
            RaiseItemSelectedChanged();
        }

        public void MoveLeft(String controlName)
        {
            if (this.Controls.ContainsKey(controlName))
            {
                this.MoveLeft(this.Controls[controlName]);
            }
        }

        /// <summary>
        /// Swaps the image with its left neighbour, together with its custom data. Example: in [A,
        /// B, C], the box showing index 2 turns the list into [A, C, B]. Position 0 does not move.
        /// </summary>
        private void MoveLeft(Control sourceControl)
        {
            int imageId = ((TwImageBox)sourceControl).ImageIndex;

            if (imageId > 0)
            {
                StorageItem prevImage = this.images[imageId];
                this.images[imageId] = this.images[imageId - 1];
                this.images[imageId - 1] = prevImage;

                // '- Swap custom data'
                this.SwitchCustomData(imageId, (imageId - 1));

                // The moved item is deselected. If the neighbour at imageId - 1 was selected, its
                // entry becomes imageId, where that neighbour now sits.
                if (this.selectedItems.Contains(imageId))
                {
                    this.selectedItems.Remove(imageId);
                }
                // a selected neighbour stays selected at its new place
                int neighbour = this.selectedItems.IndexOf(imageId - 1);
                if (neighbour >= 0)
                {
                    this.selectedItems[neighbour] = imageId;
                }

                this.UpdateImageControls();
                this.Invalidate(false);
                RaiseItemSelectedChanged();
            }
        }

        /// <summary>
        /// Swaps the entries at two positions, treating a missing key as null. Example: if only old
        /// holds A, old gets a null entry and new gets A. GetImageCustomData then returns null for
        /// old, as if the entry were absent.
        /// </summary>
        private void SwitchCustomData(int oldImageIndex, int newImageIndex)
        {
            object oldValue = null;
            object newValue = null;

            if (this.imageCustomData.ContainsKey(oldImageIndex))
            {
                oldValue = this.imageCustomData[oldImageIndex];
            }

            if (this.imageCustomData.ContainsKey(newImageIndex))
            {
                newValue = this.imageCustomData[newImageIndex];
            }

            if (this.imageCustomData.ContainsKey(oldImageIndex))
            {
                this.imageCustomData[oldImageIndex] = newValue;
            }
            else if (newValue != null)
            {
                this.imageCustomData.Add(oldImageIndex, newValue);
            }

            if (this.imageCustomData.ContainsKey(newImageIndex))
            {
                this.imageCustomData[newImageIndex] = oldValue;
            }
            else if (oldValue != null)
            {
                this.imageCustomData.Add(newImageIndex, oldValue);
            }
        }


        public void MoveRight(String controlName)
        {
            if (this.Controls.ContainsKey(controlName))
            {
                this.MoveRight(this.Controls[controlName]);
            }
        }

        /// <summary>
        /// Mirror of MoveLeft using the right neighbour; the last item does not move.
        /// </summary>
        private void MoveRight(Control sourceControl)
        {
            int imageId = ((TwImageBox)sourceControl).ImageIndex;

            if (imageId < this.images.Count - 1)
            {
                StorageItem prevImage = this.images[imageId];
                this.images[imageId] = this.images[imageId + 1];
                this.images[imageId + 1] = prevImage;

                // '- Swap custom data'
                this.SwitchCustomData(imageId, (imageId + 1));

                // The moved item is deselected. A selected neighbour at imageId + 1 is renumbered
                // to imageId, where it now sits.
                if (this.selectedItems.Contains(imageId))
                {
                    this.selectedItems.Remove(imageId);
                }
                // a selected neighbour stays selected at its new place
                int neighbour = this.selectedItems.IndexOf(imageId + 1);
                if (neighbour >= 0)
                {
                    this.selectedItems[neighbour] = imageId;
                }

                this.UpdateImageControls();
                this.Invalidate(false);
                RaiseItemSelectedChanged();
            }
        }

        private void MoveRightItem_Click(object sender, EventArgs e)
        {
            // Context-menu handler that moves the image of the right-clicked box to the right.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                Control sourceControl = menuItem.GetContextMenu().SourceControl;
                this.MoveRight(sourceControl);
            }
        }

        private void MoveLeftItem_Click(object sender, EventArgs e)
        {
            // Context-menu handler that moves the image of the right-clicked box to the left.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                Control sourceControl = menuItem.GetContextMenu().SourceControl;
                this.MoveLeft(sourceControl);
            }
        }

        private void DiscardItem_Click(object sender, EventArgs e)
        {
            // Context-menu handler that discards the image of the right-clicked box.
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                Control sourceControl = menuItem.GetContextMenu().SourceControl;
                this.Discard(sourceControl);
            }
        }

        private void PictureBox_DoubleClick(object sender, EventArgs e)
        {
            // Selects first, so OnItemDoubleClick handlers see the clicked item in SelectedItems.
            ImageSelect(sender, e);
            this.RaiseDoubleClickEvent(sender, e);
        }

        private void RaiseDoubleClickEvent(object sender, EventArgs e)
        {
                // Handlers receive the image index as a string for sender, and the index, key and
                // file path in the args.
                int imageId = ((TwImageBox)sender).ImageIndex;
                EventHandler<TwImageEventArgs> h = (EventHandler<TwImageEventArgs>)this.listEventDelegates[TwImageListView.itemClickEventKey];

                if (h != null)
                {
                    TwImageEventArgs args = new TwImageEventArgs(
                        imageId, 
                        this.images[imageId].StorageKey, 
                        this.images[imageId].FilePath);

                    h(imageId.ToString(), args);
                }
        }

        private void RaiseEditClickEvent(object sender)
        {
            int imageId = ((TwImageBox)sender).ImageIndex;
            // Reads from the edit-event list, which is separate from the double-click list.
            EventHandler<TwImageEventArgs> h = (EventHandler<TwImageEventArgs>)this.itemEditEventDelegates[TwImageListView.itemEditEventKey];

            if (h != null)
            {
                h(imageId.ToString(), new TwImageEventArgs(imageId, this.images[imageId].StorageKey, this.images[imageId].FilePath));
            }
        }

        public void DiscardAll()
        {
            // Public wrapper that removes all images, deleting their stored objects.
            this.DiscardAllItems();
        }

        private class TwImageBox : TwPanel
        {
            public TwImageBox()
            {

            }

            /// <summary>
            /// Position in images that this box shows, or -1 when it shows nothing. In this code it
            /// is set only by UpdateImageControls.
            /// </summary>
            public int ImageIndex
            {
                get;
                internal set;
            }
        }
    }
}
