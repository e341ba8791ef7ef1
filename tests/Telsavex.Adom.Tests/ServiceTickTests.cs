using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Telsavex.Adom.Service;
using Telsavex.ADOM.Common;
using Xunit;

namespace Telsavex.Adom.Tests
{
    /// <summary>Runs AdomService's own timer tick, with the app's side of the IPC channel recording what it is told</summary>
    public class ServiceTickTests
    {
        private readonly AdomService service = new AdomService();

        public ServiceTickTests()
        {
            ServiceAndAppChannels.Service();
            GlobalData.UserName = "alice";
            RecordingNotifier.Calls.Clear();
        }

        private void Tick()
        {
            typeof(AdomService).GetMethod("Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
        }

        [Fact]
        public void TheAppIsToldOnceWhenTheUserDomainComesBackInReach()
        {
            GlobalData.UserDomain = "localhost";
            Tick(); // the first answer after the start is not told
            GlobalData.UserDomain = "nowhere.invalid";
            Tick();
            Assert.Empty(RecordingNotifier.Calls);

            GlobalData.UserDomain = "localhost";
            Tick();
            Tick();
            Assert.Equal(new[] { "BackInUserDomain" }, RecordingNotifier.Calls);
        }

        [Fact]
        public void TheTickReadsTheIntervalsAndTheClearedDatesThatWereSet()
        {
            SettingsManager.DescriptionUpdate.DescriptionUpdateInterval = TimeSpan.FromHours(12);
            SettingsManager.DescriptionUpdate.LastUpdate = DateTime.Now;
            SettingsManager.DescriptionUpdate.LastUpdate = null;
            SettingsManager.ChassisType.LastRun = null;
            GlobalData.UserDomain = "localhost";

            Tick();
            Assert.Equal(TimeSpan.FromHours(12), SettingsManager.DescriptionUpdate.DescriptionUpdateInterval);
            Assert.Null(SettingsManager.DescriptionUpdate.LastUpdate);
            Assert.Null(SettingsManager.ChassisType.LastRun);
        }

        [Fact]
        public void AnEnabledFeatureRunsOnATickAndNotAgainBeforeItsInterval()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string gpupdate = Path.Combine(folder, "GPUpdate.exe");
            File.WriteAllText(gpupdate, "#!/bin/sh\necho Computer Policy Refresh has completed\n");
            Process.Start("chmod", "+x " + gpupdate).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            GlobalData.UserDomain = "localhost";

            try
            {
                SettingsManager.GroupPolicy.IsGroupPolicyUpdateEnabled = false;
                Tick();
                Assert.DoesNotContain("GroupPolicyRefreshed", RecordingNotifier.Calls);

                SettingsManager.GroupPolicy.IsGroupPolicyUpdateEnabled = true;
                Tick();
                Tick();
                Assert.Equal(1, RecordingNotifier.Calls.Count(c => c == "GroupPolicyRefreshed"));
            }
            finally
            {
                SettingsManager.GroupPolicy.IsGroupPolicyUpdateEnabled = false;
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }
    }
}
