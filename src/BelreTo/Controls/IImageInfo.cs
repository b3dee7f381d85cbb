namespace BelreTo.Controls {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing.Imaging;
    using BelreTo.Utils;
    using BelreTo.Styles;
    using BelreTo.Interface;

    /// <summary>
    /// Keeps track of an image's storage key and its document so the Load
    /// can be deferred, which enables us to defer loading of files like PDF.
    /// </summary>
    public abstract class IImageInfo {
        public string StorageKey { get; set; }
        public IDocumentManager DocumentManager;
    }

    /// <summary>
    /// An IImageInfo for the result of loading a PDF, so it can later be turned into an image.
    /// </summary>
    public class PdfImageInfo : IImageInfo {
        public string FilePath = "";
        public int PageNum;
        public int PDFResolution { get; set; }
        public string PDFPassword { get; set; }

        public PdfImageInfo(IDocumentManager documentManager, string password) {
            this.DocumentManager = documentManager;
            this.PDFPassword = password;
        }
    }

    /// <summary>
    /// Event to be used to catch when thumbnails have been changed.
    /// </summary>
    public class ImagesEventArgs : EventArgs {
        private List<IImageInfo> data;
        public ImagesEventArgs(List<IImageInfo> data) {
            this.data = data;
        }
        public List<IImageInfo> Data { get { return data; } }
    }
}
