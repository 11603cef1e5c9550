/*
 * Looks up what Windows associates with a file: its icon scaled to 16 or 32 pixels, its internet
 * media type, the description registered for its extension, and the shell's properties window. The
 * four classes share no state and can be called in any order. The type description comes from two
 * reads of HKEY_CLASSES_ROOT: the extension key's default value names a program id, and that id's
 * key's default value holds the description.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Obretor.Net.Tools.SDK.Core.WinApiSupport.FilesManagement {

    /// <summary>
    /// Icons that the system associates with a file
    /// </summary>
    public static class FileIconUtils {

        public static Icon GetSmallIcon(string FilePath) => GetIcon(FilePath, 16);

        public static Icon GetLargeIcon(string FilePath) => GetIcon(FilePath, 32);

        /// <summary>
        /// Extracts the associated icon, draws it into a new Size by Size bitmap, and wraps an icon
        /// handle made from that bitmap.
        /// </summary>
        private static Icon GetIcon(string FilePath, int Size) {
            // Both the extracted icon and the scaled bitmap are disposed when the using blocks
            // end. GetHicon makes its own icon handle, so the returned Icon does not depend on
            // either of them.
            using (Icon associated = Icon.ExtractAssociatedIcon(FilePath))
            using (Bitmap sized = new Bitmap(associated.ToBitmap(), Size, Size)) {
                return Icon.FromHandle(sized.GetHicon());
            }
        }
    }

    /// <summary>
    /// Internet media types of files
    /// </summary>
    public static class MimeTypeUtils {

        /// <summary>
        /// The mapping looks only at the file name's extension and never opens the file. An unknown
        /// extension gives application/octet-stream.
        /// </summary>
        public static string GetMimeFromFile(string FilePath) => System.Web.MimeMapping.GetMimeMapping(FilePath);
    }

    /// <summary>
    /// Descriptions that the system registers for the file extensions
    /// </summary>
    public static class FileTypeUtils {

        public static string GetFileTypeDescription(string FileExtension) {
            // Accepts both "pdf" and ".pdf", so the registry key is always looked up with its dot.
            string extension = FileExtension.StartsWith(".") ? FileExtension : "." + FileExtension;
            // The null-conditional operator turns a missing extension key into a null program id
            // instead of an exception.
            string progId = Registry.ClassesRoot.OpenSubKey(extension)?.GetValue(string.Empty) as string;
            string description = progId.IsEmpty() ? null : Registry.ClassesRoot.OpenSubKey(progId)?.GetValue(string.Empty) as string;
            // When no description is found, the fallback is built from the extension without its
            // dot, upper-cased: ".abc" gives "File ABC".
            return description.IsEmpty() ? string.Format("File {0}", extension.Substring(1).ToUpper()) : description;
        }
    }

    /// <summary>
    /// The properties window of the Windows shell
    /// </summary>
    public static class ShowFilePropertiesUtils {

        /// <summary>
        /// Sequential Unicode layout follows the field order of the Win32 SHELLEXECUTEINFO
        /// structure, which ShellExecuteEx reads. The fields must keep this order and these types.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHELLEXECUTEINFO {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        /// <summary>
        /// Makes ShellExecuteEx run the verb through the item's shell context menu, which is how
        /// the "properties" verb is carried out.
        /// </summary>
        private const uint SEE_MASK_INVOKEIDLIST = 12;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        /// <summary>
        /// Throws where the Windows shell is missing
        /// </summary>
        public static void ShowFileProperties(string FilePath) {
            SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
            // ShellExecuteEx checks cbSize, so it must hold the marshalled size of the structure
            // before the call.
            info.cbSize = Marshal.SizeOf(info);
            info.lpVerb = "properties";
            info.lpFile = FilePath;
            info.nShow = 5;
            info.fMask = SEE_MASK_INVOKEIDLIST;
            // SetLastError on the import is what lets GetLastWin32Error return the failure code
            // that Win32Exception turns into a message.
            if (!ShellExecuteEx(ref info)) throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
        }
    }
}
