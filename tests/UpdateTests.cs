using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The update check reads the version file and downloads the new program from the update server.
/// </summary>
public class UpdateTests
{
    private static Version OnlineVersion(UpdateForm form)
    {
        return (Version)typeof(UpdateForm).GetField("onlineVersion", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    [Fact]
    public void FetchLatestVersionReadsTheVersionFile()
    {
        string unreachable;
        using (UpdateForm form = new UpdateForm())
        {
            using (LocalServer server = new LocalServer(Encoding.UTF8.GetBytes("<Data><Version>2.5.1.0</Version></Data>")))
            {
                form.FetchLatestVersion(server.Url + "version.xml");
                unreachable = server.Url;
            }
            Assert.Equal(new Version(2, 5, 1, 0), OnlineVersion(form));
            Assert.True(OnlineVersion(form) > typeof(UpdateForm).Assembly.GetName().Version);

            Assert.ThrowsAny<Exception>(() => form.FetchLatestVersion(unreachable + "version.xml"));
            Assert.Null(OnlineVersion(form));
        }
    }

    [Fact]
    public void DownloadFileWritesWhatTheServerSends()
    {
        byte[] program = new byte[40000];
        new Random(7).NextBytes(program);
        string target = Application.StartupPath + "/TinyDownloaderPortable.exe";
        File.Delete(target);
        try
        {
            using (UpdateForm form = new UpdateForm())
            using (LocalServer server = new LocalServer(program))
            {
                form.DownloadFile(server.Url + "TinyDownloaderPortable.exe");
            }
            Assert.Equal(program, File.ReadAllBytes(target));
        }
        finally
        {
            File.Delete(target);
        }
    }

    [Fact]
    public void AFailedDownloadInstallsNothing()
    {
        string target = Application.StartupPath + "/TinyDownloaderPortable.exe";
        File.WriteAllText(target, "left over");
        try
        {
            using (UpdateForm form = new UpdateForm())
            using (LocalServer server = new LocalServer(new byte[] { 1, 2, 3 }))
            {
                Exception error = Assert.ThrowsAny<IOException>(() => form.DownloadFile(server.Url + "TinyDownloaderPortable.exe"));
                typeof(UpdateForm).GetMethod("bwDownlaod_RunWorkerCompleted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, new RunWorkerCompletedEventArgs(null, error, false) });
            }
            Assert.False(File.Exists(target));
            Assert.False(File.Exists(Application.StartupPath + "/TinyDownloaderPortable.ex_"));
        }
        finally
        {
            File.Delete(target);
        }
    }
}
