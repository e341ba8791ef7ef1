/*
 * Abstract callback contract whose implementations receive events about domain membership,
 * required restarts, account expiry, password and disabled-account state, machine unlock,
 * suspension, group policy refresh and download-and-run task progress. Because it derives from
 * MarshalByRefObject, callers in another application domain hold a proxy, and each call runs on
 * the implementation in its own domain.
 */
using System;
using Telsavex.ADOM.Common.Communication.CommonTypes;

namespace Telsavex.ADOM.Common.Communication
{
    public abstract class Notifier : MarshalByRefObject
    {
        public  abstract  void BackInUserDomainNotification();
        public abstract void BackInMachineDomainNotification();
        public abstract void RestartRequiredNotification();
        public abstract void UserAccountExpirePeriodExtended(TimeSpan extentionPeriod);
        public abstract void MachineUnlocked();
        public abstract void SuspendedStateChanged(bool suspend);

        public abstract void NotifyTaskDownloadComplete(DownloadAndRunTaskInfo task, DownloadAndRunTaskError status);
        public abstract void NotifyTaskDownloadStarted(DownloadAndRunTaskInfo task);
        public abstract void NotifyTaskRunComplete(DownloadAndRunTaskInfo task, DownloadAndRunTaskError status);
        public abstract void NotifyTaskRunStarted(DownloadAndRunTaskInfo task);
        public abstract void GroupPolicyRefreshed();
        public abstract void NotifyUserAccountDisabled(string userName, string userDomain);
        public abstract void NotifyUserMustChangePassword(string userName, string userDomain);

        /// <summary>
        /// Returns true and does nothing else, so a caller can check that the object, or the proxy
        /// to it, still answers; derived classes may override it.
        /// </summary>
        public virtual bool Ping()  
        {
            return true;
        }

    }
}
