/*
 * Shows a single label describing how an activation key is licensed. The keyed constructor builds
 * the label and then fills it through DisplayInformation. That method turns the key into a
 * LicenseInformation and picks one message by its license type, and for demo keys it also asks
 * ActivationManager for the remaining trial days. The parameterless constructor keeps the designer
 * text until DisplayInformation is called, and calling the method again replaces the text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


using Telsavex.ADOM.Common.Helpers.Security;
using Telsavex.Adom.ControlApp.Helpers;

namespace Telsavex.Adom.ControlApp.Controls
{
    /// <summary>
    /// Shows activation information.
    /// </summary>
    public class ActivationInformation : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Label lblLicenseInformation;

        private void InitializeComponent()
        {
            this.lblLicenseInformation = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblLicenseInformation
            // 
            this.lblLicenseInformation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblLicenseInformation.Location = new System.Drawing.Point(0, 0);
            this.lblLicenseInformation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLicenseInformation.Name = "lblLicenseInformation";
            this.lblLicenseInformation.Size = new System.Drawing.Size(393, 23);
            this.lblLicenseInformation.TabIndex = 0;
            this.lblLicenseInformation.Text = "The software is licenesed for {0}.";
            // 
            // ActivationInformation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblLicenseInformation);
            this.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ActivationInformation";
            this.Size = new System.Drawing.Size(393, 23);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Message templates whose {0} slot takes either the remaining trial days or the license's
        /// Data value, depending on the branch taken in DisplayInformation.
        /// </summary>
        private const string DEMO_ACTIVE_MESSAGE = "TELSAVEX Object Manager 2009 is running in trial mode({0} days left)";
        private const string DEMO_EXPIRED_MESSAGE = "TELSAVEX Object Manager 2009 is running in trial mode and your demo period has expired.";
        private const string DOMAIN_WIDE_MESSAGE = "The activation key for TELSAVEX Object Manager 2009 is for the {0} domain.";
        private const string MACHINE_WIDE_MESSAGE = "The activation key for TELSAVEX Object Manager 2009 is for a machine named {0}.";
        private const string USER_WIDE_MESSAGE = "The activation key for TELSAVEX Object Manager 2009 is for a user named {0}.";
        private const string INVALID_ACTIVATION_KEY_MESSAGE = "The specified activation key is invalid.";

        /// <summary>
        /// Creates new instance and displays the information for the specified activation key.
        /// </summary>
        /// <param name="activationKey">The activation key.</param>
        public ActivationInformation(string activationKey)
        {
            // Must run before DisplayInformation because the label it writes to is only created
            // here; reversing the two calls would dereference a null label.
            InitializeComponent();

            DisplayInformation(activationKey);
        }

        public ActivationInformation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the correct text to the embedded labels for the specified activation key.
        /// </summary>
        /// <param name="activationKey"></param>
        public void DisplayInformation(string activationKey)
        {
            LicenseInformation info = new LicenseInformation(activationKey);

            if (info.LicenseType == Telsavex.ADOM.Common.Helpers.Security.LicenseType.Demo)
            {
                int daysLeft = ActivationManager.GetDemoPeriodDaysLeft();

                // A negative count means the trial has ended, while zero still counts as active,
                // so a count of 0 shows "(0 days left)".
                if (daysLeft < 0)
                {
                    lblLicenseInformation.Text = DEMO_EXPIRED_MESSAGE;
                }
                else
                {
                    lblLicenseInformation.Text = String.Format(DEMO_ACTIVE_MESSAGE, daysLeft);
                }
            }
            else if (info.LicenseType == Telsavex.ADOM.Common.Helpers.Security.LicenseType.Domain)
            {
                // Domain, machine and user keys all put info.Data into their template. A license
                // type that matches none of these branches leaves the label text unchanged.
                lblLicenseInformation.Text = String.Format(DOMAIN_WIDE_MESSAGE, info.Data);
            }
            else if (info.LicenseType == Telsavex.ADOM.Common.Helpers.Security.LicenseType.Invalid)
            {
                lblLicenseInformation.Text = INVALID_ACTIVATION_KEY_MESSAGE;
            }
            else if (info.LicenseType == Telsavex.ADOM.Common.Helpers.Security.LicenseType.Machine)
            {
                lblLicenseInformation.Text = String.Format(MACHINE_WIDE_MESSAGE, info.Data);
            }
            else if (info.LicenseType == Telsavex.ADOM.Common.Helpers.Security.LicenseType.User)
            {
                lblLicenseInformation.Text = String.Format(USER_WIDE_MESSAGE, info.Data);
            }            
        }

        /// <summary>
        /// Releases resources used by this class.
        /// </summary>
        /// <param name="disposing">Indicates whether to release managed resource.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, not when called with
            // disposing false from the finalizer path.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
