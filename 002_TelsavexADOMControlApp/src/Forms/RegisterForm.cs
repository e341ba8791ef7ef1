using System;
using System.Drawing;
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
        private readonly TextBox txtActivationKey = new TextBox { Location = new Point(12, 32), Width = 400 };
        private readonly ActivationInformation activationInformation = new ActivationInformation(SettingsManager.General.ActivationKey) { Location = new Point(12, 64), Width = 400 };

        public RegisterForm()
        {
            Text = "Register TELSAVEX Object Manager";
            ClientSize = new Size(424, 136);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;

            Button btnRegister = new Button { Text = "Register", Location = new Point(232, 100), Width = 86 };
            Button btnCancel = new Button { Text = "Cancel", Location = new Point(326, 100), Width = 86, DialogResult = DialogResult.Cancel };
            btnRegister.Click += btnRegister_Click;
            txtActivationKey.TextChanged += delegate { activationInformation.DisplayInformation(txtActivationKey.Text); };

            Controls.AddRange(new Control[] { new Label { Text = "Activation key:", Location = new Point(12, 12), AutoSize = true }, txtActivationKey, activationInformation, btnRegister, btnCancel });
            AcceptButton = btnRegister;
            CancelButton = btnCancel;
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
