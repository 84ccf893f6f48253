/*
 * Tests converting a video with youTube.Convert: each test prepares a videoInfoStruct for a file
 * "video" in a fresh temporary folder, runs Convert, and checks its return code, the messages
 * passed to convertMessage and the positions passed to convertProgress. The constructor wires
 * those callbacks and calls InitLib before any Convert, and Dispose calls CloseLib and removes the
 * folder. xUnit builds a new instance for every test, so messages and progress start empty each
 * time. Frame sizes of converted files are read back with ffprobe, and ffmpeg makes a long source
 * for the stop test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Tube_Downloader;
using Xunit;

// Through the DffmpegLib stand-in (stubs/DffmpegLib), which hands the work on to ffmpeg.
public class ConvertTests : IDisposable
{
    VideoDownloadYouTube youTube = new VideoDownloadYouTube();
    TranslatorFull translate = new TranslatorFull("eng");
    /// <summary>
    /// A new random folder per test instance keeps one test's files from satisfying or disturbing
    /// another.
    /// </summary>
    string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    List<string> messages = new List<string>();
    List<int> progress = new List<int>();

    public ConvertTests()
    {
        youTube.convertMessage = message => messages.Add(message);
        youTube.convertProgress = (speed, position, size, timeLeft) => progress.Add(position);
        // A no-op so Download can report progress without a null callback.
        youTube.downloadProgress = (speed, position, totalSize, message) => { };
        // Paired with CloseLib in Dispose, so every test runs between one InitLib and one
        // CloseLib.
        VideoDownload.InitLib("", youTube.convertMessage);
    }

    public void Dispose()
    {
        VideoDownload.CloseLib(youTube.convertMessage);
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Standard output is read to its end before WaitForExit, so a child that fills the pipe cannot
    /// block the wait.
    /// </summary>
    static string run(string program, string arguments)
    {
        Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
        string output = process.StandardOutput.ReadToEnd().Trim();
        process.WaitForExit();
        return output;
    }

    /// <summary>
    /// Builds info for a file that may not exist; clear() resets every field first, so only the
    /// values set here matter.
    /// </summary>
    VideoDownload.videoInfoStruct video(int quality, string format, string convertQuality)
    {
        VideoDownload.videoInfoStruct info = new VideoDownload.videoInfoStruct();
        info.clear();
        info.fileFolder = folder;
        info.fileName = "video";
        info.downloadQuality = quality;
        info.convertFormat = format;
        info.convertQuality = convertQuality;
        return info;
    }

    [Theory]
    [InlineData("F2", "Q2", "852x480")]
    [InlineData("F3", "Q4", "640x360")]
    [InlineData("F4", "Q4", "640x360")]
    public void DownloadedVideoIsConverted(string format, string quality, string frameSize)
    {
        VideoDownload.videoInfoStruct info = youTube.getVideoInfo("http://www.youtube.com/watch?v=a1B2c3D4e5F");
        info.fileFolder = folder;
        info.fileName = "video";
        info.downloadQuality = 34;
        info.convertFormat = format;
        info.convertQuality = quality;
        // A nonzero result from Download means a file was written for Convert to work on.
        Assert.NotEqual(0, youTube.Download(info));
        Assert.Equal(0, youTube.Convert(info, translate));
        // Backslashes become slashes so the path passed to ffprobe has one separator style.
        string converted = VideoDownload.getVideoFilePathWithExtension(info, translate).Replace('\\', '/');
        // ffprobe prints the first video stream as width x height, such as 852x480 for F2 with Q2.
        Assert.Equal(frameSize, run("ffprobe", "-v error -select_streams v:0 -show_entries stream=width,height -of csv=s=x:p=0 \"" + converted + "\""));
        Assert.Equal(new[] { "converting", "converting finish" }, messages);
        Assert.NotEmpty(progress);
        // The last reported position, not just any one, has to fall within 4900..5100.
        Assert.InRange(progress[progress.Count - 1], 4900, 5100);
    }

    [Fact]
    public void FormatTheDownloadHasAlreadyIsNotConverted()
    {
        // These format and quality pairs need no conversion: Convert returns 0 with no source file
        // present and writes nothing, as the empty folder shows.
        Assert.Equal(0, youTube.Convert(video(34, "F1", "Q1"), translate));
        Assert.Equal(0, youTube.Convert(video(22, "F2", "Q4"), translate));
        Assert.Equal(new[] { "converting", "converting finish", "converting", "converting finish" }, messages);
        Assert.Empty(Directory.GetFiles(folder));
    }

    [Fact]
    public void MissingSourceFailsWithAMessage()
    {
        // No source file exists, so the second message carries the ffmpeg error text.
        Assert.NotEqual(0, youTube.Convert(video(34, "F2", "Q4"), translate));
        Assert.Equal(2, messages.Count);
        Assert.Contains("No such file", messages[1]);
    }

    [Fact]
    public void StopConvertEndsARunningConversion()
    {
        // A 120-second source gives the conversion enough time to be stopped midway.
        run("ffmpeg", "-v error -f lavfi -i testsrc=size=640x360:rate=25:duration=120 -c:v libx264 -preset ultrafast -f flv \"" + folder + "/video.flv\"");
        ManualResetEvent started = new ManualResetEvent(false);
        youTube.convertProgress = (speed, position, size, timeLeft) => started.Set();
        // The stopper waits up to 60 seconds for the first progress report, then stops; Convert
        // must return nonzero and never send "converting finish".
        Thread stopper = new Thread(() => { started.WaitOne(60000); youTube.stopConvert(); });
        stopper.Start();
        Assert.NotEqual(0, youTube.Convert(video(34, "F2", "Q2"), translate));
        stopper.Join();
        Assert.DoesNotContain("converting finish", messages);
    }
}
