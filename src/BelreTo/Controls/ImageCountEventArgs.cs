namespace BelreTo.Controls {
    using System;

    /// <summary>
    /// Event to be used when the count of images is changed.
    /// </summary>
    public class ImageCountEventArgs : EventArgs {
        private int count;
        public ImageCountEventArgs(int count) {
            this.count = count;
        }
        public int Count { get { return count; } }
    }
}
