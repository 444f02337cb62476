/*
 * Tests CoverageCalculator and ColorValues on their own, without converting a job. Coverage tests
 * build slices directly, with a fixed coverage per column, and round the key values to two places
 * before comparing. ConfigFile.PrepressLayout is static and selects between sheet and plate
 * handling, so each coverage test sets it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaTro.Classes;
using SelvaTro.Models;
using Xunit;
using static SelvaTro.Classes.ColorValues;

namespace SelvaTro.Tests
{
    /// <summary>
    /// The rules the conversion rests on: key coverage from slices, and separation colours.
    /// Keys are 10 mm wide at 25.4 dpi, so one millimetre is one pixel.
    /// </summary>
    public class RulesTests : TestEnvironment
    {
        /// <summary>
        /// Makes one slice per image column, with the same coverage on all rows, so one column is
        /// one millimetre of image.
        /// </summary>
        static List<Slice> Slices(int rows, params double[] coverage)
        {
            return coverage.Select(c => new Slice { coverage = Enumerable.Repeat(c, rows).ToList() }).ToList();
        }

        static List<double> Keys(List<Slice> slices, double width, double height, double printHeight, double printStart)
        {
            // Rounding to two places lets the expected values be written as literals such as
            // 40.91.
            return new CoverageCalculator(slices, 1, 1, 4, 10, width, height, printHeight, printStart, 25.4).KeyValues.Select(v => Math.Round(v, 2)).ToList();
        }

        static double[] Repeat(params double[] groups)
        {
            // Spreads the groups evenly over 60 columns. With six groups each group fills 10
            // columns, giving 100 at both edges and one group per key between them.
            int each = 60 / groups.Length;
            return groups.SelectMany(g => Enumerable.Repeat(g, each)).ToArray();
        }

        [Fact]
        public void SheetLayout_CropsSlicesOutsideTheKeysEvenly()
        {
            ConfigFile.PrepressLayout = "sheet";

            // A 60 mm image on 40 mm of keys: the 10 outer columns on each side are cropped, so
            // each key reads only its own group.
            Assert.Equal(new List<double> { 10, 20, 30, 40 }, Keys(Slices(100, Repeat(100, 10, 20, 30, 40, 100)), 60, 100, 100, 0));
        }

        [Fact]
        public void PlateLayout_ScalesTheImageWidthToTheKeys()
        {
            ConfigFile.PrepressLayout = "plate";
            // 80 columns, 20 per value. Plate layout scales the 80 mm width onto 40 mm of keys,
            // two columns per millimetre, so each key still reads one value.
            double[] coverage = new[] { 5.0, 15, 25, 35 }.SelectMany(c => Enumerable.Repeat(c, 20)).ToArray();

            Assert.Equal(new List<double> { 5, 15, 25, 35 }, Keys(Slices(100, coverage), 80, 100, 50, 0));
        }

        [Fact]
        public void PrintStartAndHeight_BlankRowsOutsideThePrintedArea()
        {
            ConfigFile.PrepressLayout = "sheet";
            // Each key reads 50 percent times the share of inked rows: 50 × 80/100 = 40, and 50 ×
            // 90/110 = 40.909, which rounds to 40.91.
            double[] half = Enumerable.Repeat(50.0, 40).ToArray();

            // 10 rows above and 10 below the printed 80 are blanked: 80 of 100 rows keep ink.
            Assert.Equal(Enumerable.Repeat(40.0, 4), Keys(Slices(100, half), 40, 100, 80, 10));
            // A print height above the image adds blank rows on top instead: 90 of 110 rows keep ink.
            Assert.Equal(Enumerable.Repeat(40.91, 4), Keys(Slices(100, half), 40, 100, 100, 10));
        }

        static double[] Numbers(string[] values)
        {
            // The CMYK strings go through DecimalChange before double.Parse turns them into
            // numbers that can be compared.
            return Array.ConvertAll(values.DecimalChange(), double.Parse);
        }

        [Fact]
        public void Colours_ProcessFixed_SpotsFromNearestTarget_DieCuttingFromItsRgb()
        {
            // Pantone 185 C is written with spaces and mixed case, yet it still takes the rgb of
            // target PANTONE185C.
            stTargets targets = new stTargets
            {
                rows = new List<stTarget>
                {
                    new stTarget { key = "PANTONE185C", value = new double[] { 228, 0, 43 } },
                    new stTarget { key = "REFLEXBLUE", value = new double[] { 16, 6, 159 } }
                }
            };
            var diecutting = new List<stDiecuttingColor> { new stDiecuttingColor { value = "Stanze", rgb = "rgb(255,0,0)" } };
            var none = new List<stTransparentColor>();

            ColorValues cyan = new ColorValues("Cyan", targets, none, diecutting);
            // Process Cyan gets fixed values whatever the targets are: rgb 0, 152, 219 and CMYK 1,
            // 0, 0, 0.
            Assert.Equal(new[] { "0", "152", "219" }, cyan.RGBColor);
            Assert.Equal(new double[] { 1, 0, 0, 0 }, Numbers(cyan.CMYKColor));

            ColorValues spot = new ColorValues("Pantone 185 C", targets, none, diecutting);
            Assert.Equal(new[] { "228", "0", "43" }, spot.RGBColor);
            // These values match the rgb 228, 0, 43: K = 1 − 228/255 ≈ 0.11, M = 1, and Y = (1 −
            // 43/255 − K)/(1 − K) ≈ 0.81.
            Assert.Equal(new[] { 0, 1, 0.81, 0.11 }, Numbers(spot.CMYKColor));

            ColorValues unknown = new ColorValues("Gold", targets, none, diecutting);
            // A name with no target and no die-cutting entry falls back to the fixed rgb 254, 216,
            // 177.
            Assert.Equal(new[] { "254", "216", "177" }, unknown.RGBColor);

            ColorValues stanze = new ColorValues("Stanze", targets, none, diecutting);
            // Stanze takes its rgb from its die-cutting entry, and CMYK 0, 1, 1, 0 is the same
            // pure red.
            Assert.Equal(new[] { "255", "0", "0" }, stanze.RGBColor);
            Assert.Equal(new double[] { 0, 1, 1, 0 }, Numbers(stanze.CMYKColor));
        }
    }
}
