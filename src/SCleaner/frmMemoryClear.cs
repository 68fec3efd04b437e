/*
 * Shows total and free physical RAM, then runs a one-shot memory pass and closes itself. Timer1
 * fires every 250 ms and calls GetMemoryStatus, which reads figures through GetRAMInfo. On the
 * first tick it also runs Optimize on the UI thread. Optimize asks each process to trim its
 * working set, then allocates char blocks until the available bytes are used up, overwrites and
 * drops them, starts ipconfig /flushdns and enables tmrClose. Optimize keeps the window responsive
 * with Application.DoEvents. Closing sets _bBreak, which stops the loops and status updates.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;
using System.Management;
using System.Diagnostics;
using System.ComponentModel;

namespace SCleaner
{
    public class frmMemoryClear : Form
    {

        [DllImport("kernel32.dll")]
        private static extern int SetProcessWorkingSetSize(IntPtr hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);
        /// <summary>
        /// Size of one block in bytes. Each block is BLOCK_SIZE / 2 chars, and a char is 2 bytes,
        /// so 32000 chars make 64000 bytes.
        /// </summary>
        const int BLOCK_SIZE = 64000;
        public frmMemoryClear()
        {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        System.ComponentModel.IContainer components;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        internal System.Windows.Forms.Timer tmrClose;
        internal System.Windows.Forms.Timer Timer1;
        internal System.Windows.Forms.ProgressBar ProcessIndicatorOptimize;
        internal System.Windows.Forms.ProgressBar ProgressBar1;
        internal System.Windows.Forms.ProgressBar ProgressBar2;
        internal System.Windows.Forms.ProgressBar ProcessIndicatorCleanUp;
        internal System.Windows.Forms.Label lblCleaned;
        internal System.Windows.Forms.Label lblOptimized;
        internal System.Windows.Forms.Label lblMaxPhysicalRam;
        internal System.Windows.Forms.Label lblProgressCleanUp;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.Label lblProgressOptimize;
        private System.Windows.Forms.Button cmdClose;
        internal System.Windows.Forms.Label lblavailableRAM;
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMemoryClear));
            this.tmrClose = new System.Windows.Forms.Timer(this.components);
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.ProcessIndicatorOptimize = new System.Windows.Forms.ProgressBar();
            this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.ProgressBar2 = new System.Windows.Forms.ProgressBar();
            this.ProcessIndicatorCleanUp = new System.Windows.Forms.ProgressBar();
            this.lblCleaned = new System.Windows.Forms.Label();
            this.lblOptimized = new System.Windows.Forms.Label();
            this.lblMaxPhysicalRam = new System.Windows.Forms.Label();
            this.lblProgressCleanUp = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label1 = new System.Windows.Forms.Label();
            this.lblProgressOptimize = new System.Windows.Forms.Label();
            this.lblavailableRAM = new System.Windows.Forms.Label();
            this.cmdClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tmrClose
            // 
            this.tmrClose.Interval = 8000;
            this.tmrClose.Tick += new System.EventHandler(this.tmrClose_Tick);
            // 
            // Timer1
            // 
            this.Timer1.Enabled = true;
            this.Timer1.Interval = 250;
            this.Timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // ProcessIndicatorOptimize
            // 
            this.ProcessIndicatorOptimize.Location = new System.Drawing.Point(138, 51);
            this.ProcessIndicatorOptimize.Name = "ProcessIndicatorOptimize";
            this.ProcessIndicatorOptimize.Size = new System.Drawing.Size(304, 17);
            this.ProcessIndicatorOptimize.Step = 1;
            this.ProcessIndicatorOptimize.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ProcessIndicatorOptimize.TabIndex = 6;
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.Location = new System.Drawing.Point(138, 30);
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Size = new System.Drawing.Size(304, 17);
            this.ProgressBar1.Step = 1;
            this.ProgressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ProgressBar1.TabIndex = 7;
            // 
            // ProgressBar2
            // 
            this.ProgressBar2.Location = new System.Drawing.Point(138, 8);
            this.ProgressBar2.Minimum = 1;
            this.ProgressBar2.Name = "ProgressBar2";
            this.ProgressBar2.Size = new System.Drawing.Size(304, 17);
            this.ProgressBar2.Step = 1;
            this.ProgressBar2.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ProgressBar2.TabIndex = 8;
            this.ProgressBar2.Value = 1;
            // 
            // ProcessIndicatorCleanUp
            // 
            this.ProcessIndicatorCleanUp.Location = new System.Drawing.Point(138, 73);
            this.ProcessIndicatorCleanUp.Name = "ProcessIndicatorCleanUp";
            this.ProcessIndicatorCleanUp.Size = new System.Drawing.Size(304, 17);
            this.ProcessIndicatorCleanUp.Step = 1;
            this.ProcessIndicatorCleanUp.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ProcessIndicatorCleanUp.TabIndex = 10;
            // 
            // lblCleaned
            // 
            this.lblCleaned.BackColor = System.Drawing.SystemColors.Control;
            this.lblCleaned.ForeColor = System.Drawing.SystemColors.WindowText;
            this.lblCleaned.Location = new System.Drawing.Point(445, 75);
            this.lblCleaned.Name = "lblCleaned";
            this.lblCleaned.Size = new System.Drawing.Size(57, 13);
            this.lblCleaned.TabIndex = 12;
            this.lblCleaned.Text = "0 MB";
            this.lblCleaned.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblOptimized
            // 
            this.lblOptimized.BackColor = System.Drawing.SystemColors.Control;
            this.lblOptimized.ForeColor = System.Drawing.SystemColors.WindowText;
            this.lblOptimized.Location = new System.Drawing.Point(445, 53);
            this.lblOptimized.Name = "lblOptimized";
            this.lblOptimized.Size = new System.Drawing.Size(57, 13);
            this.lblOptimized.TabIndex = 11;
            this.lblOptimized.Text = "0 MB";
            this.lblOptimized.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblMaxPhysicalRam
            // 
            this.lblMaxPhysicalRam.BackColor = System.Drawing.SystemColors.Control;
            this.lblMaxPhysicalRam.ForeColor = System.Drawing.SystemColors.WindowText;
            this.lblMaxPhysicalRam.Location = new System.Drawing.Point(445, 10);
            this.lblMaxPhysicalRam.Name = "lblMaxPhysicalRam";
            this.lblMaxPhysicalRam.Size = new System.Drawing.Size(57, 13);
            this.lblMaxPhysicalRam.TabIndex = 1;
            this.lblMaxPhysicalRam.Text = "0 MB";
            this.lblMaxPhysicalRam.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblProgressCleanUp
            // 
            this.lblProgressCleanUp.AutoSize = true;
            this.lblProgressCleanUp.BackColor = System.Drawing.SystemColors.Control;
            this.lblProgressCleanUp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblProgressCleanUp.Location = new System.Drawing.Point(8, 75);
            this.lblProgressCleanUp.Name = "lblProgressCleanUp";
            this.lblProgressCleanUp.Size = new System.Drawing.Size(76, 13);
            this.lblProgressCleanUp.TabIndex = 9;
            this.lblProgressCleanUp.Text = "Cleaned RAM:";
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.BackColor = System.Drawing.SystemColors.Control;
            this.Label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label2.Location = new System.Drawing.Point(8, 32);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(58, 13);
            this.Label2.TabIndex = 5;
            this.Label2.Text = "Free RAM:";
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.BackColor = System.Drawing.SystemColors.Control;
            this.Label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label1.Location = new System.Drawing.Point(8, 10);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(61, 13);
            this.Label1.TabIndex = 4;
            this.Label1.Text = "Total RAM:";
            // 
            // lblProgressOptimize
            // 
            this.lblProgressOptimize.AutoSize = true;
            this.lblProgressOptimize.BackColor = System.Drawing.SystemColors.Control;
            this.lblProgressOptimize.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblProgressOptimize.Location = new System.Drawing.Point(8, 53);
            this.lblProgressOptimize.Name = "lblProgressOptimize";
            this.lblProgressOptimize.Size = new System.Drawing.Size(85, 13);
            this.lblProgressOptimize.TabIndex = 3;
            this.lblProgressOptimize.Text = "Optimizing RAM:";
            // 
            // lblavailableRAM
            // 
            this.lblavailableRAM.BackColor = System.Drawing.SystemColors.Control;
            this.lblavailableRAM.ForeColor = System.Drawing.SystemColors.WindowText;
            this.lblavailableRAM.Location = new System.Drawing.Point(445, 32);
            this.lblavailableRAM.Name = "lblavailableRAM";
            this.lblavailableRAM.Size = new System.Drawing.Size(57, 13);
            this.lblavailableRAM.TabIndex = 2;
            this.lblavailableRAM.Text = "0 MB";
            this.lblavailableRAM.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.cmdClose.Location = new System.Drawing.Point(194, 96);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(120, 31);
            this.cmdClose.TabIndex = 13;
            this.cmdClose.Text = "Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // frmMemoryClear
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(509, 132);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.ProcessIndicatorOptimize);
            this.Controls.Add(this.ProgressBar1);
            this.Controls.Add(this.ProgressBar2);
            this.Controls.Add(this.ProcessIndicatorCleanUp);
            this.Controls.Add(this.lblCleaned);
            this.Controls.Add(this.lblOptimized);
            this.Controls.Add(this.lblMaxPhysicalRam);
            this.Controls.Add(this.lblProgressCleanUp);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.lblProgressOptimize);
            this.Controls.Add(this.lblavailableRAM);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmMemoryClear";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SCleaner - Cleaning memory";
            this.Load += new System.EventHandler(this.frmMemoryClear_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMemoryClear_Closing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        double _dblMemSize;
        private double _dblCleaned;
        private double _dblOptimized;
        private double _dblAvailableBytes;
        private double _dblAvailableMBytes;
        /// <summary>
        /// Set once the form starts closing. Optimize and GetMemoryStatus check it so they stop
        /// working on the window.
        /// </summary>
        bool _bBreak;

        void Optimize()
        {

            // Holds every allocated block, so none can be collected until the cleanup loop nulls
            // it.
            System.Collections.Generic.List<char[]> LstAllocation = new System.Collections.Generic.List<char[]>();
            GC.Collect();
            GC.WaitForPendingFinalizers();

            if ((Environment.OSVersion.Platform == PlatformID.Win32NT))
            {
                //Now, read all running processes and optimize them.

                foreach (Process oProcess in Process.GetProcesses())
                {
                    try
                    { //Trim the working set of the process.
                        // Passing -1 for both sizes asks Windows to trim the process's working
                        // set. Processes whose handle can't be opened throw and are skipped.
                        SetProcessWorkingSetSize(oProcess.Handle, -1, -1);
                    }
                    catch
                    {
                    }

                }
            }


            int blockCount = 0;

            ProcessIndicatorOptimize.Visible = true;
            // One step per block. For example, 4,096,000,000 available bytes / 64000 gives a
            // maximum of 64000.
            ProcessIndicatorOptimize.Maximum = (int)(_dblAvailableBytes / BLOCK_SIZE);
            ProcessIndicatorOptimize.Value = 0;
            string bytesToN = new string('\xFF', BLOCK_SIZE);
            string bytesTo0 = new string('\0', BLOCK_SIZE);
            _dblOptimized = 0;

            // allocate the maximum available memory

            while (true)
            {
                if (_bBreak)
                {
                    return;
                }
                // Allocation can run past the estimate, so the value is held one below Maximum.
                // Going past Maximum would throw.
                if (ProcessIndicatorOptimize.Value + 1 < ProcessIndicatorOptimize.Maximum)
                {
                    ProcessIndicatorOptimize.Value += 1;
                }

                try
                {
                    LstAllocation.Add(bytesToN.ToCharArray(0, BLOCK_SIZE / 2));
                    _dblOptimized += BLOCK_SIZE;
                    blockCount++;
                }

                catch
                {
                    // Allocation failed, most likely from lack of memory. The blocks already added
                    // are still cleaned up below.
                    GC.Collect();
                    break;
                }

                //end the loop once the available amount of RAM has been allocated
                if (_dblOptimized >= _dblAvailableBytes)
                {
                    break;
                }

                // Pumps messages every 128 blocks, about 8 MB, so the window repaints and a close
                // request can set _bBreak.
                if (blockCount % 128 == 0)
                {
                    Application.DoEvents();
                }
            }
            // fill the blocks with 0 and delete the object.
            GetMemoryStatus();
            Application.DoEvents();

            ProcessIndicatorOptimize.Value = ProcessIndicatorOptimize.Maximum;



            ProcessIndicatorCleanUp.Maximum = blockCount;
            ProcessIndicatorCleanUp.Value = 0;



            _dblCleaned = 0;

            int i = 0;

            while (i < blockCount)
            {
                // Kept one below Maximum inside the loop. The full bar is set after the loop.
                if (ProcessIndicatorCleanUp.Value != ProcessIndicatorCleanUp.Maximum - 1)
                {
                    ProcessIndicatorCleanUp.Value += 1;
                }
                // After a close request the loop still runs to blockCount but skips the writes.
                if (!_bBreak)
                {
                    bytesTo0.CopyTo(0, LstAllocation[i], 0, BLOCK_SIZE / 2);
                    bytesToN.CopyTo(0, LstAllocation[i], 0, BLOCK_SIZE / 2);
                    // Dropping the reference lets the GC.Collect below reclaim the block.
                    LstAllocation[i] = null;
                    _dblCleaned += BLOCK_SIZE;
                }
                if (i % 128 == 0)
                {
                    Application.DoEvents();
                }
                i++;
            }

            // Starts ipconfig /flushdns with no window and redirected output. It does not wait for
            // the process to finish.
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.FileName = "ipconfig";
            p.StartInfo.Arguments = "/flushdns";
            p.StartInfo.CreateNoWindow = true;
            p.Start();



            GC.Collect();


            ProcessIndicatorCleanUp.Value = ProcessIndicatorCleanUp.Maximum;
            cmdClose.Text = "Ready";



            // tmrClose has an 8000 ms interval, so the form closes 8 seconds after the pass ends.
            tmrClose.Enabled = true;
        }

        public void GetMemoryStatus()
        {
            try
            {
                if (_bBreak)
                {
                    return;
                }
                double dblTotalPhys = 0;

                GetRAMInfo(ref dblTotalPhys, ref _dblAvailableBytes);

                double dblphys = dblTotalPhys / 1024 / 1024;

                _dblAvailableMBytes = _dblAvailableBytes / 1024 / 1024;
                // For example, 2048 MB free of 8192 MB gives floor(25) = 25 for ProgressBar1's
                // default 0–100 range. A value outside the range throws, and the catch skips the
                // remaining label updates.
                double dblAvailPerc = Math.Floor(_dblAvailableMBytes / dblphys * 100);


                ProgressBar1.Value = (int)dblAvailPerc;
                lblavailableRAM.Text = _dblAvailableMBytes.ToString("#0") + " MB";

                lblMaxPhysicalRam.Text = dblphys.ToString("#0") + " MB";


                // Total RAM is always drawn as a full bar.
                ProgressBar2.Value = 100;



                _dblMemSize = dblTotalPhys;
                lblOptimized.Text = (_dblOptimized / 1024 / 1024).ToString("#0") + " MB";
                lblCleaned.Text = (_dblCleaned / 1024 / 1024).ToString("#0") + " MB";
            }
            catch
            {
            }
        }
        private void frmMemoryClear_Load(System.Object sender, System.EventArgs e)
        {

            GetMemoryStatus();

        }

        private void Form_QueryUnload(short Cancel, short UnloadMode)
        {

            _bBreak = true;
            Application.DoEvents();

        }
        private void frmMemoryClear_Closing(System.Object sender, System.ComponentModel.CancelEventArgs e)
        {
            short Cancel = 0;
            // Cancel is passed by value, so it stays 0 and the close always goes ahead.
            Form_QueryUnload(Cancel, 0);
            if ((Cancel != 0))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Returns bytes through the refs. If an exception occurs, a ref assigned before it keeps
        /// its new value and the other keeps the caller's.
        /// </summary>
        public void GetRAMInfo(ref double dbltotal, ref double dblAvail)
        {
            try
            {
                PerformanceCounter PC = new PerformanceCounter("Memory", "Available Bytes");
                long AvailableRAM = Convert.ToInt64(PC.NextValue());
                PC.Dispose();
                dblAvail = AvailableRAM;

                System.Management.ManagementObjectSearcher objsearch = new System.Management.ManagementObjectSearcher("SELECT totalphysicalmemory FROM Win32_ComputerSystem");

                System.Management.ManagementObjectCollection colinstance = objsearch.Get();
                Int64 RAM = 0;
                // If several instances are returned, the last one's value wins.
                foreach (System.Management.ManagementObject obj in colinstance)
                {
                    RAM = Int64.Parse(obj["totalphysicalmemory"].ToString());
                    obj.Dispose();
                }
                colinstance.Dispose();
                objsearch.Dispose();

                dbltotal = RAM;
            }
            catch
            {
            }
        }

        bool _bOptimizeStarted;

        private void Timer1_Tick(object sender, EventArgs e)
        {
            GetMemoryStatus();
            Application.DoEvents();
            // The flag is set before Optimize runs. Ticks that fire during its DoEvents calls then
            // only refresh the status and don't start a second pass.
            if (!_bOptimizeStarted)
            {
                _bOptimizeStarted = true;
                Optimize();
            }
        }


        private void tmrClose_Tick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
