/*
 * Shows a standard message box owned by a throwaway topmost form so that the box appears above
 * other windows. The shorter overloads default to an OK button and an error icon.
 */
namespace TSscan_Client
{
    using System.Windows.Forms;

    public class TopMostMessageBox
    {
        public static DialogResult Show(string message)
        {
            return Show(message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult Show(string message, string title)
        {
            return Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icons)
        {
            // The 1x1 form is positioned manually from the virtual screen bounds plus 10 pixels,
            // then shown and focused and made topmost before it serves as the owner. It is
            // disposed after MessageBox.Show returns.
            Form topmostFrm = new Form();
            topmostFrm.ShowIcon = false;
            topmostFrm.Size = new System.Drawing.Size(1, 1);
            topmostFrm.StartPosition = FormStartPosition.Manual;
            System.Drawing.Rectangle rect = SystemInformation.VirtualScreen;
            topmostFrm.Location = new System.Drawing.Point(rect.Bottom + 10, rect.Right + 10);
            topmostFrm.Show();
            topmostFrm.Focus();
            topmostFrm.BringToFront();
            topmostFrm.TopMost = true;
            var result = MessageBox.Show(topmostFrm, message, title, buttons, icons);
            topmostFrm.Dispose();
            return result;
        }
    }
}
