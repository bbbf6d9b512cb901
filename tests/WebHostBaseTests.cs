using Xunit;

public class WebHostBaseTests
{
    [Fact]
    public void GetLastUrlSegmentTakesTheLastPathPart()
    {
        Assert.Equal("file.zip", WebHostBase.GetLastUrlSegment("http://example.com/dir/file.zip"));
        Assert.Equal("dir", WebHostBase.GetLastUrlSegment("http://example.com/dir/"));
        Assert.Null(WebHostBase.GetLastUrlSegment("http://"));
        Assert.Null(WebHostBase.GetLastUrlSegment("file.zip"));
        Assert.Equal("abc.txt", WebHostBase.GetLastUrlSegment("http://example.com/a:b*c?<>|\".txt "));
    }
}
