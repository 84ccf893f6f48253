/*
 * Recognises YouTube video links, reduces them to a canonical watch URL, and collects the data
 * needed to download the video. getVideoInfo reads the title, author, publish day and length from
 * the gdata feed, then scrapes the watch page for its format map. It flattens that map into an
 * "id|url|id|url|" string in downloadVideoLinkSource. getAvailableDownloadQualitysIds,
 * setAvailableDownloadQuality, getDownloadLink and downloadQualityStruct.getDownloadLink all parse
 * that string the same way, stepping by two. downloadQualityStruct is a fixed table of six known
 * formats keyed by numeric ID or name; unknown keys map to nullDQ, whose qualityID is 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Drawing;
using System.Windows.Forms;
using System.Web;
using System.Xml;

namespace Tube_Downloader
{
    public class VideoDownloadYouTube : VideoDownload
    {
        public override bool isRequestedSiteLink(string link)
        {
            if ( (link.ToLower().Contains("www.youtube.com/watch?v=" ))) return true;
            else if ((link.ToLower().Contains("www.youtube.com/v/") )) return true;
            else if ( (link.ToLower().Contains("www.youtube.com/?v=" ))) return true;
            else if ((link.ToLower().Contains("www.youtube.com/embed/") )) return true;
            else return false;
        }
        /// <summary>
        /// The result keeps empty = true if the link is not recognised, or is cleared when any step
        /// outside the inner try throws. empty becomes false only after the thumbnail has also
        /// loaded.
        /// </summary>
        public override videoInfoStruct getVideoInfo(string link)
        {
            videoInfoStruct tempInfo = new videoInfoStruct();
            tempInfo.empty = true;
            if (isRequestedSiteLink(link))
            {
                try
                {
                    List<string> videoLinkSource;
                    List<string> tempList;
                    link = fixWebLink(link);

                    if (link.IndexOf("http://www.youtube.com/watch?v=") == 0) tempInfo.videoID = link.Substring(31);
                    else if (link.IndexOf("http://www.youtube.com/v/") == 0) tempInfo.videoID = link.Substring(25);
                    else if (link.IndexOf("http://www.youtube.com/?v=") == 0) tempInfo.videoID = link.Substring(26);
                    else tempInfo.videoID = link.Substring(29);

                    // Passes the ID through removeBeginningWith_First with '&' and then '?', the
                    // separators that can follow the ID in watch and embed URLs.
                    tempInfo.videoID = removeBeginningWith_First(tempInfo.videoID, "&");
                    tempInfo.videoID = removeBeginningWith_First(tempInfo.videoID, "?");
                    tempInfo.videoLink = "http://www.youtube.com/watch?v=" + tempInfo.videoID;

                    // Reads the feed entry for the ID straight from the URL. A null XmlResolver
                    // stops the reader from fetching external DTDs or entities.
                    XmlTextReader xmlr = new XmlTextReader("http://gdata.youtube.com/feeds/api/videos/" + tempInfo.videoID);
                    xmlr.XmlResolver = null;
                    xmlr.MoveToContent();
                    // Walks the whole document and picks out elements by name. ReadElementString
                    // itself moves the reader past the element it reads.
                    while (!xmlr.EOF)
                    {
                        if (xmlr.Name == "published" &&
                     xmlr.NodeType == XmlNodeType.Element)
                        {
                            // Rewrites the published timestamp as day.month.year with a two-digit
                            // day and month, e.g. day 7 becomes "07.". Here DateTime.Parse uses
                            // the current culture and may throw, which ends in the outer catch.
                            tempInfo.videoTimestamp = xmlr.ReadElementString();
                            DateTime videoDT = DateTime.Parse(tempInfo.videoTimestamp);
                            if (videoDT.Day > 9) tempInfo.videoTimestamp = videoDT.Day + ".";
                            else tempInfo.videoTimestamp = "0" + videoDT.Day + ".";
                            if (videoDT.Month > 9) tempInfo.videoTimestamp = tempInfo.videoTimestamp + videoDT.Month + ".";
                            else tempInfo.videoTimestamp = tempInfo.videoTimestamp + "0" + videoDT.Month + ".";
                            tempInfo.videoTimestamp = tempInfo.videoTimestamp + videoDT.Year;
                        }
                        // ReadToDescendant moves to the first "name" inside "author"; if there is
                        // none, the user name stays unset.
                        if (xmlr.Name == "author" &&
                     xmlr.NodeType == XmlNodeType.Element)
                            if (xmlr.ReadToDescendant("name")) tempInfo.videoUserName = xmlr.ReadElementString();
                         if (xmlr.Name == "title" &&
                     xmlr.NodeType == XmlNodeType.Element)
                             tempInfo.videoTitle = xmlr.ReadElementString();
                         // Converts the seconds attribute to [h:]mm:ss, leaving out hours when
                         // they are zero. For example, 75 gives "01:15" and 3725 gives "1:02:05".
                         if (xmlr.Name == "yt:duration" &&
                     xmlr.NodeType == XmlNodeType.Element)
                         {
                             if (xmlr.HasAttributes)
                             {
                                 tempInfo.videoTime = xmlr.GetAttribute("seconds");
                                 
                                 if (tempInfo.videoTime != "")
                                 {
                                     TimeSpan tempTimespan = TimeSpan.FromSeconds(System.Convert.ToDouble(tempInfo.videoTime));
                                     if (tempTimespan.Hours > 0) tempInfo.videoTime = tempTimespan.Hours.ToString() + ":";
                                     else tempInfo.videoTime = "";
                                     if(tempTimespan.Minutes > 9)tempInfo.videoTime = tempInfo.videoTime + tempTimespan.Minutes.ToString() +":";
                                     else tempInfo.videoTime = tempInfo.videoTime + "0" + tempTimespan.Minutes.ToString() + ":";
                                     if (tempTimespan.Seconds > 9) tempInfo.videoTime = tempInfo.videoTime + tempTimespan.Seconds.ToString();
                                     else tempInfo.videoTime = tempInfo.videoTime + "0" + tempTimespan.Seconds.ToString();

                                 }
                             }
                         }
                         // Puts the reader back on the element node, in case it is on an
                         // attribute, before advancing to the next node.
                         xmlr.MoveToElement();
                        xmlr.Read();
                        
                    }
                    
                    HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(tempInfo.videoLink);
                    // YOUTUBE´s video info page is sending HTML Source code depending on the accepted language in the request header. 
                    // Depending on this header tags and names are changed in this source code.
                    // To enable downloading video links from multiple languages the tag and name should be changed between specific strings.
                    request.Headers.Set(HttpRequestHeader.AcceptLanguage, "en");
                    // The whole watch page is kept in sourceInfo. Its format map is the text
                    // between "fmt_url_map=" and the next '&'.
                    StreamReader answer = new StreamReader(request.GetResponse().GetResponseStream());
                    tempInfo.sourceInfo = answer.ReadToEnd();
                    tempInfo.downloadVideoLinkSource = getStringBetween(tempInfo.sourceInfo, "fmt_url_map=", "&");
                    // The map value is decoded twice, because it is URL-encoded twice in the page.
                    // Only after the second pass do the '|' and ',' separators appear.
                    tempInfo.downloadVideoLinkSource = HttpUtility.UrlDecode(HttpUtility.UrlDecode(tempInfo.downloadVideoLinkSource));

                    videoLinkSource = new List<string>();
                    tempList = new List<string>();

                    // Any exception while flattening is swallowed. downloadVideoLinkSource then
                    // keeps the decoded value as it is, and the method still goes on to the
                    // thumbnail.
                    try
                    {
                        // The decoded map has the shape "id|url,id|url,...|url". Splitting on '|'
                        // gives the first ID, then middle parts of the form "url,nextId", then the
                        // last URL.
                        foreach (string tempSource in tempInfo.downloadVideoLinkSource.Split('|')) videoLinkSource.Add(tempSource);

                        
                        // Fewer than two parts means not even one id/url pair was found. An empty
                        // source means "no downloads" to every reader of this field.
                        if (videoLinkSource.Count < 2) tempInfo.downloadVideoLinkSource = "";
                        else
                        {
                            tempList.Add(videoLinkSource[0]);
                            
                            // Each middle part is split at its last comma, so a comma inside a URL
                            // stays with the URL. Example: "34|A,5|B" becomes ["34","A,5","B"],
                            // then ["34","A","5","B"], and is stored as "34|A|5|B|".
                            for (int i = 1; i < videoLinkSource.Count - 1; i++)
                            {
                                // splits videolink source code
                                tempList.Add(videoLinkSource[i].Remove(videoLinkSource[i].LastIndexOf(',')));
                                tempList.Add(videoLinkSource[i].Split(',')[videoLinkSource[i].Split(',').Length - 1]);
                            }
                            tempList.Add(videoLinkSource[videoLinkSource.Count - 1]);


                            tempInfo.downloadVideoLinkSource = "";
                            // The trailing '|' is harmless, because every reader splits with
                            // RemoveEmptyEntries.
                            for (int i = 0; i < tempList.Count; i++) tempInfo.downloadVideoLinkSource = tempInfo.downloadVideoLinkSource + tempList[i] + "|";
                        }
                    }
                    catch
                    {
                    }
                    // The thumbnail is fetched last; if it fails, the outer catch clears all the
                    // data gathered so far.
                    tempInfo.videoImage = Image.FromStream(WebRequest.Create("http://i1.ytimg.com/vi/" + tempInfo.videoID + "/default.jpg").GetResponse().GetResponseStream());
                    tempInfo.empty = false;
                }
                catch (Exception ex)
                {
                    // The message and exception type are logged, then clear() resets the struct so
                    // that callers see an empty result.
                    LogFile.writeLogFile(ex.Message, ex.GetType().ToString());
                    tempInfo.clear();
                    return tempInfo;
                }

            }

            return tempInfo;
        }
        public override string[] getRequestedSiteLinkFormats(string weblink)
        {
            string[] links = new String[4];
            links[0] = "http://www.youtube.com/v/";
            links[1] = "http://www.youtube.com/watch?v=";
            links[2] = "http://www.youtube.com/embed/";
            if (weblink.Contains("www.youtube.com")) links[3] = "watch?v=";
            return links;
        }
        /// <summary>
        /// Pulls an ID out of any text that contains one of the four link forms. The search is
        /// case-insensitive, but Substring works on the original text, so the ID keeps its case. If
        /// no form matches, the whole input is treated as the ID.
        /// </summary>
        public override string createRequestedSiteLink(string preprocessedLink)
        {
            string createdLink = preprocessedLink;

            // Each offset is the length of the matched pattern: 24, 18, 19 and 22.
            if (createdLink.ToLower().Contains("www.youtube.com/watch?v=")) createdLink = createdLink.Substring(createdLink.ToLower().IndexOf("www.youtube.com/watch?v=") + 24);
            else if (createdLink.ToLower().Contains("www.youtube.com/v/")) createdLink = createdLink.Substring(createdLink.ToLower().IndexOf("www.youtube.com/v/") + 18);
            else if(createdLink.ToLower().Contains("www.youtube.com/?v=")) createdLink = createdLink.Substring(createdLink.ToLower().IndexOf("www.youtube.com/?v=") + 19);
            else if(createdLink.ToLower().Contains("www.youtube.com/embed/")) createdLink = createdLink.Substring(createdLink.ToLower().IndexOf("www.youtube.com/embed/") + 22);
            

            // Besides the query separators, the ID is passed through removeBeginningWith_First
            // with quote, backslash and '<', the characters that can follow a link inside HTML or
            // script text.
            createdLink = removeBeginningWith_First(createdLink, "&");
            createdLink = removeBeginningWith_First(createdLink, "?");
            createdLink = removeBeginningWith_First(createdLink, "\"");
            createdLink = removeBeginningWith_First(createdLink, "'");
            createdLink = removeBeginningWith_First(createdLink, "\\");
            createdLink = removeBeginningWith_First(createdLink, "<");
            createdLink = "http://www.youtube.com/watch?v=" + createdLink;

            return createdLink;
        }
        /// <summary>
        /// Returns a URL only if the stored downloadQuality is exactly one of the available IDs;
        /// there is no fallback here, and "" means no match. setAvailableDownloadQuality replaces
        /// an unavailable choice with an available one.
        /// </summary>
        public override string getDownloadLink(videoInfoStruct info)
        {
            List<int> availableQualityIDs = getAvailableDownloadQualitysIds(info);
            if (availableQualityIDs.Count > 0)
            {
                if (info.downloadQuality == downloadQualityStruct.HD4096.qualityID && availableQualityIDs.Contains(downloadQualityStruct.HD4096.qualityID)) return downloadQualityStruct.HD4096.getDownloadLink(info);
                else if (info.downloadQuality == downloadQualityStruct.HD1080.qualityID && availableQualityIDs.Contains(downloadQualityStruct.HD1080.qualityID))   return downloadQualityStruct.HD1080.getDownloadLink(info);
                else if (info.downloadQuality == downloadQualityStruct.HD720.qualityID && availableQualityIDs.Contains(downloadQualityStruct.HD720.qualityID))     return downloadQualityStruct.HD720.getDownloadLink(info);
                else if (info.downloadQuality == downloadQualityStruct.HQ480.qualityID && availableQualityIDs.Contains(downloadQualityStruct.HQ480.qualityID))     return downloadQualityStruct.HQ480.getDownloadLink(info);
                else if (info.downloadQuality == downloadQualityStruct.L240.qualityID && availableQualityIDs.Contains(downloadQualityStruct.L240.qualityID))      return downloadQualityStruct.L240.getDownloadLink(info);
                else if (info.downloadQuality == downloadQualityStruct.Default360.qualityID && availableQualityIDs.Contains(downloadQualityStruct.Default360.qualityID)) return downloadQualityStruct.Default360.getDownloadLink(info);
                else return "";

            }
            else return "";
        }
        
        /// <summary>
        /// Describes one known download format. Its qualityID is the numeric key that appears as
        /// the ID half of each pair in downloadVideoLinkSource.
        /// </summary>
        public struct downloadQualityStruct
        {
            /// <summary>
            /// nullDQ has every field at its default (qualityID 0, strings null) and serves as the
            /// "not found" result. Lookups are compared against it by qualityID.
            /// </summary>
            public static downloadQualityStruct nullDQ = new downloadQualityStruct();
            public static downloadQualityStruct HD4096 = new downloadQualityStruct(38, "4096p", "High Definition", "MP4", "H.264", "4096x3072", "", "AAC", "Stereo", "44100");
            public static downloadQualityStruct HD1080 = new downloadQualityStruct(37, "1080p", "High Definition", "MP4", "H.264", "1920x1080", "3.5-5", "AAC", "Stereo", "44100");
            public static downloadQualityStruct HD720 = new downloadQualityStruct(22, "720p", "High Definition", "MP4", "H.264", "1280x720", "2", "AAC", "Stereo", "44100");
            public static downloadQualityStruct HQ480 = new downloadQualityStruct(35, "480p", "High Quality", "FLV", "H.264", "854x480", "0.8-1", "AAC", "Stereo", "44100");
            public static downloadQualityStruct Default360 = new downloadQualityStruct(34, "360p", "Medium Quality", "FLV", "H.264", "640x360", "0.5", "AAC", "Stereo", "44100");
            public static downloadQualityStruct L240 = new downloadQualityStruct(5, "240p", "Low Quality", "FLV", "H.263", "320x240", "0.25", "MP3", "Mono-Stereo", "22050");

            public int qualityID;
            public string qualityName;
            public string description;
            public string defaultFormat;
            public string videoEncoding;
            public string videoResolution;
            public string videoBitrate;
            public string audioEncoding;
            public string audioChannels;
            public string audioSamplingRate;
            /// <summary>
            /// The constructor is private, so filled entries come only from the static table.
            /// Outside code can still get an empty value through the default constructor.
            /// </summary>
            private downloadQualityStruct(int qualityID, string qualityName, string description, string defaultFormat, string videoEncoding, string videoResolution, string videoBitrate, string audioEncoding, string audioChannels, string audioSamplingRate)
            {
                this.qualityID = qualityID;
                this.qualityName = qualityName;
                this.description = description;
                this.audioChannels = audioChannels;
                this.audioEncoding = audioEncoding;
                this.audioSamplingRate = audioSamplingRate;
                this.defaultFormat = defaultFormat;
                this.videoBitrate = videoBitrate;
                this.videoEncoding = videoEncoding;
                this.videoResolution = videoResolution;

            }
            /// <summary>
            /// Lists the six known formats from highest to lowest resolution; a new list is built
            /// on each call.
            /// </summary>
            public static List<downloadQualityStruct> getDownloadQualitysList()
            {
                List<downloadQualityStruct> downloadQualityStructs = new List<downloadQualityStruct>();
                downloadQualityStructs.Add(downloadQualityStruct.HD4096);
                downloadQualityStructs.Add(downloadQualityStruct.HD1080);
                downloadQualityStructs.Add(downloadQualityStruct.HD720);
                downloadQualityStructs.Add(downloadQualityStruct.HQ480);
                downloadQualityStructs.Add(downloadQualityStruct.Default360);
                downloadQualityStructs.Add(downloadQualityStruct.L240);
                return downloadQualityStructs;
            }

            /// <summary>
            /// The name match is case-insensitive ("720P" finds HD720). Unknown names give nullDQ,
            /// and a null name throws at ToLower.
            /// </summary>
            public static downloadQualityStruct getDownloadQualityFromName(string downloadQuality)
            {
                switch (downloadQuality.ToLower())
                {
                    case "4096p": return HD4096;
                    case "1080p": return HD1080;
                    case "720p": return HD720;
                    case "480p": return HQ480;
                    case "360p": return Default360;
                    case "240p": return L240;
                    default: return nullDQ;
                }
            }
            /// <summary>
            /// Maps the numeric keys from the scraped format map to table entries; any other number
            /// gives nullDQ.
            /// </summary>
            public static downloadQualityStruct getDownloadQualityFromId(int downloadQuality)
            {
                switch (downloadQuality)
                {
                    case 38: return HD4096;
                    case 37: return HD1080;
                    case 22: return HD720;
                    case 35: return HQ480;
                    case 34: return Default360;
                    case 5: return L240;
                    default: return nullDQ;
                }
            }
            /// <summary>
            /// Builds one line per field, each ending in Environment.NewLine. The description value
            /// is used directly as the translation key, while the other lines use fixed label keys.
            /// </summary>
            public string getDownloadQualityInformation(TranslatorFull translate)
            {
                string tempInfo = "";
                tempInfo = tempInfo + translate.translateDownloadQualityInformation("quality") +": "+ qualityName + Environment.NewLine;
                tempInfo = tempInfo + translate.translateDownloadQualityInformation(description) + Environment.NewLine;
                tempInfo = tempInfo + translate.translateDownloadQualityInformation("default format") + ": " + defaultFormat + Environment.NewLine;
                tempInfo = tempInfo + translate.translateDownloadQualityInformation("video encoding") + ": " + videoEncoding + Environment.NewLine;
                tempInfo = tempInfo + translate.translateDownloadQualityInformation("video resolution") + ": " + videoResolution + Environment.NewLine;
                tempInfo = tempInfo + translate.translateDownloadQualityInformation("video bitrate") + ": " + videoBitrate + Environment.NewLine;
                tempInfo = tempInfo + translate.translateDownloadQualityInformation("audio encoding") + ": " + audioEncoding + Environment.NewLine;
                tempInfo = tempInfo + translate.translateDownloadQualityInformation("audio channels") + ": " + audioChannels + Environment.NewLine;
                tempInfo = tempInfo + translate.translateDownloadQualityInformation("audio sampling rate") + ": " + audioSamplingRate + Environment.NewLine;


                return tempInfo;
            }
            /// <summary>
            /// Scans the pairs in steps of two and returns the URL after the first ID equal to this
            /// entry's qualityID, or "" if none matches. A non-numeric ID, or an ID with no URL
            /// after it, throws inside the try. That entry is logged and skipped.
            /// </summary>
            public string getDownloadLink(videoInfoStruct info)
            {
                if (info.downloadVideoLinkSource != "")
                {
                    String[] linkSplit = info.downloadVideoLinkSource.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < linkSplit.Length; i += 2)
                    {
                        try
                        {
                            if (System.Convert.ToInt32(linkSplit[i]) == this.qualityID)
                            {
                                return linkSplit[i + 1];
                            }
                        }
                        catch (Exception fe)
                        {
                            LogFile.writeLogFile(fe.Message, "get available download qualitys link for: " + linkSplit[i]);
                        }
                    }

                }
                return "";
            }
        }
        /// <summary>
        /// Collects, in source order, every known ID in the flattened pairs, including repeats.
        /// Unknown IDs are dropped. Because the try wraps the whole loop, one non-numeric ID stops
        /// the scan, which is logged, and the IDs found so far are still returned.
        /// </summary>
        public static List<int> getAvailableDownloadQualitysIds(videoInfoStruct info)
        {
            List<int> qualitys = new List<int>();
            if (info.downloadVideoLinkSource != null && info.downloadVideoLinkSource != "")
            {
                string[] videoLinkSource = info.downloadVideoLinkSource.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    for (int i = 0; i < videoLinkSource.Length; i += 2)
                    {
                        if (downloadQualityStruct.getDownloadQualityFromId(System.Convert.ToInt32(videoLinkSource[i])).qualityID != downloadQualityStruct.nullDQ.qualityID)qualitys.Add(System.Convert.ToInt32(videoLinkSource[i]));
                    }
                }
                catch (Exception ex)
                {
                    LogFile.writeLogFile("download link source: " + info.downloadVideoLinkSource + Environment.NewLine + ex.Message, "get available download qualitys");
                }
            }

            return qualitys;
        }
        /// <summary>
        /// Works like getAvailableDownloadQualitysIds, but returns table entries instead of IDs, so
        /// both give the same order and stop at the same bad entry.
        /// </summary>
        public static List<downloadQualityStruct> getAvailableDownloadQualitys(videoInfoStruct info)
        {
            List<downloadQualityStruct> qualitys = new List<downloadQualityStruct>();
            if (info.downloadVideoLinkSource != null && info.downloadVideoLinkSource != "")
            {
                string[] videoLinkSource = info.downloadVideoLinkSource.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    for(int i = 0; i <  videoLinkSource.Length; i+=2)
                    {
                        if (downloadQualityStruct.getDownloadQualityFromId(System.Convert.ToInt32(videoLinkSource[i])).qualityID != downloadQualityStruct.nullDQ.qualityID)qualitys.Add(downloadQualityStruct.getDownloadQualityFromId(System.Convert.ToInt32( videoLinkSource[i])));
                    }
                }
                catch (Exception ex)
                {
                    LogFile.writeLogFile("download link source: " + info.downloadVideoLinkSource + Environment.NewLine + ex.Message, "get available download qualitys");
                }
            }
            
            return qualitys;
        }

        /// <summary>
        /// Keeps the chosen quality if it is available. Otherwise it prefers 360p, and failing that
        /// takes the first available ID in source order; for example, with [22, 5] and 37
        /// requested, the result is 22. With nothing available, info is returned unchanged.
        /// </summary>
        public static videoInfoStruct setAvailableDownloadQuality(videoInfoStruct info)
        {
            List<int> availableQualitys = getAvailableDownloadQualitysIds(info);
            if (availableQualitys.Count > 0)
            {
                if (!availableQualitys.Contains(info.downloadQuality))
                {
                    if (availableQualitys.Contains(downloadQualityStruct.Default360.qualityID)) info.downloadQuality = VideoDownloadYouTube.downloadQualityStruct.Default360.qualityID;
                    else info.downloadQuality = availableQualitys[0];
                }
            }
            return info;
        }


    }//VideoDownloadYouTube Class
}//Namespace
