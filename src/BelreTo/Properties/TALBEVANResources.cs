/*
 * Static properties hand out the library's fixed button captions and its images; GetBitmap decodes
 * each image afresh from a PNG embedded in the assembly.
 */
using System.Drawing;

namespace BelreTo.Properties
{
    /// <summary>
    /// The images and strings of the controls and forms. The images are embedded from
    /// Properties/Resources; each call gives a new bitmap.
    /// </summary>
    internal class TALBEVANResources
    {
        /// <summary>
        /// The captions are fixed English strings returned as they are, with no lookup.
        /// </summary>
        internal static string MessageBoxButtonOk { get { return "OK"; } }
        internal static string MessageBoxButtonYes { get { return "Yes"; } }
        internal static string MessageBoxButtonNo { get { return "No"; } }
        internal static string MessageBoxButtonCancel { get { return "Cancel"; } }
        internal static string MessageBoxButtonRetry { get { return "Retry"; } }

        /// <summary>
        /// Every read decodes a new Bitmap that the caller owns, so reading a property inside a
        /// paint handler decodes the PNG on each paint.
        /// </summary>
        internal static Bitmap CheckBoxChecked { get { return GetBitmap("CheckBoxChecked"); } }
        internal static Bitmap CheckBoxCheckedPressed { get { return GetBitmap("CheckBoxCheckedPressed"); } }
        internal static Bitmap DropDownArrow { get { return GetBitmap("DropDownArrow"); } }
        internal static Bitmap FormButtonCloseMouseOver { get { return GetBitmap("FormButtonCloseMouseOver"); } }
        internal static Bitmap FormButtonMenu { get { return GetBitmap("FormButtonMenu"); } }
        internal static Bitmap FormButtonMinimizeMaximize { get { return GetBitmap("FormButtonMinimizeMaximize"); } }
        internal static Bitmap FormButtonMinimizeToTaskbar { get { return GetBitmap("FormButtonMinimizeToTaskbar"); } }
        /// <summary>
        /// The string passed to GetBitmap is what finds the resource, so it must match the embedded
        /// file's name exactly, whatever the property is called.
        /// </summary>
        internal static Bitmap FromButtonClose { get { return GetBitmap("FromButtonClose"); } }
        internal static Bitmap FromButtonMinimizeMaximizeMouseOver { get { return GetBitmap("FromButtonMinimizeMaximizeMouseOver"); } }
        internal static Bitmap FromButtonMinimizeToTaskbarMouseOver { get { return GetBitmap("FromButtonMinimizeToTaskbarMouseOver"); } }
        internal static Bitmap MessageBoxErrorIcon { get { return GetBitmap("MessageBoxErrorIcon"); } }
        internal static Bitmap MessageBoxInfoIcon { get { return GetBitmap("MessageBoxInfoIcon"); } }
        internal static Bitmap MessageBoxWarningIcon { get { return GetBitmap("MessageBoxWarningIcon"); } }
        internal static Bitmap NumInputDown { get { return GetBitmap("NumInputDown"); } }
        internal static Bitmap NumInputUp { get { return GetBitmap("NumInputUp"); } }
        internal static Bitmap Toggle_Off { get { return GetBitmap("Toggle_Off"); } }
        internal static Bitmap Toggle_On { get { return GetBitmap("Toggle_On"); } }
        internal static Bitmap TrackBarIndicator { get { return GetBitmap("TrackBarIndicator"); } }
        internal static Bitmap TrackBarIndicatorHover { get { return GetBitmap("TrackBarIndicatorHover"); } }
        internal static Bitmap TrackBarIndicatorPressed { get { return GetBitmap("TrackBarIndicatorPressed"); } }
        /// <summary>
        /// Manifest resource names are matched case-sensitively, so these lower-case names must
        /// stay as the files are named.
        /// </summary>
        internal static Bitmap importMenuArrowLeft { get { return GetBitmap("importMenuArrowLeft"); } }
        internal static Bitmap importMenuArrowLeftHover { get { return GetBitmap("importMenuArrowLeftHover"); } }
        internal static Bitmap importMenuArrowRight { get { return GetBitmap("importMenuArrowRight"); } }
        internal static Bitmap importMenuArrowRightHover { get { return GetBitmap("importMenuArrowRightHover"); } }
        internal static Bitmap importMenuEdit { get { return GetBitmap("importMenuEdit"); } }
        internal static Bitmap importMenuEditHover { get { return GetBitmap("importMenuEditHover"); } }
        internal static Bitmap importMenuTrash { get { return GetBitmap("importMenuTrash"); } }
        internal static Bitmap importMenuTrashHover { get { return GetBitmap("importMenuTrashHover"); } }

        private static Bitmap GetBitmap(string name)
        {
            // Builds the manifest name from the resource folder path and the .png extension, so
            // "TrackBarIndicator" becomes BelreTo.Properties.Resources.TrackBarIndicator.png. When
            // no resource has that name, the stream is null and the Bitmap constructor throws.
            return new Bitmap(typeof(TALBEVANResources).Assembly.GetManifestResourceStream("BelreTo.Properties.Resources." + name + ".png"));
        }
    }
}
