/*
 * Tests start-up and settings handling. The first test runs the built SelvaTro.exe under mono with
 * HOME inside the test folder, so its ini and logs live under home/DI/SelvaTro. It polls the log,
 * the ini and the database until they reach the expected state, and the process is killed whatever
 * the outcome. The other tests call ConfigFile and License directly: they load a partial ini, read
 * a press connection XML, and ask for the licence status with no dongle present.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SelvaTro.Classes;
using SelvaTro.DataBase;
using Xunit;

namespace SelvaTro.Tests
{
    public class StartTests : TestEnvironment
    {
        static bool WaitFor(Func<bool> condition)
        {
            // Checks up to 120 times, 500 ms apart (about 60 s), then checks once more so the
            // result reflects the final state.
            for (int i = 0; i < 120 && !condition(); i++) Thread.Sleep(500);
            return condition();
        }

        [Fact]
        public void Start_SavesSettings_CreatesSlicedJobsDatabase_AndPausesWithoutLicence()
        {
            // The base constructor already created the sliced-jobs database. Deleting it shows
            // whether the program creates it again, with its design document, at start.
            Request("DELETE", "/" + CouchDB.SlicedJobsName);
            string home = Path.Combine(Folder, "home"), app = Path.Combine(home, "DI", "SelvaTro");
            Directory.CreateDirectory(app);
            // Only LOGACTIVE is given, so every other setting comes from its default; the program
            // then writes those defaults back, KEYSWIDTH=32.5 among them.
            File.WriteAllText(Path.Combine(app, "SelvaTro.ini"), "[GENERAL]\r\nLOGACTIVE=1\r\n");
            ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelvaTro.exe")) { UseShellExecute = false };
            info.EnvironmentVariables["HOME"] = home;

            using (Process process = Process.Start(info))
            {
                try
                {
                    // The program names its log file after the current date.
                    string log = Path.Combine(app, "Logs", DateTime.Now.ToString("yyyyMMdd") + "_log.txt");
                    // The program must keep running after the licence check fails at init:
                    // HasExited is checked last.
                    Assert.True(WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("status False from init")));
                    Assert.Contains("check lstatus 0-", File.ReadAllText(log));
                    Assert.True(WaitFor(() => File.ReadAllText(Path.Combine(app, "SelvaTro.ini")).Contains("KEYSWIDTH=32.5")));
                    Assert.True(WaitFor(() => Request("GET", "/" + CouchDB.SlicedJobsName + "/_design/config").Contains("\"Jobs\"")));
                    Assert.False(process.HasExited);
                }
                finally
                {
                    process.Kill();
                }
            }
        }

        [Fact]
        public void Settings_MissingKeysTakeDefaults_AndAreSavedBack()
        {
            string ini = Path.Combine(Folder, "partial.ini");
            File.WriteAllText(ini, "[GENERAL]\r\nKEYS=30\r\nSERVERIPADDRESS=plotserver\r\nLOCALSERVER=0\r\n");

            // The file gives only KEYS, SERVERIPADDRESS and LOCALSERVER, so KeyWidth takes its
            // default of 32.5.
            ConfigFile.LoadFile(ini);
            Assert.Equal(30, ConfigFile.KeysNumber);
            Assert.Equal(32.5, ConfigFile.KeyWidth);
            Assert.Equal("plotserver", ConfigFile.ServerIPAddress);
            // SaveFile writes back to the path that was loaded. The saved file holds both the
            // given values and the defaults, with every line ending in CRLF.
            ConfigFile.SaveFile();

            string saved = File.ReadAllText(ini);
            Assert.Contains("KEYS=30\r\n", saved);
            Assert.Contains("PRINTHEIGHT=510\r\n", saved);
            Assert.Contains("STARTPRINTBOTTOM=59.5\r\n", saved);
            Assert.Contains("LOCALSERVER=0\r\n", saved);
        }

        [Fact]
        public void PressConnectionFile_OverridesKeysAndLayout_AndRaisesRefresh()
        {
            string xml = Path.Combine(Folder, "pressconnection.xml");
            File.WriteAllText(xml, "<PressConnection><Keys>28</Keys><KeyWidth>35.5</KeyWidth><PressName>P1</PressName>" +
                "<PrepressLayout>sheet</PrepressLayout><PrintHeight>500</PrintHeight></PressConnection>");
            int refreshed = 0;
            EventHandler count = (s, e) => refreshed++;
            // RefreshPressConnectionFile is a static event, so the counter is removed right after
            // the read; later reads then cannot change the count.
            ConfigFile.RefreshPressConnectionFile += count;

            ConfigFile.ReadPressConnectionFile(xml);
            ConfigFile.RefreshPressConnectionFile -= count;

            Assert.Equal(1, refreshed);
            Assert.Equal(28, ConfigFile.KeysNumber);
            Assert.Equal(35.5, ConfigFile.KeyWidth);
            Assert.Equal("P1", ConfigFile.PressName);
            Assert.Equal("sheet", ConfigFile.PrepressLayout);
            // PrintHeight 500 becomes PlateHeight, and PlateWidth is 28 keys × 35.5 mm = 994.
            Assert.Equal(500, ConfigFile.PlateHeight);
            Assert.Equal(994, ConfigFile.PlateWidth);
        }

        [Fact]
        public void Licence_WithoutDongle_IsNotUsable_EvenWithReadableRecords()
        {
            // Puts two readable licence records into _local documents of the sliced-jobs database.
            foreach (string record in new[] { "plotdngs", "plotdngc" })
                Request("PUT", "/" + CouchDB.SlicedJobsName + "/_local/" + record, "{\"value\": \"" + (record == "plotdngs" ? "0" : "1")
                    + "|9|77|2030-01-01T00:00:00|2020-01-01T00:00:00|" + DateTime.Now.ToString("s") + "|1|Permanent\"}");
            List<string> status = License.License.GetStatus(false);

            // Even with those records, GetStatus(false) gives five entries, an empty second one
            // and "false" as the fourth.
            Assert.Equal(5, status.Count);
            Assert.Equal("", status[1]);
            Assert.Equal("false", status[3]);
        }
    }
}
