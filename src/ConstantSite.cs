/*
 * Hoster engine that ignores the page and always yields the same table string as the download URL.
 * SupportsResume returns false, so SiteRegistry passes it over.
 */
using TinyDownloader.Sites;
using System.Web;

internal sealed class ConstantSite : HosterDownloadJob
{
    public override bool SupportsResume()
    {
        return false;
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543893422);
    }

    public override string ParseDownloadUrl(string htmlSource)
    {
        return StringTable.LookupString(1543893404);
    }
}
