/*
 * Declares selection actions as distinct bit values, one per sizing edge plus move, so they can be
 * OR-combined, and a two-value orientation.
 */
using System.Windows.Forms;
using BelreTo.Styles;

namespace BelreTo.Controls
{
    internal enum SelectEvent
    {
        None = 0,
        SizeTop = 0x0001,
        SizeRight = 0x0002,
        SizeBottom = 0x0004,
        SizeLeft = 0x0008,
        Move = 0x0010,
    }
    public enum TALBEVANOrientation
    {
        Vertical,
        Horizontal
    }
    
}
