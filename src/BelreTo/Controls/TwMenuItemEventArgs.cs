namespace BelreTo.Controls {
    using System;

    /// <summary>
    /// Event of a TwFlatTabControl top menu button: the id it was added with.
    /// </summary>
    public class TwMenuItemEventArgs : EventArgs {
        private string buttonId;
        public TwMenuItemEventArgs(string buttonId) {
            this.buttonId = buttonId;
        }
        public string ButtonId { get { return buttonId; } }
    }
}
