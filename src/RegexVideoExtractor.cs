/*
 * Takes the first run of lowercase letters, digits, '+', '.' or '/' in a page as the download URL,
 * without resume.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TinyDownloader.Sites;

internal sealed class RegexVideoExtractor : HosterDownloadJob
{
    private List<string> GetMatches(string Source)
    {
        List<string> Matches = new List<string>();
        // No IgnoreCase option is set, so an uppercase letter ends a run; a page with no match
        // makes ParseDownloadUrl throw on index zero.
        Regex RX = new Regex(@"[a-z0-9+./]+");
        MatchCollection Collection = RX.Matches(Source);

        foreach (Match M in Collection)
        {
            Matches.Add(M.ToString());
        }

        return Matches;
    }


    public override bool SupportsResume() { return false; }

    public override HosterType GetHosterType() { return HosterType.Video; }

    public override string GetHostName() { return "hostingbulk.com"; }

    public override string ParseDownloadUrl(string page)
    {
        return GetMatches(page)[0];
    }
}
