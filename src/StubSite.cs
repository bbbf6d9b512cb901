/*
 * Web host engine that only supplies a host name and inherits all other behaviour from
 * WebHostBase.
 */
using TinyDownloader.Sites;

internal sealed class StubSite : WebHostBase
{
    public override string GetHostName()
    {
        return StringTable.LookupString(1543896159);
    }
}
