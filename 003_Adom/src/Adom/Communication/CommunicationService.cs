#define ENABLE_LOG

using System;
using System.Collections.Generic;
using Telsavex.Adom.Common.Basic.Diagnostics;
using System.DirectoryServices;
using Telsavex.ADOM.Common.Ad;
using Telsavex.ADOM.Common.Helpers;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Helpers.Security;
using Telsavex.ADOM.Common.WMI;

#if !DESKTOP
using Telsavex.ADOM.Common.Helpers.IO;
using Telsavex.ADOM.Common.WorkerThreads;
using Telsavex.ADOM.Common.WorkerThreadInfos;
using Telsavex.ADOM.Common.Exceptions;
using Telsavex.ADOM.Common.Communication.CommonTypes;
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
