/*
 * Holds one colour as three bytes, each 0 to 255, that can be changed after construction.
 */
namespace SelvaTro.Models
{
    class ColorRGB
    {
        public ColorRGB(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }
}
