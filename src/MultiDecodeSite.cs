/*
 * Finds a download link by fully decoding the page, locating a fixed marker and extracting the
 * first link from the text just after it. Any failure yields an empty string.
 */
using System;
using System.Linq;
using TinyDownloader.Sites;
using System.Web;

internal sealed class MultiDecodeSite : HosterDownloadJob
{
    public override string GetHostName()
    {
        return StringTable.LookupString(1543893346);
    }

    public override string ParseDownloadUrl(string htmlSource)
    {
        try
        {
            string htmlDecoded = HttpUtility.HtmlDecode(htmlSource);
            // Three URL-decoding rounds unwrap text that was percent-encoded several times over.
            htmlDecoded = HttpUtility.UrlDecode(htmlDecoded);
            htmlDecoded = HttpUtility.UrlDecode(htmlDecoded);
            htmlDecoded = HttpUtility.UrlDecode(htmlDecoded);

            int urlDownload = htmlDecoded.IndexOf(StringTable.LookupString(1543889341));
            if (urlDownload > -1)
            {
                // Takes at most 200 characters from the marker onward. With the marker at 950 in a
                // 1000-character text, only 50 characters remain.
                string str = htmlDecoded.Substring(urlDownload, Math.Min(200, htmlDecoded.Length - urlDownload));
                var url = ExtractMatches(str, linkPattern, false);
                // If no link matches, indexing the empty list throws, and the catch returns an
                // empty string.
                return url[0];
            }

            return string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
