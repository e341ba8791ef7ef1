/*
 * Reacts to notifications pushed through the Notifier base class by showing tooltips, message
 * boxes, restart prompts and password-expiration reminders to the current user, gated by
 * PreferencesSettings and SettingsManager.UserInterface. Download-and-run start and finish
 * callbacks are paired through a static dictionary: a start call adds the task under its id plus
 * "Down" or "Run" and starts the loading animation, and the matching completion removes that key
 * and stops the animation. Domain, unlock and resume callbacks skip password reminders when the
 * user has no domain. The must-change-password reminder is throttled by a static timestamp.
 */
#region

using System;
using System.Windows.Forms;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.Adom.ControlApp.Controls;
using Telsavex.Adom.ControlApp.Helpers;
using Telsavex.Adom.ControlApp.Settings;
using Telsavex.ADOM.ControlApp.Helpers;

#endregion

namespace Telsavex.Adom.ControlApp
{
    internal class ControlAppNotifier : Notifier
    {
        /// <summary>
        /// Filled with the whole-day part of the extension, so a TimeSpan of 30 days 12 hours reads
        /// as 30 days.
        /// </summary>
        const string USER_ACCOUNT_EXPIRE_PERIOD_EXTENDED_MESSAGE_FORMAT = "Your account will expire in {0} days if you do not use it during that time";
        const string USER_ACCOUNT_EXPIRE_TITTLE = "Account Extended";
        
        #region download and run

        /// <summary>
        /// Keyed by task id plus "Down" or "Run", so one task can hold a download entry and a run
        /// entry at the same time; static, so every notifier instance sees the same entries.
        /// </summary>
        static readonly SimpleThreadSafeDictionary<string, DownloadAndRunTaskInfo> tasksCurrentlyRunning = new SimpleThreadSafeDictionary<string, DownloadAndRunTaskInfo>();

        #endregion

        public override void BackInUserDomainNotification()
        {
            LogHelper.LogForTestingPurposes("Notified back in domain.");

            // All three steps run only for a domain session; UserLoggedLocally is true when the
            // user's DNS domain environment variable is null or empty.
            if (!UserInformationHelper.UserLoggedLocally)
            {
                NotifyPasswordExpiration();
                        
                //run logon script if needed
                    if (LogOnScriptHelper.ShouldRunLogonScript())
                    {
                        LogOnScriptHelper.ExecureLogonScript();
                    }

                //cached query refresh
                CachebleQueriesManager.UpdateCache(UserInformationHelper.GetUserName(), UserInformationHelper.GetUserDomain());
            }
        }

            
        public override void BackInMachineDomainNotification()
        {
        }

        public override void RestartRequiredNotification()
        {
            Misc.RequestRestart("The computer has rejoined the domain and needs to restart. Restart Now?");
        }

        public override void UserAccountExpirePeriodExtended(TimeSpan extentionPeriod)
        {
            NotifyUserAccountExpirePeriodExtended(extentionPeriod);
        }

        /// <summary>
        /// Internal static so it can be called without a notifier instance; the override above only
        /// forwards here.
        /// </summary>
        internal static void NotifyUserAccountExpirePeriodExtended(TimeSpan extentionPeriod)
        {
            UserNotificationHelper.ShowMessage(new ToolTipMessage(USER_ACCOUNT_EXPIRE_TITTLE, string.Format(USER_ACCOUNT_EXPIRE_PERIOD_EXTENDED_MESSAGE_FORMAT, extentionPeriod.Days),
                                                                    ToolTipIcon.Info, null));    
        }

        /// <summary>
        /// Reads the maximum notifiable period from the user's preferences and hands it to
        /// UserNotificationHelper.
        /// </summary>
        private static void NotifyPasswordExpiration()
        {
            PreferencesSettings settings = new PreferencesSettings();

            UserNotificationHelper.NotifyPasswordExpiration(settings.UserPasswordExpirationMaximumNotifieblePeriod);
        }

        public override void MachineUnlocked()
        {           
            PreferencesSettings settings = new PreferencesSettings();
            
            // Same reminder as on returning to the domain, but only when the unlock-or-resume
            // preference is on.
            if (settings.NotifyUserOfAccountExpirationStatusUponUnlockOrSuspendResume && !UserInformationHelper.UserLoggedLocally)
                NotifyPasswordExpiration();
        }

        public override void SuspendedStateChanged(bool suspend)
        {
            PreferencesSettings settings = new PreferencesSettings();
            
            // suspend is false on resume, so the reminder is considered only when coming back from
            // suspend, never when entering it.
            if (!suspend && settings.NotifyUserOfAccountExpirationStatusUponUnlockOrSuspendResume && !UserInformationHelper.UserLoggedLocally)
                NotifyPasswordExpiration();
        }

        public override void NotifyTaskDownloadComplete(DownloadAndRunTaskInfo task, DownloadAndRunTaskError status)
        {
            var settings = new PreferencesSettings();
            // Entered when the finish preference is on or when the start handler registered this
            // task, so an animation started at download start is stopped even if the finish notice
            // is turned off.
            if(settings.NotifyDownloadFinished || tasksCurrentlyRunning.ContainsKey(task.Id +"Down"))
            {
                tasksCurrentlyRunning.Remove(task.Id +"Down");
                UserNotificationHelper.StopLoadingAnimation();
                // The tooltip itself depends on the finish preference alone, not on whether the
                // task was registered.
                if (settings.NotifyDownloadFinished)
                {
                    // Format arguments: {0} task id, {1} download location, {2} destination
                    // location.
                    string msg = string.Format(SettingsManager.UserInterface.DownloadAndRun.DownloadFinishedMessageBodyFormat,
                        task.Id, task.Task.DownloadLocation, task.Task.DestinationLocation);
                    UserNotificationHelper.ShowMessage(new ToolTipMessage(SettingsManager.UserInterface.DownloadAndRun.NotificationMessageTitle,
                                               msg, ToolTipIcon.Info));
                }
            }
        }

        public override void NotifyTaskDownloadStarted(DownloadAndRunTaskInfo task)
        {
            var settings = new PreferencesSettings();
            if (settings.NotifyDownloadStarted)
            {
                // Registered only when the start notice is shown, which is what lets the
                // completion handler find the key and stop the animation started here.
                tasksCurrentlyRunning.Add(task.Id +"Down", task);
                UserNotificationHelper.StartLoadingAnimation();

                string msg = string.Format(SettingsManager.UserInterface.DownloadAndRun.DownloadStartedMessageBodyFormat,
                        task.Id, task.Task.DownloadLocation, task.Task.DestinationLocation);
                UserNotificationHelper.ShowMessage(new ToolTipMessage(SettingsManager.UserInterface.DownloadAndRun.NotificationMessageTitle,
                                                  msg, ToolTipIcon.Info));
            }
        }

        public override void NotifyTaskRunComplete(DownloadAndRunTaskInfo task, DownloadAndRunTaskError status)
        {
            var settings = new PreferencesSettings();
            if (settings.NotifyRunFinished || tasksCurrentlyRunning.ContainsKey(task.Id +"Run"))
            {
                tasksCurrentlyRunning.Remove(task.Id +"Run");
                UserNotificationHelper.StopLoadingAnimation();
                if (settings.NotifyRunFinished)
                {
                    // Format arguments: {0} task id, {1} file to run, {2} its arguments, {3}
                    // destination location.
                    string msg = string.Format(SettingsManager.UserInterface.DownloadAndRun.RunFinishedMessageBodyFormat,
                                                           task.Id, task.Task.FileToRun, task.Task.FileToRunArguments, task.Task.DestinationLocation);
                    UserNotificationHelper.ShowMessage(new ToolTipMessage(SettingsManager.UserInterface.DownloadAndRun.NotificationMessageTitle,
                                                                          msg, ToolTipIcon.Info));
                }          				

            }

            // The restart request is independent of the notification preferences and of whether
            // the task was registered.
            if (task.Task.Reboot)
            {
                string msg = string.Format(SettingsManager.UserInterface.DownloadAndRun.RestartMessageFormat,
                        task.Id, task.Task.FileToRun, task.Task.FileToRunArguments, task.Task.DestinationLocation);           
                Misc.RequestRestart(msg);
            }
        }

        public override void NotifyTaskRunStarted(DownloadAndRunTaskInfo task)
        {
            var settings = new PreferencesSettings();
            if (settings.NotifyRunStarted)
            {
                tasksCurrentlyRunning.Add(task.Id +"Run", task);
                UserNotificationHelper.StartLoadingAnimation();
                string msg = string.Format(SettingsManager.UserInterface.DownloadAndRun.RunStartedMessageBodyFormat,
                             task.Id, task.Task.FileToRun, task.Task.FileToRunArguments, task.Task.DestinationLocation);
               UserNotificationHelper.ShowMessage(new ToolTipMessage(SettingsManager.UserInterface.DownloadAndRun.NotificationMessageTitle,
                                                 msg, ToolTipIcon.Info));
            }
        }

        public override void GroupPolicyRefreshed()
        {
            // Looks for new tasks only when download-and-run is both enabled and set to notify the
            // user.
            if (SettingsManager.DonwloadAndRun.Enabled && SettingsManager.DonwloadAndRun.NotifyUser)
            {
                Misc.CheckForNewTasksAndNotifyUser();
            }
        }

        public override void NotifyUserAccountDisabled(string userName, string userDomain)
        {
            string message = string.Format(SettingsManager.UserInterface.UserAccountDisabledMessage, userName, userDomain);
            // The setting picks between a modal message box and a warning tooltip; both use the
            // same title and text, where {0} is the user name and {1} the domain.
            if (SettingsManager.UserInterface.UserAccountDisabledShowMessageBox)
            {
                Misc.ShowMessageBox(message, SettingsManager.UserInterface.UserAccountDisabledMessageTitle
                                                           , MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                UserNotificationHelper.ShowMessage(new ToolTipMessage(SettingsManager.UserInterface.UserAccountDisabledMessageTitle, 
                                                                        message, ToolTipIcon.Warning, null));
            }
        }

        /// <summary>
        /// Process-wide time of the last must-change-password reminder; null until the first one,
        /// so the first enabled call always shows it.
        /// </summary>
        static DateTime? PasswordNeedToChangeLastShownTime = null;
        public override void NotifyUserMustChangePassword(string userName, string userDomain)
        {
            if (SettingsManager.UserInterface.PasswordNeedsToBeChangedNotification.EnableNotification)
            {
                // With a period of one hour and a reminder at 10:00, a call at 10:30 is skipped
                // and one at 11:00 shows again, because equality passes the <= test.
                if (!PasswordNeedToChangeLastShownTime.HasValue ||
                    PasswordNeedToChangeLastShownTime.Value.Add(SettingsManager.UserInterface.PasswordNeedsToBeChangedNotification.NotificationPeriod) <= DateTime.Now)
                {
                    // Stamped before showing, so later calls are measured from this reminder.
                    PasswordNeedToChangeLastShownTime = DateTime.Now;
                    UserNotificationHelper.NotifyPasswordNeedsToBeChanged();
                }
            }
        }
    }
}
