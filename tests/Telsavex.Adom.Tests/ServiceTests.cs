using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Telsavex.Adom.CommonTypes.DownloadAndRun;
using Telsavex.Adom.ControlApp;
using Telsavex.Adom.ControlApp.Forms;
using Telsavex.Adom.ControlApp.Helpers;
using Telsavex.Adom.Service.Commands;
using Telsavex.Adom.Service.Commands.DownloadAndRun;
using Telsavex.Adom.Service.Communication;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telsavex.Adom.Tests
{
    /// <summary>Records what the service tells the Control App</summary>
    public class RecordingNotifier : Notifier
    {
        public static readonly List<string> Calls = new List<string>();
        public static DownloadAndRunTaskInfo LastTask;

        private static void Record(string call, DownloadAndRunTaskInfo task) { lock (Calls) { Calls.Add(call); LastTask = task; } }
        public override void BackInUserDomainNotification() { Record("BackInUserDomain", null); }
        public override void BackInMachineDomainNotification() { Record("BackInMachineDomain", null); }
        public override void RestartRequiredNotification() { Record("RestartRequired", null); }
        public override void UserAccountExpirePeriodExtended(TimeSpan extentionPeriod) { Record("AccountExtended", null); }
        public override void MachineUnlocked() { Record("MachineUnlocked", null); }
        public override void SuspendedStateChanged(bool suspend) { Record("Suspended", null); }
        public override void NotifyTaskDownloadComplete(DownloadAndRunTaskInfo task, DownloadAndRunTaskError status) { Record("DownloadComplete:" + (int)status, task); }
        public override void NotifyTaskDownloadStarted(DownloadAndRunTaskInfo task) { Record("DownloadStarted", task); }
        public override void NotifyTaskRunComplete(DownloadAndRunTaskInfo task, DownloadAndRunTaskError status) { Record("RunComplete:" + (int)status, task); }
        public override void NotifyTaskRunStarted(DownloadAndRunTaskInfo task) { Record("RunStarted", task); }
        public override void GroupPolicyRefreshed() { Record("GroupPolicyRefreshed", null); }
        public override void NotifyUserAccountDisabled(string userName, string userDomain) { Record("AccountDisabled:" + userName, null); }
        public override void NotifyUserMustChangePassword(string userName, string userDomain) { Record("MustChangePassword:" + userName, null); }
    }

    public static class ServiceAndAppChannels
    {
        private static bool started;

        /// <summary>Sets up the service's and the app's sides of the IPC channel in this process, once</summary>
        public static ICommunicationService Service()
        {
            if (!started)
            {
                CommunicationHelper.SetUpServerSide<CommunicationService>();
                CommunicationHelper.SetUpClientSide<RecordingNotifier>();
                started = true;
            }
            return CommunicationHelper.CommunicationService;
        }

        /// <summary>Registers again a channel a test took down, as CommunicationHelper's GetServerChannel or GetClientChannel builds it</summary>
        public static void Reopen(string channelGetter)
        {
            ChannelServices.RegisterChannel((IChannel)typeof(CommunicationHelper).GetMethod(channelGetter, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null), false);
        }
    }

    public class ServiceTests : IDisposable
    {
        private const string DOWNLOAD_AND_RUN_KEY = @"Software\Policies\Telsavex\Adom\Policies\Computer\DonwloadAndRun";
        private const string TASKS_KEY = DOWNLOAD_AND_RUN_KEY + @"\Tasks";
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ServiceTests()
        {
            Directory.CreateDirectory(folder);
            RecordingNotifier.Calls.Clear();
        }

        public void Dispose()
        {
            SetPolicy("", "Enabled", "false");
            SetPolicy(@"\Email", "SmtpServer", "");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(TASKS_KEY))
            {
                foreach (string name in key.GetValueNames())
                {
                    key.DeleteValue(name);
                }
            }
            Directory.Delete(folder, true);
        }

        private static void SetPolicy(string subKey, string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(DOWNLOAD_AND_RUN_KEY + subKey))
            {
                key.SetValue(name, value);
            }
        }

        private static void DefineTask(string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(TASKS_KEY))
            {
                key.SetValue(value.Substring(3, value.IndexOf(';') - 3), value);
            }
        }

        [Fact]
        public void DownloadRunAndDeleteOfATaskReachFinishedThroughTheChannel()
        {
            string script = Path.Combine(folder, "script.sh"), destination = Path.Combine(folder, "dl", "copy.sh");
            File.WriteAllText(script, "echo all done\n");
            DefineTask("Id=setup;DownloadLocation=" + new Uri(script).AbsoluteUri + ";DestinationLocation=" + destination +
                ";FileToRun=/bin/sh;FileToRunArguments=" + destination + ";SuccessString=all done;SuccessReturnCode=0;Delete=true");

            ICommunicationService service = ServiceAndAppChannels.Service();
            Assert.True(service.Ping());
            Assert.Contains(service.GetUserNotifiableDownloadAndRunTasksAndExecuteNonUserNotifiable(), t => t.Id == "setup");

            Assert.Equal(DownloadAndRunTaskError.Success, service.ExecuteTaskDownload("setup"));
            Assert.True(File.Exists(destination));
            Assert.Equal(DownloadAndRunTaskError.Success, service.ExecuteTaskRun("setup"));
            Assert.Equal(DownloadAndRunSubTaskStatus.Finished, RecordingNotifier.LastTask.Status.Run);
            Assert.Equal(DownloadAndRunTaskError.Success, service.ExecuteTaskDelete("setup"));
            Assert.False(File.Exists(destination));

            int success = (int)DownloadAndRunTaskError.Success;
            Assert.Equal(new[] { "DownloadStarted", "DownloadComplete:" + success, "RunStarted", "RunComplete:" + success }, RecordingNotifier.Calls);
            Assert.DoesNotContain(service.GetUserNotifiableDownloadAndRunTasksAndExecuteNonUserNotifiable(), t => t.Id == "setup");
            Assert.Equal(DownloadAndRunTaskError.TaskNotFound, service.ExecuteTaskRun("unknown"));
        }

        [Fact]
        public void RunWithTheWrongExitCodeIsMappedAndStopsTheTask()
        {
            string kept = Path.Combine(folder, "kept.txt");
            File.WriteAllText(kept, "");
            DefineTask("Id=bad;DestinationLocation=" + kept + ";FileToRun=/bin/sh;FileToRunArguments=-c \"exit 3\";SuccessReturnCode=0;Delete=true");

            var service = new CommunicationService();
            service.GetUserNotifiableDownloadAndRunTasksAndExecuteNonUserNotifiable();
            Assert.Equal(DownloadAndRunTaskError.ReturnCodeMismatch, service.ExecuteTaskRun("bad"));

            bool result;
            service.ExecuteTask("bad", out result);
            Assert.False(result);
            Assert.True(File.Exists(kept)); // the delete did not run after the failed run
        }

        [Fact]
        public void ATaskPastItsDeadlineIsExecutedByTheListing()
        {
            string marker = Path.Combine(folder, "ran.txt");
            DefineTask("Id=late;FileToRun=/bin/sh;FileToRunArguments=-c \"touch " + marker + "\";Deadline=01/01/2001 00:00:00");

            var tasks = new CommunicationService().GetUserNotifiableDownloadAndRunTasksAndExecuteNonUserNotifiable();

            Assert.True(File.Exists(marker));
            Assert.DoesNotContain(tasks, t => t.Id == "late");
        }

        [Fact]
        public void GetTasksToRunDropsRemovedTasksAndSetsAsideFinishedAndLateOnes()
        {
            DefineTask("Id=new;FileToRun=/bin/true");
            DefineTask("Id=done;FileToRun=/bin/true");
            DefineTask("Id=late;FileToRun=/bin/true;Deadline=01/01/2001 00:00:00");
            var done = new DownloadAndRunTaskInfo(DownloadAndRunTask.Parse("Id=done;FileToRun=/bin/true"));
            done.Status.Run = DownloadAndRunSubTaskStatus.Finished;
            var inProgress = new Dictionary<string, DownloadAndRunTaskInfo>
            {
                { "done", done },
                { "gone", new DownloadAndRunTaskInfo(DownloadAndRunTask.Parse("Id=gone;FileToRun=/bin/true")) },
            };

            List<DownloadAndRunTaskInfo> toRun, noLongerExist, late;
            Assert.True(DownloadAndRunTaskHelper.GetTasksToRun(ref inProgress, out toRun, out noLongerExist, out late));

            Assert.Equal(new[] { "new" }, toRun.Select(t => t.Id));
            Assert.Equal(new[] { "gone" }, noLongerExist.Select(t => t.Id));
            Assert.Equal(new[] { "late" }, late.Select(t => t.Id));
            Assert.Equal(new[] { "done", "late", "new" }, inProgress.Keys.OrderBy(k => k));
        }

        [Fact]
        public void ARunWithoutTheSuccessStringIsMailedAndALongRunTimesOutButNotALoudOne()
        {
            SetPolicy(@"\Email", "SmtpServer", "127.0.0.1"); // the port is the test config's (App.config)
            DefineTask("Id=mailed;FileToRun=/bin/echo;FileToRunArguments=something else;SuccessString=installed;EmailForResults=it@adom.test");
            string late = Path.Combine(folder, "late.txt");
            DefineTask("Id=slow;FileToRun=/bin/sh;FileToRunArguments=-c \"sleep 1 && touch " + late + "\";RunTimeOut=300");
            DefineTask("Id=loud;FileToRun=/bin/sh;FileToRunArguments=-c \"yes | head -c 200000 && echo installed\";SuccessString=installed;RunTimeOut=5000");
            var service = new CommunicationService();
            service.GetUserNotifiableDownloadAndRunTasksAndExecuteNonUserNotifiable();

            string stub = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/mailserver.sh");
            using (Process receiver = Process.Start(new ProcessStartInfo("bash", stub + " 127.0.0.1:2525") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                for (int i = 0; i < 50; i++)
                {
                    try { new TcpClient("127.0.0.1", 2525).Close(); break; } catch (SocketException) { Thread.Sleep(100); }
                }
                Assert.Equal(DownloadAndRunTaskError.SuccessStringMissing, service.ExecuteTaskRun("mailed"));
                receiver.Kill();
                string mail = receiver.StandardOutput.ReadToEnd();
                Assert.Contains("To: it@adom.test", mail);
                Assert.Contains("something else", mail);
            }

            Assert.Equal(DownloadAndRunTaskError.TimeOut, service.ExecuteTaskRun("slow"));
            Thread.Sleep(1500);
            Assert.False(File.Exists(late)); // the run was stopped at its timeout
            Assert.Equal(DownloadAndRunTaskError.Success, service.ExecuteTaskRun("loud")); // more output than a pipe holds
        }

        [Fact]
        public void TheTasksManagerListsTheTasksTheServiceHasForTheUser()
        {
            ServiceAndAppChannels.Service();
            DefineTask("Id=listed;FileToRun=/bin/true");
            using (var form = new DownloadAndRunTasksManagerForm())
            {
                form.Show();
                var list = ControlAppTests.Field<ListBox>(form, "listTasks");
                Assert.Contains("listed", list.Items.Cast<object>().Select(list.GetItemText));
            }
        }

        [Fact]
        public void TheTasksManagerIsReadyForAnotherRunAfterARunTheServiceWasDownFor()
        {
            ServiceAndAppChannels.Service();
            DefineTask("Id=listed;FileToRun=/bin/true");
            using (UserNotificationHelper.MainForm = new MainForm(startMinimized: true))
            using (var form = new DownloadAndRunTasksManagerForm())
            {
                form.Show();
                var run = ControlAppTests.Field<Button>(form, "btnRun");
                CommunicationHelper.CleanUpServerSide();
                try
                {
                    typeof(DownloadAndRunTasksManagerForm).GetMethod("btnRun_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                    Assert.Equal("Cancel", run.Text);
                    for (int i = 0; i < 100 && run.Text == "Cancel"; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                }
                finally
                {
                    ServiceAndAppChannels.Reopen("GetServerChannel");
                }
                Assert.Equal("&Run Task", run.Text);
            }
        }

        [Fact]
        public void AGroupPolicyRefreshTellsTheUserOfTasksToRun()
        {
            ServiceAndAppChannels.Service();
            SetPolicy("", "Enabled", "true");
            SetPolicy("", "NotifyUser", "true");
            var notifier = new ControlAppNotifier();

            using (MainForm form = UserNotificationHelper.MainForm = new MainForm(startMinimized: true))
            {
                notifier.GroupPolicyRefreshed();
                Assert.Empty(ControlAppTests.Balloons(form));

                DefineTask("Id=fresh;FileToRun=/bin/true");
                notifier.GroupPolicyRefreshed();
                Assert.Equal("New tasks", Assert.Single(ControlAppTests.Balloons(form)).title);
            }
        }

        [Fact]
        public void TheDescriptionTakesTheUdfsOfThePolicyOverTheLocalOnes()
        {
            using (RegistryKey policy = Registry.LocalMachine.CreateSubKey(@"Software\Policies\Telsavex\Adom\Policies\Computer\Description\UDF"))
            using (RegistryKey local = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Telsavex\ADOM\Policies\Computer\Description\UDF"))
            {
                policy.SetValue("site", "North");
                local.SetValue("site", "South");
                local.SetValue("floor", "2");
            }
            Assert.Equal("North 2", DescriptionUpdateTemplateResolver.GeneratateDescription("%site% %floor%", "alice", "adom.test"));
        }

        [Fact]
        public void DirectoryPlaceholdersResolveBesideOtherPlaceholdersAndPlainText()
        {
            using (RegistryKey local = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Telsavex\ADOM\Policies\Computer\Description\UDF"))
            {
                local.SetValue("wing", "East");
            }
            Assert.Equal("aliceEast", DescriptionUpdateTemplateResolver.GeneratateDescription("DIRECTORY,User,sAMAccountName%wing%", "alice", "adom.test"));
            Assert.Equal("DIRECTORY of alice", DescriptionUpdateTemplateResolver.GeneratateDescription("DIRECTORY of DIRECTORY,User,sAMAccountName", "alice", "adom.test"));
            Assert.Equal("East REGISTRY", DescriptionUpdateTemplateResolver.GeneratateDescription("%wing% REGISTRY", "alice", "adom.test"));
        }

        [Fact]
        public void AGarbageActivationKeyIsRefusedAndTheStoredKeyKept()
        {
            SettingsManager.General.ActivationKey = "stored";
            Assert.False(new CommunicationService().ChangeActivationKey("garbage"));
            Assert.Equal("stored", SettingsManager.General.ActivationKey);
        }
    }
}
