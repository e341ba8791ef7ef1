/*
 * Gives code outside the form static entry points for tray notifications, forwarding
 * loading-animation, balloon and password-expiry calls to the MainForm held in the static
 * property. That property must be set before any call, since every method reaches the form through
 * it and the field starts out null.
 */
using System;
using System.Windows.Forms;
using Telsavex.Adom.ControlApp.Controls;
using Telsavex.ADOM.Common;

namespace Telsavex.Adom.ControlApp.Helpers
{
    internal static class UserNotificationHelper
    {
        /// <summary>
        /// Has the same signature as MainForm.NotifyPasswordExpiration, so Invoke can wrap that
        /// method and pass its one argument.
        /// </summary>
        delegate void NotifyPasswordExpirationDelegate(TimeSpan userPasswordExpirationMaximumNotifieblePeriod);

        public static void StartLoadingAnimation()
        {            
            MainForm.StartLoadingAnimation();
        }

        public static void StopLoadingAnimation()
        {            
            MainForm.StopLoadingAnimation();
        }

        public static void ShowMessage(ToolTipMessage message)
        {
            MainForm.ShowMessage(message);
        }

        /// <summary>
        /// Informs the user if his password is about to expire.
        /// </summary>
        internal static void NotifyPasswordExpiration(TimeSpan userPasswordExpirationMaximumNotifieblePeriod)
        {
            // Invoke runs the form's method on its UI thread and waits for it to finish; on that
            // thread the method is called directly.
            if (MainForm.InvokeRequired)
            {
                MainForm.Invoke(new UserNotificationHelper.NotifyPasswordExpirationDelegate(MainForm.NotifyPasswordExpiration), userPasswordExpirationMaximumNotifieblePeriod);
                return;
            }
            MainForm.NotifyPasswordExpiration(userPasswordExpirationMaximumNotifieblePeriod);
        }

        /// <summary>
        /// Tells the user that the program is not operational due to the service being unavailable
        /// </summary>
        public static void NotifyServiceUnavailable()
        {
            UserNotificationHelper.ShowMessage(new ToolTipMessage("Service is not available", "TELSAVEX Object Manager 2009 service is not running. The client application cannot function correctly without it!", ToolTipIcon.Error));
        }

        public static void NotifyPasswordNeedsToBeChanged()
        {
            // The settings choose between a message box and a warning balloon; the lambda given to
            // the balloon message opens the change-password dialog.
            if (SettingsManager.UserInterface.PasswordNeedsToBeChangedNotification.ShowMessageBox)
            {
                Telsavex.ADOM.ControlApp.Helpers.Misc.ShowMessage(SettingsManager.UserInterface.PasswordNeedsToBeChangedNotification.MessageBody, SettingsManager.UserInterface.PasswordNeedsToBeChangedNotification.MessageTitle);
            }
            else
            {
                UserNotificationHelper.ShowMessage(new ToolTipMessage(SettingsManager.UserInterface.PasswordNeedsToBeChangedNotification.MessageTitle, SettingsManager.UserInterface.PasswordNeedsToBeChangedNotification.MessageBody, ToolTipIcon.Warning, () => DialogFormsManager.ShowChangePasswordDialog()));
            }
        }

        public static MainForm MainForm
        {
            set { UserNotificationHelper.mainForm = value; }
            get { return UserNotificationHelper.mainForm; }
        }

        private static MainForm mainForm;
    }
}
