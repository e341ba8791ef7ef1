using System;


namespace Telsavex.ADOM.Common.Communication.CommonTypes
{
    #region Communication types

    [Flags()]
    public enum PasswordPolicyProperties : ushort
    {
        DOMAIN_PASSWORD_COMPLEX = 1,// Enables complexity requirements.
        DOMAIN_PASSWORD_NO_ANON_CHANGE = 2, //Anonymous password changes not supported.
        DOMAIN_PASSWORD_NO_CLEAR_CHANGE = 4, //Cleartext password changes not supported.
        DOMAIN_LOCKOUT_ADMINS = 8, //Enable lockout for administrators. Normally, administrators are exempt from account lockout.
        DOMAIN_PASSWORD_STORE_CLEARTEXT = 16, //Passwords are stored using reversible encryption.
        DOMAIN_REFUSE_PASSWORD_CHANGE = 32, //Force users to log on using same account password. This flag is used by replication to prevent users from changing domain account passwords on replica domain controllers. This flag can be retrieved but must not be set. 
    }

    //Return errors for NET USER / PASSWORDEXPIRES (domain information)
    public enum ChangePasswordError : uint
    {
        NoError = 0,
        InvalidPassword = 86, //ERROR_INVALID_PASSWORD 86 (0x56)The specified network password is not correct.
        AccessDenied = 5, //ERROR_ACCESS_DENIED
        InvalidComputerName = 2351, //Error2351: The specified machine name is invalid.
        OperationIsNotExecutedOnThePrimaryDomain = 2226, //error 2226, the operation is not executed on the primary domain.
        InvalidUserName = 2221, // error 2221: the specified user name is invalid.
        PasswordDoesNotMeetPolicyRequirements = 2245, // error 2245: The password does not meet the policy requirements. Check the minimum password length, history or complex characteristics.
        //If you have problem with the searching this error, you can use the following command in shell command line:
        //net helpmsg 2245
        Unknown = UInt32.MaxValue,
    }

    public enum DownloadAndRunTaskError : int
    {
        NoError,
        RunTimeOut,
        SuccessStringNotFound,
        ReturnCodeInvalid,
        DownloadFailed,
        FailedToLogIn,
        FailedExecute,
        FileDeleteFailed,
        TaskCannotBeFound,

        Success = NoError,
        DownloadProblem = DownloadFailed,
        DownloadError = DownloadFailed,
        TimeOut = RunTimeOut,
        ExecutionTimedOut = RunTimeOut,
        SuccessStringMissing = SuccessStringNotFound,
        ExecutionExpectedOutputNotReached = SuccessStringNotFound,
        ReturnCodeMismatch = ReturnCodeInvalid,
        ExecutionIncorrectExitCode = ReturnCodeInvalid,
        AdministrativeLoginFailed = FailedToLogIn,
        RunError = FailedExecute,
        ExecutionFailed = FailedExecute,
        CouldNotDeleteFile = FileDeleteFailed,
        DeletionError = FileDeleteFailed,
        TaskNotFound = TaskCannotBeFound
    }


    public enum DownloadAndRunSubTaskStatus : int
    {
        NotStarted,
        NotFinished,
        InProgress,
        Finished,

        Success = Finished,
        NotPerformed = NotStarted,
    }

    #endregion

    #region Password Expiration time related results

    [Serializable]
    public enum PasswordExpiryStatus : int
    {
        NormalExpire = 1,
        NeverExpires = 2,
        HaveToBeChanged = 4,

        Value = NormalExpire,
        AlreadyExpired = NormalExpire,
        PasswordNeverExpires = NeverExpires,
        NeverExpire = NeverExpires,
        MustChangePassword = HaveToBeChanged,
        MustChangeOnNextLogon = HaveToBeChanged
    }

    #endregion

    #region Account Expiration time related results

    public enum ResultInformation : int
    {
        Invalid = 1,
        Valid = 2,
        Cached = 4,

        Error = Invalid,
        Failure = Invalid,
    }

    #endregion
}
