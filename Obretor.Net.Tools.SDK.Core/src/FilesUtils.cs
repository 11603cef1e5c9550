using System;
using System.IO;
using Obretor.Net.Tools.SDK.Core.WinApiSupport.FilesManagement;
using System.Drawing;

namespace Obretor.Net.Tools.SDK.Core {

    /// <summary>
    /// Provides some utilities about working with files
    /// </summary>
    public static class FilesUtils {

        /// <summary>
        /// Represent the supported icons sizes into the SDK
        /// </summary>
        public enum FileIconSizes { SmallIcon = 1, LargeIcon = 2 }

        /// <summary>
        /// Provides the identifier to be used as unique pard of a not exsistent
        /// file name.
        /// </summary>
        public enum NotExistentFileNameIdentifiers { ByGuid = 1, ByIndex = 2, BySixDigitIndex = 9, BySevenDigitIndex = 10 }

        #region File Info

        /// <summary>
        /// Get the icon associated to a file path in the specified size
        /// </summary>
        /// <param name="FilePath">Absolute path of the file</param>
        /// <param name="IconSize">Required icon size</param>
        /// <returns></returns>
        public static Icon GetFileIcon(string FilePath, FileIconSizes IconSize) {

            // Check if the file already exists
            if (!File.Exists(FilePath)) return null;

            // Only the two defined sizes are handled. Any other value cast to the enum reaches the
            // default branch and throws.
            switch (IconSize) {

                case FileIconSizes.SmallIcon:
                    return FileIconUtils.GetSmallIcon(FilePath);

                case FileIconSizes.LargeIcon:
                    return FileIconUtils.GetLargeIcon(FilePath);

                default:
                    // If any other icon size is requested, an exception is thrown
                    throw new Exception("Unsupported icon size");
            }
        }

        /// <summary>
        /// Get the Internet media type of the specified file
        /// </summary>
        /// <param name="FilePath">Absolute path of the file to retrieve the media type</param>
        public static string GetFileMime(string FilePath) => MimeTypeUtils.GetMimeFromFile(FilePath);

        /// <summary>
        /// Get the file type description from its extensione
        /// </summary>
        /// <param name="FileExtension">File extension to use</param>
        public static string GetFileTypeDescription(string FileExtension) {

            // Check if the extension is missing
            if (FileExtension.IsEmpty()) return string.Empty;

            // An empty extension returns an empty string before this lookup is ever called.
            return FileTypeUtils.GetFileTypeDescription(FileExtension);
        }

        /// <summary>
        /// Show the system file property window of the specified file
        /// </summary>
        /// <param name="FilePath">Absolute path of the file</param>
        /// <returns></returns>
        public static bool ShowFilePropertiesWindow(string FilePath) {

            // Any exception from the dialog call is reported as false, and the caller gets no
            // details.
            try {

                // Check if the is path is missing
                if (FilePath.IsEmpty()) return false;

                // Try to show the property window of the file
                ShowFilePropertiesUtils.ShowFileProperties(FilePath);

                return true;

            } catch {

                return false;

            }
        }

        #endregion

        #region File Check Routines

        /// <summary>
        /// Check the name of file is valid, otherwise "Path.GetFileName" can fail 
        /// because of char that are not allowed as value of filename parameter.
        /// </summary>
        /// <param name="FileName">File name to check</param>
        /// <returns></returns>
        public static bool CheckNameValidity(string FileName) {

            // Check for null or empty values
            if (FileName.IsEmpty()) return false;

            // Retrieve all the invalid chars that can be part of a file name
            char[] invalidFileCharacters = Path.GetInvalidPathChars();

            // Check the all name of the file
            foreach (char fileChar in FileName.ToCharArray()) {

                // Returns false at the first character found in the invalid set. A name with none
                // of them is accepted.
                foreach (char invalidChar in invalidFileCharacters) {

                    if (fileChar == invalidChar) return false;

                }

            }

            return true;
        }

        #endregion

        #region Not Existent File Name

        /// <summary>
        /// Get a file name that not exists into the specified directory
        /// </summary>
        /// <param name="basePath">Base Directory</param>
        /// <param name="prefix">Prefix for file name</param>
        /// <param name="extension">File extension</param>
        /// <returns></returns>
        public static string GetNotExistentFileName(string basePath, string prefix, string extension) {
            // Uses a GUID identifier with no suffix, so normally the first try is already free.
            return GetNotExistentFileName(basePath, prefix, string.Empty, extension, NotExistentFileNameIdentifiers.ByGuid);
        }

        /// <summary>
        /// Get a file name that not exists into the specified directory
        /// </summary>
        /// <param name="basePath">Base Directory</param>
        /// <param name="prefix">Prefix for file name</param>
        /// <param name="suffix">Suffix for file name</param>
        /// <param name="extension">File extension</param>
        /// <param name="identifierType"></param>
        /// <returns></returns>
        public static string GetNotExistentFileName(string basePath, string prefix, string suffix, string extension, NotExistentFileNameIdentifiers identifierType) {

            // A null or empty prefix or suffix becomes an empty string, so string.Format never
            // inserts null.
            if (prefix.IsEmpty()) prefix = string.Empty;
            if (suffix.IsEmpty()) suffix = string.Empty;

            if (extension.IsEmpty()) extension = string.Empty;
            // All leading and trailing dots are removed, so ".txt" and "txt" give the same name.
            // An empty extension still leaves the name ending in a dot.
            extension = extension.Trim(new char[] { '.' });

            // A null previous value starts the sequence: a GUID, "1", "000001" or "0000001".
            string identifier = GetNotExistentFileNameIdentifier(null, identifierType);

            string file = string.Format("{0}{1}{2}.{3}", prefix, identifier, suffix, extension);

            // Keeps generating until the combined path does not exist. GUID mode draws a new GUID
            // each round, and index modes count up from the last value.
            while (File.Exists(PathsUtils.CombineWinPath(new string[] { basePath, file }))) {

                identifier = GetNotExistentFileNameIdentifier(identifier, identifierType);

                file = string.Format("{0}{1}{2}.{3}", prefix, identifier, suffix, extension);

            }

            // Returns only the file name, not the path combined with basePath.
            return file;
        }

        /// <summary>
        /// Get an identifier for not existent file name
        /// </summary>
        /// <param name="previousValue">Previous value</param>
        /// <returns></returns>
        private static string GetNotExistentFileNameIdentifier(string previousValue, NotExistentFileNameIdentifiers identifierType) {

            int val = 1;
            string id = string.Empty;

            switch (identifierType) {

                case NotExistentFileNameIdentifiers.ByGuid:
                    // Uppercased GUID with dashes, e.g. a 36-character "XXXXXXXX-XXXX-...".
                    id = Guid.NewGuid().ToString().ToUpper();
                    break;

                case NotExistentFileNameIdentifiers.ByIndex:

                    val = 0;

                    // An unparsable previous value restarts the count, so the next id is "1".
                    if (previousValue.IsEmpty() || !int.TryParse(previousValue, out val)) val = 0;

                    id = (val + 1).ToString();

                    break;

                case NotExistentFileNameIdentifiers.BySixDigitIndex:

                    val = 0;

                    // Leading zeros are trimmed before parsing. "000000" trims to "", fails to
                    // parse and counts as 0.
                    if (!previousValue.IsEmpty() && int.TryParse(previousValue.TrimStart(new char[] { '0' }), out val)) { } else { val = 0; }

                    // Left-pads to six digits, e.g. previous "000009" gives 10, then "0000" + "10"
                    // = "000010". Once the next value needs seven digits the pad count is
                    // negative, and new string throws.
                    string zero = new string('0', 6 - (val + 1).ToString().Length);
                    id = zero + ((val + 1).ToString());

                    break;

                case NotExistentFileNameIdentifiers.BySevenDigitIndex:

                    val = 0;

                    if (!previousValue.IsEmpty() && int.TryParse(previousValue.TrimStart(new char[] { '0' }), out val)) { } else { val = 0; }

                    // Same as the six-digit case with a width of seven, e.g. "0000099" gives
                    // "0000100".
                    string zero2 = new string('0', 7 - (val + 1).ToString().Length);
                    id = zero2 + ((val + 1).ToString());

                    break;

            }

            // An enum value that matches no case returns an empty id.
            return id;
        }

        #endregion

        #region File Locks

        /// <summary>
        /// Get a file name that is not in use into the specified directories
        /// </summary>
        /// <param name="basePath">Base Directory</param>
        /// <param name="prefix">Prefix for file name</param>
        /// <param name="extension">File extension</param>
        /// <returns></returns>
        public static string GetNotInUseFileName(string basePath, string prefix, string extension) {
            // Uses a GUID identifier with no suffix.
            return GetNotInUseFileName(basePath, prefix, string.Empty, extension, NotExistentFileNameIdentifiers.ByGuid);
        }

        /// <summary>
        /// Get a file name that is not in use into the specified directories
        /// </summary>
        /// <param name="basePath">Base Directory</param>
        /// <param name="prefix">Prefix for file name</param>
        /// <param name="suffix">Suffix for file name</param>
        /// <param name="extension">File extension</param>
        /// <param name="identifierType"></param>
        /// <returns></returns>
        public static string GetNotInUseFileName(string basePath, string prefix, string suffix, string extension, NotExistentFileNameIdentifiers identifierType) {

            if (prefix.IsEmpty()) prefix = string.Empty;
            if (suffix.IsEmpty()) suffix = string.Empty;

            if (extension.IsEmpty()) extension = string.Empty;
            // All surrounding dots are removed from the extension, and an empty extension leaves a
            // trailing dot.
            extension = extension.Trim(new char[] { '.' });

            string identifier = GetNotExistentFileNameIdentifier(null, identifierType);

            string file = string.Format("{0}{1}{2}.{3}", prefix, identifier, suffix, extension);

            // A missing file counts as not in use. The result can be a new name or an existing
            // file that could be opened for writing.
            while (CheckIfFileIsInUse(PathsUtils.CombineWinPath(new string[] { basePath, file }))) {

                identifier = GetNotExistentFileNameIdentifier(identifier, identifierType);

                file = string.Format("{0}{1}{2}.{3}", prefix, identifier, suffix, extension);

            }

            // Returns only the file name, not the full path.
            return file;
        }

        /// <summary>
        /// Check if the specified file is not accessable by another application
        /// </summary>
        /// <param name="filePath">Complete file path</param>
        /// <returns></returns>
        public static bool CheckIfFileIsInUse(string filePath) {

            // Check if the file exists
            if (!File.Exists(filePath)) return false;

            // Opening for append gets write access without truncating the content. Any failure to
            // open, not only a lock by another process, is reported as in use.
            try {

                // Try to get the lock access
                using (StreamWriter lockWrite = new StreamWriter(filePath, true)) {
                    // Do nothing, all is in the using directive
                }

                // File is not in use
                return false;

            } catch {

                // File is in use
                return true;
            }
        }

        #endregion

        #region Try methods

        /// <summary>
        /// Try to delete the specified file
        /// </summary>
        /// <param name="filePath">Full path of the file to delete</param>
        /// <returns></returns>
        public static bool TryToDelete(string filePath) {
            // Does not clear attributes, so a read-only file makes the delete fail and return
            // false.
            return TryToDelete(filePath, false);
        }

        /// <summary>
        /// Try to delete the specified file
        /// </summary>
        /// <param name="filePath">Full path of the file to delete</param>
        /// <param name="force">True to force deletion even if readonly (that can be removed in deletion process)</param>
        /// <returns></returns>
        public static bool TryToDelete(string filePath, bool force) {

            // An empty path or a missing file counts as success because there is nothing left to
            // delete.
            if (filePath.IsEmpty()) return true;

            if (!File.Exists(filePath)) return true;

            try {

                // Attributes are cleared first so a read-only file can be deleted. The result is
                // ignored, and a failure surfaces as Delete throwing, which returns false.
                if (force) TryToSetAttributes(filePath, FileAttributes.Normal);

                File.Delete(filePath);

                return true;

            } catch {
                return false;
            }
        }

        /// <summary>
        /// Try to set the attributes of the specified file
        /// </summary>
        /// <param name="filePath">Full path of the file</param>
        /// <param name="attributes">Complete attribute set</param>
        /// <returns></returns>
        public static bool TryToSetAttributes(string filePath, FileAttributes attributes) {

            // Unlike TryToDelete, a missing file returns false here.
            if (!File.Exists(filePath)) return false;

            try {

                // Replaces the whole attribute set rather than merging with the current one.
                File.SetAttributes(filePath, attributes);

                return true;

            } catch {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Copy a single file
        /// </summary>
        /// <param name="sourceFile">Source File</param>
        /// <param name="destinationDir">Destination directory</param>
        public static bool CopyTo(string sourceFile, string destinationDir, bool overwrite) {
            // Never creates the destination directory, resets attributes or applies a mask.
            return CopyTo(sourceFile, destinationDir, false, overwrite, false, null);
        }

        /// <summary>
        /// Copy a single file
        /// </summary>
        /// <param name="sourceFile">Source File</param>
        /// <param name="destinationDir">Destination directory</param>
        /// <param name="createDestination"></param>
        /// <param name="overwrite"></param>
        /// <param name="attribMask"></param>
        /// <returns></returns>
        public static bool CopyTo(string sourceFile, string destinationDir, bool createDestination, bool overwrite, string attribMask) {
            return CopyTo(sourceFile, destinationDir, createDestination, overwrite, false, attribMask);
        }

        /// <summary>
        /// Copy a single file
        /// </summary>
        /// <param name="sourceFile">Source File</param>
        /// <param name="destinationDir">Destination directory</param>
        /// <param name="createDestination"></param>
        /// <param name="overwrite"></param>
        /// <param name="resetAttribs"></param>
        /// <param name="attribMask"></param>
        /// <returns></returns>
        public static bool CopyTo(string sourceFile, string destinationDir, bool createDestination, bool overwrite, bool resetAttribs, string attribMask) {

            FileInfo source = new FileInfo(sourceFile);
            DirectoryInfo destination = new DirectoryInfo(destinationDir);

            // The target keeps the source file name inside destinationDir.
            FileInfo destinationFile = new FileInfo(PathsUtils.CombineWinPath(new string[] { destinationDir, source.Name }));

            if (!source.Exists) {

                // Source does not exist, copy aborted
                return false;

            }

            // Missing destination directory is a failure unless creation was requested.
            if (!destination.Exists && !createDestination) {

                // Destination directory does not exist, copy aborted.
                // No creation is required.
                return false;
            }

            if (!destination.Exists) {
                if (createDestination) {
                    destination.Create();
                    destination.Refresh();
                }
            }

            // An existing target without overwrite aborts before anything is changed.
            if (destinationFile.Exists && !overwrite) {

                // File exists, but overwrite is disabled
                return false;

            }

            if (destinationFile.Exists) {
                if (overwrite) {

                    // Attributes are cleared before the delete so a read-only or hidden target
                    // does not block it. Refresh updates the cached Exists and attribute state.
                    destinationFile.Attributes = FileAttributes.Normal;
                    destinationFile.Delete();
                    destinationFile.Refresh();
                }
            }

            // Not wrapped in try, so IO errors from the copy or the earlier delete reach the
            // caller as exceptions instead of false.
            source.CopyTo(destinationFile.FullName, overwrite);

            // Without a mask or reset, nothing else is applied to the copied file.
            if (attribMask.IsEmpty() && !resetAttribs) {

                // All ok, mask is not setted
                return true;

            }

            // The result is ignored. An invalid mask throws ArgumentException after the file has
            // already been copied.
            SetAttributes(destinationFile.FullName, attribMask, resetAttribs);

            return true;
        }

        /// <summary>
        /// Set a subset of attributes for the specified file
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <param name="attribMask">Attributes mask</param>
        public static bool SetAttributes(string filePath, string attribMask) {
            // Applies the mask on top of the current attributes without resetting them first.
            return SetAttributes(filePath, attribMask, false);
        }

        /// <summary>
        /// Set a subset of attributes for the specified file
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <param name="attribMask">Attributes mask</param>
        /// <param name="resetBeforeApply">Reset all attributes before mask application</param>
        public static bool SetAttributes(string filePath, string attribMask, bool resetBeforeApply) {

            FileInfo fileInfo = new FileInfo(filePath);

            if (!fileInfo.Exists) return false;

            // The reset happens before the mask is parsed, so an invalid mask throws after the
            // attributes were already set to Normal.
            if (resetBeforeApply) fileInfo.Attributes = FileAttributes.Normal;

            // With an empty mask, only the optional reset has been applied.
            if (attribMask.IsEmpty()) {
                return true;
            }

            // Separates every sign into its own part. For example, "+r -h" becomes "+r-h", then
            // ",+r,-h", and splits into "+r" and "-h".
            string modifiedAttribMask = attribMask.Replace(" ", "").Replace("-", ",-").Replace("+", ",+");

            string[] attrMaskParts = modifiedAttribMask.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            var add = new System.Collections.Generic.List<FileAttributes>();
            var remove = new System.Collections.Generic.List<FileAttributes>();

            foreach (string maskPart in attrMaskParts) {

                // Each part must be exactly a sign followed by one letter, so "+ra" or "r" throws.
                if (maskPart.Length != 2) throw new ArgumentException("Maschera degli attributi non valida");

                FileAttributes fa = FileAttributes.Normal;

                // Attribute letters are case-insensitive: r, a, s, h, i.
                switch (maskPart.Substring(1, 1).ToLower()) {
                    case "r":
                        fa = FileAttributes.ReadOnly;
                        break;
                    case "a":
                        fa = FileAttributes.Archive;
                        break;
                    case "s":
                        fa = FileAttributes.System;
                        break;
                    case "h":
                        fa = FileAttributes.Hidden;
                        break;
                    case "i":
                        fa = FileAttributes.NotContentIndexed;
                        break;
                    default:
                        throw new ArgumentException("Maschera degli attributi non valida");
                }

                // The sign is checked after the letter, so an unknown letter throws even when the
                // sign is also invalid.
                if (maskPart.Substring(0, 1) == "+") {
                    add.Add(fa);
                } else if (maskPart.Substring(0, 1) == "-") {
                    remove.Add(fa);
                } else {
                    throw new ArgumentException("Maschera degli attributi non valida");
                }

            }

            // Starts from the file's current attributes, which may already have been reset above.
            FileAttributes currentAttributes = fileInfo.Attributes;

            // Remove attributes
            foreach (FileAttributes element in remove) {

                // Removals run before additions, so "-r+r" leaves ReadOnly set.
                currentAttributes = currentAttributes & ~element;

            }

            // Add attributes
            foreach (FileAttributes element in add) {

                currentAttributes = currentAttributes | element;

            }

            // All changes are written in a single assignment.
            fileInfo.Attributes = currentAttributes;

            return true;
        }
    }
}
