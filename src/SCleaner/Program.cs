/*
 * Turns the command-line words into cleaning tasks and runs them one after another under a status
 * dialog, then opens the memory window if that job was named. CreateTasks returns the task list
 * together with the FileDeleter that the file tasks share and a flag for the memory job. A null
 * list makes Main show the usage text and stop. RunTasks connects the deleter and each task's
 * events to the dialog, and lets a closed dialog stop the current task and skip the rest.
 */
namespace SCleaner
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using SCleaner.Cleaning;
    using SCleaner.Dialogs;

    public static class Program
    {
        /// <summary>
        /// Words are matched without regard to case, and the spelling stored here is what the
        /// switch in CreateTasks compares against. A job added here needs a case there too, or it
        /// is accepted and silently does nothing.
        /// </summary>
        private static readonly string[] Jobs = { "History", "Recent", "DisableFormSuggest", "EnableFormSuggest", "Memory" };

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            FileDeleter deleter;
            bool memory;
            List<CleanTask> tasks = CreateTasks(args, out deleter, out memory);
            if (tasks == null)
            {
                MessageBox.Show("Usage: SCleaner " + string.Join(" | ", Jobs) + " [-x PATTERN]...", "SCleaner");
                return;
            }
            // The Memory job adds no task, so "Memory" on its own gives an empty list and no
            // status dialog.
            if (tasks.Count > 0)
                RunTasks(tasks, deleter, new StatusDialog());
            if (memory)
                Application.Run(new frmMemoryClear());
        }

        /// <summary>
        /// Turns the arguments into the cleaning tasks, in the order named.
        /// </summary>
        /// <returns>NULL when no job is named or a word is not known.</returns>
        public static List<CleanTask> CreateTasks(string[] args, out FileDeleter deleter, out bool memory)
        {
            List<string> jobs = new List<string>();
            List<string> exceptions = new List<string>();
            deleter = null;
            memory = false;
            for (int i = 0; i < args.Length; i++)
            {
                // A "-x" followed by a value takes that value as an exception pattern and skips
                // over it. A "-x" in last place falls through to the job lookup, is unknown, and
                // makes the whole call return null.
                if (args[i] == "-x" && i + 1 < args.Length)
                {
                    exceptions.Add(args[++i]);
                    continue;
                }
                // Array.Find returns the table's own spelling, so "history" becomes "History". One
                // unknown word rejects all the arguments, even when valid jobs came before it.
                string job = Array.Find(Jobs, name => string.Equals(name, args[i], StringComparison.OrdinalIgnoreCase));
                if (job == null)
                    return null;
                jobs.Add(job);
            }
            // Arguments holding only "-x" pairs, or none at all, name no job; these also return
            // null, and deleter stays null.
            if (jobs.Count == 0)
                return null;

            // One deleter carrying the exception patterns serves every file task and RunTasks, and
            // History also gets its own copy of the patterns. A job named twice gives two tasks.
            deleter = new FileDeleter(new RandomOverwrite(), exceptions.ToArray());
            List<CleanTask> tasks = new List<CleanTask>();
            foreach (string job in jobs)
            {
                switch (job)
                {
                    case "History": tasks.Add(new History(deleter, exceptions.ToArray())); break;
                    case "Recent": tasks.Add(new Recent(deleter)); break;
                    case "DisableFormSuggest": tasks.Add(new DisableFormSuggest()); break;
                    case "EnableFormSuggest": tasks.Add(new EnableFormSuggest()); break;
                    case "Memory": memory = true; break;
                }
            }
            return tasks;
        }

        /// <summary>
        /// Runs the tasks one after another while the dialog shows what they do,
        /// then keeps the dialog open until it closes itself or is closed by hand.
        /// </summary>
        public static void RunTasks(List<CleanTask> tasks, FileDeleter deleter, StatusDialog dialog)
        {
            CleanTask running = null;
            bool closed = false;
            // running and closed are shared with this handler, which can fire while a task is
            // still inside Run (the tests close the dialog from a FileDeleting handler). Stop then
            // clears that task's running flag so its file search can end early.
            dialog.FormClosed += delegate
            {
                closed = true;
                if (running != null)
                    running.Stop();
            };
            deleter.FileDeleting += new FileDeleter.FileDeletingEvent(dialog.SetInfoText);
            // The bar moves one step for each finished task, so with three tasks it reaches 3 when
            // all are done. A task that throws still counts.
            dialog.ProgressBar.Maximum = tasks.Count;
            dialog.ProgressBar.Step = 1;
            dialog.Show();

            foreach (CleanTask task in tasks)
            {
                running = task;
                task.CleanEvent += delegate(CleanTaskInfo info) { dialog.AddStatusText(info.ToString()); };
                try
                {
                    task.Run();
                }
                catch (Exception e)
                {
                    // A failing task is reported in red, and the next task still runs.
                    dialog.AddStatusText(e.Message, Color.Red);
                }
                running = null;
                // After a close, the current task adds no step and no further task starts. The
                // method returns without entering Application.Run.
                if (closed)
                    return;
                dialog.ProgressBar.PerformStep();
            }

            // After the last task the dialog is set to close itself after a delay. Application.Run
            // keeps the message loop going until it closes, by timer or by hand.
            dialog.DialogResult = DialogResult.OK;
            dialog.CloseTimed();
            Application.Run(dialog);
        }
    }
}
