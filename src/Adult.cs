using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using TinyDownloader.Sites;

internal sealed class PreferredLinkResolver : HosterDownloadJob
{
    private string linkPattern = StringTable.LookupString(1543889259);

    public PreferredLinkResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543889199);
    }

    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        string text = HttpUtility.HtmlDecode(page);
        List<string> elements = ExtractMatches(text, this.linkPattern, true);
        List<string> list = new List<string>();
        foreach (string str in elements)
        {
            string str2 = HttpUtility.UrlDecode(str);
            string str3 = str2.Replace(StringTable.LookupString(1543889853), string.Empty);
            string item = str3.Replace(StringTable.LookupString(1543889845), StringTable.LookupString(1543889853));
            item = item.Replace(StringTable.LookupString(1543889834), StringTable.LookupString(1543889822));
            // Duplicates are removed after the rewrites, so variants that rewrite to the same text
            // collapse into one entry.
            if (!(list.Contains(item)))
            {
                list.Add(item);
            }
        }
        if (list.Count > 0)
        {
            // Entries are tested in list order, and each entry is checked for both markers before
            // moving on. An earlier entry with the second marker beats a later one with the first.
            foreach (string str in list)
            {
                if (str.Contains(StringTable.LookupString(1543892114)))
                {
                    return str;
                }
                if (str.Contains(StringTable.LookupString(1543892100)))
                {
                    return str;
                }
            }
            return list[0];
        }
        return string.Empty;
    }
}



internal sealed class HashSplitResolver : HosterDownloadJob
{
    public HashSplitResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543889173);
    }

    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        string str;
        List<string> elements;
        List<string> list;
        string[] strArray;
        try
        {
            str = HttpUtility.HtmlDecode(page);
            str = HttpUtility.UrlDecode(str);
            elements = ExtractMatches(str, StringTable.LookupString(1543889155), false);
            list = new List<string>();
            foreach (string element in elements)
            {
                list.Add(element.Replace(StringTable.LookupString(1543891989), string.Empty).Trim());
            }
            if (list.Count > 0)
            {
                // Only the first match is fetched.
                page = FetchPage(list[0]);
                page = page.Replace(StringTable.LookupString(1543889116), StringTable.LookupString(1543885243));
                page = page.Replace(StringTable.LookupString(1543889105), StringTable.LookupString(1543885243));
                // The result is the text between the first and second '#'. A page with no '#'
                // makes index 1 throw, and the catch returns an empty string.
                strArray = page.Split('#');
                return strArray[1];
            }
            // This is reached only with no matches, where list[0] throws and the catch returns an
            // empty string.
            return list[0];
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}

internal sealed class QuoteSplitResolver : HosterDownloadJob
{
    public QuoteSplitResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543889095);
    }


    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        string str2;
        List<string> elements;
        string[] strArray;
        try
        {
            str2 = HttpUtility.HtmlDecode(page);
            str2 = HttpUtility.UrlDecode(str2);
            elements = ExtractMatches(str2, StringTable.LookupString(1543889070), false);
            strArray = elements[0].Split('\'');
            string str3 = strArray[0];
            // The extracted text is decoded again in reverse order: URL first, then HTML.
            string str4 = HttpUtility.UrlDecode(str3);
            string str5 = HttpUtility.HtmlDecode(str4);
            return str5;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}

internal sealed class FirstMatchResolver : HosterDownloadJob
{
    public FirstMatchResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543888979);
    }



    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        try
        {
            string str = HttpUtility.HtmlDecode(page);
            str = HttpUtility.UrlDecode(str);
            List<string> elements = ExtractMatches(str, StringTable.LookupString(1543888957), false);
            // No match makes elements[0] throw, giving an empty string.
            return elements[0];
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}

internal sealed class UrlDecodedFirstResolver : HosterDownloadJob
{
    public UrlDecodedFirstResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543889029);
    }


    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        string str2;
        List<string> elements;
        string str3;
        try
        {
            str2 = HttpUtility.HtmlDecode(page);
            // Only HTML decoding is applied before matching. Each match is URL-decoded afterwards.
            elements = ExtractMatches(str2, StringTable.LookupString(1543889005), false);
            List<string> list = new List<string>();
            foreach (string str4 in elements)
            {
                string str5 = HttpUtility.UrlDecode(str4);
                list.Add(str5);
            }
            if (list.Count > 0)
            {
                str3 = list[0];
            }
            else
            {
                str3 = string.Empty;
            }
        }
        catch (Exception)
        {
            str3 = string.Empty;
        }
        return str3;
    }

}

internal sealed class GreaterThanSplitResolver : HosterDownloadJob
{
    public GreaterThanSplitResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543888925);
    }

    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        string str2;
        List<string> elements;
        string str3;
        string str4;
        string[] strArray;
        try
        {
            str2 = HttpUtility.HtmlDecode(page);
            str2 = HttpUtility.UrlDecode(str2);
            elements = ExtractMatches(str2, StringTable.LookupString(1543888907), false);
            // The match is cut at the first '>', and that part fills the format's placeholder.
            strArray = elements[0].Split('>');
            str3 = strArray[0];
            str4 = string.Format(StringTable.LookupString(1543890929), str3);
            page = FetchPage(str4);
            // The second page is matched without any decoding.
            elements = ExtractMatches(page, StringTable.LookupString(1543890854), false);
            return elements[0];
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}


internal sealed class CookieFollowingResolver : HosterDownloadJob
{
    public CookieCollection Cookies = new CookieCollection();
    protected Dictionary<string, string> CookieValues = new Dictionary<string, string>();

    public CookieFollowingResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543890821);
    }

    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        string str3;
        string str4;
        string str5;
        List<string> list;
        string[] strArray;
        string[] strArray2;
        string str6;
        string str7;
        string str11;
        try
        {
            str3 = HttpUtility.HtmlDecode(page);
            str4 = this.ExtractMatches(str3, StringTable.LookupString(1543890801), false)[0].Replace(StringTable.LookupString(1543890790), string.Empty).Replace(StringTable.LookupString(1543890777), string.Empty).Replace(StringTable.LookupString(1543890769), string.Empty);
            str5 = this.ExtractMatches(str3, StringTable.LookupString(1543890761), false)[0].Replace(StringTable.LookupString(1543890745), String.Empty)
                .Replace(StringTable.LookupString(1543890777), String.Empty)
                .Replace(StringTable.LookupString(1543890769), String.Empty);
            str11 = String.Format(StringTable.LookupString(1543890735), str4.Trim(), str5.Trim());
            // Fetch returns headers at [0] and body at [1] only for a non-binary response. A
            // missing body makes list[1] throw, and the catch returns an empty string.
            list = Fetch(str11);
            page = list[1];
            page = HttpUtility.HtmlDecode(page);
            page = HttpUtility.UrlDecode(page);
            char[] chArray = new char[1];
            // Convert.ToChar needs a one-character string. Anything else throws and ends in an
            // empty result.
            chArray[0] = Convert.ToChar(StringTable.LookupString(1543890659));
            strArray = page.Split(chArray);
            str6 = strArray[0].Replace(StringTable.LookupString(1543890651), StringTable.LookupString(1543885243));
            char[] chArray2 = new char[1];
            chArray2[0] = Convert.ToChar(StringTable.LookupString(1543880932));
            strArray2 = str6.Split(chArray2);
            str7 = strArray2[1].Replace(StringTable.LookupString(1543880932), string.Empty);
            str7 = HttpUtility.HtmlDecode(str7);
            str7 = HttpUtility.UrlDecode(str7);
            str7 = str7.Replace(StringTable.LookupString(1543889853), string.Empty);
            return str7;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public List<string> Fetch(string url)
    {
        // The catches below return whatever the list holds so far, so callers may receive 0, 1 or
        // 2 entries.
        List<string> list = new List<string>();
        try
        {
            int num;
            // This is process-wide and raises the limit for every host to 2000 connections.
            ServicePointManager.DefaultConnectionLimit = 0x7d0;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (CookieValues.Count > 0)
            {
                request.Headers.Add(HttpRequestHeader.Cookie, BuildCookieHeader());
            }
            // 0x186a0 ms = 100 seconds, for both the connect/response wait and each stream read.
            request.ReadWriteTimeout = 0x186a0;
            request.Timeout = 0x186a0;
            request.AllowAutoRedirect = true;
            request.MaximumAutomaticRedirections = 10;
            request.Method = StringTable.LookupString(1543892398);
            request.Proxy = null;
            request.Accept = StringTable.LookupString(1543890625);
            request.UserAgent = StringTable.LookupString(1543890523);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            string str = string.Empty;
            // GetResponse throws a WebException for error statuses, which leaves the list empty.
            if (((response.StatusCode == HttpStatusCode.OK) | (response.StatusCode == HttpStatusCode.Found)) | (response.StatusCode == HttpStatusCode.PartialContent))
            {
                // The joined header text is used only for the marker test below. The list stores
                // Headers.ToString() instead.
                for (num = 0; num < response.Headers.Count; num++)
                {
                    str = str + StringTable.LookupString(1543885243) + string.Format(StringTable.LookupString(1543890460), response.Headers.Keys[num], response.Headers.Get(num));
                }
                list.Add(response.Headers.ToString());
                bool isBinary = response.ContentType.Contains(StringTable.LookupString(1543890444))
                    | response.ContentType.ToString().Contains(StringTable.LookupString(1543890431))
                    | response.ContentType.Contains(StringTable.LookupString(1543890412))
                    | response.ContentType.Contains(StringTable.LookupString(1543890401));
                if (!isBinary && !str.ToString().ToLower().Contains(StringTable.LookupString(1543890390)))
                {
                    string item = string.Empty;
                    List<string> collection = new List<string>();
                    Stream responseStream = response.GetResponseStream();
                    // GetEncoding throws on an unknown name, and the outer catch then returns the
                    // headers only.
                    Encoding encoding = Encoding.GetEncoding(StringTable.LookupString(1543890374));
                    StreamReader reader = new StreamReader(responseStream, encoding);
                    char[] buffer = new char[0x101];
                    // The loop reads at most 256 characters at a time until the stream reports 0.
                    for (int count = reader.Read(buffer, 0, 0x100); count > 0; count = reader.Read(buffer, 0, 0x100))
                    {
                        string str3 = new string(buffer, 0, count);
                        collection.Add(str3);
                    }
                    foreach (string str4 in collection)
                    {
                        item = item + str4;
                    }
                    list.Add(item);
                    try
                    {
                        responseStream.Close();
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        responseStream.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            try
            {
                response.Close();
            }
            catch (Exception)
            {
            }
        }
        catch (WebException)
        {
        }
        catch (Exception)
        { }
        return list;
    }

    private string BuildCookieHeader()
    {
        string str = string.Empty;
        string str2 = string.Empty;
        foreach (string str3 in CookieValues.Keys)
        {
            string str4 = str;
            string[] textArray1 = new string[]
            {
                str4,
                str2,
                str3,
                StringTable.LookupString(1543890777),
                CookieValues[str3]
            };
            str = string.Concat(textArray1);
            // The separator is set after the first pair, so it appears only between pairs. With
            // two entries the result is name1, "=" text, value1, separator, name2, "=" text,
            // value2, in dictionary key order.
            str2 = StringTable.LookupString(1543890362);
        }
        return str;
    }
}



internal sealed class ConcatenatedLinkResolver : HosterDownloadJob
{
    public ConcatenatedLinkResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543890355);
    }

    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    /// <summary>
    /// There is no catch here, so a missing match throws out of ParseDownloadUrl.
    /// </summary>
    public override string ParseDownloadUrl(string page)
    {
        string str2 = HttpUtility.HtmlDecode(page);
        List<string> elements = ExtractMatches(str2, StringTable.LookupString(1543890334), false);
        List<string> list2 = ExtractMatches(str2, StringTable.LookupString(1543890314), false);
        // The third pattern runs on the first match of the second pattern, not on the page.
        List<string> list3 = ExtractMatches(list2[0], StringTable.LookupString(1543890296), false);
        elements[0] = elements[0].Replace(StringTable.LookupString(1543890236), StringTable.LookupString(1543889307));
        list2[0] = list2[0].Replace(StringTable.LookupString(1543890227), string.Empty);
        List<string> list = new List<string>();
        // The list always holds exactly one entry, so that entry is returned whichever branch
        // runs.
        list.Add(list3[0] + StringTable.LookupString(1543890215) + elements[0]);
        if (list.Count > 0)
        {
            foreach (string str4 in list)
            {
                if (str4.Contains(StringTable.LookupString(1543892114)))
                {
                    return str4;
                }
                if (str4.Contains(StringTable.LookupString(1543892100)))
                {
                    return str4;
                }
            }
            return list[0];
        }
        return string.Empty;
    }
}



internal sealed class RetryingLinkResolver : HosterDownloadJob
{
    public RetryingLinkResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543890207);
    }

    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        string str2;
        string[] elements;
        string str9;
        List<string> source;
        List<string> list3;
        string str13;
        string[] strArray;
        try
        {
            str2 = null;
            // There is no retry limit. The wait continues every 5 seconds for as long as the fetch
            // returns that exact value.
            while (true)
            {
                str2 = FetchPage(page);
                if (str2 != StringTable.LookupString(1543890180))
                {
                    break;
                }
                Thread.Sleep(5000);
            }
            // The second URL is rebuilt from the input URL, not from the fetched body. The first
            // fetch only decides whether to wait.
            string str3 = page;
            str3 = str3.Replace(StringTable.LookupString(1543883498), string.Empty);
            char[] separator = new char[1];
            separator[0] = Convert.ToChar(StringTable.LookupString(1543890215));
            elements = str3.Split(separator);
            str9 = StringTable.LookupString(1543890159);
            foreach (string str10 in elements)
            {
                // Segments whose trimmed text equals the looked-up value are dropped. Each kept
                // segment is appended after the separator.
                if (!(str10.Trim() == StringTable.LookupString(1543882023)))
                {
                    str9 = str9 + StringTable.LookupString(1543890215) + str10;
                }
            }
            str2 = FetchPage(str9);
            str2 = HttpUtility.HtmlDecode(str2);
            str2 = HttpUtility.UrlDecode(str2);
            string str11 = HttpUtility.HtmlDecode(str2);
            str11 = HttpUtility.UrlDecode(str11);
            source = ExtractMatches(str11, StringTable.LookupString(1543890140), false);
            list3 = new List<string>();
            foreach (string str12 in source)
            {
                // The per-match try skips a malformed match without losing the others.
                try
                {
                    str13 = str12.Replace(StringTable.LookupString(1543889587), StringTable.LookupString(1543885243));
                    strArray = str13.Split(Convert.ToChar(StringTable.LookupString(1543885243)));
                    // If the character is absent, LastIndexOf gives -1 and Substring throws, so
                    // that match is skipped.
                    int num = strArray[1].LastIndexOf(Convert.ToChar(StringTable.LookupString(1543889822)));
                    string str14 = strArray[1].Substring(0, num);
                    list3.Add(StringTable.LookupString(1543889587) + str14);
                }
                catch (Exception)
                { }
            }
            if (list3.Count > 0)
            {
                foreach (string str15 in list3)
                {
                    if (str15.Contains(StringTable.LookupString(1543892114)))
                    {
                        return str15;
                    }
                    if (str15.Contains(StringTable.LookupString(1543892100)))
                    {
                        return str15;
                    }
                }
                return list3[0];
            }
            return string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}


internal sealed class BackslashSplitResolver : HosterDownloadJob
{
    public BackslashSplitResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543890122);
    }

    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        try
        {
            string str2 = HttpUtility.HtmlDecode(page);
            List<string> elements = ExtractMatches(str2, StringTable.LookupString(1543890096), false);
            List<string> list = new List<string>();
            foreach (string str3 in elements)
            {
                string str4 = HttpUtility.UrlDecode(str3);
                string str5 = str4.Replace(StringTable.LookupString(1543890082), string.Empty);
                string str6 = str5.Replace(StringTable.LookupString(1543890065), StringTable.LookupString(1543889853));
                // Only the text before the first backslash is kept.
                str5 = str6.Split('\\')[0];
                list.Add(str5);
            }
            if (list.Count > 0)
            {
                foreach (string str7 in list)
                {
                    if (str7.Contains(StringTable.LookupString(1543892478)) || str7.Contains(StringTable.LookupString(1543889646)))
                    {
                        return str7;
                    }
                }
                return list[0];
            }
            return string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}


internal sealed class LowerCaseMatchResolver : HosterDownloadJob
{
    public LowerCaseMatchResolver()
    {
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543889955);
    }

    public override HosterType GetHosterType()
    {
        return HosterType.Adult;
    }

    public override string ParseDownloadUrl(string page)
    {
        List<string> list2;
        string str3;
        List<string> list3;
        List<string> list;
        string str4;
        string str6;
        string str7;
        string str8;
        try
        {
            list2 = new List<string>();
            str3 = HttpUtility.HtmlDecode(page);
            list3 = new List<string>();
            list3 = ExtractMatches(str3, StringTable.LookupString(1543889928), false);
            str4 = string.Empty;
            foreach (string str5 in list3)
            {
                str6 = str5.Replace(StringTable.LookupString(1543896058), string.Empty);
                str7 = str6.Replace(StringTable.LookupString(1543896046), string.Empty);
                // Only the first match is used, because of the break below.
                str4 = StringTable.LookupString(1543896034) + str7;
                break;
            }
            str8 = FetchPage(str4);
            str8 = HttpUtility.HtmlDecode(str8);
            list = new List<string>();
            list = ExtractMatches(str8, StringTable.LookupString(1543896006), false);
            // If the fetched page has no matches, the original page is searched instead.
            if (list.Count == 0x0)
            {
                list = ExtractMatches(str3, StringTable.LookupString(1543896006), false);
            }
            foreach (string str9 in list)
            {
                string str10 = HttpUtility.HtmlDecode(str9);
                str10 = HttpUtility.UrlDecode(str10);
                list2.Add(str10);
            }
            if (list2.Count > 0)
            {
                foreach (string str11 in list2)
                {
                    // The candidate is lower-cased, so the test is case-insensitive only when the
                    // looked-up marker is lower-case.
                    if (str11.ToLower().Contains(StringTable.LookupString(1543895983)))
                    {
                        return str11;
                    }
                }
            }
            // Unlike the other resolvers, there is no fallback to the first entry when no entry
            // contains the marker.
            return string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
