// Stand-in for the Jet database engine: each database is a SQLite file (Mono.Data.Sqlite).
// This part turns Jet paths, connection strings and SQL into SQLite's.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace JetEngine
{
    internal static class JetSql
    {
        /// <summary>
        /// A Windows path as the program builds it, with this machine's separator
        /// </summary>
        public static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Opens the database named by "Data Source=" in a Jet connection string
        /// </summary>
        public static SqliteConnection OpenConnectionString(string connectionString)
        {
            Match source = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            if (!source.Success) throw new ArgumentException("Data Source mancante: " + connectionString);
            return Open(source.Groups[1].Value.Trim(), true);
        }

        public static SqliteConnection Open(string path, bool mustExist)
        {
            string local = LocalPath(path);
            if (mustExist && !File.Exists(local)) throw new FileNotFoundException("Impossibile trovare il file " + path, path);
            SqliteConnection connection = new SqliteConnection("Data Source=" + local);
            connection.Open();
            return connection;
        }

        public static int Execute(SqliteConnection connection, string jetSql)
        {
            using (SqliteCommand command = new SqliteCommand(Translate(jetSql), connection))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Jet SQL to SQLite: #yyyy-MM-dd# date literals become text, the type "string" becomes
        /// TEXT; quoted text and [bracketed names] stay as they are
        /// </summary>
        public static string Translate(string jetSql)
        {
            StringBuilder result = new StringBuilder();
            int i = 0;
            while (i < jetSql.Length)
            {
                char c = jetSql[i];
                int end;
                if (c == '[')
                {
                    end = jetSql.IndexOf(']', i);
                    if (end < 0) end = jetSql.Length - 1;
                    result.Append(jetSql, i, end - i + 1);
                    i = end + 1;
                }
                else if (c == '\'')
                {
                    // '' inside quoted text is a quote, not the end
                    end = i + 1;
                    while (end < jetSql.Length && !(jetSql[end] == '\'' && (end + 1 == jetSql.Length || jetSql[end + 1] != '\'')))
                        end += jetSql[end] == '\'' ? 2 : 1;
                    end = Math.Min(end, jetSql.Length - 1);
                    result.Append(jetSql, i, end - i + 1);
                    i = end + 1;
                }
                else if (c == '#' && (end = jetSql.IndexOf('#', i + 1)) > 0)
                {
                    result.Append('\'').Append(jetSql, i + 1, end - i - 1).Append('\'');
                    i = end + 1;
                }
                else if (char.IsLetter(c))
                {
                    end = i;
                    while (end < jetSql.Length && (char.IsLetterOrDigit(jetSql[end]) || jetSql[end] == '_')) end++;
                    string word = jetSql.Substring(i, end - i);
                    result.Append(string.Equals(word, "string", StringComparison.OrdinalIgnoreCase) ? "TEXT" : word);
                    i = end;
                }
                else
                {
                    result.Append(c);
                    i++;
                }
            }
            return result.ToString();
        }
    }
}
