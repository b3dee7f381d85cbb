/*
 * A TableLayoutPanel subtype edited with the basic ControlDesigner.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace BelreTo.Controls
{
    [Designer(typeof(System.Windows.Forms.Design.ControlDesigner))]
    public class TwTransparentPanel : TableLayoutPanel
    {

    }
}
