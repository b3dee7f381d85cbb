/*
 * Holds a thumbnail as encoded bytes and reads the full-size image from an IDocumentManager, where
 * StorageKey is the lookup key. The thumbnail is encoded once in the constructor, and each getter
 * decodes a fresh Bitmap on every call.
 */
using System.Drawing;
using System.IO;
using BelreTo.Interface;

namespace BelreTo.Data
{
    public class StorageItem
    {
        public string FilePath = "";
        public IDocumentManager DocumentManager;
        public string StorageKey;

        /// <summary>
        /// Image used as thumbnail.
        /// </summary>
        private byte[] ThumbnailImage;

        /// <summary>
        /// FilePath keeps its empty-string default with this overload.
        /// </summary>
        public StorageItem(IDocumentManager documentManager, string storageKey, Image thumbnailImage)
        {
            this.DocumentManager = documentManager;
            this.StorageKey = storageKey;
            ThumbnailImage = ImageToByte(thumbnailImage);
        }
        public StorageItem(IDocumentManager documentManager, string storageKey, Image thumbnailImage, string imageFilePath)
        {
            this.DocumentManager = documentManager;
            this.StorageKey = storageKey;
            this.ThumbnailImage = ImageToByte(thumbnailImage);
            this.FilePath = imageFilePath;
        }

        /// <summary>
        /// ImageConverter serializes the image into an encoded byte array, so the caller's Image
        /// can be disposed afterwards without affecting the stored thumbnail.
        /// </summary>
        private byte[] ImageToByte(Image img)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }

        /// <summary>
        /// The MemoryStream is left open because GDI+ needs the source stream for as long as the
        /// decoded Image lives.
        /// </summary>
        public Bitmap GetThumbnailImage()
        {
            return (Bitmap)Image.FromStream(new MemoryStream(ThumbnailImage));
        }

        /// <summary>
        /// Returns null when the manager has no entry for StorageKey; otherwise decodes the stored
        /// bytes into a new Bitmap on each call.
        /// </summary>
        public Bitmap GetOrginalBitmap()
        {
            if (DocumentManager.ContainsKey(StorageKey))
            {
                return (Bitmap)Image.FromStream(new MemoryStream(DocumentManager.GetObject(StorageKey)));
            }
            return null;
        }

    }
}
