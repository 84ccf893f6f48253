/*
 * Writes timestamped messages to one log file per day under the application's "Log Files" folder
 * and to WinForms text boxes, and deletes old daily files. When a file write throws, the entry
 * goes into a shared list with its original time, and one background thread keeps retrying the
 * entries in order. While that thread is alive, new messages join the list instead of going to the
 * file, so entries keep their order. Nothing is written to a file unless useLogFiles is true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace Tube_Downloader
{
    public class LogFile
    {
        /// <summary>
        /// The single background retry thread; it is alive only while the list below is being
        /// drained.
        /// </summary>
        static Thread errorThread;
        /// <summary>
        /// Pending file entries, oldest first; adds and removals lock this list.
        /// </summary>
        static List<error> errors = new List<error>();
        public static bool useLogFiles = false;
        /// <summary>
        /// Zero or less turns off eraseLogFilesOlderThen; the number of days itself comes from that
        /// method's parameter.
        /// </summary>
        public static int eraseLogFilesOlder = 0;

        /// <summary>
        /// Pads to two digits, so 7 gives "07" and 12 gives "12".
        /// </summary>
        private static string formatTimeComponent(int comp)
        {
            if (comp < 10)
                return "0" + comp;
            else
                return comp.ToString();
        }

        private static string getTime()
        {
            return formatTimeComponent(DateTime.Now.Hour) + ":" + formatTimeComponent(DateTime.Now.Minute) + ":" + formatTimeComponent(DateTime.Now.Second);
        }

        private static string getTime(DateTime time)
        {
            return formatTimeComponent(time.Hour) + ":" + formatTimeComponent(time.Minute) + ":" + formatTimeComponent(time.Second);
        }

        /// <summary>
        /// The file name uses the day, month and year without padding, for example "Log
        /// 5.3.YYYY.txt", and that is the name currentLogFilePath and eraseLogFilesOlderThen
        /// expect. An empty message is ignored. A null message throws before the try block, so it
        /// is not queued.
        /// </summary>
        public static void writeLogFile(string message, string messageType)
        {
            if (useLogFiles && message.Length != 0)
            {
                if (!Directory.Exists(Application.StartupPath + "\\Log Files"))
                    Directory.CreateDirectory(Application.StartupPath + "\\Log Files");
                try
                {
                    // Queues behind the retry thread instead of writing now, so an entry cannot
                    // reach the file ahead of older failed ones.
                    if (errorThread != null && errorThread.IsAlive)
                        lock (errors) errors.Add(new error(message, messageType, DateTime.Now));
                    else
                        if (File.Exists(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                            using (StreamWriter fs = File.AppendText(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                            {
                                // The literal "\n\r" plus the newline from WriteLine leaves blank
                                // space after the header, and the message follows on its own
                                // indented line.
                                fs.WriteLine("{0} {1}\n\r", getTime(), messageType);
                                fs.Write("         {0}", message);
                                fs.WriteLine();
                                fs.Close();
                            }
                        else
                            using (StreamWriter fs = File.CreateText(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                            {
                                fs.WriteLine("{0} {1}\n\r", getTime(), messageType);
                                fs.Write("         {0}", message);
                                fs.WriteLine();
                                fs.Close();
                            }
                }
                catch
                {
                    lock (errors) errors.Add(new error(message, messageType, DateTime.Now));
                    if (errorThread == null || !errorThread.IsAlive)
                    {
                        errorThread = new Thread(writeError);
                        errorThread.Start();
                    }
                }
                
            }
        }

        /// <summary>
        /// Same flow as the typed overload, but writes a single line "hh:mm:ss message". Queued
        /// entries get an empty type, which writeError uses to choose this one-line format again.
        /// </summary>
        public static void writeLogFile(string message)
        {
            if (useLogFiles && message.Length != 0)
            {
                if (!Directory.Exists(Application.StartupPath + "\\Log Files"))
                    Directory.CreateDirectory(Application.StartupPath + "\\Log Files");
                try
                {
                    if (errorThread != null && errorThread.IsAlive)
                        lock (errors) errors.Add(new error(message, "", DateTime.Now));
                    else
                        if (File.Exists(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                            using (StreamWriter fs = File.AppendText(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                            {
                                fs.WriteLine("{0} {1}", getTime(), message);
                                fs.Close();
                            }
                        else
                            using (StreamWriter fs = File.CreateText(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                            {
                                fs.WriteLine("{0} {1}", getTime(), message);
                                fs.Close();
                            }
                }
                catch
                {
                    lock (errors) errors.Add(new error(message, "", DateTime.Now));
                    if (errorThread == null || !errorThread.IsAlive)
                    {
                        errorThread = new Thread(writeError);
                        errorThread.Start();
                    }
                }
                
            }
        }

        /// <summary>
        /// The same text can go to the log and the box in different forms. Both writes depend on
        /// the same non-empty check, made separately on each string.
        /// </summary>
        public static void writeToTextBoxAndLogFile(string messageLog, string message, TextBox tb)
        {            
            writeTextBox(message, tb);
            writeLogFile(messageLog);
        }

        /// <summary>
        /// The type goes only to the log file. The box gets the untyped line from the two-argument
        /// writeTextBox.
        /// </summary>
        public static void writeToTextBoxAndLogFile(string messageLog, string messageTypeLog, string message, TextBox tb)
        {            
            writeTextBox(message, tb);
            writeLogFile(messageLog, messageTypeLog);
        }

        /// <summary>
        /// WinForms controls must be touched from the thread that created them, so call this from
        /// the UI thread. The text box shows a time and type line followed by the message line.
        /// </summary>
        public static void writeTextBox(string message, string messageType, TextBox tb)
        {
            if (message.Length != 0)
            {
                tb.Text = tb.Text + Environment.NewLine + getTime() + " " + messageType;
                tb.Text = tb.Text + Environment.NewLine + message + " ";
                // Moving the caret to the end and calling ScrollToCaret keeps the newest line in
                // view.
                if (tb.SelectionStart != tb.Text.Length)
                {
                    tb.SelectionStart = tb.Text.Length;
                    tb.ScrollToCaret();
                }
            }
        }

        public static void writeTextBox(string message, TextBox tb)
        {
            if (message.Length != 0)
            {
                tb.Text = tb.Text + Environment.NewLine + getTime() + " " + message + " ";
                if (tb.SelectionStart != tb.Text.Length)
                {
                    tb.SelectionStart = tb.Text.Length;
                    tb.ScrollToCaret();
                }
            }
        }

        /// <summary>
        /// Returns how many files were deleted, which is 0 when logging is off, eraseLogFilesOlder
        /// is not positive, or the folder is missing. A file is removed once its date plus days is
        /// today or earlier. For example, a file from three days ago with days = 3 lands on today
        /// and is deleted, while days = 4 keeps it.
        /// </summary>
        public static int eraseLogFilesOlderThen(int days)
        {
            int numberOfFilesDeleted = 0;
            if (useLogFiles && eraseLogFilesOlder > 0)
            {                
                if (Directory.Exists(Application.StartupPath + "\\Log Files"))
                {
                    string[] logFiles = System.IO.Directory.GetFiles(Application.StartupPath + "\\Log Files", "Log *.txt");
                    for (int i = 0; i < logFiles.Length; i++)
                    {
                        string filePath = logFiles[i];
                        string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
                        // Cuts off "Log " so that "5.3.YYYY" is left, which splits into day, month
                        // and year in that order.
                        fileName = fileName.Substring(4);
                        // A file that matches the pattern but does not split into three valid
                        // numbers makes Convert or the DateTime constructor throw, and the
                        // exception reaches the caller. Files already deleted stay deleted.
                        DateTime fileDate = new DateTime(Convert.ToInt32(fileName.Split('.')[2]), Convert.ToInt32(fileName.Split('.')[1]), Convert.ToInt32(fileName.Split('.')[0]));
                        fileDate = fileDate.AddDays(days);
                        if (fileDate.CompareTo(DateTime.Today) <= 0)
                        {
                            System.IO.File.Delete(filePath);
                            numberOfFilesDeleted++;
                        }
                    }                    
                }
            }
            return numberOfFilesDeleted;
        }

        /// <summary>
        /// Builds the same unpadded, date-based path the writers use. The result changes at
        /// midnight.
        /// </summary>
        public static string currentLogFilePath()
        {
            return Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt";
        }

        /// <summary>
        /// Retries the front entry until it succeeds and only then removes it, so order is kept and
        /// a file that keeps failing makes the loop try again with no pause. Because each entry
        /// keeps its own time, the log shows when the message was first logged, not when it was
        /// written.
        /// </summary>
        private static void writeError()
        {
            while (errors.Count > 0)
            {
                try
                {
                    if (errors[0].messageType == "")
                        writeLogFile(errors[0].message, errors[0].time);
                    else
                        writeLogFile(errors[0].message, errors[0].messageType, errors[0].time);
                    // The removal happens only after the write returns, so a failed entry stays at
                    // the front for the next try.
                    lock (errors) errors.RemoveAt(0);
                }
                catch { }
            }
            // The thread aborts itself after the list empties, so a later failure will find it not
            // alive and start a new one.
            errorThread.Abort();
        }

        /// <summary>
        /// Retry form of the typed writer. It uses the stored time, but the file is chosen from
        /// today's date, so an entry retried after midnight goes into the next day's file. It has
        /// no try block, so exceptions go back to writeError.
        /// </summary>
        private static void writeLogFile(string message, string messageType, DateTime time)
        {
            if (useLogFiles && message.Length != 0)
            {
                if (!Directory.Exists(Application.StartupPath + "\\Log Files"))
                    Directory.CreateDirectory(Application.StartupPath + "\\Log Files");
                if (File.Exists(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                    using (StreamWriter fs = File.AppendText(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                    {
                        fs.WriteLine("{0} {1}\n\r", getTime(time), messageType);
                        fs.Write("         {0}", message);
                        fs.WriteLine();
                        fs.Close();
                    }
                else
                    using (StreamWriter fs = File.CreateText(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                    {
                        fs.WriteLine("{0} {1}\n\r", getTime(time), messageType);
                        fs.Write("         {0}", message);
                        fs.WriteLine();
                        fs.Close();
                    }
            }
        }

        /// <summary>
        /// Retry form of the one-line writer, with the same rules about the stored time, today's
        /// file and exceptions as the typed version.
        /// </summary>
        private static void writeLogFile(string message, DateTime time)
        {
            if (useLogFiles && message.Length != 0)
            {
                if (!Directory.Exists(Application.StartupPath + "\\Log Files"))
                    Directory.CreateDirectory(Application.StartupPath + "\\Log Files");
                if (File.Exists(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                    using (StreamWriter fs = File.AppendText(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                    {
                        fs.WriteLine("{0} {1}", getTime(time), message);
                        fs.Close();
                    }
                else
                    using (StreamWriter fs = File.CreateText(Application.StartupPath + "\\Log Files" + "\\Log " + DateTime.Today.Day + "." + DateTime.Today.Month + "." + DateTime.Today.Year + ".txt"))
                    {
                        fs.WriteLine("{0} {1}", getTime(time), message);
                        fs.Close();
                    }
            }
        }

        /// <summary>
        /// One pending log entry. An empty messageType marks a one-line entry.
        /// </summary>
        struct error
        {
            public string message;
            public string messageType;
            public DateTime time;
            public error(string message, string messageType, DateTime time)
            {
                this.message = message;
                this.messageType = messageType;
                this.time = time;
            }
        }
    }
}
