/*
 * Undoes DisableFormSuggest by writing the same keys and value names, this time with "yes" or "1"
 * strings and DWORD 0 for DisableDomainCreds. Every write is tried on its own, and a failure does
 * not skip the later ones. At the end the most recent exception is rethrown, so a single failed
 * write makes the whole task fail.
 */
namespace SCleaner.Cleaning
{
    using Microsoft.Win32;

    public class EnableFormSuggest : CleanTask
    {
        protected override void DoTask()
        {
            CallCleanEvent(CleanTaskInfo.FormSuggestEnable);        
            RegistryKey key = null;
            // If several writes fail, only the last failure survives, because each catch replaces
            // the earlier one.
            System.Exception lastError = null;
            try
            {
                // A missing key gives null here, and the SetValue call on it throws, which the
                // catch below records.
                key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main", true);
                key.SetValue("FormSuggest Passwords", "yes");
                key.Close();
            }
            catch (System.Exception e)
            {
                lastError = e;
            }
            try
            {
                key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main", true);
                key.SetValue("Use FormSuggest", "yes");
                key.Close();
            }
            catch (System.Exception e)
            {
                lastError = e;
            }
            try
            {
                key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
                key.SetValue("Use FormSuggest", "1");
                key.Close();
            }
            catch (System.Exception e)
            {
                lastError = e;
            }
            try
            {
                key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
                key.SetValue("Use FormSuggest", "1");
                key.Close();
            }
            catch (System.Exception e)
            {
                lastError = e;
            }
            try
            {
                // Needs write access to the machine hive; without it this step fails and its
                // exception becomes lastError.
                key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa", true);
                // Passing 0 as an int stores a DWORD, matching the type written by
                // DisableFormSuggest.
                key.SetValue("DisableDomainCreds", 0);
                key.Close();
            }
            catch (System.Exception e)
            {
                lastError = e;
            }
            // Checked only after every block has run, so all writes are tried before the task
            // reports failure.
            if (lastError != null)
                throw lastError;
        }
    }
}
