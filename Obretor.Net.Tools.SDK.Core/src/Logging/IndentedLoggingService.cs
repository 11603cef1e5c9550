using System;
using System.Text;
using System.Security.Principal;

namespace Obretor.Net.Tools.SDK.Core.Logging
{
	#region public class BaseFilesLoggingServiceSettings
	/// <summary>
	/// Classe base per la descrizione delle impostazioni di configurazione di un servizio di logging
	/// </summary>
	[Serializable]
	public abstract class BaseFilesLoggingServiceSettings : ICloneable
	{
		/// <summary>
		/// Esprime il numero default di log messages scritti sul file ad ogni flush
		/// </summary>
		internal const int DEFAULT__DEQUEUED_LOGS_PER_FLUSH = 1000;

		/// <summary>
		/// Esprime il numero massimo default di log messages all'interno della coda
		/// </summary>
		internal const int DEFAULT__LOGS_QUEUE_EXPIRATION = 1000;

		/// <summary>
		/// Esprime il Datetime format usato dettefault dalla data dei log messages quando esso viene scritto sul file
		/// </summary>
		internal const string DEFAULT__LOG_DATE_FORMAT = @"yyyy\-MM\-dd";

		/// <summary>
		/// Esprime il Datetime format usato dettefault da il time dei log messages quando esso viene scritto sul file
		/// </summary>
		internal const string DEFAULT__LOG_TIME_FORMAT = @"HH\:mm\:ss\.fff";

		/// <summary>
		/// Esprime la durata default in giorni per i rolled logs files al raggiungimentodi un pagina temporale
		/// </summary>
		internal const int DEFAULT_DAILY_ROLLED_LOGS_DURATION = 30;

		/// <summary>
		/// Esprime il rolling style default per i logs files
		/// </summary>
		internal const BaseFilesLoggingService.LogFileRollingStyles DEFAULT__ROLLING_STYLE = BaseFilesLoggingService.LogFileRollingStyles.Size;

		/// <summary>
		/// Esprime la dimensione default per i logs files
		/// </summary>
		internal const string DEFAULT__MAXIMUM_FILE_SIZE = "10Mb";

		/// <summary>
		/// Esprime la dimensione default in byte per i logs files
		/// </summary>
		internal const int DEFAULT__MAXIMUM_FILE_SIZE_IN_BYTES = 10485760;

		/// <summary>
		/// Esprime l'extension default dei file di logging
		/// </summary>
		internal const string DEFAULT__FILES_EXTENSION = ".log.csv";

		/// <summary>
		/// Esprime il formato della stringa di data di un file di log rolling per data in modalità daily 
		/// </summary>
		internal const string DEFAULT__DATE_ROLLING_STYLE_DAILY_FORMAT = "yyyyMMdd";

		/// <summary>
		/// Esprime il formato della stringa di data di un file di log rolling per data in modalità monthly
		/// </summary>
		internal const string DEFAULT__DATE_ROLLING_STYLE_MONTHLY_FORMAT = "yyyyMM";

		/// <summary>
		/// Esprime il formato della stringa di data di un file di log rolling per data in modalità yearly
		/// </summary>
		internal const string DEFAULT__DATE_ROLLING_STYLE_YEARLY_FORMAT = "yyyy";

		/// <summary>
		/// Esprime lo stato di attivazione della cache 
		/// </summary>
		protected bool _DisableCache;

		/// <summary>
		/// Nel caso in cui la stringa usata per la separazione dei campi nella riga del log contiente lo Stesso carattere dei dati inseriti nel campi necessità di una stringa di rimpiazzo sempre di lunghezza fissa 
		/// </summary>
		protected string _ReplacementStringWhenEqualToFieldsSeparator;

		/// <summary>
		/// Esprime il numero massimo di log messages che il log service scrive sul file dalla coadi logs dopo aver chiesto l'AutoFlush
		/// </summary>
		protected int _MaxDequeuedLogPerFlush = BaseFilesLoggingServiceSettings.DEFAULT__DEQUEUED_LOGS_PER_FLUSH;

		/// <summary>
		/// Esprime la modalità di attivazione dell'autoflush dei log
		/// </summary>
		protected bool _AutoFlush = true;

		/// <summary>
		/// Esprime la directory in cui salvare i file di log
		/// </summary>
		protected string _LogDirPath = string.Empty;

		/// <summary>
		/// Esprime il prefisso del nome del file
		/// </summary>
		protected string _FilePrefix = "MyApp";

		/// <summary>
		/// Esprime il suffisso del nome del file
		/// </summary>
		protected string _FileSuffix = "";

		/// <summary>
		/// Esprime l'estensione del file
		/// </summary>
		protected string _Extension = BaseFilesLoggingServiceSettings.DEFAULT__FILES_EXTENSION;

		/// <summary>
		/// Esprime la dimensione massima del file di logging
		/// </summary>
		protected string _MaximumFileSize = BaseFilesLoggingServiceSettings.DEFAULT__MAXIMUM_FILE_SIZE;

		/// <summary>
		/// Esprime la dimensione massima del file di logging
		/// </summary>
		protected ulong _MaximumFileSizeInBytes = BaseFilesLoggingServiceSettings.DEFAULT__MAXIMUM_FILE_SIZE_IN_BYTES;

		/// <summary>
		/// Esprime il formato data delle date nel file di log
		/// </summary>
		protected string _LogDateFormat = BaseFilesLoggingServiceSettings.DEFAULT__LOG_DATE_FORMAT;

		/// <summary>
		/// Esprime il formato ora delle ore nel file di log
		/// </summary>
		protected string _LogTimeFormat = BaseFilesLoggingServiceSettings.DEFAULT__LOG_TIME_FORMAT;

		/// <summary>
		/// Esprime la durata di archivio dei file di log creati per giorno
		/// </summary>
		private int _DailyRolledLogsDuration = BaseFilesLoggingServiceSettings.DEFAULT_DAILY_ROLLED_LOGS_DURATION;

		/// <summary>
		/// Esprime la lista delle classi di log da tracciare sul file di log
		/// </summary>
		protected bool _AppendFatalLogs = true;

		/// <summary>
		/// Esprime la lista delle classi di log da tracciare sul file di log
		/// </summary>
		protected bool _AppendErrorLogs = true;

		/// <summary>
		/// Esprime la lista delle classi di log da tracciare sul file di log
		/// </summary>
		protected bool _AppendWarnLogs = true;

		/// <summary>
		/// Esprime la lista delle classi di log da tracciare sul file di log
		/// </summary>
		protected bool _AppendInfoLogs = true;

		/// <summary>
		/// Esprime la lista delle classi di log da tracciare sul file di log
		/// </summary>
		protected bool _AppendDebugLogs = true;

		/// <summary>
		/// Esprime la modalità di pulizia del file di log
		/// </summary>
		protected BaseFilesLoggingService.CleanModalities _CleanModality = BaseFilesLoggingService.CleanModalities.OnDispose;

		/// <summary>
		/// Esprime il numero massimo di log messages che il log service scrive sul file dalla coadi logs
		/// </summary>
		protected int _DequeuedLogsPerFlush = BaseFilesLoggingServiceSettings.DEFAULT__DEQUEUED_LOGS_PER_FLUSH;

		/// <summary>
		/// Esprime il numero massimo di log messages che il log service possiede all'interno della coada
		/// </summary>
		protected int _LogsQueueExpiration = BaseFilesLoggingServiceSettings.DEFAULT__LOGS_QUEUE_EXPIRATION;

		/// <summary>
		/// Esprime la modalità di nomenclatura dei fili di log Rolled 
		/// </summary>
		protected BaseFilesLoggingService.LogFileRollingStyles _RollingStyle = BaseFilesLoggingServiceSettings.DEFAULT__ROLLING_STYLE;

		protected BaseFilesLoggingService.LogFilePerDateRollingStyles _DateRollingStyles = BaseFilesLoggingService.LogFilePerDateRollingStyles.Daily;

		protected string _DateRollingStyleDailyFormat = BaseFilesLoggingServiceSettings.DEFAULT__DATE_ROLLING_STYLE_DAILY_FORMAT;

		protected string _DateRollingStyleMonthlyFormat = BaseFilesLoggingServiceSettings.DEFAULT__DATE_ROLLING_STYLE_MONTHLY_FORMAT;

		protected string _DateRollingStyleYearlyFormat = BaseFilesLoggingServiceSettings.DEFAULT__DATE_ROLLING_STYLE_YEARLY_FORMAT;

		/// <summary>
		/// Esprime le proprietà di configurzione dei parametri da scrivere nei log
		/// </summary>
		private LogDataConfiguration _LogConfiguration = new LogDataConfiguration();

		/// <summary>
		/// Crea una nuova isntanza della classe
		/// </summary>
		/// <param name="logDirPath"></param>
		/// <param name="filePrefix">Esprime un prefisso per il file di log</param>
		/// <param name="fileSuffix">Esprime un suffisso per il nome del file di log</param>
		/// <param name="extension">Esprime l'extension del file di log</param>
		protected BaseFilesLoggingServiceSettings(string logDirPath, string filePrefix, string fileSuffix, string extension)
		{
			this._LogDirPath = logDirPath;
			this._FilePrefix = filePrefix;
			this._FileSuffix = fileSuffix;
			// A null extension becomes empty and then "."; any extension without a leading dot
			// gets one, so "log" becomes ".log" and ".log" stays as is.
			this._Extension = System.StringExtensions.GetNotNull(extension).Trim();
			if (!this._Extension.StartsWith("."))
			{
				// File names are built from prefix, suffix and this extension, so the leading dot
				// is kept here rather than at each use.
				this._Extension = string.Format(".{0}", this._Extension);
			}
		}

		//===================================================================
		#region -- [Proprietà della classe] ----------------------------------

		/// <summary>
		/// directory in cui vengono salvati i file di log
		/// </summary>
		public string LogDirPath
		{
			get { return this._LogDirPath; }
		}

		/// <summary>
		/// Esprime un prefisso per il file di log
		/// </summary>
		public string FilePrefix
		{
			get { return this._FilePrefix; }
			set
			{
				// The pattern rejects any value holding a slash with at least one character before
				// it and one after it, such as "logs/app". The message it throws only speaks of ^
				// and ~.
				if (value != null && System.Text.RegularExpressions.Regex.IsMatch(value, @"^(.+)/([^/]+)$"))
				{
					throw new ArgumentException("File prefix cannot contains the following chars: ^ ~");
				}
				else if (value != null && value.ContainsAny(new string[] { "^", "~" }, false))
				{
					throw new ArgumentException("File prefix cannot contains the following chars: ^ ~");
				}
				else
				{
					this._FilePrefix = value;
				}
			}
		}
		/// <summary>
		/// Esprime un suffisso per il nome del file di log
		/// </summary>
		public string FileSuffix
		{
			get { return this._FileSuffix; }
			set
			{
				// Same slash check as FilePrefix. The message thrown here speaks of the prefix
				// even though it is the suffix being set.
				if (value != null && System.Text.RegularExpressions.Regex.IsMatch(value, @"^(.+)/([^/]+)$"))
				{
					throw new ArgumentException("File prefix cannot contains the following chars: ^ ~");
				}
				else if (value != null && value.ContainsAny(new string[] { "^", "~" }, false))
				{
					throw new ArgumentException("File suffix cannot contains the following chars: ^ ~");
				}
				else
				{
					this._FileSuffix = value;
				}
			}
		}
		/// <summary>
		/// Nel caso in cui la stringa usata per la separazione dei campi nella riga del log contiente lo Stesso carattere dei dati inseriti nel campi necessità di una stringa di rimpiazzo sempre di lunghezza fissa.
		/// </summary>
		public string ReplacementStringWhenEqualToFieldsSeparator
		{
			get { return this._ReplacementStringWhenEqualToFieldsSeparator; }
			set { this._ReplacementStringWhenEqualToFieldsSeparator = value; }
		}
		/// <summary>
		/// Esprime l'extension del file di log
		/// </summary>
		public string Extension
		{
			get { return this._Extension; }
			// This setter never assigns a field and checks the current _Extension instead of
			// value. It only runs from inside the class.
			private set
			{
				if (System.Text.RegularExpressions.Regex.IsMatch(this._Extension, @"^(.+)/([^/]+)$"))
				{
					throw new ArgumentException("File prefix cannot contains the following chars: ^ ~");
				}
				else if (this._Extension.ContainsAny(new string[] { "^", "~" }, false))
				{
					throw new ArgumentException("The extension cannot contains the following chars: ^ ~");
				}
			}
		}
		/// <summary>
		/// Esprime il tipo di log degli entry che vengono appesi al file di log
		/// </summary>
		public bool AppendFatalLogs
		{
			get { return this._AppendFatalLogs; }
			set { this._AppendFatalLogs = value; }
		}
		/// <summary>
		/// Esprime il tipo di log degli entry che vengono appesi al file di log
		/// </summary>
		public bool AppendErrorLogs
		{
			get { return this._AppendErrorLogs; }
			set { this._AppendErrorLogs = value; }
		}
		/// <summary>
		/// Esprime il tipo di log degli entry che vengono appesi al file di log
		/// </summary>
		public bool AppendWarnLogs
		{
			get { return this._AppendWarnLogs; }
			set { this._AppendWarnLogs = value; }
		}
		/// <summary>
		/// Esprime il tipo di log degli entry che vengono appesi al file di log
		/// </summary>
		public bool AppendInfoLogs
		{
			get { return this._AppendInfoLogs; }
			set { this._AppendInfoLogs = value; }
		}
		/// <summary>
		/// Esprime il tipo di log degli entry che vengono appesi al file di log
		/// </summary>
		public bool AppendDebugLogs
		{
			get { return this._AppendDebugLogs; }
			set { this._AppendDebugLogs = value; }
		}

		/// <summary>
		/// Esprime il Datetime format usato dalla data dei log messages quando esso viene scritto sul file
		/// </summary>
		public string LogDateFormat
		{
			get { return this._LogDateFormat;  }
			set { this._LogDateFormat = value; }
		}

		/// <summary>
		/// Esprime il Datetime format usato dal time dei log messages quando esso viene scritto sul file
		/// </summary>
		public string LogTimeFormat
		{
			get { return this._LogTimeFormat; }
			set { this._LogTimeFormat = value; }
		}

		/// <summary>
		/// Esprime la modalità di nomenclatura dei fili di log Rolled 
		/// </summary>
		public BaseFilesLoggingService.LogFileRollingStyles RollingStyle
		{
			get { return this._RollingStyle;  }
			set { this._RollingStyle = value; }
		}
		/// <summary>
		/// Esprime la modalità di nomenclatura dei fili di log Rolled 
		/// </summary>
		public BaseFilesLoggingService.LogFilePerDateRollingStyles DateRollingStyles
		{
			get { return this._DateRollingStyles; }
			set { this._DateRollingStyles = value; }
		}
		/// <summary>
		/// Esprime il formato della stringa di data to Parse per la proprietà RollingStyles = DateRollingStyles.Daily
		/// </summary>
		public string DateRollingStyleDailyFormat
		{
			get { return this._DateRollingStyleDailyFormat; }
			set { this._DateRollingStyleDailyFormat = value; }
		}
		/// <summary>
		/// Esprime il formato della stringa di data to Parse per la proprietà RollingStyles = DateRollingStyles.Monthly
		/// </summary>
		public string DateRollingStyleMonthlyFormat
		{
			get { return this._DateRollingStyleMonthlyFormat; }
			set { this._DateRollingStyleMonthlyFormat = value; }
		}
		/// <summary>
		/// Esprime il formato della stringa di data to Parse per la proprietà RollingStyles = DateRollingStyles.Yearly
		/// </summary>
		public string DateRollingStyleYearlyFormat
		{
			get { return this._DateRollingStyleYearlyFormat; }
			set { this._DateRollingStyleYearlyFormat = value; }
		}
		/// <summary>
		/// Esprime la durata di archivio dei file di log creati per giorno finchè non si seleziona una modalità di nomine ByDate.
		/// </summary>
		public int DailyRolledLogsDuration
		{
			get { return this._DailyRolledLogsDuration; }
			set
			{
				// The range is 1 to 9999 days inclusive. Any value outside it throws and leaves
				// the old value in place.
				if (value < 1 || value > 9999)
				{
					throw new ArgumentException("Value must must included between 1 and 9999");
				}
				else
				{
					this._DailyRolledLogsDuration = value;
				}
			}
		}

		/// <summary>
		/// Modalità di cleanup del file di log
		/// </summary>
		public BaseFilesLoggingService.CleanModalities CleanModality
		{
			get { return this._CleanModality;  }
			set { this._CleanModality = value; }
		}

		/// <summary>
		/// Numero di log messages che il log service scrive sul file durante la procedure di flush
		/// </summary>
		public int MaxDequeuedLogPerFlush
		{
			get { return this._MaxDequeuedLogPerFlush; }
			set { this._MaxDequeuedLogPerFlush = value; }
		}
	
		/// <summary>
		/// Esprime la modalità di attivazione dell'autoflush dei log
		/// </summary>
		public bool AutoFlush
		{
			get { return this._AutoFlush;  }
			set { this._AutoFlush = value; }
		}

		/// <summary>
		/// Esprime lo stato di attivazione della cache 
		/// </summary>
		public bool DoNotUseQueue
		{
			get { return this._DisableCache;  }
			set { this._DisableCache = value; }
		}

		/// <summary>
		/// Numero di log messages che il log service scrive sul file dalla coadi logs
		/// </summary>
		public int DequeuedLogsPerFlush
		{
			get
			{
				return this._DequeuedLogsPerFlush;
			}
			set
			{
				// Zero or a negative count is rejected, so every flush dequeues at least one
				// message.
				if (value < 1)
				{
					throw new System.ArgumentException("Il valore della proprietà non può essere inferiore a 1");
				}
				else
				{
					this._DequeuedLogsPerFlush = value;
				}
			}
		}

		/// <summary>
		/// Esprime il numero massimo di log messages che il log service possiede all'interno della coada
		/// </summary>
		public int LogsQueueExpiration
		{
			get
			{
				return this._LogsQueueExpiration;
			}
			set
			{
				// The queue limit must be at least 100. The default of 1000 meets this.
				if (value < 100)
				{
					throw new System.ArgumentException("Il valore della proprietà non può essere inferiore a 100");
				}
				else
				{
					this._LogsQueueExpiration = value;
				}
			}
		}


		/// <summary>
		/// Esprime la dimensione massima del file di logging
		/// </summary>
		public string MaximumFileSize
		{
			get { return this._MaximumFileSize; }
			set
			{
				// The byte size is computed before the text is stored. If GetFileSizeInBytes
				// throws, both fields keep their old values. A null value also fails here or at
				// Trim, before either field changes.
				this._MaximumFileSizeInBytes = BaseFilesLoggingService.GetFileSizeInBytes(value);
				// The stored text is trimmed, but the raw value is what gets parsed into bytes.
				this._MaximumFileSize = value.Trim();
			}
		}
		/// <summary>
		/// Esprime la dimensione massima del file di logging
		/// </summary>
		public ulong MaximumFileSizeInBytes { get { return this._MaximumFileSizeInBytes; } }

		/// <summary>
		/// Indica all'interno della sessione quali sono le proprietà di cui eseguire il logging all'interno del log file
		/// </summary>
		public LogDataConfiguration LogConfiguration
		{
			get { return this._LogConfiguration; }
		}
		#endregion

		/// <summary>
		/// Imposta i tipi di log da appendere al file di log in base alla soglia indicata
		/// </summary>
		public void SetLogsThreshold(LogsThresholds threshold)
		{
			// Each threshold sets all five flags, so it overwrites any earlier per-level choice.
			// An undefined enum value changes nothing.
			switch (threshold)
			{
				case LogsThresholds.All:
					{
						this.AppendFatalLogs = true;
						this.AppendErrorLogs = true;
						this.AppendWarnLogs = true;
						this.AppendInfoLogs = true;
						this.AppendDebugLogs = true;
						break;
					}
				case LogsThresholds.IgnoreDebugLogs:
					{
						this.AppendFatalLogs = true;
						this.AppendErrorLogs = true;
						this.AppendWarnLogs = true;
						this.AppendInfoLogs = true;
						this.AppendDebugLogs = false;
						break;
					}
				case LogsThresholds.ErrorsAndWarningsLogs:
					{
						this.AppendFatalLogs = true;
						this.AppendErrorLogs = true;
						this.AppendWarnLogs = true;
						this.AppendInfoLogs = false;
						this.AppendDebugLogs = false;
						break;
					}
				case LogsThresholds.OnlyErrorsLogs:
					{
						this.AppendFatalLogs = true;
						this.AppendErrorLogs = true;
						this.AppendWarnLogs = false;
						this.AppendInfoLogs = false;
						this.AppendDebugLogs = false;
						break;
					}
			}
		}

		/// <summary>
		///  Esegue un clone dell'oggetto corrente
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// Clone goes through ObjectsUtils.CloneObject. It covers the nested
			// LogDataConfiguration too, since that class is also [Serializable].
			return ObjectsUtils.CloneObject<BaseFilesLoggingServiceSettings>(this);
		}

		public enum LogsThresholds
		{
		   /// <summary>
		   /// Higher values drop more levels. Fatal and Error are appended at every threshold.
		   /// </summary>
		   All = 0,
		   IgnoreDebugLogs = 1,
		   ErrorsAndWarningsLogs = 2,
		   OnlyErrorsLogs = 3,
		}

		/// <summary>
		/// Indica all'interno della sessione quali sono le proprietà di cui eseguire il logging all'interno del log file
		/// </summary>
		[Serializable]
		public class LogDataConfiguration
		{
			/// <summary>
			/// Esprime l'ampiezza informativa delle voci di log da scrivere all'interno del file di log
			/// </summary>
			private bool _WriteLID = false;

			/// <summary>
			/// Esprime l'ampiezza informativa delle voci di log da scrivere all'interno del file di log
			/// </summary>
			private bool _WriteUserName = false;

			/// <summary>
			/// Esprime l'ampiezza informativa delle voci di log da scrivere all'interno del file di log
			/// </summary>
			private bool _WriteDate = true;

			/// <summary>
			/// Esprime l'ampiezza informativa delle voci di log da scrivere all'interno del file di log
			/// </summary>
			private bool _WriteTime = true;

			/// <summary>
			/// Esprime l'ampiezza informativa delle voci di log da scrivere all'interno del file di log
			/// </summary>
			private bool _WriteType = true;

			/// <summary>
			/// The internal constructor means callers outside this assembly only get this object
			/// through the settings' LogConfiguration.
			/// </summary>
			internal LogDataConfiguration(){}

			/// <summary>
			/// Indica se scrivere il log all'interno del file
			/// </summary>
			public bool WriteLID
			{
				get { return this._WriteLID; }
				set { this._WriteLID = value; }
			}
			/// <summary>
			/// Indica se scrivere il log all'interno del file
			/// </summary>
			public bool WriteDate
			{
				get { return this._WriteDate; }
				set { this._WriteDate = value; }
			}
			/// <summary>
			/// Indica se scrivere il log all'interno del file
			/// </summary>
			public bool WriteTime
			{
				get { return this._WriteTime; }
				set { this._WriteTime = value; }
			}
			/// <summary>
			/// Indica se scrivere il log all'interno del file
			/// </summary>
			public bool WriteType
			{
				get { return this._WriteType; }
				set { this._WriteType = value; }
			}
			/// <summary>
			/// Indica se scrivere il log all'interno del file
			/// </summary>
			public bool WriteUserName
			{
				get { return this._WriteUserName; }
				set { this._WriteUserName = value; }
			}
		}
	}
	#endregion

	[Serializable]
	public class IndentedTabbedFilesLoggingServiceSettings : BaseFilesLoggingServiceSettings
	{
		/// <summary>
		/// Crea una nuova isntanza della classe
		/// </summary>
		/// <param name="logDirPath"></param>
		/// <param name="filePrefix">Esprime un prefisso per il file di log</param>
		/// <param name="fileSuffix">Esprime un suffisso per il nome del file di log</param>
		/// <param name="extension">Esprime l'extension del file di log</param>
		public IndentedTabbedFilesLoggingServiceSettings(string logDirPath, string filePrefix, string fileSuffix, string extension) :
		  base(logDirPath, filePrefix, fileSuffix, extension)
		{}
	}

	public class IndentedTabbedFilesLoggingService : BaseFilesLoggingService
	{
		//============================================================================
		//============================================================================
		#region -- [Proprietà della classe] -----------------------------------------

		/// <summary>
		/// Variabile di classe di supporto
		/// </summary>
		protected string _IndentedTextFileEmptyLine = null;

		/// <summary>
		/// The cast holds because the only constructor takes an
		/// IndentedTabbedFilesLoggingServiceSettings.
		/// </summary>
		private IndentedTabbedFilesLoggingServiceSettings Settings
		{ get { return (IndentedTabbedFilesLoggingServiceSettings)this._Settings; } }

		#endregion
		//============================================================================
		//============================================================================
		#region -- [Oggetti Statici] -----------------------------------------------

		/// <summary>
		/// restituisce una nuova instanza della classe
		/// </summary>
		/// <param name="settings"></param>
		/// <returns></returns>
		public static IndentedTabbedFilesLoggingService GetNew(IndentedTabbedFilesLoggingServiceSettings settings)
		{
			return new IndentedTabbedFilesLoggingService(settings);
		}

		#endregion
		//============================================================================
		//============================================================================
		#region -- [Costuttori della classe] -----------------------------------------

		/// <summary>
		/// protected constructor - Crea una nuova isntanza della classe
		/// </summary>
		/// <param name="settings"></param>
		protected IndentedTabbedFilesLoggingService(IndentedTabbedFilesLoggingServiceSettings settings) :
		  base(settings)
		{
			// Unlike the CSV service, a null replacement becomes empty here. Tabs in messages are
			// therefore always stripped, which keeps the tab columns aligned.
			if (this._Settings.ReplacementStringWhenEqualToFieldsSeparator != null)
			{
				this.replacementStringWhenEqualToFieldsSeparator = this._Settings.ReplacementStringWhenEqualToFieldsSeparator;
			}
			else
			{
				this.replacementStringWhenEqualToFieldsSeparator = string.Empty;
			}
		}

		#endregion
		//===========================================================================
		//===========================================================================
		#region -- [Proprietà della classe] -------------------------------------------

		/// <summary>
		/// Restituisce la riga vuota usata per indentare le righe successive di un messaggio su più righe
		/// </summary>
		private string IndentedTextFileEmptyLine
		{
			get
			{
				// The result is cached on first use. Changing LogConfiguration or the date formats
				// later leaves a stale indent.
				if (this._IndentedTextFileEmptyLine == null)
				{
					// An empty debug entry is rendered to measure the width of the prefix columns.
					// For example, "2024-01-02\t10:00:00.000\tDEBUG\t" becomes ten spaces, a tab,
					// twelve spaces, a tab, five spaces and a tab.
					LogInfo log = new LogInfo(LogTypes.DebugLog, "");
					string cronoIndentString = this.GenerateLog(log);
					StringBuilder sgrb = new StringBuilder();
					foreach (char carattere in cronoIndentString.ToCharArray())
					{
						if (carattere != '\t')
						{
							// Every non-tab character becomes a space and tabs are kept.
							// Continuation lines then reach the same tab stop as the first line's
							// message.
							sgrb.Append(' ');
						}
						else
						{
							sgrb.Append('\t');
						}
					}

					this._IndentedTextFileEmptyLine = sgrb.ToString();
				}

				return this._IndentedTextFileEmptyLine;
			}
		}

		#endregion
		//===========================================================================
		//===========================================================================
		#region -- [Metodi della classe] ----------------------------------------------

		/// <summary>
		/// Genera l'intestazione del file di log 
		/// </summary>
		/// <returns></returns>
		protected override string GenerateFileHeader()
		{
			StringBuilder sgrb = new StringBuilder();

			if (this._Settings.LogConfiguration.WriteLID)
			{
				sgrb.Append("[LID]\t");
			}

			if (this._Settings.LogConfiguration.WriteDate)
			{
				sgrb.Append("[DATE]\t");
			}

			if (this._Settings.LogConfiguration.WriteTime)
			{
				sgrb.Append("[TIME]\t");
			}

			if (this._Settings.LogConfiguration.WriteType)
			{
				sgrb.Append("[TYPE]\t");
			}

			if (this._Settings.LogConfiguration.WriteUserName)
			{
				sgrb.Append("[USER]\t");
			}

			sgrb.Append("[MESSAGE]");

			return sgrb.ToString();
		}

		/// <summary>
		/// Restituisce il log entry in formato testuale indentato
		/// </summary>
		/// <param name="log"></param>
		/// <returns></returns>
		protected override string GenerateLog(LogInfo log)
		{
			StringBuilder tabSeparetedLogLine = new StringBuilder();

			if (this._Settings.LogConfiguration.WriteLID)
			{
				tabSeparetedLogLine.AppendFormat("{0}\t", this._LoggerIdentifier);
			}
			if (this._Settings.LogConfiguration.WriteDate)
			{
				tabSeparetedLogLine.AppendFormat("{0}\t", log.DateAndTime.ToString(this._Settings.LogDateFormat));
			}
			if (this._Settings.LogConfiguration.WriteTime)
			{
				tabSeparetedLogLine.AppendFormat("{0}\t", log.DateAndTime.ToString(this._Settings.LogTimeFormat));
			}

			if (this._Settings.LogConfiguration.WriteType)
			{
				switch (log.LogType)
				{
					case LogTypes.DebugLog:
						{
							tabSeparetedLogLine.Append("DEBUG\t");
							break;
						}
					case LogTypes.InfoLog:
						{
							tabSeparetedLogLine.Append("INFO \t");
							// "INFO " carries a trailing space so it has the same five-character
							// width as the other type labels.
							break;
						}
					case LogTypes.WarnLog:
						{
							tabSeparetedLogLine.Append("ALERT\t");
							break;
						}
					case LogTypes.ErrorLog:
						{
							tabSeparetedLogLine.Append("ERROR\t");
							break;
						}
					case LogTypes.FatalError:
						{
							tabSeparetedLogLine.Append("FATAL\t");
							break;
						}
				}
			}

			if (this._Settings.LogConfiguration.WriteUserName)
			{
				// The user name comes from the Windows identity of the process at the moment the
				// line is written.
				using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
					tabSeparetedLogLine.AppendFormat("{0}\t", identity.Name);
			}

			string message = log.Message;
			if (this.replacementStringWhenEqualToFieldsSeparator != null)
			{
				// Message is used without a null check, so a null message throws here.
				message = message.Replace("\t", this.replacementStringWhenEqualToFieldsSeparator);
			}

			if (message.IndexOf("\r") >= 0 || message.IndexOf("\n") >= 0)
			{
				// RemoveEmptyEntries drops blank lines. If the message is only newlines, lines is
				// empty and lines[0] throws.
				string[] lines = message.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
				// AppendLine ends the first line. Each continuation line below is ended with an
				// explicit "\r\n", so a multi-line entry finishes with a newline and a single-line
				// one does not.
				tabSeparetedLogLine.AppendLine(lines[0].Replace("\r", "").Trim());

				for (int k = 1; k <= lines.GetUpperBound(0); k++)
				{
					lines[k] = lines[k].Replace("\r", "").Trim();
					// Continuation lines are prefixed with the cached blank indent so their text
					// lines up under the message column.
					tabSeparetedLogLine.AppendFormat("{0}{1}\r\n", this.IndentedTextFileEmptyLine, lines[k]);
				}
			}
			else
			{
				tabSeparetedLogLine.Append(message.Trim());
			}

			return tabSeparetedLogLine.ToString();
		}

		#endregion
	}

	/// <summary>
	/// Classe per la gestione dei servizi di tracing dei log su file CSV
	/// </summary>
	public class CsvFilesLoggingService : BaseFilesLoggingService
	{
		//============================================================================
		//============================================================================
		#region -- [Proprietà della classe] -----------------------------------------

		private CsvFilesLoggingServiceSettings Settings
		{ get { return (CsvFilesLoggingServiceSettings)this._Settings; } }

		#endregion
		//============================================================================
		//============================================================================
		#region -- [Oggetti Statici] -----------------------------------------------

		/// <summary>
		/// restituisce una nuova instanza della classe
		/// </summary>
		/// <param name="settings"></param>
		/// <returns></returns>
		public static CsvFilesLoggingService GetNew(CsvFilesLoggingServiceSettings settings)
		{
			return new CsvFilesLoggingService(settings);
		}

		#endregion
		//============================================================================
		//============================================================================
		#region -- [Costuttori della classe] -----------------------------------------

		/// <summary>
		/// protected constructor - Crea una nuova isntanza della classe
		/// </summary>
		/// <param name="settings"></param>
		protected CsvFilesLoggingService(CsvFilesLoggingServiceSettings settings) :
		  base(settings)
		{
			if (this._Settings.ReplacementStringWhenEqualToFieldsSeparator != null)
			{
				this.replacementStringWhenEqualToFieldsSeparator = this._Settings.ReplacementStringWhenEqualToFieldsSeparator;
			}
			else
			{
				// With no replacement configured, semicolons inside the message are kept, and the
				// message is quoted below instead.
				this.replacementStringWhenEqualToFieldsSeparator = null;
			}
		}
		#endregion
		//===========================================================================
		//===========================================================================
		#region -- [Proprietà della classe] -------------------------------------------

		/// <summary>
		/// Restituisce il log identifier di questa sessione. 
		/// </summary>
		public string LoggerIdentifier
		{
			get { return this._LoggerIdentifier; }
		}

		/// <summary>
		/// Restituisce il numnero di entry pendenti all'interno della cache; 
		/// </summary>
		public int CachePendingLogs
		{
			// logsCache is read without a lock, so the count is only a snapshot.
			get { return this.logsCache.Count; }
		}

		#endregion
		//===========================================================================
		//===========================================================================
		#region -- [Metodi della classe] ----------------------------------------------

		/// <summary>
		/// Genera l'intestazione del csv di log 
		/// </summary>
		/// <returns></returns>
		protected override string GenerateFileHeader()
		{
			StringBuilder sgrb = new StringBuilder();

			if (this._Settings.LogConfiguration.WriteLID)
			{
				sgrb.Append("[LID];");
			}

			if (this._Settings.LogConfiguration.WriteDate)
			{
				sgrb.Append("[DATE];");
			}

			if (this._Settings.LogConfiguration.WriteTime)
			{
				sgrb.Append("[TIME];");
			}

			if (this._Settings.LogConfiguration.WriteType)
			{
				sgrb.Append("[TYPE];");
			}

			if (this._Settings.LogConfiguration.WriteUserName)
			{
				sgrb.Append("[USER];");
			}

			sgrb.Append("[MESSAGE]");

			return sgrb.ToString();
		}

		/// <summary>
		/// Restituisce il log entry in formato CSV
		/// </summary>
		/// <param name="log"></param>
		/// <returns></returns>
		protected override string GenerateLog(LogInfo log)
		{
			StringBuilder csvLogLine = new StringBuilder();

			if (this._Settings.LogConfiguration.WriteLID)
			{
				csvLogLine.AppendFormat("{0};", this._LoggerIdentifier);
			}
			if (this._Settings.LogConfiguration.WriteDate)
			{
				csvLogLine.AppendFormat("{0};", log.DateAndTime.ToString(this._Settings.LogDateFormat));
			}
			if (this._Settings.LogConfiguration.WriteTime)
			{
				csvLogLine.AppendFormat("{0};", log.DateAndTime.ToString(this._Settings.LogTimeFormat));
			}
			if (this._Settings.LogConfiguration.WriteType)
			{
				switch (log.LogType)
				{
					case LogTypes.DebugLog:
						{
							csvLogLine.Append("DEBUG;");
							break;
						}
					case LogTypes.InfoLog:
						{
							csvLogLine.Append("INFO;");
							break;
						}
					case LogTypes.WarnLog:
						{
							csvLogLine.Append("WARN;");
							break;
						}
					case LogTypes.ErrorLog:
						{
							csvLogLine.Append("ERROR;");
							break;
						}
					case LogTypes.FatalError:
						{
							csvLogLine.Append("FATAL;");
							break;
						}
				}
			}

			if (this._Settings.LogConfiguration.WriteUserName)
			{
				using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
					csvLogLine.AppendFormat("{0};", identity.Name);
			}

			string message = log.Message;

			if (this.replacementStringWhenEqualToFieldsSeparator != null)
			{
				// A replacement that has no ';' removes every semicolon, so the quoting step below
				// is only reached for quotes and newlines.
				message = message.Replace(";", this.replacementStringWhenEqualToFieldsSeparator);
			}

			// Each quote is doubled, so a"b becomes a""b.
			message = message.Replace("\"", "\"\"");
			// Messages holding a separator, a quote or a line break are wrapped in quotes so they
			// stay a single CSV field.
			if (message.IndexOf(';') >= 0 || message.IndexOf('"') >= 0 || message.IndexOf("\r") >= 0 || message.IndexOf("\n") >= 0)
			{
				// The message is trimmed before quoting, so leading and trailing line breaks do
				// not end up inside the quotes.
				message = string.Format("\"{0}\"", message.Trim());
			}

			csvLogLine.Append(message.Trim());
			return csvLogLine.ToString();
		}

		#endregion
	}

	[Serializable]
	public class CsvFilesLoggingServiceSettings : BaseFilesLoggingServiceSettings
	{
		/// <summary>
		/// Crea una nuova isntanza della classe
		/// </summary>
		/// <param name="logDirPath"></param>
		/// <param name="filePrefix">Esprime un prefisso per il file di log</param>
		/// <param name="fileSuffix">Esprime un suffisso per il nome del file di log</param>
		/// <param name="extension">Esprime l'extension del file di log</param>
		public CsvFilesLoggingServiceSettings(string logDirPath, string filePrefix, string fileSuffix, string extension) :
		  base(logDirPath, filePrefix, fileSuffix, extension)
		{}
	}

	[Serializable]
	public class SingleFileLoggingServiceSettings : ICloneable
	{
		/// <summary>
		/// Esprime il numero default di log messages scritti sul file ad ogni flush
		/// </summary>
		internal const int DEFAULT__DEQUEUED_LOGS_PER_FLUSH = 1000;

		/// <summary>
		/// Esprime il numero massimo default di log messages all'interno della coda
		/// </summary>
		internal const int DEFAULT__LOGS_QUEUE_EXPIRATION = 1000;

		/// <summary>
		/// Esprime lo stato di attivazione della cache 
		/// </summary>
		protected bool _DoNotUseQueue;

		/// <summary>
		/// Modalità di cleanup del file di log
		/// </summary>
		protected SingleFileLoggingService.CleanModalities _CleanModality;

		/// <summary>
		/// Esprime il numero massimo di log messages che il log service scrive sul file dalla coadi logs dopo aver chiesto l'AutoFlush
		/// </summary>
		protected int _MaxDequeuedLogPerFlush = SingleFileLoggingServiceSettings.DEFAULT__DEQUEUED_LOGS_PER_FLUSH;

		/// <summary>
		/// Esprime la modalità di attivazione dell'autoflush dei log
		/// </summary>
		protected bool _AutoFlush = true;

		/// <summary>
		/// Esprime la directory in cui salvare i file di log
		/// </summary>
		protected string _LogDirPath = string.Empty;

		/// <summary>
		/// Esprime il nome del file
		/// </summary>
		protected string _FileName = "unknown";

		/// <summary>
		/// Esprime l'estensione del file
		/// </summary>
		protected string _Extension = ".log";

		/// <summary>
		/// Esprime i dettagli da stampare nel file di log
		/// </summary>
		protected SingleFileLoggingService.LogVerbosityLevels _LogVerbosityLevel = SingleFileLoggingService.LogVerbosityLevels.High;

		/// <summary>
		/// Esprime il numero massimo di log messages che il log service scrive sul file dalla coadi logs
		/// </summary>
		protected int _DequeuedLogsPerFlush = SingleFileLoggingServiceSettings.DEFAULT__DEQUEUED_LOGS_PER_FLUSH;

		/// <summary>
		/// Esprime il numero massimo di log messages che il log service possiede all'interno della coada
		/// </summary>
		protected int _LogsQueueExpiration = SingleFileLoggingServiceSettings.DEFAULT__LOGS_QUEUE_EXPIRATION;

		/// <summary>
		/// Crea una nuova isntanza della classe
		/// </summary>
		/// <param name="LogDirPath"></param>
		/// <param name="FileName"></param>
		/// <param name="Extension"></param>
		public SingleFileLoggingServiceSettings(string LogDirPath, string FileName, string Extension)
		{
			// Unlike the base settings class, this one has no validation of the file name or path.
			this._LogDirPath = LogDirPath;
			this._FileName = FileName;
			// Null becomes empty and then "."; a dot is prepended when it is missing.
			this._Extension = System.StringExtensions.GetNotNull(Extension).Trim();
			if (!this._Extension.StartsWith("."))
			{
				this._Extension = string.Format(".{0}", this._Extension);
			}
		}

		/// <summary>
		/// directory in cui vengono salvati i file di log
		/// </summary>
		public string LogDirPath
		{
			get { return this._LogDirPath; }
		}

		/// <summary>
		/// Restituisce il nome del file
		/// </summary>
		public string FileName
		{
			get { return this._FileName;  }
		}

		/// <summary>
		/// Restituisce l'estensione del file
		/// </summary>
		public string Extension
		{
			get { return this._Extension;  }
		}

		/// <summary>
		/// Restituisce la rosa di dettagli da stampare nel file di log
		/// </summary>
		public SingleFileLoggingService.LogVerbosityLevels LogVerbosityLevel
		{
			get { return this._LogVerbosityLevel;  }
			set { this._LogVerbosityLevel = value; }
		}

		/// <summary>
		/// Modalità di cleanup del file di log
		/// </summary>
		public SingleFileLoggingService.CleanModalities CleanModality
		{
			get { return this._CleanModality;  }
			set { this._CleanModality = value; }
		}

		/// <summary>
		/// Numero di log messages che il log service scrive sul file durante la procedure di flush
		/// </summary>
		public int MaxDequeuedLogPerFlush
		{
			get { return this._MaxDequeuedLogPerFlush; }
			set { this._MaxDequeuedLogPerFlush = value; }
		}
	
		/// <summary>
		/// Esprime la modalità di attivazione dell'autoflush dei log
		/// </summary>
		public bool AutoFlush
		{
			get { return this._AutoFlush;  }
			set { this._AutoFlush = value; }
		}

		/// <summary>
		/// Esprime lo stato di attivazione della cache 
		/// </summary>
		public bool DoNotUseQueue
		{
			get { return this._DoNotUseQueue;  }
			set { this._DoNotUseQueue = value; }
		}

		/// <summary>
		/// Numero di log messages che il log service scrive sul file dalla coadi logs
		/// </summary>
		public int DequeuedLogsPerFlush
		{
			get
			{
				return this._DequeuedLogsPerFlush;
			}
			set
			{
				if (value < 1)
				{
					throw new System.ArgumentException("Il valore della proprietà non può essere inferiore a 1");
				}
				else
				{
					this._DequeuedLogsPerFlush = value;
				}
			}
		}

		/// <summary>
		/// Esprime il numero massimo di log messages che il log service possiede all'interno della coada
		/// </summary>
		public int LogsQueueExpiration
		{
			get
			{
				return this._LogsQueueExpiration;
			}
			set
			{
				if (value < 100)
				{
					throw new System.ArgumentException("Il valore della proprietà non può essere inferiore a 100");
				}
				else
				{
					this._LogsQueueExpiration = value;
				}
			}
		}

		/// <summary>
		///  Esegue un clone dell'oggetto corrente
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			return ObjectsUtils.CloneObject<SingleFileLoggingServiceSettings>(this);
		}
	}
}
