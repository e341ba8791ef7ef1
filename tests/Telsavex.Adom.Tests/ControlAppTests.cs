using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Telsavex.Adom.CommonTypes.DownloadAndRun;
using Telsavex.Adom.ControlApp;
using Telsavex.Adom.ControlApp.Controls;
using Telsavex.Adom.ControlApp.Forms;
using Telsavex.Adom.ControlApp.Helpers;
using Telsavex.Adom.ControlApp.Settings;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Xunit;

namespace Telsavex.Adom.Tests
{
    public class ControlAppTests
    {
        private const string EXPIRATION = @"User Interface\Expiration Notification";

        private static void SetSetting(string group, string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Telsavex\ADOM\" + group))
            {
                key.SetValue(name, value);
            }
        }

        internal static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>The balloon the tray icon shows and the ones waiting behind it</summary>
        internal static List<ToolTipMessage> Balloons(MainForm form)
        {
            var trayIcon = Field<LoadingAnimationTrayIcon>(form, "trayIcon");
            var balloons = new List<ToolTipMessage>((Queue<ToolTipMessage>)typeof(LoadingAnimationTrayIcon)
                .GetProperty("ToolTipMessages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trayIcon, null));
            if (trayIcon.Tag != null)
            {
                balloons.Insert(0, (ToolTipMessage)trayIcon.Tag);
            }
            return balloons;
        }

        private static IEnumerable<string> Texts(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c.Text }.Concat(Texts(c)));
        }

        /// <summary>Creates the main form as Program.Main does and loads it (startMinimized hides it again)</summary>
        private static MainForm StartMainForm()
        {
            UserNotificationHelper.MainForm = new MainForm(startMinimized: true);
            UserNotificationHelper.MainForm.Show();
            return UserNotificationHelper.MainForm;
        }

        [Fact]
        public void MainFormFollowsTheSettingsTheLicenceAndTheKindOfAccount()
        {
            ServiceAndAppChannels.Service();
            SetSetting("User Interface", "ShowSystemTrayIcon", "true");
            SetSetting("User Interface", "ShowSystemTrayIconMenu", "false");
            SettingsManager.General.ActivationKey = "not-a-key";
            Environment.SetEnvironmentVariable("userdnsdomain", null);

            using (MainForm local = StartMainForm())
            {
                var trayIcon = Field<LoadingAnimationTrayIcon>(local, "trayIcon");
                Assert.True(trayIcon.Visible);
                Assert.Null(trayIcon.ContextMenuStrip);
                Assert.True(Field<ToolStripMenuItem>(local, "miPurchaseNow").Available && Field<ToolStripMenuItem>(local, "miRegister").Available);
                Assert.All(new[] { "miCheckPasswordExpiration", "miViewPasswordPolicy", "miChangePassword", "miCheckForDownloads" },
                    item => Assert.False(Field<ToolStripMenuItem>(local, item).Enabled));
                Assert.Equal("Local account used", Balloons(local)[0].title);
            }

            SetSetting("User Interface", "ShowSystemTrayIconMenu", "true");
            Environment.SetEnvironmentVariable("userdnsdomain", "adom.test");
            using (MainForm domain = StartMainForm())
            {
                Assert.NotNull(Field<LoadingAnimationTrayIcon>(domain, "trayIcon").ContextMenuStrip);
                Assert.True(Field<ToolStripMenuItem>(domain, "miChangePassword").Enabled);
            }
        }

        [Fact]
        public void WhileTheServiceIsDownTheStartTriesAgainToHandOverTheUser()
        {
            ServiceAndAppChannels.Service();
            CommunicationHelper.CleanUpServerSide();
            try
            {
                using (UserNotificationHelper.MainForm = new MainForm(startMinimized: true))
                {
                    MethodInfo handOver = typeof(MainForm).GetMethod("InitializeGlobalDataForTheServer", BindingFlags.NonPublic | BindingFlags.Static);
                    Assert.Throws<TargetInvocationException>(() => handOver.Invoke(null, null)); // the start's loop waits and tries again
                }
            }
            finally
            {
                ServiceAndAppChannels.Reopen("GetServerChannel");
            }
        }

        [Fact]
        public void ClosingTheAppTakesItsChannelDown()
        {
            ServiceAndAppChannels.Service();
            CommunicationHelper.CleanUpClientSide();
            try
            {
                Assert.Null(CommunicationHelper.Notifier);
            }
            finally
            {
                ServiceAndAppChannels.Reopen("GetClientChannel");
            }
        }

        [Fact]
        public void AccountExpiryIsShownAndTheImminentOptionKeepsOnlyTheSoonerExpiry()
        {
            ServiceAndAppChannels.Service();
            Environment.SetEnvironmentVariable("userdnsdomain", "adom.test"); // alice: password expires in 42 days, account in 10
            SetSetting(EXPIRATION, "ShowPasswordExpirationNotification", "true");
            SetSetting(EXPIRATION, "ShowAccountExpirationNotification", "true");
            SetSetting(EXPIRATION, "ShowImminentNotificationOnly", "false");

            List<ToolTipMessage> both = MainFormHelper.GenerateNotificationMessage(TimeSpan.Zero);
            Assert.Equal(new[] { "Password Expiration", "Account Expiration" }, both.Select(m => m.title));
            Assert.Contains("expire in 9 days", both[1].message);

            SetSetting(EXPIRATION, "ShowImminentNotificationOnly", "true");
            Assert.Equal(both[1].message, Assert.Single(MainFormHelper.GenerateNotificationMessage(TimeSpan.Zero)).message);
            SetSetting(EXPIRATION, "ShowImminentNotificationOnly", "false");
        }

        [Fact]
        public void PasswordPolicyWindowShowsTheServicesAnswerForTheDomain()
        {
            ServiceAndAppChannels.Service();
            using (var form = new PasswordPolicyForm(CachebleQueriesManager.GetPasswordPolicyInformation("adom.test"), "adom.test"))
            {
                string shown = string.Join("\n", Texts(form));
                Assert.Contains("at least 8 symbols", shown);
                Assert.Contains("maximum 42 days", shown);
                Assert.Contains("previous 5 passwords", shown);
                Assert.Contains("On 5 invalid login attempts the account will be locked out for 30 minutes", shown);
            }

            var ninetyMinutes = new PasswordPolicyInformation(PasswordPolicyProperties.DOMAIN_PASSWORD_COMPLEX, 8, 5, TimeSpan.FromDays(42), TimeSpan.FromDays(1), TimeSpan.FromMinutes(90), 5);
            using (var form = new PasswordPolicyForm(new QueryResult<PasswordPolicyInformation>(ninetyMinutes), "adom.test"))
            {
                Assert.Contains("locked out for 90 minutes", string.Join("\n", Texts(form)));
            }
        }

        [Fact]
        public void UnlockAndResumeShowTheExpiryBalloonsOnlyWhenTheSettingSaysSo()
        {
            ServiceAndAppChannels.Service();
            Environment.SetEnvironmentVariable("userdnsdomain", "adom.test");
            SetSetting(EXPIRATION, "ShowAccountExpirationNotification", "true"); // alice's account expires within the 30 days notified
            SetSetting(EXPIRATION, "NotifyUponUnlockOrSuspendResume", "false");
            var notifier = new ControlAppNotifier();

            using (MainForm form = UserNotificationHelper.MainForm = new MainForm(startMinimized: true))
            {
                notifier.MachineUnlocked();
                notifier.SuspendedStateChanged(false);
                Assert.Empty(Balloons(form));

                SetSetting(EXPIRATION, "NotifyUponUnlockOrSuspendResume", "true");
                notifier.MachineUnlocked();
                Assert.Contains(Balloons(form), b => b.title == "Account Expiration");
                int count = Balloons(form).Count;
                notifier.SuspendedStateChanged(true);
                Assert.Equal(count, Balloons(form).Count);
                notifier.SuspendedStateChanged(false);
                Assert.True(Balloons(form).Count > count);
                SetSetting(EXPIRATION, "NotifyUponUnlockOrSuspendResume", "false");
            }
        }

        [Fact]
        public void SavedPreferencesReachTheMainFormMenu()
        {
            SetSetting("User Interface", "ShowCloseButton", "true");
            SetSetting("User Interface", "UseLocalUserPrefenrecesOverGlobalSettings", "true");
            Environment.SetEnvironmentVariable("userdnsdomain", null);
            try
            {
                using (MainForm main = StartMainForm())
                using (var preferences = new UserPreferencesForm())
                {
                    Assert.True(Field<ToolStripMenuItem>(main, "miClose").Available);
                    preferences.SettingsSaved += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), main, "userPreferencesForm_SettingsSaved");
                    preferences.Show();
                    var period = Field<TimeSpanInputControl>(preferences, "timeSpanUserPasswordExpirationMaximumNotifieblePeriod");
                    period.Value = TimeSpan.FromDays(1);
                    period.SelectedMetric = TimeSpanInputControl.TimeSpanInputControlMetrics.Hours;
                    period.SelectedMetric = TimeSpanInputControl.TimeSpanInputControlMetrics.Days;
                    Assert.Equal(TimeSpan.FromDays(1), period.Value);
                    Field<CheckBox>(preferences, "chkDisplayCloseButton").Checked = false;
                    typeof(UserPreferencesForm).GetMethod("btnOk_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(preferences, new object[] { null, EventArgs.Empty });

                    Assert.False(Field<ToolStripMenuItem>(main, "miClose").Available);
                }
            }
            finally
            {
                SetSetting("User Interface", "UseLocalUserPrefenrecesOverGlobalSettings", "false");
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndTheLicenceOfTheStoredKey()
        {
            SettingsManager.General.ActivationKey = "not-a-key";
            using (var about = new AboutBox())
            {
                string shown = string.Join("\n", Texts(about));
                Assert.Contains("Version " + typeof(MainForm).Assembly.GetName().Version, shown);
                Assert.Contains("The specified activation key is invalid.", shown);
            }
        }

        [Fact]
        public void PasswordExpiryMessagesFallBackToTheCacheWhenTheServiceCannotAnswer()
        {
            ServiceAndAppChannels.Service();
            typeof(Cache).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Cache()); // what other tests cached
            Environment.SetEnvironmentVariable("userdnsdomain", "nodomain.test");
            SetSetting(@"User Interface\Expiration Notification", "ShowPasswordExpirationNotification", "true");

            ToolTipMessage failed = Assert.Single(MainFormHelper.GenerateNotificationMessage(TimeSpan.Zero));
            Assert.Equal(ToolTipIcon.Error, failed.icon);
            Assert.Contains("nodomain.test domain", failed.message);

            Cache.Instance.UserPasswordExpirationTime = new QueryResult<PasswordExpiryInformation>(
                new PasswordExpiryInformation(PasswordExpiryStatus.Value, DateTime.Now.AddDays(3).AddHours(1)));
            string soon = Assert.Single(MainFormHelper.GenerateNotificationMessage(TimeSpan.Zero)).message;
            Assert.Contains("expire in 3 days", soon);
            Assert.Contains("Cached data", soon);

            Cache.Instance.UserPasswordExpirationTime = new QueryResult<PasswordExpiryInformation>(new PasswordExpiryInformation(PasswordExpiryStatus.NeverExpires, null));
            Assert.StartsWith("Your password never expires", Assert.Single(MainFormHelper.GenerateNotificationMessage(TimeSpan.Zero)).message);

            Cache.Instance.UserPasswordExpirationTime = new QueryResult<PasswordExpiryInformation>(
                new PasswordExpiryInformation(PasswordExpiryStatus.Value, DateTime.Now.AddHours(-2)));
            Assert.StartsWith(SettingsManager.UserInterface.ExpirationNotification.PasswordExpiredMessage, Assert.Single(MainFormHelper.GenerateNotificationMessage(TimeSpan.Zero)).message);

            Cache.Instance.UserPasswordExpirationTime = new QueryResult<PasswordExpiryInformation>(); // a failed answer does not replace a good one
            Assert.Equal(ResultInformation.Cached, Cache.Instance.UserPasswordExpirationTime.AdditionalInformation);
        }

        [Fact]
        public void TaskNotificationsFollowThePreferencesAndWaitForTheAnimation()
        {
            SetSetting(@"User Interface\Download And Run", "NotifyRunStarted", "false");
            SetSetting(@"User Interface\Download And Run", "NotifyRunFinished", "false");
            var notifier = new ControlAppNotifier();
            var task = new DownloadAndRunTaskInfo(DownloadAndRunTask.Parse("Id=quiet;FileToRun=/bin/true"));

            using (MainForm form = UserNotificationHelper.MainForm = new MainForm(startMinimized: true))
            {
                var trayIcon = Field<LoadingAnimationTrayIcon>(form, "trayIcon");

                notifier.NotifyTaskRunStarted(task);
                Assert.False(trayIcon.IsCurrentlyAnimating);
                notifier.NotifyTaskRunComplete(task, DownloadAndRunTaskError.Success);
                Assert.Null(trayIcon.Tag);

                SetSetting(@"User Interface\Download And Run", "NotifyRunStarted", "true");
                notifier.NotifyTaskRunStarted(task);
                Assert.True(trayIcon.IsCurrentlyAnimating);
                trayIcon.Visible = true;
                Assert.True((bool)typeof(AnimatedNotifyIcon).GetField("currentlyAnimating", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trayIcon));
                Assert.Null(trayIcon.Tag); // the message waits until the animation stops
                notifier.NotifyTaskRunComplete(task, DownloadAndRunTaskError.Success);
                Assert.False(trayIcon.IsCurrentlyAnimating);
                Assert.Equal("Task with ID quiet began execution..", ((ToolTipMessage)trayIcon.Tag).message);
            }
        }

        [Fact]
        public void UserPreferencesAreSavedAndReadBackOnlyWhenEnabled()
        {
            SetSetting("User Interface", "ShowCloseButton", "false");
            SetSetting("User Interface", "UseLocalUserPrefenrecesOverGlobalSettings", "true");

            var preferences = new PreferencesSettings();
            preferences.ShowCloseButton = true;
            Assert.True(preferences.Save());
            Assert.True(new PreferencesSettings().ShowCloseButton);

            SetSetting("User Interface", "UseLocalUserPrefenrecesOverGlobalSettings", "false");
            Assert.False(new PreferencesSettings().ShowCloseButton);
        }
    }
}
