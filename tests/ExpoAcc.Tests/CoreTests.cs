/*
 * These xUnit tests exercise the SDK helpers that ExpoAcc uses: paths, INI files, directories and
 * files, numbers, object copying, arrays and strings, processes, the registry, HTTP checks, IBAN
 * and mail validation, and the logging services. Each test gets a fresh temporary folder from the
 * field initializer, and Dispose removes that folder. FileIn writes small files into it. The tests
 * share no other state. Their only order constraint is inside the logging and HTTP tests, where
 * later asserts depend on files or requests produced by the earlier calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Obretor.Net.Tools.SDK.Core;
using Obretor.Net.Tools.SDK.Core.Configuration;
using Obretor.Net.Tools.SDK.Core.ExtensionMethods;
using Obretor.Net.Tools.SDK.Core.Financials;
using Obretor.Net.Tools.SDK.Core.Logging;
using Obretor.Net.Tools.SDK.Core.MailServices;
using Xunit;

namespace ExpoAcc.Tests
{
    /// <summary>
    /// The class mixes a const, a property and a public field, so the copy tests can tell which
    /// member kinds each helper takes: CopyPropertiesTo leaves Eta at 0, while CopyMembersTo copies
    /// it.
    /// </summary>
    [Serializable]
    public class Persona
    {
        public const string Tipo = "persona";
        public string Nome { get; set; }
        public int Eta;
    }

    public class CoreTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own uniquely named
        /// folder under the system temp path and cannot see another test's files.
        /// </summary>
        private readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // The delete is recursive, so it also removes subfolders the tests create, such as
            // src, dst, csv and roll.
            Directory.Delete(Folder, true);
        }

        private string FileIn(string name, string text = "x")
        {
            // An existing file of the same name is overwritten. The default text "x" only makes
            // the file non-empty.
            string path = Path.Combine(Folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void CombineWinPathJoinsThePartsWithOneBackslash()
        {
            // A trailing backslash on the first part and a leading one on the second must merge
            // into one separator.
            Assert.Equal(@"C:\dati\Log\Tools", PathsUtils.CombineWinPath(@"C:\dati\", @"\Log\Tools"));
            // The array overload must also accept a forward slash ("b/") and still produce
            // backslashes only.
            Assert.Equal(@"C:\a\b\c.mdb", PathsUtils.CombineWinPath(new[] { @"C:\a", "b/", "c.mdb" }));
            Assert.Equal("http://host/share/f.zip", PathsUtils.CombineUrl("http://host/share/", "f.zip"));
        }

        [Fact]
        public void IniFileReadsValuesInAnyLetterCaseAndGivesTheDefaultOtherwise()
        {
            // The content has a full-line comment, a section, and a value followed by an inline
            // comment after spaces.
            string path = FileIn("prova.ini", "; commento\r\n[MDB]\r\nNoCompressione = si ; nota\r\n");

            // Section and key are given in lower case against "MDB" and "NoCompressione", and the
            // expected "si" shows the inline comment and surrounding spaces are dropped.
            Assert.Equal("si", new IniFile(path).GetValue("mdb", "nocompressione", "no"));
            // With IgnoreInlineComments set, the text after the semicolon is kept as part of the
            // value.
            Assert.Equal("si ; nota", new IniFile(path, new IniFile.IniFileInitializationSettings() { IgnoreInlineComments = true }).GetValue("mdb", "nocompressione", "no"));
            Assert.Equal("no", new IniFile(path).GetValue("mdb", "manca", "no"));
            Assert.Equal("no", new IniFile(path).GetValue("altro", "nocompressione", "no"));
            // A file that does not exist gives the default rather than an exception.
            Assert.Equal("no", new IniFile(Path.Combine(Folder, "manca.ini")).GetValue("mdb", "nocompressione", "no"));
        }

        [Fact]
        public void ObretorUtilsWriteTheTerminalVersionAndReadAbalText()
        {
            Version version = new Version(2, 5, 1, 7);
            // For Version(2, 5, 1, 7) the expected form with true is major.minor.revision,
            // "2.5.7", skipping the build number 1. With false it is major.minor only.
            Assert.Equal("2.5.7", ObretorUtils.App.GetObretorTerminalFormatVersion(version, true));
            Assert.Equal("2.5", ObretorUtils.App.GetObretorTerminalFormatVersion(version, false));

            string path = Path.Combine(Folder, "abal.txt");
            // The bytes are encoded in code page 1252, so the reader must decode that code page
            // for "é" to come back intact.
            File.WriteAllBytes(path, Encoding.GetEncoding(1252).GetBytes("perché"));
            using (StreamReader reader = ObretorUtils.File.OpenAbalTextFileReader(path))
                Assert.Equal("perché", reader.ReadLine());
        }

        [Fact]
        public void DirectoriesAreCopiedCreatedNamedAndDeleted()
        {
            // CreateDirectory returns the "sub" directory, so Parent is "src". The copy source
            // therefore contains one nested folder.
            string source = Directory.CreateDirectory(Path.Combine(Folder, "src", "sub")).Parent.FullName;
            File.WriteAllText(Path.Combine(source, "sub", "f.txt"), "f");
            string target = Path.Combine(Folder, "dst");
            Directory.CreateDirectory(target);

            // The expected path shows the source is placed under the target by its own name,
            // giving dst/src/sub/f.txt.
            DirectoriesUtils.CopyAsSubDirectory(source, target, true, true);
            Assert.True(File.Exists(Path.Combine(target, "src", "sub", "f.txt")));

            Assert.True(DirectoriesUtils.TryToCreateFromFileName(Path.Combine(Folder, "nuova", "x.txt")));
            Assert.True(Directory.Exists(Path.Combine(Folder, "nuova")));
            // An empty path gives false instead of throwing.
            Assert.False(DirectoriesUtils.TryToCreate(""));
            Assert.False(DirectoriesUtils.CheckNameValidity("a\0b"));
            Assert.False(DirectoriesUtils.CheckNameValidity("a/b"));

            // The free name is only checked for absence, since the numbering scheme is left to
            // ByIndex.
            string free = DirectoriesUtils.GetNotExistentDirectoryName(Folder, "src", DirectoriesUtils.NotExistentDirectoryNameIdentifiers.ByIndex);
            Assert.False(Directory.Exists(Path.Combine(Folder, free)));

            Assert.True(DirectoriesUtils.TryToDelete(target));
            Assert.False(Directory.Exists(target));
            // Deleting a folder that is already gone still counts as success.
            Assert.True(DirectoriesUtils.TryToDelete(target));
        }

        [Fact]
        public void FilesAreCopiedDeletedAndGivenAttributes()
        {
            string source = FileIn("a.txt");
            string target = Path.Combine(Folder, "copie");

            // The first call, with false as third argument, must fail because the copie folder
            // does not exist yet. The second call copies and applies "+r".
            Assert.False(FilesUtils.CopyTo(source, target, false));
            Assert.True(FilesUtils.CopyTo(source, target, true, false, "+r"));
            // The attribute string "+r" is expected to set ReadOnly on the copied file.
            Assert.True((File.GetAttributes(Path.Combine(target, "a.txt")) & FileAttributes.ReadOnly) != 0);
            // A second copy onto the now read-only copy, with null attributes, is expected to
            // fail.
            Assert.False(FilesUtils.CopyTo(source, target, true, false, null));
            // An attribute string with an unknown letter, here x, throws instead of returning
            // false.
            Assert.Throws<ArgumentException>(() => FilesUtils.SetAttributes(source, "+rx"));

            Assert.True(FilesUtils.SetAttributes(source, "+r"));
            // The source was just made read-only, so the true argument must be what lets the
            // delete succeed.
            Assert.True(FilesUtils.TryToDelete(source, true));
            Assert.False(File.Exists(source));
            // As with directories, deleting a missing file returns true, but setting attributes on
            // it returns false.
            Assert.True(FilesUtils.TryToDelete(source));
            Assert.False(FilesUtils.TryToSetAttributes(source, FileAttributes.Normal));
        }

        [Fact]
        public void FileNamesAreCheckedAndFreeOnesFound()
        {
            FileIn("log1.txt");
            Assert.True(FilesUtils.CheckNameValidity("nome.txt"));
            Assert.False(FilesUtils.CheckNameValidity(""));
            // log1.txt already exists, so ByIndex is expected to pick log2.txt.
            Assert.Equal("log2.txt", FilesUtils.GetNotExistentFileName(Folder, "log", "", ".txt", FilesUtils.NotExistentFileNameIdentifiers.ByIndex));
            // WriteAllText has closed the file, so it must not be reported as in use.
            Assert.False(FilesUtils.CheckIfFileIsInUse(Path.Combine(Folder, "log1.txt")));
        }

        [Fact]
        public void FileInformationComesFromTheSystem()
        {
            string path = FileIn("nota.txt");

            // The small and large icon sizes are expected to be 16 and 32 pixels wide, and a
            // missing file gives null.
            Assert.Equal(16, FilesUtils.GetFileIcon(path, FilesUtils.FileIconSizes.SmallIcon).Width);
            Assert.Equal(32, FilesUtils.GetFileIcon(path, FilesUtils.FileIconSizes.LargeIcon).Width);
            Assert.Null(FilesUtils.GetFileIcon(Path.Combine(Folder, "manca.txt"), FilesUtils.FileIconSizes.SmallIcon));
            Assert.Equal("text/plain", FilesUtils.GetFileMime(path));
            // An extension with no registered description is expected to produce "File" followed
            // by the extension in upper case without the dot. An empty extension gives an empty
            // string.
            Assert.Equal("File XYZ", FilesUtils.GetFileTypeDescription(".xyz"));
            Assert.Equal(string.Empty, FilesUtils.GetFileTypeDescription(""));
            // The properties window call is expected to report false here.
            Assert.False(FilesUtils.ShowFilePropertiesWindow(path));
        }

        [Fact]
        public void MathUtilsTruncateAndRoundUp()
        {
            // Truncation never rounds: 2.345 to 2 decimals gives 2.34, not 2.35, for double and
            // decimal alike.
            Assert.Equal(2.34, MathUtils.TruncateDecimal(2.345, 2));
            Assert.Equal(2.34m, MathUtils.TruncateDecimal(2.349m, 2));
            // 1.5E-05 truncated to 2 decimals gives exactly 0.
            Assert.Equal(0, MathUtils.TruncateDecimal(1.5E-05, 2));
            // A value that already has 2 decimals must stay unchanged, so 1.1 does not become 1.11
            // through floating-point error. A value with more decimals, such as 2.341, always goes
            // up to 2.35.
            Assert.Equal(1.1, MathUtils.RoundUp(1.1, 2));
            Assert.Equal(2.35, MathUtils.RoundUp(2.341, 2));
            Assert.Equal(2.35m, MathUtils.RoundUp(2.341m, 2));
        }

        [Fact]
        public void ObjectsAreClonedCopiedAndWrittenAsXml()
        {
            Persona source = new Persona() { Nome = "Anna", Eta = 40 };

            // Clone must be a distinct object carrying the same data.
            Persona clone = ObjectsUtils.CloneObject(source);
            Assert.NotSame(source, clone);
            Assert.Equal("Anna", clone.Nome);

            Persona copy = new Persona();
            source.CopyMembersTo(copy, true, true);
            Assert.Equal(new object[] { "Anna", 40 }, new object[] { copy.Nome, copy.Eta });
            Persona onlyProperties = new Persona();
            source.CopyPropertiesTo(onlyProperties);
            Assert.Equal(new object[] { "Anna", 0 }, new object[] { onlyProperties.Nome, onlyProperties.Eta });
            // Copying members into a string while naming Persona as the type is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => ObjectsUtils.CopyMembers(source, "testo", typeof(Persona)));

            string xml = ObjectsUtils.ConvertToXML(source, true);
            // The XML carries the property as an element, and reading it back restores the public
            // field Eta.
            Assert.Contains("<Nome>Anna</Nome>", xml);
            Assert.Equal(40, ObjectsUtils.GetInstanceFromXML<Persona>(xml).Eta);
        }

        [Fact]
        public void ArrayExtensionsDropBlanksAndCutSlices()
        {
            // Spaces, null and empty entries are all removed, and the order of the rest is kept.
            Assert.Equal(new[] { "a", "b" }, new[] { "a", " ", null, "", "b" }.RemoveNullOrWhitespaces());
            // SubArray takes a start index and a length: from {1,2,3,4,5}, start 2 and length 2
            // give {3,4}.
            Assert.Equal(new[] { 3, 4 }, new[] { 1, 2, 3, 4, 5 }.SubArray(2, 2));
            // Start 1 with length 2 runs past a two-element array and throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new[] { 1, 2 }.SubArray(1, 2));
        }

        [Fact]
        public void StringExtensionsCompareTrimAndReplace()
        {
            // IsEmpty treats whitespace-only text as empty, and IsNullOrWhitespaces accepts a null
            // receiver.
            Assert.True(" \t".IsEmpty());
            Assert.True(((string)null).IsNullOrWhitespaces());
            Assert.Equal("def", ((string)null).GetNotNull("def"));
            Assert.True("ABC".IsEqual("abc", true));
            Assert.False("ABC".IsEqual("abc", false));
            Assert.True("Log Tools".ContainsAny(new[] { "x", "TOOLS" }, true));
            // The string argument is trimmed repeatedly from both ends: the verbatim text has two
            // backslashes on each side, and all of them go.
            Assert.Equal("dati", @"\\dati\\".Trim(@"\", StringComparison.Ordinal));
            // An empty trim string leaves the text unchanged rather than looping.
            Assert.Equal("dati", "dati".Trim("", StringComparison.Ordinal));
            Assert.False("-.".IsNumeric());
            // With the ignore-case flag both "X" and "x" are replaced.
            Assert.Equal("a-b-c", "aXbxc".Replace("x", "-", true));
        }

        [Fact]
        public void ProcessesAreKilledByTheirIds()
        {
            // An external sleep process gives a real id to kill. int.MaxValue is expected to match
            // no process.
            using (Process sleeper = Process.Start("sleep", "30"))
            {
                // The result lists only the ids actually killed, so the nonexistent id is missing
                // from it.
                Assert.Equal(new[] { sleeper.Id }, ProcessesUtils.TryToKillProcesses(new[] { sleeper.Id, int.MaxValue }));
                // The exit within 5 seconds confirms the kill took effect before sleep's own 30
                // seconds ran out.
                Assert.True(sleeper.WaitForExit(5000));
            }
        }

        [Fact]
        public void RegistryValuesAreReadWithTheirDefault()
        {
            // The key is written under the current user and removed in finally, so a failing
            // assert leaves no key behind.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\ExpoAccTests"))
                key.SetValue("Versione", "1.2");
            try
            {
                Assert.Equal("1.2", WinRegistryUtils.GetSubKeyValue(Registry.CurrentUser, @"Software\ExpoAccTests", "Versione", "0"));
                // A missing subkey and a null root both give the default "0".
                Assert.Equal("0", WinRegistryUtils.GetSubKeyValue(Registry.CurrentUser, @"Software\Manca", "Versione", "0"));
                Assert.Equal("0", WinRegistryUtils.GetSubKeyValue(null, @"Software\ExpoAccTests", "Versione", "0"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\ExpoAccTests");
            }
        }

        [Fact]
        public void UriExistenceIsCheckedWithAHeadRequest()
        {
            using (HttpListener listener = new HttpListener())
            {
                // The port is picked at random between 18000 and 18999 to make clashes with other
                // listeners less likely.
                int port = 18000 + new Random().Next(1000);
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                Thread server = new Thread(() =>
                {
                    // The server answers exactly two requests, one per check below. Join then
                    // returns only if both checks reached it, so adding a check means raising this
                    // count.
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // Only /c.zip exists: it gets 200, and any other path gets 404.
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/c.zip" ? 200 : 404;
                        context.Response.Close();
                    }
                });
                server.Start();
                WebProxy proxy = NetUtils.GetDefaultProxy();

                Assert.True(NetUtils.CheckUriToFileExistence("http://127.0.0.1:" + port + "/c.zip", null, null));
                Exception raised = null;
                // For the 404 answer the check returns false and hands back a WebException through
                // the ref argument, as HttpWebRequest throws on error status codes.
                Assert.False(NetUtils.CheckUriToFileExistence("http://127.0.0.1:" + port + "/manca.zip", null, proxy, 5000, ref raised));
                Assert.IsType<WebException>(raised);
                server.Join();
            }
        }

        [Fact]
        public void ItalianIbanAndBbanAreValidated()
        {
            // Changing only the check digits from 60 to 61 must fail the control check. A short
            // IBAN must fail on length, and a non-IT prefix on country.
            Assert.Equal(ItalianIbanUtils.IbanValidationReturnCodes.IbanIsValid, ItalianIbanUtils.ValidateItalianIBAN("IT60X0542811101000000123456"));
            Assert.Equal(ItalianIbanUtils.IbanValidationReturnCodes.InvalidControlCodeCheck, ItalianIbanUtils.ValidateItalianIBAN("IT61X0542811101000000123456"));
            Assert.Equal(ItalianIbanUtils.IbanValidationReturnCodes.InvalidLength, ItalianIbanUtils.ValidateItalianIBAN("IT60X05428"));
            Assert.Equal(ItalianIbanUtils.IbanValidationReturnCodes.InvalidCountryCode, ItalianIbanUtils.ValidateItalianIBAN("FR60X0542811101000000123456"));
            // For the BBAN, CIN X with these digits is valid and Y is not.
            Assert.Equal(ItalianIbanUtils.BbanValidationReturnCodes.InvalidLength, ItalianIbanUtils.ValidateItalianBBAN("X05428"));
            Assert.Equal(ItalianIbanUtils.BbanValidationReturnCodes.BbanIsValid, ItalianIbanUtils.ValidateItalianBBAN("X0542811101000000123456"));
            Assert.Equal(ItalianIbanUtils.BbanValidationReturnCodes.InvalidControlCodeCheck, ItalianIbanUtils.ValidateItalianBBAN("Y0542811101000000123456"));
            Assert.Equal("X", ItalianIbanUtils.CalculateCin("X0542811101000000123456"));
            // The three-part overload takes the digit groups of the BBAN after its CIN and must
            // give the same "X".
            Assert.Equal("X", ItalianIbanUtils.CalculateCin("05428", "11101", "000000123456"));
            // Leading and trailing spaces and lower case are accepted, and the IBAN check digits
            // "60" come back.
            Assert.Equal("60", ItalianIbanUtils.CalculateIbanCin(" it60x0542811101000000123456 "));
        }

        [Fact]
        public void MailAddressesAreChecked()
        {
            // Surrounding spaces are tolerated. An inner space, a domain without a dot and a
            // leading dot in the local part are all rejected.
            Assert.True(MailUtils.ValidateEmailAddress(" mario.rossi@esempio.it "));
            Assert.False(MailUtils.ValidateEmailAddress("mario rossi@esempio.it"));
            Assert.False(MailUtils.ValidateEmailAddress("mario@esempio"));
            Assert.False(MailUtils.ValidateEmailAddress(".mario@esempio.it"));
        }

        [Fact]
        public void EachLoggingServiceWritesItsFile()
        {
            // The extra parts "_x." and "log" must end the daily file name as "_x.log".
            using (DailyLoggingService daily = DailyLoggingService.GetNew(Folder, "giorno", "_x.", "log"))
            {
                daily.AppendInfo("messaggio giornaliero");
                daily.AppendFormatDebug("debug {0}", "giornaliero");
                daily.AppendError("errore giornaliero", new Exception("boom"));
                string text = File.ReadAllText(daily.CurrentLogFilePath);
                Assert.EndsWith("_x.log", daily.CurrentLogFilePath);
                Assert.Contains("messaggio giornaliero", text);
                // Debug lines carry the type DEBUG and a tab before the formatted message.
                Assert.Contains("DEBUG\tdebug giornaliero", text);
                // The exception message must not run straight into the exception type name.
                Assert.DoesNotContain("boomSystem.Exception", text);
            }

            SingleFileLoggingService single = SingleFileLoggingService.GetNew(Folder, "unico", ".log");
            single.AppendError("errore unico", new InvalidOperationException("causa"));
            // Dispose comes before reading, so whatever is still pending reaches unico.log.
            single.Dispose();
            Assert.Contains("causa", File.ReadAllText(Path.Combine(Folder, "unico.log")));

            IndentedTabbedFilesLoggingServiceSettings withUser = new IndentedTabbedFilesLoggingServiceSettings(Path.Combine(Folder, "ind"), "ind", "", ".log");
            // WriteUserName adds a USER column, which appears in the header line written first.
            withUser.LogConfiguration.WriteUserName = true;
            IGenericLoggingService indented = IndentedTabbedFilesLoggingService.GetNew(withUser);
            indented.AppendAlert("avviso rientrato");
            indented.Dispose();
            // Single() requires the service to have created exactly one file in its folder.
            string[] indentedLines = File.ReadAllLines(Directory.GetFiles(Path.Combine(Folder, "ind")).Single());
            Assert.Equal("[DATE]\t[TIME]\t[TYPE]\t[USER]\t[MESSAGE]", indentedLines[0]);
            Assert.EndsWith("\tavviso rientrato", indentedLines[1]);

            IGenericLoggingService csv = CsvFilesLoggingService.GetNew(new CsvFilesLoggingServiceSettings(Path.Combine(Folder, "csv"), "csv", "", ".csv"));
            csv.AppendFormatAlert("riga {0}", "csv");
            csv.AppendInfo("File \"a;b\" not found");
            csv.AppendInfo("say \"hi\"");
            csv.Dispose();
            string csvText = File.ReadAllText(Directory.GetFiles(Path.Combine(Folder, "csv")).Single());
            Assert.Contains("riga csv", csvText);
            // Fields containing the separator or quotes are wrapped in quotes, and inner quotes
            // are doubled. For example, File "a;b" not found becomes "File ""a;b"" not found"
            // after a semicolon.
            Assert.Contains(";\"File \"\"a;b\"\" not found\"", csvText);
            Assert.Contains(";\"say \"\"hi\"\"\"", csvText);

            // Written directly, without the queue, a 1kB log still rolls into archived files
            CsvFilesLoggingServiceSettings direct = new CsvFilesLoggingServiceSettings(Path.Combine(Folder, "roll"), "roll", "", ".csv") { DoNotUseQueue = true, MaximumFileSize = "1kB" };
            IGenericLoggingService rolling = CsvFilesLoggingService.GetNew(direct);
            // 70 lines of about 30 characters each make roughly 2 kB, twice the 1 kB limit, so at
            // least one roll must happen.
            for (int i = 0; i < 70; i++)
                rolling.AppendInfo("riga numero " + i + " scritta senza coda");
            rolling.Dispose();
            Assert.True(Directory.GetFiles(Path.Combine(Folder, "roll")).Length > 1);

            // An empty folder is the current one
            string current = Directory.GetCurrentDirectory();
            // The current directory is process-wide, so it is restored in finally even if the
            // service throws.
            Directory.SetCurrentDirectory(Folder);
            try
            {
                using (IGenericLoggingService here = CsvFilesLoggingService.GetNew(new CsvFilesLoggingServiceSettings("", "qui", "", ".csv")))
                    here.AppendInfo("nella cartella corrente");
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
            // The "qui*" pattern requires exactly one file with that prefix in the test folder.
            Assert.Contains("nella cartella corrente", File.ReadAllText(Directory.GetFiles(Folder, "qui*").Single()));

            // The null service must accept calls and disposal without writing anything.
            using (IGenericLoggingService none = new GenericNullLoggingService())
                none.AppendError("niente");
        }
    }
}
