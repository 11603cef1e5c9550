using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using DAO;

namespace ExpoAcc
{
	/// <summary>
	/// Invisible host form: minimized, borderless, off the taskbar and hidden again in Form_Load.
	/// It parses the command line, starts the export on ExportWorker and ends the application once
	/// the worker completes.
	/// </summary>
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	internal class MainHiddenForm : System.Windows.Forms.Form
	{
		public MainHiddenForm()
		{
			Load += new System.EventHandler(Form_Load);
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(MainHiddenForm_FormClosing);
			MyApp.ProgressDialog.CloseDialogRequested += new System.EventHandler(ProgressDialog_CloseDialogRequested);
			
			// Read in RunWorkerCompleted to decide whether a quick failure stays on screen a
			// little longer.
			this.StartTime = System.DateTime.Now;
			
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try {
				if (disposing && components != null)
					components.Dispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		//Richiesta da Progettazione Windows Form
		private System.ComponentModel.IContainer components;
		
		//NOTA: la procedura che segue è richiesta da Progettazione Windows Form
		//Può essere modificata in Progettazione Windows Form.  
		//Non modificarla nell'editor del codice.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainHiddenForm));
			this.ExportWorker = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			// 
			// ExportWorker
			// 
			this.ExportWorker.WorkerReportsProgress = true;
			// 
			// MainHiddenForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(121, 38);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainHiddenForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ProgressForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.ResumeLayout(false);
		}
		internal virtual System.ComponentModel.BackgroundWorker ExportWorker
		{
			[System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this._ExportWorker;
			}
			// WithEvents pattern: handlers are detached from the previous worker and attached to
			// the new one, so replacing the worker (or setting null) never leaves an old worker
			// raising into this form. Removal works with freshly built delegates because delegate
			// equality compares target and method.
			[System.Diagnostics.DebuggerNonUserCode(), System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				System.ComponentModel.RunWorkerCompletedEventHandler completedHandler = new System.ComponentModel.RunWorkerCompletedEventHandler(ExportWorker_RunWorkerCompleted);
				System.ComponentModel.ProgressChangedEventHandler progressChangedHandler = new System.ComponentModel.ProgressChangedEventHandler(ExportWorker_ProgressChanged);
				System.ComponentModel.DoWorkEventHandler doWorkHandler = new System.ComponentModel.DoWorkEventHandler(ExportWorker_DoWork);
				if (this._ExportWorker != null)
				{
					this._ExportWorker.RunWorkerCompleted -= completedHandler;
					this._ExportWorker.ProgressChanged -= progressChangedHandler;
					this._ExportWorker.DoWork -= doWorkHandler;
				}
				this._ExportWorker = value;
				if (this._ExportWorker != null)
				{
					this._ExportWorker.RunWorkerCompleted += completedHandler;
					this._ExportWorker.ProgressChanged += progressChangedHandler;
					this._ExportWorker.DoWork += doWorkHandler;
				}
			}
		}
		#region "Metodi Principali"

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool Start()
		{
			string NomeFile = string.Empty;
			string PathDirCorrente = string.Empty;
			try {
				string tmppath = MyApp.AppWorkingDirectory;
				int i = 1;
				do {
					// Strings.Mid is 1-based, so i = 1 reads the second-to-last character and a
					// trailing separator is skipped. Example: "C:\A\B" finds the separator at
					// position 5 and yields "C:\A\", the parent with its separator. A path with no
					// separator drives the start to 0, which Mid rejects with an exception handled
					// by the catch below.
					string tmpA = Strings.Mid(tmppath, tmppath.Length - i, 1);
					if (tmpA == System.IO.Path.DirectorySeparatorChar.ToString())
					{
						PathDirCorrente = Strings.Left(tmppath, tmppath.Length - i);
					}
					i = i + 1;
				} while (PathDirCorrente.Length <= 0);
				NomeFile = Obretor.Net.Tools.SDK.Core.ApplicationsUtils.GetFullCommandLine();
				// Split on single spaces, so a path containing a space, or a doubled space,
				// changes the token count and selects another case or the default.
				string[] parametri = NomeFile.Split(' ');
				// Two tokens: generic export. Three: a leading flag, then type and file. Four:
				// network export, with the load type last. Any other count is rejected.
				switch (parametri.Length - 2)
				{
					case 0:
					{
						MyApp.AppParams.EsportazioneGenerica = true;
						MyApp.AppParams.TipoEsportazione = parametri[0];
						NomeFile = parametri[1];
						break;
					}
					case 1:
					{
						// Only an exact upper-case "NO" turns on CommandLineMode; any other first
						// token turns it off.
						if (parametri[0] == "NO")
						{
							MyApp.AppParams.CommandLineMode = true;
						}
						else
						{
							MyApp.AppParams.CommandLineMode = false;
						}
						MyApp.AppParams.TipoEsportazione = parametri[1];
						NomeFile = parametri[2];
						break;
					}
					case 2:
					{
						MyApp.AppParams.EsportazioneNetwork = true;
						MyApp.AppParams.TipoEsportazione = parametri[0];
						NomeFile = parametri[1];
						MyApp.AppParams.TipoCaricamentoDati = parametri[2];
						// Any load type other than "I" (any case) starts from scratch: the
						// <type>1.mdb left in the working directory is removed, so the network
						// export that writes there does not find the previous file.
						if (MyApp.AppParams.TipoCaricamentoDati.ToUpper() != "I")
						{
							//Delete the temporary file
							string percorso = System.IO.Path.Combine(MyApp.AppWorkingDirectory, MyApp.AppParams.TipoEsportazione + "1.mdb");
							if (System.IO.File.Exists(percorso))
							{
								System.IO.File.Delete(percorso);
							}
						}
						break;
					}
					default:
					{
						ShowAlertMessage("Impossibile avviare l'applicazione, parametri non validi");
						return false;
					}
				}
				if (!MyApp.AppParams.CommandLineMode)
				{
					MyApp.ProgressDialog.Show(this, true, false);
					MyApp.ProgressDialog.ReportProgress("Inizializzazione", "Inizializzazione in corso...", string.Empty);
					Application.DoEvents();
				}
				Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs.SaveFileDialog PathDialog;
				
				//I nuovi allontanamenti devono generare nomi di file '1.MDB'
				switch (MyApp.AppParams.TipoEsportazione)
				{
					// Each known type gets a fixed file name; in CommandLineMode it is replaced by
					// the input file's name with .mdb. These labels match case-sensitively, unlike
					// the "I" test below.
					case "BIG":
					{
						MyApp.AppParams.NomeDB = "BIG1.MDB";
						if (MyApp.AppParams.CommandLineMode)
						{
							MyApp.AppParams.NomeDB = System.IO.Path.GetFileNameWithoutExtension(NomeFile) + ".mdb";
						}
						break;
					}
					case "PRA":
					{
						MyApp.AppParams.NomeDB = "PRA1.MDB";
						if (MyApp.AppParams.CommandLineMode)
						{
							MyApp.AppParams.NomeDB = System.IO.Path.GetFileNameWithoutExtension(NomeFile) + ".mdb";
						}
						break;
					}
					case "ESP":
					{
						MyApp.AppParams.NomeDB = "ESP1.MDB";
						if (MyApp.AppParams.CommandLineMode)
						{
							MyApp.AppParams.NomeDB = System.IO.Path.GetFileNameWithoutExtension(NomeFile) + ".mdb";
						}
						break;
					}
					case "TOP":
					{
						MyApp.AppParams.NomeDB = "TOP1.MDB";
						if (MyApp.AppParams.CommandLineMode)
						{
							MyApp.AppParams.NomeDB = System.IO.Path.GetFileNameWithoutExtension(NomeFile) + ".mdb";
						}
						break;
					}
					case "BIL":
					{
						MyApp.AppParams.NomeDB = "BIL1.MDB";
						if (MyApp.AppParams.CommandLineMode)
						{
							MyApp.AppParams.NomeDB = System.IO.Path.GetFileNameWithoutExtension(NomeFile) + ".mdb";
						}
						break;
					}
					default:
					{
						// Here NomeDB becomes the full path chosen by the user, while every other
						// case stores a bare file name; ExecExport and DeleteTempDbAnCompact test
						// for "I" to tell the two apart.
						if (MyApp.AppParams.TipoEsportazione.ToUpper() == "I")
						{
							//Caricamento Interattivo
							PathDialog = new Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs.SaveFileDialog();
							PathDialog.Title = "Selezionare il nome del database da generare";
							PathDialog.InitialDirectory = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(new string[] { PathDirCorrente, "temp" });
							PathDialog.DefaultExt = ".mdb";
							PathDialog.Filter = "Database di Access|*.mdb";
							var result = PathDialog.ShowDialog(this);
							if (result != System.Windows.Forms.DialogResult.OK)
							{
								MessageBox.Show("Operazione annullata", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
								// Cancelling ends the process at once with exit code 0; Start
								// never returns.
								Environment.Exit(0);
							}
							MyApp.AppParams.FilePathWhereSave = PathDialog.FileName;
							MyApp.AppParams.NomeDB = PathDialog.FileName;
						}
						else
						{
							MyApp.AppParams.NomeDB = "Expo.MDB";
						}
						break;
					}
				}
				
				//Estraggo il nome del file dell'ultimo allontanamento
				MyApp.ProgressDialog.ReportProgress("Esportazione", $"Esportazione dal file: {(!string.IsNullOrEmpty(NomeFile) ? System.IO.Path.GetFileName(NomeFile) : "<Non identificato>")}");
				Application.DoEvents();
				
				// May return the path of a copy when the input is in use; the names are compared
				// ignoring case.
				string validating = ExpoAcc.AccessExport.AccFileReader.GetNewFileIfLocked(NomeFile);
				if (string.Compare(NomeFile, validating, true) != 0)
				{
					MyApp.Logs.AppendAlert($"Il file '{NomeFile}' specificato in input è attualmente in uso da un altro processo, verrà pertanto utilizzata una sua copia chiamata: {validating}");
				}
				NomeFile = validating;
				
				// Repeated because GetNewFileIfLocked may have swapped in a copy.
				MyApp.ProgressDialog.ReportProgress("Esportazione", $"Esportazione dal file: {(!string.IsNullOrEmpty(NomeFile) ? System.IO.Path.GetFileName(NomeFile) : "<Non identificato>")}");
				Application.DoEvents();
				
				MyApp.AppParams.InputFilePath = NomeFile;
				
				ExportWorkerStartInfo startupInfo = new ExportWorkerStartInfo();
				startupInfo.AppParams = MyApp.AppParams;
				startupInfo.FlagWEB = false;
				startupInfo.NomeFile = NomeFile;
				// The export runs on the worker thread. Start returns true at once, and failures
				// inside the export reach RunWorkerCompleted, not the catch blocks here.
				ExportWorker.RunWorkerAsync(startupInfo);
				return true;
			} catch (ExpoAcc.AccessExport.InvalidAccFileHeaderException ex) {
				MyApp.Logs.AppendError(ex);
				if (!MyApp.AppParams.CommandLineMode && MessageBox.Show("Il file specificato in input non è corretto." + Constants.vbCrLf + "Si desidera visualizzare gli errori rilevati?", ExpoAcc.My.MyProject.Application.Info.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
				{
					ShowAlertMessage(ex.Message);
				}
				return false;
			} catch (System.IO.FileNotFoundException ex) {
				MyApp.Logs.AppendError(ex);
				ShowAlertMessage("Esportazione fallita. Il file specificato non esiste.");
				return false;
			} catch (Exception ex) {
				// Sets Err from the exception so its number can be tested below; ClearProjectError
				// is reached on every path through this block.
				ProjectData.SetProjectError(ex);
				MyApp.Logs.AppendError(ex);
				int ErrNumber = Information.Err().Number;
				if (ErrNumber == 9)
				{
					ShowAlertMessage("Esportazione fallita. Il parametri specificati non sono vlaidi.");
				}
				else if (ErrNumber == 62)
				{
					// For this number nothing is shown in CommandLineMode or in a network export.
					if (!MyApp.AppParams.CommandLineMode && !MyApp.AppParams.EsportazioneNetwork)
					{
						ShowInfoMessage("Esportazione annullata. Nessun dato presente negli intervalli selezionati.");
					}
				}
				else
				{
					ShowErrorMessage("Esportazione fallita a causa di un errore imprevisto. Consultare i log per maggiori informazioni.");
				}
				ProjectData.ClearProjectError();
				return false;
			}
		}
		#endregion
		#region "Export"

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ExecExport(ExpoAcc.AccessExport.ExportService.ReportProgressDelegate reportProgressDelegate, ApplicationParametersInfo AppParams, string NomeFile, bool FlagWEB, ref string GeneratedTerminalData, ref string GeneratedTerminalFileName)
		{
			int Conta = 0;
			string dd = string.Empty;
			bool ok = false;
			
			GeneratedTerminalData = null;
			GeneratedTerminalFileName = null;
			
			Application.DoEvents();
			
			//Estraggo le informazioni sull'header del file input
			ExpoAcc.AccessExport.AccFileReader.AccFileHeader header = ExpoAcc.AccessExport.AccFileReader.GetFileHeader(NomeFile);
			// With a terminal header no database is created: the output is text, either handed
			// over inline or zipped into a file.
			if (header.ExecOnTerminal & !AppParams.EsportazioneNetwork)
			{
				//Valorizzo la stringa Obretor con le intestazioni previste per l'esportazione su terminale
				string iniFilePath = System.IO.Path.Combine(MyApp.AppWorkingDirectory, "terminal.ini");
				Obretor.Net.Tools.SDK.Core.Configuration.IniFile.IniFileInitializationSettings iniFileInitSettings = new Obretor.Net.Tools.SDK.Core.Configuration.IniFile.IniFileInitializationSettings();
				iniFileInitSettings.IgnoreInlineComments = true;
				Obretor.Net.Tools.SDK.Core.Configuration.IniFile iniFile = new Obretor.Net.Tools.SDK.Core.Configuration.IniFile(iniFilePath, iniFileInitSettings);
				string pathFileLocale = iniFile.GetValue("PATH", "PathFile", string.Empty);
				string pathFileRemoto = iniFile.GetValue("PATH", "PathFileRemoto", string.Empty);
				// Both PATH keys must be non-blank to take the zip route; otherwise the text is
				// built in memory and returned whole in GeneratedTerminalData.
				if (pathFileLocale.Trim().Length > 0 & pathFileRemoto.Trim().Length > 0)
				{
					dd = "@OBRETOR=LOCALE" + "\r\n";
					dd = dd + "@OBRETOR=EXPOAC" + "\r\n";
					dd = dd + "@TIPO=" + AppParams.TipoEsportazione + "\r\n";
					dd = dd + "@VERSIONE=" + Obretor.Net.Tools.SDK.Core.ObretorUtils.App.GetObretorTerminalFormatVersion(ExpoAcc.My.MyProject.Application.Info.Version, true) + "\r\n";
					
					// File number 1 is fixed; it is closed before the same number is reused for
					// the .tmp output.
					FileSystem.FileOpen(1, NomeFile, OpenMode.Binary, OpenAccess.Default, OpenShare.Default, -1);
					
					//Lettura testuale di tutto il storeico Access
					string Strrr = Strings.Space(checked((int)FileSystem.LOF(1)));
					// Fills the LOF-sized string in one read, so the whole input is held as a
					// single string.
					FileSystem.FileGet(1, ref Strrr, -1L, false);
					FileSystem.FileClose(new int[] {
						1
					});
					//aspetta 1 secondi
					System.Threading.Thread.Sleep(1000);
					
					// Drops the first 12 characters, then 2 more after any leading spaces, and
					// puts the header built in dd in their place.
					Strrr = Strings.Mid(Strrr, 13);
					Strrr = Strings.Mid(Strings.LTrim(Strrr), 3);
					Strrr = dd + Strings.LTrim(Strrr);
					
					// Written to <input>.tmp, the file handed to the zip tool; PrintLine adds a
					// line break after the text.
					FileSystem.FileOpen(1, NomeFile + ".tmp", OpenMode.Output, OpenAccess.Default, OpenShare.Default, -1);
					FileSystem.PrintLine(1, Strrr);
					FileSystem.FileClose(new int[] {
						1
					});
					
					int attesa = 60;
					string zipNameFull = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(pathFileLocale, System.IO.Path.GetFileNameWithoutExtension(NomeFile) + ".zip");
					// Shell does not wait (Wait = false), so the loop below polls for the archive
					// once a second, up to attesa = 60 tries.
					Interaction.Shell($"zipaves.exe 2 {NomeFile}.tmp {zipNameFull}", AppWinStyle.Hide, false, -1);
					
					// Built the same way as zipNameFull, so it names the archive the tool writes.
					string pathDestLocale = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(pathFileLocale, System.IO.Path.GetFileNameWithoutExtension(NomeFile) + ".zip");
					string pathDestUrl = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineUrl(pathFileRemoto, System.IO.Path.GetFileNameWithoutExtension(NomeFile) + ".zip");
					while (FileSystem.Dir(pathDestLocale, FileAttribute.Normal) == "" && Conta < attesa)
					{
						Application.DoEvents();
						System.Threading.Thread.Sleep(1000);
						Conta = checked(Conta + 1);
					}
					System.Threading.Thread.Sleep(1111);
					Application.DoEvents();
					// After the wait and a further 1111 ms pause, a still missing archive fails
					// the export through the worker.
					if (FileSystem.Dir(pathDestLocale, FileAttribute.Normal) == "")
					{
						throw new System.IO.FileNotFoundException("Impossibile creare il file compresso per il terminale", pathDestLocale);
					}
					// The client receives the remote URL; the local path is kept so the file can
					// be deleted once receipt is confirmed.
					GeneratedTerminalData = "@FILE=" + pathDestUrl;
					GeneratedTerminalFileName = pathDestLocale;
				}
				else
				{
					var sbObretorString = new System.Text.StringBuilder();
					sbObretorString.AppendLine("@OBRETOR=LOCALE");
					sbObretorString.AppendLine("@OBRETOR=EXPOAC");
					sbObretorString.AppendFormat("@TIPO={0}", AppParams.TipoEsportazione).AppendLine();
					// This branch writes Major.Minor.Revision, while the zip branch uses
					// GetObretorTerminalFormatVersion.
					sbObretorString.AppendFormat("@VERSIONE={0}.{1}.{2}", ExpoAcc.My.MyProject.Application.Info.Version.Major, ExpoAcc.My.MyProject.Application.Info.Version.Minor, ExpoAcc.My.MyProject.Application.Info.Version.Revision).AppendLine();
					
					var srFileReader = Obretor.Net.Tools.SDK.Core.ObretorUtils.File.OpenAbalTextFileReader(NomeFile);
					try {
						while (srFileReader.Peek() >= 0) {
							string srLine = srFileReader.ReadLine();
							// Only the first line starting with "@OBRETOR=" (any case) is dropped,
							// wherever it occurs; lines before it and any later @OBRETOR= lines
							// are copied after the new header.
							if (!ok && srLine.StartsWith("@OBRETOR=", StringComparison.CurrentCultureIgnoreCase))
							{
								ok = true;
							} else {
								sbObretorString.AppendLine(srLine);
							}
						}
					} finally {
						if (srFileReader != null) {
							srFileReader.Dispose();
						}
					}
					
					// Never empty, so completion is reported as
					// SuccededWithTerminalDataAvailables.
					GeneratedTerminalData = sbObretorString.ToString();
				}
			}
			else
			{
				if (!AppParams.EsportazioneNetwork)
				{
					string nomeHardDisk;
					string nomeTemp;
					// With "I", NomeDB already holds the user's full path and is used for both
					// targets; otherwise the bare name is placed in the working and temp
					// directories.
					if (AppParams.TipoEsportazione.ToUpper() == "I")
					{
						nomeHardDisk = AppParams.NomeDB;
						nomeTemp = AppParams.NomeDB;
					}
					else
					{
						nomeHardDisk = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(MyApp.AppWorkingDirectory, AppParams.NomeDB);
						nomeTemp = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(MyApp.ObretorTempDirPath, AppParams.NomeDB);
					}
					using (var exportService = AccessExport.ExportService.GetNew(ExpoAcc.AccessExport.ExportService.GetModality(AppParams.TipoEsportazione), NomeFile, nomeHardDisk, nomeTemp))
					{
						exportService.Export(reportProgressDelegate, true);
						// Errors collected by Export are rethrown here, so DoWork records a Failed
						// completion.
						if ((exportService.LastRaisedExceptions != null))
						{
							throw exportService.LastRaisedExceptions;
						}
					}
					
					if ((reportProgressDelegate != null))
					{
						var status = ExpoAcc.AccessExport.ExportService.ExportStatuses.DatabaseCompacting;
						long currentLine = 0L;
						int totalLinesCount = 0;
						reportProgressDelegate(ref status, ref currentLine, ref totalLinesCount);
					}
					// Must run before CreaServizi, which opens the database by name in the working
					// directory.
					DeleteTempDbAnCompact(AppParams.TipoEsportazione, AppParams.FilePathWhereSave, ref AppParams.NomeDB);
					
					if (AppParams.TipoEsportazione == "TOP")
					{
						CreaServizi(ref AppParams.NomeDB, 1);
					}
					
					// Statistics are launched only for a two-token (generic) command line outside
					// CommandLineMode.
					if (!AppParams.CommandLineMode && AppParams.EsportazioneGenerica)
					{
						var status = ExpoAcc.AccessExport.ExportService.ExportStatuses.ShowStatistics;
						long currentLine = 0L;
						int totalLinesCount = 0;
						reportProgressDelegate(ref status, ref currentLine, ref totalLinesCount);
						LanciaStatistiche(AppParams.TipoEsportazione, FlagWEB, NomeFile);
					}
				}
				else
				{
					string percorso = System.IO.Path.Combine(MyApp.AppWorkingDirectory, AppParams.TipoEsportazione + "1.mdb");
					//Sotto opzione caricamento dati scelta o contenuto disco fisso
					if (AppParams.TipoCaricamentoDati.ToUpper() == "I" && !System.IO.File.Exists(percorso))
					{
						//per caricamento storico locale
						AppParams.TipoCaricamentoDati = "S";
					}
					
					//Estraggo la modalità di esportazione per INGRESSI
					if (AppParams.TipoCaricamentoDati.ToUpper() == "I")
					{
						ExpoAcc.AccessExport.ExportService.ExportModalities exportModality = ExpoAcc.AccessExport.ExportService.GetModality(AppParams.TipoEsportazione);
						
						// With "I" source and destination are the same file in the temp directory;
						// the other load writes into the working directory.
						string PathDestFileDbc = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(MyApp.ObretorTempDirPath, AppParams.NomeDB);
						//sorgente
						string PathFileSource = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(MyApp.ObretorTempDirPath, AppParams.NomeDB);
						
						using (var op = ExpoAcc.AccessExport.ExportService.GetNew(exportModality, NomeFile, PathDestFileDbc, PathFileSource))
						{
							op.Export(reportProgressDelegate, false, new string[] { "periodo" });
							if ((op.LastRaisedExceptions != null))
							{
								throw op.LastRaisedExceptions;
							}
						}
					}
					else
					{
						ExpoAcc.AccessExport.ExportService.ExportModalities exportModality = ExpoAcc.AccessExport.ExportService.GetModality(AppParams.TipoEsportazione);
						
						string PathDestFileDbc = MyApp.AppWorkingDirectory + "\\" + AppParams.NomeDB;
						//sorgente
						string PathFileSource = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(MyApp.ObretorTempDirPath, AppParams.NomeDB);
						
						using (var op = ExpoAcc.AccessExport.ExportService.GetNew(exportModality, NomeFile, PathDestFileDbc, PathFileSource))
						{
							op.Export(reportProgressDelegate, true);
							if ((op.LastRaisedExceptions != null))
							{
								throw op.LastRaisedExceptions;
							}
						}
					}
				}
			}
		}
		
		private void LanciaStatistiche(string TipoEsportazione, bool FlagWEB, string nomeFile)
		{
			if (TipoEsportazione == null)
			{
				TipoEsportazione = string.Empty;
			}
			// A null or blank type does nothing: no program is launched and no message is shown.
			if (TipoEsportazione.Trim().Length > 0)
			{
				Application.DoEvents();
				string parametri = string.Empty;
				string fpth = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(MyApp.AppWorkingDirectory, "STATISTICHE.EXE");
				if (!System.IO.File.Exists(fpth))
				{
					MyApp.Logs.AppendFormatAlert("Impossibile individuare il programma per la visualizzazione delle statistiche ({0})", fpth);
					MessageBox.Show("L'esportazione è stata completata ma non è stato possibile individuare il programma di visualizzazione delle statiche", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					// With FlagWEB the command becomes "<exe> WEB <type>"; otherwise it is the
					// bare executable path.
					if (FlagWEB)
					{
						parametri = String.Format("{0} WEB {1}", fpth, TipoEsportazione);
					}
					else
					{
						parametri = fpth;
					}
					
					// With this setting the program is not launched here. Instead a .cmd file
					// holding the command line is written under the roaming application data
					// folder, named after the input file, for another process to run.
					if (MyApp.IniFile.Altro_lanciaStatisticheConART)
					{
						string percorsoCmd = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Braranex\Obretor\RemoteTasks\Client", "CommandsToRun");
						if (!Obretor.Net.Tools.SDK.Core.DirectoriesUtils.TryToCreate(percorsoCmd))
						{
							MyApp.Logs.AppendFormatAlert("Impossibile creare la cartella di appoggio del comando Statistiche ({0})", percorsoCmd);
						}
						else
						{
							string percorsoCompletoCmd = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(percorsoCmd, String.Format("Statistiche_{0}.cmd", System.IO.Path.GetFileNameWithoutExtension(nomeFile)));
							// UTF-8 without a byte-order mark, since cmd.exe would read a BOM as
							// part of the first command. An existing file of the same name is
							// overwritten.
							System.IO.File.WriteAllText(percorsoCompletoCmd, parametri, new System.Text.UTF8Encoding(false));
							MyApp.Logs.AppendInfo(String.Format("E' stato creato il file {0} per effettuare il lancio del programma Statistiche.exe tramite ART.\r\nIl comando lanciato è {1}.", percorsoCompletoCmd, parametri));
						}
					}
					else
					{
						// Shell returns without waiting for the program to end.
						Interaction.Shell(parametri, AppWinStyle.NormalFocus, false, -1);
					}
				}
			}
		}

		/// <summary>
		/// Cancella il DB temporaneo e compatta il database di export nel percorso specificato in : FilePathWhereSave 
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void DeleteTempDbAnCompact(string TipoEsportazione, string FilePathWhereSave, ref string NomeDB)
		{
			DBEngine db = new DBEngineClass();
			try {
				if (FilePathWhereSave == null)
				{
					FilePathWhereSave = string.Empty;
				}
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
				string PathFileSource = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(MyApp.ObretorTempDirPath, NomeDB);
				string PathDestFileDbc = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(MyApp.AppWorkingDirectory, NomeDB);
				//Se l'esportazione non è in modalità interattiva si compatta la copia DB dell'expo di Access
				if (TipoEsportazione.ToUpper() != "I")
				{
					// DAO CompactDatabase fails if the destination already exists, hence the
					// delete before each compact; File.Copy does not overwrite either. After
					// compaction the temp source is replaced by a copy of the compacted file, so
					// both places hold the same database.
					if (FilePathWhereSave.Trim().Length == 0)
					{
						//Il percorso reale dove Access ha esportato risiede nella cartella di esecuzione di ART
						Obretor.Net.Tools.SDK.Core.FilesUtils.TryToDelete(PathDestFileDbc, true);
						if (!MyApp.IniFile.MDB_NoCompressione)
						{
							//Compattazione del DB dalla cartella 'temp'
							db.CompactDatabase(PathFileSource, PathDestFileDbc, Missing.Value, Missing.Value, Missing.Value);
							//Elimaniamo il file compattato
							if (Obretor.Net.Tools.SDK.Core.FilesUtils.TryToDelete(PathFileSource, true))
							{
								//Lo ricopiamo
								System.IO.File.Copy(PathDestFileDbc, PathFileSource);
							}
						}
						else
						{
							//Copio il DB in chiaro (NON COMPATTO)
							System.IO.File.Copy(PathFileSource, PathDestFileDbc);
						}
					} else if (FilePathWhereSave.Trim().Length > 0) {
						// Same sequence, with the user-chosen destination in place of the working
						// directory.
						Obretor.Net.Tools.SDK.Core.FilesUtils.TryToDelete(FilePathWhereSave, true);
						if (!MyApp.IniFile.MDB_NoCompressione)
						{
							//Compattazione del DB dalla cartella 'temp'
							db.CompactDatabase(PathFileSource, FilePathWhereSave, Missing.Value, Missing.Value, Missing.Value);
							//Elimaniamo il file compattato
							if (Obretor.Net.Tools.SDK.Core.FilesUtils.TryToDelete(PathFileSource, true))
							{
								//Lo ricopiamo
								System.IO.File.Copy(FilePathWhereSave, PathFileSource);
							}
						}
						else
						{
							//Copio il DB in chiaro (NON COMPATTO)
							FileSystem.FileCopy(PathFileSource, FilePathWhereSave);
						}
					}
				}
				// In "I" mode nothing is compacted; only a leftover temp copy is removed.
				if (TipoEsportazione.ToUpper() == "I" && System.IO.File.Exists(PathFileSource))
				{
					//Elimino il DB provvisorio da temp
					Obretor.Net.Tools.SDK.Core.FilesUtils.TryToDelete(PathFileSource, true);
				}
			} catch (Exception ex) {
				// Logged, then rethrown unchanged, so the export reports failure.
				MyApp.Logs.AppendError(ex);
				//Senza database a destinazione l'esportazione non è riuscita
				throw;
			}
		}

		/// <summary>
		/// Crea la tabella Servizi all'interno del Database in uso contenente il join su campi necessari tratti dal file .mdb 'SERVIZI1'
		/// </summary>
		/// <param name="DbName">Nome e percorso del database che deve contenere il Join-></C:\PR79\DB_GEST\DB_PRESENZE.mdb</param>
		/// <param name="Tipo">1=Tipo TOP</param>
		/// <remarks></remarks>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreaServizi(ref string DbName, short Tipo)
		{
			ADODB.Connection conn = null;
			ADODB.Connection connSERV = null;
			ADODB.Recordset rsDestinazione = new ADODB.RecordsetClass();
			ADODB.Recordset rsServizi = new ADODB.RecordsetClass();
			
			try {
				conn = new ADODB.ConnectionClass();
				connSERV = new ADODB.ConnectionClass();
				
				conn.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + MyApp.AppWorkingDirectory + @"\" + DbName, "", "", -1);
				// With Tipo 1 the source rows come from the obretor table of the same database
				// that receives Servizi.
				if (Tipo == 1)
				{
					connSERV.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + MyApp.AppWorkingDirectory + @"\" + DbName, "", "", -1);
				} else {
					if (FileSystem.Dir(ExpoAcc.My.MyProject.Application.Info.DirectoryPath + @"\TOPIANIF.MDB", FileAttribute.Normal) != "")
					{
						connSERV.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + MyApp.AppWorkingDirectory + @"\TOPIANIF.MDB", "", "", -1);
					} else if (FileSystem.Dir(ExpoAcc.My.MyProject.Application.Info.DirectoryPath + @"\TOP1.MDB", FileAttribute.Normal) != "")
					{
						connSERV.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + MyApp.AppWorkingDirectory + @"\TOP1.MDB", "", "", -1);
					}
				}
				
				//Creazione della tabella
				string sqlCreate = "Create table Servizi (Servizio string, Descrizione string, Operatore string, Stat string, [Descrizione STAT] string, [Stat espl] string, [Descrizione STAT ESPL] string, Dest string," + "[Descrizione DEST] string, Dest1 string, [Descrizione DEST1] string, Rag1 string, [Des Raggruppamento1] string," + " Rag2 string, [Des Raggruppamento2] string, Rag3 string, [Des Raggruppamento3] string, Rag4 string, [Des Raggruppamento4] string)";
				object recordsAffected;
				// Fails if Servizi already exists; the error is logged and rethrown, so the export
				// fails.
				conn.Execute(sqlCreate, out recordsAffected, -1);
				
				//Campi da aggiungere alla tabella
				string sqlServizi = "select distinct Servizio , Descrizione , Operatore , Stat , [Descrizione STAT] , [Stat espl] , [Descrizione STAT ESPL] , Dest ," + "[Descrizione DEST] , Dest1 , [Descrizione DEST1], Rag1, [Des Raggruppamento1], Rag2, [Des Raggruppamento2], Rag3, [Des Raggruppamento3], Rag4, [Des Raggruppamento4] from obretor";
				
				//Tabella da riempire
				string sqlDb = "select * from Servizi";
				
				// Apertura della tabella 
				rsServizi.Open(sqlServizi, connSERV, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, -1);
				rsDestinazione.Open(sqlDb, conn, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, -1);
				
				// Copiare ogni riga dalla tabella di origine alla tabella di destinazione
				int i = 0;
				// Relies on the static cursors opened above, whose RecordCount is an exact count.
				// Zero rows give loopTo = -1, and nothing is copied.
				int loopTo = checked(rsServizi.RecordCount - 1);
				for (i = 0; i <= loopTo; i++)
				{
					rsDestinazione.AddNew();
					
					// ADO looks fields up by name ignoring case, so these lower-case names match
					// the columns created above.
					rsDestinazione.Fields["servizio"].Value = rsServizi.Fields["servizio"].Value;
					rsDestinazione.Fields["descrizione"].Value = rsServizi.Fields["descrizione"].Value;
					rsDestinazione.Fields["operatore"].Value = rsServizi.Fields["operatore"].Value;
					rsDestinazione.Fields["stat"].Value = rsServizi.Fields["stat"].Value;
					rsDestinazione.Fields["descrizione stat"].Value = rsServizi.Fields["descrizione stat"].Value;
					rsDestinazione.Fields["stat espl"].Value = rsServizi.Fields["stat espl"].Value;
					rsDestinazione.Fields["descrizione stat espl"].Value = rsServizi.Fields["descrizione stat espl"].Value;
					rsDestinazione.Fields["dest"].Value = rsServizi.Fields["dest"].Value;
					rsDestinazione.Fields["descrizione dest"].Value = rsServizi.Fields["descrizione dest"].Value;
					rsDestinazione.Fields["dest1"].Value = rsServizi.Fields["dest1"].Value;
					rsDestinazione.Fields["descrizione dest1"].Value = rsServizi.Fields["descrizione dest1"].Value;
					rsDestinazione.Fields["Rag1"].Value = rsServizi.Fields["Rag1"].Value;
					rsDestinazione.Fields["Des Raggruppamento1"].Value = rsServizi.Fields["Des Raggruppamento1"].Value;
					rsDestinazione.Fields["Rag2"].Value = rsServizi.Fields["Rag2"].Value;
					rsDestinazione.Fields["Des Raggruppamento2"].Value = rsServizi.Fields["Des Raggruppamento2"].Value;
					rsDestinazione.Fields["Rag3"].Value = rsServizi.Fields["Rag3"].Value;
					rsDestinazione.Fields["Des Raggruppamento3"].Value = rsServizi.Fields["Des Raggruppamento3"].Value;
					rsDestinazione.Fields["Rag4"].Value = rsServizi.Fields["Rag4"].Value;
					rsDestinazione.Fields["Des Raggruppamento4"].Value = rsServizi.Fields["Des Raggruppamento4"].Value;
					
					// Successivo record sorgente
					rsDestinazione.MoveNext();
					rsServizi.MoveNext();
				}
				
			} catch (Exception ex) {
				MyApp.Logs.AppendError(ex);
				throw ex;
			} finally {
				if (conn != null)
				{
					conn.Close();
					conn = null;
				}
				if (connSERV != null)
				{
					connSERV.Close();
					connSERV = null;
				}
			}
		}
		#endregion
		#region "Funzioni Aggiuntive"

		private void AttendiConfermaRicezioneFile(int timeout, string filePath)
		{
			int Sec = 0;
			try {
				// A negative timeout means 120 seconds; zero skips the wait and leaves the file in
				// place.
				if (timeout < 0)
				{
					timeout = 120;
				}
				while (Sec < timeout)
				{
					// Confirmation is an empty clipboard or exactly "@OBRETOR=OK". Either one
					// deletes the file and ends the loop by forcing Sec to timeout. If neither
					// appears within timeout seconds, the file is kept.
					string Txt = ExpoAcc.My.MyProject.Computer.Clipboard.GetText();
					if (string.IsNullOrEmpty(Txt) || Txt == "@OBRETOR=OK")
					{
						if (System.IO.File.Exists(filePath))
						{
							System.IO.File.Delete(filePath);
						}
						Sec = timeout;
					}
					else
					{
						Application.DoEvents();
						System.Threading.Thread.Sleep(1000);
						Sec = checked(Sec + 1);
					}
				}
			} catch (Exception ex) {
				ProjectData.SetProjectError(ex);
				MyApp.Logs.AppendError(ex);
				// SetProjectError maps the exception to an Err number; that one number is logged
				// and swallowed, and any other is rethrown.
				if (Information.Err().Number != 521)
				{
					throw ex;
				}
				ProjectData.ClearProjectError();
			}
		}
		#endregion
		#region "Funzioni di utilità specifiche per questa applicazione"

		private void ShowAlertMessage(string Msg)
		{
			ShowMessage(Msg, MessageBoxIcon.Exclamation);
		}

		private void ShowInfoMessage(string Msg)
		{
			ShowMessage(Msg, MessageBoxIcon.Information);
		}

		private void ShowErrorMessage(string Msg)
		{
			ShowMessage(Msg, MessageBoxIcon.Error);
		}

		private void ShowMessage(string Msg, MessageBoxIcon Icon)
		{
			// In CommandLineMode every message is suppressed, so callers cannot assume the user
			// saw anything.
			if (MyApp.AppParams.CommandLineMode)
			{
				//Nel caso di esportazione differito, non visualizzare alcun messaggio
				return;
			}
			// Replaces the two characters backslash and n, not a real line break, so message texts
			// can carry "\n" escapes.
			Msg = Msg.Replace("\\n", Constants.vbCrLf);
			MessageBox.Show(Msg, MyApp.APPLICATION_TITLE, MessageBoxButtons.OK, Icon);
		}
		#endregion
		#region "Background Worker Events"

		public class ExportWorkerStartInfo
		{
			public ApplicationParametersInfo AppParams;
			public string NomeFile;
			public bool FlagWEB;
		}
		
		public class ExportWorkerProgressInfo
		{
			/// <summary>
			/// Values mirror ExportService.ExportStatuses by name.
			/// ExportWorker_InternalProgressChanged maps anything else to Unknown, which the
			/// ProgressChanged handler ignores.
			/// </summary>
			public enum ProgressStatuses
			{
				Unknown = -1,
				HeaderInitialization = 1,
				DatabaseCreation,
				LineInserting,
				DatabaseCompacting,
				ShowStatistics
			}
			
			public ExportWorkerProgressInfo()
			{
			}
			
			public ExportWorkerProgressInfo.ProgressStatuses Status { get; set; }
			
			public int CurrentLine { get; set; }
			
			public int TotalLinesCount { get; set; }
		}
		
		public class ExportWorkerCompletedInfo
		{
			public enum CompletionStatues
			{
				Failed = -1,
				Succeded = 1,
				SuccededWithTerminalDataAvailables
			}
			
			private ExportWorkerCompletedInfo.CompletionStatues _CompletionStatus;
			private ApplicationParametersInfo _AppParams;
			private System.Exception _RaisedException;
			private string _GeneratedTerminalData;
			private string _GeneratedTerminalFileName;
			
			public ExportWorkerCompletedInfo()
			{
			}
			
			#region "Static Constructors"

			/// <summary>
			/// The status is SuccededWithTerminalDataAvailables exactly when terminal data is
			/// non-empty; a file name alone does not change it.
			/// </summary>
			public static ExportWorkerCompletedInfo GetSuccesfullyCompleted(ApplicationParametersInfo AppParams, string GeneratedTerminalData, string GeneratedTerminalFileName)
			{
				ExportWorkerCompletedInfo Instance = new ExportWorkerCompletedInfo();
				Instance._CompletionStatus = (!string.IsNullOrEmpty(GeneratedTerminalData) ? ExportWorkerCompletedInfo.CompletionStatues.SuccededWithTerminalDataAvailables : ExportWorkerCompletedInfo.CompletionStatues.Succeded);
				Instance._AppParams = AppParams;
				Instance._RaisedException = null;
				Instance._GeneratedTerminalData = GeneratedTerminalData;
				Instance._GeneratedTerminalFileName = GeneratedTerminalFileName;
				return Instance;
			}
			
			public static ExportWorkerCompletedInfo GetFailed(ApplicationParametersInfo AppParams, System.Exception ex)
			{
				ExportWorkerCompletedInfo Instance = new ExportWorkerCompletedInfo();
				Instance._CompletionStatus = ExportWorkerCompletedInfo.CompletionStatues.Failed;
				Instance._AppParams = AppParams;
				Instance._RaisedException = ex;
				Instance._GeneratedTerminalData = null;
				Instance._GeneratedTerminalFileName = null;
				return Instance;
			}
			#endregion
			
			
			#region "Properties"

			public ExportWorkerCompletedInfo.CompletionStatues CompletionStatus
			{
				get
				{
					return this._CompletionStatus;
				}
			}
			
			public ApplicationParametersInfo AppParams
			{
				get
				{
					return this._AppParams;
				}
			}
			
			public string GeneratedTerminalData
			{
				get
				{
					return this._GeneratedTerminalData;
				}
			}
			
			public string GeneratedTerminalFileName
			{
				get
				{
					return this._GeneratedTerminalFileName;
				}
			}
			
			public System.Exception RaisedException
			{
				get
				{
					return this._RaisedException;
				}
			}
			#endregion
		}


		private void ExportWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Every exception is caught and Result is always set, so RunWorkerCompleted can cast
			// it without checking e.Error.
			var ExportInfo = (ExportWorkerStartInfo)e.Argument;
			try {
				string GeneratedTerminalData = null;
				string GeneratedTerminalFileName = null;
				ExecExport(new ExpoAcc.AccessExport.ExportService.ReportProgressDelegate(ExportService_ReportProgress), ExportInfo.AppParams, ExportInfo.NomeFile, ExportInfo.FlagWEB, ref GeneratedTerminalData, ref GeneratedTerminalFileName);
				e.Result = ExportWorkerCompletedInfo.GetSuccesfullyCompleted(ExportInfo.AppParams, GeneratedTerminalData, GeneratedTerminalFileName);
			} catch (Exception ex) {
				e.Result = ExportWorkerCompletedInfo.GetFailed(ExportInfo.AppParams, ex);
			}
		}
		
		private void ExportService_ReportProgress(ref ExpoAcc.AccessExport.ExportService.ExportStatuses status, ref long CurrentLine, ref int TotalLinesCount)
		{
			// Narrowed under checked, so a line number above int.MaxValue throws OverflowException
			// on the worker thread. The value is written back through the ref parameter.
			int line = checked((int)CurrentLine);
			ExportWorker_InternalProgressChanged(ref status, ref line, ref TotalLinesCount);
			CurrentLine = line;
		}
		
		private void ExportWorker_InternalProgressChanged(ref ExpoAcc.AccessExport.ExportService.ExportStatuses status, ref int CurrentLine, ref int TotalLinesCount)
		{
			ExportWorkerProgressInfo Info = new ExportWorkerProgressInfo();
			switch (status)
			{
				case AccessExport.ExportService.ExportStatuses.HeaderInitialization:
					Info.Status = ExportWorkerProgressInfo.ProgressStatuses.HeaderInitialization;
					break;
				case AccessExport.ExportService.ExportStatuses.DatabaseCreation:
					Info.Status = ExportWorkerProgressInfo.ProgressStatuses.DatabaseCreation;
					break;
				case AccessExport.ExportService.ExportStatuses.LineInserting:
					Info.Status = ExportWorkerProgressInfo.ProgressStatuses.LineInserting;
					break;
				case AccessExport.ExportService.ExportStatuses.DatabaseCompacting:
					Info.Status = ExportWorkerProgressInfo.ProgressStatuses.DatabaseCompacting;
					break;
				case AccessExport.ExportService.ExportStatuses.ShowStatistics:
					Info.Status = ExportWorkerProgressInfo.ProgressStatuses.ShowStatistics;
					break;
				default:
					Info.Status = ExportWorkerProgressInfo.ProgressStatuses.Unknown;
					break;
			}
			Info.CurrentLine = CurrentLine;
			Info.TotalLinesCount = TotalLinesCount;
			// The percentage argument is unused; all progress data travels in UserState. This call
			// needs WorkerReportsProgress, set in InitializeComponent, or BackgroundWorker throws
			// InvalidOperationException.
			ExportWorker.ReportProgress(0, Info);
		}
		
		private void ExportWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			var ProgressInfo = (ExportWorkerProgressInfo)e.UserState;
			switch (ProgressInfo.Status)
			{
				case ExportWorkerProgressInfo.ProgressStatuses.HeaderInitialization:
					MyApp.ProgressDialog.ReportProgress("Esportazione", "Validazione del file in corso...", string.Empty);
					break;
				case ExportWorkerProgressInfo.ProgressStatuses.DatabaseCreation:
					MyApp.ProgressDialog.ReportProgress("Esportazione", "Creazione del database in corso...", string.Empty);
					break;
				case ExportWorkerProgressInfo.ProgressStatuses.LineInserting:
					const string PercentFormat = "Importazione linea {0} di {1} ({2}%)";
					int percent = checked(ProgressInfo.CurrentLine * 100) / ProgressInfo.TotalLinesCount;
					string percentMsg = string.Format(PercentFormat, ProgressInfo.CurrentLine.ToString(), ProgressInfo.TotalLinesCount.ToString(), Math.Min(100, percent).ToString());
					MyApp.ProgressDialog.ReportProgress("Esportazione", "Inserimento dei dati in corso...", percentMsg);
					break;
				case ExportWorkerProgressInfo.ProgressStatuses.DatabaseCompacting:
					MyApp.ProgressDialog.ReportProgress("Esportazione", "Compattazione del database in corso...", string.Empty);
					break;
				case ExportWorkerProgressInfo.ProgressStatuses.ShowStatistics:
					MyApp.ProgressDialog.ReportProgress("Esportazione", "Avvio delle statistiche...", string.Empty);
					break;
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ExportWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			try {
				var Info = (ExportWorkerCompletedInfo)e.Result;
				// Falls back to an empty parameter object so the failure message can still read
				// InputFilePath.
				var AppParams = Info.AppParams != null ? Info.AppParams : new ApplicationParametersInfo();
				switch (Info.CompletionStatus)
				{
					case ExportWorkerCompletedInfo.CompletionStatues.Failed:
					{
						MyApp.ProgressDialog.ReportError("Esportazione", "Operazione fallita a causa di un errore imprevisto.");
						MyApp.Logs.AppendError(Info.RaisedException);
						// When the failure arrives within 2 seconds of construction, the error
						// stays on the dialog about 2 seconds more (4 × 500 ms) before it is
						// hidden.
						if (!MyApp.AppParams.CommandLineMode && DateTime.Now.Subtract(StartTime).TotalSeconds < 2)
						{
							for (int i = 1; i <= 4; i++)
							{
								System.Threading.Thread.Sleep(500);
								Application.DoEvents();
							}
						}
						MyApp.ProgressDialog.Hide();
						if (Info.RaisedException is ExpoAcc.AccessExport.InvalidAccFileHeaderException)
						{
							var iefex = (ExpoAcc.AccessExport.InvalidAccFileHeaderException)Info.RaisedException;
							if (!MyApp.AppParams.CommandLineMode && MessageBox.Show("Il file specificato in input non è corretto." + Constants.vbCrLf + "Si desidera visualizzare gli errori rilevati?", ExpoAcc.My.MyProject.Application.Info.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
							{
								ShowAlertMessage(iefex.Message);
							}
						}
						else
						{
							ShowErrorMessage("Errore imprevisto durante l'esportazione del file: " + System.IO.Path.GetFileNameWithoutExtension(AppParams.InputFilePath) + Constants.vbCrLf + Info.RaisedException.Message);
						}
						break;
					}
					case ExportWorkerCompletedInfo.CompletionStatues.Succeded:
					{
						MyApp.ProgressDialog.ReportProgress("Esportazione", "Operazione completata con successo.", string.Empty, 0);
						Application.DoEvents();
						// Command-line or non-generic runs show a 3-second countdown before
						// closing; generic interactive runs close at once, with statistics already
						// launched.
						if (AppParams.CommandLineMode || !AppParams.EsportazioneGenerica)
						{
							for (int i = 3; i >= 1; i--)
							{
								MyApp.ProgressDialog.ReportProgress("Esportazione", "Operazione completata con successo.", string.Format("Chiusura in {0} secondi", i), 0);
								Application.DoEvents();
								System.Threading.Thread.Sleep(1000);
							}
							Application.DoEvents();
						}
						break;
					}
					case ExportWorkerCompletedInfo.CompletionStatues.SuccededWithTerminalDataAvailables:
					{
						MyApp.ProgressDialog.ReportProgress("Esportazione", "Trasmissione dei dati al client...");
						Application.DoEvents();
						// The clipboard carries the terminal data to the client: it is cleared,
						// then set after one second. This handler runs on the UI thread, which the
						// clipboard needs.
						ExpoAcc.My.MyProject.Computer.Clipboard.Clear();
						System.Threading.Thread.Sleep(1000);
						ExpoAcc.My.MyProject.Computer.Clipboard.SetText(Info.GeneratedTerminalData);
						Application.DoEvents();
						// Only the zip route sets a file name; the form then waits up to 120
						// seconds for the client to confirm before closing.
						if (!string.IsNullOrEmpty(Info.GeneratedTerminalFileName))
						{
							System.Threading.Thread.Sleep(1000);
							AttendiConfermaRicezioneFile(120, Info.GeneratedTerminalFileName);
						}
						break;
					}
				}
				// Every outcome ends in Close, and FormClosing then hides the dialog and exits the
				// application.
				Close();
			} catch (Exception ex) {
				MyApp.Logs.AppendError(ex);
				Close();
			}
		}
		#endregion

		/// <summary>
		/// Backing field of the ExportWorker property; assign through the property, never this
		/// field, or DoWork, ProgressChanged and RunWorkerCompleted are not wired.
		/// </summary>
		[System.Runtime.CompilerServices.AccessedThroughProperty("ExportWorker")]
		private BackgroundWorker _ExportWorker;

		private DateTime StartTime;
		private void Form_Load(object sender, EventArgs e)
		{
			this.Hide();
			// False only when the export was not launched; otherwise the form stays open until the
			// worker completes.
			if (!Start())
			{
				Application.Exit();
			}
		}
		private void MainHiddenForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			MyApp.ProgressDialog.Hide();
			Application.ExitThread();
			Application.Exit();
		}
		
		private void ProgressDialog_CloseDialogRequested(object Sender, EventArgs Args)
		{
			// Closing the progress dialog ends the application.
			MyApp.ProgressDialog.Close();
			Application.Exit();
		}
	}
}
