/*
 * Self-update dialog. Loading the form starts bwGet, whose worker reads the online version from an
 * XML file. Its completed handler either enables Update when that version exceeds the product
 * version, or exits the application one second after reporting it is current. Update starts
 * bwDownload, which writes the new executable into the startup folder and reports percent
 * progress. Its completed handler then moves that file into the Version subfolder in place of the
 * old copy, starts the executable again and ends this process.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Xml;
using System.Net;
using System.IO;
using System.Diagnostics;

sealed class UpdateForm : Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Label labelNewVersion;
    private System.Windows.Forms.Label labelCurrentVersion;
    private System.Windows.Forms.Button btnUpdate;
    private System.Windows.Forms.Label labelChecking;
    private System.Windows.Forms.Panel panel;
    private System.Windows.Forms.PictureBox pictureBox;
    private System.Windows.Forms.ProgressBar progressBar;
    private System.Windows.Forms.Label labelPercent;

    BackgroundWorker bwGet;
    BackgroundWorker bwDownload;

    string updateUrl = "https://download.updates.example/version.xml";
    string downloadUrl = "https://download.updates.example/TinyDownloaderPortable.exe";

    Version onlineVersion = null;

    /// <summary>
    /// Set by Cancel and read by the download completed handler. DownloadFile stops on a cancel
    /// without throwing, so e.Error stays null and this flag is the only sign the file is
    /// incomplete.
    /// </summary>
    bool cancelled = false;

    public UpdateForm()
    {
        this.InitializeComponent();

        this.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath);
        // The window icon, and the picture beside the text, come from the executable's own
        // associated icon.
        this.pictureBox.Image = this.Icon.ToBitmap();

        this.Text = "Tiny Downloader " + Application.ProductName;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
            this.components.Dispose();

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.btnCancel = new System.Windows.Forms.Button();
        this.labelNewVersion = new System.Windows.Forms.Label();
        this.labelCurrentVersion = new System.Windows.Forms.Label();
        this.btnUpdate = new System.Windows.Forms.Button();
        this.labelChecking = new System.Windows.Forms.Label();
        this.panel = new System.Windows.Forms.Panel();
        this.progressBar = new System.Windows.Forms.ProgressBar();
        this.labelPercent = new System.Windows.Forms.Label();
        this.pictureBox = new System.Windows.Forms.PictureBox();
        this.bwGet = new System.ComponentModel.BackgroundWorker();
        this.bwDownload = new System.ComponentModel.BackgroundWorker();
        this.panel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
        this.SuspendLayout();
        // 
        // btnCancel
        // 
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Location = new System.Drawing.Point(284, 13);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(139, 36);
        this.btnCancel.TabIndex = 0;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new System.EventHandler(this.Cancel);
        // 
        // labelNewVersion
        // 
        this.labelNewVersion.AutoSize = true;
        this.labelNewVersion.Location = new System.Drawing.Point(145, 78);
        this.labelNewVersion.Name = "labelNewVersion";
        this.labelNewVersion.Size = new System.Drawing.Size(308, 18);
        this.labelNewVersion.TabIndex = 1;
        this.labelNewVersion.Text = "Would you like to update to the newest Version?";
        this.labelNewVersion.Visible = false;
        // 
        // labelCurrentVersion
        // 
        this.labelCurrentVersion.AutoSize = true;
        this.labelCurrentVersion.Location = new System.Drawing.Point(145, 56);
        this.labelCurrentVersion.Name = "labelCurrentVersion";
        this.labelCurrentVersion.Size = new System.Drawing.Size(346, 18);
        this.labelCurrentVersion.TabIndex = 1;
        this.labelCurrentVersion.Text = "The newest version is already installed on your PC.";
        this.labelCurrentVersion.Visible = false;
        // 
        // btnUpdate
        // 
        this.btnUpdate.Enabled = false;
        this.btnUpdate.Location = new System.Drawing.Point(429, 13);
        this.btnUpdate.Name = "btnUpdate";
        this.btnUpdate.Size = new System.Drawing.Size(139, 36);
        this.btnUpdate.TabIndex = 0;
        this.btnUpdate.Text = "Update";
        this.btnUpdate.UseVisualStyleBackColor = true;
        this.btnUpdate.Click += new System.EventHandler(this.Download);
        // 
        // labelChecking
        // 
        this.labelChecking.AutoSize = true;
        this.labelChecking.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
        this.labelChecking.Location = new System.Drawing.Point(145, 20);
        this.labelChecking.Name = "labelChecking";
        this.labelChecking.Size = new System.Drawing.Size(229, 24);
        this.labelChecking.TabIndex = 2;
        this.labelChecking.Text = "Checking for Updates...";
        // 
        // panel
        // 
        this.panel.BackColor = System.Drawing.SystemColors.Control;
        this.panel.Controls.Add(this.btnUpdate);
        this.panel.Controls.Add(this.btnCancel);
        this.panel.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panel.Location = new System.Drawing.Point(0, 186);
        this.panel.Name = "panel";
        this.panel.Size = new System.Drawing.Size(586, 60);
        this.panel.TabIndex = 3;
        // 
        // progressBar
        // 
        this.progressBar.Location = new System.Drawing.Point(8, 158);
        this.progressBar.MarqueeAnimationSpeed = 50;
        this.progressBar.Name = "progressBar";
        this.progressBar.Size = new System.Drawing.Size(569, 18);
        this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        this.progressBar.TabIndex = 5;
        // 
        // progressLabel
        // 
        this.labelPercent.AutoSize = true;
        this.labelPercent.Location = new System.Drawing.Point(205, 125);
        this.labelPercent.Name = "progressLabel";
        this.labelPercent.Size = new System.Drawing.Size(0, 18);
        this.labelPercent.TabIndex = 6;
        // 
        // pictureBox
        // 
        this.pictureBox.Location = new System.Drawing.Point(12, 20);
        this.pictureBox.Name = "pictureBox";
        this.pictureBox.Size = new System.Drawing.Size(55, 54);
        this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.pictureBox.TabIndex = 4;
        this.pictureBox.TabStop = false;
        // 
        // bwGet
        // 
        this.bwGet.WorkerReportsProgress = true;
        this.bwGet.WorkerSupportsCancellation = true;
        this.bwGet.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGet_DoWork);
        this.bwGet.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGet_RunWorkerCompleted);
        // 
        // bwDownload
        // 
        this.bwDownload.WorkerReportsProgress = true;
        this.bwDownload.WorkerSupportsCancellation = true;
        this.bwDownload.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwDownload_DoWork);
        this.bwDownload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwDownlaod_ProgressChanged);
        this.bwDownload.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwDownlaod_RunWorkerCompleted);
        // 
        // Form_ProgressBar
        // 
        this.AcceptButton = this.btnUpdate;
        this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.White;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new System.Drawing.Size(586, 246);
        this.Controls.Add(this.labelPercent);
        this.Controls.Add(this.progressBar);
        this.Controls.Add(this.pictureBox);
        this.Controls.Add(this.panel);
        this.Controls.Add(this.labelChecking);
        this.Controls.Add(this.labelCurrentVersion);
        this.Controls.Add(this.labelNewVersion);
        this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "Form_ProgressBar";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Searching for Updates";
        this.Load += new System.EventHandler(this.Form_Load);
        this.panel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    private void Form_Load(object sender, EventArgs e)
    {
        this.bwGet.RunWorkerAsync();
    }

    private void bwGet_DoWork(object sender, DoWorkEventArgs e)
    {
        this.FetchLatestVersion(this.updateUrl); 
    }

    private void bwGet_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Leaving marquee style stops the busy animation and lets the download set Value as a
        // percentage.
        this.progressBar.Style = ProgressBarStyle.Continuous;

        this.labelChecking.Visible = true;
        this.labelPercent.Text = String.Empty;

        // fehlgeschlagen
        if (e.Error != null)
        {
            this.labelChecking.Text = "The update check failed: " + e.Error.Message;
            return;
        }

        // neu ist
        if (this.onlineVersion != null && this.onlineVersion > new Version(Application.ProductVersion))
        {
            // Reached only when the XML held a version above the product version, e.g. 2.1.0
            // against 2.0.5; a null onlineVersion is treated as up to date.
            this.labelChecking.ForeColor = Color.Red;
            this.labelChecking.Text = "A newer Version of " + Application.ProductName + " is available.";

			this.labelNewVersion.Visible= true;
			this.labelCurrentVersion.Visible = true;
            this.labelCurrentVersion.Text = "Current version: " + Application.ProductVersion + " / newest version: " + this.onlineVersion + " ";
            this.btnUpdate.Enabled = true;
        }
        // already up to date
        else
        {
            this.labelChecking.Text = "The latest version is already installed on your PC.";

            // The timer keeps running after this handler returns and closes the whole application
            // on its first tick, 1000 ms later.
            System.Windows.Forms.Timer timer = null;
            timer = new System.Windows.Forms.Timer();
            timer.Enabled = true;
            timer.Interval = 1000;
            timer.Tick += delegate(object s1, EventArgs e1)
            {
                Application.Exit();
            }; 
        }
    }

    private void Cancel(object sender, EventArgs e)
    {
        if (this.bwGet.IsBusy)
            this.bwGet.CancelAsync();

        if (this.bwDownload.IsBusy)
            this.bwDownload.CancelAsync();

        // CancelAsync only raises CancellationPending, so this flag is what tells the completed
        // handler to delete the partial file.
        this.cancelled = true;
    }

    private void Download(object sender, EventArgs e)
    {
        this.btnUpdate.Enabled = false;

        this.labelPercent.Text = "Calculating progress...";
        this.bwDownload.RunWorkerAsync();
    }

    private void bwDownload_DoWork(object sender, DoWorkEventArgs e)
    {
        // Reset here so a Cancel clicked during the version check does not discard a later
        // download.
        this.cancelled = false;

        this.DownloadFile(this.downloadUrl);
    }

    private void bwDownlaod_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        this.labelPercent.Text = "Downloaded " + e.ProgressPercentage + "%";
        this.progressBar.Value = e.ProgressPercentage;
    }

    private void bwDownlaod_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
		// The download is staged in the startup folder and copied to a temporary name. The
		// temporary file is moved into the Version folder only after the old copy there is
		// deleted, because File.Move does not overwrite.
		string currentPortableExe = Application.StartupPath + "\\Version\\TinyDownloaderPortable.exe";
		string backupLocation = Application.StartupPath + "\\TinyDownloaderPortable.exe";
		string tempHolder = Application.StartupPath + "\\TinyDownloaderPortable.ex_";

        // abgebrochen oder fehlgeschlagen
        if (this.cancelled || e.Error != null)
        {
            // Deletes the partial or failed download so a later attempt can create the file again.
            try {
                File.Delete(backupLocation); }
                catch {
                }

            if (e.Error != null)
                this.labelPercent.Text = "The download failed: " + e.Error.Message;

            return;
        }

		// backup holen
		File.Copy(backupLocation, tempHolder, true);

		// alte version löschen
		if (File.Exists(currentPortableExe))
			File.Delete(currentPortableExe);

		// tempdatei umbenennen
		File.Move(tempHolder, currentPortableExe);

		// neue Dateie löschen
		File.Delete(backupLocation);

		// anwendung starten
		System.Diagnostics.Process.Start(Application.ExecutablePath);

		// alte anwendung schließen
		System.Environment.Exit(0);
    }

    public void FetchLatestVersion(string url)
    {
        // Cleared first so a failed check leaves no earlier result behind.
        this.onlineVersion = null;

        var request = WebRequest.Create(url);

        // don't cache on clients
        request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);

        WebResponse response;
        try
        {
            response = request.GetResponse();
        }
        catch (Exception)
        {
            // the worker hands the failure on to its completed handler
            throw;
        }

        using (Stream stream = response.GetResponseStream())
        {
            XmlDocument xml = new XmlDocument();
            // A null resolver keeps the XML loader from fetching external DTDs or entities.
            xml.XmlResolver = null;

            // With no stream, onlineVersion stays null and the form treats the application as up
            // to date. A missing /Data/Version node or a malformed version string throws and
            // surfaces as e.Error.
            if (stream != null)
            {
                xml.Load(stream);
                string s = xml.SelectSingleNode("/Data/Version").InnerText;

                this.onlineVersion = new Version(s);
            }
        }
    }

    public void DownloadFile(string url) {
		var request = WebRequest.Create(url);

        // don't cache on clients
        request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);

        WebResponse response;
        try
        {
            response = request.GetResponse();
        }
        catch (Exception)
        {
            // the worker hands the failure on to its completed handler
            throw;
        }

        // Retrieve the response headers
        using (Stream stream = response.GetResponseStream())
        {
            // backup location
			var location = Application.StartupPath + @"\TinyDownloaderPortable.exe";

            // Open the file for writing
            var contentLenght = response.ContentLength;

            try
            {
				// CreateNew throws if a file is already at this path; that failure reaches the
				// completed handler, which deletes the file.
				using (var fileStream = new System.IO.FileStream(location, FileMode.CreateNew, FileAccess.Write))
                {
                    const int BUFFERSIZE = 16384;
                    Int64 totalSents = 0;

                    int bytesSent = 0;
                    byte[] buffer = new byte[BUFFERSIZE];

                    // Retrieve content and write it to file until complete or cancelled
                    while (!bwDownload.CancellationPending && (bytesSent = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Write buffered cache to disk
                        fileStream.Write(buffer, 0, bytesSent);

                        totalSents = totalSents + bytesSent;

                        // Progress is only reported when the server sent a length. The total is an
                        // Int64, so 50,000,000 of 200,000,000 bytes computes 5,000,000,000 /
                        // 200,000,000 = 25, which would overflow an int.
                        if (contentLenght > 0)
                            bwDownload.ReportProgress((int)((totalSents * 100) / contentLenght));
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
