/*
 * Collects the sliced jobs addressed to this machine from the server, converts them and removes
 * each finished one, all inside the constructor and on the calling thread. GetExistedJobs keeps
 * only jobs whose log status is "EndServer" and splits them into document jobs and "pdf4preview"
 * jobs. Document jobs are handled first, then preview jobs, and CouchDB is compacted after each
 * job when output is not saved as XML. Conversion progress goes back through the delegate passed
 * in, and a job that completes has its server log status changed and its entry deleted.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using SelvaTro.DataBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SelvaTro.Classes
{
    class ConvertJobs
    {
        /// <summary>
        /// The int is a stage code: ThreadConvertJob passes 0 before building the converter and 1
        /// once conversion returns without an exception; the string is the job name.
        /// </summary>
        public delegate void ShowAddProgress(int _type, string _message);
        ShowAddProgress AddProgress;

        /// <summary>
        /// The whole pass is synchronous, so the constructor returns only after every listed job
        /// has been tried. A null delegate makes each conversion throw at its first progress call,
        /// and that exception is only logged.
        /// </summary>
        public ConvertJobs(ShowAddProgress _addProgress)
        {
            AddProgress = _addProgress;

            JobsList JobList = this.GetExistedJobs();
            for (int index = 0; index < JobList.TypeDocument.Count; index++)
            {
                LogFiles.SaveLogFile(String.Format("start conv {0}", JobList.TypeDocument[index]), 2);
                this.StartThread_ConvertJob(JobList.TypeDocument[index]);
                LogFiles.SaveLogFile(String.Format("end conv {0}", JobList.TypeDocument[index]), 2);

                if (!ConfigFile.IsSaveXML)
                {
                    SelvaTro.DataBase.CouchDB.Compact_Couch();
                }
            }
            // Preview jobs start only after the document loop has finished.
            for (int index = 0; index < JobList.TypePDF4Preview.Count; index++)
            {
                this.StartThread_PDF4Preview(JobList.TypePDF4Preview[index]);

                if (!ConfigFile.IsSaveXML)
                {
                    SelvaTro.DataBase.CouchDB.Compact_Couch();
                }
            }
        }

        /// <summary>
        /// Holds the ConfigFile values for one conversion. They are read when
        /// StartThread_ConvertJob runs, so each job uses the settings current at its own start.
        /// </summary>
        struct stThreadParam
        {
            public string JobName;
            public int Keys;
            public double KeyWidth;
            public double PrintHeight;
            public double PrintStart;
            public double CutOffBottom;
            public string PrepressLayout;
        }

        private JobsList GetExistedJobs()
        {
            JobsList jobsList = new JobsList();
            try
            {
                List<string> keys = new List<string>();
                keys.Add(ConfigFile.ClientIPAddress4ServerJobs.ToUpper());
                keys.Add(Environment.MachineName.ToUpper());
                if (ConfigFile.IsServerLocal || ConfigFile.ServerIPAddress == "localhost" || ConfigFile.ServerIPAddress == "127.0.0.1")
                {
                    keys.Add("localhost".ToUpper());
                    keys.Add("127.0.0.1".ToUpper());
                }
                // Drops keys left empty, for example when no client IP is configured, so the view
                // is not queried with an empty key, and repeated keys, which would list a job twice.
                keys.RemoveAll(n => n == "");
                keys = keys.Distinct().ToList();

                dynamic jobs = JsonConvert.DeserializeObject(SelvaTro.DataBase.CouchDB.GetJson_View(SelvaTro.DataBase.CouchDB.enumTypeConnection.Server, SelvaTro.DataBase.CouchDB.enumTypeDB.SlicedJobs, "Jobs", keys), Tools.jsonSettings);
                for (int index = 0; index < (int)jobs.rows.Count; index++)
                {
                    string logID = jobs.rows[index].value.LogID;
                    if (logID != null && logID.Length > 0)
                    {
                        dynamic logs = JsonConvert.DeserializeObject(SelvaTro.DataBase.CouchDB.GetJson_View(SelvaTro.DataBase.CouchDB.enumTypeConnection.Server, SelvaTro.DataBase.CouchDB.enumTypeDB.SlicedJobs, "Logs", new List<string>() { logID }), Tools.jsonSettings);
                        if (logs.rows.Count > 0)
                        {
                            dynamic log = logs.rows[0].value;
                            if (log.status == "EndServer")
                            {
                                // A missing TypeDoc, or any value other than "pdf4preview", files
                                // the job as a document job.
                                if (jobs.rows[index].value.TypeDoc != null && (string)jobs.rows[index].value.TypeDoc == "pdf4preview")
                                {
                                    jobsList.TypePDF4Preview.Add((string)jobs.rows[index].value.JobID);
                                }
                                else
                                {
                                    jobsList.TypeDocument.Add((string)jobs.rows[index].value.JobID);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                LogFiles.SaveLogFile(String.Format("faild getting existing job {0}", exp.Message), (int)LogfileType.Error);
            }
            Thread.Sleep(500);
            return jobsList;
        }

        /// <summary>
        /// Unlike ThreadConvertJob this has no try/catch, so an exception here leaves the
        /// constructor and the remaining preview jobs are not processed.
        /// </summary>
        private void StartThread_PDF4Preview(string _jobName)
        {
            ConvertPDF4Preview pdf4preview = new ConvertPDF4Preview(_jobName);
            // The job stays on the server until the preview is inserted (InsertPreview in mode 1,
            // InsertPreview2 in mode 2). On failure it is removed with "EndError" only once
            // TimeExpire returns 0, otherwise it waits for a later pass.
            if (ConfigFile.UsePrepress == 2 ? pdf4preview.InsertPreview2() : pdf4preview.InsertPreview())
            {
                pdf4preview.ChangeJobLogStatusFromServer("EndClient", "");
                SelvaTro.DataBase.CouchDB.DeleteJob(SelvaTro.DataBase.CouchDB.enumTypeConnection.Server, SelvaTro.DataBase.CouchDB.enumTypeDB.SlicedJobs, _jobName, false);
            }
            else
            {
                if (pdf4preview.TimeExpire() == 0)
                {
                    pdf4preview.ChangeJobLogStatusFromServer("EndError", "Expire time for waiting a matching job!");
                    SelvaTro.DataBase.CouchDB.DeleteJob(SelvaTro.DataBase.CouchDB.enumTypeConnection.Server, SelvaTro.DataBase.CouchDB.enumTypeDB.SlicedJobs, _jobName, false);
                }
            }
        }

        /// <summary>
        /// The conversion runs directly on the current thread.
        /// </summary>
        private void StartThread_ConvertJob(string _jobName)
        {
            stThreadParam param = new stThreadParam();
            param.JobName = _jobName;
            param.Keys = ConfigFile.KeysNumber;
            param.KeyWidth = ConfigFile.KeyWidth;
            param.PrintHeight = ConfigFile.PrintHeight;
            param.PrintStart = ConfigFile.StartPrintBottom;
            param.PrepressLayout = ConfigFile.PrepressLayout;
            param.CutOffBottom = ConfigFile.CutOffPaperBottom;

            ThreadConvertJob(param);
        }

        /// <summary>
        /// The parameter is cast back to stThreadParam. Any other type throws inside the try and is
        /// only logged.
        /// </summary>
        private void ThreadConvertJob(Object data)
        {
            ConvertJob convertJob = null;
            try
            {
                stThreadParam param = (stThreadParam)data;
                AddProgress(0, param.JobName);
                convertJob = new ConvertJob(param.JobName, param.Keys, param.KeyWidth, param.PrintStart, param.CutOffBottom, param.PrintHeight, param.PrepressLayout);
                // In XML mode the job is saved to files, and its status is then changed and its
                // entry deleted with no success check. In CouchDB mode the status change and
                // deletion happen only when InsertDeletePDF4Preview returns true. Otherwise the
                // job's server log and entry are left untouched here.
                if( ConfigFile.IsSaveXML)
                {
                    convertJob.Save_XML_PNG(ConfigFile.SaveXMLPath, param.KeyWidth);
                    convertJob.ChangeJobLogStatusFromServer();
                    SelvaTro.DataBase.CouchDB.DeleteJob(SelvaTro.DataBase.CouchDB.enumTypeConnection.Server, SelvaTro.DataBase.CouchDB.enumTypeDB.SlicedJobs, param.JobName, false);
                }
                else
                {
                    convertJob.InsertJobInCouch();
                    if(convertJob.InsertDeletePDF4Preview())
                    {
                        convertJob.ChangeJobLogStatusFromServer();
                        SelvaTro.DataBase.CouchDB.DeleteJob(SelvaTro.DataBase.CouchDB.enumTypeConnection.Server, SelvaTro.DataBase.CouchDB.enumTypeDB.SlicedJobs, param.JobName, false);
                    }
                }
                // Stage 1 is reported whether or not the job was deleted from the server.
                AddProgress(1, param.JobName);
            }
            catch (Exception exp)
            {
                // Catching here keeps one failed job from stopping the constructor loop. Stage 1
                // is not reported for that job.
                LogFiles.SaveLogFile(String.Format("Failed convert job {0}", exp.Message), (int)LogfileType.Error);
            }
            finally
            {
                // dispose convertJob in all cases
                convertJob?.Dispose();
            }
        }
    }
}
