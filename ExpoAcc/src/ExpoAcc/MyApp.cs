/*
 * Holds process-wide application state as static members: the title, the working directory, the
 * log service, the INI settings and the progress dialog. Initialize must run before the other
 * members are used. It builds paths from the working directory, replaces the null logger with a
 * file logger when the log folder exists, loads the INI file and creates the progress dialog. It
 * sets Initialized only if every step succeeded. Dispose releases the dialog and the logger and
 * clears both fields.
 */
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Obretor.Net.Tools.SDK.Core;
using Obretor.Net.Tools.SDK.Core.Logging;
using Obretor.Net.Tools.SDK.WinControls.GenericDialogs;
using System.IO;

namespace ExpoAcc
{
	internal abstract class MyApp
	{
		private static IniFileManager _IniFile = null;
		private static AppProgressDialog _ProgressDialog = null;
		private static bool _Initialized = false;

		private static string _FullAppTitle = null;
		public const string APPLICATION_TITLE = "Expo Access";
		private static string _ObretorTempDirPath = "";
		private static string _LogsDirPath = "";
		private static string _IniFilePath = "";
		private static string _AppWorkingDirectory = null;
		private static ApplicationParametersInfo _AppParams = new ApplicationParametersInfo();
		private static IGenericLoggingService _Logs = new GenericNullLoggingService();

		public static string FullAppTitle
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
			get
			{
				if (string.IsNullOrEmpty(_FullAppTitle))
				{
					_FullAppTitle = string.Format("{0} v.{1} (T{2})", APPLICATION_TITLE, My.MyProject.Application.Info.Version.ToString(), ObretorUtils.App.GetObretorTerminalFormatVersion(My.MyProject.Application.Info.Version, false));
				}
				return _FullAppTitle;
			}
		}

		public static bool DebugModeEnabled
		{
			get
			{
				// Hard-wired to false, so AppWorkingDirectory resolves to the application's
				// directory path rather than the current directory.
				return false;
			}
		}

		public static bool Initialized
		{
			get
			{
				return _Initialized;
			}
		}

		public static IGenericLoggingService Logs
		{
			get
			{
				lock (_Logs)
				{
					return _Logs;
				}
			}
		}

		public static IniFileManager IniFile
		{
			get
			{
				lock (_IniFile)
				{
					return _IniFile;
				}
			}
		}

		public static string ObretorTempDirPath
		{
			get
			{
				return _ObretorTempDirPath;
			}
		}

		public static string AppWorkingDirectory
		{
			[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
			get
			{
				// Cached after the first lookup; the lookup runs again only while the stored value
				// is null or empty.
				if (string.IsNullOrEmpty(_AppWorkingDirectory))
				{
					if (DebugModeEnabled)
					{
						_AppWorkingDirectory = Environment.CurrentDirectory;
					}
					else
					{
						_AppWorkingDirectory = My.MyProject.Application.Info.DirectoryPath;
					}
				}
				return _AppWorkingDirectory;
			}
		}

		public static ApplicationParametersInfo AppParams
		{
			get
			{
				lock (_AppParams)
				{
					return _AppParams;
				}
			}
		}

		public static AppProgressDialog ProgressDialog
		{
			get
			{
				return _ProgressDialog;
			}
		}

		public static void Initialize()
		{
			// Cleared first so that a failed re-run leaves Initialized false even if an earlier
			// call succeeded.
			_Initialized = false;
			try
			{
				_Logs = new GenericNullLoggingService();
				// The Temp folder is a sibling of the working directory, so X\Bin gives X\Temp.
				// The Log\Tools folder sits inside the working directory itself.
				_ObretorTempDirPath = PathsUtils.CombineWinPath(Directory.GetParent(AppWorkingDirectory).FullName, "Temp");
				_LogsDirPath = PathsUtils.CombineWinPath(AppWorkingDirectory, "Log\\Tools");
				_IniFilePath = Path.Combine(AppWorkingDirectory, "expoacc.ini");

				// The log folder is created only when the sibling Temp folder already exists.
				// Otherwise logging stays with the null service set above, unless the log folder
				// was already present.
				if (Directory.Exists(_ObretorTempDirPath) && !Directory.Exists(_LogsDirPath))
				{
					Directory.CreateDirectory(_LogsDirPath);
				}
				if (Directory.Exists(_LogsDirPath))
				{
					IndentedTabbedFilesLoggingServiceSettings settings = new IndentedTabbedFilesLoggingServiceSettings(_LogsDirPath, "ExpoAccess", "", ".log");
					// Old log files are cleaned when the logger starts, and files roll over by
					// size at 5Mb. A value equal to the field separator is written as ";" instead.
					settings.CleanModality = BaseFilesLoggingService.CleanModalities.OnInitialization;
					settings.RollingStyle = BaseFilesLoggingService.LogFileRollingStyles.Size;
					settings.MaximumFileSize = "5Mb";
					settings.ReplacementStringWhenEqualToFieldsSeparator = ";";
					_Logs = IndentedTabbedFilesLoggingService.GetNew(settings);
				}
				// If loading the INI file or creating the dialog throws, the catch logs the
				// exception to whichever logger is in place and Initialized stays false.
				_IniFile = IniFileManager.LoadNew(_IniFilePath);
				_ProgressDialog = new AppProgressDialog(FullAppTitle);

				_Initialized = true;
			}
			catch (Exception ex)
			{
				if (_Logs != null)
					_Logs.AppendError(ex.ToString());
				_Initialized = false;
			}
		}

		public static void Dispose()
		{
			// Each resource is disposed and its field set to null, so a second call skips what was
			// already released.
			if (_ProgressDialog != null)
			{
				_ProgressDialog.Dispose();
				_ProgressDialog = null;
			}
			if (_Logs != null)
			{
				_Logs.Dispose();
				_Logs = null;
			}
		}

		public class ProgressInfo
		{
			public string Line1 { get; set; }

			public string Line2 { get; set; }

			public ProgressInfo(string Line1, string Line2)
			{
				this.Line1 = Line1;
				this.Line2 = Line2;
			}
		}

	}
}
