/*
 * Gives each test a new random folder under the temp path as its current directory and deletes
 * that folder on Dispose. Run starts a program with an INTERFACE environment variable and throws
 * on a non-zero exit. Call and Field reach private instance members through reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace PhotoBackup_Recovery.Tests
{
  // A fresh stand-in PC (design.md) as the working folder; stubs/ must be on PATH.
  public abstract class StandInPc : IDisposable
  {
    private readonly string previousDirectory = Environment.CurrentDirectory;
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    protected StandInPc()
    {
      Directory.CreateDirectory(Folder);
      Environment.CurrentDirectory = Folder;
    }

    public void Dispose()
    {
      Environment.CurrentDirectory = previousDirectory;
      Directory.Delete(Folder, true);
    }

    protected static void Run(string fileName, string arguments, string interfaceType = "USB")
    {
      var startInfo = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false };
      // Every program started gets INTERFACE, USB by default; a test passes IDE for a disk that
      // must not be listed.
      startInfo.EnvironmentVariables["INTERFACE"] = interfaceType;
      using (Process process = Process.Start(startInfo))
      {
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
          throw new Exception(fileName + " " + arguments + " failed");
        }
      }
    }

    protected static object Call(object target, string method, params object[] args)
    {
      // Only non-public instance methods are found. A wrong name makes GetMethod return null, and
      // the call then throws NullReferenceException.
      return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }

    protected static T Field<T>(object target, string field)
    {
      return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }
  }
}
