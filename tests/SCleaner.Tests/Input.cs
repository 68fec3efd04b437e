using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SCleaner.Tests
{
    /// <summary>
    /// A temporary folder for a test's input, removed after the test.
    /// </summary>
    public class Input : IDisposable
    {
        /// <summary>
        /// A new Guid for each instance, so no two instances share a folder.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "scleaner" + Guid.NewGuid().ToString("N"));

        public Input()
        {
            Directory.CreateDirectory(Root);
        }

        public string Write(string relative, string text)
        {
            string path = Path.Combine(Root, relative);
            // Creates the parent folders that relative paths such as "sub/deeper/c.arl" need.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Runs ln, for a hard link (to see a deleted file's last bytes) or a symbolic one.</summary>
        public static void Link(string options, string target, string link)
        {
            // The paths are quoted because they contain spaces and backslashes. Empty options give
            // a hard link and "-s" a symbolic one. A non-zero exit fails the test.
            Process ln = Process.Start(new ProcessStartInfo("ln", options + " \"" + target + "\" \"" + link + "\"") { UseShellExecute = false });
            ln.WaitForExit();
            Assert.Equal(0, ln.ExitCode);
        }

        public void Dispose()
        {
            // Recursive, because tests leave subfolders and links in the folder.
            Directory.Delete(Root, true);
        }
    }
}
