/*
 * Engine for hosted videos: it loads the item's page, lets a subclass pull the media URL out of
 * the HTML, then requests that URL to size the file and prepare its parts. Start runs
 * DownloadingVideoPage as an AsyncEnumerator iterator, where each yield waits for one request or
 * read it has begun. When the iterator ends, for any reason, OnVideoPageDownloaded calls RunJob,
 * which starts the parts or retries depending on the status left on the item. Stop and Cancel
 * abort the current request, response and part tasks.
 */
using System; 

abstract class HosterDownloadJob : DownloadJob {
	public abstract string ParseDownloadUrl(string source);

	protected HosterDownloadJob() {
	}

	public override TinyDownloader.Sites.HosterType GetHosterType() {
		return TinyDownloader.Sites.HosterType.Video;
	}

	public override string Extension() {
		return ".vid";
	}

	/// <summary>
	/// Blocking fetch that returns an empty string on any error, on a status other than 200, 302 or
	/// 206, or when no header mentions a text type.
	/// </summary>
	protected string FetchPage(string url) {
		string html = string.Empty;
		try {
			System.Net.HttpWebRequest httpWebRequest = CreateRequest(url);
			using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)httpWebRequest.GetResponse()) {
				string headers = string.Empty;
				if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Found || response.StatusCode == System.Net.HttpStatusCode.PartialContent) {
					// All headers are joined into one string only to test for a text content type.
					for (int i = 0; i < response.Headers.Count; i++) {
						headers += Environment.NewLine + String.Format("{0}: {1}", response.Headers.Keys[i], response.Headers[i]);
					}
					// The body is read only when a header contains "text/", so a plain text or
					// HTML page is returned and a binary file is not.
					if (headers.ToLower().Contains("text/")) {
						string text = string.Empty;
						System.Collections.Generic.List<string> data = new System.Collections.Generic.List<string>();
						using (System.IO.Stream stream = response.GetResponseStream()) {
							System.Text.Encoding enc;
							try {
								// Any failure to get an encoding from the Content-Encoding header
								// falls back to UTF-8.
								enc = System.Text.Encoding.GetEncoding(response.Headers[System.Net.HttpRequestHeader.ContentEncoding]);
							} catch {
								enc = System.Text.Encoding.UTF8;
							}
							System.IO.StreamReader reader = new System.IO.StreamReader(stream, enc);
							try {
								char[] buffer = new char[256];
								int read = reader.Read(buffer, 0, 256);
								while (read > 0) {
									string html1 = new string(buffer, 0, read);
									data.Add(html1);
									read = reader.Read(buffer, 0, 256);
								}
							} finally {
								reader.Dispose();
							}
							foreach (string line in data)
								text += line;
							html = text;
						}
					}
				}
			}
		} catch (System.Net.WebException) {
		} catch (Exception) {
		}
		return html;
	}

	/// <summary>
	/// Hook for subclasses to rewrite the page URL before it is requested; by default it is
	/// returned unchanged.
	/// </summary>
	protected virtual string BuildRequestUrl(string url) {
		return url;
	}

	/// <summary>
	/// Resets only the pause flag and marks the job busy. Busy is cleared only on the stop and
	/// invalid-URL paths in RunJob and OnRetryTimer.
	/// </summary>
	public override void Start(bool isClipboardDownload = false) {
		isPauseRequested = false;
		SetBusy(true);
		Wintellect.Threading.AsyncProgModel.AsyncEnumerator ae =
			new Wintellect.Threading.AsyncProgModel.AsyncEnumerator();
		ae.SyncContext = null;
		ae.BeginExecute(DownloadingVideoPage(ae), OnVideoPageDownloaded, null);
	}

	/// <summary>
	/// Unlike Stop, sets the cancel flag and calls Cancel rather than Abort on each part task.
	/// Failures while closing a request or response that was never created are ignored.
	/// </summary>
	public override void Cancel() {
		isCancelRequested = true;
		try {
			request.Abort();
		} catch {
		}
		try {
			response.Close();
		} catch {
		}
		if (partDownloaders != null) {
			for (int i = 0; i < partDownloaders.Count; i++) {
				if (partDownloaders[i] != null) {
					partDownloaders[i].Cancel();
				}
			}
		}
	}

	public override void Stop() {
		isPauseRequested = true;
		try {
			request.Abort();
		} catch {
		}
		try {
			response.Close();
		} catch {
		}
		if (partDownloaders != null) {
			for (int i = 0; i < partDownloaders.Count; i++) {
				if (partDownloaders[i] != null) {
					partDownloaders[i].Abort();
				}
			}
		}
	}

	/// <summary>
	/// Each yield return 1 hands control back until the single operation begun with ae.End()
	/// completes; DequeueAsyncResult then supplies its result to the matching End call.
	/// </summary>
	System.Collections.Generic.IEnumerator<int> DownloadingVideoPage(Wintellect.Threading.AsyncProgModel.AsyncEnumerator ae) {
		GetItem().SetStatus(TinyDownloader.Data.ItemStatus.Downloading);
		request = CreateRequest(BuildRequestUrl(GetItem().GetUrl()));
		try {
			GetItem().SetError("Preparing for YouTube page...");
			request.BeginGetResponse(ae.End(), null);
		} catch (Exception e) {
			GetItem().SetStatus(TinyDownloader.Data.ItemStatus.Error);
			GetItem().SetError(e.Message);
			yield break;
		}
		yield return 1;
		try {
			// Kept in the response field so that Stop and Cancel can close it while the body is
			// being read.
			this.response = (System.Net.HttpWebResponse)request.EndGetResponse(ae.DequeueAsyncResult());
			GetItem().SetError("Request response is available.");
		} catch (System.Net.WebException we) {
			// For an HTTP error status, the status code becomes the error text and the error
			// response is closed. Other web failures keep the last message.
			if (we.Status == System.Net.WebExceptionStatus.ProtocolError) {
				GetItem().SetError(((System.Net.HttpWebResponse)we.Response).StatusCode.ToString());
				we.Response.Close();
			}
			GetItem().SetStatus(TinyDownloader.Data.ItemStatus.Error);
			yield break;
		} catch (Exception e2) {
			GetItem().SetError("Error while request response processing... " + e2.Message);
			GetItem().SetStatus(TinyDownloader.Data.ItemStatus.Error);
			yield break;
		}
		// The 16 KB chunks are decoded as UTF-8 by one decoder, which keeps a multi-byte character
		// split across reads until its last byte arrives.
		byte[] buffer = new byte[16384];
		System.Text.Decoder decoder = System.Text.Encoding.UTF8.GetDecoder();
		System.Text.StringBuilder responseBuilder = new System.Text.StringBuilder();
		using (System.Net.HttpWebResponse lastResponse = this.response) {
			System.IO.Stream responseStream = response.GetResponseStream();
			int bytesRead;
			while (true) {
				try {
					GetItem().SetError("Preparing to read YouTube response...");
					responseStream.BeginRead(buffer, 0, buffer.Length, ae.End(), null);
				} catch (Exception) {
					GetItem().SetError("Error while trying to read YouTube response...");
					yield break;
				}
				yield return 1;
				try {
					GetItem().SetError("Reading YouTube response...");
					bytesRead = responseStream.EndRead(ae.DequeueAsyncResult());
					if (bytesRead > 0) {
						char[] chars = new char[decoder.GetCharCount(buffer, 0, bytesRead)];
						responseBuilder.Append(chars, 0, decoder.GetChars(buffer, 0, bytesRead, chars, 0));
					} else {
						break;
					}
				} catch {
					GetItem().SetError("Error while youtube content reading...");
					yield break;
				}
				// Checked after every chunk, so a stop ends the reading and RunJob then marks the
				// item Stopped.
				if (IsStopRequested()) {
					yield break;
				}
			}
		}

		string pageContent = responseBuilder.ToString();
		// A name is derived only when none is set: the first parser result is cut at the first
		// '|', then cleaned and trimmed.
		if (string.IsNullOrEmpty(GetItem().GetFileName())) {
			GetItem().SetFileName(NameCleaner.Clean(FileNameParser.Parse(pageContent)[0].Split('|')[0]).Trim());
		}
		GetItem().SetError("Video link is extracting...");
		url = ParseDownloadUrl(responseBuilder.ToString());
		// For example, a name of clip becomes clip.vid with the default extension, and a name
		// already ending in it is left alone.
		if (!GetItem().GetFileName().EndsWith(Extension())) {
			GetItem().SetFileName(GetItem().GetFileName() + Extension());
		}

		// The Uri constructor throws on a null or malformed url, which turns a failed extraction
		// into an Error status.
		try {
			new Uri(url);
		} catch (Exception e) {
			GetItem().SetError("Video URL is invalid... " + e.Message);
			GetItem().SetStatus(TinyDownloader.Data.ItemStatus.Error);
			yield break;
		}

		if (IsStopRequested()) {
			yield break;
		}
		// The extracted URL is shown as the item's status text.
		GetItem().SetError(url);
		Uri uri;
		if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) {
			GetItem().SetStatus(TinyDownloader.Data.ItemStatus.Error);
			yield break;
		}
		// Replaces the page request, so Stop and Cancel abort the media request instead.
		request = CreateRequest(url);
		request.Method = "GET";

		try {
			request.BeginGetResponse(ae.End(), null);
		} catch {
			GetItem().SetStatus(TinyDownloader.Data.ItemStatus.Error);
			yield break;
		}
		yield return 1;
		try {
			// Only the headers and length are needed here. The response is disposed right after
			// PrepareParts, and StartParts later downloads the parts from url.
			using (response = (System.Net.HttpWebResponse)request.EndGetResponse(ae.DequeueAsyncResult())) {
				PrepareParts();
			}
		} catch (System.Net.WebException we) {
			// Any web error marks the item as an error, so RunJob retries instead of starting
			// parts that were never prepared.
			if (we.Status == System.Net.WebExceptionStatus.ProtocolError) {
				GetItem().SetError(((System.Net.HttpWebResponse)we.Response).StatusCode.ToString());
				we.Response.Close();
			} else {
				GetItem().SetError(we.Message);
			}
			GetItem().SetStatus(TinyDownloader.Data.ItemStatus.Error);
			yield break;
		} catch (Exception e) {
			GetItem().SetError("Error while response processing... " + e.Message);
			GetItem().SetStatus(TinyDownloader.Data.ItemStatus.Error);
			yield break;
		}
	}

	/// <summary>
	/// Completion callback for the whole iterator; it runs whether the iterator finished or stopped
	/// early.
	/// </summary>
	private void OnVideoPageDownloaded(IAsyncResult result) {
		RunJob();
	}
}
