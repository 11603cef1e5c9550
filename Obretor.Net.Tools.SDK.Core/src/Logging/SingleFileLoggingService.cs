/*
 * Writes tab-separated log rows to one file, either at once or through an in-memory queue drained
 * by a timer or by explicit Flush calls. The public Append methods build a LogInfo and pass it to
 * Append. Append either writes it directly through AppendLogOnFile or enqueues it under a lock on
 * pendingLogs, and Flush dequeues under that same lock and hands each entry to AppendLogOnFile.
 * Verbosity filtering, row layout, retries and fallback to numbered side files all happen at write
 * time in AppendLogOnFile. CleanOnFileSizeReached deletes the main file and its side files
 * together once their combined size reaches a limit, and Dispose drains the queue before releasing
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Timers;

namespace Obretor.Net.Tools.SDK.Core.Logging
{
    public class SingleFileLoggingService : IGenericLoggingService, IDisposable
    {
        #region ENUM TYPES

        public enum CleanModalities
        {
            Manual = 0,
        }

        /// <summary>
        /// Units for CleanOnFileSizeReached; GetFileSizeInBytes multiplies by powers of 1024, so
        /// one Kb is 1024 bytes.
        /// </summary>
        public enum FileSizeFormats
        {
            B = 0,
            Kb = 1,
            Mb = 2,
            Gb = 3
        }

        /// <summary>
        /// The numeric order makes the comparisons in AppendLogOnFile work: debug rows are written
        /// only at High, info rows at Normal or High, and alert and error rows at every level.
        /// </summary>
        public enum LogVerbosityLevels
        {
            Low = -1,
            Normal = 0,
            High = 1
        }

        /// <summary>
        /// Only AppendLogOnFile reads the type, both to filter by verbosity and to choose the text
        /// of the TYPE column.
        /// </summary>
        protected enum LogTypes
        {
            DebugLog = -1,
            InfoLog = 0,
            AlertLog = 1,
            ErrorLog = 2
        }

        #endregion

        #region CLASS VARS

        /// <summary>
        /// Blank fill for the LID, DATE, TIME and TYPE columns on the continuation rows of a
        /// multi-line message. The widths of 5, 10 and 12 spaces match a five-character identifier,
        /// a yyyy-MM-dd date and an HH:mm:ss.fff time, and each is followed by a tab as on the
        /// first row, so later lines sit under the MESSAGE column.
        /// </summary>
        private const string EMPTY_ROW_PREFIX = "     \t          \t            \t     \t";
        /// <summary>
        /// Set only at the end of Dispose, so a second Dispose call returns at once.
        /// </summary>
        protected bool isDisposed = false;

        /// <summary>
        /// DateAndTime records when the entry was created, but AppendLogOnFile stamps the row with
        /// the moment it is written, so a queued entry shows its flush time.
        /// </summary>
        protected class LogInfo
        {
            public LogTypes LogType;
            public string Message;
            public DateTime DateAndTime;

            public LogInfo(LogTypes LogType, string Message)
            {
                this.LogType = LogType;
                this.Message = Message;
                this.DateAndTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Shared between callers of Append and the thread that runs Flush, and both lock on this
        /// instance. Dispose sets it to null afterwards.
        /// </summary>
        protected Queue<LogInfo> pendingLogs = new Queue<LogInfo>();
        protected SingleFileLoggingServiceSettings settings;
        /// <summary>
        /// True while Flush runs, so a tick that overlaps a running flush returns at once and
        /// Dispose can wait for that flush to end.
        /// </summary>
        protected bool flushInProgress = false;

        protected System.Timers.Timer FlushTimer;

        /// <summary>
        /// Main file path: LogDirPath combined with FileName plus Extension. Side files named
        /// FileName~N plus Extension are created next to it.
        /// </summary>
        protected string _CurrentLogFilePath;
        /// <summary>
        /// Five-character value written in the LID column of every row, fixed for the life of this
        /// instance.
        /// </summary>
        protected string _LoggerIdentifier;

        #endregion

        #region CONSTRUCTORS

        public static SingleFileLoggingService GetNew(string LogDirPath, string FileName, string Extension)
        {
            SingleFileLoggingServiceSettings settings = new SingleFileLoggingServiceSettings(LogDirPath, FileName, Extension);
            return new SingleFileLoggingService(settings);
        }

        /// <summary>
        /// Sets the verbosity on the settings before construction, so filtering uses it from the
        /// first write.
        /// </summary>
        public static SingleFileLoggingService GetNew(string LogDirPath, string FileName, string Extension, LogVerbosityLevels LogVerbosityLevel)
        {
            SingleFileLoggingServiceSettings settings = new SingleFileLoggingServiceSettings(LogDirPath, FileName, Extension);
            settings.LogVerbosityLevel = LogVerbosityLevel;
            return new SingleFileLoggingService(settings);
        }

        public static SingleFileLoggingService GetNew(SingleFileLoggingServiceSettings settings)
        {
            return new SingleFileLoggingService(settings);
        }

        /// <summary>
        /// A null settings object throws ArgumentException. Errors while creating the directory are
        /// swallowed here, because AppendLogOnFile tries to create it again before each write.
        /// </summary>
        protected SingleFileLoggingService(SingleFileLoggingServiceSettings settings)
        {
            if (settings == null)
                throw new ArgumentException("The parameter settings cannot be null");

            this.settings = settings;
            this._LoggerIdentifier = GetLoggerIdentifier();

            this._CurrentLogFilePath = PathsUtils.CombineWinPath(settings.LogDirPath, settings.FileName + settings.Extension);

            // The interval comes from LogsQueueExpiration, in milliseconds as System.Timers.Timer
            // takes it.
            FlushTimer = new System.Timers.Timer(this.settings.LogsQueueExpiration);

            // Without AutoFlush the timer never starts, so queued entries reach the file only
            // through Flush, Dispose, or switching DoNotUseQueue on.
            if (this.settings.AutoFlush)
            {
                FlushTimer.Elapsed += new ElapsedEventHandler(FlushTimer_Elapsed);
                FlushTimer.Start();
            }

            try
            {
                if (!settings.LogDirPath.IsEmpty() && !Directory.Exists(settings.LogDirPath))
                {
                    Directory.CreateDirectory(settings.LogDirPath);
                }
            }
            catch
            { }
        }

        #endregion

        #region PROPERTIES

        public string LoggerIdentifier
        {
            get
            {
                return this._LoggerIdentifier;
            }
        }

        public LogVerbosityLevels LogVerbosityLevel
        {
            get
            {
                return settings.LogVerbosityLevel;
            }
            set
            {
                settings.LogVerbosityLevel = value;
            }
        }

        public int MaxDequeuedLogPerFlush
        {
            get
            {
                return settings.MaxDequeuedLogPerFlush;
            }
        }

        public int PendingLogs
        {
            get
            {
                return pendingLogs.Count;
            }
        }

        public bool AutoFlush
        {
            get
            {
                return settings.AutoFlush;
            }
        }

        public bool DoNotUseQueue
        {
            get
            {
                return settings.DoNotUseQueue;
            }
            set
            {
                // When switching from queued to direct writing, everything still queued is written
                // first, so older entries reach the file before the next direct write. Any other
                // change only stores the value.
                if (!settings.DoNotUseQueue)
                {
                    if (value)
                        this.Flush(true);
                }

                settings.DoNotUseQueue = value;
            }
        }

        public string CurrentLogFilePath
        {
            get
            {
                return this._CurrentLogFilePath;
            }
        }

        #endregion

        #region METHODS

        public virtual void AppendDebug(string msg)
        {
            Append(new LogInfo(LogTypes.DebugLog, msg));
        }

        /// <summary>
        /// With logMethodName, the first message line is the caller's type and method in brackets;
        /// GetPreviousMethodName finds it as the frame just above this method.
        /// </summary>
        public virtual void AppendDebug(string msg, bool logMethodName)
        {
            string message;

            if (logMethodName)
            {
                message = String.Format("[{0}]\r\n{1}", GetPreviousMethodName(MethodInfo.GetCurrentMethod()), msg);
            }
            else
            {
                message = msg;
            }

            Append(new LogInfo(LogTypes.DebugLog, message));
        }

        /// <summary>
        /// Puts the given method name in brackets on its own line above the message, the same
        /// layout as the public overload.
        /// </summary>
        private void AppendDebug(string methodName, string msg)
        {
            string message = String.Format("[{0}]\r\n{1}", methodName, msg);
            Append(new LogInfo(LogTypes.DebugLog, message));
        }
        
        public virtual void AppendInfo(string msg)
        {
            Append(new LogInfo(LogTypes.InfoLog, msg));
        }

        public virtual void AppendAlert(string msg)
        {
            Append(new LogInfo(LogTypes.AlertLog, msg));
        }

        /// <summary>
        /// The caller's type and method are always prefixed. When this is called through
        /// AppendFatal or AppendFormatError, the frame above it is that wrapper, so the wrapper's
        /// name is logged.
        /// </summary>
        public virtual void AppendError(string msg)
        {
            string message = String.Format("[{0}]\r\n{1}", GetPreviousMethodName(MethodInfo.GetCurrentMethod()), msg);
            Append(new LogInfo(LogTypes.ErrorLog, message));
        }
        
        /// <summary>
        /// A null exception logs nothing. The row holds the bracketed caller name and the exception
        /// message, followed by ex.ToString() with its type, message and stack trace.
        /// </summary>
        public virtual void AppendError(Exception ex)
        {
            if (ex == null) return;

            string methodName = GetPreviousMethodName(MethodInfo.GetCurrentMethod());

            StringBuilder msg = new StringBuilder();
            msg.AppendFormat("[{0}]\r\n{1}", methodName, ex.Message).AppendLine();
            msg.AppendLine(ex.ToString());

            Append(new LogInfo(LogTypes.ErrorLog, msg.ToString()));
        }

        /// <summary>
        /// Unlike the exception-only overload, a null ex is still logged: the ?. operators turn its
        /// message and text into empty segments.
        /// </summary>
        public virtual void AppendError(string msg, Exception ex)
        {
            string methodName = GetPreviousMethodName(MethodInfo.GetCurrentMethod());

            StringBuilder message = new StringBuilder();
            message.AppendFormat("[{0}]\r\n{1}\r\n{2}", methodName, msg, ex?.Message).AppendLine();
            message.AppendLine(ex?.ToString());

            Append(new LogInfo(LogTypes.ErrorLog, message.ToString()));
        }

        /// <summary>
        /// A null entry is ignored. In direct mode the write, including any retry sleeps, runs on
        /// the calling thread. In queued mode the call only waits for the lock, which Flush holds
        /// for its whole batch of file writes.
        /// </summary>
        protected virtual void Append(LogInfo log)
        {
            if (log == null)
                return;

            if (this.settings.DoNotUseQueue)
            {
                this.AppendLogOnFile(log);
            }
            else
            {
                lock (this.pendingLogs)
                {
                    this.pendingLogs.Enqueue(log);
                }
            }
        }

        /// <summary>
        /// Drops entries whose message IsEmpty reports as empty, and entries below the current
        /// verbosity. The level that counts is the one in force at write time, not at append time.
        /// </summary>
        protected virtual void AppendLogOnFile(LogInfo log)
        {
            if (log == null || log.Message.IsEmpty()) return;
            if (log.LogType == LogTypes.DebugLog && settings.LogVerbosityLevel < LogVerbosityLevels.High) return;
            if (log.LogType == LogTypes.InfoLog && settings.LogVerbosityLevel < LogVerbosityLevels.Normal) return;

            DateTime logDateTime = DateTime.Now;
            StringBuilder logRow = new StringBuilder();
            string path = this.CurrentLogFilePath;

            try
            {
                // Checked on every write, so a directory that was deleted, or could not be created
                // at construction, is created again here.
                if (!Directory.Exists(settings.LogDirPath))
                {
                    Directory.CreateDirectory(settings.LogDirPath);
                }

                // A new main file first gets a header row and a blank line; the doubled braces in
                // the format string become literal braces.
                if (!File.Exists(path))
                {
                    logRow.AppendFormat("{{[LID]\t[DATE]\t[TIME]\t[TYPE]\t[MESSAGE]}}").AppendLine().AppendLine();
                }

                logRow.AppendFormat("{0}\t", this._LoggerIdentifier);
                logRow.AppendFormat("{0}\t", logDateTime.ToString("yyyy\\-MM\\-dd"));
                logRow.AppendFormat("{0}\t", logDateTime.ToString("HH\\:mm\\:ss\\.fff"));

                switch (log.LogType)
                {
                    case LogTypes.DebugLog:
                        logRow.Append("DEBUG\t");
                        break;

                    case LogTypes.InfoLog:
                        logRow.Append("INFO\t");
                        break;

                    case LogTypes.AlertLog:
                        logRow.Append("ALERT\t");
                        break;

                    case LogTypes.ErrorLog:
                        logRow.Append("ERROR\t");
                        break;
                }

                // Removing tabs keeps message text from opening extra columns; this also changes
                // log.Message on the entry itself.
                log.Message = log.Message.Replace("\t", String.Empty);

                // For a multi-line message the first line goes on the row and each later line goes
                // on its own row after EMPTY_ROW_PREFIX. For example, "A\nB" gives one full row
                // ending in A and one padded row holding B.
                if (log.Message.Contains("\n"))
                {
                    string[] msgRows = log.Message.Split('\n');

                    logRow.AppendLine(msgRows[0]);

                    for (int i = 1; i <= msgRows.GetUpperBound(0); i++)
                    {
                        string trimmedStr = msgRows[i].Trim("\r", StringComparison.CurrentCulture);
                        logRow.Append(EMPTY_ROW_PREFIX).AppendLine(trimmedStr);
                    }
                }
                else
                {
                    logRow.AppendLine(log.Message);
                }

                // Up to three attempts on the main file, sleeping 50 ms after each failed one,
                // including the third. A locked file therefore delays this call by about 150 ms
                // before the fallback starts.
                bool result = false;
                int tryNumber = 1;

                while (!result && tryNumber <= 3)
                {
                    if (this.AppendText(this.CurrentLogFilePath, logRow.ToString()))
                    {
                        result = true;
                    }
                    else
                    {
                        tryNumber++;
                        Thread.Sleep(50);
                    }
                }

                // If all three attempts fail, the row goes to the first of FileName~1 through
                // FileName~100 plus Extension that accepts it; with FileName app and Extension
                // .log that starts at app~1.log. If none accepts it, the method returns without
                // writing the row.
                if (!result)
                {
                    for (int i = 1; i <= 100; i++)
                    {
                        string fileNameWithCounter = string.Format("{0}~{1}{2}", this.settings.FileName, i.ToString(), this.settings.Extension);
                        string outputPath = PathsUtils.CombineWinPath(this.settings.LogDirPath, fileNameWithCounter);

                        if (this.AppendText(outputPath, logRow.ToString()))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception, such as one from creating the directory, is rethrown as a
                // plain Exception whose message is "Error: " plus the original's full text. During
                // Flush, the entries not yet dequeued stay in the queue.
                throw new Exception("Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Adds up the sizes of the main file and of every FileName~*Extension file directly in
        /// LogDirPath. Once the total reaches the limit it deletes all of them; below the limit
        /// nothing changes. Example: 5 and Mb give 5,242,880 bytes, so a 4 MB main file plus a 2 MB
        /// side file reach the limit and both are deleted. A limit of zero or less becomes 0 bytes,
        /// so any existing files are deleted on every call. Returns false only when an exception
        /// occurs.
        /// </summary>
        public virtual bool CleanOnFileSizeReached(long maxFileSize, FileSizeFormats FileSizeFormat)
        {
            try
            {
                List<FileInfo> logFileInfoToDelete = new List<FileInfo>();

                long maxFileSizeBytes = this.GetFileSizeInBytes(maxFileSize, FileSizeFormat);

                long actualSizeBytes = 0;

                FileInfo mainLogFileInfo = new FileInfo(CurrentLogFilePath);
                if (mainLogFileInfo.Exists)
                {
                    logFileInfoToDelete.Add(mainLogFileInfo);
                    actualSizeBytes += mainLogFileInfo.Length;
                }

                DirectoryInfo logsPath = new DirectoryInfo(settings.LogDirPath);
                if (logsPath.Exists)
                {
                    FileInfo[] previousLogFiles = logsPath.GetFiles(String.Format("{0}~*{1}", settings.FileName, settings.Extension), SearchOption.TopDirectoryOnly);
                    foreach (FileInfo logFileInfo in previousLogFiles)
                    {
                        logFileInfoToDelete.Add(logFileInfo);
                        actualSizeBytes += logFileInfo.Length;
                    }
                }

                if (actualSizeBytes >= maxFileSizeBytes)
                {
                    foreach (FileInfo logFileInfo in logFileInfoToDelete)
                    {
                        // Refresh reloads the Exists value cached when the list was built, so the
                        // check sees the file's current state before Delete.
                        logFileInfo.Refresh();
                        if (logFileInfo.Exists)
                            logFileInfo.Delete();
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Zero or negative sizes give 0. Otherwise the size is multiplied by a power of 1024: 3 Kb
        /// is 3072 bytes and 2 Gb is 2,147,483,648. An enum value outside the four named ones
        /// throws.
        /// </summary>
        private long GetFileSizeInBytes(long FileSize, FileSizeFormats FileSizeFormat)
        {
            if (FileSize <= 0)
                return 0;

            long LogFileBytesSize;

            switch (FileSizeFormat)
            {
                case FileSizeFormats.B:
                    LogFileBytesSize = FileSize;
                    break;
                case FileSizeFormats.Kb:
                    LogFileBytesSize = FileSize * 1024;
                    break;
                case FileSizeFormats.Mb:
                    LogFileBytesSize = FileSize * (long)System.Math.Pow(1024, 2);
                    break;
                case FileSizeFormats.Gb:
                    LogFileBytesSize = FileSize * (long)System.Math.Pow(1024, 3);
                    break;

                default:
                    throw new Exception("Unsupported file size format");
            }

            return LogFileBytesSize;
        }

        /// <summary>
        /// Appends by opening or creating the file and seeking to its end. Others may read but not
        /// write while it is open, so a file held open for writing elsewhere makes the open fail.
        /// Any exception returns false, which drives the retry and fallback in AppendLogOnFile.
        /// StreamWriter with Encoding.UTF8 writes a byte order mark only when it starts at position
        /// 0, that is, into a new or empty file.
        /// </summary>
        private bool AppendText(string filePath, string msg)
        {
            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                {
                    fs.Seek(0, SeekOrigin.End);

                    StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);
                    sw.Write(msg);

                    sw.Flush();
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns without writing if another flush is already running, the queue is empty or
        /// already released by Dispose. Without FlushAll, at most MaxDequeuedLogPerFlush entries
        /// are written per call, and the rest stay queued for the next timer tick.
        /// </summary>
        public void Flush(bool FlushAll)
        {
            if (flushInProgress || pendingLogs == null || pendingLogs.Count == 0)
                return;

            flushInProgress = true;

            try
            {
                // The same lock as Append, so entries are not enqueued while they are taken out.
                lock (this.pendingLogs)
                {
                    // Example: with MaxDequeuedLogPerFlush at 100 and 250 entries queued, timer
                    // ticks write 100, then 100, then 50, while FlushAll writes all 250 in one
                    // call.
                    for (int i = 0; pendingLogs.Count > 0 && (FlushAll || i < this.MaxDequeuedLogPerFlush); i++)
                    {
                        AppendLogOnFile(pendingLogs.Dequeue());
                    }
                }
            }
            finally
            {
                flushInProgress = false;
            }
        }

        /// <summary>
        /// Walks the current stack for the frame whose method is currentMethod and returns the next
        /// frame's method as its reflected type's full name, a dot and the method name. Returns an
        /// empty string when currentMethod is not found or any step throws.
        /// </summary>
        private static string GetPreviousMethodName(MethodBase currentMethod)
        {
            string toReturn = String.Empty;

            try
            {
                StackTrace stackTrace = new StackTrace(true);

                for (int i = 0; i <= stackTrace.FrameCount - 1; i++)
                {
                    StackFrame stackFrame = stackTrace.GetFrame(i);
                    MethodBase stackMethod = stackFrame.GetMethod();

                    if (object.ReferenceEquals(stackMethod, currentMethod))
                    {
                        if (i + 1 > stackTrace.FrameCount)
                            break;

                        StackFrame prevStackFrame = stackTrace.GetFrame(i + 1);
                        MethodBase prevStackMethod = prevStackFrame.GetMethod();

                        toReturn = prevStackMethod.ReflectedType.ToString() + "." + prevStackMethod.Name;

                        break;
                    }
                }
            }
            catch
            {
                return String.Empty;
            }

            return toReturn;
        }

        /// <summary>
        /// Hashes the process id joined with a new Guid, takes the absolute value and forces the
        /// decimal text to exactly five characters: "42" becomes "***42" and "1234567890" becomes
        /// "12390". A hash of int.MinValue makes Math.Abs throw, and any exception gives "-----".
        /// Because the Guid is new on each call, separate instances writing to one file get
        /// different values.
        /// </summary>
        private static string GetLoggerIdentifier()
        {
            string loggerID;

            try
            {
                int currentProcessId = Process.GetCurrentProcess().Id;

                loggerID = System.Math.Abs((currentProcessId.ToString() + System.Guid.NewGuid().ToString()).GetHashCode()).ToString();

                if (loggerID.Length < 5)
                {
                    loggerID = new string('*', 5 - loggerID.Length) + loggerID;
                }
                if (loggerID.Length > 5)
                {
                    loggerID = loggerID.Substring(0, 3) + loggerID.Substring(loggerID.Length - 2, 2);
                }
            }
            catch
            {
                loggerID = new string('-', 5);
            }

            return loggerID;
        }

        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread, so it can overlap Append calls
        /// on other threads; both share pendingLogs under its lock. Each tick writes at most one
        /// batch.
        /// </summary>
        private void FlushTimer_Elapsed(object source, ElapsedEventArgs e)
        {
            this.Flush(false);
        }

        /// <summary>
        /// Stops the timer, polls every 250 ms until a running flush ends, writes every remaining
        /// entry, then sets the queue to null so later Flush calls return at once.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            FlushTimer.Stop();

            while (flushInProgress)
                Thread.Sleep(250);

            this.Flush(true);

            this.pendingLogs = null;

            isDisposed = true;
        }
        #endregion

        #region IGenericLoggingService Members


        /// <summary>
        /// string.Format fills the placeholders in msg from paramsList and throws FormatException
        /// if msg refers to an index that paramsList lacks.
        /// </summary>
        public void AppendFormatDebug(string msg, params string[] paramsList)
        {
            AppendDebug(string.Format(msg, paramsList));
        }

        public void AppendFormatInfo(string msg, params string[] paramsList)
        {
            AppendInfo(string.Format(msg, paramsList));
        }

        public void AppendFormatAlert(string msg, params string[] paramsList)
        {
            AppendAlert(string.Format(msg, paramsList));
        }

        public void AppendFormatError(string msg, params string[] paramsList)
        {
            AppendError(string.Format(msg, paramsList));
        }

        /// <summary>
        /// There is no separate fatal level: the Fatal methods log through the AppendError
        /// overloads, so their rows show ERROR.
        /// </summary>
        public void AppendFatal(string msg)
        {
            AppendError(msg);
        }

        public void AppendFormatFatal(string msg, params string[] paramsList)
        {
            AppendError(string.Format(msg, paramsList));
        }

        public void AppendFatal(Exception ex)
        {
            AppendError(ex);
        }

        public void AppendFatal(string msg, Exception ex)
        {
            AppendError(msg, ex);
        }
        #endregion
    }

}
