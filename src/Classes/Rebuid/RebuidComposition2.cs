using SelvaTro.DataBase;
using Newtonsoft.Json;

namespace SelvaTro.Classes.Rebuid
{
    /// <summary>
    /// Rebuilds the composite preview of every sheet document of a converted job
    /// (inkzone-prepress-2) from the separation images stored on that sheet.
    /// </summary>
    class RebuidComposition2 : RebuidComposition
    {
        public RebuidComposition2(string _jobName)
        {
            dynamic res = JsonConvert.DeserializeObject(CouchDB.Get_Couch_AllSheetDocuments(CouchDB.enumTypeConnection.Client, CouchDB.enumTypeDB.final2Job, _jobName), Tools.jsonSettings);
            if (res?.rows == null || res.rows.Count == 0)
            {
                Error = "Job not found: " + _jobName;
                return;
            }
            foreach (dynamic row in res.rows)
            {
                // Sheet documents are read from final2Job and written through final2Sheet, the
                // names those helpers give inkzone-prepress-2.
                Error = RebuildSide(_jobName, (string)row.id, CouchDB.enumTypeDB.final2Job, CouchDB.enumTypeDB.final2Sheet, (string)row.value.side, row.value.units);
                if (Error != "") return;
            }
        }
    }
}
