/*
 * Picks a link from the HTML-decoded page after sorting the extracted links. The first link in
 * sorted order, not page order, that contains either of two markers is returned. Without a match
 * it returns a URL-decoded fixed table string, and an empty string if anything throws.
 * SupportsResume returns false, so SiteRegistry skips it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TinyDownloader.Sites;

internal sealed class SortedLinkSite : HosterDownloadJob
{
    public override bool SupportsResume()
    {
        return false;
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543893611);
    }

    public override string ParseDownloadUrl(string htmlSource)
    {
        try
        {
            string htmlDecoded = HttpUtility.HtmlDecode(htmlSource);
            List<string> urlListHoster = ExtractMatches(htmlDecoded, linkPattern, false);
            urlListHoster.Sort();

            foreach (string url in urlListHoster)
            {
                if (url.Contains(StringTable.LookupString(1543892114)) || url.Contains(StringTable.LookupString(1543892100)))
                {
                    return url;
                }
            }

            string crap = StringTable.LookupString(1543893578);
            return HttpUtility.UrlDecode(crap);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
