using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication.CommonTypes;

namespace Telsavex.Adom.ControlApp.Settings
{
    /// <summary>
    /// The last good answers of the service, kept in the user's profile for the times the service or the domain can't be reached.
    /// What it returns is marked Cached with the time it was stored.
    /// </summary>
    [Serializable]
    internal class Cache
    {
        private static readonly string CACHE_FILE_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Path.Combine("Adom", "AdomCache.bin"));
        private static readonly object instanceLock = new object();
        private static Cache instance;

        private QueryResult<DateTime?> userAccountExpirationTime;
        private QueryResult<PasswordExpiryInformation> userPasswordExpirationTime;
        private readonly Dictionary<string, QueryResult<PasswordPolicyInformation>> passwordPolicies = new Dictionary<string, QueryResult<PasswordPolicyInformation>>(StringComparer.InvariantCultureIgnoreCase);

        public static Cache Instance
        {
            get
            {
                lock (instanceLock)
                {
                    return instance ?? (instance = Load());
                }
            }
        }

        public QueryResult<DateTime?> UserAccountExpirationTime
        {
            get { return userAccountExpirationTime ?? new QueryResult<DateTime?>(); }
            set { Store(ref userAccountExpirationTime, value); }
        }

        public QueryResult<PasswordExpiryInformation> UserPasswordExpirationTime
        {
            get { return userPasswordExpirationTime ?? new QueryResult<PasswordExpiryInformation>(); }
            set { Store(ref userPasswordExpirationTime, value); }
        }

        public QueryResult<PasswordPolicyInformation> GetPasswordPolicy(string domain)
        {
            QueryResult<PasswordPolicyInformation> result;
            return passwordPolicies.TryGetValue(domain, out result) ? result : new QueryResult<PasswordPolicyInformation>();
        }

        public void SetPasswordPolicy(string domain, QueryResult<PasswordPolicyInformation> policy)
        {
            QueryResult<PasswordPolicyInformation> stored = null;
            if (Store(ref stored, policy))
            {
                passwordPolicies[domain] = stored;
            }
        }

        public bool Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(CACHE_FILE_PATH));
                using (FileStream stream = File.Create(CACHE_FILE_PATH))
                {
                    new BinaryFormatter().Serialize(stream, this);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "The cache could not be saved");
                return false;
            }
        }

        /// <summary>
        /// Keeps only the good answers, marked as cached now
        /// </summary>
        private static bool Store<T>(ref QueryResult<T> field, QueryResult<T> value)
        {
            if (value.AdditionalInformation != ResultInformation.Valid)
            {
                return false;
            }

            field = new QueryResult<T>(value.Result, DateTime.Now);
            return true;
        }

        private static Cache Load()
        {
            try
            {
                if (File.Exists(CACHE_FILE_PATH))
                {
                    using (FileStream stream = File.OpenRead(CACHE_FILE_PATH))
                    {
                        return (Cache)new BinaryFormatter().Deserialize(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "The cache could not be read");
            }
            return new Cache();
        }
    }
}
