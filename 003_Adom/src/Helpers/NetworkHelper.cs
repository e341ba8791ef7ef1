/*
 * Answers network questions about the local machine. IsInDomain uses WMI (through
 * WmiNetworkManager) to read the machine's domain role and name, and translates a short domain
 * name to its full name through the Winlogon domain cache in the registry. Reachability is an ICMP
 * ping, DNS flushing runs ipconfig through CommandLineUtility, and downloads use WebClient. Most
 * failures are logged and reported as false.
 */
using System;
using System.Net;
using System.Net.Mail;

using Microsoft.Win32;

using Telsavex.ADOM.Common.WMI;
using System.DirectoryServices.ActiveDirectory;

namespace Telsavex.ADOM.Common.Helpers
{
    public static class NetworkHelper
    {
        private const string DOMAIN_CACHE_REGISTRY_PATH = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon\DomainCache\";

        private static bool IsPingSuccessful(string pingCommandOutput)
        {
            return pingCommandOutput.Contains("Reply from");
        }

        /// <summary>
        /// Workgroup machines always get false. Otherwise the name from WMI is compared without
        /// case, both as-is and after lookup in the domain cache. For example, WMI "CORP" with a
        /// cache entry mapping to "corp.example.com" matches either argument. A null role or any
        /// exception gives false.
        /// </summary>
        public static bool IsInDomain(string domain)
        {
            try
            {
                WmiNetworkManager nwm = new WmiNetworkManager();
                // "." asks WMI about the local computer.
                var role = nwm.GetComputerDomainRole(".");
                if (role != null)
                {
                    if (role == DomainRole.StandaloneWorkstation
                        || role == DomainRole.StandAloneServer)
                    {
                        // this machine is a member of a workgroup
                        return false;
                    }

                    string domainOrWorkgroupName = nwm.GetDomainOrWorkgroupName(".");
                    if (string.Compare(domainOrWorkgroupName, domain, true) == 0 || string.Compare(GetFullyQualifiedDomainName(domainOrWorkgroupName), domain, true) == 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception exc)
            {
                LogHelper.LogError(exc);
            }
            return false;
        }

        /// <summary>
        /// Returns the string stored under a value named after the given name in the domain cache
        /// key, or null when the key or value is absent.
        /// </summary>
        private static string GetFullyQualifiedDomainName(string netBiosDomainName)
        {
            // The braceless using covers the if that follows, so the key is disposed after the
            // read.
            using (RegistryKey domainCache = Registry.LocalMachine.OpenSubKey(DOMAIN_CACHE_REGISTRY_PATH))
            if (domainCache != null)
            {
                return (string)domainCache.GetValue(netBiosDomainName);
            }
            return null;
        }

        private static bool DetermineIsInDomainViaEnviromentVariables(string domainName)
        {
            string userDomain = Environment.GetEnvironmentVariable("USERDOMAIN");
            string userFqnDomain = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
            return string.Compare(userDomain, domainName, ignoreCase: true) == 0 || string.Compare(userFqnDomain, domainName, ignoreCase: true) == 0;
        }

        private static bool DetermineIsInDomainViaAD(string domainName)
        {
            try
            {
                Domain currentDomain = Domain.GetComputerDomain();
                if (currentDomain != null)
                {
                    return string.Compare(currentDomain.Name, domainName, ignoreCase: true) == 0;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                LogHelper.LogError(exc);
                return false;
            }
        }

        /// <summary>
        /// True only when an ICMP echo to the given name succeeds; name resolution or ping failures
        /// give false.
        /// </summary>
        public static bool IsDomainInReach(string domain)
        {
            WmiNetworkManager nwm = new WmiNetworkManager();
            return nwm.PingMachine(domain);
        }

        /// <summary>
        /// Resolves this machine's own host name through DNS; the list can mix IPv4 and IPv6
        /// addresses.
        /// </summary>
        public static IPAddress[] GetLocalIpAddresses()
        {
            string machineName = Dns.GetHostName();
            IPHostEntry thisMachine = Dns.GetHostEntry(machineName);
            return thisMachine.AddressList;
        }

        public static bool FlushDnsCache()
        {
            // Uses RunSilently's two-minute default; success requires the tool's output to contain
            // the phrase checked below.
            return CommandLineUtility.RunSilently("ipconfig", "/flushdns", IsDnsFlushSuccessful);
        }

        private static bool IsDnsFlushSuccessful(string output)
        {
            return output.Contains("Successfully flushed");
        }

        /// <summary>
        /// Downloads a file from the web to the local specified distination location
        /// </summary>
        /// <param name="source">source fully qualified file name</param>
        /// <param name="destinationLocation">local location where to download the file. if location already exists file will be overwritten</param>
        /// <returns>true if file was succesfully downloaded</returns>
        public static bool DownloadFile(string source, string destinationLocation)
        {
            // Missing arguments throw instead of returning false, unlike the other failure paths.
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(destinationLocation))
            {
                throw new ArgumentException("Both the source and the destination need to be provided");
            }

            // Variables such as %TEMP% in the destination are expanded first, e.g.
            // "%TEMP%\setup.exe" becomes a full path under the temp folder.
            destinationLocation = Environment.ExpandEnvironmentVariables(destinationLocation);

            using (WebClient webClient = new WebClient())
            try
            {
                webClient.DownloadFile(source, destinationLocation);
                return true;
            }
            catch (WebException exc)
            {
                // HTTP 404 is logged as a warning, other HTTP statuses as errors with the code; a
                // WebException without an HTTP response is logged as is. Exception types not
                // caught here reach the caller.
                HttpWebResponse response = exc.Response as HttpWebResponse;
                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        LogHelper.LogWarning("The source location : " + source + " does not exist!Thre resource cannot be found");
                        return false;
                    }
                    else
                    {
                        LogHelper.LogError(exc, "Downloading a file from " + source + "was not successful. The status code returned is : " + response.StatusCode);
                        return false;
                    }
                }
                else
                {
                    LogHelper.LogError(exc);
                    return false;
                }
            }
            catch (NotSupportedException exc)
            {
                LogHelper.LogError(exc);
                return false;
            }
        }
    }
}
