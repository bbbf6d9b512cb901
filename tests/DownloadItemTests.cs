using System;
using System.IO;
using System.Reflection;
using System.Threading;
using TinyDownloader.Data;
using Xunit;

/// <summary>
/// A download item on its own, before any engine is attached.
/// </summary>
public class DownloadItemTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    public DownloadItemTests()
    {
        Directory.CreateDirectory(this.folder);
    }

    public void Dispose()
    {
        Directory.Delete(this.folder, true);
    }

    private DownloadItem Item(string fileName, int bytesOnDisk, long size)
    {
        DownloadItem item = new DownloadItem();
        item.SetUrl("http://example.com/" + fileName);
        item.SetFolder(this.folder);
        item.SetFileName(fileName);
        item.SetFileSize(size);
        if (bytesOnDisk >= 0)
        {
            File.WriteAllBytes(item.GetFullPath(), new byte[bytesOnDisk]);
        }
        return item;
    }

    [Fact]
    public void StartMarksAFileAlreadyAtItsSizeCompleted()
    {
        DownloadItem item = Item("done.bin", 100, 100);
        item.Start();
        Assert.Equal(ItemStatus.Completed, item.GetStatus());
    }

    [Fact]
    public void StopLeavesACompletedItemAndStopsAnyOther()
    {
        DownloadItem done = Item("done.bin", 10, 10);
        done.SetStatus(ItemStatus.Completed);
        done.Stop();
        Assert.Equal(ItemStatus.Completed, done.GetStatus());

        DownloadItem running = Item("running.bin", -1, 10);
        running.SetStatus(ItemStatus.Downloading);
        running.Stop();
        Assert.Equal(ItemStatus.Stopped, running.GetStatus());
    }

    private sealed class RecordingEngine : IDownloadEngine
    {
        public bool Stopped;
        public void Attach(DownloadItem item) { }
        public void Start(bool active) { }
        public bool IsBusy() { return true; }
        public void Stop() { this.Stopped = true; }
        public string GetHostName() { return null; }
        public bool SupportsResume() { return true; }
        public TinyDownloader.Sites.HosterType GetHosterType() { return TinyDownloader.Sites.HosterType.File; }
    }

    [Fact]
    public void ResetDeletesTheFileAndStopsTheEngine()
    {
        DownloadItem item = Item("file.bin", 10, 10);
        item.Reset();
        Assert.False(File.Exists(item.GetFullPath()));

        RecordingEngine engine = new RecordingEngine();
        typeof(DownloadItem).GetField("downloader", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item, engine);
        item.SetStatus(ItemStatus.Downloading);
        item.Reset();
        Assert.True(engine.Stopped);
        Assert.Equal(ItemStatus.Stopped, item.GetStatus());
        Assert.Equal(0, item.GetFileSize());
    }

    [Fact]
    public void TryRenameRenamesOnlyACompletedItemWhoseFileExists()
    {
        string error;
        DownloadItem item = Item("file.bin", 10, 10);
        Assert.False(item.TryRename("new.bin", out error));
        Assert.Null(error);

        item.SetStatus(ItemStatus.Completed);
        File.WriteAllText(Path.Combine(this.folder, "taken.bin"), "x");
        Assert.False(item.TryRename("taken.bin", out error));
        Assert.NotNull(error);
        Assert.Equal("file.bin", item.GetFileName());

        Assert.True(item.TryRename("new.bin", out error));
        Assert.Equal("new.bin", item.GetFileName());
        Assert.True(File.Exists(Path.Combine(this.folder, "new.bin")));

        DownloadItem gone = Item("gone.bin", -1, 10);
        gone.SetStatus(ItemStatus.Completed);
        Assert.False(gone.TryRename("other.bin", out error));
    }

    [Fact]
    public void UpdateSpeedGivesProgressSpeedAndRemainingTime()
    {
        DownloadItem item = Item("file.bin", -1, 1000000);
        DownloadPart part = new DownloadPart(item);
        part.Start = 0;
        part.End = 999999;
        item.UpdateSpeed();
        part.UpdateSpeed();
        Assert.Equal(TimeSpan.FromSeconds(-1), item.GetRemaining());

        part.AddDownloaded(250000);
        Assert.Equal(250000, item.GetDownloaded());
        Assert.Equal(0.25, item.GetProgress());
        Thread.Sleep(200);
        item.UpdateSpeed();
        part.UpdateSpeed();

        foreach (Tuple<long, TimeSpan> measured in new[] { Tuple.Create(item.GetSpeed(), item.GetRemaining()), Tuple.Create(part.GetSpeed(), part.GetRemaining()) })
        {
            Assert.InRange(measured.Item1, 250000 / 2, 250000 * 6);
            Assert.Equal(750000.0 / measured.Item1, measured.Item2.TotalSeconds, 3);
        }

        item.UpdateSpeed();
        Assert.Equal(0, item.GetSpeed());
        Assert.Equal(TimeSpan.FromSeconds(-1), item.GetRemaining());
        Assert.Equal(0, new DownloadItem().GetProgress());
    }
}
