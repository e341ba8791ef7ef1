/*
 * A machine's domain role as numbers 0 to 5; StandaloneWorkstation is an alias sharing 0.
 */
using System.Management;

namespace Telsavex.ADOM.Common.WMI
{
    #region Constants
    public enum DomainRole : ushort
    {
        StandAloneWorkstation = 0,
        StandaloneWorkstation = StandAloneWorkstation,
        MemberWorkstation = 1,
        StandAloneServer = 2,
        MemberServer = 3,
        BackupDomainController = 4,
        PrimaryDomainController = 5
    }
    #endregion
}
