using System;
using System.Runtime.Serialization;
using Xunit;

/// <summary>
/// How the video sites read the direct link from a page. Creating an engine reads a hidden string,
/// so these engines are made without running their constructors.
/// </summary>
public class SiteParserTests
{
    private static T Engine<T>()
    {
        return (T)FormatterServices.GetUninitializedObject(typeof(T));
    }

    [Fact]
    public void ParseDownloadUrlTakesTheFirstLinkOrNothing()
    {
        Assert.Equal("media/clip.mp4", Engine<RegexVideoExtractor>().ParseDownloadUrl("\"media/clip.mp4\""));
        Assert.Equal(string.Empty, Engine<SplitLinkHoster>().ParseDownloadUrl("<html>no link here</html>"));
    }
}
