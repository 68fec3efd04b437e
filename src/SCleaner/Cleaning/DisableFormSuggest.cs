/*
 * Turns off browser form and password suggestions by writing string values under two per-user
 * registry keys, and sets DisableDomainCreds to DWORD 1 under the machine Lsa key. Each write sits
 * in its own try block, so one failure does not stop the others. Once all writes have been tried,
 * the last exception caught, if any, is rethrown so the caller still sees the task fail.
 */
namespace SCleaner.Cleaning
{
    using Microsoft.Win32;

    public class DisableFormSuggest : CleanTask
    {
        protected override void DoTask()
        {
            CallCleanEvent(CleanTaskInfo.FormSuggestDisable);

            // Reused by every block: each block reopens its key with write access and closes it
            // before the next block.
            RegistryKey key = null;
            // Keeps only the most recent failure, because each catch overwrites it.
            System.Exception lastError = null;
            try
            {
                // OpenSubKey returns null when the key is absent, so SetValue then throws a
                // NullReferenceException, which the catch records.
                key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main", true);
                key.SetValue("FormSuggest Passwords", "no");
                key.Close();
            }
            catch (System.Exception e)
            {
                lastError = e;
            }
            try
            {
                key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main", true);
                key.SetValue("Use FormSuggest", "no");
                key.Close();
            }
            catch (System.Exception e)
            {
                lastError = e;
            }
            try
            {
                key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
                key.SetValue("Use FormSuggest", "0");
                key.Close();
            }
            catch (System.Exception e)
            {
                lastError = e;
            }
            try
            {
                key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings", true);
                key.SetValue("Use FormSuggest", "0");
                key.Close();
            }
            catch (System.Exception e)
            {
                lastError = e;
            }
            try
            {
                // Writing under LocalMachine can fail without enough rights; that error is
                // recorded like the others.
                key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa", true);
                // An int argument is stored as a DWORD, unlike the string values above.
                key.SetValue("DisableDomainCreds", 1);
                key.Close();
            }
            catch (System.Exception e)
            {
                lastError = e;
            }
            // Runs only after all five writes have been tried.
            if (lastError != null)
                throw lastError;
        }

    }
}
