namespace Revit.PrintHarness
{
    partial class PrintHarnessUIForm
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintHarnessUIForm));
            this.labelSelector = new System.Windows.Forms.Label();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageSelector = new System.Windows.Forms.TabPage();
            this.treeViewPH = new TriStateMultiSelTreeView.TriStateMultiSelTreeView();
            this.btnResetSelection = new BPButton();
            this.tabPageOrder = new System.Windows.Forms.TabPage();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.labelDefaultPrinter = new System.Windows.Forms.Label();
            this.tabControl.SuspendLayout();
            this.tabPageSelector.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelSelector
            // 
            resources.ApplyResources(this.labelSelector, "labelSelector");
            this.labelSelector.Name = "labelSelector";
            // 
            // btnPrint
            // 
            resources.ApplyResources(this.btnPrint, "btnPrint");
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPageSelector);
            this.tabControl.Controls.Add(this.tabPageOrder);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // tabPageSelector
            // 
            this.tabPageSelector.Controls.Add(this.treeViewPH);
            this.tabPageSelector.Controls.Add(this.btnResetSelection);
            this.tabPageSelector.Controls.Add(this.labelSelector);
            resources.ApplyResources(this.tabPageSelector, "tabPageSelector");
            this.tabPageSelector.Name = "tabPageSelector";
            this.tabPageSelector.UseVisualStyleBackColor = true;
            // 
            // treeViewPH
            // 
            resources.ApplyResources(this.treeViewPH, "treeViewPH");
            this.treeViewPH.Name = "treeViewPH";
            this.treeViewPH.OnMultiCheckStateChanged += new TriStateMultiSelTreeView.MultiCheckStateChangedEventHandler(this.treeViewPH_OnMultiCheckStateChanged);
            // 
            // btnResetSelection
            // 
            this.btnResetSelection.BackColor = System.Drawing.Color.Transparent;
            this.btnResetSelection.BackgroundImage = PHUIResources.btn_reset;
            resources.ApplyResources(this.btnResetSelection, "btnResetSelection");
            this.btnResetSelection.Name = "btnResetSelection";
            this.btnResetSelection.ToolTipMsg = "";
            this.btnResetSelection.UseVisualStyleBackColor = false;
            this.btnResetSelection.Click += new System.EventHandler(this.btnResetSelection_Click);
            // 
            // tabPageOrder
            // 
            resources.ApplyResources(this.tabPageOrder, "tabPageOrder");
            this.tabPageOrder.Name = "tabPageOrder";
            this.tabPageOrder.UseVisualStyleBackColor = true;
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 100;
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 100;
            this.toolTip.ReshowDelay = 20;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripProgressBar});
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.SizingGrip = false;
            this.statusStrip.Stretch = false;
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            // 
            // toolStripProgressBar
            // 
            resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // labelDefaultPrinter
            // 
            resources.ApplyResources(this.labelDefaultPrinter, "labelDefaultPrinter");
            this.labelDefaultPrinter.Name = "labelDefaultPrinter";
            this.labelDefaultPrinter.MouseEnter += new System.EventHandler(this.labelDefaultPrinter_MouseEnter);
            // 
            // PrintHarnessUIForm
            // 
            this.AcceptButton = this.btnPrint;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.labelDefaultPrinter);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnPrint);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrintHarnessUIForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.PrintHarnessUIForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.PrintHarnessUIForm_HelpRequested);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PrintHarnessUIForm_KeyUp);
            this.tabControl.ResumeLayout(false);
            this.tabPageSelector.ResumeLayout(false);
            this.tabPageSelector.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelSelector;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageSelector;
        private System.Windows.Forms.TabPage tabPageOrder;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.Label labelDefaultPrinter;
        private BPButton btnResetSelection;
        private TriStateMultiSelTreeView.TriStateMultiSelTreeView treeViewPH;
    }
}
