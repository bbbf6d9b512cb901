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
/// Attach comes before Start; Start tells whether the engine is busy, and SetActive sets an idle
/// engine going. IsBusy gives the host name the engine serves.
/// </summary>
internal interface IDownloadEngine
{
    void Attach(DownloadItem item);
    void SetActive(bool active);
    bool Start();
    void Stop();
    string IsBusy();
    bool SupportsResume();
    TinyDownloader.Sites.HosterType GetHosterType();
}
