using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Revit.PrintHarness
{
  /// <summary>
  /// Button that shows a tooltip when the mouse hovers over it.
  /// </summary>
  public class BPButton : Button, System.Windows.Forms.IMessageFilter
  {
    // time for tooltip to remain on the screen (ms)
    const int PopDelayTime = 5000;

    // windows message for mouse hover
    const int WM_MOUSEMOVE = 0x0200;
    /// <summary>
    /// Disabled controls do not receive hover, so for a disabled button a mouse move over it stands
    /// in for hover.
    /// </summary>
    const int WM_MOUSEHOVER = 0x02A1;

    #region Private data
    // a tooltip to help the user know what the button is.
    System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();

    // tooltip message string
    String m_toolTipMsg = string.Empty;

    // tooltip toolTipDisappear time
    System.Windows.Forms.Timer m_toolTipDisappearTimer =
                new System.Windows.Forms.Timer();

    // flag if toolTip is showing
    bool m_tipShowing = false;

    // Required designer variable.
    private System.ComponentModel.IContainer components = null;
    #endregion

    /// <summary>
    /// ToolTip message associated with the button.
    /// </summary>
    public string ToolTipMsg
    {
      // Read each time the tip is shown, so a change takes effect on the next hover.
      get { return m_toolTipMsg; }
      set { m_toolTipMsg = value; }
    }

    #region Initializing in Constructor
    /// <summary>
    /// Constructs a new instance of the BPButton.
    /// </summary>
    public BPButton()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // Tell the toolTip to hover for instant response
      toolTip.AutomaticDelay = 100;

      // Short delay before the tooltip is shown again
      toolTip.ReshowDelay = 20;

      // Listen for the mouse to hover over this control
      Application.AddMessageFilter(this);

      // Useful time for the tooltip timer
      m_toolTipDisappearTimer.Interval = PopDelayTime;
      // The disappear timer and the message filter both run on the UI thread, so the flag needs no
      // locking.
      m_toolTipDisappearTimer.Tick += new EventHandler(ToolTipDisappearProcess);

    }
    #endregion

    #region ToolTip timer event handler
    /// <summary>
    /// When our toolTipDisappearTimer fires, this function allows the control
    /// to allow the toolTip to appear again after it has been removed due to
    /// our timer.
    /// </summary>
    /// <param name="myObject"></param>
    /// <param name="myEventArgs"></param>
    private void ToolTipDisappearProcess(Object myObject,
                            EventArgs myEventArgs)
    {
      // Clearing the flag lets the tip appear again on the next hover; the timer is one-shot, so
      // it is stopped here rather than left to tick every 5 seconds.
      m_tipShowing = false;
      m_toolTipDisappearTimer.Stop();
    }
    #endregion

    #region Clean up
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        if (components != null)
          components.Dispose();

      // The filter was added in the constructor, so it is removed whether or not disposing is
      // true; leaving it would keep this control receiving application messages after disposal.
      Application.RemoveMessageFilter(this);
      base.Dispose(disposing);
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.ResumeLayout(false);
    }
    #endregion

    #region IMessageFilter.PreFilterMessage

    /// <summary>
    /// The Application's messages are filtered through this function so that we
    /// can ensure that the user has merely hovered over this control and then
    /// show the tooltip.
    /// </summary>
    /// <param name="m"></param>
    /// <returns></returns>
    public bool PreFilterMessage(ref System.Windows.Forms.Message m)
    {
      // if not visible, tooltip makes no sense
      if (!this.Visible)
        return false;

      // we only want to respond to mouse hover messages.
      if (WM_MOUSEHOVER != m.Msg && WM_MOUSEMOVE != m.Msg)
      {
        // Returning false never consumes a message, so the button and the rest of the application
        // still see every mouse event.
        return false;
      }

      // if the mouse is over the button...
      if (this.RectangleToScreen(this.DisplayRectangle).
                                             Contains(Control.MousePosition))
      {
        // if our tooltip is not showing and hovering or hasnt moved...
        if (!m_tipShowing && ((this.Enabled && WM_MOUSEHOVER == m.Msg) ||
                              (!this.Enabled && WM_MOUSEMOVE == m.Msg)))
        {
          // display the tooltip, just offset a bit so it is not right under the
          // cursor

          Point offset = Point.Add(this.PointToClient(Control.MousePosition),
                                   new Size(5, 10));
          // Shown at the control-relative point 5 px right and 10 px below the cursor; the
          // tooltip's own duration matches the disappear timer, so both end after PopDelayTime.
          toolTip.Show(m_toolTipMsg, this, offset, PopDelayTime);

          // start our disappear timer
          m_toolTipDisappearTimer.Start();

          // update our variable showing that we are displaying the tooltip
          m_tipShowing = true;
        }
      }
      else // mouse is not over the button...
      {
        // if our tooltip is still showing, and the user has actually moved the
        // mouse, remove the tip
        if (m_tipShowing && WM_MOUSEMOVE == m.Msg)
        {
          // Only a real mouse move outside the button hides the tip; a stray hover message
          // elsewhere leaves it up until the timer fires.
          toolTip.Hide(this);

          // update our variable showing that we have removed the tooltip
          m_tipShowing = false;

          // stop the disappear timer
          m_toolTipDisappearTimer.Stop();
        }
      }
      // Every path lets the message through; this filter only watches.
      return false;
    }
    #endregion
  }
}
