namespace PhotoBackup_Recovery
{
  partial class MainForm
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      GlacialComponents.Controls.GlacialTreeList.GTLColumn DrivesColumn = new GlacialComponents.Controls.GlacialTreeList.GTLColumn();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
      this.labelProduct = new System.Windows.Forms.Label();
      this.treeListVolumes = new GlacialComponents.Controls.GlacialTreeList.GlacialTreeList();
      this.labelDevices = new System.Windows.Forms.Label();
      this.buttonStartRecovery = new System.Windows.Forms.Button();
      this.groupBoxSeparator = new System.Windows.Forms.GroupBox();
      this.buttonRefresh = new System.Windows.Forms.Button();
      this.labelWarning = new System.Windows.Forms.Label();
      this.groupBoxLine = new System.Windows.Forms.GroupBox();
      this.labelOutput = new System.Windows.Forms.Label();
      this.richTextBoxOutput = new System.Windows.Forms.RichTextBox();
      this.btnOpenLogsDir = new System.Windows.Forms.Button();
      this.SuspendLayout();
      //
      // labelProduct
      //
      this.labelProduct.AutoSize = true;
      this.labelProduct.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.labelProduct.Location = new System.Drawing.Point(10, 21);
      this.labelProduct.Name = "labelProduct";
      this.labelProduct.Size = new System.Drawing.Size(263, 18);
      this.labelProduct.TabIndex = 1;
      this.labelProduct.Text = "Photo Backup Stick Recovery";
      //
      // treeListVolumes
      //
      DrivesColumn.CheckBoxes = true;
      DrivesColumn.ImageIndex = -1;
      DrivesColumn.Name = "DrivesColumn";
      DrivesColumn.Text = "Drives";
      DrivesColumn.Width = 492;
      this.treeListVolumes.Columns.AddRange(new GlacialComponents.Controls.GlacialTreeList.GTLColumn[] {
            DrivesColumn});
      this.treeListVolumes.HeaderHeight = 0;
      this.treeListVolumes.HeaderVisible = false;
      this.treeListVolumes.HotTrackingColor = System.Drawing.SystemColors.HotTrack;
      this.treeListVolumes.Location = new System.Drawing.Point(12, 154);
      this.treeListVolumes.Name = "treeListVolumes";
      this.treeListVolumes.SelectedTextColor = System.Drawing.SystemColors.HighlightText;
      this.treeListVolumes.SelectionColor = System.Drawing.SystemColors.Highlight;
      this.treeListVolumes.ShadedColumnMode = GlacialComponents.Controls.GlacialTreeList.GTLShadedColumnModes.None;
      this.treeListVolumes.ShowRootLines = false;
      this.treeListVolumes.Size = new System.Drawing.Size(497, 90);
      this.treeListVolumes.SnapLastColumn = true;
      this.treeListVolumes.TabIndex = 2;
      this.treeListVolumes.Text = "glacialTreeList1";
      this.treeListVolumes.UnfocusedSelectionColor = System.Drawing.SystemColors.Control;
      this.treeListVolumes.UnfocusedSelectionTextColor = System.Drawing.SystemColors.ControlText;
      //
      // labelDevices
      //
      this.labelDevices.AutoSize = true;
      this.labelDevices.Location = new System.Drawing.Point(12, 138);
      this.labelDevices.Name = "labelDevices";
      this.labelDevices.Size = new System.Drawing.Size(273, 13);
      this.labelDevices.TabIndex = 3;
      this.labelDevices.Text = "Connected USB drives (the list is updated automatically):";
      //
      // buttonStartRecovery
      //
      this.buttonStartRecovery.Location = new System.Drawing.Point(520, 154);
      this.buttonStartRecovery.Name = "buttonStartRecovery";
      this.buttonStartRecovery.Size = new System.Drawing.Size(75, 23);
      this.buttonStartRecovery.TabIndex = 4;
      this.buttonStartRecovery.Text = "Recover Stick";
      this.buttonStartRecovery.UseVisualStyleBackColor = true;
      this.buttonStartRecovery.Click += new System.EventHandler(this.buttonStartRecovery_click);
      //
      // groupBoxSeparator
      //
      this.groupBoxSeparator.Location = new System.Drawing.Point(0, 50);
      this.groupBoxSeparator.Name = "groupBoxSeparator";
      this.groupBoxSeparator.Size = new System.Drawing.Size(637, 5);
      this.groupBoxSeparator.TabIndex = 5;
      this.groupBoxSeparator.TabStop = false;
      //
      // buttonRefresh
      //
      this.buttonRefresh.Location = new System.Drawing.Point(520, 183);
      this.buttonRefresh.Name = "buttonRefresh";
      this.buttonRefresh.Size = new System.Drawing.Size(75, 23);
      this.buttonRefresh.TabIndex = 6;
      this.buttonRefresh.Text = "Refresh List";
      this.buttonRefresh.UseVisualStyleBackColor = true;
      this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
      //
      // labelWarning
      //
      this.labelWarning.AutoSize = true;
      this.labelWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.labelWarning.ForeColor = System.Drawing.Color.Black;
      this.labelWarning.Location = new System.Drawing.Point(9, 525);
      this.labelWarning.Name = "labelWarning";
      this.labelWarning.Size = new System.Drawing.Size(352, 13);
      this.labelWarning.TabIndex = 7;
      this.labelWarning.Text = "Caution: Do not remove USB drives during recovery process.";
      //
      // groupBoxLine
      //
      this.groupBoxLine.Location = new System.Drawing.Point(0, 488);
      this.groupBoxLine.Name = "groupBoxLine";
      this.groupBoxLine.Size = new System.Drawing.Size(608, 5);
      this.groupBoxLine.TabIndex = 6;
      this.groupBoxLine.TabStop = false;
      //
      // labelOutput
      //
      this.labelOutput.AutoSize = true;
      this.labelOutput.Location = new System.Drawing.Point(12, 259);
      this.labelOutput.Name = "labelOutput";
      this.labelOutput.Size = new System.Drawing.Size(42, 13);
      this.labelOutput.TabIndex = 9;
      this.labelOutput.Text = "Output:";
      //
      // richTextBoxOutput
      //
      this.richTextBoxOutput.Location = new System.Drawing.Point(13, 275);
      this.richTextBoxOutput.Name = "richTextBoxOutput";
      this.richTextBoxOutput.ReadOnly = true;
      this.richTextBoxOutput.Size = new System.Drawing.Size(496, 207);
      this.richTextBoxOutput.TabIndex = 10;
      this.richTextBoxOutput.Text = "";
      //
      // btnOpenLogsDir
      //
      this.btnOpenLogsDir.Location = new System.Drawing.Point(520, 275);
      this.btnOpenLogsDir.Name = "btnOpenLogsDir";
      this.btnOpenLogsDir.Size = new System.Drawing.Size(75, 23);
      this.btnOpenLogsDir.TabIndex = 11;
      this.btnOpenLogsDir.Text = "Show logs";
      this.btnOpenLogsDir.UseVisualStyleBackColor = true;
      this.btnOpenLogsDir.Click += new System.EventHandler(this.btnOpenLogsDir_Click);
      //
      // MainForm
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(607, 547);
      this.Controls.Add(this.btnOpenLogsDir);
      this.Controls.Add(this.richTextBoxOutput);
      this.Controls.Add(this.labelOutput);
      this.Controls.Add(this.groupBoxLine);
      this.Controls.Add(this.labelWarning);
      this.Controls.Add(this.buttonRefresh);
      this.Controls.Add(this.groupBoxSeparator);
      this.Controls.Add(this.buttonStartRecovery);
      this.Controls.Add(this.labelDevices);
      this.Controls.Add(this.treeListVolumes);
      this.Controls.Add(this.labelProduct);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.Name = "MainForm";
      this.ShowIcon = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Photo Backup Stick Recovery";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
      this.Load += new System.EventHandler(this.MainForm_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
      InitializeComponentQuanoTecStickRecovery();
    }

    private void InitializeComponentQuanoTecStickRecovery()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.QuanoTec.Icon")));
      this.Text = "Photo Backup Stick Recovery";
      this.labelProduct.Text = "Photo Backup Stick Recovery";
    }

    private System.Windows.Forms.Label labelProduct;
    private GlacialComponents.Controls.GlacialTreeList.GlacialTreeList treeListVolumes;
    private System.Windows.Forms.Label labelDevices;
    private System.Windows.Forms.Button buttonStartRecovery;
    private System.Windows.Forms.GroupBox groupBoxSeparator;
    private System.Windows.Forms.Button buttonRefresh;
    private System.Windows.Forms.Label labelWarning;
    private System.Windows.Forms.GroupBox groupBoxLine;
    private System.Windows.Forms.Label labelOutput;
    private System.Windows.Forms.RichTextBox richTextBoxOutput;
    private System.Windows.Forms.Button btnOpenLogsDir;
  }
}
