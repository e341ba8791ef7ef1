/*
 * Serializable pair of a password expiry status and an optional expiry date; ExpireDate may be
 * null.
 */
using System;

namespace Telsavex.ADOM.Common.Communication.CommonTypes
{
    [Serializable]
    public class PasswordExpiryInformation
    {
        public PasswordExpiryStatus ExpiryStatus;
        public DateTime? ExpireDate;

        public PasswordExpiryInformation(PasswordExpiryStatus status, DateTime? expireDate)
        {
            ExpiryStatus = status;
            ExpireDate = expireDate;
        }
    }
}
