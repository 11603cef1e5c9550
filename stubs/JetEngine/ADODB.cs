// Stand-in for the Jet database engine's ADO library (ADODB): each database is a SQLite file
// (Mono.Data.Sqlite). Only the members that ExpoAcc calls are here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JetEngine;
using Mono.Data.Sqlite;

namespace ADODB
{
    public enum CursorTypeEnum { adOpenStatic = 3 }

    public enum LockTypeEnum { adLockOptimistic = 3 }

    public class Connection
    {
        internal SqliteConnection SqliteConnection { get; private set; }

        /// <summary>
        /// This stub ignores UserID, Password and Options, which ADO passes to the provider when it
        /// opens the connection.
        /// </summary>
        public void Open(string ConnectionString, string UserID, string Password, int Options)
        {
            SqliteConnection = JetSql.OpenConnectionString(ConnectionString);
        }

        public Recordset Execute(string CommandText, out object RecordsAffected, int Options)
        {
            RecordsAffected = JetSql.Execute(SqliteConnection, CommandText);
            // Returns null in this stub. ADO's Execute always returns a Recordset, which is closed
            // for commands that give no rows.
            return null;
        }

        public void Close()
        {
            if (SqliteConnection == null) return;
            SqliteConnection.Close();
            SqliteConnection.Dispose();
            SqliteConnection = null;
        }
    }

    public class ConnectionClass : Connection
    {
    }

    /// <summary>
    /// A static cursor: the rows of the query are read when it opens. A row begun with AddNew is
    /// stored into the query's table by MoveNext.
    /// </summary>
    public class Recordset
    {
        private Connection _Connection;
        private string _TableName;
        private List<string> _Columns = new List<string>();
        private List<object[]> _Rows = new List<object[]>();
        private int _Position;
        private object[] _NewRow;

        public void Open(string Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options = -1)
        {
            _Connection = (Connection)ActiveConnection;
            _TableName = Regex.Match(Source, @"\bfrom\s+(\[[^\]]+\]|\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
            using (SqliteCommand command = new SqliteCommand(JetSql.Translate(Source), _Connection.SqliteConnection))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                _Columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    _Rows.Add(row);
                }
            }
            _Position = 0;
        }

        public int RecordCount => _Rows.Count;

        public Fields Fields => new Fields(this);

        public void AddNew()
        {
            _NewRow = new object[_Columns.Count];
        }

        public void MoveNext()
        {
            if (_NewRow != null)
            {
                using (SqliteCommand command = new SqliteCommand(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", _TableName,
                    string.Join(", ", _Columns.Select(c => "[" + c + "]")), string.Join(", ", _Columns.Select((c, i) => "@p" + i))), _Connection.SqliteConnection))
                {
                    for (int i = 0; i < _Columns.Count; i++) command.Parameters.AddWithValue("@p" + i, _NewRow[i] ?? DBNull.Value);
                    command.ExecuteNonQuery();
                }
                _Rows.Add(_NewRow);
                _NewRow = null;
            }
            _Position++;
        }

        internal int ColumnIndex(string name)
        {
            int index = _Columns.FindIndex(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
            // An unknown field name throws ArgumentException in this stub, where ADO raises a COM
            // error because the item cannot be found.
            if (index < 0) throw new ArgumentException("Il campo '" + name + "' non esiste");
            return index;
        }

        internal object[] CurrentRow => _NewRow ?? (_Position < _Rows.Count ? _Rows[_Position] : throw new InvalidOperationException("Nessun record corrente"));
    }

    public class RecordsetClass : Recordset
    {
    }

    public class Fields
    {
        private readonly Recordset _Recordset;

        internal Fields(Recordset recordset)
        {
            _Recordset = recordset;
        }

        public Field this[string Index] => new Field(_Recordset, _Recordset.ColumnIndex(Index));
    }

    public class Field
    {
        private readonly Recordset _Recordset;
        private readonly int _Index;

        internal Field(Recordset recordset, int index)
        {
            _Recordset = recordset;
            _Index = index;
        }

        public object Value
        {
            get { return _Recordset.CurrentRow[_Index]; }
            set { _Recordset.CurrentRow[_Index] = value; }
        }
    }
}
