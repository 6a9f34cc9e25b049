namespace Revit.PrintHarness
{
    partial class PrintHarnessForm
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
            if (disposing && (components != null))
            {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintHarnessForm));
            this.btnHide = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnViewLog = new System.Windows.Forms.Button();
            this.labelProgess = new System.Windows.Forms.Label();
            this.progressBarPrintStatus = new System.Windows.Forms.ProgressBar();
            this.listViewStatus = new System.Windows.Forms.ListView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderStatus = new System.Windows.Forms.ColumnHeader();
            this.btnAbortPrint = new System.Windows.Forms.Button();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.notifyContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemAbort = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemViewLog = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTipStatus = new System.Windows.Forms.ToolTip(this.components);
            this.statusBarCoreStatus = new System.Windows.Forms.StatusBar();
            this.notifyContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnHide
            // 
            resources.ApplyResources(this.btnHide, "btnHide");
            this.btnHide.Name = "btnHide";
            this.btnHide.UseVisualStyleBackColor = true;
            this.btnHide.Click += new System.EventHandler(this.btnHide_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnViewLog
            // 
            resources.ApplyResources(this.btnViewLog, "btnViewLog");
            this.btnViewLog.Name = "btnViewLog";
            this.btnViewLog.UseVisualStyleBackColor = true;
            this.btnViewLog.Click += new System.EventHandler(this.btnViewLog_Click);
            // 
            // labelProgess
            // 
            resources.ApplyResources(this.labelProgess, "labelProgess");
            this.labelProgess.Name = "labelProgess";
            this.labelProgess.UseCompatibleTextRendering = true;
            // 
            // progressBarPrintStatus
            // 
            resources.ApplyResources(this.progressBarPrintStatus, "progressBarPrintStatus");
            this.progressBarPrintStatus.Name = "progressBarPrintStatus";
            this.progressBarPrintStatus.Step = 1;
            // 
            // listViewStatus
            // 
            resources.ApplyResources(this.listViewStatus, "listViewStatus");
            this.listViewStatus.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderStatus});
            this.listViewStatus.FullRowSelect = true;
            this.listViewStatus.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewStatus.Name = "listViewStatus";
            this.listViewStatus.TabStop = false;
            this.listViewStatus.UseCompatibleStateImageBehavior = false;
            this.listViewStatus.View = System.Windows.Forms.View.Details;
            this.listViewStatus.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listViewStatus_MouseMove);
            // 
            // columnHeaderName
            // 
            resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
            // 
            // columnHeaderStatus
            // 
            resources.ApplyResources(this.columnHeaderStatus, "columnHeaderStatus");
            // 
            // btnAbortPrint
            // 
            resources.ApplyResources(this.btnAbortPrint, "btnAbortPrint");
            this.btnAbortPrint.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAbortPrint.Name = "btnAbortPrint";
            this.btnAbortPrint.UseVisualStyleBackColor = true;
            this.btnAbortPrint.Click += new System.EventHandler(this.btnAbortPrint_Click);
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.notifyContextMenuStrip;
            resources.ApplyResources(this.notifyIcon, "notifyIcon");
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            // 
            // notifyContextMenuStrip
            // 
            this.notifyContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemOpen,
            this.toolStripMenuItemAbort,
            this.toolStripMenuItemViewLog});
            this.notifyContextMenuStrip.Name = "notifyContextMenuStrip";
            resources.ApplyResources(this.notifyContextMenuStrip, "notifyContextMenuStrip");
            // 
            // toolStripMenuItemOpen
            // 
            this.toolStripMenuItemOpen.Name = "toolStripMenuItemOpen";
            resources.ApplyResources(this.toolStripMenuItemOpen, "toolStripMenuItemOpen");
            this.toolStripMenuItemOpen.Click += new System.EventHandler(this.toolStripMenuItemOpen_Click);
            // 
            // toolStripMenuItemAbort
            // 
            this.toolStripMenuItemAbort.Name = "toolStripMenuItemAbort";
            resources.ApplyResources(this.toolStripMenuItemAbort, "toolStripMenuItemAbort");
            this.toolStripMenuItemAbort.Click += new System.EventHandler(this.toolStripMenuItemAbort_Click);
            // 
            // toolStripMenuItemViewLog
            // 
            this.toolStripMenuItemViewLog.Name = "toolStripMenuItemViewLog";
            resources.ApplyResources(this.toolStripMenuItemViewLog, "toolStripMenuItemViewLog");
            this.toolStripMenuItemViewLog.Click += new System.EventHandler(this.btnViewLog_Click);
            // 
            // toolTipStatus
            // 
            this.toolTipStatus.AutomaticDelay = 100;
            // 
            // statusBarCoreStatus
            // 
            resources.ApplyResources(this.statusBarCoreStatus, "statusBarCoreStatus");
            this.statusBarCoreStatus.Name = "statusBarCoreStatus";
            this.statusBarCoreStatus.SizingGrip = false;
            // 
            // PrintHarnessForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.statusBarCoreStatus);
            this.Controls.Add(this.progressBarPrintStatus);
            this.Controls.Add(this.labelProgess);
            this.Controls.Add(this.btnAbortPrint);
            this.Controls.Add(this.listViewStatus);
            this.Controls.Add(this.btnViewLog);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnHide);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "PrintHarnessForm";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.PrintHarnessForm_HelpRequested);
            this.notifyContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnHide;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnViewLog;
        private System.Windows.Forms.Label labelProgess;
        private System.Windows.Forms.ProgressBar progressBarPrintStatus;
        private System.Windows.Forms.ListView listViewStatus;
        private System.Windows.Forms.Button btnAbortPrint;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip notifyContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpen;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAbort;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderStatus;
        private System.Windows.Forms.ToolTip toolTipStatus;
        private System.Windows.Forms.StatusBar statusBarCoreStatus;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemViewLog;
    }
}
