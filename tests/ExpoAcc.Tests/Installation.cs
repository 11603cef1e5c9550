using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExpoAcc.Tests
{
    /// <summary>
    /// A fresh copy of the built program in the layout it expects: Root/app holds ExpoAcc.exe,
    /// the build's sibling folders (Temp, temp) beside it. The program is started as a user would.
    /// </summary>
    internal sealed class Installation : IDisposable
    {
        public static readonly string RepoRoot = FindRepoRoot();

        public readonly string Root = Path.Combine(Path.GetTempPath(), "expoacc-" + Guid.NewGuid().ToString("N"));

        public string AppDir => Path.Combine(Root, "app");

        public string TempDir => Path.Combine(Root, "Temp");

        public Installation(bool withTempFolder = true)
        {
            string build = Path.Combine(RepoRoot, "ExpoAcc", "bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net48");
            Directory.CreateDirectory(AppDir);
            foreach (string file in Directory.GetFiles(build))
                File.Copy(file, Path.Combine(AppDir, Path.GetFileName(file)));
            if (withTempFolder)
                foreach (string folder in Directory.GetDirectories(Path.GetDirectoryName(build)).Where(f => Path.GetFileName(f) != "net48"))
                    Directory.CreateDirectory(Path.Combine(Root, Path.GetFileName(folder)));
        }

        private static string FindRepoRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "ExpoAcc.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>
        /// Copies a sample ACC file that ships with the program into the installation's root
        /// </summary>
        public string Sample(string name)
        {
            string path = Path.Combine(Root, name);
            File.Copy(Path.Combine(RepoRoot, "ExpoAcc", "samples", name), path);
            return path;
        }

        /// <summary>
        /// Writes an ACC file: names line, type-marker line, data lines, tab-separated
        /// </summary>
        public string Acc(string name, params string[] lines)
        {
            string path = Path.Combine(Root, name);
            File.WriteAllText(path, string.Join("\r\n", lines.Select(l => l.Replace('|', '\t'))) + "\r\n");
            return path;
        }

        public void Ini(string name, string text)
        {
            File.WriteAllText(Path.Combine(AppDir, name), text);
        }

        public void CopyStub(string name)
        {
            File.Copy(Path.Combine(RepoRoot, "stubs", name), Path.Combine(AppDir, name));
        }

        public Process Start(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(AppDir, "ExpoAcc.exe") + " " + arguments);
            // Its output is not read: a pending read on a closed pipe of a disposed process can take
            // bytes from whatever file reuses that descriptor (Mono), and File.Copy then spins.
            info.UseShellExecute = false;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The program's application data folder (ApplicationData) stays inside the installation
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Root, "config");
            info.EnvironmentVariables["PATH"] = Path.Combine(RepoRoot, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            return Process.Start(info);
        }

        /// <summary>
        /// Starts the program and waits for it to end
        /// </summary>
        public void Run(string arguments)
        {
            using (Process process = Start(arguments))
            {
                Assert.True(process.WaitForExit(120000), "ExpoAcc did not end: " + arguments);
            }
        }

        public string Log => File.ReadAllText(Path.Combine(AppDir, "Log", "Tools", "ExpoAccess.log"));

        /// <summary>
        /// Rows of a query on a database that the program wrote, their values joined by '|'
        /// </summary>
        public static List<string> Query(string database, string sql)
        {
            List<string> rows = new List<string>();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + database))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i) is DateTime date ? date.ToString("yyyy-MM-dd") : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
                }
            }
            return rows;
        }

        public static List<string> Indexes(string database)
        {
            return Query(database, "SELECT name FROM sqlite_master WHERE type = 'index' AND name NOT LIKE 'sqlite%' ORDER BY name");
        }

        /// <summary>
        /// Runs xdotool against the X display of the tests
        /// </summary>
        public static string Xdo(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
