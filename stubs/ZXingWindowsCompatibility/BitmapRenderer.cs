// Stand-in for ZXing.Windows.Compatibility: BitmapRenderer draws a ZXing BitMatrix into a System.Drawing.Bitmap, and WriteAsBitmap encodes and renders in one call.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Windows.Compatibility
{
    /// <summary>
    /// Renders a barcode matrix as a 32-bit ARGB bitmap: one module = one pixel of the matrix
    /// (the writer already scaled the matrix to the requested width and height).
    /// </summary>
    public class BitmapRenderer : IBarcodeRenderer<Bitmap>
    {
        public Color Foreground { get; set; } = Color.Black;
        public Color Background { get; set; } = Color.White;

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            int width = matrix.Width;
            int height = matrix.Height;
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                int fore = Foreground.ToArgb();
                int back = Background.ToArgb();
                var row = new int[width];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                        row[x] = matrix[x, y] ? fore : back;
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, width);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }

    /// <summary>
    /// Extensions that let a generic ZXing writer produce a <see cref="Bitmap"/>.
    /// </summary>
    public static class BarcodeWriterExtensions
    {
        /// <summary>Encodes the contents with the writer's format and options and renders them as a bitmap.</summary>
        public static Bitmap WriteAsBitmap(this IBarcodeWriterGeneric writer, string contents)
        {
            var matrix = writer.Encode(contents);
            var options = (writer as BarcodeWriterGeneric)?.Options;
            var format = (writer as BarcodeWriterGeneric)?.Format ?? BarcodeFormat.CODE_128;
            return new BitmapRenderer().Render(matrix, format, contents, options);
        }
    }
}
