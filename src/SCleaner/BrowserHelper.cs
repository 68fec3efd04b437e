/*
 * Locates where Firefox/Mozilla, Opera, Internet Explorer, Chrome and AOL keep their profiles,
 * caches, history files and executables, using disk paths and registry entries; it can also kill
 * running browser processes or open a URL. Every method is static and keeps no state. Lookups
 * probe fixed candidate locations in order and return the first that exists. Missing locations
 * give an empty string, null or an empty list. The Opera lookups chain: GetOperaIni searches
 * inside GetOperaDirectory's result, and GetOperaTempDirectory reads the file GetOperaIni finds.
 */
using System;
using System.Collections.Generic;

using System.Text;

namespace SCleaner
{
  public class BrowserHelper
  {
    /// <summary>
    /// Kills each running process whose name exactly matches one of the three cased names, which
    /// carry no ".exe". A failed Kill, such as on access denial or a process that already exited,
    /// is swallowed so the loop goes on to the remaining processes.
    /// </summary>
    public static void CloseAllInternetSessions()
    {
      System.Diagnostics.Process[] ps = System.Diagnostics.Process.GetProcesses();
      foreach (System.Diagnostics.Process p in ps) {
        switch (p.ProcessName) {
          case "firefox":
          case "opera":
          case "iexplore":
            try {
              p.Kill();
            }
            catch {
            }
            break;
        }
      }
    }


    /// <summary>
    /// Tries the nested profile layout before the flatter one and returns the first existing
    /// directory, or an empty string when neither exists.
    /// </summary>
    public static string GetOperaDirectory()
    {
      string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      string opera = string.Empty;

      opera = System.IO.Path.Combine(path, @"Opera\opera\profile");
      if (System.IO.Directory.Exists(opera)) {
        return opera;
      }

      opera = System.IO.Path.Combine(path, @"Opera\profile");
      if (System.IO.Directory.Exists(opera)) {
        return opera;
      }

      return string.Empty;
    }

    /// <summary>
    /// Returns the text before the first inner quote of the htmlfile open command's default value.
    /// For a value of "C:\x\iexplore.exe" -nohome, Trim removes only the leading quote and the
    /// split on '"' yields C:\x\iexplore.exe. A value with no quotes comes back whole, and a
    /// missing key gives an empty string.
    /// </summary>
    public static string GetIEDirectory()
    {
      string path2 = @"htmlfile\shell\open\command";
      Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(path2, false);
      if (rkey == null) return string.Empty;
      string s = (string)rkey.GetValue(null, string.Empty);
      string path;
      path = s.Trim('"').Split(new char[] { '"' })[0];
      return path;
    }

    public static void SetIESafeSession(bool enableSafeSession)
    {
      
    }

    /// <summary>
    /// Probes four ini file names in fixed order inside the Opera profile directory and returns the
    /// first that exists. GetOperaDirectory is re-evaluated for each candidate; when it is empty,
    /// each candidate is a bare file name resolved against the current working directory.
    /// </summary>
    public static string GetOperaIni()
    {
      string ini = string.Empty;

      ini = System.IO.Path.Combine(GetOperaDirectory(), "opera6.ini");
      if (System.IO.File.Exists(ini)) {
        return ini;
      }
      ini = System.IO.Path.Combine(GetOperaDirectory(), "opera.ini");
      if (System.IO.File.Exists(ini)) {
        return ini;
      }
      ini = System.IO.Path.Combine(GetOperaDirectory(), "OperaDef6.ini");
      if (System.IO.File.Exists(ini)) {
        return ini;
      }
      ini = System.IO.Path.Combine(GetOperaDirectory(), "Opera6.ini");
      if (System.IO.File.Exists(ini)) {
        return ini;
      }
      return string.Empty;
    }

    /// <summary>
    /// Takes the text after the first '=' of the first line containing the lowercase key "cache
    /// directory4" as the cache path. For cache directory4=D:\op\cache4 the split gives
    /// D:\op\cache4.
    /// </summary>
    public static string GetOperaTempDirectory()
    {
      string iniFile = GetOperaIni();
      // With no ini file found, the empty string is returned directly and the fixed fallback
      // directories below are never tried.
      if (iniFile == string.Empty) return iniFile;

      string line = string.Empty;
      bool found = false;

      System.IO.StreamReader reader = new System.IO.StreamReader(iniFile, Encoding.Default);
      while (!reader.EndOfStream) {
        line = reader.ReadLine();
        if (line.Contains("cache directory4")) {
          found = true;
          break;
        }
      }
      reader.Close();
      // If the key is absent or its line has no '=', iniFile still holds the ini file's own path,
      // which is not a directory, so the checks below move on to the fallbacks.
      if (found) {
        string[] lineParts = line.Split('=');
        if (lineParts.Length > 1)
          iniFile = lineParts[1];
      }
      
      // Each fallback replaces the candidate only while the current one is not an existing
      // directory. The configured cache path therefore wins, then the three fixed locations in
      // this order, and if none exists the result is empty.
      if (!System.IO.Directory.Exists(iniFile)) iniFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"opera\cache4");
      if (!System.IO.Directory.Exists(iniFile)) iniFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"opera\opera7\profile\cache4");
      if (!System.IO.Directory.Exists(iniFile)) iniFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Opera\Opera\profile\cache4");
      if (System.IO.Directory.Exists(iniFile)) {
        return iniFile;
      }
      return string.Empty;
    }


    /// <summary>
    /// Reads AppPath from the AOL key under HKLM, strips trailing semicolons, and returns it only
    /// if that directory exists; a missing key or value gives an empty string.
    /// </summary>
    public static string GetAOLPath()
    {
      Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.LocalMachine;
      rkey = rkey.OpenSubKey(@"Software\AmericaOnline\AmericaOnline\CurrentVersion");
      string path = string.Empty;

      if (rkey != null) path = rkey.GetValue("AppPath") as string ?? string.Empty;

      if (path.EndsWith(";")) {
        path = path.TrimEnd(';');
      }
      
      if (System.IO.Directory.Exists(path)) {
        return path;
      }
      return string.Empty;
    }

    /// <summary>
    /// Lists files directly in the default Chrome profile's Cache folder, without recursing into
    /// subfolders. If GetFiles throws, for instance because the folder is absent, the exception is
    /// swallowed and the list comes back empty.
    /// </summary>
    public static List<string> GetChromeCacheFiles()
    {
      List<string> retval = new List<string>();

      string spath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
      spath = System.IO.Path.Combine(spath, @"Google\Chrome\User Data\Default\Cache\");

      try {
        string[] files = System.IO.Directory.GetFiles(spath, "*.*");
        foreach(string file in files) {
          if (System.IO.File.Exists(file)) retval.Add(file);
        }

      }
      catch {
      }
      return retval;
    }

    /// <summary>
    /// Collects whichever of the fixed history, session, tab, thumbnail, visited-link and top-site
    /// files exist in the default Chrome profile. It then adds every file matching "History Index*"
    /// there; if that listing throws, only the fixed entries already found are returned.
    /// </summary>
    public static List<string> GetChromeHistoryFiles()
    {
      List<string> retval = new List<string>();

      string spath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
      spath = System.IO.Path.Combine(spath, @"Google\Chrome\User Data\Default\");
      
      string file = System.IO.Path.Combine(spath, "Archived History");
      if (System.IO.File.Exists(file)) retval.Add(file);

      file = System.IO.Path.Combine(spath, "Current Session");
      if (System.IO.File.Exists(file)) retval.Add(file);

      file = System.IO.Path.Combine(spath, "Current Tabs");
      if (System.IO.File.Exists(file)) retval.Add(file);

      file = System.IO.Path.Combine(spath, "History");
      if (System.IO.File.Exists(file)) retval.Add(file);
      
      file = System.IO.Path.Combine(spath, "Last Session");
      if (System.IO.File.Exists(file)) retval.Add(file);

      file = System.IO.Path.Combine(spath, "Last Tabs");
      if (System.IO.File.Exists(file)) retval.Add(file);

      file = System.IO.Path.Combine(spath, "Thumbnails");
      if (System.IO.File.Exists(file)) retval.Add(file);
      file = System.IO.Path.Combine(spath, "Visited Links");
      if (System.IO.File.Exists(file)) retval.Add(file);
      file = System.IO.Path.Combine(spath, "Top Sites");
      if (System.IO.File.Exists(file)) retval.Add(file);

      try {
        string[] files = System.IO.Directory.GetFiles(spath, "History Index*");
        foreach (string dbfile in files) {
          if (System.IO.File.Exists(dbfile)) retval.Add(dbfile);
        }

      }
      catch {
      }
      return retval;
    }

    /// <summary>
    /// Returns the default Chrome profile's Cookies file path if it exists, otherwise an empty
    /// string.
    /// </summary>
    public static string GetChromeCookieFile()
    {
      string spath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
      spath = System.IO.Path.Combine(spath, @"Google\Chrome\User Data\Default\Cookies");
      if (System.IO.File.Exists(spath)) return spath;
      return "";
    }

    /// <summary>
    /// Gathers files whose names contain "prefs.js" from three profile roots via
    /// FileSearch.DirectFind. It then scans the Firefox root again for files whose DirectoryName
    /// contains "\cache\". Because DirectoryName has no trailing separator, a file in ...\cache\0A
    /// matches while one directly in ...\cache does not.
    /// </summary>
    public static List<string> GetNetscapeMozillaProfileFiles()
    {
      List<string> retval = new List<string>();
      string profile;

      string appPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

      profile = System.IO.Path.Combine(appPath, @"Mozilla\Profiles");
      System.IO.FileInfo[] files = FileSearch.DirectFind(profile);
      foreach (System.IO.FileInfo file in files) {
        if (file.Name.Contains("prefs.js")) retval.Add(file.FullName);
      }

      profile = System.IO.Path.Combine(appPath, @"Phoenix\Profiles");
      files = FileSearch.DirectFind(profile);
      foreach (System.IO.FileInfo file in files) {
        if (file.Name.Contains("prefs.js")) retval.Add(file.FullName);
      }

      profile = System.IO.Path.Combine(appPath, @"Mozilla\Firefox\Profiles");
      files = FileSearch.DirectFind(profile);
      foreach (System.IO.FileInfo file in files) {
        if (file.Name.Contains("prefs.js")) retval.Add(file.FullName);
      }

      profile = System.IO.Path.Combine(appPath, @"Mozilla\Firefox\Profiles");
      files = FileSearch.DirectFind(profile);
      foreach (System.IO.FileInfo file in files) {
        if (file.DirectoryName.Contains(@"\cache\")) retval.Add(file.FullName);
      }

      return retval;
    }

    /// <summary>
    /// Builds the IE executable path from the App Paths "Path" value, trimming trailing semicolons;
    /// null when the key or value is missing.
    /// </summary>
    public static string GetIEFileName()
    {
      Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.LocalMachine;
      rkey = rkey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\IEXPLORE.EXE");
      if (rkey == null) return null;
      string sls = rkey.GetValue("Path") as string;
      if (sls == null) return null;
      return System.IO.Path.Combine(sls.TrimEnd(';'), "iexplore.exe");
    }

    /// <summary>
    /// Follows CurrentVersion to that version's Main subkey and returns its PathToExe value; any
    /// missing key or value along the way yields null.
    /// </summary>
    public static string GetFirefoxFileName()
    {
      Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.LocalMachine;
      rkey = rkey.OpenSubKey(@"Software\Mozilla\Mozilla Firefox");
      if (rkey == null) return null;
      string ver = rkey.GetValue("CurrentVersion") as string;
      if (ver == null) return null;
      rkey = rkey.OpenSubKey(ver + @"\Main");
      if (rkey == null) return null;
      return rkey.GetValue("PathToExe") as string;
    }

    /// <summary>
    /// Uses "Last Directory" if present, otherwise the first existing value from "Last Directory0"
    /// through "Last Directory9", and appends opera.exe. Returns null if the Opera key is missing
    /// or none of the eleven values exists.
    /// </summary>
    public static string GetOperaFileName()
    {
      Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.CurrentUser;
      rkey = rkey.OpenSubKey(@"Software\Opera Software");
      if (rkey == null) return null;
      string lr = rkey.GetValue("Last Directory") as string;
      if (lr != null) return System.IO.Path.Combine(lr, "opera.exe");
      for (int i = 0; i < 10; i++) {
        lr = rkey.GetValue("Last Directory"+i.ToString()) as string;
        if (lr != null) return System.IO.Path.Combine(lr, "opera.exe");
      }
      return null;
    }

    /// <summary>
    /// Same lookup as GetFirefoxFileName, but under the mozilla.org key.
    /// </summary>
    public static string GetMozillaFileName()
    {
      Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.LocalMachine;
      rkey = rkey.OpenSubKey(@"Software\mozilla.org\Mozilla");
      if (rkey == null) return null;
      string ver = rkey.GetValue("CurrentVersion") as string;
      if (ver == null) return null;
      rkey = rkey.OpenSubKey(ver + @"\Main");
      if (rkey == null) return null;
      return rkey.GetValue("PathToExe") as string;
    }

    /// <summary>
    /// When GetAOLPath finds nothing it returns an empty string, so the result is then just
    /// "aol.exe".
    /// </summary>
    public static string GetAOLFileName()
    {
      return System.IO.Path.Combine(GetAOLPath(), "aol.exe");
    }

    /// <summary>
    /// With UseShellExecute the shell opens the URL in whatever program is registered for its
    /// scheme, not necessarily any browser located above.
    /// </summary>
    public static void OpenWebbrowser(string url)
    {
      System.Diagnostics.Process prc = new System.Diagnostics.Process();
      prc.StartInfo = new System.Diagnostics.ProcessStartInfo(url);
      prc.StartInfo.UseShellExecute = true;
      prc.Start();
    }
  }
}
