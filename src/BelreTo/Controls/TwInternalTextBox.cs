/*
 * A plain TextBox subclass kept internal to the library.
 */
using System.Windows.Forms;

namespace BelreTo.Controls
{
    internal class TwInternalTextBox : TextBox
    {
    }
}
