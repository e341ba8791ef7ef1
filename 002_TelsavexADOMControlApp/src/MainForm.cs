/*
 * Hidden main form that hosts the tray icon and its context menu, and wires each menu item to a
 * dialog, a notification or an action. On load it configures the menu. For domain logons it also
 * starts a background retry loop that initializes server-side data and shows password expiration
 * notifications. If the license check fails, it starts a two-minute timer that keeps warning until
 * the license becomes valid. Closing by the user only hides the form, so the application stays in
 * the tray until Application.Exit or another close reason triggers client-side cleanup.
 * ShowMessage and the loading-animation methods marshal onto the UI thread, so background code can
 * call them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Telsavex.Adom.ControlApp.Controls;
using Telsavex.Adom.ControlApp.Forms;
using Telsavex.Adom.ControlApp.Helpers;
using Telsavex.Adom.ControlApp.Properties;
using Telsavex.Adom.ControlApp.Settings;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common.Helpers;
using Telsavex.ADOM.Common.Helpers.Security;
using Telsavex.ADOM.ControlApp.Helpers;
using Timer = System.Windows.Forms.Timer;

namespace Telsavex.Adom.ControlApp
{
    public partial class MainForm : Form
    {
        #region Private Variables
        /// <summary>
        /// Set only by the background initialization loop once InitializeGlobalDataForTheServer
        /// succeeds. Setting it ends that loop.
        /// </summary>
        private bool serviceInitialized;
        private const string INVALID_LICENSE_MESSAGE = "TELSAVEX Object Manager 2009 for Microsoft® Active "+
            " Directory The license for this product is not valid.  Please enter a valid Activation Key or call support for help.";
        private const string PURCHASE_NOW_LINK = @"http://www.vendor.example/purchase/adom";
        /// <summary>
        /// Stays false with the parameterless constructor, which also skips the tray icon settings
        /// applied by the other constructor.
        /// </summary>
        private readonly bool startMinimized;
        /// <summary>
        /// Created only when the license check fails at load. It is disposed either by its own tick
        /// once the license is valid or in Dispose.
        /// </summary>
        private Timer licenceTimer;
        /// <summary>
        /// Guards userPreferencesForm through the UserPreferencesForm property.
        /// </summary>
        private readonly object userPreferencesFormLock = new object();
        private UserPreferencesForm userPreferencesForm;
        #endregion Private Variables

        #region Constructors
        public MainForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Minimizes the form and removes it from the taskbar before it is ever shown. It then
        /// applies the tray settings: custom hover text only if non-empty, the application icon,
        /// the context menu removed when the menu is disabled, and visibility from settings.
        /// </summary>
        public MainForm(bool startMinimized)
        {
            InitializeComponent();
            this.startMinimized = startMinimized;

            if (startMinimized)
            {
                ShowInTaskbar = false;
                WindowState = FormWindowState.Minimized;
            }

            if (!string.IsNullOrEmpty(SettingsManager.UserInterface.SystemTrayIconMouseOverText))
            {
                trayIcon.Text = SettingsManager.UserInterface.SystemTrayIconMouseOverText;
            }
            trayIcon.Icon = Resources.AdomIcon;
            if (!SettingsManager.UserInterface.ShowSystemTrayIconMenu)
            {
                trayIcon.ContextMenuStrip = null;
            }
            trayIcon.Visible = SettingsManager.UserInterface.ShowSystemTrayIcon;
        }
        #endregion Constructors

        #region Form Events
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Repeats the taskbar setting and hides the form, so a minimized start leaves only the
            // tray icon visible.
            if (startMinimized)
            {
                ShowInTaskbar = false;
                Hide();
            }

            SetMenuItems();

            // A local logon skips all service work: no server initialization, expiration notice or
            // license timer, only an information balloon.
            if (!UserInformationHelper.UserLoggedLocally)
            {
                InitServiceVariables();
                var userPreferences = new PreferencesSettings();

                // Runs on the UI thread during load. The notification period comes from the user's
                // preferences.
                NotifyPasswordExpiration(userPreferences.UserPasswordExpirationMaximumNotifieblePeriod);

                if (!Misc.IsLicenseCorrect())
                {
                    // 120000 ms is two minutes between license rechecks.
                    licenceTimer = new Timer { Interval = 120000 }; //2 mins
                    licenceTimer.Tick += licenceTimer_Tick;
                    licenceTimer.Start();
                }
            }
            else
            {
                ShowMessage(new ToolTipMessage("Local account used", "You are logged in using local account and TELSAVEX Object Manager 2009 will suspend its functionality", ToolTipIcon.Info));
            }

            LogHelper.LogVerboseInformation("Client started. User : " + UserInformationHelper.GetUserName() + " UserDomain : " + UserInformationHelper.GetUserDomain());
        }

        /// <summary>
        /// Recomputed at load and after preferences are saved. Purchase, register and their
        /// separator appear only while an activation key is still needed. The password, expiration
        /// and downloads items are disabled for local logons.
        /// </summary>
        private void SetMenuItems()
        {
            var requireKey = ActivationManager.NeedValidActivationKey();
            miPurchaseNow.Visible = requireKey;
            miRegister.Visible = requireKey;
            toolStripSeparator1.Visible = requireKey;

            var provider = new PreferencesSettings();
            miClose.Visible = provider.ShowCloseButton;
            toolStripSeparator3.Visible = miCheckForDownloads.Visible = provider.ShowDownloadAndRunManagerButton;
            miPreferences.Visible = SettingsManager.UserInterface.ShowPrefenrecesButton;

            miViewPasswordPolicy.Enabled =
                miChangePassword.Enabled = miCheckForDownloads.Enabled = miCheckPasswordExpiration.Enabled = !UserInformationHelper.UserLoggedLocally;
        }

        //Form is closing so cleanup or pause some resources  
        private void ChangePasswordMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close only hides the form and cancels the close, so the tray keeps running.
            // Other reasons, such as Application.Exit from miClose or a Windows shutdown, clean up
            // the client side, and any failure there is logged rather than blocking the exit.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                Hide();
                e.Cancel = true;
            }
            else
            {
                try
                {
                    CommunicationHelper.CleanUpClientSide();
                }
                catch (Exception exception)
                {
                    LogHelper.LogVerboseInformation(exception, "Failled to clean up client side...");
                }
            }
        }

        //Licence status checker
        private void licenceTimer_Tick(object sender, EventArgs e)
        {
            // Once the license is valid the timer stops and is disposed, so no later tick occurs.
            // Otherwise each tick shows a balloon whose handler opens the purchase page.
            if (Misc.IsLicenseCorrect())
            {
                // The license is now correct so we can stop the checking
                licenceTimer.Stop();
                licenceTimer.Enabled = false;
                licenceTimer.Dispose();
            }
            else
            {
                ShowMessage(new ToolTipMessage("Invalid License", INVALID_LICENSE_MESSAGE, ToolTipIcon.Error, InvalidLicenseMessageHandler));
            }
        }

        private void InvalidLicenseMessageHandler()
        {
            // Reuses the purchase click handler, passing the context menu as sender.
            miPurchaseNow_Click(trayIconClickedContextMenu, EventArgs.Empty);
        }

        #endregion Form Events

        #region Private Methods
        private void InitServiceVariables()
        {
            // Runs on a thread-pool worker, so the retry loop's sleeps do not block the UI.
            var workerThread = new BackgroundWorker();
            workerThread.DoWork += InitServiceVariables_DoWork;
            workerThread.RunWorkerAsync();
        }
        private void InitServiceVariables_DoWork(object sender, DoWorkEventArgs e)
        {

            // Retries until server initialization succeeds, waiting 60 seconds after each failure.
            // For example, a service that fails the first three attempts succeeds on the fourth,
            // about three minutes after start.
            while (!serviceInitialized)
            {
                try
                {
                    InitializeGlobalDataForTheServer();
                    serviceInitialized = true;
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                    serviceInitialized = false;
                    Thread.Sleep(1000 * 60); //60 seconds
                }
            }
        }

        /// <summary>
        /// When no communication service is available it notifies the user and then throws, so the
        /// caller's loop logs the error and retries.
        /// </summary>
        private static void InitializeGlobalDataForTheServer()
        {
            LogHelper.LogForTestingPurposes("Initializing global data : " + UserInformationHelper.GetUserName() + " @ "+ UserInformationHelper.GetUserDomain());
            //should activate the service if it was not done automaticaly
            ICommunicationService service = CommunicationHelper.CommunicationService;
            if (service != null)
            {
                service.InitGlobalData(UserInformationHelper.GetUserName(), UserInformationHelper.GetUserDomain());

            }
            else
            {
                //if the service is null it means that the server has not been activated and is typicaly offline.
                UserNotificationHelper.NotifyServiceUnavailable();
                throw new ApplicationException("The service is not available");
            }
        }

        /// <summary>
        /// Reports only when the machine is on a configured segment or no segments are configured.
        /// The catch also stops the animation, because an exception skips the normal stop, and
        /// errors are only logged.
        /// </summary>
        internal void NotifyPasswordExpiration(TimeSpan userPasswordExpirationMaximumNotifieblePeriod)
        {
            if (IsMachineInVpnSegment())
            {
                try
                {
                    List<ToolTipMessage> notificatoinMessages;

                    StartLoadingAnimation();
                    notificatoinMessages = MainFormHelper.GenerateNotificationMessage(userPasswordExpirationMaximumNotifieblePeriod);
                    StopLoadingAnimation();

                    foreach (ToolTipMessage notificatoinMessage in notificatoinMessages)
                    {
                        ShowMessage(notificatoinMessage);
                    }
                }
                catch (Exception e)
                {
                    StopLoadingAnimation();
                    LogHelper.LogError(e);
                }
            }
            else
            {
                LogHelper.Trace("The machine is not in any of the specfied vpn segments and user notification is skipped");
            }
        }
        private static bool IsMachineInVpnSegment()
        {
            var segments = SettingsManager.General.VpnSegments;

            if (segments == null || segments.Count == 0)
                return true;

            foreach (IPAddress currentSegment in SettingsManager.General.VpnSegments)
            {
                foreach (IPAddress currentMachineAddress in NetworkHelper.GetLocalIpAddresses())
                {
                    var currentMachineAddressBytes = currentMachineAddress.GetAddressBytes();
                    var currentSegmentAddressBytes = currentSegment.GetAddressBytes();

                    if (currentMachineAddressBytes[0] == currentSegmentAddressBytes[0] //the network's part of the ip address
                        && currentMachineAddressBytes[1] == currentSegmentAddressBytes[1] //the network's part of the ip address
                        && currentMachineAddressBytes[2] == currentSegmentAddressBytes[2]) //the subnet's part of the ip address
                        return true;
                }
            }

            return false;
        }

        #endregion Private Methods

        #region ToolStripMenu Events
        /// <summary>
        /// Application.Exit raises FormClosing with ApplicationExitCall rather than UserClosing, so
        /// the form closes and cleans up instead of hiding.
        /// </summary>
        private static void miClose_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void miCkeckPasswordExpiration_Click(object sender, EventArgs e)
        {
            if (!UserInformationHelper.UserLoggedLocally)
            {
                // The manual check passes TimeSpan.Zero instead of the preference period used at
                // load.
                NotifyPasswordExpiration(TimeSpan.Zero);
            }
            else
            {
                ShowMessage(new ToolTipMessage("Local account", "You have logged with a local account and password/account expiration is not applicable at this point", ToolTipIcon.Warning));
            }
        }

        private void miViewPasswordPolicy_Click(object sender, EventArgs e)
        {
            // Opens the policy for the current user's domain through Misc rather than calling
            // DialogFormsManager directly.
            Misc.ShowPasswordPolicyDialog(UserInformationHelper.GetUserDomain());
        }

        private void miChangePassword_Click(object sender, EventArgs e)
        {
            DialogFormsManager.ShowChangePasswordDialog();
        }

        private void miAbout_Click(object sender, EventArgs e)
        {
            DialogFormsManager.ShowAboutForm();
        }

        private void miPurchaseNow_Click(object sender, EventArgs e)
        {
            CommandLineUtility.Run(PURCHASE_NOW_LINK, null);
        }

        private void miRegister_Click(object sender, EventArgs e)
        {
            DialogFormsManager.ShowRegisterForm();
        }

        /// <summary>
        /// Lock-guarded access to the single open preferences dialog.
        /// </summary>
        private UserPreferencesForm UserPreferencesForm
        {
            get { lock (userPreferencesFormLock) return userPreferencesForm; }
            set { lock (userPreferencesFormLock) userPreferencesForm = value; }
        }

        private void miPreferences_Click(object sender, EventArgs e)
        {
            // Single-instance pattern: an open dialog is focused. Otherwise a new one is shown
            // modally, and in finally it is unsubscribed, disposed and cleared, so the next click
            // creates a fresh one.
            if (UserPreferencesForm == null)
            {
                try
                {
                    UserPreferencesForm = new UserPreferencesForm();
                    UserPreferencesForm.SettingsSaved += userPreferencesForm_SettingsSaved;
                    UserPreferencesForm.ShowDialog();
                }
                finally
                {
                    if (UserPreferencesForm != null)
                    {
                        UserPreferencesForm.SettingsSaved -= userPreferencesForm_SettingsSaved;
                        UserPreferencesForm.Dispose();
                        UserPreferencesForm = null;
                    }
                }
            }
            else
            {
                UserPreferencesForm.Focus();
            }
        }

        /// <summary>
        /// Reapplies menu visibility, so saved changes such as showing the close or downloads item
        /// take effect immediately.
        /// </summary>
        private void userPreferencesForm_SettingsSaved(object sender, EventArgs e)
        {
            SetMenuItems();
        }

        private void miCheckForDownloads_Click(object sender, EventArgs e)
        {
            DialogFormsManager.ShowDownloadAndRunTasksManagerDialog();
        }
        #endregion ToolStripMenu Events
        #region Public Methods
        public void ShowMessage(ToolTipMessage message)
        {
            // From a non-UI thread the call is queued with BeginInvoke and returns without
            // waiting. The two animation methods below follow the same rule.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<ToolTipMessage>(ShowMessage), message);
                return;
            }
            trayIcon.ShowMessage(message);
        }
        public void StartLoadingAnimation()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(StartLoadingAnimation));
                return;
            }
            trayIcon.StartLoadingAnimation();
        }
        public void StopLoadingAnimation()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(StopLoadingAnimation));
                return;
            }
            trayIcon.StopLoadingAnimation(false);
        }
        #endregion Public Methods
        #region Dispose
        /// <summary>
        /// The license timer is not in components, so it is disposed separately here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                if(licenceTimer != null)
                {
                    licenceTimer.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion Dispose
    }
}
