using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelreTo.Utils
{
    public static class TwUtil
    {
        private static float scalingFactor;

        /// <summary>
        /// Screen DPI against the 96 DPI the controls are laid out for.
        /// </summary>
        public static float GetDPIScalingFactor()
        {
            if (scalingFactor == 0)
            {
                using (Control control = new Control())
                using (Graphics g = control.CreateGraphics())
                {
                    scalingFactor = g.DpiX / 96F;
                }
            }
            return scalingFactor;
        }

        public static int GetDPIScaledValue(int value)
        {
            return (int)(value * GetDPIScalingFactor());
        }

        public static float GetDPIScaledValue(float value)
        {
            return value * GetDPIScalingFactor();
        }

        public static Color GetColorFromHex(string hex)
        {
            return ColorTranslator.FromHtml(hex);
        }

        /// <summary>
        /// Desktop composition is on only from OS major version 6, where dwmapi exists, and when it says so.
        /// </summary>
        public static bool IsAeroEnabled()
        {
            int enabled = 0;
            if (Environment.OSVersion.Version.Major >= 6)
            {
                Forms.SizableForm.DwmIsCompositionEnabled(ref enabled);
            }
            return enabled == 1;
        }

        /// <summary>
        /// Copies the image into a new bitmap of the given pixel format (indexed images can't be drawn on).
        /// </summary>
        public static Bitmap Indexed2Image(Image image, PixelFormat format)
        {
            Bitmap bitmap = new Bitmap(image.Width, image.Height, format);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.DrawImage(image, 0, 0, image.Width, image.Height);
            }
            return bitmap;
        }

        public static Bitmap ResizeBitmap(Bitmap bitmap, int width, int height)
        {
            return bitmap.ResizeBitmap(width, height, false, PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// Draws the bitmap into a new one of the given size and format; with keepAspectRatio the
        /// new bitmap is shrunk to the largest size of the bitmap's proportions that fits.
        /// </summary>
        public static Bitmap ResizeBitmap(this Bitmap bitmap, int width, int height, bool keepAspectRatio, PixelFormat format)
        {
            if (keepAspectRatio)
            {
                float ratio = Math.Min((float)width / bitmap.Width, (float)height / bitmap.Height);
                width = Math.Max(1, (int)Math.Round(bitmap.Width * ratio));
                height = Math.Max(1, (int)Math.Round(bitmap.Height * ratio));
            }
            Bitmap resized = new Bitmap(width, height, format);
            using (Graphics g = Graphics.FromImage(resized))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(bitmap, 0, 0, width, height);
            }
            return resized;
        }

        public static byte[] ImageToByte(this Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Once the entry of a removed list position is gone, moves the entries of the later positions down by one,
        /// so that each stays with its item.
        /// </summary>
        internal static void ShiftKeysDown<T>(this Dictionary<int, T> entries, int removedIndex)
        {
            foreach (int key in entries.Keys.Where(k => k > removedIndex).OrderBy(k => k).ToList())
            {
                entries[key - 1] = entries[key];
                entries.Remove(key);
            }
        }
    }
}
