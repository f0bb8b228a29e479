/*
 * Runs a program without a window and writes the given lines to its standard input. Each standard
 * output and error line goes to one handler. The call blocks until the program exits and returns
 * its exit code.
 */
using System.Diagnostics;

namespace StickTools
{
  public class ProcessRunnerSync
  {
    private readonly string fileName;
    private readonly string arguments;
    private readonly string[] inputLines;
    private readonly DataReceivedEventHandler outputHandler;

    public ProcessRunnerSync(string fileName, string arguments, DataReceivedEventHandler outputHandler)
      : this(fileName, arguments, new string[0], outputHandler)
    {
    }

    public ProcessRunnerSync(string fileName, string arguments, string[] inputLines, DataReceivedEventHandler outputHandler)
    {
      this.fileName = fileName;
      this.arguments = arguments;
      this.inputLines = inputLines;
      this.outputHandler = outputHandler;
    }

    public int Run()
    {
      var startInfo = new ProcessStartInfo(fileName, arguments)
      {
        UseShellExecute = false,
        CreateNoWindow = true,
        RedirectStandardInput = true,
        RedirectStandardOutput = true,
        RedirectStandardError = true
      };

      using (var process = new Process { StartInfo = startInfo })
      {
        // One handler takes both streams, possibly from two threads at once.
        process.OutputDataReceived += outputHandler;
        process.ErrorDataReceived += outputHandler;
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        foreach (string line in inputLines)
        {
          process.StandardInput.WriteLine(line);
        }
        // Closing stdin ends the input, so a program reading it can finish instead of waiting.
        process.StandardInput.Close();

        // WaitForExit without a timeout also waits until the redirected output has been handled.
        process.WaitForExit();
        return process.ExitCode;
      }
    }
  }
}
