/*
 * Holds one physical disk's wmic properties and the drive letters of its volumes, as
 * PhysicalDiskInfoParser fills them in.
 */
using System.Collections.Generic;
using System.Linq;

namespace StickTools
{
  public class PhysicalDiskInfo
  {
    public int Index;
    public string Name;
    public string Model;
    public MediaType MediaType;
    public InterfaceType InterfaceType;
    public List<string> AssignedVolumeLetters = new List<string>();

    public static string GetCommonDiskInfoString(PhysicalDiskInfo disk)
    {
      // Letters are space-joined, for example 'Volumes=E: F:'.
      return string.Format("Index={0}; Name={1}; Model={2}; MediaType={3}; InterfaceType={4}; Volumes={5}",
                           disk.Index,
                           disk.Name,
                           disk.Model,
                           disk.MediaType,
                           disk.InterfaceType,
                           string.Join(" ", disk.AssignedVolumeLetters));
    }

    public static char[] GetAllVolumesRelatedToPhysicalDisk(int index)
    {
      // Every call rescans all disks through wmic. Each letter such as 'E:' is cut to its first
      // character, and an index no disk has gives an empty array.
      return PhysicalDiskInfoParser.GetAllPhysicalDisksInfo()
                                   .Where(disk => disk.Index == index)
                                   .SelectMany(disk => disk.AssignedVolumeLetters)
                                   .Select(letter => letter[0])
                                   .ToArray();
    }
  }
}
