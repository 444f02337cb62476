/*
 * Resolves a colour name into CMYK and RGB component strings. The names cyan, magenta, yellow and
 * black, in any case, map to fixed values. Any other name starts from a fixed fallback and is then
 * normalized: spaces are removed, it is upper-cased and cut after its last digit. The normalized
 * name is matched first against the die-cutting list, whose entries carry an RGB text in
 * parentheses. Failing that, it takes the RGB of the most similar target key by Levenshtein
 * similarity, but only when that similarity is above 0.5. An exception while matching leaves the
 * fallback values in place.
 */
using ColorMine.ColorSpaces;
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaTro.Classes;

namespace SelvaTro.Classes
{
    class ColorValues
    {
        /// <summary>
        /// Four strings in the order C, M, Y, K, each a fraction from 0 to 1.
        /// </summary>
        public string[] CMYKColor { get; private set; }

        /// <summary>
        /// Three strings in the order R, G, B, each from 0 to 255.
        /// </summary>
        public string[] RGBColor { get; private set; }

        public struct stTargets
        {
            public int total_rows;
            public int offset;
            public List<stTarget> rows;
        }

        /// <summary>
        /// One lookup row: key is compared with the normalized colour name, and value is used as R,
        /// G, B only when it has exactly three entries.
        /// </summary>
        public struct stTarget
        {
            public string id;
            public string key;
            public double[] value;
        }
        public struct stTransparentColor
        {
            public int type;
            public string value;
            public string text;
        }
        public struct stDiecuttingColor
        {
            public string value;
            public string rgb;
        }
        public ColorValues(string currColor, stTargets targets, List<stTransparentColor> transparent, List<stDiecuttingColor> diecutting)
        {
            // Upper-casing here lets "cyan" and "Cyan" reach the same case; a null name throws at
            // this point, outside the try below.
            currColor = currColor.ToUpper();
            if (currColor.Equals("CYAN") || currColor.Equals("MAGENTA") || currColor.Equals("YELLOW") || currColor.Equals("BLACK"))
            {
                switch (currColor)
                {
                    case "CYAN":
                        this.CMYKColor = new string[] { "1", "0", "0", "0" };
                        this.RGBColor = new string[] { "0", "152", "219" };
                        break;
                    case "MAGENTA":
                        this.CMYKColor = new string[] { "0", "1", "0", "0" };
                        this.RGBColor = new string[] { "213", "20", "121" };
                        break;
                    case "YELLOW":
                        this.CMYKColor = new string[] { "0", "0", "1", "0" };
                        this.RGBColor = new string[] { "253", "216", "40" };
                        break;
                    case "BLACK":
                        this.CMYKColor = new string[] { "0", "0", "0", "1" };
                        this.RGBColor = new string[] { "40", "40", "40" };
                        break;
                    default:
                        break;
                }

            }
            else
            {
                // The fallback is set before matching, so a weak match, no match or an exception
                // inside the try still leaves usable values.
                this.CMYKColor = new string[] { "0.00", "0.15", "0.30", "0.00" };
                this.RGBColor = new string[] { "254", "216", "177" };

                // These start as the same arrays as the properties and are passed by ref;
                // IsDieCuttingColor replaces them only when it finds a usable entry.
                string[] _rgbNotFound = RGBColor;
                string[] _cmykNotFound = CMYKColor;

                try
                {
                    string _color = currColor.Replace(" ", "").ToUpper();
                    _color = RemoveEndStringTillNumber(_color);

                    // Picks the row with the highest similarity. A null or empty row list yields a
                    // default row with a null key and null value, which gives similarity 0 and
                    // fails the check below.
                    stTarget _closestColor = (targets.rows ?? new List<stTarget>()).OrderByDescending(x => CalculateSimilarity(x.key, _color)).FirstOrDefault();

                    // The die-cutting list is checked before the targets and wins when it matches;
                    // a null list throws here and the fallback is kept.
                    if (IsDieCuttingColor(_color, diecutting, ref _cmykNotFound, ref _rgbNotFound))
                    {
                        this.RGBColor = _rgbNotFound;
                        this.CMYKColor = _cmykNotFound;
                    }
                    else
                    {
                        double _similarity = CalculateSimilarity(_closestColor.key, _color);
                        // Example: key "PANTONE185C" against "PANTONE186C" has distance 1 over
                        // length 11, so similarity is 1 - 1/11 ≈ 0.91 and the row is accepted.
                        if (_closestColor.value?.Length == 3 && _similarity > 0.5)
                        {
                            this.RGBColor[0] = _closestColor.value[0].ToString();
                            this.RGBColor[1] = _closestColor.value[1].ToString();
                            this.RGBColor[2] = _closestColor.value[2].ToString();
                            LogFiles.SaveLogFile(_color + " RGB: " + RGBColor[0] + " " + RGBColor[1] + " " + RGBColor[2] + _similarity.ToString(), 3);
                            // CMYK is derived from the same three RGB values, so both properties
                            // describe one colour.
                            this.CMYKColor = ConvertSimpleRGB2CMYK(_closestColor.value);
                        }
                    }

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Each entry's value is normalized the same way as the input before comparison. Its rgb
        /// text needs "(" after at least one leading character and at least two characters before
        /// ")". For example, "rgb(10,20,30)" gives three parts. Only then are both outputs
        /// overwritten and true returned. The RGB output keeps the split text as given.
        /// </summary>
        private bool IsDieCuttingColor(string value, List<stDiecuttingColor> dieCuttingColors, ref string[] _cmyk, ref string[] _rgb)
        {
            bool _found = false;
            int indexValue = dieCuttingColors.FindIndex(item => RemoveEndStringTillNumber(item.value.Replace(" ", "").ToUpper()) == value.ToUpper());
            if (indexValue >= 0)
            {
                string _rgbStr = dieCuttingColors[indexValue].rgb;
                int indexStart = _rgbStr.IndexOf('(');
                int indexEnd = _rgbStr.IndexOf(')');
                if (indexStart > 0 && indexStart + 2 < indexEnd)
                {
                    string[] _rgbArr = _rgbStr.Substring(indexStart + 1, indexEnd - indexStart - 1).Split(new string[] { ",", },
                        StringSplitOptions.RemoveEmptyEntries);
                    if (_rgbArr.Length == 3)
                    {
                        List<int> temp = new List<int>();
                        for (int i = 0; i < _rgbArr.Length; i++)
                        {
                            temp.Add(_rgbArr[i].ToInt());
                        }
                        string[] cmykTmp = ConvertRGBArrayToCMYK(temp.ToArray());
                        List<string> rgbTmp = new List<string>();
                        rgbTmp.AddRange(_rgbArr);

                        _rgb = rgbTmp.ToArray();
                        _cmyk = cmykTmp;
                        _found = true;
                    }
                }
            }
            return _found;
        }

        /// <summary>
        /// Keeps the text up to one character past the last digit that is not the final character.
        /// "PANTONE185CVC" becomes "PANTONE185C". A string without digits is returned unchanged.
        /// </summary>
        private string RemoveEndStringTillNumber(string value)
        {
            string ret = value;

            for (int i = value.Length - 1; i >= 0; i--)
            {
                if (Char.IsDigit(value[i]))
                {
                    if (i < value.Length - 1)
                    {
                        return value.Substring(0, i + 2);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// CalculateSimilarity handles null, empty and equal strings before calling this, so for it
        /// only the table path below produces the result.
        /// </summary>
        private int ComputeLevenshteinDistance(string source, string target)
        {
            if (source == null || target == null) return 0;
            if (source.Length == 0 || target.Length == 0) return 0;
            if (source == target) return source.Length;

            int sourceWordCount = source.Length;
            int targetWordCount = target.Length;

            // Step 1
            if (sourceWordCount == 0)
                return targetWordCount;

            if (targetWordCount == 0)
                return sourceWordCount;

            // Cell [i, j] holds the edit count between the first i characters of source and the
            // first j of target. Row 0 and column 0 hold the cost of inserting or deleting
            // everything.
            int[,] distance = new int[sourceWordCount + 1, targetWordCount + 1];

            // Step 2
            for (int i = 0; i <= sourceWordCount; distance[i, 0] = i++) ;
            for (int j = 0; j <= targetWordCount; distance[0, j] = j++) ;

            // Each cell takes the cheapest of a deletion, an insertion, or a substitution that is
            // free when the characters match. For example, "CYAN" and "CYAM" end at 1.
            for (int i = 1; i <= sourceWordCount; i++)
            {
                for (int j = 1; j <= targetWordCount; j++)
                {
                    // Step 3
                    int cost = (target[j - 1] == source[i - 1]) ? 0 : 1;

                    // Step 4
                    distance[i, j] = Math.Min(Math.Min(distance[i - 1, j] + 1, distance[i, j - 1] + 1), distance[i - 1, j - 1] + cost);
                }
            }

            return distance[sourceWordCount, targetWordCount];
        }

        /// <summary>
        /// Returns 1 minus the distance divided by the longer length, so the result ranges from 0
        /// to 1. Null or empty input gives 0, and identical strings give 1.
        /// </summary>
        private double CalculateSimilarity(string source, string target)
        {
            if (source == null || target == null) return 0.0;
            if (source.Length == 0 || target.Length == 0) return 0.0;
            if (source == target) return 1.0;

            int stepsToSame = ComputeLevenshteinDistance(source, target);
            return (1.0 - ((double)stepsToSame / (double)Math.Max(source.Length, target.Length)));
        }

        /// <summary>
        /// K is 1 minus the largest channel over 255, and C, M and Y are rescaled by 1 - K. For
        /// example, RGB 0,152,219 gives K ≈ 0.14, C = 1.00, M ≈ 0.31 and Y = 0. Pure black gives K
        /// = 1, and C, M and Y are set to 0 instead of dividing by zero.
        /// </summary>
        private string[] ConvertSimpleRGB2CMYK(double[] _rgb)
        {
            byte R = (byte)_rgb[0];
            byte G = (byte)_rgb[1];
            byte B = (byte)_rgb[2];
            double K = Math.Min(1d - R / 255d, Math.Min(1d - G / 255d, 1d - B / 255d));
            double C = K < 1d ? (1d - R / 255d - K) / (1d - K) : 0d;
            double M = K < 1d ? (1d - G / 255d - K) / (1d - K) : 0d;
            double Y = K < 1d ? (1d - B / 255d - K) / (1d - K) : 0d;

            return new string[] { C.ToString("0.00"), M.ToString("0.00"), Y.ToString("0.00"), K.ToString("0.00") };
        }

        /// <summary>
        /// Conversion is done by the ColorMine library. Values are rounded to two decimals but not
        /// padded, so 0.5 prints as "0.5", unlike the fixed "0.00" format above.
        /// </summary>
        private string[] ConvertRGBArrayToCMYK(int[] RGBColor)
        {
            Cmyk cmyk = new Rgb
            {
                R = RGBColor[0],
                G = RGBColor[1],
                B = RGBColor[2]
            }.To<Cmyk>();

            //convert the value to string array
            string C = Math.Round(cmyk.C, 2).ToString();
            string M = Math.Round(cmyk.M, 2).ToString();
            string Y = Math.Round(cmyk.Y, 2).ToString();
            string K = Math.Round(cmyk.K, 2).ToString();

            return new string[] { C, M, Y, K };
        }

        private struct stValue
        {
            public string _id;
            public string color;
            public string color_id;
            public string color_type;
            public string hex;
            public int[] rgb;
        }
    }
}
