/*
 * Logs in by scraping a 39-character token from the home page and posting it along with the
 * credentials. Each link is then resolved through its redirect. If the link does not redirect, a
 * second token is scraped from the page's document.location script and posted back with the file
 * id. The first link in the resulting onclick block is then used. Cookies from each exchange
 * accumulate in Cookies, and when none is set the file name comes from the resolved URL's last
 * segment.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

internal sealed class ScrapedTokenHost : WebHostBase
{
    public override string GetHostName() { return "megaupload.com"; }

    public override void PrepareDownload()
    {
        WebClient Login=new WebClient();
        string result = Login.DownloadString("http://www.megaupload.com/");
        Login.Dispose();

        // The token is the 39 characters just before the first double quote found from 25
        // characters past the login link; if the link is absent, IndexOf gives -1 and the search
        // starts at index 24.
        int a = result.IndexOf("href=\"http://www.megaupload.com/?c=login&amp;l=");
        int j = result.IndexOf("\"", a + 25);
        string SessionID = result.Substring(j - 39, 39);

        // The posted body begins with the login URL text itself, followed by the scraped token and
        // the credentials.
        string PostData = "http://www.megaupload.com/?c=login&amp;l=1&" + SessionID + "username=" + HttpUtility.UrlEncode(Account.UserName) + "&password=" + HttpUtility.UrlEncode(Account.Password);
        PostForm("http://www.megaupload.com/?c=login", PostData, false); 
    }

    public override string ResolveUrl(string Link)
    {
        HttpWebRequest Req = CreateRequest(Link);
        Req.Method = "GET";
        Req.CookieContainer = this.Cookies;
        Req.AllowAutoRedirect = false;

        using (HttpWebResponse Resp = ((HttpWebResponse)Req.GetResponse()))			
        {
            string FixedLink;
            if (!string.IsNullOrEmpty(Resp.Headers["Location"]))
            {
                FixedLink = Resp.Headers["Location"];
            }
            else
            {
                // A notice is set on the item before falling back to scraping the page body.
                GetItem().SetError("Correcting Downloadlink Not Needed.Did it really Redirect?");
                StreamReader Rd = new StreamReader(Resp.GetResponseStream());
                string str = Rd.ReadToEnd();
                // Same slicing as at login: 39 characters ending before the first double quote
                // found from 25 characters past the script marker.
                int a = str.IndexOf("document.location='http://");
                int j = str.IndexOf("\"", a + 25);
                string SessionID = str.Substring(j - 39, 39);

                FixedLink = CorrectLinkRecheck(Link, SessionID);
            }
            if (string.IsNullOrEmpty(GetItem().GetFileName()))
            {
                GetItem().SetFileName(WebHostBase.GetLastUrlSegment(FixedLink));                       
            }
            return FixedLink;
        }
    }
    private string CorrectLinkRecheck(string Link, string SessionID)
    {
        // The file id is the link's path with every '/' removed, so a path of "/abc/" gives "abc".
        Uri uri = new Uri(Link);
        string PostData = StringTable.LookupString(1543896959)
                + uri.LocalPath.Replace("/", string.Empty)
                + "&" + SessionID
                + "username=" + HttpUtility.UrlEncode(Account.UserName)
                + "&password=" + HttpUtility.UrlEncode(Account.Password);

        HttpWebRequest Req = CreateRequest(Link);
        Req.Method = "POST";
        Req.ContentType = "application/x-www-form-urlencoded";
        Req.AllowAutoRedirect = false;


        byte[] bytes = Encoding.UTF8.GetBytes(PostData);
        Req.ContentLength = bytes.Length;
        Req.CookieContainer = this.Cookies;
        using (Stream s = Req.GetRequestStream())
        {
            s.Write(bytes, 0, bytes.Length);
        }
        using (HttpWebResponse Resp = ((HttpWebResponse)Req.GetResponse()))
        {
            Req.CookieContainer.Add(Resp.Cookies);
            this.Cookies = Req.CookieContainer;
            StreamReader Rd = new StreamReader(Resp.GetResponseStream());
            string str = Rd.ReadToEnd();
            string Match = "onclick=\"mD1('";
            int h = str.IndexOf(Match);
            // Takes up to 400 characters from the onclick marker; a missing marker leaves h at -1,
            // Substring throws, and the base job reports the message.
            Match = str.Substring(h, Math.Min(400, str.Length - h));
            string FixedLink = this.ExtractMatches(Match, linkPattern, false)[0];
            return FixedLink;
        }
    }
}
