namespace Obretor.Net.Tools.SDK.Core.Logging {
    using System;

    /// <summary>
    /// Servizio di log nullo: ignora tutti i messaggi e non scrive nulla.
    /// </summary>
    public class GenericNullLoggingService : IGenericLoggingService, System.IDisposable {
        
        /// <summary>
        /// Percorso completo del file di log corrente
        /// </summary>
        public System.String CurrentLogFilePath {
            // An empty path tells callers that no log file exists.
            get {
                return String.Empty;
            }
        }
        
        /// <summary>
        /// Scrive un messaggio di debug
        /// </summary>
        public virtual void AppendDebug(String msg, bool logMethodName) {
        }
        
        /// <summary>
        /// Scrive un messaggio di debug
        /// </summary>
        public virtual void AppendDebug(String msg) {
        }
        
        /// <summary>
        /// Scrive un messaggio di debug
        /// </summary>
        public virtual void AppendFormatDebug(System.String msg, params String[] paramsList) {
        }
        
        /// <summary>
        /// Scrive un messaggio di informazione
        /// </summary>
        public virtual void AppendInfo(String msg) {
        }
        
        /// <summary>
        /// Scrive un messaggio di informazione
        /// </summary>
        public virtual void AppendFormatInfo(String msg, params String[] paramsList) {
        }
        
        /// <summary>
        /// Scrive un messaggio di attenzione
        /// </summary>
        public virtual void AppendAlert(String msg) {
        }
        
        /// <summary>
        /// Scrive un messaggio di attenzione
        /// </summary>
        public virtual void AppendFormatAlert(String msg, params String[] paramsList) {
        }
        
        /// <summary>
        /// Scrive un messaggio di errore
        /// </summary>
        public virtual void AppendError(String msg) {
        }
        
        /// <summary>
        /// Scrive un messaggio di errore
        /// </summary>
        public virtual void AppendFormatError(String msg, params String[] paramsList) {
        }
        
        /// <summary>
        /// Scrive un messaggio di errore
        /// </summary>
        public virtual void AppendError(System.Exception Ex) {
        }
        
        /// <summary>
        /// Scrive un messaggio di errore
        /// </summary>
        public virtual void AppendError(String msg, System.Exception Ex) {
        }
        
        /// <summary>
        /// Scrive un messaggio di errore fatale
        /// </summary>
        public virtual void AppendFatal(String msg) {
        }
        
        /// <summary>
        /// Scrive un messaggio di errore fatale
        /// </summary>
        public virtual void AppendFormatFatal(String msg, params String[] paramsList) {
        }
        
        /// <summary>
        /// Scrive un messaggio di errore fatale
        /// </summary>
        public virtual void AppendFatal(System.Exception Ex) {
        }
        
        /// <summary>
        /// Scrive un messaggio di errore fatale
        /// </summary>
        public virtual void AppendFatal(String msg, System.Exception Ex) {
        }
        
        /// <summary>
        /// Forza la scrittura sul file di log delle operazioni di scrittura
        /// che sono in attesa
        /// </summary>
        public virtual void Flush(bool flushAll) {
        }

        /// <summary>
        /// No resources are held, so this is a no-op; it is safe to call more than once, and
        /// calling any method after disposal still does nothing.
        /// </summary>
        public void Dispose() {
        }
    }
}
