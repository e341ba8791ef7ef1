#define ENABLE_LOG

using System;
using System.Collections.Generic;
using System.DirectoryServices;
using Telsavex.ADOM.Common.Helpers;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Helpers.Security;
using Telsavex.ADOM.Common.WMI;

using Telsavex.ADOM.Common.Communication.CommonTypes;
#if !DESKTOP
using System.Net.Sockets;
#endif

namespace Telsavex.ADOM.Common.Communication
{
    public interface ICommunicationService
    {
        bool RefreshGroupPolicy();
        QueryResult<PasswordExpiryInformation> GetUserPasswordExpirationTime(string samAccountUserName, string userDomain);
        QueryResult<DateTime?> GetUserAccountExpirationTime(string samAccountUserName, string userDomain);
        QueryResult<PasswordPolicyInformation> GetPasswordPolicyInformation(string domain);
        bool IsInExpectedDomain();
        string GetLogonScript(string userName, string userDomain);
        void InitGlobalData(string userName, string userDomain);
        void NotifyLogonScriptRunSuccessfully();

        bool ChangeActivationKey(string newActivationKey);

        List<DownloadAndRunTaskInfo> GetUserNotifiableDownloadAndRunTasksAndExecuteNonUserNotifiable();
        DownloadAndRunTaskError ExecuteTaskDownload(string taskID);
        DownloadAndRunTaskError ExecuteTaskRun(string taskID);
        DownloadAndRunTaskError ExecuteTaskDelete(string taskID);

        bool Ping();
    }
}
