/*
 * Tests the YouTube downloader over HTTP: getVideosLinks collects video links from a page,
 * getVideoInfo fills a videoInfoStruct from the video's feed, watch page and thumbnail, and
 * Download writes the file while reporting through downloadProgress, stopping when stopDownload is
 * set. Each test instance gets its own temporary folder, deleted in Dispose, and the callback
 * keeps every message and the last position and size reported. videoToDownload names the file as
 * FileNaming would for a title-only name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Tube_Downloader;
using Xunit;

// Through the YouTube stand-in (stubs/youtube), which tests/run names in http_proxy.
public class YouTubeTests : IDisposable
{
    VideoDownloadYouTube youTube = new VideoDownloadYouTube();
    string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    List<string> messages = new List<string>();
    long lastPosition, lastSize;

    public YouTubeTests()
    {
        // Every report adds its message and overwrites the last position and size, so after a
        // download they hold the final report.
        youTube.downloadProgress = (speed, position, totalSize, message) => { messages.Add(message); lastPosition = position; lastSize = totalSize; };
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    // the video's info with the quality chosen and the file named as the downloader does
    VideoDownload.videoInfoStruct videoToDownload(string link, int quality)
    {
        VideoDownload.videoInfoStruct info = youTube.getVideoInfo(link);
        FileNaming naming = new FileNaming();
        // The title is the only component, so the file name is the cleaned title.
        naming.title.pozition = 1;
        naming.setFileNameingComponents(info);
        info.downloadQuality = quality;
        info.fileFolder = folder;
        // The extension comes from the quality's default format; false appends a counter when a
        // file of that name already exists.
        info.fileName = naming.createfileName(folder, VideoDownloadYouTube.downloadQualityStruct.getDownloadQualityFromId(quality).defaultFormat, false);
        return info;
    }

    [Fact]
    public void PageLinksAreCollectedOnceEach()
    {
        // Each link appears once, in page order, and the watch page's own video is included.
        Assert.Equal(new[] { "http://www.youtube.com/watch?v=a1B2c3D4e5F", "http://www.youtube.com/watch?v=Zz9Yy8Xx7Ww", "http://www.youtube.com/watch?v=Hh1Gg2Ff3Ee" },
            youTube.getVideosLinks("http://www.youtube.com/watch?v=a1B2c3D4e5F&feature=related"));
        Assert.Equal(new[] { "http://www.youtube.com/watch?v=a1B2c3D4e5F", "http://www.youtube.com/watch?v=Zz9Yy8Xx7Ww" },
            youTube.getVideosLinks("www.youtube.com/user/TubeUser"));
        // An unknown user page yields no links.
        Assert.Empty(youTube.getVideosLinks("http://www.youtube.com/user/Nobody"));
    }

    [Fact]
    public void VideoInfoIsReadFromFeedWatchPageAndThumbnail()
    {
        VideoDownload.videoInfoStruct info = youTube.getVideoInfo("www.youtube.com/v/a1B2c3D4e5F?fs=1");
        Assert.False(info.empty);
        Assert.Equal("a1B2c3D4e5F", info.videoID);
        Assert.Equal("http://www.youtube.com/watch?v=a1B2c3D4e5F", info.videoLink);
        // The title is kept as YouTube gives it; cleaning for file names happens only in
        // FileNaming.
        Assert.Equal("Žluťoučký kůň: a/b?", info.videoTitle);
        Assert.Equal("TubeUser", info.videoUserName);
        Assert.Equal("24.12.2010", info.videoTimestamp);
        // Short videos are shown as minutes and seconds; 733 shows hours being added for a longer
        // one.
        Assert.Equal("00:05", info.videoTime);
        // The thumbnail is loaded as an image 120 pixels wide.
        Assert.Equal(120, info.videoImage.Width);
        Assert.Equal(new List<int> { 34, 5 }, VideoDownloadYouTube.getAvailableDownloadQualitysIds(info));
        info.downloadQuality = 5;
        // The link for quality 5 must answer with HTTP 200.
        Assert.Equal(HttpStatusCode.OK, ((HttpWebResponse)WebRequest.Create(youTube.getDownloadLink(info)).GetResponse()).StatusCode);

        Assert.Equal("1:02:05", youTube.getVideoInfo("http://www.youtube.com/watch?v=Hh1Gg2Ff3Ee").videoTime);
        VideoDownload.videoInfoStruct unknown = youTube.getVideoInfo("http://www.youtube.com/watch?v=NoSuchVideo");
        // A video the site does not know gives empty info with an empty ID, as does a link to
        // another site.
        Assert.True(unknown.empty);
        Assert.Equal("", unknown.videoID);
        Assert.True(youTube.getVideoInfo("http://vimeo.com/123").empty);
    }

    [Fact]
    public void DownloadWritesTheWholeFileOnce()
    {
        VideoDownload.videoInfoStruct info = videoToDownload("http://www.youtube.com/watch?v=a1B2c3D4e5F", 34);
        // The title "Žluťoučký kůň: a/b?" becomes "Zlutoucky kun= a b " and quality 34 gives .flv.
        string file = Path.Combine(folder, "Zlutoucky kun= a b .flv");
        long size = youTube.Download(info);
        // The returned size equals the bytes on disk.
        Assert.Equal(new FileInfo(file).Length, size);
        Assert.Equal("downloading", messages[0]);
        // The final two messages are "downloading finish" and then an empty one.
        Assert.Equal(new[] { "downloading finish", "" }, messages.GetRange(messages.Count - 2, 2));
        // The last report has position equal to the total size.
        Assert.Equal(size, lastPosition);
        Assert.Equal(size, lastSize);

        messages.Clear();
        DateTime written = File.GetLastWriteTimeUtc(file);
        // A second download of the same info returns the same size, sends only two messages and
        // leaves the file's write time unchanged.
        Assert.Equal(size, youTube.Download(info));
        Assert.Equal(new[] { "downloading", "downloading finish" }, messages);
        Assert.Equal(written, File.GetLastWriteTimeUtc(file));
    }

    [Fact]
    public void QualityTheVideoLacksIsNotDownloaded()
    {
        // This video offers no quality 22, so Download returns 0, reports the missing link and
        // writes no file.
        Assert.Equal(0, youTube.Download(videoToDownload("http://www.youtube.com/watch?v=a1B2c3D4e5F", 22)));
        Assert.Equal(new[] { "no download link found" }, messages);
        Assert.Empty(Directory.GetFiles(folder));
    }

    [Fact]
    public void StopDownloadEndsItAndRemovesThePart()
    {
        // This video offers quality 22, so the download starts and the file "Cafe en ete.mp4"
        // appears.
        VideoDownload.videoInfoStruct info = videoToDownload("http://www.youtube.com/watch?v=Zz9Yy8Xx7Ww", 22);
        string file = Path.Combine(folder, "Cafe en ete.mp4");
        // The stopper polls for up to about 20 seconds until the file exists, then sets
        // stopDownload.
        Thread stopper = new Thread(() => { for (int i = 0; i < 20000 && !File.Exists(file); i++) Thread.Sleep(1); youTube.stopDownload = true; });
        stopper.Start();
        // A stopped download returns 0, and the partly written file is removed.
        Assert.Equal(0, youTube.Download(info));
        stopper.Join();
        Assert.False(File.Exists(file));
    }
}
