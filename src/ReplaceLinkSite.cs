/*
 * Extracts candidate links from the HTML-decoded page with its own pattern, then cleans each one
 * by URL-decoding it and deleting two fixed substrings. Links are checked in page order, and the
 * first one containing either of two markers wins. Without such a link, the first cleaned link is
 * returned; an empty string comes back when no links were found or anything throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TinyDownloader.Sites;
using System.Web;

internal sealed class ReplaceLinkSite : HosterDownloadJob
{
    public override string GetHostName()
    {
        return StringTable.LookupString(1543894600);
    }

    public override string ParseDownloadUrl(string htmlSource)
    {
        try
        {
            string htmlDecoded = HttpUtility.HtmlDecode(htmlSource);
            List<string> urlList = ExtractMatches(htmlDecoded, StringTable.LookupString(1543894583), false);

            List<string> cleanedUrls = new List<string>();
            foreach (string u in urlList)
            {
                string urlDecoded = HttpUtility.UrlDecode(u);
                // Each removal applies to every occurrence in the decoded link.
                string urlDownload = urlDecoded.Replace(StringTable.LookupString(1543894565), string.Empty);
                urlDownload = urlDownload.Replace(StringTable.LookupString(1543880932), string.Empty);
                cleanedUrls.Add(urlDownload);
            }

            if (cleanedUrls.Count > 0)
            {
                foreach (string link in cleanedUrls)
                {
                    if (link.Contains(StringTable.LookupString(1543892114)))
                    {
                        return link;
                    }

                    if (link.Contains(StringTable.LookupString(1543892100)))
                    {
                        return link;
                    }
                }

                return cleanedUrls[0];
            }

            return string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
