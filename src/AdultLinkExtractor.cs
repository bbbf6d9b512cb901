/*
 * Turns a fetched page into one download link for an adult-type hoster job. It HTML-decodes the
 * page, takes the "onclick" matches that contain "u=", and collects the double-quote-separated
 * pieces that mention "uploaded". A piece containing "FollowMe" or "download" is preferred;
 * otherwise the first collected piece is used. No candidates, or any exception, gives an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TinyDownloader.Sites;

internal sealed class AdultLinkExtractor : HosterDownloadJob
{
    public override string GetHostName() { return "www.eendoo.co"; }

    public override HosterType GetHosterType() { return HosterType.Adult; }

    public override string ParseDownloadUrl(string Page)
    {
        try
        {
            string Source = HttpUtility.HtmlDecode(Page);
            List<string> Matches = ExtractMatches(Source, "onclick", false);
            List<string> Links = new List<string>();
            foreach (string match in Matches)
            {
                // Lower-casing makes the "u=" test case-insensitive, but the "uploaded" test below
                // stays case-sensitive.
                if (match.ToLower().Contains("u="))
                {
                    string[] QS = match.Split(Convert.ToChar(@""""));
                    foreach (string q in QS)
                    {
                        if (q.Contains("uploaded"))
                        {
                            // Removes every '=' in the piece, including any inside the link's own
                            // query string.
                            Links.Add(q.Replace("=", string.Empty));
                        }
                    }
                }
            }
            if (Links.Count > 0)
            {
                foreach (string link in Links)
                {
                    if(link.Contains("FollowMe")||link.Contains("download"))
                    {
                        return link ;
                    }

                }
                // No preferred piece was found, so the first one collected, in page order, is
                // returned.
                return Links[0];
                
            }
            else
            {
                return String.Empty ;
            }
        }
        catch (Exception)
        {
            return String.Empty;
        }
    }
}
