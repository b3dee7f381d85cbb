namespace BelreTo.Controls {
    using System;

    /// <summary>
    /// Event of a TwImageListView item: its position, storage key and file path.
    /// </summary>
    public class TwImageEventArgs : EventArgs {
        private int imageId;
        private string storageKey;
        private string filePath;
        public TwImageEventArgs(int imageId, string storageKey, string filePath) {
            this.imageId = imageId;
            this.storageKey = storageKey;
            this.filePath = filePath;
        }
        public int ImageId { get { return imageId; } }
        public string StorageKey { get { return storageKey; } }
        public string FilePath { get { return filePath; } }
    }
}
