using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TinyDownloader.Data;
using Xunit;

/// <summary>
/// Site accounts live in FileHistory.xml beside the program, their passwords encrypted.
/// </summary>
public class AccountsTests : IDisposable
{
    private readonly string path = Application.StartupPath + "/FileHistory.xml";

    public void Dispose()
    {
        File.Delete(this.path);
    }

    private static HostData Host(string name, string user, string password)
    {
        HostData host = new HostData();
        host.HostName = name;
        host.UserName = user;
        host.Password = password;
        return host;
    }

    [Fact]
    public void SavedAccountsComeBackWithPlainPasswords()
    {
        AppSettings.SaveHosts(new List<HostData> { Host("example.com", "anna", "s3cret-Pass"), Host("other.net", "ben", string.Empty) });

        Assert.DoesNotContain("s3cret-Pass", File.ReadAllText(this.path));
        List<HostData> hosts = AppSettings.LoadHosts();
        Assert.Equal(2, hosts.Count);
        Assert.Equal("anna", hosts[0].UserName);
        Assert.Equal("s3cret-Pass", hosts[0].Password);
        Assert.Equal(string.Empty, hosts[1].Password);
    }

    [Fact]
    public void FindHostMatchesTheNameExactly()
    {
        AppSettings.SaveHosts(new List<HostData> { Host("example.com", "anna", "pw") });

        Assert.Equal("pw", AppSettings.FindHost("example.com").Password);
        Assert.Null(AppSettings.FindHost("Example.com"));
        Assert.Null(AppSettings.FindHost("dl.example.com"));
    }

    [Fact]
    public void NoFileYetIsAnEmptyList()
    {
        File.Delete(this.path);
        Assert.Empty(AppSettings.LoadHosts());
        Assert.Null(AppSettings.FindHost("example.com"));
    }
}
