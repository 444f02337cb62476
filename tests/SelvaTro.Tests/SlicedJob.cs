using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ImageMagick;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelvaTro.Classes;
using SelvaTro.DataBase;
using SelvaTro.Models;
using SelvaTro.Models.FromServer;

namespace SelvaTro.Tests
{
    /// <summary>
    /// A sliced job as the plot server leaves it in inkzone_sliced_jobs: the job document, its
    /// log "Log_&lt;id&gt;" with status EndServer, sides.zip (entry "sides") and the PNGs. Images are
    /// 40 x 100 mm, 4 keys of 10 mm, at pixelsPerMm pixels per millimetre (1: 25.4 dpi, 5: 127 dpi).
    /// </summary>
    class SlicedJob
    {
        public const int Keys = 4, KeyWidth = 10, Height = 100;
        public string Id;
        public JObject Document;
        public Sides_db Sides = new Sides_db { Front = new Side(), Back = new Side() };
        public Dictionary<string, MagickImage> Images = new Dictionary<string, MagickImage>();
        readonly int Px;

        public SlicedJob(string id, string inputType = "PPF", int pixelsPerMm = 1)
        {
            Id = id;
            Px = pixelsPerMm;
            Document = new JObject
            {
                ["_id"] = id,
                ["JobName"] = id,
                ["ClientIP"] = "127.0.0.1",
                ["LogID"] = "Log_" + id,
                ["InputType"] = inputType,
                ["SheetNumber"] = "1",
                ["Side"] = "Front",
                ["Date"] = DateTime.Now.ToString("s"),
                ["Keys"] = Keys,
                ["resolution"] = new JArray((int)(25.4 * Px), (int)(25.4 * Px)),
                ["size"] = new JArray(Keys * KeyWidth, Height),
                ["Config"] = JObject.FromObject(new SelvaTro.Models.FromServer.Config { id = "cfg", input_format = inputType, calculate_coverage = true }),
            };
        }

        /// <summary>
        /// Settings that make one image pixel one millimetre, as the job's images are made.
        /// </summary>
        public static void UseJobSettings()
        {
            ConfigFile.KeysNumber = Keys;
            ConfigFile.KeyWidth = KeyWidth;
            ConfigFile.PrintHeight = Height;
            ConfigFile.StartPrintBottom = 0;
        }

        /// <summary>
        /// Adds a separation whose key k has the coverage keyCoverage[k] (percent) on every row,
        /// with its image: ink (black) across each key in proportion to that coverage.
        /// </summary>
        public SlicedJob AddSeparation(string side, string name, params double[] keyCoverage)
        {
            Separation separation = new Separation { Name = name, ImageWidth = Keys * KeyWidth * Px, ImageHeight = Height * Px, ImageResolutionWidth = 25.4 * Px };
            for (int x = 0; x < Keys * KeyWidth * Px; x++)
                separation.Slices.Add(new Slice { coverage = Enumerable.Repeat(keyCoverage[x / KeyWidth / Px], Height * Px).ToList() });
            (side == "front" ? Sides.Front : Sides.Back).separations.Add(separation);

            MagickImage image = new MagickImage(MagickColors.White, (uint)(Keys * KeyWidth * Px), (uint)(Height * Px));
            for (int k = 0; k < Keys; k++)
            {
                int inked = (int)Math.Round(KeyWidth * Px * keyCoverage[k] / 100);
                if (inked > 0)
                    using (MagickImage ink = new MagickImage(MagickColors.Black, (uint)inked, (uint)(Height * Px)))
                        image.Composite(ink, k * KeyWidth * Px, 0, CompositeOperator.Over);
            }
            Images[string.Format("{0}_{1}_{2}.png", Id, side, Tools.GetCode(name))] = image;
            return this;
        }

        /// <summary>
        /// Stores the job, its log and attachments; the composite image is the separations
        /// multiplied, as the plot server draws it.
        /// </summary>
        public SlicedJob Put()
        {
            foreach (string side in new[] { "front", "back" })
            {
                var separations = Images.Where(i => i.Key.StartsWith(Id + "_" + side + "_")).Select(i => i.Value).ToList();
                if (separations.Count == 0) continue;
                MagickImage composite = new MagickImage(MagickColors.White, (uint)(Keys * KeyWidth * Px), (uint)(Height * Px));
                separations.ForEach(s => composite.Composite(s, CompositeOperator.Multiply));
                Images[string.Format("{0}_{1}.png", Id, side)] = composite;
            }
            // A side without separations is left out (null): a one-sided job.
            if (Sides.Front.separations.Count == 0) Sides.Front = null;
            if (Sides.Back.separations.Count == 0) Sides.Back = null;

            JObject attachments = new JObject
            {
                ["sides.zip"] = Attachment("application/zip", MyZip.Create("sides", JsonConvert.SerializeObject(Sides)))
            };
            foreach (var image in Images) attachments[image.Key] = Attachment("image/png", image.Value.ToByteArray(MagickFormat.Png));
            Document["_attachments"] = attachments;
            TestEnvironment.Request("PUT", "/" + CouchDB.SlicedJobsName + "/" + Uri.EscapeDataString(Id), Document.ToString());
            TestEnvironment.Request("PUT", "/" + CouchDB.SlicedJobsName + "/Log_" + Uri.EscapeDataString(Id),
                new JObject { ["status"] = "EndServer", ["job_doc_id"] = Id }.ToString());
            return this;
        }

        static JObject Attachment(string type, byte[] data)
        {
            return new JObject { ["content_type"] = type, ["data"] = Convert.ToBase64String(data) };
        }
    }
}
