using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

public class CookieStorageTests : IDisposable
{
    private readonly string path = Path.GetTempFileName();

    public void Dispose()
    {
        File.Delete(this.path);
    }

    [Fact]
    public void SavedCookiesLoadBack()
    {
        CookieContainer cookies = new CookieContainer();
        cookies.Add(new Cookie("session", "abc123", "/", "example.com"));
        CookieStorage.SaveCookies(this.path, cookies);

        CookieContainer loaded = CookieStorage.LoadCookies(this.path);
        Assert.Equal("abc123", loaded.GetCookies(new Uri("http://example.com/page"))["session"].Value);
    }

    [Fact]
    public void AFileHoldingAnotherTypeLoadsAsAnEmptyContainer()
    {
        using (Stream stream = File.Create(this.path))
        {
            new BinaryFormatter().Serialize(stream, new List<int> { 1, 2 });
        }
        Assert.Equal(0, CookieStorage.LoadCookies(this.path).Count);
    }
}
