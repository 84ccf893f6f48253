/*
 * Tests FileNaming: the constructor feeds it a video whose title and user name hold accented and
 * forbidden file-name characters, then the tests check the cleaned components, the order their
 * positions give and the numeric suffix added while a file of that name exists. Each instance gets
 * its own temporary folder, removed in Dispose.
 */
using System;
using System.IO;
using Tube_Downloader;
using Xunit;

public class FileNamingTests : IDisposable
{
    string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    FileNaming naming = new FileNaming();

    public FileNamingTests()
    {
        VideoDownload.videoInfoStruct info = new VideoDownload.videoInfoStruct();
        info.clear();
        info.videoTitle = "Žluťoučký: a/b?";
        info.videoID = "a1B2c3D4e5F";
        info.videoTimestamp = "24.12.2010";
        info.videoUserName = "Tübe*User";
        naming.setFileNameingComponents(info);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    [Fact]
    public void ComponentsAreCleanedOfAccentsAndForbiddenCharacters()
    {
        // Accents are dropped, ':' becomes '=', '/' and '?' become spaces: "Žluťoučký: a/b?" gives
        // "Zlutoucky= a b ".
        Assert.Equal("Zlutoucky= a b ", naming.title.name);
        Assert.Equal("Tube User", naming.userName.name);
        Assert.Equal("a1B2c3D4e5F", naming.videoId.name);
    }

    [Fact]
    public void NameFollowsThePositionsAndCountsUpWhileTheFileExists()
    {
        naming.videoId.pozition = 1;
        naming.title.pozition = 2;
        naming.userName.pozition = 3;
        // Positions 1, 2, 3 put video ID, title and user name in that order, joined by '_'.
        Assert.Equal("a1B2c3D4e5F_Zlutoucky= a b _Tube User", naming.createfileName(folder, "FLV", false));
        File.WriteAllText(Path.Combine(folder, "a1B2c3D4e5F_Zlutoucky= a b _Tube User.flv"), "");
        // The file now exists: passing true returns the same name, while false appends _1, then _2
        // once _1 exists too; the uppercase "FLV" still matches the lowercase .flv file.
        Assert.Equal("a1B2c3D4e5F_Zlutoucky= a b _Tube User", naming.createfileName(folder, "FLV", true));
        Assert.Equal("a1B2c3D4e5F_Zlutoucky= a b _Tube User_1", naming.createfileName(folder, "FLV", false));
        File.WriteAllText(Path.Combine(folder, "a1B2c3D4e5F_Zlutoucky= a b _Tube User_1.flv"), "");
        Assert.Equal("a1B2c3D4e5F_Zlutoucky= a b _Tube User_2", naming.createfileName(folder, "FLV", false));
    }

    [Fact]
    public void WithoutComponentsTheNameIsYouTubeVideoWithACounter()
    {
        // With no positions set, the name is youTubeVideo with a counter starting at 1 even when
        // no file exists.
        Assert.Equal("youTubeVideo_1", naming.createfileName(folder, "mp4", true));
        File.WriteAllText(Path.Combine(folder, "youTubeVideo_1.mp4"), "");
        Assert.Equal("youTubeVideo_2", naming.createfileName(folder, "MP4", true));
    }
}
