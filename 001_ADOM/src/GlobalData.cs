namespace Telsavex.Adom.Service
{
    /// <summary>
    /// The logged on user, as the Control App hands it to the service (ICommunicationService.InitGlobalData)
    /// </summary>
    public static class GlobalData
    {
        private static string userName;
        private static string userDomain;
        private static bool currentUserAccountEnabled = true;

        public static string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public static string UserDomain
        {
            get { return userDomain; }
            set { userDomain = value; }
        }

        public static bool CurrentUserAccountEnabled
        {
            get { return currentUserAccountEnabled; }
            set { currentUserAccountEnabled = value; }
        }

        public static bool UserDataInitialized
        {
            get { return !string.IsNullOrEmpty(UserName); }
        }
    }
}
