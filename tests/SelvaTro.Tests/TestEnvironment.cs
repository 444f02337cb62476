/*
 * Base class of every test class. xUnit builds a new instance for each test, so this constructor
 * runs before every test. It gives the test a new temporary folder for logs and ini, resets the
 * static ConfigFile values that tests change, drops the databases and runs the setup script. Tests
 * share static ConfigFile state and one CouchDB server, which is why the assembly attribute turns
 * off parallel runs. Request, Get and GetAttachment talk to that server over HTTP.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SelvaTro.Classes;
using SelvaTro.DataBase;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelvaTro.Tests
{
    /// <summary>
    /// Prepares the process as Program.Main does and gives each test fresh settings, log folder and
    /// databases on the CouchDB stand-in (tests/run.sh starts it), the sliced-jobs database set up
    /// as MainFrm does at start.
    /// </summary>
    public abstract class TestEnvironment
    {
        public const string Couch = "http://127.0.0.1:5984";
        /// <summary>
        /// Static, so PrepareMono runs only once per test run, however many instances are built.
        /// </summary>
        static bool prepared;
        protected readonly string Folder;

        protected TestEnvironment()
        {
            if (!prepared)
            {
                Program.PrepareMono();
                prepared = true;
            }
            // A GUID folder name keeps each test's logs and ini apart.
            Folder = Path.Combine(Path.GetTempPath(), "selvatro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            LogFiles.m_LogPath = Folder;
            // SaveFile later writes to this same path; WindowTests reads the ini back from here.
            ConfigFile.LoadFile(Path.Combine(Folder, "SelvaTro.ini"));
            ConfigFile.LogActive = true;
            ConfigFile.UsePrepress = 2;
            ConfigFile.NameFormat4DB = 0;
            foreach (string db in new[] { CouchDB.SlicedJobsName, "inkzone-prepress", "inkzone-prepress-2", "inkzone-commands", "inkzone-calibration-curves" })
                Request("DELETE", "/" + db);
            Run("bash", Path.Combine(RepoRoot(), "stubs", "couchdb", "setup.sh") + " 1 2");
            CouchDB.CreateDB(Couch + "/" + CouchDB.SlicedJobsName);
            CouchDB.SecurityDB(Couch + "/" + CouchDB.SlicedJobsName);
            CouchDB.CheckInsert_Design_slides();
            CouchDB.CheckInsert_Design_prepress2();
        }

        static string RepoRoot()
        {
            // Walks up from the output folder until one contains stubs/couchdb. The loop has no
            // other stop.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "couchdb"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        static void Run(string file, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
                p.WaitForExit();
        }

        /// <summary>
        /// Sends a request to the stand-in and gives back the answer's body, also for an HTTP error.
        /// </summary>
        public static string Request(string method, string path, string body = null)
        {
            using (WebClient client = new WebClient())
            {
                client.Headers.Add("Content-Type", "application/json");
                try
                {
                    // A GET without a body uses DownloadString. Every other method uploads,
                    // sending an empty body when none is given, as DELETE does.
                    return body == null && method == "GET"
                        ? client.DownloadString(Couch + path)
                        : client.UploadString(Couch + path, method, body ?? "");
                }
                catch (WebException e) when (e.Response != null)
                {
                    // CouchDB errors come back as JSON bodies, such as not_found, which the tests
                    // then assert on.
                    return new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
                }
            }
        }

        public static JObject Get(string db, string id)
        {
            // Ids are escaped because they can hold spaces and other characters, as "Job 6" and
            // the sheet ids do.
            return JObject.Parse(Request("GET", "/" + db + "/" + Uri.EscapeDataString(id)));
        }

        public static byte[] GetAttachment(string db, string id, string name)
        {
            // Errors are not caught here, so a missing attachment throws a WebException.
            using (WebClient client = new WebClient())
                return client.DownloadData(Couch + "/" + db + "/" + Uri.EscapeDataString(id) + "/" + name);
        }
    }
}
