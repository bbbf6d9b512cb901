/*
 * Logs in by posting the account's credentials, which keeps the session cookies in Cookies. Each
 * link is then requested without following redirects, and a Location header in the reply becomes
 * the download URL. Without one, the base ResolveUrl returns the link unchanged. When no file name
 * is set yet, the name from the item URL is used.
 */
using System.Net;
using System.Web;

internal sealed class CookieLoginHost : WebHostBase
{
    public override string GetHostName()
    {
        return "leech-it-easy.com";

    }

    public override void PrepareDownload()
    {
        string Data = "&tp_username=" + HttpUtility.UrlEncode(Account.UserName) + "&tp_password=" + HttpUtility.UrlEncode(Account.Password);
        PostForm("http://www.leech-it-easy.com/index.php?program=login&requested=execute", Data, false);
        if (string.IsNullOrEmpty(GetItem().GetFileName()))
        {
            GetItem().SetFileName(GetItem().GetUrlFileName());
        }
    }

    public override string ResolveUrl(string Link)
    {
        HttpWebRequest Req = CreateRequest(Link);
        Req.Method = "GET";
        Req.CookieContainer = this.Cookies;
        Req.AllowAutoRedirect = false;

        using (HttpWebResponse Resp = (HttpWebResponse)Req.GetResponse())
        {
            if (!string.IsNullOrEmpty(Resp.Headers["Location"]))
            {
                return Resp.Headers["Location"];
            }
        }
        return base.ResolveUrl(Link);
    }

}
