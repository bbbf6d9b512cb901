/*
 * Decodes the page from HTML and URL encoding, deletes a fixed substring, and extracts links with
 * its own pattern. It then strips another substring from each link, trims it, and returns the
 * first one. With no match, indexing the empty list throws and the catch returns an empty string.
 */
using System;
using System.Collections.Generic;
using TinyDownloader.Sites;
using System.Web;

internal sealed class TrimmedSite : HosterDownloadJob
{
    public override string GetHostName()
    {
        return StringTable.LookupString(1543894553);
    }

    public override string ParseDownloadUrl(string htmlSource)
    {
        try
        {
            string htmlDecoded = HttpUtility.HtmlDecode(htmlSource);
            htmlDecoded = HttpUtility.UrlDecode(htmlDecoded);
            htmlDecoded = htmlDecoded.Replace(StringTable.LookupString(1543889853), string.Empty);
            List<string> urlListHoster = ExtractMatches(htmlDecoded, StringTable.LookupString(1543894528), false);

            List<string> urlShareHoster = new List<string>();
            foreach (string ho in urlListHoster)
            {
                urlShareHoster.Add(ho.Replace(StringTable.LookupString(1543891989), string.Empty).Trim());
            }

            return urlShareHoster[0];
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
