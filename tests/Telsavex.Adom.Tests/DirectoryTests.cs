using System;
using Telsavex.Adom.Service.Commands;
using Telsavex.Adom.Service.Communication;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common.Helpers;
using Xunit;

namespace Telsavex.Adom.Tests
{
    /// <summary>Reads the test domain that tests/run.sh starts (stubs/directory.sh) through the service's own code</summary>
    public class DirectoryTests
    {
        private const string DOMAIN = "adom.test";

        [Fact]
        public void ExpiryLogonScriptAndPolicyAreReadFromTheDirectory()
        {
            var service = new CommunicationService();

            PasswordExpiryInformation alice = service.GetUserPasswordExpirationTime("alice", DOMAIN).Result;
            Assert.Equal(PasswordExpiryStatus.Value, alice.ExpiryStatus);
            Assert.InRange(alice.ExpireDate.Value, DateTime.Now.AddDays(41), DateTime.Now.AddDays(43));
            Assert.InRange(service.GetUserAccountExpirationTime("alice", DOMAIN).Result.Value, DateTime.Now.AddDays(9), DateTime.Now.AddDays(11));
            Assert.Equal("logon.bat", service.GetLogonScript("alice", DOMAIN));

            Assert.Equal(PasswordExpiryStatus.NeverExpires, service.GetUserPasswordExpirationTime("bob", DOMAIN).Result.ExpiryStatus);
            Assert.Equal(PasswordExpiryStatus.MustChangePassword, service.GetUserPasswordExpirationTime("carol", DOMAIN).Result.ExpiryStatus);

            PasswordPolicyInformation policy = service.GetPasswordPolicyInformation(DOMAIN).Result;
            Assert.Equal(8u, policy.minimumPasswordLenght);
            Assert.Equal(5u, policy.passwordHistoryLenght);
            Assert.Equal(TimeSpan.FromDays(42), policy.maxPasswordAge);
            Assert.Equal(5, policy.lockoutThreshold);
            Assert.Equal(TimeSpan.FromMinutes(30), policy.lockoutDuration);
        }

        [Fact]
        public void AUserThatDoesNotExistGivesTheFailedResult()
        {
            var service = new CommunicationService();
            Assert.Equal(ResultInformation.Failure, service.GetUserPasswordExpirationTime("nobody", DOMAIN).AdditionalInformation);
            Assert.Equal(ResultInformation.Failure, service.GetUserAccountExpirationTime("nobody", DOMAIN).AdditionalInformation);
        }

        [Fact]
        public void ThePasswordOfAUserTheDirectoryDoesNotHaveIsNotChanged()
        {
            Assert.Equal(ChangePasswordError.InvalidUserName, AdHelper.ChangePassword(new Credentials("nobody", "0ld!Passw", DOMAIN), "N3w!Passw0rd"));
        }

        [Fact]
        public void AComputerTheDirectoryDoesNotHaveIsNotAddedToAGroup()
        {
            Assert.False(AdHelper.AddComputerAccountToGroup("nosuchpc", DOMAIN, "Domain Computers"));
        }

        [Fact]
        public void ADisabledUserThatMustChangeThePasswordIsToldThroughTheChannel()
        {
            RecordingNotifier.Calls.Clear();
            ServiceAndAppChannels.Service().InitGlobalData("alice", DOMAIN);
            CommandsHelper.UserAccountDisabledFeature();
            CommandsHelper.UserNeedsToChangePasswordFeature();
            Assert.Empty(RecordingNotifier.Calls);

            ServiceAndAppChannels.Service().InitGlobalData("carol", DOMAIN);
            CommandsHelper.UserAccountDisabledFeature();
            CommandsHelper.UserNeedsToChangePasswordFeature();
            Assert.Equal(new[] { "AccountDisabled:carol", "MustChangePassword:carol" }, RecordingNotifier.Calls);
        }
    }
}
