/*
 * Buffers log entries and writes them as text lines to files in a log folder, moving to new files
 * by size and/or date and deleting files by age. Each Append method builds a LogInfo and filters
 * it by type against the settings. The subclass's GenerateLog renders it, and the entry is either
 * written at once or queued. Flush drains the queue through AppendLogOnFile and WriteLogOnFile,
 * from the timer with a cap per run or in full on demand, and then calls ArchiveLogs, which
 * renames oversized files with "^" and re-resolves currentFile. logsCache doubles as the lock for
 * the queue, and currentFile with currentFileSize is the shared target state.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Timers;

#endregion

namespace Obretor.Net.Tools.SDK.Core.Logging
{
    /// <summary>
    /// Subclasses supply only the file header and the text of each entry; queueing, timing, file
    /// naming, rollover and cleanup all happen here.
    /// </summary>
    public abstract class BaseFilesLoggingService : IGenericFileLoggingService
    {
        #region Private fields

        /// <summary>
        /// Dispose checks this flag and isDisposing so that a second call returns without doing
        /// anything.
        /// </summary>
        protected bool isDisposed;
        protected bool isDisposing;
        protected BaseFilesLoggingServiceSettings _Settings;

        /// <summary>
        /// Flush sets this flag under the logsCache lock and clears it in its finally block;
        /// Dispose polls it before doing its final flush.
        /// </summary>
        protected bool flushInProgress;
        /// <summary>
        /// ArchiveLogs checks and sets this flag without a lock, so a call made while archiving is
        /// already running returns at once.
        /// </summary>
        protected bool archivingInProgress;
        /// <summary>
        /// FIFO queue of rendered entries, also used as the lock object for every enqueue and
        /// dequeue; Dispose sets it to null as its last step.
        /// </summary>
        protected Queue<LogInfo> logsCache = new Queue<LogInfo>();
        /// <summary>
        /// The interval is LogsQueueExpiration in milliseconds; the timer is created in every case
        /// but only started when AutoFlush is set.
        /// </summary>
        protected System.Timers.Timer FlushTimer;
        /// <summary>
        /// Resolved once in the constructor, from LogDirPath or the current directory when that
        /// setting is empty.
        /// </summary>
        protected DirectoryInfo logFilesDirectory;
        protected string _LoggerIdentifier;

        protected string _FileHeader;

        protected string f;

        protected FileInfo currentFile;
        /// <summary>
        /// Holds the size on disk read by InitializeCurrentFile plus the UTF-8 byte count of each
        /// message accepted since then, queued or written. The count excludes newlines and the
        /// header.
        /// </summary>
        protected ulong currentFileSize;
        /// <summary>
        /// Regenerated by InitializeCurrentFile, and written only as the first line of a file that
        /// did not exist before the write.
        /// </summary>
        protected string currentFileHeader;

        protected string replacementStringWhenEqualToFieldsSeparator;

        #endregion Private fields
        #region Constructors and Destructors

        /// <summary>
        /// Runs its steps in order: settings, identifier, current file, timer, folder, cleanup.
        /// InitializeCurrentFile only computes a path and reads a size, so it can run before the
        /// folder exists. A null argument raises ArgumentException.
        /// </summary>
        protected BaseFilesLoggingService(BaseFilesLoggingServiceSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentException("The parameter settings cannot be null");
            }

            //field initialization
            _Settings = (BaseFilesLoggingServiceSettings)settings.Clone();

            // A five-character id for this instance; see GetLoggerIdentifier.
            _LoggerIdentifier = GetLoggerIdentifier();

            //initialize the current file
            InitializeCurrentFile();

            //initialize the file-flush timer
            //based on _Settings.LogsQueueExpiration
            //and based on _Settings.AutoFlush

            FlushTimer = new System.Timers.Timer(_Settings.LogsQueueExpiration);

            // Without AutoFlush, queued entries reach disk only through an explicit Flush,
            // Dispose, or a rollover that Append detects.
            if (_Settings.AutoFlush)
            {
                FlushTimer.Elapsed += new ElapsedEventHandler(FlushTimer_Elapsed);
                FlushTimer.Start();
            }

            //Create the Log Dir Path if not exists
            try
            {
                // Any failure here is swallowed; later writes then fail inside WriteLogOnFile,
                // which returns false instead of throwing.
                if (!string.IsNullOrEmpty(_Settings.LogDirPath) && !Directory.Exists(_Settings.LogDirPath))
                {
                    Directory.CreateDirectory(_Settings.LogDirPath);
                }
            }
            catch { }

            // An empty path means the current folder, where GetFilePath puts the files.
            logFilesDirectory = new DirectoryInfo(string.IsNullOrEmpty(_Settings.LogDirPath) ? Directory.GetCurrentDirectory() : _Settings.LogDirPath);

            //if CleanModality is OnInitialization then clear old logs
            if (_Settings.CleanModality == CleanModalities.OnInitialization)
            {
                // The bool result is ignored, so a failed cleanup does not stop construction.
                ClearOldLogs();
            }
        }

        /// <summary>
        /// Dispose the unmanaged resources
        /// </summary>
        public void Dispose()
        {
            //if already disposing or already disposed
            //then exit without doing nothing
            if (isDisposing)
            {
                return;
            }

            if (isDisposed)
            {
                return;
            }

            // Stopping the timer blocks new timer flushes, but one already raised may still be
            // running, hence the wait loop below.
            isDisposing = true;

            FlushTimer.Stop();

            // Polls every 250 ms until a running Flush, from the timer or another thread, clears
            // the flag.
            while (flushInProgress)
            {
                System.Threading.Thread.Sleep(250);
            }

            // Drains every queued entry whatever MaxDequeuedLogPerFlush is, and may archive files.
            Flush(true);

            //if CleanModality is OnDispose then clear old logs
            if (_Settings.CleanModality == CleanModalities.OnDispose)
            {
                ClearOldLogs();
            }

            logsCache = null;
            isDisposed = true;
            isDisposing = true;
        }

        #endregion Constructors and Destructors

        #region Public Properties

        public string LoggerIdentifier
        {
            get { return _LoggerIdentifier; }
        }

        /// <summary>
        /// Gets the number of items that are cached to be flushhed
        /// </summary>
        public int CachePendingLogs
        {
            // Reads Count without taking the logsCache lock, so the value is only a snapshot while
            // other threads append or flush.
            get { return logsCache.Count; }
        }

        #endregion

        #region Public Methods

        #region IGenericLoggingService Methods

        //DEBUG
        public virtual void AppendDebug(string msg)
        {
            this.Append(new LogInfo(LogTypes.DebugLog, msg));
        }

        public virtual void AppendFormatDebug(string msg, params string[] paramsList)
        {
            // String.Format throws on a null template or bad placeholders; only AppendFormatInfo
            // guards against this.
            this.Append(new LogInfo(LogTypes.DebugLog, String.Format(msg, paramsList)));
        }

        /// <summary>
        /// With logMethodName, GetPreviousMethodName is given this method and returns the frame
        /// above it, so the text begins with a "[Type.Method]" line naming the caller.
        /// </summary>
        public virtual void AppendDebug(string msg, bool logMethodName)
        {
            string txt;

            if (logMethodName)
            {
                txt = String.Format("[{0}]\r\n{1}", GetPreviousMethodName(System.Reflection.MethodInfo.GetCurrentMethod()), msg);
            }
            else
            {
                txt = msg;
            }
            this.Append(new LogInfo(LogTypes.DebugLog, txt));
        }

        //INFO
        public virtual void AppendInfo(string msg)
        {
            this.Append(new LogInfo(LogTypes.InfoLog, msg));
        }

        public virtual void AppendFormatInfo(string msg, params string[] paramsList)
        {
            // When msg or paramsList is null, the template is logged unformatted. For example,
            // AppendFormatInfo("x {0}", null) logs "x {0}".
            this.Append(new LogInfo(LogTypes.InfoLog, msg == null || paramsList == null ? msg : String.Format(msg, paramsList)));
        }

        //ALERT
        public virtual void AppendAlert(string msg)
        {
            this.Append(new LogInfo(LogTypes.WarnLog, msg));
        }

        public virtual void AppendFormatAlert(string msg, params string[] paramsList)
        {
            this.Append(new LogInfo(LogTypes.WarnLog, String.Format(msg, paramsList)));
        }

        //ERROR
        public virtual void AppendError(string msg)
        {
            // Unlike AppendInfo and AppendAlert, the error and fatal overloads without Format
            // always prefix the calling method's name.
            string txt = String.Format("[{0}]\r\n{1}", GetPreviousMethodName(System.Reflection.MethodInfo.GetCurrentMethod()), msg);
            this.Append(new LogInfo(LogTypes.ErrorLog, txt));
        }

        public virtual void AppendFormatError(string msg, params string[] paramsList)
        {
            this.Append(new LogInfo(LogTypes.ErrorLog, String.Format(msg, paramsList)));
        }

        public virtual void AppendError(Exception Ex)
        {
            // A null exception is dropped without logging anything.
            if (Ex == null)
            {
                return;
            }

            string prevMethod = GetPreviousMethodName(System.Reflection.MethodInfo.GetCurrentMethod());
            // Exception.ToString includes the type, the message, inner exceptions and the stack
            // trace.
            string txt = String.Format("[{0}]\r\n{1}", prevMethod, Ex.ToString());
            this.Append(new LogInfo(LogTypes.ErrorLog, txt));
        }

        public virtual void AppendError(string msg, Exception Ex)
        {
            string prevMethod = GetPreviousMethodName(System.Reflection.MethodInfo.GetCurrentMethod());
            // Only the exception's Message is added here; a null Ex leaves the third line empty.
            string txt = String.Format("[{0}]\r\n{1}\r\n{2}", prevMethod, msg, Ex?.Message);
            this.Append(new LogInfo(LogTypes.ErrorLog, txt));
        }

        //FATAL ERROR
        public virtual void AppendFatal(string msg)
        {
            string txt = String.Format("[{0}]\r\n{1}", GetPreviousMethodName(System.Reflection.MethodInfo.GetCurrentMethod()), msg);
            this.Append(new LogInfo(LogTypes.FatalError, txt));
        }

        public virtual void AppendFormatFatal(string msg, params string[] paramsList)
        {
            this.Append(new LogInfo(LogTypes.FatalError, String.Format(msg, paramsList)));
        }

        /// <summary>
        /// Follows the same steps as AppendError(Exception), but with the FatalError type, which
        /// AppendFatalLogs filters.
        /// </summary>
        public virtual void AppendFatal(Exception Ex)
        {
            if (Ex == null)
            {
                return;
            }

            string prevMethod = GetPreviousMethodName(System.Reflection.MethodInfo.GetCurrentMethod());
            string txt = String.Format("[{0}]\r\n{1}", prevMethod, Ex.ToString());
            this.Append(new LogInfo(LogTypes.FatalError, txt));
        }

        public virtual void AppendFatal(string msg, Exception Ex)
        {
            string prevMethod = GetPreviousMethodName(System.Reflection.MethodInfo.GetCurrentMethod());
            string txt = String.Format("[{0}]\r\n{1}\r\n{2}", prevMethod, msg, Ex?.Message);
            this.Append(new LogInfo(LogTypes.FatalError, txt));
        }

        #endregion

        /// <summary>
        /// Splits the text at its first non-digit into a number and a unit. For example, "217kB"
        /// gives "217" and "kb", so 217*1024 = 222208 bytes. "2" has no unit and defaults to Mb,
        /// giving 2097152. A leading space or sign makes the number part empty, so TryParse fails
        /// and an ArgumentException is thrown.
        /// </summary>
        public static ulong GetFileSizeInBytes(string FileSize)
        {
            ulong num = 0;
            FileSizeFormats FileSizeFormat = FileSizeFormats.Mb;  //if not specified the format is in MB

            //254b
            //217kB
            //2Mb
            //3Gb

            if (FileSize == null || FileSize.Trim().Length == 0)
            {
                throw new ArgumentException("FileSize parameter cannot be null or empty");
            }

            char[] chars = FileSize.ToCharArray();
            int idx = -1;

            for (int i = 0; i < chars.Length; i++)
            {
                if (!char.IsDigit(chars[i]))
                {
                    idx = i;
                    break;
                }
            }

            string NumPart;
            string StrFormatPart;
            if (idx < 0)
            {
                NumPart = FileSize;
                StrFormatPart = "Mb";
            }
            else
            {
                NumPart = FileSize.Substring(0, idx).Trim();        //it cannot contains only white spaces
                // Spaces between number and unit are trimmed away, so "2 Mb" is read the same as
                // "2Mb".
                StrFormatPart = FileSize.Substring(idx, FileSize.Length - idx).Trim();
            }

            if (!ulong.TryParse(NumPart, out num))
            {
                throw new ArgumentException("Invalid size exception");
            }

            // Units are matched without regard to case; anything other than b, kb, mb or gb
            // throws.
            switch (StrFormatPart.ToLower())
            {
                case "b":
                    FileSizeFormat = FileSizeFormats.B;
                    break;
                case "kb":
                    FileSizeFormat = FileSizeFormats.Kb;
                    break;
                case "mb":
                    FileSizeFormat = FileSizeFormats.Mb;
                    break;
                case "gb":
                    FileSizeFormat = FileSizeFormats.Gb;
                    break;
                default:
                    throw new ArgumentException("Invalid size format exception");
            }

            return GetFileSizeInBytes(num, FileSizeFormat);
        }

        /// <summary>
        /// The enum value is the power of 1024 per unit. For example, 3 with Gb gives 3*1073741824
        /// = 3221225472 bytes. Zero returns 0 for every unit.
        /// </summary>
        public static ulong GetFileSizeInBytes(ulong FileSize, FileSizeFormats FileSizeFormat)
        {
            if (FileSize <= 0)
            {
                return 0;
            }

            ulong bytes;

            switch (FileSizeFormat)
            {
                case FileSizeFormats.B:
                    bytes = FileSize; //Size ;
                    break;
                case FileSizeFormats.Kb:
                    bytes = FileSize * 1024;
                    break;
                case FileSizeFormats.Mb:
                    bytes = FileSize * (ulong)Math.Pow(1024, 2);
                    break;
                case FileSizeFormats.Gb:
                    bytes = FileSize * (ulong)Math.Pow(1024, 3);
                    break;
                default:
                    throw new Exception("Unsupported file size format");
            }
            return bytes;
        }

        /// <summary>
        /// Write the cached logs on file and archive log files when are greater than MaximumFileSize
        /// </summary>
        public void Flush(bool flushAll)
        {
            // A flush that is already running, or an empty queue, makes a second call return at
            // once, so calls that overlap do not run twice. Without the queue, entries are already
            // written and only the archiving below is left to do.
            lock (logsCache)
            {
                if (flushInProgress || (logsCache.Count == 0 && !_Settings.DoNotUseQueue))
                {
                    return;
                }

                flushInProgress = true;
            }

            try
            {
                int processedLogs = 0;
                // The lock is held for the whole drain, so threads calling Append with the queue
                // in use wait until these writes end. With flushAll false, at most
                // MaxDequeuedLogPerFlush entries are written: 250 queued with a cap of 100 leaves
                // 150 for the next tick.
                lock (logsCache)
                {
                    //process the queue in FIFO list
                    while (logsCache.Count > 0 && (flushAll || processedLogs < _Settings.MaxDequeuedLogPerFlush))
                    {
                        LogInfo curr = logsCache.Dequeue();
                        this.AppendLogOnFile(curr);
                        processedLogs++;
                    }
                }

                //if log rolling type is not None and
                //if using a DATE rolling or if the file size exceeds the file maximum size
                //or if the current date was modified

                bool shouldArchiveFiles = false;

                // Size and Composite archive once the tracked size reaches the limit. Date, and
                // the other styles below the limit, archive only when the path computed for the
                // current time differs from currentFile, as happens at a date boundary.
                if (_Settings.RollingStyle != LogFileRollingStyles.None)
                {
                    if (_Settings.RollingStyle != LogFileRollingStyles.Date && currentFileSize >= _Settings.MaximumFileSizeInBytes)
                    {
                        shouldArchiveFiles = true;
                    }
                    else if (!GetFilePath().IsEqual(currentFile.FullName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        shouldArchiveFiles = true;
                    }
                }

                if (shouldArchiveFiles)
                {
                    // A timer flush passes false, so only currentFile is checked. Dispose and
                    // Append pass true, so the whole folder is scanned.
                    ArchiveLogs(flushAll);
                }
            }
            finally
            {
                // Clearing the flag in finally stops an exception from archiving from making every
                // later Flush return at once.
                flushInProgress = false;
            }
        }

        /// <summary>
        /// Archive the log files greater than MaximumFileSize
        /// renaming them with a "^" and the first free index
        /// and then reinitialize the current file
        /// </summary>
        public void ArchiveLogs(bool archiveEntireFolder)
        {
            if (archivingInProgress)
            {
                return;
            }
            //only if the logs should be roled
            if (_Settings.RollingStyle == LogFileRollingStyles.None)
            {
                return;
            }

            try
            {
                //set the archive files operation as in progress
                archivingInProgress = true;
                // Refresh makes Exists reflect the disk now, not the state cached when the
                // DirectoryInfo was created.
                logFilesDirectory.Refresh();

                if (!logFilesDirectory.Exists)
                {
                    // Returning here still runs the finally block, but currentFile is not
                    // re-resolved.
                    return;
                }

                string filesSearchPattern = null;
                switch (_Settings.RollingStyle)
                {
                    case LogFileRollingStyles.Size:
                        // Date text sits between prefix and suffix in dated names, so those styles
                        // need the extra wildcard. For example, prefix "app", suffix "_log" and
                        // ext ".txt" give "app_log*.txt" for Size and "app*_log*.txt" for dated
                        // styles. The trailing wildcard also matches "~N" fallback files and "^"
                        // archives.
                        filesSearchPattern = String.Format("{0}{1}*{2}", _Settings.FilePrefix, _Settings.FileSuffix, _Settings.Extension);
                        break;
                    case LogFileRollingStyles.Date:
                    case LogFileRollingStyles.Composite:
                        filesSearchPattern = String.Format("{0}*{1}*{2}", _Settings.FilePrefix, _Settings.FileSuffix, _Settings.Extension);
                        break;
                    default:
                        throw new Exception("Unsupported LogFileRollingStyles");
                }
                FileInfo[] filesCanBeArchived = archiveEntireFolder ? logFilesDirectory.GetFiles(filesSearchPattern, SearchOption.TopDirectoryOnly) : new FileInfo[] { currentFile };

                foreach (var fileInfo in filesCanBeArchived)
                {
                    // Only files strictly larger than the limit are renamed. Names that already
                    // contain "^" are skipped, so archives are never archived again.
                    if ((ulong)fileInfo.Length > _Settings.MaximumFileSizeInBytes && fileInfo.Name.IndexOf("^") == -1)
                    {
                        // When the configured extension ends with the file's own extension, for
                        // example ".log.txt" against ".txt", the full configured extension is used
                        // as the part to strip.
                        string usedExtension = _Settings.Extension.EndsWith(fileInfo.Extension, StringComparison.CurrentCultureIgnoreCase) ? _Settings.Extension : fileInfo.Extension;
                        string nameWithSameSettings = fileInfo.Name.TrimEnd(usedExtension, StringComparison.CurrentCultureIgnoreCase) + "^";

                        // FilesUtils picks a name that does not yet exist in the folder, using
                        // this "^"-ended stem, the extension and the ByIndex mode.
                        var fileName = FilesUtils.GetNotExistentFileName(logFilesDirectory.FullName, nameWithSameSettings, "", usedExtension, FilesUtils.NotExistentFileNameIdentifiers.ByIndex);
                        fileInfo.MoveTo(PathsUtils.CombineWinPath(logFilesDirectory.FullName, fileName));
                    }
                }

                // Runs even when nothing was renamed. After a date change this moves currentFile
                // to the new date's path; after a rename it reads the new file's real size, 0 if
                // absent, and makes a fresh header.
                InitializeCurrentFile();
            }
            finally
            {
                archivingInProgress = false;    //archiving finished
            }
        }
        /// <summary>
        /// Deletes matching files whose last write is more than DailyRolledLogsDuration days ago.
        /// With 30, a file written 30.5 days ago goes and one written exactly 30 days ago stays. A
        /// missing folder counts as success; any exception returns false, and files later in the
        /// list are then not deleted.
        /// </summary>
        public bool ClearOldLogs()
        {
            bool success;
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(string.IsNullOrEmpty(_Settings.LogDirPath) ? Directory.GetCurrentDirectory() : _Settings.LogDirPath);
                if (!dInfo.Exists)
                {
                    return true;
                }

                string filesSearchPattern = null;

                switch (_Settings.RollingStyle)
                {
                    case LogFileRollingStyles.None:
                    case LogFileRollingStyles.Size:
                        filesSearchPattern = String.Format("{0}{1}*{2}", _Settings.FilePrefix, _Settings.FileSuffix, _Settings.Extension);
                        break;
                    case LogFileRollingStyles.Date:
                    case LogFileRollingStyles.Composite:
                        filesSearchPattern = String.Format("{0}*{1}*{2}", _Settings.FilePrefix, _Settings.FileSuffix, _Settings.Extension);
                        break;
                    default:
                        throw new Exception("Unsupported LogFileRollingStyles");
                }

                // Archived "^" files and "~N" fallback files match this pattern too, so age-based
                // deletion covers them.
                FileInfo[] filesCanBeArchived = logFilesDirectory.GetFiles(filesSearchPattern, SearchOption.TopDirectoryOnly);
                DateTime now = DateTime.Now;

                List<FileInfo> oldFiles = new List<FileInfo>();

                foreach (FileInfo fInfo in filesCanBeArchived)
                {
                    //if the file is older than X days
                    if (now.Subtract(fInfo.LastWriteTime).TotalDays > _Settings.DailyRolledLogsDuration)
                    {
                        oldFiles.Add(fInfo);
                    }
                }

                foreach (FileInfo fInfo in oldFiles)
                {
                    fInfo.Delete();
                }

                success = true;
            }
            catch
            {
                success = false;
            }

            return success;
        }

        #endregion Public Methods

        #region Internal methods

        public string GetCurrentLogFilePath()
        {
            return this.currentFile.FullName;
        }

        protected string GetFilePath()
        {
            return GetFilePath(DateTime.Now, null);
        }

        protected string GetFilePath(LogInfo log)
        {
            return GetFilePath(log == null ? DateTime.Now : log.DateAndTime, null);
        }

        protected string GetFilePath(LogInfo log, int? logIndex)
        {
            return GetFilePath(log == null ? DateTime.Now : log.DateAndTime, logIndex);
        }

        /// <summary>
        /// Builds prefix, then date text for dated styles, then suffix with "~index" when an index
        /// is given, then the extension. For example, Size with prefix "app", suffix "_log", ext
        /// ".txt" and index 2 gives "app_log~2.txt".
        /// </summary>
        protected string GetFilePath(DateTime logDate, int? logIndex)
        {
            string filename = string.Empty;

            //add an increment to the file name
            string finalFileSuffix = logIndex == null ? _Settings.FileSuffix : string.Format("{0}~{1}", _Settings.FileSuffix, logIndex.ToString());

            switch (_Settings.RollingStyle)
            {
                case LogFileRollingStyles.None:
                case LogFileRollingStyles.Size:
                    filename = string.Format("{0}{1}{2}", _Settings.FilePrefix, finalFileSuffix, _Settings.Extension);
                    break;
                case LogFileRollingStyles.Date:
                case LogFileRollingStyles.Composite:
                    var rollStyle = _Settings.DateRollingStyles;
                    // A DateRollingStyles value outside the three cases leaves filename empty, so
                    // only the directory part is returned.
                    switch (rollStyle)
                    {
                        case LogFilePerDateRollingStyles.Daily:
                            filename = string.Format("{0}{1}{2}{3}", _Settings.FilePrefix, logDate.ToString(_Settings.DateRollingStyleDailyFormat), finalFileSuffix, _Settings.Extension);

                            break;
                        case LogFilePerDateRollingStyles.Monthly:
                            filename = string.Format("{0}{1}{2}{3}", _Settings.FilePrefix, logDate.ToString(_Settings.DateRollingStyleMonthlyFormat), finalFileSuffix, _Settings.Extension);
                            break;
                        case LogFilePerDateRollingStyles.Yearly:
                            filename = string.Format("{0}{1}{2}{3}", _Settings.FilePrefix, logDate.ToString(_Settings.DateRollingStyleYearlyFormat), finalFileSuffix, _Settings.Extension);
                            break;
                    }
                    break;
                default:
                    throw new Exception("Unsupported LogFileRollingStyles");
            }

            return PathsUtils.CombineWinPath(_Settings.LogDirPath, filename);
        }
        /// <summary>
        /// Called by the constructor and at the end of ArchiveLogs; it resets currentFileSize from
        /// the disk, discarding the running estimate.
        /// </summary>
        protected void InitializeCurrentFile()
        {
            //Get Current File
            currentFile = new FileInfo(GetFilePath());
            currentFileSize = (ulong)(currentFile.Exists ? currentFile.Length : 0);

            this.currentFileHeader = GenerateFileHeader();
        }

        /// <summary>
        /// Method used from each services for logging purpose
        /// </summary>
        /// <param name="log">Log object</param>
        protected virtual void Append(LogInfo log)
        {
            // Null entries, and messages that IsEmpty reports as empty, are dropped before any
            // filtering or rendering.
            if (log == null || log.Message.IsEmpty())
            {
                return;
            }

            if (log.LogType == LogTypes.DebugLog && !_Settings.AppendDebugLogs)
            {
                return;
            }

            if (log.LogType == LogTypes.ErrorLog && !_Settings.AppendErrorLogs)
            {
                return;
            }

            if (log.LogType == LogTypes.FatalError && !_Settings.AppendFatalLogs)
            {
                return;
            }

            if (log.LogType == LogTypes.InfoLog && !_Settings.AppendInfoLogs)
            {
                return;
            }

            if (log.LogType == LogTypes.WarnLog && !_Settings.AppendWarnLogs)
            {
                return;
            }

            // The text is rendered once, at append time, and stored on the entry, so a later
            // queued write uses exactly this text.
            string logMessage = GenerateLog(log);

            log.LogStringRepresentation = logMessage;

            // Without the queue, the write happens on the caller's thread and outside the
            // logsCache lock.
            if (_Settings.DoNotUseQueue)
            {
                //Write On File
                AppendLogOnFile(log);
            }
            else
            {
                lock (logsCache)
                {
                    logsCache.Enqueue(log);
                }
            }

            //Update the current log file size
            currentFileSize += (ulong)System.Text.UTF8Encoding.UTF8.GetByteCount(logMessage);

            bool toArchiveLogs = false;

            // This check ignores RollingStyle. With None, ArchiveLogs returns at once and the size
            // is never reset, so every later Append here calls Flush(true).
            if (currentFileSize >= _Settings.MaximumFileSizeInBytes)
            {
                toArchiveLogs = true;
            }
            else
            {
                // When the computed path has moved, for example to a new date, a full flush writes
                // the queued entries to the old file before archiving re-resolves currentFile.
                if (!GetFilePath().IsEqual(currentFile.FullName, StringComparison.CurrentCultureIgnoreCase))
                {
                    toArchiveLogs = true;
                }
            }

            if (toArchiveLogs)
            {
                Flush(true);
            }
        }

        /// <summary>
        /// Tries currentFile up to three times, sleeping 50 ms after each failure. Then it tries
        /// indexed names 1 to 100 built from the entry's own timestamp, such as "app_log~1.txt",
        /// and stops at the first success. If all fail, the entry is not written and no error is
        /// raised.
        /// </summary>
        protected virtual void AppendLogOnFile(LogInfo log)
        {
            bool success = false;
            int trycount = 1;
            while (!success && trycount <= 3)
            {
                if (WriteLogOnFile(currentFile.FullName, log.LogStringRepresentation))
                {
                    success = true;
                }
                else
                {
                    trycount++;
                    System.Threading.Thread.Sleep(50);
                }
            }

            if (!success)
            {
                for (int count = 1; count <= 100; count++)
                {
                    string filePath = GetFilePath(log, count);
                    if (WriteLogOnFile(filePath, log.LogStringRepresentation))
                    {
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Returns false on any exception, which is what makes AppendLogOnFile retry.
        /// FileShare.Read lets others read the file while it is open but makes a concurrent writer
        /// fail.
        /// </summary>
        private bool WriteLogOnFile(string filePath, string msg)
        {
            try
            {
                //checks if the file existed before to append a "HEADER" information
                //on every new log file
                bool addHeaderInformation = !File.Exists(filePath);

                using (FileStream fStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
                {
                    // Seeking to the end makes OpenOrCreate append instead of overwriting from the
                    // start.
                    fStream.Seek(0, SeekOrigin.End);
                    StreamWriter sWriter = new StreamWriter(fStream, Encoding.UTF8);

                    // The header goes only into a file that did not exist before this write, so
                    // each new file, including "~N" fallbacks, starts with it.
                    if (addHeaderInformation)
                    {
                        sWriter.WriteLine(this.currentFileHeader);
                    }
                    sWriter.WriteLine(msg);

                    sWriter.Flush();
                }

                return true;
            }
            catch (Exception) { return false; }
        }

        #endregion

        #region Private business

        /// <summary>
        /// Walks the current stack for the frame whose method is currentMethod and returns the next
        /// frame outward as "ReflectedType.Method". The result is empty when no frame matches or
        /// when any exception occurs.
        /// </summary>
        private static string GetPreviousMethodName(System.Reflection.MethodBase currentMethod)
        {
            string mName = string.Empty;
            try
            {
                StackTrace strace = new StackTrace(true);

                for (int i = 0; i <= strace.FrameCount - 1; i++)
                {
                    StackFrame sframe = strace.GetFrame(i);
                    System.Reflection.MethodBase mInfo = sframe.GetMethod();
                    if (ReferenceEquals(mInfo, currentMethod))
                    {
                        //We need at least 1 previous stack so check for the limits
                        if (i + 1 > strace.FrameCount)
                        {
                            break; //Need to exit the 'for' loop
                        }

                        //We want to the previous stack
                        StackFrame sfr = strace.GetFrame(i + 1);
                        System.Reflection.MethodBase cMethod = sfr.GetMethod();
                        mName = cMethod.ReflectedType.ToString() + "." + cMethod.Name;
                        break;
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
            return mName;
        }

        /// <summary>
        /// Hashes the process id joined with a new GUID and pads or cuts the absolute value to five
        /// characters. For example, "1234" becomes "*1234" and "1873294021" becomes "187" + "21" =
        /// "18721". Math.Abs throws on int.MinValue, and that case, like any other failure, returns
        /// "-----".
        /// </summary>
        private static string GetLoggerIdentifier()
        {
            try
            {
                int pid = Process.GetCurrentProcess().Id;
                string id = Math.Abs((pid.ToString() + Guid.NewGuid().ToString()).GetHashCode()).ToString();

                if (id.Length < 5)
                {
                    id = new string('*', 5 - id.Length) + id;
                }
                else if (id.Length > 5)
                {
                    id = id.Substring(0, 3) + id.Substring(id.Length - 2, 2);
                }

                return id;
            }
            catch
            {
                return new string('-', 5);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised on a thread-pool thread, so this flush can run at the same time as Append on
        /// other threads. Flush checks and sets flushInProgress under the queue's lock.
        /// </summary>
        void FlushTimer_Elapsed(object source, ElapsedEventArgs e)
        {
            // Writes at most MaxDequeuedLogPerFlush entries per tick and lets archiving consider
            // only currentFile.
            Flush(false);
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Called on each InitializeCurrentFile; the result is written as the first line of every
        /// newly created file.
        /// </summary>
        protected abstract string GenerateFileHeader();

        /// <summary>
        /// Called once per accepted entry, inside Append and before queueing; WriteLine adds the
        /// line break after the returned text.
        /// </summary>
        protected abstract string GenerateLog(LogInfo log);

        #endregion

        #region Private enums and myclasses

        /// <summary>
        /// DebugLog is -1 and the others follow from 0: InfoLog 0, WarnLog 1, ErrorLog 2,
        /// FatalError 3.
        /// </summary>
        protected enum LogTypes
        {
            DebugLog = -1,
            InfoLog = 0,
            WarnLog,
            ErrorLog,
            FatalError
        }

        /// <summary>
        /// DateAndTime is taken at construction and names the fallback files;
        /// LogStringRepresentation is filled by Append before the entry is queued or written.
        /// </summary>
        protected class LogInfo
        {
            public LogTypes LogType;
            public string Message;
            public DateTime DateAndTime;
            public string LogStringRepresentation;

            public LogInfo(LogTypes LogType, string Message)
            {
                this.LogType = LogType;
                this.Message = Message;

                this.DateAndTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Size keeps one undated name and archives it once it passes MaximumFileSizeInBytes.
        /// </summary>
        public enum LogFileRollingStyles
        {
            None,
            //NONE means that will not be use files archivation and so on..
            //all logs will be append in the same file
            Size,
            Date,
            //DATE means that when the day change another file will be generated with a specified format
            Composite
            //COMPOSITE means that when the day change another file will be generate (like DATE)
            //and when the file size was greater than the maximum the file will be archived
        }

        /// <summary>
        /// Each value selects the matching DateRollingStyle*Format setting in GetFilePath;
        /// numbering starts at 1, so a default of 0 matches no case.
        /// </summary>
        public enum LogFilePerDateRollingStyles
        {
            Daily = 1,
            Monthly = 2,
            Yearly = 3
        }

        /// <summary>
        /// The constructor acts on OnInitialization and Dispose acts on OnDispose; ClearOldLogs can
        /// also be called directly at any time.
        /// </summary>
        public enum CleanModalities
        {
            Manual = 0, //Clean logs only when ClearOldLogs() method is called
            OnInitialization = 1, //Clean logs only when the service is creating
            OnDispose = 2, //Clean logs only when the service is disposing
            OnTimer = 3
        }

        /// <summary>
        /// Each value is the power of 1024 that one unit holds in bytes, as the switch in
        /// GetFileSizeInBytes applies it.
        /// </summary>
        public enum FileSizeFormats
        {
            B = 0,
            Kb = 1,
            Mb = 2,
            Gb = 3
        }

        #endregion

    }
}
