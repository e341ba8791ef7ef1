/*
 * Wraps netapi32 calls to rename the computer in its domain, join a domain, change an account
 * password and read the joined domain name. Each operation is a static method that takes
 * credentials explicitly. An instance stores one Credentials object and its overloads forward to
 * the static versions with it. Failures come back as false, an error enum value or an empty string
 * rather than as exceptions.
 */
using System;
using System.Runtime.InteropServices;
using Telsavex.ADOM.Common.Communication.CommonTypes;

namespace Telsavex.ADOM.Common.Helpers
{
    public class WinApiNetworkHelper
    {
        [Flags]
        public enum JoinOptions
        {
            NETSETUP_JOIN_DOMAIN = 0x00000001, // Join a domain
            NETSETUP_ACCT_CREATE = 0x00000002, // Create the domain account.
            NETSETUP_ACCT_DELETE = 0x00000004, // Delete the domain account.
            NETSETUP_WIN9X_UPGRADE = 0x00000010, // Join previously joined Win9x machine, overriding check (obsolete).
            NETSETUP_DOMAIN_JOIN_IF_JOINED = 0x00000020, // Join the domain, even if the given machine is already domain-joined.
            NETSETUP_JOIN_UNSECURE = 0x00000040, // Join the domain as an unsecure operation.
            NETSETUP_MACHINE_PWD_PASSED = 0x00000080, // The machine password has already been generated.
            NETSETUP_DEFER_SPN_SET = 0x10000000  // defer SPN setting to offline join
        }

        /// <summary>
        /// Same value as JoinOptions.NETSETUP_ACCT_CREATE, typed as uint to match the rename call's
        /// option parameter.
        /// </summary>
        private const uint NETSETUP_ACCT_CREATE = 0x00000002;

        public enum NetJoinStatus
        {
            NetSetupUnknownStatus = 0,
            NetSetupUnjoined,
            NetSetupWorkgroupName,
            NetSetupDomainName
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int NetRenameMachineInDomain(
            [In] string lpServer,
            [In] string lpNewMachineName,
            [In] string lpAccount,
            [In] string lpPassword,
            [In] uint fRenameOptions);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetJoinDomain(
            [In] string lpServer,
            [In] string lpDomain,
            [In] string lpAccountOU,
            [In] string lpAccount,
            [In] string lpPassword,
            [In] JoinOptions NameType);

         [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
         private static extern uint NetUserChangePassword(
            [MarshalAs(UnmanagedType.LPWStr)] 
            string domainname,
            [MarshalAs(UnmanagedType.LPWStr)] 
            string username,
            [MarshalAs(UnmanagedType.LPWStr)] 
            string oldpassword,
            [MarshalAs(UnmanagedType.LPWStr)] 
            string newpassword);


         [DllImport("Netapi32.dll")]
         private static extern int NetApiBufferFree(IntPtr Buffer);

        [DllImport("Netapi32.dll", EntryPoint = "NetGetJoinInformation", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int NetGetJoinInformation(
              string server,
              out IntPtr domain,
              out NetJoinStatus status
            );

        /// <summary>
        /// Credentials used by the instance overloads, passed unchanged to the static methods.
        /// </summary>
        private readonly Credentials credentials;
        public WinApiNetworkHelper(Credentials credentials)
        {
            this.credentials = credentials;
        }

        /// <summary>
        /// A null server means the local computer is renamed. The account is passed
        /// domain-qualified, and NETSETUP_ACCT_CREATE asks for the domain computer account to be
        /// renamed as well. Zero is success; any other code is logged and gives false.
        /// </summary>
        public static bool RenameMachineInDomain(Credentials credentials, String newName)
        {
            var err = NetRenameMachineInDomain(null, newName, credentials.DomainQualifiedUserName, credentials.Password, NETSETUP_ACCT_CREATE);
            if (err == 0)
            {
                return true;
            }

            LogHelper.LogWarning("Machine Rename failed!! Error code is : " + err);
            return false;
        }

        public bool RenameMachineInDomain(String newName)
        {
            return RenameMachineInDomain(credentials, newName);
        }

        /// <summary>
        /// Passes the plain UserName rather than the domain-qualified one, with a null domain name.
        /// A returned code that matches a ChangePasswordError member is returned as that member;
        /// any other code is logged and mapped to Unknown.
        /// </summary>
        public static ChangePasswordError ChangeAccountPassword(Credentials oldCredentials, String newPassword)
        {
            var err = NetUserChangePassword(null, oldCredentials.UserName, oldCredentials.Password, newPassword);

            if (Enum.IsDefined(typeof(ChangePasswordError), err))
            {
                return (ChangePasswordError)err;

            }

            LogHelper.LogWarning("Unable to change password! Unknown error code returned : " + err);
            return ChangePasswordError.Unknown;
        }


        /// <summary>
        /// Joins the local machine (null server) with no OU given. It creates the computer account
        /// and allows the join even when the machine is already domain-joined. Zero is success;
        /// anything else is logged together with the domain name and gives false.
        /// </summary>
        public static bool JoinDomain(Credentials credentials, string domainToJoin)
        {

            var err = NetJoinDomain(
                null,
                domainToJoin,
                null,
                credentials.DomainQualifiedUserName,
                credentials.Password,
                JoinOptions.NETSETUP_JOIN_DOMAIN | JoinOptions.NETSETUP_ACCT_CREATE | JoinOptions.NETSETUP_DOMAIN_JOIN_IF_JOINED);
           
            if (err == 0)
            {
                return true;
            }

            LogHelper.LogWarning("Join Domain failed!! DomainName to join is : " + domainToJoin + ".Error code is : " + err);
            return false;
            
        }

        public bool JoinDomain(String domainToJoin)
        {
            return JoinDomain(credentials, domainToJoin);
        }

        /// <summary>
        /// Asks the local machine for its join information.
        /// </summary>
        public static string GetJoinedDomain()
        {
            string domain = null;
            var pDomain = IntPtr.Zero;
            try
            {
                NetJoinStatus status;
                var apiResult = NetGetJoinInformation(null, out pDomain, out status);
                // The name is read only when the call succeeds and the status is
                // NetSetupDomainName, so a workgroup name is never returned.
                if (apiResult == 0) 
                {
                    if (status == NetJoinStatus.NetSetupDomainName)
                    {
                        domain = Marshal.PtrToStringAuto(pDomain);
                    }
                }
            }
            finally
            {
                // The API allocates the name buffer, so it is freed whenever a pointer came back,
                // even if the status was not a domain or marshalling threw.
                if (pDomain != IntPtr.Zero)
                        NetApiBufferFree(pDomain);
            }

            // A failed call, an unjoined machine or a workgroup all end here, giving an empty
            // string and never null.
            if (domain == null)
            {
                domain = "";
            }

            return domain;
        }
    }
}
