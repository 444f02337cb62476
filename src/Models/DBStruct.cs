/*
 * DBStruct is a plain data shape whose public properties mirror stored record fields, and it holds
 * front and back lists of Unit entries. Each Unit has a name, a code, zone values and colour
 * values.
 */
using System.Collections.Generic;

namespace SelvaTro.Models
{
    class DBStruct
    {
        public string _id { get; set; }
        public string plotdlg { get; set; }
        public string pressname { get; set; }
        public string pressid { get; set; }
        public double papertickness { get; set; }
        public List<double> paperextent { get; set; }
        public List<double> psextent { get; set; }
        public string date { get; set; }
        public string time { get; set; }
        public string timestamp { get; set; }
        public string status { get; set; }
        public List<Unit> back { get; set; }        
        public List<Unit> front { get; set; }
        public int keys { get; set; }
        public string previewback { get; set; }
        public string previewfront { get; set; }
        public List<int> resolution { get; set; }
        public List<int> size { get; set; }
        public int sheetnumber { get; set; }
        public string eversion { get; set; }
    }

    class Unit
    {
        public string name { get; set; }
        public string code { get; set; }
        public List<byte> zonesettingsx { get; set; }
        /// <summary>
        /// Newtonsoft.Json leaves this property out of serialization, so zonesettingsx_org exists
        /// only in memory and never reaches the stored record.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<double>  zonesettingsx_org { get; set; }
        public List<double> cmyk { get; set; }
        public List<double> rgb { get; set; }
    }
}
