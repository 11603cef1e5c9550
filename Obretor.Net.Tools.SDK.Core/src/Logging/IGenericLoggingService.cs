using System;

namespace Obretor.Net.Tools.SDK.Core.Logging
{
    /// <summary>
    /// Log service as its callers see it: a message or an exception appended at a given level.
    /// </summary>
    public interface IGenericLoggingService : IDisposable
    {
        void AppendDebug(string msg);
        void AppendInfo(string msg);
        void AppendAlert(string msg);
        void AppendFormatAlert(string msg, params string[] paramsList);
        void AppendError(string msg);
        void AppendError(Exception Ex);
        void AppendError(string msg, Exception Ex);
    }

    /// <summary>
    /// Log service that writes its messages into files.
    /// </summary>
    public interface IGenericFileLoggingService : IGenericLoggingService
    {
    }
}
