using System;
using System.Windows.Forms;
using Telsavex.Adom.ControlApp.Controls;
using Telsavex.Adom.ControlApp.Helpers;
using Telsavex.ADOM.Common;
using Telsavex.ADOM.Common.Communication;
using Telsavex.ADOM.ControlApp.Helpers;

namespace Telsavex.Adom.ControlApp.Forms
{
    /// <summary>
    /// Takes a new activation key and hands it to the service, which stores it if it is a valid one
    /// </summary>
    internal class RegisterForm : AdomForm
    {
        private Label lblActivationKey;
        private TextBox txtActivationKey;
        private ActivationInformation activationInformation;
        private Button btnRegister;
        private Button btnCancel;

        public RegisterForm()
        {
            InitializeComponent();

            activationInformation.DisplayInformation(SettingsManager.General.ActivationKey);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer method.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblActivationKey = new System.Windows.Forms.Label();
            this.txtActivationKey = new System.Windows.Forms.TextBox();
            this.activationInformation = new Telsavex.Adom.ControlApp.Controls.ActivationInformation();
            this.btnRegister = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblActivationKey
            // 
            this.lblActivationKey.AutoSize = true;
            this.lblActivationKey.Location = new System.Drawing.Point(12, 12);
            this.lblActivationKey.Name = "lblActivationKey";
            this.lblActivationKey.Size = new System.Drawing.Size(95, 13);
            this.lblActivationKey.TabIndex = 0;
            this.lblActivationKey.Text = "Activation key:";
            // 
            // txtActivationKey
            // 
            this.txtActivationKey.Location = new System.Drawing.Point(12, 32);
            this.txtActivationKey.Name = "txtActivationKey";
            this.txtActivationKey.Size = new System.Drawing.Size(400, 21);
            this.txtActivationKey.TabIndex = 1;
            this.txtActivationKey.TextChanged += new System.EventHandler(this.txtActivationKey_TextChanged);
            // 
            // activationInformation
            // 
            this.activationInformation.Location = new System.Drawing.Point(12, 64);
            this.activationInformation.Name = "activationInformation";
            this.activationInformation.Size = new System.Drawing.Size(400, 40);
            this.activationInformation.TabIndex = 2;
            // 
            // btnRegister
            // 
            this.btnRegister.Location = new System.Drawing.Point(232, 116);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(86, 28);
            this.btnRegister.TabIndex = 3;
            this.btnRegister.Text = "Register";
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(326, 116);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(86, 28);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // RegisterForm
            // 
            this.AcceptButton = this.btnRegister;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(424, 156);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnRegister);
            this.Controls.Add(this.activationInformation);
            this.Controls.Add(this.txtActivationKey);
            this.Controls.Add(this.lblActivationKey);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterForm";
            this.Text = "Register TELSAVEX Object Manager";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private void txtActivationKey_TextChanged(object sender, EventArgs e)
        {
            activationInformation.DisplayInformation(txtActivationKey.Text);
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            string activationKey = txtActivationKey.Text.Trim();
            if (activationKey.Length == 0)
            {
                Misc.ShowErrorMessage("Please enter the activation key.");
                return;
            }

            ICommunicationService service = CommunicationHelper.CommunicationService;
            if (service == null)
            {
                UserNotificationHelper.NotifyServiceUnavailable();
            }
            else if (service.ChangeActivationKey(activationKey))
            {
                Misc.ShowMessage("TELSAVEX Object Manager is now registered.");
                DialogResult = DialogResult.OK;
            }
            else
            {
                Misc.ShowErrorMessage("The activation key is not valid.");
            }
        }
    }
}
