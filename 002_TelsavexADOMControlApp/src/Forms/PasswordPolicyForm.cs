/*
 * Shows a read-only dialog summarizing a domain's password and lockout policy. The constructor
 * checks its arguments, builds the designer controls, shows a note with the cache date when the
 * query result came from the cache, and then hands the policy to DisplayInformation.
 * DisplayInformation overwrites the designer's default label texts only for values that are set,
 * so unset settings keep wording such as "Password history is not kept". The single Close button
 * is both the accept and the cancel button, so Enter and Escape also dismiss the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telsavex.ADOM.Common.Communication.CommonTypes;

namespace Telsavex.Adom.ControlApp.Forms
{
    /// <summary>
    /// Displays password policy information.
    /// </summary>
    public class PasswordPolicyForm : Form
    {
        /// <summary>
        /// Lockout sentence in which {0} is the attempt count and {1} is either the "for N minutes"
        /// fragment or "forever".
        /// </summary>
        private const string TRESHOLD_MESSAGE = "On {0} invalid login attempts the account will be locked out {1}";
        private const string TRESHOLD_LOCKOUT_DURATION_FORMAT = "for {0} minutes";
        private const string TRESHOLD_LOCKOUT_DURATION_FOREVER = "forever";

        private const string PASSWORD_MIN_AGE_MESSAGE = "Password cannot be changed in less than {0} days since it was last set";
        private const string PASSWORD_MAX_AGE_MESSAGE = "Password needs to be changed in maximum {0} days since it was last set";
        private const string PASSWORD_HISTORY_LENGHT_MESSAGE = "Password cannot be similar to the previous {0} passwords that were used";
        private const string PASSWORD_LENGHT_MESSAGE = "Password must be at least {0} symbols long";
        private const string STRONG_PASSWORD_REQUIRED_MESSAGE = "Strong password is required";
        private const string STRONG_PASSWORD_NOT_REQUIRED_MESSAGE = "Strong password is NOT required";
        private const string DOMAIN_MESSAGE = "You are viewing the password policy for the {0} domain.";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblPassLenght;
        private System.Windows.Forms.Label lblStongPassword;
        private System.Windows.Forms.Label lblPasswordMaxAge;
        private System.Windows.Forms.Label lblPasswordMinAge;
        private Telsavex.Adom.ControlApp.Controls.ButtonEx btnClose;
        private System.Windows.Forms.Label lblPassHistoryLenght;
        private System.Windows.Forms.Panel pnlLockout;
        private System.Windows.Forms.Label lblValueLockoutAttempts;
        /// <summary>
        /// Hidden until the constructor sees a cached result; its designer text also serves as the
        /// format string for the cache date.
        /// </summary>
        private Label lblCachedInformationNote;
        private Label lblDomain;

        #region Code

        /// <summary>
        /// Releases resources used by the form.
        /// </summary>
        /// <param name="disposing">Indicates whether to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer method.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordPolicyForm));
            this.lblPassLenght = new System.Windows.Forms.Label();
            this.lblStongPassword = new System.Windows.Forms.Label();
            this.lblPasswordMaxAge = new System.Windows.Forms.Label();
            this.lblPasswordMinAge = new System.Windows.Forms.Label();
            this.btnClose = new Telsavex.Adom.ControlApp.Controls.ButtonEx();
            this.lblPassHistoryLenght = new System.Windows.Forms.Label();
            this.pnlLockout = new System.Windows.Forms.Panel();
            this.lblValueLockoutAttempts = new System.Windows.Forms.Label();
            this.lblCachedInformationNote = new System.Windows.Forms.Label();
            this.lblDomain = new System.Windows.Forms.Label();
            this.pnlLockout.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblPassLenght
            // 
            this.lblPassLenght.AutoSize = true;
            this.lblPassLenght.Location = new System.Drawing.Point(12, 38);
            this.lblPassLenght.Name = "lblPassLenght";
            this.lblPassLenght.Size = new System.Drawing.Size(145, 13);
            this.lblPassLenght.TabIndex = 2;
            this.lblPassLenght.Text = "No password is required";
            // 
            // lblStongPassword
            // 
            this.lblStongPassword.AutoSize = true;
            this.lblStongPassword.Location = new System.Drawing.Point(12, 25);
            this.lblStongPassword.Name = "lblStongPassword";
            this.lblStongPassword.Size = new System.Drawing.Size(59, 13);
            this.lblStongPassword.TabIndex = 4;
            this.lblStongPassword.Text = "Unknown";
            // 
            // lblPasswordMaxAge
            // 
            this.lblPasswordMaxAge.AutoSize = true;
            this.lblPasswordMaxAge.Location = new System.Drawing.Point(12, 51);
            this.lblPasswordMaxAge.Name = "lblPasswordMaxAge";
            this.lblPasswordMaxAge.Size = new System.Drawing.Size(154, 13);
            this.lblPasswordMaxAge.TabIndex = 6;
            this.lblPasswordMaxAge.Text = "Password does not expire";
            // 
            // lblPasswordMinAge
            // 
            this.lblPasswordMinAge.AutoSize = true;
            this.lblPasswordMinAge.Location = new System.Drawing.Point(12, 64);
            this.lblPasswordMinAge.Name = "lblPasswordMinAge";
            this.lblPasswordMinAge.Size = new System.Drawing.Size(229, 13);
            this.lblPasswordMinAge.TabIndex = 9;
            this.lblPasswordMinAge.Text = "Password can be changed immediately";
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.btnClose.Location = new System.Drawing.Point(232, 173);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(110, 28);
            this.btnClose.TabIndex = 11;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblPassHistoryLenght
            // 
            this.lblPassHistoryLenght.AutoSize = true;
            this.lblPassHistoryLenght.Location = new System.Drawing.Point(12, 77);
            this.lblPassHistoryLenght.Name = "lblPassHistoryLenght";
            this.lblPassHistoryLenght.Size = new System.Drawing.Size(168, 13);
            this.lblPassHistoryLenght.TabIndex = 13;
            this.lblPassHistoryLenght.Text = "Password history is not kept";
            // 
            // pnlLockout
            // 
            this.pnlLockout.Controls.Add(this.lblValueLockoutAttempts);
            this.pnlLockout.Location = new System.Drawing.Point(14, 93);
            this.pnlLockout.Name = "pnlLockout";
            this.pnlLockout.Size = new System.Drawing.Size(538, 42);
            this.pnlLockout.TabIndex = 15;
            // 
            // lblValueLockoutAttempts
            // 
            this.lblValueLockoutAttempts.AutoSize = true;
            this.lblValueLockoutAttempts.Location = new System.Drawing.Point(3, 10);
            this.lblValueLockoutAttempts.Name = "lblValueLockoutAttempts";
            this.lblValueLockoutAttempts.Size = new System.Drawing.Size(58, 13);
            this.lblValueLockoutAttempts.TabIndex = 1;
            this.lblValueLockoutAttempts.Text = "unknown";
            // 
            // lblCachedInformationNote
            // 
            this.lblCachedInformationNote.AutoSize = true;
            this.lblCachedInformationNote.Location = new System.Drawing.Point(17, 150);
            this.lblCachedInformationNote.Name = "lblCachedInformationNote";
            this.lblCachedInformationNote.Size = new System.Drawing.Size(349, 13);
            this.lblCachedInformationNote.TabIndex = 16;
            this.lblCachedInformationNote.Text = "You are viewing CACHED information. It was actual on {0}.";
            this.lblCachedInformationNote.Visible = false;
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(12, 9);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Size = new System.Drawing.Size(332, 13);
            this.lblDomain.TabIndex = 17;
            this.lblDomain.Text = DOMAIN_MESSAGE;
            // 
            // PasswordPolicyForm
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(567, 213);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.lblCachedInformationNote);
            this.Controls.Add(this.pnlLockout);
            this.Controls.Add(this.lblPassHistoryLenght);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblPasswordMinAge);
            this.Controls.Add(this.lblPasswordMaxAge);
            this.Controls.Add(this.lblStongPassword);
            this.Controls.Add(this.lblPassLenght);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(573, 222);
            this.Name = "PasswordPolicyForm";
            this.Text = "Active Directory Object Manager - Password Policy";
            this.pnlLockout.ResumeLayout(false);
            this.pnlLockout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates new.
        /// Sets the window contents according to the information sent.
        /// </summary>
        /// <param name="passwordPolicyInformation">The password policy information.</param>
        /// <param name="domain">The domain for which the information has been fetched.</param>
        public PasswordPolicyForm(QueryResult<PasswordPolicyInformation> passwordPolicyInformation, string domain)
        {
            // Arguments are checked before any control is created, so a null or empty domain or a
            // null result throws ArgumentException.
            if (String.IsNullOrEmpty(domain) || passwordPolicyInformation == null)
            {
                throw new ArgumentException("Password policy information and domain must be provided!");
            }

            InitializeComponent();

            // Both conditions are needed because CachedTime.Value is read below; a cached result
            // without a time shows no note.
            if (passwordPolicyInformation.AdditionalInformation == ResultInformation.Cached &&
                passwordPolicyInformation.CachedTime != null)
            {
                lblCachedInformationNote.Visible = true;
                // The designer text is read first because it is the template, and the constructor
                // fills it only once, so its {0} slot is still present.
                string msg = lblCachedInformationNote.Text;
                lblCachedInformationNote.Text = String.Format(msg,
                    passwordPolicyInformation.CachedTime.Value.ToShortDateString());
            }

            // Result may be null here, in which case DisplayInformation sets only the domain line
            // and leaves every other label at its designer default.
            DisplayInformation(passwordPolicyInformation.Result, domain);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Displays the specified information. If the information is null
        /// places unknown status in places where there is normally some information.
        /// </summary>
        /// <param name="passwordPolicyInformation"></param>
        /// <param name="domain"></param>
        public void DisplayInformation(PasswordPolicyInformation passwordPolicyInformation, string domain)
        {
            lblDomain.Text = String.Format(DOMAIN_MESSAGE, domain);
            if (passwordPolicyInformation != null)
            {
                // A threshold of zero hides the whole lockout panel, although its text is still
                // built below.
                pnlLockout.Visible = passwordPolicyInformation.lockoutThreshold != 0;

                // The cast truncates, so a 30.9-minute duration shows "for 30 minutes". Anything
                // under one minute, including zero or a negative value, falls to "forever".
                int minutes = (int)passwordPolicyInformation.lockoutDuration.TotalMinutes;
                string timeString;

                if (minutes > 0)
                {
                    timeString = String.Format(TRESHOLD_LOCKOUT_DURATION_FORMAT, minutes);
                }
                else //lock out forever
                {
                    timeString = TRESHOLD_LOCKOUT_DURATION_FOREVER;
                }

                lblValueLockoutAttempts.Text =
                    String.Format(TRESHOLD_MESSAGE, passwordPolicyInformation.lockoutThreshold, timeString);

                // Each of the following settings replaces the designer text only when it is
                // nonzero, so a zero value keeps the default phrasing.
                if (passwordPolicyInformation.passwordHistoryLenght != 0)
                {
                    lblPassHistoryLenght.Text =
                        String.Format(PASSWORD_HISTORY_LENGHT_MESSAGE, passwordPolicyInformation.passwordHistoryLenght);
                }

                if (passwordPolicyInformation.minimumPasswordLenght != 0)
                {
                    lblPassLenght.Text =
                        String.Format(PASSWORD_LENGHT_MESSAGE, passwordPolicyInformation.minimumPasswordLenght);
                }

                // Days is the whole-day part of the TimeSpan, so 42 days and 12 hours is shown as
                // 42.
                if (passwordPolicyInformation.maxPasswordAge.Days != 0)
                {
                    lblPasswordMaxAge.Text =
                        String.Format(PASSWORD_MAX_AGE_MESSAGE, passwordPolicyInformation.maxPasswordAge.Days);
                }

                if (passwordPolicyInformation.minPasswordAge.Days != 0)
                {
                    lblPasswordMinAge.Text =
                        String.Format(PASSWORD_MIN_AGE_MESSAGE, passwordPolicyInformation.minPasswordAge.Days);
                }

                // This is an exact equality test, so any value other than DOMAIN_PASSWORD_COMPLEX
                // on its own is reported as not required.
                if (passwordPolicyInformation.passwordPolicyProperties ==
                    PasswordPolicyProperties.DOMAIN_PASSWORD_COMPLEX)
                {
                    lblStongPassword.Text = STRONG_PASSWORD_REQUIRED_MESSAGE;
                }
                else
                {
                    lblStongPassword.Text = STRONG_PASSWORD_NOT_REQUIRED_MESSAGE;
                }
            }
        }

        /// <summary>
        /// Because the button's DialogResult is Cancel, a ShowDialog caller sees Cancel when the
        /// dialog is closed this way.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion        
        #endregion
    }
}
