using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using StickTools;
using Xunit;

namespace PhotoBackup_Recovery.Tests
{
  public class RecoveryTests : StandInPc
  {
    /// <summary>
    /// The pattern repeats every 251 bytes, which does not divide 512, so data shifted by whole
    /// sectors would not compare equal.
    /// </summary>
    private readonly byte[] content = Enumerable.Range(0, 100000).Select(i => (byte)(i * 7 % 251)).ToArray();

    public RecoveryTests()
    {
      Directory.CreateDirectory("app/sub");
      File.WriteAllBytes("app/sub/photos.bin", content);
      File.WriteAllText("app/PhotoBackup.txt", "app");
      Run("make-stick", "1 E app");
    }

    /// <summary>
    /// Rescans on each use; Single asserts that exactly one disk exists.
    /// </summary>
    private PhysicalDiskInfo Disk
    {
      get { return PhysicalDiskInfoParser.GetAllPhysicalDisksInfo().Single(); }
    }

    [Fact]
    public void RecoverStickFormatsLabelsAndUnpacks()
    {
      // This file must be gone afterwards, showing that the stick was formatted.
      File.WriteAllText("E:/stale.txt", "stale");
      using (var form = new MainForm())
      {
        form.Show();
        ((MainForm.LogicalDiskTreeNode)Field<GlacialComponents.Controls.GlacialTreeList.GlacialTreeList>(form, "treeListVolumes").Nodes[0]).Checked = true;
        // Recovery runs on its own thread while this thread pumps the form's messages.
        var recovery = new Thread(() => Call(form, "StartRecoveryThread"));
        recovery.Start();
        // The end's message box runs a loop of its own: a timer closes it from there.
        using (var closer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
        {
          // Closes every open form but the main one, which dismisses the completion message box.
          closer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(open => open != form).ToList().ForEach(box => box.Close());
          while (recovery.IsAlive)
          {
            Application.DoEvents();
          }
        }

        Assert.EndsWith("Completed.", Field<RichTextBox>(form, "richTextBoxOutput").Text);
      }

      Assert.False(File.Exists("E:/stale.txt"));
      Assert.Equal(content, File.ReadAllBytes("E:/sub/photos.bin"));
      Assert.Equal("PHOTOBACKUP\n", File.ReadAllText("E:/.label"));
      Assert.False(File.Exists("PhotoBackupRecovery.zip"));
    }

    [Fact]
    public void GenerateRecoveryArchiveWritesTheArchiveThatWentIn()
    {
      // Builds the expected archive by zipping the app folder's contents.
      Directory.SetCurrentDirectory("app");
      Run("7z", "a -tzip -bso0 ../expected.zip .");
      Directory.SetCurrentDirectory(Folder);

      new RecoveryArchiveObtainer(Disk).GenerateRecoveryArchive("out.zip");

      Assert.Equal(File.ReadAllBytes("expected.zip"), File.ReadAllBytes("out.zip"));
    }

    [Fact]
    public void ChangedMagicOrVersionThrowsWhatWasRead()
    {
      PhysicalDiskInfo disk = Disk;
      using (var image = new FileStream(disk.Name, FileMode.Open))
      {
        // Offset 520 is the version field: the sector at 512 plus 8.
        image.Position = 520;
        image.WriteByte(2);
      }

      Assert.Equal(2, Assert.Throws<UnknownRecoveryVersionException>(() => new RecoveryArchiveObtainer(disk).GenerateRecoveryArchive("out.zip")).Version);
      // IsValidRecoveryDrive checks only the magic, so a wrong version still passes.
      Assert.True(RecoveryUtils.IsValidRecoveryDrive(disk));

      using (var image = new FileStream(disk.Name, FileMode.Open))
      {
        // Offset 512 is the first magic byte; writing 'X' there gives 'XBRECOVR'.
        image.Position = 512;
        image.Write(new byte[] { (byte)'X' }, 0, 1);
      }

      var mismatch = Assert.Throws<RecoveryMagicMismatchException>(() => new RecoveryArchiveObtainer(disk).GenerateRecoveryArchive("out.zip"));
      Assert.Equal("XBRECOVR", System.Text.Encoding.ASCII.GetString(mismatch.Magic));
      // The version written earlier is still reported.
      Assert.Equal(2, mismatch.Version);
      Assert.False(RecoveryUtils.IsValidRecoveryDrive(disk));
      // Neither failure creates out.zip, since the header is checked before the file is made.
      Assert.False(File.Exists("out.zip"));
    }

    [Fact]
    public void ProcessRunnerSyncHandsInputsOnAndReturnsTheExitCode()
    {
      var output = new List<string>();
      // bash reads the two lines into a and b, prints 'x-y' and exits with 3.
      var runner = new ProcessRunnerSync("bash", "-c 'read a; read b; echo $a-$b; exit 3'", new[] { "x", "y" }, (sender, e) => output.Add(e.Data));

      Assert.Equal(3, runner.Run());
      Assert.Contains("x-y", output);
    }
  }
}
