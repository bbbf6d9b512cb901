/*
 * Logs in by posting form credentials. To resolve a link, it fetches the link without following
 * redirects and scans the body for the first linkPattern match that contains a fixed marker
 * string. Before scanning, the item's error text is set to a notice. If no link matches, null is
 * returned, which the base class's absolute-URI check turns into an error status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;

internal sealed class LinkListHost : WebHostBase
{
    public override string GetHostName() { return "filejungle.com"; }

    public override void PrepareDownload()
    {
        string Data = "username=" + HttpUtility.UrlEncode(Account.UserName) + "&password=" + HttpUtility.UrlEncode(Account.Password) + "&task=dologin&return=index.php";
        PostForm("http://www.filejungle.com/login.php?task=dologin", Data, false);
    }

    public override string ResolveUrl(string Link)
    {
        HttpWebRequest Req = CreateRequest(Link);
        Req.Method = "GET";
        Req.CookieContainer = this.Cookies;
        Req.AllowAutoRedirect = false;

        using (HttpWebResponse Resp = (HttpWebResponse)Req.GetResponse())
        {
            GetItem().SetError("Correcting Downloadlink Not Needed.Did it really Redirect?");
            // The reader is left undisposed; the using on the response closes the underlying
            // stream.
            StreamReader Rd = new StreamReader(Resp.GetResponseStream());
            string str = Rd.ReadToEnd();
            List<string> Matches = ExtractMatches(str, linkPattern, false);
            foreach (string Match in Matches)
            {
                if (Match.Contains(StringTable.LookupString(1543896654)))
                {
                    return Match;
                }
            }
            return null;
        }
    }
}
