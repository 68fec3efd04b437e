/*
 * Clears recently-used and history traces for Mozilla-family browsers, Opera, AOL and the system
 * as one cleaning task. DoTask announces each section through CallCleanEvent and deletes known
 * files through FileDeleter. For folder sweeps it subscribes search_Files to FileSearch.Files, so
 * each batch FileSearch.Find reports is deleted. Opera's autosaved session file is rewritten
 * rather than deleted, so only its history sections are removed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;



using System.IO;


namespace SCleaner.Cleaning
{
  public class Recent : CleanTaskFileSupport
  {

    public Recent(FileDeleter deleter)
      : base(deleter)
    {
    }


    protected override void DoTask()
    {
      FileSearch.Files += new FileSearch.FilesFound(search_Files);
      CallCleanEvent(CleanTaskInfo.RecentMozilla);

      // For each prefs.js found, the sibling history.dat and downloads.rdf paths are derived by
      // replacing the file name within the lowercased path.
      foreach (string profile in BrowserHelper.GetNetscapeMozillaProfileFiles()) {
        if (profile.ToLower().Contains("prefs.js")) {
          string history = profile.ToLower().Replace("prefs.js", "history.dat");
          FileDeleter.DeleteFile(history);

          string download = profile.ToLower().Replace("prefs.js", "downloads.rdf");
          FileDeleter.DeleteFile(download);

        }
      }



      CallCleanEvent(CleanTaskInfo.RecentOpera);


      string operapath = BrowserHelper.GetOperaDirectory();
      FileDeleter.DeleteFile(Path.Combine(operapath, "autopera.win"));
      FileDeleter.DeleteFile(Path.Combine(operapath, "opera.dir"));
      FileDeleter.DeleteFile(Path.Combine(operapath, "urlwarn.Dir"));

      FileDeleter.DeleteFile(Path.Combine(operapath,"profile\\autopera.win"));
      FileDeleter.DeleteFile(Path.Combine(operapath,"profile\\opera.dir"));
      FileDeleter.DeleteFile(Path.Combine(operapath,"profile\\urlwarn.Dir"));
      
      // Keeps the autosaved session but drops each history section from it. A line containing '['
      // and "history" starts skipping, and the next line containing '[' ends the skip before that
      // same line is tested again. For lines [window], a, [history], u1, [next], the kept lines
      // are [window], a, [next].
      string autosave = Path.Combine(operapath, "sessions\\autosave.win");
      if (File.Exists(autosave)) {
        string[] lines = File.ReadAllLines(autosave);
          List<string> newlines = new List<string>();
          bool skip = false;
          for (int i = 0; i < lines.Length; i++) {
            if (skip) if (lines[i].Contains("[")) skip = false;
            if (lines[i].Contains("[") && lines[i].Contains("history")) skip = true;
            if (!skip) newlines.Add(lines[i]);
          }
          File.WriteAllLines(autosave, newlines.ToArray());
      }
      

      CallCleanEvent(CleanTaskInfo.RecentAOL);

      FileSearch.Find(Path.Combine(BrowserHelper.GetAOLPath(), "organize"), "*.arl");

      CallCleanEvent(CleanTaskInfo.RecentSystem);

      FileSearch.Find(Environment.GetFolderPath(Environment.SpecialFolder.Recent));
      FileSearch.Find(Environment.GetFolderPath(Environment.SpecialFolder.History));

      FileSearch.Find(
        Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        @"Microsoft\Office\Zuletzt verwendet\"));

      // Opera's global history, visited-link and download files are deleted after the system
      // sweep, both in the profile directory and in its "profile" subfolder.
      FileDeleter.DeleteFile(Path.Combine(operapath,"global.dat"));
      
      FileDeleter.DeleteFile(Path.Combine(operapath,"vlink4.dat"));
      
      FileDeleter.DeleteFile(Path.Combine(operapath,"download.dat"));

      FileDeleter.DeleteFile(Path.Combine(operapath,"profile\\global.dat"));
      
      FileDeleter.DeleteFile(Path.Combine(operapath,"profile\\vlink4.dat"));
      
      FileDeleter.DeleteFile(Path.Combine(operapath,"profile\\download.dat"));

    }

    /// <summary>
    /// Receives each batch of files found by FileSearch.Find and deletes them, then pumps the
    /// message loop so the window keeps responding. It returns IsRunning as the handler's result.
    /// </summary>
    private bool search_Files(FileInfo[] file)
    {
      foreach (FileInfo fi in file) {
        FileDeleter.DeleteFile(fi.FullName);
      }
      Application.DoEvents();
      return IsRunning;
    }

  }
}
