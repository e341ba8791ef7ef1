/*
 * License kinds; Invalid is zero, Domain aliases DomainWide.
 */
namespace Telsavex.ADOM.Common.Helpers.Security
{
    public enum LicenseType
    {
        Invalid = 0,
        DomainWide = 1,
        Machine = 2,
        User = 3,
        Demo = 4,

        Domain = DomainWide,
    }
}
