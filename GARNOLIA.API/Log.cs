/*
 * Writes log lines to a file and rotates it by size. Each level method builds a tab-separated,
 * timestamped line and adds it to a shared in-memory buffer under one lock. It then starts an
 * asynchronous delegate which, under a second lock, checks rotation, swaps the buffer for an empty
 * list and appends the taken lines to the configured file. Init must run before logging or reading
 * logs, because every file path comes from the settings it stores. LogChecker renames an oversized
 * file to a numbered backup and trims the backups, while LogReader searches the newest .txt files
 * in the log directory. The logging calls swallow their own failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GARNOLIA.API
{
    public class Log
    {
        /// <summary>
        /// This delegate type exists only to run AddLogAsync on a thread-pool thread through
        /// BeginInvoke.
        /// </summary>
        private delegate void AddLogDelegate();
        /// <summary>
        /// Lines not yet written. AddLogAsync replaces this list rather than clearing it, so every
        /// read or swap must hold _lockAddLog.
        /// </summary>
        private static List<string> LogsMessages = new List<string>();

        /// <summary>
        /// Set by Init; the rotation, writing and reading code all dereference it.
        /// </summary>
        private static LogSettings _Settings { get; set; }

        public static void Init(LogSettings settings)
        {
            _Settings = settings;
        }

        public static void Trace(string message)
        {
            AddLog("Trace", message);
        }

        public static void Debug(string message)
        {
            AddLog("Debug", message);
        }

        public static void Info(string message)
        {
            AddLog("Info", message);
        }

        public static void Warn(string message)
        {
            AddLog("Warn", message);
        }

        /// <summary>
        /// Adds the exception message and stack trace on their own lines. With a null exception the
        /// dereference throws and the catch drops the entry.
        /// </summary>
        public static void Error(string message, Exception exception)
        {
            try
            {
                message = string.Format("{0}\r\n{1}\r\n{2}", message, exception.Message, exception.StackTrace);
                Error(message);
            }
            catch (Exception)
            { }
        }

        public static void Error(string message)
        {
            AddLog("Error", message);
        }

        /// <summary>
        /// Formats the message the same way as Error with an exception, but logs it at Fatal level.
        /// </summary>
        public static void Fatal(string message, Exception exception)
        {
            try
            {
                message = string.Format("{0}\r\n{1}\r\n{2}", message, exception.Message, exception.StackTrace);
                Fatal(message);
            }
            catch (Exception)
            { }
        }

        public static void Fatal(string message)
        {
            AddLog("Fatal", message);
        }

        public static string[] GetLogs(string searchText)
        {
            return GetLogs(searchText, GARNOLIAAPIConsts.SHOW_LOG_FILES);
        }

        /// <summary>
        /// Searches the whole directory that holds the configured log file, so any .txt file there
        /// takes part, not only this log and its backups.
        /// </summary>
        public static string[] GetLogs(string searchText, int maxLogFiles)
        {
            var searchDirectory = new FileInfo(_Settings.FileName).Directory.FullName;
            return LogReader.Search(searchDirectory, searchText, maxLogFiles);
        }

        /// <summary>
        /// Guards LogsMessages and is held only for a single add or swap, never during file I/O.
        /// </summary>
        private static object _lockAddLog = new object();
        private static void AddLog(string level, string message)
        {
            try
            {
                // The timestamp is local time with milliseconds, and each line ends in CRLF.
                var logMessage = string.Format("{0}\t{1}\t{2}\r\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), level, message);
                lock (_lockAddLog)
                {
                    LogsMessages.Add(logMessage);
                }
                // Each call schedules its own flush. A flush that runs after another has already
                // emptied the buffer writes an empty string.
                var start = new AddLogDelegate(AddLogAsync);
                start.BeginInvoke(null, null);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Makes flushes run one at a time, so rotation and appends from concurrent callbacks do
        /// not interleave.
        /// </summary>
        private static object _lockWriteLog = new object();

        private static void AddLogAsync()
        {
            lock (_lockWriteLog)
            {
                // CheckLogFile returns true on every path, so the flush goes ahead even when
                // rotation failed.
                if (LogChecker.CheckLogFile())
                {
                    string[] messages;
                    lock (_lockAddLog)
                    {
                        messages = LogsMessages.ToArray();
                        // The list is swapped inside the lock so that callers keep adding to the
                        // new list while this snapshot is written outside _lockAddLog.
                        LogsMessages = new List<string>();
                    }

                    WriteLogMessage(messages);
                }
            }
        }

        private static void WriteLogMessage(string[] messages)
        {
            try
            {
                // The batch is already out of the buffer, so it is lost if CheckDirForFile fails
                // or the append throws.
                if (FilesUtilites.CheckDirForFile(_Settings.FileName))
                {
                    var writeText = string.Join("", messages);
                    File.AppendAllText(_Settings.FileName, writeText);
                }
            }
            catch (Exception)
            {
            }
        }

        protected class LogChecker
        {

            /// <summary>
            /// Rotation runs only when the file is larger than FileSize bytes. The file is first
            /// renamed to the next numbered backup, and only then are surplus backups removed.
            /// </summary>
            public static bool CheckLogFile()
            {
                try
                {
                    if (IsBadLogFile())
                    {
                        BackUpLogFile();
                        CheckLogFilesCount();
                    }

                    return true;
                }
                catch (Exception)
                {
                    return true;
                }
            }

            /// <summary>
            /// A file that does not exist yet is not rotated; the next append creates it.
            /// </summary>
            private static bool IsBadLogFile()
            {
                if (!File.Exists(_Settings.FileName))
                    return false;

                var fileInfo = new FileInfo(_Settings.FileName);
                return fileInfo.Length > _Settings.FileSize;
            }

            private static void BackUpLogFile()
            {
                var backUpLogFileName = GetBackUpLogFileName();
                File.Move(_Settings.FileName, backUpLogFileName);
            }

            /// <summary>
            /// Backups are named base.N.ext beside the log. With log.1.txt and log.3.txt present,
            /// maxIndex is 3 and the new name is log.4.txt. A name like log.old.txt is ignored
            /// because "old" does not parse as a number.
            /// </summary>
            private static string GetBackUpLogFileName()
            {
                var fileInfo = new FileInfo(_Settings.FileName);
                var dir = fileInfo.Directory;
                var safeFileName = string.Format("{0}.", fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length));
                var extension = fileInfo.Extension;
                var originalDir = fileInfo.DirectoryName.TrimEnd('\\');

                long maxIndex = 0;
                foreach (var logFile in dir.GetFiles())
                {
                    if (logFile.Name.StartsWith(safeFileName) && logFile.Extension.Equals(extension))
                    {
                        var indexCandidate = logFile.Name.Substring(safeFileName.Length);
                        // For the live file log.txt only "txt" remains after the prefix, which is
                        // shorter than ".txt", so this check skips it.
                        if (indexCandidate.Length > extension.Length)
                        {
                            indexCandidate = indexCandidate.Substring(0, indexCandidate.Length - extension.Length);
                            long index;
                            if (long.TryParse(indexCandidate, out index))
                            {
                                if (index > maxIndex)
                                    maxIndex = index;
                            }
                        }
                    }
                }

                // Uses '/' as the separator after trimming any trailing backslash from the
                // directory path.
                return string.Format("{0}/{1}{2}{3}", originalDir, safeFileName, maxIndex + 1, extension);
            }

            /// <summary>
            /// Keeps the FilesCount backups with the highest indices and deletes the rest; the live
            /// file is not counted. With FilesCount 2 and backups 1 to 4, the order is 4, 3, 2, 1,
            /// so backups 2 and 1 are deleted.
            /// </summary>
            private static void CheckLogFilesCount()
            {
                var fileInfo = new FileInfo(_Settings.FileName);
                var dir = fileInfo.Directory;
                var safeFileName = string.Format("{0}.", fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length));
                var extension = fileInfo.Extension;
                var originalDir = fileInfo.DirectoryName.TrimEnd('\\');

                long maxIndex = 0;
                var bacupLogFiles = new List<BackUpLogFileData>();
                foreach (var logFile in dir.GetFiles())
                {
                    if (logFile.Name.StartsWith(safeFileName) && logFile.Extension.Equals(extension))
                    {
                        var indexCandidate = logFile.Name.Substring(safeFileName.Length);
                        if (indexCandidate.Length > extension.Length)
                        {
                            indexCandidate = indexCandidate.Substring(0, indexCandidate.Length - extension.Length);
                            long index;
                            if (long.TryParse(indexCandidate, out index))
                            {
                                bacupLogFiles.Add(new BackUpLogFileData() { File = logFile, Index = index });
                                if (index > maxIndex)
                                    maxIndex = index;
                            }
                        }
                    }
                }

                if (bacupLogFiles.Count > _Settings.FilesCount)
                {
                    var filesForDeletion = bacupLogFiles.OrderByDescending(x => x.Index).Skip((int)_Settings.FilesCount).ToArray();
                    foreach (var file in filesForDeletion)
                    {
                        File.Delete(file.File.FullName);
                    }


                }

            }

            private class BackUpLogFileData
            {
                public FileInfo File { get; set; }

                public long Index { get; set; }
            }
        }

        protected class LogReader
        {
            public static string[] Search(string dir, string searchText, int maxLogFiles)
            {
                var logFiles = GetLogsFiles(dir, maxLogFiles);
                return SearchInFiles(searchText, logFiles);
            }

            /// <summary>
            /// Joins matches in file order, oldest file first. Beyond SHOW_LOG_LINES it keeps only
            /// the last lines, which are the latest ones.
            /// </summary>
            private static string[] SearchInFiles(string searchText, List<FileInfo> logFiles)
            {
                var results = new List<string>();
                foreach (var logFile in logFiles)
                {
                    results.AddRange(SearchInFile(logFile.FullName, searchText));
                }

                if (results.Count > GARNOLIAAPIConsts.SHOW_LOG_LINES)
                {
                    var remove = results.Count - GARNOLIAAPIConsts.SHOW_LOG_LINES;
                    results = results.Skip(remove).ToList();
                }

                return results.ToArray();
            }

            /// <summary>
            /// Takes every file whose path ends in ".txt" (a case-sensitive test), keeps the
            /// maxLogFiles most recently written, and returns them oldest first.
            /// </summary>
            private static List<FileInfo> GetLogsFiles(string dir, int maxLogFiles)
            {
                var logFilesPath = Directory.GetFiles(dir);
                var backupLogFilesPath = new List<string>();
                foreach (var logFilePath in logFilesPath)
                {
                    if (logFilePath.EndsWith(".txt"))
                        backupLogFilesPath.Add(logFilePath);
                }

                var logFiles = new List<FileInfo>();
                foreach (var backupLogFile in backupLogFilesPath)
                {
                    logFiles.Add(new FileInfo(backupLogFile));
                }

                return logFiles.OrderByDescending(x => x.LastWriteTime).Take(maxLogFiles).OrderBy(x => x.LastWriteTime).ToList();
            }

            private static string[] SearchInFile(string file, string searchText)
            {
                var lines = GetLogLines(file);
                return SearchInLines(lines, searchText);
            }

            private static string[] GetLogLines(string file)
            {
                try
                {
                    // FileShare.ReadWrite lets this open a file the logger may be appending to.
                    // The StreamReader disposes the stream it wraps, and any read failure gives no
                    // lines for that file.
                    var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    using (StreamReader reader = new StreamReader(fs))
                    {
                        var fileData = reader.ReadToEnd();
                        // Splitting on '\n' leaves a '\r' at the end of each line and an empty
                        // last element after the final CRLF.
                        return fileData.Split('\n');
                    }
                }
                catch
                { }
                return new string[] { };
            }

            private static string[] SearchInLines(string[] lines, string searchText)
            {
                return lines.Where(x => IsLineHaveSearchText(x, searchText)).Select(x => GetLineSearchResult(x, searchText)).ToArray();
            }

            /// <summary>
            /// A null or empty search text matches every line, including the empty trailing one.
            /// </summary>
            private static bool IsLineHaveSearchText(string line, string searchText)
            {
                if (string.IsNullOrEmpty(searchText))
                    return true;

                return line.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) != -1;
            }

            private static string GetLineSearchResult(string line, string searchText)
            {
                return line;
            }
        }
    }
}
