/*
 * Answers the Control App's requests on the service side of the IPC channel, mostly by passing
 * them to helpers for directory lookups, policy, settings and license checks. It derives from
 * MarshalByRefObject, so remote callers reach an object in the service process by reference rather
 * than a copy. Each download-and-run request loads the tasks-in-progress dictionary, applies a
 * sub-task executor to the chosen task and saves the dictionary back, all under one static lock.
 */
using System;
using System.Collections.Generic;
using Telsavex.Adom.Service.Commands;
using Telsavex.Adom.Service.Commands.DownloadAndRun;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common.DirectoryServices;
using Telsavex.ADOM.Common.Helpers;
using Telsavex.ADOM.Common.Helpers.Security;

namespace Telsavex.Adom.Service.Communication
{
    /// <summary>
    /// The service's side of the IPC channel: what the Control App asks of the service
    /// </summary>
    public class CommunicationService : MarshalByRefObject, ICommunicationService
    {
        /// <summary>
        /// Static, so all instances share it. Every load, change and save of the tasks-in-progress
        /// dictionary holds it, so two calls cannot load the same dictionary and have the later
        /// save drop the other's status changes.
        /// </summary>
        private static readonly object tasksLock = new object();

        /// <summary>
        /// ExecuteDownload, ExecuteRun, ExecuteDelete and ExecuteSubTasks all match this signature,
        /// so the private ExecuteTask can do the lookup and the save once for all of them.
        /// </summary>
        private delegate DownloadAndRunTaskError SubTaskExecutor(DownloadAndRunTaskInfo task, Notifier notifier);

        public bool RefreshGroupPolicy()
        {
            return CommandsHelper.GroupPolicyUpdate();
        }

        public QueryResult<PasswordExpiryInformation> GetUserPasswordExpirationTime(string samAccountUserName, string userDomain)
        {
            return CommandsHelper.GetUserPasswordExpirationTime(samAccountUserName, userDomain);
        }

        public QueryResult<DateTime?> GetUserAccountExpirationTime(string samAccountUserName, string userDomain)
        {
            try
            {
                User user = User.GetUser(samAccountUserName, userDomain);
                if (user != null)
                {
                    return new QueryResult<DateTime?>(user.AccountExpireDate);
                }

                LogHelper.LogVerboseInformation("The user " + userDomain + "\\" + samAccountUserName + " does not exist in active directory or domain is not in reach!");
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }

            // If the user is missing or the lookup throws, the result is built with no value. A
            // found user whose AccountExpireDate is null still gets a result carrying null.
            return new QueryResult<DateTime?>();
        }

        public QueryResult<PasswordPolicyInformation> GetPasswordPolicyInformation(string domain)
        {
            return CommandsHelper.GetPasswordPolicy(domain);
        }

        public bool IsInExpectedDomain()
        {
            return NetworkHelper.IsInDomain(SettingsManager.General.Domain);
        }

        public string GetLogonScript(string userName, string userDomain)
        {
            // No catch here, unlike GetUserAccountExpirationTime, so a lookup exception reaches
            // the remote caller; a missing user yields null.
            User user = User.GetUser(userName, userDomain);
            return user != null ? user.LogonScript : null;
        }

        public void InitGlobalData(string userName, string userDomain)
        {
            GlobalData.UserName = userName;
            GlobalData.UserDomain = userDomain;
        }

        public void NotifyLogonScriptRunSuccessfully()
        {
            SettingsManager.LogOnScript.LastRun = DateTime.Now;
        }

        public bool ChangeActivationKey(string newActivationKey)
        {
            // The empty check runs first, so LicenseInformation is never built from a null or
            // empty key. A rejected key leaves the stored ActivationKey unchanged.
            if (string.IsNullOrEmpty(newActivationKey) || new LicenseInformation(newActivationKey).LicenseType == LicenseType.Invalid)
            {
                return false;
            }

            SettingsManager.General.ActivationKey = newActivationKey;
            return true;
        }

        public bool Ping()
        {
            return true;
        }

        #region download and run
        public List<DownloadAndRunTaskInfo> GetUserNotifiableDownloadAndRunTasksAndExecuteNonUserNotifiable()
        {
            lock (tasksLock)
            {
                // GetTasksToRun takes this by ref and can replace it, and the dictionary it leaves
                // here is the one saved below.
                Dictionary<string, DownloadAndRunTaskInfo> tasksInProgress = DownloadAndRunTaskHelper.GetAllTasksInProgressDictionary();
                List<DownloadAndRunTaskInfo> tasksToRun, tasksThatNoLongerExist, tasksThatHavePassedDeadline;
                DownloadAndRunTaskHelper.GetTasksToRun(ref tasksInProgress, out tasksToRun, out tasksThatNoLongerExist, out tasksThatHavePassedDeadline);

                // the user is not asked about the tasks whose deadline has passed
                Notifier notifier = CommunicationHelper.Notifier;
                // Tasks past their deadline run their pending sub-tasks right away. The Notifier
                // passed in may be null, which the sub-task methods check for.
                foreach (DownloadAndRunTaskInfo task in tasksThatHavePassedDeadline)
                {
                    ExecuteSubTasks(task, notifier);
                }

                // Saved after the deadline runs so their Finished or NotFinished statuses persist.
                DownloadAndRunTaskHelper.SaveTasksInProgress(tasksInProgress);
                return tasksToRun;
            }
        }

        public DownloadAndRunTaskError ExecuteTaskDownload(string taskID)
        {
            return ExecuteTask(taskID, ExecuteDownload);
        }

        public DownloadAndRunTaskError ExecuteTaskRun(string taskID)
        {
            return ExecuteTask(taskID, ExecuteRun);
        }

        public DownloadAndRunTaskError ExecuteTaskDelete(string taskID)
        {
            return ExecuteTask(taskID, ExecuteDelete);
        }

        /// <summary>
        /// Executes the sub-tasks of the task that can execute (download, run, delete), stopping at the first failure
        /// </summary>
        public void ExecuteTask(string taskID, out bool result)
        {
            // This overload is not in ICommunicationService. It gives true only when the whole
            // chain ends in Success, and an unknown ID gives false.
            result = ExecuteTask(taskID, ExecuteSubTasks) == DownloadAndRunTaskError.Success;
        }

        private static DownloadAndRunTaskError ExecuteTask(string taskID, SubTaskExecutor executor)
        {
            lock (tasksLock)
            {
                Dictionary<string, DownloadAndRunTaskInfo> tasksInProgress = DownloadAndRunTaskHelper.GetAllTasksInProgressDictionary();
                DownloadAndRunTaskInfo task;
                if (!tasksInProgress.TryGetValue(taskID, out task))
                {
                    // Returns before the save, so an unknown ID changes nothing.
                    return DownloadAndRunTaskError.TaskNotFound;
                }

                DownloadAndRunTaskError error = executor(task, CommunicationHelper.Notifier);
                // Saved whatever the executor returned, so a failed step's NotFinished status is
                // kept too.
                DownloadAndRunTaskHelper.SaveTasksInProgress(tasksInProgress);
                return error;
            }
        }

        /// <summary>
        /// Example: download not executable and run returning RunTimeOut means download is skipped,
        /// delete is not tried, and RunTimeOut is returned. If no step can execute, the result
        /// stays Success.
        /// </summary>
        private static DownloadAndRunTaskError ExecuteSubTasks(DownloadAndRunTaskInfo task, Notifier notifier)
        {
            DownloadAndRunTaskError error = DownloadAndRunTaskError.Success;
            if (task.CanExecuteDownload)
            {
                error = ExecuteDownload(task, notifier);
            }
            if (error == DownloadAndRunTaskError.Success && task.CanExecuteRun)
            {
                error = ExecuteRun(task, notifier);
            }
            if (error == DownloadAndRunTaskError.Success && task.CanExecuteDelete)
            {
                error = ExecuteDelete(task, notifier);
            }
            return error;
        }

        private static DownloadAndRunTaskError ExecuteDownload(DownloadAndRunTaskInfo task, Notifier notifier)
        {
            if (notifier != null)
            {
                notifier.NotifyTaskDownloadStarted(task);
            }

            DownloadAndRunTaskError error = DownloadAndRunTaskHelper.DownloadTask(task.Task);
            // Any error other than Success marks the download NotFinished.
            task.Status.Downloaded = error == DownloadAndRunTaskError.Success ? DownloadAndRunSubTaskStatus.Finished : DownloadAndRunSubTaskStatus.NotFinished;

            if (notifier != null)
            {
                notifier.NotifyTaskDownloadComplete(task, error);
            }
            return error;
        }

        private static DownloadAndRunTaskError ExecuteRun(DownloadAndRunTaskInfo task, Notifier notifier)
        {
            if (notifier != null)
            {
                notifier.NotifyTaskRunStarted(task);
            }

            DownloadAndRunTaskError error = DownloadAndRunTaskHelper.RunTask(task.Task);
            task.Status.Run = error == DownloadAndRunTaskError.Success ? DownloadAndRunSubTaskStatus.Finished : DownloadAndRunSubTaskStatus.NotFinished;

            if (notifier != null)
            {
                notifier.NotifyTaskRunComplete(task, error);
            }
            return error;
        }

        private static DownloadAndRunTaskError ExecuteDelete(DownloadAndRunTaskInfo task, Notifier notifier)
        {
            // Unlike download and run, delete sends no notifications.
            DownloadAndRunTaskError error = DownloadAndRunTaskHelper.DeleteTask(task.Task);
            task.Status.Deleted = error == DownloadAndRunTaskError.Success ? DownloadAndRunSubTaskStatus.Finished : DownloadAndRunSubTaskStatus.NotFinished;
            return error;
        }
        #endregion
    }
}
