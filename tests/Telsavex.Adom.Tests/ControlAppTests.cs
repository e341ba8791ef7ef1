using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Telsavex.Adom.CommonTypes.DownloadAndRun;
using Telsavex.Adom.ControlApp;
using Telsavex.Adom.ControlApp.Controls;
using Telsavex.Adom.ControlApp.Helpers;
using Telsavex.Adom.ControlApp.Settings;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Xunit;

namespace Telsavex.Adom.Tests
{
    public class ControlAppTests
    {
        private static void SetSetting(string group, string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Telsavex\ADOM\" + group))
            {
                key.SetValue(name, value);
            }
        }

        [Fact]
        public void PasswordExpiryMessagesFallBackToTheCacheWhenTheServiceCannotAnswer()
        {
            ServiceAndAppChannels.Service();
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

            Cache.Instance.UserPasswordExpirationTime = new QueryResult<PasswordExpiryInformation>(); // a failed answer does not replace a good one
            Assert.Equal(ResultInformation.Cached, Cache.Instance.UserPasswordExpirationTime.AdditionalInformation);
        }

        [Fact]
        public void TaskNotificationsFollowThePreferencesAndWaitForTheAnimation()
        {
            SetSetting(@"User Interface\Download And Run", "NotifyRunStarted", "false");
            SetSetting(@"User Interface\Download And Run", "NotifyRunFinished", "false");
            UserNotificationHelper.MainForm = new MainForm(startMinimized: true);
            var trayIcon = (LoadingAnimationTrayIcon)typeof(MainForm).GetField("trayIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UserNotificationHelper.MainForm);
            var notifier = new ControlAppNotifier();
            var task = new DownloadAndRunTaskInfo(DownloadAndRunTask.Parse("Id=quiet;FileToRun=/bin/true"));

            notifier.NotifyTaskRunStarted(task);
            Assert.False(trayIcon.IsCurrentlyAnimating);
            notifier.NotifyTaskRunComplete(task, DownloadAndRunTaskError.Success);
            Assert.Null(trayIcon.Tag);

            SetSetting(@"User Interface\Download And Run", "NotifyRunStarted", "true");
            notifier.NotifyTaskRunStarted(task);
            Assert.True(trayIcon.IsCurrentlyAnimating);
            Assert.Null(trayIcon.Tag); // the message waits until the animation stops
            notifier.NotifyTaskRunComplete(task, DownloadAndRunTaskError.Success);
            Assert.False(trayIcon.IsCurrentlyAnimating);
            Assert.Equal("Task with ID quiet began execution..", ((ToolTipMessage)trayIcon.Tag).message);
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
