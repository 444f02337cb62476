/*
 * Turns per-slice coverage samples into one average coverage value per ink key. The constructor
 * runs every step in a fixed order, and each step reads fields set by the previous one. Unless the
 * layout is "sheet", it first scales slice width and image height to the key width. It then
 * computes unprinted top and bottom offsets and pads or trims slices until their total width
 * matches all keys. Next it zeroes samples outside the print area, gives each slice a horizontal
 * span, and averages the overlapping slices per key into KeyValues. The slice list passed in and
 * its coverage lists are changed in place.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using SelvaTro.Models;

namespace SelvaTro.Classes
{
    class CoverageCalculator
    {
        public double imageWidth { get; private set; }
        public double imageHeight { get; private set; }
        /// <summary>
        /// One value per key in key order, rebuilt by CalculateCoverageForKeys.
        /// </summary>
        public List<double> KeyValues { get; private set; } = new List<double>();
        /// <summary>
        /// Left edge of each key in pixels, or -1 when the edge falls outside the image width.
        /// </summary>
        private List<double> keysPoints;
        private List<Slice> SliceList { get; set; }
        private int keysNumber;
        private double keyWidth;
        private double sliceWidth;
        /// <summary>
        /// Pixel rows per coverage entry; offsets in pixels are divided by this to give entry
        /// counts. Zero or negative input becomes 1 so the divisions cannot fail.
        /// </summary>
        private double sliceDivision;
        private double offsetTop;
        private double offsetBottom;

        private double expectedHeight;

        public CoverageCalculator(List<Slice> _sliceList, double _slicePixelWidth, double _slicePixelDivision, int _keys, double _keyWidth,
            double _width, double _height, double _printHeight, double _printStart, double _dpi)
        {
            this.imageWidth = _width;
            this.imageHeight = _height;
            this.keysNumber = _keys;
            this.keyWidth = ExtendedMethods.MmToPixel(_keyWidth, _dpi);
            this.sliceWidth = _slicePixelWidth;
            this.sliceDivision = (_slicePixelDivision > 0 ? _slicePixelDivision : 1);

            // The comparison ignores case. Example: 10 keys of 300 px give 3000, and an image 1500
            // wide gives a factor of 2, so slice width and image height double. imageWidth itself
            // becomes the key width later, in CropImageByKeysWidth.
            if(ConfigFile.PrepressLayout.ToLower()!="sheet")
            {
                double keyW = keysNumber * keyWidth;
                double perMM = keyW / imageWidth;
                sliceWidth *= perMM;
                imageHeight = (imageHeight * keyW) / imageWidth;
            }

            // Entries above the print area equal the image height minus print height minus print
            // start. For example, a height of 1200 px, print height of 1000 px, start of 100 px
            // and division of 10 give a top offset of 10 and a bottom offset of 10. The top offset
            // turns negative when the print area is taller than the image.
            this.offsetTop = (imageHeight - ExtendedMethods.MmToPixel(_printHeight, _dpi) - ExtendedMethods.MmToPixel(_printStart, _dpi)) / sliceDivision;
            this.offsetBottom = ExtendedMethods.MmToPixel(_printStart, _dpi) / sliceDivision;
            this.expectedHeight = _printHeight;

            keysPoints = new List<double>();

            this.SliceList = _sliceList;

            try
            {
                //validate the printed width
                CropImageByKeysWidth();
                //validate the prop height
                CropImageByOffSet(offsetTop.ToInt(), offsetBottom.ToInt());
                //validate the printed height
                imageHeight = imageHeight - offsetTop - offsetBottom;

                //Calculating the keys points in pixels.
                CalculationKeysPoints();

                //Spliting the image by slice
                SliceImageAndGetCoverage();

                //Calculating the keys values.
                CalculateCoverageForKeys();
            }
            catch (Exception)
            {
                // The caller ends the job with this error instead of storing incomplete key values.
                throw;
            }
        }
        /// <summary>
        /// Drops the last entries beyond the expected height from each slice; a slice with no more
        /// entries than that count is left as is.
        /// </summary>
        private void CropImageByHeight(double expectedHeight, double _dpi)
        {
            int sliceRemove = ((imageHeight - ExtendedMethods.MmToPixel(expectedHeight, _dpi)) / this.sliceDivision).ToInt();
            if (sliceRemove > 0)
            {
                foreach (var slice in this.SliceList)
                {
                    if (slice.coverage.Count > sliceRemove)
                    {
                        slice.coverage.RemoveRange(slice.coverage.Count - sliceRemove, sliceRemove);
                    }
                }
            }
        }
        /// <summary>
        /// Centres the slices under the keys by removing or adding the same number at each end.
        /// Example: keys 3000 px and 40 slices of 100 px give 4000, so (1000)/(200) = 5 slices come
        /// off each side. Afterwards imageWidth equals the key width, which later steps rely on.
        /// </summary>
        private void CropImageByKeysWidth()
        {
            double keysW = keyWidth * keysNumber;
            double slicesW = SliceList.Count * sliceWidth;
            if (keysW < slicesW)
            {
                int _toRemove = ((slicesW - keysW) / (2 * sliceWidth)).ToInt();
                for (int i = _toRemove; i > 0; i--)
                {
                    SliceList.RemoveAt(0);
                    SliceList.RemoveAt(SliceList.Count - 1);
                }
            }
            else if (keysW > slicesW)
            {
                int _toAdd = ((keysW - slicesW) / (2 * sliceWidth)).ToInt();
                for (int i = _toAdd; i > 0; i--)
                {
                    SliceList.Insert(0, new Slice());
                    SliceList.Add(new Slice());
                }
                // When the pixel difference is not even, one extra empty slice is added on the
                // right.
                if ((keysW - slicesW) % 2 != 0)
                {
                    SliceList.Add(new Slice());
                }
            }
            imageWidth = keysW;
        }

        /// <summary>
        /// Index 0 is treated as the top. Positive offsets zero the first and last entries and keep
        /// list lengths, and a side is skipped for slices too short for it. A negative top offset
        /// instead prepends that many zeros to each non-empty slice.
        /// </summary>
        private void CropImageByOffSet(int offsetTop, int offsetBottom)
        {
            if (offsetTop > 0 || offsetBottom > 0)
            {
                foreach (var slice in this.SliceList)
                {
                    if (slice.coverage.Count > offsetBottom)
                    {
                        for (int i = slice.coverage.Count - offsetBottom; i < slice.coverage.Count; i++)
                        {
                            slice.coverage[i] = 0;
                        }
                    }
                    if (slice.coverage.Count > offsetTop)
                    {
                        for (int i = 0; i < offsetTop; i++)
                        {
                            slice.coverage[i] = 0;
                        }
                    }
                }
            }
            if (offsetTop < 0)
            {
                foreach (var slice in this.SliceList)
                {
                    if (slice.coverage.Count > 0)
                    {
                        slice.coverage.InsertRange(0, Enumerable.Repeat(0.0, (-1) * offsetTop));
                    }
                }
            }
        }
        /// <summary>
        /// Because imageWidth was set to the total key width, the centring term is 0 and each point
        /// is i × keyWidth.
        /// </summary>
        private void CalculationKeysPoints()
        {
            double keysW = keyWidth * keysNumber;

            this.keysPoints = new List<double>();
            for (int i = 0; i < keysNumber; i++)
            {
                double x = (this.imageWidth - keysW) / 2 + i * keyWidth;
                if (x < 0 || x > imageWidth)
                {
                    x = (-1);
                }
                this.keysPoints.Add(x);
            }
        }

        /// <summary>
        /// Gives slices consecutive spans of one slice width from 0, counting padded slices too, so
        /// key overlap can be tested by position.
        /// </summary>
        private void SliceImageAndGetCoverage()
        {
            int sIndex = -1;
            foreach (Slice s in SliceList)
            {
                sIndex++;
                s.startPoint = sIndex * this.sliceWidth;
                s.endPoint = s.startPoint + this.sliceWidth;
            }
        }

        /// <summary>
        /// For each key, every overlapping slice contributes its own mean coverage, with null or
        /// empty lists counting as 0. The key value is the plain mean of those, not weighted by
        /// overlap. Example: slice means of 10, 20 and 30 give 20. A key with no overlapping slice
        /// makes Max throw, and the constructor rethrows that.
        /// </summary>
        private void CalculateCoverageForKeys()
        {
            double startkey = 0;
            double endkey = 0;

            this.KeyValues.Clear();
            for (int key = 0; key < keysNumber; key++)
            {
                startkey = key * keyWidth;
                endkey = (key + 1) * keyWidth;
                // Every slice that overlaps the key, also one that aligns with it or spans it.
                List<Slice> sList = SliceList.FindAll(el => el.startPoint < endkey && el.endPoint > startkey);
                double sum = sList.Sum(s => s.coverage == null || s.coverage.Count == 0 ? 0 : s.coverage.Average());
                int SliceMax = sList.Max(el => el.coverage == null ? 0 : el.coverage.Count);
                this.KeyValues.Add(sum / sList.Count);
            }
        }
    }
}
