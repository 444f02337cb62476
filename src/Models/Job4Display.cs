/*
 * Job4Display parses a full name into a job name part and a config name part whenever FullName is
 * set.
 */
using System;

namespace SelvaTro.Models
{
    class Job4Display
    {
        private string fullName = string.Empty;

        /// <summary>
        /// FullName is set first, which triggers the split. SheetNumber and Side are then fixed at
        /// "1" and "Front".
        /// </summary>
        public Job4Display(string _fullName)
        {
            FullName = _fullName;
            SheetNumber = "1";
            Side = "Front";
        }

        public string FullJobName { get; set; }
        public string JobName { get; set; }
        public string SheetNumber { get; set; }
        public string Side { get; set; }
        public string ConfigName { get; set; }
        public DateTime Creation { get; set; }

        public string FullName {
            get { return fullName; }
            set
            {
                fullName = value;                
                // Setting the property re-parses the name every time, so FullJobName, ConfigName
                // and Creation always follow the latest value.
                SplitFullName(fullName);
            }
        }
                
        /// <summary>
        /// The fields are reset first. Then they are filled only when the name splits into exactly
        /// two parts. For example, "Job_di_di_Cfg" gives FullJobName "Job", ConfigName "Cfg" and
        /// Creation now. "Job" alone leaves them empty with DateTime.MinValue.
        /// </summary>
        private void SplitFullName(string value)
        {
            FullJobName = "";
            ConfigName = "";
            Creation = DateTime.MinValue;
            try
            {
                string[] s = value.Split(new string[] { "_di_di_" }, StringSplitOptions.None);
                if (s.Length == 2)
                {
                    this.ConfigName = s[1];
                    this.Creation = DateTime.Now;
                    this.FullJobName = s[0];
                }
            }
            catch { }
        }

    }
}
