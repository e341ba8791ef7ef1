/*
 * Keeps at most one instance of each of several modal dialogs open by recording the open form in a
 * shared dictionary keyed by the form's type name. Each Show method looks up its key and focuses
 * the existing form if one is found. Otherwise it creates the form, registers it and shows it
 * modally, and once ShowDialog returns or throws, a finally block removes and disposes it. The
 * password policy dialog adds the domain to its key, fetches the policy first under a lock, and
 * reports failures to the user instead of opening a form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Telsavex.Adom.ControlApp.Controls;
using Telsavex.Adom.ControlApp.Forms;
using Telsavex.Adom.ControlApp.Settings;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication.CommonTypes;

namespace Telsavex.Adom.ControlApp.Helpers
{
    static class DialogFormsManager
    {
        #region Fields

        /// <summary>
        /// Open dialogs by key. Every access goes through GetForm, PlaceForm or RemoveForm, and
        /// each of them locks on this dictionary. The capacity of 3 is only the initial size.
        /// </summary>
        private static readonly Dictionary<string, Form> runningForms = new Dictionary<string, Form>(3);
        /// <summary>
        /// Keys are full type names, so there is one key per dialog type. Only the password policy
        /// key is also combined with a domain.
        /// </summary>
        private static readonly string ShowRegisterFormKey = typeof(RegisterForm).FullName;
        private static readonly string ShowChangePasswordDialogKey = typeof(ChangePasswordForm).FullName;
        private static readonly string ShowDownloadAndRunTasksManagerDialogKey = typeof(DownloadAndRunTasksManagerForm).FullName;
        private static readonly string ShowAboutFormKey = typeof(AboutBox).FullName;

        private static readonly string PasswordPolicyDialogKey = typeof(PasswordPolicyForm).FullName;

        #endregion Fields

        #region Public Methods
        /// <summary>
        /// Shows the registration dialog modally, or focuses it if one is already registered.
        /// ShowDialog blocks until the dialog closes, and the finally step unregisters and disposes
        /// the form even if construction or display throws.
        /// </summary>
        public static void ShowRegisterForm()
        {
            var form = GetForm(ShowRegisterFormKey) as RegisterForm;
            if (form == null)
            {
                try
                {
                    form = new RegisterForm();
                    PlaceForm(ShowRegisterFormKey, form);
                    form.ShowDialog();
                }
                finally
                {
                    RemoveForm(ShowRegisterFormKey);
                }
            }
            else
            {
                form.Focus();
            }
        }

        /// <summary>
        /// Same single-instance pattern as ShowRegisterForm, applied to the change password dialog.
        /// </summary>
        public static void ShowChangePasswordDialog()
        {
            var form = GetForm(ShowChangePasswordDialogKey) as ChangePasswordForm;
            if (form == null)
            {
                try
                {
                    form = new ChangePasswordForm();
                    PlaceForm(ShowChangePasswordDialogKey, form);
                    form.ShowDialog();
                }
                finally
                {
                    RemoveForm(ShowChangePasswordDialogKey);
                }
            }
            else
            {
                form.Focus();
            }
        }

        /// <summary>
        /// Same single-instance pattern as ShowRegisterForm, applied to the download and run tasks
        /// manager dialog.
        /// </summary>
        public static void ShowDownloadAndRunTasksManagerDialog()
        {
            var form = GetForm(ShowDownloadAndRunTasksManagerDialogKey) as DownloadAndRunTasksManagerForm;
            if (form == null)
            {
                try
                {
                    form = new DownloadAndRunTasksManagerForm();
                    PlaceForm(ShowDownloadAndRunTasksManagerDialogKey, form);
                    form.ShowDialog();
                }
                finally
                {
                    RemoveForm(ShowDownloadAndRunTasksManagerDialogKey);
                }
            }
            else
            {
                form.Focus();
            }
        }

        /// <summary>
        /// Same single-instance pattern as ShowRegisterForm, applied to the about box.
        /// </summary>
        public static void ShowAboutForm()
        {
            var form = GetForm(ShowAboutFormKey) as AboutBox;
            if (form == null)
            {
                try
                {
                    form = new AboutBox();
                    PlaceForm(ShowAboutFormKey, form);
                    form.ShowDialog();
                }
                finally
                {
                    RemoveForm(ShowAboutFormKey);
                }
            }
            else
            {
                form.Focus();
            }
        }

        /// <summary>
        /// Shows one policy dialog per domain. For domain "CORP" the key is the PasswordPolicyForm
        /// full name followed by "CORP", so dialogs for different domains can coexist, while a
        /// repeat request for the same domain only focuses the open one.
        /// </summary>
        public static void ShowPasswordPolicyDialog(string domain)
        {
            string formKey = PasswordPolicyDialogKey + domain;

            var form = GetForm(formKey) as PasswordPolicyForm;
            if (form == null)
            {
                try
                {
                    try
                    {
                        // The lookup is repeated under a lock on the static key string, so
                        // concurrent callers fetch the policy and register the form only once. The
                        // first check, outside the lock, is the quick path for an already open
                        // dialog.
                        lock (PasswordPolicyDialogKey)
                        {
                            form = GetForm(formKey) as PasswordPolicyForm;

                            if (form == null)
                            {
                                UserNotificationHelper.StartLoadingAnimation();
                                // The policy query runs while the tray loading animation is shown.
                                // Any ResultInformation other than Failure counts as usable and
                                // opens the form.
                                var providedResult = CachebleQueriesManager.GetPasswordPolicyInformation(domain);
                                UserNotificationHelper.StopLoadingAnimation();

                                if (providedResult.AdditionalInformation != ResultInformation.Failure)
                                {
                                    form = new PasswordPolicyForm(providedResult, domain);
                                    PlaceForm(formKey, form);
                                }
                                else
                                {
                                    UserNotificationHelper.ShowMessage(new ToolTipMessage("Password policy", "Adom failed to acquire the password policy for the " + domain + " domain.", ToolTipIcon.Error));
                                    // Returning here still runs the outer finally, which finds
                                    // nothing under the key because no form was placed.
                                    return;
                                }
                            }
                        }
                        // ShowDialog is called after the lock is released, so the lock is not held
                        // while the modal dialog is open.
                        form.ShowDialog();
                    }
                    catch (Exception e)
                    {
                        // Any exception from the query or the dialog is logged and reported in a
                        // message box rather than rethrown. The finally then unregisters whatever
                        // form was placed.
                        LogHelper.LogError(e);
                        MessageBox.Show("Service Connection Failure. Check the log file for more information");
                    }
                }
                finally
                {
                    RemoveForm(formKey);
                }
            }
            else
            {
                form.Focus();
            }
        }

        #endregion Public methods

        #region Private Methods

        private static Form GetForm(string key)
        {
            Form foundForm;
            lock (runningForms)
            {
                runningForms.TryGetValue(key, out foundForm);
            }
            return foundForm;
        }

        private static void PlaceForm(string key, Form formToInclude)
        {
            lock (runningForms)
            {
                // Dictionary.Add throws ArgumentException for a key that is already present, which
                // is why every caller checks GetForm first.
                runningForms.Add(key, formToInclude);
            }
        }

        private static void RemoveForm(string key)
        {
            Form toDispose;
            lock (runningForms)
            {
                // Removal and disposal happen under the same lock. A missing key leaves toDispose
                // null, so nothing is disposed, and a form that is already disposed is not
                // disposed again.
                runningForms.TryGetValue(key, out toDispose);
                runningForms.Remove(key);

                if(toDispose != null && !toDispose.IsDisposed)
                    toDispose.Dispose();
            }
        }
        
        #endregion Privatge methods
    }
}
