/*
 * Starts the Windows Forms application only when this process can own a named mutex; while another
 * process holds it, a message is shown and the program exits. Otherwise visual styles are set, a
 * Logs folder under the current directory and the folder from the LogFilePath setting are created
 * if missing, and MainForm runs until it closes. An exception from the form is logged, rethrown,
 * and logged again by Main's outer catch.
 */
using System;
using System.IO;
using System.Threading;
using DevExpress.XtraEditors;
using EntityServices.Services;

namespace RT_QbDesktopLink
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // With initiallyOwned true the creating process owns the mutex at once; if another
                // process already created it, ownership is not granted and the zero-timeout
                // WaitOne in CheckAndRunApp returns false.
                using (var mutex = new Mutex(true, "RT_QbDesktopLink"))
                {
                    var hasHandle = false;
                    try
                    {
                        try
                        {
                            CheckAndRunApp(mutex);
                        }
                        catch (AbandonedMutexException)
                        {
                            // WaitOne throws AbandonedMutexException when a previous owner ended
                            // without releasing, yet the wait still gives this thread ownership,
                            // so hasHandle makes the finally block release it.
                            hasHandle = true;
                            XtraMessageBox.Show("Another instance is already running!");
                            System.Windows.Forms.Application.Exit();
                        }
                    }
                    finally
                    {
                        if (hasHandle)
                            mutex.ReleaseMutex();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo, true);
            }
        }

        static void CheckAndRunApp(Mutex mutex)
        {
            if (!mutex.WaitOne(TimeSpan.Zero, true))
            {
                XtraMessageBox.Show("Another instance is already running!");
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

                // The working directory decides where this Logs folder goes, so it depends on how
                // the program was started.
                var logPath = Path.Combine(System.Environment.CurrentDirectory, "Logs");
                if (!System.IO.Directory.Exists(logPath)) System.IO.Directory.CreateDirectory(logPath);

                var OutLogPath = Properties.Settings.Default.LogFilePath;

                if (!System.IO.Directory.Exists(OutLogPath)) System.IO.Directory.CreateDirectory(OutLogPath);

                try
                {
                    System.Windows.Forms.Application.Run(new MainForm());
                }
                catch (Exception ex)
                {
                    LoggingService.Instance.LogException(ex, Properties.Settings.Default.LoggingLevel);
                    // Rethrowing sends the exception through Main's finally block to its outer
                    // catch, which logs it as well.
                    throw;
                }
            }
        }

    }
}
