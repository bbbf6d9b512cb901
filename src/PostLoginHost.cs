/*
 * Sends the URL-encoded email and password through SendGet, where that string is used as the whole
 * request link.
 */
using System.Web;

internal sealed class PostLoginHost : WebHostBase
{
    public override string GetHostName() { return "dl.dropbox.com"; }

    public override void PrepareDownload()
    {
        string Data = "email=" + HttpUtility.UrlEncode(Account.UserName) + "&pass=" + HttpUtility.UrlEncode(Account.Password);
        SendGet(Data, false);
    }
}
