/*
 * Returns the first linkPattern match in a fetched page that contains either of two fixed marker
 * strings. Links are checked in page order, and both markers are tried on each link before moving
 * on. The page is HTML-decoded and then URL-decoded so that encoded links can match. No match, or
 * any exception, yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TinyDownloader.Sites;

internal sealed class AdultPageScanner : HosterDownloadJob
{
    public override string GetHostName() { return "redporntube.eu"; }
    public override HosterType GetHosterType() { return HosterType.Adult; }
    public override string ParseDownloadUrl(string Page)
    {
        try
        {
            string Source = HttpUtility.HtmlDecode(Page);                    
            Source = HttpUtility.UrlDecode(Source);
            List<string> Matches = ExtractMatches(Source, linkPattern, false);
            foreach (string Match in Matches)
            {
                // The marker array is rebuilt for every match; its order only decides which marker
                // is tried first.
                string[] TestArray = { StringTable.LookupString(1543892478), StringTable.LookupString(1543889646) };
                foreach (string Test in TestArray)
                {
                    if (Match.Contains(Test))
                    {
                        return Match;
                    }
                }
            }
            return string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }
}
