/*
 * Queries machine information, mostly through WMI's Win32_ComputerSystem class. The scope and
 * connection options come from WmiManagerBase, and options are applied only when present. Role and
 * domain lookups read the first instance returned and give null, with a log entry, when nothing
 * usable comes back or an exception occurs. Reachability is a plain ICMP ping, and the machine
 * name comes from the environment rather than WMI.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Telsavex.ADOM.Common.WMI
{
    public class WmiNetworkManager : WmiManagerBase
    {
        /// <summary>
        /// The user name and password are only forwarded to WmiManagerBase.
        /// </summary>
        public WmiNetworkManager(string userName, string password)
            : base(userName, password)
        {
        }

        public WmiNetworkManager()
            : base()
        { }

        public string GetComputerName()
        {
            // Local NetBIOS name, whatever computer other methods are pointed at.
            return Environment.MachineName;
        }

        /// <summary>
        /// this info is for the currently logged in user on "this" machine
        /// </summary>
        public string GetCurrentLoggedInDomainQualifiedUserName()
        {
            // Uses the base class's local scope; exceptions here are not caught, unlike the other
            // queries.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(thisMachineManagementScope, new ObjectQuery("Select UserName from Win32_ComputerSystem")))
            using (ManagementObjectCollection col = searcher.Get())
            {
                foreach (ManagementObject o in col)
                {
                    // Returns the first instance's value, which can itself be null; no instance at
                    // all gives null below.
                    return (string)o["UserName"];
                }
            }
            return null;
        }

        /// <returns>returns null if anything goes wrong</returns>
        public DomainRole? GetComputerDomainRole(string computerName)
        {
            try
            {
                // The computer name is formatted into the base class's ROOT_PATH, and stored
                // credentials are applied only when set.
                ManagementScope scope = new ManagementScope(string.Format(ROOT_PATH, computerName));
                if (connectionOptions != null)
                {
                    scope.Options = connectionOptions;
                }

                var mcQuery = new ObjectQuery("Select DomainRole from Win32_ComputerSystem");
                using (ManagementObjectSearcher mcObj = new ManagementObjectSearcher(scope, mcQuery))
                using (ManagementObjectCollection mcReturnObj = mcObj.Get())
                {
                    foreach (ManagementObject o in mcReturnObj)
                    {
                        // Instances with no value or a number outside DomainRole are skipped; if
                        // none qualifies, the method logs and returns null.
                        if (o["DomainRole"] != null && Enum.IsDefined(typeof(DomainRole), o["DomainRole"]))
                        {
                            DomainRole role = (DomainRole)o["DomainRole"];
                            return role;
                        }
                    }
                }

                LogHelper.LogVerboseInformation("Domain role was not acquired successfully.");
                return null;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
                return null;
            }
        }

        /// <returns>
        /// null in case it fails
        /// the name of debain or woorkgroup in case of success
        /// </returns>
        public string GetDomainOrWorkgroupName(string computerName)
        {
            try
            {
                // http://social.msdn.microsoft.com/Forums/en-US/winformssetup/thread/676f8522-c757-4ea3-8e53-754e003aa5d4/
                ManagementScope scope = new ManagementScope(string.Format(ROOT_PATH, computerName));
                if (connectionOptions != null)
                {
                    scope.Options = connectionOptions;
                }
                // alternative http://msdn.microsoft.com/en-us/library/system.directoryservices.activedirectory.domain.getdomain.aspx
                var mcQuery = new ObjectQuery("Select Domain from Win32_ComputerSystem");
                using (ManagementObjectSearcher mcObj = new ManagementObjectSearcher(scope, mcQuery))
                using (ManagementObjectCollection mcReturnObj = mcObj.Get())
                {
                    foreach (ManagementObject o in mcReturnObj)
                    {
                        // Only the first instance is read, even when its Domain value is null.
                        return (string)o["Domain"];
                    }
                }

                LogHelper.LogVerboseInformation("Domain Or Workgroup name was not acquired successfully.");
                return null;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
                return null;
            }
        }

        public bool PingMachine(string nameOrAddress)
        {
            try
            {
                Ping ping = new Ping();
                PingReply reply = ping.Send(nameOrAddress);
                // Any status other than Success, such as a timeout, returns false without an
                // exception.
                return reply.Status == IPStatus.Success;
            }
            catch (PingException pingException)
            {
                if (pingException.InnerException != null && pingException.InnerException is SocketException)
                {
                    SocketException socketException = (SocketException)pingException.InnerException;
                    // The code treats socket error 11001 as the host simply not being reachable
                    // and does not log it; other socket errors are logged.
                    if (socketException.ErrorCode != 11001) // this means that the host is not accessible
                    {
                        LogHelper.LogError(pingException);
                    }
                }
                else
                {
                    LogHelper.LogError(pingException);
                }
                return false;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <returns>
        /// null in case there is a problem with getting the needed data
        /// the computer domain otherwise
        /// </returns>
        public string GetComputerDomain(string computerName)
        {
            try
            {
                // Builds the path directly, e.g. "srv01" gives \\srv01\root\cimv2, and passes
                // connectionOptions even when it is null.
                ManagementScope Scope = new ManagementScope("\\\\" + computerName + "\\root\\cimv2", connectionOptions);
                using (ManagementObjectSearcher mcSearcher = new ManagementObjectSearcher(Scope, new ObjectQuery("SELECT Domain FROM Win32_ComputerSystem")))
                {
                    using (ManagementObjectCollection mcCollection = mcSearcher.Get())
                    {
                        foreach (ManagementObject mcObject in mcCollection)
                        {
                            // Instances with a null Domain are skipped, and the search moves on to
                            // the next one.
                            if (mcObject["Domain"] != null)
                            {
                                return Convert.ToString(mcObject["Domain"]);
                            }
                        }
                    }
                }

                LogHelper.LogVerboseInformation("Computer Domain was not acquired successfully.");
                return null;
            }
            catch (Exception exc)
            {
                LogHelper.LogError(exc, "Computer Domain type cannot be determined");
                return null;
            }
        }
    }
}
