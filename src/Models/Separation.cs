/*
 * Separation describes one colour separation's raster: bit depth, size, matrix, resolution,
 * encoding and compression. It also holds the keys and coverage slices computed for it.
 */
using System.Collections.Generic;

namespace SelvaTro.Models
{
    class Separation
    {
        public string Name { get; set; } = "";
        public int BitPerComp { get; set; }= 8;
        public int ImageComponents { get; set; }= 1;
        public double ImageWidth { get; set; }
        public double ImageHeight { get; set; }
        public List<double> ImageMatrix { get; set; }
        public double ImageResolutionWidth { get; set; }
        public double ImageResolutionHeight { get; set; }
        public string ImageEncoding { get; set; }="";
        public string ImageCompression { get; set; }="";
        public double ImageDataSize { get; set; }

        /// <summary>
        /// Both checks match case-insensitively on a substring. A null ImageEncoding or
        /// ImageCompression would throw, which is why both default to "".
        /// </summary>
        public bool IsASCIIHexDecode { get { return ImageEncoding.ToUpper().Contains("ASCIIHexDecode".ToUpper()); } }
        public bool IsRLD { get { return ImageCompression.ToUpper().Contains("RunLengthDecode".ToUpper()); } }

        /// <summary>
        /// Width resolution wins when positive, otherwise height, otherwise 50. For example, width
        /// 0 and height 300 gives 300.
        /// </summary>
        public double DPI { get
            {
                if (ImageResolutionWidth > 0) { return ImageResolutionWidth; }
                if (ImageResolutionHeight > 0) { return ImageResolutionHeight; }
                return 50;
            } }
        
        public List<double> Keys { get; set; } = new List<double>();

        public List<Slice> Slices { get; set; } = new List<Slice>();

        public int SlicePixelWidth { get; set; } = 1;

        public int SlicePixelDivision { get; set; } = 1;
    }
}
