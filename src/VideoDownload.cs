/*
 * Downloads a video from a web site, saves it to disk and can convert it through the native
 * DffmpegLib library, while subclasses supply the site-specific link parsing. Static helpers also
 * collect the addresses shown in open Firefox and Internet Explorer windows by walking their
 * accessibility trees through user32 and oleacc. A caller fills a videoInfoStruct and calls
 * Download, which writes the file at getDownloadConvertFilePathWithExtension; Convert then reads
 * that same path. Progress goes out through the downloadProgress, convertMessage and
 * convertProgress delegates, which are invoked without null checks and so must be set before those
 * calls. stopDownload and stopConvert let another caller interrupt each step.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Web;
using System.IO;
using System.Net;
using System.Diagnostics;
using Accessibility;

namespace Tube_Downloader
{
    /// <summary>
    /// Base class for site downloaders: the abstract members hold the site-specific parsing, and
    /// the concrete download, conversion and browser-scanning code calls them.
    /// </summary>
    public abstract class VideoDownload
    {
        /// <summary>
        /// Fixed character capacity for every ByValTStr string in SOptions, so each such field is
        /// marshalled as an inline buffer of this size and longer values are cut to fit.
        /// </summary>
        private const int StructStringSize = 500;

        /// <summary>
        /// Size of the buffer for each Read call in Download, and so the largest chunk written per
        /// loop pass; it is read when Download allocates the buffer, so a change applies from the
        /// next download.
        /// </summary>
        public int bytesPerRead = 1024;
        /// <summary>
        /// Polled on every pass of the Download loop so another caller can cancel; Download resets
        /// it to false on entry, so setting it before the call has no effect.
        /// </summary>
        public bool stopDownload = false;
        /// <summary>
        /// Seconds of conversion accumulated across iConvertProgress callbacks; Convert resets it
        /// to zero before each native conversion. Download uses its own local of the same name, not
        /// this field.
        /// </summary>
        private double totalTime = 0;
        /// <summary>
        /// Time of the previous conversion progress callback; iConvertProgress measures the
        /// interval from here and then moves it forward.
        /// </summary>
        private DateTime convertStart;

        /// <summary>
        /// Per-video record passed by value between the site parser, Download and Convert; the file
        /// name, folder, download quality and convert format decide the paths both steps use.
        /// </summary>
        public struct videoInfoStruct
        {
            public string sourceInfo;
            public string downloadVideoLinkSource;
            public int downloadQuality;
            public string videoLink;
            public string videoTitle;
            public string videoTime;
            public string videoID;
            public string videoTimestamp;
            public string videoUserName;
            public long videoSize;
            public Image videoImage;
            public string convertQuality;
            public string convertFormat;
            public bool empty;
            public bool finished;
            public bool error;
            public string fileName;
            public string fileFolder;

            /// <summary>
            /// Resets every field to an empty string, zero, null or false and marks the record as
            /// empty, so a reused value carries nothing over from the previous video.
            /// </summary>
            public void clear()
            {
                sourceInfo = "";
                downloadVideoLinkSource = "";
                downloadQuality = 0;
                videoLink = "";
                videoTime = "";
                videoTitle = "";
                videoTimestamp = "";
                videoID = "";
                videoUserName = "";
                videoSize = 0;
                videoImage = null;
                convertFormat = "";
                convertQuality = "";
                empty = true;
                finished = false;
                error = false;
                fileName = "";
                fileFolder = "";
            }
        }        

        #region functions from user32.dll and oleacc.dll

        /// <summary>
        /// Returns the first top-level window with the given class; getOpenedBrowsersHandles passes
        /// null as the title so that any title matches.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string className, string appName);

        /// <summary>
        /// Used with a zero parent and the previous handle as childAfter to step through the
        /// following top-level windows of the same class.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindowEx(IntPtr parentHandle, IntPtr childAfter, string className, IntPtr windowTitle);

        [DllImport("user32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int GetWindowText(IntPtr hWnd, [MarshalAs(UnmanagedType.LPTStr), Out] StringBuilder lpString, int nMaxCount);

        [DllImport("oleacc.dll")]
        private static extern int AccessibleObjectFromWindow(IntPtr hwnd, uint id, ref Guid iid, [MarshalAs(UnmanagedType.IUnknown), In, Out] ref object ppvObject);
        
        [DllImport("oleacc.dll")]
        private static extern int AccessibleChildren(IAccessible paccContainer, int iChildStart, int cChildren, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2), In, Out] object[] rgvarChildren, out int pcObtained);


        /// <summary>
        /// Wraps the native call in a 128-character buffer, so titles longer than 127 characters
        /// come back cut short; on an exception it returns whatever the buffer already holds, which
        /// may be empty.
        /// </summary>
        private static string GetWindowText(IntPtr hWnd)
        {
            StringBuilder text = new StringBuilder(128);

            try
            {
                GetWindowText(hWnd, text, 128);

                return text.ToString();
            }
            catch (Exception)
            {
                return text.ToString();
            }
        }

        /// <summary>
        /// Gets the accessibility root of a window as IAccessible and returns the native result
        /// code; acc stays null when the call yields no object, and callers check that before
        /// walking the tree.
        /// </summary>
        private static int AccessibleObjectFromWindow(IntPtr hwnd, ref IAccessible acc)
        {
            // Interface ID asked of AccessibleObjectFromWindow; the returned object is cast to
            // IAccessible on the next lines.
            Guid guid = new Guid("{618736e0-3c3d-11cf-810c-00aa00389b71}");

            object acctemp = null;
            // An object ID of 0 asks for the window object itself rather than one of its parts.
            int ret = AccessibleObjectFromWindow(hwnd, 0, ref guid, ref acctemp);

            acc = (IAccessible)acctemp;

            return ret;
        }

        /// <summary>
        /// Lists the direct children of an accessible element that are themselves IAccessible
        /// objects; with no children the list is empty and the native call is skipped.
        /// </summary>
        private static List<IAccessible> GetAccessibleChildren(IAccessible acc)
        {
            int ret;
            List<IAccessible> children = new List<IAccessible>();

            object[] objTemp = null;

            int childCount = acc.accChildCount;

            if (childCount > 0)
            {
                objTemp = new object[childCount];

                // ret receives how many entries were filled in, which can be fewer than
                // accChildCount, so the loop below reads only that many.
                AccessibleChildren(acc, 0, childCount, objTemp, out ret);

                for (int i = 0; i < ret; i++)
                {
                    // Children returned as plain element IDs rather than objects fail this cast
                    // and are dropped, so the walkers only ever see full objects.
                    IAccessible accTemp = objTemp[i] as IAccessible;
                    if (accTemp != null)
                        children.Add(accTemp);
                }
            }

            return children;
        }

#endregion

        #region convert functions from DffmpegLib

        /// <summary>
        /// Runs a native conversion of sourceMovie using the options in opt, reporting text through
        /// convertMessage and numbers through convertProgress; Convert treats a return of 0 as
        /// success.
        /// </summary>
        [DllImport("DffmpegLib", CallingConvention = CallingConvention.StdCall)]
        private static extern int ConvertMovie(int thisDarkness, string sourceMovie, messageConvertProgress convertMessage,
                                        informationConvertProgress convertProgress, int ThreadCount, ref SOptions opt);
        [DllImport("DffmpegLib", CallingConvention = CallingConvention.StdCall)]
        private static extern void StopConvert(messageConvertProgress convertMessage);
        [DllImport("DffmpegLib", CallingConvention = CallingConvention.StdCall)]
        private static extern void PauseConvert(messageConvertProgress convertMessage);
        [DllImport("DffmpegLib", CallingConvention = CallingConvention.StdCall)]
        private static extern void ResumeConvert(messageConvertProgress convertMessage);
        [DllImport("DffmpegLib", CallingConvention = CallingConvention.StdCall)]
        public static extern void InitLib(string ffmpegLibPath, messageConvertProgress convertMessage);
        [DllImport("DffmpegLib", CallingConvention = CallingConvention.StdCall)]
        public static extern void CloseLib(messageConvertProgress convertMessage);

        /// <summary>
        /// Text callback shared with the native library; Convert also calls it directly with
        /// "converting", "converting finish" or an exception message.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void messageConvertProgress(string message);
        /// <summary>
        /// Numeric progress callback from the native conversion, handled by iConvertProgress, which
        /// reads the current size, the current duration and the total output duration.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void informationConvertProgress(int Aindex, int AFrameNumber,
                                                   int AFPS, int ACurrentDuration,
                                                   double AQuality, double ABitRate,
                                                   long ACurrentSize, int ATotalOutputDuration);

        public messageConvertProgress convertMessage = null;
        /// <summary>
        /// Receives speed, current and total duration, and estimated seconds left computed in
        /// iConvertProgress.
        /// </summary>
        public infoConvertProgress convertProgress = null;
        public messageDownloadProgress downloadProgress = null;
        /// <summary>
        /// Arguments are bytes per second of output, current position, total length and seconds
        /// remaining, as computed in iConvertProgress.
        /// </summary>
        public delegate void infoConvertProgress(double speed, int poz, int size, double timeLeft);
        /// <summary>
        /// Marshalled field by field in declaration order with Ansi strings, so the order, types
        /// and string sizes must match what ConvertMovie reads from its options structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 0, CharSet = CharSet.Ansi)]
        public struct SOptions
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = StructStringSize)]
            public string oFormat;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = StructStringSize)]
            public string oNorm;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = StructStringSize)]
            public string oAudioChannel;
            [MarshalAs(UnmanagedType.I4)]
            public int oAudioSampleRate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = StructStringSize)]
            public string oVideoFrameSize;
            [MarshalAs(UnmanagedType.I4)]
            public int oVideoFrameRate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = StructStringSize)]
            public string oAspectRatio;
            [MarshalAs(UnmanagedType.I4)]
            public int oVideoBitRate;
            [MarshalAs(UnmanagedType.I4)]
            public int oAudioBitRate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = StructStringSize)]
            public string oAudioEncoder;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = StructStringSize)]
            public string oVideoEncoder;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = StructStringSize)]
            public string oOutputFile;
        };
        
        #endregion

        #region abstract functions

        /// <summary>
        /// Returns the separators that getVideosLinks splits a downloaded page on; every piece
        /// after the first is handed to createRequestedSiteLink.
        /// </summary>
        public abstract string[] getRequestedSiteLinkFormats(string weblink);

        /// <summary>
        /// Builds a full video link from the text that follows a separator, or from a link the user
        /// gave directly.
        /// </summary>
        public abstract string createRequestedSiteLink(string preprocessedLink);

        /// <summary>
        /// Decides whether getVideosLinks treats the given address itself as a video link and adds
        /// it before scanning the page.
        /// </summary>
        public abstract bool isRequestedSiteLink(string link);

        public abstract VideoDownload.videoInfoStruct getVideoInfo(string link);

        /// <summary>
        /// Returns the direct media address for a video; Download treats an empty string as "no
        /// download link found" and calls this twice, once to check and once to open the request.
        /// </summary>
        public abstract string getDownloadLink(VideoDownload.videoInfoStruct info);

        #endregion

        #region static functions

        /// <summary>
        /// Arguments are bytes per second, bytes written so far, expected total size and a status
        /// text; an empty text means a plain progress update.
        /// </summary>
        public delegate void messageDownloadProgress(double speed, long Position, long totalSize, string Message);

        #region functions for createRequestedSiteLink() functions

        /// <summary>
        /// Returns the text after the first begin up to the next end, or everything after begin
        /// when end does not follow it; for example ("a=[x]b", "[", "]") gives "x". The presence
        /// check is case-sensitive while the position is found ignoring case, and an empty string
        /// comes back when begin is absent.
        /// </summary>
        public static string getStringBetween(string source, string begin, string end)
        {
            string s = "";

            if (source.IndexOf(begin) >= 0)
            {
                s = source.Substring(source.IndexOf(begin, StringComparison.CurrentCultureIgnoreCase) + begin.Length);

                if (s.IndexOf(end) >= 0)
                    s = s.Remove(s.IndexOf(end));
            }

            return s;
        }

        /// <summary>
        /// Cuts the string at the first occurrence of begin, dropping it and all that follows:
        /// ("a/b/c", "/") gives "a". The source comes back unchanged when begin is absent.
        /// </summary>
        public static string removeBeginningWith_First(string source, string begin)
        {
            if (source.IndexOf(begin) >= 0)
                return source.Remove(source.IndexOf(begin));

            return source;
        }

        /// <summary>
        /// Like removeBeginningWith_First but cuts at the last occurrence: ("a/b/c", "/") gives
        /// "a/b".
        /// </summary>
        public static string removeBeginningWith_Last(string source, string begin)
        {
            if (source.LastIndexOf(begin) >= 0)
                return source.Remove(source.LastIndexOf(begin));

            return source;
        }

        #endregion

        #region functions for getVideosLinks() function

        public static string fixWebLink(string webLink)
        {
            if (webLink.StartsWith("http://") || webLink.StartsWith("https://"))
                return webLink;

            return "http://" + webLink;
        }

        #endregion

        #region functions for getFirefoxUrlList() function

        /// <summary>
        /// Collects every top-level window handle of the given class, but only while a process with
        /// the given name is running; on an exception it returns the handles found up to that
        /// point.
        /// </summary>
        private static List<IntPtr> getOpenedBrowsersHandles(string processName, string mainWindowClass)
        {
            List<IntPtr> handles = new List<IntPtr>();

            try
            {
                if (Process.GetProcessesByName(processName).Length > 0)
                {
                    // Starts at the first window of the class and steps on from each found handle
                    // until FindWindowEx returns zero.
                    for (IntPtr hwnd = FindWindow(mainWindowClass, null); hwnd != IntPtr.Zero;
                                                               hwnd = FindWindowEx(IntPtr.Zero, hwnd, mainWindowClass, IntPtr.Zero))
                    {
                        handles.Add(hwnd);
                    }
                }

                return handles;
            }
            catch (Exception)
            {
                return handles;
            }
        }

        /// <summary>
        /// Reads addresses from one browser window by walking its accessibility tree through fixed
        /// levels, matching elements by role number and accessible name. The value found under the
        /// named search element is put first; values from the other branch are appended. Any
        /// exception ends the walk and returns what was found so far.
        /// </summary>
        private static List<string> getTabUrlListForFirefoxBrowser36(IntPtr hwnd)
        {
            IAccessible acc = null;
            List<string> links = new List<string>();

            try
            {
                AccessibleObjectFromWindow(hwnd, ref acc);

                if (acc != null)
                {
                    foreach (IAccessible child1 in GetAccessibleChildren(acc))
                    {
                        // Only the top child whose accessible name equals the window title is
                        // walked further.
                        if (GetWindowText(hwnd) == child1.get_accName(0))
                        {
                            foreach (IAccessible child2 in GetAccessibleChildren(child1))
                            {
                                #region web page opened

                                if (child2.get_accRole(0).ToString() == "22")
                                {
                                    foreach (IAccessible child3 in GetAccessibleChildren(child2))
                                    {
                                        // Names are compared in lower case, so the match ignores
                                        // case; a null name is skipped before ToLower is reached.
                                        if (child3.get_accName(0) != null && child3.get_accName(0).ToLower() == "search bookmarks and history")
                                        {
                                            foreach (IAccessible child4 in GetAccessibleChildren(child3))
                                            {
                                                if (child4.get_accName(0) != null && child4.get_accName(0).ToLower() == "search bookmarks and history")
                                                {
                                                    try
                                                    {
                                                        // Inserted at index 0 so this value leads the list,
                                                        // which the duplicate check below relies on.
                                                        links.Insert(0, child4.get_accValue(0));
                                                    }
                                                    catch { }
                                                }
                                            }
                                        }
                                    }
                                }

                                #endregion

                                #region web page closed

                                if (child2.get_accRole(0).ToString() == "20")
                                {
                                    foreach (IAccessible child3 in GetAccessibleChildren(child2))
                                    {
                                        if (child3.get_accRole(0).ToString() == "38")
                                        {
                                            foreach (IAccessible child4 in GetAccessibleChildren(child3))
                                            {
                                                try
                                                {
                                                    // Takes the value of the first child of each
                                                    // element; an element with no children throws here,
                                                    // and that single entry is skipped.
                                                    links.Add(GetAccessibleChildren(child4)[0].get_accValue(0));
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }

                                #endregion
                            }
                        }
                    }
                }

                // Removes at most one later entry equal to the first one; for ["a", "b", "a", "a"]
                // the result is ["a", "b", "a"].
                if (links.Count > 1)
                {
                    for (int i = 1; i < links.Count; i++)
                        if (links[0] == links[i])
                        {
                            links.RemoveAt(i);
                            break;
                        }
                }

                return links;
            }
            catch (Exception)
            {
                return links;
            }
        }

        /// <summary>
        /// Same walk as the 3.6 variant for windows of the other class, with one more level between
        /// the titled element and the named entries and a different accessible name to match.
        /// </summary>
        private static List<string> getTabUrlListForFirefoxBrowser4(IntPtr hwnd)
        {
            IAccessible acc = null;
            List<string> links = new List<string>();

            try
            {
                AccessibleObjectFromWindow(hwnd, ref acc);

                if (acc != null)
                {
                    foreach (IAccessible child1 in GetAccessibleChildren(acc))
                    {
                        if (GetWindowText(hwnd) == child1.get_accName(0))
                        {
                            foreach (IAccessible child2 in GetAccessibleChildren(child1))
                            {
                                if (child2.get_accRole(0).ToString() == "38")
                                {
                                    foreach (IAccessible child3 in GetAccessibleChildren(child2))
                                    {
                                        #region web page opened

                                        if (child2.get_accRole(0).ToString() == "22")
                                        {
                                            foreach (IAccessible child4 in GetAccessibleChildren(child3))
                                            {
                                                if (child4.get_accName(0) != null && child4.get_accName(0).ToLower() == "go to a web site")
                                                {
                                                    foreach (IAccessible child5 in GetAccessibleChildren(child4))
                                                        if (child5.get_accName(0) != null && child5.get_accName(0).ToLower() == "go to a web site")
                                                        {
                                                            try
                                                            {
                                                                links.Insert(0, child5.get_accValue(0));
                                                            }
                                                            catch { }
                                                        }
                                                }
                                            }
                                        }

                                        #endregion

                                        #region web page closed

                                        if (child3.get_accRole(0).ToString() == "20")
                                        {
                                            foreach (IAccessible child4 in GetAccessibleChildren(child3))
                                            {
                                                if (child4.get_accRole(0).ToString() == "38")
                                                    links.Add(GetAccessibleChildren(GetAccessibleChildren(child4)[0])[0].get_accValue(0));
                                            }
                                        }

                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }

                // Same single-duplicate removal as in the 3.6 walker: one later copy of the first
                // entry is dropped.
                if (links.Count > 1)
                {
                    for (int i = 1; i < links.Count; i++)
                        if (links[0] == links[i])
                        {
                            links.RemoveAt(i);
                            break;
                        }
                }

                return links;
            }
            catch (Exception)
            {
                return links;
            }
        }

        /// <summary>
        /// Concatenates the addresses from both Firefox window classes, each class read by its own
        /// walker, keeping window order; duplicates across windows are not removed.
        /// </summary>
        public static List<string> getFirefoxUrlList()
        {
            List<string> links = new List<string>();

            try
            {
                foreach (IntPtr iptr in getOpenedBrowsersHandles("firefox", "MozillaUIWindowClass"))
                {
                    links.AddRange(getTabUrlListForFirefoxBrowser36(iptr));
                }

                foreach (IntPtr iptr in getOpenedBrowsersHandles("firefox", "MozillaWindowClass"))
                {
                    links.AddRange(getTabUrlListForFirefoxBrowser4(iptr));
                }

                return links;
            }
            catch (Exception)
            {
                return links;
            }
        }

        #endregion

        #region functions for getIExplorerUrlList() function

        /// <summary>
        /// Walks an Internet Explorer window through nested role-matched levels down to the
        /// elements named "address"; the value found there goes first, and the names of sibling
        /// elements with the matching role are appended. One later duplicate of the first entry is
        /// then removed.
        /// </summary>
        private static List<string> getTabUrlListForIExplorerBrowser8(IntPtr hwnd)
        {
            IAccessible acc = null;
            List<string> links = new List<string>();

            try
            {
                AccessibleObjectFromWindow(hwnd, ref acc);

                if (acc != null)
                {
                    foreach (IAccessible child1 in GetAccessibleChildren(acc))
                    {
                        if (child1.get_accName(0) == GetWindowText(hwnd))
                        {
                            foreach (IAccessible child2 in GetAccessibleChildren(child1))
                            {
                                foreach (IAccessible child3 in GetAccessibleChildren(child2))
                                {
                                    if (child3.get_accRole(0).ToString() == "10")
                                    {
                                        foreach (IAccessible child4 in GetAccessibleChildren(child3))
                                        {
                                            foreach (IAccessible child5 in GetAccessibleChildren(child4))
                                            {
                                                if (child5.get_accRole(0).ToString() == "10")
                                                {
                                                    foreach (IAccessible child6 in GetAccessibleChildren(child5))
                                                    {
                                                        if (child6.get_accRole(0).ToString() == "9")
                                                        {
                                                            foreach (IAccessible child7 in GetAccessibleChildren(child6))
                                                            {
                                                                if (child7.get_accRole(0).ToString() == "10")
                                                                {
                                                                    foreach (IAccessible child8 in GetAccessibleChildren(child7))
                                                                    {
                                                                        if (child8.get_accName(0) != null && child8.get_accName(0).ToLower() == "address")
                                                                        {
                                                                            foreach (IAccessible child9 in GetAccessibleChildren(child8))
                                                                                if (child9.get_accName(0) != null && child9.get_accName(0).ToLower() == "address")
                                                                                {
                                                                                    try
                                                                                    {
                                                                                        // Put at the front of the list, as in the Firefox
                                                                                        // walkers, so the duplicate check below compares
                                                                                        // against it.
                                                                                        links.Insert(0, child9.get_accValue(0));
                                                                                    }
                                                                                    catch { }
                                                                                }
                                                                        }

                                                                        if (child8.get_accRole(0).ToString() == "10")
                                                                        {
                                                                            try
                                                                            {
                                                                                // Here the accessible name, not the value, is what
                                                                                // gets stored.
                                                                                links.Add(child8.get_accName(0));
                                                                            }
                                                                            catch { }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Drops only the first later copy of links[0]; other repeats remain.
                if (links.Count > 1)
                {
                    for (int i = 1; i < links.Count; i++)
                        if (links[0] == links[i])
                        {
                            links.RemoveAt(i);
                            break;
                        }
                }

                return links;
            }
            catch (Exception)
            {
                return links;
            }
        }

        /// <summary>
        /// Shallower version of the Internet Explorer walk: the "address" search and the
        /// role-matched names sit directly under the third level. Unlike the other walkers, it does
        /// not remove duplicates.
        /// </summary>
        private static List<string> getTabUrlListForIExplorerBrowser6(IntPtr hwnd)
        {
            IAccessible acc = null;
            List<string> links = new List<string>();

            try
            {
                AccessibleObjectFromWindow(hwnd, ref acc);

                if (acc != null)
                {
                    foreach (IAccessible child1 in GetAccessibleChildren(acc))
                    {
                        if (child1.get_accName(0) == GetWindowText(hwnd))
                        {
                            foreach (IAccessible child2 in GetAccessibleChildren(child1))
                            {
                                foreach (IAccessible child3 in GetAccessibleChildren(child2))
                                {
                                    if (child3.get_accRole(0).ToString() == "10")
                                    {
                                        foreach (IAccessible child4 in GetAccessibleChildren(child3))
                                        {
                                            if (child4.get_accName(0) != null && child4.get_accName(0).ToLower() == "address")
                                            {
                                                foreach (IAccessible child5 in GetAccessibleChildren(child4))
                                                    if (child5.get_accName(0) != null && child5.get_accName(0).ToLower() == "address")
                                                    {
                                                        try
                                                        {
                                                            links.Insert(0, child5.get_accValue(0));
                                                        }
                                                        catch { }
                                                    }
                                            }

                                            if (child4.get_accRole(0).ToString() == "10")
                                                links.Add(child4.get_accName(0));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return links;
            }
            catch (Exception)
            {
                return links;
            }
        }

        /// <summary>
        /// Runs both Internet Explorer walkers over the same set of IEFrame windows, so a window
        /// that fits both layouts adds its addresses twice.
        /// </summary>
        public static List<string> getIExplorerUrlList()
        {
            List<string> links = new List<string>();

            try
            {
                foreach (IntPtr iptr in getOpenedBrowsersHandles("iexplore", "IEFrame"))
                {
                    links.AddRange(getTabUrlListForIExplorerBrowser6(iptr));
                }

                foreach (IntPtr iptr in getOpenedBrowsersHandles("iexplore", "IEFrame"))
                {
                    links.AddRange(getTabUrlListForIExplorerBrowser8(iptr));
                }

                return links;
            }
            catch (Exception)
            {
                return links;
            }
        }

        #endregion

        /// <summary>
        /// Path of the converted file: folder, name and the translated convert format in lower
        /// case, for example folder "C:\v", name "clip" and a format translating to "MP4" give
        /// "C:\v\clip.mp4".
        /// </summary>
        public static string getVideoFilePathWithExtension(VideoDownload.videoInfoStruct info, TranslatorFull translate)
        {
            return info.fileFolder + "\\" + info.fileName + "." + translate.translateFormat(info.convertFormat).ToLower();
        }

        /// <summary>
        /// Path of the downloaded file; the three HD quality IDs get ".mp4" and any other quality
        /// gets ".flv". Download writes this path and Convert reads it, so both must see the same
        /// info.
        /// </summary>
        public static string getDownloadConvertFilePathWithExtension(VideoDownload.videoInfoStruct info)
        {
            if (info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.HD4096.qualityID ||
                info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.HD1080.qualityID ||
                info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.HD720.qualityID)
                return info.fileFolder + "\\" + info.fileName + ".mp4";
            else
                return info.fileFolder + "\\" + info.fileName + ".flv";
        }
 
        #endregion

        #region functions

        /// <summary>
        /// Returns the given link, if it is itself a video link, followed by links built from the
        /// fetched page; any failure in fetching or parsing returns an empty list, dropping the
        /// link added before the try.
        /// </summary>
        public List<string> getVideosLinks(string weblink)
        {
            List<string> links = new List<string>();

            if (isRequestedSiteLink(weblink))
                links.Add(createRequestedSiteLink(weblink));
            
            try
            {
                WebRequest req = WebRequest.Create(fixWebLink(weblink));

                StreamReader streamRead = new StreamReader(req.GetResponse().GetResponseStream());

                string buf = streamRead.ReadToEnd();
                // The page is URL-decoded as a whole so encoded links match the plain separators.
                buf = HttpUtility.UrlDecode(buf);

                string[] linkParts = buf.Split(getRequestedSiteLinkFormats(weblink), StringSplitOptions.RemoveEmptyEntries);

                // Starts at 1 because the first piece is the text before the first separator, not
                // a link.
                for (int i = 1; i < linkParts.Length; i++)
                {
                    string link = createRequestedSiteLink(linkParts[i]);

                    // Keeps only new links longer than 31 characters, so short or broken pieces
                    // are dropped and each link appears once.
                    if (!links.Contains(link) && link.Length > 31)
                    {
                        links.Add(link);
                    }
                }
            }
            catch (Exception)
            {
                return new List<string>();
            }

            return links;
        }

        /// <summary>
        /// Streams the media to disk and returns the byte count on success, or 0 when no link
        /// exists, the user stops, or an exception occurs. A file already at the target path with
        /// exactly ContentLength bytes is kept and reported as finished without downloading again.
        /// </summary>
        public long Download(videoInfoStruct info)
        {
            // totalSize starts at 1 so progress messages sent before the response arrives never
            // report a zero total.
            long bytes = 0, totalSize = 1;
            // Local read time for this download, separate from the conversion field of the same
            // name.
            double totalTime = 0;

            stopDownload = false;

            try
            {
                if (getDownloadLink(info) == "")
                {
                    downloadProgress(0, bytes, totalSize, "no download link found");

                    return 0;
                }

                downloadProgress(0, bytes, totalSize, "downloading");

                // Lets the window process messages, including any stop request, before the
                // blocking request starts.
                Application.DoEvents();

                WebRequest req = WebRequest.Create(getDownloadLink(info));
                WebResponse response = req.GetResponse();
                Stream stream = response.GetResponseStream();
                totalSize = response.ContentLength;

                // The whole existing file is read into memory just to compare its length with the
                // server's.
                if (File.Exists(getDownloadConvertFilePathWithExtension(info)) &&
                    File.ReadAllBytes(getDownloadConvertFilePathWithExtension(info)).Length == totalSize)
                {
                    downloadProgress(0, totalSize, totalSize, "downloading finish");
                    stream.Close();
                    return totalSize;
                }

                // FileMode.Create overwrites any partial file left at the path.
                FileStream fileStream = new FileStream(getDownloadConvertFilePathWithExtension(info), FileMode.Create);

                byte[] fileBuffer = new byte[bytesPerRead]; 

                int counter = 0;

                while (!stopDownload)      
                {
                    // Only the time spent inside Read is counted, so the speed shown leaves out
                    // time spent writing and updating the display.
                    DateTime startTime = DateTime.Now;
                    int bytesRead = stream.Read(fileBuffer, 0, fileBuffer.Length);
                    DateTime endTime = DateTime.Now;

                    // A zero-byte read means the stream ended; the position is set to the full
                    // size so the final report shows completion.
                    if (bytesRead == 0) 
                    {
                        bytes = totalSize;
                        downloadProgress(0, bytes, totalSize, "downloading finish");
                        Application.DoEvents();
                        break;
                    }

                    fileStream.Write(fileBuffer, 0, bytesRead);

                    // Bytes beyond the announced size are still written but no longer counted or
                    // timed.
                    if (bytes + bytesRead <= totalSize)
                    {
                        bytes += bytesRead;

                        double t = (endTime - startTime).TotalSeconds;
                        // A read that takes no measurable time is counted as one millisecond, so
                        // totalTime never stays at zero and the speed division below is defined.
                        if (t == 0)
                            t = 0.001;

                        totalTime += t;

                        // Reports about once per accumulated second of read time: with counter 2,
                        // the update fires once totalTime reaches 3.0, so 3.4 seconds and
                        // 1,700,000 bytes give 500000 bytes per second.
                        if (counter + 1 <= totalTime)
                        {
                            downloadProgress(Math.Round(bytes / totalTime, 2), bytes, totalSize, "");
                            Application.DoEvents();
                            counter++;
                        }
                    }

                    // On a stop, both streams are closed first so the partial file can be deleted,
                    // and 0 is returned to mark the download as not finished.
                    if (stopDownload)
                    {
                        stream.Close();
                        fileStream.Close();

                        if (File.Exists(getDownloadConvertFilePathWithExtension(info)))
                            File.Delete(getDownloadConvertFilePathWithExtension(info));

                        downloadProgress(0, bytes, totalSize, "");
                        return 0;
                    }
                }

                stream.Close();
                fileStream.Close();

                downloadProgress(0, bytes, totalSize, "");

                return totalSize;
            }
            catch (Exception ex)
            {
                // Any failure is reported through the progress delegate with the exception text,
                // and 0 is returned; the streams are not closed on this path.
                downloadProgress(0, bytes, totalSize, ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Builds the conversion options: format from the translator, "Auto" or 0 everywhere else,
        /// then a preset chosen by convertQuality. Q4 only applies to HD downloads and sets just
        /// the video bit rate; Q1 to Q3 apply to any format except 3GP. Any other combination, such
        /// as Q4 with a non-HD download or Q1 with 3GP, keeps all defaults.
        /// </summary>
        private SOptions getDefaultOptions(videoInfoStruct info, TranslatorFull translate)
        {
            SOptions Opt = default(SOptions);
            Opt.oFormat = translate.translateFormat(info.convertFormat);
            Opt.oNorm = "Auto";
            Opt.oAudioChannel = "Auto";
            Opt.oAudioSampleRate = 0;
            Opt.oVideoFrameSize = "Auto";
            Opt.oVideoFrameRate = 0;
            Opt.oAspectRatio = "Auto"; 
            Opt.oVideoBitRate = 0;
            Opt.oAudioBitRate = 0;
            Opt.oAudioEncoder = "Auto";
            Opt.oVideoEncoder = "Auto";

            if (info.convertQuality == "Q4" &&
                ((info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.HD4096.qualityID ||
                info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.HD1080.qualityID ||
                info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.HD720.qualityID)))
            {
                // RM10 and RM20 get half the video bit rate of every other format.
                if (translate.translateFormat(info.convertFormat).ToUpper() == "RM10" || 
                    translate.translateFormat(info.convertFormat).ToUpper() == "RM20")
                    Opt.oVideoBitRate = 2000;
                else
                    Opt.oVideoBitRate = 4000;            
            }
            else if (info.convertQuality == "Q1" && translate.translateFormat(info.convertFormat).ToUpper() != "3GP")
            {
                Opt.oNorm = "PAL";
                Opt.oAudioChannel = "Stereo";
                Opt.oAudioSampleRate = 44100; 
                Opt.oVideoFrameSize = "1280x720"; 
                Opt.oVideoFrameRate = 30; 
                if (translate.translateFormat(info.convertFormat).ToUpper() == "RM10" ||
                    translate.translateFormat(info.convertFormat).ToUpper() == "RM20")
                    Opt.oVideoBitRate = 2000;
                else
                    Opt.oVideoBitRate = 4000;  
                // For Q1, PSP output gets a 128 audio bit rate and all other formats 320; for
                // example Q1 with MP4 gives PAL, stereo, 44100, 1280x720, 30 frames, video 4000
                // and audio 320.
                if (translate.translateFormat(info.convertFormat).ToUpper() == "PSP")
                    Opt.oAudioBitRate = 128;
                else
                    Opt.oAudioBitRate = 320;  
            }
            else if (info.convertQuality == "Q2" && translate.translateFormat(info.convertFormat).ToUpper() != "3GP")
            {
                Opt.oNorm = "PAL";
                Opt.oAudioChannel = "Stereo";
                Opt.oAudioSampleRate = 44100; 
                Opt.oVideoFrameSize = "852x480"; 
                Opt.oVideoFrameRate = 25; 
                if (translate.translateFormat(info.convertFormat).ToUpper() == "RM10" ||
                    translate.translateFormat(info.convertFormat).ToUpper() == "RM20")
                    Opt.oVideoBitRate = 2000;
                else
                    Opt.oVideoBitRate = 4000;  
                Opt.oAudioBitRate = 128;
            }
            else if (info.convertQuality == "Q3" && translate.translateFormat(info.convertFormat).ToUpper() != "3GP")
            {
                // Q3 has the lowest preset and no format exceptions: mono 22050 sound, 640x350 at
                // 15 frames, video 200 and audio 128.
                Opt.oNorm = "PAL";
                Opt.oAudioChannel = "Mono";
                Opt.oAudioSampleRate = 22050;    
                Opt.oVideoFrameSize = "640x350";    
                Opt.oVideoFrameRate = 15;
                Opt.oVideoBitRate = 200;    
                Opt.oAudioBitRate = 128;
            }

            return Opt;
        }

        /// <summary>
        /// Converts the downloaded file into the chosen format and returns the native result, where
        /// 0 is success; when the wanted container already matches the downloaded one it returns 0
        /// at once without calling the library. Exceptions are reported through convertMessage and
        /// return the current result, which is 0 unless ConvertMovie had already returned.
        /// </summary>
        public int Convert(videoInfoStruct info, TranslatorFull translate)
        {
            int convertResult = 0;
            SOptions opt = getDefaultOptions(info, translate);

            convertMessage("converting");

            try
            {
                // FLV with one of the lower qualities, or MP4 with an HD quality, matches the
                // extension chosen by getDownloadConvertFilePathWithExtension, so the downloaded
                // file is already the result.
                if (translate.translateFormat(info.convertFormat).ToUpper() == "FLV" &&
                    (info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.L240.qualityID ||
                    info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.Default360.qualityID ||
                    info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.HQ480.qualityID)
                    ||
                    translate.translateFormat(info.convertFormat).ToUpper() == "MP4" &&
                    (info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.HD720.qualityID ||
                    info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.HD1080.qualityID ||
                    info.downloadQuality == VideoDownloadYouTube.downloadQualityStruct.HD4096.qualityID)
                    )
                {
                    convertMessage("converting finish");

                    return convertResult;
                }
                
                // Both timing fields are reset here so iConvertProgress measures only this
                // conversion.
                convertStart = DateTime.Now;
                totalTime = 0;

                // The value 222 is passed as thisDarkness as it stands, and 0 goes in as
                // ThreadCount; opt is passed by reference as the marshalled options structure.
                convertResult = ConvertMovie(222/*thisDarkness*/, getDownloadConvertFilePathWithExtension(info),
                                             convertMessage, new informationConvertProgress(this.iConvertProgress), 0, ref opt);

                if (convertResult == 0)
                    convertMessage("converting finish");

                return convertResult;
            }
            catch (Exception ex)
            {
                convertMessage(ex.Message);

                return convertResult;
            }
        }

        /// <summary>
        /// Asks the native library to stop the running conversion, passing the same message
        /// callback given to ConvertMovie.
        /// </summary>
        public void stopConvert()
        {
            StopConvert(convertMessage);
        }

        /// <summary>
        /// Turns each native progress report into speed, position and time left. totalTime adds the
        /// interval since the previous callback, so it holds the whole elapsed conversion time;
        /// speed is current size divided by that time, and time left scales it by the remaining
        /// share: total 100, current 25 and 10 seconds give (100 - 25) * 10 / 25 = 30 seconds.
        /// </summary>
        private void iConvertProgress(int Aindex, int AFrameNumber,
                                     int AFPS, int ACurrentDuration,
                                     double AQuality, double ABitRate,
                                     long ACurrentSize, int ATotalOutputDuration)
        {
            DateTime endTime = DateTime.Now;
            totalTime += (endTime - convertStart).TotalSeconds;
            convertProgress(ACurrentSize / totalTime, ACurrentDuration, ATotalOutputDuration, 
                            Math.Round((ATotalOutputDuration - ACurrentDuration) * totalTime / ACurrentDuration));
            // Moved forward after each report so the next interval is not counted twice.
            convertStart = DateTime.Now;
        }

        #endregion
    }
}
