/*
 * Tests the WinForms pages. HistoryList must list converted jobs and follow changes to the shared
 * Items4Display list. MainFrm must stay open when the exit confirmation is cancelled. SettingsFrm
 * must write its values to the ini. Items4Display.Items is static, so the constructor clears it
 * before each test. Changes made while a page is open appear only once the message loop runs,
 * which Pump provides; the tests read the page back through Buttons and Control.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SelvaTro.Classes;
using SelvaTro.Models;
using SelvaTro.UI;
using Xunit;

namespace SelvaTro.Tests
{
    public class WindowTests : TestEnvironment
    {
        public WindowTests()
        {
            Items4Display.Items.Clear();
        }

        static T Control<T>(Form page, string name) where T : Control
        {
            // Find searches nested controls too; Single fails when the name is missing or used
            // twice.
            return page.Controls.Find(name, true).OfType<T>().Single();
        }

        /// <summary>
        /// The page's buttons from top to bottom.
        /// </summary>
        static XButton[] Buttons(HistoryList page)
        {
            // The buttons sit inside the page's first control, and sorting by Top gives their
            // order on screen.
            return page.Controls[0].Controls.OfType<XButton>().OrderBy(b => b.Top).ToArray();
        }

        /// <summary>
        /// Runs the message loop, as the running program does, until done or 5 s have passed.
        /// </summary>
        static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                // Pump gives up after 5 s without failing; the assertions that follow then report
                // the problem.
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void JobList_ShowsAConvertedJob()
        {
            SlicedJob.UseJobSettings();
            new SlicedJob("H1").AddSeparation("front", "Cyan", 0, 20, 50, 100).Put();
            // After conversion, Items4Display holds the job, and the page reads it when shown.
            new ConvertJobs((t, m) => { });

            using (HistoryList page = new HistoryList())
            {
                page.Show();
                XButton button = Assert.Single(Buttons(page));
                Assert.StartsWith("H1", button.JobText);
                Assert.NotNull(button.Image);
                // The single item must end with status show.
                Assert.Equal(Item4Display.enStatus.show, Items4Display.Items.Single().status);
            }
        }

        [Fact]
        public void JobList_WhileOpen_PutsNewItemsOnTopAndDropsDeletedOnes()
        {
            Item4Display old = new Item4Display { name = "old" };
            Items4Display.ItemAdd(old);
            using (HistoryList page = new HistoryList())
            {
                page.Show();
                // This item is added after Show, so it can appear only through the page's own
                // update as the loop runs.
                Items4Display.ItemAdd(new Item4Display { name = "new" });
                Pump(() => Buttons(page).Length == 2);
                Assert.Equal(new[] { "new", "old" }, Buttons(page).Select(b => b.JobText));

                // Setting the status to delete is enough: the page drops the button and removes
                // the item from Items4Display.
                old.status = Item4Display.enStatus.delete;
                Pump(() => Buttons(page).Length == 1);
                Assert.Equal("new", Assert.Single(Buttons(page)).JobText);
                Assert.DoesNotContain(old, Items4Display.Items);
            }
        }

        [Fact]
        public void MainWindow_CloseCancelledInTheConfirmation_StaysOpen()
        {
            using (MainFrm window = new MainFrm())
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // Its handle without Show: closing needs nothing of Load, which would start the whole program here.
                _ = window.Handle;
                // The timer ticks on the UI thread while the modal ConfirmExitFrm runs its own
                // loop, then clicks the dialog's cancel button. The ?. skips any tick that comes
                // before the dialog opens.
                answer.Tick += (s, e) => Application.OpenForms.OfType<ConfirmExitFrm>().FirstOrDefault()?.CancelButton.PerformClick();
                answer.Start();
                window.Close();
                // A cancelled close leaves the window undisposed.
                Assert.False(window.IsDisposed);
            }
        }

        [Fact]
        public void Settings_SaveWritesTheIniKeepsAnEmptiedAddressAndChecksTheLicenceOnce()
        {
            ConfigFile.IsServerLocal = false;
            ConfigFile.ServerIPAddress = "plotserver";
            string xmlFolder = Path.Combine(Folder, "xml");
            int calls = 0;
            // The licence check is passed in as a delegate that counts its calls and returns 0.
            using (SettingsFrm page = new SettingsFrm(onlyDongle => { calls++; return 0; }))
            {
                page.Show();
                Assert.Equal("plotserver", Control<TextBox>(page, "txtServerIP").Text);
                // The address is emptied in the form, yet the saved ini must still hold
                // plotserver.
                Control<TextBox>(page, "txtServerIP").Text = "";
                Control<CheckBox>(page, "chkSaveXML").Checked = true;
                Control<TextBox>(page, "txtXMLPath").Text = xmlFolder;
                Control<NumericUpDown>(page, "numPlateWidth").Value = 700;
                Control<Button>(page, "btnSave").PerformClick();
            }

            string ini = File.ReadAllText(Path.Combine(Folder, "SelvaTro.ini"));
            foreach (string line in new[] { "LOCALSERVER=0", "SERVERIPADDRESS=plotserver", "XMLOUTPUT=1", "XMLOUTPUTPATH=" + xmlFolder, "PLATEWIDTH=700" })
                Assert.Contains(line + "\r\n", ini);
            // Saving must check the licence exactly once.
            Assert.Equal(1, calls);
        }
    }
}
