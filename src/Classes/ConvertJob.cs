/*
 * Turns a sliced job stored on the server into a client job record. The constructor loads the job
 * and its side data, builds a DBStruct whose units carry colors and per-key coverage values, then
 * crops, pads and marks the attached separation images, and places them on a plate outside sheet
 * layout. These steps run in a fixed order: image cropping reads the width computed during
 * coverage, and the size refill reads plate sizes set while scaling the images. Afterwards a
 * caller can upload the record and PNGs to one of two client databases through InsertJobInCouch,
 * or write a PNG preview plus a JMF ink-zone XML through Save_XML_PNG, and then report the outcome
 * through Error and ChangeJobLogStatusFromServer. The images in ListImages are shared by these
 * steps and are shrunk in place for the display thumbnail, so calls that write them should come
 * first.
 */
using ColorMine.ColorSpaces;
using ImageMagick;
using ImageMagick.Factories;
using SelvaTro.DataBase;
using SelvaTro.Models;
using SelvaTro.Models.FromServer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using static SelvaTro.Classes.ColorValues;

namespace SelvaTro.Classes
{
    /// <summary>
    /// Class to convert PPF file forlmat to internal file format
    /// </summary>
    internal class ConvertJob
    {
        #region P R O P E R T I E S
        /// <summary>
        /// Job data from the server. GetDBStruct replaces it with the stored job, and the plate
        /// size fields filled while scaling images are read back by RefilSeparationSize.
        /// </summary>
        private PPF myPPF;
        /// <summary>
        /// Image width from the coverage calculator of the last separation processed in GetUnits,
        /// the back side after the front. CropByWidth fits every image to it, so Convert2JobStruct
        /// must run before TransformSeparationImages.
        /// </summary>
        private double CalculatedWidth;
        private double CalculatedHeight;
        #endregion

        #region  P B L I C   M E T H O D S

        /// <summary>
        /// Start slice from PPF file
        /// </summary>
        public ConvertJob(string _jobName, int _keys, double _keyWidth, double _printStartBottom, double _cutOffBottom, double _printHeight, string _prepressLayout)
        {
            // With no job name nothing is loaded and JobConverted stays null, which makes
            // InsertJobInCouch return at once.
            if (_jobName == string.Empty) return;

            JobName       = _jobName;
            Keys          = _keys;
            KeyWidth      = _keyWidth;
            PrintStart    = _printStartBottom;
            PrintHeight   = _printHeight;
            CutOffBottom  = _cutOffBottom;
            // Lower-cased so the "sheet" comparisons in GetUnits and CropByOffset match any
            // casing; the image plate steps read ConfigFile.PrepressLayout instead.
            PrepressLayout= _prepressLayout.ToLower();
            Error         = string.Empty;
            // An empty PPF until GetDBStruct replaces it with the stored job.
            myPPF         = new PPF();
            if (!GetDBStruct()) {
                Error = "Invalid DB info for " + JobName;
                return;
            }

            // A PDF job with neither coverage nor PDF preview enabled has nothing to produce here,
            // so it stops with an error.
            if (myPPF.InputType == "PDF" && !myPPF.Config.calculate_coverage && !myPPF.Config.pdf4preview) {
                Error = "Not set coverage or preview!";
                return;
            }

            // Builds JobConverted and, through GetUnits, the key coverage values and
            // CalculatedWidth that the image steps below depend on.
            if (!Convert2JobStruct()) {
                Error = "Invalid conversion!";
                return;
            }
            // Must follow the conversion: cropping uses CalculatedWidth, and scaling sets the
            // plate sizes that RefilSeparationSize reads.
            TransformSeparationImages();
            RefilSeparationSize();
        }

        /// <summary>
        /// Re-Fill the job size when you change something in images!
        /// </summary>
        private void RefilSeparationSize()
        {
            // Plate sizes are only set when ConfigFile.PrepressLayout is not "sheet" and at least
            // one PNG was scaled. In that case the key width in pixels is appended to
            // JobConverted.size; a key width of 100 px adds 100 after the sizes taken from the
            // PPF.
            if (myPPF.OriginalImageWidth4Plate > 0 && myPPF.OriginalImageHeight4Plate > 0)
                JobConverted.size.Add(myPPF.OriginalImageKeyWidth);
        }

        /// <summary>
        /// Insert JobInfo in CouchDB and Form
        /// </summary>
        public void InsertJobInCouch()
        {
            // Nothing was converted, because of an empty name or a failed load, so there is no
            // record to store or show.
            if (JobConverted == null) return;

            string ViewString = "";
            // Only prepress modes 1 and 2 upload. Any other value leaves the preview URL empty but
            // still adds the display item.
            if (ConfigFile.UsePrepress == 1) ViewString = InsertJobInCouch_prepress();
            if (ConfigFile.UsePrepress == 2) ViewString = InsertJobInCouch_prepress2();
            SelvaTro.Models.Item4Display current = new Models.Item4Display()
            {
                previewURL = ViewString,
                name = JobConverted?._id
            };
            // The composite preview is named <job>_front or <job>_back (the job name may hold
            // underscores too); separation images add their code after the side.
            ImageMagick.MagickImage image = ListImages.Find(im => Path.GetFileNameWithoutExtension(im.Name).ToUpper().EndsWith("_FRONT") || Path.GetFileNameWithoutExtension(im.Name).ToUpper().EndsWith("_BACK"))?.Image;
            // Without a front or back composite the item is shown without a picture.
            if (image != null)
            {
                // Height 65 with width 0 keeps the aspect ratio. The resize works on the image
                // held in ListImages, so later writes of that image get the small version.
                image.Resize(0, 65);
                current.image = image.ToBitmap();
            }
            // Adds the job to the display list whether or not the upload returned a URL.
            SelvaTro.Models.Items4Display.ItemAdd(current);
        }

        /// <summary>
        /// Insert Job struct in CouchDB around ValneRio plus preview images
        /// </summary>
        /// <returns>preview url</returns>
        private string InsertJobInCouch_prepress()
        {
            string JobPreviewURL = "";
            if (JobConverted != null)
            {
                // Because && binds before ||, this skips PDF input without coverage and any
                // preview-only input, and nothing is written.
                if (myPPF.Config.input_format.ToUpper() == "PDF" && !myPPF.Config.calculate_coverage || myPPF.InputType == "preview")
                    return "";

                // Stores the job record under its formatted _id before the images are attached to
                // it.
                CouchDB.UPDATE_Couch(
                    JsonConvert.SerializeObject(JobConverted, Tools.jsonSettings),
                    CouchDB.enumTypeConnection.Client,
                    CouchDB.enumTypeDB.finalJob,
                    JobConverted._id
                );
                foreach (var im in ListImages)
                {
                    // When the job has at least two resolution values and the image density
                    // differs from the first, the density is set to that value. For example,
                    // resolution [300, 300] turns a 72 dpi image into 300.
                    if (myPPF.resolution?.Count >= 2 && im.Image.Density.X.ToInt() != myPPF.resolution[0])
                        im.Image.Density = new Density(myPPF.resolution[0]);

                    // Each image goes through a temp PNG file to get its bytes; the finally
                    // removes the file even when writing or uploading throws.
                    string tempFile = Path.GetTempFileName();
                    try
                    {
                        im.Image.Write(tempFile, MagickFormat.Png);
                        byte[] defaultView_bytes = File.ReadAllBytes(tempFile);
                        var result = CouchDB.PNG_Couch(CouchDB.enumTypeConnection.Client, CouchDB.enumTypeDB.finalJob, JobConverted._id, im.Name, defaultView_bytes);
                        // The URL returned for the composite front or back image becomes the
                        // preview link; if there are several, the last in list order wins.
                        if (Path.GetFileNameWithoutExtension(im.Name).ToUpper().EndsWith("FRONT") || 
                            Path.GetFileNameWithoutExtension(im.Name).ToUpper().EndsWith("BACK")
                        )
                            JobPreviewURL = result;
                    }
                    finally
                    {
                        File.Delete(tempFile);
                    }
                }
            }
            return JobPreviewURL;
        }
        
        /// <summary>
        /// Insert Job struct in Dato base 2 around ValneRio plus preview images
        /// </summary>
        /// <returns>preview url</returns>
        private string InsertJobInCouch_prepress2()
        {
            string JobPreviewURL = "";            
            // Mode 2 only proceeds if the fixed database exists on the configured client host and
            // port.
            string testURL = string.Format("http://{0}:{1}/{2}", ConfigFile.ClientIPAddress, ConfigFile.ClientPort, "inkzone-prepress-2");
            if (JobConverted != null && CouchDB.ExistsDB(testURL) >= 0)
            {
                // Same skip rule as mode 1: PDF input without coverage, or preview input.
                if (myPPF.Config.input_format.ToUpper() == "PDF" && !myPPF.Config.calculate_coverage || myPPF.InputType == "preview")
                    return "";

                List<string> SheetIDs = new List<string>();
                List<string> toDelete = new List<string>();
                // Writes the job record. The call fills SheetIDs with the sheet records to update
                // and toDelete with job ids to remove.
                CouchDB.UPDATE_Couch(
                    JsonConvert.SerializeObject(JobConverted, Tools.jsonSettings),
                    CouchDB.enumTypeConnection.Client,
                    CouchDB.enumTypeDB.final2Job,
                    JobConverted._id,
                    ref SheetIDs,
                    ref toDelete
                );
                // For each sheet, the same job JSON is written into the sheet database, the listed
                // jobs are deleted, and every image is attached to that sheet, so images are
                // uploaded once per sheet.
                SheetIDs.ForEach(sheetID =>
                {
                    List<string> mtoDelete = new List<string>();
                    CouchDB.UPDATE_Couch(
                        JsonConvert.SerializeObject(JobConverted, Tools.jsonSettings),
                        CouchDB.enumTypeConnection.Client,
                        CouchDB.enumTypeDB.final2Sheet,
                        sheetID,
                        ref mtoDelete,
                        ref toDelete
                    );
                    // Ids gathered by the job update and the sheet updates are removed from the
                    // job database.
                    toDelete.ForEach(dd => {
                        CouchDB.DeleteJob(CouchDB.enumTypeConnection.Client, CouchDB.enumTypeDB.final2Job, dd, false);
                    });
                    foreach (var im in ListImages)
                    {
                        string tempFile = Path.GetTempFileName();
                        try
                        {
                            im.Image.Write(tempFile, MagickFormat.Png);
                            byte[] defaultView_bytes = File.ReadAllBytes(tempFile);
                            // Images are attached to the sheet document, not the job, and the
                            // preview URL ends up as the one from the last sheet.
                            var result = CouchDB.PNG_Couch(CouchDB.enumTypeConnection.Client, CouchDB.enumTypeDB.final2Sheet, sheetID, im.Name, defaultView_bytes);
                            if (Path.GetFileNameWithoutExtension(im.Name).ToUpper().EndsWith("FRONT") ||
                                Path.GetFileNameWithoutExtension(im.Name).ToUpper().EndsWith("BACK")
                            )
                                JobPreviewURL = result;
                        }
                        finally
                        {
                            File.Delete(tempFile);
                        }
                    }
                });
            }
            return JobPreviewURL;
        }

        /// <summary>
        /// Insert preview
        /// </summary>
        public bool InsertDeletePDF4Preview()
        {
            if (JobConverted != null)
            {
                // Preview work applies to PDF input with pdf4preview set, or to preview input;
                // anything else falls through to return true.
                if (myPPF.InputType == "PDF" && myPPF.Config.pdf4preview || myPPF.InputType == "preview")
                {
                    // The preview converter works from the loaded PPF.
                    ConvertPDF4Preview pdf4preview = new ConvertPDF4Preview(myPPF);
                    bool preview = false;
                    // Modes 1 and 2 pick the insert method. Other modes leave preview false and
                    // fall through to the timeout check.
                    if (ConfigFile.UsePrepress == 1) preview = pdf4preview.InsertPreview();
                    if (ConfigFile.UsePrepress == 2) preview = pdf4preview.InsertPreview2();

                    if (preview)
                    {
                        // Once the preview is stored, the sliced job is removed from the server.
                        CouchDB.DeleteJob(
                            CouchDB.enumTypeConnection.Server,
                            CouchDB.enumTypeDB.SlicedJobs,
                            myPPF.JobName,
                            false);
                        return true;
                    }
                    else
                    {
                        // A zero from TimeExpire means the wait for a matching job is over: the
                        // log is marked failed, the job is removed from the server and true is
                        // returned.
                        if (pdf4preview.TimeExpire() == 0)
                        {
                            pdf4preview.ChangeJobLogStatusFromServer("EndError", "Expire time for waiting a matching job!");
                            // The caller marks the log again from Error: keep it EndError.
                            Error = "Expire time for waiting a matching job!";
                            CouchDB.DeleteJob(
                                CouchDB.enumTypeConnection.Server,
                                CouchDB.enumTypeDB.SlicedJobs,
                                myPPF.JobName,
                                false);

                            return true;
                        }

                        // Still within the wait: the result is calculate_coverage, and the miss is
                        // logged only when that flag is set.
                        if (myPPF.Config.calculate_coverage)
                            LogFiles.SaveLogFile("preview not inserted", 2);

                        return myPPF.Config.calculate_coverage;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Change job status from server
        /// </summary>
        public void ChangeJobLogStatusFromServer()
        {
            // A non-empty Error marks the server log EndError with its text; otherwise the log
            // becomes EndClient.
            if (Error != "")
                CouchDB.UPDATE_Couch_ServerStatus(myPPF.LogID, CouchDB.enumTypeDB.SlicedJobs, "", "EndError", Error);
            else
                CouchDB.UPDATE_Couch_ServerStatus(myPPF.LogID, CouchDB.enumTypeDB.SlicedJobs, "", "EndClient", "");
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // After this, InsertJobInCouch returns at once because JobConverted is null, and the
            // images are released.
            JobConverted = null;
            foreach (var item in ListImages) item.Image.Dispose();
            myPPF.Dispose();
        }
        #endregion

        #region  P R O P E R T I E S

        // Prepress layout Sheet/Plate
        public string PrepressLayout { get; set; } = "";

        /// <summary>
        /// Name as passed in, used for every server lookup. The formatted name from
        /// ChangeJobNameFormat lives in myPPF.JobName and becomes the record _id.
        /// </summary>
        private string JobName { get; set; }

        /// <summary>
        /// Number of ink keys; with KeyWidth it sets the scaled image width and the coverage zones.
        /// </summary>
        private int Keys { get; set; }

        /// <summary>
        /// Start offset for plate layouts; sheet layouts use CutOffBottom instead, both in coverage
        /// and in CropByOffset.
        /// </summary>
        private double PrintStart { get; set; }

        private double CutOffBottom { get; set; }

        /// <summary>
        /// Passed to the coverage calculator and used by CropByOffset; CropByHeight and
        /// CreateFinalImage read ConfigFile.PrintHeight instead.
        /// </summary>
        private double PrintHeight { get; set; }

        /// <summary>
        /// Converted to pixels with MmToPixel at the job's FirstDPI for scaling and for the slice
        /// lines.
        /// </summary>
        private double KeyWidth { get; set; }

        // List of Images (converted job) for Client.
        public List<MyImage> ListImages { get; set; } = new List<MyImage>();

        // Error properties to store detail in case of error from server (for updating Job_Slice_Log object)
        public string Error { get; set; }

        // Converted job struct
        public DBStruct JobConverted { get; set; }
        #endregion

        #region  M E T H O D S

        /// <summary>
        /// Get DBStruct
        /// </summary>
        /// <returns></returns>
        private bool GetDBStruct()
        {
            bool result = false;
            try
            {
                // Looks up the stored job by the unchanged constructor name; an empty answer means
                // there is no record.
                string jStr = CouchDB.Get_Couch_content(CouchDB.enumTypeConnection.Server, CouchDB.enumTypeDB.SlicedJobs, JobName);
                if (jStr == "") return false;
                myPPF = JsonConvert.DeserializeObject<PPF>(jStr, Tools.jsonSettings);
                if (myPPF == null) return false;

                // From here on, myPPF.JobName may carry side and sheet suffixes, which end up in
                // JobConverted._id.
                ChangeJobNameFormat(ref myPPF);

                // The sides come from the sides.zip attachment, whose "sides" entry is JSON
                // holding the Front and Back data.
                var sidesZipFile = CouchDB.Get_Couch_Zip(CouchDB.enumTypeConnection.Server, CouchDB.enumTypeDB.SlicedJobs, JobName, "sides.zip");
                Sides_db sidesObj = JsonConvert.DeserializeObject<Sides_db>(MyZip.Open(new ZipArchive(new MemoryStream(sidesZipFile)), "sides"), Tools.jsonSettings);
                myPPF.Front = sidesObj.Front;
                myPPF.Back = sidesObj.Back;

                // Either side may be missing, but a job with no separations on both sides fails;
                // the catch logs it and sets Error.
                if (myPPF.Front?.separations == null)
                    if (myPPF.Back?.separations == null)
                        throw new Exception("Both separation null!");

                Error = string.Empty;
                return true;
            }
            catch (Exception err)
            {
                LogFiles.SaveLogFile("failed get job struct: " + err.Message, (int)LogfileType.Error);
                // Any failure, including a missing zip or bad JSON, returns false with this
                // message.
                Error = "Invalid DB result for " + JobName;
            }
            return result;
        }

        /// <summary>
        /// Appends suffixes to the job name according to NameFormat4DB: 1 adds the side, 2 the
        /// sheet number, 3 side then sheet, 4 sheet then side, and other values change nothing. For
        /// example, "J100" with side "Front", sheet "2" and format 3 gives "J100Front2". Errors are
        /// swallowed and a null PPF is ignored.
        /// </summary>
        internal static void ChangeJobNameFormat(ref PPF myPPF)
        {
            if (myPPF == null) return;
            try
            {
                switch (ConfigFile.NameFormat4DB)
                {
                    case 1:
                        myPPF.JobName += myPPF.Side;
                        break;
                    case 2:
                        myPPF.JobName += myPPF.SheetNumber;
                        break;
                    case 3:
                        myPPF.JobName += (myPPF.Side + myPPF.SheetNumber);
                        break;
                    case 4:
                        myPPF.JobName += (myPPF.SheetNumber + myPPF.Side);
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Convert PPFStruct to Job struct
        /// </summary>
        private bool Convert2JobStruct()
        {
            var result = false;
            DBStruct jobConverted = new DBStruct();
            try
            {
                jobConverted._id = myPPF.JobName;
                int SheetNr = 1;
                int.TryParse(myPPF.SheetNumber, out SheetNr);
                jobConverted.sheetnumber = SheetNr;
                jobConverted.plotdlg = "";
                jobConverted.pressname = ConfigFile.PressName;
                jobConverted.pressid = myPPF.Customer;
                // Fallback chain for the extents, taken only when both width and height are zero
                // or less: the PS extent falls back to the paper extent, then to the plate image
                // size. Here the plate size is still the value loaded with the PPF, since
                // TransformSeparationImages runs later.
                if (myPPF.PSExtentWidth <= 0 && myPPF.PSExtentHeight <= 0)
                {
                    if (myPPF.PaperExtentWidth <= 0 && myPPF.PaperExtentHeight <= 0)
                    {
                        myPPF.PSExtentWidth = myPPF.OriginalImageWidth4Plate;
                        myPPF.PSExtentHeight = myPPF.OriginalImageHeight4Plate;
                    }
                    else
                    {
                        myPPF.PSExtentWidth = myPPF.PaperExtentWidth;
                        myPPF.PSExtentHeight = myPPF.PaperExtentHeight;
                    }
                }
                // A paper extent with no usable values copies the PS extent, which may have been
                // filled just above.
                if (myPPF.PaperExtentWidth <= 0 && myPPF.PaperExtentHeight <= 0)
                {
                    myPPF.PaperExtentWidth = myPPF.PSExtentWidth;
                    myPPF.PaperExtentHeight = myPPF.PSExtentHeight;
                }
                // Both extents are scaled by the same factor and rounded to two decimals. A width
                // of 595 gives 595 × 0.3527777778 = 209.9027…, stored as 209.9.
                jobConverted.psextent = new List<double>() { Math.Round(myPPF.PSExtentWidth * 0.3527777778, 2), Math.Round(myPPF.PSExtentHeight * 0.3527777778, 2) };
                jobConverted.paperextent = new List<double>() { Math.Round(myPPF.PaperExtentWidth * 0.3527777778, 2), Math.Round(myPPF.PaperExtentHeight * 0.3527777778, 2) };
                // Thickness is multiplied by 100 and the same factor before ToInt, so 0.1 becomes
                // 3.527… before conversion.
                jobConverted.papertickness = (myPPF.PaperThickness * 100 * 0.3527777778).ToInt();
                // The date uses the current culture's short date pattern, the time the short "t"
                // format, and the timestamp the sortable "s" form yyyy-MM-ddTHH:mm:ss.
                jobConverted.date = DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                jobConverted.time = DateTime.Now.ToString("t");
                jobConverted.timestamp = DateTime.Now.ToString("s");
                jobConverted.status = "scheduled";
                jobConverted.resolution = myPPF.resolution;
                jobConverted.size = myPPF.size;
                jobConverted.eversion = "1";
                jobConverted.keys = myPPF.Keys;
                // GetUnits also sets CalculatedWidth as a side effect, so the back side's last
                // separation wins when the back has any.
                jobConverted.front = GetUnits(myPPF.Front);
                jobConverted.back = GetUnits(myPPF.Back);

                // Preview names are set only for sides that have units.
                if (jobConverted.front.Count > 0) jobConverted.previewfront = "front.png";
                if (jobConverted.back.Count > 0) jobConverted.previewback = "back.png";

                JobConverted = jobConverted;
                result = true;
            }
            catch (Exception err)
            {
                LogFiles.SaveLogFile("convert job struct " + err.Message + err.StackTrace, (int)LogfileType.Error);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Get a Unit from Side of PPF struct (if there has a separations object)
        /// </summary>
        private List<Unit> GetUnits(Side side)
        {
            List<Unit> Units = new List<Unit>();
            // A missing side, or one without separations, gives an empty list, which leaves
            // previewfront or previewback unset and skips that side in the XML.
            if (side?.separations == null) return Units;

            // Spot targets are fetched from the client only when XML saving is off. With XML
            // saving, or when the fetch throws, ColorValues gets an empty stTargets.
            stTargets Targets = new stTargets();
            string jStr = "";            
            if (!ConfigFile.IsSaveXML)
            {
                try
                {
                    jStr = CouchDB.GetJson_AllSpots4RGB(CouchDB.enumTypeConnection.Client);
                    Targets = JsonConvert.DeserializeObject<stTargets>(jStr, Tools.jsonSettings);
                }
                catch (Exception err)
                {
                    LogFiles.SaveLogFile("failed get spots: " + err.Message, 3);
                }
            }

            // Transparent and die-cutting colors come from the server's ConfigColors view. A parse
            // failure is logged, and the lists keep whatever was read before it.
            jStr = CouchDB.GetJson_View(CouchDB.enumTypeConnection.Server, CouchDB.enumTypeDB.SlicedJobs, "ConfigColors", new List<string>());
            List<stTransparentColor> transparent = new List<stTransparentColor>();
            List<stDiecuttingColor> diecutting = new List<stDiecuttingColor>();
            try
            {
                GetViewColors(jStr, ref transparent, ref diecutting);
            }
            catch (Exception err)
            {
                LogFiles.SaveLogFile("failed get view color: " + err.Message, 3);
            }


            // One unit per separation, in the side's order; all separations share the same targets
            // and color lists.
            foreach (var separation in side.separations)
            {
                Unit unit = new Unit();
                unit.name = separation.Name;
                // ColorValues resolves the separation name against the targets and the two color
                // lists into CMYK and RGB.
                ColorValues colorValues = new ColorValues(unit.name, Targets, transparent, diecutting);
                // DecimalChange yields strings, which are parsed into doubles for the record.
                unit.cmyk = Array.ConvertAll(colorValues?.CMYKColor?.DecimalChange(), double.Parse).ToList();
                unit.rgb = Array.ConvertAll(colorValues?.RGBColor?.DecimalChange(), double.Parse).ToList();
                unit.code = Tools.GetCode(unit.name);
                // Sheet layouts measure the start from the cut-off bottom, plate layouts from the
                // print start. CropByOffset makes the same choice, so coverage and image agree.
                double printStart = PrepressLayout == "sheet" ? CutOffBottom : PrintStart;
                // Computes one coverage value per key from the separation's slices and image
                // geometry.
                CoverageCalculator cc = new CoverageCalculator(separation.Slices, separation.SlicePixelWidth, separation.SlicePixelDivision, Keys, KeyWidth, separation.ImageWidth, separation.ImageHeight, PrintHeight, printStart, separation.DPI);

                separation.Keys = cc.KeyValues;
                CalculatedWidth = cc.imageWidth;
                CalculatedHeight = cc.imageHeight;

                // Joins the key values into one comma-separated string with three decimals and a
                // dot in any culture: [12.5, 0] gives "12.500,0.000".
                string sKeyValueStr = string.Empty;
                for (int i = 0; i < separation.Keys.Count(); i++)
                {
                    string tmp = separation.Keys[i].ToString("0.000");
                    tmp = tmp.Replace(",", ".");
                    sKeyValueStr += string.Format("{0}{1}", i == 0 ? "" : ",", tmp);
                }

                byte[] zoneKey = System.Text.Encoding.ASCII.GetBytes("ZONE_KEY_PLACEHOLDER");
                List<byte> values = new List<byte>();
                // Each character becomes one byte, since the string holds only digits, dots,
                // commas and minus signs.
                for (int i = 0; i < sKeyValueStr.Length; i++)
                    values.Add((byte)sKeyValueStr[i]);
                // zonesettingsx gets the bytes run through Tools.mycr_byte with the fixed ASCII
                // key. zonesettingsx_org keeps the raw numbers, which Save_XML_PNG writes out.
                unit.zonesettingsx = Tools.mycr_byte(values.ToArray(), zoneKey);
                unit.zonesettingsx_org = separation.Keys;
                Units.Add(unit);
            }
            return Units;
        }

        /// <summary>
        /// GetViewColors from server frontend
        /// </summary>
        /// <param name="json">string</param>
        /// <param name="transparent">List<stTransparentColor></param>
        /// <param name="diecutting">List<stDiecuttingColor></param>
        private void GetViewColors(string json, ref List<stTransparentColor> transparent, ref List<stDiecuttingColor> diecutting)
        {
            // A failure in parsing goes to the caller, which logs it; the lists keep whatever was
            // added before the error.
            try
            {
                // Reads only the first row's key object. Each transparent entry gives type, text
                // and value; each diecutting entry gives value and rgb. Missing arrays add
                // nothing, and an empty result leaves both lists unchanged.
                dynamic obj = JsonConvert.DeserializeObject(json, Tools.jsonSettings);
                if (obj?.rows?.Count > 0)
                {
                    if (obj.rows[0].key.transparent?.Count > 0)
                    {
                        int i = 0;
                        while (i < obj.rows[0].key.transparent.Count)
                        {
                            stTransparentColor item;
                            item.type = ExtendedMethods.ToInt((string)obj.rows[0].key.transparent[i].type?.ToString());
                            item.text = obj.rows[0].key.transparent[i].text?.ToString();
                            item.value = obj.rows[0].key.transparent[i].value?.ToString();
                            transparent.Add(item); 
                            i++;
                        }
                    }
                    if (obj.rows[0].key.diecutting?.Count > 0)
                    {
                        int j = 0;
                        while (j < obj.rows[0].key.diecutting.Count)
                        {
                            stDiecuttingColor color;
                            color.value = obj.rows[0].key.diecutting[j].value?.ToString();
                            color.rgb = obj.rows[0].key.diecutting[j].rgb?.ToString();
                            diecutting.Add(color);
                            j++;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// RGB color of the unit with the given side and name
        /// </summary>
        private ColorRGB GetRgbBySideName(string _side, string _name)
        {
            // Black is returned on any failure: an unknown side, no unit whose code matches, or no
            // converted job.
            ColorRGB rgb = new ColorRGB(0, 0, 0);
            try
            {
                //Remove ".png" extension from Name
                if (_name.Length > 4 && _name.EndsWith(".png")) _name = _name.Substring(0, _name.Length - 4);

                List<Unit> Units = new List<Unit>();
                // Sides are matched ignoring case. Any other side leaves an empty list, so First
                // below throws and black is returned.
                if (_side.ToUpper() == "FRONT") Units = JobConverted.front;
                if (_side.ToUpper() == "BACK") Units = JobConverted.back;

                // The name is compared with unit.code, not unit.name, ignoring case; the first
                // match's RGB doubles are cast to bytes.
                var res = Units.Where(p => p.code.ToUpper() == _name.ToUpper()).Select(p => p.rgb);
                return new ColorRGB((byte)res.First()[0], (byte)res.First()[1], (byte)res.First()[2]);
            }
            catch { }
            return rgb;
        }

        /// <summary>
        /// ResizeImage
        /// </summary>
        private void TransformSeparationImages()
        {
            try
            {
                if (myPPF._attachments == null) return;
                // Key width in pixels; images are scaled to span exactly Keys keys. For example,
                // 100 px and 32 keys give a width of 3200 px.
                int key_width = ExtendedMethods.MmToPixel(KeyWidth, myPPF.FirstDPI);
                foreach (var item in myPPF._attachments)
                {
                    // Only PNG attachments are treated as separation or preview images; other
                    // attachments are skipped.
                    if (item.Name.EndsWith(".png"))
                    {
                        Bitmap myImage = CouchDB.Get_Couch_Image(CouchDB.enumTypeConnection.Server, CouchDB.enumTypeDB.SlicedJobs, JobName, item.Name);
                        // The bitmap is copied into a MagickImage and released right away.
                        var converted = (MagickImage)new MagickFactory().Image.Create(myImage);
                        myImage.Dispose();
                        if (ConfigFile.PrepressLayout != "sheet")
                        {
                            // Height 0 keeps the aspect ratio. The plate sizes recorded here come
                            // from the last PNG scaled.
                            converted.Scale((uint)(key_width * Keys), 0);
                            myPPF.OriginalImageWidth4Plate = converted.Width;
                            myPPF.OriginalImageHeight4Plate = converted.Height;
                            myPPF.OriginalImageKeyWidth = key_width;
                        }
                        // Cropping and padding to the print area run on every image, in sheet
                        // layout too.
                        converted = ResizeImage(converted);
                        myImage = converted.ToBitmap();
                        converted.Dispose();
                        // Names are split on underscores. With at least three parts, the second is
                        // taken as the side and the third as the separation code for the slice
                        // line color, so "JOB_front_C.png" gives front and C. Shorter names get
                        // default lines.
                        string[] nameParts = ((string)item.Name).Split('_');
                        if (nameParts.Count() > 2)
                        {
                            InsertSliceLinesInPicture insertLines = new InsertSliceLinesInPicture(myImage, key_width, GetRgbBySideName(nameParts[1], nameParts[2]));
                            MyImage image = new MyImage() { Name = item.Name, Image = insertLines.ConvertedImage };
                            ListImages.Add(image);
                        }
                        else
                        {
                            InsertSliceLinesInPicture insertLines = new InsertSliceLinesInPicture(myImage, key_width);
                            MyImage image = new MyImage() { Name = item.Name, Image = insertLines.ConvertedImage };
                            ListImages.Add(image);
                        }
                        // The bitmap handed to InsertSliceLinesInPicture is released once its
                        // result is stored.
                        myImage?.Dispose();
                    }
                }

                // Outside sheet layout, every image, the composite included, is replaced by a gray
                // plate with the image near its bottom edge.
                if (ConfigFile.PrepressLayout != "sheet")
                {
                    ListImages.ForEach(litem =>
                    {
                        litem.Image = CreatePlate(ConfigFile.PrepressLayout.ToUpper() 
                            , litem.Image);
                    });
                }
            }
            catch (Exception err)
            {
                // A failure stops at the current attachment; images already added stay in
                // ListImages.
                LogFiles.SaveLogFile("transform separation " + err.Message, (int)LogfileType.Error);
            }
        }

        #region
        /// <summary>
        /// Insert top key text line
        /// </summary>
        private MagickImage InsertKeyText(MagickImage image)
        {
            if (image == null) return null;

            // Caption settings: text as wide and high as the image, placed at the top, with words
            // spaced about one key width apart.
            MagickReadSettings setting = new MagickReadSettings() { FillColor = MagickColors.DarkGray, FontPointsize = 10, BackgroundColor = MagickColors.Transparent, TextGravity = Gravity.North, TextInterwordSpacing = KeyWidth.ToInt() - 6, Width = image.Width, Height = image.Height };

            image.Alpha(AlphaOption.Opaque);
            string captionText = "label: ";
            // Keys are numbered by their last digit only, so 12 keys give "1 2 3 4 5 6 7 8 9 0 1
            // 2". The "label:" prefix makes ImageMagick render the rest as text.
            for (int k = 0; k < Keys; k++) captionText += string.Format("{0} ", (k + 1) % 10);
            using (MagickImage captionImage = new MagickImage(captionText, setting))
            {
                // Shifts the row by half the spacing and 10 pixels down so each digit sits over
                // its key.
                image.Composite(captionImage, (KeyWidth.ToInt() - 6) / 2, 10, CompositeOperator.Over);
            }
            return image;
        }

        #endregion

        private MagickImage CreatePlate(string typeSetup, MagickImage image)
        {
            try
            {
                // Plate size comes from the configuration. For any layout but SHEET it grows to
                // the image size plus 10 pixels when too small: a 1000×800 plate and a 1200×700
                // image give 1210×800.
                int Height = ExtendedMethods.ToInt(ConfigFile.PlateHeight);
                int Width = ExtendedMethods.ToInt(ConfigFile.PlateWidth);
                if (typeSetup != "SHEET")
                {
                    if (Height <= image.Height) Height = (int)image.Height + 10;
                    if (Width <= image.Width) Width = (int)image.Width + 10;
                }
                MagickImage convertedPlate = new MagickImage(MagickColors.LightGray, (uint)Width, (uint)Height);
                // South gravity with y 5 centers the image horizontally and puts it 5 pixels above
                // the bottom edge.
                convertedPlate.Composite(image, Gravity.South, 0, 5);
                // The plate replaces the image, which is freed.
                image.Dispose();
                return convertedPlate;
            }
            catch { }
            // On failure the original image is returned.
            return image;
        }

        private MagickImage ConvertGray2Color(MagickImage mi, int index)
        {
            // Only channel indexes 0 to 3 are handled; any other index returns the image as is.
            if (index < 0 || index > 3) return mi;
            using (var images = new MagickImageCollection())
            {
                // Builds four channels, with the given gray image in the chosen slot and
                // transparent blanks elsewhere; Combine then merges them into one color image.
                for (int c = 0; c < 4; c++)
                {
                    if (c == index) images.Add(mi);
                    else images.Add(new MagickImage(MagickColors.Transparent, mi.Width, mi.Height));
                }
                mi = (MagickImage)images.Combine();
            }
            return mi;
        }

        private MagickImage ChangeColorSpace(MagickImage im, System.Drawing.Color cyan)
        {
            // Works on a copy, so the input image is unchanged; the result has a single gray
            // channel.
            MagickImage image = new MagickImage(im);
            image.Grayscale();
            image.ColorSpace = ColorSpace.Gray;
            return image;
        }

        private MagickImage ResizeImage(MagickImage im)
        {
            // Order matters. The offset step blanks the start and trims the tail, the width step
            // fits the image to CalculatedWidth, and the last step pads the height to the
            // configured print height.
            CropByOffset(ref im);
            CropByWidth(ref im);
            CreateFinalImage(ref im);
            return im;
        }
        private void CropByHeight(ref MagickImage _im)
        {
            // Crops to the configured print height, keeping the top of the image. Nothing happens
            // when that height is zero or the image already fits.
            double PrintHeight = ExtendedMethods.MmToPixel(ConfigFile.PrintHeight, myPPF.FirstDPI);
            if (PrintHeight > 0 && _im.Height > PrintHeight)
            {
                _im.Crop(_im.Width, (uint)ExtendedMethods.ToInt(PrintHeight), Gravity.North);
                _im.ResetPage();
            }
        }
        private void CropByOffset(ref MagickImage _im)
        {
            // Sheet layouts start at the cut-off bottom, as in GetUnits. The local variable hides
            // the property, hence this.PrintStart.
            var PrintStart = PrepressLayout == "sheet" ? CutOffBottom : this.PrintStart;
            PrintStart = ExtendedMethods.MmToPixel(PrintStart, myPPF.FirstDPI);
            // The tail is what lies above the print height and the print start (the cut-off bottom
            // for sheet layouts, as in the coverage), all in pixels.
            var EndPrintLenght = _im.Height - ExtendedMethods.MmToPixel(PrintHeight, myPPF.FirstDPI) - PrintStart;
            // Example: an image 5000 px high with a print height of 4000 px and a start of 300 px
            // gives a tail of 700. A negative tail means no crop.
            if (EndPrintLenght < 0) EndPrintLenght = 0;
            // The start region at the bottom is painted white, and the image size is kept.
            if (PrintStart > 0 && _im.Height > PrintStart)
            {
                using (MagickImage white = new MagickImage(MagickColors.White, _im.Width, (uint)ExtendedMethods.ToInt(PrintStart)))
                    _im.Composite(white, Gravity.South);
            }
            // Crop with south gravity keeps the lower Height − tail rows (4300 in the example) and
            // drops the tail from the top.
            if (EndPrintLenght > 0 && _im.Height > EndPrintLenght)
            {
                _im.Crop(_im.Width, (uint)ExtendedMethods.ToInt(_im.Height - EndPrintLenght), Gravity.South);
                _im.ResetPage();
            }
        }

        private void CropByWidth(ref MagickImage im)
        {
            // A wider image is cropped around its center: 3250 px cut to a width of 3200 drops 25
            // px on each side.
            if (im.Width > CalculatedWidth)
            {
                im.Crop((uint)ExtendedMethods.ToInt(CalculatedWidth), im.Height, Gravity.Center);
                im.ResetPage();
            }
            // A narrower image is centered on a white canvas of the target width; the old image is
            // disposed and the ref now points to the canvas.
            if (im.Width < CalculatedWidth)
            {
                MagickImage bground = new MagickImage(MagickColors.White, (uint)ExtendedMethods.ToInt(CalculatedWidth), im.Height);
                bground.Composite(im, Gravity.Center);
                im.Dispose();
                im = bground;
            }
        }

        private void CreateFinalImage(ref MagickImage im)
        {
            // Target height is ConfigFile.PrintHeight in pixels. Shorter images are placed at the
            // bottom of a white canvas; taller ones stay as they are.
            int PrintHeight = ExtendedMethods.MmToPixel(ConfigFile.PrintHeight.ToInt(), myPPF.FirstDPI);
            if (im.Height < PrintHeight)
            {
                MagickImage bground = new MagickImage(MagickColors.White, im.Width, (uint)PrintHeight);
                bground.Composite(im, Gravity.South);
                im.Dispose();
                im = bground;
            }
        }

        /// <summary>
        /// Save images as PNG and XML
        /// </summary>
        /// <param name="_folderPath">folder PATH for saving</param>
        public void Save_XML_PNG(string _folderPath, double _keyWidth)
        {
            // Needs a converted job and a composite image. Only one side's preview is written: the
            // front when it has units, otherwise the back.
            string jobid = JobConverted._id;
            bool isFront = true;
            string images_file_name = "", resolution_str = "", size_str = "", color = "", keyWidth_str="";
            // The composite preview is the image named <job>_front or <job>_back; a null
            // here throws when it is written.
            MagickImage jobImage= ListImages.Find(im => Path.GetFileNameWithoutExtension(im.Name).ToUpper().EndsWith("_FRONT") || Path.GetFileNameWithoutExtension(im.Name).ToUpper().EndsWith("_BACK"))?.Image;
            // The file name puts side and sheet after the id, as in J100_front_1.png.
            if (JobConverted.front.Count > 0)
            {
                images_file_name = string.Format("{0}_front_{1}.png", jobid, JobConverted.sheetnumber);
                jobImage.Write(Path.Combine(_folderPath, images_file_name));
            }
            else if (JobConverted.back.Count > 0)
            {
                isFront = false;
                images_file_name = string.Format("{0}_back_{1}.png", jobid, JobConverted.sheetnumber);
                jobImage.Write(Path.Combine(_folderPath, images_file_name));
            }

            // A job without a resolution list gets an empty resolution.
            resolution_str = string.Join(" ", JobConverted.resolution ?? new List<int>());
            // Size is the composite's pixel width and height before the thumbnail resize below.
            size_str = string.Format("{0} {1}", jobImage.Width, jobImage.Height);
            keyWidth_str = _keyWidth.ToString(CultureInfo.InvariantCulture);

            XmlDocument xmlDoc = new XmlDocument();
            // xmlDoc holds only the ink-zone tree: a sheet node S1, side nodes, and one node per
            // separation. Its InnerXml is pasted into the template.
            XmlNode inkzoneprofileNode = xmlDoc.CreateElement("InkZoneProfile");
            XmlAttribute sheetName = xmlDoc.CreateAttribute("SheetName");
            sheetName.Value = "S1";
            inkzoneprofileNode.Attributes.Append(sheetName);
            XmlAttribute locked = xmlDoc.CreateAttribute("Locked");
            locked.Value = "false";
            inkzoneprofileNode.Attributes.Append(locked);
            xmlDoc.AppendChild(inkzoneprofileNode);

            var zoneSettingsX = "";
            // The counters add each side node on that side's first separation, so a side without
            // units gets no node.
            int front_i = 0, back_i = 0;
            XmlNode inkzoneprofileFrontNode = xmlDoc.CreateElement("InkZoneProfile");
            XmlAttribute side1 = xmlDoc.CreateAttribute("Side");
            side1.Value = "Front";
            XmlNode inkzoneprofileBackNode = xmlDoc.CreateElement("InkZoneProfile");
            XmlAttribute side2 = xmlDoc.CreateAttribute("Side");
            side2.Value = "Back";

            // Front separations go under the Front node, each with its name and ZoneSettingsX
            // values.
            for (int x = 0; x < JobConverted.front.Count; x++)
            {
                if (front_i == 0) { inkzoneprofileFrontNode.Attributes.Append(side1); inkzoneprofileNode.AppendChild(inkzoneprofileFrontNode); }
                front_i++;
                XmlNode separation = xmlDoc.CreateElement("InkZoneProfile");
                XmlAttribute separationName = xmlDoc.CreateAttribute("Separation");
                separationName.Value = JobConverted.front[x].name;
                separation.Attributes.Append(separationName);
                XmlAttribute separationValue = xmlDoc.CreateAttribute("ZoneSettingsX");
                zoneSettingsX = "";
                // Each zone value gets three decimals separated by spaces, with a decimal point
                // whatever the current culture.
                for (int ii = 0; ii < JobConverted.front[x].zonesettingsx_org.Count; ii++)
                    zoneSettingsX += ((ii > 0 ? " " : "") + string.Format(CultureInfo.InvariantCulture, "{0:F3}", JobConverted.front[x].zonesettingsx_org[ii]));
                separationValue.Value = zoneSettingsX;
                separation.Attributes.Append(separationValue);
                inkzoneprofileFrontNode.AppendChild(separation);
                // Adds one ColorPool entry per separation: CMYK as integers and sRGB as 0–1
                // fractions rounded to two places, so rgb 255, 128, 0 gives "1 0.5 0".
                color += "<Color Name=\"" + System.Security.SecurityElement.Escape(JobConverted.front[x].name) + "\" CMYK=\"" + String.Join(" ", JobConverted.front[x].cmyk.Select(c => c.ToInt()).ToArray()) + "\" sRGB=\"" + string.Join(" ", JobConverted.front[x].rgb.Select(c => Math.Round(c / 255, 2).ToString(CultureInfo.InvariantCulture)).ToArray()) + "\"/>\n";
            }
            // Back separations repeat the front steps under the Back node.
            for (int x = 0; x < JobConverted.back.Count; x++)
            {
                if (back_i == 0) { inkzoneprofileBackNode.Attributes.Append(side2); inkzoneprofileNode.AppendChild(inkzoneprofileBackNode); }
                back_i++;
                XmlNode separation = xmlDoc.CreateElement("InkZoneProfile");
                XmlAttribute separationName = xmlDoc.CreateAttribute("Separation");
                separationName.Value = JobConverted.back[x].name;
                separation.Attributes.Append(separationName);
                XmlAttribute separationValue = xmlDoc.CreateAttribute("ZoneSettingsX");
                zoneSettingsX = "";
                for (int ii = 0; ii < JobConverted.back[x].zonesettingsx_org.Count; ii++)
                    zoneSettingsX += ((ii > 0 ? " " : "") + string.Format(CultureInfo.InvariantCulture, "{0:F3}", JobConverted.back[x].zonesettingsx_org[ii]));
                separationValue.Value = zoneSettingsX;
                separation.Attributes.Append(separationValue);
                inkzoneprofileBackNode.AppendChild(separation);
                color += "<Color Name=\"" + System.Security.SecurityElement.Escape(JobConverted.back[x].name) + "\" CMYK=\"" + String.Join(" ", JobConverted.back[x].cmyk.Select(c => c.ToInt()).ToArray()) + "\" sRGB=\"" + string.Join(" ", JobConverted.back[x].rgb.Select(c => Math.Round(c / 255, 2).ToString(CultureInfo.InvariantCulture)).ToArray()) + "\"/>\n";
            }

            // JMF template whose # markers are replaced below; the preview URL is the template's
            // fixed prefix followed by the image file name.
            var sxml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<JMF SenderID=\"InkZone-Plot\" Version=\"1.2\" xmlns=\"http://www.CIP4.org/JDFSchema_1_1\">\n\t<Command ID=\"cmd.00039\" Type=\"Resource\">\n\t\t<ResourceCmdParams ResourceName=\"InkZoneProfile\" JobID=\"#JobID#\">\n\t\t\t<InkZoneProfile ID=\"r0013\" Class=\"Parameter\" Locked=\"false\" Status=\"Available\" PartIDKeys=\"SignatureName SheetName Side Separation\" DescriptiveName=\"#DescriptiveName#\" ZoneWidth=\"#ZoneWidth#\">\n\t\t\t\t<InkZoneProfile SignatureName=\"SIG1\">\n\t\t\t\t\t#InkZoneProfile#\n\t\t\t\t\t</InkZoneProfile>\n\t\t\t</InkZoneProfile>\n\t\t\t<ColorPool Class=\"Parameter\" ID=\"ColorPool\" DescriptiveName=\"Colors for the job\" Status=\"Available\">\n\t\t\t\t#ColorPool#\n\t\t\t</ColorPool>\n\t\t</ResourceCmdParams>\n\t</Command>\n\t<Command ID=\"cmd.00040\" Type=\"Resource\">\n\t\t<ResourceCmdParams ResourceName=\"Preview\" JobID=\"#JobID#\">\n\t\t\t<Preview ID=\"r0012.2\" Class=\"Parameter\" Status=\"Available\" PartIDKeys=\"SignatureName SheetName Side\" PreviewFileType=\"PNG\" DescriptiveName=\"png-Files for preview\" PreviewUsage=\"Viewable\">\n\t\t\t\t<Preview SignatureName=\"SIG1\">\n\t\t\t\t\t<Preview SheetName=\"S1\">\n\t\t\t\t\t\t<Preview Side=\"#SIDE#\" URL=\"http://www.cip4.org/#IMAGENAME#\"/>\n\t\t\t\t\t\t<Preview Resolution=\"#Resolution#\"/>\n\t\t\t\t\t\t<Preview Size=\"#SIZE#\"/>\n\t\t\t\t\t</Preview>\n\t\t\t\t</Preview>\n\t\t\t</Preview>\n\t\t</ResourceCmdParams>\n\t</Command>\n</JMF>\n";
            sxml = sxml.Replace("#JobID#", jobid);
            sxml = sxml.Replace("#DescriptiveName#", jobid);
            sxml = sxml.Replace("#InkZoneProfile#", xmlDoc.InnerXml);
            sxml = sxml.Replace(" InkSweep", " mr:InkSweep");
            // #SIDE# follows the image choice above: Back only when the front has no units.
            sxml = sxml.Replace("#SIDE#", isFront ? "Front" : "Back");
            sxml = sxml.Replace("#IMAGENAME#", images_file_name);
            sxml = sxml.Replace("#ColorPool#", color);
            sxml = sxml.Replace("#Resolution#", resolution_str);
            sxml = sxml.Replace("#SIZE#", size_str);
            sxml = sxml.Replace("#ZoneWidth#", keyWidth_str);

            // A copy named with the local time, job id and sheet goes to the log folder.
            File.WriteAllText(Path.Combine(LogFiles.m_LogPath, DateTime.Now.ToString("yyyyMMdd_HHmmss_") + string.Format("{0}_{1}.xml", jobid, JobConverted.sheetnumber)), sxml);

            // The published name lists the sides that have units: Front, Back or FrontBack, as in
            // J100_FrontBack_1.xml.
            var publish_img_side = "";
            if (JobConverted.front.Count > 0) publish_img_side += "Front";
            if (JobConverted.back.Count > 0) publish_img_side += "Back";
            
            File.WriteAllText(Path.Combine(_folderPath, string.Format("{0}_{1}_{2}.xml", jobid, publish_img_side, JobConverted.sheetnumber)), sxml);
            Item4Display clientJob = new Item4Display()
            {
                previewURL = "",
                name = JobConverted?._id
            };
            if (jobImage != null)
            {
                // The thumbnail resize runs after both writes and changes the image held in
                // ListImages.
                jobImage.Resize(0, 65);
                clientJob.image = jobImage.ToBitmap();
            }
            Items4Display.ItemAdd(clientJob);
        }
        #endregion
    }
}
