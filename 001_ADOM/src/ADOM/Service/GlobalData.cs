namespace Telsavex.Adom.Service
{
    /// <summary>
    /// The logged on user, as the Control App hands it to the service (ICommunicationService.InitGlobalData)
    /// </summary>
    public static class GlobalData
    {
        public static string UserName { get; set; }
        public static string UserDomain { get; set; }
        public static bool CurrentUserAccountEnabled { get; set; } = true;

        public static bool UserDataInitialized
        {
            get { return !string.IsNullOrEmpty(UserName); }
        }
    }
}
