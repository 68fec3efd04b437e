/*
 * Gives file-cleaning tasks one FileDeleter, handed in through the constructor and possibly shared
 * with other tasks, and a FileSearch of their own, created with each task. Subclasses reach both
 * through read-only properties.
 */
namespace SCleaner.Cleaning
{
    /// <summary>
    /// Base of the cleaning tasks that search and delete files.
    /// </summary>
    public abstract class CleanTaskFileSupport : CleanTask
    {
        private FileDeleter fileDeleter;
        private FileSearch fileSearch = new FileSearch();

        public CleanTaskFileSupport(FileDeleter deleter)
        {
            this.fileDeleter = deleter;
        }

        protected FileDeleter FileDeleter
        {
            get
            {
                return fileDeleter;
            }
        }

        protected FileSearch FileSearch
        {
            get
            {
                return fileSearch;
            }
        }
    }
}
