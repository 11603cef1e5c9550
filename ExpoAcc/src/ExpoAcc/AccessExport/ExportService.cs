using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace ExpoAcc.AccessExport
{
    public class ExportService : IDisposable
    {

        #region Statics

        /// <summary>
        /// Questo costruttore instanzia un oggetto di tipo ExportService
        /// </summary>
        /// <param name="Modality">Modality.</param>
        /// <param name="InputFilePath">Nome figlio del file da leggere</param>
        /// <param name="OutputMdbFilePath">Percorso del file mdb di output</param>
        /// <param name="TempMdbFilePath">Percorso di un file temporaneo del database (viene lasciato a null se non serve)</param>
        /// <returns></returns>
        public static ExportService GetNew(ExportModalities Modality, string InputFilePath, string OutputMdbFilePath, String TempMdbFilePath)
        {
            return new ExportService(Modality, InputFilePath, OutputMdbFilePath, TempMdbFilePath);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Costruttore di default
        /// </summary>
        /// <param name="Modality"></param>
        /// <param name="InputFilePath">Nome figlio del file da leggere</param>
        /// <param name="OutputMdbFilePath">Percorso del file mdb di output</param>
        /// <param name="TempMdbFilePath">Percorso di un file temporaneo del database (viene lasciato a null se non serve)</param>
        private ExportService(ExportModalities Modality, string InputFilePath, string OutputMdbFilePath, String TempMdbFilePath)
        {
            this._ExportModality = Modality;
            this._InputFilePath = InputFilePath;
            this._OutputMdbFilePath = OutputMdbFilePath;
            this._TempMdbFilePath = TempMdbFilePath;
        }

        #endregion

        #region IDisposable Support

        private bool disposedValue;
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
                if (disposing)
                {
                }

            this.disposedValue = true;
        }

        #region " IDisposable Support "

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion

        #region Parameters

        /// <summary>
        /// Nome per la nuova tabella del database
        /// </summary>
        private const string OBRETOR_TABLE_NAME = "OBRETOR";

        /// <summary>
        /// Indica se l'esportatore e' stato inizializzato correttamente sottoforma di flag
        /// </summary>
        private bool _Initialized = false;

        /// <summary>
        /// Percorso del file da analizzare
        /// </summary>
        private string _InputFilePath = String.Empty;

        /// <summary>
        /// Percorso del file di output che verra' scritto sul disco
        /// </summary>
        private string _OutputMdbFilePath = String.Empty;

        /// <summary>
        /// Path del file mdb in cui sono esportati temporaneamente e da cui sollevati i dati
        /// </summary>
        private string _TempMdbFilePath = String.Empty;

        /// <summary>
        /// Modalità di esportazione selezionata per poter effettuare le WHERE della query
        /// </summary>
        private ExportModalities _ExportModality;

        /// <summary>
        /// Elenco dei campi trovati come un oggetto di tipo DbTableDef
        /// </summary>
        private DbTableDefinition _TableDef;

        /// <summary>
        /// Elenco delle eccezioni eventualmente sollevate come LIFO
        /// </summary>
        private List<Exception> _RaisedExceptions = new List<Exception>();

        /// <summary>
        /// Descrive l'ultima eccezione sollevata in fase di Export
        /// </summary>
        public Exception LastRaisedExceptions
        {
            get { return this._RaisedExceptions != null && this._RaisedExceptions.Count > 0 ? this._RaisedExceptions[(this._RaisedExceptions.Count - 1)] : null; }
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Delegato da utilizzarsi per monitorare e mostrare su di una interfaccia
        /// lo stato di inserimento dei dati nel file mdb
        /// </summary>
        /// <param name="status"></param>
        /// <param name="currentLine"></param>
        /// <param name="TotalLinesCount"></param>
        public delegate void ReportProgressDelegate(ref ExportStatuses status, ref long currentLine, ref int TotalLinesCount);

        #endregion

        #region Methods

        public void Export(ReportProgressDelegate ProgressDelegate, bool deleteDatabaseIfExists)
        {

            this.Export(ProgressDelegate, deleteDatabaseIfExists, null);

        }

        /// <summary>
        /// Effettua l'esportazione del contenuto di un file di testo
        /// in una tabella di un database .mdb di accesss.
        /// </summary>
        public void Export(ReportProgressDelegate ProgressDelegate, bool deleteDatabaseIfExists, string[] tablesToDrop)
        {
            try
            {
                //qui e' necessario reinizializzare l'esportatore
                //perche' il file mdb ed il txt potrebbero essere cambiati
                this.initialize();

                using (AccFileReader AccReader = AccFileReader.GetNew(this._InputFilePath, true))
                {
                    //Aggiorno la barra di stato
                    if (ProgressDelegate != null)
                    {
                        ExportStatuses status = ExportStatuses.HeaderInitialization;
                        long currentLine = 0L;
                        int totalLinesCount = 0;
                        ProgressDelegate.Invoke(ref status, ref currentLine, ref totalLinesCount);
                    }

                    //Inizializzo l'oggetto di lettura del file
                    AccReader.Initialize();

                    #region Header log

                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(String.Format("Inizio copia del file: '{0}'...", this._InputFilePath));
                    sb.AppendLine("Il file ha la seguente intestazione: ");
                    sb.AppendLine(AccReader.Header.FieldTypesDefinitionLine);
                    sb.Append(AccReader.Header.FieldsNamesDefinitionLine);
                    MyApp.Logs.AppendDebug(sb.ToString());

                    #endregion

                    //Aggiorno la barra di stato
                    if (ProgressDelegate != null)
                    {
                        ExportStatuses status = ExportStatuses.DatabaseCreation;
                        long currentLine = 0L;
                        int totalLinesCount = 0;
                        ProgressDelegate.Invoke(ref status, ref currentLine, ref totalLinesCount);
                    }

                    //Creo il contenitore
                    string dbCns = this.createDatabase(deleteDatabaseIfExists, tablesToDrop);

                    //Calcolo il numero di linee
                     Int32 TotalLinesCount = AccFileReader.GetTotalLinesCount(this._InputFilePath);

                    //Ne effettua l'esportazione
                    this.ExportDataOnDatabase(ProgressDelegate, dbCns, TotalLinesCount, MyApp.IniFile.Altro_IgnoraRigheACCNonValide, AccReader);
                }

            }
            catch (Exception ex)
            {
                this._RaisedExceptions.Add(ex);
            }


        }

        /// <summary>
        /// Fa il reset della instanza dell'oggetto esportatore
        /// </summary>
        /// <remarks></remarks>
        private void deInitialize()
        {
            this._Initialized = false;
        }

        /// <summary>
        /// Fa la inizializzazione dell'oggetto esportatore
        /// </summary>
        /// <remarks></remarks>
        private void initialize()
        {

            //in ogni caso prima di fare la inizializzazione assicuro che
            //l'oggetto e' pulito
            this.deInitialize();

            //pulisco la cronologia degli errori sollevati
            this._RaisedExceptions.Clear();

            //Creo un oggetto per gestire il file di testo
            AccFileReader.AccFileHeader AccHeader = AccFileReader.GetFileHeader(this._InputFilePath);

            //Creo la definizione della tabella da generare
            this._TableDef = DbTableDefinition.GetNewFromAccFile(OBRETOR_TABLE_NAME, AccHeader.FieldTypesDefinitionLine, AccHeader.FieldsNamesDefinitionLine);
            if (this._TableDef == null)
                throw new Exception("Impossibile analizzare i dati del file di input");

            //Se arrivo qui posso dire che il modulo e' stato inizializzato correttamente
            this._Initialized = true;
        }

        /// <summary>
        /// Questa funzione crea un database e la tabella contenente i dati estratti dal file "ACC"
        /// </summary>
        /// <param name="deleteDatabaseIfExists"></param>
        /// <param name="tablesToDrop"></param>
        /// <returns>Restitutisce la stringa di connessione</returns>
        /// <remarks></remarks>
        private string createDatabase(bool deleteDatabaseIfExists, string[] tablesToDrop)
        {
            DAO.Workspace oJet = null;
            DAO.Database dataBase = null;
            bool TableAlreadyExists;

            try
            {

                //Controllo se devo cancellare il file mdb.
                if (deleteDatabaseIfExists)
                {
                    //Verifico se il file esiste
                    if (System.IO.File.Exists(this._OutputMdbFilePath))
                    {
                        //Se ce la fa la elimino
                        System.IO.File.Delete(this._OutputMdbFilePath);
                    }
                    //Verifico che il file temporaneo esiste
                    if (System.IO.File.Exists(this._TempMdbFilePath))
                    {
                        //Se ce la fa la elimino
                        System.IO.File.Delete(this._TempMdbFilePath);
                    }
                }

                //Dichiaro un'oggetto database per l'accesso diretto
                //a determinate funzionalita'
                oJet = (new DAO.DBEngine()).CreateWorkspace("AreaLavoroJet", "admin", "", DAO.WorkspaceTypeEnum.dbUseJet);

                //Se il file temporaneo passato non esiste
                if (!System.IO.File.Exists(this._TempMdbFilePath))
                {
                    dataBase = oJet.CreateDatabase(this._TempMdbFilePath, ";LANGID=0x0409;CP=1252;COUNTRY=0",
                                                        DAO.DatabaseTypeEnum.dbEncrypt);
                    TableAlreadyExists = true;
                }
                else
                {
                    //In caso contrario lo apro (se protetto una password andra' aggiunta)
                    dataBase = oJet.OpenDatabase(this._TempMdbFilePath, Type.Missing, Type.Missing, Type.Missing);

                    //Verifico se devo effettare dei drop
                    if (tablesToDrop != null && tablesToDrop.Length > 0)
                    {
                        string tableToDrop;
                        for (Int32 tableNameN = 0; tableNameN < tablesToDrop.Length; tableNameN++)
                        {
                            tableToDrop = tablesToDrop[tableNameN];
                            for (Int32 tableN = 0; tableN <= (dataBase.TableDefs.Count - 1); tableN++)
                            {
                                if (string.Compare(dataBase.TableDefs[tableN].Name, tableToDrop, true) == 0)
                                {
                                    dataBase.TableDefs.Delete(tableToDrop);
                                    break;
                                }
                            }
                        }
                    }

                    TableAlreadyExists = false;

                }

                //Creo una nuova tabella
                DAO.TableDef mTable = dataBase.CreateTableDef(OBRETOR_TABLE_NAME, Type.Missing, Type.Missing, Type.Missing);

                if (TableAlreadyExists)
                {

                    mTable.Fields.Append(mTable.CreateField("ID", DAO.DataTypeEnum.dbLong, Type.Missing));
                    mTable.Fields[0].Attributes = (int)DAO.FieldAttributeEnum.dbAutoIncrField;
                    DAO.Index ind = mTable.CreateIndex("Indice");
                    ind.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, ind.Fields, new object[] { ind.CreateField("ID") });
                    ind.Primary = true;         //Specifico che è una chiave primaria
                    mTable.Indexes.Append(ind);
                }

                //Gestione per la rigenerazione della struttura dei campi
                for (Int32 fieldN = 0; fieldN <= (this._TableDef.Fields.Count - 1); fieldN++)
                {

                    DbFieldDefinition fieldDef = this._TableDef.Fields[fieldN];

                    switch (fieldDef.AccessFieldType)
                    {
                        case DbFieldDefinition.AccessFieldTypes.StringType:
                            mTable.Fields.Append(mTable.CreateField(fieldDef.Name.Replace(".", ","), DAO.DataTypeEnum.dbText, fieldDef.FieldLength));
                            break;

                        case DbFieldDefinition.AccessFieldTypes.DoubleType:
                            mTable.Fields.Append(mTable.CreateField(fieldDef.Name.Replace(".", ","), DAO.DataTypeEnum.dbDouble));
                            break;

                        case DbFieldDefinition.AccessFieldTypes.DateType:
                            mTable.Fields.Append(mTable.CreateField(fieldDef.Name.Replace(".", ","), DAO.DataTypeEnum.dbDate));
                            break;

                        default:
                            mTable.Fields.Append(mTable.CreateField(fieldDef.Name.Replace(".", ","), DAO.DataTypeEnum.dbText, fieldDef.FieldLength));
                            break;
                    }

                }

                //Gestione per la rigenerazione del'indice di ricerca

                DAO.Index idx;
                string[] additionalFieldsToSearch = null;

                switch (this._ExportModality)
                {

                    case ExportService.ExportModalities.ExportESP:

                        idx = mTable.CreateIndex("ind_stat_web");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("Codice Cliente") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web1");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("Voucher") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web2");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("Cat VO") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web3");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("Zona VO") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web4");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("Inizio PR") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web5");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("t") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web6");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("servizio") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web7");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("stat") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web8");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("stat pr") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web9");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("rag1") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web10");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("rag2") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web11");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("rag3") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web12");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("rag4") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web13");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("inizio") });
                        mTable.Indexes.Append(idx);
                        additionalFieldsToSearch = MyApp.IniFile.Indici_CampiAggiuntiESP.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        break;

                    case ExportService.ExportModalities.ExportBIG:

                        idx = mTable.CreateIndex("ind_stat_web1");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("cod cli") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web2");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("NOMINATIVO") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web3");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("CMP") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web4");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("AREA") });
                        mTable.Indexes.Append(idx);
                        additionalFieldsToSearch = MyApp.IniFile.Indici_campiAggiuntiBIG.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        break;

                    case ExportService.ExportModalities.ExportPRA:

                        idx = mTable.CreateIndex("ind_stat_web1");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("inizio") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web2");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("stat") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web3");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("rag1") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web4");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("rag2") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web5");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("rag3") });
                        mTable.Indexes.Append(idx);
                        idx = mTable.CreateIndex("ind_stat_web6");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("rag4") });
                        mTable.Indexes.Append(idx);
                        additionalFieldsToSearch = MyApp.IniFile.Indici_campiAggiuntiPRA.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        break;

                    case ExportService.ExportModalities.ExportTOP:

                        idx = mTable.CreateIndex("ind_stat_web1");
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField("servizio") });
                        mTable.Indexes.Append(idx);
                        additionalFieldsToSearch = MyApp.IniFile.Indici_campiAggiuntiTOP.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        break;
                }

                if (additionalFieldsToSearch != null && additionalFieldsToSearch.Length > 0)
                    for (Int32 i = 0; i <= additionalFieldsToSearch.GetUpperBound(0); i++)
                    {
                        idx = mTable.CreateIndex("ind_agg_web" + i.ToString());
                        idx.Fields.GetType().InvokeMember("Append", BindingFlags.InvokeMethod, null, idx.Fields, new object[] { idx.CreateField(additionalFieldsToSearch[i]) });
                        mTable.Indexes.Append(idx);
                    }

                mTable.Indexes.Refresh();
                dataBase.TableDefs.Append(mTable);

                //Calcolo la stringa di connessione del file di access
                string dbCns = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};User Id={1};Password=;", dataBase.Name, "Admin");

                return dbCns;
            }
            finally
            {
                if (dataBase != null)
                {
                    dataBase.Close();
                    dataBase = null;
                }
                if (oJet != null)
                {
                    oJet.Close();
                    oJet = null;
                }
            }

        }

        /// <summary>
        /// Effettua l'esportazione dei dati del file txt nella tabella appena generata.
        /// </summary>
        /// <param name="ProgressDelegate"></param>
        /// <param name="dbCns"></param>
        /// <param name="totalLinesCount"></param>
        /// <param name="skipInvalidRows"></param>
        /// <param name="accReader"></param>
        /// <exception cref="Exception"></exception>
        /// <remarks></remarks>
        private void ExportDataOnDatabase(ReportProgressDelegate ProgressDelegate, string dbCns, int totalLinesCount, bool skipInvalidRows, AccFileReader accReader)
        {
            //Devo riconnettermi con il database per effettuare l'inserimento dei dati

            //valore che deve tenere conto delle chiavi primarie
            int id = 1;

            //Calcolo il codice di INSERT che sarà uguale per tutti i record
            string InsertQueryDeclarationCode = this._TableDef.GetInsertQueryDeclarationSection();

            System.Data.OleDb.OleDbConnection Cnn = null;
            System.Data.OleDb.OleDbCommand insertCommand = new System.Data.OleDb.OleDbCommand();
            string[] CurrentLine = null;
            StringBuilder sb = new StringBuilder();

            //sollevo una eccezione in caso di errore di connessione
            try
            {
                //Mi Connetto al database
                Cnn = new System.Data.OleDb.OleDbConnection(dbCns);
                Cnn.Open();
            }
            catch (Exception ex)
            {
                MyApp.Logs.AppendError(ex);

                //Chiudo la connessione se per caso era rimasta aperta
                if ((Cnn != null))
                {
                    Cnn.Close();
                    Cnn = null;
                }

                throw new Exception("Connessione al database fallita a causa di un errore imprevisto: " + ex.Message);
            }

            //sollevo una eccezione in caso di inserimento fallito in questo caso faccio un rilancio
            try
            {

                //Eseguo la query di inserimento e la eseguo
                while (!accReader.EndOfStream)
                {

                    //Leggo la linea corrente e effettuo la divisione dei campi
                    CurrentLine = accReader.ReadAndSplitDataLine();

                    #region Esportazione dati

                    if (CurrentLine != null)
                    {
                        sb = new StringBuilder();
                        sb.Append(InsertQueryDeclarationCode);
                        sb.Append(" VALUES (");
                        Int32 UpperBoundN = CurrentLine.GetUpperBound(0);
                        if (this._TableDef.Fields.Count < CurrentLine.Length)
                            UpperBoundN = (this._TableDef.Fields.Count - 1);
                        //Effettuo i replace necessari nel caso in cui ci sono caratteri che confondono la query
                        int segmentedFieldsCount = 0;
                        for (int segmentIdx = 0; segmentIdx <= UpperBoundN; segmentIdx++)
                        {

                            //Appendo una coma se sono successive alla prima iterazione
                            if (segmentIdx > 0)
                                sb.Append(" ,");

                            //Formatto e appendo il campo
                            sb.Append(this.GetFieldValueInSqlFormat(this._TableDef.Fields[segmentIdx], CurrentLine[segmentIdx]));
                            segmentedFieldsCount += 1;
                        }

                        sb.Append(")");

                        if (segmentedFieldsCount < this._TableDef.Fields.Count)
                        {
                            if (skipInvalidRows)
                            {

                                //Aggiungo il messaggio dell'errore alla cronologia degli errori
                                StringBuilder errInfo = new StringBuilder();
                                errInfo.AppendLine(String.Format("La riga {0} non è valida ed è stata ignorata perchè il numero dei sui campi ({1}) non coincide con il numero delle colonne ({2})",
                                                                    accReader.CurrentFileLineIndex.ToString(), segmentedFieldsCount.ToString(), this._TableDef.Fields.Count.ToString()));

                                errInfo.AppendLine(String.Format("{{{0}}}", accReader.Header.FieldsNamesDefinitionLine));
                                errInfo.AppendLine(String.Format("{{{0}}}", accReader.Header.FieldTypesDefinitionLine));
                                errInfo.AppendLine(String.Format("{{{0}}}", String.Join("\t", CurrentLine)));

                                MyApp.Logs.AppendAlert(errInfo.ToString());

                            }
                            else
                            {
                                throw new Exception(String.Format("La riga {0} non è valida perchè il numero dei sui campi ({1}) non coincide con il numero delle colonne ({2})",
                                                                    accReader.CurrentFileLineIndex.ToString(), segmentedFieldsCount.ToString(), this._TableDef.Fields.Count.ToString()));
                            }

                        }
                        else
                            try
                            {
                                //Assegno la connessione al comando
                                insertCommand.Connection = Cnn;

                                //Eseguo la Query sul database
                                using (insertCommand = new System.Data.OleDb.OleDbCommand(sb.ToString(), Cnn))
                                    insertCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                if (skipInvalidRows)
                                {

                                    //Aggiungo il messaggio dell'errore alla cronologia degli errori
                                    StringBuilder errInfo = new StringBuilder();
                                    errInfo.AppendLine(String.Format("L'esportazione della riga n.{0} tramite la query '{1}' non è andata a buon fine a causa del seguente errore: {2}",
                                                                     accReader.CurrentFileLineIndex.ToString(), (sb == null) ? "<N\\D>" : sb.ToString(), ex.Message));

                                    errInfo.AppendLine("Di seguito vengono riportati ulteriori dettagli sulla riga (Tipi intestazione\\Intestazioni\\Riga):");
                                    errInfo.AppendLine(String.Format("{{{0}}}", accReader.Header.FieldsNamesDefinitionLine));
                                    errInfo.AppendLine(String.Format("{{{0}}}", accReader.Header.FieldTypesDefinitionLine));
                                    errInfo.AppendLine(String.Format("{{{0}}}", String.Join("\t", CurrentLine)));

                                    MyApp.Logs.AppendAlert(errInfo.ToString());

                                }
                                else
                                {
                                    throw new Exception(String.Format("L'esportazione della riga n.{0} tramite la query '{1}' non è andata a buon fine a causa del seguente errore: {2}",
                                                                      accReader.CurrentFileLineIndex.ToString(), (sb == null) ? "<N\\D>" : sb.ToString(), ex.Message));
                                }


                            }

                    }

                    #endregion

                    //Aggiorno la barra di progresso
                    if (ProgressDelegate != null)
                    {
                        ExportStatuses status = ExportStatuses.LineInserting;
                        long currentLine = accReader.CurrentFileLineIndex;
                        ProgressDelegate.Invoke(ref status, ref currentLine, ref totalLinesCount);
                    }

                    //Incremento il counter degli identificativi
                    id++;
                }

            }
            catch (Exception ex)
            {

                //Aggiungo il messaggio dell'errore alla cronologia degli errori
                StringBuilder errInfo = new StringBuilder();
                errInfo.AppendLine("Si è verificato un errore imprevisto durante l'esportazione dei dati, di seguito i riferimenti: ");
                errInfo.AppendLine(String.Format("N. Riga: {0}", (accReader == null) ? "N\\D" : accReader.CurrentFileLineIndex.ToString()));
                errInfo.AppendLine(String.Format("Riga: {0}", (CurrentLine == null) ? "<N\\D>" : String.Join("\t", CurrentLine)));
                errInfo.AppendLine(String.Format("Query: {0}", (sb == null) ? "<N\\D>" : sb.ToString()));

                //Effettuo il log dell'errore
                MyApp.Logs.AppendError(errInfo.ToString(), ex);

                throw new Exception("Errore imprevisto durante l'inserimento dei dati: \r\n" + ex.Message);

            }
            finally
            {
                //Chiudo la connessione se per caso era rimasta aperta
                if ((Cnn != null))
                {
                    Cnn.Close();
                    Cnn = null;
                }
            }

        }

        /// <summary>
        /// Formatta il valore di un campo in un formato conforme al database di destinazione (SQL)
        /// emulando o traducendo sotto più uniforme i tipi di dati specifici qualora necessario.
        /// </summary>
        /// <param name="FieldDefinition"></param>
        /// <param name="AccFileValue"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        private string GetFieldValueInSqlFormat(DbFieldDefinition FieldDefinition, string AccFileValue)
        {
            System.Globalization.CultureInfo UsualCI = System.Globalization.CultureInfo.GetCultureInfo("it-IT");
            string VALUE = "null";
            string TO_PARSE = AccFileValue.Replace("\0", "").Replace("'", "''").Replace("|", "-");

            switch (FieldDefinition.ObretorFieldType)
            {

                case DbFieldDefinition.ObretorFieldTypes.NumericInteger:
                    TO_PARSE = TO_PARSE.Replace(".", ",");
                    if ((double.TryParse(TO_PARSE, NumberStyles.Number, UsualCI, out double tempInt)))
                        VALUE = tempInt.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    else
                        VALUE = "0";
                    break;

                case DbFieldDefinition.ObretorFieldTypes.NumericOneDecimal:
                    TO_PARSE = TO_PARSE.Replace(".", ",");
                    if ((double.TryParse(TO_PARSE, NumberStyles.Number, UsualCI, out double tempDouble1)))
                        VALUE = tempDouble1.ToString("##0.0", System.Globalization.CultureInfo.InvariantCulture);
                    else
                        VALUE = "0";
                    break;

                case DbFieldDefinition.ObretorFieldTypes.NumericTwoDecimal:
                    TO_PARSE = TO_PARSE.Replace(".", ",");
                    if ((double.TryParse(TO_PARSE, NumberStyles.Number, UsualCI, out double tempDouble2)))
                        VALUE = tempDouble2.ToString("##0.00", System.Globalization.CultureInfo.InvariantCulture);
                    else
                        VALUE = "0";
                    break;

                case DbFieldDefinition.ObretorFieldTypes.NumericThreeDecimal:
                    TO_PARSE = TO_PARSE.Replace(".", ",");
                    if ((double.TryParse(TO_PARSE, NumberStyles.Number, UsualCI, out double tempDouble3)))
                        VALUE = tempDouble3.ToString("##0.000", System.Globalization.CultureInfo.InvariantCulture);
                    else
                        VALUE = "0";
                    break;

                case DbFieldDefinition.ObretorFieldTypes.NumericFourDecimal:
                    TO_PARSE = TO_PARSE.Replace(".", ",");
                    if ((double.TryParse(TO_PARSE, NumberStyles.Number, UsualCI, out double tempDouble4)))
                        VALUE = tempDouble4.ToString("##0.0000", System.Globalization.CultureInfo.InvariantCulture);
                    else
                        VALUE = "0";
                    break;

                case DbFieldDefinition.ObretorFieldTypes.NumericFiveDecimal:
                    TO_PARSE = TO_PARSE.Replace(".", ",");
                    if ((double.TryParse(TO_PARSE, NumberStyles.Number, UsualCI, out double tempDouble5)))
                        VALUE = tempDouble5.ToString("##0.00000", System.Globalization.CultureInfo.InvariantCulture);
                    else
                        VALUE = "0";
                    break;

                case DbFieldDefinition.ObretorFieldTypes.NumericSixDecimal:
                    TO_PARSE = TO_PARSE.Replace(".", ",");
                    if ((double.TryParse(TO_PARSE, NumberStyles.Number, UsualCI, out double tempDouble6)))
                        VALUE = tempDouble6.ToString("##0.000000", System.Globalization.CultureInfo.InvariantCulture);
                    else
                        VALUE = "0";
                    break;

                case DbFieldDefinition.ObretorFieldTypes.NumericSevenDecimal:
                    TO_PARSE = TO_PARSE.Replace(".", ",");
                    if ((double.TryParse(TO_PARSE, NumberStyles.Number, UsualCI, out double tempDouble7)))
                        VALUE = tempDouble7.ToString("##0.0000000", System.Globalization.CultureInfo.InvariantCulture);
                    else
                        VALUE = "0";
                    break;

                case DbFieldDefinition.ObretorFieldTypes.NumericEightDecimal:
                    TO_PARSE = TO_PARSE.Replace(".", ",");
                    if ((double.TryParse(TO_PARSE, NumberStyles.Number, UsualCI, out double tempDouble8)))
                        VALUE = tempDouble8.ToString("##0.00000000", System.Globalization.CultureInfo.InvariantCulture);
                    else
                        VALUE = "0";
                    break;

                case DbFieldDefinition.ObretorFieldTypes.NumericDecimal:
                    TO_PARSE = TO_PARSE.Replace(".", ",");
                    if ((double.TryParse(TO_PARSE, NumberStyles.Number, UsualCI, out double tempDouble9)))
                        VALUE = tempDouble9.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    else
                        VALUE = "0";
                    break;

                case DbFieldDefinition.ObretorFieldTypes.StringType:
                    if (!String.IsNullOrEmpty(TO_PARSE))
                    {
                        if ((AccFileValue.Length > FieldDefinition.FieldLength))
                        {
                            TO_PARSE = AccFileValue.Substring(0, FieldDefinition.FieldLength);
                            TO_PARSE = TO_PARSE.Replace("\0", "").Replace("'", "''").Replace("|", "-");
                        }
                        VALUE = String.Format("'{0}'", TO_PARSE);
                    }
                    else
                    {
                        VALUE = "' '";
                    }
                    break;

                case DbFieldDefinition.ObretorFieldTypes.DateType:
                    string format;
                    if (TO_PARSE.Length != 8)
                        format = "dd\\/MM\\/yyyy";
                    else
                        format = "dd\\/MM\\/yy";

                    //Converto la stringa in data
                    if (DateTime.TryParseExact(TO_PARSE, format, UsualCI, System.Globalization.DateTimeStyles.None, out DateTime temp))
                    {
                        VALUE = temp.ToString("#yyyy\\-MM\\-dd#");
                    }
                    else
                    {
                        VALUE = "null";
                    }
                    break;

                default:
                    VALUE = "null";
                    break;
            }
            return VALUE;
        }

        /// <summary>
        /// Ottiene la modalita' dato messaggio in ingresso
        /// </summary>
        /// <returns>ExportModalities.Unknown se non riconosciuta</returns>
        public static ExportService.ExportModalities GetModality(string modality)
        {
            string uModality = modality.ToUpper();
            ExportModalities retMode;
            if (uModality == "ESP")
            {
                retMode = ExportService.ExportModalities.ExportESP;
            }
            else if (uModality == "BIG")
            {
                retMode = ExportService.ExportModalities.ExportBIG;
            }
            else if (uModality == "PRA")
            {
                retMode = ExportService.ExportModalities.ExportPRA;
            }
            else if (uModality == "TOP")
            {
                retMode = ExportService.ExportModalities.ExportTOP;
            }
            else
            {
                retMode = ExportService.ExportModalities.Unknown;
            }

            return retMode;
        }

        #endregion

        #region Enumeration
        /// <summary>
        /// Elenca gli stati attraversati dall'esportatore
        /// </summary>
        public enum ExportStatuses
        {
            /// <summary>
            /// Stato non ancora definito o sconosciuto.
            /// </summary>
            Unknown = -1,

            /// <summary>
            /// Intestazione del file in esame.
            /// </summary>
            HeaderInitialization = 1,

            /// <summary>
            /// Creazione del database.
            /// </summary>
            DatabaseCreation = 2,

            /// <summary>
            /// Inserimento delle linee nel database.
            /// </summary>
            LineInserting = 3,

            /// <summary>
            /// Compattazione del database esportato.
            /// </summary>
            DatabaseCompacting = 4,

            /// <summary>
            /// Visualizzazione statistiche di fine esportazione.
            /// </summary>
            ShowStatistics = 5

        }

        /// <summary>
        /// Elenca il tipo di esportazione che deve essere effettuata
        /// </summary>
        public enum ExportModalities
        {
            Unknown = -1,
            ExportESP = 1,
            ExportBIG = 2,
            ExportPRA = 3,
            ExportTOP = 4
        }
        #endregion
    }
}
