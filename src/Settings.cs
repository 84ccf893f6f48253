/*
 * Loads and saves the program's options in a Settings.ini file in the startup folder, through a
 * native INI library called by P/Invoke. Creating a Settings reads the file at once, so every
 * public field is set from a stored value or a default, and out-of-range values are replaced by
 * defaults. The caller changes fields and then calls writeConfigurationFile to store them under
 * the same sections and keys. Both reading and writing copy the log options to LogFile's static
 * fields, and both hand file-name options to FileNaming's own read and write methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Tube_Downloader;

namespace Tube_Downloader
{
    /// <summary>
    /// Handling all the program's options
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Quality id, kept on load only if it maps to an entry of VideoDownloadYouTube's quality
        /// list, otherwise replaced by the Default360 id.
        /// </summary>
        public int downloadQuality;
        public string downloadFolder;
        /// <summary>
        /// Code such as the default "Q4"; on load it is kept only if the translator returns
        /// non-empty text for it.
        /// </summary>
        public string convertQuality;
        /// <summary>
        /// Code such as the default "F1", checked against the translator like convertQuality.
        /// </summary>
        public string convertFormat;
        public bool iexploreLinks;
        public bool firefoxLinks;
        /// <summary>
        /// Built from the "Language" key (default "eng"); its lang value is what gets written back.
        /// </summary>
        public TranslatorFull translate;
        public FileNaming fileName;
        public bool useLogFiles;
        public int eraseLogFilesOlder;
        public bool overwrite;
        public bool checkUpdatesAtStartup;
        public bool getMainYouTubeLink;
        public GetBrowserLinksOptions browserOptions;

        /// <summary>
        /// Only Maximized or Normal are loaded; any other stored text, Minimized included, becomes
        /// Normal.
        /// </summary>
        public FormWindowState formStartState;
        public int formStartHeight;
        public int formStartWidth;
        public int formStartXLocation;
        public int formStartYLocation;
        /// <summary>
        /// Stored text other than "Horizontal" loads as Vertical.
        /// </summary>
        public Orientation listsStartSplitterOrientation;
        public int listsStartSplitterDistance;
        /// <summary>
        /// One entry per well-formed line of the "Columns" section, in the order the library
        /// returns them.
        /// </summary>
        public List<columnData> listsStartColumns;

		#region INI Lib Dll Interfaces

		/* *************************************
		 *     Class with external methods     *	
		 ***************************************/
	
		[DllImport("Library\\INILib", CallingConvention = CallingConvention.StdCall)]
		public static extern string ReadString(string ini, string Section, string Ident, string DefaultValue);
		/// <summary>
		/// Every import takes the INI file path first, then section and key, and resolves the
		/// library relative to "Library".
		/// </summary>
		[DllImport("Library\\INILib", CallingConvention = CallingConvention.StdCall)]
		public static extern void WriteString(string ini, string Section, string Ident, string ConstantValue);
		
		/// <summary>
		/// The default is returned when the key is missing.
		/// </summary>
		[DllImport("Library\\INILib", CallingConvention = CallingConvention.StdCall)]
		public static extern int ReadInteger(string ini, string Section, string Ident, int DefaultValue);
		[DllImport("Library\\INILib", CallingConvention = CallingConvention.StdCall)]
		public static extern void WriteInteger(string ini, string Section, string Ident, int ConstantValue);
		
		/// <summary>
		/// Returns the section's lines as one CRLF-separated string; the Array helpers below split
		/// it.
		/// </summary>
		[DllImport("Library\\INILib", CallingConvention = CallingConvention.StdCall)]
		public static extern string ReadSectionValues(string ini, string Section);

        /// <summary>
        /// Returns section names as one CRLF-separated string.
        /// </summary>
        [DllImport("Library\\INILib", CallingConvention = CallingConvention.StdCall)]
        public static extern string ReadSections(string ini);

        /// <summary>
        /// Returns one CRLF-separated string for the section, split by ReadSectionArray.
        /// </summary>
        [DllImport("Library\\INILib", CallingConvention = CallingConvention.StdCall)]
        public static extern string ReadSection(string ini, string Section);

        /// <summary>
        /// Splits on CRLF and drops empty pieces, so blank lines vanish and an empty result gives
        /// an empty array; for the Columns section each item looks like "Title=120 0".
        /// </summary>
        public static string[] ReadSectionValuesArray(string ini, string Section)
        {
            return ReadSectionValues(ini, Section).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Same CRLF split as ReadSectionValuesArray, applied to the section-name list.
        /// </summary>
        public static string[] ReadSectionsArray(string ini)
        {
            return ReadSections(ini).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Same CRLF split, applied to one section's contents.
        /// </summary>
        public static string[] ReadSectionArray(string ini, string Section)
        {
            return ReadSection(ini, Section).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }
		#endregion

        /// <summary>
        /// Reading in the constructor means a new instance always reflects the file as it is now,
        /// not any unsaved changes of another instance.
        /// </summary>
        public Settings()
        {
            readConfigurationFile();
        }

        public void readConfigurationFile()
        {
            // Must be created first, because the convert quality and format checks below call into
            // it.
            translate = new TranslatorFull(ReadString(Application.StartupPath + @"\Settings.ini", "Settings", "Language", "eng"));
            downloadFolder = ReadString(Application.StartupPath + @"\Settings.ini", "Settings", "Download Folder", Application.StartupPath);
            // A stored folder that no longer exists falls back to the startup folder.
            if (!System.IO.Directory.Exists(downloadFolder)) downloadFolder = Application.StartupPath;
            downloadQuality = ReadInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Download Quality", VideoDownloadYouTube.downloadQualityStruct.Default360.qualityID);
            // The id is turned back into a quality entry and looked up in the list; an unknown id
            // resets to the 360 default.
            if (!VideoDownloadYouTube.downloadQualityStruct.getDownloadQualitysList().Contains(VideoDownloadYouTube.downloadQualityStruct.getDownloadQualityFromId(downloadQuality))) downloadQuality = VideoDownloadYouTube.downloadQualityStruct.Default360.qualityID; 
            convertQuality = ReadString(Application.StartupPath + @"\Settings.ini", "Settings", "Convert Quality", "Q4");
            if (translate.translateQuality(convertQuality).Length == 0) convertQuality = "Q4";
            convertFormat = ReadString(Application.StartupPath + @"\Settings.ini", "Settings", "Convert Format", "F1");
            if (translate.translateFormat(convertFormat).Length == 0) convertFormat = "F1";

            // Any non-zero value loads as true, while writing stores only 1 or 0.
            if (ReadInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Internet Explorer Links", 0) == 0) iexploreLinks = false;
            else iexploreLinks = true;
            if (ReadInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Firefox Links", 0) == 0) firefoxLinks = false;
            else firefoxLinks = true;

            fileName = new FileNaming();
            // File naming keeps its own keys and reads them itself.
            fileName.initializeFromSettingsFile();
            if (ReadInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Use Log Files", 0) == 0) useLogFiles = false;
            else useLogFiles = true;
            eraseLogFilesOlder = ReadInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Erase Log Files Older", 0);
            // LogFile keeps static copies, so later changes to this instance reach LogFile only on
            // the next read or write.
            LogFile.useLogFiles = useLogFiles;
            LogFile.eraseLogFilesOlder = eraseLogFilesOlder;

            if (ReadInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Overwrite", 0) == 0) overwrite = false;
            else overwrite = true;

            // Default is 1 and only exactly 1 means true here, so a stored 2 loads as false,
            // unlike the non-zero rule above.
            if (ReadInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Check Updates at Startup", 1) == 1) checkUpdatesAtStartup = true;
            else checkUpdatesAtStartup = false;

            if (ReadInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Get Main YouTube Link", 1) == 1) getMainYouTubeLink = true;
            else getMainYouTubeLink = false;

            // Compared with the enum member names exactly; unknown or differently cased text loads
            // as All.
            string firstBrowserLinksOption = ReadString(Application.StartupPath + @"\Settings.ini", "Settings", "Get Browser Links Option", GetBrowserLinksOptions.All.ToString());
            if (firstBrowserLinksOption == GetBrowserLinksOptions.Main.ToString()) browserOptions = GetBrowserLinksOptions.Main;
            else if (firstBrowserLinksOption == GetBrowserLinksOptions.YouTube.ToString()) browserOptions = GetBrowserLinksOptions.YouTube;
            else browserOptions = GetBrowserLinksOptions.All;

            string winStatus = ReadString(Application.StartupPath + @"\Settings.ini", "Form Start", "formState", FormWindowState.Normal.ToString());
            if (FormWindowState.Maximized.ToString() == winStatus) formStartState = FormWindowState.Maximized;
            else formStartState = FormWindowState.Normal;
            // Size defaults are 600 high and 590 wide; the X and Y keys and the splitter distance
            // default to -1 when missing.
            formStartHeight = ReadInteger(Application.StartupPath + @"\Settings.ini", "Form Start", "formH", 600);
            formStartWidth = ReadInteger(Application.StartupPath + @"\Settings.ini", "Form Start", "formW", 590);
            formStartXLocation = ReadInteger(Application.StartupPath + @"\Settings.ini", "Form Start", "formX", -1);
            formStartYLocation = ReadInteger(Application.StartupPath + @"\Settings.ini", "Form Start", "formY", -1);
            if (ReadString(Application.StartupPath + @"\Settings.ini", "Form Start", "Lists Splitter Orientation", Orientation.Horizontal.ToString()) == Orientation.Horizontal.ToString()) listsStartSplitterOrientation = Orientation.Horizontal;
            else listsStartSplitterOrientation = Orientation.Vertical;
            listsStartSplitterDistance = ReadInteger(Application.StartupPath + @"\Settings.ini", "Form Start", "Lists Splitter Distance", -1);
            // Each item is "name=length position", written in that form by writeConfigurationFile.
            string[] columns = Settings.ReadSectionValuesArray(Application.StartupPath + @"\Settings.ini", "Columns");
            listsStartColumns = new List<columnData>();
            foreach (string column in columns)
            {
                try
                {
                    // For "Title=120 0" this gives name "Title", length 120, position 0. Only the
                    // text between the first and a second '=' is used. A line without '=', with
                    // fewer than two space-separated parts or with non-numeric parts throws and is
                    // skipped by the empty catch.
                    listsStartColumns.Add(new columnData(column.Split('=')[0], Convert.ToInt32(column.Split('=')[1].Split(' ')[0]), Convert.ToInt32(column.Split('=')[1].Split(' ')[1])));
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Writes each field to the same section and key it is read from, so a later read restores
        /// the same values.
        /// </summary>
        public void writeConfigurationFile()
        {
            WriteString(Application.StartupPath + @"\Settings.ini", "Settings", "Download Folder", downloadFolder);
            WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Download Quality", downloadQuality);
            WriteString(Application.StartupPath + @"\Settings.ini", "Settings", "Convert Quality", convertQuality);
            WriteString(Application.StartupPath + @"\Settings.ini", "Settings", "Convert Format", convertFormat);
            // Stores the language code the translator was built with.
            WriteString(Application.StartupPath + @"\Settings.ini", "Settings", "Language", translate.lang);
            // Booleans are stored as 1 or 0.
            if (iexploreLinks) WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Internet Explorer Links", 1);
            else WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Internet Explorer Links", 0);
            if (firefoxLinks) WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Firefox Links", 1);
            else WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Firefox Links", 0);
            // File naming writes its own keys.
            fileName.writeToSettingsFile();
          
            if (useLogFiles) WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Use Log Files", 1);
            else WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Use Log Files", 0);
            WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Erase Log Files Older", eraseLogFilesOlder);
            // Writing also refreshes LogFile's static copies, so changes to the log fields take
            // effect even before the next read.
            LogFile.useLogFiles = useLogFiles;
            LogFile.eraseLogFilesOlder = eraseLogFilesOlder;

            if (overwrite) WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Overwrite", 1);
            else WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Overwrite", 0);

            if (checkUpdatesAtStartup) WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Check Updates at Startup", 1);
            else WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Check Updates at Startup", 0);

            if (getMainYouTubeLink) WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Get Main YouTube Link", 1);
            else WriteInteger(Application.StartupPath + @"\Settings.ini", "Settings", "Get Main YouTube Link", 0);

            // Enum name written as text, matching the name comparison used when reading.
            WriteString(Application.StartupPath + @"\Settings.ini", "Settings", "Get Browser Links Option", browserOptions.ToString());

            // Written as the enum name; reading turns anything but "Maximized" into Normal.
            WriteString(Application.StartupPath + @"\Settings.ini", "Form Start", "formState", formStartState.ToString());
            WriteInteger(Application.StartupPath + @"\Settings.ini", "Form Start", "formH", formStartHeight);
            WriteInteger(Application.StartupPath + @"\Settings.ini", "Form Start", "formW", formStartWidth);
            WriteInteger(Application.StartupPath + @"\Settings.ini", "Form Start", "formX", formStartXLocation);
            WriteInteger(Application.StartupPath + @"\Settings.ini", "Form Start", "formY", formStartYLocation);
            WriteString(Application.StartupPath + @"\Settings.ini", "Form Start", "Lists Splitter Orientation", listsStartSplitterOrientation.ToString());
            WriteInteger(Application.StartupPath + @"\Settings.ini", "Form Start", "Lists Splitter Distance", listsStartSplitterDistance);
            // Each column is stored under its name as "length position", the format parsed back on
            // read; two columns with the same name share one key, and the last written wins.
            foreach (columnData column in listsStartColumns)
            {
                WriteString(Application.StartupPath + @"\Settings.ini", "Columns", column.name, column.length + " " + column.position);
            }
        }
        /// <summary>
        /// Which browser links to collect; stored in the file by member name.
        /// </summary>
        public enum GetBrowserLinksOptions
        {
            All,
            YouTube,
            Main
        }

        /// <summary>
        /// A list column's name, length and position, as kept in the "Columns" section.
        /// </summary>
        public struct columnData
        {
            public string name;
            public int length;
            public int position;

            public columnData(string name, int length, int position)
            {
                this.name = name;
                this.length = length;
                this.position = position;
            }
        }
    }
}
