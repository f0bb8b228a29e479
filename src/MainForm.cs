/*
 * Lists USB disks that pass a recovery check, one checkable node per volume letter, and restores
 * each checked disk on a worker thread. For each disk it reads a recovery archive into a local
 * file, formats the disk's first volume to FAT32 with an external tool, labels it, and unpacks the
 * archive onto it with 7-Zip. The list is rebuilt on load, on refresh and on device arrival or
 * removal, which reach the form through WndProc. The worker touches controls only through Invoke,
 * and the inProcess flag holds off list rebuilds and form closing.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Diagnostics;
using log4net;
using StickTools;

namespace PhotoBackup_Recovery
{
  public partial class MainForm : Form
  {
    private static readonly ILog logger = log4net.LogManager.GetLogger(typeof(MainForm));

    /// <summary>
    /// These delegate types let the recovery thread marshal calls onto the UI thread through
    /// Invoke. ShowMessageDelegate matches MessageBox.Show, so the result dialog is created on the
    /// UI thread.
    /// </summary>
    public delegate void ActionsDelegate();
    public delegate void ActionsSetTextDelegate(String text);
    private delegate void SetOutputTextDelegate(string text);
    public delegate DialogResult ShowMessageDelegate(IWin32Window parentWindow, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

    /// <summary>
    /// A tree node for one volume letter. It keeps the whole disk's info, so recovery works on the
    /// disk rather than on the letter. Its Text is the key used to keep checkbox state across
    /// refreshes.
    /// </summary>
    public class LogicalDiskTreeNode : GlacialComponents.Controls.GlacialTreeList.GTLTreeNode
    {
      public readonly PhysicalDiskInfo PhysicalDiskInfo;
      public readonly string Caption;

      public LogicalDiskTreeNode(PhysicalDiskInfo diskInfo, string logicalDiskLetter)
      {
        Caption = logicalDiskLetter;
        PhysicalDiskInfo = diskInfo;
        Text = string.Format("{0} (PHOTOBACKUP)", Caption);
      }

      /// <summary>
      /// Keeps only disks on a USB interface with removable or fixed media that also pass
      /// IsValidRecoveryDrive. It yields one node per assigned letter, so a qualifying disk with
      /// letters E and F gives two nodes sharing one PhysicalDiskInfo. Rejected disks are logged as
      /// warnings and skipped, and an empty input gives an empty list.
      /// </summary>
      public static List<GlacialComponents.Controls.GlacialTreeList.GTLTreeNode> GetLogicalDiskTreeNodes(List<PhysicalDiskInfo> physicalDiskInfos)
      {
        List<GlacialComponents.Controls.GlacialTreeList.GTLTreeNode> result = new List<GlacialComponents.Controls.GlacialTreeList.GTLTreeNode>();

        foreach (PhysicalDiskInfo disk in physicalDiskInfos)
        {
          bool isRemovableMedia = disk.MediaType == MediaType.Removable;
          bool isFixedMedia = disk.MediaType == MediaType.Fixed;
          bool isUSBInterface = disk.InterfaceType == InterfaceType.USB;

          if ((isRemovableMedia || isFixedMedia) && isUSBInterface)
          {
            if (RecoveryUtils.IsValidRecoveryDrive(disk))
            {
              logger.InfoFormat("Found valid physical disk for recovery [{0}]", PhysicalDiskInfo.GetCommonDiskInfoString(disk));

              foreach (string logicalDiskLetter in disk.AssignedVolumeLetters)
              {
                LogicalDiskTreeNode node = new LogicalDiskTreeNode(disk, logicalDiskLetter);
                result.Add(node);

                logger.InfoFormat("Added logical drive {0} related to the physical drive [{1}].",
                                  logicalDiskLetter,
                                  PhysicalDiskInfo.GetCommonDiskInfoString(disk));
              }
            }
            else
            {
              logger.WarnFormat("Drive is not recognized as recoverable. Drive: [{0}]",
                                PhysicalDiskInfo.GetCommonDiskInfoString(disk));
            }
          }
          else
          {
            logger.WarnFormat("Recoverable device did not fit the requirements. Drive info: [{0}]",
                              PhysicalDiskInfo.GetCommonDiskInfoString(disk));
          }
        }

        return result;
      }
    }

    #region Fields

    /// <summary>
    /// A separator put before each stage message in the output box.
    /// </summary>
    String line = "--------------------------------------------------------------------------------------------------\n\r";
    String shortProductName = "PhotoBackup";

    /// <summary>
    /// The latest disk snapshot, replaced on every refresh and on each handled device event.
    /// </summary>
    private List<PhysicalDiskInfo> disksInfo;
    private DriveDetector driveDetector;
    /// <summary>
    /// Written by the recovery thread. It is read by EnableActions and by the final result message.
    /// </summary>
    private bool isRecoverySucceed = true;
    private Thread thread_;
    /// <summary>
    /// While this is true, device events do not rebuild the list and closing the form is cancelled.
    /// The click handler and the recovery thread both set it and clear it.
    /// </summary>
    private bool inProcess;
    private string completedStr = "Completed.";
    private string failedStr = "Failed.";

    #endregion

    /// <summary>
    /// Fills the list once at construction. The Load handler fills it again and then starts drive
    /// detection.
    /// </summary>
    public MainForm()
    {
      InitializeComponent();
      RefillList();
    }

    #region Custom Methods

    /// <summary>
    /// Enables the start button only while some node is checked. An empty list leaves it disabled.
    /// </summary>
    private void DisableRecoveryButtonIfAllCheckboxesUnchecked()
    {
      bool atLeastOneChecked = false;
      foreach (GlacialComponents.Controls.GlacialTreeList.GTLTreeNode node in treeListVolumes.Nodes)
      {
        if (node.Checked)
        {
          atLeastOneChecked = true;
          break;
        }
      }

      buttonStartRecovery.Enabled = atLeastOneChecked;
    }

    /// <summary>
    /// Node changes may arrive off the UI thread, so the button update is marshalled onto it.
    /// </summary>
    public void CheckedNodeHandler(Object sender, EventArgs e)
    {
      if (this.InvokeRequired)
      {
        this.Invoke(new MethodInvoker(DisableRecoveryButtonIfAllCheckboxesUnchecked));
        return;
      }

      DisableRecoveryButtonIfAllCheckboxesUnchecked();
    }

    /// <summary>
    /// Both buttons are disabled while disks are enumerated. Only Refresh is re-enabled in finally.
    /// The start button is left to PopulateVolumeList, so if enumeration throws it stays disabled
    /// and the list is unchanged.
    /// </summary>
    private void RefillList()
    {
      buttonRefresh.Enabled = false;
      buttonStartRecovery.Enabled = false;
      try
      {
        logger.Info("RefillList invoked");
        disksInfo = PhysicalDiskInfoParser.GetAllPhysicalDisksInfo();
        PopulateVolumeList();
      }
      catch (Exception e)
      {
        logger.FatalFormat("{0}", e);
      }
      finally
      {
        buttonRefresh.Enabled = true;
      }
    }

    /// <summary>
    /// Records each old node's checkbox by its Text, unhooks the old nodes and rebuilds the list.
    /// For example, "E: (PHOTOBACKUP)" checked before a refresh and still present stays checked,
    /// while newly seen drives start unchecked.
    /// </summary>
    private void PopulateVolumeList()
    {
      Dictionary<string, bool> prevStateOfCheckboxes = new Dictionary<string, bool>();

      foreach (GlacialComponents.Controls.GlacialTreeList.GTLTreeNode node in treeListVolumes.Nodes)
      {
        prevStateOfCheckboxes.Add(node.Text, node.Checked);
        node.ChangedEvent -= CheckedNodeHandler;
      }

      treeListVolumes.Nodes.Clear();

      foreach (GlacialComponents.Controls.GlacialTreeList.GTLTreeNode node in LogicalDiskTreeNode.GetLogicalDiskTreeNodes(disksInfo))
      {
        node.Checked = prevStateOfCheckboxes.TryGetValue(node.Text, out bool wasChecked) && wasChecked;
        node.ChangedEvent += CheckedNodeHandler;
        treeListVolumes.Nodes.Add(node);
      }

      DisableRecoveryButtonIfAllCheckboxesUnchecked();
    }

    #endregion

    #region Events

    /// <summary>
    /// Device notifications are hooked only after the first population. Any failure here is logged
    /// and nothing more.
    /// </summary>
    private void MainForm_Load(object sender, EventArgs e)
    {
      try
      {
        disksInfo = PhysicalDiskInfoParser.GetAllPhysicalDisksInfo();
        PopulateVolumeList();

        driveDetector = new DriveDetector(this);
        driveDetector.DeviceArrived += new DriveDetectorEventHandler(OnDriveArrived);
        driveDetector.DeviceRemoved += new DriveDetectorEventHandler(OnDriveRemoved);
        driveDetector.QueryRemove += new DriveDetectorEventHandler(OnQueryRemove);
      }
      catch (Exception ex)
      {
        logger.Fatal(ex);
      }
    }

    /// <summary>
    /// Cancel on the confirmation returns without starting anything, and OK starts the worker. This
    /// handler holds inProcess only while the dialog is up, because finally clears it right after
    /// the thread starts.
    /// </summary>
    private void buttonStartRecovery_click(object sender, EventArgs e)
    {
      try
      {
        inProcess = true;
        string msg = "Warning! All your data on checked flash drives will be erased. Do you want to continue recovering PhotoBackup app?" +
                     "\nNOTE: don't insert any flash drives until formatting finishes.";
        if (MessageBox.Show(this, msg, "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
        {
          return;
        }

        thread_ = new Thread(new ThreadStart(StartRecoveryThread));
        thread_.Start();
      }
      catch (Exception ex)
      {
        logger.Fatal(ex);
      }
      finally
      {
        inProcess = false;
      }
    }

    private void buttonRefresh_Click(object sender, EventArgs e)
    {
      RefillList();
    }

    #endregion


    /// <summary>
    /// Dismounts the volume and then runs fat32format.exe. A dismount failure is reported, but
    /// formatting is still tried.
    /// </summary>
    private void RunFat32Format(String logicalDiskLetter)
    {
      logger.InfoFormat("Starting formatting disk {0} to FAT32..", logicalDiskLetter);

      if (!DriveUtils.DismountDrive(logicalDiskLetter[0]))
      {
        string dismountError = "Could not dismount drive " + logicalDiskLetter;
        logger.Fatal(dismountError);
        Invoke(new ActionsSetTextDelegate(SetOutputText), dismountError);
      }

      int returnCode = -1;
      var fp = new ProcessRunnerSync(
          "fat32format.exe",
          logicalDiskLetter,
          new string[] { "y" },
          formatProcess_OutputDataReceived);

      // Allows up to 10 attempts, one second apart, and retries only while the tool returns 32.
      // For example, the codes 32, 32, 0 take three attempts and succeed. Ten results of 32 fall
      // through and throw.
      for (int i = 0; i < 10; ++i)
      {
        Invoke(new ActionsSetTextDelegate(SetOutputText), String.Format(@"Attempt {0} of {1} to format drive {2}..",
                                                                        i + 1,
                                                                        10,
                                                                        logicalDiskLetter));
        returnCode = fp.Run();

        if (returnCode != 32)
        {
          break;
        }

        Thread.Sleep(1000);
      }

      // Any non-zero final code aborts this disk and the remaining checked ones.
      if (returnCode != 0)
      {
        throw new Exception("Could not format the drive. Fat32format utility return code: " + returnCode);
      }

      string finishstr = String.Format("Drive {0} successfully formatted.", logicalDiskLetter);
      logger.Info(finishstr);
      Invoke(new ActionsSetTextDelegate(SetOutputText), finishstr);
    }

    /// <summary>
    /// Forwards each output line of the formatter and of 7-Zip to the output box on the UI thread.
    /// </summary>
    private void formatProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
    {
      SafeSetOutputText(e.Data);
    }

    /// <summary>
    /// Runs on the worker thread and processes checked nodes in list order. The first exception
    /// stops all remaining disks and is mapped to a user message by the catch blocks.
    /// </summary>
    private void StartRecoveryThread()
    {
      logger.Info("Started recovery thread.");

      Invoke(new ActionsDelegate(DisableActions));
      isRecoverySucceed = true;
      String errorString = "";

      try
      {
        for (int i = 0; i < treeListVolumes.Nodes.Count; ++i)
        {
          // The cast holds because PopulateVolumeList adds only LogicalDiskTreeNode instances.
          var node = (LogicalDiskTreeNode)treeListVolumes.Nodes[i];

          if (!treeListVolumes.Nodes[i].Checked)
          {
            continue;
          }

          inProcess = true;

          PhysicalDiskInfo diskInfo = node.PhysicalDiskInfo;
          // A relative name, so the archive is written to and deleted from the process's current
          // directory.
          const string recoveryArchiveFilename = "PhotoBackupRecovery.zip";

          Invoke(new ActionsSetTextDelegate(SetOutputText), line + "Reading data from recovery section. Please wait..");
          logger.InfoFormat("Started recovering disk {0}..", diskInfo.Name);

          RecoverBinaries(diskInfo, recoveryArchiveFilename);

          // The volume formatted and written is the disk's first volume, which need not be the
          // letter shown on the checked node.
          char photoBackupVolumeLetter = PhysicalDiskInfo.GetAllVolumesRelatedToPhysicalDisk(diskInfo.Index)[0];

          logger.InfoFormat("Found first logical disk {0} related to physical disk", photoBackupVolumeLetter);

          FormatDrive(diskInfo, photoBackupVolumeLetter);

          Invoke(new ActionsSetTextDelegate(SetOutputText), line + "Extracting archive to the drive..");

          ExtractRecoveredBinaries(recoveryArchiveFilename, photoBackupVolumeLetter + ":");

          File.Delete(recoveryArchiveFilename);

          string finishMsg = "Recovering drive " + node.Caption + " finished.";
          logger.Info(finishMsg);

          Invoke(new ActionsSetTextDelegate(SetOutputText), line + finishMsg);
        }
      }
      catch (IndexOutOfRangeException e)
      {
        logger.Fatal(e.Message);
        errorString = "Recovery process failed. Please send the log file to support@vendor-help.example";
        isRecoverySucceed = false;
      }
      catch (RecoveryMagicMismatchException e)
      {
        logger.ErrorFormat("{0}: Magic={1}; Version={2}", e.Message, Encoding.ASCII.GetString(e.Magic), e.Version);
        errorString = "Could not find recovery data";
        isRecoverySucceed = false;
      }
      catch (UnknownRecoveryVersionException e)
      {
        logger.Error(e.Message);
        errorString = "Unknown recovery version";
        isRecoverySucceed = false;
      }
      catch (Exception e)
      {
        logger.Error(e.Message);
        isRecoverySucceed = false;
        errorString = e.Message;
      }
      finally
      {
        // Runs on success or failure. It clears the flag, re-enables the buttons, rebuilds the
        // list on the UI thread and reports the outcome.
        inProcess = false;
        Invoke(new ActionsDelegate(EnableActions));

        // This code normally runs on the worker, so the else branch only applies if it is reached
        // on the UI thread.
        if (InvokeRequired)
        {
          Invoke(new ActionsDelegate(RefillList));
        }
        else
        {
          RefillList();
        }

        var messageBoxIcon = isRecoverySucceed ? MessageBoxIcon.Information : MessageBoxIcon.Error;
        String caption = isRecoverySucceed ? "Information" : "Error";
        String failureMsg = String.Format(@"Recovery failed: {0}", errorString);
        String msg = isRecoverySucceed ? "The recovery has finished." : failureMsg;

        // Invoke is synchronous, so the worker waits here until the user closes the dialog.
        Invoke(new ShowMessageDelegate(MessageBox.Show), new object[] { this, // parentWindow
                                                                         msg, // text
                                                                         caption, // caption
                                                                         MessageBoxButtons.OK, // buttons
                                                                         messageBoxIcon }); // icon
        logger.Info(msg);
      }
    }

    /// <summary>
    /// The text is appended on the UI thread. Any exception from the append is logged there instead
    /// of reaching the caller.
    /// </summary>
    private void SafeSetOutputText(string text)
    {
      Invoke(new SetOutputTextDelegate(Inv_SetOutputText), text);
    }

    private void Inv_SetOutputText(string text)
    {
      try
      {
        SetOutputText(text);
      }
      catch (System.Exception exception)
      {
        logger.Fatal(exception);
      }
    }

    /// <summary>
    /// Must run on the UI thread. It appends a line and scrolls so the newest output stays visible.
    /// </summary>
    private void SetOutputText(string text)
    {
      richTextBoxOutput.HideSelection = true;
      richTextBoxOutput.AppendText(text + "\n\r");
      richTextBoxOutput.ScrollToCaret();
    }

    /// <summary>
    /// Appends "Completed." or "Failed." from isRecoverySucceed. The recovery thread sets that flag
    /// before invoking this.
    /// </summary>
    private void EnableActions()
    {
      buttonRefresh.Enabled = true;
      buttonStartRecovery.Enabled = true;
      richTextBoxOutput.HideSelection = true;
      richTextBoxOutput.AppendText(isRecoverySucceed ? completedStr : failedStr);
    }

    /// <summary>
    /// Clears earlier output so each run starts with a fresh log in the box.
    /// </summary>
    private void DisableActions()
    {
      buttonRefresh.Enabled = false;
      buttonStartRecovery.Enabled = false;
      richTextBoxOutput.Clear();
      richTextBoxOutput.Text = "Processing...\n\r";
    }

    /// <summary>
    /// Every message goes to the drive detector after the form's own handling. The detector is null
    /// until Load, so messages before that are not forwarded.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      base.WndProc(ref m);
      if (driveDetector != null)
      {
        driveDetector.WndProc(ref m);
      }
    }

    /// <summary>
    /// Rebuilds the list from a new snapshot unless a recovery is running.
    /// </summary>
    private void OnDriveArrived(object sender, DriveDetectorEventArgs e)
    {
      logger.Info("Drive attached");
      e.HookQueryRemove = true;

      if (!inProcess)
      {
        disksInfo = PhysicalDiskInfoParser.GetAllPhysicalDisksInfo();

        PopulateVolumeList();
      }
    }

    private void OnDriveRemoved(object sender, DriveDetectorEventArgs e)
    {
      logger.Info("Drive removed");

      if (!inProcess)
      {
        disksInfo = PhysicalDiskInfoParser.GetAllPhysicalDisksInfo();
        PopulateVolumeList();
      }
    }

    private void OnQueryRemove(object sender, DriveDetectorEventArgs e)
    {
    }

    /// <summary>
    /// The form cannot be closed while inProcess is set.
    /// </summary>
    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (inProcess)
      {
        e.Cancel = true;
      }
    }

    private void GenerateDiskpartScriptBatch(string script, string filePath)
    {
      File.WriteAllText(filePath, script);
    }

    /// <summary>
    /// Runs the 7z.exe that sits next to the application with the extract-with-paths, output-folder
    /// and overwrite-all switches. For example, "PhotoBackupRecovery.zip" and "E:" give the
    /// arguments x PhotoBackupRecovery.zip -o"E:" -aoa. A non-zero exit throws, and that reaches
    /// the generic catch in StartRecoveryThread.
    /// </summary>
    private void ExtractRecoveredBinaries(string archiveName, string destPath)
    {
      logger.Info("Extracting recovery binaries..");

      string args = $@"x {archiveName} -o""{destPath}"" -aoa";
      ProcessRunnerSync fp = new ProcessRunnerSync($@"{AppDomain.CurrentDomain.BaseDirectory}\7z.exe",
                                                   args,
                                                   formatProcess_OutputDataReceived);
      int returnCode = fp.Run();

      if (returnCode != 0)
      {
        string error = $"7zip decompressing failed. Return code: {returnCode}";
        logger.Error(error);
        throw new Exception(error);
      }

      logger.Info("Recovery binaries extracted");
    }

    /// <summary>
    /// The disk is handed to RecoveryArchiveObtainer, which writes the archive to destArchiveName.
    /// Its exceptions propagate to the catch blocks of StartRecoveryThread.
    /// </summary>
    private void RecoverBinaries(PhysicalDiskInfo disk, string destArchiveName)
    {
      logger.InfoFormat("Trying to obtain recovery archive from disk {0}, output archive destination {1}",
                        disk.Name,
                        destArchiveName);

      var recoveryArchiveObtainer = new RecoveryArchiveObtainer(disk);

      recoveryArchiveObtainer.GenerateRecoveryArchive(destArchiveName);
    }

    /// <summary>
    /// For letter E, the formatter gets "E:" and the label call gets "E:\". The label is
    /// shortProductName in upper case.
    /// </summary>
    private void FormatDrive(PhysicalDiskInfo diskInfo, char photoBackupVolumeLetter)
    {
      logger.Info("Started formatting Photo backup visible partition..");

      Invoke(new ActionsSetTextDelegate(SetOutputText), line + "Starting format partition..");

      String formatting_message = String.Format(@"Formatting Volume {0} to FAT32", photoBackupVolumeLetter);
      logger.Info(formatting_message);
      Invoke(new ActionsSetTextDelegate(SetOutputText), line + formatting_message);
      RunFat32Format(string.Format(@"{0}:", photoBackupVolumeLetter));

      logger.InfoFormat("Formatted drive. Setting volume {0} label to {1}",
                        photoBackupVolumeLetter,
                        shortProductName.ToUpper());
      DriveUtils.SetVolumeLabel(String.Format(@"{0}:\", photoBackupVolumeLetter), shortProductName.ToUpper());
    }

    /// <summary>
    /// Creates the log folder if it is missing and opens it in Explorer. Failures are only logged.
    /// </summary>
    private void btnOpenLogsDir_Click(object sender, EventArgs e)
    {
      var dir = Log.Logger.GenerateLogDirPath();

      try
      {
        if (!Directory.Exists(dir))
        {
          Directory.CreateDirectory(dir);
        }

        Process.Start("explorer.exe", dir);
      }
      catch (System.Exception ex)
      {
        logger.Error(ex.Message);
      }
    }
  }
}
