/*
 * Configures logging first, then uses a named mutex so that only one instance runs. It then runs
 * MainForm on this STA thread and logs whether the form loop ended normally or by an exception.
 */
using log4net;
using PhotoBackup_Recovery.Log;
using System;
using System.Threading;
using System.Windows.Forms;

namespace PhotoBackup_Recovery
{
  static class Program
  {
    static Mutex singleInstanceMutex;
    private static ILog logger;

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
      Logger.Init(); // Ensure we configure log4net BEFORE we call GetLogger.
      logger = log4net.LogManager.GetLogger(typeof(Program));

      bool created;
      // The name includes the assembly name, so each build identity gets its own mutex.
      var singleInstanceString = "TestSingleInstanceMutext" + typeof(Program).Assembly.GetName();
      singleInstanceMutex = new Mutex(true, singleInstanceString, out created);
      // WaitOne with a zero timeout returns at once. It fails when another process holds the
      // mutex, and this instance then shows a notice and exits.
      if (!singleInstanceMutex.WaitOne(0, true))
      {
        MessageBox.Show("This application can only be started as single instance.",
                        "Information",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
        return;
      }

      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      bool internalError = false;
      try
      {
        // The empty line separates runs within the shared log file.
        logger.Info("");
        logger.Info("Application started.");
        Application.Run(new MainForm());
      }
      catch (System.Exception ex)
      {
        logger.ErrorFormat("Recovery internal error: {0}", ex.Message);
        internalError = true;
      }

      logger.ErrorFormat("Application {0}", internalError ? "stopped with internal errors." : "finished.");
    }
  }
}
