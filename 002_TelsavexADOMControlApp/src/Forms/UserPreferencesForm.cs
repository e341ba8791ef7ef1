/*
 * Shows a tabbed preferences dialog that loads a PreferencesSettings object when the form loads
 * and copies its values into the checkboxes and the period control. On OK or Apply it copies the
 * values back and calls Save. The password expiration period doubles as the Always Notify flag: a
 * stored period of zero or less means always notify. SettingsSaved is raised only after Save
 * returns true, so listeners react only to preferences that were written. Cancel closes without
 * saving.
 */
using System;
using System.Windows.Forms;

using Telsavex.Adom.ControlApp.Settings;

using Telsavex.ADOM.ControlApp.Helpers;
using Telsavex.ADOM.Common;
using Telsavex.Adom.ControlApp.Controls;

namespace Telsavex.Adom.ControlApp.Forms
{
    partial class UserPreferencesForm : AdomForm
    {
        /// <summary>
        /// Created in the Load handler, so it stays null until the form has loaded; DisplaySettings
        /// and SaveSettings both depend on that.
        /// </summary>
        protected PreferencesSettings settings;

        public UserPreferencesForm()
        {
            InitializeComponent();
            // Settings are read on Load, after InitializeComponent has built the controls that
            // DisplaySettings writes into.
            this.Load += new EventHandler(UserPreferencesForm_Load);
        }

        void UserPreferencesForm_Load(object sender, EventArgs e)
        {
            settings = new PreferencesSettings();
            this.DisplaySettings();
        }

        /// <summary>
        /// The designer's Dispose sets this to null, dropping every subscriber when the form is
        /// disposed.
        /// </summary>
        public event EventHandler SettingsSaved;

        protected void OnSettingsSaved()
        {
            if (SettingsSaved != null)
            {
                this.SettingsSaved(this, EventArgs.Empty);
            }
        }

        void DisplaySettings()
        {
            this.chkDisplayCloseButton.Checked = settings.ShowCloseButton;
            this.chkShowAccountNotification.Checked = settings.ShowAccountExpirationNotification;
            this.chkShowPasswordNotification.Checked = settings.ShowPasswordExpirationNotification;
            this.chkShowImminentNotificationOnly.Checked = settings.ShowImminentNotificationOnly;
            // A period of zero or less is the stored form of Always Notify. For example, a stored
            // 0 checks the box, whose CheckedChanged handler disables the period control. The
            // control is filled with the SettingsManager default so that unchecking the box shows
            // a value.
            if (settings.UserPasswordExpirationMaximumNotifieblePeriod > TimeSpan.Zero)
            {
                this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.Value = settings.UserPasswordExpirationMaximumNotifieblePeriod;
            }
            else
            {
                this.chkAlwaysNotify.Checked = true;
                this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.Value = SettingsManager.UserInterface.ExpirationNotification.UserPasswordExpirationMaximumNotifieblePeriod;
            }
            //
            //The Download And Run Tab
            //

            //The Download subpahse
            this.chkNotifyDownloadStarts.Checked = settings.NotifyDownloadStarted;
            this.chkNotifyDownloadFinishes.Checked = settings.NotifyDownloadFinished;
            this.chkNotifyRunStarts.Checked = settings.NotifyRunStarted;
            this.chkNotifyRunFinishes.Checked = settings.NotifyRunFinished;
            this.chkShowErrorMessages.Checked = settings.ShowErrorMessages;
            this.chkShowDownloadAndRunManagerButton.Checked = settings.ShowDownloadAndRunManagerButton;
            chkNotifyUponMachineUnlock.Checked = settings.NotifyUserOfAccountExpirationStatusUponUnlockOrSuspendResume;
        }

        bool SaveSettings()
        {

            settings.ShowCloseButton = this.chkDisplayCloseButton.Checked;
            settings.ShowAccountExpirationNotification = chkShowAccountNotification.Checked;
            settings.ShowPasswordExpirationNotification = chkShowPasswordNotification.Checked;
            settings.ShowImminentNotificationOnly = chkShowImminentNotificationOnly.Checked;
            // Always Notify is saved as TimeSpan.Zero, which DisplaySettings reads back as
            // checked; the period control's value is discarded in that case.
            if (chkAlwaysNotify.Checked)
            {
                settings.UserPasswordExpirationMaximumNotifieblePeriod = TimeSpan.Zero;
            }
            else
            {
                settings.UserPasswordExpirationMaximumNotifieblePeriod = this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.Value;
            }
            //
            //Download subphase
            //
            settings.NotifyDownloadStarted = chkNotifyDownloadStarts.Checked;
            settings.NotifyDownloadFinished = chkNotifyDownloadFinishes.Checked;
            //
            //Run subphase
            //
            settings.NotifyRunStarted = chkNotifyRunStarts.Checked;
            settings.NotifyRunFinished = chkNotifyRunFinishes.Checked;
            settings.ShowErrorMessages = this.chkShowErrorMessages.Checked;
            settings.ShowDownloadAndRunManagerButton = this.chkShowDownloadAndRunManagerButton.Checked;
            settings.NotifyUserOfAccountExpirationStatusUponUnlockOrSuspendResume = this.chkNotifyUponMachineUnlock.Checked;
            // The result of Save decides both whether the event is raised and what the caller
            // sees. On false, nothing is raised and the buttons report an error.
            bool result = settings.Save();
            if (result)
            {
                this.OnSettingsSaved();
            }
            return result;
        }


        /// <summary>
        /// Apply saves without closing the dialog, so the user can keep editing after a success
        /// message.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            if (this.SaveSettings())
            {
                Misc.ShowMessage("Preferences saved successfully!.");
            }
            else
            {
                Misc.ShowMessageBox("Preferences were not set successfully. Check the log for more information!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The dialog closes only after a successful save, so a failed write leaves the user's
            // edits on screen for another try.
            if (this.SaveSettings())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                Misc.ShowMessageBox("Preferences were not set successfully. Check the log for more information!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Keeps the period control disabled while Always Notify is checked, because SaveSettings
        /// ignores its value then.
        /// </summary>
        private void chkAlwaysNotify_CheckedChanged(object sender, EventArgs e)
        {
            timeSpanUserPasswordExpirationMaximumNotifieblePeriod.Enabled = !chkAlwaysNotify.Checked;
        }
    }
}
