using BelreTo.Styles;

namespace BelreTo.Controls
{
    /// <summary>
    /// A page of a form; keeps the style the form hands on to it.
    /// </summary>
    public class TwPageView : TwPanel
    {
        private ITwStyle twStyle = new TwDefaultStyle();

        internal void SetTwStyle(ITwStyle twStyle)
        {
            this.twStyle = twStyle;
        }
    }
}
