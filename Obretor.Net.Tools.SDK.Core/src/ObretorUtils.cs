using System;
using System.IO;
using System.Text;

namespace Obretor.Net.Tools.SDK.Core {

    /// <summary>
    /// Utilities shared by the programs of the suite
    /// </summary>
    public static class ObretorUtils {

        /// <summary>
        /// Application facts as the terminal protocol writes them
        /// </summary>
        public static class App {

            /// <summary>
            /// Major.Minor.Revision when full, else Major.Minor
            /// </summary>
            public static string GetObretorTerminalFormatVersion(Version version, bool full) {
                return full ? string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Revision) : string.Format("{0}.{1}", version.Major, version.Minor);
            }
        }

        /// <summary>
        /// Files written by the ABAL programs
        /// </summary>
        public static class File {

            /// <summary>
            /// Open a text file written by ABAL programs (Windows-1252)
            /// </summary>
            public static StreamReader OpenAbalTextFileReader(string path) {
                return new StreamReader(path, Encoding.GetEncoding(1252));
            }
        }
    }
}
