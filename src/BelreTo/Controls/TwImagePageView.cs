namespace BelreTo.Controls
{
    /// <summary>
    /// A page of a form that shows images.
    /// </summary>
    public class TwImagePageView : TwPageView
    {
    }
}
