/*
 * Base for download engines that split one remote file into byte-range parts, download them
 * concurrently and can join them into the target file. A subclass sets url and response, then
 * PrepareParts sizes the item and builds or reuses its parts. RunJob then either starts one
 * DownloadTask per part or, when the item is in error, schedules a new Start after five seconds.
 * Pause and cancel requests are plain flags that IsStopRequested checks and reports on the
 * attached DownloadItem, which holds the status, size and error text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TinyDownloader.Data;

abstract partial class DownloadJob : IDownloadEngine {
	/// <summary>
	/// Set by Stop and Cancel, and read by IsStopRequested at checkpoints rather than interrupting
	/// work in progress.
	/// </summary>
	protected bool isPauseRequested;
	protected bool isCancelRequested;
	protected string url;
	/// <summary>
	/// Rebuilt by each StartParts call, so Stop and Cancel reach the tasks of the current run.
	/// </summary>
	protected List<DownloadTask> partDownloaders;
	protected System.Net.HttpWebRequest request;
	protected System.Net.HttpWebResponse response;
	/// <summary>
	/// Used by ExtractMatches to find candidate links before the caller's pattern filters them.
	/// </summary>
	protected string linkPattern = StringTable.LookupString(1543892611);
	/// <summary>
	/// One-shot timer that RunJob arms for a retry and disposes on its next run.
	/// </summary>
	private System.Threading.Timer retryTimer;
	private bool isBusy;
	private DownloadItem item;

	protected DownloadJob() {
	}

	public abstract void Start(bool isClipboardDownload = false);

	public abstract TinyDownloader.Sites.HosterType GetHosterType();

	public abstract void Cancel();

	public abstract void Stop();

	public abstract string GetHostName();

	public bool IsBusy() {
		return isBusy;
	}

	protected void SetBusy(bool busy) {
		isBusy = busy;
	}

	/// <summary>
	/// Besides answering, writes a message to the item for whichever flag is set. When both are
	/// set, the cancel message is written last and remains.
	/// </summary>
	protected bool IsStopRequested() {
		if (isPauseRequested) {
			GetItem().SetError(StringTable.LookupString(1543892505));
		}
		if (isCancelRequested) {
			GetItem().SetError(StringTable.LookupString(1543892495));
		}
		return isPauseRequested || isCancelRequested;
	}

	public virtual bool SupportsResume() {
		return true;
	}

	public virtual string Extension() {
		return ".vid";
	}

	public DownloadItem GetItem() {
		return item;
	}

	public void Attach(DownloadItem downloadItem) {
		item = downloadItem;
	}

	/// <summary>
	/// Joins only when the part files add up exactly to the item's file size, with a missing part
	/// counting as zero. For example, parts of 3, 3 and 4 bytes join into a 10-byte file, while any
	/// shortfall marks the item Error before the target is touched.
	/// </summary>
	private void JoinParts(IEnumerable<string> partFiles, string targetFile) {
		if (GetItem().GetStatus() == ItemStatus.Stopped) {
			return;
		}
		long totalLength = 0L;
		foreach (string partFile in partFiles) {
			if (System.IO.File.Exists(partFile)) {
				totalLength += new System.IO.FileInfo(partFile).Length;
			}
		}
		if (totalLength == 0L || totalLength != GetItem().GetFileSize()) {
			GetItem().SetStatus(ItemStatus.Error);
			return;
		}
		if (System.IO.File.Exists(targetFile)) {
			try {
				System.IO.File.Delete(targetFile);
			} catch {
				GetItem().SetStatus(ItemStatus.Error);
				GetItem().SetError(StringTable.LookupString(1543892465));
				return;
			}
		}
		byte[] buffer = new byte[16384];
		int read = 0;
		GetItem().SetStatus(ItemStatus.Joining);
		// CreateNew fails if the target exists, which is why the target is deleted first.
		using (System.IO.FileStream output = new System.IO.FileStream(targetFile, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write)) {
			foreach (string partFile in partFiles) {
				try {
					using (System.IO.FileStream input = new System.IO.FileStream(partFile, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
						while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
							output.Write(buffer, 0, read);
						}
					}
				} catch (Exception e) {
					GetItem().SetStatus(ItemStatus.Error);
					GetItem().SetError(StringTable.LookupString(1543892442) + e.Message);
					return;
				}
			}
		}
		// Part files are removed only after every part has been copied, and a part that cannot be
		// deleted is left behind without failing the join.
		foreach (string partFile in partFiles) {
			if (System.IO.File.Exists(partFile)) {
				try {
					System.IO.File.Delete(partFile);
				} catch {
				}
			}
		}
		GetItem().SetStatus(ItemStatus.Completed);
		GetItem().SetError(StringTable.LookupString(1543881859));
	}

	/// <summary>
	/// Divides the range evenly and gives the remainder to the last part: 10 bytes over 3 parts
	/// gives 0-2, 3-5 and 6-9. Each file name is built from the item's full path, the 1-based index
	/// and the part count.
	/// </summary>
	protected List<DownloadPart> SplitIntoParts(long totalSize, int partCount) {
		long partSize = totalSize / partCount;
		List<DownloadPart> parts = new List<DownloadPart>();
		for (int i = 0; i < partCount; i++) {
			DownloadPart part = new DownloadPart(GetItem());
			part.Start = i * partSize;
			part.End = part.Start + partSize - 1L;
			if (i == partCount - 1) {
				part.End = totalSize - 1L;
			}
			part.FileName = string.Concat(GetItem().GetFullPath(), StringTable.LookupString(1543892418), i + 1, StringTable.LookupString(1543892406), partCount);
			parts.Add(part);
		}
		return parts;
	}

	/// <summary>
	/// Does nothing when the size is unknown or no parts exist, which leaves partDownloaders empty.
	/// Every task shares one callback, created on the first part and bound to a single state
	/// object.
	/// </summary>
	protected void StartParts() {
		int i;
		DownloadTask task;
		AsyncCallback callback = null;
		PartCallbackState state = new PartCallbackState();
		state.Owner = this;
		state.PartIndex = 0;
		partDownloaders = new List<DownloadTask>();
		if (GetItem().GetFileSize() > 0L && GetItem().Parts != null) {
			for (i = 0; i < GetItem().Parts.Count; i++) {
				task = new DownloadTask(GetItem().Parts[i], url);
				partDownloaders.Add(task);
				if (callback == null) {
					callback = new AsyncCallback(state.OnPartCompleted);
				}
				task.Start(callback);
			}
		}
	}

	/// <summary>
	/// With filterLinks, a whole link match is kept when pattern matches anywhere inside it;
	/// otherwise every match of pattern itself is returned. A looked-up substring is stripped from
	/// each result.
	/// </summary>
	protected List<string> ExtractMatches(string content, string pattern, bool filterLinks) {
		List<string> matches = new List<string>();
		Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
		if (filterLinks) {
			Regex linkRegex = new Regex(linkPattern, RegexOptions.IgnoreCase);
			foreach (Match link in linkRegex.Matches(content)) {
				if (regex.IsMatch(link.Value)) {
					matches.Add(link.Value.Replace(StringTable.LookupString(1543880932), string.Empty));
				}
			}
		} else {
			foreach (Match match in regex.Matches(content)) {
				matches.Add(match.Value.Replace(StringTable.LookupString(1543880932), string.Empty));
			}
		}
		return matches;
	}

	/// <summary>
	/// Each call also changes process-wide settings: no default proxy, and up to 2000 connections
	/// per endpoint. Timeouts are 100 seconds, and each request gets its own cookie container, so
	/// no cookies carry over between requests.
	/// </summary>
	public static System.Net.HttpWebRequest CreateRequest(string address) {
		System.Net.WebRequest.DefaultWebProxy = null;
		System.Net.ServicePointManager.DefaultConnectionLimit = 2000;
		System.Net.HttpWebRequest newRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(address);
		newRequest.ReadWriteTimeout = 100000;
		newRequest.Timeout = 100000;
		newRequest.AllowAutoRedirect = true;
		newRequest.MaximumAutomaticRedirections = 100;
		newRequest.Method = StringTable.LookupString(1543892398);
		newRequest.CookieContainer = new System.Net.CookieContainer();
		newRequest.UserAgent = StringTable.LookupString(1543892384);
		return newRequest;
	}

	protected void PrepareParts() {
		// Needs response set to the download URL's response, since its Accept-Ranges header and
		// ContentLength drive the split.
		string acceptRanges = response.Headers[System.Net.HttpResponseHeader.AcceptRanges];
		int partCount = AppSettings.GetMaxConnections();
		// Without the expected Accept-Ranges value the download becomes one part spanning the
		// whole content, named as SplitIntoParts names it, and partCount is forced to 1.
		if (acceptRanges != StringTable.LookupString(1543892272)) {
			GetItem().Parts = new List<DownloadPart>();
			List<DownloadPart> parts = GetItem().Parts;
			DownloadPart singlePart = new DownloadPart(GetItem());
			singlePart.End = response.ContentLength - 1L;
			singlePart.FileName = string.Concat(GetItem().GetFullPath(), StringTable.LookupString(1543892418), 1, StringTable.LookupString(1543892406), 1);
			parts.Add(singlePart);
			partCount = 1;
		}
		// Existing parts are kept only when the size still matches, which lets a resumed download
		// reuse its part ranges; otherwise the file is split again.
		if (GetItem().GetFileSize() != response.ContentLength || GetItem().Parts == null || GetItem().Parts.Count == 0) {
			GetItem().SetFileSize(response.ContentLength);
			GetItem().Parts = SplitIntoParts(GetItem().GetFileSize(), partCount);
		}
		// Parts may come from an earlier run, so each one is linked to the current item again.
		foreach (DownloadPart part in GetItem().Parts) {
			part.SetItem(GetItem());
		}
		// Resume progress is the total size of the part files already on disk.
		long downloaded = 0L;
		for (int i = 0; i < GetItem().Parts.Count; i++) {
			if (System.IO.File.Exists(GetItem().Parts[i].FileName)) {
				downloaded += new System.IO.FileInfo(GetItem().Parts[i].FileName).Length;
			}
		}
		GetItem().SetDownloaded(downloaded);
	}

	/// <summary>
	/// Called when the page step ends. A stop request ends the job as Stopped. An invalid url, or
	/// an item already in Error, falls through to a one-shot retry after 5000 ms. Otherwise the
	/// part downloads start.
	/// </summary>
	protected void RunJob() {
		if (retryTimer != null) {
			retryTimer.Dispose();
		}
		if (IsStopRequested()) {
			GetItem().SetStatus(ItemStatus.Stopped);
			SetBusy(false);
			return;
		}
		Uri uri;
		bool isValid = true;
		if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) {
			GetItem().SetStatus(ItemStatus.Error);
			isValid = false;
			SetBusy(false);
		}
		if (isValid && GetItem().GetStatus() != ItemStatus.Error) {
			StartParts();
			return;
		}
		retryTimer = new System.Threading.Timer(new System.Threading.TimerCallback(OnRetryTimer), null, 5000, -1);
	}

	/// <summary>
	/// Runs on a thread-pool thread, so a stop requested during the wait still takes precedence
	/// over the retry.
	/// </summary>
	private void OnRetryTimer(object state) {
		if (IsStopRequested()) {
			GetItem().SetStatus(ItemStatus.Stopped);
			SetBusy(false);
			return;
		}
		Start(false);
	}

	private sealed partial class PartCallbackState {
		/// <summary>
		/// Handed to the shared part-completion callback; StartParts sets it to 0.
		/// </summary>
		public int PartIndex;
		public DownloadJob Owner;
	}
}
