/*
 * Builds the Setup page's controls, fills them from ConfigFile, and on Save writes each one back
 * before the licence delegate runs. Four CheckBoxes drawn as flat buttons act as toggles, and one
 * shared handler gives each the toggle_on or toggle_off image. Plate and print measures use
 * NumericUpDown fields with two decimals and a range of 0 to 10000. Edits stay only in the
 * controls until Save is clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelvaTro.Classes;
using SelvaTro.Controls;
using SelvaTro.Properties;

namespace SelvaTro.UI
{
    /// <summary>
    /// The Setup page: the [GENERAL] settings ConfigFile saves. Save writes them back through
    /// ConfigFile, saves the ini and then calls the delegate MainFrm passes (CheckLicStatus), so
    /// the licence is checked again with the new settings. The fields start 90 pixels down, below
    /// MainFrm's title and colour bar, which lie over the top of panelMain.
    /// </summary>
    public class SettingsFrm : Form
    {
        /// <summary>
        /// The delegate from the constructor; btnSave_Click calls it with false after each save.
        /// </summary>
        Func<bool, int> checkLicence;

        public SettingsFrm(Func<bool, int> _checkLicence)
        {
            InitializeComponent();
            checkLicence = _checkLicence;
            // Runs after InitializeComponent, which creates the controls it fills; called before
            // it, every control would still be null.
            FillSettings();
        }

        private void FillSettings()
        {
            // The designer starts each toggle unchecked with toggle_off, so CheckedChanged fires,
            // and the image changes, only for a setting that is true.
            chkLocalServer.Checked = ConfigFile.IsServerLocal;
            txtServerIP.Text = ConfigFile.ServerIPAddress;
            txtClientIP.Text = ConfigFile.ClientIPAddress4ServerJobs;
            chkUseIZPerfectSetup.Checked = ConfigFile.UseIZPerfectSetup;
            chkSaveXML.Checked = ConfigFile.IsSaveXML;
            txtXMLPath.Text = ConfigFile.SaveXMLPath;
            chkLogActive.Checked = ConfigFile.LogActive;
            // The list holds only "plate" and "sheet", and Constants' default is "plate".
            cmbPrepressLayout.Text = ConfigFile.PrepressLayout;
            txtPrintPosition.Text = ConfigFile.PrintPosition;
            // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum 0 and Maximum
            // 10000, so each stored measure must lie in that range for the page to open.
            numPlateWidth.Value = (decimal)ConfigFile.PlateWidth;
            numPlateHeight.Value = (decimal)ConfigFile.PlateHeight;
            numPrintHeight.Value = (decimal)ConfigFile.PrintHeight;
            numStartPrintBottom.Value = (decimal)ConfigFile.StartPrintBottom;
            numCutOffPaper.Value = (decimal)ConfigFile.CutOffPaperBottom;
        }

        private void toggle_CheckedChanged(object sender, EventArgs e)
        {
            // Shared by the four toggles; sender is the CheckBox whose state changed.
            CheckBox chk = (CheckBox)sender;
            chk.Image = chk.Checked ? Resources.toggle_on : Resources.toggle_off;
        }

        /// <summary>
        /// An empty address keeps the stored one: ServerIPAddress's setter ignores a blank value,
        /// and the client address is only set when not blank.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            ConfigFile.IsServerLocal = chkLocalServer.Checked;
            ConfigFile.ServerIPAddress = txtServerIP.Text;
            // Surrounding spaces are dropped from the client address, while the server address
            // goes to its setter as typed.
            if (txtClientIP.Text.Trim() != "")
            {
                ConfigFile.ClientIPAddress4ServerJobs = txtClientIP.Text.Trim();
            }
            ConfigFile.UseIZPerfectSetup = chkUseIZPerfectSetup.Checked;
            ConfigFile.IsSaveXML = chkSaveXML.Checked;
            ConfigFile.SaveXMLPath = txtXMLPath.Text;
            ConfigFile.LogActive = chkLogActive.Checked;
            ConfigFile.PrepressLayout = cmbPrepressLayout.Text;
            ConfigFile.PrintPosition = txtPrintPosition.Text;
            ConfigFile.PlateWidth = (double)numPlateWidth.Value;
            ConfigFile.PlateHeight = (double)numPlateHeight.Value;
            ConfigFile.PrintHeight = (double)numPrintHeight.Value;
            ConfigFile.StartPrintBottom = (double)numStartPrintBottom.Value;
            ConfigFile.CutOffPaperBottom = (double)numCutOffPaper.Value;
            // Runs after all the setters above, so the file is written with every value from the
            // form.
            ConfigFile.SaveFile();

            checkLicence(false);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Labels sit at x 30 and 540 with their inputs at 230 and 740, in rows 45 pixels apart,
        /// with Save below them at y 450.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblLocalServer = new Label();
            this.chkLocalServer = new CheckBox();
            this.lblServerIP = new Label();
            this.txtServerIP = new IPTextBox();
            this.lblClientIP = new Label();
            this.txtClientIP = new IPTextBox();
            this.lblUseIZPerfectSetup = new Label();
            this.chkUseIZPerfectSetup = new CheckBox();
            this.lblSaveXML = new Label();
            this.chkSaveXML = new CheckBox();
            this.lblXMLPath = new Label();
            this.txtXMLPath = new TextBox();
            this.lblLogActive = new Label();
            this.chkLogActive = new CheckBox();
            this.lblPrepressLayout = new Label();
            this.cmbPrepressLayout = new ComboBox();
            this.lblPrintPosition = new Label();
            this.txtPrintPosition = new TextBox();
            this.lblPlateWidth = new Label();
            this.numPlateWidth = new NumericUpDown();
            this.lblPlateHeight = new Label();
            this.numPlateHeight = new NumericUpDown();
            this.lblPrintHeight = new Label();
            this.numPrintHeight = new NumericUpDown();
            this.lblStartPrintBottom = new Label();
            this.numStartPrintBottom = new NumericUpDown();
            this.lblCutOffPaper = new Label();
            this.numCutOffPaper = new NumericUpDown();
            this.btnSave = new Button();
            ((ISupportInitialize)(this.numPlateWidth)).BeginInit();
            ((ISupportInitialize)(this.numPlateHeight)).BeginInit();
            ((ISupportInitialize)(this.numPrintHeight)).BeginInit();
            ((ISupportInitialize)(this.numStartPrintBottom)).BeginInit();
            ((ISupportInitialize)(this.numCutOffPaper)).BeginInit();
            this.SuspendLayout();
            // 
            // lblLocalServer
            // 
            this.lblLocalServer.AutoSize = true;
            this.lblLocalServer.Location = new Point(30, 126);
            this.lblLocalServer.Name = "lblLocalServer";
            this.lblLocalServer.Size = new Size(150, 18);
            this.lblLocalServer.TabIndex = 0;
            this.lblLocalServer.Text = "Local server";
            // 
            // chkLocalServer
            // 
            this.chkLocalServer.Appearance = Appearance.Button;
            this.chkLocalServer.FlatAppearance.BorderSize = 0;
            this.chkLocalServer.FlatStyle = FlatStyle.Flat;
            this.chkLocalServer.Image = Resources.toggle_off;
            this.chkLocalServer.Location = new Point(230, 120);
            this.chkLocalServer.Name = "chkLocalServer";
            this.chkLocalServer.Size = new Size(50, 32);
            this.chkLocalServer.TabIndex = 1;
            this.chkLocalServer.UseVisualStyleBackColor = true;
            this.chkLocalServer.CheckedChanged += new EventHandler(this.toggle_CheckedChanged);
            // 
            // lblServerIP
            // 
            this.lblServerIP.AutoSize = true;
            this.lblServerIP.Location = new Point(30, 171);
            this.lblServerIP.Name = "lblServerIP";
            this.lblServerIP.Size = new Size(150, 18);
            this.lblServerIP.TabIndex = 2;
            this.lblServerIP.Text = "Server address";
            // 
            // txtServerIP
            // 
            this.txtServerIP.Location = new Point(230, 169);
            this.txtServerIP.Name = "txtServerIP";
            this.txtServerIP.Size = new Size(150, 24);
            this.txtServerIP.TabIndex = 3;
            // 
            // lblClientIP
            // 
            this.lblClientIP.AutoSize = true;
            this.lblClientIP.Location = new Point(30, 216);
            this.lblClientIP.Name = "lblClientIP";
            this.lblClientIP.Size = new Size(150, 18);
            this.lblClientIP.TabIndex = 4;
            this.lblClientIP.Text = "Client address";
            // 
            // txtClientIP
            // 
            this.txtClientIP.Location = new Point(230, 214);
            this.txtClientIP.Name = "txtClientIP";
            this.txtClientIP.Size = new Size(150, 24);
            this.txtClientIP.TabIndex = 5;
            // 
            // lblUseIZPerfectSetup
            // 
            this.lblUseIZPerfectSetup.AutoSize = true;
            this.lblUseIZPerfectSetup.Location = new Point(30, 261);
            this.lblUseIZPerfectSetup.Name = "lblUseIZPerfectSetup";
            this.lblUseIZPerfectSetup.Size = new Size(150, 18);
            this.lblUseIZPerfectSetup.TabIndex = 6;
            this.lblUseIZPerfectSetup.Text = "Press connection setup";
            // 
            // chkUseIZPerfectSetup
            // 
            this.chkUseIZPerfectSetup.Appearance = Appearance.Button;
            this.chkUseIZPerfectSetup.FlatAppearance.BorderSize = 0;
            this.chkUseIZPerfectSetup.FlatStyle = FlatStyle.Flat;
            this.chkUseIZPerfectSetup.Image = Resources.toggle_off;
            this.chkUseIZPerfectSetup.Location = new Point(230, 255);
            this.chkUseIZPerfectSetup.Name = "chkUseIZPerfectSetup";
            this.chkUseIZPerfectSetup.Size = new Size(50, 32);
            this.chkUseIZPerfectSetup.TabIndex = 7;
            this.chkUseIZPerfectSetup.UseVisualStyleBackColor = true;
            this.chkUseIZPerfectSetup.CheckedChanged += new EventHandler(this.toggle_CheckedChanged);
            // 
            // lblSaveXML
            // 
            this.lblSaveXML.AutoSize = true;
            this.lblSaveXML.Location = new Point(30, 306);
            this.lblSaveXML.Name = "lblSaveXML";
            this.lblSaveXML.Size = new Size(150, 18);
            this.lblSaveXML.TabIndex = 8;
            this.lblSaveXML.Text = "XML output";
            // 
            // chkSaveXML
            // 
            this.chkSaveXML.Appearance = Appearance.Button;
            this.chkSaveXML.FlatAppearance.BorderSize = 0;
            this.chkSaveXML.FlatStyle = FlatStyle.Flat;
            this.chkSaveXML.Image = Resources.toggle_off;
            this.chkSaveXML.Location = new Point(230, 300);
            this.chkSaveXML.Name = "chkSaveXML";
            this.chkSaveXML.Size = new Size(50, 32);
            this.chkSaveXML.TabIndex = 9;
            this.chkSaveXML.UseVisualStyleBackColor = true;
            this.chkSaveXML.CheckedChanged += new EventHandler(this.toggle_CheckedChanged);
            // 
            // lblXMLPath
            // 
            this.lblXMLPath.AutoSize = true;
            this.lblXMLPath.Location = new Point(30, 351);
            this.lblXMLPath.Name = "lblXMLPath";
            this.lblXMLPath.Size = new Size(150, 18);
            this.lblXMLPath.TabIndex = 10;
            this.lblXMLPath.Text = "XML folder";
            // 
            // txtXMLPath
            // 
            this.txtXMLPath.Location = new Point(230, 349);
            this.txtXMLPath.Name = "txtXMLPath";
            this.txtXMLPath.Size = new Size(250, 24);
            this.txtXMLPath.TabIndex = 11;
            // 
            // lblLogActive
            // 
            this.lblLogActive.AutoSize = true;
            this.lblLogActive.Location = new Point(30, 396);
            this.lblLogActive.Name = "lblLogActive";
            this.lblLogActive.Size = new Size(150, 18);
            this.lblLogActive.TabIndex = 12;
            this.lblLogActive.Text = "Log active";
            // 
            // chkLogActive
            // 
            this.chkLogActive.Appearance = Appearance.Button;
            this.chkLogActive.FlatAppearance.BorderSize = 0;
            this.chkLogActive.FlatStyle = FlatStyle.Flat;
            this.chkLogActive.Image = Resources.toggle_off;
            this.chkLogActive.Location = new Point(230, 390);
            this.chkLogActive.Name = "chkLogActive";
            this.chkLogActive.Size = new Size(50, 32);
            this.chkLogActive.TabIndex = 13;
            this.chkLogActive.UseVisualStyleBackColor = true;
            this.chkLogActive.CheckedChanged += new EventHandler(this.toggle_CheckedChanged);
            // 
            // lblPrepressLayout
            // 
            this.lblPrepressLayout.AutoSize = true;
            this.lblPrepressLayout.Location = new Point(540, 126);
            this.lblPrepressLayout.Name = "lblPrepressLayout";
            this.lblPrepressLayout.Size = new Size(150, 18);
            this.lblPrepressLayout.TabIndex = 14;
            this.lblPrepressLayout.Text = "Prepress layout";
            // 
            // cmbPrepressLayout
            // 
            this.cmbPrepressLayout.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbPrepressLayout.Items.AddRange(new object[] {
            "plate",
            "sheet"});
            this.cmbPrepressLayout.Location = new Point(740, 124);
            this.cmbPrepressLayout.Name = "cmbPrepressLayout";
            this.cmbPrepressLayout.Size = new Size(150, 24);
            this.cmbPrepressLayout.TabIndex = 15;
            // 
            // lblPrintPosition
            // 
            this.lblPrintPosition.AutoSize = true;
            this.lblPrintPosition.Location = new Point(540, 171);
            this.lblPrintPosition.Name = "lblPrintPosition";
            this.lblPrintPosition.Size = new Size(150, 18);
            this.lblPrintPosition.TabIndex = 16;
            this.lblPrintPosition.Text = "Print position";
            // 
            // txtPrintPosition
            // 
            this.txtPrintPosition.Location = new Point(740, 169);
            this.txtPrintPosition.Name = "txtPrintPosition";
            this.txtPrintPosition.Size = new Size(150, 24);
            this.txtPrintPosition.TabIndex = 17;
            // 
            // lblPlateWidth
            // 
            this.lblPlateWidth.AutoSize = true;
            this.lblPlateWidth.Location = new Point(540, 216);
            this.lblPlateWidth.Name = "lblPlateWidth";
            this.lblPlateWidth.Size = new Size(150, 18);
            this.lblPlateWidth.TabIndex = 18;
            this.lblPlateWidth.Text = "Plate width";
            // 
            // numPlateWidth
            // 
            this.numPlateWidth.DecimalPlaces = 2;
            this.numPlateWidth.Location = new Point(740, 214);
            this.numPlateWidth.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numPlateWidth.Name = "numPlateWidth";
            this.numPlateWidth.Size = new Size(150, 24);
            this.numPlateWidth.TabIndex = 19;
            // 
            // lblPlateHeight
            // 
            this.lblPlateHeight.AutoSize = true;
            this.lblPlateHeight.Location = new Point(540, 261);
            this.lblPlateHeight.Name = "lblPlateHeight";
            this.lblPlateHeight.Size = new Size(150, 18);
            this.lblPlateHeight.TabIndex = 20;
            this.lblPlateHeight.Text = "Plate height";
            // 
            // numPlateHeight
            // 
            this.numPlateHeight.DecimalPlaces = 2;
            this.numPlateHeight.Location = new Point(740, 259);
            this.numPlateHeight.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numPlateHeight.Name = "numPlateHeight";
            this.numPlateHeight.Size = new Size(150, 24);
            this.numPlateHeight.TabIndex = 21;
            // 
            // lblPrintHeight
            // 
            this.lblPrintHeight.AutoSize = true;
            this.lblPrintHeight.Location = new Point(540, 306);
            this.lblPrintHeight.Name = "lblPrintHeight";
            this.lblPrintHeight.Size = new Size(150, 18);
            this.lblPrintHeight.TabIndex = 22;
            this.lblPrintHeight.Text = "Print height";
            // 
            // numPrintHeight
            // 
            this.numPrintHeight.DecimalPlaces = 2;
            this.numPrintHeight.Location = new Point(740, 304);
            this.numPrintHeight.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numPrintHeight.Name = "numPrintHeight";
            this.numPrintHeight.Size = new Size(150, 24);
            this.numPrintHeight.TabIndex = 23;
            // 
            // lblStartPrintBottom
            // 
            this.lblStartPrintBottom.AutoSize = true;
            this.lblStartPrintBottom.Location = new Point(540, 351);
            this.lblStartPrintBottom.Name = "lblStartPrintBottom";
            this.lblStartPrintBottom.Size = new Size(150, 18);
            this.lblStartPrintBottom.TabIndex = 24;
            this.lblStartPrintBottom.Text = "Print start from bottom";
            // 
            // numStartPrintBottom
            // 
            this.numStartPrintBottom.DecimalPlaces = 2;
            this.numStartPrintBottom.Location = new Point(740, 349);
            this.numStartPrintBottom.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numStartPrintBottom.Name = "numStartPrintBottom";
            this.numStartPrintBottom.Size = new Size(150, 24);
            this.numStartPrintBottom.TabIndex = 25;
            // 
            // lblCutOffPaper
            // 
            this.lblCutOffPaper.AutoSize = true;
            this.lblCutOffPaper.Location = new Point(540, 396);
            this.lblCutOffPaper.Name = "lblCutOffPaper";
            this.lblCutOffPaper.Size = new Size(150, 18);
            this.lblCutOffPaper.TabIndex = 26;
            this.lblCutOffPaper.Text = "Cut-off paper bottom";
            // 
            // numCutOffPaper
            // 
            this.numCutOffPaper.DecimalPlaces = 2;
            this.numCutOffPaper.Location = new Point(740, 394);
            this.numCutOffPaper.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.numCutOffPaper.Name = "numCutOffPaper";
            this.numCutOffPaper.Size = new Size(150, 24);
            this.numCutOffPaper.TabIndex = 27;
            // 
            // btnSave
            // 
            this.btnSave.BackColor = Color.FromArgb(0, 156, 221);
            this.btnSave.FlatAppearance.BorderSize = 0;
            this.btnSave.FlatStyle = FlatStyle.Flat;
            this.btnSave.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btnSave.ForeColor = SystemColors.Window;
            this.btnSave.Location = new Point(30, 450);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(120, 40);
            this.btnSave.TabIndex = 28;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // SettingsFrm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(1024, 542);
            this.Controls.Add(this.lblLocalServer);
            this.Controls.Add(this.chkLocalServer);
            this.Controls.Add(this.lblServerIP);
            this.Controls.Add(this.txtServerIP);
            this.Controls.Add(this.lblClientIP);
            this.Controls.Add(this.txtClientIP);
            this.Controls.Add(this.lblUseIZPerfectSetup);
            this.Controls.Add(this.chkUseIZPerfectSetup);
            this.Controls.Add(this.lblSaveXML);
            this.Controls.Add(this.chkSaveXML);
            this.Controls.Add(this.lblXMLPath);
            this.Controls.Add(this.txtXMLPath);
            this.Controls.Add(this.lblLogActive);
            this.Controls.Add(this.chkLogActive);
            this.Controls.Add(this.lblPrepressLayout);
            this.Controls.Add(this.cmbPrepressLayout);
            this.Controls.Add(this.lblPrintPosition);
            this.Controls.Add(this.txtPrintPosition);
            this.Controls.Add(this.lblPlateWidth);
            this.Controls.Add(this.numPlateWidth);
            this.Controls.Add(this.lblPlateHeight);
            this.Controls.Add(this.numPlateHeight);
            this.Controls.Add(this.lblPrintHeight);
            this.Controls.Add(this.numPrintHeight);
            this.Controls.Add(this.lblStartPrintBottom);
            this.Controls.Add(this.numStartPrintBottom);
            this.Controls.Add(this.lblCutOffPaper);
            this.Controls.Add(this.numCutOffPaper);
            this.Controls.Add(this.btnSave);
            this.Name = "SettingsFrm";
            this.Text = "Setup";
            ((ISupportInitialize)(this.numPlateWidth)).EndInit();
            ((ISupportInitialize)(this.numPlateHeight)).EndInit();
            ((ISupportInitialize)(this.numPrintHeight)).EndInit();
            ((ISupportInitialize)(this.numStartPrintBottom)).EndInit();
            ((ISupportInitialize)(this.numCutOffPaper)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label lblLocalServer;
        private CheckBox chkLocalServer;
        private Label lblServerIP;
        private IPTextBox txtServerIP;
        private Label lblClientIP;
        private IPTextBox txtClientIP;
        private Label lblUseIZPerfectSetup;
        private CheckBox chkUseIZPerfectSetup;
        private Label lblSaveXML;
        private CheckBox chkSaveXML;
        private Label lblXMLPath;
        private TextBox txtXMLPath;
        private Label lblLogActive;
        private CheckBox chkLogActive;
        private Label lblPrepressLayout;
        private ComboBox cmbPrepressLayout;
        private Label lblPrintPosition;
        private TextBox txtPrintPosition;
        private Label lblPlateWidth;
        private NumericUpDown numPlateWidth;
        private Label lblPlateHeight;
        private NumericUpDown numPlateHeight;
        private Label lblPrintHeight;
        private NumericUpDown numPrintHeight;
        private Label lblStartPrintBottom;
        private NumericUpDown numStartPrintBottom;
        private Label lblCutOffPaper;
        private NumericUpDown numCutOffPaper;
        private Button btnSave;
    }
}
