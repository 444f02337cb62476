/*
 * Tests how a job's composite image is rebuilt, both through commands posted to inkzone-commands
 * and by calling RebuidComposition2 directly. ConvertJob first converts job J5 into the prepress
 * database of the chosen mode. Answers then starts the commands listener, puts the command
 * documents and polls for answer documents whose ids start with IZLoop_. The rebuilt composite is
 * checked by sampling one pixel under each inked key and comparing it with the rgb the conversion
 * stored for that separation. When a separation image is missing, the stored composite must stay
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ImageMagick;
using Newtonsoft.Json.Linq;
using SelvaTro.Classes;
using SelvaTro.Classes.Rebuid;
using Xunit;
using Commands = SelvaTro.Classes.CommandsDB.CommandsDB;

namespace SelvaTro.Tests
{
    public class RebuildTests : TestEnvironment
    {
        /// <summary>
        /// This is the id of J5's document in inkzone-prepress-2; the mode-2 theory row and the
        /// missing-separation test both read it.
        /// </summary>
        const string Sheet = "J5✔️s:F✔️n:1";

        /// <summary>
        /// Converts job J5: Cyan inks key 1 only, PANTONE 185 C key 4 only.
        /// </summary>
        static void ConvertJob(int mode)
        {
            SlicedJob.UseJobSettings();
            ConfigFile.UsePrepress = mode;
            // Each separation fully inks a single key, so their colours never overlap: at one
            // pixel per millimetre, Cyan covers x 0 to 9 and PANTONE 185 C covers x 30 to 39.
            new SlicedJob("J5").AddSeparation("front", "Cyan", 100, 0, 0, 0).AddSeparation("front", "PANTONE 185 C", 0, 0, 0, 100).Put();
            new ConvertJobs((t, m) => { });
        }

        /// <summary>
        /// Starts CommandsDB as MainFrm does, posts the commands and gives back the answers once one is there.
        /// </summary>
        static List<JObject> Answers(params JObject[] commands)
        {
            IDisposable commandsDB = new Commands();
            try
            {
                Thread.Sleep(1500); // it first reads _changes?since=now
                foreach (JObject c in commands) Request("PUT", "/inkzone-commands/" + c["_id"], c.ToString());
                // Polls up to 100 times, 200 ms apart (about 20 s). If nothing comes, it returns
                // an empty list, which makes Single in the tests fail.
                for (int i = 0; i < 100; i++, Thread.Sleep(200))
                {
                    var answers = JObject.Parse(Request("GET", "/inkzone-commands/_all_docs?include_docs=true"))["rows"]
                        .Select(r => (JObject)r["doc"]).Where(d => ((string)d["_id"]).StartsWith("IZLoop_")).ToList();
                    // The first poll that finds any answer returns all of them, so the two-command
                    // test sees only the answers present at that point.
                    if (answers.Count > 0) return answers;
                }
                return new List<JObject>();
            }
            finally { commandsDB.Dispose(); }
        }

        static JObject Command(string id, string job, string prepress)
        {
            // The mode goes in prepress as a string; the first theory's answer must carry it back
            // as a number.
            return new JObject { ["_id"] = id, ["app"] = "ValneRio", ["job_name"] = job, ["prepress"] = prepress };
        }

        // The 40x98 image (100 mm at the job's 25 dpi) sits bottom-centre on the 745x605 plate, 5 pixels up: image (5, 48) is plate (357, 550).
        static void AssertColour(JToken rgb, MagickImage image, int x)
        {
            // Plate x is 352 + x: x 5 gives 357 inside Cyan's key, and x 35 gives 387 inside the
            // PANTONE key. Each channel may be up to 4 below the stored rgb, never above it.
            var pixel = image.GetPixels().GetPixel(352 + x, 550).ToColor();
            Assert.InRange(pixel.R, (int)rgb[0] - 4, (int)rgb[0]);
            Assert.InRange(pixel.G, (int)rgb[1] - 4, (int)rgb[1]);
            Assert.InRange(pixel.B, (int)rgb[2] - 4, (int)rgb[2]);
        }

        [Theory]
        [InlineData(1, "inkzone-prepress", "J5")]
        [InlineData(2, "inkzone-prepress-2", Sheet)]
        public void Command_RebuildsCompositeFromSeparations_AnswersOk(int mode, string db, string id)
        {
            ConvertJob(mode);

            var answers = Answers(Command("X_1_RebuildImage", "J5", mode.ToString()));

            Assert.Equal("ok", (string)answers.Single()["status"]);
            Assert.Equal(mode, (int)answers.Single()["prepress"]);
            // Mode 1 keeps the colour entries under "front" and mode 2 under "units". Index 0 is
            // expected to be Cyan and index 1 the PANTONE, in the order they were added.
            JToken units = mode == 1 ? Get(db, id)["front"] : Get(db, id)["units"];
            using (MagickImage composite = new MagickImage(GetAttachment(db, id, "j5_front.png")))
            {
                AssertColour(units[0]["rgb"], composite, 5);
                AssertColour(units[1]["rgb"], composite, 35);
            }
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void Command_UnknownJob_AnswersNotOk_OtherIdsPassedOver(string prepress)
        {
            // Only the rebuild for NoJob may be answered; the command for J0 must get no answer
            // document.
            var answers = Answers(Command("X_1_DeleteJob", "J0", prepress), Command("X_2_RebuildImage", "NoJob", prepress));

            Assert.Equal("NoJob", (string)answers.Single()["job_name"]);
            Assert.Equal("notok", (string)answers.Single()["status"]);
        }

        [Fact]
        public void MissingSeparation_ErrorNamesIt_CompositeKept()
        {
            ConvertJob(2);
            byte[] before = GetAttachment("inkzone-prepress-2", Sheet, "j5_front.png");
            string rev = (string)Get("inkzone-prepress-2", Sheet)["_rev"];
            // CouchDB needs the current _rev to delete an attachment. The sheet id is escaped
            // because it holds characters that are not URL-safe.
            Request("DELETE", "/inkzone-prepress-2/" + Uri.EscapeDataString(Sheet) + "/j5_front_pantone185c.png?rev=" + rev);

            // Error is read straight after construction, and it must name the attachment that was
            // deleted.
            using (RebuidComposition2 rebuild = new RebuidComposition2("J5"))
                Assert.Contains("j5_front_pantone185c.png", rebuild.Error);
            Assert.Equal(before, GetAttachment("inkzone-prepress-2", Sheet, "j5_front.png"));
        }
    }
}
