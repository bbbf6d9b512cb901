/*
 * Its host is unsupported: resume is off, and PrepareDownload throws, so the base job records an
 * error.
 */
using System;

internal sealed class UnsupportedHostTwo :  WebHostBase 
{
    public override bool SupportsResume()
    {
        return false;
    }

    public override string GetHostName()
    {
        return "keep2share.cc";
    }

    public override void PrepareDownload()
    {
        throw new NotSupportedException();
    }
}
