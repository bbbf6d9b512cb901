/*
 * Logs in by posting the account's credentials as a form, then resolves a link by requesting it
 * with the shared cookie container and scanning the reply for a matching link. PrepareDownload has
 * to run first, so the login cookies are in Cookies when ResolveUrl sends its request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Web;
using TinyDownloader.Sites;

internal sealed class CookieRedirectSite : WebHostBase
{
    public override string GetHostName()
    {
        return StringTable.LookupString(1543896135);
    }

    public override void PrepareDownload()
    {
        // Both credentials are URL-encoded so that characters such as & or = cannot split the form
        // body.
        string name = HttpUtility.UrlEncode(Account.UserName);
        string password = HttpUtility.UrlEncode(Account.Password);

        string param = StringTable.LookupString(1543896800) + name + StringTable.LookupString(1543896783) + password + StringTable.LookupString(1543896758);
        PostForm(StringTable.LookupString(1543896114), param, false);
    }

    public override string ResolveUrl(string url)
    {
        HttpWebRequest req = DownloadJob.CreateRequest(url);
        req.Method = StringTable.LookupString(1543892398);
        // Reusing the container sends the session cookies set by the PrepareDownload login.
        req.CookieContainer = Cookies;
        // Redirects are not followed, so the body scanned below is the first response's own body,
        // not that of its redirect target.
        req.AllowAutoRedirect = false;

        using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
        {
            GetItem().SetError(StringTable.LookupString(1543896987));

            StreamReader sr = new StreamReader(response.GetResponseStream());
            string str = sr.ReadToEnd();

            List<string> urlList = ExtractMatches(str, linkPattern, false);
            // The first link containing the marker wins; null is returned when no link matches.
            foreach (string uri in urlList)
            {
                if (uri.Contains(StringTable.LookupString(1543896654)))
                {
                    return uri;
                }
            }
        }

        return null;
    }
}
