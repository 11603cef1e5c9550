/*
 * Shows a borderless progress window that turns the command line into an export of an input file,
 * run on a BackgroundWorker. On load, Start fills the shared MyApp.AppParams from the command-line
 * words, picks the output database name, swaps in a copy of the input if it is locked, and starts
 * the worker. The worker calls ExecExport, which takes one of three paths: it builds terminal data
 * for a clipboard hand-off, builds an Access database on this machine, or builds one for a network
 * load. Export progress is mapped to ExportWorkerProgressInfo and shown in two labels. The outcome
 * comes back as ExportWorkerCompletedInfo to RunWorkerCompleted, which shows messages, handles the
 * terminal hand-off and closes the form. CommandLineMode in the shared parameters suppresses
 * dialogs throughout.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Obretor.Net.Tools.SDK.Core;
using Obretor.Net.Tools.SDK.Core.Configuration;
using ExpoAcc.My;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace ExpoAcc
{
    /// <summary>
    /// The designer creates the form minimized and borderless. Form_Load hides it, and Start shows
    /// it and restores it to Normal only outside command-line mode, so a command-line run never
    /// shows a normal-sized window.
    /// </summary>
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated]
    internal class MainForm : Form
    {
        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null unless something else
        /// sets it; the null check in Dispose handles that.
        /// </summary>
        private System.ComponentModel.IContainer components;

        //Form esegue l'override del metodo Dispose per pulire l'elenco dei componenti.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            // The try/finally makes base.Dispose run even if disposing the components throws.
            try
            {
                // When disposing is false the call comes from finalization, so other managed
                // objects are left alone.
                if (disposing && components is not null)
                    components.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // NOTA: la procedura che segue è richiesta da Progettazione Windows Form.
        // Può essere modificata in Progettazione Windows Form.  
        // Non modificarla nell'editor del codice.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.AppTitleLabel = new System.Windows.Forms.Label();
            this.ProgressLine1Label = new System.Windows.Forms.Label();
            this.ProgressLine2Label = new System.Windows.Forms.Label();
            this.ExportWorker = new System.ComponentModel.BackgroundWorker();
            this.AppSubTitleLabel = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // AppTitleLabel
            // 
            this.AppTitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.AppTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AppTitleLabel.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.AppTitleLabel.Location = new System.Drawing.Point(12, 12);
            this.AppTitleLabel.Margin = new System.Windows.Forms.Padding(3);
            this.AppTitleLabel.Name = "AppTitleLabel";
            this.AppTitleLabel.Size = new System.Drawing.Size(328, 16);
            this.AppTitleLabel.TabIndex = 17;
            this.AppTitleLabel.Text = "Obretor Expo Access";
            this.AppTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ProgressLine1Label
            // 
            this.ProgressLine1Label.BackColor = System.Drawing.Color.Transparent;
            this.ProgressLine1Label.Cursor = System.Windows.Forms.Cursors.Default;
            this.ProgressLine1Label.ForeColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.ProgressLine1Label.Location = new System.Drawing.Point(12, 63);
            this.ProgressLine1Label.Name = "ProgressLine1Label";
            this.ProgressLine1Label.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ProgressLine1Label.Size = new System.Drawing.Size(328, 13);
            this.ProgressLine1Label.TabIndex = 16;
            this.ProgressLine1Label.Text = "<Line1>";
            this.ProgressLine1Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ProgressLine2Label
            // 
            this.ProgressLine2Label.BackColor = System.Drawing.Color.Transparent;
            this.ProgressLine2Label.Cursor = System.Windows.Forms.Cursors.Default;
            this.ProgressLine2Label.ForeColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.ProgressLine2Label.Location = new System.Drawing.Point(12, 82);
            this.ProgressLine2Label.Name = "ProgressLine2Label";
            this.ProgressLine2Label.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ProgressLine2Label.Size = new System.Drawing.Size(328, 13);
            this.ProgressLine2Label.TabIndex = 18;
            this.ProgressLine2Label.Text = "<Line 2>";
            this.ProgressLine2Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ExportWorker
            // 
            this.ExportWorker.WorkerReportsProgress = true;
            // 
            // AppSubTitleLabel
            // 
            this.AppSubTitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.AppSubTitleLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.AppSubTitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AppSubTitleLabel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.AppSubTitleLabel.Location = new System.Drawing.Point(12, 39);
            this.AppSubTitleLabel.Name = "AppSubTitleLabel";
            this.AppSubTitleLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.AppSubTitleLabel.Size = new System.Drawing.Size(328, 13);
            this.AppSubTitleLabel.TabIndex = 19;
            this.AppSubTitleLabel.Text = "Esportazione dal file: <Nome file>";
            this.AppSubTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.BackgroundImage = global::ExpoAcc.My.Resources.Resources.FormBackGround_400x120_blue;
            this.ClientSize = new System.Drawing.Size(351, 109);
            this.Controls.Add(this.AppSubTitleLabel);
            this.Controls.Add(this.ProgressLine2Label);
            this.Controls.Add(this.AppTitleLabel);
            this.Controls.Add(this.ProgressLine1Label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ProgressForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            ResumeLayout(false);
        }

        /// <summary>
        /// A plain wrapper around the label. Form_Load replaces its designer text with the
        /// application title and version, and that text is copied into the window caption.
        /// </summary>
        internal virtual Label AppTitleLabel
        {
            get { return _AppTitleLabel; }

            set
            {
                _AppTitleLabel = value;
            }
        }

        private Label _AppTitleLabel;
        /// <summary>
        /// This is the upper status line. Its text is only written through ReportProgress, which
        /// sets both progress lines together.
        /// </summary>
        public virtual Label ProgressLine1Label
        {
            get { return _ProgressLine1Label; }

            set
            {
                _ProgressLine1Label = value;
            }
        }

        private Label _ProgressLine1Label;
        /// <summary>
        /// This is the lower status line. It holds the line counts during insertion and the closing
        /// countdown after success; otherwise it is cleared to an empty string.
        /// </summary>
        public virtual Label ProgressLine2Label
        {
            get { return _ProgressLine2Label; }

            set
            {
                _ProgressLine2Label = value;
            }
        }

        private Label _ProgressLine2Label;
        /// <summary>
        /// The setter moves the DoWork, ProgressChanged and RunWorkerCompleted handlers from the
        /// old worker to the new one. Because of this, the assignment in InitializeComponent is
        /// what wires the export pipeline, and without it RunWorkerAsync would start a worker with
        /// no DoWork handler.
        /// </summary>
        internal virtual System.ComponentModel.BackgroundWorker ExportWorker
        {
            get { return _ExportWorker; }

            set
            {
                // The handlers are detached first so a replaced worker stops calling back into
                // this form.
                if (_ExportWorker != null)
                {
                    _ExportWorker.RunWorkerCompleted -= ExportWorker_RunWorkerCompleted;
                    _ExportWorker.ProgressChanged -= ExportWorker_ProgressChanged;
                    _ExportWorker.DoWork -= ExportWorker_DoWork;
                }

                _ExportWorker = value;

                if (_ExportWorker != null)
                {
                    _ExportWorker.RunWorkerCompleted += ExportWorker_RunWorkerCompleted;
                    _ExportWorker.ProgressChanged += ExportWorker_ProgressChanged;
                    _ExportWorker.DoWork += ExportWorker_DoWork;
                }
            }
        }

        /// <summary>
        /// Backing field for the worker. Start and ExportWorker_InternalProgressChanged reach it
        /// through the property.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _ExportWorker;

        /// <summary>
        /// The subtitle shows the input file name. Start writes it twice: once before the
        /// locked-file check and again after the input may have been replaced by a copy.
        /// </summary>
        public virtual Label AppSubTitleLabel
        {
            get { return _AppSubTitleLabel; }

            set
            {
                _AppSubTitleLabel = value;
            }
        }

        private Label _AppSubTitleLabel;

        #endregion

        /// <summary>
        /// Runs on the UI thread from Form_Load and returns as soon as the worker has started,
        /// before the export finishes. Exceptions raised here are handled by the catch blocks
        /// below, while exceptions raised in the worker come back through RunWorkerCompleted
        /// instead. The parent folder found first is used only as the start folder of the save
        /// dialog for type "I".
        /// </summary>
        private void Start()
        {
            // The loop below runs until this string is non-empty, so it must start empty.
            var PercorsoApplicazione = string.Empty;

            string MySppDir;
            int tmp;
            string ch;
            string cmdline;
            char[] delimiter;
            string[] words;
            string TipoEsportazione;

            Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs.SaveFileDialog sd;

            DialogResult rsd;
            string newfilename;

            // This flag is set to false here, is not changed in Start, and is passed as-is to the
            // worker and on to LanciaStatistiche.
            bool FlagWEB = false;

            try
            {
                // Leggo il percorso dell'eseguibile
                MySppDir = MyApp.AppWorkingDirectory;

                // Detraggo dal percorso dell'eseguibile la porzione [APP]
                tmp = 1;
                // Walks backwards from the second-to-last character to the nearest separator and
                // keeps everything up to and including it. For example, "C:\Obretor\APP\" (16
                // chars) stops at tmp=4 and gives "C:\Obretor\". The path needs a separator
                // before its last character; otherwise Mid is eventually called with a start below
                // 1 and raises.
                while (PercorsoApplicazione.Length == 0)
                {
                    ch = Strings.Mid(MySppDir, MySppDir.Length - tmp, 1);
                    if (ch == System.IO.Path.DirectorySeparatorChar.ToString())
                    {
                        // Left keeps Length - tmp characters, which ends exactly on the separator
                        // found by Mid at that 1-based position, so the result keeps its trailing
                        // separator.
                        PercorsoApplicazione = Strings.Left(MySppDir, MySppDir.Length - tmp);
                    }

                    tmp += 1;
                }

                // --- Verifico la ModalitÓ di Esecuzione (GUI o CommandLine) ---- 
                cmdline = ApplicationsUtils.GetFullCommandLine();

                // The raw string is logged before it is split, so the debug log shows the
                // arguments exactly as received.
                MyApp.Logs.AppendDebug("CommandLine: " + cmdline);


                // Controllo se lanciare con parametri e se la command line non contiene solo l'eseguibile

                delimiter = new char[] { ' ' };
                // The string is split on single spaces only. Two spaces in a row produce an empty
                // word, and a path containing spaces is broken into several words, and either
                // changes which case below is taken.
                words = cmdline.Split(delimiter);
                // UBound returns the last index, so each case is the word count minus one. For
                // example, "BIG C:\in\f.acc" has two words and takes case 1.
                switch (Information.UBound(words, 1))
                {
                    // A single word, including the one empty word that Split returns for an empty
                    // command line, assigns nothing. cmdline keeps the whole string and
                    // TipoEsportazione keeps whatever AppParams already held.
                    case 0: // Nessun parametro
                        {

                            break;
                        }

                    // The first word is the export type and the second is the input path. Setting
                    // EsportazioneGenerica makes ExecExport launch the statistics program later in
                    // GUI mode, and makes RunWorkerCompleted skip its closing countdown.
                    case 1:
                        {
                            // Caso di Esportazione Generica con Parametri Impliciti
                            MyApp.AppParams.EsportazioneGenerica = true;
                            MyApp.AppParams.TipoEsportazione = words[0];
                            cmdline = words[1];
                            break;
                        }

                    // The comparison with "NO" is exact and case-sensitive, so "no" or "No" leaves
                    // GUI mode selected.
                    case 2:
                        {
                            // Forziamo la modalitÓ Command Line in base all'eseguibile
                            if ((words[0] ?? "") == "NO")
                            {
                                MyApp.AppParams.CommandLineMode = true;
                            }
                            else
                            {
                                MyApp.AppParams.CommandLineMode = false;
                            }

                            // In this form the type is the second word and the path is the third.
                            MyApp.AppParams.TipoEsportazione = words[1];
                            cmdline = words[2];
                            break;
                        }

                    case 3:
                        {
                            // --- Esportazione di rete ----
                            MyApp.AppParams.EsportazioneNetwork = true;
                            MyApp.AppParams.TipoEsportazione = words[0];
                            cmdline = words[1];
                            // The fourth word is the load type. "I" in any letter case keeps the
                            // existing database for an incremental load. Any other value deletes
                            // <type>1.mdb from the working directory before the export starts.
                            MyApp.AppParams.TipoCaricamentoDati = words[2];

                            // Se il Tipo Caricamento Dati di tipo SOSTITUIZIONE e DB presente allora cancello
                            if (!string.Equals(MyApp.AppParams.TipoCaricamentoDati.ToUpper(), "I"))
                            {
                                // For example, type "BIG" gives <working dir>\BIG1.mdb, which is
                                // the same file ExecExport's network branch calls DB1.
                                var dbTmp = Path.Combine(MyApp.AppWorkingDirectory, MyApp.AppParams.TipoEsportazione + "1.mdb");
                                if (File.Exists(dbTmp))
                                {
                                    File.Delete(dbTmp);
                                }
                            }

                            break;
                        }
                    // Five or more words assign nothing, so cmdline stays the full unsplit string.
                    default:
                        {
                            break;
                        }
                }

                // Caso di ModalitÓ GUI
                if (!MyApp.AppParams.CommandLineMode)
                {
                    // Visualizzo il Form solo se non spostato nelle routine di controllo modulo
                    Show();
                    // The designer starts the form minimized, so it has to be restored here for
                    // the progress labels to be visible.
                    WindowState = FormWindowState.Normal;
                    Obretor.Net.Tools.SDK.WinControls.FormsUtils.MakeFormBordersRounded(this);
                    // Start runs inside the Load handler, so messages are pumped here to let the
                    // restored form paint before the dialogs and file checks that follow.
                    Application.DoEvents();
                }

                // --- Assegnamento del Nome del Database di Output in base alla Tipologia di Esportazione ---- 
                TipoEsportazione = MyApp.AppParams.TipoEsportazione;

                // A null type becomes an empty string, which matches none of the fixed labels and
                // goes on to the guarded case and then the default.
                switch (TipoEsportazione ?? "")
                {
                    // Each of the five fixed types uses <TYPE>1.MDB unless in command-line mode,
                    // where the name follows the input file. For example, "C:\in\Fiera.acc" gives
                    // "Fiera.mdb".
                    case "BIG":
                        {
                            MyApp.AppParams.NomeDB = "BIG1.MDB";
                            if (MyApp.AppParams.CommandLineMode)
                            {
                                MyApp.AppParams.NomeDB = Path.GetFileNameWithoutExtension(cmdline) + ".mdb";
                            }

                            break;
                        }

                    case "PRA":
                        {
                            MyApp.AppParams.NomeDB = "PRA1.MDB";
                            if (MyApp.AppParams.CommandLineMode)
                            {
                                MyApp.AppParams.NomeDB = Path.GetFileNameWithoutExtension(cmdline) + ".mdb";
                            }

                            break;
                        }

                    case "ESP":
                        {
                            MyApp.AppParams.NomeDB = "ESP1.MDB";
                            if (MyApp.AppParams.CommandLineMode)
                            {
                                MyApp.AppParams.NomeDB = Path.GetFileNameWithoutExtension(cmdline) + ".mdb";
                            }

                            break;
                        }

                    case "TOP":
                        {
                            MyApp.AppParams.NomeDB = "TOP1.MDB";
                            if (MyApp.AppParams.CommandLineMode)
                            {
                                MyApp.AppParams.NomeDB = Path.GetFileNameWithoutExtension(cmdline) + ".mdb";
                            }

                            break;
                        }

                    case "BIL":
                        {
                            MyApp.AppParams.NomeDB = "BIL1.MDB";
                            if (MyApp.AppParams.CommandLineMode)
                            {
                                MyApp.AppParams.NomeDB = Path.GetFileNameWithoutExtension(cmdline) + ".mdb";
                            }

                            break;
                        }
                    // The guard ignores the switch value and upper-cases TipoEsportazione itself,
                    // so "i" matches as well as "I".
                    case var @case when string.Equals(MyApp.AppParams.TipoEsportazione.ToUpper(), "I", System.StringComparison.Ordinal): // CASO GENERICO ALLEGATO
                        {
                            // Selezione del database
                            sd = new Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs.SaveFileDialog();
                            sd.Title = "Selezionare il nome del database da generare";
                            // The dialog opens in the temp folder under the parent folder computed
                            // at the top of Start.
                            sd.InitialDirectory = PathsUtils.CombineWinPath(PercorsoApplicazione, "temp");
                            sd.DefaultExt = ".mdb";
                            sd.Filter = "Database di Access|*.mdb";
                            // The dialog is shown modally and owned by this form.
                            rsd = sd.ShowDialog(this);
                            if (rsd != DialogResult.OK)
                            {
                                MessageBox.Show("Operazione annullata", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                // Environment.Exit ends the process at once, so no worker is
                                // started and RunWorkerCompleted never runs.
                                Environment.Exit(0);
                            }
                            else
                            {
                                // The chosen full path goes into both fields. ExecExport then uses
                                // NomeDB as both build paths for type "I", and
                                // DeleteTempDbAnCompact copies or compacts nothing for this type.
                                MyApp.AppParams.FilePathWhereSave = sd.FileName;
                                MyApp.AppParams.NomeDB = sd.FileName;
                            }

                            break;
                        }

                    default:
                        {
                            // This name is used for any type not listed above, including the case
                            // where no type was given.
                            MyApp.AppParams.NomeDB = "Expo.MDB";
                            break;
                        }
                }

                // Visualizzo il Subtitle del Form con il Nome del File
                AppSubTitleLabel.Text = string.Format("Esportazione dal file: {0}", !string.IsNullOrEmpty(cmdline) ? Path.GetFileName(cmdline) : "<Non identificato>");
                // Messages are pumped so the file name appears before the possibly slow lock
                // check.
                Application.DoEvents();

                // --- Apro il file di input, verifico se sia utilizzato da un altro processo e ne apro eventualmente un backup ---- 
                newfilename = AccessExport.AccFileReader.GetNewFileIfLocked(cmdline);
                // The comparison ignores letter case. Only a name that really differs means a copy
                // was returned, and only then is the alert logged.
                if (string.Compare(cmdline, newfilename, true) != 0)
                {
                    MyApp.Logs.AppendAlert(string.Format("Il file '{0}' specificato in input è attualmente in uso da un altro processo, verrà pertanto utilizzata una sua copia chiamata: {1}", cmdline, newfilename));
                }
                // From this point the copy, if one was made, is what is exported and what is
                // stored as InputFilePath.
                cmdline = newfilename;

                // Visualizzo il Subtitle del Form con il Nome del File
                AppSubTitleLabel.Text = string.Format("Esportazione dal file: {0}", !string.IsNullOrEmpty(cmdline) ? Path.GetFileName(cmdline) : "<Non identificato>");
                Application.DoEvents();

                // --- Creazione del file di Export ---- 
                MyApp.AppParams.InputFilePath = cmdline;
                // AppParams carries the MyApp.AppParams object itself. Changes that ExecExport
                // makes on the worker thread, such as NomeDB or TipoCaricamentoDati, are therefore
                // seen by everything reading MyApp.AppParams.
                var ExportWorkerStartInfo = new ExportWorkerStartInfo { AppParams = MyApp.AppParams, FlagWEB = FlagWEB, NomeFile = cmdline };
                // RunWorkerAsync returns immediately, so Start and the Load event finish while the
                // export runs. From here on, the results arrive only through the worker's events.
                ExportWorker.RunWorkerAsync(ExportWorkerStartInfo);
            }
            catch (AccessExport.InvalidAccFileHeaderException error)
            {
                // This handles a bad header found during Start itself. The same exception raised
                // inside the worker gets the same prompt in RunWorkerCompleted. Unlike the other
                // two catch blocks, this one does not exit the process.
                MyApp.Logs.AppendError(error);
                if (!MyApp.AppParams.CommandLineMode)
                {
                    if (MessageBox.Show("Il file specificato in input non è corretto.\r\nSi desidera visualizzare gli errori rilevati?", My.MyProject.Application.Info.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        ShowAlertMessage(error.Message);
                    }
                }
            }
            catch (FileNotFoundException error)
            {
                // A missing input file is reported (the message is skipped in command-line mode)
                // and the process then exits.
                MyApp.Logs.AppendError(error);
                ShowAlertMessage("Esportazione fallita. Il file specificato non esiste.");
                Environment.Exit(0);
            }
            catch (Exception error)
            {
                // SetProjectError loads the exception into the VB Err object, so Err().Number on
                // the next line returns its VB error number.
                ProjectData.SetProjectError(error);
                MyApp.Logs.AppendError(error);
                switch (Information.Err().Number)
                {
                    case 9: // Parametri non validi
                        {
                            ShowAlertMessage("Esportazione fallita. Il parametri specificati non sono vlaidi.");
                            break;
                        }

                    case 62: // Nessun dato
                        {
                            // The no-data notice is shown only in interactive runs that are not
                            // network exports; otherwise the run ends silently.
                            if (!MyApp.AppParams.CommandLineMode && !MyApp.AppParams.EsportazioneNetwork)
                            {
                                ShowInfoMessage("Esportazione annullata. Nessun dato presente negli intervalli selezionati.");
                            }

                            break;
                        }

                    default:
                        {
                            ShowErrorMessage("Esportazione fallita a causa di un errore imprevisto. Consultare i log per maggiori informazioni.");
                            break;
                        }
                }

                // Every unexpected error ends the process with exit code 0 once the message has
                // been handled.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Runs on the worker thread, called from ExportWorker_DoWork. It takes the terminal path
        /// when the file header asks for it and this is not a network export, the local database
        /// path when it is not a network export, and the network path otherwise. Only the terminal
        /// path sets the two outputs. Every exception propagates to DoWork, which turns it into a
        /// Failed result.
        /// </summary>
        private void ExecExport(AccessExport.ExportService.ReportProgressDelegate reportProgressDelegate, ApplicationParametersInfo AppParams, string nomeFile, bool FlagWEB, out string GeneratedTerminalData, out string GeneratedTerminalFileName)
        {
            int i;
            // This stays false until the first "@OBRETOR=" line of the input has been skipped in
            // inline mode.
            var headerTrasmesso = default(bool);
            var data = string.Empty;

            // --- Inizializza le proprietÓ dell'Output Param
            GeneratedTerminalData = null;
            GeneratedTerminalFileName = null;

            Application.DoEvents();

            // Estraggo l'intestazione dal File ACC
            AccessExport.AccFileReader.AccFileHeader header;
            // Of the header, this method only reads the ExecOnTerminal flag.
            header = AccessExport.AccFileReader.GetFileHeader(nomeFile);

            // GESTIONE TERMINALI

            if (header.ExecOnTerminal & !AppParams.EsportazioneNetwork)
            {
                // Importo le variabili di ambiente
                var terminalIniFilePath = Path.Combine(MyApp.AppWorkingDirectory, "terminal.ini");

                // terminal.ini is read from the working directory. Missing keys come back as empty
                // strings, which selects the inline branch below.
                var terminalIni = new IniFile(terminalIniFilePath);
                var pathFile = terminalIni.GetValue("PATH", "PathFile", string.Empty);
                var pathFileRemoto = terminalIni.GetValue("PATH", "PathFileRemoto", string.Empty);

                // CASO DI INSTALLAZIONE SU TERMINALE
                if (pathFile.Trim().Length > 0 & pathFileRemoto.Trim().Length > 0)
                {
                    // Both header builders write the same four lines, each ending in CRLF.
                    data = "@OBRETOR=LOCALE\r\n";
                    data += "@OBRETOR=EXPOAC\r\n";
                    data += "@TIPO=" + AppParams.TipoEsportazione + "\r\n";
                    string version = My.MyProject.Application.Info.Version.Major + "." + My.MyProject.Application.Info.Version.Minor + "." + My.MyProject.Application.Info.Version.Revision;
                    data += "@VERSIONE=" + version + "\r\n";
                    // The whole file is read in binary mode through file number 1, which is closed
                    // again before the same number is reused for the .tmp output.
                    FileSystem.FileOpen(1, nomeFile, OpenMode.Binary, OpenAccess.Default, OpenShare.Default, -1);
                    // The buffer is exactly LOF characters long, so FileGet fills it with the
                    // whole file.
                    string dataTmp = Strings.Space((int)FileSystem.LOF(1));
                    FileSystem.FileGet(1, ref dataTmp, -1L, false);
                    FileSystem.FileClose(1);
                    System.Threading.Thread.Sleep(1000);
                    // The first 12 characters are dropped. After that, leading spaces are trimmed,
                    // two more characters are dropped, leading spaces are trimmed again, and the
                    // new header is put in front of what remains.
                    dataTmp = Strings.Mid(dataTmp, 13);
                    dataTmp = Strings.Mid(Strings.LTrim(dataTmp), 3);
                    dataTmp = data + Strings.LTrim(dataTmp);
                    // The result is written to "<input>.tmp". PrintLine adds a line terminator
                    // after the text.
                    FileSystem.FileOpen(1, nomeFile + ".tmp", OpenMode.Output, OpenAccess.Default, OpenShare.Default, -1);
                    FileSystem.PrintLine(1, dataTmp);
                    FileSystem.FileClose(1);
                    i = 0;
                    // Shell starts zipaves.exe hidden and does not wait for it. pathFile is joined
                    // to the name without a separator, so it must end with one. For example,
                    // "D:\out\" and "C:\x\F.acc" give "D:\out\F.zip".
                    Interaction.Shell("zipaves.exe 2 " + nomeFile + ".tmp " + pathFile + Path.GetFileNameWithoutExtension(nomeFile) + ".zip", AppWinStyle.Hide, false, -1);
                    // This must be the same path as the one given to the zipper, because the
                    // polling below checks for it.
                    string zipFile = pathFile + Path.GetFileNameWithoutExtension(nomeFile) + ".zip";
                    // Polls once a second for at most 60 seconds. If the zip never appears, the
                    // export fails below.
                    while (FileSystem.Dir(zipFile, FileAttribute.Normal) == "" & i < 60)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(1000);
                        i = i + 1;
                    }

                    // After the loop there is a fixed 1111 ms pause, and the existence check that
                    // follows is what decides success.
                    System.Threading.Thread.Sleep(1111);
                    Application.DoEvents();
                    // Dir returns an empty string when no matching file exists.
                    if (FileSystem.Dir(zipFile, FileAttribute.Normal) == "")
                    {
                        throw new FileNotFoundException("Impossibile creare il file compresso per il terminale", zipFile);
                    }
                    // In zip mode the terminal data is just the "@FILE=" line pointing to the
                    // archive. Setting the file name is what makes RunWorkerCompleted wait for the
                    // receipt confirmation.
                    GeneratedTerminalData = "@FILE=" + zipFile;
                    GeneratedTerminalFileName = zipFile;
                }
                else
                {
                    // Inline mode: a fresh header is written, and the file's own first
                    // "@OBRETOR=" line is dropped so the receiver sees only one header.
                    var expoAccObretorDataStringBuilder = new StringBuilder();
                    // AppendLine ends each line with Environment.NewLine.
                    expoAccObretorDataStringBuilder.AppendLine("@OBRETOR=LOCALE");
                    expoAccObretorDataStringBuilder.AppendLine("@OBRETOR=EXPOAC");
                    expoAccObretorDataStringBuilder.AppendFormat("@TIPO={0}", AppParams.TipoEsportazione).AppendLine();
                    expoAccObretorDataStringBuilder.AppendFormat("@VERSIONE={0}.{1}.{2}", My.MyProject.Application.Info.Version.Major, My.MyProject.Application.Info.Version.Minor, My.MyProject.Application.Info.Version.Revision).AppendLine();

                    // CASO DI INSTALLAZIONE SENZA TERMINALE
                    using (var oStreamReader = ObretorUtils.File.OpenAbalTextFileReader(nomeFile))
                    {
                        // The loop stops when Peek returns -1 at the end of the stream.
                        while (oStreamReader.Peek() >= 0)
                        {
                            var line = oStreamReader.ReadLine();
                            // Only the first matching line is skipped; any later "@OBRETOR="
                            // lines are copied through unchanged.
                            if (!headerTrasmesso && line.StartsWith("@OBRETOR=", StringComparison.CurrentCultureIgnoreCase))
                            {
                                headerTrasmesso = true;
                            }
                            else
                            {
                                expoAccObretorDataStringBuilder.AppendLine(line);
                            }
                        }
                    }

                    // The whole text becomes the terminal data while the file name stays null, so
                    // on completion it goes to the clipboard without waiting for a confirmation.
                    GeneratedTerminalData = expoAccObretorDataStringBuilder.ToString();
                }
            }
            else if (!AppParams.EsportazioneNetwork)
            {
                // Nessun servizio da avviare, il database Expo viene generato sulla macchina corrente:
                // creazione del DB nella cartella APP e poi spostato in TEMP

                // -- SELEZIONO LA DESTINAZIONE E LA SCELGO
                string destPathFileName, sourcePathFileName;
                // For type "I", the path chosen in the save dialog is both the source and the
                // destination.
                if (string.Equals(AppParams.TipoEsportazione.ToUpper(), "I"))
                {
                    destPathFileName = AppParams.NomeDB;
                    sourcePathFileName = AppParams.NomeDB;
                }
                else
                {
                    // For other types the working-directory path and the temp-folder path are
                    // passed to GetNew in the order shown. DeleteTempDbAnCompact later reads the
                    // database from the temp path and writes it to the working directory or to
                    // FilePathWhereSave.
                    destPathFileName = PathsUtils.CombineWinPath(MyApp.AppWorkingDirectory, AppParams.NomeDB);
                    sourcePathFileName = PathsUtils.CombineWinPath(MyApp.ObretorTempDirPath, AppParams.NomeDB);
                }

                // The export mode is derived from the type string. The same call is repeated in
                // each network branch.
                var exportationType = AccessExport.ExportService.GetModality(AppParams.TipoEsportazione);
                // The using block disposes the service before compaction starts, so it no longer
                // holds the database when DeleteTempDbAnCompact runs.
                using (var expSrv = AccessExport.ExportService.GetNew(exportationType, nomeFile, destPathFileName, sourcePathFileName))
                {
                    expSrv.Export(reportProgressDelegate, true);

                    // Any exception left in LastRaisedExceptions is rethrown, so the run ends as
                    // Failed instead of going on to compaction.
                    if (expSrv.LastRaisedExceptions is not null)
                        throw expSrv.LastRaisedExceptions;
                }

                // The compacting step is reported by hand because it happens outside the export
                // service. The delegate may be null, hence the check.
                if (reportProgressDelegate != null)
                {
                    var compactingStatus = AccessExport.ExportService.ExportStatuses.DatabaseCompacting;
                    // Zero values are passed for both counts. ExportWorker_ProgressChanged divides
                    // only for LineInserting, so these zeros never reach a division.
                    long currentLine = 0;
                    int totalLinesCount = 0;
                    reportProgressDelegate(ref compactingStatus, ref currentLine, ref totalLinesCount);
                }

                // NomeDB is passed by ref as a field of the shared parameters object, so any
                // change made to it is visible through MyApp.AppParams.
                DeleteTempDbAnCompact(AppParams.TipoEsportazione, AppParams.FilePathWhereSave, ref AppParams.NomeDB);

                // This comparison is exact and case-sensitive, unlike the upper-cased checks for
                // "I".
                if (AppParams.TipoEsportazione == "TOP")
                {
                    // Type 1 makes CreaServizi read the obretor table from the same database it
                    // writes to.
                    short tipoServizi = 1;
                    CreaServizi(ref AppParams.NomeDB, ref tipoServizi);
                }

                // Invocazione Statistiche se generica e se da GUI
                if (!AppParams.CommandLineMode & AppParams.EsportazioneGenerica)
                {
                    // Statistics are launched from the worker thread, and the export does not wait
                    // for that program.
                    LanciaStatistiche(AppParams.TipoEsportazione, FlagWEB);
                }
            }
            else
            {
                // DB1 is the same <type>1.mdb that Start may already have deleted for a
                // non-incremental network load.
                var DB1 = Path.Combine(MyApp.AppWorkingDirectory, AppParams.TipoEsportazione + "1.mdb");

                // Se il Tipo Caricamento Dati di tipo Incrementale e DB non presente, 
                // go to in modalitÓ sostituzione
                if (string.Equals(AppParams.TipoCaricamentoDati.ToUpper(), "I"))
                {
                    // An incremental load with no existing database falls back to replacement
                    // ("S"). The change is written into the shared parameters.
                    if (!File.Exists(DB1))
                    {
                        AppParams.TipoCaricamentoDati = "S";
                    }
                }

                if (string.Equals(AppParams.TipoCaricamentoDati.ToUpper(), "I"))
                {
                    // --- Creazione database nella cartella temp ----          
                    var exportationType = AccessExport.ExportService.GetModality(AppParams.TipoEsportazione);
                    // In incremental mode the source and destination are the same temp-folder
                    // path.
                    var sourcePathFileName = PathsUtils.CombineWinPath(MyApp.ObretorTempDirPath, AppParams.NomeDB);
                    var destPathFileName = PathsUtils.CombineWinPath(MyApp.ObretorTempDirPath, AppParams.NomeDB);

                    using (var expSrv = AccessExport.ExportService.GetNew(exportationType, nomeFile, sourcePathFileName, destPathFileName))
                    {
                        // The incremental run passes false and the one-item list "periodo" to
                        // Export, while the replacement run passes true and no list.
                        expSrv.Export(reportProgressDelegate, false, new string[] { "periodo" });

                        if (expSrv.LastRaisedExceptions is not null)
                            throw expSrv.LastRaisedExceptions;
                    }
                }
                else
                {
                    // --- Creazione database nella cartella di lavoro ----
                    var exportationType = AccessExport.ExportService.GetModality(AppParams.TipoEsportazione);
                    // The source is built by joining with a literal backslash rather than
                    // CombineWinPath.
                    var sourcePathFileName = MyApp.AppWorkingDirectory + @"\" + AppParams.NomeDB;
                    var destPathFileName = PathsUtils.CombineWinPath(MyApp.ObretorTempDirPath, AppParams.NomeDB);

                    using (var expSrv = AccessExport.ExportService.GetNew(exportationType, nomeFile, sourcePathFileName, destPathFileName))
                    {
                        expSrv.Export(reportProgressDelegate, true);

                        if (expSrv.LastRaisedExceptions is not null)
                            throw expSrv.LastRaisedExceptions;
                    }
                }
            }
        }

        /// <summary>
        /// A null or blank type does nothing. With FlagWEB set, the command is, for example,
        /// "&lt;working dir&gt;\STATISTICHE.EXE WEB BIG"; without it, the executable path alone is
        /// run.
        /// </summary>
        private void LanciaStatistiche(string TipoEsportazione, bool FlagWEB)
        {
            if (TipoEsportazione is null)
            {
                TipoEsportazione = string.Empty;
            }

            if (TipoEsportazione.Trim().Length > 0)
            {
                Application.DoEvents();
                var statsCmd = string.Empty;

                if (FlagWEB)
                {
                    statsCmd = string.Format("{0} WEB {1}", PathsUtils.CombineWinPath(MyApp.AppWorkingDirectory, "STATISTICHE.EXE"), TipoEsportazione);
                }
                else
                {
                    statsCmd = PathsUtils.CombineWinPath(MyApp.AppWorkingDirectory, "STATISTICHE.EXE");
                }

                // Shell starts the program with focus and does not wait for it to finish.
                Interaction.Shell(statsCmd, AppWinStyle.NormalFocus);
            }
        }

        /// <summary>
        /// Moves the built database from the Obretor temp folder to its destination (compacted
        /// unless MDB_NoCompressione is set), then removes the temp copy. Any failure is logged and
        /// rethrown.
        /// </summary>
        private void DeleteTempDbAnCompact(string TipoEsportazione, string FilePathWhereSave, ref string NomeDB)
        {
            // The DAO engine is used only for CompactDatabase below.
            DAO.DBEngine dbeng = new DAO.DBEngineClass();

            try
            {
                // A null path becomes an empty string so the Trim checks below work. The parameter
                // is passed by value, so the caller's value is unchanged.
                FilePathWhereSave = FilePathWhereSave ?? string.Empty;
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
                var TempDBFilePath = PathsUtils.CombineWinPath(MyApp.ObretorTempDirPath, NomeDB);
                var AppDbFilePath = PathsUtils.CombineWinPath(MyApp.AppWorkingDirectory, NomeDB);

                // For type "I", nothing is compacted or copied here; only the temp-file removal at
                // the end runs.
                if (!string.Equals(TipoEsportazione.ToUpper(), "I"))
                {
                    // An empty save path, the usual case because only type "I" gets the save
                    // dialog, sends the database to the working directory.
                    if (FilePathWhereSave.Trim().Length == 0)
                    {
                        // Cancellazione database precedente se esistente
                        if (File.Exists(AppDbFilePath))
                        {
                            // The old file is deleted first because DAO CompactDatabase fails when
                            // the destination exists, and File.Copy with two arguments throws in
                            // that case.
                            File.Delete(AppDbFilePath);
                        }

                        // Compattazione e salvataggio database
                        if (!MyApp.IniFile.MDB_NoCompressione)
                        {
                            dbeng.CompactDatabase(TempDBFilePath, AppDbFilePath, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                        }
                        else
                        {
                            File.Copy(TempDBFilePath, AppDbFilePath);
                        }
                    }
                    else
                    {
                        // Cancellazione database precedente se esistente
                        if (FilePathWhereSave.Trim().Length > 0)
                        {
                            if (File.Exists(FilePathWhereSave))
                            {
                                File.Delete(FilePathWhereSave);
                            }
                        }

                        // Compattazione e salvataggio database
                        if (!MyApp.IniFile.MDB_NoCompressione)
                        {
                            dbeng.CompactDatabase(TempDBFilePath, FilePathWhereSave, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                        }
                        else
                        {
                            FileSystem.FileCopy(TempDBFilePath, FilePathWhereSave);
                        }
                    }
                }

                // The temp copy is removed after the move, and also for type "I".
                if (File.Exists(TempDBFilePath))
                {
                    File.Delete(TempDBFilePath);
                }
            }
            catch (Exception error)
            {
                MyApp.Logs.AppendError(error);
                // Without the database at its destination the export has failed.
                throw;
            }
        }

        /// <summary>
        /// Copies the distinct service rows of table "obretor" into a new "Servizi" table of
        /// DbName. Errors are logged and rethrown, and both connections are closed in every case.
        /// </summary>
        private void CreaServizi(ref string DbName, ref short Tipo) // 1=Normale 2=Topiani
        {
            // Estrae da ABAL la tabella dei servizi e la crea nell'archivio expo, se esiste il PCT legge questa tabella

            ADODB.Connection Db = null;
            // Db is the destination connection that receives the Servizi table, and accdb is the
            // connection the distinct rows are read from.
            ADODB.Connection accdb = null;
            var rs = new ADODB.Recordset();
            var rst = new ADODB.Recordset();
            string sql;
            int jj;

            try
            {
                Db = new ADODB.Connection();
                accdb = new ADODB.Connection();
                // The destination is <working dir>\DbName, which is where DeleteTempDbAnCompact
                // put the database when no save path was given.
                Db.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + MyApp.AppWorkingDirectory + @"\" + DbName, "", "", -1);
                // The only caller passes 1, so the source is the same file as the destination.
                if (Tipo == 1)
                {
                    accdb.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + MyApp.AppWorkingDirectory + @"\" + DbName, "", "", -1);
                }
                else
                {
                    // For any other type, TOPIANIF.MDB is tried first and TOP1.MDB second. In the
                    // TOP1.MDB case the method returns right after opening, so no Servizi table is
                    // created, but the finally block still closes both connections.
                    if (FileSystem.Dir(My.MyProject.Application.Info.DirectoryPath + @"\TOPIANIF.MDB", FileAttribute.Normal) != "")
                    {
                        accdb.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + MyApp.AppWorkingDirectory + @"\TOPIANIF.MDB", "", "", -1);
                    }
                    else if (FileSystem.Dir(My.MyProject.Application.Info.DirectoryPath + @"\TOP1.MDB", FileAttribute.Normal) != "")
                    {
                        accdb.Open("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + MyApp.AppWorkingDirectory + @"\TOP1.MDB", "", "", -1);
                        return;
                    }
                }

                // -- CREO TABELLA SERVIZI NEL DB EXPO
                sql = "Create table Servizi (Servizio string, Descrizione string, Operatore string, Stat string, [Descrizione STAT] string, [Stat espl] string, [Descrizione STAT ESPL] string, Dest string,[Descrizione DEST] string, Dest1 string, [Descrizione DEST1] string, Rag1 string, [Des Raggruppamento1] string, Rag2 string, [Des Raggruppamento2] string, Rag3 string, [Des Raggruppamento3] string, Rag4 string, [Des Raggruppamento4] string)";
                object recordsAffected;
                // Jet refuses to create a table that already exists. In that case the error is
                // logged and rethrown, and the export fails.
                Db.Execute(sql, out recordsAffected, -1);

                // --- Inserimento valori tabella servizi ---- 
                sql = "select distinct Servizio , Descrizione , Operatore , Stat , [Descrizione STAT] , [Stat espl] , [Descrizione STAT ESPL] , Dest ,[Descrizione DEST] , Dest1 , [Descrizione DEST1], Rag1, [Des Raggruppamento1], Rag2, [Des Raggruppamento2], Rag3, [Des Raggruppamento3], Rag4, [Des Raggruppamento4] from obretor";
                var partenza = "select * from Servizi";
                // A static cursor is used so that RecordCount is known before the loop, which runs
                // exactly that many times.
                rst.Open(sql, accdb, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic);
                // The destination recordset is opened on the new, empty table with optimistic
                // locking so that AddNew is allowed.
                rs.Open(partenza, Db, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic);
                var loopTo = rst.RecordCount - 1;
                // jj runs from 0 to RecordCount - 1. For example, 3 distinct rows give 3
                // iterations, with rst moved forward one row each time.
                for (jj = 0; jj <= loopTo; jj++)
                {
                    rs.AddNew();
                    rs.Fields["servizio"].Value = rst.Fields["servizio"].Value;
                    rs.Fields["descrizione"].Value = rst.Fields["descrizione"].Value;
                    rs.Fields["operatore"].Value = rst.Fields["operatore"].Value;
                    rs.Fields["stat"].Value = rst.Fields["stat"].Value;
                    rs.Fields["descrizione stat"].Value = rst.Fields["descrizione stat"].Value;
                    rs.Fields["stat espl"].Value = rst.Fields["stat espl"].Value;
                    rs.Fields["descrizione stat espl"].Value = rst.Fields["descrizione stat espl"].Value;
                    rs.Fields["dest"].Value = rst.Fields["dest"].Value;
                    rs.Fields["descrizione dest"].Value = rst.Fields["descrizione dest"].Value;
                    rs.Fields["dest1"].Value = rst.Fields["dest1"].Value;
                    rs.Fields["descrizione dest1"].Value = rst.Fields["descrizione dest1"].Value;
                    rs.Fields["Rag1"].Value = rst.Fields["Rag1"].Value;
                    rs.Fields["Des Raggruppamento1"].Value = rst.Fields["Des Raggruppamento1"].Value;
                    rs.Fields["Rag2"].Value = rst.Fields["Rag2"].Value;
                    rs.Fields["Des Raggruppamento2"].Value = rst.Fields["Des Raggruppamento2"].Value;
                    rs.Fields["Rag3"].Value = rst.Fields["Rag3"].Value;
                    rs.Fields["Des Raggruppamento3"].Value = rst.Fields["Des Raggruppamento3"].Value;
                    rs.Fields["Rag4"].Value = rst.Fields["Rag4"].Value;
                    rs.Fields["Des Raggruppamento4"].Value = rst.Fields["Des Raggruppamento4"].Value;
                    rs.MoveNext();
                    rst.MoveNext();
                }
            }
            catch (Exception error)
            {
                MyApp.Logs.AppendError(error);
                throw;
            }
            finally
            {
                // ---- Chiudo -----
                if (Db is not null)
                {
                    Db.Close();
                    Db = null;
                }

                if (accdb is not null)
                {
                    accdb.Close();
                    accdb = null;
                }
            }
        }

        private void AttendiConfermaRicezioneFile(int timeout, string filePath)
        {
            var attesa = 0;
            try
            {
                if (timeout < 0)
                {
                    // A negative timeout is replaced by 120 seconds. The only caller already
                    // passes 120.
                    timeout = 120;
                }

                while (attesa < timeout)
                {
                    if (My.MyProject.Computer.Clipboard.GetText() == "@OBRETOR=OK")
                    {
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }

                        attesa = timeout;
                    }
                    else
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(1000);
                        attesa += 1;
                    }
                }
            }
            catch (Exception error)
            {
                ProjectData.SetProjectError(error);
                MyApp.Logs.AppendError(error);
                // Error number 521 is logged and ignored. Any other error is rethrown to
                // RunWorkerCompleted, whose catch logs it and closes the form.
                if (Information.Err().Number != 521)
                {
                    throw;
                }

                ProjectData.ClearProjectError();
            }
        }

        #region ASYNC MGMT

        /// <summary>
        /// Carries the inputs from Start to DoWork through e.Argument. AppParams refers to the
        /// shared parameters object.
        /// </summary>
        public class ExportWorkerStartInfo
        {
            public ApplicationParametersInfo AppParams;
            public string NomeFile;
            public bool FlagWEB;

        }


        /// <summary>
        /// Built on the worker thread for each progress report and read on the UI thread in
        /// ExportWorker_ProgressChanged.
        /// </summary>
        public class ExportWorkerProgressInfo
        {
            public enum ProgressStatuses
            {
                /// <summary>
                /// Unknown covers service statuses with no mapping. ProgressChanged has no case for
                /// it, so the labels stay as they were.
                /// </summary>
                Unknown = -1,
                HeaderInitialization = 1,
                DatabaseCreation = 2,
                LineInserting = 3,
                DatabaseCompacting = 4
            }

            private ProgressStatuses _Status;

            public ProgressStatuses Status
            {
                get { return _Status; }

                set
                {
                    _Status = value;
                }
            }

            /// <summary>
            /// The service reports the line as a long, and ExportWorker_InternalProgressChanged
            /// casts it to int before storing it here.
            /// </summary>
            private int _CurrentLine;

            public int CurrentLine
            {
                get { return _CurrentLine; }

                set
                {
                    _CurrentLine = value;
                }
            }

            private int _TotalLinesCount;

            public int TotalLinesCount
            {
                get { return _TotalLinesCount; }

                set
                {
                    _TotalLinesCount = value;
                }
            }
        }


        /// <summary>
        /// Its fields are set only by the two factory methods and read through getters, so each
        /// result is fixed once it is built.
        /// </summary>
        public class ExportWorkerCompletedInfo
        {
            public enum CompletionStatues
            {
                Failed = -1,
                Succeded = 1,
                SuccededWithTerminalDataAvailables = 2
            }

            private CompletionStatues _CompletionStatus;

            public static ExportWorkerCompletedInfo GetSuccesfullyCompleted(ApplicationParametersInfo AppParams, string GeneratedTerminalData, string GeneratedTerminalFileName)
            {
                // The status depends only on the data. For example, inline terminal text gives
                // SuccededWithTerminalDataAvailables, while a local database build, which leaves
                // the data null, gives Succeded.
                var obj = new ExportWorkerCompletedInfo { _CompletionStatus = !string.IsNullOrEmpty(GeneratedTerminalData) ? CompletionStatues.SuccededWithTerminalDataAvailables : CompletionStatues.Succeded, _AppParams = AppParams, _RaisedException = null, _GeneratedTerminalData = GeneratedTerminalData, _GeneratedTerminalFileName = GeneratedTerminalFileName };
                return obj;
            }

            public static ExportWorkerCompletedInfo GetFailed(ApplicationParametersInfo AppParams, Exception ex)
            {
                // A failed result keeps the exception and sets both terminal outputs to null.
                var obj = new ExportWorkerCompletedInfo { _CompletionStatus = CompletionStatues.Failed, _AppParams = AppParams, _RaisedException = ex, _GeneratedTerminalData = null, _GeneratedTerminalFileName = null };
                return obj;
            }

            public CompletionStatues CompletionStatus
            {
                get
                {
                    return _CompletionStatus;
                }
            }

            private ApplicationParametersInfo _AppParams;

            public ApplicationParametersInfo AppParams
            {
                get
                {
                    return _AppParams;
                }
            }

            private string _GeneratedTerminalData;

            public string GeneratedTerminalData
            {
                get
                {
                    return _GeneratedTerminalData;
                }
            }

            private string _GeneratedTerminalFileName;

            public string GeneratedTerminalFileName
            {
                get
                {
                    return _GeneratedTerminalFileName;
                }
            }

            private Exception _RaisedException;

            public Exception RaisedException
            {
                get
                {
                    return _RaisedException;
                }
            }
        }

        /// <summary>
        /// Every exception is caught, so the worker never ends with e.Error set. RunWorkerCompleted
        /// can therefore read e.Result, which BackgroundWorker rethrows when e.Error is set.
        /// </summary>
        private void ExportWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var exportWorkerStartInfo = (ExportWorkerStartInfo)e.Argument;
            try
            {
                // Invocazione Export File e Compattazione
                string GeneratedTerminalData = null;
                string GeneratedTerminalFileName = null;
                // ExportWorker_InternalProgressChanged is the delegate the export service calls on
                // this thread.
                ExecExport(ExportWorker_InternalProgressChanged, exportWorkerStartInfo.AppParams, exportWorkerStartInfo.NomeFile, exportWorkerStartInfo.FlagWEB, out GeneratedTerminalData, out GeneratedTerminalFileName);
                e.Result = ExportWorkerCompletedInfo.GetSuccesfullyCompleted(exportWorkerStartInfo.AppParams, GeneratedTerminalData, GeneratedTerminalFileName);
            }
            catch (Exception ex)
            {
                e.Result = ExportWorkerCompletedInfo.GetFailed(exportWorkerStartInfo.AppParams, ex);
            }
        }

        /// <summary>
        /// Converts the service status into the form's own enum and posts it with ReportProgress,
        /// which raises ProgressChanged on the UI thread. The percentage argument is always 0; the
        /// label text is built from UserState instead.
        /// </summary>
        private void ExportWorker_InternalProgressChanged(ref AccessExport.ExportService.ExportStatuses status, ref long CurrentLine, ref int TotalLinesCount)
        {
            var exportWorkerProgressInfo = new ExportWorkerProgressInfo();
            switch (status)
            {
                case AccessExport.ExportService.ExportStatuses.HeaderInitialization:
                    exportWorkerProgressInfo.Status = ExportWorkerProgressInfo.ProgressStatuses.HeaderInitialization;
                    break;
                case AccessExport.ExportService.ExportStatuses.DatabaseCreation:
                    exportWorkerProgressInfo.Status = ExportWorkerProgressInfo.ProgressStatuses.DatabaseCreation;
                    break;
                case AccessExport.ExportService.ExportStatuses.LineInserting:
                    exportWorkerProgressInfo.Status = ExportWorkerProgressInfo.ProgressStatuses.LineInserting;
                    break;
                case AccessExport.ExportService.ExportStatuses.DatabaseCompacting:
                    exportWorkerProgressInfo.Status = ExportWorkerProgressInfo.ProgressStatuses.DatabaseCompacting;
                    break;
                default:
                    exportWorkerProgressInfo.Status = ExportWorkerProgressInfo.ProgressStatuses.Unknown;
                    break;
            }

            exportWorkerProgressInfo.CurrentLine = (int)CurrentLine;
            exportWorkerProgressInfo.TotalLinesCount = TotalLinesCount;

            // ReportProgress works only because the designer sets WorkerReportsProgress to true;
            // otherwise BackgroundWorker throws InvalidOperationException.
            ExportWorker.ReportProgress(0, exportWorkerProgressInfo);
        }

        private void ExportWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // UserState is the object built in ExportWorker_InternalProgressChanged.
            var exportWorkerProgressInfo = (ExportWorkerProgressInfo)e.UserState;
            switch (exportWorkerProgressInfo.Status)
            {
                case ExportWorkerProgressInfo.ProgressStatuses.HeaderInitialization:
                    ReportProgress("Validazione del file in corso...", string.Empty);
                    break;
                case ExportWorkerProgressInfo.ProgressStatuses.DatabaseCreation:
                    ReportProgress("Creazione del database in corso...", string.Empty);
                    break;
                case ExportWorkerProgressInfo.ProgressStatuses.LineInserting:
                    // Integer division truncates, so 250 of 1000 gives 25 and 999 of 1000 gives
                    // 99. TotalLinesCount must be nonzero, and CurrentLine * 100 must fit in an
                    // int, or the checked arithmetic throws.
                    var val = checked(exportWorkerProgressInfo.CurrentLine * 100) / exportWorkerProgressInfo.TotalLinesCount;
                    // Math.Min caps the percentage at 100 when the current line goes past the
                    // reported total.
                    var riga = string.Format("Importazione linea {0} di {1} ({2}%)", exportWorkerProgressInfo.CurrentLine.ToString(), exportWorkerProgressInfo.TotalLinesCount.ToString(), Math.Min(val, 100).ToString());
                    ReportProgress("Inserimento dei dati in corso...", riga);

                    break;
                case ExportWorkerProgressInfo.ProgressStatuses.DatabaseCompacting:
                    ReportProgress("Compattazione del database in corso...", string.Empty);
                    break;
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends. Each branch ends at Close, including the catch
        /// block.
        /// </summary>
        private void ExportWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                var exportWorkerCompletedInfo = (ExportWorkerCompletedInfo)e.Result;
                // A null AppParams is replaced by a new instance so the property reads below do
                // not throw.
                var AppParams = exportWorkerCompletedInfo.AppParams ?? new ApplicationParametersInfo();
                switch (exportWorkerCompletedInfo.CompletionStatus)
                {
                    case ExportWorkerCompletedInfo.CompletionStatues.Failed:
                        {
                            ReportProgress("Operazione fallita", string.Empty);
                            MyApp.Logs.AppendError(exportWorkerCompletedInfo.RaisedException);
                            // This checks MyApp.AppParams, the same object the worker received.
                            if (!MyApp.AppParams.CommandLineMode)
                            {
                                var endTime = DateTime.Now;
                                // StartTime is taken in the constructor. If the failure happens
                                // less than 2 seconds later, the loop sleeps 4 × 500 ms, about 2
                                // seconds, while still pumping messages so "Operazione fallita"
                                // stays visible.
                                var esecTime = endTime.Subtract(StartTime);
                                if (esecTime.TotalSeconds < 2)
                                {
                                    int i = 1;
                                    do
                                    {
                                        System.Threading.Thread.Sleep(500);
                                        Application.DoEvents();
                                        i += 1;
                                    }
                                    while (i <= 4);
                                }
                            }

                            // The form is hidden before any message box appears.
                            Hide();
                            if (exportWorkerCompletedInfo.RaisedException is AccessExport.InvalidAccFileHeaderException)
                            {
                                var error = (AccessExport.InvalidAccFileHeaderException)exportWorkerCompletedInfo.RaisedException;
                                if (!MyApp.AppParams.CommandLineMode)
                                {
                                    if (MessageBox.Show("Il file specificato in input non è corretto.\r\nSi desidera visualizzare gli errori rilevati?", My.MyProject.Application.Info.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                                    {
                                        ShowAlertMessage(error.Message);
                                    }
                                }
                            }
                            else
                            {
                                // For example, InputFilePath "C:\in\Fiera.acc" gives the prefix
                                // followed by "Fiera", then a new line and the exception message.
                                ShowErrorMessage(string.Format("{0}{1}{2}",
                                    "Errore imprevisto durante l'esportazione del file: ",
                                    Path.GetFileNameWithoutExtension(AppParams.InputFilePath),
                                    "\r\n" + exportWorkerCompletedInfo.RaisedException.Message));
                            }

                            break;
                        }

                    case ExportWorkerCompletedInfo.CompletionStatues.Succeded:
                        {
                            ReportProgress("Operazione completata con successo.", string.Empty);
                            Application.DoEvents();
                            // The countdown shows 3, 2 and 1, with one second between them.
                            // Generic GUI runs skip it and close at once.
                            if (AppParams.CommandLineMode || !AppParams.EsportazioneGenerica)
                            {
                                var timeout = 3;
                                do
                                {
                                    ReportProgress("Operazione completata con successo.", string.Format("Chiusura in {0} secondi", timeout.ToString()));
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(1000);
                                    timeout -= 1;
                                }
                                while (timeout >= 1);
                                Application.DoEvents();
                            }

                            break;
                        }

                    case ExportWorkerCompletedInfo.CompletionStatues.SuccededWithTerminalDataAvailables:
                        {
                            ReportProgress("Invio dei dati...", string.Empty);
                            Application.DoEvents();
                            // The clipboard is cleared, then after a 1-second pause the terminal
                            // data is set. This case is chosen only when that data is non-empty,
                            // which Clipboard.SetText requires.
                            My.MyProject.Computer.Clipboard.Clear();
                            System.Threading.Thread.Sleep(1000);
                            My.MyProject.Computer.Clipboard.SetText(exportWorkerCompletedInfo.GeneratedTerminalData);
                            Application.DoEvents();
                            // Only the zip mode supplies a file name, so only it waits up to 120
                            // seconds for the confirmation text.
                            if (!string.IsNullOrEmpty(exportWorkerCompletedInfo.GeneratedTerminalFileName))
                            {
                                System.Threading.Thread.Sleep(1000);
                                AttendiConfermaRicezioneFile(120, exportWorkerCompletedInfo.GeneratedTerminalFileName);
                            }

                            break;
                        }
                }

                Close();
            }
            catch (Exception exw)
            {
                // Errors while finishing are logged, and the form still closes.
                MyApp.Logs.AppendError(exw);
                Close();
            }
        }

        /// <summary>
        /// Must run on the UI thread. It is called from Form_Load and from the two worker events,
        /// all of which run there.
        /// </summary>
        private void ReportProgress(string line1, string Line2)
        {
            ProgressLine1Label.Text = line1;
            ProgressLine2Label.Text = Line2;
        }

        #endregion

        #region GESTIONE MESSAGGI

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

        /// <summary>
        /// In command-line mode every message sent through these helpers is dropped. Otherwise the
        /// two literal characters backslash and n become CRLF, so "a\nb" is shown on two lines.
        /// </summary>
        private void ShowMessage(string Msg, MessageBoxIcon Icon)
        {
            if (MyApp.AppParams.CommandLineMode)
            {
                return;
            }

            Msg = Msg.Replace(@"\n", "\r\n");
            MessageBox.Show(Msg, MyApp.APPLICATION_TITLE, MessageBoxButtons.OK, Icon);
        }

        #endregion

        /// <summary>
        /// Gestisce l'evento di caricamento della form principale
        /// </summary>
        /// <param name="sender">Oggetto principante</param>
        /// <param name="e">Parmetri dellevento</param>
        /// <remarks></remarks>
        private void Form_Load(object sender, EventArgs e)
        {
            // Nascondo la Form per adattarne la dimensionde agli elementi
            Hide();
            // Messages are pumped so the form is hidden before the labels change and Start begins.
            Application.DoEvents();

            // Imposto il testo nel TitolForm 
            AppTitleLabel.Text = string.Format("{0} v.{1}", MyApp.APPLICATION_TITLE, My.MyProject.Application.Info.Version.ToString(3));
            // The designer placeholder text is replaced while Start is still working out the input
            // file.
            AppSubTitleLabel.Text = "Inizializzazione in corso...";
            // The window caption is set to the same "title v.x.y.z" text as the title label.
            Text = AppTitleLabel.Text;

            // Imposto le label dei messaggi su stringa vuota
            ReportProgress(string.Empty, string.Empty);
            Application.DoEvents();

            // Avvio lo start dell'elaborazione
            Start();
        }

        #region Gestione drag Form - Inizio

        /// <summary>
        /// mousex and mousey hold the cursor's offset from the form's top-left corner at the moment
        /// the left button is pressed.
        /// </summary>
        private bool drag = false;
        private int mousex = 0;
        private int mousey = 0;
        /// <summary>
        /// Set once in the constructor; it is used only for the 2-second check on failure.
        /// </summary>
        private DateTime StartTime;

        /// <summary>
        /// The Load handler is attached here, and Form_Load then runs Start, so building the form
        /// is what leads to an export. StartTime is taken before InitializeComponent.
        /// </summary>
        public MainForm()
        {
            MouseDown += MainForm_MouseDown;
            MouseUp += MainForm_MouseUp;
            MouseMove += MainForm_MouseMove;
            Load += Form_Load;
            StartTime = DateTime.Now;
            InitializeComponent();
        }

        private void MainForm_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            drag = true;
            // For example, a cursor at (500, 300) with the form at (450, 280) gives an offset of
            // (50, 20). Moving the cursor to (600, 350) then puts the form at (550, 330).
            mousex = Cursor.Position.X - Left;
            mousey = Cursor.Position.Y - Top;
        }

        private void MainForm_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing any mouse button ends the drag.
            drag = false;
        }

        private void MainForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (drag == true)
            {
                Top = Cursor.Position.Y - mousey;
                Left = Cursor.Position.X - mousex;
            }
        }

        #endregion Gestione drag Form - Fine
    }
}
