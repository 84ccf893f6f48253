/*
 * Tests link handling in VideoDownloadYouTube and the string helpers of VideoDownload: which texts
 * count as a YouTube video link, how they are rewritten to one watch form, and how fixWebLink,
 * getStringBetween and the two removeBeginningWith helpers cut strings.
 */
using Tube_Downloader;
using Xunit;

// The tests share the files beside the program (Settings.ini, Languages, Log Files): one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LinkTests
{
    VideoDownloadYouTube youTube = new VideoDownloadYouTube();

    [Theory]
    [InlineData("http://www.youtube.com/watch?v=a1B2c3D4e5F&feature=related")]
    [InlineData("www.youtube.com/v/a1B2c3D4e5F?fs=1")]
    [InlineData("http://www.YouTube.com/watch?v=a1B2c3D4e5F")]
    [InlineData("http://www.youtube.com/?v=a1B2c3D4e5F\">")]
    [InlineData("<iframe src='http://www.youtube.com/embed/a1B2c3D4e5F' />")]
    public void YouTubeLinksAreRecognisedAndNormalised(string link)
    {
        // Watch links with extra parameters, /v/ links without a scheme, a mixed-case host, a
        // trailing quote and bracket, and an embed link inside an iframe all give the same watch
        // link.
        Assert.True(youTube.isRequestedSiteLink(link));
        Assert.Equal("http://www.youtube.com/watch?v=a1B2c3D4e5F", youTube.createRequestedSiteLink(link));
    }

    [Fact]
    public void OtherSitesAreRefused()
    {
        Assert.False(youTube.isRequestedSiteLink("http://vimeo.com/watch?v=123"));
        // A YouTube user page is not a single video link.
        Assert.False(youTube.isRequestedSiteLink("http://www.youtube.com/user/TubeUser"));
    }

    [Fact]
    public void LinkFormatsOfAPageAndStringHelpers()
    {
        // Entry 3 of the formats array is the watch?v= pattern for a YouTube page and null for any
        // other site.
        Assert.Equal("watch?v=", youTube.getRequestedSiteLinkFormats("http://www.youtube.com/user/TubeUser")[3]);
        Assert.Null(youTube.getRequestedSiteLinkFormats("http://example.com/page")[3]);
        Assert.Equal("http://www.youtube.com/v/a", VideoDownload.fixWebLink("www.youtube.com/v/a"));
        Assert.Equal("http://example.com", VideoDownload.fixWebLink("http://example.com"));
        Assert.Equal("https://example.com", VideoDownload.fixWebLink("https://example.com"));
        // Returns the text after the start marker up to the end marker, or "" when the start
        // marker is absent.
        Assert.Equal("34|x", VideoDownload.getStringBetween("a=1&fmt_url_map=34|x&b=2", "fmt_url_map=", "&"));
        Assert.Equal("", VideoDownload.getStringBetween("a=1", "fmt_url_map=", "&"));
        // Last cuts from the final "&", First from the first one.
        Assert.Equal("a&b", VideoDownload.removeBeginningWith_Last("a&b&c", "&"));
        Assert.Equal("a", VideoDownload.removeBeginningWith_First("a&b&c", "&"));
    }
}
