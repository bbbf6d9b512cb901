using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// AppSettings keeps its settings in TinyDownloader.ini beside the program, through the INI calls.
/// </summary>
public class SettingsTests : IDisposable
{
    private readonly string iniPath = Application.StartupPath + "/TinyDownloader.ini";

    public void Dispose()
    {
        File.Delete(this.iniPath);
    }

    private static void SaveAndLoad()
    {
        AppSettings.SaveSettings();
        AppSettings.LoadSettings();
    }

    [Fact]
    public void SavedSettingsAreReadBack()
    {
        string folder = Path.GetTempPath().TrimEnd('/');
        AppSettings.SetDownloadPath(folder);
        AppSettings.SetThreadCount(12);
        AppSettings.SetMaxConnections(5);
        AppSettings.SetAutoStart(true);
        AppSettings.SetShowHidden(false);
        AppSettings.SetDefaultPriority(-1);
        AppSettings.SetLastUrl("http://example.com/a b");
        SaveAndLoad();

        Assert.Equal(folder, AppSettings.GetDownloadPath());
        Assert.Equal(12, AppSettings.GetThreadCount());
        Assert.Equal(5, AppSettings.GetMaxConnections());
        Assert.True(AppSettings.GetAutoStart());
        Assert.False(AppSettings.GetShowHidden());
        Assert.Equal(-1, AppSettings.GetDefaultPriority());
        Assert.Equal("http://example.com/a b", AppSettings.GetLastUrl());
        Assert.Contains("RetryCount=12", File.ReadAllText(this.iniPath));
    }

    [Fact]
    public void LoadSettingsClampsAndReducesValues()
    {
        AppSettings.SetMaxConnections(50);
        AppSettings.SetLayout(7);
        AppSettings.SetInterval(13);
        SaveAndLoad();
        Assert.Equal(30, AppSettings.GetMaxConnections());
        Assert.Equal(1, AppSettings.GetLayout());
        Assert.Equal(1, AppSettings.GetInterval());

        AppSettings.SetMaxConnections(0);
        AppSettings.SetLayout(-4);
        AppSettings.SetInterval(-13);
        SaveAndLoad();
        Assert.Equal(1, AppSettings.GetMaxConnections());
        Assert.Equal(-1, AppSettings.GetLayout());
        Assert.Equal(-1, AppSettings.GetInterval());
    }

    [Fact]
    public void MissingValuesFallBack()
    {
        AppSettings.SetDownloadPath(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        AppSettings.SetLastUrl(null);
        SaveAndLoad();
        Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), AppSettings.GetDownloadPath());
        Assert.Null(AppSettings.GetLastUrl());

        File.Delete(this.iniPath);
        AppSettings.LoadSettings();
        Assert.Equal(8, AppSettings.GetMaxConnections());
        Assert.True(AppSettings.GetConfirmExit());
        Assert.Equal(-1, AppSettings.GetDefaultPriority());
    }
}
