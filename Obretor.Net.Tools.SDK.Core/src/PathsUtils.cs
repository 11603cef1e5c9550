using System;
using System.Linq;

namespace Obretor.Net.Tools.SDK.Core {

    /// <summary>
    /// Provides some utilities about working with paths
    /// </summary>
    public static class PathsUtils {

        /// <summary>
        /// Join the parts of a Windows path with a single backslash, whatever separators the parts
        /// already end or start with
        /// </summary>
        /// <param name="Parts">Parts of the path, the first one is kept as it begins</param>
        public static string CombineWinPath(params string[] Parts) {
            return CombineParts("\\", new char[] { '\\', '/' }, Parts);
        }

        /// <summary>
        /// Join a base url and a part with a single slash
        /// </summary>
        public static string CombineUrl(string BaseUrl, string Part) {
            return CombineParts("/", new char[] { '/', '\\' }, BaseUrl, Part);
        }

        private static string CombineParts(string Separator, char[] Separators, params string[] Parts) {
            string[] notEmpty = Parts.Where(p => !string.IsNullOrEmpty(p)).ToArray();
            return string.Join(Separator, notEmpty.Select((p, i) => i == 0 ? p.TrimEnd(Separators) : p.Trim(Separators)));
        }
    }
}
