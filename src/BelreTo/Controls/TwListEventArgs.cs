namespace BelreTo.Controls {
    using System;

    /// <summary>
    /// Event of a TwListBox: the text of the menu button clicked, empty for a selection change.
    /// </summary>
    public class TwListEventArgs : EventArgs {
        private string text;
        public TwListEventArgs(string text) {
            this.text = text;
        }
        public string Text { get { return text; } }
    }
}
