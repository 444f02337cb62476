/*
 * MyImage pairs a name with a MagickImage.
 */
using ImageMagick;

namespace SelvaTro.Models
{
    class MyImage
    {
        public string Name { get; set; }= "";
        public MagickImage Image { get; set; }
    }
}
