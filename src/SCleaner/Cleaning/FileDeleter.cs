/*
 * Deletes files while skipping those that match user-supplied wildcard exceptions. The
 * constructors turn each wildcard into an anchored regular expression, DeleteFile checks existence
 * and exceptions before removing a file, and an optional WipeFileBase overwrites contents first.
 * Files named index.dat always take a separate Gutmann wipe instead. Every failure is swallowed,
 * so callers get no error from a skipped or failed deletion.
 */
using System;
using System.IO;
using System.Text.RegularExpressions; //*Needed for CheckForException

namespace SCleaner.Cleaning
{
    public class FileDeleter
    {
        public delegate void FileDeletingEvent(string filename);
        public event FileDeletingEvent FileDeleting;

        private WipeFileBase wipeFileBase = null;
        public WipeFileBase WipeFileBase
        {
            get
            {
                return wipeFileBase;
            }
            set
            {
                wipeFileBase = value;
            }
        }

        private string[] exceptions = null;
        public string[] Exceptions
        {
            get
            {
                return exceptions;
            }
            set
            {
                exceptions = value;
            }
        }

        public FileDeleter(string[] exceptions)
        {
            // Stored patterns are regex strings, not the raw wildcards passed in.
            Exceptions = new string[exceptions.Length];
            for (int i = 0; i < exceptions.Length; i++)
                Exceptions[i] = WildcardToRegex(exceptions[i]);
        }

        public FileDeleter(WipeFileBase wipe, string[] exceptions)
        {
            this.WipeFileBase = wipe;
            Exceptions = new string[exceptions.Length];
            for (int i = 0; i < exceptions.Length; i++)
                Exceptions[i] = WildcardToRegex(exceptions[i]);
        }
        /// <summary>
        /// For example "*.log" escapes to "\*\.log", becomes ".*\.log", and ends as "^.*\.log\z".
        /// </summary>
        private string WildcardToRegex(string pattern)
        {
            // escape special characters
            pattern = Regex.Escape(pattern);
            // replace wildcards with regex equivalents
            pattern = pattern.Replace("\\*", ".*");
            // A single "?" matches exactly one character, as in shell wildcards.
            pattern = pattern.Replace("\\?", ".");
            // anchor it
            pattern = "^" + pattern + "\\z";
            return pattern;
        }

        /// <summary>
        /// Checks to see if the file is an exception.
        /// </summary>
        /// <param name="toCheck">Filename to checkl.</param>
        /// <returns>TRUE if the file is an exception.</returns>
        public bool CheckForException(string toCheck)
        {
            // Patterns are anchored to the whole string, so a pattern with no leading "*" matches
            // only if it equals the entire path given, ignoring case.
            for (int i = 0; i < Exceptions.Length; i++)
            {
                try
                {
                    // check if the file properties
                    if (Regex.IsMatch(toCheck, Exceptions[i], RegexOptions.IgnoreCase))
                        return true;
                }
                catch { }
            }

            // no exception match found
            return false;
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="filename">The file to delete.</param>
        public void DeleteFile(string filename)
        {
            // raise FileDeleting
            if (FileDeleting != null)
                FileDeleting(filename);

            // The event above fires before these checks, so subscribers also see files that end up
            // missing or excluded.
            try
            {
                if (!File.Exists(filename))
                    return;

                if (CheckForException(filename) == true)
                    return;

                // The name comparison ignores case, so "INDEX.DAT" also takes this path, and the
                // configured WipeFileBase is not used for it.
                if (Path.GetFileName(filename).ToLower() == "index.dat")
                {
                    DeleteIndexDat(filename);
                    return;
                }

                // wipe using the provided wiping method
                if (this.WipeFileBase != null)
                    this.WipeFileBase.WipeFile(filename);

                // delete file
                File.Delete(filename);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Wipes with a new Gutmann instance regardless of WipeFileBase, then deletes; any error
        /// leaves the file in place silently.
        /// </summary>
        private void DeleteIndexDat(string filename)
        {
            try
            {
                Gutmann gutmann = new Gutmann();

                // FileShare.ReadWrite lets the open succeed while other processes hold the file
                // open for reading or writing.
                FileStream fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                gutmann.WipeFile(fs);

                File.Delete(filename);
            }
            catch
            {

            }
        }
    }
}
