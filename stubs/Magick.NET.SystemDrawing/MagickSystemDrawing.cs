// Stand-in for the Magick.NET.SystemDrawing package (no registry serves it for this build): moves
// images between Magick.NET and System.Drawing through PNG data.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageMagick.Factories;

namespace ImageMagick
{
    public static class SystemDrawingExtensions
    {
        public static Bitmap ToBitmap(this IMagickImage<byte> image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Write(stream, MagickFormat.Png);
                stream.Position = 0;
                using (Bitmap read = new Bitmap(stream))
                    return new Bitmap(read);
            }
        }

        public static IMagickImage<byte> Create(this IMagickImageFactory<byte> factory, Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return factory.Create(stream);
            }
        }
    }
}
