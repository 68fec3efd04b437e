namespace SCleaner.Cleaning
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.IO;
    using System.Windows.Forms;
    using System.Security;
    using System.Security.Permissions;

    /// <summary>
    /// Deletes recent-item lists from the current user's registry, clears history tables in profile
    /// databases, and removes MRU, jump list and browser history and cache files. Only profile
    /// errors are rethrown, at the end.
    /// </summary>
    public class History : CleanTaskFileSupport
    {
        
        /// <summary>
        /// These raw names are compared only against "ms office". The deleter holds its own
        /// converted patterns.
        /// </summary>
        public History(FileDeleter deleter,string[] exceptions) : base(deleter)
        {
            this._exceptions = exceptions;
        }

        protected override void DoTask()
        {
            // Subscribed before any Find call so that files are deleted as the search reports
            // them.
            this.FileSearch.Files += new FileSearch.FilesFound(this.search_Files);
            base.CallCleanEvent(CleanTaskInfo.HistorySeveral);
            // Every key below is under HKEY_CURRENT_USER. A missing key throws inside
            // TryDeleteSubKeyTree and is ignored, so listing software that is not installed does
            // no harm.
            RegistryKey localKey = Registry.CurrentUser;
            base.CallCleanEvent(CleanTaskInfo.HistoryTypedUrls);
            // DeleteSubKeyTree removes the key with all its values and subkeys.
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Internet Explorer\TypedURLs");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Internet Explorer\IntelliForms");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\MediaPlayer\Player\RecentFileList");
            this.TryDeleteSubKeyTree(localKey, @"Software\Nico Mak Computing\WinZip\filemenu");
            this.TryDeleteSubKeyTree(localKey, @"Software\Nico Mak Computing\WinZip\extract");
            this.TryDeleteSubKeyTree(localKey, @"Software\SpeedBit\DownloadAccelerator\HistoryCombo");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Internet Explorer\Explorer Bars\{C4EE31F3-4768-11D2-BE5C-00A0C9A83DA1}\FilesNamedMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Applets\Paint\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Applets\Wordpad\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Filzip\Config\History");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{5E6AB780-7743-11CF-A12B-00AA004AE837}");
            this.TryDeleteSubKeyTree(localKey, @"Software\Adobe\Acrobat Reader\4.0\AVGeneral\cRecentFiles");
            this.TryDeleteSubKeyTree(localKey, @"Software\Adobe\Acrobat Reader\5.0\AVGeneral\cRecentFiles");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Search Assistant\ACMru");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\OpenSaveMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\LastVisitedMRU");            
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs");
            this.TryDeleteSubKeyTree(localKey, @"Software\Headlight\GetRight\MRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Headlight\GetRight\TypedURLs");
            this.TryDeleteSubKeyTree(localKey, @"Software\Headlight\GetRight\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Google\NavClient\1.1\History");
            this.TryDeleteSubKeyTree(localKey, @"Software\Jasc\Paint Shop Pro 7\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Jasc\Paint Shop Pro 8\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Jasc\Paint Shop Pro 9\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Jasc\Paint Shop Pro 10\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Freeware\VirtualDub\MRU List");                        
            this.TryDeleteSubKeyTree(localKey, @"Software\e-merge\WinAce\2.0\Favorites");
            this.TryDeleteSubKeyTree(localKey, @"Software\e-merge\WinAce\2.2\Favorites");
            this.TryDeleteSubKeyTree(localKey, @"Software\e-merge\WinAce\2.5\Favorites");
            this.TryDeleteSubKeyTree(localKey, @"Software\WinRAR\ArcHistory");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\WordWheelQuery");      
            this.TryDeleteSubKeyTree(localKey, @"Software\7-Zip\FM");

            // The exception "ms office" (trimmed, any case) skips this whole block. Every other
            // key in this method is deleted regardless of exceptions.
            bool cleanOffice = true;
            for (int index = 0; index < this._exceptions.Length; index++) {
                if (this._exceptions[index].ToLower().Trim() == "ms office") cleanOffice = false;
            }
            if (cleanOffice)
            {
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Excel\Recent Files");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Publisher\Recent Files");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Excel\Recent Files");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Publisher\Recent Files");
                // Registry paths match literally, so each localized folder name needs its own
                // entry.
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Common\Open Find\Microsoft Word\Settings\Speichern unter\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Word\Settings\Speichern unter\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Common\Open Find\Microsoft Word\Settings\Öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Word\Settings\Öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Common\Open Find\Microsoft Access\Settings\Öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Access\Settings\Öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Common\Open Find\Microsoft Excel\Settings\Öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Excel\Settings\Öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Common\Open Find\Microsoft FrontPage\Settings\Datei öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft FrontPage\Settings\Datei öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Common\Open Find\Microsoft FrontPage\Settings\Speichern unter\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft FrontPage\Settings\Speichern unter\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Common\Open Find\Microsoft Outlook\Settings\Anlage speichern\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Outlook\Settings\Anlage speichern\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Common\Open Find\Microsoft Outlook\Settings\Datei einfügen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Outlook\Settings\Datei einfügen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Common\Open Find\Microsoft Outlook\Settings\Persönliche Ordner öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Outlook\Settings\Persönliche Ordner öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\8.0\Common\Open Find\Microsoft Publisher\Settings\Publikation öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Publisher\Settings\Publikation öffnen\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Doc Find Spec");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\FindComputerMRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\PrnPortsMRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\FrontPage\Explorer\FrontPage Explorer\Recent Page List");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\FrontPage\Explorer\FrontPage Explorer\Recent Web List");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Word\Settings\Open\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Word\Settings\Save As\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Word\Data");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Excel\Settings\Open\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Excel\Settings\Save As\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Excel\Recent Files");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft FrontPage\Settings\Open File\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft FrontPage\Settings\Save As\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\FrontPage\Explorer\FrontPage Explorer\Recent File List");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\FrontPage\Explorer\FrontPage Explorer\Recent Page List");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\FrontPage\Explorer\FrontPage Explorer\Recent Web List");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\FrontPage\Explorer\FrontPage Explorer\Recently Created Servers");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\FrontPage\Editor\Recently Used URLs");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft PowerPoint\Settings\Open\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft PowerPoint\Settings\Save As\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\PowerPoint\Recent File List");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Access\Settings\Open\File Name MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\9.0\Common\Open Find\Microsoft Access\Settings\File New Database\File Name MRU");

                // The version number is part of the path, so each version is listed on its own.
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\12.0\Publisher\Recent File List");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\12.0\SharePoint Designer\Recent File List");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\12.0\SharePoint Designer\Recent Page List"); 
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\12.0\SharePoint Designer\Recent Web List");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\12.0\Common\General\RecentFiles");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\12.0\Word\File MRU");
                this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Office\12.0\Excel\File MRU");

            }
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit");
            this.TryDeleteSubKeyTree(localKey, @"Software\RealNetworks\RealPlayer\6.0\Preferences\");
            this.TryDeleteSubKeyTree(localKey, @"Software\RealNetworks\RealPlayer\7.0\Preferences\");
            this.TryDeleteSubKeyTree(localKey, @"Software\RealNetworks\RealPlayer\8.0\Preferences\");   
            // Plain DeleteSubKey fails, and the failure is ignored, when the key still has
            // subkeys.
            this.TryDeleteSubKey(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\OpenSaveMRU\ram");
            this.TryDeleteSubKeyTree(localKey, @"Software\Kazaa\Kazaa Lite\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Kazaa\Kazaa Lite\Search");
            this.TryDeleteSubKeyTree(localKey, @"Software\Kazaa\Search");
            this.TryDeleteSubKeyTree(localKey, @"Software\Kazaa\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Doc Find Spec MRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\FindComputerMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\PrnPortsMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\StreamMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit\Favorites");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Applets\Paint\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Applets\Wordpad\Recent File List");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\LastVisitedMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\OpenSaveMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\MediaPlayer\Player\RecentFileList");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\MediaPlayer\Player\RecentURLList");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Search Assistant\ACMru\5603");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Search Assistant\ACMru\5001");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Search Assistant\ACMru\5647");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Terminal Server Client\Default");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Streams");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\Streams\MRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\Shell\BagMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\Shell\Bags");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\ShellNoRoam\BagMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Microsoft\Windows\ShellNoRoam\Bags");
            this.TryDeleteSubKeyTree(localKey, @"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\BagMRU");
            this.TryDeleteSubKeyTree(localKey, @"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\Bags");
            // Removes only the ShellState value and leaves the key in place.
            this.TryDeleteValue(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer", "ShellState");
            this.TryDeleteValue(localKey, @"Software\Microsoft\Windows\CurrentVersion\Explorer\CabinetState", "ShellState");

            //Run clear on firefox/netscape
            base.CallCleanEvent(CleanTaskInfo.HistoryMozilla);
            // Only paths ending in "prefs.js" get the preference edit. The database names are
            // derived from each path in the list.
            List<string> profileFiles = BrowserHelper.GetNetscapeMozillaProfileFiles();
            Exception lastError = null;
            foreach (string file in profileFiles)
            {
                try
                {
                    // Windows file names ignore case, so the lowercased path reads and writes the
                    // same file.
                    string filelower = file.ToLower();
                    if (filelower.EndsWith("prefs.js") && File.Exists(filelower))
                    {
                        string text = File.ReadAllText(filelower);
                        // Appends a false entry when the preference name is absent. Otherwise it
                        // replaces only the exact "true" line with this spacing.
                        if (text.ToLower().IndexOf("browser.sessionstore.enabled") < 0)
                        {
                            text += "\r\nuser_pref(\"browser.sessionstore.enabled\", false);\r\n";
                        }
                        else
                        {
                            text = text.Replace("user_pref(\"browser.sessionstore.enabled\", true);", "user_pref(\"browser.sessionstore.enabled\", false);");
                        }
                        // File.WriteAllText writes UTF-8 without a byte order mark.
                        File.WriteAllText(filelower, text);
                    }
                    // Example: "...\\p.default\\prefs.js" becomes "...\\p.default\\places.sqlite".
                    // Replace changes every occurrence.
                    string places = file.ToLower().Replace("prefs.js", "places.sqlite");
                    // A locked database or an unexpected schema throws here. That skips the rest
                    // of this profile but not later profiles.
                    if (File.Exists(places))
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + places))
                    {
                        conn.Open();
                        SQLiteCommand cmd = new SQLiteCommand(conn);
                        // Visits go first so that the next statement can find places that no
                        // longer have any visit.
                        cmd.CommandText = "DELETE FROM moz_historyvisits";
                        cmd.ExecuteNonQuery();
                        // Keeps places still referenced by a bookmark, and "place:" URLs. Removes
                        // all other places without visits.
                        cmd.CommandText = "DELETE FROM moz_places WHERE id IN (SELECT h.id FROM moz_places h LEFT OUTER JOIN moz_historyvisits v ON h.id = v.place_id LEFT OUTER JOIN moz_bookmarks b ON h.id = b.fk WHERE v.id IS NULL AND b.id IS NULL AND SUBSTR(h.url,1,6) <> 'place:')";
                        cmd.ExecuteNonQuery();
                        // Runs after moz_places so that icons of the places just removed count as
                        // orphaned.
                        cmd.CommandText = "DELETE FROM moz_favicons WHERE id IN (SELECT f.id FROM moz_favicons f LEFT OUTER JOIN moz_places h ON f.id = h.favicon_id WHERE h.favicon_id IS NULL)";
                        cmd.ExecuteNonQuery();

                        // Drops annotations with expiration 0. The next statement drops those
                        // whose place is gone, or that have no visit left unless their expiration
                        // is 4.
                        cmd.CommandText = "DELETE FROM moz_annos WHERE expiration = 0";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM moz_annos WHERE id IN (SELECT a.id FROM moz_annos a LEFT OUTER JOIN moz_places p ON a.place_id = p.id LEFT OUTER JOIN moz_historyvisits v ON a.place_id = v.place_id WHERE p.id IS NULL OR (v.id IS NULL AND a.expiration != 4))";
                        cmd.ExecuteNonQuery();
                        // Copies item annotations named by ?1 onto the bookmarked place, one row
                        // per place and attribute. The next statement then deletes those item
                        // annotations.
                        cmd.CommandText = "INSERT OR REPLACE INTO moz_annos SELECT null, b.fk, t.anno_attribute_id, t.mime_type, t.content, t.flags, t.expiration, t.type, t.dateAdded, t.lastModified FROM moz_items_annos t JOIN moz_anno_attributes n ON t.anno_attribute_id = n.id JOIN moz_bookmarks b ON b.id = t.item_id WHERE n.name = ?1 GROUP BY b.fk, t.anno_attribute_id";
                        SQLiteParameter parm = new SQLiteParameter("1");
                        parm.Value = "URIProperties/characterSet";
                        cmd.Parameters.Add(parm);
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM moz_items_annos WHERE id IN (SELECT t.id FROM moz_items_annos t JOIN moz_anno_attributes n ON t.anno_attribute_id = n.id WHERE n.name = ?1)";
                        cmd.Parameters.Add(parm);
                        cmd.ExecuteNonQuery();
                        // Removes item annotations whose bookmark no longer exists.
                        cmd.CommandText = "DELETE FROM moz_items_annos WHERE id IN (SELECT a.id FROM moz_items_annos a LEFT OUTER JOIN moz_bookmarks b ON a.item_id = b.id WHERE b.id IS NULL)";
                        cmd.ExecuteNonQuery();
                        // Keeps an attribute only while some place or bookmark annotation still
                        // uses it.
                        cmd.CommandText = "DELETE FROM moz_anno_attributes WHERE id NOT IN (SELECT DISTINCT a.id FROM moz_anno_attributes a JOIN moz_annos b ON b.anno_attribute_id = a.id JOIN moz_places p ON b.place_id = p.id) AND id NOT IN (SELECT DISTINCT a.id FROM moz_anno_attributes a JOIN moz_items_annos c ON c.anno_attribute_id = a.id JOIN moz_bookmarks p ON c.item_id = p.id)";
                        cmd.ExecuteNonQuery();
                        // Clears typed-input history unconditionally.
                        cmd.CommandText = "DELETE FROM moz_inputhistory";
                        cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                    string downloads = file.ToLower().Replace("prefs.js", "downloads.sqlite");
                    if (File.Exists(downloads))
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + downloads))
                    {
                        conn.Open();
                        SQLiteCommand cmd = new SQLiteCommand(conn);
                        // Removes every download entry.
                        cmd.CommandText = "DELETE FROM moz_downloads";
                        cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                    string formhistory = file.ToLower().Replace("prefs.js", "formhistory.sqlite");
                    if (File.Exists(formhistory))
                    using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + formhistory))
                    {
                        conn.Open();
                        SQLiteCommand cmd = new SQLiteCommand(conn);
                        // Removes every stored form entry.
                        cmd.CommandText = "DELETE FROM moz_formhistory";
                        cmd.ExecuteNonQuery();                            
                        conn.Close();
                    }

                }
                catch (Exception e)
                {
                    // Only the last profile's error is kept. Later profiles are still processed.
                    lastError = e;
                }
            }


            // Clear Media Player and Real Player MRU files

            base.FileDeleter.DeleteFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"real\realplayer\realplayer.ste"));
            // Files found are handed to search_Files and deleted there.
            base.FileSearch.Find(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"real\realplayer\history"));
            // Only playlists matching "*.wpl" are searched for in this folder.
            base.FileSearch.Find(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"microsoft\media player"), "*.wpl");
            //Clear recent jump list destinations
            string folder = Environment.ExpandEnvironmentVariables(@"%APPDATA%\Microsoft\Windows\Recent\AutomaticDestinations");
            // Jump list folders come from %APPDATA%, expanded here.
            base.FileSearch.Find(folder);
            folder = Environment.ExpandEnvironmentVariables(@"%APPDATA%\Microsoft\Windows\Recent\CustomDestinations");
            base.FileSearch.Find(folder);

            // Clear google chrome
            base.CallCleanEvent(CleanTaskInfo.HistoryChrome);
            // These go through FileDeleter, so its exception patterns and wipe apply.
            List<string> historyFiles = BrowserHelper.GetChromeHistoryFiles();
            foreach (string file in historyFiles) {
                FileDeleter.DeleteFile(file);
            }

            // Clear google Chrome cache
            base.CallCleanEvent(CleanTaskInfo.CacheChrome);
            List<string> cacheFiles = BrowserHelper.GetChromeCacheFiles();
            foreach (string file in cacheFiles)
            {
                FileDeleter.DeleteFile(file);
            }

            // Rethrown only after every step has run, so a profile failure does not skip the file
            // cleaning.
            if (lastError != null)
                throw lastError;
        }


        /// <summary>
        /// Acts only for the three roots checked here, and any other key does nothing. A missing
        /// subkey makes OpenSubKey return null, and the resulting exception is swallowed like a
        /// missing value.
        /// </summary>
        private void TryDeleteValue(RegistryKey key, string path, string ValueName)
        {
           try
                    {
                         if (key == Registry.CurrentUser)
                            using (RegistryKey sub = Registry.CurrentUser.OpenSubKey(path, true)) sub.DeleteValue(ValueName);            
                         if (key == Registry.ClassesRoot)
                             using (RegistryKey sub = Registry.ClassesRoot.OpenSubKey(path, true)) sub.DeleteValue(ValueName);            
                         if (key == Registry.LocalMachine)
                             using (RegistryKey sub = Registry.LocalMachine.OpenSubKey(path, true)) sub.DeleteValue(ValueName);            
                    }   
                    catch (Exception) {
                    }
        }

        /// <summary>
        /// DeleteSubKey throws when the key is missing or still has subkeys. Both cases are
        /// ignored.
        /// </summary>
        private void TryDeleteSubKey(RegistryKey key, string subkey)
        {
            try
            {
                key.DeleteSubKey(subkey);
            }
            catch (Exception)
            {
            }
        }

       
        /// <summary>
        /// A missing key or denied access is ignored.
        /// </summary>
        private void TryDeleteSubKeyTree(RegistryKey key, string subKey)
        {
            try
            {
                key.DeleteSubKeyTree(subKey);
            }
            catch (Exception)
            {
            }
        }

    
        /// <summary>
        /// Called with each batch the search reports. The return value is IsRunning, so after Stop
        /// the callback answers false. DoEvents keeps a UI-thread caller responsive between
        /// batches.
        /// </summary>
        private bool search_Files(FileInfo[] file)
        {
            foreach (FileInfo info in file)
            {
                base.FileDeleter.DeleteFile(info.FullName);
            }
            Application.DoEvents();
            return base.IsRunning;
        }

        /// <summary>
        /// Kept unconverted, for the name check in DoTask.
        /// </summary>
        private string[] _exceptions;
    }
}
