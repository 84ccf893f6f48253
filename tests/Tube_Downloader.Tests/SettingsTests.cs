/*
 * Tests Settings, which reads Settings.ini beside the program in its constructor and writes it
 * with writeConfigurationFile. The first test loads a full file, the second a file with unknown or
 * missing values to see the fallbacks, the third saves options and loads them into a new instance.
 * Loading also sets the static LogFile switches, so Dispose resets them along with deleting the
 * settings file and the download folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Tube_Downloader;
using Xunit;

public class SettingsTests : IDisposable
{
    string settingsFile = Path.Combine(Application.StartupPath, "Settings.ini");
    string downloadFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public void Dispose()
    {
        File.Delete(settingsFile);
        Directory.Delete(downloadFolder, true);
        LogFile.useLogFiles = false;
        LogFile.eraseLogFilesOlder = 0;
    }

    [Fact]
    public void LoadReadsTheFileAndSetsUpTheParts()
    {
        // The [Columns] entries hold a width and a position; "size=80" lacks a position and
        // "user=x 1" has no numeric width.
        File.WriteAllText(settingsFile, "[Settings]\r\nLanguage=eng\r\nDownload Folder=" + downloadFolder +
            "\r\nDownload Quality=22\r\nConvert Quality=Q2\r\nConvert Format=F2\r\nFirefox Links=1\r\nUse Log Files=1\r\n" +
            "Erase Log Files Older=7\r\nOverwrite=1\r\nCheck Updates at Startup=0\r\nGet Browser Links Option=Main\r\n" +
            "[File Name]\r\nVideo ID Pozition=2\r\nUser Name Pozition=1\r\n" +
            "[Form Start]\r\nformState=Maximized\r\nformH=700\r\nLists Splitter Orientation=Vertical\r\n" +
            "[Columns]\r\ntitle=120 2\r\nsize=80\r\nuser=x 1\r\ntime=60 1\r\n");
        Settings settings = new Settings();
        Assert.Equal("eng", settings.translate.lang);
        // Q2 is read and translated through the loaded language to "Medium".
        Assert.Equal("Medium", settings.translate.translateQuality(settings.convertQuality));
        Assert.Equal(downloadFolder, settings.downloadFolder);
        Assert.Equal(22, settings.downloadQuality);
        Assert.Equal("F2", settings.convertFormat);
        // No Internet Explorer key is present, so that option stays off.
        Assert.False(settings.iexploreLinks);
        Assert.True(settings.firefoxLinks);
        // Loading copies the log options into LogFile's static fields as well as the instance.
        Assert.True(settings.useLogFiles && LogFile.useLogFiles);
        Assert.Equal(7, LogFile.eraseLogFilesOlder);
        Assert.True(settings.overwrite);
        Assert.False(settings.checkUpdatesAtStartup);
        // The "Main" browser option also sets getMainYouTubeLink.
        Assert.True(settings.getMainYouTubeLink);
        Assert.Equal(Settings.GetBrowserLinksOptions.Main, settings.browserOptions);
        // Order is title, video ID, timestamp, user name: when a [File Name] section is present, a
        // component it omits gets position 0.
        Assert.Equal(new[] { 0, 2, 0, 1 }, new[] { settings.fileName.title.pozition, settings.fileName.videoId.pozition, settings.fileName.timestamp.pozition, settings.fileName.userName.pozition });
        Assert.Equal(FormWindowState.Maximized, settings.formStartState);
        // formH is read as 700; width 590 and X location -1 are the values used when no key is
        // given.
        Assert.Equal(new[] { 700, 590, -1 }, new[] { settings.formStartHeight, settings.formStartWidth, settings.formStartXLocation });
        Assert.Equal(Orientation.Vertical, settings.listsStartSplitterOrientation);
        // Only entries with a numeric width and a position are kept, so size and user are dropped.
        Assert.Equal(new[] { new Settings.columnData("title", 120, 2), new Settings.columnData("time", 60, 1) }, settings.listsStartColumns);
    }

    [Fact]
    public void UnknownOrMissingValuesFallBack()
    {
        File.WriteAllText(settingsFile, "[Settings]\r\nDownload Folder=" + downloadFolder + "/missing\r\n" +
            "Download Quality=18\r\nConvert Quality=Q9\r\nConvert Format=F9\r\nGet Browser Links Option=Other\r\n");
        Settings settings = new Settings();
        // A download folder that does not exist falls back to the program folder.
        Assert.Equal(Application.StartupPath, settings.downloadFolder);
        // 18 is not a known quality, so the default 34 is used; Q9 gives Q4, F9 gives F1 and an
        // unknown browser option gives All.
        Assert.Equal(34, settings.downloadQuality);
        Assert.Equal("Q4", settings.convertQuality);
        Assert.Equal("F1", settings.convertFormat);
        Assert.Equal(Settings.GetBrowserLinksOptions.All, settings.browserOptions);
        // Without a [File Name] section the title alone has position 1.
        Assert.Equal(1, settings.fileName.title.pozition);
        Assert.False(settings.useLogFiles || settings.overwrite);
        // Update checking is on unless the file turns it off.
        Assert.True(settings.checkUpdatesAtStartup);
        Assert.Equal(FormWindowState.Normal, settings.formStartState);
        Assert.Equal(Orientation.Horizontal, settings.listsStartSplitterOrientation);
        Assert.Empty(settings.listsStartColumns);
    }

    [Fact]
    public void SavedOptionsReadBack()
    {
        // Dispose deleted any earlier file, so this instance starts from the defaults before the
        // options below replace them.
        Settings settings = new Settings();
        settings.downloadFolder = downloadFolder;
        settings.downloadQuality = 5;
        settings.convertQuality = "Q3";
        settings.convertFormat = "F3";
        settings.iexploreLinks = true;
        settings.useLogFiles = true;
        settings.eraseLogFilesOlder = 3;
        settings.getMainYouTubeLink = false;
        settings.browserOptions = Settings.GetBrowserLinksOptions.YouTube;
        settings.fileName.title.pozition = 0;
        settings.fileName.timestamp.pozition = 1;
        settings.formStartXLocation = 42;
        settings.listsStartSplitterDistance = 150;
        settings.listsStartColumns.Add(new Settings.columnData("title", 200, 1));
        // The file is written and then read by a separate instance, so each value must survive the
        // file round trip.
        settings.writeConfigurationFile();

        Settings read = new Settings();
        Assert.Equal(downloadFolder, read.downloadFolder);
        Assert.Equal(5, read.downloadQuality);
        Assert.Equal("Q3", read.convertQuality);
        Assert.Equal("F3", read.convertFormat);
        Assert.True(read.iexploreLinks && read.useLogFiles);
        Assert.Equal(3, read.eraseLogFilesOlder);
        Assert.False(read.getMainYouTubeLink);
        Assert.Equal(Settings.GetBrowserLinksOptions.YouTube, read.browserOptions);
        Assert.Equal(0, read.fileName.title.pozition);
        Assert.Equal(1, read.fileName.timestamp.pozition);
        Assert.Equal(42, read.formStartXLocation);
        Assert.Equal(150, read.listsStartSplitterDistance);
        Assert.Equal(new[] { new Settings.columnData("title", 200, 1) }, read.listsStartColumns);
    }
}
