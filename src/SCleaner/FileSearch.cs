using System.IO;

namespace SCleaner
{
    /// <summary>
    /// Walks a folder and its subfolders and hands on the files it finds.
    /// </summary>
    public class FileSearch
    {
        /// <returns>FALSE to end the search.</returns>
        public delegate bool FilesFound(FileInfo[] file);
        public event FilesFound Files;

        public void Find(string path)
        {
            Find(path, "*");
        }

        /// <summary>
        /// Raises Files once for each folder that holds files matching the pattern.
        /// </summary>
        public void Find(string path, string pattern)
        {
            Search(path, pattern);
        }

        private bool Search(string path, string pattern)
        {
            // An empty or missing folder counts as searched, so the walk goes on with the folders
            // beside it.
            if (path == string.Empty || !Directory.Exists(path))
                return true;

            FileInfo[] found = new DirectoryInfo(path).GetFiles(pattern);
            // Folders without matches raise nothing. A handler that returns false skips this
            // folder's subfolders and, through the return value, every folder still pending.
            if (found.Length > 0 && Files != null && !Files(found))
                return false;

            foreach (string folder in Directory.GetDirectories(path))
            {
                if (!Search(folder, pattern))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns every file under the folder, subfolders included.
        /// </summary>
        public static FileInfo[] DirectFind(string path)
        {
            // A missing folder gives an empty array, not an exception.
            if (path == string.Empty || !Directory.Exists(path))
                return new FileInfo[0];
            return new DirectoryInfo(path).GetFiles("*", SearchOption.AllDirectories);
        }
    }
}
