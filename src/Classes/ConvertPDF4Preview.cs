using SelvaTro.DataBase;
using SelvaTro.Models.FromServer;
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace SelvaTro.Classes
{
    /// <summary>
    /// Attaches a PDF preview to the prepress job of the same name
    /// </summary>
    class ConvertPDF4Preview
    {
        #region P R O P E R T I E S
        private PDF4Preview myPreview;
        #endregion

        #region  P B L I C   M E T H O D S

        /// <summary>
        /// Read the sliced preview job from server
        /// </summary>
        public ConvertPDF4Preview(string _jobName)
        {
            try
            {
                string jStr = CouchDB.Get_Couch_content(CouchDB.enumTypeConnection.Server, CouchDB.enumTypeDB.SlicedJobs, _jobName);
                if (jStr == "") return;
                PPF ppf = JsonConvert.DeserializeObject<PPF>(jStr, Tools.jsonSettings);
                if (ppf == null) return;
                // The preview names its job as the plot server does; the prepress _id has the
                // same suffix the converted job got.
                ConvertJob.ChangeJobNameFormat(ref ppf);
                myPreview = new PDF4Preview(ppf);
            }
            catch (Exception err)
            {
                LogFiles.SaveLogFile("failed get preview job: " + err.Message, (int)LogfileType.Error);
            }
        }

        /// <summary>
        /// Preview of a job already read (its job name already formatted)
        /// </summary>
        public ConvertPDF4Preview(PPF _ppf)
        {
            myPreview = new PDF4Preview(_ppf);
        }

        /// <summary>
        /// Insert preview name and path in the job document of inkzone-prepress
        /// </summary>
        public bool InsertPreview()
        {
            if (myPreview == null) return false;
            return CouchDB.UPDATE_PDF4Preview_Couch(CouchDB.enumTypeConnection.Client, CouchDB.enumTypeDB.finalJob, myPreview.JobName, myPreview.FileName, myPreview.FilePath) == 0;
        }

        /// <summary>
        /// Insert preview name and path in the sheet document of inkzone-prepress-2
        /// </summary>
        public bool InsertPreview2()
        {
            if (myPreview == null) return false;
            // Sheet id as loadjob-plot makes it: <job>✔️s:<F|B>✔️n:<sheet>
            string sheetID = string.Format("{0}✔️s:{1}✔️n:{2}", myPreview.JobName, myPreview.Side.Substring(0, 1).ToUpper(), myPreview.SheetNumber.ToInt());
            return CouchDB.UPDATE_PDF4Preview_Couch(CouchDB.enumTypeConnection.Client, CouchDB.enumTypeDB.final2Sheet, sheetID, myPreview.FileName, myPreview.FilePath) == 0;
        }

        /// <summary>
        /// Minutes left to wait for the matching job; 0 when the waiting time is over
        /// </summary>
        public int TimeExpire()
        {
            try
            {
                double minutes = myPreview.WaitingTime4JobName - (DateTime.Now - DateTime.Parse(myPreview.Date, CultureInfo.InvariantCulture)).TotalMinutes;
                if (minutes > 0) return (int)Math.Ceiling(minutes);
            }
            catch (Exception err)
            {
                LogFiles.SaveLogFile("failed preview time: " + err.Message, (int)LogfileType.Error);
            }
            return 0;
        }

        /// <summary>
        /// Change preview job status from server
        /// </summary>
        public void ChangeJobLogStatusFromServer(string _status, string _errors)
        {
            if (myPreview == null) return;
            CouchDB.UPDATE_Couch_ServerStatus(myPreview.LogID, CouchDB.enumTypeDB.SlicedJobs, "", _status, _errors);
        }
        #endregion
    }
}
