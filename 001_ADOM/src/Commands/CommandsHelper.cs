/*
 * Static helpers act on this machine's Active Directory computer account and on the signed-in
 * user. They place the computer in a group or OU chosen by chassis type, write the location,
 * description and managedBy attributes, refresh group policy, rejoin or rename in a domain, report
 * password expiry, extend account expiry and start download-and-run tasks. The current user name
 * and domain come from GlobalData, settings come from SettingsManager, and the directory and
 * domain work goes to AdHelper and WinApiNetworkHelper. Many methods log an exception and return
 * false instead of throwing. Some results reach the client through CommunicationHelper.Notifier
 * when one is present.
 */
using System;
using System.Collections.Generic;
using Telsavex.ADOM.Common;
using System.DirectoryServices;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.Adom.Common.Basic.Structures;
using Telsavex.Adom.Service.Commands.DownloadAndRun;
using Telsavex.Adom.Service.Communication;
using Telsavex.ADOM.Common.Communication;
using System.Diagnostics;
using Telsavex.ADOM.Common.Helpers;
using System.Security.Principal;
using Telsavex.ADOM.Common.Misc;
using Telsavex.ADOM.Common.DirectoryServices;

namespace Telsavex.Adom.Service.Commands
{
    /// <summary>
    /// this class is used to execute system commands such as modify AD properties and launch executable on the system
    /// </summary>
    public static class CommandsHelper
    {
        /// <summary>
        /// GPUpdate.exe output must contain this substring for CheckForGpuSuccess to report
        /// success; nothing else in the output is checked.
        /// </summary>
        private const string GPUDATE_SUCCESS_STRING = "Computer Policy Refresh has completed";

        /// <summary>
        /// UpdateMachineDescription sets this before its try block and clears it in its finally, so
        /// a non-forced call that arrives while a run is in progress returns false at once.
        /// </summary>
        private static bool isUpdateMachineDescriptionBeingExecuted;

        /// <summary>
        /// DownloadAndRun wraps its work in this parameterless delegate so that BeginInvoke can run
        /// it asynchronously.
        /// </summary>
        private delegate void SimpleMethodDelegate();

        #region location change commands
        /// <summary>
        /// Looks up the group that settings map to the chassis type and adds this machine's
        /// computer account in the user's domain to it. Returns false when no group is configured,
        /// when the account is not found, or when anything throws; a throw is logged only as
        /// verbose information.
        /// </summary>
        public static bool AddComputerObjectToAppropriateGroup(ComputerChassisType chassisType)
        {
            try
            {
                string groupName = SettingsManager.ChassisType.GetGroupNameForChassisType(chassisType);

                if (!string.IsNullOrEmpty(groupName))
                {
                    // Checking for the account first gives a missing account its own warning, and
                    // the add is not attempted.
                    if (AdHelper.ComputerAccountExists(Environment.MachineName, GlobalData.UserDomain))
                    {
                        return AdHelper.AddComputerAccountToGroup(Environment.MachineName, GlobalData.UserDomain, groupName);
                    }
                    else
                    {
                        LogHelper.LogWarning("Computer Account does not exist! The computer will not be added to any group." + "Note that upon restart the login into the domain will be problematic because no computer account with the name " + Environment.MachineName + " exists into the domain " + GlobalData.UserDomain);
                        return false;
                    }
                }
                
                // A null or empty group name means settings have no group for this chassis type,
                // so nothing is changed.
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.LogVerboseInformation(ex);
                return false;
            }
        }

        /// <summary>
        /// Goes through the configured OU path templates for the chassis type in order and moves
        /// the computer account into the first resolved path that exists. If a move throws, the
        /// error is logged and the next template is tried. If a move returns false, that false is
        /// returned at once and the remaining templates are skipped. Returns false when there are
        /// no templates or no template resolves to an existing path.
        /// </summary>
        public static bool MoveComputerObjectToAppropriateOU(ComputerChassisType chassisType)
        {
            try
            {
                string[] pathTemplates = SettingsManager.ChassisType.GetComputerObjectDestinationPathPreferences(chassisType);

                if (pathTemplates == null || pathTemplates.Length < 1)
                {
                    return false;
                }

                #region determine new OU for computer object
                string userPath = AdHelper.GetUserPath(GlobalData.UserName, GlobalData.UserDomain);

                AdPathResolver adPathResolver = new AdPathResolver();

                // The resolver receives a value for the user-path placeholder only when the
                // current user's AD path was found.
                if (!string.IsNullOrEmpty(userPath))
                {
                    adPathResolver.PlaceholdersValuesCollection.Add(new KeyValuePair<string, string>(SettingsManager.ChassisType.UserPathPlaceholder, userPath));
                }

                string resolvedPath;
                foreach (string template in pathTemplates)
                {
                    resolvedPath = adPathResolver.ResolvePath(template);

                    if (AdHelper.PathExists(resolvedPath))
                    {
                        try
                        {
                            // The first move that is attempted decides the result; only an
                            // exception lets the loop go on to the next template.
                            return AdHelper.MoveComputerAccount(resolvedPath, Environment.MachineName, GlobalData.UserDomain);
                        }
                        catch (Exception ex)
                        {
                            //could not perform this action for some reason. we should let the rest of methods to be tried
                            LogHelper.LogError(ex);
                        }
                    }
                }

                return false;
                #endregion
            }
            catch (Exception ex)
            {
                LogHelper.LogVerboseInformation(ex);
                return false;
            }
        }

        /// <summary>
        /// Replaces the computer object's location attribute with one value. There is no try/catch
        /// here, so exceptions from AdHelper reach the caller.
        /// </summary>
        public static bool UpdateComputerLocationAttribute(string newLocationValue)
        {
            Dictionary<string, string[]> attributes = new Dictionary<string, string[]>();
            attributes.Add("location", new string[] { newLocationValue });
            return AdHelper.SetComputerAttributes(Environment.MachineName, attributes, GlobalData.UserDomain);
        }

        /// <summary>
        /// Sets the location attribute on the current user's object, identified by GlobalData. As
        /// above, exceptions are not caught here.
        /// </summary>
        public static bool UpdateUserLocationAttribute(string newLocationValue)
        {
            Dictionary<string, string[]> attributes = new Dictionary<string, string[]>();
            attributes.Add("location", new string[] { newLocationValue });
            return AdHelper.SetUserAttributes(GlobalData.UserName, GlobalData.UserDomain, attributes);
        }
        #endregion

        /// <summary>
        /// Refreshes group policy with SECEDIT on OS version 5.0 and with GPUpdate on every other
        /// version. On success it tells the client when a notifier exists. Any exception is logged
        /// and returns false.
        /// </summary>
        public static bool GroupPolicyUpdate()
        {
            try
            {
                OperatingSystem os = Environment.OSVersion;
                bool result;

                // Only exactly 5.0 takes the SECEDIT branch; version 5.1 or 6.1, for example, runs
                // GPUpdate.
                if (os.Version.Minor == 0 && os.Version.Major == 5)
                {
                    result = RunSECEDIT();
                    LogHelper.LogVerboseInformation("Secedit run successfully : " + result);
                }
                else
                {
                    result = RunGpUpdate();
                    LogHelper.LogVerboseInformation("GpUpdate run successfully : " + result);
                }

                // The client hears about the refresh only after a successful run, and only if a
                // notifier is currently available.
                if (result)
                {
                    Notifier notifier = CommunicationHelper.Notifier;
                    if (notifier != null)
                    {
                        notifier.GroupPolicyRefreshed();
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return false;
            }
        }

        private static bool RunGpUpdate()
        {
            // Arguments come from settings, and CheckForGpuSuccess receives the captured output to
            // decide the result.
            return CommandLineUtility.RunSilently("GPUpdate.exe", SettingsManager.GroupPolicy.GpuCommandParameters, CheckForGpuSuccess);
        }

        private static bool RunSECEDIT()
        {
            // Fixed arguments refresh and enforce machine policy; the checker passed here accepts
            // any output.
            return CommandLineUtility.RunSilently("SECEDIT", "/REFRESHPOLICY MACHINE_POLICY /ENFORCE", CheckForSeceditSuccess);
        }

        /// <summary>
        /// Succeeds only if the output contains GPUDATE_SUCCESS_STRING; any other output is traced
        /// as a failure.
        /// </summary>
        private static bool CheckForGpuSuccess(string output)
        {
            if (output.Contains(CommandsHelper.GPUDATE_SUCCESS_STRING))
            {
                return true;
            }
            else
            {
                LogHelper.Trace("GPUpdate failed.");
                return false;
            }
        }

        /// <summary>
        /// Returns true whatever the output is, so a SECEDIT run fails only if RunSilently itself
        /// reports failure.
        /// </summary>
        private static bool CheckForSeceditSuccess(string output)
        {
            return true;
        }

        /// <summary>
        /// If the machine already belongs to the requested domain, returns true with
        /// restartRequired left false and does nothing else. Otherwise it attempts the join and
        /// sets restartRequired only when the join succeeds.
        /// </summary>
        public static bool RejoinDomain(Credentials credentials, string domainNameToJoin, out bool restartRequired)
        {
            restartRequired = false;

            if (NetworkHelper.IsInDomain(domainNameToJoin))
            {
                return true;
            }

            if (WinApiNetworkHelper.JoinDomain(credentials, domainNameToJoin))
            {
                restartRequired = true;
                return true;
            }

            return false;
        }

        #region computer name commands

        /// <summary>
        /// Requires credentials that carry both a domain and a user name, and throws
        /// ArgumentNullException otherwise. Deletes any computer account named newName in the
        /// target domain, renames the machine and joins the domain again. restartRequired becomes
        /// true only when both the rename and the join succeed.
        /// </summary>
        public static bool RenameMachine(Credentials credentials, string newName, string domain, out bool restartRequired)
        {
            restartRequired = false;

            if (string.IsNullOrEmpty(credentials.Domain) || string.IsNullOrEmpty(credentials.UserName))
            {
                throw new ArgumentNullException("credentials", "The credentials does not contain Domain name or username");
            }

            //remove old account
            ResetOrRemoveComputerAccountFromAdIfNeeded(newName, domain);

            // The &= operator on bools does not short-circuit, so JoinDomain still runs after a
            // failed rename, but the result stays false. For example, rename false and join true
            // gives false.
            bool result = WinApiNetworkHelper.RenameMachineInDomain(credentials, newName);
            result &= WinApiNetworkHelper.JoinDomain(credentials, domain);

            if (result)
            {
                restartRequired = true;
            }

            return result;
        }


        /// <summary>
        /// Calls DeleteComputerAccount for the given name and domain with no check of its own
        /// beforehand, and returns its result.
        /// </summary>
        private static bool ResetOrRemoveComputerAccountFromAdIfNeeded(string computerName, string domain)
        {
            return AdHelper.DeleteComputerAccount(computerName, domain);
        }

        #endregion

        /// <summary>
        /// Generates the description from the configured template, impersonates the given
        /// credentials and writes the text to this computer's description attribute. Returns false
        /// when a run is already in progress and force is false, when no description was generated,
        /// or on any exception.
        /// </summary>
        public static bool UpdateMachineDescription(Credentials credentials, bool force)
        {
            if (isUpdateMachineDescriptionBeingExecuted && !force)
            {
                return false;
            }

            // The flag is set before the try block so that the finally clears it even when
            // generating the description throws.
            isUpdateMachineDescriptionBeingExecuted = true;
            
            WindowsImpersonationContext impContext = null;

            try
            {
                string computerDesription = DescriptionUpdateTemplateResolver.GeneratateDescription();
                if (computerDesription != null)
                {
                    Dictionary<string, string[]> attributes = new Dictionary<string, string[]>(1);
                    attributes.Add("description", new string[] { computerDesription });
                    // Impersonation starts only after the description exists, so template
                    // resolution runs under the service's identity and only the AD write runs as
                    // the given credentials.
                    impContext = ImpersonationHelper.Impersonate(credentials);
                    return AdHelper.SetComputerAttributes(Environment.MachineName, attributes, GlobalData.UserDomain);
                }
                else
                {
                    LogHelper.LogWarning("description is not generated : " + SettingsManager.DescriptionUpdate.DescriptionTemplate);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return false;
            }
            finally
            {
                // The finally runs on every exit, including the return inside try, so the flag is
                // cleared and impersonation is undone and disposed.
                isUpdateMachineDescriptionBeingExecuted = false;
                if (impContext != null)
                {
                    impContext.Undo();
                    impContext.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes the current user's distinguishedName into this computer's managedBy attribute.
        /// The user is looked up in GlobalData.UserDomain, while the computer is written in
        /// SettingsManager.General.Domain. Skipped with a trace when the client has not yet
        /// supplied a user name.
        /// </summary>
        public static bool UpdateManagedByAttribute()
        {
            if (string.IsNullOrEmpty(GlobalData.UserName))
            {
                LogHelper.Trace("The managedBy attribute will not be updated because the client app has not started and provided user informaton to the service");
                return false;
            }

            try
            {
                Dictionary<string, string[]> attributes = new Dictionary<string, string[]>(1);
                // Uses the first value of the user's distinguishedName attribute; any exception
                // while reading it is logged below and returns false.
                string distinguishedName = AdHelper.GetUserAttributes(new string[] { "distinguishedName" }, GlobalData.UserName, GlobalData.UserDomain)["distinguishedName"][0].ToString();
                attributes.Add("managedBy", new string[] { distinguishedName });
                return AdHelper.SetComputerAttributes(Environment.MachineName, attributes, SettingsManager.General.Domain);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return false;
            }
        }


        #region PASSWORD EXPIRES
        /// <summary>
        /// Wraps the domain's password policy in a QueryResult; a null policy produces the
        /// parameterless QueryResult instead.
        /// </summary>
        public static QueryResult<PasswordPolicyInformation> GetPasswordPolicy(string domain)
        {
            PasswordPolicyInformation passwordPolicy = AdHelper.GetPasswordPolicy(domain);
            if (passwordPolicy != null)
            {
                return new QueryResult<PasswordPolicyInformation>(passwordPolicy);
            }

            return new QueryResult<PasswordPolicyInformation>();
        }

        /// <summary>
        /// Looks the user up in AD. Password-never-expires is checked before must-change-password,
        /// so a user with both flags is reported as never expiring. Otherwise the expiry date comes
        /// from the user and the domain policy. A user who is not found gives the parameterless
        /// QueryResult and a verbose log entry.
        /// </summary>
        public static QueryResult<PasswordExpiryInformation> GetUserPasswordExpirationTime(string samAccountUserName, string userDomain)
        {
            //get user information from AD
            User user = User.GetUser(samAccountUserName, userDomain);

            if (user != null)
            {
                // The policy is fetched before the flag checks, although only the last branch uses
                // it.
                PasswordPolicyInformation passwordPolicyInfo = AdHelper.GetPasswordPolicy(userDomain);
                if (user.PasswordNeverExpires)
                {
                    return new QueryResult<PasswordExpiryInformation>( new PasswordExpiryInformation(PasswordExpiryStatus.PasswordNeverExpires, null));
                }
                else if (user.UserMustChangePasswordOnNextLogon)
                {
                    return new QueryResult<PasswordExpiryInformation>(new PasswordExpiryInformation(PasswordExpiryStatus.MustChangePassword, null));
                }
                else
                {
                    return new QueryResult<PasswordExpiryInformation>(new PasswordExpiryInformation(PasswordExpiryStatus.Value, user.GetPasswordExpiryDate(passwordPolicyInfo)));
                }
            }
            else
            {
                LogHelper.LogVerboseInformation("Service Method : CommunicationService.GetUserAccountExpirationTime. Problem : the user " + userDomain + "\\" + samAccountUserName + " does not exist in active directory or domain is not in reach!");
                return new QueryResult<PasswordExpiryInformation>();
            }
        }
        #endregion

        #region Auto-extend account
        /// <summary>
        /// Sets the user's account expiry to now plus MaximumAccountInnactivity. Returns false for
        /// a null user, for membership in any exception group (names compared ignoring case), for
        /// never-expiring accounts unless EnforceToNeverExpiringAccounts is set, when the date rule
        /// below rejects the change, or when the assignment throws.
        /// </summary>
        public static bool ExtenedUserAccount(User user)
        {
            if (user == null)
            {
                LogHelper.LogWarning("The provided data for the user is invalid. Account is not extened!");
                return false;
            }

            //check if the user is not in the extension exception groups
            foreach (string exception in SettingsManager.AccountExpiresUpdate.ExceptionGroups)
            {
                foreach (string group in user.Groups)
                {
                    if (group.Equals(exception, StringComparison.InvariantCultureIgnoreCase))
                    {
                        LogHelper.LogVerboseInformation("Account will not be extended because it is belongs to an exception group");
                        return false;
                    }
                }
            }

            //skip never expiring accounts unless the extension is enforced for them
            if (!SettingsManager.AccountExpiresUpdate.EnforceToNeverExpiringAccounts && user.AccountExpireDate == null)
            {
                return false;
            }

            DateTime selectedAccountExpireDate = DateTime.Now.Add(SettingsManager.AccountExpiresUpdate.MaximumAccountInnactivity);

            // Because && binds tighter than ||, this reads as: no date, OR
            // (ReduceAccountExpireDate and new date earlier), OR new date not earlier. With 30
            // days of inactivity and an expiry 10 days away, the new date is later, so it is
            // applied. With an expiry 60 days away, the new date is earlier and is applied only if
            // ReduceAccountExpireDate is set.
            if (user.AccountExpireDate == null || SettingsManager.AccountExpiresUpdate.ReduceAccountExpireDate && selectedAccountExpireDate < user.AccountExpireDate || selectedAccountExpireDate >= user.AccountExpireDate)
            {
                try
                {
                    // If the assignment throws, the error is logged and false is returned.
                    user.AccountExpireDate = selectedAccountExpireDate;
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region download and run
        /// <summary>
        /// Runs only when NotifyUser is off; otherwise the call does nothing. The work runs on a
        /// thread-pool thread through BeginInvoke, so this method returns without waiting. The
        /// worker asks the service for the user-notifiable tasks and executes each one in order.
        /// </summary>
        public static void DownloadAndRun()
        {
            if (!SettingsManager.DonwloadAndRun.NotifyUser)
            {
                SimpleMethodDelegate method = delegate()
                {
                    CommunicationService service = new CommunicationService();

                    List<DownloadAndRunTaskInfo> tasksToExecute = service.GetUserNotifiableDownloadAndRunTasksAndExecuteNonUserNotifiable();

                    bool result;

                    foreach (DownloadAndRunTaskInfo item in tasksToExecute)
                    {
                        // A task that reports a false result stops the remaining tasks in the
                        // list.
                        service.ExecuteTask(item.Id, out result);

                        if (!result)
                        {
                            break;
                        }
                    }
                };

                // The completion callback calls EndInvoke so that an exception thrown inside the
                // worker is raised there and logged rather than lost.
                method.BeginInvoke(delegate(IAsyncResult invocation)
                {
                    try
                    {
                        method.EndInvoke(invocation);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                    }
                }, null);
            }
        }
        #endregion

        #region user account disabled and password expired features

        /// <summary>
        /// Stores in GlobalData whether the current user's account is enabled, and tells the client
        /// when it is disabled.
        /// </summary>
        public static void UserAccountDisabledFeature()
        {
            GlobalData.CurrentUserAccountEnabled = IsUserAccountEnabled();
            if (!GlobalData.CurrentUserAccountEnabled)
            {
                Notifier notifier = CommunicationHelper.Notifier;
                if (notifier != null)
                {
                    notifier.NotifyUserAccountDisabled(GlobalData.UserName, GlobalData.UserDomain);
                }
            }
        }

        /// <summary>
        /// Returns false only for a user who was found and is disabled. Uninitialized user data, a
        /// user who is not found, or an exception all count as enabled, so none of them causes a
        /// disabled notification.
        /// </summary>
        private static bool IsUserAccountEnabled()
        {
            try
            {
                if (GlobalData.UserDataInitialized)
                {
                    User user = User.GetUser(GlobalData.UserName, GlobalData.UserDomain);

                    //return that the user account is not disabled if the user could not be found
                    if (user == null)
                    {
                        return true;
                    }

                    return !user.AccountDisabled;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return true;
            }
        }

        /// <summary>
        /// Notifies the client only when the must-change-password flag is confirmed set for the
        /// current user.
        /// </summary>
        public static void UserNeedsToChangePasswordFeature()
        {
            if (CommandsHelper.IsUserMustChangePasswordFlagSet())
            {
                Notifier notifier = CommunicationHelper.Notifier;
                if (notifier != null)
                {
                    notifier.NotifyUserMustChangePassword(GlobalData.UserName, GlobalData.UserDomain);
                }
            }
        }


        /// <summary>
        /// Returns true only for a user who was found and has the flag set; uninitialized data, a
        /// user who is not found, or an exception all give false.
        /// </summary>
        private static bool IsUserMustChangePasswordFlagSet()
        {
            try
            {
                if (GlobalData.UserDataInitialized)
                {
                    User user = User.GetUser(GlobalData.UserName, GlobalData.UserDomain);
                    
                    //return false if could not find user in AD
                    if (user == null)
                    {
                        return false;
                    }

                    return user.UserMustChangePasswordOnNextLogon;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return false;
            }
        }
        #endregion
    }
}
