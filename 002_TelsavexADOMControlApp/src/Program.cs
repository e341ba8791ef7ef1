/*
 * Starts the client: a named mutex stops a second launch from running another copy, and the first
 * launch sets up client-side communication with ControlAppNotifier, creates the main form
 * minimized, hooks exit and exception handlers, optionally trims the working set and then runs the
 * message loop. Any exception escaping startup or the loop is logged, and the mutex is closed on
 * the way out.
 */
#region

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.ControlApp.Helpers;
using Telsavex.Adom.ControlApp;

#endregion

namespace Telsavex.ADOM.ControlApp
{
    internal static class Program
    {
        /// <summary>
        /// Win32 call used by ReduceMemoryConsumption to set the working set limits of this
        /// process.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool SetProcessWorkingSetSize(IntPtr proc, int min, int max);

        private const string RUNNING_ONCE_MUTEX_NAME = "{9476DC63-F2AC-46fa-9326-5EDF0021ECF1}ADOM";

        [STAThread]
        private static void Main()
        {
            Mutex runningOnceMutex = null;

            try
            {
                bool mutexInstanceCreated;
                // Requests initial ownership; mutexInstanceCreated comes back false when a mutex
                // with this name already exists, which sends control to the already-running
                // message.
                runningOnceMutex = new Mutex(true, RUNNING_ONCE_MUTEX_NAME, out mutexInstanceCreated);
                if (mutexInstanceCreated)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    // Registers ControlAppNotifier as the receiver of client-side notifications
                    // before the main form is created and the loop starts.
                    CommunicationHelper.SetUpClientSide<ControlAppNotifier>();
                    Adom.ControlApp.Helpers.UserNotificationHelper.MainForm = new MainForm(startMinimized: true);
                    // Attached before Application.Run so exceptions from the message loop and
                    // failures during exit reach the log.
                    Application.ApplicationExit += Application_ApplicationExit;
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                    Application.ThreadException += Application_ThreadException;

                    ReduceMemoryConsumption();

                    Application.Run(Adom.ControlApp.Helpers.UserNotificationHelper.MainForm);
                }
                else
                    Misc.ShowMessage("The client application is already running!");
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, "Client app encountered unhaulted exception");
            }
            finally
            {
                // Null when the Mutex constructor threw; closing releases this process's handle so
                // a later launch can create the mutex again.
                if (runningOnceMutex != null)
                    runningOnceMutex.Close();
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may not be an Exception, in which case the cast yields null;
            // IsTerminating is appended to the log text.
            LogHelper.LogError(e.ExceptionObject as Exception, "Unhandled Exception encountered and was not handled withing the app. The runtime is reminating : " + e.IsTerminating);
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            LogHelper.LogError(e.Exception, "Exception encountered and was not handled withing the app");
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            // Wrapped so a failure while tearing down communication is logged rather than thrown
            // during exit.
            try
            {
                CommunicationHelper.CleanUpClientSide();
                var communicationService = CommunicationHelper.CommunicationService;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "Error upon client exit");
            }

        }

        private static void ReduceMemoryConsumption()
        {
            try
            {
                // Does nothing unless the memory-reduction setting is on; any failure is logged
                // and startup carries on to Application.Run.
                if (SettingsManager.General.Memory.ReducePhysMemoryConsumption)
                {
                    SetProcessWorkingSetSize(
                        Process.GetCurrentProcess().Handle,
                        SettingsManager.General.Memory.MinimumWorkingSetPages,
                        SettingsManager.General.Memory.MaximumWorkingSetPages);
                    LogHelper.LogForTestingPurposes("redusing memory : " +
                                                    SettingsManager.General.Memory.MinimumWorkingSetPages + " " +
                                                    SettingsManager.General.Memory.MaximumWorkingSetPages);

                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }
        }
    }
}
