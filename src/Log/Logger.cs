/*
 * Builds the log folder and file paths under the user's local application data folder. Init passes
 * the file path to log4net as a global property and then loads log4net's XML configuration.
 */
using System;
using log4net;
using log4net.Config;
using System.IO;
using log4net.Repository.Hierarchy;

namespace PhotoBackup_Recovery.Log
{
  public class Logger
  {
    public static readonly string LOG_DIR_NAME = @"Photo Backup Recovery Logs";
    public static readonly string LOG_FILENAME = @"StickRecoveryLog.txt";

    public static void Init()
    {
      // This is set before Configure so the path is already present when the configuration is
      // read.
      log4net.GlobalContext.Properties["LogFilePath"] = GenerateLogFilePath();
      log4net.Config.XmlConfigurator.Configure();
    }

    public static string GenerateLogDirPath()
    {
      return Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                          LOG_DIR_NAME);
    }

    public static string GenerateLogFilePath()
    {
      return Path.Combine(GenerateLogDirPath(), LOG_FILENAME);
    }
  }
}
