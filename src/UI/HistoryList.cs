using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelvaTro.Classes;
using SelvaTro.Models;

namespace SelvaTro.UI
{
    /// <summary>
    /// The Job list page: one XButton per converted job in Items4Display.Items (thumbnail, name,
    /// creation date), newest on top. The conversion thread adds the items, so they are picked up
    /// by timerRefresh on the UI thread. MainFrm's title and colour bar lie over the top 90 pixels
    /// of panelMain, so the page's top padding keeps the list below them.
    /// </summary>
    public class HistoryList : Form
    {
        /// <summary>
        /// The button shown for each item now on the page.
        /// </summary>
        Dictionary<Item4Display, XButton> buttons = new Dictionary<Item4Display, XButton>();

        public HistoryList()
        {
            InitializeComponent();
        }

        private void HistoryList_Load(object sender, EventArgs e)
        {
            RefreshItems();
            timerRefresh.Start();
        }

        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            RefreshItems();
        }

        /// <summary>
        /// Shows each item not yet on the page and sets it to show; an item marked delete loses its
        /// button and leaves the list. Docked to the top, the last button added sits on top, so
        /// going through the list from oldest to newest puts the newest first.
        /// </summary>
        void RefreshItems()
        {
            // Items the conversion thread adds after Count is read wait for the next tick.
            int count = Items4Display.Items.Count;
            List<Item4Display> deleted = new List<Item4Display>();
            for (int i = 0; i < count; i++)
            {
                Item4Display item = Items4Display.Items[i];
                if (item.status == Item4Display.enStatus.delete)
                {
                    deleted.Add(item);
                    if (buttons.ContainsKey(item))
                    {
                        buttons[item].Dispose();
                        buttons.Remove(item);
                    }
                }
                else if (!buttons.ContainsKey(item))
                {
                    item.status = Item4Display.enStatus.show;
                    XButton btn = new XButton();
                    btn.BackColor = SystemColors.Window;
                    btn.Dock = DockStyle.Top;
                    btn.FlatStyle = FlatStyle.Flat;
                    btn.FlatAppearance.BorderColor = SystemColors.InactiveCaption;
                    btn.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Bold);
                    btn.Image = item.image;
                    btn.ImageAlign = ContentAlignment.MiddleLeft;
                    btn.Padding = new Padding(5, 0, 0, 0);
                    btn.SpaceText2Image = 10;
                    btn.Size = new Size(1000, 75);
                    btn.JobText = item.name;
                    btn.DateText = item.creation.ToString();
                    btn.Tag = item;
                    btn.Click += new EventHandler(this.item_Click);
                    buttons.Add(item, btn);
                    this.panelItems.Controls.Add(btn);
                }
            }
            foreach (Item4Display item in deleted)
            {
                Items4Display.Items.Remove(item);
            }
        }

        /// <summary>
        /// Opens the job's preview with the program the system has for its URL. Without one
        /// (Mono finds no browser) Process.Start throws, and under Mono an exception left in a
        /// click handler takes the window down, so it is only logged.
        /// </summary>
        private void item_Click(object sender, EventArgs e)
        {
            Item4Display item = (Item4Display)((XButton)sender).Tag;
            if (item.previewURL != "")
            {
                try
                {
                    System.Diagnostics.Process.Start(item.previewURL);
                }
                catch (Exception ex)
                {
                    LogFiles.SaveLogFile("Open preview " + item.previewURL + ": " + ex.Message, (int)LogfileType.Error);
                }
            }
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

        private void InitializeComponent()
        {
            this.components = new Container();
            this.panelItems = new Panel();
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // panelItems
            // 
            this.panelItems.AutoScroll = true;
            this.panelItems.BackColor = SystemColors.Window;
            this.panelItems.Dock = DockStyle.Fill;
            this.panelItems.Location = new Point(0, 0);
            this.panelItems.Name = "panelItems";
            this.panelItems.Padding = new Padding(10);
            this.panelItems.Size = new Size(1024, 542);
            this.panelItems.TabIndex = 0;
            // 
            // timerRefresh
            // 
            this.timerRefresh.Interval = 1000;
            this.timerRefresh.Tick += new EventHandler(this.timerRefresh_Tick);
            // 
            // HistoryList
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new Size(1024, 542);
            this.Controls.Add(this.panelItems);
            this.Name = "HistoryList";
            this.Padding = new Padding(0, 90, 0, 0);
            this.Text = "Job list";
            this.Load += new EventHandler(this.HistoryList_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private IContainer components;
        private Panel panelItems;
        /// <summary>
        /// A Windows Forms timer, so RefreshItems runs on the UI thread.
        /// </summary>
        private System.Windows.Forms.Timer timerRefresh;
    }
}
