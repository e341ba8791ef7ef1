/*
 * Base for WMI managers: it holds the ConnectionOptions that derived classes pass when they build
 * ManagementScope objects, plus a ready-made scope for the local machine.
 */
using System;
using System.Management;

namespace Telsavex.ADOM.Common.WMI
{
    public class WmiManagerBase
    {
        public const string CURRENT_COMPUTER_NAME_REPLACEMENT_STRING = @".";
        /// <summary>
        /// ROOT_PATH is a const, so it is available to this initializer; the "." name yields the
        /// local machine's root\cimv2 path.
        /// </summary>
        protected ManagementScope thisMachineManagementScope = new ManagementScope(new ManagementPath(String.Format(ROOT_PATH, CURRENT_COMPUTER_NAME_REPLACEMENT_STRING)));
        protected const string ROOT_PATH = "\\\\{0}\\root\\cimv2";

        protected ConnectionOptions connectionOptions;

        public WmiManagerBase(ConnectionOptions connectionOptions)
        {
            this.connectionOptions = connectionOptions;
        }

        /// <summary>
        /// Leaves the options null, so no explicit username or password is supplied.
        /// </summary>
        public WmiManagerBase()
            : this(null)
        {
        }

        /// <summary>
        /// Builds options that carry only a username and password; every other setting keeps its
        /// ConnectionOptions default.
        /// </summary>
        public WmiManagerBase(String userName, String password)
        {
            this.connectionOptions = new ConnectionOptions();
            this.connectionOptions.Password = password;
            this.connectionOptions.Username = userName;
        }
    }

}
