/*
 * Copies the recovery archive from a disk into a file. It reads the header sector and checks magic
 * and version. It then writes as many bytes as the header's length field gives, starting after the
 * header and reading 64 sectors at a time.
 */
using System;
using System.IO;
using System.Linq;

namespace StickTools
{
  public class RecoveryArchiveObtainer
  {
    private readonly PhysicalDiskInfo disk;

    public RecoveryArchiveObtainer(PhysicalDiskInfo disk)
    {
      this.disk = disk;
    }

    public void GenerateRecoveryArchive(string destArchiveName)
    {
      using (Stream stream = DriveUtils.OpenPhysicalDisk(disk.Name))
      {
        byte[] sector = RecoveryUtils.ReadRecoverySector(stream);
        byte[] magic = RecoveryUtils.ReadMagic(sector);
        int version = BitConverter.ToInt32(sector, 8);
        // Header layout: 8-byte magic, version at offset 8, 64-bit length at offset 12, archive
        // from offset 20.
        long remaining = BitConverter.ToInt64(sector, 12);

        if (!magic.SequenceEqual(RecoveryUtils.RecoveryMagic))
        {
          throw new RecoveryMagicMismatchException(magic, version);
        }

        if (version != RecoveryUtils.KnownVersion)
        {
          throw new UnknownRecoveryVersionException(version);
        }

        // Both header checks come first, so a bad header leaves no output file.
        using (FileStream archive = File.Create(destArchiveName))
        {
          var block = new byte[64 * RecoveryUtils.SectorSize];
          Array.Copy(sector, block, sector.Length);
          int offset = RecoveryUtils.HeaderSize;
          int read = RecoveryUtils.SectorSize;

          while (remaining > 0)
          {
            // A read giving nothing past offset means the disk ended before the archive did.
            if (read <= offset)
            {
              throw new EndOfStreamException(string.Format("Disk {0} ends inside the recovery archive.", disk.Name));
            }

            // The first pass writes 512 - 20 = 492 bytes from the header sector. Later passes
            // write up to 32768 bytes, with the last cut to what remains.
            int count = (int)Math.Min(read - offset, remaining);
            archive.Write(block, offset, count);
            remaining -= count;

            offset = 0;
            read = RecoveryUtils.ReadSectors(stream, block);
          }
        }
      }
    }
  }
}
