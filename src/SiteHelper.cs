/*
 * Discovers the download engines by reflection and matches URLs to them by host name. Every
 * non-abstract type in the calling assembly that implements IDownloadEngine is created through its
 * parameterless constructor. Only engines whose SupportsResume returns true take part.
 * SupportedHosts and GetSiteInfos build their lists on the first call and return the cached list
 * afterwards, while FindHoster scans and creates instances afresh on each call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TinyDownloader.Sites;

/// <summary>
/// Name and hoster type of one engine, as recorded by GetSiteInfos.
/// </summary>
internal struct SiteInfo
{
    private string _name;
    private HosterType _hosterType;

    public string GetName()
    {
        return _name;
    }

    public void SetName(string name)
    {
        _name = name;
    }

    public HosterType GetHosterType()
    {
        return _hosterType;
    }

    public void SetHosterType(HosterType hosterType)
    {
        _hosterType = hosterType;
    }
}


internal static class SiteRegistry
{
    private static List<string> _supportedHosts;
    private static List<SiteInfo> _siteInfos;

    /// <summary>
    /// Returns false rather than throwing for a malformed URL, because the Uri constructor's
    /// exception is caught. Otherwise it returns true when any cached host name matches.
    /// </summary>
    public static bool IsSupportedUrl(string url)
    {
        try
        {
            Uri uri = new Uri(url);

            List<string> li = SupportedHosts();
            foreach (string host in li)
            {
                if (CheckHost(host, url))
                {
                    return true;
                }
            }

            return false;
        }
        catch
        {
        }

        return false;
    }

    /// <summary>
    /// Returns a new instance of the first qualifying engine whose host matches, in the order
    /// GetTypes yields the types, or null when none matches. A malformed URL throws from the Uri
    /// constructor here.
    /// </summary>
    public static IDownloadEngine FindHoster(string url)
    {
        Uri uri = new Uri(url);
        Assembly assembly = Assembly.GetCallingAssembly();

        foreach (Type t in assembly.GetTypes())
        {
            if (typeof(IDownloadEngine).IsAssignableFrom(t) && !t.IsAbstract)
            {
                IDownloadEngine host = (IDownloadEngine)Activator.CreateInstance(t);
                if (host.SupportsResume() && CheckHost(host.GetHostName(), url))
                {
                    return host;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Matches in both directions at a dot: "dl.example.com" matches "example.com", and the
    /// reverse also holds, but "notexample.com" does not. Both names are compared lower-cased.
    /// </summary>
    private static bool CheckHost(string hostName, string url)
    {
        try
        {
            Uri uri = new Uri(url);
            if (("." + uri.Host.ToLower()).EndsWith("." + hostName.ToLower()))
            {
                return true;
            }

            if (("." + hostName.ToLower()).EndsWith("." + uri.Host.ToLower()))
            {
                return true;
            }
        }
        catch
        {
        }

        return false;
    }

    /// <summary>
    /// The types scanned come from the assembly that calls at first use, since later calls return
    /// the cached list. Names are stored lower-cased.
    /// </summary>
    private static List<string> SupportedHosts()
    {
        if (_supportedHosts == null)
        {
            _supportedHosts = new List<string>();

            Assembly assembly = Assembly.GetCallingAssembly();
            foreach (Type t in assembly.GetTypes())
            {
                if (typeof(IDownloadEngine).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    IDownloadEngine host = (IDownloadEngine)Activator.CreateInstance(t);
                    if (host.SupportsResume())
                    {
                        _supportedHosts.Add(host.GetHostName().ToLower());
                    }
                }
            }
        }

        return _supportedHosts;
    }

    /// <summary>
    /// Each entry holds the lower-cased host name and the hoster type of one qualifying engine. The
    /// list is built once and the same instance is returned afterwards, so any change a caller
    /// makes to it persists.
    /// </summary>
    public static List<SiteInfo> GetSiteInfos()
    {
        if (_siteInfos == null)
        {
            _siteInfos = new List<SiteInfo>();

            Assembly assembly = Assembly.GetCallingAssembly();
            foreach (Type t in assembly.GetTypes())
            {
                if (typeof(IDownloadEngine).IsAssignableFrom(t) && !t.IsAbstract)
                {
                    IDownloadEngine host = (IDownloadEngine)Activator.CreateInstance(t);
                    if (host.SupportsResume())
                    {
                        SiteInfo info = new SiteInfo();
                        info.SetName(host.GetHostName().ToLower());
                        info.SetHosterType(host.GetHosterType());
                        _siteInfos.Add(info);
                    }
                }
            }
        }

        return _siteInfos;
    }
}
