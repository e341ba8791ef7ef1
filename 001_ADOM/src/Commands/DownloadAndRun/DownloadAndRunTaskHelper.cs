/*
 * Download-and-run tasks are configured as strings in settings and tracked as progress records
 * keyed by task Id. The helpers parse the configured strings and reconcile them with the saved
 * progress records. They also download a task's file, run it under a timeout, judge the run by
 * exit code and output text, email results and delete the file. GetAllTasksInProgressDictionary
 * loads the saved records, GetTasksToRun updates that dictionary against the current settings and
 * sorts tasks into lists, and SaveTasksInProgress rewrites the store through
 * DownloadAndRunTaskInfoFileManipulator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Mail;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common;
using Telsavex.Adom.CommonTypes.DownloadAndRun;
using System.IO;
using Telsavex.ADOM.Common.Helpers;

namespace Telsavex.Adom.Service.Commands.DownloadAndRun
{
    /// <summary>
    /// Holds no fields; each method reads settings or creates its own file manipulator.
    /// </summary>
    internal class DownloadAndRunTaskHelper
    {
        /// <summary>
        /// Creates a new manipulator for this call and returns the tasks it holds.
        /// </summary>
        public static List<DownloadAndRunTaskInfo> GetAllTasksInProgress()
        {
            DownloadAndRunTaskInfoFileManipulator manip = new DownloadAndRunTaskInfoFileManipulator();
            return manip.GetAllTasks();
        }

        /// <summary>
        ///Determines the tasks that should be run, the tasks that have passed deadline and the tasks that do not exist anymore in settings; the latter are removed from <paramref name="tasksInProgress"/>
        /// </summary>
        /// <param name="tasksInProgress"></param>
        public static bool GetTasksToRun(ref Dictionary<string, DownloadAndRunTaskInfo> tasksInProgress, out List<DownloadAndRunTaskInfo> tasksToRun, out List<DownloadAndRunTaskInfo> tasksToRunThatNoLongerExist, out List<DownloadAndRunTaskInfo> tasksThatHasPassedDeadline)
        {
            try
            {
                // The current configured tasks, parsed now and keyed by Id.
                Dictionary<string, DownloadAndRunTask> availableTasks = GetAvailableTasks();
                List<DownloadAndRunTaskInfo> tasksToRemoveInProgress = new List<DownloadAndRunTaskInfo>(tasksInProgress.Count);

                tasksToRunThatNoLongerExist = new List<DownloadAndRunTaskInfo>(tasksInProgress.Count);

                //populate the current running tasks with available tasks if not exist in the inProgress array list
                foreach (KeyValuePair<string, DownloadAndRunTask> item in availableTasks)
                {
                    // Configured tasks that are not yet tracked get a new progress record. For
                    // example, saved {A,B} and configured {B,C} give {A,B,C}; A is then removed,
                    // and listed as no longer existing if it was not completed.
                    if (!tasksInProgress.ContainsKey(item.Key))
                    {
                        tasksInProgress.Add(item.Key, new DownloadAndRunTaskInfo(item.Value));
                    }
                }

                tasksToRun = new List<DownloadAndRunTaskInfo>(tasksInProgress.Count);
                tasksThatHasPassedDeadline = new List<DownloadAndRunTaskInfo>(tasksInProgress.Count);

                foreach (KeyValuePair<string, DownloadAndRunTaskInfo> task in tasksInProgress)
                {
                    if (availableTasks.ContainsKey(task.Key))
                    {
                        // Gives the tracked record the current definition from settings, so
                        // changes in settings apply to tasks already in progress.
                        tasksInProgress[task.Key].Task = availableTasks[task.Key];

                        // The deadline is checked before completion, so even a completed task past
                        // its deadline goes into the passed-deadline list.
                        if (task.Value.Task.HasPassedDeadline)
                        {
                            tasksThatHasPassedDeadline.Add(task.Value);
                        }
                        else
                        {
                            //add the task to the tasks to run list only if it is not completed and has uncompleted children
                            if (!task.Value.IsTaskCompleted)
                            {
                                // A task is queued only if it is not completed and still has
                                // sub-tasks to execute.
                                if (task.Value.HasSubTasksToExecute)
                                {
                                    tasksToRun.Add(task.Value);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Removal waits until after the loop because removing entries from a
                        // Dictionary while enumerating it throws.
                        tasksToRemoveInProgress.Add(task.Value);
                        //the task does not exist anymore, user doen't have to be informed if the task was actually completed
                        if (!task.Value.IsTaskCompleted)
                        {
                            tasksToRunThatNoLongerExist.Add(task.Value);
                        }
                    }
                }

                //remove all tasks in progress that are not available anymore
                foreach (DownloadAndRunTaskInfo item in tasksToRemoveInProgress)
                {
                    // Removal looks the entry up by the record's Id.
                    tasksInProgress.Remove(item.Id);
                }
            }
            catch (Exception ex)
            {
                // On any failure all three out lists become new empty lists and false is returned;
                // records already added to tasksInProgress before the failure remain.
                LogHelper.LogError(ex);
                tasksToRun = new List<DownloadAndRunTaskInfo>(0);
                tasksToRunThatNoLongerExist = new List<DownloadAndRunTaskInfo>(0);
                tasksThatHasPassedDeadline = new List<DownloadAndRunTaskInfo>(0);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the destination's parent directory if it is missing, then downloads the file. A
        /// failed download or any exception gives DownloadProblem. An empty directory name, as for
        /// a bare file name, skips the directory step.
        /// </summary>
        public static DownloadAndRunTaskError DownloadTask(DownloadAndRunTask task)
        {
            try
            {
                string destinationDirectory = Path.GetDirectoryName(task.DestinationLocation);
                if (!string.IsNullOrEmpty(destinationDirectory) && !Directory.Exists(destinationDirectory))
                {
                    Directory.CreateDirectory(destinationDirectory);
                }

                if (NetworkHelper.DownloadFile(task.DownloadLocation, task.DestinationLocation))
                {
                    return DownloadAndRunTaskError.Success;
                }
                else
                {
                    return DownloadAndRunTaskError.DownloadProblem;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogVerboseInformation(ex, "Task ID : " + task.Id);
                return DownloadAndRunTaskError.DownloadProblem;
            }
        }

        /// <summary>
        /// An empty destination counts as Success. File.Delete does not throw for a file that does
        /// not exist, so a missing file also gives Success; any other failure gives
        /// CouldNotDeleteFile.
        /// </summary>
        public static DownloadAndRunTaskError DeleteTask(DownloadAndRunTask task)
        {
            try
            {
                if (!string.IsNullOrEmpty(task.DestinationLocation))
                {
                    File.Delete(task.DestinationLocation);
                    return DownloadAndRunTaskError.Success;
                }
                else
                {
                    return DownloadAndRunTaskError.Success;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogVerboseInformation(ex);
                return DownloadAndRunTaskError.CouldNotDeleteFile;
            }
        }

        /// <summary>
        /// Starts FileToRun hidden with stdout captured and waits up to RunTimeOut. A run that does
        /// not finish in time is killed and gives TimeOut. An exit-code mismatch is reported before
        /// a missing success string, and any exception gives RunError.
        /// </summary>
        public static DownloadAndRunTaskError RunTask(DownloadAndRunTask task)
        {
            using (Process taskProcess = new Process())
            {
                try
                {
                    taskProcess.StartInfo.CreateNoWindow = true;
                    taskProcess.StartInfo.FileName = task.FileToRun;

                    if (!string.IsNullOrEmpty(task.FileToRunArguments))
                    {
                        taskProcess.StartInfo.Arguments = task.FileToRunArguments;
                    }

                    taskProcess.StartInfo.RedirectStandardOutput = true;
                    taskProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    // Redirecting standard output requires UseShellExecute to be false.
                    taskProcess.StartInfo.UseShellExecute = false;
                    taskProcess.Start();
                    // Reading starts before the wait so that a child that fills the output pipe
                    // does not block and run into the timeout.
                    System.Threading.Tasks.Task<string> outputReading = taskProcess.StandardOutput.ReadToEndAsync();

                    if (taskProcess.WaitForExit(task.RunTimeOut))
                    {
                        // Result blocks until the read reaches the end of the output stream.
                        string output = outputReading.Result;
                        bool successStringEmpty = string.IsNullOrEmpty(task.SuccessString);
                        bool returnCodeMatch = taskProcess.ExitCode == task.SuccessReturnCode;

                        // An empty success string counts as matched.
                        bool successStringMatched = string.IsNullOrEmpty(task.SuccessString) || output.Contains(task.SuccessString);

                        // An email is sent on any mismatch, and also whenever no success string is
                        // configured, even after a good run. Empty string with a matching code
                        // sends mail and returns Success. Code mismatch plus missing string
                        // returns ReturnCodeMismatch.
                        if (successStringEmpty || !returnCodeMatch || !successStringMatched)
                        {
                            SendEmail(task, output);

                            if (!returnCodeMatch)
                            {
                                return DownloadAndRunTaskError.ReturnCodeMismatch;
                            }
                            else if (!successStringMatched)
                            {
                                return DownloadAndRunTaskError.SuccessStringMissing;
                            }
                            else
                            {
                                return DownloadAndRunTaskError.Success;
                            }
                        }
                        else
                        {
                            return DownloadAndRunTaskError.Success;
                        }
                    }
                    else
                    {
                        // The process is killed on timeout; the using block then disposes it.
                        taskProcess.Kill();
                        return DownloadAndRunTaskError.TimeOut;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex, "failed to run task file " + task.FileToRun + " with args " + task.FileToRunArguments + "for task with id " + task.Id);
                    return DownloadAndRunTaskError.RunError;
                }
            }
        }

        /// <summary>
        /// Sends mail only when both the SMTP server and the task's recipient are set, with the
        /// admin copied if configured. The subject gets the Id as {0}. The body gets a newline, the
        /// Id, the success string and the output as {0} to {3}. Failures are only logged and do not
        /// change the task result.
        /// </summary>
        private static void SendEmail(DownloadAndRunTask task, string output)
        {
            try
            {
                if (!string.IsNullOrEmpty(SettingsManager.DonwloadAndRun.Email.SmtpServer) && !string.IsNullOrEmpty(task.EmailForResults))
                {
                    using (SmtpClient client = new SmtpClient(SettingsManager.DonwloadAndRun.Email.SmtpServer))
                    using (MailMessage message = new MailMessage(SettingsManager.DonwloadAndRun.Email.FromEmail, task.EmailForResults))
                    {
                        if (!string.IsNullOrEmpty(SettingsManager.DonwloadAndRun.Email.AdminEmail))
                        {
                            message.CC.Add(SettingsManager.DonwloadAndRun.Email.AdminEmail);
                        }

                        message.Subject = string.Format(SettingsManager.DonwloadAndRun.Email.Subject, task.Id);

                        message.Body = string.Format(SettingsManager.DonwloadAndRun.Email.Body, Environment.NewLine, task.Id, task.SuccessString, output);

                        client.Send(message);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogVerboseInformation(ex, "mail sand failed with task : " + task.Id);
            }
        }

        /// <summary>
        /// Parses each configured string. Entries that parse to null are skipped, and for a
        /// duplicate Id the first entry is kept.
        /// </summary>
        public static Dictionary<string, DownloadAndRunTask> GetAvailableTasks()
        {
            List<string> availableTasksStrings = SettingsManager.DonwloadAndRun.Tasks;
            Dictionary<string, DownloadAndRunTask> availableTasks = new Dictionary<string, DownloadAndRunTask>(availableTasksStrings.Count);

            foreach (string item in availableTasksStrings)
            {
                DownloadAndRunTask task = DownloadAndRunTask.Parse(item);
                if (task != null && !availableTasks.ContainsKey(task.Id))
                {
                    availableTasks.Add(task.Id, task);
                }
            }

            return availableTasks;
        }

        /// <summary>
        /// Keys the stored records by Id; Dictionary.Add throws if two records share an Id.
        /// </summary>
        public static Dictionary<string, DownloadAndRunTaskInfo> GetAllTasksInProgressDictionary()
        {
            List<DownloadAndRunTaskInfo> tasks = DownloadAndRunTaskHelper.GetAllTasksInProgress();

            Dictionary<string, DownloadAndRunTaskInfo> retVal = new Dictionary<string, DownloadAndRunTaskInfo>(tasks.Count);

            foreach (DownloadAndRunTaskInfo item in tasks)
            {
                retVal.Add(item.Id, item);
            }

            return retVal;
        }

        /// <summary>
        /// Clears the store, adds each given task, and returns the result of Save.
        /// </summary>
        public static bool SaveTasksInProgress(IEnumerable<DownloadAndRunTaskInfo> tasksToSave)
        {
            DownloadAndRunTaskInfoFileManipulator manip = new DownloadAndRunTaskInfoFileManipulator();
            manip.ClearAllTasks();

            foreach (DownloadAndRunTaskInfo item in tasksToSave)
            {
                manip.AddOrReplaceTask(item);
            }

            return manip.Save();
        }

        /// <summary>
        /// Saves the dictionary's values through the overload above.
        /// </summary>
        public static bool SaveTasksInProgress(Dictionary<string, DownloadAndRunTaskInfo> tasksInProgress)
        {
            return SaveTasksInProgress(tasksInProgress.Values);
        }
    }
}
