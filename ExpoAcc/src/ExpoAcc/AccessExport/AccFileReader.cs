/*
 * Reads a tab-separated text export line by line. Initialize opens the file and takes its header:
 * an optional terminal flag, then a field-names line and a field-types line. After that,
 * MoveToNextLine and ReadAndSplitDataLine advance through the data lines and skip marker lines.
 * All readers share one StreamReader and a running physical line counter. If either reading method
 * is called before Initialize, it calls Initialize itself. Static helpers count data lines, copy
 * out the header, or copy a file that cannot be opened to a new name so it can be read.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
using System.Collections.Generic;


using System.IO;

namespace ExpoAcc.AccessExport
{
    public class AccFileReader : IDisposable
    {
        private string _FilePath;
        private bool _Initialized;

        private AccFileHeader _Header;
        private StreamReader _FileReader;

        /// <summary>
        /// Counts every physical line consumed, including blank and marker lines. It is reset to 0
        /// by Initialize, Close and DeInitialize.
        /// </summary>
        private long _CurrentFileLineIndex;

        private bool disposedValue;

        public static AccFileReader GetNew(string FilePath)
        {
            return new AccFileReader(FilePath);
        }

        /// <summary>
        /// The path is first passed through GetNewFileIfLocked, so the reader may end up on a copy
        /// rather than on FilePath.
        /// </summary>
        public static AccFileReader GetNew(string FilePath, bool CreateFileCopyIfLocked)
        {
            return new AccFileReader(GetNewFileIfLocked(FilePath));
        }

        private AccFileReader(string filePath)
        {
            _Initialized = false;
            _FilePath = filePath;
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (_FileReader != null)
                    {
                        _FileReader.Dispose();
                    }
                }
            }
            this.disposedValue = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        public bool EndOfStream
        {
            get
            {
                // This is also true when there is no reader, either before Initialize or after
                // Close.
                return (_FileReader == null || _FileReader.BaseStream == null) || _FileReader.EndOfStream;
            }
        }

        public AccFileHeader Header
        {
            get { return _Header; }
        }

        public long CurrentFileLineIndex
        {
            get { return _CurrentFileLineIndex; }
        }

        public void Initialize()
        {
            // Disposing any previous reader makes a repeated Initialize start again from the top
            // of the file.
            DeInitialize();

            string fileFieldsHeader = null;
            string fileTypesHeader = null;

            bool ExecOnTerminal = false;

            _CurrentFileLineIndex = 0;

            bool exitDoWhile = false;

            // The reader stays open after the header is read, so the data methods continue from
            // the line after the types line.
            _FileReader = new StreamReader(_FilePath);
            while (!_FileReader.EndOfStream && !exitDoWhile)
            {
                string currentLine = _FileReader.ReadLine();
                _CurrentFileLineIndex += 1;

                // Blank lines are skipped but still counted, so the line index matches the
                // physical line number.
                if (currentLine.Trim().Length == 0)
                {
                    continue;
                }

                // A locale marker sets the flag wherever it appears before the types line is read.
                // It never fills a header slot.
                if (currentLine.Trim().StartsWith("@OBRETOR=LOCALE", StringComparison.CurrentCultureIgnoreCase))
                {
                    ExecOnTerminal = true;
                }
                else if (string.IsNullOrEmpty(fileFieldsHeader))
                {
                    fileFieldsHeader = currentLine;
                }
                else if (string.IsNullOrEmpty(fileTypesHeader))
                {
                    fileTypesHeader = currentLine;

                    // Once both slots hold text, the loop stops, leaving the stream just past the
                    // types line.
                    if (!(string.IsNullOrEmpty(fileFieldsHeader) || string.IsNullOrEmpty(fileTypesHeader)))
                    {
                        exitDoWhile = true;
                    }
                }
            }

            // A file with fewer than two non-blank, non-marker lines fails here. The placeholder
            // header set by DeInitialize remains in place.
            if (string.IsNullOrEmpty(fileFieldsHeader) || string.IsNullOrEmpty(fileTypesHeader))
            {
                throw new InvalidAccFileHeaderException();
            }

            _Header = new AccFileHeader(ExecOnTerminal, fileFieldsHeader, fileTypesHeader);
            _Initialized = true;
        }

        public bool MoveToNextLine()
        {
            // After Close, _Initialized is still true while the reader is null, so the check below
            // returns false instead of reopening the file.
            if (!_Initialized)
            {
                Initialize();
            }

            string currentLine = null;
            bool exitDoWhile = false;

            if (_FileReader == null || _FileReader.BaseStream == null)
            {
                return false;
            }

            while (!_FileReader.EndOfStream && !exitDoWhile)
            {
                currentLine = _FileReader.ReadLine();
                _CurrentFileLineIndex += 1;

                // Marker lines are matched without trimming here, unlike in Initialize, so a
                // marker with leading spaces is treated as a data line.
                if (currentLine.StartsWith("@OBRETOR=", StringComparison.CurrentCultureIgnoreCase))
                {
                    //Continue Do While
                }
                else
                {
                    exitDoWhile = true;
                }
            }
            
            // The data line just consumed is discarded. The result reports whether more input
            // remains after it, so consuming the final line returns false.
            return !_FileReader.EndOfStream;
        }

        public string[] ReadAndSplitDataLine()
        {
            if (!_Initialized)
            {
                Initialize();
            }

            string currentLine = null;
            bool exitDoWhile = false;

            if (_FileReader == null || _FileReader.BaseStream == null)
            {
                return null;
            }

            while (!_FileReader.EndOfStream && !exitDoWhile)
            {
                currentLine = _FileReader.ReadLine();
                _CurrentFileLineIndex += 1;

                if (currentLine.StartsWith("@OBRETOR=", StringComparison.CurrentCultureIgnoreCase))
                {
                    //Continue Do While
                }
                else
                {
                    exitDoWhile = true;
                }
            }
            // Returns null when only markers remained or when the line read is empty. Otherwise
            // the line is split on tabs. For example, "a\t\tb" gives three items, the middle one
            // empty.
            return (!exitDoWhile || string.IsNullOrEmpty(currentLine) ? null : currentLine.Split(new char[]{'\t'}));
        }

        public void Close()
        {
            // The reader is released but _Initialized is left as is. EndOfStream then reports
            // true, and the reading methods return false or null.
            _CurrentFileLineIndex = 0;
            if (_FileReader != null)
            {
                _FileReader.Close();
                _FileReader.Dispose();
                _FileReader = null;
            }
        }

        private void DeInitialize()
        {
            _CurrentFileLineIndex = 0;
            _Initialized = false;
            if (_FileReader != null)
            {
                _FileReader.Dispose();
                _FileReader = null;
            }
            // This placeholder keeps Header non-null until Initialize replaces it.
            _Header = new AccFileHeader(false, string.Empty, string.Empty);
        }
        #endregion

        #region "Static Tools Functions"
        public static int GetTotalLinesCount(string filePath)
        {
            // Starting at 1 accounts for the final data line, because the call that consumes it
            // returns false. With a header and three data lines, the calls return true, true,
            // false, so the result is 3.
            int totalFileDataLines = 1;

            using (AccFileReader accFileReader = new AccFileReader(filePath))
            {
                accFileReader.Initialize();
                while(accFileReader.MoveToNextLine())
                {
                    totalFileDataLines += 1;
                }
            }

            return totalFileDataLines;
        }

        public static AccFileHeader GetFileHeader(string filePath)
        {
            using (AccFileReader accFileReader = new AccFileReader(filePath))
            {
                accFileReader.Initialize();
                // A fresh header is built from the values read, before the using block disposes
                // the reader.
                return new AccFileHeader(accFileReader.Header.ExecOnTerminal, accFileReader.Header.FieldsNamesDefinitionLine, accFileReader.Header.FieldTypesDefinitionLine);
            }
        }

        public class AccFileHeader
        {
            private bool _ExecOnTerminal;
            private string _FieldsDefinitionLine;
            private string _FieldTypesDefinitionLine;

            public AccFileHeader(bool ExecOnTerminal, string FieldsDefinitionLine, string FieldTypesDefinitionLine)
            {
                _ExecOnTerminal = ExecOnTerminal;
                _FieldsDefinitionLine = FieldsDefinitionLine;
                _FieldTypesDefinitionLine = FieldTypesDefinitionLine;
            }

            public string FieldsNamesDefinitionLine
            {
                get { return _FieldsDefinitionLine; }
            }

            public string FieldTypesDefinitionLine
            {
                get { return _FieldTypesDefinitionLine; }
            }

            public bool ExecOnTerminal
            {
                get { return _ExecOnTerminal; }
            }
        }
        #endregion

        #region "Avoid file locking issue..."
        public static string GetNewFileIfLocked(string FilePath)
        {
            string NewFileName = FilePath;

            try
            {
                // Opening and immediately closing a reader is used as the test. Any IOException
                // leads to a copy.
                using (var TestStr = new StreamReader(FilePath))
                {
                }
            }
            catch (IOException)
            {
                // A missing file also enters this branch, since FileNotFoundException derives from
                // IOException. The CopyTo below then throws.
                var OrigFileInfo = new FileInfo(NewFileName);
                FileInfo NewFileInfo = null;

                string FileNameWithoutExt = (OrigFileInfo.Extension.Length > 0 ? OrigFileInfo.Name.Substring(0, OrigFileInfo.Name.Length - OrigFileInfo.Extension.Length) : OrigFileInfo.Name);
                // New names follow the pattern "name-GUID.ext" in the same directory. The loop
                // repeats until a name that does not exist yet is produced.
                while (NewFileInfo == null || NewFileInfo.Exists)
                {
                    NewFileName = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(OrigFileInfo.Directory.FullName, string.Format("{0}-{1}{2}", FileNameWithoutExt, System.Guid.NewGuid().ToString().ToUpper(), OrigFileInfo.Extension));
                    NewFileInfo = new FileInfo(NewFileName);
                }

                // The copy stays on disk, and the caller receives its path instead of the
                // original.
                OrigFileInfo.CopyTo(NewFileName);
            }

            return NewFileName;
        }
        #endregion
    }
}
