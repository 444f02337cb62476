/*
 * Produces MagickImage results in two ways. One draws grey vertical guide lines at every slice
 * width onto a Bitmap. The other recolours a MagickImage through a gradient that runs from the
 * given colour to white. Bitmap pixels are edited through an Emgu CV image and passed to
 * Magick.NET through a temporary TIFF file. The result is kept in ConvertedImage, which Dispose
 * releases.
 */
using SelvaTro.Models;
using ImageMagick;
using System;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using System.Collections.Concurrent;
using System.Drawing;

namespace SelvaTro.Classes
{
    class InsertSliceLinesInPicture : IDisposable
    {
        public MagickImage ConvertedImage { get; set; }
        private ColorRGB finalColor;
        public InsertSliceLinesInPicture(Bitmap _image, int _slicePixelWidth, ColorRGB _finalColor)
        {
            finalColor = _finalColor;
            ConvertImage(_image, _slicePixelWidth);
        }
        public InsertSliceLinesInPicture(Bitmap _image, int _slicePixelWidth)
        {
            ConvertedImage = InsertLines(_image, _slicePixelWidth, 3);
        }
        // Tints the image itself from white to the colour; Dispose frees it.
        public InsertSliceLinesInPicture(MagickImage _image, ColorRGB _color)
        {
            ConvertedImage = ChangeImage(_image, _color);
        }
        public void Dispose()
        {
            this.ConvertedImage.Dispose();
        }
        private void ConvertImage(Bitmap _image, int _slicePixelWidth)
        {
            ConvertedImage = InsertLines(_image, _slicePixelWidth, 3);
        }
        /// <summary>
        /// Lines start at column 0 and repeat every _pixelsVertical columns, which must be positive
        /// for the loop to advance. Each line colours every _interuptLine-th row grey 129. The
        /// 11th, 21st, 31st line and so on use the darker 90. The last column is always drawn in
        /// 129 so the right edge is marked.
        /// </summary>
        private MagickImage InsertLines(Bitmap _img, int _pixelsVertical, int _interuptLine)
        {
            if (_interuptLine <= 0)
            {
                _interuptLine = 1;
            }

            Image<Bgr, byte> cvImage = new Image<Bgr, byte>(_img);

            byte[,,] _myImageData = cvImage.Data;

            int _j = 0;
            byte _c = 129;
            for (int i = 0; i < cvImage.Cols; i += _pixelsVertical)
            {
                if (_j == 10)
                {
                    _c = 90;
                    _j = 1;
                }
                else
                {
                    _c = 129;
                    _j++;
                }
                for (int j = 0; j < cvImage.Rows; j += _interuptLine)
                {
                    _myImageData[j, i, 0] = _c;
                    _myImageData[j, i, 1] = _c;
                    _myImageData[j, i, 2] = _c;
                }
            }

            for (int j = 0; j < cvImage.Rows; j += _interuptLine)
            {
                _myImageData[j, cvImage.Cols - 1, 0] = 129;
                _myImageData[j, cvImage.Cols - 1, 1] = 129;
                _myImageData[j, cvImage.Cols - 1, 2] = 129;
            }

            cvImage.Data = _myImageData;

            return ConvertMatToMagickImage(cvImage.Mat);
        }
        /// <summary>
        /// Rounds to two decimals, then divides by 100 and rounds to three. For example, 45.678
        /// becomes 45.68 and then 0.457.
        /// </summary>
        private double FormatValue(double _value)
        {
            double ret = (Math.Round(Math.Round(_value, 2, MidpointRounding.ToEven) / 100.0, 3, MidpointRounding.ToEven));
            return ret;
        }

        /// <summary>
        /// Linear interpolation by percent: _min 0, _max 255 and proc 50 give 127.5 before ToInt.
        /// Callers pass the colour as _min and white as _max, so 0 gives the colour and 100 gives
        /// white.
        /// </summary>
        private int calcPixel(double _min, double _max, double proc)
        {
            int temp = (_min + ((proc / 100) * (_max - _min))).ToInt();
            return temp;
        }
        /// <summary>
        /// A 10×100 image whose row i is i percent of the way from the colour toward white. Row 0
        /// is the colour itself, and every pixel replaces the initial cyan fill.
        /// </summary>
        private MagickImage GetGradient(ColorRGB _color)
        {
            ColorRGB startP = new ColorRGB(255, 255, 255);
            ColorRGB endP = _color;
            MagickImage img = new MagickImage(MagickColors.Cyan, 10, 100);
            IPixelCollection<byte> pcImg = img.GetPixels();
            for (int i = 0; i < 100; i++)
            {
                byte[] _color2 = new byte[]{
                    (byte)calcPixel(endP.R,startP.R, i),
                    (byte)calcPixel(endP.G,startP.G, i),
                    (byte)calcPixel(endP.B,startP.B, i) };
                for (int j = 0; j < 10; j++)
                {
                    pcImg[j, i].SetValues(_color2);
                }
            }
            return img;
        }
        /// <summary>
        /// Changes and returns the same MagickImage that was passed in, using the gradient as the
        /// lookup table for Clut.
        /// </summary>
        private MagickImage ChangeImage(MagickImage _img, ColorRGB _color)
        {
            MagickImage clut = GetGradient(_color);
            _img.Clut(clut);
            return _img;
        }
        /// <summary>
        /// Each channel is scaled to a 0–100 percent in integer math and then interpolated from the
        /// colour to white. A byte of 255 gives white, and 0 gives the colour's channel.
        /// </summary>
        private MagickImage ChangeImage(Bitmap _img, ColorRGB _color)
        {
            ColorRGB startP = new ColorRGB(255, 255, 255);
            ColorRGB endP = _color;

            Image<Rgb, byte> cvImage = new Image<Rgb, byte>(_img);

            byte[,,] _myImageData = cvImage.Data;

            for (int i = 0; i < cvImage.Cols; i++)
            {
                for (int j = 0; j < cvImage.Rows; j++)
                {
                    _myImageData[j, i, 0] = (byte)calcPixel(endP.B, startP.B, _myImageData[j, i, 0] * 100 / 255);
                    _myImageData[j, i, 1] = (byte)calcPixel(endP.G, startP.G, _myImageData[j, i, 1] * 100 / 255);
                    _myImageData[j, i, 2] = (byte)calcPixel(endP.R, startP.R, _myImageData[j, i, 2] * 100 / 255);
                }
            }
           
            cvImage.Data = _myImageData;

            return ConvertMatToMagickImage(cvImage.Mat);
        }

        /// <summary>
        /// Wraps the bytes as a single-channel 8-bit Mat with a row step equal to the width, so
        /// tmpArr must hold at least width × height bytes.
        /// </summary>
        private MagickImage BuildMatPicture(byte[] tmpArr, int width, int height, bool rle)
        {
            IntPtr cPtr = Tools.GetIntPtr(tmpArr);
            Mat m = new Mat(height, width, DepthType.Cv8U, 1, cPtr, width);
            return ConvertMatToMagickImage(m);
        }

        /// <summary>
        /// GetTempFileName creates an empty file, and a .tif path with the same base name is used
        /// so the extension chooses the format. Both files are deleted once MagickImage has loaded
        /// the image into memory.
        /// </summary>
        private MagickImage ConvertMatToMagickImage(Mat input)
        {
            string _tmp = System.IO.Path.GetTempFileName();
            string _tmpNew = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_tmp), System.IO.Path.GetFileNameWithoutExtension(_tmp) + ".tif");
            input.Save(_tmpNew);

            MagickImage mi = new MagickImage(_tmpNew);
            System.IO.File.Delete(_tmp);
            System.IO.File.Delete(_tmpNew);

            return mi;
        }
    }
}
