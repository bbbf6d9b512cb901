/*
 * Shows and edits the program's settings on three tabs, plus the user name and password kept for
 * each supported site. The constructor copies the stored settings into the controls, loads the
 * saved host credentials into `hosts`, and fills the site list from the site registry.
 * Double-clicking a site edits `hosts` in memory only. OK writes the controls back through
 * UpdateEntry, saves `hosts`, closes the form and then raises `savedHandler`; Cancel or closing
 * the window discards those edits. The static `lastTabIndex` carries the selected tab from one
 * instance to the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Xml.Xsl;
using Microsoft.VisualBasic;
using System.Web;
using System.Security.Cryptography;

sealed class SettingsForm : Form
{
    private System.ComponentModel.IContainer components;
    private TabControl tabControlOptions;
    private TabPage optionsPage;
    private Button butOk;
    private Button butCancel;
    private Label labelThreadCount;
    private Label labelMaxConnections;
    private NumericUpDown numericThreadCount;
    private NumericUpDown numericMaxConnections;
    private TabPage behaviorPage;
    private GroupBox grpConnection;
    private GroupBox grpSaveFolder;
    private TextBox textSaveFolder;
    private Button btnSaveFolder;
    private NumericUpDown numericRetryCount;
    private Label labelRetryCount;
    private CheckBox checkMinimizeToTray;
    private CheckBox checkAutoStart;
    private TabPage sitesPage;
    private HostListView lvSites;
    private ColumnHeader colName;
    private ColumnHeader colUserName;
    private ColumnHeader colPassword;
    private ImageList ilsSites;
    private GroupBox grpApplication;
    private GroupBox grpGeneral;
    private CheckBox checkShowHidden;
    private CheckBox checkShowNotifications;
    private CheckBox checkPcInfo;
    private ToolTip toolTip;
    private GroupBox grpDownload;
    private CheckBox checkAutoHide;
    private Label labelSitesInfo;
    private ColumnHeader colAccount;
    private CheckBox checkConfirmExit;

    /// <summary>
    /// Subscribers run after OK has saved and closed the form. AddSavedHandler and
    /// RemoveSavedHandler change this field without a lock.
    /// </summary>
    private EventHandler savedHandler;
    /// <summary>
    /// In-memory copy of the stored credentials, changed by the double-click editor. It is written
    /// back only in butOk_Click.
    /// </summary>
    private List<TinyDownloader.Data.HostData> hosts;

    /// <summary>
    /// Static, so it survives the form; it is set on every close and applied by the next
    /// constructor. It starts at 0, the first tab.
    /// </summary>
    private static int lastTabIndex;
    /// <summary>
    /// The account-column cell that is currently underlined, or null when none is.
    /// </summary>
    private ListViewItem.ListViewSubItem hoveredSubItem;
    private Point lastMousePosition = new Point(-1, -1);


    public SettingsForm()
    {
        // Must run first: the calls below use controls that exist only after InitializeComponent.
        this.InitializeComponent();
        this.UpdateControl();
        // Loaded before LoadHosts, which looks up each site row in this list.
        this.hosts = AppSettings.LoadHosts();
        this.LoadHosts();
        ((TextBox)this.numericMaxConnections.Controls[1]).MaxLength = 3;
        ((TextBox)this.numericRetryCount.Controls[1]).MaxLength = 8;
        ((TextBox)this.numericThreadCount.Controls[1]).MaxLength = 3;

        // The range check keeps a stored index that no longer fits the tab count from throwing.
        if (lastTabIndex >= 0 && lastTabIndex < this.tabControlOptions.TabCount)
        {
            this.tabControlOptions.SelectedIndex = lastTabIndex;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
                components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer Code

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.tabControlOptions = new TabControl();
        this.behaviorPage = new TabPage();
        this.grpApplication = new GroupBox();
        this.checkMinimizeToTray = new CheckBox();
        this.checkAutoStart = new CheckBox();
        this.grpGeneral = new GroupBox();
        this.checkShowHidden = new CheckBox();
        this.checkPcInfo = new CheckBox();
        this.checkShowNotifications = new CheckBox();
        this.optionsPage = new TabPage();
        this.grpConnection = new GroupBox();
        this.labelThreadCount = new Label();
        this.numericRetryCount = new NumericUpDown();
        this.numericMaxConnections = new NumericUpDown();
        this.numericThreadCount = new NumericUpDown();
        this.labelRetryCount = new Label();
        this.labelMaxConnections = new Label();
        this.grpDownload = new GroupBox();
        this.checkConfirmExit = new CheckBox();
        this.checkAutoHide = new CheckBox();
        this.grpSaveFolder = new GroupBox();
        this.textSaveFolder = new TextBox();
        this.btnSaveFolder = new Button();
        this.sitesPage = new TabPage();
        this.labelSitesInfo = new Label();
        this.lvSites = new HostListView();
        this.colName = new ColumnHeader();
        this.colUserName = new ColumnHeader();
        this.colPassword = new ColumnHeader();
        this.colAccount = new ColumnHeader();
        this.ilsSites = new ImageList(this.components);
        this.butOk = new Button();
        this.butCancel = new Button();
        this.toolTip = new ToolTip(this.components);
        this.tabControlOptions.SuspendLayout();
        this.behaviorPage.SuspendLayout();
        this.grpApplication.SuspendLayout();
        this.grpGeneral.SuspendLayout();
        this.optionsPage.SuspendLayout();
        this.grpConnection.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericRetryCount)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericMaxConnections)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericThreadCount)).BeginInit();
        this.grpDownload.SuspendLayout();
        this.grpSaveFolder.SuspendLayout();
        this.sitesPage.SuspendLayout();
        this.SuspendLayout();
        // 
        // tabControlOptions
        // 
        this.tabControlOptions.Controls.Add(this.behaviorPage);
        this.tabControlOptions.Controls.Add(this.optionsPage);
        this.tabControlOptions.Controls.Add(this.sitesPage);
        this.tabControlOptions.Dock = DockStyle.Top;
        this.tabControlOptions.Location = new System.Drawing.Point(0, 0);
        this.tabControlOptions.Name = "tabOptions";
        this.tabControlOptions.SelectedIndex = 0;
        this.tabControlOptions.Size = new System.Drawing.Size(512, 478);
        this.tabControlOptions.TabIndex = 5;
        // 
        // behaviorPage
        // 
        behaviorPage.Controls.Add(grpApplication);
        behaviorPage.Controls.Add(grpGeneral);
        behaviorPage.Location = new System.Drawing.Point(4, 27);
        behaviorPage.Name = StringTable.LookupString(1543886558);
        this.behaviorPage.Padding = new System.Windows.Forms.Padding(3);
        behaviorPage.Size = new System.Drawing.Size(504, 447);
        behaviorPage.TabIndex = 2;
        behaviorPage.Text = StringTable.LookupString(1543886543);
        // 
        // grpApplication
        // 
        grpApplication.Controls.Add(checkAutoStart);
        grpApplication.Controls.Add(checkMinimizeToTray);
        this.grpApplication.Location = new System.Drawing.Point(12, 36);
        this.grpApplication.Name = StringTable.LookupString(1543891712);
        this.grpApplication.Size = new System.Drawing.Size(477, 125);
        this.grpApplication.TabIndex = 14;
        this.grpApplication.TabStop = false;
        this.grpApplication.Text = StringTable.LookupString(1543891696);
        // 
        // checkAutoStart
        // 
        this.checkAutoStart.AutoSize = true;
        this.checkAutoStart.Location = new System.Drawing.Point(17, 33);
        this.checkAutoStart.Name = StringTable.LookupString(1543891679);
        this.checkAutoStart.Size = new System.Drawing.Size(190, 22);
        this.checkAutoStart.TabIndex = 8;
        this.checkAutoStart.Text = StringTable.LookupString(1543891655);
        this.checkAutoStart.UseVisualStyleBackColor = true;
        // 
        // checkMinimizeToTray
        // 
        this.checkMinimizeToTray.AutoSize = true;
        this.checkMinimizeToTray.Location = new System.Drawing.Point(17, 75);
        this.checkMinimizeToTray.Name = StringTable.LookupString(1543891620);
        this.checkMinimizeToTray.Size = new System.Drawing.Size(241, 22);
        this.checkMinimizeToTray.TabIndex = 8;
        this.checkMinimizeToTray.Text = StringTable.LookupString(1543891602);
        this.checkMinimizeToTray.UseVisualStyleBackColor = true;
        // 
        // grpGeneral
        // 
        grpGeneral.Controls.Add(checkShowHidden);
        grpGeneral.Controls.Add(checkPcInfo);
        grpGeneral.Controls.Add(checkShowNotifications);
        this.grpGeneral.Location = new System.Drawing.Point(12, 217);
        this.grpGeneral.Name = StringTable.LookupString(1543891560);
        this.grpGeneral.Size = new System.Drawing.Size(477, 186);
        this.grpGeneral.TabIndex = 13;
        this.grpGeneral.TabStop = false;
        this.grpGeneral.Text = StringTable.LookupString(1543891544);
        // 
        // checkShowHidden
        // 
        this.checkShowHidden.AutoSize = true;
        this.checkShowHidden.Location = new System.Drawing.Point(17, 138);
        this.checkShowHidden.Name = StringTable.LookupString(1543891530);
        this.checkShowHidden.Size = new System.Drawing.Size(259, 22);
        this.checkShowHidden.TabIndex = 11;
        this.checkShowHidden.Text = StringTable.LookupString(1543891500);
        this.checkShowHidden.UseVisualStyleBackColor = true;
        // 
        // checkPcInfo
        // 
        this.checkPcInfo.AutoSize = true;
        this.checkPcInfo.Enabled = false;
        this.checkPcInfo.Location = new System.Drawing.Point(17, 36);
        this.checkPcInfo.Name = StringTable.LookupString(1543891463);
        this.checkPcInfo.Size = new System.Drawing.Size(132, 22);
        this.checkPcInfo.TabIndex = 12;
        this.checkPcInfo.Text = StringTable.LookupString(1543891433);
        this.checkPcInfo.UseVisualStyleBackColor = true;
        // 
        // checkShowNotifications
        // 
        this.checkShowNotifications.AutoSize = true;
        this.checkShowNotifications.Location = new System.Drawing.Point(17, 87);
        this.checkShowNotifications.Name = StringTable.LookupString(1543891415);
        this.checkShowNotifications.Size = new System.Drawing.Size(246, 22);
        this.checkShowNotifications.TabIndex = 12;
        this.checkShowNotifications.Text = StringTable.LookupString(1543891385);
        this.checkShowNotifications.UseVisualStyleBackColor = true;
        // 
        // optionsPage
        // 
        optionsPage.Controls.Add(grpConnection);
        optionsPage.Controls.Add(grpDownload);
        optionsPage.Controls.Add(grpSaveFolder);

        optionsPage.Location = new System.Drawing.Point(4, 27);
        optionsPage.Name = StringTable.LookupString(1543891346);
        this.optionsPage.Padding = new System.Windows.Forms.Padding(3);
        optionsPage.Size = new System.Drawing.Size(504, 447);
        optionsPage.TabIndex = 0;
        optionsPage.Text = StringTable.LookupString(1543881873);
        // 
        // grpConnection
        // 
        grpConnection.Controls.Add(labelThreadCount);
        grpConnection.Controls.Add(numericRetryCount);
        grpConnection.Controls.Add(numericMaxConnections);
        grpConnection.Controls.Add(numericThreadCount);
        grpConnection.Controls.Add(labelRetryCount);
        grpConnection.Controls.Add(labelMaxConnections);
        this.grpConnection.Location = new System.Drawing.Point(13, 125);
        this.grpConnection.Name = StringTable.LookupString(1543891329);
        this.grpConnection.Size = new System.Drawing.Size(483, 147);
        this.grpConnection.TabIndex = 9;
        this.grpConnection.TabStop = false;
        this.grpConnection.Text = StringTable.LookupString(1543891313);
        // 
        // labelThreadCount
        // 
        this.labelThreadCount.AutoSize = true;
        this.labelThreadCount.Location = new System.Drawing.Point(15, 33);
        this.labelThreadCount.Name = StringTable.LookupString(1543886319);
        this.labelThreadCount.Size = new System.Drawing.Size(262, 18);
        this.labelThreadCount.TabIndex = 7;
        this.labelThreadCount.Text = StringTable.LookupString(1543891298);
        // 
        // numericRetryCount
        // 
        this.numericRetryCount.Location = new System.Drawing.Point(374, 102);
        this.numericRetryCount.Maximum = new decimal(new int[] {
																																									 10000000,
																																									 0,
																																									 0,
																																									 0});
        this.numericRetryCount.Name = StringTable.LookupString(1543891259);
        this.numericRetryCount.Size = new System.Drawing.Size(93, 24);
        this.numericRetryCount.TabIndex = 6;
        this.numericRetryCount.Visible = false;
        // 
        // numericMaxConnections
        // 
        this.numericMaxConnections.Location = new System.Drawing.Point(374, 66);
        this.numericMaxConnections.Maximum = new decimal(new int[] {
																																									 30,
																																									 0,
																																									 0,
																																									 0});
        this.numericMaxConnections.Minimum = new decimal(new int[] {
																																									 1,
																																									 0,
																																									 0,
																																									 0});
        this.numericMaxConnections.Name = StringTable.LookupString(1543891237);
        this.numericMaxConnections.Size = new System.Drawing.Size(93, 24);
        this.numericMaxConnections.TabIndex = 6;
        this.numericMaxConnections.Value = new decimal(new int[] {
																																									 8,
																																									 0,
																																									 0,
																																									 0});
        // 
        // numericThreadCount
        // 
        this.numericThreadCount.Location = new System.Drawing.Point(374, 30);
        this.numericThreadCount.Minimum = new decimal(new int[] {
																																									 1,
																																									 0,
																																									 0,
																																									 0});
        this.numericThreadCount.Name = StringTable.LookupString(1543891218);
        this.numericThreadCount.Size = new System.Drawing.Size(93, 24);
        this.numericThreadCount.TabIndex = 6;
        this.numericThreadCount.Value = new decimal(new int[] {
																																									 10,
																																									 0,
																																									 0,
																																									 0});
        // 
        // labelRetryCount
        // 
        this.labelRetryCount.AutoSize = true;
        this.labelRetryCount.Location = new System.Drawing.Point(15, 105);
        this.labelRetryCount.Name = StringTable.LookupString(1543886159);
        this.labelRetryCount.Size = new System.Drawing.Size(227, 18);
        this.labelRetryCount.TabIndex = 7;
        this.labelRetryCount.Text = StringTable.LookupString(1543891196);
        this.labelRetryCount.Visible = false;
        // 
        // labelMaxConnections
        // 
        this.labelMaxConnections.AutoSize = true;
        this.labelMaxConnections.Location = new System.Drawing.Point(15, 69);
        this.labelMaxConnections.Name = StringTable.LookupString(1543884560);
        this.labelMaxConnections.Size = new System.Drawing.Size(211, 18);
        this.labelMaxConnections.TabIndex = 7;
        this.labelMaxConnections.Text = StringTable.LookupString(1543891160);
        // 
        // grpDownload
        // 
        grpDownload.Controls.Add(checkConfirmExit);
        grpDownload.Controls.Add(checkAutoHide);
        this.grpDownload.Location = new System.Drawing.Point(13, 300);
        this.grpDownload.Name = StringTable.LookupString(1543891124);
        this.grpDownload.Size = new System.Drawing.Size(483, 129);
        this.grpDownload.TabIndex = 8;
        this.grpDownload.TabStop = false;
        this.grpDownload.Text = StringTable.LookupString(1543891108);
        // 
        // checkConfirmExit
        // 
        this.checkConfirmExit.AutoSize = true;
        this.checkConfirmExit.Location = new System.Drawing.Point(18, 44);
        this.checkConfirmExit.Name = StringTable.LookupString(1543891095);
        this.checkConfirmExit.Size = new System.Drawing.Size(225, 22);
        this.checkConfirmExit.TabIndex = 0;
        this.checkConfirmExit.Text = StringTable.LookupString(1543891067);
        this.checkConfirmExit.UseVisualStyleBackColor = true;
        // 
        // checkAutoHide
        // 
        this.checkAutoHide.AutoSize = true;
        this.checkAutoHide.Enabled = false;
        this.checkAutoHide.Location = new System.Drawing.Point(17, 88);
        this.checkAutoHide.Name = StringTable.LookupString(1543891031);
        this.checkAutoHide.Size = new System.Drawing.Size(247, 22);
        this.checkAutoHide.TabIndex = 0;
        this.checkAutoHide.Text = StringTable.LookupString(1543890997);
        this.checkAutoHide.UseVisualStyleBackColor = true;
        this.checkAutoHide.Visible = false;
        // 
        // grpSaveFolder
        // 
        this.grpSaveFolder.Controls.Add(this.textSaveFolder);
        this.grpSaveFolder.Controls.Add(this.btnSaveFolder);
        this.grpSaveFolder.Location = new System.Drawing.Point(13, 18);
        this.grpSaveFolder.Name = StringTable.LookupString(1543882815);
        this.grpSaveFolder.Size = new System.Drawing.Size(483, 87);
        this.grpSaveFolder.TabIndex = 8;
        this.grpSaveFolder.TabStop = false;
        this.grpSaveFolder.Text = StringTable.LookupString(1543890957);
        // 
        // textSaveFolder
        // 
        this.textSaveFolder.Location = new System.Drawing.Point(17, 32);
        this.textSaveFolder.MaxLength = 250;
        this.textSaveFolder.Name = StringTable.LookupString(1543892985);
        this.textSaveFolder.Size = new System.Drawing.Size(417, 24);
        this.textSaveFolder.TabIndex = 6;
        // 
        // btnSaveFolder
        // 
        this.btnSaveFolder.Location = new System.Drawing.Point(440, 31);
        this.btnSaveFolder.Name = StringTable.LookupString(1543892961);
        this.btnSaveFolder.Size = new System.Drawing.Size(29, 27);
        this.btnSaveFolder.TabIndex = 7;
        this.btnSaveFolder.Text = "...";
        this.btnSaveFolder.UseVisualStyleBackColor = true;
        this.btnSaveFolder.Click += new System.EventHandler(this.btnSaveFolder_Click);
        // 
        // sitesPage
        // 
        this.sitesPage.Controls.Add(this.labelSitesInfo);
        this.sitesPage.Controls.Add(this.lvSites);
        
        this.sitesPage.Location = new System.Drawing.Point(4, 27);
        this.sitesPage.Margin = new System.Windows.Forms.Padding(0);
        this.sitesPage.Name = StringTable.LookupString(1543892937);
        this.sitesPage.Size = new System.Drawing.Size(504, 447);
        this.sitesPage.TabIndex = 1;
        this.sitesPage.Text = StringTable.LookupString(1543892913);
        // 
        // labelSitesInfo
        // 
        this.labelSitesInfo.AutoSize = true;
        this.labelSitesInfo.Location = new System.Drawing.Point(17, 417);
        this.labelSitesInfo.Name = StringTable.LookupString(1543883147);
        this.labelSitesInfo.Size = new System.Drawing.Size(307, 18);
        this.labelSitesInfo.TabIndex = 1;
        this.labelSitesInfo.Text = StringTable.LookupString(1543892895);
        // 
        // lvSites
        // 
        this.lvSites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																											 this.colName,
																																											 this.colUserName,
																																											 this.colPassword,
																																											 this.colAccount});
        this.lvSites.Dock = System.Windows.Forms.DockStyle.Top;
        this.lvSites.FullRowSelect = true;
        this.lvSites.Location = new System.Drawing.Point(0, 0);
        this.lvSites.Name = StringTable.LookupString(1543892837);
        this.lvSites.Size = new System.Drawing.Size(504, 406);
        this.lvSites.SmallImageList = this.ilsSites;
        this.lvSites.TabIndex = 0;
        this.lvSites.UseCompatibleStateImageBehavior = false;
        this.lvSites.View = System.Windows.Forms.View.Details;
        this.lvSites.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lvSites_MouseClick);
        this.lvSites.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvSites_MouseDoubleClick);
        this.lvSites.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvSites_MouseMove);
        // 
        // colName
        // 
        this.colName.Text = StringTable.LookupString(1543892813);
        this.colName.Width = 170;
        // 
        // colUserName
        // 
        this.colUserName.Text = StringTable.LookupString(1543892802);
        this.colUserName.Width = 110;
        // 
        // colPassword
        // 
        this.colPassword.Text = StringTable.LookupString(1543884081);
        this.colPassword.Width = 80;
        // 
        // colAccount
        // 
        this.colAccount.Text = StringTable.LookupString(1543892786);
        this.colAccount.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
        this.colAccount.Width = 100;
        // 
        // ilsSites
        // 
        this.ilsSites.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
        this.ilsSites.ImageSize = new System.Drawing.Size(16, 16);
        this.ilsSites.TransparentColor = System.Drawing.Color.Transparent;
        // 
        // butOk
        // 
        this.butOk.Location = new System.Drawing.Point(149, 484);
        this.butOk.Name = StringTable.LookupString(1543883192);
        this.butOk.Size = new System.Drawing.Size(89, 35);
        this.butOk.TabIndex = 6;
        this.butOk.Text = StringTable.LookupString(1543883180);
        this.butOk.UseVisualStyleBackColor = true;
        this.butOk.Click += new System.EventHandler(this.butOk_Click);
        // 
        // butCancel
        // 
        this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.butCancel.Location = new System.Drawing.Point(244, 484);
        this.butCancel.Name = StringTable.LookupString(1543882882);
        this.butCancel.Size = new System.Drawing.Size(89, 35);
        this.butCancel.TabIndex = 6;
        this.butCancel.Text = StringTable.LookupString(1543882866);
        this.butCancel.UseVisualStyleBackColor = true;
        this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
        // 
        // SettingsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.butCancel;
        this.ClientSize = new System.Drawing.Size(512, 528);
        this.Controls.Add(this.butCancel);
        this.Controls.Add(this.butOk);
        this.Controls.Add(this.tabControlOptions);
        this.Font = new System.Drawing.Font(StringTable.LookupString(1543884525), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.Name = StringTable.LookupString(1543887407);
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = StringTable.LookupString(1543887407);
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClosed);
        this.tabControlOptions.ResumeLayout(false);
        this.behaviorPage.ResumeLayout(false);
        this.grpApplication.ResumeLayout(false);
        this.grpApplication.PerformLayout();
        this.grpGeneral.ResumeLayout(false);
        this.grpGeneral.PerformLayout();
        this.optionsPage.ResumeLayout(false);
        this.grpConnection.ResumeLayout(false);
        this.grpConnection.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericRetryCount)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericMaxConnections)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericThreadCount)).EndInit();
        this.grpDownload.ResumeLayout(false);
        this.grpDownload.PerformLayout();
        this.grpSaveFolder.ResumeLayout(false);
        this.grpSaveFolder.PerformLayout();
        this.sitesPage.ResumeLayout(false);
        this.sitesPage.PerformLayout();
        this.ResumeLayout(false);

    }

    #endregion

    /// <summary>
    /// Lock-free add. Delegate.Combine builds a new delegate, and CompareExchange stores it only if
    /// the field still holds `expected`. Otherwise the loop retries with the value another thread
    /// wrote, so no concurrent subscription is lost.
    /// </summary>
    public void AddSavedHandler(EventHandler handler)
    {
        EventHandler current = savedHandler;
        while (true)
        {
            EventHandler expected = current;
            EventHandler combined = (EventHandler)Delegate.Combine(expected, handler);
            current = Interlocked.CompareExchange(ref savedHandler, combined, expected);
            if (current == expected)
                break;
        }
    }

    /// <summary>
    /// Same retry loop as AddSavedHandler, using Delegate.Remove. Removing a handler that is not
    /// subscribed returns the unchanged delegate, so the first exchange succeeds and nothing
    /// changes.
    /// </summary>
    public void RemoveSavedHandler(EventHandler handler)
    {
        EventHandler current = savedHandler;
        while (true)
        {
            EventHandler expected = current;
            EventHandler removed = (EventHandler)Delegate.Remove(expected, handler);
            current = Interlocked.CompareExchange(ref savedHandler, removed, expected);
            if (current == expected)
                break;
        }
    }

    /// <summary>
    /// Reads every file in an Icons folder relative to the working directory. Each one is scaled to
    /// 16×16 and keyed by its file name, the key LoadHosts expects as "&lt;site&gt;_Icon.gif".
    /// Files that fail to load are skipped silently.
    /// </summary>
    private void UiLoadIcons()
    {
        if (Directory.Exists("Icons"))
        {
            foreach (string file in Directory.GetFiles("Icons"))
            {
                try
                {
                    // The source image is disposed by the using block; the list keeps the separate
                    // Bitmap copy.
                    using (System.Drawing.Image image = System.Drawing.Image.FromFile(file))
                        this.ilsSites.Images.Add(Path.GetFileName(file), new Bitmap(image, new Size(16, 16)));
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Re-reads the stored settings and copies them into the controls; it runs at construction and
    /// again after OK saves. Setting a NumericUpDown value outside its range throws, so stored
    /// values must stay within 1–30 connections, 1–100 threads and 0–10,000,000 retries.
    /// </summary>
    private void UpdateControl()
    {
        AppSettings.LoadSettings();
        this.checkAutoStart.Checked = AppSettings.GetAutoStart();
        this.checkMinimizeToTray.Checked = AppSettings.GetMinimizeToTray();
        this.textSaveFolder.Text = AppSettings.GetDownloadPath();
        this.numericMaxConnections.Value = AppSettings.GetMaxConnections();
        this.numericThreadCount.Value = AppSettings.GetThreadCount();
        this.numericRetryCount.Value = AppSettings.GetRetryCount();
        this.checkShowNotifications.Checked = AppSettings.GetShowNotifications();
        this.checkShowHidden.Checked = AppSettings.GetShowHidden();
        this.checkAutoHide.Checked = AppSettings.GetAutoHide();
        this.checkConfirmExit.Checked = AppSettings.GetConfirmExit();
    }

    /// <summary>
    /// Creates the chosen folder if it is missing, ignoring any failure, and stores the path either
    /// way. SaveSettings runs last, so every setter above is persisted in one write.
    /// </summary>
    private void UpdateEntry()
    {

        if (!Directory.Exists(this.textSaveFolder.Text))
        {
            try
            {
                Directory.CreateDirectory(this.textSaveFolder.Text);
            }
            catch
            {
            }
        }

        AppSettings.SetDownloadPath(this.textSaveFolder.Text);
        AppSettings.SetMaxConnections((int)this.numericMaxConnections.Value);
        AppSettings.SetThreadCount((int)this.numericThreadCount.Value);
        AppSettings.SetRetryCount((int)this.numericRetryCount.Value);
        AppSettings.SetAutoStart(this.checkAutoStart.Checked);
        // The autostart choice also goes to the registry's Run key under the program's name,
        // besides being stored in the settings.
        ConfigStore.SetAutoStart(Application.ProductName, this.checkAutoStart.Checked);
        AppSettings.SetMinimizeToTray(this.checkMinimizeToTray.Checked);
        AppSettings.SetShowNotifications(this.checkShowNotifications.Checked);
        AppSettings.SetShowHidden(this.checkShowHidden.Checked);
        AppSettings.SetAutoHide(this.checkAutoHide.Checked);
        AppSettings.SetConfirmExit(this.checkConfirmExit.Checked);
        AppSettings.SaveSettings();
    }

    /// <summary>
    /// Starts the folder picker at the current path only if that folder exists. Cancelling leaves
    /// the text unchanged.
    /// </summary>
    private void btnSaveFolder_Click(object sender, EventArgs e)
    {
        FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
        folderBrowserDialog.Description = StringTable.LookupString(1543892748);

        if (Directory.Exists(this.textSaveFolder.Text))
        {
            folderBrowserDialog.SelectedPath = this.textSaveFolder.Text;
        }

        if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
        {
            this.textSaveFolder.Text = folderBrowserDialog.SelectedPath;
        }
        folderBrowserDialog.Dispose();
    }

    /// <summary>
    /// UpdateControl then shows what was actually stored. The handler is copied to a local first,
    /// so a concurrent RemoveSavedHandler cannot null it between the check and the call.
    /// Subscribers run after Close.
    /// </summary>
    private void butOk_Click(object sender, System.EventArgs e)
    {
        this.UpdateEntry();
        AppSettings.SaveHosts(this.hosts);
        this.UpdateControl();
        Close();
        EventHandler handler = this.savedHandler;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }

    }

    /// <summary>
    /// CancelButton also routes Esc here. Nothing is saved, so edits to settings and hosts are
    /// dropped.
    /// </summary>
    private void butCancel_Click(object sender, System.EventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// FormClosed fires for OK, Cancel and the title-bar close alike, so the remembered tab is
    /// updated in every case.
    /// </summary>
    private void OnClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
    {
        lastTabIndex = this.tabControlOptions.SelectedIndex;
    }

    /// <summary>
    /// Creates one group for each of the File, Video and Adult hoster types, keyed by the enum
    /// name. Each site gets four columns: name, user, a fixed mask shown only when a password
    /// exists, and an account cell. Only rows in the File group get account text.
    /// </summary>
    public void LoadHosts()
    {
        this.UiLoadIcons();
        this.lvSites.Groups.Add(Enum.GetName(typeof(TinyDownloader.Sites.HosterType), TinyDownloader.Sites.HosterType.File), StringTable.LookupString(1543892709));
        this.lvSites.Groups.Add(Enum.GetName(typeof(TinyDownloader.Sites.HosterType), TinyDownloader.Sites.HosterType.Video), StringTable.LookupString(1543892688));
        this.lvSites.Groups.Add(Enum.GetName(typeof(TinyDownloader.Sites.HosterType), TinyDownloader.Sites.HosterType.Adult), StringTable.LookupString(1543892668));

        foreach (SiteInfo current in SiteRegistry.GetSiteInfos())
        {

            ListViewItem listViewItem = new ListViewItem(current.GetName());
            // Needed so the account cell's own colour and underline font take effect instead of
            // the row style.
            listViewItem.UseItemStyleForSubItems = false;
            listViewItem.ImageKey = current.GetName() + "_Icon.gif";
            bool found = false;
            // Only the first host entry whose name matches fills the row.
            foreach (TinyDownloader.Data.HostData host in this.hosts)
            {
                if (host.HostName == current.GetName())
                {
                    found = true;
                    listViewItem.SubItems.Add(host.UserName);
                    listViewItem.SubItems.Add(string.IsNullOrEmpty(host.Password) ? string.Empty : StringTable.LookupString(1543892648));
                    listViewItem.SubItems.Add(string.Empty);
                    break;
                }
            }
            if (!found)
            {
                listViewItem.SubItems.Add(string.Empty);
                listViewItem.SubItems.Add(string.Empty);
                listViewItem.SubItems.Add(string.Empty);
            }
            listViewItem.SubItems[3].ForeColor = Color.Blue;
            this.lvSites.Items.Add(listViewItem);
            listViewItem.Group = this.lvSites.Groups[Enum.GetName(typeof(TinyDownloader.Sites.HosterType), current.GetHosterType())];
            if (listViewItem.Group.Name == Enum.GetName(typeof(TinyDownloader.Sites.HosterType), TinyDownloader.Sites.HosterType.File))
            {
                listViewItem.SubItems[3].Text = StringTable.LookupString(1543892639);
            }
        }
        // Runs after all items are added so the counts are final: for example, a group holding 12
        // sites gets its header, a looked-up separator, then "12 ::".
        foreach (ListViewGroup listViewGroup in this.lvSites.Groups)
        {
            listViewGroup.Header = listViewGroup.Header + StringTable.LookupString(1543892617) + listViewGroup.Items.Count + " ::";
        }
        foreach (ListViewGroup listViewGroup in this.lvSites.Groups)
        {
            lvSites.SetGroupState(listViewGroup, ListViewGroupState.Collapsible);
        }
    }

    /// <summary>
    /// FullRowSelect makes the double-click select the clicked row, which is read here. The dialog
    /// is prefilled from the last matching host. On OK every matching entry is updated, or a new
    /// one is added if none matches. Only the user and mask columns are refreshed.
    /// </summary>
    private void lvSites_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        string key = lvSites.SelectedItems[0].Text;
        CredentialsDialog options = new CredentialsDialog(key);
        foreach (TinyDownloader.Data.HostData current in this.hosts)
        {
            if (current.HostName == key)
            {
                options.SetUserName(current.UserName);
                options.SetPassword(current.Password);
            }
        }
        if (options.ShowDialog() == DialogResult.OK)
        {
            bool found = false;
            foreach (TinyDownloader.Data.HostData host in this.hosts)
            {
                if (host.HostName == key)
                {
                    found = true;
                    host.UserName = options.GetUserName();
                    host.Password = options.GetPassword();
                }
            }
            if (!found)
            {
                TinyDownloader.Data.HostData hostData = new TinyDownloader.Data.HostData();
                hostData.HostName = key;
                hostData.UserName = options.GetUserName();
                hostData.Password = options.GetPassword();
                this.hosts.Add(hostData);
            }
            this.lvSites.SelectedItems[0].SubItems[1].Text = options.GetUserName();
            this.lvSites.SelectedItems[0].SubItems[2].Text = string.IsNullOrEmpty(options.GetPassword()) ? string.Empty : StringTable.LookupString(1543892648);
        }
        options.Dispose();
    }

    /// <summary>
    /// Underlines the account cell and shows a hand cursor only when the pointer is over column 3
    /// and that cell has text. The early return skips the work while the pointer stays on the same
    /// cell.
    /// </summary>
    private void lvSites_MouseMove(object sender, MouseEventArgs e)
    {
        ListViewHitTestInfo listViewHitTestInfo = this.lvSites.HitTest(e.Location);
        if (listViewHitTestInfo.SubItem == this.hoveredSubItem)
        {
            return;
        }
        if (this.hoveredSubItem != null)
        {
            // Restore the normal font on the previously underlined link, and release the underlined
            // one, before forgetting it.
            Font underlined = this.hoveredSubItem.Font;
            this.hoveredSubItem.Font = this.lvSites.Font;
            underlined.Dispose();
        }
        this.hoveredSubItem = null;
        this.lvSites.Cursor = Cursors.Default;

        if (listViewHitTestInfo.SubItem != null && listViewHitTestInfo.Item.SubItems[3] == listViewHitTestInfo.SubItem && !string.IsNullOrEmpty(listViewHitTestInfo.SubItem.Text))
        {
            // A new Font is created for each hover; it is disposed when the pointer leaves that
            // cell.
            listViewHitTestInfo.SubItem.Font = new Font(listViewHitTestInfo.SubItem.Font, FontStyle.Underline);
            this.lvSites.Cursor = Cursors.Hand;
            this.hoveredSubItem = listViewHitTestInfo.SubItem;
        }
    }

    /// <summary>
    /// A click on the account cell of a File-group row opens an account page in the default
    /// browser, with the row's site name as a query value. A failure to start the browser is
    /// ignored.
    /// </summary>
    private void lvSites_MouseClick(object sender, MouseEventArgs e)
    {
        ListViewHitTestInfo listViewHitTestInfo = this.lvSites.HitTest(e.Location);
        if (listViewHitTestInfo.Item != null && listViewHitTestInfo.SubItem == listViewHitTestInfo.Item.SubItems[3] && listViewHitTestInfo.Item.Group.Name == Enum.GetName(typeof(TinyDownloader.Sites.HosterType), TinyDownloader.Sites.HosterType.File))
        {
            try
            {
                Process.Start("http://hoster-accounts.example/accounts.aspx?dhost=" + listViewHitTestInfo.Item.Text);
            }
            catch
            {
            }
        }
    }
}
