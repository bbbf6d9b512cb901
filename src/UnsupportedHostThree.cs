/*
 * Its host is unsupported: resume is off, and PrepareDownload throws, so the base job sets an
 * error status.
 */
using System;

internal sealed class UnsupportedHostThree : WebHostBase
{
    public override bool SupportsResume()
    {
        return false;
    }
    public override string GetHostName()
    {
        return "keepfile.com";
    }

    public override void PrepareDownload()
    {
        throw new NotSupportedException();
    }
}
