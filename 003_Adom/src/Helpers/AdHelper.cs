using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Reflection;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;
using System.Management;
using System.Text.RegularExpressions;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using System.Security;
using System.DirectoryServices.ActiveDirectory;

namespace Telsavex.ADOM.Common.Helpers
{
    #region class AdHelper
    public class AdHelper
    {
        #region Constants

        // fields in the domain root object
        private const string MAX_PASS_AGE_ATTRIBUTE = "maxPwdAge";
        private const string MIN_PASS_AGE_ATTRIBUTE = "minPwdAge";
        private const string MIN_PASS_LENGHT_ATTRIBUTE = "minPwdLength";
        private const string PASS_PROPERTIES_ATTRIBUTE = "pwdProperties";
        private const string PASS_HISTORY_LENGHT_ATTRIBUTE = "pwdHistoryLength";
        private const string LOCKOUT_DURATION_ATTRIBUTE = "lockoutDuration";
        private const string LOCKOUT_TRESHOLD_ATTRIBUTE = "lockoutThreshold";

        // Expiration date attribute
        public const string ACCOUNT_EXPIRES_ATTRIBUTE = "accountExpires";
        // Value set for an account that never expires
        public const Int64 ACCOUNT_NEVER_EXPIRES_SET_VALUE = 0;
        // Value the account that never expires has at creation time
        private const Int64 ACCOUNT_NEVER_EXPIRES_INITIALIALLY_SET = 0x7FFFFFFFFFFFFFFF;

        //last password set
        private const string PASSWORD_LAST_SET_ATTRIBUTE = "pwdLastSet";

        private const int LDAP_CONSTRAINT_VIOLATION = -2147016657;
        private const int ADS_INSUFFICIENT_RIGHTS = -2147024891;
        private const int LDAP_ALREADY_EXISTS = -2147019886;
        private const int LDAP_INVALID_CREDENTIALS = -2147023570;
        private const int LDAP_UNWILLING_TO_PERFORM = -2147016651;
        private const int LDAP_SERVER_DOWN = -2147016646;
        private const string GROUP_MEMBERSHIP_ATTRIUTE_NAME = "member";

        private const string DYNAMIC_SITE_REGISTRY_PATH = @"SYSTEM\CurrentControlSet\Services\Netlogon\Parameters\";
        private const string DYNAMIC_SITE_KEY = "DynamicSiteName";
        #endregion

        #region Password Policy
        public static TimeSpan GetAbsValInterval(long longInt)
        {
            if (longInt != Int64.MinValue)
            {
                long int64Val = Math.Abs(longInt);
                return new TimeSpan(int64Val);
            }
            else
            {
                return TimeSpan.Zero;
            }
        }

        public static PasswordPolicyInformation GetPasswordPolicy(string domainRoot)
        {
            SearchResult passwordPolicyAttrs;
            using (DirectoryEntry de = GetDomainRootObject(domainRoot))
            using (DirectorySearcher ds = new DirectorySearcher(de,
                "(objectClass=domainDNS)",
                new[]{MAX_PASS_AGE_ATTRIBUTE,MIN_PASS_AGE_ATTRIBUTE,
                    MIN_PASS_LENGHT_ATTRIBUTE,
                    LOCKOUT_DURATION_ATTRIBUTE,
                    "lockOutObservationWindow",
                    LOCKOUT_TRESHOLD_ATTRIBUTE,
                    PASS_PROPERTIES_ATTRIBUTE,
                    PASS_HISTORY_LENGHT_ATTRIBUTE,
                    "distinguishedName"},
                    SearchScope.Base))
            {

                passwordPolicyAttrs = ds.FindOne();
            }
            if (passwordPolicyAttrs == null)
            {
                LogHelper.LogClassFailure("AdHelper", "Search returned no results for password policy");
                return null;
            }

            try
            {
                UInt16 passPropsValue = Convert.ToUInt16(passwordPolicyAttrs.Properties[PASS_PROPERTIES_ATTRIBUTE][0]);
                return new PasswordPolicyInformation((PasswordPolicyProperties)passPropsValue,
                                            Convert.ToUInt32(passwordPolicyAttrs.Properties[MIN_PASS_LENGHT_ATTRIBUTE][0]),
                                            Convert.ToUInt32(passwordPolicyAttrs.Properties[PASS_HISTORY_LENGHT_ATTRIBUTE][0]),
                                            Convert.ToInt64(passwordPolicyAttrs.Properties[MAX_PASS_AGE_ATTRIBUTE][0]),
                                            Convert.ToInt64(passwordPolicyAttrs.Properties[MIN_PASS_AGE_ATTRIBUTE][0]),
                                            Convert.ToInt64(passwordPolicyAttrs.Properties[LOCKOUT_DURATION_ATTRIBUTE][0]),
                                            Convert.ToInt64(passwordPolicyAttrs.Properties[LOCKOUT_TRESHOLD_ATTRIBUTE][0]));
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return null;
            }
        }

        public static DateTime? GetUserAccountExpirationTime(string userName, string domain)
        {
            ResultPropertyValueCollection propertyValues = GetUserAttribute(ACCOUNT_EXPIRES_ATTRIBUTE, userName, domain);
            Int64 value = Convert.ToInt64(propertyValues[0]);
            if (value == ACCOUNT_NEVER_EXPIRES_SET_VALUE ||
                value == ACCOUNT_NEVER_EXPIRES_INITIALIALLY_SET)
            {
                return null;
            }
            return DateTime.FromFileTime(value);
        }

        public static DateTime? LastPasswordSet(string userName, string domain)
        {
            ResultPropertyValueCollection propertyValues = GetUserAttribute(PASSWORD_LAST_SET_ATTRIBUTE,
                                                                userName, domain);

            if (propertyValues == null || Convert.ToInt64(propertyValues[0]) == 0)
            {
                return null;
            }

            Int64 value = Convert.ToInt64(propertyValues[0]);
            return DateTime.FromFileTime(value);

        }

        public static ChangePasswordError ChangePassword(Credentials usersCredentials, string newPassword)
        {
            using (DirectoryEntry root = GetDomainRootObject(usersCredentials.Domain))
            using (DirectorySearcher searcher = new DirectorySearcher(root, "(&(objectClass=user)(sAMAccountName=" + EscapeLdapFilterValue(usersCredentials.UserName) + "))"))
            {
                SearchResult result = searcher.FindOne();
                if (result == null)
                {
                    return ChangePasswordError.InvalidUserName;
                }

                // if we got till here we know for sure that the user exists
                try
                {
                    using (DirectoryEntry de = result.GetDirectoryEntry())
                        de.Invoke("ChangePassword", new object[] { usersCredentials.Password, newPassword });
                    return ChangePasswordError.NoError;


                }
                catch (System.Reflection.TargetInvocationException targetInvocationException)
                {
                    if (targetInvocationException.InnerException is System.Runtime.InteropServices.COMException)
                    {
                        int comErrorCode = ((System.Runtime.InteropServices.COMException)(targetInvocationException.InnerException)).ErrorCode;
                        if (comErrorCode == AdHelper.LDAP_CONSTRAINT_VIOLATION || comErrorCode == -2147022651)
                        {
                            return ChangePasswordError.PasswordDoesNotMeetPolicyRequirements;
                        }

                        switch (comErrorCode)
                        {
                            //access denied or invalid user credentials
                            case AdHelper.ADS_INSUFFICIENT_RIGHTS:
                                LogHelper.LogError(targetInvocationException);
                                return ChangePasswordError.AccessDenied;

                            case AdHelper.LDAP_INVALID_CREDENTIALS:
                                return ChangePasswordError.AccessDenied;

                            case AdHelper.LDAP_UNWILLING_TO_PERFORM:
                                return ChangePasswordError.PasswordDoesNotMeetPolicyRequirements;

                            case -2147024810:
                            case 134246482:
                                return ChangePasswordError.InvalidPassword;

                            case -2147022672:
                            case AdHelper.LDAP_ALREADY_EXISTS:
                            case -2147024888:
                                LogHelper.LogError(targetInvocationException);
                                return ChangePasswordError.Unknown;

                            case -2147016690:
                            case -2147016689:
                            case AdHelper.LDAP_SERVER_DOWN:
                                LogHelper.LogError(targetInvocationException);
                                return ChangePasswordError.Unknown;

                            default:
                                LogHelper.LogError(targetInvocationException);
                                return ChangePasswordError.Unknown;
                        }
                    }
                    else
                    {
                        if (targetInvocationException.InnerException.Message == @"Access is denied. (Exception from HRESULT: 0x80070005 (E_ACCESSDENIED))")
                        {
                            LogHelper.LogError(targetInvocationException, "Active Directory denied access. Possibly the account has User cannot change password set");
                            return ChangePasswordError.AccessDenied;
                        }
                        else
                        {
                            return ChangePasswordError.Unknown;
                        }
                    }
                }
            }
        }
        #endregion

        #region GetUserAttributes
        public static ResultPropertyValueCollection GetUserAttribute(string attributeName, string userName, string domain)
        {
            return GetUserAttributes(new string[] { attributeName }, userName, domain)[attributeName];
        }
        public static Dictionary<string, ResultPropertyValueCollection> GetUserAttributes(string[] attributes, string userName, string domain)
        {
            SearchResult searchResult = GetUserSearchResult(userName, domain, attributes);

            if (searchResult == null)
            {
                throw new ActiveDirectoryObjectNotFoundException("The user " + userName + " does not exist in AD");
            }

            Dictionary<string, ResultPropertyValueCollection> results =
                new Dictionary<string, ResultPropertyValueCollection>(attributes.Length);

            foreach (string attribute in attributes)
            {
                results.Add(attribute, searchResult.Properties[attribute]);
            }
            return results;
        }

        private static SearchResult GetUserSearchResult(string userName, string domain, string[] propertiesToLoad)
        {
            using (DirectoryEntry root = GetDomainRootObject(domain))
            using (DirectorySearcher searcher = new DirectorySearcher(root,
                "(&(objectClass=user)(sAMAccountName=" + EscapeLdapFilterValue(userName) + "))",
                propertiesToLoad, SearchScope.Subtree))
            {
                return searcher.FindOne();
            }
        }

        private static DirectoryEntry GetUserEntry(string userName, string domain)
        {
            SearchResult result = GetUserSearchResult(userName, domain, null);
            if (result != null)
            {
                return result.GetDirectoryEntry();
            }

            return null;
        }

        /// <summary>Returns a DirectoryEntry instance associated with the domain root object, using current credentials</summary>
        /// <exception cref="ActiveDirectoryOperationException">Thrown if the root object cannot be retreived</exception>
        private static DirectoryEntry GetDomainRootObject(string domainName)
        {
            if (string.IsNullOrEmpty(domainName))
            {
                Domain domain = Domain.GetCurrentDomain();
                return domain.GetDirectoryEntry();
            }
            else
            {
                using (DirectoryEntry rootDse = new DirectoryEntry(string.Format("LDAP://{0}/rootDSE", domainName)))
                {
                    string boundName = rootDse.Name; // binds the entry: Mono's LDAP client reads no property before that
                    return new DirectoryEntry("LDAP://" + domainName + "/" + rootDse.Properties["defaultNamingContext"][0]);
                }
            }
        }

        /// <summary>Returns a DirectoryEntry instance associated with the domain root object, using current credentials</summary>
        /// <exception cref="ActiveDirectoryOperationException">Thrown if the root object cannot be retreived</exception>
        private static DirectoryEntry GetDomainRootConfigurationContext(string domainName)
        {
            if (string.IsNullOrEmpty(domainName))
            {
                Domain domain = Domain.GetCurrentDomain();
                return GetDomainRootConfigurationContext(domain.Name);
            }
            else
            {
                using (DirectoryEntry rootDse = new DirectoryEntry(string.Format("LDAP://{0}/rootDSE", domainName)))
                {
                    string boundName = rootDse.Name; // binds the entry: Mono's LDAP client reads no property before that
                    return new DirectoryEntry("LDAP://" + domainName + "/" + rootDse.Properties["configurationNamingContext"][0]);
                }
            }
        }

        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Replace("\\", "\\5c")
                .Replace("*", "\\2a")
                .Replace("(", "\\28")
                .Replace(")", "\\29")
                .Replace("\0", "\\00");
        }
        #endregion

        #region Computer Attributes

        /// <summary>
        ///  Changes a set of attributes of a computer account
        /// </summary>
        /// <param name="machineName">Computer Account Name</param>
        /// <param name="attributeNameValuesCollection">Dictionary that contains the attribute name and the associated value</param>
        /// <param name="domain">Domain containing the computer account</param>
        /// <returns> True if the properties were set, false otherwise</returns>
        public static bool SetComputerAttributes(string machineName,
            Dictionary<string, string[]> attributeNameValuesCollection, string domain)
        {
            try
            {
                using (DirectoryEntry de = GetComputerAccountEntry(machineName, domain))
                {
                    de.UsePropertyCache = true;

                    foreach (KeyValuePair<string, string[]> attributeNameValuePair in
                        attributeNameValuesCollection)
                    {
                        de.InvokeSet(attributeNameValuePair.Key, attributeNameValuePair.Value);
                    }
                    de.CommitChanges();

                    de.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.LogVerboseInformation(ex);
                return false;
            }
        }

        private static DirectoryEntry GetComputerAccountEntry(string computerName, string domain)
        {
            using (DirectoryEntry root = GetDomainRootObject(domain))
            using (DirectorySearcher searcher = new DirectorySearcher(root,
                "(&(objectClass=computer)(CN=" + EscapeLdapFilterValue(computerName) + "))"))
            {
                SearchResult result = searcher.FindOne();
                if (result == null)
                {
                    return null;
                }
                else
                {
                    return result.GetDirectoryEntry();
                }
            }
        }
        #endregion

        #region Computer Account Management

        public static bool DeleteComputerAccount(string computerName, string domain)
        {
            using (DirectoryEntry de = GetComputerAccountEntry(computerName, domain))
            {
                if (de != null)
                {
                    de.DeleteTree();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static bool ComputerAccountExists(string computerName, string domain)
        {
            using (DirectoryEntry de = GetComputerAccountEntry(computerName, domain))
            {
                return de != null;
            }
        }

        public static string GetUserPath(string userName, string domain)
        {
            if (!string.IsNullOrEmpty(userName))
            {
                SearchResult result = GetUserSearchResult(userName, domain, new string[] { });

                if (result != null)
                {
                    return result.Path;
                }
            }

            return null;
        }
        #endregion

        #region GetUserGroups
        public static List<string> GetUserGroups(string userName, string domain)
        {
            ResultPropertyValueCollection membershipCollection = GetUserAttribute("memberOf", userName, domain);
            List<string> result = new List<string>(membershipCollection.Count);
            foreach (string membershipEntry in membershipCollection)
            {
                result.Add(membershipEntry);
            }

            return result;
        }
        #endregion


        /// <summary>
        /// Checks for existence of objects in AD such as users, computers, groups, Ous
        /// </summary>
        /// <param name="path">AD Path can be relative or absolute</param>
        /// <returns>true if found, false otherwise including any exception has been raised</returns>
        public static bool PathExists(string path)
        {
            try
            {

                return DirectoryEntry.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }


        public static bool AddComputerAccountToGroup(string computerName, string domain, string groupName)
        {
            string computerDn;

            using (DirectoryEntry rootComputerObjectForPath = GetComputerAccountEntry(computerName, domain))
            {
                if (rootComputerObjectForPath == null)
                {
                    return false;
                }

                computerDn = (string)rootComputerObjectForPath.Properties["distinguishedName"][0];
                rootComputerObjectForPath.Close();
                if (string.IsNullOrEmpty(groupName))
                {
                    LogHelper.LogWarning("Computer Group will not be updated - there is no group associated with this chassis");
                    return false;
                }

                using (DirectoryEntry root = GetDomainRootObject(domain))
                using (DirectorySearcher groupSer = new DirectorySearcher(root, "(&(objectClass=group)(CN=" + EscapeLdapFilterValue(groupName) + "))"
                    , new[] { GROUP_MEMBERSHIP_ATTRIUTE_NAME }
                    , System.DirectoryServices.SearchScope.Subtree))
                {
                    DirectoryEntry groupEntry = null;
                    try
                    {
                        SearchResult groupResult = groupSer.FindOne();
                        if (groupResult != null)
                        {
                            groupEntry = groupResult.GetDirectoryEntry();
                        }
                        else
                        {
                            groupEntry = new DirectoryEntry(groupName);
                        }

                        try
                        {
                            PropertyValueCollection members = groupEntry.Properties[GROUP_MEMBERSHIP_ATTRIUTE_NAME];
                            if (members != null)
                            {
                                if (!members.Contains(computerDn))
                                {
                                    members.Add(computerDn);
                                    groupEntry.CommitChanges();
                                }
                                return true;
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
                    finally
                    {
                        if (groupEntry != null)
                        {
                            groupEntry.Dispose();
                        }
                    }
                }
            }
        }

        #region MoveComputerAccount
        public static bool MoveComputerAccount(string newLocation, string computerName, string domain)
        {
            using (DirectoryEntry deToMove = GetComputerAccountEntry(computerName, domain))
            {
                try
                {
                    using (DirectoryEntry target = new DirectoryEntry(newLocation))
                    {
                        deToMove.MoveTo(target);
                        deToMove.CommitChanges();
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogHelper.LogError(ex);
                    return false;
                }

                return true;
            }
        }
        #endregion

        public static string GetMachineAdSite()
        {
            RegistryKey hklm = Registry.LocalMachine;

            try
            {
                using (RegistryKey key = hklm.OpenSubKey(DYNAMIC_SITE_REGISTRY_PATH))
                return (string)key.GetValue(DYNAMIC_SITE_KEY);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool SetUserAttributes(string userName, string domain,
            Dictionary<string, string[]> attributeNameValuesCollection)
        {
            try
            {
                using (DirectoryEntry de = GetUserEntry(userName, domain))
                {
                    if (de == null)
                    {
                        return false;
                    }

                    de.UsePropertyCache = true;

                    foreach (KeyValuePair<string, string[]> attributeNameValuePair in
                        attributeNameValuesCollection)
                    {
                        SetProperty(de, attributeNameValuePair.Key, attributeNameValuePair.Value);
                    }
                    de.CommitChanges();

                    de.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.LogVerboseInformation(ex);
                return false;
            }
        }

        private static void SetProperty(DirectoryEntry de, string propertyName, string[] propertyValue)
        {
            if (propertyValue != null)
            {
                de.InvokeSet(propertyName, propertyValue);
            }
        }

        public static ResultPropertyValueCollection GetSiteAttribute(string attributeName, string siteName, string domain)
        {
            return GetSiteAttributes(new string[] { attributeName }, siteName, domain)[attributeName];
        }

        public static Dictionary<string, ResultPropertyValueCollection> GetSiteAttributes(string[] attributes, string siteName, string domain)
        {
            SearchResult searchResult = GetSiteSearchResult(siteName, domain, attributes);

            if (searchResult == null)
            {
                throw new ActiveDirectoryObjectNotFoundException("The site " + siteName + " does not exist in AD");
            }

            Dictionary<string, ResultPropertyValueCollection> results =
                new Dictionary<string, ResultPropertyValueCollection>(attributes.Length);

            foreach (string attribute in attributes)
            {
                results.Add(attribute, searchResult.Properties[attribute]);
            }
            return results;
        }

        private static SearchResult GetSiteSearchResult(string siteName, string domain, string[] propertiesToLoad)
        {
            using (DirectoryEntry root = GetDomainRootConfigurationContext(domain))
            using (DirectorySearcher searcher = new DirectorySearcher(root,
                "(&(objectClass=site)(name=" + EscapeLdapFilterValue(siteName) + "))",
                propertiesToLoad, SearchScope.Subtree))
            {
                return searcher.FindOne();
            }
        }
    }
    #endregion
}
