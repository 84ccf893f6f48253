/*
 * Turns video metadata into a file name for a download. The slots of four components (title, video
 * ID, timestamp, user name) are loaded from and saved to Settings.ini. setFileNameingComponents
 * fills each component's text after passing every character through a replacement table.
 * createfileName then joins the components in slot order with underscores. When overwriting is off
 * it adds a counter until no matching file exists, and when no component is placed it falls back
 * to a counted youTubeVideo name.
 */
namespace Tube_Downloader
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;

    public class FileNaming
    {
        public fileNameComponent title;
        public fileNameComponent videoId;
        public fileNameComponent timestamp;
        public fileNameComponent userName;

        /// <summary>
        /// name holds the cleaned text and pozition its 1-based slot, with 0 leaving the component
        /// out; createfileName indexes four slots, so values outside 0 to 4 throw there.
        /// </summary>
        public struct fileNameComponent
        {
            public string name;
            public int pozition;
        }

        /// <summary>
        /// Pairs a character code with the character written in its place.
        /// </summary>
        public struct charItem
        {
            public char correctChar;
            public int code;
            public charItem(char correctChar, int code)
            {
                this.correctChar = correctChar; this.code = code;
            }
        }

        /// <summary>
        /// Built once in the constructor; correctChar scans it in order, so the first entry with a
        /// matching code wins.
        /// </summary>
        private List<charItem> charDecoderList;

        /// <summary>
        /// Returns the table's replacement when an entry's code equals c; otherwise any character
        /// above '~' becomes a space and the rest are kept, so 'b' stays 'b' while an unlisted code
        /// above '~' turns into ' '.
        /// </summary>
        private char correctChar(char c)
        {
            foreach (charItem chr in charDecoderList)
                if ((char)chr.code == c) return chr.correctChar;
            if (c > '~') return ' ';
            return c;
        }

        /// <summary>
        /// Fills the replacement table, mapping ranges and single codes to plain letters; the last
        /// entries map further codes to '\'', '=', '(', ')' or a space.
        /// </summary>
        public FileNaming()
        {
            charDecoderList = new List<charItem>();
            for (int i = 0xc0; i <= 0xc6; i++) charDecoderList.Add(new charItem('A', i));
            charDecoderList.Add(new charItem('A', 0x0104));
            charDecoderList.Add(new charItem('C', 0x00c7));
            charDecoderList.Add(new charItem('C', 0x010c));
            for (int i = 0xc8; i <= 0xcb; i++) charDecoderList.Add(new charItem('E', i));
            charDecoderList.Add(new charItem('E', 0x0118));
            charDecoderList.Add(new charItem('E', 0x011a));
            for (int i = 0xcc; i <= 0xcf; i++) charDecoderList.Add(new charItem('I', i));
            charDecoderList.Add(new charItem('N', 0x00d1));
            for (int i = 0xd2; i <= 0xd6; i++) charDecoderList.Add(new charItem('O', i));
            for (int i = 0xd9; i <= 0xdc; i++) charDecoderList.Add(new charItem('U', i));
            charDecoderList.Add(new charItem('U', 0x016e));
            charDecoderList.Add(new charItem('Y', 0x00dd));
            for (int i = 0xe0; i <= 0xe6; i++) charDecoderList.Add(new charItem('a', i));
            charDecoderList.Add(new charItem('a', 0x0105));
            charDecoderList.Add(new charItem('c', 0xe7));
            charDecoderList.Add(new charItem('c', 0x010d));
            for (int i = 0xe8; i <= 0xeb; i++) charDecoderList.Add(new charItem('e', i));
            charDecoderList.Add(new charItem('e', 0x0119));
            charDecoderList.Add(new charItem('e', 0x011b));
            for (int i = 0xec; i <= 0xef; i++) charDecoderList.Add(new charItem('i', i));
            charDecoderList.Add(new charItem('n', 0xf1));
            for (int i = 0xf2; i <= 0xf6; i++) charDecoderList.Add(new charItem('o', i));
            for (int i = 0xf9; i <= 0xfc; i++) charDecoderList.Add(new charItem('u', i));
            charDecoderList.Add(new charItem('u', 0x016f));
            charDecoderList.Add(new charItem('y', 0xfd));
            charDecoderList.Add(new charItem('y', 0xff));
            charDecoderList.Add(new charItem('d', 0x010f));
            charDecoderList.Add(new charItem('t', 0x0165));
            charDecoderList.Add(new charItem('L', 0x0139));
            charDecoderList.Add(new charItem('l', 0x013a));
            charDecoderList.Add(new charItem('N', 0x0147));
            charDecoderList.Add(new charItem('n', 0x0148));
            charDecoderList.Add(new charItem('R', 0x0154));
            charDecoderList.Add(new charItem('R', 0x0158));
            charDecoderList.Add(new charItem('r', 0x0155));
            charDecoderList.Add(new charItem('r', 0x0159));
            charDecoderList.Add(new charItem('S', 0x0160));
            charDecoderList.Add(new charItem('s', 0x0161));
            charDecoderList.Add(new charItem('Z', 0x017d));
            charDecoderList.Add(new charItem('z', 0x017e));
            charDecoderList.Add(new charItem('\'', 0x0022));
            charDecoderList.Add(new charItem('=', 0x3a));
            charDecoderList.Add(new charItem(' ', 0x2a));
            charDecoderList.Add(new charItem(' ', 0x2f));
            charDecoderList.Add(new charItem(' ', 0x5c));
            charDecoderList.Add(new charItem(' ', 0x7c));
            charDecoderList.Add(new charItem('(', 0x3c));
            charDecoderList.Add(new charItem(')', 0x3e));
            charDecoderList.Add(new charItem(' ', 0x3f));
        }

        /// <summary>
        /// Clears all four names and loads their positions from the File Name section of
        /// Settings.ini in the startup folder; names stay empty until setFileNameingComponents
        /// runs.
        /// </summary>
        public void initializeFromSettingsFile()
        {
            title.name = "";
            title.pozition = Settings.ReadInteger(Application.StartupPath + "\\Settings.ini", "File Name", "Title Pozition", 0);
            videoId.name = "";
            videoId.pozition = Settings.ReadInteger(Application.StartupPath + "\\Settings.ini", "File Name", "Video ID Pozition", 0);
            timestamp.name = "";
            timestamp.pozition = Settings.ReadInteger(Application.StartupPath + "\\Settings.ini", "File Name", "Timestamp Pozition", 0);
            userName.name = "";
            userName.pozition = Settings.ReadInteger(Application.StartupPath + "\\Settings.ini", "File Name", "User Name Pozition", 0);
            // With every position 0 the title takes slot 1, so the generated name has at least one
            // component.
            if ((title.pozition == 0) && (timestamp.pozition == 0) && (videoId.pozition == 0) && (userName.pozition == 0)) title.pozition = 1;
        }

        /// <summary>
        /// Stores the four positions under the same keys initializeFromSettingsFile reads; names
        /// are not saved.
        /// </summary>
        public void writeToSettingsFile()
        {
            Settings.WriteInteger(Application.StartupPath + "\\Settings.ini", "File Name", "Title Pozition", title.pozition);
            Settings.WriteInteger(Application.StartupPath + "\\Settings.ini", "File Name", "Video ID Pozition", videoId.pozition);
            Settings.WriteInteger(Application.StartupPath + "\\Settings.ini", "File Name", "Timestamp Pozition", timestamp.pozition);
            Settings.WriteInteger(Application.StartupPath + "\\Settings.ini", "File Name", "User Name Pozition", userName.pozition);
        }

        /// <summary>
        /// testFolder and testExtension serve only the existence checks; the returned name carries
        /// neither folder nor extension.
        /// </summary>
        public string createfileName(string testFolder, string testExtension, bool overwrite)
        {
            List<string> fileNameComponents = new List<string>();
            string testName = "";
            int p;

// create the file name components
            for (p = 0; p < 4; p++) fileNameComponents.Add("");
            // Each placed component goes to slot pozition - 1 with a trailing underscore; two
            // components sharing a position leave only the later one, and a placed component with
            // an empty name still adds '_'.
            if (title.pozition != 0) fileNameComponents[title.pozition - 1] = title.name + "_";
            if (videoId.pozition != 0) fileNameComponents[videoId.pozition - 1] = videoId.name + "_";
            if (timestamp.pozition != 0) fileNameComponents[timestamp.pozition - 1] = timestamp.name + "_";
            if (userName.pozition != 0) fileNameComponents[userName.pozition - 1] = userName.name + "_";

// build up the file name string from file name components
            foreach (string component in fileNameComponents) testName = testName + component;

// if has components exit with file name made from the components
            if ((testName.Length > 0) && (overwrite == true)) return testName.Remove(testName.Length - 1);

// if has name components but cannot overwrite
            if (((testName.Length > 0) && (overwrite == false)))
            {
                // Example: title 'Clip' in slot 1 and video ID 'abc' in slot 2 give 'Clip_abc_',
                // trimmed to 'Clip_abc'; the overwrite branch above returns that same trimmed text
                // without touching the folder.
                testName = testName.Remove(testName.Length - 1);
                p = 0;
                string fileName = testFolder + "\\" + testName + "." + testExtension.ToLower();
                // Tries name.ext, then name_1.ext, name_2.ext and so on, with the extension
                // lower-cased, until a path is free; p ends as that counter.
                while (System.IO.File.Exists(fileName))
                {
                    p++;
                    fileName = testFolder + "\\" + testName + "_" + p.ToString() + "." + testExtension.ToLower();
                }
                // p is still 0 when the unsuffixed name was free, so no suffix is added.
                if (p == 0) return testName;
                return testName + "_" + p.ToString();
            }

// no name components file name is youTubeVideo with counter
            p = 1;
            string videoFileNameStr;
            do
            {
                // Reached only when no component is placed; p++ runs after p is read, so testName
                // matches the path just checked, e.g. with youTubeVideo_1 present and
                // youTubeVideo_2 absent the result is youTubeVideo_2.
                videoFileNameStr = testFolder + "\\youTubeVideo_" + p.ToString() + "." + testExtension.ToLower();
                testName = "youTubeVideo_" + p++.ToString();

            } while (System.IO.File.Exists(videoFileNameStr)) ;
            return testName;
        }

        /// <summary>
        /// Gives an empty string for null, otherwise maps each character through correctChar one
        /// for one, so the length is unchanged.
        /// </summary>
        private string correctFileNamingComponent(string comp)
        {
            string str = "";
            if (comp != null)
            {
                char[] charArr =comp.ToCharArray();

                foreach (char ch in charArr)
                {
                    str += correctChar(ch);
                }
            }
            return str;
        }

        /// <summary>
        /// Sets only the four names, leaving positions as they are; call it after the positions are
        /// set and before createfileName.
        /// </summary>
        public void setFileNameingComponents(VideoDownload.videoInfoStruct info)
        {
            title.name = correctFileNamingComponent(info.videoTitle);
            videoId.name = correctFileNamingComponent(info.videoID);
            timestamp.name = correctFileNamingComponent(info.videoTimestamp);
            userName.name = correctFileNamingComponent(info.videoUserName);
        }
    }
}
