/*
 * Tests how download qualities are read from a video's link source, a '|'-separated list
 * alternating quality id and link with a trailing '|', and how downloadQualityStruct is found by
 * name and id. The info helper builds a cleared videoInfoStruct holding only the source and the
 * chosen quality.
 */
using System.Collections.Generic;
using Tube_Downloader;
using Xunit;
using Quality = Tube_Downloader.VideoDownloadYouTube.downloadQualityStruct;

public class QualityTests
{
    static VideoDownload.videoInfoStruct info(string source, int quality)
    {
        VideoDownload.videoInfoStruct info = new VideoDownload.videoInfoStruct();
        info.clear();
        info.downloadVideoLinkSource = source;
        info.downloadQuality = quality;
        return info;
    }

    [Fact]
    public void AvailableQualitiesAreThoseOfTheSourceThatAreKnown()
    {
        VideoDownload.videoInfoStruct i = info("22|http://v/22|18|http://v/18|34|http://v/34|", 34);
        // 18 is not a known quality, so only 22 and 34 remain, in source order.
        Assert.Equal(new List<int> { 22, 34 }, VideoDownloadYouTube.getAvailableDownloadQualitysIds(i));
        Assert.Equal(new List<Quality> { Quality.HD720, Quality.Default360 }, VideoDownloadYouTube.getAvailableDownloadQualitys(i));
        Assert.Empty(VideoDownloadYouTube.getAvailableDownloadQualitys(info("", 34)));
        // Entries that are not numbers give no ids.
        Assert.Empty(VideoDownloadYouTube.getAvailableDownloadQualitysIds(info("x|y|", 34)));
    }

    [Theory]
    [InlineData("22|l22|34|l34|", 22, 22)]  // available: kept
    [InlineData("22|l22|34|l34|", 37, 34)]  // not available: 360p
    [InlineData("22|l22|5|l5|", 37, 22)]    // nor 360p: the first available
    public void ChosenQualityFallsBack(string source, int chosen, int expected)
    {
        // setAvailableDownloadQuality returns the info with downloadQuality replaced by the
        // quality chosen under those rules.
        Assert.Equal(expected, VideoDownloadYouTube.setAvailableDownloadQuality(info(source, chosen)).downloadQuality);
    }

    [Fact]
    public void DownloadLinkIsThatOfTheChosenQuality()
    {
        VideoDownloadYouTube youTube = new VideoDownloadYouTube();
        // The link is the entry right after the chosen id; an id missing from the source, or an
        // empty source, gives "".
        Assert.Equal("http://v/5", youTube.getDownloadLink(info("34|http://v/34|5|http://v/5|", 5)));
        Assert.Equal("http://v/34", youTube.getDownloadLink(info("34|http://v/34|5|http://v/5|", 34)));
        Assert.Equal("", youTube.getDownloadLink(info("34|http://v/34|5|http://v/5|", 22)));
        Assert.Equal("", youTube.getDownloadLink(info("", 34)));
    }

    [Fact]
    public void QualitiesAreFoundByNameAndId()
    {
        // "480P" in upper case still finds HQ480, so names match regardless of case.
        Assert.Equal(Quality.HQ480, Quality.getDownloadQualityFromName("480P"));
        Assert.Equal(Quality.HD1080, Quality.getDownloadQualityFromId(37));
        // 18 has no entry of its own and maps to nullDQ; six qualities are known in all.
        Assert.Equal(Quality.nullDQ, Quality.getDownloadQualityFromId(18));
        Assert.Equal(6, Quality.getDownloadQualitysList().Count);
    }
}
