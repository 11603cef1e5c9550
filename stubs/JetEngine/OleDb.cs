// Stand-in for the Jet OLE DB provider behind System.Data.OleDb: each database is a SQLite file
// (Mono.Data.Sqlite). Only the members that ExpoAcc calls are here.
using JetEngine;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        private readonly string _ConnectionString;

        public OleDbConnection(string connectionString)
        {
            _ConnectionString = connectionString;
        }

        internal SqliteConnection SqliteConnection { get; private set; }

        public void Open()
        {
            // This stub reads only the Data Source key and ignores Provider and every other key. A
            // missing file throws FileNotFoundException here, while the Jet provider raises an
            // OleDbException.
            SqliteConnection = JetSql.OpenConnectionString(_ConnectionString);
        }

        public void Close()
        {
            if (SqliteConnection == null) return;
            SqliteConnection.Close();
            SqliteConnection.Dispose();
            SqliteConnection = null;
        }
    }

    public class OleDbCommand : System.ComponentModel.Component
    {
        private readonly string _CommandText;

        /// <summary>
        /// This constructor leaves the command text null, and this stub has no CommandText property
        /// to set it afterwards, unlike the OleDbCommand of System.Data.
        /// </summary>
        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            _CommandText = cmdText;
            Connection = connection;
        }

        public OleDbConnection Connection { get; set; }

        public int ExecuteNonQuery()
        {
            return JetSql.Execute(Connection.SqliteConnection, _CommandText);
        }
    }
}
