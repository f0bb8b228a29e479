/*
 * Wraps disk-level operations as static helpers. Dismounting a volume and setting its label run
 * fsutil.exe and label.exe through ProcessRunnerSync, and only exit code 0 counts as success.
 * OpenPhysicalDisk hands back a read-only Stream over a disk.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace StickTools
{
  public static class DriveUtils
  {
    private const uint GENERIC_READ = 0x80000000;
    private const uint FILE_SHARE_READ = 0x1;
    private const uint FILE_SHARE_WRITE = 0x2;
    private const uint OPEN_EXISTING = 3;

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
                                                    uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

    public static bool DismountDrive(char driveLetter)
    {
      // The letter gets a colon, so 'E' gives the arguments 'volume dismount E:'. No output
      // handler is passed.
      return new ProcessRunnerSync("fsutil.exe", string.Format("volume dismount {0}:", driveLetter), null).Run() == 0;
    }

    public static bool SetVolumeLabel(string rootPath, string label)
    {
      // A trailing backslash is trimmed, so 'E:\' with label 'PHOTOBACKUP' gives 'E: PHOTOBACKUP'.
      return new ProcessRunnerSync("label.exe", string.Format("{0} {1}", rootPath.TrimEnd('\\'), label), null).Run() == 0;
    }

    // Opens a physical disk by its wmic Name for reading; .NET refuses \\.\ names, so those go through CreateFile.
    public static Stream OpenPhysicalDisk(string name)
    {
      if (!name.StartsWith(@"\\.\"))
      {
        return new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      }

      // Sharing read and write lets the disk open while others hold it. A failed open throws with
      // the Win32 error code.
      SafeFileHandle handle = CreateFile(name, GENERIC_READ, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
      if (handle.IsInvalid)
      {
        throw new Win32Exception(Marshal.GetLastWin32Error());
      }

      return new FileStream(handle, FileAccess.Read);
    }
  }
}
