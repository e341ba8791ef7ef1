using System;
using System.Collections.Generic;
using Microsoft.Win32;

using System.Net;

using Telsavex.Adom.Common.Basic.Structures;

namespace Telsavex.ADOM.Common
{
    public static class SettingsManager
    {       
        #region Constants
        private const string COMPUTER_OBJECT_SETTINGS_GROUP               = @"Policies\Computer\";
        private const string USER_OBJECT_SETTINGS_GROUP                   = @"Policies\User\";
        private const string NETWORK_POLICY_SETTINGS_GROUP                = @"Policies\Network\";
        private const string GENERAL_POLICY_SETTINGS_GROUP                = @"Policies\General\";

        private const string SETTINGS_REGISTRY_PATH    = @"SOFTWARE\Telsavex\ADOM\";
        private const string SETTINGS_POLICY_PATH      = @"Software\Policies\Telsavex\Adom\";
        #endregion // Constants

        #region Utitlites Functions
        #region Multi-valued string
        private static string[] GetMultiValuedStringSetting(string settingGroup, string key)
        {
            return (string[])GetSetting(settingGroup, key);
        }

        private static bool SetMultiValuedStringSetting(string settingGroup, string key, string[] newValue)
        {
            string[] newValues = new string [newValue.Length];
            for (int i= 0; i < newValue.Length; i++)
            {
                if (newValue[i] != null)
                    newValues[i] = newValue[i] ;
                else
                    newValues[i] = string.Empty;
            }
            return SetSetting(settingGroup, key, newValues, RegistryValueKind.MultiString);
        }
        #endregion // Multi-valued string

        #region TimeSpan Setting
        private static bool SetTimeSpanSetting(string settingGroup, string key, TimeSpan newValue)
        {
            return SetIntegerSetting(settingGroup, key, (int)newValue.TotalMinutes);
        }
        #endregion // TimeSpan Setting

        #region Long Setting
        private static long? GetLongSetting(string settingGroup, string key)
        {
            return GetSetting(settingGroup, key) as long?;
        }

        private static bool SetLongSetting(string settingGroup, string key, long newValue)
        {
            return SetSetting(settingGroup, key, newValue, RegistryValueKind.QWord);
        }
        #endregion // Long Setting

        #region Integer Setting
        private static int? GetIntegerSetting(string settingGroup, string key)
        {
            return (int?)GetSetting(settingGroup, key);
        } 

        private static int GetIntegerSetting(string settingGroup, string key, int defaultValue)
        {
            int? result = (int?)GetSetting(settingGroup, key);
            if (result.HasValue)
                return result.Value;
            else
                return defaultValue;

        }

        private static bool SetIntegerSetting(string settingGroup, string key, int newValue)
        {
            return SetSetting(settingGroup, key, newValue, RegistryValueKind.DWord);
        }
 
        #endregion //  Integer Setting

        #region DateTimesetting
        private static bool SetDateTimeSetting(string settingGroup, string key, DateTime? newValue)
        {
            if (!newValue.HasValue)
                return SetStringSetting(settingGroup, key, string.Empty);
            else
                return SetLongSetting(settingGroup, key, newValue.Value.ToFileTime());
        }

        private static DateTime? GetDateTimeSetting(string settingGroup, string key)
        {
            long? resultLong = GetLongSetting(settingGroup, key);
            
            DateTime? result;

            try
            {
                if (!resultLong.HasValue)
                {
                    result = null;
                }
                else
                {
                    result = DateTime.FromFileTime(resultLong.Value);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                result = null;
            }
            return result;
        }
        #endregion // DateTimesetting

        #region Boolean setting
        private static bool GetBooleanSetting(string settingGroup, string key)
        {
            return GetBooleanSetting(settingGroup, key, false);
        }

        private static bool GetBooleanSetting(string settingGroup, string key, bool defaultValue)
        {
            try
            {
                object result = GetSetting(settingGroup, key);

                if (result == null)
                    return defaultValue;

                if (result is int?)
                    return Convert.ToBoolean((int)result);
                if (result is string)
                {
                    string stringResult = (string)result;
                    return !String.IsNullOrEmpty(stringResult) && Convert.ToBoolean(stringResult);
                }
                LogHelper.LogUserNotification("Setting : " + settingGroup + key + " is of unexpected type!");
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return false;
            }
        }

        private static bool SetBooleanSetting(string settingGroup, string key, bool newValue)
        {
            return SetStringSetting(settingGroup, key, Convert.ToString(newValue));
        }

        #endregion // Boolean setting

        #region String Setting
        private static string GetStringSetting(string settingGroup, string settingkey)
        {
            return (string)GetSetting(settingGroup, settingkey);
        }

        private static string GetStringSetting(string settingGroup, string settingkey, string defaultValue)
        {
            string result = GetStringSetting(settingGroup, settingkey);
            if (result != null)
                return result;
            else
                return defaultValue;
        }

        private static bool SetStringSetting(string settingGroup, string key, string newValue)
        {
            return SetSetting(settingGroup, key, newValue, RegistryValueKind.String);
        }

        #endregion // String Setting

        #region General Setting function
        private static object GetSetting(string settingGroup, string settingKey)
        {

            object result = GetSettingFromPolicy(settingGroup, settingKey);
            if (result != null)
                return result;

            RegistryKey localMachine = Registry.LocalMachine;

            try
            {
                using (RegistryKey settingsKey = localMachine.OpenSubKey(SETTINGS_REGISTRY_PATH + settingGroup))

                if (settingsKey != null)
                    return settingsKey.GetValue(settingKey);
                else
                    return null;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return null;
            }
        }

        private static object GetSettingFromPolicy(string settingGroup, string settingKey)
        {
            RegistryKey localMachine = Registry.LocalMachine;

            try
            {
                using (RegistryKey settingsKey = localMachine.OpenSubKey(SETTINGS_POLICY_PATH + settingGroup))

                if (settingsKey != null)
                    return settingsKey.GetValue(settingKey);
                else
                    return null;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return null;
            }
        }

        private static bool SetSetting(string settingGroup, string key, object value, RegistryValueKind type)
        {
            RegistryKey localMachine = Registry.LocalMachine;

            try
            {
                RegistryKey settingsKey = localMachine.OpenSubKey(SETTINGS_REGISTRY_PATH + settingGroup, true);

                if (settingsKey == null)
                    settingsKey = localMachine.CreateSubKey(SETTINGS_REGISTRY_PATH + settingGroup);

                using (settingsKey)
                    settingsKey.SetValue(key, value, type);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return false;
            }
        }
        #endregion // General Setting function

        #region ToolsFunctions
        private static List<string> SplitAndTrim(string source, string splitSimbols)
        {
            return SplitAndTrim(source, splitSimbols, ' ', false);
        }
        private static List<string> SplitAndTrim(string source, string splitSimbols, char trimSymbol, bool addEmptyStrings)
        {
            if (source == null)
                throw new ArgumentNullException("source", "You need to privide a string to split!");
            
            List<string> result = new List<string>();
            
            int startIndex = 0;
            int lastIndexOf = 0;

            string element;
            string trimmedElement;

            while ((startIndex = source.IndexOf(splitSimbols, startIndex)) >= 0)
            {
                element = source.Substring(lastIndexOf, startIndex - lastIndexOf);

                trimmedElement = element.Trim(trimSymbol);

                if (addEmptyStrings || trimmedElement != string.Empty)
                    result.Add(trimmedElement);

                startIndex += splitSimbols.Length;
                lastIndexOf = startIndex;
            }

            if (lastIndexOf < source.Length)
            {
                string lastElement = source.Substring(lastIndexOf, source.Length - lastIndexOf);

                String trimmedLastElement = lastElement.Trim(trimSymbol);

                if (addEmptyStrings || trimmedLastElement != string.Empty)
                    result.Add(trimmedLastElement);
            }
            return result;
        }
        #endregion // ToolsFunctions
        #endregion // Utitlites Functions

        public static class GroupPolicy
        {
            private const string GPU_GROUP = @"Policies\General\Windows\GPUpdate";

            public static bool IsGroupPolicyUpdateEnabled { get { return GetBooleanSetting(GPU_GROUP, "GPUpdate"); } set { SetBooleanSetting(GPU_GROUP, "GPUpdate", value); } }
            public static string GpuCommandParameters { get { return GetStringSetting(GPU_GROUP, "Parameters"); } set { SetStringSetting(GPU_GROUP, "Parameters", value); } }
        }

        public static class General
        {
            #region Setings group
            private const string GENERAL_SETTINGS_GROUP = "General Settings";
            private const char VPN_SEGMENTS_SPLITER = ';';
            #endregion // Settings group

            public static string Domain
            {
                get 
                {
                    string domain = GetStringSetting(GENERAL_SETTINGS_GROUP, "JoinDomain");
                    return (domain != null) ? domain.Trim().TrimEnd('.') : string.Empty;
                }
            }
            public static string AdminUserName { get { return GetStringSetting(GENERAL_SETTINGS_GROUP, "ProcCount"); } set { SetStringSetting(GENERAL_SETTINGS_GROUP, "ProcCount", value); } }
            public static string AdminPassword { get { return GetStringSetting(GENERAL_SETTINGS_GROUP, "ProcExpectedCount"); } set { SetStringSetting(GENERAL_SETTINGS_GROUP, "ProcExpectedCount", value); } }

            public static String ActivationKey  { get { return GetStringSetting(GENERAL_SETTINGS_GROUP, "ActivationKey"); } 
                                                set 
                                                {
                                                    if (!SetStringSetting(GENERAL_SETTINGS_GROUP, "ActivationKey", value))
                                                        throw new ApplicationException("Setting Activation Key failed!");
                                                }
                                                }
            public static string InstallDate    { get { return GetStringSetting(GENERAL_SETTINGS_GROUP, "id"); } set { SetStringSetting(GENERAL_SETTINGS_GROUP, "id", value); } }

            public static List<IPAddress> VpnSegments
            {
                get
                {
                    string setting = GetStringSetting(NETWORK_POLICY_SETTINGS_GROUP, "VpnSegments");
                    if ( setting != null && setting.Trim().Length > 0 )
                    {
                        string[] segments = setting.Split(VPN_SEGMENTS_SPLITER);
                        List<IPAddress> result = new List<IPAddress>(segments.Length);

                        foreach ( string segment in segments )
                        {
                            IPAddress address = ExtractAddress(segment);
                            if ( address != null )
                            {
                                result.Add(address);
                            }
                        }

                        return result;
                    }

                    return null;
                }
            }

            private static IPAddress ExtractAddress(string address)
            {
                try
                {
                    return IPAddress.Parse(address.Trim());
                }
                catch (Exception)
                {
                    LogHelper.Trace( "The address " + address + "cannot be parsed.");
                    return null;
                }
            }

            public static class Memory
            {
                private const string MEMORY_SETTINGS_GROUP = @"General Settings\Memory";

                public static bool ReducePhysMemoryConsumption {
                    get { return GetBooleanSetting(MEMORY_SETTINGS_GROUP, "ReducePhysMemoryConsumption"); }
                }

                public static int MinimumWorkingSetPages {
                    get { int value = GetIntegerSetting(MEMORY_SETTINGS_GROUP, "MinimumWorkingSetPages", -1); return (value == 0) ? -1 : value; }
                }

                public static int MaximumWorkingSetPages {
                    get { int value = GetIntegerSetting(MEMORY_SETTINGS_GROUP, "MaximumWorkingSetPages", -1); return (value == 0) ? -1 : value;}
                }
            }

            public static class LicenseSettings
            {
                #region Setings group
                private const string LICENCE_INFORMATION_GROUP = @"General Settings\License Information";
                #endregion // Settings group

                public static string UserName    { get { return GetStringSetting(LICENCE_INFORMATION_GROUP, "User", string.Empty); } }
                public static string CompanyName { get { return GetStringSetting(LICENCE_INFORMATION_GROUP, "Company", string.Empty); } }
            }
        }

        public static class UserInterface
        {
            private const string UI_GROUP = "User Interface";

            public static bool ShowSystemTrayIconMenu { get { return GetBooleanSetting(UI_GROUP, "ShowSystemTrayIconMenu"); } }
            public static bool ShowSystemTrayIcon { get { return GetBooleanSetting(UI_GROUP, "ShowSystemTrayIcon"); } }

            public static string SystemTrayIconMouseOverText { get { return GetStringSetting(UI_GROUP, "SystemTrayIconMouseOverText"); } }

            public static string UserAccountDisabledMessageTitle { get { return GetStringSetting(UI_GROUP, "UserAccountDisabledMessageTitle", "Your account is disabled"); } }
            public static string UserAccountDisabledMessage { get { return GetStringSetting(UI_GROUP, "UserAccountDisabledMessage", "Your account ( {0} ) in the {1} domain is disabled. Please contact your PC support staff as quickly as possible."); } }
            public static bool UserAccountDisabledShowMessageBox { get { return GetBooleanSetting(UI_GROUP, "UserAccountDisabledShowMessageBox"); } }

            public static bool ShowCloseButton { get { return GetBooleanSetting(UI_GROUP, "ShowCloseButton"); } }

            public static bool ShowPrefenrecesButton { get { return GetBooleanSetting(UI_GROUP, "ShowPrefenrecesButton"); } }

            public static bool UseLocalUserPrefenrecesOverGlobalSettings { get { return GetBooleanSetting(UI_GROUP, "UseLocalUserPrefenrecesOverGlobalSettings"); } }


            public static class DownloadAndRun
            {
                #region Setings group
                private const string DOWNLOAD_AND_RUN_DIALOG_GROUP = @"User Interface\Download And Run";
                #endregion // Settings group
                public static string NewTasksNotificationTitle        { get { return GetStringSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "NewTasksNotificationTitle", "New tasks"); } }
                public static string NewTasksNotificationBody         { get { return GetStringSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "NewTasksNotificationBody", "There are new tasks that need your attention. Click here for more information"); } }

                public static bool NotifyDownloadStarted              { get { return GetBooleanSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "NotifyDownloadStarted", true); } }
                public static string NotificationMessageTitle         { get { return GetStringSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "NotificationMessageTitle", "Task in progress"); } }
                public static string DownloadStartedMessageBodyFormat { get { return GetStringSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "DownloadStartedMessageBodyFormat", "Download of task with ID {0} has been initiated ..."); } }

                public static string DownloadFinishedMessageBodyFormat { get { return GetStringSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "DownloadFinishedMessageBodyFormat", "Task with ID {0} finished downloading."); } }
                public static bool NotifyDownloadFinished { get { return GetBooleanSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "NotifyDownloadFinished", true); } }

                public static bool NotifyRunStarted { get { return GetBooleanSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "NotifyRunStarted", true); } }
                public static bool NotifyRunFinished { get { return GetBooleanSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "NotifyRunFinished", true); } }
                public static string RunStartedMessageBodyFormat { get { return GetStringSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "RunStartedMessageBodyFormat", "Task with ID {0} began execution.."); } }
                public static string RunFinishedMessageBodyFormat { get { return GetStringSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "RunFinishedMessageBodyFormat", "Task with ID {0} finished execution."); } }
                public static bool ShowErrorMessages { get { return GetBooleanSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "ShowErrorMessages", true); } }
                public static bool ShowDownloadAndRunManagerButton { get { return GetBooleanSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "ShowDownloadAndRunManagerButton", true); } }

                public static string RestartMessageFormat { get { return GetStringSetting(DOWNLOAD_AND_RUN_DIALOG_GROUP, "RestartMessageFormat", "Task with ID {0} finished execution and requres restart. Restart now?"); } }
            }

            public static class ChangePasswordDialog
            {
                #region Setings group
                private const string CHANAGE_PASSWORD_DIALOG_GROUP = @"User Interface\Change Password";
                #endregion // Settings group
                public static string ExtraButtonText { get { return GetStringSetting(CHANAGE_PASSWORD_DIALOG_GROUP, "LaunchBrowserButtonText"); } }
                public static string ExtraButtonUrl { get { return GetStringSetting(CHANAGE_PASSWORD_DIALOG_GROUP, "LaunchBrowserButtonURLValue"); } }
                public static bool ExtraButtonVisible { get { return !string.IsNullOrEmpty(ExtraButtonText); } }
            
                public static string CustomMessage { get { return GetStringSetting(CHANAGE_PASSWORD_DIALOG_GROUP, "CustomMessage"); } }

                public static string NoteExtraButtonText { get { return GetStringSetting(CHANAGE_PASSWORD_DIALOG_GROUP, "NoteExtraButtonText"); } }
                public static string NoteExtraButtonUrl { get { return GetStringSetting(CHANAGE_PASSWORD_DIALOG_GROUP, "NoteExtraButtonUrl"); } }
                public static bool NoteExtraButtonVisible { get { return !string.IsNullOrEmpty(NoteExtraButtonText); } }

                public static bool ShowLockWorkstationButton { get { return GetBooleanSetting(CHANAGE_PASSWORD_DIALOG_GROUP, "ShowLockWorkstationButton"); } }
                public static bool LockWorkstationDefaultValue { get { return GetBooleanSetting(CHANAGE_PASSWORD_DIALOG_GROUP, "LockWorkstationDefaultValue", true ); } }
            }

            public static class PasswordNeedsToBeChangedNotification
            {
                #region Setings group
                private const string PASSWORD_NEEDS_TO_BE_CHANGED_GROUP = @"User Interface\User Must Change Password";
                #endregion // Settings group

                public static string MessageTitle { get { return GetStringSetting(PASSWORD_NEEDS_TO_BE_CHANGED_GROUP, "MessageTitle", "You need to change your password!"); } }
                public static string MessageBody { get { return GetStringSetting(PASSWORD_NEEDS_TO_BE_CHANGED_GROUP, "MessageBody", "You have to change your password! Click here to do so"); } }
                public static bool EnableNotification { get { return GetBooleanSetting(PASSWORD_NEEDS_TO_BE_CHANGED_GROUP, "EnableNotification"); } }
                public static bool ShowMessageBox { get { return GetBooleanSetting(PASSWORD_NEEDS_TO_BE_CHANGED_GROUP, "ShowMessageBox"); } }
                public static string MessageBoxBody { get { return GetStringSetting(PASSWORD_NEEDS_TO_BE_CHANGED_GROUP, "MessageBoxBody", "You have to change your account password!"); } }
                public static TimeSpan NotificationPeriod { get 
                    { int? value = GetIntegerSetting(PASSWORD_NEEDS_TO_BE_CHANGED_GROUP, "NotificationPeriod");
                    if ( value.HasValue )
                        return TimeSpan.FromMinutes(value.Value);
                    return TimeSpan.FromMinutes(15);
                    }
                }
            }

            public static class ExpirationNotification
            {
                #region Setings group
                private const string EXPIRATION_NOTIFICATION_GROUP = @"User Interface\Expiration Notification";
                #endregion // Settings group

                #region Default values
                private const string ACCOUNT_EXPIRATION_MESSAGE = "Your account is about to expire in {0} days.";
                private const string ACCOUNT_EXPIRATION_PASSWORD_EXPIRED_MESSAGE = "Your credentials are no longer valid because your account has expired!";
                
                private const string PASSWORD_EXPIRATION_MESSAGE = "Your password is about to expire in {0} days. Click here if you wish to change it now.";
                private const string PASSWORD_EXPIRATION_PASSWORD_EXPIRED_MESSAGE = "Your credentials are no longer valid because your password has expired! Click here to change your password now.";
                #endregion // Default values

                #region Notification Timing
                public static bool NotifyUserOfAccountExpirationStatusUponUnlockOrSuspendResume { get { return GetBooleanSetting(EXPIRATION_NOTIFICATION_GROUP, "NotifyUponUnlockOrSuspendResume"); } }
                public static string PasswordNeedsToChangeMessage { get { return GetStringSetting(EXPIRATION_NOTIFICATION_GROUP, "PasswordNeedsToChangeMessage", "For security reasons, your password was made to expire prematurely by your system administrator. You must change your password immediately to continue uninterrupted access to network resources"); } }
                public static TimeSpan UserPasswordExpirationMaximumNotifieblePeriod {  get {
                    int? value = GetIntegerSetting(EXPIRATION_NOTIFICATION_GROUP, "PasswordExpirationMaximumNotifieblePeriod");
                    if ( value.HasValue)
                        return TimeSpan.FromMinutes(value.Value);
                    return TimeSpan.FromDays(30);
                    }
                }
                #endregion // Notification Timing

                #region Account Expiration
                public static bool ShowAccountExpirationNotification { get { return GetBooleanSetting(EXPIRATION_NOTIFICATION_GROUP, "ShowAccountExpirationNotification"); } }
                public static string AccountExpirationMessage { get { return GetStringSetting(EXPIRATION_NOTIFICATION_GROUP, "AccountExpirationMessage", ACCOUNT_EXPIRATION_MESSAGE); } }
                public static string AccountExpiredMessage { get { return GetStringSetting(EXPIRATION_NOTIFICATION_GROUP, "AccountExpiredMessage", ACCOUNT_EXPIRATION_PASSWORD_EXPIRED_MESSAGE); } }
                #endregion // Account Expiration

                #region Password Expiration
                public static bool ShowPasswordExpirationNotification { get { return GetBooleanSetting(EXPIRATION_NOTIFICATION_GROUP, "ShowPasswordExpirationNotification"); } }
                public static string PasswordExpirationMessage { get { return GetStringSetting(EXPIRATION_NOTIFICATION_GROUP, "PasswordExpirationMessage", PASSWORD_EXPIRATION_MESSAGE); } }
                public static string PasswordExpiredMessage { get { return GetStringSetting(EXPIRATION_NOTIFICATION_GROUP, "PasswordExpiredMessage", PASSWORD_EXPIRATION_PASSWORD_EXPIRED_MESSAGE); } }
                public static bool ShowImminentNotificationOnly { get { return GetBooleanSetting(EXPIRATION_NOTIFICATION_GROUP, "ShowImminentNotificationOnly"); } }
                #endregion // Password Expiration
                
            }

        }

        public static class Timing
        {
            #region Setings group
            private const string TIMING_SETTINGS_GROUP = "Timing";
            #endregion // Settings group

            public static int RefreshInterval { get
            { 
                int? result = GetIntegerSetting(TIMING_SETTINGS_GROUP, "ServiceRefresh");
                return (result != null) ? result.Value : 30000; 
            }
                set
                { 
                    SetIntegerSetting(TIMING_SETTINGS_GROUP, "ServiceRefresh", value); 
                }
            }

            public static int RestartNotificationInterval { get
            { 
                int? result = GetIntegerSetting(TIMING_SETTINGS_GROUP, "RestartNotificationInterval");
                return (result != null) ? result.Value : 900000; 
            }
                set
                { 
                    SetIntegerSetting(TIMING_SETTINGS_GROUP, "RestartNotificationInterval", value); 
                }
            }

            public static int PolicyUpdateInterval { get
            {
                int? result = GetIntegerSetting(TIMING_SETTINGS_GROUP, "PolicyRefreshInterval");
                return (result != null) ? result.Value : 3600000; 
            }
                set
                { SetIntegerSetting(TIMING_SETTINGS_GROUP, "PolicyRefreshInterval", value); }
            }

            public static int AdministratorAccountCacheRefreshCycles { get { return GetIntegerSetting(TIMING_SETTINGS_GROUP, "AdminAccountCacheRefresh", 100); } }

            public static bool DnsFlushEnabled { get { return DnsFlushCycles > 0; } }
            public static int DnsFlushCycles { get { return GetIntegerSetting(TIMING_SETTINGS_GROUP, "DnsFlushCycles", 0); } }
        }

        public static class DescriptionUpdate
        {
            #region Setings group
            private const string DESCRIPTION_UPDATE_SETTINGS_GROUP = @"Policies\Computer\Description";
            private const string DESCRIPTION_UPDATE_UDF_SETTINGS_GROUP = @"Policies\Computer\Description\UDF";
            #endregion // Settings group


            public static DateTime? LastUpdate { get { return GetDateTimeSetting(DESCRIPTION_UPDATE_SETTINGS_GROUP, "LastUpdate"); } set { SetDateTimeSetting(DESCRIPTION_UPDATE_SETTINGS_GROUP, "LastUpdate", value); } }

            public static TimeSpan DescriptionUpdateInterval
            {
                get
                {
                    int? result = GetIntegerSetting(DESCRIPTION_UPDATE_SETTINGS_GROUP, "DescriptionUpdateInterval");

                    return (result != null) ? TimeSpan.FromMinutes(result.Value) : TimeSpan.FromDays(1);
                }

                set 
                {
                    SetTimeSpanSetting(DESCRIPTION_UPDATE_SETTINGS_GROUP, "DescriptionUpdateInterval", value );
                }
            }

            public static bool Enabled { get { return GetBooleanSetting(DESCRIPTION_UPDATE_SETTINGS_GROUP, "DescriptionUpdate"); } set { SetBooleanSetting(DESCRIPTION_UPDATE_SETTINGS_GROUP, "DescriptionUpdate", value); } }
            public static string DescriptionTemplate { get { return GetStringSetting(DESCRIPTION_UPDATE_SETTINGS_GROUP, "DescriptionTemplate"); } set { SetStringSetting(DESCRIPTION_UPDATE_SETTINGS_GROUP, "DescriptionTemplate", value); } }
            
            public static Dictionary<string, string> UdfDictionary
            {
                get
                {
                    const string UDF_POLICY_PATH = SETTINGS_POLICY_PATH + DESCRIPTION_UPDATE_UDF_SETTINGS_GROUP;
                    const string UDF_REGISTRY_PATH = SETTINGS_REGISTRY_PATH + DESCRIPTION_UPDATE_UDF_SETTINGS_GROUP;
                    RegistryKey localMachine = Registry.LocalMachine;
                    
                    try
                    {
                        using (RegistryKey policy = localMachine.OpenSubKey(UDF_POLICY_PATH))
                        using (RegistryKey settings = localMachine.OpenSubKey(UDF_REGISTRY_PATH))
                        {
                            Dictionary<String, String> result = new Dictionary<string, string>();

                            if (policy != null)
                            { 
                                String[] policyValueNames = policy.GetValueNames();
                            
                                foreach ( String value in policyValueNames )
                                {
                                    result.Add(value, (String)policy.GetValue(value));
                                }
                            }

                            if (settings != null)
                            {
                                String[] settingsValueNames = settings.GetValueNames();

                                foreach ( String value in settingsValueNames )
                                {
                                    if (!result.ContainsKey(value))
                                        result.Add(value, (String)settings.GetValue(value));
                                }
                            }

                            return result;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                        return null;
                    }
                }
            }


        }

        public static class ManagedByUpdate
        {
            #region Setings group
            private const string MANAGED_BY_UPDATE_SETTINGS_GROUP = @"Policies\Computer\ManagedBy";
            #endregion // Groups

            public static TimeSpan UpdateInterval
            {
                get
                {
                    int? result = GetIntegerSetting(MANAGED_BY_UPDATE_SETTINGS_GROUP, "ManagedByUpdateInterval");

                    return (result != null) ? TimeSpan.FromMinutes(result.Value) : TimeSpan.FromDays(1);
                }

                set 
                {
                    SetTimeSpanSetting(MANAGED_BY_UPDATE_SETTINGS_GROUP, "ManagedByUpdateInterval", value );
                }
            }

            public static bool Enabled { get { return GetBooleanSetting(MANAGED_BY_UPDATE_SETTINGS_GROUP, "ManagedByUpdate"); } set { SetBooleanSetting(MANAGED_BY_UPDATE_SETTINGS_GROUP, "ManagedByUpdate", value); } }
            public static DateTime? LastUpdate { get { return GetDateTimeSetting(MANAGED_BY_UPDATE_SETTINGS_GROUP, "LastRun"); } set { SetDateTimeSetting(MANAGED_BY_UPDATE_SETTINGS_GROUP, "LastRun", value); } }
        }

        public static class MachineNaming
        {
            #region Setings group
            private const string MAHINE_NAMING_GROUP = "General Settings";
            #endregion // Groups

            public static bool RoolbackHostNameEnabled { get { return GetBooleanSetting(MAHINE_NAMING_GROUP, "RollbackHostname"); } set { SetBooleanSetting(MAHINE_NAMING_GROUP, "RollbackHostname", value); } }
            public static string HostName { get { return GetStringSetting(MAHINE_NAMING_GROUP, "Hostname"); } }
        }

        public static class ChassisType
        {
            #region Setings group
            private const string CHASSIS_TYPE_GROUP                    = @"Policies\Computer\Chassis Types";
            private const string COMPUTER_GROUP_GROUP                  = @"Policies\Computer\Chassis Types\Computer Group";
            private const string COMPUTER_LOCATION_GROUP               = @"Policies\Computer\Chassis Types\Computer Object Location";
            #endregion // Settings group

            public static String GetGroupNameForChassisType(ComputerChassisType chassisType) { return GetStringSetting(COMPUTER_GROUP_GROUP, chassisType.ToString()); }
            public static bool AddComputerObjectToChassisDependentGroup { get { return GetBooleanSetting(COMPUTER_GROUP_GROUP, "AddComputerToGroup"); } set { SetBooleanSetting(COMPUTER_GROUP_GROUP, "AddComputerToGroup", value); } }
            public const string UserPathPlaceholder = "<%usrpath%>";

            public static string[] ChassisTypesGroupsRelation
            {
                get 
                {
                        return GetMultiValuedStringSetting(CHASSIS_TYPE_GROUP, "GroupNames");

                }
                set
                {
                    SetMultiValuedStringSetting(CHASSIS_TYPE_GROUP, "GroupNames", value);
                }
            }

            public static String[] GetComputerObjectDestinationPathPreferences(ComputerChassisType chassisType) { string path = GetStringSetting(COMPUTER_LOCATION_GROUP, chassisType.ToString()); return (path != null) ? path.Split(';') : null; }
            public static bool MoveComputerObjectToChassisDependentContainer { get { return GetBooleanSetting(COMPUTER_LOCATION_GROUP, "MoveComputer"); } set { SetBooleanSetting(COMPUTER_LOCATION_GROUP, "MoveComputer", value); } }

            public static DateTime? LastRun { get { return GetDateTimeSetting(CHASSIS_TYPE_GROUP, "LastRun"); } set { if (!value.HasValue) SetStringSetting(CHASSIS_TYPE_GROUP, "LastRun", string.Empty); else SetDateTimeSetting(CHASSIS_TYPE_GROUP, "LastRun", value); } }
            public static TimeSpan RunInterval
            {
                get
                {
                    int? result = GetIntegerSetting(CHASSIS_TYPE_GROUP, "RunInterval");

                    return (result != null) ? TimeSpan.FromMinutes(result.Value) : TimeSpan.FromDays(1);
                }
            }
        }

        public static class AccountExpiresUpdate
        {
            #region Setings group
            private const string ACCOUNT_EXPIRES_UPDATED_GROUP = @"Policies\User\Account Expires";
            private const string GROUPS_SEPARATOR = ";";
            #endregion // Settings group

            public static bool Enabled { get { return GetBooleanSetting(ACCOUNT_EXPIRES_UPDATED_GROUP, "AccountExpiresUpdateEnabled"); } }
            public static TimeSpan MaximumAccountInnactivity
            {
                get
                {
                    int? result = GetIntegerSetting(ACCOUNT_EXPIRES_UPDATED_GROUP, "MaximumAccountInnactivity");
                    if (result != null && result > 0)
                    {
                        return TimeSpan.FromDays(result.Value);
                        
                    }
                    return TimeSpan.Zero;
                }
            }

            public static List<String> ExceptionGroups
            { 
                get
                {
                    string listOfExceptions = GetStringSetting(ACCOUNT_EXPIRES_UPDATED_GROUP, "ExceptionGroups");
                    
                    if ( !String.IsNullOrEmpty(listOfExceptions))
                    {
                        return SplitAndTrim(listOfExceptions, GROUPS_SEPARATOR);
                    }
                    return new List<String>(0);

                }

            }
            public static bool EnforceToNeverExpiringAccounts { get { return GetBooleanSetting(ACCOUNT_EXPIRES_UPDATED_GROUP, "EnforcePolicyToNeverExpiringAccounts"); } }

            public static bool ReduceAccountExpireDate { get { return GetBooleanSetting(ACCOUNT_EXPIRES_UPDATED_GROUP, "ReduceAccountExpireDate"); } }

            public static TimeSpan AccountExpiresExtendingPeriod { get 
                {
                    int? result = GetIntegerSetting(ACCOUNT_EXPIRES_UPDATED_GROUP, "AccountExpiresUpdateFrequency");
                    
                    if (result != null && result > 0)
                    {
                        return TimeSpan.FromMinutes(result.Value);

                    }
                    return TimeSpan.Zero;

                } 
            }

            public static bool PeriodicallyUpdateAccountExpiry { get { return AccountExpiresExtendingPeriod != TimeSpan.Zero; } } 
            public static bool ExecuteUponMachineUnlockOrSuspendResume { get { return GetBooleanSetting(ACCOUNT_EXPIRES_UPDATED_GROUP, "ExecuteUponMachineUnlockOrSuspendResume"); } }

            public static DateTime? LastRun { get { return GetDateTimeSetting(ACCOUNT_EXPIRES_UPDATED_GROUP, "LastRun"); } set { if (!value.HasValue) SetStringSetting(ACCOUNT_EXPIRES_UPDATED_GROUP, "LastRun", string.Empty); else SetDateTimeSetting(ACCOUNT_EXPIRES_UPDATED_GROUP, "LastRun", value); } }
        }

        public static class LocationFeature
        {
            #region Settings group
            private const string LOCATION_GROUP = @"Policies\Computer\Location";
            #endregion // Settings group

            public static bool SetUserLocationAttribute { get { return false; } set { SetBooleanSetting(LOCATION_GROUP, "UserLocationUpdate", value); } }
            public static bool SetComputerLocationAttribute { get { return GetBooleanSetting(LOCATION_GROUP, "LocationUpdate"); } set { SetBooleanSetting(LOCATION_GROUP, "LocationUpdate", value); } }

            public static DateTime? LastRun { get { return GetDateTimeSetting(LOCATION_GROUP, "LastRun"); } set { if (!value.HasValue) SetStringSetting(LOCATION_GROUP, "LastRun", string.Empty); else SetDateTimeSetting(LOCATION_GROUP, "LastRun", value); } }
            public static TimeSpan RunInterval
            {
                get
                {
                    int? result = GetIntegerSetting(LOCATION_GROUP, "LocationAttributeUpdateInterval");

                    return (result != null) ? TimeSpan.FromMinutes(result.Value) : TimeSpan.FromDays(1);
                }
            }
        }

        public static class Logging
        {
            #region Setings group
            private const string LOGGING_GROUP = @"Logging";
            #endregion // Settings group
            public static string LogFileLocation  { get { return GetStringSetting(LOGGING_GROUP, "File", @"${specialfolder:folder=ApplicationData}/Telsavex/Adom/logs/logfile.txt"); } }
            public static string LoggingLevel       { get { return GetStringSetting(LOGGING_GROUP, "LogLevel", "Trace"); } }
            public static string LogArchiveFilesLocation { get { return GetStringSetting(LOGGING_GROUP, "ArchivesLocation", @"${specialfolder:folder=ApplicationData}/Telsavex/Adom/logs/log.{##}.txt"); } }
            public static Int32 MaxLogSize { get { return GetIntegerSetting(LOGGING_GROUP, "LogSize", 10 * 1024); } }
            public static Int32 MaxNumberOfLogFiles { get { return GetIntegerSetting(LOGGING_GROUP, "LogFilesCount", 3); } }
            public static string LoggingMessageTemplate { get { return GetStringSetting(LOGGING_GROUP, "MessageTemplate", @"${longdate} ${logger} ${message}"); } }
        }

        public static class LogOnScript
        {
            #region Setings group
            private const string LOGON_SCRIPT_GROUP = @"Policies\User\LogOnScript\";
            #endregion // Setings group
           
            public static bool Enabled { get { return GetBooleanSetting(LOGON_SCRIPT_GROUP, "Enabled"); } }
            public static bool RunOnClientStart { get { return GetBooleanSetting(LOGON_SCRIPT_GROUP, "RunOnClientStart"); } }

            public static DateTime? LastRun       { get { return GetDateTimeSetting(LOGON_SCRIPT_GROUP, "LastRun"); } set { if (!value.HasValue) SetStringSetting(LOGON_SCRIPT_GROUP, "LastRun", string.Empty);  else SetDateTimeSetting(LOGON_SCRIPT_GROUP, "LastRun", value); } }
            public static TimeSpan RunInterval
            { 
                get
                {
                    int? result = GetIntegerSetting(LOGON_SCRIPT_GROUP, "MinimumRunInterval");

                    return (result != null) ? TimeSpan.FromMinutes(result.Value) : TimeSpan.FromDays(1);
                }
            }
       }

        public static class DonwloadAndRun
        {
            #region Setings group
            private const string DOWNLOAD_AND_RUN_GROUP = @"Policies\Computer\DonwloadAndRun\";
            private const string TASKS_GROUP = DOWNLOAD_AND_RUN_GROUP + @"Tasks\";
            #endregion // Setings group
            
            public static bool Enabled { get { return GetBooleanSetting(DOWNLOAD_AND_RUN_GROUP, "Enabled"); } }
            public static List<string> Tasks { 
                get {
                    const string TASKS_POLICY_PATH = SETTINGS_POLICY_PATH + TASKS_GROUP;
                    RegistryKey localMachine = Registry.LocalMachine;
                    List<String> result = new List<string>();
                    try
                    {
                        using (RegistryKey policy = localMachine.OpenSubKey(TASKS_POLICY_PATH))

                        if (policy != null)
                        {
                            String[] policyValueNames = policy.GetValueNames();

                            foreach (String valueName in policyValueNames)
                            {
                                string value = policy.GetValue(valueName) as string;

                                if ( value != null )
                                    result.Add( value );
                            }
                        }

                        return result;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex);
                        return null;
                    }
                }
            }

            public static bool NotifyUser { get { return GetBooleanSetting(DOWNLOAD_AND_RUN_GROUP, "NotifyUser"); } }

            public static class Email
            {
                #region Setings group
                private const string EMAIL_GROUP = DOWNLOAD_AND_RUN_GROUP + @"Email\";
                #endregion // Setings group

                public static bool Enabled { get { return !String.IsNullOrEmpty(SmtpServer); } }
                public static string FromEmail { get { return GetStringSetting(EMAIL_GROUP, "FromEmail", "noreply@sender.example" ); } }
                public static string SmtpServer { get { return GetStringSetting(EMAIL_GROUP, "SmtpServer"); } }
                public static string AdminEmail { get { return GetStringSetting(EMAIL_GROUP, "AdminEmail"); } }
                public static string Subject { get { return GetStringSetting(EMAIL_GROUP, "Subject", "Download and run task with id {0} failed to run" ); } }
                public static string Body { get { return GetStringSetting(EMAIL_GROUP, "Body", @"The output of task {1} did not contain {2}. Bellow is the whole result of the execution : {0}{0}{3}" ); } }
            }
        }
    }
}
