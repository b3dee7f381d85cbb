/*
 * A ContextMenuStrip subclass with no added behaviour, exposed under the library's own type name.
 */
namespace BelreTo.Controls
{
    public class TwContextMenu : System.Windows.Forms.ContextMenuStrip
    {
        public TwContextMenu()
        {
        }
    }
}
