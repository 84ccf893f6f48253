// Downloads one YouTube video as the downloader does: the options from Settings.ini, the video's
// information, the quality, the file name, the download and the conversion, each step logged.
using System;
using Tube_Downloader;

class Program
{
    /// <summary>
    /// Shared by report and Main, so Main assigns it before the first report call.
    /// </summary>
    static Settings settings;

    /// <summary>
    /// The console shows the translated message, or the raw id when the translation is empty; the
    /// log file gets the detail with the log-file translation of the same id.
    /// </summary>
    static void report(string messageId, string detail)
    {
        string message = settings.translate.translateMessage(messageId);
        Console.WriteLine("{0}: {1}", message.Length == 0 ? messageId : message, detail);
        LogFile.writeLogFile(detail, settings.translate.translateMessageForLogFile(messageId));
    }

    static int Main(string[] args)
    {
        settings = new Settings();
        VideoDownloadYouTube youTube = new VideoDownloadYouTube();
        // With no argument the link is empty and goes through the same site check as any other
        // link.
        string link = args.Length > 0 ? args[0] : "";
        if (!youTube.isRequestedSiteLink(link))
        {
            report("incorrect YouTube link", link);
            return 1;
        }

        report("get video info", link);
        VideoDownload.videoInfoStruct info = youTube.getVideoInfo(link);
        if (info.empty)
        {
            report("get video info error", link);
            return 1;
        }
        report("get video info finish", info.videoTitle + ", " + info.videoUserName + ", " + info.videoTimestamp + ", " + info.videoTime);

        // The settings' qualities are copied in before setAvailableDownloadQuality, which returns
        // the struct used from here on, so the quality lookup reads the id it left.
        info.downloadQuality = settings.downloadQuality;
        info.convertQuality = settings.convertQuality;
        info.convertFormat = settings.convertFormat;
        info = VideoDownloadYouTube.setAvailableDownloadQuality(info);
        VideoDownloadYouTube.downloadQualityStruct quality = VideoDownloadYouTube.downloadQualityStruct.getDownloadQualityFromId(info.downloadQuality);
        info.fileFolder = settings.downloadFolder;
        // Naming components must be set before createfileName, which takes only folder, format and
        // overwrite.
        settings.fileName.setFileNameingComponents(info);
        info.fileName = settings.fileName.createfileName(info.fileFolder, quality.defaultFormat, settings.overwrite);

        report("downloading link", quality.qualityName + " to " + VideoDownload.getDownloadConvertFilePathWithExtension(info));
        // A non-empty message goes through report; otherwise only the byte counts are printed.
        youTube.downloadProgress = (speed, position, totalSize, message) =>
        {
            if (message.Length > 0) report(message, position + " of " + totalSize + " bytes");
            else Console.WriteLine("{0} of {1} bytes", position, totalSize);
        };
        // A result of 0 means the download failed, and the exit code is 1.
        if (youTube.Download(info) == 0) return 1;

        youTube.convertMessage = message => report(message, VideoDownload.getVideoFilePathWithExtension(info, settings.translate));
        youTube.convertProgress = (speed, position, size, timeLeft) => Console.WriteLine("{0} of {1} ms", position, size);
        // The library is opened before Convert and closed after it with the same callback, and
        // Convert's result becomes the exit code.
        VideoDownload.InitLib("", youTube.convertMessage);
        int converted = youTube.Convert(info, settings.translate);
        VideoDownload.CloseLib(youTube.convertMessage);
        return converted;
    }
}
