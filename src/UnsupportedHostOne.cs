using System;

internal sealed class UnsupportedHostOne : WebHostBase
{
    public override bool SupportsResume
    {
        get { return false; }
    }

    public override string IsBusy
    {
        get { return "mediafire.com"; }
    }

    public override void PrepareDownload()
    {
        throw new NotSupportedException();
    }

}
