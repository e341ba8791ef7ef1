using System;
using System.IO;
using System.Text.RegularExpressions;
using Telsavex.Adom.CommonTypes.DownloadAndRun;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common.Helpers;
using Telsavex.ADOM.Common.Helpers.Security;
using Telsavex.ADOM.Common.Misc;
using Xunit;

namespace Telsavex.Adom.Tests
{
    public class LibraryRulesTests
    {
        [Fact]
        public void ParseReadsEveryKeyAndRefusesAValueWithoutId()
        {
            var task = DownloadAndRunTask.Parse("Id=setup;DownloadLocation=file:///tmp/a.sh;DestinationLocation=/tmp/b.sh;FileToRun=/bin/sh;" +
                "FileToRunArguments=/tmp/b.sh;RunTimeOut=5000;SuccessString=done;SuccessReturnCode=3;Reboot=true;Delete=false;Deadline=01/02/2030 10:00:00");

            Assert.Equal("setup", task.Id);
            Assert.Equal("/bin/sh", task.FileToRun);
            Assert.Equal(5000, task.RunTimeOut);
            Assert.Equal(3, task.SuccessReturnCode);
            Assert.True(task.Reboot);
            Assert.True(task.DownloadEnabled && task.RunEnabled);
            Assert.False(task.DeleteEnabled);
            Assert.Equal(new DateTime(2030, 1, 2, 10, 0, 0), task.Deadline);
            Assert.False(task.HasPassedDeadline);

            Assert.Null(DownloadAndRunTask.Parse("DownloadLocation=file:///tmp/a.sh;FileToRun=/bin/sh"));
            Assert.Null(DownloadAndRunTask.Parse("Id=x;RunTimeOut=soon"));
            Assert.True(DownloadAndRunTask.Parse("Id=late;Deadline=01/01/2000 00:00:00").HasPassedDeadline);
        }

        [Fact]
        public void TaskInfoSubTaskStateFollowsStatusesAndTimes()
        {
            var info = new DownloadAndRunTaskInfo(DownloadAndRunTask.Parse("Id=t;DownloadLocation=file:///a;FileToRun=/bin/true;RunTime=01/01/2100 00:00:00"));

            Assert.True(info.CanExecuteDownload);
            Assert.False(info.CanExecuteRun); // its run time has not come
            Assert.False(info.CanExecuteDelete);
            Assert.True(info.DeleteSubtaskCompleted);

            info.Status.Downloaded = DownloadAndRunSubTaskStatus.Finished;
            Assert.False(info.HasSubTasksToExecute);
            Assert.False(info.IsTaskCompleted);

            info.Task.RunTime = null;
            Assert.True(info.CanExecuteRun);
            info.Status.Run = DownloadAndRunSubTaskStatus.Finished;
            Assert.True(info.IsTaskCompleted);
        }

        [Fact]
        public void CredentialsSplitDomainQualifiedNames()
        {
            var backslash = new Credentials(@"ADOM\alice", "pw");
            Assert.Equal("alice", backslash.UserName);
            Assert.Equal("ADOM", backslash.Domain);
            Assert.Equal(@"ADOM\alice", backslash.DomainQualifiedUserName);

            var at = new Credentials("bob@adom.test", "");
            Assert.Equal("bob", at.UserName);
            Assert.Equal("adom.test", at.Domain);
            Assert.Null(at.Password);

            string user, domain;
            Assert.False(Credentials.SplitDomainQualifiedUsername(@"a\b\c", out user, out domain));
            Assert.Null(new Credentials("carol", "pw").DomainQualifiedUserName);
        }

        [Fact]
        public void AdPathResolverSubstitutesPlaceholdersAndClimbsLevels()
        {
            var resolver = new AdPathResolver();
            resolver.PlaceholdersValuesCollection.Add(new System.Collections.Generic.KeyValuePair<string, string>(
                "<%usrpath%>", "LDAP://CN=alice,OU=Sales,DC=adom,DC=test"));

            Assert.Equal("LDAP://OU=Laptops,OU=Sales,DC=adom,DC=test", resolver.ResolvePath("OU=Laptops,../<%usrpath%>"));
            Assert.Equal("LDAP://OU=Laptops,DC=adom,DC=test", resolver.ResolvePath("LDAP://OU=Laptops,../../<%usrpath%>"));
            Assert.Equal("LDAP://OU=Laptops,DC=adom,DC=test", resolver.ResolvePath("OU=Laptops,DC=adom,DC=test,../"));
        }

        [Fact]
        public void AMessageLoggedAsAnErrorWithoutAnExceptionIsWrittenOnce()
        {
            string marker = Guid.NewGuid().ToString("N");
            LogHelper.LogError(null, marker);
            string log = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Telsavex/Adom/logs/logfile.txt"));
            Assert.Single(Regex.Matches(log, marker));
        }

        [Fact]
        public void ACommandWithMoreOutputThanAPipeHoldsIsCheckedWhenItEnds()
        {
            Assert.True(CommandLineUtility.RunSilently("/bin/sh", "-c \"yes | head -c 200000; echo done\"", output => output.EndsWith("done\n"), 5000));
        }

        [Fact]
        public void LicenseIsDemoWithoutKeyAndInvalidForGarbage()
        {
            Assert.Equal(LicenseType.Demo, new LicenseInformation(null).LicenseType);
            var garbage = new LicenseInformation("not-a-key");
            Assert.Equal(LicenseType.Invalid, garbage.LicenseType);
            Assert.Null(garbage.Data);
        }
    }
}
