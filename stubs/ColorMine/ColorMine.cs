// Stand-in for the ColorMine library (no registry serves it here): RGB (0-255) to CMYK (0-1),
// the only conversion SelvaTro calls.
using System;

namespace ColorMine.ColorSpaces
{
    public class Cmyk
    {
        public double C { get; set; }
        public double M { get; set; }
        public double Y { get; set; }
        public double K { get; set; }
    }

    public class Rgb
    {
        public double R { get; set; }
        public double G { get; set; }
        public double B { get; set; }

        public T To<T>() where T : class, new()
        {
            double c = 1 - R / 255, m = 1 - G / 255, y = 1 - B / 255;
            double k = Math.Min(c, Math.Min(m, y));
            Cmyk cmyk = k >= 1
                ? new Cmyk { K = 1 }
                : new Cmyk { C = (c - k) / (1 - k), M = (m - k) / (1 - k), Y = (y - k) / (1 - k), K = k };
            return (T)(object)cmyk;
        }
    }
}
