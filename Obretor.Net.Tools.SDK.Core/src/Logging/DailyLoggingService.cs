/*
 * Appends formatted log rows straight to a text file whose name carries the current date, with no
 * buffering between calls. Each public Append overload builds a message and passes it with a level
 * to the protected Append. The error overloads first add the caller's "Type.Name", found by
 * walking the stack. Append adds a time and a type column, indents continuation lines under the
 * message column, and writes with File.AppendAllText, retrying and then falling back to a numbered
 * file. Per-instance state is only the four path parts set by the constructor and a disposal flag,
 * and the format and Fatal members just forward to the Debug, Info, Alert and Error methods.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Diagnostics;

namespace Obretor.Net.Tools.SDK.Core.Logging
{
    /// <summary>
    /// Writes every entry straight to a file named by prefix, the current date and suffix, so a new
    /// file starts each day. There is no queue, so Flush does nothing.
    /// </summary>
    public class DailyLoggingService : IGenericLoggingService, IDisposable
    {
        #region CLASS VARS

        /// <summary>
        /// Pads continuation lines to line up under the message column, after the time and type
        /// columns.
        /// </summary>
        private const string EMPTY_ROW_PREFIX = "            \t     \t";
        /// <summary>
        /// Only Dispose reads or writes this flag; the Append methods do not check it, so writes
        /// still happen after Dispose.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// The numeric values only pick the TYPE label in Append; this class has no verbosity
        /// filter, so every level is written.
        /// </summary>
        protected enum LogTypes
        {
            DebugLog = -1,
            InfoLog = 0,
            AlertLog = 1,
            ErrorLog = 2,            
        }

        private string _LogDirPath;
        private string _FilePrefix;
        private string _FileSuffix; 
        private string _Extension;

        #endregion

        #region CONSTRUCTORS


        /// <summary>
        /// The constructor is protected, so outside code creates instances through this factory.
        /// </summary>
        public static DailyLoggingService GetNew(string LogDirPath, string FilePrefix, string FileSuffix, string Extension)
        {
            return new DailyLoggingService(LogDirPath, FilePrefix, FileSuffix, Extension);
        }

        /// <summary>
        /// The extension is normalized to begin with a dot; for example, "log" becomes ".log".
        /// </summary>
        protected DailyLoggingService(string LogDirPath, string FilePrefix, string FileSuffix, string Extension)
        {
            this._LogDirPath = LogDirPath;
            this._FilePrefix = FilePrefix;

            // Trailing spaces and then every trailing dot are removed; for example, "_app. "
            // becomes "_app", which avoids "_app..log" once the extension is added. A null suffix
            // or extension throws here.
            this._FileSuffix = FileSuffix.TrimEnd();
            if (this._FileSuffix.EndsWith("."))
                this._FileSuffix = this._FileSuffix.TrimEnd('.');

            // The extension is trimmed on both sides first, so " log " ends up as ".log"; an empty
            // extension becomes ".".
            this._Extension = Extension.Trim();
            if (!this._Extension.StartsWith("."))
                this._Extension = String.Format(".{0}", this._Extension);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Recomputed on every read. Append reads it once for the header check and again for each
        /// write attempt, so the two can differ if midnight passes in between.
        /// </summary>
        public string CurrentLogFilePath
        {
            get
            {
                return PathsUtils.CombineWinPath(this._LogDirPath, this.CurrentLogFileName);
            }
        }

        /// <summary>
        /// Evaluated on every access, so a write after midnight goes to the new day's file. For
        /// example: prefix + "20240105" + suffix + ".log".
        /// </summary>
        private string CurrentLogFileName
        {
            get
            {
                return String.Format("{0}{1}{2}{3}", this._FilePrefix, System.DateTime.Now.ToString("yyyyMMdd"), this._FileSuffix, this._Extension);
            }
        }

        public string Extension
        {
            get
            {
                return this._Extension;
            }
        }

        #endregion
        #region METHODS

        public virtual void AppendDebug(string msg)
        {
            Append(LogTypes.DebugLog, msg);
        }

        public virtual void AppendDebug(string msg, bool logMethodName)
        {
            string message;

            if (logMethodName)
            {
                // GetCurrentMethod returns this overload's own MethodBase, so the lookup finds
                // this frame and reports the one after it, the caller. The result is a
                // "[Type.Name]" first line with msg on the next line.
                message = String.Format("[{0}]\n{1}", GetPreviousMethodName(MethodInfo.GetCurrentMethod()), msg);
            }
            else
            {
                message = msg;
            }

            Append(LogTypes.DebugLog, message);
        }

        /// <summary>
        /// Uses the name it is given instead of reading the stack, with the same "[name]" then
        /// message layout.
        /// </summary>
        private void AppendDebug(string methodName, string msg)
        {
            string message = String.Format("[{0}]\n{1}", methodName, msg);
            Append(LogTypes.DebugLog, message);
        }
        
        public virtual void AppendInfo(string msg)
        {
            Append(LogTypes.InfoLog, msg);
        }

        public virtual void AppendAlert(string msg)
        {
            Append(LogTypes.AlertLog, msg);
        }

        public virtual void AppendError(string msg)
        {
            // The caller's name is always added; if the stack lookup fails the prefix is just
            // "[]".
            string message = String.Format("[{0}]\n{1}", GetPreviousMethodName(MethodInfo.GetCurrentMethod()), msg);
            Append(LogTypes.ErrorLog, message);
        }
        
        public virtual void AppendError(Exception ex)
        {
            // A null exception writes nothing, while the (string, Exception) overload accepts null
            // and writes blank lines in its place.
            if (ex == null) return;

            string methodName = GetPreviousMethodName(MethodInfo.GetCurrentMethod());

            StringBuilder msg = new StringBuilder();
            // Exception.ToString already starts with the type and message, so the message appears
            // twice: once after the method name and once inside the full dump with its stack
            // trace.
            msg.AppendFormat("[{0}]\n{1}", methodName, ex.Message).AppendLine();
            msg.AppendLine(ex.ToString());

            Append(LogTypes.ErrorLog, msg.ToString());
        }

        public virtual void AppendError(string msg, Exception ex)
        {
            string methodName = GetPreviousMethodName(MethodInfo.GetCurrentMethod());

            StringBuilder message = new StringBuilder();
            // With a null ex, ex?.Message is null and String.Format renders it as empty, leaving a
            // blank line after msg.
            message.AppendFormat("[{0}]\n{1}\n{2}", methodName, msg, ex?.Message).AppendLine();
            message.AppendLine(ex?.ToString());

            Append(LogTypes.ErrorLog, message.ToString());
        }

        /// <summary>
        /// A null or empty message is ignored. Every exception is swallowed, so a logging failure
        /// never reaches the caller and the entry is lost silently.
        /// </summary>
        protected virtual void Append(LogTypes logType, string msg)
        {
            if (String.IsNullOrEmpty(msg)) return;

            // Taken once, so the TIME column shows when Append started, not when the write finally
            // succeeded.
            DateTime logDateTime = DateTime.Now;
            StringBuilder logRow = new StringBuilder();
            string path = this.CurrentLogFilePath;             

            try
            {
                if (!Directory.Exists(_LogDirPath))
                {
                    Directory.CreateDirectory(_LogDirPath);
                }

                // A new day's file starts with a date line and a column header row.
                if (!File.Exists(path))
                {
                    logRow.AppendFormat("{{Log of day: {0}}}", DateTime.Now.ToString("yyyy-MM-dd")).AppendLine();
                    logRow.AppendFormat("{{[TIME]\t[TYPE]\t[MESSAGE]}}").AppendLine().AppendLine();
                }


                // The backslashes make ':' and '.' literal instead of culture separators, giving
                // for example "14:03:07.250".
                logRow.AppendFormat("{0}\t", logDateTime.ToString("HH\\:mm\\:ss\\.fff"));

                switch (logType)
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

                // Tabs are removed so the message cannot break the tab-separated columns.
                msg = msg.Replace("\t", String.Empty);

                // Only '\n' splits, so a "\r\n" message keeps a '\r' at the end of each piece. For
                // example, "a\nb\n" writes "a" on the row, "b" on a padded line, and then one
                // padded empty line from the trailing newline.
                if (msg.Contains("\n"))
                {
                    string[] msgRows = msg.Split('\n');

                    logRow.AppendLine(msgRows[0]);

                    // GetUpperBound(0) is Length - 1, so this covers every piece after the first.
                    for (int i = 1; i <= msgRows.GetUpperBound(0); i++)
                    {
                        logRow.Append(EMPTY_ROW_PREFIX).AppendLine(msgRows[i]);

                    }

                }
                else
                {
                    logRow.AppendLine(msg);
                }

                bool result = false;
                int tryNumber = 1;

                // Only IOException is retried, up to three times and without any pause. Other
                // exceptions go straight to the outer catch.
                while (!result && tryNumber <= 3)
                {
                    try
                    {
                        // AppendAllText creates the file if it is missing, so a header built for a
                        // missing file lands at its top.
                        File.AppendAllText(this.CurrentLogFilePath, logRow.ToString());
                        result = true;
                    }
                    catch (System.IO.IOException)
                    {
                        tryNumber++;
                    }
                }

                if (!result)
                {
                    // The fallback uses the first date-stamped "~N" file that does not exist yet,
                    // up to ~100.
                    for (int i = 1; i <= 100; i++)
                    {
                        // The name is prefix + yyyyMMdd + suffix + "~N" + extension. The loop
                        // stops at the first name that does not exist, whether or not that write
                        // succeeds. That file gets no header, because the header was decided
                        // against the main path.
                        string fileNameWithCounter = String.Format("{0}{1}{2}~{3}{4}", this._FilePrefix, DateTime.Now.ToString("yyyyMMdd"), this._FileSuffix, i.ToString(),this._Extension);
                        string outputPath = PathsUtils.CombineWinPath(this._LogDirPath, fileNameWithCounter);

                        if (!File.Exists(outputPath))
                        {
                            System.IO.File.AppendAllText(outputPath, logRow.ToString());
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rows are written during each Append, so flushAll has no effect.
        /// </summary>
        public virtual void Flush(bool flushAll)
        {
        }

        /// <summary>
        /// Finds the frame of currentMethod and returns the next frame as "Type.Name", or an empty
        /// string on any failure.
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

                        // ReflectedType.ToString gives the namespace-qualified type name, so the
                        // result reads "Namespace.Type.Method".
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
        /// No file handle is held between writes, because each AppendAllText call opens and closes
        /// the file, so marking the instance disposed is all this does.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            isDisposed = true;
        }
        #endregion

        #region IGenericLoggingService Members


        /// <summary>
        /// string.Format runs outside Append's try block, so a format string with more placeholders
        /// than paramsList throws FormatException to the caller.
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
            // This goes through AppendError(string), whose stack lookup reports the frame after
            // AppendError, which is this method. The caller's name in the row is therefore this
            // class's own member, not the user's code. The same holds for the Fatal forwarders
            // below.
            AppendError(string.Format(msg, paramsList));
        }

        public void AppendFatal(string msg)
        {
            // Fatal has no level of its own and is written as an ERROR row.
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
