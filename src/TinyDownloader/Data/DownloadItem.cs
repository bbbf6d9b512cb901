/*
 * Models one download as a serializable record holding its address, target folder and file name,
 * sizes, byte counts, status, mirrors and byte-range parts. Start skips work when a file of the
 * expected size already exists. Otherwise it finds an engine for the URL through
 * SiteRegistry.FindHoster, attaches this item to it and starts it if idle; Stop and Reset go
 * through that same engine. Each DownloadPart forwards its byte increments to its item.
 * UpdateSpeed, on the item or a part, turns the bytes gained since its previous call into a speed
 * and a time left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using TinyDownloader.Sites;
using TinyDownloader.UserControls;

namespace TinyDownloader.Data
{
    [Serializable]
    public sealed class DownloadItem : IDownloadItemData, IPartCountSource
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized item has no engine until Start looks one
        /// up again.
        /// </summary>
        [NonSerialized]
        IDownloadEngine downloader;
        public List<DownloadPart> Parts;

        public string Category;

        ItemStatus status;

        string _Url;
        string _Folder;
        string _FileName;
        string _Note;
        string _Title;

        long _FileSize;
        long _Downloaded;

        DateTime _DateAdded;

        string _HostKey;
        string _Error;
        string _PartialRefererUri;

        int _PartCount;

        private List<string> _Mirrors;

        /// <summary>
        /// Baseline for UpdateSpeed, starting at the default DateTime, so the first call divides by
        /// the whole time since year 1 and gets a speed of about zero; later calls measure the gap
        /// between calls.
        /// </summary>
        DateTime prevMeasureDate = new DateTime();
        long prevMeasureBytes;
        /// <summary>
        /// Bytes gained between the last two UpdateSpeed calls.
        /// </summary>
        private long _MeasuredBytes;
		private long _Speed;
		/// <summary>
		/// A value of minus one second is the marker UpdateSpeed stores when the speed is zero.
		/// </summary>
		private TimeSpan _Remaining;

        public DownloadItem()
        {
        }

        #region Main methods

        public string GetUrlFileName()
        {
            var names = GetUrl().Split('/');
            string result = string.Empty;
            if (names.Length > 0)
            {
                result = names.Last();
            }
            else
            {
                result = GetUrl();
            }
            return result;
        }

        public ItemStatus GetStatus()
        {
            return status;
        }

        public void SetStatus(ItemStatus status)
        {
            this.status = status;
        }

        /// <summary>
        /// True only when the file at the full path exists and its length equals a known, positive
        /// FileSize; any exception, such as from a null folder, counts as false.
        /// </summary>
        bool CheckFileSize()
        {
            try
            {
                if (File.Exists(GetFullPath()))
                {
                    long fileSize = new FileInfo(GetFullPath()).Length;
                    if (GetFileSize() > 0 && fileSize == GetFileSize())
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        public void Start()
        {
            // A finished file already on disk marks the item Completed without creating or
            // contacting an engine.
            if (CheckFileSize())
            {
                SetStatus(ItemStatus.Completed);
                return;
            }
            // The engine is looked up once and reused by later Start calls; no matching hoster
            // leaves the item in Error with no engine.
            if (downloader == null)
            {
                downloader = SiteRegistry.FindHoster(GetUrl());
                if (downloader == null)
                {
                    SetStatus(ItemStatus.Error);
                    return;
                }
                // Attach must precede Start, so the engine knows its item before it runs.
                downloader.Attach(this);
            }
            // An engine that is not busy yet is set going.
            if (!downloader.IsBusy())
            {
                downloader.Start(false);
            }
        }

        public void Stop()
        {
            // A completed item keeps its status, and its engine is not touched.
            if (GetStatus() == ItemStatus.Completed)
            {
                return;
            }
            SetStatus(ItemStatus.Stopped);
            if (downloader != null)
            {
                downloader.Stop();
            }
        }

        /// <summary>
        /// Counters are cleared only when an engine exists, after the item and its engine are
        /// stopped; the file is deleted either way, and a delete failure is ignored.
        /// </summary>
        public void Reset()
        {
            if (downloader != null)
            {
                Stop();
                SetDownloaded(0);
                SetFileSize(0);
            }
            try
            {
                File.Delete(GetFullPath());
            }
            catch { }
        }

        #endregion

        #region Properties

        public string GetUrl() { return _Url; }
        public void SetUrl(string url) { _Url = url; }
        public string GetFolder() { return _Folder; }
        public void SetFolder(string folder) { _Folder = folder; }
        public string GetFileName() { return _FileName; }
        public void SetFileName(string fileName) { _FileName = fileName; }
        public string GetNote() { return _Note; }
        public void SetNote(string note) { _Note = note; }
        public string GetTitle() { return _Title; }
        public void SetTitle(string title) { _Title = title; }
        /// <summary>
        /// Path.Combine throws ArgumentNullException when the folder or the file name is null, so
        /// every caller of GetFullPath depends on both being set.
        /// </summary>
        public string GetFullPath() { return Path.Combine(GetFolder(), GetFileName()); }
        public long GetFileSize() { return _FileSize; }
        public void SetFileSize(long fileSize) { _FileSize = fileSize; }
        public long GetDownloaded() { return _Downloaded; }
        public void SetDownloaded(long downloaded) { _Downloaded = downloaded; }
        public DateTime GetDateAdded() { return _DateAdded; }
        public void SetDateAdded(DateTime dateAdded) { _DateAdded = dateAdded; }

        /// <summary>
        /// Parts call this for each increment, so the item total grows with every part's bytes.
        /// </summary>
        public void AddDownloaded(long bytes)
        {
            SetDownloaded(GetDownloaded() + bytes);
        }

        public string GetHostKey()
        {
            return _HostKey;
        }

        public void SetHostKey(string hostKey)
        {
            _HostKey = hostKey;
        }

        public int GetPartCount()
        {
            return _PartCount;
        }

        public void SetPartCount(int partCount)
        {
            _PartCount = partCount;
        }

        /// <summary>
        /// Example: 250 of 1000 bytes gives 0.25; an unknown size of 0 gives 0 instead of dividing
        /// by zero.
        /// </summary>
        public double GetProgress()
        {
            if (GetFileSize() > 0)
                return GetDownloaded() * 1.0 / GetFileSize();
            else
                return 0;
        }

        /// <summary>
        /// The engine's latest message: what it is doing, or why it failed.
        /// </summary>
        public string GetError() { return _Error; }
        public void SetError(string error) { _Error = error; }

        /// <summary>
        /// A referer for the part requests, relative to the item's address.
        /// </summary>
        public string GetPartialRefererUri() { return _PartialRefererUri; }
        public void SetPartialRefererUri(string uri) { _PartialRefererUri = uri; }

        public List<string> GetMirrors()
        {
            return _Mirrors;
        }

        public void SetMirrors(List<string> mirrors)
        {
            _Mirrors = mirrors;
        }

        public long GetMeasuredBytes()
        {
            return _MeasuredBytes;
        }

        private void SetMeasuredBytes(long bytes)
        {
            _MeasuredBytes = bytes;
        }

        private void SetSpeed(long speed)
        {
            _Speed = speed;
        }

        public long GetSpeed()
        {
            return _Speed;
        }

        private void SetRemaining(TimeSpan remaining)
        {
            _Remaining = remaining;
        }

        public TimeSpan GetRemaining()
        {
            return _Remaining;
        }

        #endregion
        
        /// <summary>
        /// Speed is bytes since the last call per second, e.g. 500,000 bytes over 2,000 ms gives
        /// 250,000 B/s; with 1,000,000 bytes left, that gives 4 seconds, built from 10,000,000
        /// ticks per second.
        /// </summary>
        public void UpdateSpeed()
        {
            var elapsed = (DateTime.Now - prevMeasureDate).TotalMilliseconds;
            SetMeasuredBytes(GetDownloaded() - prevMeasureBytes);
            SetSpeed((long)(GetMeasuredBytes() * 1000d / elapsed));

            // The baseline moves only after the speed is computed, so the next call measures from
            // here.
            prevMeasureDate = DateTime.Now;
            prevMeasureBytes = GetDownloaded();

            if (GetSpeed() > 0)
            {
                SetRemaining(new TimeSpan((long)(10000000d * (GetFileSize() - GetDownloaded()) / GetSpeed())));
            }
            else
            {
                // Zero speed gives no finite estimate, so minus one second is stored instead.
                SetRemaining(new TimeSpan(0, 0, -1));
            }
        }

        /// <summary>
        /// Works only on a completed item whose file exists, moving it within the same folder and
        /// changing the stored name only after the move succeeds. Returns false with errMsg left
        /// null when those conditions fail, or with the exception message when the move fails.
        /// </summary>
        public bool TryRename(string fileName, out string errMsg)
        {
            errMsg = null;
            if (GetStatus() == ItemStatus.Completed && File.Exists(GetFullPath()))
            {
                try
                {
                    System.IO.File.Move(GetFullPath(), System.IO.Path.Combine(GetFolder(), fileName));
                    SetFileName(fileName);
                    return true;
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Start sets Completed or Error, and Stop sets Stopped.
    /// </summary>
    public enum ItemStatus
    {
        Queued,
        Downloading,
        Joining,
        Completed,
        Stopped,
        Error
    }

    /// <summary>
    /// A byte range of the item from Start to End inclusive, so its size is End - Start + 1.
    /// </summary>
    [Serializable]
    public sealed class DownloadPart
    {
        public long Start;
        public long End;
        public long Downloaded;
        public string FileName;
        public string Status;

        /// <summary>
        /// Same per-call baseline as the item's, and likewise starting at the default DateTime.
        /// </summary>
        long prevMeasureBytes;

        DateTime prevMeasureDate = new DateTime();
		private DownloadItem _Item;
		private long _Speed;
		private TimeSpan _Remaining;

		public DownloadPart(DownloadItem item)
        {
            SetItem(item);
        }

        #region Properties

        public DownloadItem GetItem()
        {
            return _Item;
        }

        public void SetItem(DownloadItem item)
        {
            _Item = item;
        }

        #endregion

        /// <summary>
        /// Adds to the part and, when an owning item is set, to the item's total too.
        /// </summary>
        public void AddDownloaded(long bytes)
        {
            Downloaded += bytes;
            if (GetItem() != null)
            {
                GetItem().AddDownloaded(bytes);
            }
        }

        private void SetSpeed(long speed)
        {
            _Speed = speed;
        }

        public long GetSpeed()
        {
            return _Speed;
        }

        private void SetRemaining(TimeSpan remaining)
        {
            _Remaining = remaining;
        }

        public TimeSpan GetRemaining()
        {
            return _Remaining;
        }

        /// <summary>
        /// Example: Start 0, End 999 and Downloaded 400 leave 600 bytes, which at 300 B/s gives 2
        /// seconds; zero speed stores minus one second.
        /// </summary>
        public void UpdateSpeed()
        {
            var elapsed = (DateTime.Now - prevMeasureDate).TotalMilliseconds;
            var bytes = Downloaded - prevMeasureBytes;
            SetSpeed((long)(bytes * 1000d / elapsed));

            prevMeasureDate = DateTime.Now;
            prevMeasureBytes = Downloaded;

            if (GetSpeed() > 0)
            {
                SetRemaining(new TimeSpan((long)(10000000d * (End - Start + 1 - Downloaded) / GetSpeed())));
            }
            else
            {
                SetRemaining(new TimeSpan(0, 0, -1));
            }
        }
    }
}
