namespace Telsavex.ADOM.Common.DirectoryServices
{
    /// <summary>
    /// Names of the AD user attributes read and written by <see cref="User"/>
    /// </summary>
    public static class UserAttributes
    {
        public const string userAccountControl = "userAccountControl";
        public const string scriptPath = "scriptPath";
        public const string accountExpires = "accountExpires";
    }
}
