using System;

internal sealed class UnsupportedHostFour : WebHostBase
{
    public override bool SupportsResume
    {
        get { return false; }
    }

    public override string IsBusy
    {
        get { return "rapidshield.com"; }
    }


    public override void PrepareDownload()
    {
        throw new NotSupportedException();
    }

}
