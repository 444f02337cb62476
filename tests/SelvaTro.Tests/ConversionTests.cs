/*
 * Tests the job conversion from start to finish. Each test stores sliced-job documents with
 * SlicedJob.Put and sets ConfigFile flags, then runs one conversion pass through Convert or a
 * single ConvertJob. It then reads back the stored prepress documents, their attachments, the Log_
 * status documents and any files written under Folder. The database and the static ConfigFile
 * settings are shared, so every test seeds its data first, converts, and only then asserts.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ImageMagick;
using Newtonsoft.Json.Linq;
using SelvaTro.Classes;
using SelvaTro.DataBase;
using SelvaTro.Models;
using Xunit;

namespace SelvaTro.Tests
{
    public class ConversionTests : TestEnvironment
    {
        /// <summary>
        /// Database that holds the incoming jobs and their Log_ documents; the tests check that
        /// converted jobs are deleted from it.
        /// </summary>
        const string Sliced = CouchDB.SlicedJobsName;

        /// <summary>
        /// xUnit builds a new instance for each test method, so this call runs before every test
        /// and each test starts from these job settings.
        /// </summary>
        public ConversionTests()
        {
            SlicedJob.UseJobSettings();
        }

        /// <summary>
        /// Recovers the zone text by XOR-ing each element of zonesettingsx with the ASCII key
        /// bytes, cycling through the key by index modulo its length. The tests compare the result
        /// to comma-separated values with three decimals.
        /// </summary>
        static string Zones(JToken unit)
        {
            byte[] key = System.Text.Encoding.ASCII.GetBytes("ZONE_KEY_PLACEHOLDER");
            return new string(unit["zonesettingsx"].Select((b, i) => (char)((byte)b ^ key[i % key.Length])).ToArray());
        }

        /// <summary>
        /// The callback ignores its arguments; the tests read results as soon as the constructor
        /// returns.
        /// </summary>
        static void Convert()
        {
            new ConvertJobs((t, m) => { });
        }

        [Fact]
        public void Mode2_StoresSheetWithUnitsAndImages_MarksLogAndDeletesJob()
        {
            // The spot colour's calibration curve supplies the rgb value that is later checked as
            // 228, 0, 43.
            Request("PUT", "/inkzone-calibration-curves/p185", "{\"name\":\"PANTONE 185 C\",\"rgb\":[228,0,43]}");
            new SlicedJob("J2").AddSeparation("front", "Cyan", 0, 20, 50, 100).AddSeparation("front", "PANTONE 185 C", 10, 0, 0, 0).Put();

            Convert();

            // The sheet id joins the job name, side and sheet number with ✔️ separators.
            JObject sheet = Get("inkzone-prepress-2", "J2✔️s:F✔️n:1");
            JToken[] units = sheet["units"].ToArray();
            Assert.Equal(new[] { "Cyan", "PANTONE 185 C" }, units.Select(u => (string)u["name"]));
            Assert.Equal("0.000,20.000,50.000,100.000", Zones(units[0]));
            Assert.Equal("10.000,0.000,0.000,0.000", Zones(units[1]));
            Assert.Equal(new[] { 0.0, 152, 219 }, units[0]["rgb"].Select(v => (double)v));
            Assert.Equal(new[] { 1.0, 0, 0, 0 }, units[0]["cmyk"].Select(v => (double)v));
            Assert.Equal(new[] { 228.0, 0, 43 }, units[1]["rgb"].Select(v => (double)v));
            // Attachment names are lower-case: one composite preview plus one per separation, with
            // spaces removed from the spot colour's name.
            Assert.Equal(new[] { "j2_front.png", "j2_front_cyan.png", "j2_front_pantone185c.png" }, ((JObject)sheet["_attachments"]).Properties().Select(p => p.Name).OrderBy(n => n));
            Assert.Equal("EndClient", (string)Get(Sliced, "Log_J2")["status"]);
            Assert.Contains("not_found", Request("GET", "/" + Sliced + "/J2"));
            // The converted job is expected as the last entry of the display list.
            Item4Display item = Items4Display.Items.Last();
            Assert.Equal("J2", item.name);
            Assert.Equal(65, item.image.Height);
        }

        [Fact]
        public void Mode1_StoresJobThroughLoadOrUpdateHandlerWithImages()
        {
            // With UsePrepress set to 1 the job is stored in inkzone-prepress under its own name,
            // with separations listed under the side key.
            ConfigFile.UsePrepress = 1;
            new SlicedJob("J1").AddSeparation("front", "Magenta", 40, 40, 0, 0).Put();

            Convert();

            JObject job = Get("inkzone-prepress", "J1");
            Assert.Equal("40.000,40.000,0.000,0.000", Zones(job["front"][0]));
            Assert.Equal(new[] { "j1_front.png", "j1_front_magenta.png" }, ((JObject)job["_attachments"]).Properties().Select(p => p.Name).OrderBy(n => n));
            Assert.Equal("EndClient", (string)Get(Sliced, "Log_J1")["status"]);
        }

        [Fact]
        public void XmlOutput_WritesProfileAndPreviewToFolderAndCopyToLogs()
        {
            string output = Path.Combine(Folder, "xml");
            Directory.CreateDirectory(output);
            ConfigFile.IsSaveXML = true;
            ConfigFile.SaveXMLPath = output;
            new SlicedJob("J3").AddSeparation("front", "Cyan", 0, 20, 50, 100).Put();

            Convert();

            string xml = File.ReadAllText(Path.Combine(output, "J3_Front_1.xml"));
            Assert.Contains("Separation=\"Cyan\" ZoneSettingsX=\"0.000 20.000 50.000 100.000\"", xml);
            Assert.Contains("URL=\"http://www.cip4.org/J3_front_1.png\"", xml);
            Assert.True(File.Exists(Path.Combine(output, "J3_front_1.png")));
            // A second copy of the XML goes to Folder with a prefix in front of _J3_1.xml, so
            // exactly one match is expected.
            Assert.Single(Directory.GetFiles(Folder, "*_J3_1.xml"));
            Assert.Equal("EndClient", (string)Get(Sliced, "Log_J3")["status"]);
            Assert.Contains("not_found", Request("GET", "/" + Sliced + "/J3"));
        }

        [Fact]
        public void XmlOutput_JobWithoutResolution_WritesAnEmptyResolution()
        {
            ConfigFile.IsSaveXML = true;
            ConfigFile.SaveXMLPath = Folder;
            SlicedJob job = new SlicedJob("J4").AddSeparation("front", "Cyan", 10, 10, 10, 10);
            // Without a resolution field the Preview element is still written, with an empty
            // Resolution attribute.
            job.Document.Remove("resolution");
            job.Put();

            Convert();

            Assert.Contains("<Preview Resolution=\"\"/>", File.ReadAllText(Path.Combine(Folder, "J4_Front_1.xml")));
        }

        [Fact]
        public void XmlOutput_JobNameWithUnderscore_WritesItsPreview()
        {
            ConfigFile.IsSaveXML = true;
            ConfigFile.SaveXMLPath = Folder;
            // The underscore in the job name must survive into the preview file name.
            new SlicedJob("Flyer_A4").AddSeparation("front", "Cyan", 10, 10, 10, 10).Put();

            Convert();

            Assert.True(File.Exists(Path.Combine(Folder, "Flyer_A4_front_1.png")));
            Assert.Equal("EndClient", (string)Get(Sliced, "Log_Flyer_A4")["status"]);
        }

        [Fact]
        public void XmlOutput_OnAGermanSystem_WritesNumbersWithDecimalPoints()
        {
            ConfigFile.IsSaveXML = true;
            ConfigFile.SaveXMLPath = Folder;
            new SlicedJob("J8").AddSeparation("front", "Cyan", 0, 20, 50, 100).Put();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German formatting uses a decimal comma, so these assertions require
            // culture-independent output; the finally block restores the culture so later tests
            // are unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { Convert(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }

            string xml = File.ReadAllText(Path.Combine(Folder, "J8_Front_1.xml"));
            Assert.Contains("ZoneSettingsX=\"0.000 20.000 50.000 100.000\"", xml);
            // Cyan's rgb 0, 152, 219 divided by 255 gives 0, 0.596 and 0.859, which are written as
            // 0, 0.6 and 0.86.
            Assert.Contains("sRGB=\"0 0.6 0.86\"", xml);
        }

        [Fact]
        public void PlateLayout_ImageScaledToTheKeysInPixels_InkStaysInItsZone()
        {
            new SlicedJob("J6", "PPF", 5).AddSeparation("front", "Cyan", 100, 0, 0, 0).Put();

            Convert();

            // 127 dpi: a key is 50 pixels; the 200x500 image sits bottom-centre on the 745x605 plate, 5 pixels up.
            using (MagickImage image = new MagickImage(GetAttachment("inkzone-prepress-2", "J6✔️s:F✔️n:1", "j6_front_cyan.png")))
            {
                // Plate width 745 minus image width 200, halved, gives 272 as the left edge. Row
                // 550 lies within the image, which spans rows 100 to 600. At x = 272 + 25, the
                // middle of key one, 100% cyan gives red 0; at x = 272 + 75, in key two with no
                // ink, red is 255.
                Assert.Equal(0, image.GetPixels().GetPixel(272 + 25, 550).ToColor().R);
                Assert.Equal(255, image.GetPixels().GetPixel(272 + 75, 550).ToColor().R);
            }
        }

        [Fact]
        public void SheetTallerThanThePrintHeight_ImageAndCoverageCutToIt()
        {
            ConfigFile.PrepressLayout = "sheet";
            ConfigFile.PrintHeight = 60;
            new SlicedJob("J7", "PPF", 5).AddSeparation("front", "Cyan", 100, 0, 0, 0).Put();

            Convert();

            // 60 of the 100 mm (300 of 500 rows at 127 dpi) are printed.
            Assert.Equal("60.000,0.000,0.000,0.000", Zones(Get("inkzone-prepress-2", "J7✔️s:F✔️n:1")["units"][0]));
            using (MagickImage image = new MagickImage(GetAttachment("inkzone-prepress-2", "J7✔️s:F✔️n:1", "j7_front_cyan.png")))
                Assert.Equal(300u, image.Height);
        }

        [Fact]
        public void JobsThatCannotConvert_EndWithTheirError_OrWaitForTheirLog()
        {
            // A job with no separations ends with EndError and is still deleted.
            new SlicedJob("NoSeparations").Put();
            SlicedJob pdf = new SlicedJob("Pdf", "PDF").AddSeparation("front", "Cyan", 10, 10, 10, 10);
            // Turning coverage off for a PDF job leaves nothing to produce, so it fails with the
            // coverage-or-preview error.
            pdf.Document["Config"]["calculate_coverage"] = false;
            pdf.Put();
            new SlicedJob("Waiting").AddSeparation("front", "Cyan", 10, 10, 10, 10).Put();
            // CouchDB requires the current _rev to update a document. Setting the log to
            // StartServer makes the pass leave both the job and its log untouched.
            Request("PUT", "/" + Sliced + "/Log_Waiting?rev=" + (string)Get(Sliced, "Log_Waiting")["_rev"], "{\"status\":\"StartServer\"}");

            Convert();

            JObject log = Get(Sliced, "Log_NoSeparations");
            Assert.Equal("EndError", (string)log["status"]);
            Assert.Equal("Invalid DB info for NoSeparations", (string)log["errors"]);
            Assert.Contains("not_found", Request("GET", "/" + Sliced + "/NoSeparations"));
            Assert.Equal("Not set coverage or preview!", (string)Get(Sliced, "Log_Pdf")["errors"]);
            Assert.Equal("StartServer", (string)Get(Sliced, "Log_Waiting")["status"]);
            Assert.Equal("Waiting", (string)Get(Sliced, "Waiting")["_id"]);
        }

        [Fact]
        public void Extents_FallBackFromPostScriptToPaperAndBack_InMillimetres()
        {
            SlicedJob paperOnly = new SlicedJob("PaperOnly").AddSeparation("front", "Cyan", 10, 10, 10, 10);
            paperOnly.Document["PaperExtentWidth"] = 595;
            paperOnly.Document["PaperExtentHeight"] = 842;
            paperOnly.Put();
            SlicedJob psOnly = new SlicedJob("PsOnly").AddSeparation("front", "Cyan", 10, 10, 10, 10);
            psOnly.Document["PSExtentWidth"] = 72;
            psOnly.Document["PSExtentHeight"] = 144;
            psOnly.Put();

            DBStruct paper = new ConvertJob("PaperOnly", 4, 10, 0, 0, 100, "plate").JobConverted;
            DBStruct ps = new ConvertJob("PsOnly", 4, 10, 0, 0, 100, "plate").JobConverted;

            // Points to millimetres: 595 / 72 × 25.4 = 209.9 and 842 / 72 × 25.4 = 297.04. Without
            // a PostScript extent it takes the paper extent, and the reverse case gives 72 → 25.4
            // and 144 → 50.8.
            Assert.Equal(new[] { 209.9, 297.04 }, paper.psextent);
            Assert.Equal(paper.psextent, paper.paperextent);
            Assert.Equal(new[] { 25.4, 50.8 }, ps.paperextent);
        }

        [Fact]
        public void NameFormat_AddsSideAndSheetToTheDocumentId()
        {
            new SlicedJob("J5").AddSeparation("front", "Cyan", 10, 10, 10, 10).Put();
            // Format 3 appends side then sheet to the id; format 4, below, appends sheet then
            // side.
            ConfigFile.NameFormat4DB = 3;

            Assert.Equal("J5Front1", new ConvertJob("J5", 4, 10, 0, 0, 100, "plate").JobConverted._id);
            ConfigFile.NameFormat4DB = 4;
            Assert.Equal("J51Front", new ConvertJob("J5", 4, 10, 0, 0, 100, "plate").JobConverted._id);
        }
    }
}
