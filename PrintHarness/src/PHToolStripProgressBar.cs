/*
 * Shows an indeterminate progress animation in a tool strip by adding this bar to the strip that
 * holds an existing progress bar and hiding that original. A Windows Forms timer drives the
 * animation. Each tick erases a thin strip behind a coloured block, moves the block right by one
 * step and paints it again, wrapping to the left edge once it passes the bar's width. Start and
 * Stop only control the timer, and Stop also hides the bar.
 */
namespace Revit.PrintHarness
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    internal class PHToolStripProgressBar : ToolStripProgressBar
    {
        private Timer updateTimer;
        private System.ComponentModel.IContainer components;
        private int m_stepLength;
        public int StepLength { get { return this.m_stepLength; } }
        private int m_blockWidth;
        public int BlockWidth { get { return m_blockWidth; } }
        private Rectangle m_drawRect;
        public Rectangle DrawRect { get { return m_drawRect; } }

        /// <summary>
        /// Browsable(false) keeps this colour out of the designer's property grid.
        /// </summary>
        private Color m_BlockColor = Color.FromArgb(10, 36, 106);
        [System.ComponentModel.Browsable(false)]
        public Color BlockColor
        {
            get { return m_BlockColor; }
            set { m_BlockColor = value; }
        }

        public PHToolStripProgressBar(ToolStripProgressBar progressBar)
        {
            InitializeComponent();
            progressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
            progressBar.Visible = false;

            this.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
            this.Minimum = 0;
            // Minimum and Maximum are both 0, so the built-in value shows no progress, and all
            // movement comes from Update painting directly.
            this.Maximum = 0;
            // Computed from the Width at this point in the constructor, before Size is copied
            // below. A width of 200 gives a 10-pixel step and a 40-pixel block.
            this.m_stepLength = this.Width / 20;
            this.m_blockWidth = this.Width / 5;
            this.m_drawRect = new Rectangle(0, 1, m_blockWidth, this.Height * 2);

            this.Size = progressBar.Size;
            this.Site = progressBar.Site;

            progressBar.Owner.Items.Add(this);
        }

        public void Start()
        {
            this.updateTimer.Start();
        }

        public void Stop()
        {
            this.updateTimer.Stop();
            this.Visible = false;
        }

        /// <summary>
        /// No Interval is set, so the timer ticks at the Windows Forms default of 100 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.updateTimer = new System.Windows.Forms.Timer(components);
            this.updateTimer.Tick += new EventHandler(updateTimer_Tick);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void Update()
        {
            using (Graphics g = this.Control.CreateGraphics())
            {
                using (Brush brush = new SolidBrush(this.m_BlockColor))
                {
                    // With X at 0 and a 10-pixel step, this invalidates the 10-pixel strip the
                    // block is leaving, one pixel taller at the top. X then becomes 10 and the
                    // block is filled from 10 to 50.
                    Rectangle updateRect = new Rectangle(this.m_drawRect.X, this.m_drawRect.Y - 1, this.m_stepLength, this.m_drawRect.Height + 1);
                    this.Invalidate(updateRect);

                    this.m_drawRect.X += this.m_stepLength;
                    if (this.m_drawRect.X > this.Width)
                        this.m_drawRect.X = 0;

                    g.FillRectangle(brush, this.m_drawRect);
                }
            }
        }

        private void updateTimer_Tick(System.Object sender, EventArgs e)
        {
            // Re-enabling after drawing restarts the interval, so the next tick is timed from the
            // end of this draw.
            this.updateTimer.Enabled = false;
            this.Update();
            this.updateTimer.Enabled = true;
        }
    }
}
