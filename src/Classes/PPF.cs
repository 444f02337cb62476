using System.Collections.Generic;
using SelvaTro.Models;

namespace SelvaTro.Classes
{
    /// <summary>
    /// A sliced job as the plot server stores it in the sliced-jobs database; property names are
    /// the document's field names. Front and Back come from the job's sides.zip attachment.
    /// </summary>
    class PPF
    {
        public string _id { get; set; }
        public string JobName { get; set; }
        /// <summary>
        /// The input the job was sliced from: "PPF", "PDF" or "preview".
        /// </summary>
        public string InputType { get; set; } = "PPF";
        public string LogID { get; set; }
        public string SheetNumber { get; set; }
        public string Side { get; set; }
        public string Date { get; set; }
        public string Customer { get; set; }
        public string FileName { get; set; }
        public string Pdf4PreviewPath { get; set; }
        public string SchemeName { get; set; }
        public string SchemeFormat { get; set; }
        public SelvaTro.Models.FromServer.Config Config { get; set; } = new SelvaTro.Models.FromServer.Config();
        public int Keys { get; set; }
        public List<int> resolution { get; set; }
        public List<int> size { get; set; }
        public double PSExtentWidth { get; set; }
        public double PSExtentHeight { get; set; }
        public double PaperExtentWidth { get; set; }
        public double PaperExtentHeight { get; set; }
        public double PaperThickness { get; set; }
        public double OriginalImageWidth4Plate { get; set; }
        public double OriginalImageHeight4Plate { get; set; }
        public int OriginalImageKeyWidth { get; set; }
        public Side Front { get; set; }
        public Side Back { get; set; }
        public dynamic _attachments { get; set; }

        /// <summary>
        /// The horizontal resolution of the job's images; 50 (as a separation's DPI) when unknown.
        /// </summary>
        public double FirstDPI
        {
            get { return resolution?.Count > 0 && resolution[0] > 0 ? resolution[0] : 50; }
        }

        public void Dispose()
        {
            Front?.Dispose();
            Back?.Dispose();
            _attachments = null;
        }
    }
}
