/*
 * Web host engine that supplies only a host name. SupportsResume returns false, so SiteRegistry
 * skips it.
 */
using TinyDownloader.Sites;

internal sealed class DisabledSite : WebHostBase
{
    public override bool SupportsResume()
    {
        return false;
    }

    public override string GetHostName()
    {
        return StringTable.LookupString(1543896315);
    }
}
