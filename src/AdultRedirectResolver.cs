using System;
using System.Collections.Generic;
using System.Web;
using TinyDownloader.Sites;

internal sealed class AdultRedirectResolver : HosterDownloadJob
{
    public override string GetHostName() { return "privacyyv.com"; }

    public override HosterType GetHosterType() { return HosterType.Adult; }

    public override string ParseDownloadUrl(string na)
    {
        string name;
        List<string> seq;
        string str;
        string[] strArray;
        string str2;
        string str3;
        string[] strArray2;
        string str5, str6;
        try
        {
            name = HttpUtility.HtmlDecode(na);
            seq = ExtractMatches(name, "</script>", false);
            str = HttpUtility.UrlDecode(seq[0].Replace("$.post('/pl0y3r/siplay.php','", string.Empty));
            char[] separator = new char[] { Convert.ToChar(StringTable.LookupString(1543891989)) };
            strArray = str.Split(separator);
            str2 = strArray[2];
            str2 = str2.Replace("'", "|");
            string[] strArray3 = str2.Split(new char[] { '|' });
            str2 = strArray3[1];
            str3 = string.Format("http://privacyyv.com/pl0y3r/siplay.php?id={0}&st={0}&title={0}&doc=17&f=10", str2);
            na = FetchPage(str3);
            na = na.Replace("/ss2.js).replace(/\"", "|");
            na = na.Replace(@"\", "|");
            seq = ExtractMatches(na, "<div class=\"widget widget_tag_thin\"", false);
            str2 = string.Empty;
            foreach (string key in seq)
            {
                if (key.Contains("1080p"))
                {
                    str2 = key.Replace(StringTable.LookupString(1543895819), string.Empty);
                }
            }
            str2 = str2.Replace(StringTable.LookupString(1543895807), "|");
            str2 = str2.Replace(' ', '#');
            char[] chArray2 = new char[1] { '#' };
            strArray2 = str2.Split(chArray2);
            str5 = HttpUtility.UrlDecode(strArray2[0]);
            str6 = HttpUtility.HtmlDecode(str5);
            return str6;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
