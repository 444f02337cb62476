/*
 * Wraps CouchDB's HTTP API for the job, prepress, spot-colour and command databases. Each static
 * method builds a request against the server or client host chosen by DBAddress, sends a
 * Basic-authenticated JSON or PNG body, and turns the reply into a string, status code, list or
 * image. Most methods take the shared oLockDB lock, so calls from different threads run one at a
 * time; several call each other inside it, which works because a C# lock is reentrant on the same
 * thread. Updates and attachment uploads first read the current revision through Get_Couch_rev and
 * pass it as ?rev=. Failures are mostly logged through LogFiles and reported as an empty string,
 * null, false or a negative code rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using SelvaTro.Classes;
using Newtonsoft.Json;
using System.Drawing;
using System.Linq;

namespace SelvaTro.DataBase
{
    /// <summary>
    /// Holds only static members, so every caller shares oLockDB and requestTimeout and no instance
    /// needs to be created.
    /// </summary>
    class CouchDB
    {
        /// <summary>
        /// Lock taken by most request methods so that only one database call from this class runs
        /// at a time. Nested calls take it again on the same thread, which Monitor allows; an
        /// example is the field-setting UPDATE_Couch reaching Get_Couch_content and then the
        /// revision lookup.
        /// </summary>
        private static readonly object oLockDB = new object();

        /// <summary>
        /// Fallback database for every method: whenever its enumTypeDB checks match no other name,
        /// requests go here, so SlicedJobs and any value a method does not map both end up in this
        /// database.
        /// </summary>
        public const string SlicedJobsName = "inkzone_sliced_jobs";
        private const string FinalJobsName = "inkzone-prepress";
        private const string Final2JobsName = "inkzone-prepress-2";
        private const string CommandsDB = "inkzone-commands";
        /// <summary>
        /// Timeout in milliseconds, 15 seconds, set on the HttpWebRequest calls except
        /// GetDataBaseList. The WebClient-based uploads and downloads do not set it.
        /// </summary>
        private static int requestTimeout = 15000;
        /// <summary>
        /// Selects the target database, but each method maps it in its own way. finalJob usually
        /// goes to FinalJobsName and final2Job or final2Sheet to Final2JobsName where a method
        /// tests them. commands goes to CommandsDB only in Get_Couch_content and
        /// Get_Couch_AllSheetDocuments; anything else falls back to SlicedJobsName.
        /// </summary>
        public enum enumTypeDB
        {
            SlicedJobs,
            finalJob,
            commands,
            final2Job,
            final2Sheet
        }
        /// <summary>
        /// Chooses whether DBAddress and the spot lookups read the server or the client host and
        /// port from ConfigFile.
        /// </summary>
        public enum enumTypeConnection
        {
            Server,
            Client
        }


        private static string DBAddress(enumTypeConnection _conn)
        {
            if (_conn == enumTypeConnection.Server)
            {
                return string.Format("http://{0}:{1}", ConfigFile.ServerIPAddress, ConfigFile.ServerPort);
            }
            else
            {
                return string.Format("http://{0}:{1}", ConfigFile.ClientIPAddress, ConfigFile.ClientPort);
            }
        }

        /// <summary>
        /// Installs the _design/config document in the sliced-jobs database on the client host. If
        /// any revision of it is already found, it returns at once, so an existing design document
        /// is left as it is and never replaced by this body.
        /// </summary>
        static public void CheckInsert_Design_slides()
        {
            // The views work as follows. Schemes and SchemeByID read the single document with id
            // schemes and emit each entry keyed by its id, with the name format or with the whole
            // entry. ConfigBase emits last_index and active_logs from the configs document under
            // the key return. Jobs emits a summary of each document that has a JobName, keyed by
            // ClientIP, or by ClientName when ClientIP is missing. Logs and Logs4Delete take
            // documents whose id text before the first underscore is Log; Logs4Delete keys them by
            // status.
            var req_body =
            @"{""_id"": ""_design/config"",""views"": {""Schemes"": {""map"": ""function (doc)\n{\n\tif (doc._id === 'schemes')\n\t{\n\t\tif(doc.schemes.length >0){for(var indx in doc.schemes)emit(doc.schemes[indx].id, doc.schemes[indx].name_format);}}}""},""ConfigBase"": {""map"": ""function (doc)\n{\n  if (doc._id === 'configs')\n  {\n    var objReturned = {};\n    objReturned.last_index = doc.last_index;\n    objReturned.active_logs = doc.active_logs;\n    emit(\""return\"", objReturned);\n  }\n}""},""SchemeByID"": {""map"": ""function (doc)\n{\n  if (doc._id === 'schemes')\n  {\n      doc.schemes.forEach(\n        function(item)\n        {\n        \temit(item.id, item);\n      \t});\n  }\n}""},""Jobs"": {""map"": ""function (doc)\n{\n  if (doc.JobName!=null)\n  {\n    if(doc.ClientIP) {\n        emit(doc.ClientIP, {TypeDoc:doc.TypeDoc, JobName:doc.JobName, JobID:doc._id, SheetNumber:doc.SheetNumber, Side:doc.Side, LogID:doc.LogID });\n    }\nelse\n    if(doc.ClientName) {\n        emit(doc.ClientName, {TypeDoc:doc.TypeDoc, JobName:doc.JobName, JobID:doc._id, SheetNumber:doc.SheetNumber, Side:doc.Side, LogID:doc.LogID });\n    }\n  }\n}""},""Logs"": {""map"": ""function (doc) {\n\tvar idArray = doc._id.split('_');\n\tif (idArray[0]==='Log') {\n\t\temit(doc._id, doc);\n\t}\n}""},""Logs4Delete"": {""map"": ""function (doc) {\n\tvar idArray = doc._id.split('_');\n\tif (idArray[0]==='Log') {\n\t\temit(doc.status, {LogID:doc._id,LogRev:doc._rev, JobID:doc.job_doc_id});\n\t}\n}""}}}"
            ;

            try
            {
                
                // Count() on the revision string counts its characters, so any non-empty revision
                // means the design document exists. A failed lookup returns an empty string after
                // logging, and the PUT below then goes ahead.
                if (Get_Couch_rev(enumTypeConnection.Client, enumTypeDB.SlicedJobs, "_design/config").Count() > 0) return;

                //create web request
                HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}", DBAddress(enumTypeConnection.Client), SlicedJobsName, "_design/config"));
                req_responseDB.Timeout = requestTimeout;
                req_responseDB.Method = "PUT";
                req_responseDB.ContentType = "application/json";
                req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                //encode credentials
                string auth = "inkzone:<password>";
                // Credentials go out as an HTTP Basic header: the user and credential joined by a
                // colon, UTF-8 encoded, Base64 encoded, then prefixed with Basic. Every
                // HttpWebRequest method in this class repeats this block.
                auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                auth = "Basic " + auth;
                req_responseDB.Headers.Add("AUTHORIZATION", auth);

                //insert on database
                string var_body = req_body;
                byte[] req_data = Encoding.UTF8.GetBytes(var_body);
                // ContentLength has to be set before GetRequestStream is called; HttpWebRequest
                // does not allow changing it once the body is being written.
                req_responseDB.ContentLength = req_data.Length;
                using (Stream stream = req_responseDB.GetRequestStream())
                {
                    stream.Write(req_data, 0, req_data.Length);
                }

                //get db response
                string postreqreaderDB;
                // GetResponse throws a WebException for non-success statuses such as a 409
                // conflict, so those replies end in the catch; the body check below only sees
                // replies that came back with a success status.
                using (WebResponse response = req_responseDB.GetResponse())
                    postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                // The check requires a position above 0. A JSON reply starts with a brace, so the
                // word error anywhere in it is logged, but the method still returns normally.
                if (postreqreaderDB.IndexOf("error") > 0)
                {
                    LogFiles.SaveLogFile("postdesgDB " + postreqreaderDB, 2);
                }             
            }
            catch (Exception ex)
            {
                LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
            }

            return;
        }
        /// <summary>
        /// Installs the _design/plot document in the Final2JobsName database on the client host,
        /// using the same install-once check as CheckInsert_Design_slides. final2Job is passed to
        /// the revision lookup because Get_Couch_rev maps it to that same database.
        /// </summary>
        static public void CheckInsert_Design_prepress2()
        {
            // loadsheet-plot takes an id such as J1✔️s:F✔️n:3, which must have three parts; s:B
            // means back and anything else means front. It rejects a body whose sheetnumber
            // differs or whose side list is empty, resets the run flags and preview, and adds
            // id✔️m:P to to_delete when the old document was done. loadjob-plot copies every body
            // field except front, back, date, time, status, previewfront, previewback and
            // sheetnumber, turning () into an empty string. It then replaces or appends the sheet
            // on each non-empty side, keeps both sides sorted, and returns those ids in
            // sheets_to_create.
            var req_body =
                @"{""_id"": ""_design/plot"",""updates"": {  ""loadsheet-plot"": ""/*\r\n\tLoads the sheet document into the prepress database\r\n\tsame payload as job document\r\n*/\r\nfunction (doc, req) {\r\n\tvar result = { status: 'did_nothing', name: '', to_delete: []};\r\n\tif (!req.id) {\r\n\t\treturn [null, JSON.stringify({status: 'error', error: 'Sheet id is required in URL'})];\r\n\t}\r\n\t/* extract number and side from request id */\r\n\tvar docArray = req.id.split('✔️');\r\n\tif (docArray.length !== 3) {\r\n\t\treturn [null, JSON.stringify({status: 'error', error: 'Invalid request format, expected [job]✔️[side]✔️[number]'})];\r\n\t}\r\n\tresult.name = docArray[0];\r\n\tvar side = (docArray[1] === 's:B' ? 'back' : 'front');\r\n\tvar number = parseInt(docArray[2].replace('n:', ''));\r\n\tvar input = null;\r\n\ttry {\r\n\t\tinput = JSON.parse(req.body);\r\n\r\n\t\t/* check if number and side match */\r\n\t\tif ((input.sheetnumber !== number) || (input[side].length === 0)) {\r\n\t\t\treturn [null, JSON.stringify({status: 'error', error: 'Mismatch for sheet number or side, expected ' + number + side + ', found ' + input.sheetnumber})];\r\n\t\t}\r\n\r\n\t\tif (!doc) {\r\n\t\t\tdoc = { _id: req.id, type: 'scheduled' };\r\n\t\t}\r\n\t\tdoc.timestamp = input.timestamp;\r\n\t\tdoc.side = side;\r\n\t\tdoc.sheetnumber = number;\r\n\t\tdoc.units = input[side];\r\n\t\tif(doc.done) {\r\n\t\t\t// could be a printed doc\r\n\t\t\tresult.to_delete.push(doc._id + '✔️m:P'); \r\n\t\t}\r\n\t\tdoc.done = false;\r\n\t\tdoc.firstrun = false;\r\n\t\tdoc.secondrun = false;\r\n\t\tdoc.jobname_cip3 = \""\"";\r\n\t\tdoc.jobname_firstrun = \""\"";\r\n\t\tdoc.preview = {};\r\n\t\tdoc.preview.name = (doc.side === 'front') ? input.previewfront : input.previewback;\r\n\t\tdoc.preview.path = '/' + req.id + '/' + (doc.sheetnumber + ((doc.side === 'front') ? '_front.png' : '_back.png'));\r\n\t\tdoc.pressname = (input.pressname) ? input.pressname : '';\r\n\t\tdoc.pressid = (input.pressid) ? input.pressid : 1;\r\n\t\tdoc.towerid = (input.towerid) ? input.towerid : 1;\r\n\t\tdoc.deleted = false;\r\n\t\tdoc._attachments = {};\r\n\t\t\r\n\t\tresult.status = 'sheet_created';\r\n\t} catch (e) {\r\n\t\treturn [null, JSON.stringify({status: 'error', error: e.message})];\r\n\t}\r\n\r\n\treturn [doc, JSON.stringify(result)];\r\n}"",  ""loadjob-plot"": ""/*\r\n\tLoads the main job into the prepress database\r\n\r\n\tReturns ids of documents that need to be posted to /loadsheet\r\n*/\r\n\r\nfunction (doc, req) {\r\n\tif (!req.id) {\r\n\t\treturn [null, JSON.stringify({status: 'error', error: 'Job id is required in URL'})];\r\n\t}\r\n\tvar jobSeparation = '✔️';\r\n\tvar input = null;\r\n\tvar result = { status: 'did_nothing', name: '', sheets_to_create: [] };\r\n\ttry {\r\n\t\tinput = JSON.parse(req.body);\r\n\r\n\t\t/* keep a black-list of fields that need to be excluded */\r\n\t\t/* all others are dumped into the file */\r\n\t\tvar ignored = ['front', 'back', 'date', 'time', 'status', 'previewfront', 'previewback', 'sheetnumber'];\r\n\t\tif (!doc) {\r\n\t\t\t/* create new job doc */\r\n\t\t\tdoc = { front: [], back: [], type: 'job' };\r\n\t\t}\r\n\t\tObject.keys(input).forEach(function (keyName) {\r\n\t\t\tif (ignored.indexOf(keyName) === -1) {\r\n\t\t\t\tdoc[keyName] = input[keyName];\r\n\t\t\t\t/* () value stands to empty */\r\n\t\t\t\tif (input[keyName] === '()') {\r\n\t\t\t\t\tdoc[keyName] = '';\r\n\t\t\t\t}\r\n\t\t\t}\r\n\t\t});\r\n\r\n\t\t/* setup sheet */\r\n\t\tvar number = input.sheetnumber;\r\n\t\tvar sheetsAdded = [];\r\n\t\tvar sides = ['front', 'back'];\r\n\t\tsides.forEach(function (side) {\r\n\t\t\tif (input[side].length) {\r\n\t\t\t\tvar oneSheet = { sheetnumber: number, units: [] };\r\n\t\t\t\toneSheet.units = input[side].map(function (unit) {\r\n\t\t\t\t\treturn {\r\n\t\t\t\t\t\tname: unit.name,\r\n\t\t\t\t\t\tcode: unit.code,\r\n\t\t\t\t\t\trgb: unit.rgb\r\n\t\t\t\t\t}\r\n\t\t\t\t});\r\n\t\t\t\t/* find if sheet+side combination is already in */\r\n\t\t\t\tvar existingSheet = doc[side].findIndex(function (sheet) {\r\n\t\t\t\t\treturn (number === sheet.sheetnumber);\r\n\t\t\t\t});\r\n\t\t\t\t\r\n\t\t\t\tif (existingSheet > -1) {\r\n\t\t\t\t\t/* overwrite existing sheet with new data */\r\n\t\t\t\t\tdoc[side][existingSheet] = oneSheet;\r\n\t\t\t\t} else {\r\n\t\t\t\t\tdoc[side].push(oneSheet);\r\n\t\t\t\t}\r\n\r\n\t\t\t\t/* always keep sheets sorted */\r\n\t\t\t\tdoc[side].sort(function (a, b) {\r\n\t\t\t\t\treturn (a.sheetnumber > b.sheetnumber ? 1 : -1);\r\n\t\t\t\t});\r\n\r\n\t\t\t\tsheetsAdded.push(doc._id + \tjobSeparation +'s:' + Array.from(side)[0].toUpperCase() + jobSeparation + 'n:' + number);\r\n\t\t\t}\r\n\t\t});\r\n\r\n\t\tresult.status = 'job_created';\r\n\t\tresult.name = doc._id;\r\n\t\tdoc.pdf4preview = (input.pdf4preview) ? input.pdf4preview : [];\r\n\t\tresult.sheets_to_create = sheetsAdded;\r\n\t\tdoc.pressname = input.pressname;\r\n\t\tdoc.pressid = input.pressid;\r\n\t\tdoc.towerid = input.towerid;\r\n\t\tdoc.deleted = false;\r\n\t\tdoc.done = false;\r\n\t\tdoc._attachments = {};\r\n\r\n\t} catch (e) {\r\n\t\treturn [null, JSON.stringify({status: 'error', error: e.message})];\r\n\t}\r\n\r\n\treturn [doc, JSON.stringify(result)];\r\n}""},""language"": ""javascript""}";
            try
            {

                if (Get_Couch_rev(enumTypeConnection.Client, enumTypeDB.final2Job, "_design/plot").Count() > 0) return;

                //create web request
                HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}", DBAddress(enumTypeConnection.Client), Final2JobsName, "_design/plot"));
                req_responseDB.Timeout = requestTimeout;
                req_responseDB.Method = "PUT";
                req_responseDB.ContentType = "application/json";
                req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                //encode credentials
                string auth = "inkzone:<password>";
                auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                auth = "Basic " + auth;
                req_responseDB.Headers.Add("AUTHORIZATION", auth);

                //insert on database
                string var_body = req_body;
                byte[] req_data = Encoding.UTF8.GetBytes(var_body);
                req_responseDB.ContentLength = req_data.Length;
                using (Stream stream = req_responseDB.GetRequestStream())
                {
                    stream.Write(req_data, 0, req_data.Length);
                }

                //get db response
                string postreqreaderDB;
                using (WebResponse response = req_responseDB.GetResponse())
                    postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                if (postreqreaderDB.IndexOf("error") > 0)
                {
                    LogFiles.SaveLogFile("postdesgDB " + postreqreaderDB, 2);
                }
            }
            catch (Exception ex)
            {
                LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
            }

            return;
        }

        /// <summary>
        /// Sets how many revisions the client's sliced-jobs database keeps by PUTting the bare
        /// number as the body; for example, 10 is sent as the text 10. It runs without oLockDB and
        /// returns "rev" when the reply contains "ok", or an empty string otherwise or on failure.
        /// </summary>
        static public string SET_RevLimit_Couch(int _limit)
        {
            string sRevision = string.Empty;
            try
            {
                //create web request
                HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}", DBAddress(enumTypeConnection.Client), SlicedJobsName, "_revs_limit"));
                req_responseDB.Timeout = requestTimeout;
                req_responseDB.Method = "PUT";
                req_responseDB.ContentType = "application/json";
                req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                //encode credentials
                string auth = "inkzone:<password>";
                auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                auth = "Basic " + auth;
                req_responseDB.Headers.Add("AUTHORIZATION", auth);

                //insert on database
                string var_body = _limit.ToString();
                byte[] req_data = Encoding.UTF8.GetBytes(var_body);
                req_responseDB.ContentLength = req_data.Length;
                using (Stream stream = req_responseDB.GetRequestStream())
                {
                    stream.Write(req_data, 0, req_data.Length);
                }

                //get db response
                string postreqreaderDB;
                using (WebResponse response = req_responseDB.GetResponse())
                    postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                if (postreqreaderDB.IndexOf("error") > 0)
                {
                    LogFiles.SaveLogFile("postlimDB " + postreqreaderDB, 2);
                }

                // The literal "rev" is only a success marker, shared with the other write methods,
                // and is not a revision id.
                if (postreqreaderDB.IndexOf("\"ok\"") > 0) sRevision = "rev";
            }
            catch (Exception ex)
            {
                LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                sRevision = string.Empty;
            }

            return sRevision;
        }

        /// <summary>
        /// Asks the client's sliced-jobs database to compact itself through a POST with no body.
        /// CouchDB accepts the request and compacts in the background, so the "rev" marker means
        /// only that the request was accepted. The _compact endpoint requires the application/json
        /// content type, which is why the header is set even without a body.
        /// </summary>
        static public string Compact_Couch()
        {
            string sRevision = string.Empty;
            lock (oLockDB)
            {
                try
                {
                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}", DBAddress(enumTypeConnection.Client), SlicedJobsName, "_compact"));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "POST";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //get db response
                    string postreqreaderDB;
                    using (WebResponse response = req_responseDB.GetResponse())
                        postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    if (postreqreaderDB.IndexOf("error") > 0)
                    {
                        LogFiles.SaveLogFile("post setLinitDB: " + postreqreaderDB, 2);
                    }

                    if (postreqreaderDB.IndexOf("\"ok\"") > 0) sRevision = "rev";
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile("failed post setLimitDB " + ex.ToString(), (int)LogfileType.Error);
                    sRevision = string.Empty;
                }
            }
            return sRevision;
        }

        /// <summary>
        /// Lists every database name from a fixed local address instead of DBAddress, passing each
        /// name through ReplaceSpecialCharacters. _all_dbs answers with a JSON array of strings, so
        /// looping over the dynamic result yields strings.
        /// </summary>
        static public List<string> GetDataBaseList()
        {
            List<string> lDB = new List<string>();
            try
            {
                HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create("http://localhost:5984/_all_dbs");
                req_responseDB.Method = "GET";
                req_responseDB.ContentType = "application/json";
                req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";
                string auth = "inkzone:<password>";
                auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                auth = "Basic " + auth;
                req_responseDB.Headers.Add("AUTHORIZATION", auth);
                dynamic dynResultDB;
                using (WebResponse response = req_responseDB.GetResponse())
                    dynResultDB = JsonConvert.DeserializeObject(new StreamReader(response.GetResponseStream()).ReadToEnd(), Tools.jsonSettings);
                foreach (string _doc in dynResultDB)
                {
                    string sDB = _doc;
                    lDB.Add(sDB.ReplaceSpecialCharacters());
                }
            }
            catch (Exception ex)
            {
                LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                // Clearing the list means a failure partway through the loop still returns an
                // empty list, never a partial one.
                lDB.Clear();
                return lDB;
            }

            return lDB;
        }

        /// <summary>
        /// Deletes a document after fetching its current revision, which CouchDB requires as ?rev=
        /// on DELETE. When no revision is found, because the document is absent or the lookup
        /// failed, it returns without sending a request. urlEncode applies to both the lookup and
        /// the delete, so "job 1" becomes job+1 in both URLs. The reply body is read but not
        /// examined; failures arrive as exceptions and are logged.
        /// </summary>
        static public void DeleteJob(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName, bool urlEncode = false)
        {
            lock (oLockDB)
            {
                try
                {
                    string sDBName = SlicedJobsName;
                    if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;
                    if (_DBType == enumTypeDB.final2Job) sDBName = Final2JobsName;

                    string rev = Get_Couch_rev(_conn, _DBType, _jobName, urlEncode);
                    if (rev == string.Empty) return;
                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}?rev={3}", DBAddress(_conn), sDBName, urlEncode?HttpUtility.UrlEncode(_jobName):_jobName, rev));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "DELETE";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //get db response
                    string postreqreaderDB;
                    using (WebResponse response = req_responseDB.GetResponse())
                        postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();

                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile("Failed delete job! " + ex.Message, (int)LogfileType.Error);
                }
            }
        }

        /// <summary>
        /// POSTs _json to the sliced-jobs database, or for finalJob to the load-or-update-job
        /// update handler in FinalJobsName. _jobName and _attribute are appended straight after the
        /// database path, with no separator between them. With both empty, the POST goes to the
        /// database root, where CouchDB creates a document with a generated id.
        /// </summary>
        static public string POST_Couch(string _json, enumTypeConnection _conn, enumTypeDB _DBType, string _jobName = "", string _attribute = "")
        {
            string sRevision = string.Empty;
            lock (oLockDB)
            {
                try
                {

                    string sDBName = SlicedJobsName;
                    if (_DBType == enumTypeDB.finalJob) sDBName = "inkzone-prepress/_design/jobs/_update/load-or-update-job";
                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}{3}", DBAddress(_conn), sDBName, _jobName, _attribute));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "POST";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";


                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //insert on database
                    string var_body = _json;
                    byte[] req_data = Encoding.UTF8.GetBytes(var_body);
                    req_responseDB.ContentLength = req_data.Length;
                    using (Stream stream = req_responseDB.GetRequestStream())
                    {
                        stream.Write(req_data, 0, req_data.Length);
                    }


                    //get db response
                    string postreqreaderDB;
                    using (WebResponse response = req_responseDB.GetResponse())
                        postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    if (postreqreaderDB.IndexOf("error") > 0)
                    {
                        LogFiles.SaveLogFile("postDB " + postreqreaderDB, 2);
                    }

                    // A document write reply carries "rev":..., so this marks success. An
                    // update-handler reply counts only if its own body mentions rev somewhere
                    // after its first character.
                    if (postreqreaderDB.IndexOf("rev") > 0) sRevision = "rev";
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    sRevision = string.Empty;
                }
            }
            return sRevision;
        }

        /// <summary>
        /// Uses the same URL rules and result marker as POST_Couch but sends PUT. Writing the
        /// database directly then needs a document id in _jobName. No revision is added here, so
        /// replacing an existing document works only if _json carries its _rev or _attribute adds
        /// one.
        /// </summary>
        static public string PUT_Couch(string _json, enumTypeConnection _conn, enumTypeDB _DBType, string _jobName = "", string _attribute = "")
        {
            string sRevision = string.Empty;
            lock (oLockDB)
            {
                try
                {

                    string sDBName = SlicedJobsName;
                    if (_DBType == enumTypeDB.finalJob) sDBName = "inkzone-prepress/_design/jobs/_update/load-or-update-job";
                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}{3}", DBAddress(_conn), sDBName, _jobName, _attribute));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "PUT";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";


                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //insert on database
                    string var_body = _json;
                    byte[] req_data = Encoding.UTF8.GetBytes(var_body);
                    req_responseDB.ContentLength = req_data.Length;
                    using (Stream stream = req_responseDB.GetRequestStream())
                    {
                        stream.Write(req_data, 0, req_data.Length);
                    }


                    //get db response
                    string postreqreaderDB;
                    using (WebResponse response = req_responseDB.GetResponse())
                        postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    if (postreqreaderDB.IndexOf("error") > 0)
                    {
                        LogFiles.SaveLogFile("putDB " + postreqreaderDB, 2);
                    }

                    if (postreqreaderDB.IndexOf("rev") > 0) sRevision = "rev";
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    sRevision = string.Empty;
                }
            }
            return sRevision;
        }

        /// <summary>
        /// Calls the named update handler of _design/config in the sliced-jobs database for
        /// _docName, with an empty POST body. When _KeyName is set, one query pair is appended: key
        /// printed and value true give /_design/config/_update/name/doc?printed=true. Neither the
        /// key nor the value is URL-encoded.
        /// </summary>
        static public string POST_Couch_UpdatesDoc(enumTypeConnection _conn, string _docName, string _updateName, string _KeyName = "", string _value = "", bool _retry = true)
        // _KeyName="" , informaţiile sunt preluate dintr-un document JSON, ex {"printed":false}
        // _KeyName="dp147", informaţiile sunt preluate dîn valoarea transmisă, la fel pentru _Value
        {
            string sRevision = string.Empty;
            lock (oLockDB)
            {
                try
                {
                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/_design/config/_update/{2}/{3}{4}", DBAddress(_conn), SlicedJobsName, _updateName, _docName, (_KeyName == "" ? "" : "?" + _KeyName + "=" + _value)));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "POST";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //get db response
                    string postreqreaderDB;
                    using (WebResponse response = req_responseDB.GetResponse())
                        postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    if (postreqreaderDB.IndexOf("error") > 0)
                    {
                        LogFiles.SaveLogFile("postupDB " + postreqreaderDB, 2);
                        // On an error reply the call is repeated once with _retry false, which
                        // stops further recursion. The nested call re-enters oLockDB on this
                        // thread and its result is discarded, so the returned marker reflects only
                        // the first reply.
                        if (_retry) POST_Couch_UpdatesDoc(_conn, _docName, _updateName, _KeyName, _value, false);
                    }
                    if (postreqreaderDB.IndexOf("rev") > 0) sRevision = "rev";
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    sRevision = string.Empty;
                }
            }
            return sRevision;
        }

        /// <summary>
        /// Replaces a whole document with PUT through WebClient. It adds ?rev= with the current
        /// revision when the document exists, so the write is accepted as an update, and leaves it
        /// out when the document is new. Returns 0 on success and -1 on an error reply or
        /// exception. It takes no lock itself; only the revision lookup inside it is locked.
        /// </summary>
        static public int UPDATE_Couch(string _json, enumTypeConnection _conn, enumTypeDB _DBType, string _jobName)
        {
            int retCode = -1;
            WebClient client = new WebClient();
            client.Credentials = new NetworkCredential("inkzone", "<password>");
            client.Headers.Add("Content-Type", "text/plain");
            client.Headers.Add("Accept", "application/json");

            // Removes an empty revision field, so {"_id":"J1","_rev":""} becomes {"_id":"J1"}; an
            // empty string is not a valid revision. A non-empty _rev in the body is left as it is.
            string s = @",""_rev"":""""";
            _json = _json.Replace(s, "");

            string recvString = "";
            try
            {
                string sDBName = SlicedJobsName;
                // For finalJob the URL targets the update handler, while Get_Couch_rev still reads
                // the revision from the document in FinalJobsName under the same name.
                if (_DBType == enumTypeDB.finalJob) sDBName = "inkzone-prepress/_design/jobs/_update/load-or-update-job";

                string sRevision = Get_Couch_rev(_conn, _DBType, _jobName);
                // Count() is the length of the revision text. An empty revision means the document
                // was not found or the lookup failed, and the PUT then goes out without ?rev= as a
                // create.
                if (sRevision.Count() > 0)
                {
                    s = string.Format("{0}/{1}/{2}?rev={3}", DBAddress(_conn), sDBName, HttpUtility.UrlEncode(_jobName), sRevision);
                }
                else
                {
                    s = string.Format("{0}/{1}/{2}", DBAddress(_conn), sDBName, HttpUtility.UrlEncode(_jobName));
                }

                byte[] body = Encoding.UTF8.GetBytes(_json);

                byte[] response = client.UploadData(s, "PUT", body);
                // The reply is decoded as ASCII only to search for the word error; any non-ASCII
                // text becomes ? and does not affect that search.
                recvString = Encoding.ASCII.GetString(response);
                if (recvString.IndexOf("error") > 0)
                {
                    LogFiles.SaveLogFile("updateDB " + recvString, 2);
                    return -1;
                }
                retCode = 0;
            }
            catch (Exception ex)
            {
                LogFiles.SaveLogFile("updateDBex: " + _DBType.ToString() + " " + _jobName + " " + recvString + "! " + ex.Message, (int)LogfileType.Error);
                retCode = -1;
            }
            return retCode;
        }

        /// <summary>
        /// PUTs a job or sheet body to the loadjob-plot or loadsheet-plot handler of the
        /// Final2JobsName database and returns the handler's lists through the ref parameters:
        /// sheets_to_create goes into _sheets and to_delete into _toDelete. Any other enumTypeDB
        /// value writes straight to that database's document. The ids returned in _sheets have the
        /// form loadsheet-plot expects as its document id.
        /// </summary>
        static public int UPDATE_Couch(string _json, enumTypeConnection _conn, enumTypeDB _DBType, string _jobName, ref List<string> _sheets, ref List<string> _toDelete)
        {
            int retCode = -1;
            WebClient client = new WebClient();
            client.Credentials = new NetworkCredential("inkzone", "<password>");
            client.Headers.Add("Content-Type", "text/plain");
            client.Headers.Add("Accept", "application/json");

            string s = @",""_rev"":""""";
            _json = _json.Replace(s, "");

            string recvString = "";
            try
            {
                string sDBName = Final2JobsName;
                if (_DBType == enumTypeDB.final2Job) sDBName = "inkzone-prepress-2/_design/plot/_update/loadjob-plot";
                if (_DBType == enumTypeDB.final2Sheet) sDBName = "inkzone-prepress-2/_design/plot/_update/loadsheet-plot";

                string sRevision = Get_Couch_rev(_conn, _DBType, _jobName);
                // For final2Sheet the revision is looked up in Final2JobsName under the sheet id
                // itself, which is the same id the handler receives after its name.
                if (sRevision.Count() > 0)
                {
                    s = string.Format("{0}/{1}/{2}?rev={3}", DBAddress(_conn), sDBName, _jobName, sRevision);
                }
                else
                {
                    s = string.Format("{0}/{1}/{2}", DBAddress(_conn), sDBName, _jobName);
                }

                byte[] body = Encoding.UTF8.GetBytes(_json);

                byte[] response = client.UploadData(s, "PUT", body);
                recvString = Encoding.UTF8.GetString(response);
                // Both lists are emptied before parsing, so a reply without these fields, or one
                // that fails to parse, leaves them empty rather than holding ids from an earlier
                // call. When a field is present, the ref is pointed at a new list instead of being
                // filled in place.
                _sheets.Clear();
                _toDelete.Clear();
                try
                {
                    dynamic dynObject = JsonConvert.DeserializeObject(recvString, Tools.jsonSettings);
                    // Through dynamic, a missing property of a parsed JObject yields null, which
                    // the checks rely on. A reply that is not a JSON object makes the access
                    // throw, and the empty catch swallows that.
                    if (dynObject.sheets_to_create != null) 
                    {
                        string sSheets = dynObject.sheets_to_create.ToString();
                        _sheets = JsonConvert.DeserializeObject<List<string>>(sSheets, Tools.jsonSettings);
                    }
                    if (dynObject.to_delete != null)
                    {
                        string sDelete = dynObject.to_delete.ToString();
                        _toDelete = JsonConvert.DeserializeObject<List<string>>(sDelete, Tools.jsonSettings);
                    }
                }
                catch(Exception) {}

                // The UTF-8 decode above is used for parsing, so the check-mark separator in sheet
                // ids survives. This second decode as ASCII only feeds the error check.
                recvString = Encoding.ASCII.GetString(response);
                if (recvString.IndexOf("error") > 0)
                {
                    LogFiles.SaveLogFile("updateDB " + recvString, 2);
                    return -1;
                }
                retCode = 0;
            }
            catch (Exception ex)
            {
                LogFiles.SaveLogFile("updateDBex: " + _DBType.ToString() + " " + _jobName + " " + recvString + "! " + ex.Message, (int)LogfileType.Error);
                retCode = -1;
            }
            return retCode;
        }

        /// <summary>
        /// Sets one field of an existing document to a boolean: "true" in any letter case gives
        /// true and any other text gives false, so "True" gives true and "yes" gives false. It
        /// reads the whole document, changes the field, serialises it back with its existing _rev
        /// and writes it through the first overload. All of this happens inside oLockDB, so other
        /// locked calls of this class wait until the write finishes. Returns -1 when the document
        /// cannot be read.
        /// </summary>
        static public int UPDATE_Couch(string _jobName, enumTypeConnection _conn, enumTypeDB _DBType, string _param, string _value)
        {
            int retCode = -1;
            lock (oLockDB)
            {
                string sJobContent = Get_Couch_content(_conn, _DBType, _jobName);
                if (sJobContent == "") return retCode;
                dynamic docJob = JsonConvert.DeserializeObject(sJobContent, Tools.jsonSettings);
                docJob[_param] = (_value.ToUpper() == "TRUE");
                sJobContent = JsonConvert.SerializeObject(docJob, Tools.jsonSettings);
                retCode = UPDATE_Couch(sJobContent, _conn, _DBType, _jobName);
            }
            return retCode;
        }

        /// <summary>
        /// Returns a document's current revision by GETting the whole document and cutting the
        /// value out of the text, or an empty string when it has none or the request fails. A 404
        /// for a missing document throws and is logged. finalJob maps to FinalJobsName, final2Job
        /// and final2Sheet to Final2JobsName, and everything else to the sliced-jobs database.
        /// </summary>
        static public string Get_Couch_rev(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName, bool urlEncode = false)
        {
            string sRevision = "";
            lock (oLockDB)
            {
                try
                {
                    string sDBName = SlicedJobsName;
                    if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;
                    if (_DBType == enumTypeDB.final2Job || _DBType == enumTypeDB.final2Sheet) sDBName = Final2JobsName;

                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}", DBAddress(_conn), sDBName, (urlEncode? HttpUtility.UrlEncode(_jobName):_jobName) ));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "GET";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //get db response
                    string postreqreaderDB;
                    using (WebResponse response = req_responseDB.GetResponse())
                        postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();

                    // The revision is found by scanning text, not by parsing JSON: from "_rev" it
                    // finds the next colon, then the opening and closing quotes of the value. For
                    // example, {"_id":"J1","_rev":"4-ab12"} yields 4-ab12. If no closing quote
                    // follows, the result stays empty.
                    int splitCount = postreqreaderDB.IndexOf("_rev");
                    if (splitCount > 0)
                    {
                        int poz1 = postreqreaderDB.IndexOf(":", splitCount);
                        int poz2 = 0;
                        if (poz1 >= 0)
                        {
                            poz2 = postreqreaderDB.IndexOf("\"", poz1 + 1);
                            if (poz2 >= 0)
                            {
                                int poz3 = postreqreaderDB.IndexOf("\"", poz2 + 1);
                                if (poz3 > poz2)
                                {
                                    sRevision = postreqreaderDB.Substring(poz2 + 1, poz3 - poz2 - 1);
                                }
                            }
                        }
                    }
                }
                catch
                {
                    LogFiles.SaveLogFile("No revision! Document not exists!", (int)LogfileType.Error);
                    sRevision = "";
                }
            }
            return sRevision;
        }

        /// <summary>
        /// Uploads front and back preview files as attachments of one document; an empty path skips
        /// that side. Attachments are named N_front.png and N_back.png for a sheet number N of zero
        /// or more, so sheet 2 gives 2_front.png, and front.png and back.png when the number is
        /// negative. Returns 0, or -1 if reading a file or an upload throws.
        /// </summary>
        static public int PNG_Couch(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName, int _sheetNumber, string _FPng, string _BPng)
        {
            int retCode = -1;
            lock (oLockDB)
            {
                try
                {
                    string sDBName = SlicedJobsName;
                    if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;

                    // Count() here is the length of the path string, so an empty path skips the
                    // upload for that side.
                    if (_FPng.Count() > 0)
                    {
                        string sRev = CouchDB.Get_Couch_rev(_conn, _DBType, _jobName);
                        WebClient client = new WebClient();
                        client.Credentials = new NetworkCredential("inkzone", "<password>");
                        client.Headers.Add("Content-Type", "image/png");

                        string s = "front.png";
                        if (_sheetNumber >= 0) s = string.Format("{0}_front.png", _sheetNumber);

                        string fqUrl = string.Format("{0}/{1}/{2}/{3}?rev={4}", DBAddress(_conn), sDBName, _jobName, s, sRev);
                        byte[] imageAsByteArray = File.ReadAllBytes(_FPng);
                        client.UploadData(fqUrl, "PUT", imageAsByteArray);
                    }

                    if (_BPng.Count() > 0)
                    {
                        // The revision is fetched again because the front upload created a new
                        // document revision, and an upload quoting the old one would be refused.
                        string sRev = CouchDB.Get_Couch_rev(_conn, _DBType, _jobName);
                        WebClient client = new WebClient();
                        client.Credentials = new NetworkCredential("inkzone", "<password>");
                        client.Headers.Add("Content-Type", "image/png");

                        string s = "back.png";
                        if (_sheetNumber >= 0) s = string.Format("{0}_back.png", _sheetNumber);

                        string fqUrl = string.Format("{0}/{1}/{2}/{3}?rev={4}", DBAddress(_conn), sDBName, _jobName, s, sRev);
                        byte[] imageAsByteArray = File.ReadAllBytes(_BPng);
                        client.UploadData(fqUrl, "PUT", imageAsByteArray);
                    }

                    retCode = 0;
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    retCode = -1;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Uploads one PNG byte array as an attachment whose lower-cased name is built from the
        /// sheet, side and _pngName. ALL.PNG in any case gives N_side.png; any other name gives
        /// N_side_name.png, so sheet 2, side Front and name K give 2_front_k.png. A supplied
        /// _revision skips the lookup. With no revision found it returns -2; an empty array or
        /// empty name sends nothing and returns 0.
        /// </summary>
        static public int PNG_Couch(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName, int _sheetNumber, string _side, string _pngName, byte[] _png, bool _reverse, string _revision = "")
        {
            int retCode = -1;
            lock (oLockDB)
            {
                try
                {
                    
                    string sDBName = SlicedJobsName;
                    if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;

                    if (_png.Count() > 0 && _pngName != string.Empty)
                    {
                        string sRev = _revision;
                        if(sRev=="")sRev=CouchDB.Get_Couch_rev(_conn, _DBType, _jobName);
                        if (sRev.Length < 1) return -2;
                        else
                        {
                            WebClient client = new WebClient();
                            client.Credentials = new NetworkCredential("inkzone", "<password>");
                            client.Headers.Add("Content-Type", "image/png");

                            string s;
                            if (_pngName.ToUpper() == "ALL.PNG") s = string.Format("{0}_{1}.png", _sheetNumber, _side);
                            else s = string.Format("{0}_{1}_{2}.png", _sheetNumber, _side, _pngName);

                            string fqUrl = string.Format("{0}/{1}/{2}/{3}?rev={4}", DBAddress(_conn), sDBName, _jobName, s.ToLower(), sRev);

                            // RotateFlip works on a decoded Image, so the bytes are decoded,
                            // turned 180 degrees without a flip, and converted back to a byte
                            // array by ImageConverter before the upload.
                            if (_reverse)
                            {
                                Image img = Image.FromStream(new MemoryStream(_png), true);
                                img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                ImageConverter converter = new ImageConverter();
                                _png = (byte[])converter.ConvertTo(img, typeof(byte[]));
                            }
                            client.UploadData(fqUrl, "PUT", _png);
                        }
                        retCode = 0;
                    }
                    retCode = 0;
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    retCode = -1;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Uploads one attachment under _pngName in lower case, so Preview.PNG is stored as
        /// preview.png. It returns the attachment URL without the revision, which can later be used
        /// to fetch the attachment. It returns "Invalid document revision!" when no revision is
        /// known, and an empty string for empty input or any exception. Here final2Sheet maps to
        /// Final2JobsName, and the revision lookup with the same type reads that same database.
        /// </summary>
        static public string PNG_Couch(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName, string _pngName, byte[] _png, bool _reverse = false, string _revision="")
        {
            string sResult = "";
            lock (oLockDB)
            {
                try
                {

                    string sDBName = SlicedJobsName;
                    if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;
                    if (_DBType == enumTypeDB.final2Sheet) sDBName = Final2JobsName;

                    if (_png.Count() > 0 && _pngName != string.Empty)
                    {
                        string sRev = _revision;
                        if (sRev == "") sRev = CouchDB.Get_Couch_rev(_conn, _DBType, _jobName);
                        if (sRev.Length < 1) sResult = "Invalid document revision!";
                        else
                        {
                            WebClient client = new WebClient();
                            client.Credentials = new NetworkCredential("inkzone", "<password>");
                            client.Headers.Add("Content-Type", "image/png");

                            string s = _pngName;

                            string fqUrl = string.Format("{0}/{1}/{2}/{3}?rev={4}", DBAddress(_conn), sDBName, _jobName, s.ToLower(), sRev);
                            sResult = string.Format("{0}/{1}/{2}/{3}", DBAddress(_conn), sDBName, _jobName, s.ToLower());

                            if (_reverse)
                            {
                                Image img = Image.FromStream(new MemoryStream(_png), true);
                                img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                ImageConverter converter = new ImageConverter();
                                _png = (byte[])converter.ConvertTo(img, typeof(byte[]));
                            }
                            client.UploadData(fqUrl, "PUT", _png);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    sResult = "";
                }
            }
            return sResult;
        }

        /// <summary>
        /// Overwrites an existing document with _json, using the current revision as ?rev=; the job
        /// name is not URL-encoded. It returns -2 when no revision is found, so unlike UPDATE_Couch
        /// it never creates a document. After the PUT it returns 0, and -1 on an exception; the
        /// reply body is not examined.
        /// </summary>
        static public int Update_Couch(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName, string _json)
        {
            int retCode = -1;
            lock (oLockDB)
            {
                string sDBName = SlicedJobsName;
                if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;

                try
                {
                    string sRev = CouchDB.Get_Couch_rev(_conn, _DBType, _jobName);
                    if (sRev.Count() > 0)
                    {
                        WebClient client = new WebClient();
                        client.Credentials = new NetworkCredential("inkzone", "<password>");
                        client.Headers.Add("Content-Type", "text/plain");
                        client.Headers.Add("Accept", "application/json");

                        // The placeholders are out of order: {2} is the host, {3} the database,
                        // {0} the job and {1} the revision, giving host/db/job?rev=rev.
                        string s = string.Format("{2}/{3}/{0}?rev={1}", _jobName, sRev, DBAddress(_conn), sDBName);
                        byte[] body = Encoding.UTF8.GetBytes(_json);

                        byte[] response = client.UploadData(s, "PUT", body);
                        retCode = 0;
                    }
                    else
                    {
                        retCode = -2;
                    }
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    retCode = -1;
                }
            }
            return retCode;
        }

        /// <summary>
        /// Returns the raw JSON of one document, or an empty string on failure. The name is
        /// URL-encoded, so an id such as a/b is requested as a%2fb and stays a single path segment.
        /// This is one of the two methods that map commands to CommandsDB.
        /// </summary>
        static public string Get_Couch_content(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName)
        {
            string sReturned = "";
            lock (oLockDB)
            {
                string sDBName = SlicedJobsName;
                if (_DBType == enumTypeDB.final2Job) sDBName = Final2JobsName;
                else if (_DBType == enumTypeDB.final2Sheet) sDBName = Final2JobsName;
                else if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;
                else if (_DBType == enumTypeDB.commands) sDBName = CommandsDB;
                try { 
                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}", DBAddress(_conn), sDBName, HttpUtility.UrlEncode(_jobName) ));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "GET";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //get db response
                    using (WebResponse response = req_responseDB.GetResponse())
                        sReturned = new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString() +  string.Format(" ## {0}/{1}/{2}", DBAddress(_conn), sDBName, _jobName), (int)LogfileType.Error);
                    sReturned = "";
                }
            }
            return sReturned;
        }

        /// <summary>
        /// Queries the timestamps view of the database's _design/jobs document, with key set to the
        /// job name in quotes, and returns the raw view JSON or an empty string. The name is
        /// inserted without encoding. final2Sheet is not tested here and falls back to the
        /// sliced-jobs database.
        /// </summary>
        static public string Get_Couch_AllSheetDocuments(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName)
        {
            string sReturned = "";
            lock (oLockDB)
            {
                string sDBName = SlicedJobsName;
                if (_DBType == enumTypeDB.final2Job) sDBName = Final2JobsName;
                else if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;
                else if (_DBType == enumTypeDB.commands) sDBName = CommandsDB;
                try {
                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/_design/jobs/_view/timestamps?key=\"{2}\"", DBAddress(_conn), sDBName, _jobName ));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "GET";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //get db response
                    using (WebResponse response = req_responseDB.GetResponse())
                        sReturned = new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    sReturned = "";
                }
            }
            return sReturned;
        }
        
        /// <summary>
        /// Downloads an attachment and decodes it into a Bitmap. It returns null on any failure,
        /// including a body that does not decode as an image. The MemoryStream is not disposed
        /// because a Bitmap built from a stream needs that stream open for the Bitmap's lifetime;
        /// the caller owns the returned Bitmap.
        /// </summary>
        static public Bitmap Get_Couch_Image(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName, string _pngName)
        {
            Bitmap bitmap =null;
            lock (oLockDB)
            {
                string sDBName = SlicedJobsName;
                if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;
                if (_DBType == enumTypeDB.final2Job) sDBName = Final2JobsName;
                try
                {
                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}/{3}", DBAddress(_conn), sDBName, _jobName, _pngName));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "GET";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //get db response
                    var response = (HttpWebResponse)req_responseDB.GetResponse();
                    MemoryStream image = new MemoryStream();
                    response.GetResponseStream().CopyTo(image);
                    response.Close();
                    bitmap = new Bitmap(image);
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    bitmap = null;
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Downloads an attachment as raw bytes, or returns null on failure. Besides the WebClient
        /// credentials, an explicit Basic header is added, so the first request is already
        /// authenticated instead of waiting for a 401 challenge before the credentials are sent.
        /// </summary>
        static public byte[] Get_Couch_Zip(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName, string _zipName)
        {
            byte[] zip = null;
            lock (oLockDB)
            {
                string sDBName = SlicedJobsName;
                if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;
                try
                {
                    string fqUrl = string.Format("{0}/{1}/{2}/{3}", DBAddress(_conn), sDBName, _jobName, _zipName);
                    WebClient client = new WebClient()
                    {
                        Credentials = new NetworkCredential("inkzone", "<password>"),
                        Headers =
                {
                    { "Content-Type", "application/x-zip-compressed" },
                    { "Accept", "application/json" }
                }
                    };
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    client.Headers.Add("Authorization", auth);

                    zip = client.DownloadData(fqUrl);
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    zip = null;
                }
            }
            return zip;
        }

        /// <summary>
        /// Looks up a spot colour's rgb array through the inktargets_by_name view after
        /// upper-casing the name and removing spaces, so "Warm Red 2" becomes WARMRED2. Only the
        /// first row is used, and only when its rgb has exactly three entries. In every other case
        /// the preset triple is returned, including when no row exists, because rows[0] then throws
        /// and is logged. The database is named in the URL and not chosen through enumTypeDB.
        /// </summary>
        static public string[] Get_CouchRGB(enumTypeConnection _conn, string _spot)
        {
            string[] result = new string[] {"162","212","165"};
            lock (oLockDB)
            {
                try
                {
      
                    // Host and port are picked the same way DBAddress picks them, because this URL
                    // is built by hand.
                    string ipAddress = ConfigFile.ServerIPAddress;
                    string Port = ConfigFile.ServerPort;
                    if (_conn == enumTypeConnection.Client)
                    {
                        ipAddress = ConfigFile.ClientIPAddress;
                        Port = ConfigFile.ClientPort;
                    }
                    _spot = _spot.ToUpper().Replace(" ", "");
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("http://{0}:{1}/inkzone-spots/_design/config/_view/inktargets_by_name?key=\"{2}\"&include_docs=true", ipAddress, Port, _spot));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "GET";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);
                    dynamic dynResultDB;
                    using (WebResponse response = req_responseDB.GetResponse())
                        dynResultDB = JsonConvert.DeserializeObject(new StreamReader(response.GetResponseStream()).ReadToEnd(), Tools.jsonSettings);

                    // rows[0].doc is present because include_docs=true makes each view row carry
                    // its full document.
                    dynamic dyn = dynResultDB.rows[0].doc;
                    dyn = dyn.rgb;
                    if (dyn.Count == 3)
                    {
                        result[0] = dyn[0].ToString();
                        result[1] = dyn[1].ToString();
                        result[2] = dyn[2].ToString();
                    }
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the raw, unparsed JSON of the inktargets_rgb view from the calibration-curves
        /// database on the chosen host, or an empty string on failure.
        /// </summary>
        static public string GetJson_AllSpots4RGB(enumTypeConnection _conn)
        {
            string sResult = string.Empty;
            lock (oLockDB)
            {
                string ipAddress = ConfigFile.ServerIPAddress;
                string Port = ConfigFile.ServerPort;
                if (_conn == enumTypeConnection.Client)
                {
                    ipAddress = ConfigFile.ClientIPAddress;
                    Port = ConfigFile.ClientPort;
                }
                try
                {
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("http://{0}:{1}/inkzone-calibration-curves/_design/curves/_view/inktargets_rgb", ipAddress, Port));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "GET";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);
                    using (WebResponse response = req_responseDB.GetResponse())
                        sResult = new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    sResult = string.Empty;
                    return sResult;
                }
            }
            return sResult;
        }

        /// <summary>
        /// Reads a view of _design/config, optionally filtered by a keys list. Each parameter is
        /// quoted and joined, then the trailing comma is removed, so A and B give ?keys=["A","B"].
        /// An empty list gives no query and the whole view is returned. Values are neither escaped
        /// nor URL-encoded, and _params must not be null because ForEach runs outside the try. Only
        /// finalJob changes the database.
        /// </summary>
        static public string GetJson_View(enumTypeConnection _conn, enumTypeDB _DBType, string _viewName, List<string> _params)
        {
            string sResult = string.Empty;
            lock (oLockDB)
            {
                string sDBName = SlicedJobsName;
                if (_DBType == enumTypeDB.finalJob) sDBName = FinalJobsName;
                string sParam = "";
                _params.ForEach(el => { sParam = sParam + "\"" + el + "\","; });
                if (sParam.Length > 0 && sParam[sParam.Length - 1] == ',') sParam = sParam.Substring(0, sParam.Length - 1);
                string sURL = string.Format("{0}/{1}/_design/config/_view/{2}{3}", CouchDB.DBAddress(_conn), sDBName, _viewName, sParam == "" ? "" : "?keys=[" + sParam + "]");
                try
                {
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(sURL);
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "GET";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);
                    using (WebResponse response = req_responseDB.GetResponse())
                        sResult = new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
                catch (Exception ex)
                {
                    // The URL is logged on its own line before the exception, so the exact keys
                    // that were requested can be seen.
                    LogFiles.SaveLogFile(sURL, (int)LogfileType.Error);
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    sResult = string.Empty;
                    return sResult;
                }
            }
            return sResult;
        }

        /// <summary>
        /// Takes a complete URL from the caller, not a database name, and sends the GET without
        /// oLockDB. A 404 makes GetResponse throw a WebException, so the not-found case comes out
        /// of the catch.
        /// </summary>
        static public int ExistsDB(string _webRequest)
        {
            int result = 1;
            /* If doesn't exist database (404) return code -1 otherwise return code 0*/
            /*error codes -1 = not exist database or other error ; 1 = error in the answer */
            try
            {
                HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(_webRequest);
                req_responseDB.Timeout = requestTimeout;
                req_responseDB.Method = "GET";
                req_responseDB.ContentType = "application/json";
                req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";
                string auth = "inkzone:<password>";
                auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                auth = "Basic " + auth;
                req_responseDB.Headers.Add("AUTHORIZATION", auth);
                string postreqreaderDB;
                using (WebResponse response = req_responseDB.GetResponse())
                    postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                if (postreqreaderDB.IndexOf("error") > 0)
                {
                    LogFiles.SaveLogFile("postexDB " + postreqreaderDB, 2);
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            catch (Exception ex)
            {
                LogFiles.SaveLogFile(string.Format("existdb: {0} ; {1}",_webRequest, ex.ToString()), (int)LogfileType.Error);
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// PUTs to the caller's full URL, which creates a database at that path. An existing
        /// database answers 412, which throws and returns false, so false does not separate
        /// "already exists" from other failures.
        /// </summary>
        static public bool CreateDB(string _webRequest)
        {
            bool result = false;

            try
            {
                //create web request
                HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(_webRequest);
                req_responseDB.Timeout = requestTimeout;
                req_responseDB.Method = "PUT";
                req_responseDB.ContentType = "application/json";
                req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                //encode credentials
                string auth = "inkzone:<password>";
                auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                auth = "Basic " + auth;
                req_responseDB.Headers.Add("AUTHORIZATION", auth);

                //get db response
                string postreqreaderDB;
                using (WebResponse response = req_responseDB.GetResponse())
                    postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                if (postreqreaderDB.IndexOf("error") > 0)
                {
                    LogFiles.SaveLogFile("postcrDB " + postreqreaderDB, 2);
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
              
                LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// PUTs the _security object of the database at the given URL with empty admin and member
        /// name and role lists. In CouchDB this leaves no per-database admin or member restriction.
        /// Returns true when the reply has no error text; error replies are not logged here.
        /// </summary>
        static public bool SecurityDB(string _webRequest)
        {
            bool result = false;
            try
            {
                //create web request
                HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/_security", _webRequest));
                req_responseDB.Timeout = requestTimeout;
                req_responseDB.Method = "PUT";
                req_responseDB.ContentType = "application/json";
                req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                //encode credentials
                string auth = "inkzone:<password>";
                auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                auth = "Basic " + auth;
                req_responseDB.Headers.Add("AUTHORIZATION", auth);

                //insert on database
                string var_body = "{\"admins\":{ \"names\":[],\"roles\":[]},\"members\":{\"names\": [],\"roles\":[]}}";
                byte[] req_data = Encoding.UTF8.GetBytes(var_body);
                req_responseDB.ContentLength = req_data.Length;
                using (Stream stream = req_responseDB.GetRequestStream())
                {
                    stream.Write(req_data, 0, req_data.Length);
                }

                string postreqreaderDB;
                using (WebResponse response = req_responseDB.GetResponse())
                    postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                if (postreqreaderDB.IndexOf("error") > 0)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                LogFiles.SaveLogFile("failed create db " + ex.ToString(), (int)LogfileType.Error);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Reads a document from the server host and, only if it already has a status field, sets
        /// status to _status and writes it back through UPDATE_Couch. Through dynamic, a missing
        /// status on the parsed JObject is null, so such documents are left untouched and -1 is
        /// returned. -1 is also returned when the document cannot be read.
        /// </summary>
        static public int UPDATE_Couch_ServerStatus(string _jobName, enumTypeDB _DBType, string _param, string _status, string _errors = "")
        {
            int retCode = -1;
            lock (oLockDB)
            {
                string sJobContent = Get_Couch_content(enumTypeConnection.Server, _DBType, _jobName);
                if (sJobContent == "") return retCode;
                dynamic docJob = JsonConvert.DeserializeObject(sJobContent, Tools.jsonSettings);
                if (docJob.status != null)
                {
                    docJob.status = _status;
                    // With _errors empty, any errors value already in the document is kept.
                    if (_errors != "") docJob.errors = _errors;
                    sJobContent = JsonConvert.SerializeObject(docJob, Tools.jsonSettings);
                    retCode = UPDATE_Couch(sJobContent, enumTypeConnection.Server, _DBType, _jobName);
                }
            }
            return retCode;
        }

        /// <summary>
        /// Calls the update_pdf4preview handler of _design/jobs, with the preview name and path as
        /// URL-encoded query values and no body. FinalJobsName is used unless _DBType is
        /// final2Sheet. Returns 0 on success, -1 when the reply mentions error or found, and -2 on
        /// an exception.
        /// </summary>
        static public int UPDATE_PDF4Preview_Couch(enumTypeConnection _conn, enumTypeDB _DBType, string _jobName, string preview_name, string preview_path)
        {
            int retCode = -10;
            lock (oLockDB)
            {
                string sDBName = FinalJobsName;
                if (_DBType == enumTypeDB.final2Sheet) sDBName = Final2JobsName;
                try
                {
                    sDBName = sDBName + "/_design/jobs/_update/update_pdf4preview";
                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/{1}/{2}?preview_name={3}&preview_path={4}", DBAddress(_conn), sDBName, _jobName, HttpUtility.UrlEncode(preview_name), HttpUtility.UrlEncode(preview_path)));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "POST";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);
                    //get db response
                    string postreqreaderDB;
                    using (WebResponse response = req_responseDB.GetResponse())
                        postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    // Both searches need a position above 0. A reply such as {"error":"not_found"}
                    // puts both words after the opening brace, so either one marks failure.
                    int iError = postreqreaderDB.IndexOf("error");
                    int iNotFound = postreqreaderDB.IndexOf("found");
                    if (iError > 0 || iNotFound > 0)
                    {
                        LogFiles.SaveLogFile("updatepreview " + _jobName + " " + postreqreaderDB, 2);
                        return -1;
                    }
                    retCode = 0;
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile("updatepreviewex: " + _jobName + ex.Message, (int)LogfileType.Error);
                    retCode = -2;
                }
            }
            return retCode;
        }

        #region commands db

        /// <summary>
        /// Reads the commands database's changes feed with since=now. That returns no changes, only
        /// the current last_seq, which a later ReadCommandDocument can start from so that only
        /// newer commands are read. Returns an empty string when the reply or last_seq is missing,
        /// or on failure.
        /// </summary>
        public static string ReadCommandLastSeq(enumTypeConnection _conn)
        {
            string lastSeq = string.Empty;
            lock (oLockDB)
            {
                string sURL = string.Format("{0}/inkzone-commands/_changes?since=now", CouchDB.DBAddress(_conn));
                try
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(sURL);
                    req.Timeout = requestTimeout;
                    req.Method = "GET";
                    req.ContentType = "application/json";
                    req.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req.Headers.Add("AUTHORIZATION", auth);
                    dynamic _result;
                    using (WebResponse response = req.GetResponse())
                        _result = JsonConvert.DeserializeObject(new StreamReader(response.GetResponseStream()).ReadToEnd(), Tools.jsonSettings);
                    if (_result == null) return string.Empty;
                    dynamic _lastSeq = _result.last_seq;
                    if (_lastSeq == null) return string.Empty;
                    // ToString covers both forms of last_seq, whether the server sends it as a
                    // number or as a string.
                    lastSeq = _lastSeq.ToString();
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(sURL, (int)LogfileType.Error);
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    lastSeq = string.Empty;
                    return lastSeq;
                }
            }
            return lastSeq;
        }

        /// <summary>
        /// Reads up to _nrRecords changes of the commands database that pass the by_app filter for
        /// a fixed app name. It starts after _lastSeq when given, or from the start of the feed
        /// otherwise. Returns the raw changes JSON, whose last_seq can be passed back to read the
        /// next page, or an empty string on failure. _lastSeq is appended without encoding.
        /// </summary>
        public static string ReadCommandDocument(enumTypeConnection _conn, int _nrRecords, string _lastSeq = "")
        {
            string jsonDoc = string.Empty;
            lock (oLockDB)
            {
                string sURL = string.Format("{0}/inkzone-commands/_changes?filter=commands/by_app&app=ValneRio&limit={1}", CouchDB.DBAddress(_conn), _nrRecords);
                if (_lastSeq != "")
                {
                    sURL = sURL + "&since=" + _lastSeq;
                }
                try
                {
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(sURL);
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "GET";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //get db response
                    using (WebResponse response = req_responseDB.GetResponse())
                        jsonDoc = new StreamReader(response.GetResponseStream()).ReadToEnd();
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(sURL, (int)LogfileType.Error);
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                    jsonDoc = string.Empty;
                    return jsonDoc;
                }
            }
            return jsonDoc;
        }

        public static void WriteCommandDocument(enumTypeConnection _conn, string _jobName, int _prepress, bool _ok)
        {
            lock (oLockDB)
            {           
                try
                {
                    // The id embeds the local time to the millisecond, as
                    // IZLoop_<time>_RebuildImage. Two calls in the same millisecond therefore
                    // produce the same id; the second PUT is refused as a conflict, throws, and is
                    // logged.
                    string docID = string.Format("IZLoop_{0}_{1}", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff"), "RebuildImage");
                    //create web request
                    HttpWebRequest req_responseDB = (HttpWebRequest)WebRequest.Create(string.Format("{0}/inkzone-commands/{1}", DBAddress(_conn), docID));
                    req_responseDB.Timeout = requestTimeout;
                    req_responseDB.Method = "PUT";
                    req_responseDB.ContentType = "application/json";
                    req_responseDB.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:28.0) Gecko/20100101 Firefox/28.0";

                    //encode credentials
                    string auth = "inkzone:<password>";
                    auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
                    auth = "Basic " + auth;
                    req_responseDB.Headers.Add("AUTHORIZATION", auth);

                    //insert on database
                    dynamic command = new System.Dynamic.ExpandoObject();
                    command._id = docID;
                    command.job_name = _jobName;
                    command.prepress = _prepress;
                    // The status field is the text "ok" when _ok is true and "notok" otherwise.
                    command.status = (_ok ? "ok" : "notok");

                    // SerializeObject returns a string. Because it is held in a dynamic, GetBytes
                    // binds at run time to the string overload.
                    dynamic obj = JsonConvert.SerializeObject(command, Tools.jsonSettings);
                    byte[] req_data = Encoding.UTF8.GetBytes(obj);
                    req_responseDB.ContentLength = req_data.Length;
                    using (Stream stream = req_responseDB.GetRequestStream())
                    {
                        stream.Write(req_data, 0, req_data.Length);
                    }


                    //get db response
                    string postreqreaderDB;
                    using (WebResponse response = req_responseDB.GetResponse())
                        postreqreaderDB = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    if (postreqreaderDB.IndexOf("error") > 0)
                    {
                        LogFiles.SaveLogFile("putDB " + postreqreaderDB, 2);
                    }

                    postreqreaderDB.IndexOf("rev");

                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile(ex.ToString(), (int)LogfileType.Error);
                }
            }
        }

        #endregion
        
    }
}
