/*
 * Holds a description paired with a filter string, both set once by the constructor and readable
 * only through get-only properties afterwards.
 */
namespace Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs
{
    /// <summary />
    public class FileSystemDialogFilesFilter
    {
        /// <summary />
        public FileSystemDialogFilesFilter(string Description, string Filter)
        {
            // Both arguments are stored as given, with no check for null or empty strings.
            _Description = Description;
            _Filter = Filter;
        }

        private string _Description;
        /// <summary />
        public string Description
        {
            get { return _Description; }
        }

        private string _Filter;
        /// <summary />
        public string Filter 
        {
            get { return _Filter; }
        }
    }
}
