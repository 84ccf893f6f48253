/*
 * Tests LogFile, whose switches are static and whose files live in "Log Files" beside the program,
 * named "Log day.month.year.txt" without zero padding. The constructor turns logging on and keeps
 * ten days of files; Dispose turns it off and deletes the folder, so each test starts without log
 * files. Tests read back lines of today's file, the text shown in a TextBox, the messages queued
 * while the file cannot be written, and which old files are erased.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tube_Downloader;
using Xunit;

public class LogFileTests : IDisposable
{
    string logFolder = Path.Combine(Application.StartupPath, "Log Files");
    /// <summary>
    /// Day and month are joined without zero padding, matching the name LogFile gives today's file.
    /// </summary>
    string logFile = Path.Combine(Application.StartupPath, "Log Files", "Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt");

    public LogFileTests()
    {
        LogFile.useLogFiles = true;
        LogFile.eraseLogFilesOlder = 10;
    }

    public void Dispose()
    {
        LogFile.useLogFiles = false;
        LogFile.eraseLogFilesOlder = 0;
        if (Directory.Exists(logFolder)) Directory.Delete(logFolder, true);
    }

    [Fact]
    public void BothFormsWriteTodaysFile()
    {
        LogFile.writeLogFile("first message");
        LogFile.writeLogFile("second message", "download");
        // Separators are unified before comparing, since the returned path may use backslashes.
        Assert.Equal(logFile, LogFile.currentLogFilePath().Replace('\\', '/'));
        string[] lines = File.ReadAllLines(logFile);
        // The one-argument form writes a time stamp, a space and the message on one line.
        Assert.Matches(@"^\d\d:\d\d:\d\d first message$", lines[0]);
        Assert.Matches(@"^\d\d:\d\d:\d\d download$", lines[1]);
        // The two-argument form writes the type with a time stamp, and the message later, indented
        // nine spaces to sit under the text after the time stamp.
        Assert.Equal("         second message", lines[3]);
    }

    [Fact]
    public void TextBoxAndLogFileGetTheLine()
    {
        TextBox textBox = new TextBox();
        LogFile.writeToTextBoxAndLogFile("logged", "shown", textBox);
        LogFile.writeToTextBoxAndLogFile("logged with type", "type", "shown with type", textBox);
        LogFile.writeTextBox("shown under its type", "type", textBox);
        // Every text box line ends with a space; writeTextBox with a type shows the stamped type
        // line, then the message on its own line.
        Assert.Matches(@"\d\d:\d\d:\d\d shown \r?\n\d\d:\d\d:\d\d shown with type \r?\n\d\d:\d\d:\d\d type\r?\nshown under its type $", textBox.Text);
        string log = File.ReadAllText(logFile);
        Assert.Contains(" logged", log);
        Assert.Contains("type", log);
        Assert.Contains("         logged with type", log);
    }

    [Fact]
    public void MessagesQueuedWhileTheFileCannotBeWrittenAreAllWrittenOnce()
    {
        // today's file cannot be made: the message waits for the error writer, and those that follow are
        // added to its list while it writes and removes the first ones
        Directory.CreateDirectory(logFile);
        // A directory occupying the file's path makes the first write fail, so this message is
        // queued.
        LogFile.writeLogFile("queued 0");
        // Removing the directory lets the queued message and the 4999 later ones be written.
        Directory.Delete(logFile);
        for (int i = 1; i < 5000; i++)
            LogFile.writeLogFile("queued " + i);
        DateTime end = DateTime.Now.AddSeconds(20);
        // Writing goes on in the background, so the file is polled for up to 20 seconds.
        while (File.ReadAllLines(logFile).Length < 5000 && DateTime.Now < end)
            System.Threading.Thread.Sleep(100);
        string[] lines = File.ReadAllLines(logFile);
        Assert.Equal(5000, lines.Length);
        // Substring(9) strips the "hh:mm:ss " prefix; 5000 distinct texts show no message was
        // written twice or lost.
        Assert.Equal(5000, lines.Select(l => l.Substring(9)).Distinct().Count());
    }

    [Fact]
    public void NothingIsWrittenWhenLogFilesAreOff()
    {
        LogFile.useLogFiles = false;
        LogFile.writeLogFile("not logged");
        LogFile.writeLogFile("not logged", "type");
        Assert.False(File.Exists(logFile));
    }

    [Fact]
    public void OnlyFilesOlderThanTheDaysGivenAreErased()
    {
        Directory.CreateDirectory(logFolder);
        DateTime old = DateTime.Today.AddDays(-11), recent = DateTime.Today.AddDays(-9);
        string oldFile = Path.Combine(logFolder, "Log " + old.Day + "." + old.Month + "." + old.Year + ".txt");
        string recentFile = Path.Combine(logFolder, "Log " + recent.Day + "." + recent.Month + "." + recent.Year + ".txt");
        File.WriteAllText(oldFile, "");
        File.WriteAllText(recentFile, "");
        LogFile.writeLogFile("today");
        // Only the file eleven days old is erased and counted; the nine-day-old file and today's
        // stay.
        Assert.Equal(1, LogFile.eraseLogFilesOlderThen(10));
        Assert.False(File.Exists(oldFile));
        Assert.True(File.Exists(recentFile));
        Assert.True(File.Exists(logFile));
        LogFile.eraseLogFilesOlder = 0;
        // With eraseLogFilesOlder at 0 nothing is erased, even though the nine-day-old file is
        // older than one day.
        Assert.Equal(0, LogFile.eraseLogFilesOlderThen(1));
    }
}
