/*
 * Finds the download link in a page for a site reported under the Adult hoster type. The whole
 * page is URL-decoded first. The first extracted link that contains a fixed marker is returned, or
 * null when no link does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TinyDownloader.Sites;
using System.Web;

internal sealed class AdultSite : HosterDownloadJob
{
    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543894627);
    }

    public override string ParseDownloadUrl(string htmlSource)
    {
        htmlSource = HttpUtility.UrlDecode(htmlSource);
        List<string> urlList = ExtractMatches(htmlSource, linkPattern, false);

        for (int i = 0; i < urlList.Count; i++)
        {
            if (urlList[i].Contains(StringTable.LookupString(1543892478)))
            {
                return urlList[i];
            }
        }

        return null;
    }
}
