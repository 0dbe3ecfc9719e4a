// Stand-in for the two parts of WPF's PresentationCore that the business layer uses
// (DragDropEffects and BitmapSource). PresentationCore does not run under Mono; this keeps a
// bitmap's pixels in a byte array and draws nothing.
using System;

namespace System.Windows
{
    /// <summary>
    /// The effects of a drag-and-drop operation.
    /// </summary>
    [Flags]
    public enum DragDropEffects
    {
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4
    }
}

namespace System.Windows.Media
{
    /// <summary>
    /// The pixel format of a bitmap; only 32 bits a pixel is used here.
    /// </summary>
    public struct PixelFormat
    {
    }

    /// <summary>
    /// The pixel formats that the business layer uses.
    /// </summary>
    public static class PixelFormats
    {
        public static PixelFormat Bgra32
        {
            get { return new PixelFormat(); }
        }
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// A colour palette; the 32-bit formats used here need none.
    /// </summary>
    public class BitmapPalette
    {
    }

    /// <summary>
    /// A bitmap kept as rows of pixels in a byte array.
    /// </summary>
    public class BitmapSource
    {
        private readonly byte[] m_pixels;
        private readonly int m_stride;

        private BitmapSource(int pixelWidth, int pixelHeight, byte[] pixels, int stride)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            m_pixels = pixels;
            m_stride = stride;
        }

        public int PixelWidth { get; private set; }

        public int PixelHeight { get; private set; }

        public static BitmapSource Create(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat,
                                          BitmapPalette palette, Array pixels, int stride)
        {
            byte[] copy = new byte[stride * pixelHeight];
            Buffer.BlockCopy(pixels, 0, copy, 0, copy.Length);
            return new BitmapSource(pixelWidth, pixelHeight, copy, stride);
        }

        public void CopyPixels(Array pixels, int stride, int offset)
        {
            int rowLength = Math.Min(stride, m_stride);
            for (int row = 0; row < PixelHeight; row++)
            {
                Buffer.BlockCopy(m_pixels, row * m_stride, pixels, offset + row * stride, rowLength);
            }
        }
    }
}
