// Stand-in for the video thumbnail reader. There is no video decoder here, so every thumbnail is
// a blank 80x60 frame.
using System;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Utils
{
    /// <summary>
    /// Reads thumbnails of video files.
    /// </summary>
    public static class Images
    {
        public static BitmapSource GetVideoThumbnail(string fullPath, TimeSpan position)
        {
            using (Bitmap frame = new Bitmap(80, 60))
            {
                return SelfDefineConvert.ConvertBitmapToBitmapSource(frame, frame.Width, frame.Height);
            }
        }
    }
}
