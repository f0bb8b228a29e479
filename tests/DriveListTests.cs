using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GlacialComponents.Controls.GlacialTreeList;
using StickTools;
using Xunit;

namespace PhotoBackup_Recovery.Tests
{
  public class DriveListTests : StandInPc
  {
    public DriveListTests()
    {
      Directory.CreateDirectory("app");
      File.WriteAllText("app/PhotoBackup.txt", "app");
    }

    [Fact]
    public void ListsOnlyUsbSticksWithRecoverySection()
    {
      // Disk 0 is IDE and disk 2 gets no app folder, so only disk 1 may be listed.
      Run("make-stick", "0 C app", "IDE");
      Run("make-stick", "1 E app");
      Run("make-stick", "2 F");

      var nodes = MainForm.LogicalDiskTreeNode.GetLogicalDiskTreeNodes(PhysicalDiskInfoParser.GetAllPhysicalDisksInfo());

      var node = (MainForm.LogicalDiskTreeNode)Assert.Single(nodes);
      Assert.Equal("E: (PHOTOBACKUP)", node.Text);
      Assert.Equal(1, node.PhysicalDiskInfo.Index);
      // The disk's Name is an image file path, not a \\.\ name, so OpenPhysicalDisk takes the
      // FileStream branch.
      Assert.Equal(Path.Combine(Folder, "PhysicalDrive1.img"), node.PhysicalDiskInfo.Name);
      Assert.Equal(new[] { 'E' }, PhysicalDiskInfo.GetAllVolumesRelatedToPhysicalDisk(1));
      // No disk has index 5.
      Assert.Empty(PhysicalDiskInfo.GetAllVolumesRelatedToPhysicalDisk(5));
    }

    [Fact]
    public void CheckingEnablesRecoverAndRefreshKeepsTheCheck()
    {
      Run("make-stick", "1 E app");
      using (var form = new MainForm())
      {
        var list = Field<GlacialTreeList>(form, "treeListVolumes");
        var recover = Field<Button>(form, "buttonStartRecovery");
        Assert.False(recover.Enabled);

        list.Nodes.Single().Checked = true;
        Assert.True(recover.Enabled);

        // The refresh handler is private and is reached through reflection.
        Call(form, "buttonRefresh_Click", form, EventArgs.Empty);
        Assert.True(list.Nodes.Single().Checked);
        Assert.True(recover.Enabled);
      }
    }

    [Fact]
    public void FailingWmicThrows()
    {
      // A shell script named wmic.exe that exits 3. With the test folder first on PATH it is the
      // one run, so RunWmic sees a non-zero code.
      File.WriteAllText("wmic.exe", "#!/bin/sh\nexit 3\n");
      Run("chmod", "+x wmic.exe");
      string path = Environment.GetEnvironmentVariable("PATH");
      Environment.SetEnvironmentVariable("PATH", Folder + ":" + path);
      try
      {
        Assert.Throws<Exception>(() => PhysicalDiskInfoParser.GetAllPhysicalDisksInfo());
      }
      finally
      {
        // PATH is restored even on failure, so later tests run the usual wmic.
        Environment.SetEnvironmentVariable("PATH", path);
      }
    }
  }
}
