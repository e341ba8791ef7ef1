using System;
using System.ServiceProcess;
using System.Threading;
using Telsavex.Adom.Common.Basic.Structures;
using Telsavex.Adom.Service.Commands;
using Telsavex.Adom.Service.Communication;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common.DirectoryServices;
using Telsavex.ADOM.Common.Helpers;
using Telsavex.ADOM.Common.WMI;

namespace Telsavex.Adom.Service
{
    /// <summary>
    /// The ADOM service: serves the Control App over IPC and, on each timer tick, runs the features that the settings enable
    /// </summary>
    public class AdomService : ServiceBase
    {
        private System.Timers.Timer timer;
        private int tickRunning;
        private DateTime? lastGroupPolicyUpdate;
        private bool? userDomainInReach;
        private DateTime? lastRestartNotification; // set once a rejoin or a rename requires a restart: the rejoin then waits for it

        public AdomService()
        {
            ServiceName = "ADOM";
            CanHandleSessionChangeEvent = true;
            CanHandlePowerEvent = true;
        }

        public static void Main()
        {
            ServiceBase.Run(new AdomService());
        }

        protected override void OnStart(string[] args)
        {
            if (!string.IsNullOrEmpty(SettingsManager.General.AdminUserName))
            {
                AdminCredentialsStash.Initialize(new Credentials(SettingsManager.General.AdminUserName, SettingsManager.General.AdminPassword));
            }

            CommunicationHelper.SetUpServerSide<CommunicationService>();

            timer = new System.Timers.Timer(SettingsManager.Timing.RefreshInterval);
            timer.Elapsed += delegate { Tick(); };
            timer.Start();
            LogHelper.LogVerboseInformation("ADOM service started");
        }

        protected override void OnStop()
        {
            timer.Stop();
            CommunicationHelper.CleanUpServerSide();
            LogHelper.LogVerboseInformation("ADOM service stopped");
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            if (changeDescription.Reason == SessionChangeReason.SessionUnlock)
            {
                Notify(delegate(Notifier notifier) { notifier.MachineUnlocked(); });
                ExtendAccountUponUnlockOrResume();
            }
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            if (powerStatus == PowerBroadcastStatus.Suspend || powerStatus == PowerBroadcastStatus.ResumeSuspend)
            {
                Notify(delegate(Notifier notifier) { notifier.SuspendedStateChanged(powerStatus == PowerBroadcastStatus.Suspend); });
                if (powerStatus == PowerBroadcastStatus.ResumeSuspend)
                {
                    ExtendAccountUponUnlockOrResume();
                }
            }
            return true;
        }

        private void Tick()
        {
            if (Interlocked.Exchange(ref tickRunning, 1) == 1)
            {
                return;
            }

            try
            {
                RunFeature("Description update", SettingsManager.DescriptionUpdate.Enabled, SettingsManager.DescriptionUpdate.LastUpdate, SettingsManager.DescriptionUpdate.DescriptionUpdateInterval,
                    delegate { return CommandsHelper.UpdateMachineDescription(AdminCredentialsStash.Credentials, false); },
                    delegate(DateTime now) { SettingsManager.DescriptionUpdate.LastUpdate = now; });

                RunFeature("ManagedBy update", SettingsManager.ManagedByUpdate.Enabled, SettingsManager.ManagedByUpdate.LastUpdate, SettingsManager.ManagedByUpdate.UpdateInterval,
                    CommandsHelper.UpdateManagedByAttribute,
                    delegate(DateTime now) { SettingsManager.ManagedByUpdate.LastUpdate = now; });

                RunFeature("Chassis type", SettingsManager.ChassisType.AddComputerObjectToChassisDependentGroup || SettingsManager.ChassisType.MoveComputerObjectToChassisDependentContainer,
                    SettingsManager.ChassisType.LastRun, SettingsManager.ChassisType.RunInterval, UpdateChassisDependentLocation,
                    delegate(DateTime now) { SettingsManager.ChassisType.LastRun = now; });

                RunFeature("Location update", SettingsManager.LocationFeature.SetComputerLocationAttribute || SettingsManager.LocationFeature.SetUserLocationAttribute,
                    SettingsManager.LocationFeature.LastRun, SettingsManager.LocationFeature.RunInterval, UpdateLocationAttributes,
                    delegate(DateTime now) { SettingsManager.LocationFeature.LastRun = now; });

                RunFeature("Account expiry extension", SettingsManager.AccountExpiresUpdate.Enabled && SettingsManager.AccountExpiresUpdate.PeriodicallyUpdateAccountExpiry,
                    SettingsManager.AccountExpiresUpdate.LastRun, SettingsManager.AccountExpiresUpdate.AccountExpiresExtendingPeriod, ExtendUserAccount,
                    delegate(DateTime now) { SettingsManager.AccountExpiresUpdate.LastRun = now; });

                RunFeature("Group policy refresh", SettingsManager.GroupPolicy.IsGroupPolicyUpdateEnabled, lastGroupPolicyUpdate, TimeSpan.FromMilliseconds(SettingsManager.Timing.PolicyUpdateInterval),
                    CommandsHelper.GroupPolicyUpdate,
                    delegate(DateTime now) { lastGroupPolicyUpdate = now; });

                RunFeature("Domain rejoin", !lastRestartNotification.HasValue && !string.IsNullOrEmpty(SettingsManager.General.Domain) && !AdminCredentialsStash.IsEmpty(), null, TimeSpan.Zero, RejoinDomainAndRollbackHostName, null);

                RunFeature("Restart notification", lastRestartNotification.HasValue, lastRestartNotification, TimeSpan.FromMilliseconds(SettingsManager.Timing.RestartNotificationInterval),
                    delegate { Notify(delegate(Notifier notifier) { notifier.RestartRequiredNotification(); }); return true; },
                    delegate(DateTime now) { lastRestartNotification = now; });

                RunFeature("Download and run", SettingsManager.DonwloadAndRun.Enabled, null, TimeSpan.Zero,
                    delegate { CommandsHelper.DownloadAndRun(); return true; }, null);

                RunFeature("User account features", GlobalData.UserDataInitialized, null, TimeSpan.Zero,
                    delegate { CommandsHelper.UserAccountDisabledFeature(); CommandsHelper.UserNeedsToChangePasswordFeature(); return true; }, null);

                RunFeature("Back in user domain", GlobalData.UserDataInitialized, null, TimeSpan.Zero, NotifyIfBackInUserDomain, null);
            }
            finally
            {
                tickRunning = 0;
            }
        }

        /// <summary>
        /// Runs the feature if it is enabled and its interval has passed since its last run; one feature's failure does not stop the others
        /// </summary>
        private static void RunFeature(string name, bool enabled, DateTime? lastRun, TimeSpan interval, Func<bool> feature, Action<DateTime> setLastRun)
        {
            if (!enabled || (lastRun.HasValue && lastRun.Value.Add(interval) > DateTime.Now))
            {
                return;
            }

            try
            {
                if (feature() && setLastRun != null)
                {
                    setLastRun(DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, name + " failed");
            }
        }

        private static bool UpdateChassisDependentLocation()
        {
            ComputerChassisType chassisType = new WmiGeneralManager().GetComputerChassisType(WmiManagerBase.CURRENT_COMPUTER_NAME_REPLACEMENT_STRING);
            bool result = true;
            if (SettingsManager.ChassisType.AddComputerObjectToChassisDependentGroup)
            {
                result &= CommandsHelper.AddComputerObjectToAppropriateGroup(chassisType);
            }
            if (SettingsManager.ChassisType.MoveComputerObjectToChassisDependentContainer)
            {
                result &= CommandsHelper.MoveComputerObjectToAppropriateOU(chassisType);
            }
            return result;
        }

        /// <summary>
        /// Sets the location attribute from the location of the machine's AD site
        /// </summary>
        private static bool UpdateLocationAttributes()
        {
            string location = (string)AdHelper.GetSiteAttribute("location", AdHelper.GetMachineAdSite(), GlobalData.UserDomain)[0];
            bool result = true;
            if (SettingsManager.LocationFeature.SetComputerLocationAttribute)
            {
                result &= CommandsHelper.UpdateComputerLocationAttribute(location);
            }
            if (SettingsManager.LocationFeature.SetUserLocationAttribute)
            {
                result &= CommandsHelper.UpdateUserLocationAttribute(location);
            }
            return result;
        }

        private static bool ExtendUserAccount()
        {
            if (!GlobalData.UserDataInitialized || !CommandsHelper.ExtenedUserAccount(User.GetUser(GlobalData.UserName, GlobalData.UserDomain)))
            {
                return false;
            }

            Notify(delegate(Notifier notifier) { notifier.UserAccountExpirePeriodExtended(SettingsManager.AccountExpiresUpdate.MaximumAccountInnactivity); });
            return true;
        }

        private static void ExtendAccountUponUnlockOrResume()
        {
            RunFeature("Account expiry extension", SettingsManager.AccountExpiresUpdate.Enabled && SettingsManager.AccountExpiresUpdate.ExecuteUponMachineUnlockOrSuspendResume,
                null, TimeSpan.Zero, ExtendUserAccount, delegate(DateTime now) { SettingsManager.AccountExpiresUpdate.LastRun = now; });
        }

        private bool RejoinDomainAndRollbackHostName()
        {
            bool restartRequired;
            bool result = CommandsHelper.RejoinDomain(AdminCredentialsStash.Credentials, SettingsManager.General.Domain, out restartRequired);

            string hostName = SettingsManager.MachineNaming.HostName;
            if (SettingsManager.MachineNaming.RoolbackHostNameEnabled && !string.IsNullOrEmpty(hostName)
                && !string.Equals(hostName, Environment.MachineName, StringComparison.InvariantCultureIgnoreCase))
            {
                bool renameRestartRequired;
                result &= CommandsHelper.RenameMachine(AdminCredentialsStash.Credentials, hostName, SettingsManager.General.Domain, out renameRestartRequired);
                restartRequired |= renameRestartRequired;
            }

            if (restartRequired)
            {
                lastRestartNotification = DateTime.MinValue; // the restart notification is sent on this tick
            }
            return result;
        }

        /// <summary>
        /// Tells the app when the user's domain comes back in reach; not on the first answer, the app checks on its own when it starts
        /// </summary>
        private bool NotifyIfBackInUserDomain()
        {
            bool inReach = NetworkHelper.IsDomainInReach(GlobalData.UserDomain);
            if (inReach && userDomainInReach == false)
            {
                Notify(delegate(Notifier notifier) { notifier.BackInUserDomainNotification(); });
            }
            userDomainInReach = inReach;
            return true;
        }

        private static void Notify(Action<Notifier> notification)
        {
            Notifier notifier = CommunicationHelper.Notifier;
            if (notifier != null)
            {
                notification(notifier);
            }
        }
    }
}
