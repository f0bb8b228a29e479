using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GlacialComponents.Controls.GlacialTreeList;
using Xunit;

namespace PhotoBackup_Recovery.Tests
{
  public class DriveDetectorTests : StandInPc
  {
    // WM_DEVICECHANGE with a DEV_BROADCAST_VOLUME for E: (size, device type, reserved, unit mask, flags).
    private static void SendDeviceChange(MainForm form, int deviceEvent, int deviceType)
    {
      // 18 bytes: three 4-byte header fields, a 4-byte unit mask and a 2-byte flags field.
      IntPtr volume = Marshal.AllocHGlobal(18);
      try
      {
        Marshal.WriteInt32(volume, 0, 18);
        Marshal.WriteInt32(volume, 4, deviceType);
        Marshal.WriteInt32(volume, 8, 0);
        // Bit 0 is drive A, so 'E' - 'A' = 4 sets the bit for E.
        Marshal.WriteInt32(volume, 12, 1 << ('E' - 'A'));
        Marshal.WriteInt16(volume, 16, 0);
        Call(form, "WndProc", Message.Create(form.Handle, 0x0219, (IntPtr)deviceEvent, volume));
      }
      finally
      {
        Marshal.FreeHGlobal(volume);
      }
    }

    [Fact]
    public void VolumeMessagesUpdateTheList()
    {
      Directory.CreateDirectory("app");
      File.WriteAllText("app/PhotoBackup.txt", "app");
      using (var form = new MainForm())
      {
        form.Show();
        var list = Field<GlacialTreeList>(form, "treeListVolumes");
        Assert.Empty(list.Nodes);

        Run("make-stick", "1 E app");
        SendDeviceChange(form, 0x8000, 2);
        Assert.Equal("E: (PHOTOBACKUP)", Assert.Single(list.Nodes).Text);

        // With the stick's files gone the disk scan changes, so a list that still holds one node
        // shows the type-5 message was ignored.
        File.Delete("PhysicalDrive1.img");
        File.Delete("PhysicalDrive1.txt");
        SendDeviceChange(form, 0x8000, 5);
        Assert.Single(list.Nodes);

        // Only a volume removal message empties the list.
        SendDeviceChange(form, 0x8004, 2);
        Assert.Empty(list.Nodes);
      }
    }
  }
}
