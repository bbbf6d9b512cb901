/*
 * Web host engine that logs in by posting the account's URL-encoded user name and password as a
 * form. SupportsResume returns false, so SiteRegistry leaves it out of host matching and listings.
 */
using System.Web;
using TinyDownloader.Sites;

internal sealed class CredentialSite : WebHostBase
{
    public override bool SupportsResume()
    {
        return false;
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543896172);
    }

    public override void PrepareDownload()
    {
        string param = StringTable.LookupString(1543896288) + HttpUtility.UrlEncode(Account.UserName) + StringTable.LookupString(1543895207) + HttpUtility.UrlEncode(Account.Password) + StringTable.LookupString(1543896228);
        PostForm(StringTable.LookupString(1543896201), param, false);
    }
}
