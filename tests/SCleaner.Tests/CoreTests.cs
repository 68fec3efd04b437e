/*
 * Exercises FileSearch, FileDeleter and both wipe methods on files in a temporary folder. The
 * tests check what is found, kept, deleted and overwritten, reading deleted files' last bytes
 * through hard links made with ln.
 */
using System.Collections.Generic;
using System.IO;
using SCleaner.Cleaning;
using Xunit;

namespace SCleaner.Tests
{
    public class CoreTests
    {
        [Fact]
        public void FileSearchWalksSubfoldersByPatternAndStopsOnFalse()
        {
            using (Input input = new Input())
            {
                // Three .arl files at three depths and one .txt file in the root give the pattern
                // something to exclude and the recursion something to walk.
                input.Write("a.arl", "1");
                input.Write("a.txt", "2");
                input.Write("sub/b.arl", "3");
                input.Write("sub/deeper/c.arl", "4");

                List<string> found = new List<string>();
                FileSearch search = new FileSearch();
                search.Files += delegate(FileInfo[] files) { foreach (FileInfo f in files) found.Add(f.Name); return true; };
                search.Find(input.Root, "*.arl");
                // The order of folders and files isn't fixed, so the names are sorted before they
                // are compared.
                found.Sort();
                Assert.Equal(new[] { "a.arl", "b.arl", "c.arl" }, found);

                int calls = 0;
                FileSearch stopping = new FileSearch();
                // Returning false ends the whole recursion. Files sit in three folders, yet only
                // the root folder's call happens.
                stopping.Files += delegate { calls++; return false; };
                stopping.Find(input.Root);
                Assert.Equal(1, calls);

                // DirectFind ignores patterns and counts all four files, the .txt included.
                Assert.Equal(4, FileSearch.DirectFind(input.Root).Length);
            }
        }

        [Fact]
        public void FileSearchGivesNothingForAMissingOrEmptyPath()
        {
            FileSearch search = new FileSearch();
            // The handler throws, so any call at all would fail the test: a missing folder and an
            // empty path both end before any file is listed.
            search.Files += delegate { throw new System.Exception("no files expected"); };
            search.Find(Path.Combine(Path.GetTempPath(), "scleaner-not-there"));
            search.Find(string.Empty);
            Assert.Empty(FileSearch.DirectFind(string.Empty));
            Assert.Empty(FileSearch.DirectFind(Path.Combine(Path.GetTempPath(), "scleaner-not-there")));
        }

        [Fact]
        public void FileDeleterKeepsExceptionsAndWipesBeforeDeleting()
        {
            using (Input input = new Input())
            {
                string kept = input.Write("photo.keep", "keep me");
                string wiped = input.Write("notes.txt", new string('a', 5000));
                string seen = Path.Combine(input.Root, "notes.seen");
                // A hard link with no options keeps the deleted file's data reachable, so the test
                // can see what was written before the delete.
                Input.Link("", wiped, seen);

                // Given these patterns, the test expects "*.KEEP" to match photo.keep regardless
                // of case, and "*.txt?" not to match notes.txt, because "?" needs one more
                // character.
                FileDeleter deleter = new FileDeleter(new RandomOverwrite(), new[] { "*.KEEP", "*.txt?" });
                List<string> deleting = new List<string>();
                deleter.FileDeleting += deleting.Add;
                deleter.DeleteFile(kept);
                deleter.DeleteFile(wiped);

                Assert.Equal("keep me", File.ReadAllText(kept));
                Assert.False(File.Exists(wiped));
                Assert.Equal(5000, new FileInfo(seen).Length);
                Assert.NotEqual(new string('a', 5000), File.ReadAllText(seen));
                // FileDeleting fires for the kept file as well as the deleted one, in call order.
                Assert.Equal(new[] { kept, wiped }, deleting);
            }
        }

        [Fact]
        public void FileDeleterWipesIndexDatEvenWithoutAWipeMethod()
        {
            using (Input input = new Input())
            {
                string plain = input.Write("plain.txt", new string('b', 100));
                string index = input.Write("Index.dat", new string('c', 100));
                Input.Link("", plain, plain + ".seen");
                Input.Link("", index, index + ".seen");

                // With no wipe method given, the plain file is deleted unchanged, as its link
                // still reads 'b's. Index.dat is overwritten at its full 100 bytes all the same.
                FileDeleter deleter = new FileDeleter(new string[0]);
                deleter.DeleteFile(plain);
                deleter.DeleteFile(index);

                Assert.False(File.Exists(plain));
                Assert.False(File.Exists(index));
                Assert.Equal(new string('b', 100), File.ReadAllText(plain + ".seen"));
                Assert.NotEqual(new string('c', 100), File.ReadAllText(index + ".seen"));
                Assert.Equal(100, new FileInfo(index + ".seen").Length);
            }
        }

        [Theory]
        [InlineData(typeof(RandomOverwrite))]
        [InlineData(typeof(Gutmann))]
        public void WipeKeepsTheLengthAndChangesEveryBlock(System.Type method)
        {
            using (Input input = new Input())
            {
                string file = Path.Combine(input.Root, "data.bin");
                // 10000 zero bytes mean any nonzero byte was written by the wipe. Each pass writes
                // 4095, 4095 and then a trimmed 1810 bytes.
                File.WriteAllBytes(file, new byte[10000]);

                ((WipeFileBase)System.Activator.CreateInstance(method)).WipeFile(file);

                byte[] after = File.ReadAllBytes(file);
                Assert.Equal(10000, after.Length);
                // Each of the ten 1000-byte blocks must hold a nonzero byte, which shows the last
                // pass reached the end, including the trimmed final write.
                for (int start = 0; start < after.Length; start += 1000)
                    Assert.Contains(new System.ArraySegment<byte>(after, start, 1000), b => b != 0);
            }
        }
    }
}
