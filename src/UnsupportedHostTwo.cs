using System;

internal sealed class UnsupportedHostTwo :  WebHostBase 
{
    public override bool SupportsResume
    {
        get { return false; }
    }

    public override string IsBusy
    {
        get { return "keep2share.cc"; }
    }

    public override void PrepareDownload()
    {
        throw new NotSupportedException();
    }
}
