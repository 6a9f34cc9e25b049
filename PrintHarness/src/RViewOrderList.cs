namespace Revit.PrintHarness
{
    #region Namespaces

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;


    #endregion

    /// <summary>
    /// A Utility Form for user inputs when determining what to do with Revit Views/Sheets.
    /// </summary>
    public class RViewOrderList : System.Windows.Forms.UserControl
    {
        #region Class Member Variables
        /// <summary>
        /// Delete Button
        /// </summary>
        private BPButton btnDelete;
        /// <summary>
        /// Label Reorder
        /// </summary>
        private System.Windows.Forms.Label labelReorder;
        /// <summary>
        /// Down Button
        /// </summary>
        private BPButton btnDown;
        /// <summary>
        /// Up Button
        /// </summary>
        private BPButton btnUp;
        /// <summary>
        /// ListBox
        /// </summary>
        private System.Windows.Forms.ListBox listBoxOrder;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// A ToolTip which is displayed when hovering item in List.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTipListBoxOrder;
        /// <summary>
        /// The Sort button for sorting Views alphabetically.
        /// </summary>
        private BPButton btnSort;
        /// <summary>
        /// Visibility of List is alphabetically ordered (true) or not (false).
        /// </summary>
        public bool m_isAlphabeticallyOrdered;
        #endregion

        #region Delegate
        /// <summary>
        /// An event member for implementing a communication with parent.
        /// </summary>
        public event EventHandler OnViewsDeleted;
        #endregion

        #region Class Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public RViewOrderList()
        {
            InitializeComponent();
            listBoxOrder.Items.Clear();
            // Tooltips are set after InitializeComponent, which assigns empty strings to them.
            this.btnDelete.ToolTipMsg = PHUIResources.TipMsgDelete;
            this.btnDown.ToolTipMsg = PHUIResources.TipMsgDown;
            this.btnUp.ToolTipMsg = PHUIResources.TipMsgUp;
            this.btnSort.ToolTipMsg = PHUIResources.TipMsgSort;
        }
        #endregion

        #region Class Properties
        /// <summary>
        /// It returns if the ListBox has an item in it or not.
        /// </summary>
        public bool HasItem
        {
            get
            {
                return (listBoxOrder.Items.Count > 0);
            }
        }

        /// <summary>
        /// Retrieves the items as RViewNodes.
        /// </summary>
        public List<RViewNode> Items
        {
            get
            {
                var items = new List<RViewNode>();
                // The foreach casts each entry to RViewNode, so an entry of another type throws
                // InvalidCastException. The returned list is a new list, separate from the list
                // box.
                foreach (RViewNode node in listBoxOrder.Items) items.Add(node);
                return items;
            }
        }
        #endregion

        #region Class Public Methods
        /// <summary>
        /// Updates a list of items. If toAdd is true, it sets a new list.
        /// If toAdd is false, it removes from the existing list.
        /// </summary>
        /// <param name="nodes">A list of RViewNode objects or a Hashtable.</param>
        /// <param name="toAdd">True to add; False to remove.</param>
        public void UpdateItems(System.Object nodes, bool toAdd)
        {
            try
            {
                listBoxOrder.BeginUpdate();
                if (toAdd)
                {
                    // add item(s)
                    var viewNodes = nodes as List<System.Windows.Forms.TreeNode>;
                    // Only a List of TreeNode is accepted. Any other argument, or an empty list,
                    // changes nothing.
                    if ((viewNodes == null) || (viewNodes.Count == 0))
                        return;
                    // The nodes are appended after the existing entries.
                    listBoxOrder.Items.AddRange(viewNodes.ToArray());
                    // Appended entries can break alphabetical order, so the next sort has to
                    // really sort.
                    m_isAlphabeticallyOrdered = false;
                }
                else // argument is a Hashtable
                {
                    // remove item(s)
                    var nodeDict = nodes as Hashtable;
                    if (nodeDict == null)
                        return;
                    // No selection reset here; the finally block selects the first entry if
                    // nothing is left selected.
                    InternalDeleteItems(nodeDict, false);
                }
            }
            finally
            {
                // This is in finally, so it also runs on the early returns for null or empty
                // input. It selects the first entry when nothing is selected, and EndUpdate always
                // pairs with BeginUpdate.
                if ((listBoxOrder.Items.Count > 0) && (listBoxOrder.SelectedIndices.Count <= 0))
                {
                    listBoxOrder.SelectedIndex = 0;
                }
                listBoxOrder.EndUpdate();
                ValidateReorderButtons();
            }
        }

        /// <summary>
        /// Select all items in the View list box.
        /// </summary>
        public void SelectAll()
        {
            listBoxOrder.BeginUpdate();
            // The handler is detached so adding each entry does not revalidate the buttons; they
            // are validated once after the loop.
            listBoxOrder.SelectedIndexChanged -= new System.EventHandler(this.listBoxOrder_SelectedIndexChanged);

            listBoxOrder.SelectedItems.Clear();
            for (int ii = listBoxOrder.Items.Count, jj = 0; jj < ii; jj++)
            {
                listBoxOrder.SelectedItems.Add(listBoxOrder.Items[jj]);
            }

            listBoxOrder.SelectedIndexChanged += new System.EventHandler(this.listBoxOrder_SelectedIndexChanged);
            listBoxOrder.EndUpdate();
            ValidateReorderButtons();
        }

        /// <summary>
        /// Call this method to Delete selected Items in the list.
        /// </summary>
        public void DeleteSelectedItems()
        {
            // With nothing selected, nothing is deleted and OnViewsDeleted is not raised.
            if (listBoxOrder.SelectedIndices.Count == 0)
                return;

            // store the selected items in a Hashtable
            var nodeDict = new Hashtable();
            foreach (object node in listBoxOrder.SelectedItems)
            {
                nodeDict.Add(node, false);
            }

            // remove the items from the list box
            listBoxOrder.BeginUpdate();
            // uncheck all
            foreach (Object item in listBoxOrder.SelectedItems)
            {
                // Entries are unchecked while they are still in the list, before they are removed.
                RViewNode viewNode = item as RViewNode;
                if (viewNode != null)
                    viewNode.Check(false);
            }
            InternalDeleteItems(nodeDict, true);
            listBoxOrder.EndUpdate();
            ValidateReorderButtons();

            // This is raised only after the entries are removed and the buttons are updated. Deleting
            // every entry went through DeleteAllItems, which has raised it already.
            if (this.OnViewsDeleted != null && listBoxOrder.Items.Count != 0)
                this.OnViewsDeleted(this, System.EventArgs.Empty);
            return;
        }

        /// <summary>
        /// Internal method for managing (delete) items in the list box.
        /// </summary>
        /// <param name="nodeDict">A Hashtable containing items to delete.</param>
        /// <param name="resetSelection">True to refresh/reset a selection; False not to.</param>
        private void InternalDeleteItems(Hashtable nodeDict, bool resetSelection)
        {
            if (nodeDict.Count == 0)
                return;

            // check if all items are selected
            if (nodeDict.Count == listBoxOrder.Items.Count)
            {
                DeleteAllItems();
                return;
            }

            // oldIndex starts at the last index and drops to the lowest removed index. After
            // removal, the entry that followed the first deleted one sits there. For example,
            // deleting 1 and 3 from five entries selects the new index 1, the former entry 2.
            var oldIndex = listBoxOrder.Items.Count - 1;
            // Above 100 deletions, the list is filtered in a copy and reloaded once, instead of
            // making many RemoveAt calls that each shift the following entries.
            if (nodeDict.Count > 100)
            {
                // if dictionary is greater than 100, do fast add/clear method.
                var tmpList = new ArrayList(listBoxOrder.Items);
                // The loop walks backwards so a removal never shifts an index that has not been
                // checked yet.
                for (int ii = listBoxOrder.Items.Count - 1; ii >= 0; ii--)
                {
                    if (nodeDict.ContainsKey(tmpList[ii]))
                    {
                        tmpList.RemoveAt(ii);
                        if ((ii) < oldIndex) oldIndex = ii;
                    }
                }
                listBoxOrder.Items.Clear();
                listBoxOrder.Items.AddRange(tmpList.ToArray());
            }
            else
            {
                for (int ii = listBoxOrder.Items.Count - 1; ii >= 0; ii--)
                {
                    if (nodeDict.ContainsKey(listBoxOrder.Items[ii]))
                    {
                        listBoxOrder.Items.RemoveAt(ii);
                        if ((ii) < oldIndex) oldIndex = ii;
                    }
                }
            }

            if (resetSelection)
            {
                // Edit deleted node(s) and update the selection index.
                if (oldIndex >= listBoxOrder.Items.Count) oldIndex = 0;
                if ((oldIndex >= 0) && (oldIndex < listBoxOrder.Items.Count)) listBoxOrder.SelectedIndex = oldIndex;
            }
        }

        /// <summary>
        /// Delete all items in the list box.
        /// </summary>
        public void DeleteAllItems()
        {
            listBoxOrder.BeginUpdate();
            for (int ii = listBoxOrder.Items.Count - 1; ii >= 0; ii--)
            {
                RViewNode node = (listBoxOrder.Items[ii] as RViewNode);
                if (node != null)
                    node.Check(false);
            }
            listBoxOrder.Items.Clear();
            listBoxOrder.EndUpdate();
            ValidateReorderButtons();
            if (this.OnViewsDeleted != null)
                this.OnViewsDeleted(this, System.EventArgs.Empty);
        }

        public void ResetListBox(System.Drawing.Size size, System.Drawing.Point location)
        {
            listBoxOrder.Size = size;
            listBoxOrder.Location = location;
        }
        #endregion

        #region Class Private Methods
        /// <summary>
        /// Moves the selected item(s) up.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUp_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            AdjustOrders(true);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Moves the selected item(s) down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDown_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            AdjustOrders(false);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Deletes the selected item(s).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            DeleteSelectedItems();
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Method for moving selected item(s) up or down.
        /// </summary>
        /// <param name="up"></param>
        private void AdjustOrders(bool up)
        {
            ListBox.SelectedIndexCollection indices = listBoxOrder.SelectedIndices;
            if (indices.Count == 0)
                return;

            // reset our flag; by moving an item in the List, it can break the alphabetical order
            m_isAlphabeticallyOrdered = false;

            int[] tmpIndex = new int[indices.Count];
            // SelectedIndices is live and changes inside the loop, so it is copied first.
            indices.CopyTo(tmpIndex, 0);
            // Up moves run top-down and down moves run bottom-up. Each selected entry then moves
            // into the slot just left by its neighbour, and a selected block shifts together.
            Array.Sort(tmpIndex);
            if (!up)
                Array.Reverse(tmpIndex);

            // suspend drawing until we are done.
            listBoxOrder.BeginUpdate();
            foreach (int nIndex in tmpIndex)
            {
                Object temp = listBoxOrder.Items[nIndex];
                if (up) // up
                {
                    if (nIndex > 0)
                    {
                        listBoxOrder.Items[nIndex] = listBoxOrder.Items[nIndex - 1];
                        listBoxOrder.Items[nIndex - 1] = temp;
                        // The selection follows the moved entry so that repeated clicks keep
                        // moving the same entries.
                        listBoxOrder.SelectedIndices.Remove(nIndex);
                        listBoxOrder.SelectedIndices.Add(nIndex - 1);
                    }
                }
                else // down
                {
                    if (nIndex < listBoxOrder.Items.Count - 1)
                    {
                        listBoxOrder.Items[nIndex] = listBoxOrder.Items[nIndex + 1];
                        listBoxOrder.Items[nIndex + 1] = temp;
                        listBoxOrder.SelectedIndices.Remove(nIndex);
                        listBoxOrder.SelectedIndices.Add(nIndex + 1);
                    }
                }
            } // end foreach(int nIndex in tempIndex)

            // resume drawing
            listBoxOrder.EndUpdate();
            return;
        }

        /// <summary>
        /// Event which is fired when selection index has changed in Order ListBox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBoxOrder_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ValidateReorderButtons();
        }

        /// <summary>
        /// Update UI controls
        /// </summary>
        private void ValidateReorderButtons()
        {
            // Sort depends only on there being entries, not on the selection.
            this.btnSort.Enabled = this.HasItem;
            ListBox.SelectedIndexCollection indices = listBoxOrder.SelectedIndices;
            if ((listBoxOrder.Items.Count == 0) || (indices.Count == 0))
            {
                this.btnUp.Enabled = false;
                this.btnDown.Enabled = false;
                this.btnDelete.Enabled = false;
                return;
            }
            // Up is off while the first row is selected and Down while the last is, so a move
            // never crosses the list ends.
            this.btnUp.Enabled = !indices.Contains(0);
            this.btnDown.Enabled = !indices.Contains(listBoxOrder.Items.Count - 1);
            this.btnDelete.Enabled = true;
        }

        /// <summary>
        /// Builds a print list from the ordered views and saves it to the temporary folder.
        /// </summary>
        /// <param name="uiApp"></param>
        /// <returns></returns>
        public PHUtility.Storage CreatePHL(Autodesk.Revit.UI.UIApplication uiApp)
        {
            var application = uiApp.Application;
            var listOfViewInfos = new List<PHUtility.ViewInfo>();
            int viewOrder = 0;
            var revitSourcePath = uiApp.ActiveUIDocument.Document.PathName;
            var printPort = 35011;
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            var mainWindowTitle = currentProcess.MainWindowTitle + "";
            int iBracket = mainWindowTitle.IndexOf(" - [");
            // Product name is the window title before the first " - [", or the whole title with
            // trailing spaces trimmed when that marker is absent. For example, "Foo 1 - [Bar.rvt]"
            // gives "Foo 1".
            var product = 0 > iBracket ? mainWindowTitle.TrimEnd() : mainWindowTitle.Substring(0, iBracket);
            // This holds the full path of the host executable's main module, and that path is what
            // gets passed as the file version argument.
            var fileVersion = currentProcess.MainModule.FileName;
            // Entries are read in their current list order, so the order set by the user becomes
            // the print order.
            foreach (object item in listBoxOrder.Items)
            {
                RViewNode node = item as RViewNode;
                if (node == null) continue;
                var view = node.SelectedView;
                if (view == null) continue;
                // viewOrder only advances for entries that are RViewNodes with a selected view, so
                // the numbers run 0, 1, 2 with no gaps. For example, entries A (no view), B and C
                // give B 0 and C 1.
                var viewInfo = new PHUtility.ViewInfo(node.ToString(), view.ViewType.ToString(), viewOrder++, view.UniqueId);
                listOfViewInfos.Add(viewInfo);

            }
            var printHarnessList = new PHUtility.PrintHarnessList(product, fileVersion,
                revitSourcePath, uiApp.ActiveUIDocument.Document.ProjectInformation.UniqueId, application.VersionName,
                application.VersionNumber, application.VersionBuild, listOfViewInfos, printPort);
            // The print list is written to the temporary folder before it is returned, so any
            // failure in GetTmpPath or Save reaches the caller and nothing is returned.
            var storage = PHUtility.Storage.New(GetTmpPath(application), printHarnessList);
            storage.Save();
            return storage;
        }

        /// <summary>
        /// Returns the temporary folder, or the journal folder if none is available.
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        private string GetTmpPath(Autodesk.Revit.ApplicationServices.Application app)
        {
            string val = string.Empty;
            try
            {
                // GetTempPath can throw SecurityException. That case, like an empty result, falls
                // back to the folder of the current journal file.
                val = System.IO.Path.GetTempPath();
            }
            catch (System.Security.SecurityException)
            {
                val = string.Empty;
            }
            if (string.IsNullOrEmpty(val))
            {
                string journalPath = app.RecordingJournalFilename;
                var fInfo = new System.IO.FileInfo(journalPath);
                val = fInfo.DirectoryName;
            }
            return val;
        }

        /// <summary>
        /// Displays tooltip if item on App Order is cropped.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBoxOrder_MouseMove(object sender, MouseEventArgs e)
        {
            int index = listBoxOrder.IndexFromPoint(e.X, e.Y);

            // IndexFromPoint gives -1 when no entry is under the pointer.
            if (index == -1)
            {
                toolTipListBoxOrder.Active = false;
                return;
            }

            string strText = listBoxOrder.Items[index].ToString();
            string strToolTip = toolTipListBoxOrder.GetToolTip(listBoxOrder);

            Graphics grap = listBoxOrder.CreateGraphics();
            Size size = grap.MeasureString(strText, listBoxOrder.Font).ToSize();

            // The text width is compared with the whole list box width. The tooltip shows only for
            // text wider than the box.
            if (listBoxOrder.Size.Width < size.Width)
            {
                // The tooltip is set again only for new text or after it was turned off, so moving
                // over the same entry does not restart it.
                if (strToolTip != strText || !toolTipListBoxOrder.Active)
                {
                    toolTipListBoxOrder.Active = true;
                    toolTipListBoxOrder.SetToolTip(listBoxOrder, strText);
                }
            }
            else if (strToolTip != strText)
            {
                toolTipListBoxOrder.Active = false;
            }

            // The Graphics created for measuring is released on every mouse move.
            grap.Dispose();
        }

        /// <summary>
        /// Sorts all items in the list alphabetically.
        /// </summary>
        private void SortAllItems()
        {
            try
            {
                listBoxOrder.BeginUpdate();
                // The selection is cleared first, so every path below leaves either no selection
                // or only the first entry selected.
                listBoxOrder.SelectedIndices.Clear();

                if (!HasItem) // no item to sort
                    return;

                // if list has been sorted, select the first item instead of re-sorting
                if (m_isAlphabeticallyOrdered)
                {
                    listBoxOrder.SelectedIndex = 0;
                    return;
                }

                // copy all items to List
                var list = new List<RViewNode>(this.Items);
                // sort
                list.Sort(new RViewNodeStringComparer());

                // replace the items in listBoxOrder with the sorted ones
                listBoxOrder.Items.Clear();
                listBoxOrder.Items.AddRange(list.ToArray());
                listBoxOrder.SelectedIndex = 0;
                // Adding or moving entries clears this flag. Deleting keeps it, because removal
                // does not change the relative order.
                m_isAlphabeticallyOrdered = true;
            }
            finally
            {
                listBoxOrder.EndUpdate();
            }
        }

        /// <summary>
        /// Sorts the items alphabetically.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSort_Click(object sender, EventArgs e)
        {
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            // The button is off during the sort so a second click cannot start another sort. The
            // final validation then sets it again from the item count.
            btnSort.Enabled = false;
            SortAllItems();
            btnSort.Enabled = true;
            this.Cursor = System.Windows.Forms.Cursors.Default;
            ValidateReorderButtons();
        }
        #endregion

        #region Component Designer generated code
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RViewOrderList));
            this.btnDelete = new BPButton();
            this.labelReorder = new System.Windows.Forms.Label();
            this.btnDown = new BPButton();
            this.btnUp = new BPButton();
            this.listBoxOrder = new System.Windows.Forms.ListBox();
            this.toolTipListBoxOrder = new System.Windows.Forms.ToolTip(this.components);
            this.btnSort = new BPButton();
            this.SuspendLayout();
            //
            // btnDelete
            //
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.ToolTipMsg = "";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            //
            // labelReorder
            //
            resources.ApplyResources(this.labelReorder, "labelReorder");
            this.labelReorder.Name = "labelReorder";
            //
            // btnDown
            //
            resources.ApplyResources(this.btnDown, "btnDown");
            this.btnDown.Name = "btnDown";
            this.btnDown.ToolTipMsg = "";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            //
            // btnUp
            //
            resources.ApplyResources(this.btnUp, "btnUp");
            this.btnUp.Name = "btnUp";
            this.btnUp.ToolTipMsg = "";
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            //
            // listBoxOrder
            //
            resources.ApplyResources(this.listBoxOrder, "listBoxOrder");
            this.listBoxOrder.FormattingEnabled = true;
            this.listBoxOrder.Name = "listBoxOrder";
            this.listBoxOrder.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxOrder.SelectedIndexChanged += new System.EventHandler(this.listBoxOrder_SelectedIndexChanged);
            this.listBoxOrder.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listBoxOrder_MouseMove);
            //
            // toolTipListBoxOrder
            //
            this.toolTipListBoxOrder.AutomaticDelay = 100;
            this.toolTipListBoxOrder.AutoPopDelay = 5000;
            this.toolTipListBoxOrder.InitialDelay = 100;
            this.toolTipListBoxOrder.ReshowDelay = 20;
            //
            // btnSort
            //
            resources.ApplyResources(this.btnSort, "btnSort");
            this.btnSort.Name = "btnSort";
            this.btnSort.ToolTipMsg = "";
            this.btnSort.UseVisualStyleBackColor = true;
            this.btnSort.Click += new System.EventHandler(this.btnSort_Click);
            //
            // RViewOrderList
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnSort);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.labelReorder);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.listBoxOrder);
            this.Name = "RViewOrderList";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
