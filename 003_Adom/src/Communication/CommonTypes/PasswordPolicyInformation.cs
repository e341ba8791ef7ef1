/*
 * Holds a domain password policy as public readonly fields that only the two constructors set. It
 * is marked Serializable, so a value can be copied across the IPC channel inside the QueryResult
 * returned by GetPasswordPolicyInformation. The two constructors differ only in how the three
 * durations arrive.
 */
using System;
using Telsavex.ADOM.Common.Helpers;

namespace Telsavex.ADOM.Common.Communication.CommonTypes
{
    /// <summary>
    /// Password policy information retrieved from domain.
    /// </summary>
    [Serializable]
    public class PasswordPolicyInformation
    {
        public readonly PasswordPolicyProperties passwordPolicyProperties;
        public readonly UInt32 minimumPasswordLenght;
        public readonly UInt32 passwordHistoryLenght;

        public readonly TimeSpan maxPasswordAge;
        public readonly TimeSpan minPasswordAge;
        public readonly TimeSpan lockoutDuration;

        public readonly Int64 lockoutThreshold;

        /// <summary>
        /// Takes the three durations as raw Int64 values and converts each one through
        /// AdHelper.GetAbsValInterval. lockoutThreshold is stored as given, with no conversion.
        /// </summary>
        public PasswordPolicyInformation(PasswordPolicyProperties passwordPolicyProperties, UInt32 minimumPasswordLenght,
            UInt32 passwordHistoryLenght, Int64 maxPasswordAge, Int64 minPasswordAge, Int64 lockoutDuration, Int64 lockoutThreshold)
        {
            this.passwordPolicyProperties = passwordPolicyProperties;
            this.minimumPasswordLenght = minimumPasswordLenght;
            this.passwordHistoryLenght = passwordHistoryLenght;
            this.maxPasswordAge = AdHelper.GetAbsValInterval(maxPasswordAge);
            this.minPasswordAge = AdHelper.GetAbsValInterval(minPasswordAge);
            this.lockoutDuration = AdHelper.GetAbsValInterval(lockoutDuration);
            this.lockoutThreshold = lockoutThreshold;
        }

        /// <summary>
        /// Stores TimeSpan durations exactly as passed, with no AdHelper step.
        /// </summary>
        public PasswordPolicyInformation(PasswordPolicyProperties passwordPolicyProperties, UInt32 minimumPasswordLenght,
            UInt32 passwordHistoryLenght, TimeSpan maxPasswordAge, TimeSpan minPasswordAge, TimeSpan lockoutDuration, Int64 lockoutThreshold)
        {
            this.passwordPolicyProperties = passwordPolicyProperties;
            this.minimumPasswordLenght = minimumPasswordLenght;
            this.passwordHistoryLenght = passwordHistoryLenght;
            this.maxPasswordAge = maxPasswordAge;
            this.minPasswordAge = minPasswordAge;
            this.lockoutDuration = lockoutDuration;
            this.lockoutThreshold = lockoutThreshold;
        }
    }
}
