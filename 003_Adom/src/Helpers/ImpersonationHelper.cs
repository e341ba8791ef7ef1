using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Principal;

using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Communication.CommonTypes;

namespace Telsavex.ADOM.Common.Helpers
{
    public static class ImpersonationHelper
    {
        const int LOGON_TYPE_INTERACTIVE = 0x00000002;
        const int LOGON_TYPE_PROVIDER_DEFAULT = 0;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LogonUser(string userName,
                                                string domain,
                                                string passWord,
                                                int logonType,
                                                int logonProvider,
                                                ref IntPtr accessToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Impersonates the specified user, returns null if the credentials can't be used to impersonate anything
        /// </summary>
        public static WindowsImpersonationContext Impersonate(Credentials credentials)
        {
            if (!string.IsNullOrEmpty(credentials.UserName))
            {
                IntPtr accessTokenPointer = IntPtr.Zero;
                if (LogonUser(credentials.UserName,
                              credentials.Domain,
                              credentials.Password,
                              LOGON_TYPE_INTERACTIVE,
                              LOGON_TYPE_PROVIDER_DEFAULT,
                              ref accessTokenPointer))
                {
                    try
                    {
                        // the identity keeps its own copy of the token; it stays in use by the thread while impersonating
                        WindowsIdentity windowsIdentity = new WindowsIdentity(accessTokenPointer);
                        return windowsIdentity.Impersonate();
                    }
                    finally
                    {
                        CloseHandle(accessTokenPointer);
                    }
                }

                return null;
            }
            return null;
        }

        /// <summary>
        /// Impersonates the administrator that with which ADOM was initialy started.
        /// Calls to this function are valid only when ADOM is in Client-Server mode
        /// </summary>
        public static WindowsImpersonationContext ImpersonateAdmin()
        {
            Credentials adminCredentials = AdminCredentialsStash.Credentials;
            if (!string.IsNullOrEmpty(adminCredentials.UserName))
            {
                var impersonationContext = Impersonate(adminCredentials);
                if (impersonationContext == null)
                {
                    // this happens if admin credentials are invalid for some reason
                    // perhaps the use changed the password for the starting user
                    // after ADOM started
                    LogHelper.LogUserNotification("Failed to log in using the administrator credentials");

                    LogHelper.LogForTestingPurposes("User : " + adminCredentials.UserName + " user domain : " + adminCredentials.Domain +" !!!!");
                }

                return impersonationContext;
            }
            else
            {
                LogHelper.LogVerboseInformation("Admin credentials are not provided!" +
                    "The running context will be used instead."
                    );
                return null;
            }
        }
    }
}
