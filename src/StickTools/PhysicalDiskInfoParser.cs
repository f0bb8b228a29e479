/*
 * Builds the disk list from two wmic queries. The first gives one PhysicalDiskInfo per disk drive.
 * The second maps logical disks to partitions, and each mapping adds the volume's DeviceID to the
 * disk whose index it names. RunWmic runs wmic through ProcessRunnerSync, gathers its output lines
 * and splits the /format:list text into key-value records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace StickTools
{
  public static class PhysicalDiskInfoParser
  {
    public static List<PhysicalDiskInfo> GetAllPhysicalDisksInfo()
    {
      var disks = new List<PhysicalDiskInfo>();

      foreach (Dictionary<string, string> record in RunWmic("diskdrive get Index,InterfaceType,MediaType,Model,Name /format:list"))
      {
        disks.Add(new PhysicalDiskInfo
        {
          Index = int.Parse(record["Index"]),
          Name = record["Name"],
          Model = record["Model"],
          MediaType = record["MediaType"] == "Removable Media" ? MediaType.Removable
                    : record["MediaType"] == "Fixed hard disk media" ? MediaType.Fixed
                    : MediaType.Unknown,
          InterfaceType = record["InterfaceType"] == "USB" ? InterfaceType.USB : InterfaceType.Unknown
        });
      }

      foreach (Dictionary<string, string> record in RunWmic("path Win32_LogicalDiskToPartition get Antecedent,Dependent /format:list"))
      {
        // For an Antecedent containing 'Disk #1, Partition #0', the group yields 1.
        int index = int.Parse(Regex.Match(record["Antecedent"], @"Disk #(\d+),").Groups[1].Value);
        // A Dependent holding DeviceID="E:" yields the letter 'E:'.
        string letter = Regex.Match(record["Dependent"], "DeviceID=\"(.+)\"").Groups[1].Value;

        // A mapping that names no listed disk adds nothing.
        foreach (PhysicalDiskInfo disk in disks.Where(disk => disk.Index == index))
        {
          disk.AssignedVolumeLetters.Add(letter);
        }
      }

      return disks;
    }

    // wmic's /format:list gives a record as Key=Value lines; a key met again starts the next record.
    private static List<Dictionary<string, string>> RunWmic(string query)
    {
      var records = new List<Dictionary<string, string>>();
      var record = new Dictionary<string, string>();
      var lines = new List<string>();

      // Both stream handlers can run on reader threads, so adds are locked. Null data at stream
      // end is filtered out below.
      int returnCode = new ProcessRunnerSync("wmic.exe", query, (sender, e) => { lock (lines) { lines.Add(e.Data); } }).Run();
      if (returnCode != 0)
      {
        throw new Exception(string.Format("wmic {0} failed. Return code: {1}", query, returnCode));
      }

      foreach (string line in lines.Where(line => line != null && line.Contains("=")))
      {
        string key = line.Substring(0, line.IndexOf('=')).Trim();
        // With keys Index and Name, meeting Index a second time closes the first record.
        if (record.ContainsKey(key))
        {
          records.Add(record);
          record = new Dictionary<string, string>();
        }

        record[key] = line.Substring(line.IndexOf('=') + 1).Trim();
      }

      // The last record has no following key to close it, so it is added here.
      if (record.Count > 0)
      {
        records.Add(record);
      }

      return records;
    }
  }
}
