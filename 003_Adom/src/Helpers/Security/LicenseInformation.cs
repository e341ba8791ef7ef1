/*
 * Turns an encrypted license key into a license type plus an extra data string, and decrypts the
 * stored install date. Both use CryptoHelper.DecryptString with the same class-level key, and the
 * install date is read from SettingsManager.General.
 */
using System;

namespace Telsavex.ADOM.Common.Helpers.Security
{
    public class LicenseInformation
    {
        private const string ACTIVATION_KEY = "ACTIVATION_KEY_PLACEHOLDER";

        public LicenseType LicenseType;
        public string Data;

        /// <summary>
        /// A null or empty key gives Demo with null Data. Otherwise the first character of the
        /// decrypted text is parsed as a LicenseType name or number, and the rest becomes Data. Any
        /// exception gives Invalid with null Data, including a decryption failure, an empty
        /// decrypted string or an unparsable first character.
        /// </summary>
        public LicenseInformation(string licenseKey)
        {
            if (!string.IsNullOrEmpty(licenseKey))
            {
                try
                {
                    var data = CryptoHelper.DecryptString(licenseKey, LicenseInformation.ACTIVATION_KEY);

                    LicenseType = (LicenseType)Enum.Parse(typeof(LicenseType), data[0].ToString());
                    Data = data.Substring(1);

                }
                catch (Exception)
                {
                    LicenseType = LicenseType.Invalid;
                    Data = null;
                }
            }
            else
            {
                LicenseType = LicenseType.Demo;
                Data = null;
            }
        }

        /// <summary>
        /// Parses the decrypted setting as a Windows file time. A missing setting or non-numeric
        /// text returns null; decryption errors are not caught here.
        /// </summary>
        internal static DateTime? GetInstallDate()
        {
            if (string.IsNullOrEmpty(SettingsManager.General.InstallDate))
            {
                return null;
            }
            var dataStr = CryptoHelper.DecryptString(SettingsManager.General.InstallDate, ACTIVATION_KEY);
            long result;
            var parsed = Int64.TryParse(dataStr, out result);
            if (parsed)
            {
                return DateTime.FromFileTime(result);
            }
            return null;
        }
    }
}
