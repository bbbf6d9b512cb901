using System;
using TinyDownloader.Data;

/// <summary>
/// Members the site engines use to fill in an item.
/// </summary>
internal interface IDownloadItemData
{
    void SetDateAdded(DateTime dateAdded);
    void SetHostKey(string hostKey);
    void SetFileName(string fileName);
    void AddDownloaded(long bytes);
    void SetDownloaded(long downloaded);
    void SetFileSize(long fileSize);
    string GetUrl();
    void SetUrl(string url);
}

internal interface IPartCountSource
{
    int GetPartCount();
    void SetPartCount(int partCount);
}

/// <summary>
/// Attach comes before Start; IsBusy tells whether the engine is still working, and Start sets an
/// idle engine going. GetHostName gives the host name the engine serves.
/// </summary>
internal interface IDownloadEngine
{
    void Attach(DownloadItem item);
    void Start(bool active);
    bool IsBusy();
    void Stop();
    string GetHostName();
    bool SupportsResume();
    TinyDownloader.Sites.HosterType GetHosterType();
}
