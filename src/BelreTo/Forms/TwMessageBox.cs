/*
 * Shows a themed, modal message dialog through static Show overloads that all take the same path.
 * CreateMessageBoxForm builds a fixed, centered dialog that carries the shared Style. Each
 * overload then fills in the caption, the message and, where given, the buttons and an icon picked
 * by GetIcon, and ShowInFront chooses an owner and runs the dialog modally. Any exception on that
 * path is caught and the same text is shown with MessageBox instead, so the returning overloads
 * still yield a DialogResult. SetTwStyle affects only dialogs created after it runs, because the
 * style is read each time a form is built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Styles;
using BelreTo.Properties;
using BelreTo.Utils;
using System.Runtime.InteropServices;

namespace BelreTo.Forms
{
    public class TwMessageBox
    {
        /// <summary>
        /// One style shared by every dialog this class creates; while it stays null, each form
        /// keeps the style it constructs for itself.
        /// </summary>
        private static ITwStyle Style = null;

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// Every overload gets its dialog from here, so window chrome set on these lines applies to
        /// all of them; ShowInFront may later change ShowInTaskbar.
        /// </summary>
        private static TwMessageBoxForm CreateMessageBoxForm()
        {
            TwMessageBoxForm msgForm = new TwMessageBoxForm();
            msgForm.ShowIcon = false;
            msgForm.ShowInTaskbar = false;
            msgForm.StartPosition = FormStartPosition.CenterScreen;
            msgForm.FormBorderStyle = FormBorderStyle.FixedDialog;
            if (Style != null)
            {
                msgForm.Style = Style;
                msgForm.SetTwStyle(Style);
            }
            return msgForm;
        }

        /// <summary>
        /// Last-resort fallback to the native Windows MessageBox. Returns
        /// the dialog result when available; returns Cancel if even the
        /// native call fails (we never want to crash the app for a UI bug).
        /// </summary>
        private static DialogResult ShowNativeFallback(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton = MessageBoxDefaultButton.Button1)
        {
            try
            {
                return MessageBox.Show(message, caption ?? "", buttons, icon, defButton);
            }
            catch
            {
                return DialogResult.Cancel;
            }
        }

        public static void SetTwStyle(ITwStyle style)
        {
            Style = style;
        }

        /// <summary>
        /// The caption is empty and neither Buttons nor MessageIcon is assigned, so the form falls
        /// back to its single OK button and shrinks the icon column.
        /// </summary>
        public static DialogResult Show(Form mainForm, string message)
        {
            try
            {
                TwMessageBoxForm msgForm = CreateMessageBoxForm();
                msgForm.Text = "";
                msgForm.Message = message;
                return ShowInFront(mainForm, msgForm);
            }
            catch (Exception)
            {
                return ShowNativeFallback(message, "", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        public static DialogResult Show(string message)
        {
            // The cast is needed because a bare null would match both Show(Form, string) and
            // Show(string, string), and the call would not compile.
            return Show((Form)null, message);
        }

        public static DialogResult Show(Form mainForm, string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            try
            {
                if (buttons == MessageBoxButtons.YesNoCancel || buttons == MessageBoxButtons.AbortRetryIgnore) // the themed dialog has two buttons at most
                    return ShowNativeFallback(message, caption, buttons, icon);
                TwMessageBoxForm msgForm = CreateMessageBoxForm();
                msgForm.Text = caption;
                msgForm.Message = message;
                msgForm.Buttons = buttons;
                msgForm.MessageIcon = GetIcon(icon);
                return ShowInFront(mainForm, msgForm);
            }
            catch (Exception)
            {
                return ShowNativeFallback(message, caption, buttons, icon);
            }
        }

        public static DialogResult Show(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(null, message, caption, buttons, icon);
        }

        /// <summary>
        /// Always shown without an owner form, so ShowInFront takes the owner from the thread's
        /// active window.
        /// </summary>
        public static DialogResult Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
        {
            try
            {
                if (buttons == MessageBoxButtons.YesNoCancel || buttons == MessageBoxButtons.AbortRetryIgnore) // the themed dialog has two buttons at most
                    return ShowNativeFallback(message, title, buttons, icon, defButton);
                TwMessageBoxForm msgForm = CreateMessageBoxForm();
                msgForm.Text = title;
                msgForm.Message = message;
                msgForm.Buttons = buttons;
                msgForm.MessageIcon = GetIcon(icon);
                msgForm.DefaultButton = defButton;
                return ShowInFront(null, msgForm);
            }
            catch (Exception)
            {
                return ShowNativeFallback(message, title, buttons, icon, defButton);
            }
        }


        /// <summary>
        /// Maps the standard icon to a bundled bitmap. Error and Stop share Hand's value and
        /// Warning shares Exclamation's, so they get the error and warning images, while Question,
        /// Information, Asterisk and None all fall to the info image.
        /// </summary>
        private static Bitmap GetIcon(MessageBoxIcon icon)
        {
            Bitmap bitImage = null;

            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    bitImage = TALBEVANResources.MessageBoxErrorIcon;
                    break;
                case MessageBoxIcon.Exclamation:
                    bitImage = TALBEVANResources.MessageBoxWarningIcon;
                    break;
                default:
                    bitImage = TALBEVANResources.MessageBoxInfoIcon;
                    break;

            }
            return bitImage;
        }

        /// <summary>
        /// These overloads return nothing and discard the dialog's result, which suits messages
        /// that have only an OK button.
        /// </summary>
        public static void Show(string message, string caption)
        {
            Show(null, message, caption);
        }

        public static void Show(Form mainForm, string message, string caption)
        {
            try
            {
                TwMessageBoxForm msgForm = CreateMessageBoxForm();
                msgForm.Text = caption;
                msgForm.Message = message;
                ShowInFront(mainForm, msgForm);
            }
            catch (Exception)
            {
                ShowNativeFallback(message, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        /// <summary>
        /// A live form with a handle owns the dialog directly; the dialog stays off the taskbar and
        /// copies the owner's TopMost so it is not hidden behind an always-on-top owner. Otherwise
        /// the dialog gets its own taskbar entry so the user can still find it.
        /// </summary>
        private static DialogResult ShowInFront(Form mainForm, TwMessageBoxForm twForm)
        {

            DialogResult ret;

            // A disposed form, or one without a window handle yet, falls through to the
            // active-window path below.
            if (mainForm != null && !mainForm.IsDisposed && mainForm.IsHandleCreated)
            {
                twForm.ShowInTaskbar = false;
                twForm.TopMost = mainForm.TopMost;
                ret = twForm.ShowDialog(mainForm);
            }
            else
            {
                twForm.ShowInTaskbar = true;
                // GetActiveWindow only sees the active window of the calling thread, so on a
                // thread with no active window this is zero and the dialog runs unowned.
                IntPtr window = GetActiveWindow();
                if (window != IntPtr.Zero)
                {
                    ret = twForm.ShowDialog(NativeWindow.FromHandle(window));
                }
                else
                {
                    ret = twForm.ShowDialog();
                }
            }

            twForm.Dispose();
            return ret;
        }
    }
}
