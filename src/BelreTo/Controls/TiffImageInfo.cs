namespace BelreTo.Controls {
    /// <summary>
    /// An IImageInfo for a page of a TIFF file.
    /// </summary>
        public class TiffImageInfo : IImageInfo {
            public string FilePath = "";
            public int PageNum;       
        }
}
