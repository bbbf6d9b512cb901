using System;

internal sealed class UnsupportedHostThree : WebHostBase
{
    public override bool SupportsResume
    {
        get { return false; }
    }
    public override string IsBusy
    {
        get { return "keepfile.com"; }
    }

    public override void PrepareDownload()
    {
        throw new NotSupportedException();
    }
}
