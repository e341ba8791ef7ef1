using System;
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
        private Label lblUser;
        private Label lblUserName;
        private Label lblDomain;
        private Label lblDomainName;
        private Label lblOldPassword;
        private TextBox txtOldPassword;
        private Label lblNewPassword;
        private TextBox txtNewPassword;
        private Label lblConfirmPassword;
        private TextBox txtConfirmPassword;
        private Button btnChange;
        private Button btnCancel;

        public ChangePasswordForm()
        {
            InitializeComponent();

            lblUserName.Text = UserInformationHelper.GetUserName();
            lblDomainName.Text = UserInformationHelper.GetUserDomain();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer method.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblUser = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblDomain = new System.Windows.Forms.Label();
            this.lblDomainName = new System.Windows.Forms.Label();
            this.lblOldPassword = new System.Windows.Forms.Label();
            this.txtOldPassword = new System.Windows.Forms.TextBox();
            this.lblNewPassword = new System.Windows.Forms.Label();
            this.txtNewPassword = new System.Windows.Forms.TextBox();
            this.lblConfirmPassword = new System.Windows.Forms.Label();
            this.txtConfirmPassword = new System.Windows.Forms.TextBox();
            this.btnChange = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(12, 12);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(36, 13);
            this.lblUser.TabIndex = 0;
            this.lblUser.Text = "User:";
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(140, 12);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(60, 13);
            this.lblUserName.TabIndex = 1;
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(12, 32);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Size = new System.Drawing.Size(52, 13);
            this.lblDomain.TabIndex = 2;
            this.lblDomain.Text = "Domain:";
            // 
            // lblDomainName
            // 
            this.lblDomainName.AutoSize = true;
            this.lblDomainName.Location = new System.Drawing.Point(140, 32);
            this.lblDomainName.Name = "lblDomainName";
            this.lblDomainName.Size = new System.Drawing.Size(60, 13);
            this.lblDomainName.TabIndex = 3;
            // 
            // lblOldPassword
            // 
            this.lblOldPassword.AutoSize = true;
            this.lblOldPassword.Location = new System.Drawing.Point(12, 59);
            this.lblOldPassword.Name = "lblOldPassword";
            this.lblOldPassword.Size = new System.Drawing.Size(88, 13);
            this.lblOldPassword.TabIndex = 4;
            this.lblOldPassword.Text = "Old password:";
            // 
            // txtOldPassword
            // 
            this.txtOldPassword.Location = new System.Drawing.Point(140, 56);
            this.txtOldPassword.Name = "txtOldPassword";
            this.txtOldPassword.Size = new System.Drawing.Size(232, 21);
            this.txtOldPassword.TabIndex = 5;
            this.txtOldPassword.UseSystemPasswordChar = true;
            // 
            // lblNewPassword
            // 
            this.lblNewPassword.AutoSize = true;
            this.lblNewPassword.Location = new System.Drawing.Point(12, 87);
            this.lblNewPassword.Name = "lblNewPassword";
            this.lblNewPassword.Size = new System.Drawing.Size(94, 13);
            this.lblNewPassword.TabIndex = 6;
            this.lblNewPassword.Text = "New password:";
            // 
            // txtNewPassword
            // 
            this.txtNewPassword.Location = new System.Drawing.Point(140, 84);
            this.txtNewPassword.Name = "txtNewPassword";
            this.txtNewPassword.Size = new System.Drawing.Size(232, 21);
            this.txtNewPassword.TabIndex = 7;
            this.txtNewPassword.UseSystemPasswordChar = true;
            // 
            // lblConfirmPassword
            // 
            this.lblConfirmPassword.AutoSize = true;
            this.lblConfirmPassword.Location = new System.Drawing.Point(12, 115);
            this.lblConfirmPassword.Name = "lblConfirmPassword";
            this.lblConfirmPassword.Size = new System.Drawing.Size(116, 13);
            this.lblConfirmPassword.TabIndex = 8;
            this.lblConfirmPassword.Text = "Confirm password:";
            // 
            // txtConfirmPassword
            // 
            this.txtConfirmPassword.Location = new System.Drawing.Point(140, 112);
            this.txtConfirmPassword.Name = "txtConfirmPassword";
            this.txtConfirmPassword.Size = new System.Drawing.Size(232, 21);
            this.txtConfirmPassword.TabIndex = 9;
            this.txtConfirmPassword.UseSystemPasswordChar = true;
            // 
            // btnChange
            // 
            this.btnChange.Location = new System.Drawing.Point(192, 148);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new System.Drawing.Size(86, 28);
            this.btnChange.TabIndex = 10;
            this.btnChange.Text = "Change";
            this.btnChange.UseVisualStyleBackColor = true;
            this.btnChange.Click += new System.EventHandler(this.btnChange_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(286, 148);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(86, 28);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ChangePasswordForm
            // 
            this.AcceptButton = this.btnChange;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 184);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.txtConfirmPassword);
            this.Controls.Add(this.lblConfirmPassword);
            this.Controls.Add(this.txtNewPassword);
            this.Controls.Add(this.lblNewPassword);
            this.Controls.Add(this.txtOldPassword);
            this.Controls.Add(this.lblOldPassword);
            this.Controls.Add(this.lblDomainName);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.lblUser);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangePasswordForm";
            this.Text = "Change Password";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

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
