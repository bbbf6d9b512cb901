/*
 * Its host is unsupported: resume is off, and PrepareDownload throws, so the base job records the
 * exception message.
 */
using System;

internal sealed class UnsupportedHostOne : WebHostBase
{
    public override bool SupportsResume()
    {
        return false;
    }

    public override string GetHostName()
    {
        return "mediafire.com";
    }

    public override void PrepareDownload()
    {
        throw new NotSupportedException();
    }

}
