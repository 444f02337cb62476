/*
 * Runs the main window of a tray app: it loads the per-user config, checks for the job database
 * and sets it up, checks the license, and runs a background loop that converts jobs. Startup runs
 * in a fixed order. The constructor finds the install path and the local IP. MainFrm_Load loads
 * the config, picks the prepress mode and checks the database. InitConnection checks the license
 * and then starts or pauses the loop. The loop's state is shared through ConfigFile.Running, the
 * ThreadRunning flag and the lock-guarded ThreadEnd flag. An hourly timer and the settings page
 * call CheckLicStatus again, and it can pause the loop or end the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SelvaTro.Classes;
using SelvaTro.Config;
using SelvaTro.DataBase;
using SelvaTro.Properties;
using TrayIconRefresh;
using License;
using System.Net.NetworkInformation;
using SelvaTro.UI;

namespace SelvaTro.UI
{
    public class MainFrm : Form
    {
        /// <summary>
        /// The child form now embedded in panelMain, so LoadMain can close it before showing the
        /// next one.
        /// </summary>
        Form ActiveForm;
        const string appName = "SelvaTro";
        /// <summary>
        /// Marker passed to AddProgress when the loop starts; ProcMessagePause is passed when it is
        /// paused.
        /// </summary>
        const string ProcMessageActive = "-";
        const string ProcMessagePause = "Pause";
        string configPath;
        private string appVersion = Application.ProductVersion;
        Settings frmSettings = new Settings();

        ConvertJobs convertJobs;

        SelvaTro.Classes.CommandsDB.CommandsDB commandsDB;
        bool bLocalIP = true;

        object oThreadEnd = new object();
        /// <summary>
        /// True while no conversion thread is alive. It starts true so the first StartStopProcess
        /// call does not wait.
        /// </summary>
        bool bThreadEnd = true;

        bool bConnectionSatus = false;
        /// <summary>
        /// Set only when another copy of the process is already running, so MainFrm_FormClosing
        /// exits without asking for confirmation.
        /// </summary>
        bool fromExceedLimit = false;

        public MainFrm()
        {
            // Runs before InitializeComponent, so ConfigFile.IZperfectPath is already set before
            // any control or config code reads it.
            SetInkzonePerfectPath();
            SelvaTro.DataBase.CouchDB.GetDataBaseList();
            ConfigFile.UsePrepress = 2;



            InitializeComponent();


            panelLogo.BackgroundImage = IconThemeProvider.LoadBitmap();
            this.notifyIconApp.Icon = IconThemeProvider.LoadIcon("");

            // Tries the wired adapter first and uses the wireless one only when the Ethernet
            // lookup returns an empty string.
            ConfigFile.LocalPC_IP = Tools.GetLocalIPv4(System.Net.NetworkInformation.NetworkInterfaceType.Ethernet);
            if (ConfigFile.LocalPC_IP == "")
            {
                ConfigFile.LocalPC_IP = Tools.GetLocalIPv4(System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211);
            }

            // One hour in milliseconds: 1000 ms × 60 × 60 = 3,600,000.
            timerLic.Interval = 1000 * 60 * 60;

            // Publishes this form through ConfigFile so code outside the form can reach the main
            // window.
            ConfigFile.MainFrm = this;
        }

        private void MainFrm_Load(object sender, EventArgs e)
        {

            // The window stays hidden at startup, and the user reaches it through the tray icon's
            // Show menu item.
            Hide();
            TrayIconRefresh.TrayIconRefresh trayArea = new TrayIconRefresh.TrayIconRefresh();
            trayArea.RefreshTrayArea();

            // Allows one process with this name. When a second copy starts, it sets the flag,
            // closes and kills itself before loading any config.
            ProcessLimit processLimit = new ProcessLimit(System.Diagnostics.Process.GetCurrentProcess().ProcessName, 1);
            if (processLimit.ExceedLimit)
            {
                fromExceedLimit = true;
                Close();
                Application.ExitThread();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }

            lblVersion.Text = appVersion;

            // The config lives in the user's Documents folder under
            // DI\<ProductName>\<ProductName>.ini. Log files go in a Logs folder beside it.
            configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DI", Application.ProductName, Application.ProductName + ".ini");

            string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DI", Application.ProductName, "Logs");
            if (!File.Exists(configPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(configPath));
            }

            Directory.CreateDirectory(logPath);
            LogFiles.m_LogPath = logPath;

            // Must run before IsSaveXML and the IP and port settings are read below, because they
            // all come from this file.
            ConfigFile.LoadFile(configPath);


            if (!ConfigFile.IsSaveXML)
            {
                var lst = CouchDB.GetDataBaseList();

                bool hasPrepress = (lst.IndexOf("inkzone-prepress") >= 0);
                bool hasPrepress2 = (lst.IndexOf("inkzone-prepress-2") >= 0);
                bool hasV10 = (lst.IndexOf("v10") >= 0);

                // Example: if the list has "inkzone-prepress" and "inkzone-prepress-2" but not
                // "v10", the test is false and mode 1 is used. If "inkzone-prepress" is missing,
                // mode 2 is always used.
                if (!hasPrepress || (hasPrepress2 & hasV10))
                {
                    ConfigFile.UsePrepress = 2;
                }
                else
                {
                    ConfigFile.UsePrepress = 1;
                }
            }

            ConfigFile.LocalPC_IP = Tools.GetLocalIPv4(System.Net.NetworkInformation.NetworkInterfaceType.Ethernet);
            if (ConfigFile.LocalPC_IP == "")
            {
                ConfigFile.LocalPC_IP = Tools.GetLocalIPv4(System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211);
            }
            IPRecognition.StartIPRecognition(ConfigFile.LastClientIPAddress);
            ConfigFile.StartThreadForFiles();

            FillItems();

            string langFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DI", "lang", ConfigFile.Language + ".json");
            if (File.Exists(langFile))
            {
                LanguageFile.LoadFile(langFile);
                FillLanguage();
            }


            int n = 0;



            string _DBAddress = string.Format("http://{0}:{1}/{2}", ConfigFile.ClientIPAddress, ConfigFile.ClientPort, "inkzone_sliced_jobs");

            if (!ConfigFile.IsSaveXML)
            {
                // A negative result means the database is missing or cannot be reached. It shows
                // the red error text and makes InitConnection try to create the database. When
                // IsSaveXML is set, n stays 0 and no database is created.
                n = CouchDB.ExistsDB(_DBAddress);
                if (n < 0)
                {
                    bConnectionSatus = false;

                    lblError.ForeColor = System.Drawing.Color.Red;
                    lblError.Text = LanguageFile.GetVal("Database can not be accessed!");
                }
                else
                    bConnectionSatus = true;
            }

            InitConnection(n < 0, _DBAddress);
            LogFiles.DeleteAllLogs(20);

            // Writes the config back, including the IP, mode and path values set during startup.
            ConfigFile.SaveFile();

            // Opens the Job list page as the first view, the same way the menu button does.
            btnOpen_Click(btnOpen, EventArgs.Empty);
        }

        private void SetInkzonePerfectPath()
        {
            // Reads the InstallationFolder= value from DIVersion.txt in the roaming AppData
            // folder. The value runs up to the next newline and is trimmed. For example,
            // "InstallationFolder=C:\IZ\r\n" gives "C:\IZ". If the file or key is missing,
            // IZperfectPath is left as it is.
            string txtFile = Path.Combine(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DI", "InkzoneMove", "Inkzone", "DIVersion.txt" });
            if (File.Exists(txtFile))
            {
                string _text = File.ReadAllText(txtFile);

                string _field = "InstallationFolder=";

                int n1 = _text.IndexOf(_field);
                if (n1 >= 0)
                {
                    n1 = _field.Length + n1;

                    int n2 = _text.IndexOf('\n', n1 + 1);
                    if (n2 < 0)
                        n2 = _text.Length;
                    if (n2 > n1)
                    {
                        ConfigFile.IZperfectPath = _text.Substring(n1, n2 - n1).Trim();
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the title with its translation. If the language file returns an empty string,
        /// the title is left as it is.
        /// </summary>
        private void FillLanguage()
        {
            string val = LanguageFile.GetVal(lblTitle.Text);
            if (val != "")
            {
                lblTitle.Text = val;
            }
        }


        /// <summary>
        /// Sets up the database on its own thread so the license check and loop start do not wait
        /// for the HTTP calls. Because of that, the loop may start before the database or its
        /// design documents exist.
        /// </summary>
        private void InitConnection(bool _createDB, string _DBAddress)
        {


            if (!ConfigFile.IsSaveXML)
            {
                new System.Threading.Thread(delegate ()
                {

                    if (_createDB)
                    {
                        CouchDB.CreateDB(_DBAddress);
                        CouchDB.SecurityDB(_DBAddress);
                    }
                    CouchDB.CheckInsert_Design_slides();
                    CouchDB.CheckInsert_Design_prepress2();
                    CouchDB.SET_RevLimit_Couch(1);
                }).Start();
            }



            // -100 only means the remote server's job database could not be reached. In that case
            // licensing is skipped and the loop is never started.
            if (CheckLicStatus(false) == -100) return;




            License.License.WriteLicDB();
            LogFiles.SaveLogFile(string.Format("status {0} from init", ConfigFile.Running), (int)LogfileType.Debug);
            // Restores the running or paused state saved in the config at the last run.
            StartStopProcess(ConfigFile.Running);

            if (!ConfigFile.IsSaveXML)
            {
                commandsDB = new Classes.CommandsDB.CommandsDB();
            }


        }


        private void MainFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When the form closes for any reason other than a duplicate instance, the user must
            // confirm in ConfirmExitFrm before the process is killed. Cancel keeps the form open.
            if (fromExceedLimit ||
            new ConfirmExitFrm().ShowDialog() == DialogResult.OK)
            {
                quitToolStripMenuItem_Click(null, EventArgs.Empty);
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void FillItems()
        {

        }

        /// <summary>
        /// Runs LicenseLoader.exe from the program folder and blocks until it exits. Then it checks
        /// the license again so the dongle button and loop state show any new license.
        /// </summary>
        public string StartLicenseLoader()
        {
            string fileName;
            string uiParam = "";

            fileName = Path.Combine(Application.StartupPath, "LicenseLoader.exe");

            if (fileName != "")
            {
                uiParam = StartApp(fileName, "IZ-Plot", true);
            }

            CheckLicStatus(false);

            return "";
        }

        /// <summary>
        /// If a copy of the app is already running and restart is true, it kills each copy whose
        /// main module path matches appname exactly. Then it starts a new copy and waits for it to
        /// exit. It returns an empty string, or the text of the last error or notice.
        /// </summary>
        public string StartApp(string appname, string args, bool restart)
        {
            string temp = "";

            try
            {
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(appname));
                if (processes.Length > 0)
                {
                    if (restart)
                    {
                        for (int i = 0; i < processes.Length; i++)
                        {
                            // Reading MainModule can throw for processes this one cannot open. The
                            // catch handles that by running taskkill by image name from a
                            // temporary batch file.
                            if (string.Equals(processes[i].MainModule.FileName, appname))
                            {
                                processes[i].Kill();
                                Thread.Sleep(500);
                            }
                        }
                    }
                    else
                    {
                        temp = LanguageFile.GetVal("Application is already running.");
                    }
                }
            }
            catch (Exception ex)
            {
                temp = ex.Message;

                string strBatchFile = Path.Combine(LogFiles.m_LogPath, "kill.bat");
                File.WriteAllText(strBatchFile, "taskkill /f /im \"" + Path.GetFileName(appname) + "\"");
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    FileName = strBatchFile,
                    UseShellExecute = true,
                    Verb = "open"
                });
                Thread.Sleep(500);
                File.Delete(strBatchFile);

            }


            // Changes the working directory for the whole process, not just for the child, so
            // relative paths used later resolve against the loader's folder.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(appname));

            System.Diagnostics.Process proc = new System.Diagnostics.Process
            {
                StartInfo =
                           {
                               FileName = appname,
                               Arguments = args,
                           },
                EnableRaisingEvents = true,
            };



            try
            {
                if (proc.Start())
                {
                    // Blocks the calling thread until the started program exits. When called from
                    // the dongle button, the window does not respond during that time.
                    proc.WaitForExit();
                }
            }
            catch (Exception ex2)
            {
                temp = "Application " + appname + " couldn't start " + ex2.Message;
            }
            return temp;
        }
        /// <summary>
        /// A lock-guarded flag the worker sets when its loop ends. StartStopProcess polls it on the
        /// UI thread.
        /// </summary>
        bool ThreadEnd
        {
            get
            {
                bool ret;
                lock (oThreadEnd)
                    ret = bThreadEnd;
                return ret;
            }
            set
            {
                lock (oThreadEnd)
                    bThreadEnd = value;
            }
        }
        bool ThreadRunning = false;
        /// <summary>
        /// Waits in 200 ms steps until any earlier worker has left its loop, so at most one
        /// conversion thread runs. The worker checks ThreadRunning once per pass, and each pass
        /// ends with a 2 s sleep. So pausing and then resuming can block the UI for a full
        /// conversion pass plus 2 s.
        /// </summary>
        public void StartStopProcess(bool running)
        {
            btnRunning.Image = ConfigFile.Running ? Resources.next : Resources.pause;
            ThreadRunning = running;
            while (!ThreadEnd)
                Thread.Sleep(200);

            if (running)
            {
                AddProgress(0, ProcMessageActive);

                // Cleared before the thread starts, so a StartStopProcess call right after this
                // one waits for this worker.
                ThreadEnd = false;
                Thread th = new Thread(threadConvert);
                th.Start();

                startToolStripMenuItem.Font = new Font(startToolStripMenuItem.Font, FontStyle.Bold);
                stopToolStripMenuItem.Font = new Font(stopToolStripMenuItem.Font, FontStyle.Regular);
            }
            else
            {
                AddProgress(0, ProcMessagePause);

                startToolStripMenuItem.Font = new Font(startToolStripMenuItem.Font, FontStyle.Regular);
                stopToolStripMenuItem.Font = new Font(stopToolStripMenuItem.Font, FontStyle.Bold);
            }
        }

        /// <summary>
        /// Each pass builds a new ConvertJobs with AddProgress as its callback. An exception shows
        /// a message box and the loop keeps going. The loop repeats every 2 s until ThreadRunning
        /// is false, then sets ThreadEnd.
        /// </summary>
        void threadConvert()
        {
            while (ThreadRunning)
            {
                try
                {
                    new ConvertJobs(AddProgress);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                Thread.Sleep(2000);
            }

            ThreadEnd = true;
        }

        /// <summary>
        /// Cuts the name at the first "_di_di". For example, "job42_di_di_cmyk" becomes "job42". If
        /// the marker is missing, or it is at index 0, the input is returned unchanged.
        /// </summary>
        string ExtractJobName(string _input)
        {
            int n = _input.IndexOf("_di_di");
            if (n > 0)
            {
                return _input.Substring(0, n);
            }
            else
            {
                return _input;
            }
        }

        void AddProgress(int _type, string _message)
        {
            if (_type == (int)LogfileType.Error)
            {
                _message = ProcMessageActive;
                return;
            }

            _message = ExtractJobName(_message);
        }

        /// <summary>
        /// Flips the saved running state, saves it, and starts or pauses the loop to match.
        /// CheckLicStatus also calls this to force a state. It sets Running to the opposite of the
        /// state it wants before the call.
        /// </summary>
        private void btnRunning_Click(object sender, EventArgs e)
        {
            ConfigFile.Running = !ConfigFile.Running;
            ConfigFile.SaveFile();
            LogFiles.SaveLogFile(string.Format("status {0} from ui button", ConfigFile.Running), (int)LogfileType.Debug);
            StartStopProcess(ConfigFile.Running);
        }

        private void imgCancel_Click(object sender, EventArgs e)
        {
            Hide();
            WindowState = FormWindowState.Minimized;
        }

        private void imgClose_Click(object sender, EventArgs e)
        {
            if (new ConfirmExitFrm().ShowDialog() == DialogResult.OK)
            {
                quitToolStripMenuItem_Click(sender, e);
            }
        }

        private void startToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ConfigFile.Running = true;
            ConfigFile.SaveFile();
            LogFiles.SaveLogFile(string.Format("status {0} from menu1 button", ConfigFile.Running), (int)LogfileType.Debug);
            StartStopProcess(true);
        }

        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ConfigFile.Running = false;
            ConfigFile.SaveFile();
            LogFiles.SaveLogFile(string.Format("status {0}  from menu2 button", ConfigFile.Running), (int)LogfileType.Debug);
            StartStopProcess(false);
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Show();
            WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Kills the current process right away, so no FormClosing handler or config save runs
        /// afterwards.
        /// </summary>
        private void quitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.ExitThread();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private void timerLic_Tick(object sender, EventArgs e)
        {
            CheckLicStatus(false);

        }

        /// <summary>
        /// If the server is remote, it first checks that the server's job database answers. Any
        /// nonzero result marks the dongle red and returns -100. Otherwise it reads the license
        /// status list. The list must have five items, and item 3 must not be "true", or the
        /// process ends after showing a message. The InvokeRequired checks let it run on any
        /// thread.
        /// </summary>
        public int CheckLicStatus(bool _onlyCheckDongle)
        {
            if (!ConfigFile.IsServerLocal)
            {
                if (CouchDB.ExistsDB(string.Format("http://{0}:{1}/{2}", ConfigFile.ServerIPAddress, ConfigFile.ServerPort, "inkzone_sliced_jobs")) != 0)
                {
                    if (btnDongle.InvokeRequired)
                    {
                        btnDongle.BeginInvoke((MethodInvoker)delegate ()
                        {
                            btnDongle.Text = LanguageFile.GetVal("IZ-Plot Server is not accessible on the network");
                            btnDongle.Image = Resources.donglesmall_red;
                        });
                    }
                    else
                    {
                        btnDongle.Text = LanguageFile.GetVal("IZ-Plot Server is not accessible on the network");
                        btnDongle.Image = Resources.donglesmall_red;
                    }
                    return -100;
                }
            }
            List<string> licStatus = License.License.GetStatus(_onlyCheckDongle);

            try
            {
                // Logs only the first three status items. The try block keeps a failure here from
                // stopping the license check.
                LogFiles.SaveLogFile("check lstatus " + string.Join("-", licStatus.Take(3)), (int)LogfileType.Debug);
            }
            catch (Exception ex2)
            {
                LogFiles.SaveLogFile("check lstatus e " + ex2.Message, (int)LogfileType.Error);
            }
            if (licStatus.Count != 5 || licStatus[3] == "true")
            {
                ConfigFile.Running = false;
                btnRunning_Click(btnRunning, EventArgs.Empty);

                timerLic.Start();
                // A three-item status puts its message in item 2. Any other length that is not
                // five shows a generic message.
                if (licStatus.Count == 3)
                {
                    MessageBox.Show(licStatus[2], Application.ProductName);
                }
                else
                {

                    MessageBox.Show("License not valid!", Application.ProductName);
                }
                Close();
                Application.ExitThread();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            else
            {
                // An empty item 1 means no valid dongle. It shows item 2 in the window title and
                // sets Running to true. The button handler then flips it to false, which pauses
                // the loop and saves the paused state.
                if (licStatus[1] == "")
                {
                    this.Text = "SelvaTro" + " - " + licStatus[2];
                    ConfigFile.Running = true;
                    btnRunning_Click(btnRunning, EventArgs.Empty);
                }
            }

            if (btnDongle.InvokeRequired)
            {
                btnDongle.BeginInvoke((MethodInvoker)delegate ()
                {
                    btnDongle.Text = licStatus[0];
                    // A green icon means item 1 is not empty, and a red icon means it is empty.
                    // This is the same test that pauses the loop above.
                    btnDongle.Image = licStatus[1] == "" ? Resources.donglesmall_red : Resources.donglesmall_green;
                });
            }
            else
            {
                btnDongle.Text = licStatus[0];
                btnDongle.Image = licStatus[1] == "" ? Resources.donglesmall_red : Resources.donglesmall_green;
            }
            return 0;
        }

        private void imgDongle_Click(object sender, EventArgs e)
        {
            // The license loader is only offered when the server is remote.
            if (!ConfigFile.IsServerLocal)
            {
                StartLicenseLoader();
            }
        }
        #region Link Frames

        /// <summary>
        /// Closes the current child and embeds the new form as a borderless, non-top-level control
        /// that fills panelMain. panelMain.Tag always holds the child now shown.
        /// </summary>
        private void LoadMain(Form ChildForm)
        {
            if (ActiveForm != null) ActiveForm.Close();
            ActiveForm = ChildForm;
            ChildForm.TopLevel = false;
            ChildForm.FormBorderStyle = FormBorderStyle.None;
            ChildForm.Dock = DockStyle.Fill;
            this.panelMain.Controls.Add(ChildForm);
            this.panelMain.Tag = ChildForm;
            ChildForm.BringToFront();
            ChildForm.FormClosed += Child_FormClosed;
            ChildForm.Show();

        }

        void Child_FormClosed(object sender, FormClosedEventArgs e)
        {
            Form frm = (Form)sender;

            // The reference is cleared only when the child closes with DialogResult.Yes. Otherwise
            // ActiveForm still points to the closed form, and the next LoadMain closes it again.
            if (frm.DialogResult == DialogResult.Yes)
            {
                ActiveForm = null;
            }
        }

        /// <summary>
        /// Resets both navigation buttons to their normal images and clears the title, so the
        /// handler that runs next only has to highlight its own button.
        /// </summary>
        private void DisableButtons()
        {
            pctTitle.Image = null;
            lblTitle.Text = "";
            btnOpen.Image = Resources.open;
            btnSettings.Image = Resources.config;
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            DisableButtons();
            btnSettings.Image = Resources.config_selected;
            pctTitle.Image = Resources.config;
            lblTitle.Text = "Setup";
            FillLanguage();
            // Passes CheckLicStatus as a delegate so the settings page can check the license again
            // after changes.
            LoadMain(new SettingsFrm(this.CheckLicStatus));
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            DisableButtons();
            btnOpen.Image = Resources.open_selected;
            pctTitle.Image = Resources.open;
            lblTitle.Text = "Job list";
            FillLanguage();
            LoadMain(new HistoryList());
        }

        #endregion

        private void notifyIconApp_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the window. It starts minimized with no control box, and the tray icon's menu
        /// offers Show and Quit while Start and Stop are hidden. btnRunning is disabled, and
        /// timerLic is enabled before the constructor sets its interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainFrm));
            this.pctColorbar = new PictureBox();
            this.lblDateTime = new Label();
            this.panelClose = new Panel();
            this.pictureBox1 = new PictureBox();
            this.pictureBox2 = new PictureBox();
            this.imgCancel = new PictureBox();
            this.pctClose = new PictureBox();
            this.panelTitle = new Panel();
            this.lblError = new Label();
            this.pctTitle = new PictureBox();
            this.lblTitle = new Label();
            this.panelSimulators = new Panel();
            this.btnRunning = new PictureBox();
            this.btnDongle = new Button();
            this.lblVersion = new Label();
            this.panelBottom = new Panel();
            this.panelMain = new Panel();
            this.label1 = new Label();
            this.btnLogo = new Button();
            this.btnOpen = new Button();
            this.btnSettings = new Button();
            this.btnExport = new Button();
            this.btnImport = new Button();
            this.panelLogo = new Panel();
            this.panelMenu = new Panel();
            this.timerLic = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStripApp = new ContextMenuStrip(this.components);
            this.startToolStripMenuItem = new ToolStripMenuItem();
            this.stopToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.showToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.quitToolStripMenuItem = new ToolStripMenuItem();
            this.notifyIconApp = new NotifyIcon(this.components);
            ((ISupportInitialize)(this.pctColorbar)).BeginInit();
            this.panelClose.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((ISupportInitialize)(this.imgCancel)).BeginInit();
            ((ISupportInitialize)(this.pctClose)).BeginInit();
            this.panelTitle.SuspendLayout();
            ((ISupportInitialize)(this.pctTitle)).BeginInit();
            this.panelSimulators.SuspendLayout();
            ((ISupportInitialize)(this.btnRunning)).BeginInit();
            this.panelBottom.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.panelLogo.SuspendLayout();
            this.panelMenu.SuspendLayout();
            this.contextMenuStripApp.SuspendLayout();
            this.SuspendLayout();
            // 
            // pctColorbar
            // 
            this.pctColorbar.Dock = DockStyle.Top;
            this.pctColorbar.Location = new Point(88, 85);
            this.pctColorbar.Name = "pctColorbar";
            this.pctColorbar.Size = new Size(1024, 5);
            this.pctColorbar.TabIndex = 10;
            this.pctColorbar.TabStop = false;
            // 
            // lblDateTime
            // 
            this.lblDateTime.AutoSize = true;
            this.lblDateTime.BackColor = Color.Transparent;
            this.lblDateTime.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblDateTime.ForeColor = SystemColors.ControlText;
            this.lblDateTime.Location = new Point(4, 58);
            this.lblDateTime.Name = "lblDateTime";
            this.lblDateTime.Size = new Size(0, 17);
            this.lblDateTime.TabIndex = 9;
            // 
            // panelClose
            // 
            this.panelClose.BackColor = Color.FromArgb(0, 156, 221);
            this.panelClose.Controls.Add(this.pictureBox1);
            this.panelClose.Controls.Add(this.pictureBox2);
            this.panelClose.Controls.Add(this.imgCancel);
            this.panelClose.Controls.Add(this.pctClose);
            this.panelClose.Dock = DockStyle.Right;
            this.panelClose.Location = new Point(950, 0);
            this.panelClose.Name = "panelClose";
            this.panelClose.Size = new Size(74, 85);
            this.panelClose.TabIndex = 7;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = Color.FromArgb(0, 156, 221);
            this.pictureBox1.Image = Resources.minimize3;
            this.pictureBox1.Location = new Point(24, 0);
            this.pictureBox1.Margin = new Padding(0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(25, 32);
            this.pictureBox1.TabIndex = 13;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new EventHandler(this.imgCancel_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = Color.FromArgb(0, 156, 221);
            this.pictureBox2.BackgroundImageLayout = ImageLayout.None;
            this.pictureBox2.Image = Resources.close3;
            this.pictureBox2.Location = new Point(48, 0);
            this.pictureBox2.Margin = new Padding(0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(26, 32);
            this.pictureBox2.TabIndex = 12;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Click += new EventHandler(this.imgClose_Click);
            // 
            // imgCancel
            // 
            this.imgCancel.BackColor = SystemColors.GradientActiveCaption;
            this.imgCancel.Image = ((Image)(resources.GetObject("imgCancel.Image")));
            this.imgCancel.Location = new Point(8, 60);
            this.imgCancel.Name = "imgCancel";
            this.imgCancel.Size = new Size(28, 19);
            this.imgCancel.SizeMode = PictureBoxSizeMode.StretchImage;
            this.imgCancel.TabIndex = 11;
            this.imgCancel.TabStop = false;
            this.imgCancel.Visible = false;
            this.imgCancel.Click += new EventHandler(this.imgCancel_Click);
            // 
            // pctClose
            // 
            this.pctClose.BackColor = SystemColors.GradientActiveCaption;
            this.pctClose.Image = ((Image)(resources.GetObject("pctClose.Image")));
            this.pctClose.Location = new Point(35, 60);
            this.pctClose.Name = "pctClose";
            this.pctClose.Size = new Size(28, 19);
            this.pctClose.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pctClose.TabIndex = 10;
            this.pctClose.TabStop = false;
            this.pctClose.Visible = false;
            this.pctClose.Click += new EventHandler(this.imgClose_Click);
            // 
            // panelTitle
            // 
            this.panelTitle.BackColor = Color.FromArgb(0, 156, 221);
            this.panelTitle.Controls.Add(this.lblError);
            this.panelTitle.Controls.Add(this.pctTitle);
            this.panelTitle.Controls.Add(this.lblDateTime);
            this.panelTitle.Controls.Add(this.lblTitle);
            this.panelTitle.Controls.Add(this.panelClose);
            this.panelTitle.Dock = DockStyle.Top;
            this.panelTitle.Location = new Point(88, 0);
            this.panelTitle.Name = "panelTitle";
            this.panelTitle.Size = new Size(1024, 85);
            this.panelTitle.TabIndex = 9;
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.Dock = DockStyle.Bottom;
            this.lblError.Location = new Point(0, 72);
            this.lblError.Name = "lblError";
            this.lblError.Size = new Size(0, 13);
            this.lblError.TabIndex = 11;
            this.lblError.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pctTitle
            // 
            this.pctTitle.Image = Resources.open;
            this.pctTitle.Location = new Point(67, 15);
            this.pctTitle.Name = "pctTitle";
            this.pctTitle.Size = new Size(50, 50);
            this.pctTitle.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pctTitle.TabIndex = 10;
            this.pctTitle.TabStop = false;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = Color.Transparent;
            this.lblTitle.Font = new Font("Microsoft YaHei UI", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.ForeColor = SystemColors.Window;
            this.lblTitle.Location = new Point(146, 30);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(81, 26);
            this.lblTitle.TabIndex = 6;
            this.lblTitle.Text = "Job list";
            // 
            // panelSimulators
            // 
            this.panelSimulators.BackColor = Color.FromArgb(248, 245, 180);
            this.panelSimulators.Controls.Add(this.btnRunning);
            this.panelSimulators.Controls.Add(this.btnDongle);
            this.panelSimulators.Dock = DockStyle.Fill;
            this.panelSimulators.Location = new Point(117, 0);
            this.panelSimulators.Name = "panelSimulators";
            this.panelSimulators.Size = new Size(907, 42);
            this.panelSimulators.TabIndex = 21;
            // 
            // btnRunning
            // 
            this.btnRunning.Dock = DockStyle.Right;
            this.btnRunning.Enabled = false;
            this.btnRunning.Image = Resources.pause;
            this.btnRunning.Location = new Point(865, 0);
            this.btnRunning.Name = "btnRunning";
            this.btnRunning.Size = new Size(42, 42);
            this.btnRunning.SizeMode = PictureBoxSizeMode.StretchImage;
            this.btnRunning.TabIndex = 1;
            this.btnRunning.TabStop = false;
            this.btnRunning.Click += new EventHandler(this.btnRunning_Click);
            // 
            // btnDongle
            // 
            this.btnDongle.AutoSize = true;
            this.btnDongle.BackColor = Color.FromArgb(248, 245, 180);
            this.btnDongle.Dock = DockStyle.Left;
            this.btnDongle.FlatAppearance.BorderSize = 0;
            this.btnDongle.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnDongle.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnDongle.FlatStyle = FlatStyle.Flat;
            this.btnDongle.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Bold);
            this.btnDongle.Image = Resources.donglesmall_red;
            this.btnDongle.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnDongle.Location = new Point(0, 0);
            this.btnDongle.Name = "btnDongle";
            this.btnDongle.Size = new Size(119, 42);
            this.btnDongle.TabIndex = 0;
            this.btnDongle.Text = "0";
            this.btnDongle.TextAlign = ContentAlignment.MiddleLeft;
            this.btnDongle.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnDongle.UseVisualStyleBackColor = false;
            this.btnDongle.Click += new EventHandler(this.imgDongle_Click);
            // 
            // lblVersion
            // 
            this.lblVersion.BackColor = Color.FromArgb(248, 245, 180);
            this.lblVersion.Dock = DockStyle.Left;
            this.lblVersion.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblVersion.Location = new Point(0, 0);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Padding = new Padding(10, 0, 0, 0);
            this.lblVersion.Size = new Size(117, 42);
            this.lblVersion.TabIndex = 0;
            this.lblVersion.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panelBottom
            // 
            this.panelBottom.BackColor = Color.PaleTurquoise;
            this.panelBottom.Controls.Add(this.panelSimulators);
            this.panelBottom.Controls.Add(this.lblVersion);
            this.panelBottom.Dock = DockStyle.Bottom;
            this.panelBottom.Location = new Point(0, 542);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new Size(1024, 42);
            this.panelBottom.TabIndex = 4;
            // 
            // panelMain
            // 
            this.panelMain.BackColor = SystemColors.Window;
            this.panelMain.Controls.Add(this.label1);
            this.panelMain.Controls.Add(this.panelBottom);
            this.panelMain.Dock = DockStyle.Fill;
            this.panelMain.Location = new Point(88, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new Size(1024, 584);
            this.panelMain.TabIndex = 8;
            // 
            // label1
            // 
            this.label1.Dock = DockStyle.Fill;
            this.label1.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = SystemColors.InactiveCaption;
            this.label1.Location = new Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(1024, 542);
            this.label1.TabIndex = 5;
            this.label1.Text = "Select option!";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btnLogo
            // 
            this.btnLogo.BackColor = Color.CornflowerBlue;
            this.btnLogo.Dock = DockStyle.Fill;
            this.btnLogo.FlatAppearance.BorderColor = Color.DarkBlue;
            this.btnLogo.FlatAppearance.BorderSize = 7;
            this.btnLogo.FlatStyle = FlatStyle.Flat;
            this.btnLogo.Font = new Font("Microsoft Tai Le", 36F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnLogo.ForeColor = Color.DarkBlue;
            this.btnLogo.Location = new Point(0, 0);
            this.btnLogo.Name = "btnLogo";
            this.btnLogo.Size = new Size(88, 85);
            this.btnLogo.TabIndex = 2;
            this.btnLogo.Text = "C";
            this.btnLogo.UseVisualStyleBackColor = false;
            this.btnLogo.Visible = false;
            // 
            // btnOpen
            // 
            this.btnOpen.FlatAppearance.BorderSize = 0;
            this.btnOpen.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnOpen.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnOpen.FlatStyle = FlatStyle.Flat;
            this.btnOpen.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnOpen.ForeColor = SystemColors.Window;
            this.btnOpen.Image = ((Image)(resources.GetObject("btnOpen.Image")));
            this.btnOpen.Location = new Point(-1, 115);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new Size(88, 55);
            this.btnOpen.TabIndex = 18;
            this.btnOpen.TextAlign = ContentAlignment.BottomCenter;
            this.btnOpen.TextImageRelation = TextImageRelation.ImageAboveText;
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new EventHandler(this.btnOpen_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.Dock = DockStyle.Bottom;
            this.btnSettings.FlatAppearance.BorderSize = 0;
            this.btnSettings.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnSettings.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnSettings.FlatStyle = FlatStyle.Flat;
            this.btnSettings.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnSettings.ForeColor = SystemColors.Window;
            this.btnSettings.Image = Resources.config;
            this.btnSettings.ImageAlign = ContentAlignment.TopCenter;
            this.btnSettings.Location = new Point(0, 501);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new Size(88, 83);
            this.btnSettings.TabIndex = 14;
            this.btnSettings.TextAlign = ContentAlignment.BottomCenter;
            this.btnSettings.TextImageRelation = TextImageRelation.ImageAboveText;
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new EventHandler(this.btnSettings_Click);
            // 
            // btnExport
            // 
            this.btnExport.FlatAppearance.BorderSize = 0;
            this.btnExport.FlatStyle = FlatStyle.Flat;
            this.btnExport.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnExport.ForeColor = SystemColors.Window;
            this.btnExport.ImageAlign = ContentAlignment.TopCenter;
            this.btnExport.Location = new Point(0, 478);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new Size(88, 51);
            this.btnExport.TabIndex = 15;
            this.btnExport.Text = "Export";
            this.btnExport.TextAlign = ContentAlignment.BottomCenter;
            this.btnExport.TextImageRelation = TextImageRelation.ImageAboveText;
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Visible = false;
            // 
            // btnImport
            // 
            this.btnImport.FlatAppearance.BorderSize = 0;
            this.btnImport.FlatStyle = FlatStyle.Flat;
            this.btnImport.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnImport.ForeColor = SystemColors.Window;
            this.btnImport.ImageAlign = ContentAlignment.TopCenter;
            this.btnImport.Location = new Point(0, 515);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new Size(88, 51);
            this.btnImport.TabIndex = 16;
            this.btnImport.Text = "Import";
            this.btnImport.TextAlign = ContentAlignment.BottomCenter;
            this.btnImport.TextImageRelation = TextImageRelation.ImageAboveText;
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Visible = false;
            // 
            // panelLogo
            // 
            this.panelLogo.BackColor = SystemColors.Window;
            this.panelLogo.BackgroundImage = Resources.C;
            this.panelLogo.BackgroundImageLayout = ImageLayout.Stretch;
            this.panelLogo.Controls.Add(this.btnLogo);
            this.panelLogo.Dock = DockStyle.Top;
            this.panelLogo.Location = new Point(0, 0);
            this.panelLogo.Name = "panelLogo";
            this.panelLogo.Size = new Size(88, 85);
            this.panelLogo.TabIndex = 1;
            // 
            // panelMenu
            // 
            this.panelMenu.BackColor = Color.FromArgb(48, 48, 48);
            this.panelMenu.Controls.Add(this.btnOpen);
            this.panelMenu.Controls.Add(this.btnSettings);
            this.panelMenu.Controls.Add(this.btnExport);
            this.panelMenu.Controls.Add(this.btnImport);
            this.panelMenu.Controls.Add(this.panelLogo);
            this.panelMenu.Dock = DockStyle.Left;
            this.panelMenu.Location = new Point(0, 0);
            this.panelMenu.Name = "panelMenu";
            this.panelMenu.Size = new Size(88, 584);
            this.panelMenu.TabIndex = 7;
            // 
            // timerLic
            // 
            this.timerLic.Enabled = true;
            this.timerLic.Tick += new EventHandler(this.timerLic_Tick);
            // 
            // contextMenuStripApp
            // 
            this.contextMenuStripApp.Items.AddRange(new ToolStripItem[] {
            this.startToolStripMenuItem,
            this.stopToolStripMenuItem,
            this.toolStripMenuItem1,
            this.showToolStripMenuItem,
            this.toolStripMenuItem2,
            this.quitToolStripMenuItem});
            this.contextMenuStripApp.Name = "contextMenuStripApp";
            this.contextMenuStripApp.Size = new Size(104, 104);
            // 
            // startToolStripMenuItem
            // 
            this.startToolStripMenuItem.Name = "startToolStripMenuItem";
            this.startToolStripMenuItem.Size = new Size(103, 22);
            this.startToolStripMenuItem.Text = "Start";
            this.startToolStripMenuItem.Visible = false;
            this.startToolStripMenuItem.Click += new EventHandler(this.startToolStripMenuItem_Click);
            // 
            // stopToolStripMenuItem
            // 
            this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            this.stopToolStripMenuItem.Size = new Size(103, 22);
            this.stopToolStripMenuItem.Text = "Stop";
            this.stopToolStripMenuItem.Visible = false;
            this.stopToolStripMenuItem.Click += new EventHandler(this.stopToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(100, 6);
            this.toolStripMenuItem1.Visible = false;
            // 
            // showToolStripMenuItem
            // 
            this.showToolStripMenuItem.Name = "showToolStripMenuItem";
            this.showToolStripMenuItem.Size = new Size(103, 22);
            this.showToolStripMenuItem.Text = "Show";
            this.showToolStripMenuItem.Click += new EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new Size(100, 6);
            // 
            // quitToolStripMenuItem
            // 
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            this.quitToolStripMenuItem.Size = new Size(103, 22);
            this.quitToolStripMenuItem.Text = "Quit";
            this.quitToolStripMenuItem.Click += new EventHandler(this.quitToolStripMenuItem_Click);
            // 
            // notifyIconApp
            // 
            this.notifyIconApp.ContextMenuStrip = this.contextMenuStripApp;
            this.notifyIconApp.Icon = Resources.client;
            this.notifyIconApp.Text = appName;
            this.notifyIconApp.Visible = true;
            this.notifyIconApp.MouseDoubleClick += new MouseEventHandler(this.notifyIconApp_MouseDoubleClick);
            // 
            // MainFrm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1112, 584);
            this.ControlBox = false;
            this.Controls.Add(this.pctColorbar);
            this.Controls.Add(this.panelTitle);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelMenu);
            this.Icon = Resources.client;
            this.MinimumSize = new Size(1128, 600);
            this.Name = "MainFrm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = appName;
            this.WindowState = FormWindowState.Minimized;
            this.FormClosing += new FormClosingEventHandler(this.MainFrm_FormClosing);
            this.Load += new EventHandler(this.MainFrm_Load);
            ((ISupportInitialize)(this.pctColorbar)).EndInit();
            this.panelClose.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            ((ISupportInitialize)(this.pictureBox2)).EndInit();
            ((ISupportInitialize)(this.imgCancel)).EndInit();
            ((ISupportInitialize)(this.pctClose)).EndInit();
            this.panelTitle.ResumeLayout(false);
            this.panelTitle.PerformLayout();
            ((ISupportInitialize)(this.pctTitle)).EndInit();
            this.panelSimulators.ResumeLayout(false);
            this.panelSimulators.PerformLayout();
            ((ISupportInitialize)(this.btnRunning)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.panelLogo.ResumeLayout(false);
            this.panelMenu.ResumeLayout(false);
            this.contextMenuStripApp.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private IContainer components;
        private PictureBox pctColorbar;
        private Label lblDateTime;
        private Panel panelClose;
        private PictureBox pctClose;
        private Panel panelTitle;
        private Panel panelSimulators;
        private Label lblVersion;
        private Panel panelBottom;
        private Panel panelMain;
        private Label label1;
        private Button btnLogo;
        private Button btnOpen;
        private Button btnSettings;
        private Button btnExport;
        private Button btnImport;
        private Panel panelLogo;
        private Panel panelMenu;
        private PictureBox imgCancel;
        private Button btnDongle;
        private PictureBox pctTitle;
        private Label lblTitle;
        /// <summary>
        /// A Windows Forms timer, so its hourly ticks run CheckLicStatus on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer timerLic;
        private ContextMenuStrip contextMenuStripApp;
        private ToolStripMenuItem startToolStripMenuItem;
        private ToolStripMenuItem stopToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem quitToolStripMenuItem;
        private NotifyIcon notifyIconApp;
        private Label lblError;
        /// <summary>
        /// Disabled in the designer, so it never raises Click from the mouse. Its handler only runs
        /// when CheckLicStatus calls it, and its image shows the current state.
        /// </summary>
        private PictureBox btnRunning;
        private ToolStripMenuItem showToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
    }
}
