using System.Linq;
using Newtonsoft.Json.Linq;
using SelvaTro.Classes;
using SelvaTro.DataBase;
using Xunit;

namespace SelvaTro.Tests
{
    public class ConversionTests : TestEnvironment
    {
        [Fact]
        public void Mode2_StoresSheetWithUnitsAndImages_MarksLogAndDeletesJob()
        {
            SlicedJob.UseJobSettings();
            new SlicedJob("J2").AddSeparation("front", "Cyan", 0, 20, 50, 100).AddSeparation("front", "PANTONE 185 C", 10, 0, 0, 0).Put();

            new ConvertJobs((t, m) => { });

            JObject sheet = Get("inkzone-prepress-2", "J2✔️s:F✔️n:1");
            Assert.Equal(new[] { "Cyan", "PANTONE 185 C" }, sheet["units"].Select(u => (string)u["name"]));
            Assert.Equal("EndClient", (string)Get(CouchDB.SlicedJobsName, "Log_J2")["status"]);
            Assert.Contains("not_found", Request("GET", "/" + CouchDB.SlicedJobsName + "/J2"));
        }
    }
}
