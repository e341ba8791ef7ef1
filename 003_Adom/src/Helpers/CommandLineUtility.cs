/*
 * Starts external programs in two ways. Run launches through the shell and returns at once without
 * checking the outcome. RunSilently starts the program without a shell, captures its standard
 * output and waits up to a time limit. It then hands the output to an optional success checker.
 * Failures are logged; the silent variant reports them as false.
 */
using System;
using System.Diagnostics;

namespace Telsavex.ADOM.Common.Helpers
{
    public static class CommandLineUtility
    {
        private const string CMD_PROGRAM_PATH = "cmd";

        /// <summary>
        /// Fire-and-forget: the started process is not waited on, and start errors are only logged.
        /// </summary>
        public static void Run(string fileName, string arguments)
        {
            Process Proc = new Process();

            try
            {
                Proc.StartInfo.CreateNoWindow = true;
                Proc.StartInfo.FileName = fileName;
                if (!String.IsNullOrEmpty(arguments))
                {
                    Proc.StartInfo.Arguments = arguments;
                }
                Proc.StartInfo.RedirectStandardOutput = false;
                Proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                Proc.StartInfo.UseShellExecute = true;
                Proc.Start();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }
            finally
            {
                // Close and Dispose release only this Process object's handle; the launched
                // program keeps running.
                Proc.Close();
                Proc.Dispose();
            }
        }

        /// <summary>
        /// waitingTime is in milliseconds; without a checker, any exit within the limit counts as
        /// success whatever the exit code.
        /// </summary>
        public static bool RunSilently(string fileName, string arguments, CommanLineCommandSuccessChecker successChecker, int waitingTime)
        {
            Process Proc = new Process();
            try
            {
                Proc.StartInfo.CreateNoWindow = true;
                Proc.StartInfo.FileName = fileName;
                if (!String.IsNullOrEmpty(arguments))
                {
                    Proc.StartInfo.Arguments = arguments;
                }
                Proc.StartInfo.RedirectStandardOutput = true;
                Proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Output redirection requires UseShellExecute to be false.
                Proc.StartInfo.UseShellExecute = false;
                Proc.Start();
                // Reading starts before the wait so a child that fills the output pipe is not
                // blocked from exiting.
                System.Threading.Tasks.Task<string> outputReading = Proc.StandardOutput.ReadToEndAsync();

                if (Proc.WaitForExit(waitingTime))
                {
                    if (successChecker != null)
                    {
                        return successChecker.Invoke(outputReading.Result);
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // On timeout the child is not killed here; the method just reports false.
                    LogHelper.LogWarning("Trying to run " + fileName + " " + arguments + " took too much time.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "failed to run file " + fileName + " with arguments " + arguments);
                return false;
            }
            finally
            {
                Proc.Close();
                Proc.Dispose();
            }
        }

        public static bool RunSilently(string fileName, string arguments, CommanLineCommandSuccessChecker successChecker)
        {
            // Default limit of 120000 ms, which is two minutes.
            return RunSilently(fileName, arguments, successChecker, 120000);
        }
    }
}
