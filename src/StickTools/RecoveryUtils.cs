using System;
using System.IO;
using System.Linq;
using System.Text;
using log4net;

namespace StickTools
{
  // The recovery section starts at the disk's second sector: magic, version, archive length, archive.
  public static class RecoveryUtils
  {
    private static readonly ILog logger = log4net.LogManager.GetLogger(typeof(RecoveryUtils));

    /// <summary>
    /// SectorSize also sets where the recovery section starts: byte 512.
    /// </summary>
    public const int SectorSize = 512;
    public const int HeaderSize = 20;
    public const int KnownVersion = 1;
    public static readonly byte[] RecoveryMagic = Encoding.ASCII.GetBytes("PBRECOVR");

    /// <summary>
    /// Checks the magic only, not the version. Any read error is logged and counts as not valid.
    /// </summary>
    public static bool IsValidRecoveryDrive(PhysicalDiskInfo disk)
    {
      try
      {
        using (Stream stream = DriveUtils.OpenPhysicalDisk(disk.Name))
        {
          return ReadMagic(ReadRecoverySector(stream)).SequenceEqual(RecoveryMagic);
        }
      }
      catch (Exception e)
      {
        logger.WarnFormat("Could not read disk {0}: {1}", disk.Name, e.Message);
        return false;
      }
    }

    public static byte[] ReadRecoverySector(Stream disk)
    {
      var sector = new byte[SectorSize];
      disk.Seek(SectorSize, SeekOrigin.Begin);
      // A disk shorter than two sectors leaves the rest of the buffer zero.
      ReadSectors(disk, sector);
      return sector;
    }

    public static byte[] ReadMagic(byte[] recoverySector)
    {
      return recoverySector.Take(RecoveryMagic.Length).ToArray();
    }

    // Fills the buffer, a whole number of sectors, unless the disk ends first; returns the bytes read.
    public static int ReadSectors(Stream disk, byte[] buffer)
    {
      int total = 0;
      int read;
      // Stream.Read may return fewer bytes than asked, so this loops until the buffer is full or
      // Read returns 0.
      while (total < buffer.Length && (read = disk.Read(buffer, total, buffer.Length - total)) > 0)
      {
        total += read;
      }

      return total;
    }
  }
}
