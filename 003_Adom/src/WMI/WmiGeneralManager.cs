/*
 * Queries WMI on a named computer for its chassis type, using the connection options held by
 * WmiManagerBase. A scope is built on each call from the computer name, and the query reads the
 * ChassisTypes array of Win32_SystemEnclosure. Any exception is logged and treated as Desktop.
 */
using System;
using System.Management;
using Telsavex.Adom.Common.Basic.Structures;
using Telsavex.ADOM.Common.Helpers;

namespace Telsavex.ADOM.Common.WMI
{
    public class WmiGeneralManager : WmiManagerBase
    {

        public WmiGeneralManager(ConnectionOptions connectionOptions) : base(connectionOptions)
        {
        }

        public WmiGeneralManager()
        {
        }

        /// <summary>
        /// Only the first enclosure object returned is examined, and only its first array entry. A
        /// value defined in ComputerChassisType is cast directly; an empty array or an undefined
        /// value gives Unknown.
        /// </summary>
        public ComputerChassisType GetComputerChassisType(string computerName)
        {
            try
            {
                var scope = new ManagementScope(@"\\" + computerName + @"\root\cimv2", connectionOptions);

                using (var searcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT ChassisTypes FROM Win32_SystemEnclosure")))
                {
                    using (var moCollection = searcher.Get())
                    {
                        foreach (ManagementBaseObject mo in moCollection)
                        {
                            var chassisTypes = (ushort[])mo.Properties["ChassisTypes"].Value;
                            if (chassisTypes.Length > 0 && Enum.IsDefined(typeof(ComputerChassisType), chassisTypes[0]))
                            {
                                return (ComputerChassisType)chassisTypes[0];
                            }
                            return ComputerChassisType.Unknown;
                        }

                    }
                }
                // Reached only when the query returns no enclosure objects.
                return ComputerChassisType.Desktop;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, "Computer chassis type cannot be determined");
                return ComputerChassisType.Desktop;
            }
        }
    }
}
