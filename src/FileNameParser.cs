using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

/// <summary>
/// Finds the titles of a page, from which a download takes its file name.
/// </summary>
internal static class FileNameParser
{
    /// <summary>
    /// The text of each title element, entities decoded. A page without one gives a single empty
    /// title, so the list is never empty.
    /// </summary>
    public static List<string> Parse(string page)
    {
        List<string> titles = new List<string>();
        foreach (Match match in Regex.Matches(page, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            titles.Add(HttpUtility.HtmlDecode(match.Groups[1].Value).Trim());
        }
        if (titles.Count == 0)
        {
            titles.Add(string.Empty);
        }
        return titles;
    }
}
