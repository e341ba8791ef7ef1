namespace Telsavex.ADOM.Service
{
    /// <summary>
    /// Delegate to handle notification events
    /// </summary>
    internal delegate void NotificationEventHandler();
}
