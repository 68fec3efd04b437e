/*
 * Status window for a cleaning run, with a list of action messages, a progress bar, a status label
 * and a log list. Text containing a backslash or a colon is routed to the log rather than to the
 * action list or the label. A DialogResult assigned to the dialog is held back and applied only
 * when the timer started by CloseTimed fires. A mouse press on either list stops that countdown.
 */
using System;
using System.Drawing;

using System.Windows.Forms;




namespace SCleaner.Dialogs
{
  public partial class StatusDialog : System.Windows.Forms.Form
  {
    /// <summary>
    /// Becomes true once the form starts closing and is never reset here.
    /// </summary>
    protected bool wantCancel = false;
    /// <summary>
    /// Holds the value given to the DialogResult setter until the shutdown timer's tick applies it
    /// to the form.
    /// </summary>
    private System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;

    /// <summary>
    /// Draws status-label text with the flags passed to the constructor; the dialog uses
    /// PathEllipsis, which shortens long text with an ellipsis instead of clipping it. Other items
    /// keep the default rendering.
    /// </summary>
    private class TextToolStripRenderer : ToolStripSystemRenderer
    {
      private TextFormatFlags flags = TextFormatFlags.Default;

      public TextToolStripRenderer(TextFormatFlags flags) : base()
      {
        this.flags = flags;
      }
      protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
      {
        if (e.Item is ToolStripStatusLabel) {
          ToolStripStatusLabel label = (ToolStripStatusLabel)e.Item;
          TextRenderer.DrawText(e.Graphics, label.Text, label.Font, e.TextRectangle, label.ForeColor, flags);
        }
        else base.OnRenderItemText(e);
      }
    }

    public StatusDialog()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      statusStrip1.Renderer = new TextToolStripRenderer(TextFormatFlags.PathEllipsis);
      this.toolStripStatusLabel1.Text = string.Empty;
    }

    /// <summary>
    /// Hides Form.DialogResult so that assigning it only records the value, since setting the base
    /// property on a modal form would close it at once.
    /// </summary>
    public new System.Windows.Forms.DialogResult DialogResult
    {
      set { result = value; }
    }

    public void AddStatusText(string text)
    {
      AddStatusText(text, Color.Black);
    }

    public void AddStatusText(string StatusText, System.Drawing.Color color)
    {
      if (StatusText.Contains("\\") || StatusText.Contains(":")) {
        LogIt(StatusText);
      }
      else {
        listViewCleaningAction.Items.Add(StatusText).ForeColor = color;
        // The item just added is the last one, so this scrolls the list to the newest message.
        listViewCleaningAction.Items[listViewCleaningAction.Items.Count - 1].EnsureVisible();
        
      }
    }

    public System.Windows.Forms.ProgressBar ProgressBar
    {
      get { return progressBar; }
    }

    public void SetInfoText(string Infotext)
    {
      if (Infotext.Contains("\\") || Infotext.Contains(":")) {
        LogIt(Infotext);
      }
      else toolStripStatusLabel1.Text = Infotext;
    }

    public void LogIt(string LogText)
    {
      listBoxLogging.Items.Add(LogText);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      wantCancel = true;
      base.OnFormClosing(e);
    }

    /// <summary>
    /// Starts the shutdown timer. With its 20000 ms interval, the dialog closes with the stored
    /// result about 20 seconds later unless a mouse press on a list stops it.
    /// </summary>
    public void CloseTimed()
    {
      shutdownTimer.Enabled = true;
    }

    /// <summary>
    /// Disables itself first so the close runs only once, then applies the held result and closes.
    /// </summary>
    private void shutdownTimer_Tick(object sender, EventArgs e)
    {
      shutdownTimer.Enabled = false;
      base.DialogResult = result;
      Close();
    }

    /// <summary>
    /// A mouse press in the log cancels any pending timed close, so the user can keep reading.
    /// </summary>
    private void listBoxLogging_MouseDown(object sender, MouseEventArgs e)
    {
      shutdownTimer.Enabled = false;
    }

    private void listViewCleaningAction_MouseDown(object sender, MouseEventArgs e)
    {
      shutdownTimer.Enabled = false;
    }
  
    }

  }
