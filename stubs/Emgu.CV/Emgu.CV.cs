// Stand-in for the Emgu.CV library (no registry serves it here): only the members SelvaTro calls,
// an image's pixels as a [row, column, channel] array and a Mat that saves through Magick.NET.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using ImageMagick;

namespace Emgu.CV.Structure
{
    /// <summary>Channels in the order blue, green, red.</summary>
    public struct Bgr { }

    /// <summary>Channels in the order red, green, blue.</summary>
    public struct Rgb { }
}

namespace Emgu.CV.CvEnum
{
    public enum DepthType { Cv8U }
}

namespace Emgu.CV
{
    public class Image<TColor, TDepth>
    {
        private readonly string order = typeof(TColor) == typeof(Rgb) ? "RGB" : "BGR";
        private byte[,,] data;

        public Image(Bitmap bitmap)
        {
            Rows = bitmap.Height;
            Cols = bitmap.Width;
            data = new byte[Rows, Cols, 3];
            using (Bitmap copy = bitmap.Clone(new Rectangle(0, 0, Cols, Rows), PixelFormat.Format24bppRgb))
            {
                BitmapData bits = copy.LockBits(new Rectangle(0, 0, Cols, Rows), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                byte[] row = new byte[bits.Stride];
                for (int y = 0; y < Rows; y++)
                {
                    Marshal.Copy(bits.Scan0 + y * bits.Stride, row, 0, bits.Stride);
                    for (int x = 0; x < Cols; x++)
                    {
                        // A 24-bit bitmap holds blue, green, red.
                        for (int c = 0; c < 3; c++)
                            data[y, x, c] = row[x * 3 + (order == "BGR" ? c : 2 - c)];
                    }
                }
                copy.UnlockBits(bits);
            }
        }

        public int Rows { get; }
        public int Cols { get; }

        public TDepth[,,] Data
        {
            get { return (TDepth[,,])(object)data; }
            set { data = (byte[,,])(object)value; }
        }

        public Mat Mat
        {
            get
            {
                byte[] bytes = new byte[Rows * Cols * 3];
                Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
                return new Mat(Rows, Cols, 3, bytes, order);
            }
        }
    }

    public class Mat
    {
        private readonly int rows, cols, channels;
        private readonly byte[] pixels;
        private readonly string order;

        internal Mat(int rows, int cols, int channels, byte[] pixels, string order)
        {
            this.rows = rows;
            this.cols = cols;
            this.channels = channels;
            this.pixels = pixels;
            this.order = order;
        }

        /// <summary>Copies rows of step bytes from data; one channel is grey, three are blue, green, red.</summary>
        public Mat(int rows, int cols, DepthType type, int channels, IntPtr data, int step)
            : this(rows, cols, channels, new byte[rows * cols * channels], channels == 1 ? "I" : "BGR")
        {
            for (int y = 0; y < rows; y++)
                Marshal.Copy(data + y * step, pixels, y * cols * channels, cols * channels);
        }

        /// <summary>Writes the image in the format the file name's extension names.</summary>
        public void Save(string fileName)
        {
            using (MagickImage image = new MagickImage())
            {
                image.ReadPixels(pixels, new PixelReadSettings((uint)cols, (uint)rows, StorageType.Char, order));
                image.Write(fileName);
            }
        }
    }
}
