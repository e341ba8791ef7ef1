/*
 * Keeps per-user preference overrides in an XML file under the local application data folder and
 * exposes each one as a property that falls back to a global SettingsManager value. A getter reads
 * the file only when global settings allow local user preferences, and it returns the global value
 * when that flag is off or no entry is found for its key. Setters write to the in-memory document
 * whatever the flag says, and nothing reaches disk until Save is called.
 */
using System;
using System.IO;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Misc;

namespace Telsavex.Adom.ControlApp.Settings
{
    public class PreferencesSettings : XmlFileManipulator
    {
        private const string PREFERENCES_FILE_NAME = "AdomSettings.xml";
        private const string PREFERENCES_ROOT_ITEM = "ClientSettings";
        /// <summary>
        /// Set once in the constructor to the Adom\AdomSettings.xml path under local application
        /// data, so Save writes to the same path that loading reads from.
        /// </summary>
        private readonly string PREFERENCES_FILE_PATH;


        public PreferencesSettings()
        {
            PREFERENCES_FILE_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Adom", PREFERENCES_FILE_NAME);

            // A missing file is not an error; loading is simply skipped.
            if (File.Exists(PREFERENCES_FILE_PATH))
            {
                LoadFromFile(PREFERENCES_FILE_PATH);
            }

            // The root is set after any load and also when no file exists, so later reads and
            // writes use the ClientSettings element in both cases.
            SetRoot(PREFERENCES_ROOT_ITEM);
        }


        public bool ShowCloseButton
        {
            get
            {
                // The flag is consulted on every get and is not cached in this object.
                if (UseUserPreferences())
                {
                    bool? showCloseButton = ReadBoolean("ShowCloseButton");

                    // A null result means no stored value was read for this key, so the global
                    // value is returned instead.
                    if (showCloseButton != null)
                    {
                        return showCloseButton.Value;
                    }
                }

                return SettingsManager.UserInterface.ShowCloseButton;
            }
            set
            {
                // Written even while local preferences are disabled; the getter ignores the stored
                // value until the flag is turned on.
                SetBoolean("ShowCloseButton", value);
            }
        }


        #region ExpirationNotification
        /// <summary>
        /// The expiration getters fall back to the ExpirationNotification section of the global
        /// user interface settings.
        /// </summary>
        public bool NotifyUserOfAccountExpirationStatusUponUnlockOrSuspendResume
        {
            get
            {
                if (UseUserPreferences())
                {
                    // The stored key NotifyUponUnlockOrSuspendResume differs from the property
                    // name, so existing files must keep this shorter key.
                    bool? notifyUserOfAccountUponUnlockOrSuspendResume = ReadBoolean("NotifyUponUnlockOrSuspendResume");

                    if (notifyUserOfAccountUponUnlockOrSuspendResume != null)
                    {
                        return notifyUserOfAccountUponUnlockOrSuspendResume.Value;
                    }
                }

                return SettingsManager.UserInterface.ExpirationNotification.NotifyUserOfAccountExpirationStatusUponUnlockOrSuspendResume;
            }
            set
            {
                SetBoolean("NotifyUponUnlockOrSuspendResume", value);
            }
        }

        public bool ShowAccountExpirationNotification
        {
            get
            {
                if (UseUserPreferences())
                {
                    bool? showAccountExpirationNotification = ReadBoolean("ShowAccountExpirationNotification");

                    if (showAccountExpirationNotification != null)
                    {
                        return showAccountExpirationNotification.Value;
                    }
                }

                return SettingsManager.UserInterface.ExpirationNotification.ShowAccountExpirationNotification;
            }
            set
            {
                SetBoolean("ShowAccountExpirationNotification", value);
            }
        }

        public bool ShowPasswordExpirationNotification
        {
            get
            {
                if (UseUserPreferences())
                {
                    bool? showPasswordExpirationNotification = ReadBoolean("ShowPasswordExpirationNotification");

                    if (showPasswordExpirationNotification != null)
                    {
                        return showPasswordExpirationNotification.Value;
                    }
                }

                return SettingsManager.UserInterface.ExpirationNotification.ShowPasswordExpirationNotification;
            }
            set
            {
                SetBoolean("ShowPasswordExpirationNotification", value);
            }
        }

        public bool ShowImminentNotificationOnly
        {
            get
            {
                if (UseUserPreferences())
                {
                    bool? showImminentNotificationOnly = ReadBoolean("ShowImminentNotificationOnly");

                    if (showImminentNotificationOnly != null)
                    {
                        return showImminentNotificationOnly.Value;
                    }
                }

                return SettingsManager.UserInterface.ExpirationNotification.ShowImminentNotificationOnly;
            }
            set
            {
                SetBoolean("ShowImminentNotificationOnly", value);
            }
        }

        public TimeSpan UserPasswordExpirationMaximumNotifieblePeriod
        {
            get
            {
                if (UseUserPreferences())
                {
                    int? userPasswordExpirationMaximumNotifieblePeriod = ReadInteger("UserPasswordExpirationMaximumNotifieblePeriod");

                    if (userPasswordExpirationMaximumNotifieblePeriod != null)
                    {
                        // Stored as whole minutes; a stored 1440 reads back as one day.
                        return TimeSpan.FromMinutes(userPasswordExpirationMaximumNotifieblePeriod.Value);
                    }
                }

                return SettingsManager.UserInterface.ExpirationNotification.UserPasswordExpirationMaximumNotifieblePeriod;
            }
            set
            {
                // Convert.ToInt32 rounds TotalMinutes to the nearest integer with ties to even, so
                // 90.5 minutes is stored as 90 and 90.6 as 91; seconds are lost on a round trip,
                // and a span whose minutes exceed the Int32 range throws OverflowException.
                SetInteger("UserPasswordExpirationMaximumNotifieblePeriod", Convert.ToInt32(value.TotalMinutes));
            }
        }
        #endregion


        #region DownloadAndRun
        /// <summary>
        /// Each property here uses a key equal to its own name and falls back to the DownloadAndRun
        /// section of the global user interface settings.
        /// </summary>
        public bool NotifyDownloadStarted
        {
            get
            {
                if (UseUserPreferences())
                {
                    bool? notifyDownloadStarted = ReadBoolean("NotifyDownloadStarted");

                    if (notifyDownloadStarted != null)
                    {
                        return notifyDownloadStarted.Value;
                    }
                }

                return SettingsManager.UserInterface.DownloadAndRun.NotifyDownloadStarted;
            }
            set
            {
                SetBoolean("NotifyDownloadStarted", value);
            }
        }

        public bool NotifyDownloadFinished
        {
            get
            {
                if (UseUserPreferences())
                {
                    bool? notifyDownloadFinished = ReadBoolean("NotifyDownloadFinished");

                    if (notifyDownloadFinished != null)
                    {
                        return notifyDownloadFinished.Value;
                    }
                }

                return SettingsManager.UserInterface.DownloadAndRun.NotifyDownloadFinished;
            }
            set
            {
                SetBoolean("NotifyDownloadFinished", value);
            }
        }

        public bool NotifyRunStarted
        {
            get
            {
                if (UseUserPreferences())
                {
                    bool? notifyRunStarted = ReadBoolean("NotifyRunStarted");

                    if (notifyRunStarted != null)
                    {
                        return notifyRunStarted.Value;
                    }
                }

                return SettingsManager.UserInterface.DownloadAndRun.NotifyRunStarted;
            }
            set
            {
                SetBoolean("NotifyRunStarted", value);
            }
        }

        public bool NotifyRunFinished
        {
            get
            {
                if (UseUserPreferences())
                {
                    bool? notifyRunFinished = ReadBoolean("NotifyRunFinished");

                    if (notifyRunFinished != null)
                    {
                        return notifyRunFinished.Value;
                    }
                }

                return SettingsManager.UserInterface.DownloadAndRun.NotifyRunFinished;
            }
            set
            {
                SetBoolean("NotifyRunFinished", value);
            }
        }

        public bool ShowErrorMessages
        {
            get
            {
                if (UseUserPreferences())
                {
                    bool? showErrorMessage = ReadBoolean("ShowErrorMessages");

                    if (showErrorMessage != null)
                    {
                        return showErrorMessage.Value;
                    }
                }

                return SettingsManager.UserInterface.DownloadAndRun.ShowErrorMessages;
            }
            set
            {
                SetBoolean("ShowErrorMessages", value);
            }
        }

        public bool ShowDownloadAndRunManagerButton
        {
            get
            {
                if (UseUserPreferences())
                {
                    bool? showDownloadAndRunManagerButton = ReadBoolean("ShowDownloadAndRunManagerButton");

                    if (showDownloadAndRunManagerButton != null)
                    {
                        return showDownloadAndRunManagerButton.Value;
                    }
                }

                return SettingsManager.UserInterface.DownloadAndRun.ShowDownloadAndRunManagerButton;
            }
            set
            {
                SetBoolean("ShowDownloadAndRunManagerButton", value);
            }
        }
        #endregion

        /// <summary>
        /// Static because it reads only global settings and not this instance's document; every
        /// getter goes through it.
        /// </summary>
        private static bool UseUserPreferences()
        {
            return SettingsManager.UserInterface.UseLocalUserPrefenrecesOverGlobalSettings;
        }

        public bool Save()
        {
            // Writes the in-memory document to the path fixed in the constructor; the success
            // value comes from the base class Save.
            return Save(PREFERENCES_FILE_PATH);
        }
    }
}
