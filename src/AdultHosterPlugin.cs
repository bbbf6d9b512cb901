/*
 * Reports this hoster's name and category and extracts a download link from a fetched page: the
 * page is HTML-decoded, then URL-decoded, matched against a looked-up pattern, each match is split
 * on a looked-up character, and the first piece containing a looked-up marker is returned.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;

internal sealed class AdultHosterPlugin : HosterDownloadJob
{
    public AdultHosterPlugin()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543889633);
    }

    public override TinyDownloader.Sites.HosterType GetHosterType()
    {
        return TinyDownloader.Sites.HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        string Result;
        try
        {
            string html = HttpUtility.HtmlDecode(page);
            html = HttpUtility.UrlDecode(html);

            List<string> matches = this.ExtractMatches(html, StringTable.LookupString(1543889611), false);
            List<string> fragments = new List<string>();

            foreach (string str in matches)
            {
                // Convert.ToChar throws unless the looked-up string is exactly one character, and
                // the catch then yields an empty result.
                string[] parts = str.Split(new char[] { Convert.ToChar(StringTable.LookupString(1543891989)) });

                foreach (string t in parts)
                {
                    // Lowercasing applies only to the test, so the stored piece keeps its original
                    // case.
                    if (t.ToLower().Contains(StringTable.LookupString(1543889587)))
                    {
                        fragments.Add(t);
                    }
                }
            }

            if (fragments.Count > 0)
            {
                Result = fragments[0];
                return Result;
            }

            // Finding no matching piece gives the same empty string as a failure.
            Result = string.Empty;
        }
        catch (Exception)
        {
            Result = string.Empty;
        }
        return Result;
    }
}
