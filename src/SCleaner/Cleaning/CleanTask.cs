namespace SCleaner.Cleaning
{
    /// <summary>
    /// Base of every cleaning task: runs the task and reports what it cleans.
    /// </summary>
    public abstract class CleanTask
    {
        /// <summary>
        /// Raised once for each stage a task reports through CallCleanEvent.
        /// </summary>
        public event CleanEventHandler CleanEvent;

        private bool isRunning = false;
        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
        }

        /// <summary>
        /// Runs the task; an exception of the task reaches the caller.
        /// </summary>
        public void Run()
        {
            // Set before DoTask so search callbacks that poll IsRunning keep going. The finally
            // resets it even when DoTask throws.
            isRunning = true;
            try
            {
                DoTask();
            }
            finally
            {
                isRunning = false;
            }
        }

        /// <summary>
        /// Asks a running task to stop its file search.
        /// </summary>
        public void Stop()
        {
            // Only clears the flag. A task stops only where it polls IsRunning, such as in a
            // search callback.
            isRunning = false;
        }

        protected abstract void DoTask();

        protected void CallCleanEvent(CleanTaskInfo task)
        {
            if (CleanEvent != null)
                CleanEvent(task);
        }
    }
}
