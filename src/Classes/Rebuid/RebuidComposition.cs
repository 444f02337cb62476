using SelvaTro.DataBase;
using SelvaTro.Models;
using ImageMagick;
using ImageMagick.Factories;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SelvaTro.Classes.Rebuid
{
    /// <summary>
    /// Rebuilds the composite preview of a converted job (inkzone-prepress) from its separation
    /// images; Error is empty when every side with units got its new composite.
    /// </summary>
    class RebuidComposition : IDisposable
    {
        public string Error { get; protected set; } = "";

        // Composite images built here; Dispose frees them.
        protected List<MagickImage> ListImages = new List<MagickImage>();

        protected RebuidComposition() { }

        public RebuidComposition(string _jobName)
        {
            dynamic res = JsonConvert.DeserializeObject(CouchDB.Get_Couch_AllSheetDocuments(CouchDB.enumTypeConnection.Client, CouchDB.enumTypeDB.finalJob, _jobName), Tools.jsonSettings);
            if (res?.rows == null || res.rows.Count == 0)
            {
                Error = "Job not found: " + _jobName;
                return;
            }
            dynamic job = res.rows[0].value;
            foreach (string side in new[] { "front", "back" })
            {
                if (job[side] == null || job[side].Count == 0) continue;
                Error = RebuildSide(_jobName, _jobName, CouchDB.enumTypeDB.finalJob, CouchDB.enumTypeDB.finalJob, side, job[side]);
                if (Error != "") return;
            }
        }

        /// <summary>
        /// Tints each unit's separation image (job_side_code.png) from white to the unit's rgb,
        /// multiplies the tinted images and stores the result as the side's composite (job_side.png)
        /// on the document.
        /// </summary>
        /// <returns>"" when stored, else the reason</returns>
        protected string RebuildSide(string _jobName, string _docID, CouchDB.enumTypeDB _readDB, CouchDB.enumTypeDB _storeDB, string _side, dynamic _units)
        {
            MagickImage composite = null;
            foreach (dynamic unit in _units)
            {
                string pngName = string.Format("{0}_{1}_{2}.png", _jobName, _side, (string)unit.code).ToLower();
                Bitmap separation = CouchDB.Get_Couch_Image(CouchDB.enumTypeConnection.Client, _readDB, _docID, pngName);
                if (separation == null) return "No separation image " + pngName;
                MagickImage image = (MagickImage)new MagickFactory().Image.Create(separation);
                separation.Dispose();
                if (composite == null)
                {
                    composite = new MagickImage(MagickColors.White, image.Width, image.Height);
                    ListImages.Add(composite);
                }
                using (InsertSliceLinesInPicture tinted = new InsertSliceLinesInPicture(image, new ColorRGB((byte)unit.rgb[0], (byte)unit.rgb[1], (byte)unit.rgb[2])))
                {
                    composite.Composite(tinted.ConvertedImage, CompositeOperator.Multiply);
                }
            }
            string result = CouchDB.PNG_Couch(CouchDB.enumTypeConnection.Client, _storeDB, _docID, string.Format("{0}_{1}.png", _jobName, _side), composite.ToByteArray(MagickFormat.Png));
            return result.StartsWith("http") ? "" : string.Format("Upload of {0}_{1}.png failed {2}", _jobName, _side, result);
        }

        public void Dispose()
        {
            foreach (var image in ListImages) image.Dispose();
        }
    }
}
