/*
 * Downloads one byte range of a file into its part file, resuming from whatever is already on
 * disk. Start runs the Download iterator through an AsyncEnumerator. Each attempt that ends
 * without completing schedules another attempt three seconds later through OnDownloadFinished and
 * OnRetryTimer. The callback passed to Start is invoked only once the task ends, either completed
 * or stopped. Abort and Cancel set a flag and close the live request, response and file, so the
 * pending step fails and the next finish sees the stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using TinyDownloader.Data;
using Wintellect.Threading.AsyncProgModel;

internal sealed class DownloadTask
{
    private HttpWebResponse _response;
    private HttpWebRequest _request;
    private FileStream _fileStream;
    private DownloadPart _part;
    private string _url;
    private bool _stopRequested;
    private AsyncCallback _callback;
    /// <summary>
    /// Number of attempts running across all tasks. It is raised when each attempt begins and
    /// lowered when it finishes, both atomically, since attempts finish on other threads.
    /// </summary>
    public static int ActiveCount;
    private AsyncEnumerator _asyncEnumerator;
    /// <summary>
    /// One-shot timer that starts the next attempt; it is replaced after every unfinished attempt.
    /// </summary>
    private Timer _retryTimer;
    private bool _running;
    private ItemStatus _status;

    public DownloadTask(DownloadPart part, string url)
    {
        _part = part;
        _url = url;
    }

    public bool IsRunning()
    {
        return _running;
    }

    private void SetRunning(bool running)
    {
        _running = running;
    }

    public ItemStatus GetStatus()
    {
        return _status;
    }

    private void SetStatus(ItemStatus status)
    {
        _status = status;
    }

    /// <summary>
    /// Each close is wrapped separately because any of these fields may still be null or already
    /// closed, and a failure in one must not skip the others.
    /// </summary>
    public void Abort()
    {
        _stopRequested = true;
        SetStatus(ItemStatus.Stopped);

        try
        {
            _request.Abort();
        }
        catch
        {
        }

        try
        {
            _response.Close();
        }
        catch
        {
        }

        try
        {
            _fileStream.Close();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Deletes the part file after stopping, so a later Start begins the range from zero.
    /// </summary>
    public void Cancel()
    {
        Abort();

        if (File.Exists(_part.FileName))
        {
            try
            {
                File.Delete(_part.FileName);
            }
            catch
            {
            }
        }
    }

    public void Start(AsyncCallback callback)
    {
        _callback = callback;
        SetStatus(ItemStatus.Downloading);
        // Cleared here so that a task stopped earlier can be started again.
        _stopRequested = false;
        SetRunning(true);
        BeginDownload();
    }

    private void BeginDownload()
    {
        Interlocked.Increment(ref ActiveCount);

        _asyncEnumerator = new AsyncEnumerator();
        // With no synchronization context, the iterator's steps continue on whichever thread
        // completes each asynchronous call.
        _asyncEnumerator.SyncContext = null;
        _asyncEnumerator.BeginExecute(Download(_asyncEnumerator), OnDownloadFinished, null);
    }

    private void OnDownloadFinished(IAsyncResult result)
    {
        Interlocked.Decrement(ref ActiveCount);

        // Disposes the previous attempt's timer before deciding whether to schedule another one.
        if (_retryTimer != null)
        {
            _retryTimer.Dispose();
        }

        if (IsStopRequested() || GetStatus() == ItemStatus.Completed)
        {
            SetRunning(false);
            _callback(result);
            return;
        }

        // Any other ending, including every error path in Download, leads to a retry; the timer
        // fires once after 3000 ms and never repeats.
        _retryTimer = new Timer(OnRetryTimer, null, 3000, Timeout.Infinite);
    }

    private IEnumerator<int> Download(AsyncEnumerator ae)
    {
        // Stops before sending any request when the file on disk already covers the whole range.
        if (CheckCompleted())
        {
            yield break;
        }

        _request = DownloadJob.CreateRequest(_url);
        if (_part.GetItem().GetPartialRefererUri() != null)
        {
            _request.Referer = new Uri(new Uri(_part.GetItem().GetUrl()), _part.GetItem().GetPartialRefererUri()).AbsoluteUri;
        }
        // Asks only for the bytes not yet on disk. With Start=0, End=999 and 400 bytes on disk,
        // the range is 400 to 999 inclusive.
        _request.AddRange(_part.Start + _part.Downloaded, _part.End);

        try
        {
            _request.BeginGetResponse(ae.End(), null);
            _part.Status = StringTable.LookupString(1543893991);
        }
        catch (Exception)
        {
            yield break;
        }

        // Suspends until the one asynchronous call begun above completes.
        yield return 1;

        try
        {
            _response = (HttpWebResponse)_request.EndGetResponse(ae.DequeueAsyncResult());
        }
        catch (WebException ex)
        {
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                // A protocol error carries the server's reply; its status code is recorded on the
                // part before that reply is closed.
                HttpStatusCode code = ((HttpWebResponse)ex.Response).StatusCode;
                _part.Status = StringTable.LookupString(1543893957) + code + StringTable.LookupString(1543893943) + (int)code;
                ex.Response.Close();
            }

            yield break;
        }
        catch (Exception ex)
        {
            _part.Status = StringTable.LookupString(1543893928) + ex.Message;
            yield break;
        }

        // The server must send exactly the remaining byte count. With Start=0, End=999 and
        // Downloaded=400 that is 600; any other length, such as a full-file reply that ignores the
        // range, is refused, closed and retried.
        if (IsStopRequested() || _part.End - _part.Start + 1L - _part.Downloaded != _response.ContentLength)
        {
            _response.Close();
            yield break;
        }

        int bytesRead = 0;
        byte[] buffer = new byte[16384];

        using (HttpWebResponse response = _response)
        {
            Stream responseStream = response.GetResponseStream();
            // Append writes new bytes after those already on disk, keeping the file in step with
            // the requested range. FileShare.Read lets others read the file while it grows.
            _fileStream = new FileStream(_part.FileName, FileMode.Append, FileAccess.Write, FileShare.Read);

            using (FileStream outputFile = _fileStream)
            {
                _part.GetItem().SetError(StringTable.LookupString(1543881873));

                while (true)
                {
                    try
                    {
                        responseStream.BeginRead(buffer, 0, buffer.Length, ae.End(), null);
                        _part.Status = StringTable.LookupString(1543881873);
                    }
                    catch (Exception ex)
                    {
                        _part.Status = StringTable.LookupString(1543893902) + ex.Message;
                        yield break;
                    }

                    yield return 1;

                    try
                    {
                        bytesRead = responseStream.EndRead(ae.DequeueAsyncResult());
                        // Progress is recorded only after the bytes are written, so Downloaded
                        // never counts bytes that are not on disk.
                        if (bytesRead > 0)
                        {
                            _fileStream.Write(buffer, 0, bytesRead);
                            _part.AddDownloaded(bytesRead);
                        }
                        else
                        {
                            // A zero-byte read means the server has ended the body. Only this path
                            // marks the task Completed, which is what stops the retries.
                            SetStatus(ItemStatus.Completed);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _part.Status = StringTable.LookupString(1543893874) + ex.Message;
                        yield break;
                    }
                }
            }
        }
    }

    private bool CheckCompleted()
    {
        // Downloaded is rebuilt from the file length on every attempt, so a resume starts from the
        // bytes actually written rather than from a stale count.
        _part.Downloaded = 0L;
        if (File.Exists(_part.FileName))
        {
            _part.Downloaded = new FileInfo(_part.FileName).Length;
        }

        // End is inclusive: with Start=0 and End=999, the range is complete once 1000 bytes are on
        // disk, since 0+1000 > 999.
        if (_part.Start + _part.Downloaded > _part.End)
        {
            SetStatus(ItemStatus.Completed);
            return true;
        }

        return false;
    }

    private bool IsStopRequested()
    {
        return _stopRequested;
    }

    private void OnRetryTimer(object state)
    {
        BeginDownload();
    }
}
