/*
 * Web host engine whose SupportsResume returns false, so SiteRegistry skips it in host matching
 * and listings. URL resolution is left entirely to WebHostBase.
 */
using System.Web;
using TinyDownloader.Sites;

internal sealed class BasicAuthSite : WebHostBase
{
    public override bool SupportsResume()
    {
        return false;
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543894004);
    }

    public override void PrepareDownload()
    {
        string param = StringTable.LookupString(1543895927) + HttpUtility.UrlEncode(Account.UserName) + StringTable.LookupString(1543896079) + HttpUtility.UrlEncode(Account.Password) + StringTable.LookupString(1543896066);
    }

    public override string ResolveUrl(string url)
    {
        return base.ResolveUrl(url);
    }
}
