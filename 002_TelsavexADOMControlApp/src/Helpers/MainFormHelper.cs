/*
 * Builds balloon-tip messages warning the current user about password and account expiration. The
 * public entry returns nothing for a local login; otherwise it reads preferences and queries
 * expiry data for the user's name and domain through CachebleQueriesManager. In imminent-only mode
 * with both kinds enabled it returns at most one message, chosen by GetMostImminentNotification;
 * otherwise it returns up to one message for each enabled kind. Message text comes from
 * ResolveExpirationMessage or from fixed and configured strings, with a cache-age line appended
 * when the data was cached, and failed queries become error messages naming the domain.
 */
using System;
using System.Collections.Generic;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common;
using System.Windows.Forms;
using Telsavex.Adom.ControlApp.Settings;
using Telsavex.Adom.ControlApp.Controls;

namespace Telsavex.Adom.ControlApp.Helpers
{
    /// <summary>
    /// A Helper class for the main ADOM form
    /// </summary>
    static class MainFormHelper
    {
        private const string PASSWORD_EXPIRATION_MESSAGES_TITLE = "Password Expiration";
        private const string PASSWORD_NEVER_EXPIRES_MESSAGE = "Your password never expires. Click here if you wish to change your password anyway";
        private const string ACCOUNT_EXPIRE_ERROR_MESSAGE = "Object Manager failed to acqure Account Expiration information from the {0} domain";
        private const string PASSWORD_EXPIRE_ERROR_MESSAGE = "Object Manager failed to acqure Account Expiration information from the {0} domain";
        private const string PASSWORD_AND_ACCOUNT_EXPIRE_ERROR_MESSAGE = "Object Manager failed to acqure Account and Password Expiration information from the {0} domain";
        private const string ACCOUNT_EXPIRATION_MESSAGES_TITLE = "Account Expiration";
        private const string ACCOUNT_NEVER_EXPIRES_MESSAGE = "Your account never expires.";
        /// <summary>
        /// The {0:0.#} placeholder shows hours with at most one decimal, so 2.53 hours reads as
        /// 2.5.
        /// </summary>
        private const string PASSWORD_OR_ACCOUNT_EXPIRATION_CACHE_MESSAGE_FORMAT = "Cached data(actual {0:0.#} hours ago)!";

        /// <summary>
        /// Generates the notification ot be shown to the user
        /// </summary>
        /// <param name="passwordExpirationMaximumNotifiebleTimeSpan">TimeSpan to decide if the expiration fits into the users settings to be notified</param>
        /// <returns>Generates a <see cref="ToolTipMessage"/> with information for the user</returns>
        public static List<ToolTipMessage> GenerateNotificationMessage(
            TimeSpan passwordExpirationMaximumNotifiebleTimeSpan)
        {
            // A threshold of zero or less means every known expiration is reported, however far
            // away.
            return GenerateExpireMessages(passwordExpirationMaximumNotifiebleTimeSpan);
        }

        /// <summary>
        /// Generates the messages for the account and password expiration, and decides how to show them
        /// </summary>
        private static List<ToolTipMessage> GenerateExpireMessages(
            TimeSpan passwordExpirationMaximumNotifiebleTimeSpan)
        {
            // Local logins skip all expiry queries and get an empty list.
            if (UserInformationHelper.UserLoggedLocally)
            {
                return new List<ToolTipMessage>(0);
            }

            // Preferences are read on each call, so changed settings apply to the next
            // notification.
            var settings = new PreferencesSettings();

            //Single balloon tip for the closest expiration
            if (settings.ShowImminentNotificationOnly &&
                settings.ShowPasswordExpirationNotification && settings.ShowAccountExpirationNotification)
            {
                // Both results are fetched here because the choice compares them, including which
                // one failed.
                var passwordExpireData = CachebleQueriesManager.GetUserPasswordExpirationTime(UserInformationHelper.GetUserName(),
                    UserInformationHelper.GetUserDomain());
                var accountExpireData = CachebleQueriesManager.GetUserAccountExpirationTime(UserInformationHelper.GetUserName(),
                    UserInformationHelper.GetUserDomain());

                var notifications = new List<ToolTipMessage>(1);

                // Null when the chosen item falls outside the notification window, which leaves
                // the list empty.
                var mostImminentNotification = GetMostImminentNotification(passwordExpireData, accountExpireData, passwordExpirationMaximumNotifiebleTimeSpan);
                if (mostImminentNotification != null)
                {
                    notifications.Add(mostImminentNotification);
                }

                return notifications;
            }

            //Separated balloon tips for account and password expiration
            var messages = new List<ToolTipMessage>(2);

            if (settings.ShowPasswordExpirationNotification)
            {
                var passwordExpireData = CachebleQueriesManager.GetUserPasswordExpirationTime(UserInformationHelper.GetUserName(),
                    UserInformationHelper.GetUserDomain());

                // A failed query yields an error balloon; a successful one can still yield no
                // message when the expiration is outside the window.
                if (passwordExpireData.AdditionalInformation != ResultInformation.Error)
                {
                    var message = GetPasswordExpireMessage(passwordExpireData.Result, passwordExpirationMaximumNotifiebleTimeSpan, passwordExpireData.CachedTime);
                    if (message != null)
                        messages.Add(message);
                }
                else
                {
                    messages.Add(GetPasswordExpireErrorMessage(UserInformationHelper.GetUserDomain()));
                }
            }

            if (settings.ShowAccountExpirationNotification)
            {
                var accountExpireData = CachebleQueriesManager.GetUserAccountExpirationTime(UserInformationHelper.GetUserName(),
                    UserInformationHelper.GetUserDomain());

                if (accountExpireData.AdditionalInformation != ResultInformation.Error)
                {
                    var message = GetAccountExpireMessage(accountExpireData.Result, passwordExpirationMaximumNotifiebleTimeSpan, accountExpireData.CachedTime);
                    if (message != null)
                        messages.Add(message);
                }
                else
                {
                    messages.Add(GetAccountExpireErrorMessage(UserInformationHelper.GetUserDomain()));
                }
            }

            return messages;
        }

        /// <summary>
        /// Returns the expiration message that will happen more imminently between password and account expiration
        /// </summary>
        private static ToolTipMessage GetMostImminentNotification(
            QueryResult<PasswordExpiryInformation> passwordExpirationTime,
            QueryResult<DateTime?> accountExpireDate,
            TimeSpan expirationMaximumNotifiebleTimeSpan)
        {

            // Both failed gives one combined error; exactly one failed gives the other's message;
            // both succeeded compares the dates.
            if (accountExpireDate.AdditionalInformation != ResultInformation.Error ||
                passwordExpirationTime.AdditionalInformation != ResultInformation.Error)
            {
                //When one of them have an error, return the other
                if (accountExpireDate.AdditionalInformation == ResultInformation.Error ||
                    passwordExpirationTime.AdditionalInformation == ResultInformation.Error)
                {
                    //When passwordExpireTime is with error return account and vice-versa
                    if (passwordExpirationTime.AdditionalInformation != ResultInformation.Error)
                    {
                        return GetPasswordExpireMessage(passwordExpirationTime.Result,
                            expirationMaximumNotifiebleTimeSpan, passwordExpirationTime.CachedTime);
                    }
                    else
                    {
                        return GetAccountExpireMessage(accountExpireDate.Result, expirationMaximumNotifiebleTimeSpan,
                            accountExpireDate.CachedTime);
                    }
                }
                else //Find the closest and return
                {
                    // With both dates known the earlier wins and a tie goes to the password, e.g.
                    // password in 3 days and account in 10 gives the password message.
                    if (passwordExpirationTime.Result.ExpireDate.HasValue == true && accountExpireDate.Result != null)
                    {
                        if (passwordExpirationTime.Result.ExpireDate <= accountExpireDate.Result)
                        {
                            return GetPasswordExpireMessage(passwordExpirationTime.Result,
                                expirationMaximumNotifiebleTimeSpan, passwordExpirationTime.CachedTime);
                        }
                        else
                        {
                            return GetAccountExpireMessage(accountExpireDate.Result,
                                expirationMaximumNotifiebleTimeSpan, accountExpireDate.CachedTime);
                        }
                    }

                    // With at most one date, the account wins if it has one; otherwise the
                    // password message is built, which also covers statuses that carry no date.
                    if (accountExpireDate.Result.HasValue == true)
                    {
                        return GetAccountExpireMessage(accountExpireDate.Result, expirationMaximumNotifiebleTimeSpan,
                            accountExpireDate.CachedTime);
                    }
                    else
                    {
                        return GetPasswordExpireMessage(passwordExpirationTime.Result,
                            expirationMaximumNotifiebleTimeSpan, passwordExpirationTime.CachedTime);
                    }
                }
            }
            else
            {
                // Reached only when both queries reported errors.
                return GetPasswordAndAccountExpireErrorMessage(UserInformationHelper.GetUserDomain());
            }
        }

        private static ToolTipMessage GetPasswordExpireMessage(PasswordExpiryInformation passwordExpiryInformation, TimeSpan expirationMaximumNotifiebleTimeSpan,
            DateTime? cachedTime)
        {
            string messageFormat = null;
            // Only AlreadyExpired with a date goes through the window check; NeverExpire and
            // MustChangeOnNextLogon produce text whatever the window, and any other status leaves
            // the format null so the method returns null.
            if (passwordExpiryInformation.ExpiryStatus == PasswordExpiryStatus.AlreadyExpired && passwordExpiryInformation.ExpireDate.HasValue)
            {
                messageFormat = ResolveExpirationMessage(passwordExpiryInformation.ExpireDate,
                    expirationMaximumNotifiebleTimeSpan, PASSWORD_NEVER_EXPIRES_MESSAGE,
                    SettingsManager.UserInterface.ExpirationNotification.PasswordExpiredMessage,
                    SettingsManager.UserInterface.ExpirationNotification.PasswordExpirationMessage,
                    cachedTime);
            }
            else if (passwordExpiryInformation.ExpiryStatus == PasswordExpiryStatus.NeverExpire)
            {
                messageFormat = PASSWORD_NEVER_EXPIRES_MESSAGE + PasswordOrAccountExpireCacheWarningMessage(cachedTime);
            } 
            else if (passwordExpiryInformation.ExpiryStatus == PasswordExpiryStatus.MustChangeOnNextLogon)
            {
                messageFormat = SettingsManager.UserInterface.ExpirationNotification.PasswordNeedsToChangeMessage + PasswordOrAccountExpireCacheWarningMessage(cachedTime);
            }

            if (!string.IsNullOrEmpty(messageFormat))
            {
                // Password balloons open the change-password dialog when clicked; account balloons
                // pass null and have no click action.
                return new ToolTipMessage(PASSWORD_EXPIRATION_MESSAGES_TITLE, messageFormat, ToolTipIcon.Info,
                                          ShowChangePasswordDialog);
            }

            return null;
        }

        private static void ShowChangePasswordDialog()
        {
            DialogFormsManager.ShowChangePasswordDialog();
        }

        private static ToolTipMessage GetAccountExpireErrorMessage(string domainUsed)
        {
            string errorMessage = String.Format(ACCOUNT_EXPIRE_ERROR_MESSAGE, domainUsed);
            // The three error builders share this title and the error icon and differ only in the
            // format string filled with the domain.
            return new ToolTipMessage("Error Obtaining Data", errorMessage, ToolTipIcon.Error);
        }

        private static ToolTipMessage GetPasswordExpireErrorMessage(string domainUsed)
        {
            string errorMessage = String.Format(PASSWORD_EXPIRE_ERROR_MESSAGE, domainUsed);
            return new ToolTipMessage("Error Obtaining Data", errorMessage, ToolTipIcon.Error);
        }

        private static ToolTipMessage GetPasswordAndAccountExpireErrorMessage(string domainUsed)
        {
            string errorMessage = String.Format(PASSWORD_AND_ACCOUNT_EXPIRE_ERROR_MESSAGE, domainUsed);
            return new ToolTipMessage("Error Obtaining Data", errorMessage, ToolTipIcon.Error);
        }


        private static ToolTipMessage GetAccountExpireMessage(DateTime? expirationDateTime,
            TimeSpan expirationMaximumNotifiebleTimeSpan, DateTime? cachedTime)
        {
            var message = ResolveExpirationMessage(expirationDateTime, expirationMaximumNotifiebleTimeSpan,
                ACCOUNT_NEVER_EXPIRES_MESSAGE,
                SettingsManager.UserInterface.ExpirationNotification.AccountExpiredMessage,
                SettingsManager.UserInterface.ExpirationNotification.AccountExpirationMessage,
                cachedTime);

            if (!string.IsNullOrEmpty(message))
            {
                return new ToolTipMessage(ACCOUNT_EXPIRATION_MESSAGES_TITLE, message, ToolTipIcon.Info,
                                          null);
            }

            return null;
        }

        /// <summary>
        /// Generates the message to show to the user
        /// </summary>
        private static string ResolveExpirationMessage(DateTime? expirationDateTime,
            TimeSpan expirationMaximumNotifiebleTimeSpan,
            string neverExpiresMessage,
            string alreadyExpiredMessage,
            string normalMessageFormat,
            DateTime? cachedTime)
        {
            string message = null;

            if (expirationDateTime.HasValue == true)
            {
                // Remaining time against the local clock; a message is made when it fits the
                // window or the threshold is zero or less. With a 7-day threshold an expiry 10
                // days away gives null and one 3 days away gives a message.
                var expirationObjectTimeSpan = expirationDateTime.Value - DateTime.Now;

                //If maximumTimeSpanNotifiable is smaller or equals then zero, it means we always, so skip this step
                if (expirationMaximumNotifiebleTimeSpan >= expirationObjectTimeSpan ||
                    expirationMaximumNotifiebleTimeSpan <= TimeSpan.Zero)
                {
                    if (expirationObjectTimeSpan >= TimeSpan.Zero)
                    {
                        // For 2 days 5 hours 30 minutes remaining, {0} becomes 2 and {1} becomes
                        // 5; minutes are dropped. A past date uses the already-expired text
                        // unformatted.
                        message =
                            String.Format(normalMessageFormat,
                                expirationObjectTimeSpan.Days, expirationObjectTimeSpan.Hours);
                    }
                    else
                    {
                        message = alreadyExpiredMessage;
                    }
                }
            }
            else
            {
                // Without a date, the never-expires text appears only when the user asked to be
                // notified always.
                if (expirationMaximumNotifiebleTimeSpan <= TimeSpan.Zero)
                {
                    message = neverExpiresMessage;
                }
            }

            if (!string.IsNullOrEmpty(message))
            {
                // The cache line is added only to a non-empty message, so results outside the
                // window stay null.
                return message + PasswordOrAccountExpireCacheWarningMessage(cachedTime);
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Adds a warning message if the data comes from the cache
        /// </summary>
        private static string PasswordOrAccountExpireCacheWarningMessage(DateTime? cachedTime)
        {
            // A null cachedTime means live data and gives an empty string, so callers can append
            // the result unconditionally.
            if (cachedTime.HasValue)
            {                
                // Age in hours since caching, e.g. 90 minutes old reads as 1.5.
                return Environment.NewLine + String.Format(PASSWORD_OR_ACCOUNT_EXPIRATION_CACHE_MESSAGE_FORMAT,
                    (DateTime.Now - cachedTime.Value).TotalHours);
            }

            return String.Empty;
        }

    }
}
