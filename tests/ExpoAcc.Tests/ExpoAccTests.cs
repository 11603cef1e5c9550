/*
 * These tests run ExpoAcc.exe as a separate process through the Installation helper, which gives
 * each test its own AppDir, TempDir and Root. They then check the databases, logs, command files
 * and zip files the program leaves behind. Installation.Query and Installation.Indexes read the
 * resulting SQLite databases. Interactive runs drive the program's windows with Installation.Xdo,
 * whose arguments are in xdotool command syntax, and read the clipboard through ReadClipboard.
 * Tests that start a process must stop it or wait for its exit before the Installation is
 * disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ExpoAcc.Tests
{
    /// <summary>
    /// The program's jobs, each run by starting ExpoAcc.exe as a user would.
    /// </summary>
    public class ExpoAccTests
    {
        [Fact]
        public void GenericExportWritesTheDatabaseWithItsIndexesAndStartsTheStatistics()
        {
            using (Installation app = new Installation())
            {
                // The statistics program is a copy of the test stub. A STATISTICHE.log that holds
                // its name is the proof that it was started.
                app.CopyStub("STATISTICHE.EXE");
                string input = app.Sample("big.acc");

                app.Run("BIG " + input);

                string database = Path.Combine(app.AppDir, "BIG1.MDB");
                // The rows keep the apostrophe in L'ANNA, write numbers with a point and dates as
                // yyyy-MM-dd text.
                Assert.Equal(new[] { "1|C0001|ROSSI MARIO|A1|N|1234.5|2024-01-31", "2|C0002|BIANCHI L'ANNA|B2|S|10|2024-02-15" }, Installation.Query(database, "SELECT * FROM OBRETOR"));
                Assert.Equal(new[] { "ind_stat_web1", "ind_stat_web2", "ind_stat_web3", "ind_stat_web4" }, Installation.Indexes(database));
                // Besides the database beside the program, a copy named BIG1.MDB must also remain
                // in TempDir.
                Assert.True(File.Exists(Path.Combine(app.TempDir, "BIG1.MDB")));
                Assert.Equal("STATISTICHE.EXE", File.ReadAllText(Path.Combine(app.AppDir, "STATISTICHE.log")).Trim());
            }
        }

        [Fact]
        public void GenericExportWritesACommandForArtInsteadOfStartingTheStatistics()
        {
            using (Installation app = new Installation())
            {
                app.CopyStub("STATISTICHE.EXE");
                // With lanciaStatisticheConART the program writes a command file and starts
                // nothing, so no log appears.
                app.Ini("expoacc.ini", "[altro]\r\nlanciaStatisticheConART=si\r\n");

                app.Run("BIG " + app.Sample("big.acc"));

                string command = Path.Combine(app.Root, "config", "Braranex", "Obretor", "RemoteTasks", "Client", "CommandsToRun", "Statistiche_big.cmd");
                // Backslashes are turned into this machine's separator, so the path compares equal
                // to Path.Combine's result.
                Assert.Equal(Path.Combine(app.AppDir, "STATISTICHE.EXE"), File.ReadAllText(command).Replace('\\', '/'));
                Assert.False(File.Exists(Path.Combine(app.AppDir, "STATISTICHE.log")));
            }
        }

        [Theory]
        [InlineData("ESP", "esp.acc", 14, 1)]
        [InlineData("PRA", "pra.acc", 6, 2)]
        [InlineData("TOP", "top.acc", 1, 3)]
        public void CommandLineExportNamesTheDatabaseAfterTheInputAndAddsTheTypeIndexes(string type, string sample, int indexes, int rows)
        {
            using (Installation app = new Installation())
            {
                // With the first argument NO, the database takes the input's own name in
                // lower-case .mdb instead of BIG1.MDB. Each type brings its own number of indexes,
                // and no statistics are started.
                app.Run("NO " + type + " " + app.Sample(sample));

                string database = Path.Combine(app.AppDir, Path.GetFileNameWithoutExtension(sample) + ".mdb");
                Assert.Equal(indexes, Installation.Indexes(database).Count);
                Assert.Equal(rows, Installation.Query(database, "SELECT * FROM OBRETOR").Count);
                Assert.False(File.Exists(Path.Combine(app.AppDir, "STATISTICHE.log")));
            }
        }

        [Fact]
        public void TopExportAddsTheServiziTableWithDistinctServices()
        {
            using (Installation app = new Installation())
            {
                app.Run("NO TOP " + app.Sample("top.acc"));

                string database = Path.Combine(app.AppDir, "top.mdb");
                // Each service appears once, which shows the Servizi table holds distinct values.
                Assert.Equal(new[] { "SRV1|DES1|OPE1", "SRV2|DES2|OPE2" }, Installation.Query(database, "SELECT Servizio, Descrizione, Operatore FROM Servizi ORDER BY Servizio"));
            }
        }

        [Fact]
        public void ValuesAreWrittenWithTheDecimalsOfTheirMarkers()
        {
            using (Installation app = new Installation())
            {
                // A control line after the data is no row
                string input = app.Acc("dec.acc", "UNO|OTTO|NOVE|INTERO|DATA|BREVE|TESTO|", "1|8|9|0|D|D|AAA|Z", "2,25|1,123456789|3,5|7|31/12/2023|05/06/24|ABCDE", "@OBRETOR=FINE");

                app.Run("NO BIL " + input);

                Assert.Equal(new[] { "2.3|1.12345679|3.5|7|2023-12-31|2024-06-05|ABC" }, Installation.Query(Path.Combine(app.AppDir, "dec.mdb"), "SELECT UNO, OTTO, NOVE, INTERO, DATA, BREVE, TESTO FROM OBRETOR"));
            }
        }

        [Fact]
        public void IniSettingsAddIndexesAndTurnCompactionOff()
        {
            using (Installation app = new Installation())
            {
                // The value SI in upper case must still turn compaction off. Two fields in
                // campiAggiuntiPRA give two added indexes, numbered from 0.
                app.Ini("expoacc.ini", "[MDB]\r\nnocompressione = SI\r\n[indici]\r\ncampiAggiuntiPRA=Pratiche;rag1\r\n");

                app.Run("NO PRA " + app.Sample("pra.acc"));

                string database = Path.Combine(app.AppDir, "pra.mdb");
                Assert.Contains("ind_agg_web0", Installation.Indexes(database));
                Assert.Contains("ind_agg_web1", Installation.Indexes(database));
                // With compaction off, the final database must match the copy in TempDir byte for
                // byte.
                Assert.Equal(File.ReadAllBytes(Path.Combine(app.TempDir, "pra.mdb")), File.ReadAllBytes(database));
            }
        }

        [Fact]
        public void InvalidRowsAreSkippedOnlyWhenTheIniSaysSo()
        {
            string[] lines = { "COD|NOME|", "AAA|AAAAA|Z", "A1|UNO", "A2", "A3|TRE" };
            using (Installation app = new Installation())
            {
                app.Ini("expoacc.ini", "[altro]\r\nignoraRigheACCNonValide=si\r\n");

                app.Run("NO BIL " + app.Acc("righe.acc", lines));

                Assert.Equal(new[] { "A1", "A3" }, Installation.Query(Path.Combine(app.AppDir, "righe.mdb"), "SELECT COD FROM OBRETOR"));
                Assert.Contains("non è valida ed è stata ignorata", app.Log);
            }
            using (Installation app = new Installation())
            {
                app.Run("NO BIL " + app.Acc("righe.acc", lines));

                // Without the INI setting, a single invalid row stops the export: no database is
                // written, and the log names the line.
                Assert.False(File.Exists(Path.Combine(app.AppDir, "righe.mdb")));
                Assert.Contains("La riga 4 non è valida", app.Log);
            }
        }

        [Fact]
        public void InvalidHeaderFailsTheExport()
        {
            using (Installation app = new Installation())
            {
                // The marker for the second column is empty, and the message reports that column
                // as '1'.
                app.Run("NO BIL " + app.Acc("testata.acc", "COD|NOME|", "AAA||Z", "A1|UNO"));

                Assert.False(File.Exists(Path.Combine(app.AppDir, "testata.mdb")));
                Assert.Contains("Il tipo della colonna '1' non è valido", app.Log);
            }
        }

        [Fact]
        public void ExportFailsWhenTheDatabaseCannotBeWrittenBesideTheProgram()
        {
            using (Installation app = new Installation())
            {
                // A folder stands where the database goes
                Directory.CreateDirectory(Path.Combine(app.AppDir, "big.mdb"));

                app.Run("NO BIG " + app.Sample("big.acc"));

                Assert.Contains("ExportWorker_RunWorkerCompleted", app.Log);
            }
        }

        [Fact]
        public void MissingInputFileEndsTheProgramWithoutDatabase()
        {
            using (Installation app = new Installation())
            {
                app.Run("NO BIG " + Path.Combine(app.Root, "manca.acc"));

                Assert.Contains("FileNotFoundException", app.Log);
                // A missing input must not leave any file in TempDir.
                Assert.Empty(Directory.GetFiles(app.TempDir));
            }
        }

        [Fact]
        public void WrongArgumentCountShowsTheInvalidParametersMessage()
        {
            // A single argument is the wrong count, so the program shows a message window and
            // keeps running. Search --sync waits for that window to appear.
            using (Installation app = new Installation())
            using (Process process = app.Start("BIG"))
            {
                string window = Installation.Xdo("search --sync --name ^Expo.Access$");

                Assert.NotEmpty(window);
                Assert.False(process.HasExited);
                process.Kill();
                // The process is killed, since the message would otherwise wait for a user. The
                // empty TempDir shows no export started.
                Assert.Empty(Directory.GetFiles(app.TempDir));
            }
        }

        [Fact]
        public void NetworkExportRebuildsOrAppendsTheDatabaseInTemp()
        {
            using (Installation app = new Installation())
            {
                string input = app.Sample("big.acc");
                string database = Path.Combine(app.TempDir, "BIG1.MDB");

                // With the extra arguments S and x, the database is written only to TempDir, with
                // ID and cod cli columns.
                app.Run("BIG " + input + " S x");

                Assert.Equal(new[] { "1|C0001", "2|C0002" }, Installation.Query(database, "SELECT ID, [cod cli] FROM OBRETOR"));
                Assert.False(File.Exists(Path.Combine(app.AppDir, "BIG1.MDB")));

                File.Delete(database);
                // A fresh database with an unrelated table, plus an empty BIG1.mdb beside the
                // program, set up the second run.
                Installation.Query(database, "CREATE TABLE periodo (inizio TEXT)");
                File.WriteAllText(Path.Combine(app.AppDir, "BIG1.mdb"), "");

                app.Run("BIG " + input + " I x");

                // After the run with I, only the OBRETOR table remains, and its rows lack the ID
                // column.
                Assert.Equal(new[] { "OBRETOR" }, Installation.Query(database, "SELECT name FROM sqlite_master WHERE type = 'table'"));
                Assert.Equal(new[] { "C0001|ROSSI MARIO|A1|N|1234.5|2024-01-31", "C0002|BIANCHI L'ANNA|B2|S|10|2024-02-15" }, Installation.Query(database, "SELECT * FROM OBRETOR"));
            }
        }

        [Fact]
        public void InteractiveExportSavesWhereTheSaveDialogSays()
        {
            using (Installation app = new Installation())
            {
                app.CopyStub("STATISTICHE.EXE");
                using (Process process = app.Start("I " + app.Sample("big.acc")))
                {
                    Installation.Xdo("search --sync --name ^Selezionare.il.nome");
                    // The pauses let the dialog finish drawing and moving before its geometry is
                    // read.
                    Thread.Sleep(1000);
                    string window = Installation.Xdo("search --name ^Selezionare.il.nome").Split('\n')[0];
                    Installation.Xdo("windowmove " + window + " 0 0");
                    Thread.Sleep(500);
                    // The geometry line has the form WIDTHxHEIGHT, so the part after 'x' is the
                    // window height.
                    int height = int.Parse(Installation.Xdo("getwindowgeometry " + window).Split('x')[1]);
                    // The click lands 200 pixels from the left and 55 pixels above the bottom edge
                    // of the dialog, which sits at the screen origin after the move.
                    Installation.Xdo("mousemove 200 " + (height - 55) + " click 1");
                    Thread.Sleep(300);
                    Installation.Xdo("type --delay 30 scelto");
                    Installation.Xdo("key Return");
                    Assert.True(process.WaitForExit(60000));
                }

                // The typed name "scelto" produces scelto.mdb in Root/temp holding both rows of
                // big.acc.
                Assert.Equal(2, Installation.Query(Path.Combine(app.Root, "temp", "scelto.mdb"), "SELECT * FROM OBRETOR").Count);
            }
        }

        [Fact]
        public void TerminalInputGoesAsZipAnnouncedOnTheClipboardAndIsDeletedOnConfirmation()
        {
            using (Installation app = new Installation())
            {
                string zips = Directory.CreateDirectory(Path.Combine(app.Root, "zip")).FullName;
                // PathFile is the local folder for the zip, and PathFileRemoto is the address
                // announced for it.
                app.Ini("terminal.ini", "[PATH]\r\nPathFile=" + zips + "\r\nPathFileRemoto=http://terminale/file\r\n");
                // The first line @OBRETOR=LOCALE is what sends this input through the terminal
                // route.
                string input = app.Acc("term.acc", "@OBRETOR=LOCALE", "COD|NOME|", "AAA|AAAAA|Z", "A1|UNO");
                string zip = Path.Combine(zips, "term.zip");

                using (Process process = app.Start("BIG " + input))
                {
                    string announced = null;
                    // The clipboard is polled once a second for up to 60 seconds until the
                    // announcement appears.
                    for (int i = 0; i < 60 && announced != "@FILE=http://terminale/file/term.zip"; i++)
                    {
                        Thread.Sleep(1000);
                        announced = ReadClipboard();
                    }
                    Assert.Equal("@FILE=http://terminale/file/term.zip", announced);
                    using (ZipArchive archive = ZipFile.OpenRead(zip))
                    {
                        // The archive holds the input under the name term.acc.tmp.
                        Assert.Equal("term.acc.tmp", archive.Entries[0].Name);
                    }

                    Thread confirmation = new Thread(() =>
                    {
                        // Clipboard.SetText needs an STA thread, which is why this work runs on
                        // its own thread. The loop keeps that thread pumping messages until the
                        // program exits, so the text stays available to the program on the
                        // clipboard.
                        Clipboard.SetText("@OBRETOR=OK");
                        while (!process.HasExited)
                        {
                            Application.DoEvents();
                            Thread.Sleep(50);
                        }
                    });
                    confirmation.SetApartmentState(ApartmentState.STA);
                    confirmation.Start();
                    Assert.True(process.WaitForExit(30000));
                    confirmation.Join();
                }

                // The confirmation must make the program delete the zip before it exits.
                Assert.False(File.Exists(zip));
            }
        }

        [Fact]
        public void LogsAreWrittenOnlyWhenTheTempFolderExists()
        {
            // Without a temp folder the export runs, but no Log folder is created beside the
            // program.
            using (Installation app = new Installation(withTempFolder: false))
            {
                app.Run("NO BIG " + app.Sample("big.acc"));

                Assert.False(Directory.Exists(Path.Combine(app.AppDir, "Log")));
            }
        }

        private static string ReadClipboard()
        {
            // Standard output is read to the end before WaitForExit, so a full pipe cannot block
            // xclip.
            ProcessStartInfo info = new ProcessStartInfo("xclip", "-o -selection clipboard") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }
    }
}
