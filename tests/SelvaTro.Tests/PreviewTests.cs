/*
 * Tests how ConvertJobs handles pdf4preview documents in the sliced-jobs database. A preview whose
 * job has already been converted is recorded on that job's prepress document. A preview with no
 * matching job waits until it is old enough, then ends in error. Each test puts documents with
 * SlicedJob or PutPreview, runs one ConvertJobs pass with an empty callback, and reads the
 * documents and logs back through Get and Request.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using SelvaTro.Classes;
using SelvaTro.DataBase;
using Xunit;

namespace SelvaTro.Tests
{
    public class PreviewTests : TestEnvironment, IDisposable
    {
        public void Dispose()
        {
            // ConfigFile settings are static and shared by every test, and the second theory row
            // sets NameFormat4DB to 3, so it is put back to 0 after each test.
            ConfigFile.NameFormat4DB = 0;
        }

        /// <summary>
        /// A pdf4preview sliced job for the job named jobName, made minutesOld minutes ago.
        /// </summary>
        static void PutPreview(string id, string jobName, int minutesOld)
        {
            // "preview" becomes the document's InputType; with no separations added, Put stores no
            // side images and both sides in sides.zip are null.
            SlicedJob preview = new SlicedJob(id, "preview");
            preview.Document["TypeDoc"] = "pdf4preview";
            preview.Document["JobName"] = jobName;
            // The sortable date is set back by minutesOld: 0 leaves a preview still waiting, while
            // 20 is past the waiting time the conversion allows.
            preview.Document["Date"] = DateTime.Now.AddMinutes(-minutesOld).ToString("s");
            preview.Document["FileName"] = jobName + ".pdf";
            // FileName and this path are what the first test expects to find on the job's
            // pdf4preview entry as name and path.
            preview.Document["Pdf4PreviewPath"] = "/previews/" + jobName + ".pdf";
            preview.Put();
        }

        /// <summary>
        /// Mode 2 also names jobs with side and sheet (NameFormat4DB 3): the preview finds the
        /// job under that name.
        /// </summary>
        [Theory]
        [InlineData(1, 0, "inkzone-prepress", "Job 6")]
        [InlineData(2, 3, "inkzone-prepress-2", "Job 6Front1✔️s:F✔️n:1")]
        public void Preview_IsRecordedOnItsJob_LogEndClient_PreviewJobDeleted(int mode, int nameFormat, string db, string docId)
        {
            ConfigFile.UsePrepress = mode;
            ConfigFile.NameFormat4DB = nameFormat;
            SlicedJob.UseJobSettings();
            SlicedJob job = new SlicedJob("J6").AddSeparation("front", "Cyan", 0, 20, 50, 100);
            job.Document["JobName"] = "Job 6";
            job.Put();
            // The job is converted in a pass of its own, so its prepress document exists before
            // the preview is put.
            new ConvertJobs((t, m) => { });

            PutPreview("P6", "Job 6", 0);
            new ConvertJobs((t, m) => { });

            // Single fails unless exactly one preview entry was recorded on the job's document.
            JToken recorded = Get(db, docId)["pdf4preview"].Single();
            Assert.Equal("Job 6.pdf", (string)recorded["name"]);
            Assert.Equal("/previews/Job 6.pdf", (string)recorded["path"]);
            // Once recorded, the preview's log reads EndClient and its document is deleted;
            // Request returns CouchDB's not_found body instead of throwing.
            Assert.Equal("EndClient", (string)Get(CouchDB.SlicedJobsName, "Log_P6")["status"]);
            Assert.Contains("not_found", Request("GET", "/" + CouchDB.SlicedJobsName + "/P6"));
        }

        [Fact]
        public void PreviewWithoutJob_WaitsUntilItsTimeIsOver_ThenEndsWithErrorAndIsDeleted()
        {
            // Two previews for a job that never exists, one new and one 20 minutes old, are
            // handled in the same pass.
            PutPreview("Fresh", "Nojob", 0);
            PutPreview("Old", "Nojob", 20);

            new ConvertJobs((t, m) => { });

            // The new one is left as it was, with log EndServer and document present, so a later
            // pass can try it again.
            Assert.Equal("EndServer", (string)Get(CouchDB.SlicedJobsName, "Log_Fresh")["status"]);
            Assert.Equal("pdf4preview", (string)Get(CouchDB.SlicedJobsName, "Fresh")["TypeDoc"]);
            JObject log = Get(CouchDB.SlicedJobsName, "Log_Old");
            Assert.Equal("EndError", (string)log["status"]);
            Assert.Equal("Expire time for waiting a matching job!", (string)log["errors"]);
            Assert.Contains("not_found", Request("GET", "/" + CouchDB.SlicedJobsName + "/Old"));
        }

        [Fact]
        public void PdfJobWithPreview_WithoutJob_TimeOver_EndsWithErrorAndIsDeleted()
        {
            SlicedJob.UseJobSettings();
            // A PDF input with pdf4preview on in its Config waits for a matching job like a
            // preview does; at 20 minutes old it also ends in error.
            SlicedJob pdf = new SlicedJob("P7", "PDF").AddSeparation("front", "Cyan", 0, 20, 50, 100);
            pdf.Document["JobName"] = "Nojob";
            pdf.Document["Date"] = DateTime.Now.AddMinutes(-20).ToString("s");
            pdf.Document["Config"]["pdf4preview"] = true;
            pdf.Document["Config"]["calculate_coverage"] = false;
            pdf.Put();

            new ConvertJobs((t, m) => { });

            Assert.Equal("EndError", (string)Get(CouchDB.SlicedJobsName, "Log_P7")["status"]);
            Assert.Contains("not_found", Request("GET", "/" + CouchDB.SlicedJobsName + "/P7"));
        }
    }
}
