/*
 * Logs in by form post, reads an API token from the JSON reply, then resolves each link by asking
 * an API for it with that token. PrepareDownload must run before ResolveUrl, since the token is
 * set only there.
 */
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;
using TinyDownloader.Sites;

internal sealed class TokenPremiumSite : WebHostBase
{
    private string _api_token;

    public override string GetHostName()
    {
        return StringTable.LookupString(1543896498);
    }

    public override void PrepareDownload()
    {
        string param = StringTable.LookupString(1543896479) + HttpUtility.UrlEncode(Account.UserName) + StringTable.LookupString(1543895207) + HttpUtility.UrlEncode(Account.Password);
        PostForm(StringTable.LookupString(1543896463), param, true);
        ParseAPIToken();
    }

    private void ParseAPIToken()
    {
        JavaScriptSerializer s = new JavaScriptSerializer();
        // The token sits one level down: the top-level object holds a nested object under a fixed
        // key, and the token is under another key inside it. A reply of any other shape throws.
        Dictionary<string, object> dict = s.Deserialize<Dictionary<string, object>>(ResponseText);
        Dictionary<string, object> d = (Dictionary<string, object>)dict[StringTable.LookupString(1543896418)];
        _api_token = d[StringTable.LookupString(1543896401)].ToString();
    }

    public override string ResolveUrl(string url)
    {
        // The url is encoded, so its own query characters stay inside this request's parameter.
        string uri = StringTable.LookupString(1543896386) + _api_token + StringTable.LookupString(1543896333) + HttpUtility.UrlEncode(url);
        using (WebClient wc = new WebClient())
        {
            string r = wc.DownloadString(uri);

            return ParseAPILink(r);
        }
    }

    /// <summary>
    /// Reads the link from the same nested object as the token, under its own key; a reply of
    /// another shape throws.
    /// </summary>
    private static string ParseAPILink(string response)
    {
        JavaScriptSerializer j = new JavaScriptSerializer();
        Dictionary<string, object> dict = j.Deserialize<Dictionary<string, object>>(response);
        Dictionary<string, object> d = (Dictionary<string, object>)dict[StringTable.LookupString(1543896418)];

        return d[StringTable.LookupString(1543896321)].ToString();
    }
}
