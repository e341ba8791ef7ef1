/*
 * Decides whether the product may run, from the license decoded out of the configured activation
 * key. Domain, machine and user licenses compare the licensed data with the caller's machine
 * domain, full machine name or user name, ignoring case. Demo and undecodable keys are allowed
 * while the 30-day period counted from the install date lasts.
 */
using System;

using static Telsavex.ADOM.Common.SettingsManager;

namespace Telsavex.ADOM.Common.Helpers.Security
{
    public static class ActivationManager
    {
        private const int DEMO_PERIOD_DAYS = 30;

        public static bool IsLicenseCorrect(string machineName, string machineDomain, string userName)
        {
            // The key is decoded again on every call, so a changed setting takes effect at once.
            LicenseInformation licenseInformation = new LicenseInformation(General.ActivationKey);

            switch (licenseInformation.LicenseType)
            {
                case LicenseType.DomainWide:
                    // Suffix match: a license for "corp.com" accepts the domain "eu.corp.com".
                    return machineDomain.EndsWith(licenseInformation.Data, StringComparison.InvariantCultureIgnoreCase);
                case LicenseType.Machine:
                    if (!string.IsNullOrEmpty(machineName) && !string.IsNullOrEmpty(machineDomain))
                    {
                        // For example, "pc01" and "corp.com" give "pc01.corp.com", which must
                        // equal the licensed data exactly; an empty name or domain fails.
                        string fullMachineName = machineName + '.' + machineDomain;
                        return fullMachineName.Equals(licenseInformation.Data, StringComparison.InvariantCultureIgnoreCase);
                    }
                    else
                    {
                        return false;
                    }
                case LicenseType.User:
                    return !string.IsNullOrEmpty(userName) && userName.Equals(licenseInformation.Data, StringComparison.InvariantCultureIgnoreCase);
                // An undecodable key gets the same time-limited treatment as a demo key.
                case LicenseType.Invalid:
                    // this might happen if the user manually altered his key
                    // or if a problem appeared during the db extract of resolving phase
                    LogHelper.LogVerboseInformation("A problem appeared during activation key resolve phase");
                    // fall through to the demo treatment
                    return !IsDemoPeriodExpired();
                case LicenseType.Demo:
                    return !IsDemoPeriodExpired();
                default:
                    LogHelper.Trace("Invalid case for license type!");
                    return false;
            }
        }

        public static bool NeedValidActivationKey()
        {
            LicenseInformation licenseInformation = new LicenseInformation(General.ActivationKey);
            // True for demo and invalid keys, the cases that run only on the demo period.
            return licenseInformation.LicenseType == LicenseType.Demo || licenseInformation.LicenseType == LicenseType.Invalid;
        }

        private static bool IsDemoPeriodExpired()
        {
            return GetDemoPeriodDaysLeft() < 0;
        }

        /// <returns>a negative number if the demo is expired, the number of days left if the demo is not expired</returns>
        public static int GetDemoPeriodDaysLeft()
        {
            DateTime? installTime = LicenseInformation.GetInstallDate();
            if (installTime != null)
            {
                // TimeSpan.Days truncates toward zero: 19.5 days left gives 19, and half a day
                // past the end gives 0, not negative, so expiry is reported once at least a full
                // day has passed. A missing install date returns -1, which counts as expired.
                return (installTime.Value.AddDays(DEMO_PERIOD_DAYS) - DateTime.Now).Days;
            }
            return -1;
        }
    }
}
