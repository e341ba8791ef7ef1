using System;
using System.Drawing;
using System.Windows.Forms;
using Telsavex.Adom.ControlApp.Helpers;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication.CommonTypes;
using Telsavex.ADOM.Common.Helpers;
using Telsavex.ADOM.ControlApp.Helpers;

namespace Telsavex.Adom.ControlApp.Forms
{
    /// <summary>
    /// Changes the password of the logged on user in the domain
    /// </summary>
    internal class ChangePasswordForm : AdomForm
    {
        private readonly TextBox txtOldPassword = NewPasswordBox(56);
        private readonly TextBox txtNewPassword = NewPasswordBox(84);
        private readonly TextBox txtConfirmPassword = NewPasswordBox(112);

        public ChangePasswordForm()
        {
            Text = "Change Password";
            ClientSize = new Size(384, 184);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;

            Button btnChange = new Button { Text = "Change", Location = new Point(192, 148), Width = 86 };
            Button btnCancel = new Button { Text = "Cancel", Location = new Point(286, 148), Width = 86, DialogResult = DialogResult.Cancel };
            btnChange.Click += btnChange_Click;

            Controls.AddRange(new Control[]
            {
                NewLabel("User:", 12), NewLabel(UserInformationHelper.GetUserName(), 12, 140),
                NewLabel("Domain:", 32), NewLabel(UserInformationHelper.GetUserDomain(), 32, 140),
                NewLabel("Old password:", 59), txtOldPassword,
                NewLabel("New password:", 87), txtNewPassword,
                NewLabel("Confirm password:", 115), txtConfirmPassword,
                btnChange, btnCancel
            });
            AcceptButton = btnChange;
            CancelButton = btnCancel;
        }

        private static TextBox NewPasswordBox(int top)
        {
            return new TextBox { Location = new Point(140, top), Width = 232, UseSystemPasswordChar = true };
        }

        private static Label NewLabel(string text, int top, int left = 12)
        {
            return new Label { Text = text, Location = new Point(left, top), AutoSize = true };
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            if (txtOldPassword.Text.Length == 0 || txtNewPassword.Text.Length == 0 || txtConfirmPassword.Text.Length == 0)
            {
                Misc.ShowErrorMessage("Please fill in the old password, the new password and its confirmation.");
                return;
            }
            if (txtNewPassword.Text != txtConfirmPassword.Text)
            {
                Misc.ShowErrorMessage("The new password and its confirmation differ.");
                return;
            }

            ChangePasswordError error;
            try
            {
                error = AdHelper.ChangePassword(new Credentials(UserInformationHelper.GetUserName(), txtOldPassword.Text, UserInformationHelper.GetUserDomain()), txtNewPassword.Text);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "Changing the password failed");
                Misc.ShowErrorMessage("The password could not be changed: " + ex.Message);
                return;
            }

            if (error == ChangePasswordError.NoError)
            {
                Misc.ShowMessage("Your password was changed.");
                DialogResult = DialogResult.OK;
            }
            else
            {
                Misc.ShowErrorMessage(GetErrorMessage(error));
            }
        }

        private static string GetErrorMessage(ChangePasswordError error)
        {
            switch (error)
            {
                case ChangePasswordError.InvalidPassword:
                    return "The old password is not correct.";
                case ChangePasswordError.AccessDenied:
                    return "Access denied: the old password is not correct or you are not allowed to change your password.";
                case ChangePasswordError.InvalidComputerName:
                    return "The domain controller's name is not valid.";
                case ChangePasswordError.OperationIsNotExecutedOnThePrimaryDomain:
                    return "The password can only be changed on the primary domain.";
                case ChangePasswordError.InvalidUserName:
                    return "The user " + UserInformationHelper.GetUserName() + " does not exist in the " + UserInformationHelper.GetUserDomain() + " domain.";
                case ChangePasswordError.PasswordDoesNotMeetPolicyRequirements:
                    return "The new password does not meet the password policy of the domain (length, history or complexity).";
                default:
                    return "The password could not be changed. Check the log file for more information.";
            }
        }
    }
}
