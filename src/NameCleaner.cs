using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Makes text safe to use as a file name.
/// </summary>
internal static class NameCleaner
{
    /// <summary>
    /// Runs of white space become one space, then the characters a file name cannot hold go.
    /// </summary>
    public static string Clean(string text)
    {
        return RemoveIllegalCharsFromFileName(Regex.Replace(text, @"\s+", " "));
    }

    /// <summary>
    /// Drops control characters and the characters Windows refuses in a file name.
    /// </summary>
    public static string RemoveIllegalCharsFromFileName(string name)
    {
        StringBuilder result = new StringBuilder(name.Length);
        foreach (char c in name)
        {
            if (c >= ' ' && "<>:\"/\\|?*".IndexOf(c) < 0)
            {
                result.Append(c);
            }
        }
        return result.ToString();
    }
}
