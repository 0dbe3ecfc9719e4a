/*
 * Converts between TimeSpans and timeline positions at zoom 1, which are total milliseconds, and
 * copies a GDI+ bitmap's pixels into a WPF BitmapSource. The timeline track divides or multiplies
 * by its zoom around these conversions.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Utils
{
    /// <summary>
    /// Conversions between times, timeline positions and bitmaps.
    /// </summary>
    public static class SelfDefineConvert
    {
        /// <summary>
        /// A time as a timeline position at zoom 1: its total milliseconds.
        /// </summary>
        public static double ConvertTimeSpanToDouble(TimeSpan time)
        {
            return time.TotalMilliseconds;
        }

        public static TimeSpan ConvertDoubleToTimeSpan(double position)
        {
            // The timeline track divides by zoom before calling this, so position 3000 at zoom 2
            // becomes 1500 ms.
            return TimeSpan.FromMilliseconds(position);
        }

        public static BitmapSource ConvertBitmapToBitmapSource(Bitmap bitmap, int width, int height)
        {
            // Locks only the width × height area from the top-left corner as 32-bit ARGB, whose
            // bytes lie in memory in the order blue, green, red, alpha, matching WPF's Bgra32, so
            // the pixels copy over unchanged.
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly,
                                              System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // The stride may include row padding, so the buffer holds stride × height bytes,
                // not width × 4 × height.
                byte[] pixels = new byte[data.Stride * height];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                // Uses 96 DPI so one pixel maps to one device-independent unit.
                return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixels, data.Stride);
            }
            finally
            {
                // Runs even when copying or BitmapSource.Create throws, so the bitmap is never
                // left locked.
                bitmap.UnlockBits(data);
            }
        }
    }
}
