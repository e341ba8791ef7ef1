/*
 * Wraps one directory user, named by user name and domain, and reads its attributes through
 * AdHelper on first access, keeping each result in a private field for later reads. GetUser builds
 * the object and returns it only when a lookup of the user's path succeeds. PasswordNeverExpires
 * and AccountDisabled share one cached userAccountControl value and test different bits of it.
 * GetPasswordExpiryDate combines two of these cached properties with a passed-in password policy.
 * Only the AccountExpireDate setter writes back to the directory.
 */
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common.Helpers;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;

namespace Telsavex.ADOM.Common.DirectoryServices
{
    public class User
    {
        /// <summary>
        /// Same bit value as UserAccountControl.PasswordDoesNotExpire in the enum below.
        /// </summary>
        protected const int ADS_UF_DONT_EXPIRE_PASSWD = 0X10000;
        protected readonly string userName;
        protected readonly string userDomain;
        /// <summary>
        /// Filled by whichever of PasswordNeverExpires or AccountDisabled is read first, then
        /// reused by both without another query.
        /// </summary>
        private int? userAccountControl;
        private string logonScript;
        private DateTime? lastPasswordSet;
        private DateTime? accountExpireDate;
        private List<string> groups;

        protected User(string userName, string userDomain)
        {
            this.userName = userName;
            this.userDomain = userDomain;
        }

        public bool PasswordNeverExpires
        {
            get
            {
                if (!userAccountControl.HasValue)
                {
                    // Only the first value of the returned attribute collection is used.
                    this.userAccountControl = Convert.ToInt32(AdHelper.GetUserAttribute(UserAttributes.userAccountControl, userName, userDomain)[0]);
                }

                // Example: 0x10200 & 0x10000 equals 0x10000, so the result is true.
                return (this.userAccountControl & ADS_UF_DONT_EXPIRE_PASSWD) == ADS_UF_DONT_EXPIRE_PASSWD;
            }
        }

        public bool AccountDisabled
        {
            get
            {
                if (!userAccountControl.HasValue)
                {
                    this.userAccountControl = Convert.ToInt32(AdHelper.GetUserAttribute(UserAttributes.userAccountControl, userName, userDomain)[0]);
                }

                return (this.userAccountControl & (int)UserAccountControl.AccountDisabled) == (int)UserAccountControl.AccountDisabled;
            }
        }

        public string LogonScript
        {
            get
            {
                // If the user has no script path, the field stays null, so every later read
                // queries the directory again.
                if (logonScript == null)
                {
                    ResultPropertyValueCollection resultProperty = AdHelper.GetUserAttribute(UserAttributes.scriptPath, userName, userDomain);
                    if (resultProperty != null && resultProperty.Count > 0)
                        this.logonScript = (string)resultProperty[0];
                }

                return logonScript;
            }
        }

        public DateTime? LastPasswordSet
        {
            get
            {
                // A null result is not cached, so a user with no recorded password change is
                // looked up again on every read.
                if (!lastPasswordSet.HasValue)
                {
                    this.lastPasswordSet = AdHelper.LastPasswordSet(userName, userDomain);
                }

                return lastPasswordSet;
            }
        }

        public bool UserMustChangePasswordOnNextLogon
        {
            get
            {
                // True whenever no last-set time was returned. This also triggers the
                // LastPasswordSet lookup.
                return LastPasswordSet == null;
            }
        }

        public DateTime? AccountExpireDate
        {
            get
            {
                // A stored null also counts as not loaded, so it is fetched again.
                if (!accountExpireDate.HasValue)
                {
                    this.accountExpireDate = AdHelper.GetUserAccountExpirationTime(userName, userDomain);
                }

                return this.accountExpireDate;
            }
            set
            {
                Dictionary<string, string[]> attributesToSet = new Dictionary<string, string[]>(1);

                if (value.HasValue)
                    attributesToSet.Add(UserAttributes.accountExpires, new[] { value.Value.ToFileTime().ToString() });
                else
                    attributesToSet.Add(UserAttributes.accountExpires, new[] { AdHelper.ACCOUNT_NEVER_EXPIRES_SET_VALUE.ToString() });

                bool success = AdHelper.SetUserAttributes(userName, userDomain, attributesToSet);

                // On failure the method throws before the cache line, so the cached date keeps its
                // old value.
                if (!success)
                    throw new ActiveDirectoryOperationException("Setting the user's account expire date failed");

                this.accountExpireDate = value;
            }
        }

        public List<string> Groups
        {
            get
            {
                // The same list instance is returned on every read, so changes a caller makes to
                // it show up in later reads.
                if (groups == null)
                    this.groups = AdHelper.GetUserGroups(userName, userDomain);

                return groups;
            }
        }

        public DateTime? GetPasswordExpiryDate(PasswordPolicyInformation passwordPolicy)
        {
            // A policy whose maximum age is zero or negative means no expiry. Example: a password
            // set at T with a maximum age of 42 days gives T plus 42 days.
            if (this.PasswordNeverExpires == false && passwordPolicy.maxPasswordAge > TimeSpan.Zero)
            {
                if (this.LastPasswordSet.HasValue)
                    return this.LastPasswordSet.Value.Add(passwordPolicy.maxPasswordAge);
                else
                    return null;
            }

            return null;
        }

        protected bool Exists()
        {
            try
            {
                // Any exception is logged and reported as the user not existing.
                return AdHelper.GetUserPath(userName, userDomain) != null;
            }
            catch (Exception x)
            {
                LogHelper.LogVerboseInformation(x);
                return false;
            }
        }

        /// <summary>
        /// The constructor is protected, so outside callers obtain instances here and get null when
        /// the user cannot be found.
        /// </summary>
        public static User GetUser(string userName, string userDomain)
        {
            User user = new User(userName, userDomain);

            if (user.Exists())
                return user;
            else
                return null;
        }

        /// <summary>
        /// Bit flags of the userAccountControl attribute. Only AccountDisabled is read from this
        /// enum in this class.
        /// </summary>
        protected enum UserAccountControl
        {
            Script = 0x0001,
            AccountDisabled = 0x0002,
            HomeDirectoryRequired = 0x0008,
            AccountLockedOut_DEPRECATED = 0x0010,
            PasswordNotRequired = 0x0020,
            PasswordCannotChange_DEPRECATED = 0x0040,
            EncryptedTextPasswordAllowed = 0x0080,
            TempDuplicateAccount = 0x0100,
            NormalAccount = 0x0200,
            InterDomainTrustAccount = 0x0800,
            WorkstationTrustAccount = 0x1000,
            ServerTrustAccount = 0x2000,
            PasswordDoesNotExpire = 0x10000,
            MnsLogonAccount = 0x20000,
            SmartCardRequired = 0x40000,
            TrustedForDelegation = 0x80000,
            AccountNotDelegated = 0x100000,
            UseDesKeyOnly = 0x200000,
            DontRequirePreauth = 0x400000,
            PasswordExpired_DEPRECATED = 0x800000,
            TrustedToAuthenticateForDelegation = 0x1000000,
            NoAuthDataRequired = 0x2000000
        }
    }
}
