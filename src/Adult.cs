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
        foreach (string element in elements)
        {
            string decoded = HttpUtility.UrlDecode(element);
            string trimmed = decoded.Replace(StringTable.LookupString(1543889853), string.Empty);
            string item = trimmed.Replace(StringTable.LookupString(1543889845), StringTable.LookupString(1543889853));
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
        try
        {
            string decoded = HttpUtility.HtmlDecode(page);
            decoded = HttpUtility.UrlDecode(decoded);
            List<string> elements = ExtractMatches(decoded, StringTable.LookupString(1543889070), false);
            string link = elements[0].Split('\'')[0];
            // The extracted text is decoded again in reverse order: URL first, then HTML.
            return HttpUtility.HtmlDecode(HttpUtility.UrlDecode(link));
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
        string result;
        try
        {
            string decoded = HttpUtility.HtmlDecode(page);
            // Only HTML decoding is applied before matching. Each match is URL-decoded afterwards.
            List<string> elements = ExtractMatches(decoded, StringTable.LookupString(1543889005), false);
            List<string> list = new List<string>();
            foreach (string element in elements)
            {
                list.Add(HttpUtility.UrlDecode(element));
            }
            if (list.Count > 0)
            {
                result = list[0];
            }
            else
            {
                result = string.Empty;
            }
        }
        catch (Exception)
        {
            result = string.Empty;
        }
        return result;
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
        try
        {
            string decoded = HttpUtility.HtmlDecode(page);
            decoded = HttpUtility.UrlDecode(decoded);
            List<string> elements = ExtractMatches(decoded, StringTable.LookupString(1543888907), false);
            // The match is cut at the first '>', and that part fills the format's placeholder.
            string id = elements[0].Split('>')[0];
            page = FetchPage(string.Format(StringTable.LookupString(1543890929), id));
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
        try
        {
            string decoded = HttpUtility.HtmlDecode(page);
            string first = this.ExtractMatches(decoded, StringTable.LookupString(1543890801), false)[0].Replace(StringTable.LookupString(1543890790), string.Empty).Replace(StringTable.LookupString(1543890777), string.Empty).Replace(StringTable.LookupString(1543890769), string.Empty);
            string second = this.ExtractMatches(decoded, StringTable.LookupString(1543890761), false)[0].Replace(StringTable.LookupString(1543890745), String.Empty)
                .Replace(StringTable.LookupString(1543890777), String.Empty)
                .Replace(StringTable.LookupString(1543890769), String.Empty);
            string address = String.Format(StringTable.LookupString(1543890735), first.Trim(), second.Trim());
            // Fetch returns headers at [0] and body at [1] only for a non-binary response. A
            // missing body makes list[1] throw, and the catch returns an empty string.
            List<string> list = Fetch(address);
            page = list[1];
            page = HttpUtility.HtmlDecode(page);
            page = HttpUtility.UrlDecode(page);
            // Convert.ToChar needs a one-character string. Anything else throws and ends in an
            // empty result.
            string head = page.Split(Convert.ToChar(StringTable.LookupString(1543890659)))[0].Replace(StringTable.LookupString(1543890651), StringTable.LookupString(1543885243));
            string link = head.Split(Convert.ToChar(StringTable.LookupString(1543880932)))[1].Replace(StringTable.LookupString(1543880932), string.Empty);
            link = HttpUtility.HtmlDecode(link);
            link = HttpUtility.UrlDecode(link);
            link = link.Replace(StringTable.LookupString(1543889853), string.Empty);
            return link;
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
            // This is process-wide and raises the limit for every host to 2000 connections.
            ServicePointManager.DefaultConnectionLimit = 2000;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (CookieValues.Count > 0)
            {
                request.Headers.Add(HttpRequestHeader.Cookie, BuildCookieHeader());
            }
            // 100000 ms = 100 seconds, for both the connect/response wait and each stream read.
            request.ReadWriteTimeout = 100000;
            request.Timeout = 100000;
            request.AllowAutoRedirect = true;
            request.MaximumAutomaticRedirections = 10;
            request.Method = StringTable.LookupString(1543892398);
            request.Proxy = null;
            request.Accept = StringTable.LookupString(1543890625);
            request.UserAgent = StringTable.LookupString(1543890523);
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            string headers = string.Empty;
            // GetResponse throws a WebException for error statuses, which leaves the list empty.
            if (((response.StatusCode == HttpStatusCode.OK) | (response.StatusCode == HttpStatusCode.Found)) | (response.StatusCode == HttpStatusCode.PartialContent))
            {
                // The joined header text is used only for the marker test below. The list stores
                // Headers.ToString() instead.
                for (int i = 0; i < response.Headers.Count; i++)
                {
                    headers = headers + StringTable.LookupString(1543885243) + string.Format(StringTable.LookupString(1543890460), response.Headers.Keys[i], response.Headers.Get(i));
                }
                list.Add(response.Headers.ToString());
                bool isBinary = response.ContentType.Contains(StringTable.LookupString(1543890444))
                    | response.ContentType.Contains(StringTable.LookupString(1543890431))
                    | response.ContentType.Contains(StringTable.LookupString(1543890412))
                    | response.ContentType.Contains(StringTable.LookupString(1543890401));
                if (!isBinary && !headers.ToLower().Contains(StringTable.LookupString(1543890390)))
                {
                    string body = string.Empty;
                    List<string> collection = new List<string>();
                    Stream responseStream = response.GetResponseStream();
                    // GetEncoding throws on an unknown name, and the outer catch then returns the
                    // headers only.
                    Encoding encoding = Encoding.GetEncoding(StringTable.LookupString(1543890374));
                    StreamReader reader = new StreamReader(responseStream, encoding);
                    char[] buffer = new char[257];
                    // The loop reads at most 256 characters at a time until the stream reports 0.
                    for (int count = reader.Read(buffer, 0, 256); count > 0; count = reader.Read(buffer, 0, 256))
                    {
                        collection.Add(new string(buffer, 0, count));
                    }
                    foreach (string chunk in collection)
                    {
                        body = body + chunk;
                    }
                    list.Add(body);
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
        string header = string.Empty;
        string separator = string.Empty;
        foreach (string name in CookieValues.Keys)
        {
            header = string.Concat(header, separator, name, StringTable.LookupString(1543890777), CookieValues[name]);
            // The separator is set after the first pair, so it appears only between pairs. With
            // two entries the result is name1, "=" text, value1, separator, name2, "=" text,
            // value2, in dictionary key order.
            separator = StringTable.LookupString(1543890362);
        }
        return header;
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
        string decoded = HttpUtility.HtmlDecode(page);
        List<string> elements = ExtractMatches(decoded, StringTable.LookupString(1543890334), false);
        List<string> seconds = ExtractMatches(decoded, StringTable.LookupString(1543890314), false);
        // The third pattern runs on the first match of the second pattern, not on the page.
        List<string> thirds = ExtractMatches(seconds[0], StringTable.LookupString(1543890296), false);
        elements[0] = elements[0].Replace(StringTable.LookupString(1543890236), StringTable.LookupString(1543889307));
        seconds[0] = seconds[0].Replace(StringTable.LookupString(1543890227), string.Empty);
        List<string> list = new List<string>();
        // The list always holds exactly one entry, so that entry is returned whichever branch
        // runs.
        list.Add(thirds[0] + StringTable.LookupString(1543890215) + elements[0]);
        if (list.Count > 0)
        {
            foreach (string link in list)
            {
                if (link.Contains(StringTable.LookupString(1543892114)))
                {
                    return link;
                }
                if (link.Contains(StringTable.LookupString(1543892100)))
                {
                    return link;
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
        try
        {
            // There is no retry limit. The wait continues every 5 seconds for as long as the fetch
            // returns that exact value.
            while (true)
            {
                if (FetchPage(page) != StringTable.LookupString(1543890180))
                {
                    break;
                }
                Thread.Sleep(5000);
            }
            // The second URL is rebuilt from the input URL, not from the fetched body. The first
            // fetch only decides whether to wait.
            string[] segments = page.Replace(StringTable.LookupString(1543883498), string.Empty).Split(Convert.ToChar(StringTable.LookupString(1543890215)));
            string address = StringTable.LookupString(1543890159);
            foreach (string segment in segments)
            {
                // Segments whose trimmed text equals the looked-up value are dropped. Each kept
                // segment is appended after the separator.
                if (!(segment.Trim() == StringTable.LookupString(1543882023)))
                {
                    address = address + StringTable.LookupString(1543890215) + segment;
                }
            }
            string body = FetchPage(address);
            body = HttpUtility.HtmlDecode(body);
            body = HttpUtility.UrlDecode(body);
            body = HttpUtility.HtmlDecode(body);
            body = HttpUtility.UrlDecode(body);
            List<string> matches = ExtractMatches(body, StringTable.LookupString(1543890140), false);
            List<string> links = new List<string>();
            foreach (string match in matches)
            {
                // The per-match try skips a malformed match without losing the others.
                try
                {
                    string[] parts = match.Replace(StringTable.LookupString(1543889587), StringTable.LookupString(1543885243)).Split(Convert.ToChar(StringTable.LookupString(1543885243)));
                    // If the character is absent, LastIndexOf gives -1 and Substring throws, so
                    // that match is skipped.
                    int end = parts[1].LastIndexOf(Convert.ToChar(StringTable.LookupString(1543889822)));
                    links.Add(StringTable.LookupString(1543889587) + parts[1].Substring(0, end));
                }
                catch (Exception)
                { }
            }
            if (links.Count > 0)
            {
                foreach (string link in links)
                {
                    if (link.Contains(StringTable.LookupString(1543892114)))
                    {
                        return link;
                    }
                    if (link.Contains(StringTable.LookupString(1543892100)))
                    {
                        return link;
                    }
                }
                return links[0];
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
            string decoded = HttpUtility.HtmlDecode(page);
            List<string> elements = ExtractMatches(decoded, StringTable.LookupString(1543890096), false);
            List<string> list = new List<string>();
            foreach (string element in elements)
            {
                string link = HttpUtility.UrlDecode(element).Replace(StringTable.LookupString(1543890082), string.Empty).Replace(StringTable.LookupString(1543890065), StringTable.LookupString(1543889853));
                // Only the text before the first backslash is kept.
                list.Add(link.Split('\\')[0]);
            }
            if (list.Count > 0)
            {
                foreach (string link in list)
                {
                    if (link.Contains(StringTable.LookupString(1543892478)) || link.Contains(StringTable.LookupString(1543889646)))
                    {
                        return link;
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
        try
        {
            List<string> links = new List<string>();
            string decoded = HttpUtility.HtmlDecode(page);
            string address = string.Empty;
            foreach (string element in ExtractMatches(decoded, StringTable.LookupString(1543889928), false))
            {
                // Only the first match is used, because of the break below.
                address = StringTable.LookupString(1543896034) + element.Replace(StringTable.LookupString(1543896058), string.Empty).Replace(StringTable.LookupString(1543896046), string.Empty);
                break;
            }
            string fetched = HttpUtility.HtmlDecode(FetchPage(address));
            List<string> list = ExtractMatches(fetched, StringTable.LookupString(1543896006), false);
            // If the fetched page has no matches, the original page is searched instead.
            if (list.Count == 0)
            {
                list = ExtractMatches(decoded, StringTable.LookupString(1543896006), false);
            }
            foreach (string match in list)
            {
                links.Add(HttpUtility.UrlDecode(HttpUtility.HtmlDecode(match)));
            }
            if (links.Count > 0)
            {
                foreach (string link in links)
                {
                    // The candidate is lower-cased, so the test is case-insensitive only when the
                    // looked-up marker is lower-case.
                    if (link.ToLower().Contains(StringTable.LookupString(1543895983)))
                    {
                        return link;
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
