using System;
using System.Windows.Forms;
using Telsavex.Adom.ControlApp.Controls;
using Telsavex.Adom.ControlApp.Helpers;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Helpers;
using Telsavex.ADOM.Common.Helpers.Security;

namespace Telsavex.ADOM.ControlApp.Helpers
{
    internal static class Misc
    {
        private const string MESSAGE_CAPTION = "TELSAVEX Object Manager";

        public static void ShowMessage(string text)
        {
            ShowMessage(text, MESSAGE_CAPTION);
        }

        public static void ShowMessage(string text, string caption)
        {
            ShowMessageBox(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowErrorMessage(string text)
        {
            ShowMessageBox(text, MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        /// <summary>
        /// Asks the user to restart the machine and restarts it if the user agrees
        /// </summary>
        public static void RequestRestart(string text)
        {
            if (ShowMessageBox(text, "Restart required", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                WinApiHelper.ExitWindows(WinApiHelper.WindowsExitAction.EWX_REBOOT);
            }
        }

        public static bool IsLicenseCorrect()
        {
            return ActivationManager.IsLicenseCorrect(Environment.MachineName, UserInformationHelper.GetUserDomain(), UserInformationHelper.GetUserName());
        }

        public static void ShowPasswordPolicyDialog(string domain)
        {
            DialogFormsManager.ShowPasswordPolicyDialog(domain);
        }

        /// <summary>
        /// Asks the service for the tasks that have work to do and tells the user about them; the message opens the tasks manager
        /// </summary>
        public static void CheckForNewTasksAndNotifyUser()
        {
            ICommunicationService service = CommunicationHelper.CommunicationService;
            if (service == null)
            {
                UserNotificationHelper.NotifyServiceUnavailable();
            }
            else if (service.GetUserNotifiableDownloadAndRunTasksAndExecuteNonUserNotifiable().Count > 0)
            {
                UserNotificationHelper.ShowMessage(new ToolTipMessage(SettingsManager.UserInterface.DownloadAndRun.NewTasksNotificationTitle,
                    SettingsManager.UserInterface.DownloadAndRun.NewTasksNotificationBody, ToolTipIcon.Info, DialogFormsManager.ShowDownloadAndRunTasksManagerDialog));
            }
        }
    }
}
