/*
 * Logs in by posting form-encoded credentials plus a fixed suffix to a fixed authentication
 * endpoint, without following redirects. The response cookies are kept in Cookies for the download
 * that follows. Resuming is turned off. When the item has no file name yet, the last segment of
 * its URL is used.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Web;

internal sealed class FormLoginHost : WebHostBase
{
    public override bool SupportsResume()
    {
        return false;
    }

    public override string GetHostName()
    {
        return "dl.dropbox.com";
    }

    public override void PrepareDownload()
    {
        string PostData = "LoginName=" + HttpUtility.UrlEncode(Account.UserName) + "&LoginPassword=" + HttpUtility.UrlEncode(Account.Password) + StringTable.LookupString(1543896533);
        HttpWebRequest Req = CreateRequest("http://www.putlocker.com/authenticate.php");
        Req.Method = "POST";
        Req.ContentType = "application/x-www-form-urlencoded";
        // Not following redirects keeps the cookies from the login response itself rather than
        // from a redirected page.
        Req.AllowAutoRedirect = false;


        byte[] bytes = Encoding.UTF8.GetBytes(PostData);
        Req.ContentLength = bytes.Length;
        Req.CookieContainer = this.Cookies;
        using (Stream s = Req.GetRequestStream())
        {
            s.Write(bytes, 0, bytes.Length);
        }
        using (HttpWebResponse Resp = (HttpWebResponse)Req.GetResponse())
        {
            Req.CookieContainer.Add(Resp.Cookies);
        }
        this.Cookies = Req.CookieContainer;
        if (string.IsNullOrEmpty(GetItem().GetFileName()))
        {
            GetItem().SetFileName(WebHostBase.GetLastUrlSegment(GetItem().GetUrl()));
        }
    }
}
