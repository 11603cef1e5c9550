#region Using Directives

using System;


#endregion

namespace Obretor.Net.Tools.SDK.Core.Logging
{
    /// <summary>
    /// Null log service
    /// </summary>
    public class GenericNullLoggingService : IGenericLoggingService
    {
        #region Services

        /// <summary>
        /// No log file is ever created, so callers get an empty path and must not treat it as a
        /// real file location.
        /// </summary>
        public string CurrentLogFilePath
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Append an log message inside the log service
        /// </summary>
        /// <param name="msg">Message to log</param>
        /// <param name="logMethodName">[NOT USED]</param>
        public virtual void AppendDebug(string msg, bool logMethodName)
        {
        }

        /// <summary>
        /// Append an log message inside the log service
        /// </summary>
        /// <param name="msg">Message to log</param>
        public virtual void AppendDebug(string msg)
        {
        }

        /// <summary>
        /// Append an log message inside the log service with the seguent behavior:
        /// this method combine msg and paramsList like string.Format()
        /// </summary>
        /// <param name="msg">Message template to log</param>
        /// <param name="paramsList">Params list</param>
        public virtual void AppendFormatDebug(string msg, params string[] paramsList)
        {
        }

        /// <summary>
        /// Append an log message inside the log service
        /// </summary>
        /// <param name="msg">Message to log</param>
        public virtual void AppendInfo(string msg)
        {
        }

        /// <summary>
        /// Append an log message inside the log service with the seguent behavior:
        /// this method combine msg and paramsList like string.Format()
        /// </summary>
        /// <param name="msg">Message template to log</param>
        /// <param name="paramsList">Params list</param>
        public virtual void AppendFormatInfo(string msg, params string[] paramsList)
        {
        }

        /// <summary>
        /// Append an log message inside the log service
        /// </summary>
        /// <param name="msg">Message to log</param>
        public virtual void AppendAlert(string msg)
        {
        }

        /// <summary>
        /// Append an log message inside the log service with the seguent behavior:
        /// this method combine msg and paramsList like string.Format()
        /// </summary>
        /// <param name="msg">Message template to log</param>
        /// <param name="paramsList">Params list</param>
        public virtual void AppendFormatAlert(string msg, params string[] paramsList)
        {
        }

        /// <summary>
        /// Append an log message inside the log service
        /// </summary>
        /// <param name="msg">Message to log</param>
        public virtual void AppendError(string msg)
        {
        }


        /// <summary>
        /// Append an log message inside the log service with the seguent behavior:
        /// this method combine msg and paramsList like string.Format()
        /// </summary>
        /// <param name="msg">Message template to log</param>
        /// <param name="paramsList">Params list</param>
        public virtual void AppendFormatError(string msg, params string[] paramsList)
        {
        }
        /// <summary>
        /// Append an Exception data inside the log service
        /// </summary>
        /// <param name="Ex">Exception to log</param>
        public virtual void AppendError(Exception Ex)
        {
        }

        /// <summary>
        /// Append an Exception data inside the log service beginnign with the sprecified message
        /// </summary>
        /// <param name="msg">Message to log</param>
        /// <param name="Ex">Exception to log</param>
        public virtual void AppendError(string msg, Exception Ex)
        {
        }

        /// <summary>
        /// Append an log message inside the log service
        /// </summary>
        /// <param name="msg">Message to log</param>
        public virtual void AppendFatal(string msg)
        {
        }

        /// <summary>
        /// Append an log message inside the log service with the seguent behavior:
        /// this method combine msg and paramsList like string.Format()
        /// </summary>
        /// <param name="msg">Message template to log</param>
        /// <param name="paramsList">Params list</param>
        public virtual void AppendFormatFatal(string msg, params string[] paramsList)
        {
        }

        /// <summary>
        /// Append an Exception data inside the log service
        /// </summary>
        /// <param name="Ex">Exception to log</param>
        public virtual void AppendFatal(Exception Ex)
        {
        }

        /// <summary>
        /// Append an Exception data inside the log service beginnign with the sprecified message
        /// </summary>
        /// <param name="msg">Message to log</param>
        /// <param name="Ex">Exception to log</param>
        public virtual void AppendFatal(string msg, Exception Ex)
        {
        }

        /// <summary>
        /// Nothing is ever queued here, so flushing with or without flushAll has no effect.
        /// </summary>
        public virtual void Flush(bool flushAll)
        {
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose the unmanaged resources
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
