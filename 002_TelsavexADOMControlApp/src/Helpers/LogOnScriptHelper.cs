/*
 * Runs the logon script assigned to a domain user. The script name is requested from the
 * communication service and then looked up in three places in order: the domain NETLOGON share,
 * the name taken as a path of its own, and the SYSVOL scripts folder. The first file that exists
 * is run through cmd. Local logons are skipped, a missing service triggers a user notification,
 * and every exception inside the lookup and run is logged rather than thrown. ShouldRunLogonScript
 * separately decides from settings whether enough time has passed since the last run.
 */
using System;
using System.IO;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Helpers;

namespace Telsavex.Adom.ControlApp.Helpers
{
    internal static class LogOnScriptHelper
    {
        private const string DEFAULT_SCRIPT_PATH = @"\\{0}\NETLOGON\";
        /// <summary>
        /// Built once per process from the domain in general settings, not from GetUserDomain; a
        /// domain of corp gives \\corp\SYSVOL\corp\scripts\.
        /// </summary>
        private static readonly string SYSVOL_SCRIPT_PATH = Environment.ExpandEnvironmentVariables(string.Format(@"\\{0}\SYSVOL\{0}\scripts\", SettingsManager.General.Domain));
        private const string RUN_SCRIPT_PROGRAM = "cmd";
        /// <summary>
        /// cmd drops the outer pair of quotes after /c, so the path stays quoted even with spaces,
        /// e.g. /c ""\\corp\NETLOGON\a b.bat"".
        /// </summary>
        private const string RUN_SCRIPT_ARGUMENTS_FORMAT = "/c \"\"{0}\"\"";


        public static void ExecureLogonScript()
        {
            // Only non-local logons are handled; for a local logon the method does nothing and
            // logs nothing.
            if (!UserInformationHelper.UserLoggedLocally)
            {
                string domain = UserInformationHelper.GetUserDomain();

                try
                {
                    string scriptName;
                    ICommunicationService communicationService = CommunicationHelper.CommunicationService;

                    if (communicationService != null)
                    {
                        scriptName = communicationService.GetLogonScript(UserInformationHelper.GetUserName(), domain);
                    }
                    else
                    {
                        UserNotificationHelper.NotifyServiceUnavailable();
                        return;
                    }

                    // A null or empty name ends the method silently, with no log entry and no
                    // notification.
                    if (string.IsNullOrEmpty(scriptName))
                    {
                        return;
                    }

                    // Script found in domain logon folder
                    string scriptFullname = Environment.ExpandEnvironmentVariables(string.Format(DEFAULT_SCRIPT_PATH, domain) + scriptName);

                    // Else if path is absolute or relative to sysvol
                    if (!File.Exists(scriptFullname))
                    {
                        // Environment variables in the name are expanded here too, so a full path
                        // such as %SystemDrive%\s.bat is tried as is, and a relative name resolves
                        // against the current directory.
                        scriptFullname = Environment.ExpandEnvironmentVariables(scriptName);

                        if (!File.Exists(scriptFullname))
                        {
                            scriptFullname = Environment.ExpandEnvironmentVariables(SYSVOL_SCRIPT_PATH + scriptName);

                            if (!File.Exists(scriptFullname))
                            {
                                scriptFullname = null;
                            }
                        }
                    }

                    if (scriptFullname != null)
                    {
                        // Script found, executing
                        CommandLineUtility.Run(RUN_SCRIPT_PROGRAM, string.Format(RUN_SCRIPT_ARGUMENTS_FORMAT, scriptFullname));
                        // Reported only after Run returns without throwing; if it throws, the
                        // catch logs the error and no success is sent.
                        communicationService.NotifyLogonScriptRunSuccessfully();
                    }
                    else
                    {
                        LogHelper.LogVerboseInformation("logon Script cannot be found!");
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                }
            }
        }


        public static bool ShouldRunLogonScript()
        {
            // True only when the feature is enabled and either it has never run or at least
            // RunInterval has elapsed; with a one-hour interval and a last run 30 minutes ago it
            // returns false.
            return SettingsManager.LogOnScript.Enabled && (SettingsManager.LogOnScript.LastRun == null || DateTime.Now.Subtract(SettingsManager.LogOnScript.LastRun.Value) >= SettingsManager.LogOnScript.RunInterval);
        }
    }
}
