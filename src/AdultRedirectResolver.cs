/*
 * Resolves a player page into a direct video link in two round trips. It reads an id from the
 * first script block's $.post call, then requests the player endpoint with that id. From the
 * returned widget markup it picks a 1080p entry. Any failure along the way, such as no script
 * match or too few fields, lands in the catch and returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TinyDownloader.Sites;

internal sealed class AdultRedirectResolver : HosterDownloadJob
{
    public override string GetHostName() { return "privacyyv.com"; }

    public override HosterType GetHosterType() { return HosterType.Adult; }

    public override string ParseDownloadUrl(string page)
    {
        try
        {
            string decoded = HttpUtility.HtmlDecode(page);
            List<string> matches = ExtractMatches(decoded, "</script>", false);
            // Only the first ExtractMatches result is used; stripping the $.post prefix leaves the
            // URL-encoded argument text.
            string post = HttpUtility.UrlDecode(matches[0].Replace("$.post('/pl0y3r/siplay.php','", string.Empty));
            string[] fields = post.Split(Convert.ToChar(StringTable.LookupString(1543891989)));
            // The third field holds the id between single quotes: quotes become '|' and the split
            // takes the text after the first one.
            string id = fields[2].Replace("'", "|").Split('|')[1];
            // The same id fills the id, st and title parameters.
            page = FetchPage(string.Format("http://privacyyv.com/pl0y3r/siplay.php?id={0}&st={0}&title={0}&doc=17&f=10", id));
            page = page.Replace("/ss2.js).replace(/\"", "|");
            page = page.Replace(@"\", "|");
            matches = ExtractMatches(page, "<div class=\"widget widget_tag_thin\"", false);
            string link = string.Empty;
            // If several entries contain 1080p, the last one wins; with none, link stays empty and
            // an empty string comes back.
            foreach (string key in matches)
            {
                if (key.Contains("1080p"))
                {
                    link = key.Replace(StringTable.LookupString(1543895819), string.Empty);
                }
            }
            link = link.Replace(StringTable.LookupString(1543895807), "|");
            // Spaces become '#', so the split keeps only the text before the first space or '#',
            // which is then URL- and HTML-decoded.
            link = link.Replace(' ', '#');
            return HttpUtility.HtmlDecode(HttpUtility.UrlDecode(link.Split('#')[0]));
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
