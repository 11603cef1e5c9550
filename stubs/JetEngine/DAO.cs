// Stand-in for the Jet database engine's DAO library: each database is a SQLite file
// (Mono.Data.Sqlite). Only the members that ExpoAcc calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetEngine;
using Mono.Data.Sqlite;

namespace DAO
{
    public enum DataTypeEnum { dbLong = 4, dbDouble = 7, dbDate = 8, dbText = 10 }

    public enum WorkspaceTypeEnum { dbUseJet = 2 }

    public enum DatabaseTypeEnum { dbEncrypt = 2 }

    public enum FieldAttributeEnum { dbAutoIncrField = 16 }

    public class DBEngine
    {
        /// <summary>
        /// This stub ignores all four arguments, which DAO uses to create a Jet workspace for the
        /// given user.
        /// </summary>
        public Workspace CreateWorkspace(string Name, string UserName, string Password, WorkspaceTypeEnum UseType)
        {
            return new Workspace();
        }

        /// <summary>
        /// Writes a compacted copy of the database; the destination must not exist
        /// </summary>
        public void CompactDatabase(string SrcName, string DstName, object DstLocale, object Options, object SrcLocale)
        {
            if (File.Exists(JetSql.LocalPath(DstName))) throw new IOException("Il database " + DstName + " esiste già");
            using (SqliteConnection connection = JetSql.Open(SrcName, true))
            using (SqliteCommand command = new SqliteCommand("VACUUM INTO @destination", connection))
            {
                command.Parameters.AddWithValue("@destination", JetSql.LocalPath(DstName));
                command.ExecuteNonQuery();
            }
        }
    }

    public class DBEngineClass : DBEngine
    {
    }

    public class Workspace
    {
        /// <summary>
        /// Fails when the file exists
        /// </summary>
        public Database CreateDatabase(string Name, string Locale, object Option)
        {
            // Locale and Option are ignored in this stub, while DAO uses them for the new
            // database's collation and its encryption or version.
            if (File.Exists(JetSql.LocalPath(Name))) throw new IOException("Il database " + Name + " esiste già");
            return new Database(Name, JetSql.Open(Name, false));
        }

        /// <summary>
        /// Fails when the file does not exist
        /// </summary>
        public Database OpenDatabase(string Name, object Options, object ReadOnly, object Connect)
        {
            // Options, ReadOnly and Connect are ignored here, so a database is never opened
            // exclusively or read-only, unlike in DAO.
            return new Database(Name, JetSql.Open(Name, true));
        }

        /// <summary>
        /// Does nothing in this stub. DAO's Workspace.Close also closes the databases open in the
        /// workspace.
        /// </summary>
        public void Close()
        {
        }
    }

    public class Database
    {
        private readonly SqliteConnection _Connection;

        internal Database(string name, SqliteConnection connection)
        {
            Name = name;
            _Connection = connection;
            TableDefs = new TableDefs(this);
        }

        public string Name { get; }

        public TableDefs TableDefs { get; }

        internal SqliteConnection Connection => _Connection;

        /// <summary>
        /// Attributes, SourceTableName and Connect are ignored here, so no linked table can be
        /// made, unlike in DAO.
        /// </summary>
        public TableDef CreateTableDef(string Name, object Attributes, object SourceTableName, object Connect)
        {
            return new TableDef(Name);
        }

        public void Close()
        {
            _Connection.Close();
            _Connection.Dispose();
        }
    }

    public class TableDefs
    {
        private readonly Database _Database;

        internal TableDefs(Database database)
        {
            _Database = database;
        }

        private List<string> Names()
        {
            List<string> names = new List<string>();
            using (SqliteCommand command = new SqliteCommand("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' ORDER BY name", _Database.Connection))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read()) names.Add(reader.GetString(0));
            }
            return names;
        }

        public int Count => Names().Count;

        public TableDef this[int Item] => new TableDef(Names()[Item]);

        public void Delete(string Name)
        {
            JetSql.Execute(_Database.Connection, string.Format("DROP TABLE [{0}]", Name));
        }

        /// <summary>
        /// Creates the table with its columns and its indexes; fails, as SQLite does, when the table
        /// exists or an index names a column that the table lacks
        /// </summary>
        public void Append(TableDef Object)
        {
            using (SqliteTransaction transaction = _Database.Connection.BeginTransaction())
            {
                JetSql.Execute(_Database.Connection, string.Format("CREATE TABLE [{0}] ({1})", Object.Name, string.Join(", ", Object.Fields.Items.Select(f => f.Declaration()))));
                foreach (Index index in Object.Indexes.Items.Where(i => !i.IsAutoIncrementKey(Object)))
                {
                    JetSql.Execute(_Database.Connection, string.Format("CREATE {0}INDEX [{1}] ON [{2}] ({3})", index.Primary ? "UNIQUE " : "", index.Name, Object.Name, string.Join(", ", index.Fields.Items.Select(f => "[" + f.Name + "]"))));
                }
                transaction.Commit();
            }
        }
    }

    public class TableDef
    {
        internal TableDef(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Fields Fields { get; } = new Fields();

        public Indexes Indexes { get; } = new Indexes();

        public Field CreateField(string Name, DataTypeEnum Type, object Size = null)
        {
            return new Field(Name, Type, Size is int size ? size : 0);
        }

        public Index CreateIndex(string Name)
        {
            return new Index(Name);
        }
    }

    public class Field
    {
        internal Field(string name, DataTypeEnum type, int size)
        {
            Name = name;
            Type = type;
            Size = size;
        }

        public string Name { get; }

        public DataTypeEnum Type { get; }

        public int Size { get; }

        public int Attributes { get; set; }

        internal bool IsAutoIncrement => (Attributes & (int)FieldAttributeEnum.dbAutoIncrField) != 0;

        internal string Declaration()
        {
            if (IsAutoIncrement) return string.Format("[{0}] INTEGER PRIMARY KEY AUTOINCREMENT", Name);
            switch (Type)
            {
                case DataTypeEnum.dbLong: return string.Format("[{0}] INTEGER", Name);
                case DataTypeEnum.dbDouble: return string.Format("[{0}] DOUBLE", Name);
                case DataTypeEnum.dbDate: return string.Format("[{0}] DATETIME", Name);
                default: return string.Format("[{0}] TEXT({1})", Name, Size > 0 ? Size : 255);
            }
        }
    }

    public class Fields
    {
        internal List<Field> Items { get; } = new List<Field>();

        public Field this[int Item] => Items[Item];

        public void Append(Field Object)
        {
            Items.Add(Object);
        }
    }

    public class Index
    {
        internal Index(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Primary { get; set; }

        public Fields Fields { get; } = new Fields();

        public Field CreateField(string Name)
        {
            return new Field(Name, DataTypeEnum.dbText, 0);
        }

        /// <summary>
        /// The primary key on the auto-increment column is the column's own
        /// </summary>
        internal bool IsAutoIncrementKey(TableDef table)
        {
            return Primary && Fields.Items.Count == 1 && table.Fields.Items.Any(f => f.IsAutoIncrement && string.Equals(f.Name, Fields.Items[0].Name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class Indexes
    {
        internal List<Index> Items { get; } = new List<Index>();

        public void Append(Index Object)
        {
            Items.Add(Object);
        }

        /// <summary>
        /// Empty in this stub, where DAO rereads the collection from the database.
        /// </summary>
        public void Refresh()
        {
        }
    }
}
