/*
 * PDF4Preview builds a flat record from a PPF job, holding its file, job, sheet and scheme
 * details, its config name and its job-name wait time.
 */
namespace SelvaTro.Models.FromServer
{
    class PDF4Preview
    {
        /// <summary>
        /// _ppf.Config is dereferenced for ConfigName and WaitingTime4JobName, so a PPF with a null
        /// Config throws NullReferenceException here. _rev starts empty.
        /// </summary>
        public PDF4Preview(SelvaTro.Classes.PPF _ppf)
        {
            _id = _ppf._id;
            _rev = "";
            TypeDoc = _ppf.InputType;
            LogID = _ppf.LogID;
            FileName = _ppf.FileName;
            FilePath = _ppf.Pdf4PreviewPath;
            JobName = _ppf.JobName;
            SheetNumber = _ppf.SheetNumber;
            Side = _ppf.Side;
            Date = _ppf.Date;
            ConfigName = _ppf.Config.id;
            SchemeName = _ppf.SchemeName;
            SchemeFormat = _ppf.SchemeFormat;
            WaitingTime4JobName = _ppf.Config.waiting_time4job_name;
        }
        public string _id { get; set; }
        public string _rev { get; set; }
        public string TypeDoc { get; set; }
        public string LogID { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string JobName { get; set; }
        public string SheetNumber { get; set; }

        public string Side { get; set; }
        public string Date { get; set; }
        /// <summary>
        /// The constructor always overwrites this initializer with the value from the config.
        /// </summary>
        public int WaitingTime4JobName { get; set; } = 12;
        public string ConfigName { get; set; }
        public string SchemeName { get; set; }
        public string SchemeFormat { get; set; }
    }
}
