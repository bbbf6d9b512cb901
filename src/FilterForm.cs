using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public sealed class FilterForm : Form
{
    #region Variables

    // Data
    List<LinkEntry> entries;

    // UI
    private System.ComponentModel.IContainer components;
    private HostListView listView;
    private ColumnHeader destinationColumnHeader;
    private ColumnHeader urlColumnHeader;
    private ColumnHeader passwordColumnHeader;
    private CheckBox freightersCheckBox;
    private CheckBox shipsCheckBox;
    private CheckBox multiToolsCheckBox;
    private CheckBox basesCheckBox;
    private CheckBox abandonedCheckBox;
    private CheckBox otherCheckBox;
    private CheckBox systemObjectsCheckBox;
    private Label countLabel;
    private Label titleLabel;
    private Label subtitleLabel;
    private Button okButton;

    //Settings to remember
    private static bool showOther = true;
    /// <summary>
    /// Like showOther above, these statics keep the checkbox choices for the rest of the process,
    /// across dialog instances.
    /// </summary>
    private static bool showShips = true;
    private static bool showFreighters = true;
    private static bool showBases = true;
    private static bool showMultiTools = true;
    private static bool showAbandoned = false;
    private static bool showSystemObjects = true;
    #endregion
    #region Filter-ID Lists
    private static List<int> otherIds = new List<int> { 5, 6, 34, 35 };
    private static List<int> shipIds = new List<int> { 43, 44, 45, 46, 100, 101, 102, 167, 168, 169, 170, 218, 219, 242, 243, 244, 245, 246, 247, 248 };
    private static List<int> freighterIds = new List<int> { 18, 22, 37, 38, 82, 83, 84, 85, 133, 134, 135, 136, 137, 138, 160, 264 };
    private static List<int> baseIds = new List<int> { 13, 17, 36 };
    private static List<int> multiToolIds = new List<int> { 139, 140, 141, 171, 172 };
    /// <summary>
    /// Overlaps the ship, freighter and multi-tool lists, so those ids can be hidden either by
    /// their own box or by this one.
    /// </summary>
    private static List<int> abandonedIds = new List<int> { 133, 134, 135, 136, 137, 138, 160, 264, 139, 140, 141, 167, 168, 169, 170, 218, 219, 242, 243, 244, 245, 246, 247, 248, 171, 172 };
    private static List<int> systemObjectIds = new List<int> { 82, 83, 84, 85, 100, 101, 102 };
    #endregion
    #region Accessor Methods

    /// <summary>
    /// Sets the first label
    /// </summary>
    /// <param name="text">String to insert</param>
    public void SetTitle(string text)
    {
        this.titleLabel.Text = text;
    }

    /// <summary>
    /// Sets the second label
    /// </summary>
    /// <param name="text">String to insert</param>
    public void SetSubtitle(string text)
    {
        this.subtitleLabel.Text = text;
    }
    #endregion
    public FilterForm()
    {
        this.InitializeComponent();
        this.LoadSettings();
    }

    /// <summary>
    /// entries is still null while this() runs, so change events raised during LoadSettings fill an
    /// empty list; the call below does the real fill.
    /// </summary>
    public FilterForm(List<LinkEntry> entries) : this()
    {
        this.entries = entries;
        this.PopulateList();
    }

    /// <summary>
    /// Reads the remembered settings into the checkboxes
    /// </summary>
    void LoadSettings()
    {
        // Setting Checked raises CheckedChanged, which reruns PopulateList.
        this.otherCheckBox.Checked = FilterForm.showOther;
        this.shipsCheckBox.Checked = FilterForm.showShips;
        this.freightersCheckBox.Checked = FilterForm.showFreighters;
        this.basesCheckBox.Checked = FilterForm.showBases;
        this.multiToolsCheckBox.Checked = FilterForm.showMultiTools;
        this.abandonedCheckBox.Checked = FilterForm.showAbandoned;
        this.systemObjectsCheckBox.Checked = FilterForm.showSystemObjects;
    }

    /// <summary>
    /// Populates the listview from the data list
    /// </summary>
    void PopulateList()
    {
        this.listView.Items.Clear();

        if (this.entries != null)
        {
            foreach (var entry in this.entries)
            {
                // An entry is shown only if every list containing its id has its box checked; ids
                // found in no list are always shown.
                if (this.systemObjectsCheckBox.Checked || !systemObjectIds.Contains(entry.GetId()))
                {
                    if (this.basesCheckBox.Checked || !baseIds.Contains(entry.GetId()))
                    {
                        if (this.abandonedCheckBox.Checked || !abandonedIds.Contains(entry.GetId()))
                        {
                            if (this.otherCheckBox.Checked || !otherIds.Contains(entry.GetId()))
                            {
                                if (this.multiToolsCheckBox.Checked || !multiToolIds.Contains(entry.GetId()))
                                {
                                    if (this.shipsCheckBox.Checked || !shipIds.Contains(entry.GetId()))
                                    {
                                        if (this.freightersCheckBox.Checked || !freighterIds.Contains(entry.GetId()))
                                        {
                                            // The id goes in a fourth subitem, which has no column
                                            // header.
                                            var item = new ListViewItem(new[] { entry.GetUrl(), entry.GetDestination(), entry.GetPassword(), "" + entry.GetId() });
                                            item.Tag = entry;
                                            this.listView.Items.Add(item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        this.countLabel.Text = StringTable.LookupString(1543866245) + this.listView.Items.Count;
    }

    #region Events

    private void FilterCheckBox_CheckedChanged(object sender, EventArgs e)
    {
        this.PopulateList();
    }

    private void FilterForm_FormClosed(object sender, FormClosedEventArgs e)
    {
        // Runs only after a close that was not cancelled, so choices are kept only when the dialog
        // actually closes.
        this.SaveSettings();
    }

    /// <summary>
    /// Writes back the settings to the statics
    /// </summary>
    void SaveSettings()
    {
        FilterForm.showOther = this.otherCheckBox.Checked;
        FilterForm.showShips = this.shipsCheckBox.Checked;
        FilterForm.showFreighters = this.freightersCheckBox.Checked;
        FilterForm.showBases = this.basesCheckBox.Checked;
        FilterForm.showMultiTools = this.multiToolsCheckBox.Checked;
        FilterForm.showAbandoned = this.abandonedCheckBox.Checked;
        FilterForm.showSystemObjects = this.systemObjectsCheckBox.Checked;
    }

    public LinkEntry GetSelectedItem()
    {
        // MultiSelect is off, so at most one row is selected; returns null when none is.
        if (this.listView.SelectedItems.Count > 0)
        {
            return this.listView.SelectedItems[0].Tag as LinkEntry;
        }

        return null;
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
        // Without a selection the dialog stays open and only a message is shown.
        if (this.listView.SelectedIndices.Count == 0)
        {
            MessageBox.Show(StringTable.LookupString(1543866228), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return;
        }

        this.DialogResult = DialogResult.OK;
    }

    private void FilterForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // A close by the user, including the title bar button, is refused until a row is selected,
        // unless no row is shown; closes by the application or by Windows are never refused.
        if (e.CloseReason == CloseReason.UserClosing && this.listView.SelectedItems.Count == 0 && this.listView.Items.Count > 0)
        {
            e.Cancel = true;
        }
    }
    #endregion
    #region UI

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    void InitializeComponent()
    {
        this.freightersCheckBox = new System.Windows.Forms.CheckBox();
        this.shipsCheckBox = new System.Windows.Forms.CheckBox();
        this.multiToolsCheckBox = new System.Windows.Forms.CheckBox();
        this.basesCheckBox = new System.Windows.Forms.CheckBox();
        this.abandonedCheckBox = new System.Windows.Forms.CheckBox();
        this.otherCheckBox = new System.Windows.Forms.CheckBox();
        this.systemObjectsCheckBox = new System.Windows.Forms.CheckBox();
        this.countLabel = new System.Windows.Forms.Label();
        this.titleLabel = new System.Windows.Forms.Label();
        this.subtitleLabel = new System.Windows.Forms.Label();
        this.okButton = new System.Windows.Forms.Button();
        this.listView = new HostListView();
        this.urlColumnHeader = new System.Windows.Forms.ColumnHeader();
        this.destinationColumnHeader = new System.Windows.Forms.ColumnHeader();
        this.passwordColumnHeader = new System.Windows.Forms.ColumnHeader();
        this.SuspendLayout();
        this.freightersCheckBox.AutoSize = true;
        this.freightersCheckBox.Location = new System.Drawing.Point(23, 82);
        this.freightersCheckBox.Name = StringTable.LookupString(1543866185);
        this.freightersCheckBox.Size = new System.Drawing.Size(57, 21);
        this.freightersCheckBox.TabIndex = 5;
        this.freightersCheckBox.Text = StringTable.LookupString(1543892114);
        this.freightersCheckBox.UseVisualStyleBackColor = true;
        this.freightersCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
        this.shipsCheckBox.AutoSize = true;
        this.shipsCheckBox.Location = new System.Drawing.Point(144, 82);
        this.shipsCheckBox.Name = StringTable.LookupString(1543866168);
        this.shipsCheckBox.Size = new System.Drawing.Size(66, 21);
        this.shipsCheckBox.TabIndex = 5;
        this.shipsCheckBox.Text = StringTable.LookupString(1543866762);
        this.shipsCheckBox.UseVisualStyleBackColor = true;
        this.shipsCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
        this.multiToolsCheckBox.AutoSize = true;
        this.multiToolsCheckBox.Location = new System.Drawing.Point(284, 82);
        this.multiToolsCheckBox.Name = StringTable.LookupString(1543866152);
        this.multiToolsCheckBox.Size = new System.Drawing.Size(65, 21);
        this.multiToolsCheckBox.TabIndex = 5;
        this.multiToolsCheckBox.Text = StringTable.LookupString(1543866743);
        this.multiToolsCheckBox.UseVisualStyleBackColor = true;
        this.multiToolsCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
        this.basesCheckBox.AutoSize = true;
        this.basesCheckBox.Location = new System.Drawing.Point(220, 82);
        this.basesCheckBox.Name = StringTable.LookupString(1543866137);
        this.basesCheckBox.Size = new System.Drawing.Size(54, 21);
        this.basesCheckBox.TabIndex = 5;
        this.basesCheckBox.Text = StringTable.LookupString(1543866120);
        this.basesCheckBox.UseVisualStyleBackColor = true;
        this.basesCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
        this.abandonedCheckBox.AutoSize = true;
        this.abandonedCheckBox.Location = new System.Drawing.Point(417, 82);
        this.abandonedCheckBox.Name = StringTable.LookupString(1543866114);
        this.abandonedCheckBox.Size = new System.Drawing.Size(68, 21);
        this.abandonedCheckBox.TabIndex = 5;
        this.abandonedCheckBox.Text = StringTable.LookupString(1543866098);
        this.abandonedCheckBox.UseVisualStyleBackColor = true;
        this.abandonedCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
        this.otherCheckBox.AutoSize = true;
        this.otherCheckBox.Location = new System.Drawing.Point(90, 82);
        this.otherCheckBox.Name = StringTable.LookupString(1543866085);
        this.otherCheckBox.Size = new System.Drawing.Size(44, 21);
        this.otherCheckBox.TabIndex = 5;
        this.otherCheckBox.Text = StringTable.LookupString(1543892100);
        this.otherCheckBox.UseVisualStyleBackColor = true;
        this.otherCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
        this.systemObjectsCheckBox.AutoSize = true;
        this.systemObjectsCheckBox.Location = new System.Drawing.Point(359, 82);
        this.systemObjectsCheckBox.Name = StringTable.LookupString(1543866068);
        this.systemObjectsCheckBox.Size = new System.Drawing.Size(48, 21);
        this.systemObjectsCheckBox.TabIndex = 5;
        this.systemObjectsCheckBox.Text = StringTable.LookupString(1543866058);
        this.systemObjectsCheckBox.UseVisualStyleBackColor = true;
        this.systemObjectsCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
        this.countLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.countLabel.AutoSize = true;
        this.countLabel.Location = new System.Drawing.Point(16, 459);
        this.countLabel.Name = StringTable.LookupString(1543866051);
        this.countLabel.Size = new System.Drawing.Size(59, 17);
        this.countLabel.TabIndex = 7;
        this.countLabel.Text = StringTable.LookupString(1543866028);
        this.titleLabel.AutoSize = true;
        this.titleLabel.Font = new System.Drawing.Font(StringTable.LookupString(1543884525), 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
        this.titleLabel.Location = new System.Drawing.Point(15, 17);
        this.titleLabel.Name = StringTable.LookupString(1543866018);
        this.titleLabel.Size = new System.Drawing.Size(53, 20);
        this.titleLabel.TabIndex = 8;
        this.titleLabel.Text = StringTable.LookupString(1543883147);
        this.subtitleLabel.AutoSize = true;
        this.subtitleLabel.Location = new System.Drawing.Point(15, 51);
        this.subtitleLabel.Name = StringTable.LookupString(1543866001);
        this.subtitleLabel.Size = new System.Drawing.Size(46, 17);
        this.subtitleLabel.TabIndex = 8;
        this.subtitleLabel.Text = StringTable.LookupString(1543883147);
        this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        this.okButton.Location = new System.Drawing.Point(263, 459);
        this.okButton.Name = StringTable.LookupString(1543883192);
        this.okButton.Size = new System.Drawing.Size(89, 31);
        this.okButton.TabIndex = 9;
        this.okButton.Text = StringTable.LookupString(1543883180);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.OkButton_Click);
        this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.urlColumnHeader,
            this.destinationColumnHeader,
            this.passwordColumnHeader});
        this.listView.FullRowSelect = true;
        this.listView.Location = new System.Drawing.Point(18, 117);
        this.listView.MultiSelect = false;
        this.listView.Name = StringTable.LookupString(1543865990);
        this.listView.Size = new System.Drawing.Size(624, 332);
        this.listView.TabIndex = 3;
        this.listView.UseCompatibleStateImageBehavior = false;
        this.listView.View = System.Windows.Forms.View.Details;
        this.urlColumnHeader.Text = StringTable.LookupString(1543865964);
        this.urlColumnHeader.Width = 100;
        this.destinationColumnHeader.Text = StringTable.LookupString(1543865949);
        this.destinationColumnHeader.Width = 162;
        this.passwordColumnHeader.Text = StringTable.LookupString(1543885269);
        this.passwordColumnHeader.Width = 296;
        this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(663, 502);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.subtitleLabel);
        this.Controls.Add(this.titleLabel);
        this.Controls.Add(this.countLabel);
        this.Controls.Add(this.abandonedCheckBox);
        this.Controls.Add(this.basesCheckBox);
        this.Controls.Add(this.systemObjectsCheckBox);
        this.Controls.Add(this.multiToolsCheckBox);
        this.Controls.Add(this.shipsCheckBox);
        this.Controls.Add(this.otherCheckBox);
        this.Controls.Add(this.freightersCheckBox);
        this.Controls.Add(this.listView);
        this.Name = StringTable.LookupString(1543865938);
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = StringTable.LookupString(1543865918);
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FilterForm_FormClosing);
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FilterForm_FormClosed);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion
}
