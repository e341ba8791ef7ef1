using System;
using Telsavex.ADOM.Common;
using Telsavex.Adom.ControlApp.Settings;
using Telsavex.ADOM.ControlApp.Helpers;

namespace Telsavex.Adom.ControlApp.Helpers
{
    static class UserInformationHelper
    {
        /// <summary>
        /// Windows matches environment variable names regardless of case.
        /// </summary>
        const string USER_DOMAIN_EVIRONMENT_VARIABLE_NAME = "userdnsdomain";

        /// <summary>
        /// determines whetheer the user is logged in without domain information
        /// </summary>
        public static bool UserLoggedLocally
        {
            get
            {
                // An unset variable and an empty configured fallback domain both count as a local
                // login.
                return String.IsNullOrEmpty(GetUserDomain());
            }
        }

        public static string GetUserName()
        {
            return Environment.UserName;
        }

        public static string GetUserDomain()
        {
            try
            {
                return
                    Environment.GetEnvironmentVariable(USER_DOMAIN_EVIRONMENT_VARIABLE_NAME);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex); // log it as an error, but still continue using the configured domain.
                // Reached only when reading the variable throws; an unset variable yields null,
                // not this setting.
                return SettingsManager.General.Domain;
            }
        }

    }
}
