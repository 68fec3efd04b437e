/*
 * Runs each command-line job end to end through Program.CreateTasks and Program.RunTasks, against
 * registry keys and files set up in temporary places, then checks what changed and what the status
 * dialog showed. Run records the dialog's action list, log list and progress in a Shown as the
 * dialog closes. Count and IsOpen look into SQLite tables and this process's open files. The tests
 * call ln, ls and /proc, so they need Linux. They also change environment variables and shared
 * registry keys, which is why test parallelization is turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using SCleaner.Cleaning;
using SCleaner.Dialogs;
using Xunit;

namespace SCleaner.Tests
{
    /// <summary>
    /// Each job through the start's own code, on input in a temporary folder
    /// (ApplicationData and LocalApplicationData follow XDG_CONFIG_HOME and XDG_DATA_HOME under Mono).
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// These are the registry paths the jobs read or clean. Each test creates the keys it needs
        /// and removes, in a finally block, those it may leave behind.
        /// </summary>
        const string RunMru = @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU";
        const string OfficeMru = @"Software\Microsoft\Office\12.0\Word\File MRU";
        const string IEMain = @"Software\Microsoft\Internet Explorer\Main";
        const string InternetSettings = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        const string Lsa = @"SYSTEM\CurrentControlSet\Control\Lsa";
        const string BagMru = @"Software\Microsoft\Windows\Shell\BagMRU";
        const string RemoteDesktop = @"Software\Microsoft\Terminal Server Client\Default";
        const string Aol = @"Software\AmericaOnline\AmericaOnline\CurrentVersion";
        const string HtmlCommand = @"htmlfile\shell\open\command";
        /// <summary>
        /// The path is relative to the temporary root. On Linux the backslashes are ordinary
        /// characters inside one name below cfg, and the trailing slash lets file names be
        /// appended.
        /// </summary>
        const string OfficeRecent = @"cfg/Microsoft\Office\Zuletzt verwendet\/";

        /// <summary>What the status dialog showed when it closed.</summary>
        class Shown
        {
            /// <summary>
            /// Actions holds the action list's texts, with "error: " in front of red items. Log
            /// holds the logging list's lines, and Progress the bar's final value.
            /// </summary>
            public List<string> Actions = new List<string>();
            public List<string> Log = new List<string>();
            public int Progress;
        }

        static Input NewInput()
        {
            Input input = new Input();
            // Both variables stay set for the rest of the process, until the next NewInput points
            // them at its own root.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(input.Root, "cfg"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(input.Root, "data"));
            return input;
        }

        /// <summary>
        /// before runs once the deleter and dialog exist and before any task starts, so a test can
        /// add its own handlers. deleter is null when the arguments were rejected.
        /// </summary>
        static Shown Run(Action<FileDeleter, StatusDialog> before, params string[] args)
        {
            FileDeleter deleter;
            bool memory;
            List<CleanTask> tasks = Program.CreateTasks(args, out deleter, out memory);
            StatusDialog dialog = new StatusDialog();
            // The dialog's shutdownTimer is cut to 100 ms. RunTasks ends in CloseTimed and
            // Application.Run, which return only after the dialog has closed.
            dialog.shutdownTimer.Interval = 100;
            // Controls are looked up by name through all child controls; [0] throws if the dialog
            // has no such control.
            ListView actions = (ListView)dialog.Controls.Find("listViewCleaningAction", true)[0];
            ListBox log = (ListBox)dialog.Controls.Find("listBoxLogging", true)[0];
            Shown shown = new Shown();
            // The lists are read in FormClosing, while the form and its controls still exist,
            // since Run only gets control back after the dialog has closed.
            dialog.FormClosing += delegate
            {
                foreach (ListViewItem item in actions.Items)
                    shown.Actions.Add((item.ForeColor == Color.Red ? "error: " : "") + item.Text);
                foreach (object line in log.Items)
                    shown.Log.Add((string)line);
                shown.Progress = dialog.ProgressBar.Value;
            };
            if (before != null)
                before(deleter, dialog);
            Program.RunTasks(tasks, deleter, dialog);
            return shown;
        }

        /// <summary>
        /// table is pasted into the query text, so a caller can add a WHERE clause, as in
        /// Count(places, "moz_places WHERE url = 'place:sort=8'").
        /// </summary>
        static long Count(string database, string table)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + database))
            {
                conn.Open();
                return (long)new SQLiteCommand("SELECT COUNT(*) FROM " + table, conn).ExecuteScalar();
            }
        }

        /// <summary>Whether this process still holds the file open.</summary>
        static bool IsOpen(string file)
        {
            // ls -l on /proc/<pid>/fd lists each open descriptor's target path. The check is a
            // plain substring match on that listing.
            Process ls = Process.Start(new ProcessStartInfo("ls", "-l /proc/" + Process.GetCurrentProcess().Id + "/fd") { UseShellExecute = false, RedirectStandardOutput = true });
            string fds = ls.StandardOutput.ReadToEnd();
            ls.WaitForExit();
            return fds.Contains(file);
        }

        [Fact]
        public void HistoryCleansRegistryFirefoxAndChrome()
        {
            using (Input input = NewInput())
            {
                // One value under each of four keys: two keys are expected to vanish, one value to
                // be removed, and the Office key to survive the first run.
                Registry.CurrentUser.CreateSubKey(RunMru).SetValue("a", "cmd");
                Registry.CurrentUser.CreateSubKey(OfficeMru).SetValue("Item 1", "letter.doc");
                Registry.CurrentUser.CreateSubKey(BagMru).SetValue("0", "folder");
                Registry.CurrentUser.CreateSubKey(RemoteDesktop).SetValue("MRU0", "server.example");
                string prefs = input.Write(@"cfg/Mozilla\Firefox\Profiles/ab.default/prefs.js", "user_pref(\"browser.sessionstore.enabled\", true);");
                // The relative symbolic link resolves inside cfg, so the lower-case spelling of
                // the profiles path reaches the same folder as the mixed-case one.
                Input.Link("-s", @"Mozilla\Firefox\Profiles", Path.Combine(input.Root, @"cfg/mozilla\firefox\profiles"));
                string places = prefs.Replace("prefs.js", "places.sqlite");
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + places))
                {
                    conn.Open();
                    // The schema holds just enough of the browser's tables for the cleaning
                    // queries to run. Two places, an ordinary URL with one visit and a "place:"
                    // URL with none, test what is deleted and what is kept.
                    new SQLiteCommand("CREATE TABLE moz_places(id INTEGER PRIMARY KEY, url, favicon_id); CREATE TABLE moz_historyvisits(id INTEGER PRIMARY KEY, place_id);"
                        + "CREATE TABLE moz_bookmarks(id INTEGER PRIMARY KEY, fk); CREATE TABLE moz_favicons(id INTEGER PRIMARY KEY); CREATE TABLE moz_anno_attributes(id INTEGER PRIMARY KEY, name);"
                        + "CREATE TABLE moz_annos(id INTEGER PRIMARY KEY, place_id, anno_attribute_id, mime_type, content, flags, expiration, type, dateAdded, lastModified);"
                        + "CREATE TABLE moz_items_annos(id INTEGER PRIMARY KEY, item_id, anno_attribute_id, mime_type, content, flags, expiration, type, dateAdded, lastModified);"
                        + "CREATE TABLE moz_inputhistory(place_id, input); INSERT INTO moz_places VALUES(1, 'http://a.example/', NULL); INSERT INTO moz_places VALUES(2, 'place:sort=8', NULL); INSERT INTO moz_historyvisits VALUES(1, 1);", conn).ExecuteNonQuery();
                }
                // A second profile whose database is damaged: it is reported, and the first profile is still cleaned.
                input.Write(@"cfg/Mozilla\Firefox\Profiles/zz.broken/prefs.js", "");
                // Text in place of a database makes the second profile fail. Its name sorts after
                // "ab", and the first profile is still cleaned.
                string broken = input.Write(@"cfg/Mozilla\Firefox\Profiles/zz.broken/places.sqlite", "no database");
                string chrome = input.Write(@"data/Google\Chrome\User Data\Default\/History", "visits");
                try
                {
                    // The "ms office" exception keeps the Office MRU key in this run, and the
                    // later run without it removes the key.
                    Shown shown = Run(null, "history", "-x", "ms office");

                    Assert.Null(Registry.CurrentUser.OpenSubKey(RunMru));
                    Assert.Null(Registry.CurrentUser.OpenSubKey(BagMru));
                    // The Remote Desktop key may still exist, hence the null-conditional call;
                    // only the MRU0 value has to be gone.
                    Assert.Null(Registry.CurrentUser.OpenSubKey(RemoteDesktop)?.GetValue("MRU0"));
                    Assert.NotNull(Registry.CurrentUser.OpenSubKey(OfficeMru));
                    Assert.Contains("(\"browser.sessionstore.enabled\", false)", File.ReadAllText(prefs));
                    Assert.Equal(0, Count(places, "moz_historyvisits"));
                    // Visits go and the ordinary URL's place goes, while the "place:" entry stays,
                    // leaving exactly one row.
                    Assert.Equal(1, Count(places, "moz_places WHERE url = 'place:sort=8'"));
                    Assert.Equal(1, Count(places, "moz_places"));
                    // The failed database must not stay open in this process after the error.
                    Assert.False(IsOpen(broken));
                    Assert.False(File.Exists(chrome));
                    // The deleted Chrome file's path appears in the log list, fed by the deleter's
                    // FileDeleting event.
                    Assert.Contains(chrome, shown.Log);
                    // The five actions come in this order, and the damaged profile then adds one
                    // error as the sixth and last.
                    Assert.Equal(new[] { "HistorySeveral", "HistoryTypedUrls", "HistoryMozilla", "HistoryChrome", "CacheChrome" }, shown.Actions.GetRange(0, 5));
                    Assert.Equal(6, shown.Actions.Count);
                    Assert.StartsWith("error: ", shown.Actions[5]);
                    // One task ran, so the bar stands at 1 even though an error was reported.
                    Assert.Equal(1, shown.Progress);

                    Run(null, "History");
                    Assert.Null(Registry.CurrentUser.OpenSubKey(OfficeMru));
                }
                finally
                {
                    // Only these two keys can survive a passing run, so only they are removed
                    // here.
                    Registry.CurrentUser.DeleteSubKeyTree(OfficeMru, false);
                    Registry.CurrentUser.DeleteSubKeyTree(RemoteDesktop, false);
                }
            }
        }

        [Fact]
        public void RecentCleansOperaAndRecentFolders()
        {
            using (Input input = NewInput())
            {
                // Opera's global and profile files should be deleted outright, while the session
                // file should only lose its history section.
                string global = input.Write(@"cfg/Opera\profile/global.dat", "g");
                string operaDir = input.Write(@"cfg/Opera\profile/profile\opera.dir", "o");
                string session = input.Write(@"cfg/Opera\profile/sessions\autosave.win", "[session]\na=1\n[1history]\nurl=http://a.example/\n[window]\nb=2\n");
                string top = input.Write(OfficeRecent + "letter.lnk", "l");
                string recent = input.Write(OfficeRecent + "sub/letter.lnk", "l");
                // Files at the top and in a subfolder of the Office recent folder are to be
                // deleted, apart from the one matching the "*.keep" exception.
                string kept = input.Write(OfficeRecent + "sub/letter.keep", "k");
                // AOL's key without its AppPath: there are no AOL files to find, and the task goes on.
                Registry.LocalMachine.CreateSubKey(Aol).SetValue("Version", "9.0");
                try
                {
                    Run(null, "Recent", "-x", "*.keep");
                }
                finally
                {
                    // The key is removed before the asserts, so a failing assert can't leave it
                    // behind in HKLM.
                    Registry.LocalMachine.DeleteSubKeyTree(@"Software\AmericaOnline", false);
                }

                Assert.False(File.Exists(global));
                Assert.False(File.Exists(operaDir));
                // The "[1history]" section and its url line are gone, and the sections around it
                // stay in order.
                Assert.Equal(new[] { "[session]", "a=1", "[window]", "b=2" }, File.ReadAllLines(session));
                Assert.False(File.Exists(top));
                Assert.False(File.Exists(recent));
                Assert.True(File.Exists(kept));
            }
        }

        [Fact]
        public void FormSuggestWritesValuesAndReportsAMissingKey()
        {
            // Both HKCU keys exist beforehand, so the values can be read afterwards even though
            // each task ends in an error.
            Registry.CurrentUser.CreateSubKey(IEMain);
            Registry.CurrentUser.CreateSubKey(InternetSettings);
            try
            {
                // HKLM's Lsa key is not there: each task reports it, and the next task still runs.
                Shown shown = Run(null, "EnableFormSuggest", "DisableFormSuggest");

                // Disable ran last, so these are the values it writes. The HKCU values are written
                // even though the task then fails on the Lsa key.
                Assert.Equal("no", Registry.CurrentUser.OpenSubKey(IEMain).GetValue("Use FormSuggest"));
                Assert.Equal("no", Registry.CurrentUser.OpenSubKey(IEMain).GetValue("FormSuggest Passwords"));
                Assert.Equal("0", Registry.CurrentUser.OpenSubKey(InternetSettings).GetValue("Use FormSuggest"));
                // Each task reports its action and then its error, and both still count toward
                // progress, giving 2.
                Assert.Equal(4, shown.Actions.Count);
                Assert.Equal("FormSuggestEnable", shown.Actions[0]);
                Assert.StartsWith("error: ", shown.Actions[1]);
                Assert.Equal("FormSuggestDisable", shown.Actions[2]);
                Assert.StartsWith("error: ", shown.Actions[3]);
                Assert.Equal(2, shown.Progress);

                // With the Lsa key there, disabling stores no domain credentials (DWORD 1), enabling stores them (0).
                Registry.LocalMachine.CreateSubKey(Lsa);
                // With the key in place each run reports only its action, and no error follows.
                Assert.Equal(new[] { "FormSuggestDisable" }, Run(null, "DisableFormSuggest").Actions);
                Assert.Equal(1, Registry.LocalMachine.OpenSubKey(Lsa).GetValue("DisableDomainCreds"));
                Assert.Equal(new[] { "FormSuggestEnable" }, Run(null, "EnableFormSuggest").Actions);
                Assert.Equal(0, Registry.LocalMachine.OpenSubKey(Lsa).GetValue("DisableDomainCreds"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Lsa, false);
                Registry.CurrentUser.DeleteSubKeyTree(IEMain, false);
                Registry.CurrentUser.DeleteSubKeyTree(InternetSettings, false);
            }
        }

        [Fact]
        public void ClosingTheDialogStopsTheTaskAndRunsNoFurtherOne()
        {
            using (Input input = NewInput())
            {
                // The two shortcuts lie in separate subfolders, so the search has to move on to a
                // second folder to reach the other one.
                string first = input.Write(OfficeRecent + "one/a.lnk", "a");
                string second = input.Write(OfficeRecent + "two/b.lnk", "b");
                Registry.CurrentUser.CreateSubKey(IEMain);
                try
                {
                    Run(delegate(FileDeleter deleter, StatusDialog dialog)
                    {
                        // The dialog is closed from inside the first .lnk's FileDeleting event,
                        // while the Recent task is still running.
                        deleter.FileDeleting += delegate(string path) { if (path.EndsWith(".lnk")) dialog.Close(); };
                    }, "Recent", "EnableFormSuggest");

                    // The folder order isn't fixed, so the test only requires that exactly one
                    // file is gone. The stopped search never reaches the other.
                    Assert.True(File.Exists(first) != File.Exists(second));
                    // EnableFormSuggest never ran, so the value it would write is missing.
                    Assert.Null(Registry.CurrentUser.OpenSubKey(IEMain).GetValue("Use FormSuggest"));
                }
                finally
                {
                    Registry.CurrentUser.DeleteSubKeyTree(IEMain, false);
                }
            }
        }

        [Fact]
        public void MemoryWindowReachesReadyAndClosesItself()
        {
            FileDeleter deleter;
            bool memory;
            // Memory gives no task, only the flag.
            Assert.Empty(Program.CreateTasks(new[] { "Memory" }, out deleter, out memory));
            Assert.True(memory);

            string stubs = AppDomain.CurrentDomain.BaseDirectory;
            // The search climbs from the test's base folder until it finds a stubs folder holding
            // an ipconfig file.
            while (!File.Exists(Path.Combine(stubs, "stubs/ipconfig")))
                stubs = Path.GetDirectoryName(stubs.TrimEnd('/'));
            // With the stubs folder first in PATH, a program started by name as ipconfig is the
            // stub.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));

            frmMemoryClear form = new frmMemoryClear();
            Control close = form.Controls.Find("cmdClose", false)[0];
            // The guard closes the window after 30 seconds, so a window that never finishes can't
            // hang the run.
            Timer guard = new Timer { Interval = 30000 };
            guard.Tick += delegate { form.Close(); };
            guard.Start();
            Stopwatch watch = Stopwatch.StartNew();
            Application.Run(form);
            guard.Stop();

            Assert.Equal("Ready", close.Text);
            // The window reached "Ready" and closed itself between 7 and 25 seconds after it
            // opened.
            Assert.InRange(watch.Elapsed.TotalSeconds, 7, 25);

            // Mono reads free RAM as 0: hand the window 64 MB free and count what its fill loop allocates.
            using (frmMemoryClear window = new frmMemoryClear())
            {
                BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
                // The private field and method are reached by reflection.
                // GC.GetAllocatedBytesForCurrentThread is looked up by name as well.
                typeof(frmMemoryClear).GetField("_dblAvailableBytes", own).SetValue(window, 64e6);
                MethodInfo allocated = typeof(GC).GetMethod("GetAllocatedBytesForCurrentThread");
                long before = (long)allocated.Invoke(null, null);
                typeof(frmMemoryClear).GetMethod("Optimize", own).Invoke(window, null);
                // The fill loop has to allocate between 64 and 72 million bytes for 64 million
                // reported free.
                Assert.InRange((long)allocated.Invoke(null, null) - before, 64e6, 72e6);
            }
        }

        [Fact]
        public void BrowserHelperFindsOperasCacheAndProgramAndChromesCookies()
        {
            using (Input input = NewInput())
            {
                string cache = Path.Combine(input.Root, "cache4");
                Directory.CreateDirectory(cache);
                // The ini's "cache directory4" entry under [User Prefs] names the cache folder,
                // which is expected back unchanged.
                input.Write(@"cfg/Opera\profile/opera6.ini", "[User Prefs]\ncache directory4=" + cache + "\n");
                string cookies = input.Write(@"data/Google\Chrome\User Data\Default\Cookies", "c");
                // The "Last Directory3" value gives the program folder, and "opera.exe" is
                // appended to it.
                Registry.CurrentUser.CreateSubKey(@"Software\Opera Software").SetValue("Last Directory3", "/opt/opera");
                try
                {
                    Assert.Equal(cache, BrowserHelper.GetOperaTempDirectory());
                    Assert.Equal(cookies, BrowserHelper.GetChromeCookieFile());
                    Assert.Equal("/opt/opera/opera.exe", BrowserHelper.GetOperaFileName());
                    // No html file command gives no IE path; an unquoted one is read as it stands.
                    Assert.Equal(string.Empty, BrowserHelper.GetIEDirectory());
                    // A null name sets the key's default value, which holds the command.
                    Registry.ClassesRoot.CreateSubKey(HtmlCommand).SetValue(null, @"C:\IE\iexplore.exe");
                    Assert.Equal(@"C:\IE\iexplore.exe", BrowserHelper.GetIEDirectory());
                }
                finally
                {
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\Opera Software", false);
                    // The whole htmlfile key is removed, not just the command key below it.
                    Registry.ClassesRoot.DeleteSubKeyTree("htmlfile", false);
                }
            }
        }

        [Fact]
        public void UnknownWordOrNoJobRunsNothing()
        {
            FileDeleter deleter;
            bool memory;
            // The misspelt second word rejects the call even though "History" came first.
            Assert.Null(Program.CreateTasks(new[] { "History", "Histroy" }, out deleter, out memory));
            // An exception pattern with no job still returns null.
            Assert.Null(Program.CreateTasks(new[] { "-x", "*.keep" }, out deleter, out memory));
            Assert.Null(Program.CreateTasks(new string[0], out deleter, out memory));
            // memory stays false, because every rejected call returns before any job sets it.
            Assert.False(memory);
        }
    }
}
