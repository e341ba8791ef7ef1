using System.Drawing;
using System.Windows.Forms;
using Telsavex.Adom.ControlApp.Controls;
using Telsavex.ADOM.Common;

namespace Telsavex.Adom.ControlApp.Forms
{
    internal class AboutBox : AdomForm
    {
        public AboutBox()
        {
            Text = "About TELSAVEX Object Manager";
            ClientSize = new Size(424, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;

            Button btnOk = new Button { Text = "OK", Location = new Point(326, 84), Width = 86, DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "TELSAVEX Object Manager 2009 for Microsoft® Active Directory", Location = new Point(12, 12), AutoSize = true },
                new Label { Text = "Version " + GetType().Assembly.GetName().Version, Location = new Point(12, 32), AutoSize = true },
                new ActivationInformation(SettingsManager.General.ActivationKey) { Location = new Point(12, 52), Width = 400 },
                btnOk
            });
            AcceptButton = CancelButton = btnOk;
        }
    }
}
