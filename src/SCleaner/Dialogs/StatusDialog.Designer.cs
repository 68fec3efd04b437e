namespace SCleaner.Dialogs
{
  partial class StatusDialog
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusDialog));
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
      this.shutdownTimer = new System.Windows.Forms.Timer(this.components);
      this.progressBar = new System.Windows.Forms.ProgressBar();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tabControlMain = new System.Windows.Forms.TabControl();
      this.tabPageCleaningAction = new System.Windows.Forms.TabPage();
      this.listViewCleaningAction = new System.Windows.Forms.ListView();
      this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.tabPageLogging = new System.Windows.Forms.TabPage();
      this.listBoxLogging = new System.Windows.Forms.ListBox();
      this.statusStrip1.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.tabControlMain.SuspendLayout();
      this.tabPageCleaningAction.SuspendLayout();
      this.tabPageLogging.SuspendLayout();
      this.SuspendLayout();
      // 
      // statusStrip1
      // 
      this.statusStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
      this.statusStrip1.Location = new System.Drawing.Point(0, 417);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Size = new System.Drawing.Size(624, 25);
      this.statusStrip1.TabIndex = 2;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // toolStripStatusLabel1
      // 
      this.toolStripStatusLabel1.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
      this.toolStripStatusLabel1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
      this.toolStripStatusLabel1.Size = new System.Drawing.Size(609, 20);
      this.toolStripStatusLabel1.Spring = true;
      this.toolStripStatusLabel1.Text = "[status]";
      this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // shutdownTimer
      // 
      this.shutdownTimer.Interval = 20000;
      this.shutdownTimer.Tick += new System.EventHandler(this.shutdownTimer_Tick);
      // 
      // progressBar
      // 
      this.progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
      this.progressBar.Location = new System.Drawing.Point(3, 398);
      this.progressBar.Name = "progressBar";
      this.progressBar.Size = new System.Drawing.Size(618, 16);
      this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
      this.progressBar.TabIndex = 4;
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 1;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.Controls.Add(this.statusStrip1, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.progressBar, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.tabControlMain, 0, 0);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 3;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(624, 442);
      this.tableLayoutPanel1.TabIndex = 5;
      // 
      // tabControlMain
      // 
      this.tabControlMain.Controls.Add(this.tabPageCleaningAction);
      this.tabControlMain.Controls.Add(this.tabPageLogging);
      this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabControlMain.HotTrack = true;
      this.tabControlMain.Location = new System.Drawing.Point(3, 3);
      this.tabControlMain.Name = "tabControlMain";
      this.tabControlMain.SelectedIndex = 0;
      this.tabControlMain.Size = new System.Drawing.Size(618, 389);
      this.tabControlMain.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
      this.tabControlMain.TabIndex = 5;
      // 
      // tabPageCleaningAction
      // 
      this.tabPageCleaningAction.Controls.Add(this.listViewCleaningAction);
      this.tabPageCleaningAction.Location = new System.Drawing.Point(4, 22);
      this.tabPageCleaningAction.Name = "tabPageCleaningAction";
      this.tabPageCleaningAction.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageCleaningAction.Size = new System.Drawing.Size(610, 363);
      this.tabPageCleaningAction.TabIndex = 0;
      this.tabPageCleaningAction.Text = "Cleaning Actions";
      this.tabPageCleaningAction.UseVisualStyleBackColor = true;
      // 
      // listViewCleaningAction
      // 
      this.listViewCleaningAction.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
      this.listViewCleaningAction.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listViewCleaningAction.Location = new System.Drawing.Point(3, 3);
      this.listViewCleaningAction.Name = "listViewCleaningAction";
      this.listViewCleaningAction.Size = new System.Drawing.Size(604, 357);
      this.listViewCleaningAction.TabIndex = 4;
      this.listViewCleaningAction.UseCompatibleStateImageBehavior = false;
      this.listViewCleaningAction.View = System.Windows.Forms.View.Details;
      this.listViewCleaningAction.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listViewCleaningAction_MouseDown);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "Action";
      this.columnHeader1.Width = 1280;
      // 
      // tabPageLogging
      // 
      this.tabPageLogging.Controls.Add(this.listBoxLogging);
      this.tabPageLogging.Location = new System.Drawing.Point(4, 22);
      this.tabPageLogging.Name = "tabPageLogging";
      this.tabPageLogging.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageLogging.Size = new System.Drawing.Size(610, 363);
      this.tabPageLogging.TabIndex = 1;
      this.tabPageLogging.Text = "Logging";
      this.tabPageLogging.UseVisualStyleBackColor = true;
      // 
      // listBoxLogging
      // 
      this.listBoxLogging.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listBoxLogging.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.listBoxLogging.FormattingEnabled = true;
      this.listBoxLogging.HorizontalScrollbar = true;
      this.listBoxLogging.ItemHeight = 11;
      this.listBoxLogging.Location = new System.Drawing.Point(3, 3);
      this.listBoxLogging.Name = "listBoxLogging";
      this.listBoxLogging.Size = new System.Drawing.Size(604, 357);
      this.listBoxLogging.TabIndex = 0;
      this.listBoxLogging.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxLogging_MouseDown);
      // 
      // StatusDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(624, 442);
      this.Controls.Add(this.tableLayoutPanel1);
      this.DoubleBuffered = true;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MinimumSize = new System.Drawing.Size(320, 200);
      this.Name = "StatusDialog";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "SCleaner - Status";
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.tabControlMain.ResumeLayout(false);
      this.tabPageCleaningAction.ResumeLayout(false);
      this.tabPageLogging.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.StatusStrip statusStrip1;
    protected System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
    public System.Windows.Forms.ProgressBar progressBar;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.TabControl tabControlMain;
    private System.Windows.Forms.TabPage tabPageCleaningAction;
    protected System.Windows.Forms.ListView listViewCleaningAction;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.TabPage tabPageLogging;
    private System.Windows.Forms.ListBox listBoxLogging;
    public System.Windows.Forms.Timer shutdownTimer;

  }
}
