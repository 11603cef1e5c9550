using System;

namespace Obretor.Net.Tools.SDK.Core {

    /// <summary>
    /// Provides some utilities about the running application
    /// </summary>
    public static class ApplicationsUtils {

        /// <summary>
        /// The arguments as typed after the program's path, an empty string when there are none
        /// </summary>
        public static string GetFullCommandLine() {
            string[] args = Environment.GetCommandLineArgs();
            return string.Join(" ", args, 1, args.Length - 1);
        }
    }
}
