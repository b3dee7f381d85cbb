namespace BelreTo.Controls {
    using System.Drawing;

    /// <summary>
    /// An IImageInfo that can load from non-encrypted, non-PDF files.
    /// </summary>
    public class FileImageInfo : IImageInfo {
        public string FilePath = "";
        public Image GetImage() {
            return Image.FromFile(this.FilePath);
        }
    }
}
