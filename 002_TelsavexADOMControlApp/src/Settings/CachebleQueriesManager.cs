using System;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common;
using Telsavex.Adom.ControlApp.Helpers;
using Telsavex.ADOM.Common.Communication.CommonTypes;

namespace Telsavex.Adom.ControlApp.Settings
{
    /// <summary>
    /// Provides methods that query information from service but caches
    /// information locally in case of network failure.
    /// </summary>
    static class CachebleQueriesManager
    {
        /// <summary>
        /// Queries the service for user account expiration time and updates the cache.
        /// If service is not available returns the last cached information.
        /// </summary>
        /// <param name="samAccountUserName"></param>
        /// <param name="userDomain"></param>
        /// <returns></returns>
        public static QueryResult<DateTime?> GetUserAccountExpirationTime(string samAccountUserName,
                                                                                                string userDomain)
        {
            // Any exception is logged and an empty result returned instead of the cached value, so
            // callers never see an exception from this method.
            try
            {
                QueryResult<DateTime?> result;
                ICommunicationService service = CommunicationHelper.CommunicationService;

                if (service != null)
                {
                    result = service.GetUserAccountExpirationTime(samAccountUserName, userDomain);
                }
                else
                {
                    UserNotificationHelper.NotifyServiceUnavailable();
                    // This result goes through the same check below, so whether it replaces the
                    // cache depends on its AdditionalInformation.
                    result = new QueryResult<DateTime?>();
                }

                // Only a non-null result not marked Error replaces the cache; a null or Error
                // result falls back to the last cached value.
                if (result != null &&
                    result.AdditionalInformation != ResultInformation.Error)
                {
                    // The cache is saved before returning, so the value is still available on
                    // later calls when the service cannot be reached.
                    Cache.Instance.UserAccountExpirationTime = result;
                    Cache.Instance.Save();
                    return result;
                }

                return Cache.Instance.UserAccountExpirationTime;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return new QueryResult<DateTime?>();
            }
        }

        /// <summary>
        /// Queries the service for user password expiration time and updates the cache.
        /// If service is not available returns the last cached information.
        /// </summary>
        /// <param name="samAccountUserName"></param>
        /// <param name="userDomain"></param>
        /// <returns></returns>
        public static QueryResult<PasswordExpiryInformation> GetUserPasswordExpirationTime(string samAccountUserName,
                                                                                                    string userDomain)
        {
            try
            {
                QueryResult<PasswordExpiryInformation> result;
                ICommunicationService service = CommunicationHelper.CommunicationService;

                if (service != null)
                {
                    result = service.GetUserPasswordExpirationTime(samAccountUserName, userDomain);
                }
                else
                {
                    UserNotificationHelper.NotifyServiceUnavailable();
                    result = new QueryResult<PasswordExpiryInformation>();
                }

                if (result != null &&
                    result.AdditionalInformation != ResultInformation.Error)
                {
                    Cache.Instance.UserPasswordExpirationTime = result;
                    Cache.Instance.Save();
                    return result;
                }

                return Cache.Instance.UserPasswordExpirationTime;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return new QueryResult<PasswordExpiryInformation>();
            }
        }

        /// <summary>
        /// Queries the service for password policy and updates the cache.
        /// If service is not available returns the last cached information.
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static QueryResult<PasswordPolicyInformation> GetPasswordPolicyInformation(string domain)
        {
            try
            {
                QueryResult<PasswordPolicyInformation> result;
                ICommunicationService service = CommunicationHelper.CommunicationService;

                if (service != null)
                {
                    result = service.GetPasswordPolicyInformation(domain);
                }
                else
                {
                    UserNotificationHelper.NotifyServiceUnavailable();
                    result = new QueryResult<PasswordPolicyInformation>();
                }

                if (result != null &&
                    result.AdditionalInformation != ResultInformation.Error)
                {
                    // Password policy is cached per domain, so a result for one domain leaves
                    // other domains' entries alone.
                    Cache.Instance.SetPasswordPolicy(domain, result);
                    Cache.Instance.Save();
                    return result;
                }

                // The fallback is looked up by the same domain used when storing.
                return Cache.Instance.GetPasswordPolicy(domain);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return new QueryResult<PasswordPolicyInformation>();
            }
        }

        /// <summary>
        /// Updates the cache entries.
        /// </summary>
        /// <param name="userName">The name of the user for whom to get information.</param>
        /// <param name="userDomain">The domain of the user.</param>
        public static bool UpdateCache(string userName, string userDomain)
        {
            ICommunicationService service = CommunicationHelper.CommunicationService;

            // Without a service the cache is left untouched and nothing is saved.
            if (service == null)
            {
                UserNotificationHelper.NotifyServiceUnavailable();
                return false;
            }

            //Query for password policy
            QueryResult<PasswordPolicyInformation> policyResult = service.GetPasswordPolicyInformation(userDomain);
            // Unlike the Get methods, results are stored with no null or Error check, so an Error
            // result replaces the cached entry.
            Cache.Instance.SetPasswordPolicy(userDomain, policyResult);
            
            //Query for password expire time
            QueryResult<PasswordExpiryInformation> passwordResult = service.GetUserPasswordExpirationTime(userName, userDomain);
            Cache.Instance.UserPasswordExpirationTime = passwordResult;

            //Query for account expire time
            QueryResult<DateTime?> accountResult = service.GetUserAccountExpirationTime(userName, userDomain);
            // There is no try/catch here, so an exception from any query reaches the caller and
            // skips the save below. Entries already set in memory stay changed.
            Cache.Instance.UserAccountExpirationTime = accountResult;            

            //Save the cache for later usage
            return Cache.Instance.Save();
        }
    }
}
