using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;

internal sealed class AdultHosterPlugin : HosterDownloadJob
{
    // Methods
    public AdultHosterPlugin()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetHostName()
    {
        return StringTable.LookupString(1543889633);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override TinyDownloader.Sites.HosterType GetHosterType()
    {
        return TinyDownloader.Sites.HosterType.Adult;
    }

    public override string ParseDownloadUrl(string @as)
    {
        string Result;
        try
        {
            // HTML entities are decoded before URL escapes, so an entity that expands to a percent
            // sequence is also unescaped; swapping the two calls changes which text reaches the
            // matcher.
            string HTML = HttpUtility.HtmlDecode(@as);
            HTML = HttpUtility.UrlDecode(HTML);

            List<string> aSource = this.ExtractMatches(HTML, StringTable.LookupString(1543889611), false);
            List<string> L3 = new List<string>();

            foreach (string str in aSource)
            {
                // Each match is split on a single separator character; the looked-up string must
                // be non-empty or Convert.ToChar throws, which the catch turns into an empty
                // result.
                string[] tmp = str.Split(new char[] { Convert.ToChar(StringTable.LookupString(1543891989)) });

                foreach (string t in tmp)
                {
                    // The comparison lowercases only the fragment, so the marker must already be
                    // lowercase to match.
                    if (t.ToLower().Contains(StringTable.LookupString(1543889587)))
                    {
                        L3.Add(t);
                    }
                }
            }

            // Only the first matching fragment is returned, in match order; no matches gives an
            // empty string, as does any exception.
            if (L3.Count > 0)
            {
                Result = L3[0];
                return Result;
            }

            Result = string.Empty;
        }
        catch (Exception)
        {
            Result = string.Empty;
        }
        return Result;
    }
}
