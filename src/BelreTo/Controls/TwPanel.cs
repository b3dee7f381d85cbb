/*
 * A plain Panel subclass that the library's pages derive from.
 */
using System.Windows.Forms;

namespace BelreTo.Controls
{
    public class TwPanel : Panel
    {
    }
}
