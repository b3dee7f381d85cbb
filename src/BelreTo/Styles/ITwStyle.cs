/*
 * Styling contract returning the font family and the colors for foreground, disabled state,
 * borders, list selection, highlights, buttons, sidebar hover and flat tab pages, so callers can
 * change appearance by swapping implementations.
 */
namespace BelreTo.Styles
{
    public interface ITwStyle
    {
        System.Drawing.FontFamily GetFontFamily();
        System.Drawing.Color GetControlForeColor();
        System.Drawing.Color GetControlDisabledColor();
        System.Drawing.Color GetControlBorderColor();
        System.Drawing.Color GetControlBorderDarkColor();
        System.Drawing.Color GetListItemSelectionColor();
        System.Drawing.Color GetControlHighlightColor();
        System.Drawing.Color GetControlHighlightDarkColor();
        System.Drawing.Color GetButtonNormalColor();
        System.Drawing.Color GetButtonTextNormalColor();
        System.Drawing.Color GetSideBarMouseOver();
        System.Drawing.Color GetButtonTextHighlightlColor();
        System.Drawing.Color GetFlatTabPageColor();
    }
}
