using System.Collections.Generic;
using System.Text.RegularExpressions;
using TinyDownloader.Sites;

internal sealed class RegexVideoExtractor : HosterDownloadJob
{
    private List<string> Get_Matches(string Source)
    {
        List<string> Matches = new List<string>();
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

    public override string ParseDownloadUrl(string na)
    {
        return Get_Matches(na)[0];
    }
}
