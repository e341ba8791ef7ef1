/*
 * Keeps one process-wide set of administrator credentials. It starts as a default-constructed
 * Credentials and Initialize replaces it wholesale. IsEmpty looks only at the user name.
 */
using Telsavex.ADOM.Common.Communication.CommonTypes;

namespace Telsavex.ADOM.Common.Communication
{
    public static class AdminCredentialsStash
    {
        private static Credentials credentials = new Credentials();

        public static Credentials Credentials
        {
            get { return AdminCredentialsStash.credentials; }
        }

        public static void Initialize(Credentials credentialsToUse)
        {
            credentials = credentialsToUse;
        }

        public static bool IsEmpty()
        {
            return string.IsNullOrEmpty(AdminCredentialsStash.credentials.UserName);
        }
    }
}
