using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using TinyDownloader.Data;
using TinyDownloader.UserControls;

sealed class MainForm : Form
{
    private System.ComponentModel.IContainer components;
    private TextBox txtUrl;
    private Button btnAdd;
    private ListView lvDownloads;
    private Button btnStart;
    private Button btnStop;
    private Button btnReset;
    private Button btnSettings;
    private Button btnHttpTest;
    private Button btnUpdates;
    private BlockBar blockBar;
    private Timer timer;

    public MainForm()
    {
        this.InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
            this.components.Dispose();

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.txtUrl = new TextBox();
        this.btnAdd = new Button();
        this.lvDownloads = new ListView();
        this.btnStart = new Button();
        this.btnStop = new Button();
        this.btnReset = new Button();
        this.btnSettings = new Button();
        this.btnHttpTest = new Button();
        this.btnUpdates = new Button();
        this.blockBar = new BlockBar();
        this.timer = new Timer(this.components);
        this.SuspendLayout();
        this.txtUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.txtUrl.Location = new System.Drawing.Point(12, 12);
        this.txtUrl.Size = new System.Drawing.Size(580, 22);
        this.btnAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.btnAdd.Location = new System.Drawing.Point(600, 11);
        this.btnAdd.Size = new System.Drawing.Size(88, 24);
        this.btnAdd.Text = "Add";
        this.btnAdd.Click += new EventHandler(this.Add);
        this.lvDownloads.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.lvDownloads.Columns.Add("File", 200);
        this.lvDownloads.Columns.Add("Status", 90);
        this.lvDownloads.Columns.Add("Progress", 70);
        this.lvDownloads.Columns.Add("Speed", 80);
        this.lvDownloads.Columns.Add("Message", 230);
        this.lvDownloads.FullRowSelect = true;
        this.lvDownloads.HideSelection = false;
        this.lvDownloads.Location = new System.Drawing.Point(12, 44);
        this.lvDownloads.MultiSelect = false;
        this.lvDownloads.Size = new System.Drawing.Size(676, 290);
        this.lvDownloads.View = View.Details;
        this.btnStart.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        this.btnStart.Location = new System.Drawing.Point(12, 376);
        this.btnStart.Size = new System.Drawing.Size(88, 26);
        this.btnStart.Text = "Start";
        this.btnStart.Click += new EventHandler(this.StartItem);
        this.btnStop.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        this.btnStop.Location = new System.Drawing.Point(106, 376);
        this.btnStop.Size = new System.Drawing.Size(88, 26);
        this.btnStop.Text = "Stop";
        this.btnStop.Click += new EventHandler(this.StopItem);
        this.btnReset.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        this.btnReset.Location = new System.Drawing.Point(200, 376);
        this.btnReset.Size = new System.Drawing.Size(88, 26);
        this.btnReset.Text = "Reset";
        this.btnReset.Click += new EventHandler(this.ResetItem);
        this.btnSettings.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.btnSettings.Location = new System.Drawing.Point(430, 376);
        this.btnSettings.Size = new System.Drawing.Size(110, 26);
        this.btnSettings.Text = "Settings...";
        this.btnSettings.Click += new EventHandler(this.OpenSettings);
        this.btnHttpTest.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.btnHttpTest.Location = new System.Drawing.Point(314, 376);
        this.btnHttpTest.Size = new System.Drawing.Size(110, 26);
        this.btnHttpTest.Text = "HTTP test...";
        this.btnHttpTest.Click += new EventHandler(this.OpenHttpTest);
        this.btnUpdates.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.btnUpdates.Location = new System.Drawing.Point(546, 376);
        this.btnUpdates.Size = new System.Drawing.Size(142, 26);
        this.btnUpdates.Text = "Check for updates...";
        this.btnUpdates.Click += new EventHandler(this.CheckForUpdates);
        this.blockBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.blockBar.Location = new System.Drawing.Point(12, 342);
        this.blockBar.Size = new System.Drawing.Size(676, 24);
        this.timer.Enabled = true;
        this.timer.Interval = 1000;
        this.timer.Tick += new EventHandler(this.RefreshList);
        this.AcceptButton = this.btnAdd;
        this.ClientSize = new System.Drawing.Size(700, 414);
        this.Controls.Add(this.txtUrl);
        this.Controls.Add(this.btnAdd);
        this.Controls.Add(this.lvDownloads);
        this.Controls.Add(this.blockBar);
        this.Controls.Add(this.btnStart);
        this.Controls.Add(this.btnStop);
        this.Controls.Add(this.btnReset);
        this.Controls.Add(this.btnHttpTest);
        this.Controls.Add(this.btnSettings);
        this.Controls.Add(this.btnUpdates);
        this.Text = Application.ProductName;
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private DownloadItem GetSelectedItem()
    {
        if (this.lvDownloads.SelectedItems.Count == 0)
            return null;

        return (DownloadItem)this.lvDownloads.SelectedItems[0].Tag;
    }

    private void Add(object sender, EventArgs e)
    {
        string url = this.txtUrl.Text.Trim();
        if (!SiteRegistry.IsSupportedUrl(url))
        {
            MessageBox.Show("No download engine takes this address.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        DownloadItem item = new DownloadItem();
        item.SetUrl(url);
        item.SetFolder(AppSettings.GetDownloadPath());
        item.SetDateAdded(DateTime.Now);
        ListViewItem row = new ListViewItem(new string[5]);
        row.Tag = item;
        this.lvDownloads.Items.Add(row).Selected = true;
        this.txtUrl.Clear();
        item.Start();
    }

    private void StartItem(object sender, EventArgs e)
    {
        if (this.GetSelectedItem() != null)
            this.GetSelectedItem().Start();
    }

    private void StopItem(object sender, EventArgs e)
    {
        if (this.GetSelectedItem() != null)
            this.GetSelectedItem().Stop();
    }

    private void ResetItem(object sender, EventArgs e)
    {
        if (this.GetSelectedItem() != null)
            this.GetSelectedItem().Reset();
    }

    private void OpenSettings(object sender, EventArgs e)
    {
        using (SettingsForm settings = new SettingsForm())
        {
            settings.ShowDialog(this);
        }
    }

    private void OpenHttpTest(object sender, EventArgs e)
    {
        using (HttpTestForm httpTest = new HttpTestForm())
        {
            httpTest.ShowDialog(this);
        }
    }

    private void CheckForUpdates(object sender, EventArgs e)
    {
        Process.Start(Application.ExecutablePath, "update");
    }

    /// <summary>
    /// Shows each item's name, status, progress, speed and message, and the selected item's parts.
    /// </summary>
    private void RefreshList(object sender, EventArgs e)
    {
        foreach (ListViewItem row in this.lvDownloads.Items)
        {
            DownloadItem item = (DownloadItem)row.Tag;
            item.UpdateSpeed();
            row.SubItems[0].Text = item.GetFileName();
            row.SubItems[1].Text = item.GetStatus().ToString();
            row.SubItems[2].Text = item.GetProgress().ToString("P0");
            row.SubItems[3].Text = (item.GetSpeed() / 1024) + " KB/s";
            row.SubItems[4].Text = item.GetError();
        }
        List<Block> blocks = new List<Block>();
        DownloadItem selected = this.GetSelectedItem();
        if (selected != null && selected.Parts != null)
        {
            foreach (DownloadPart part in selected.Parts)
            {
                blocks.Add(new Block(part.End - part.Start + 1, part.Downloaded));
            }
        }
        this.blockBar.SetBlocks(blocks);
    }
}
