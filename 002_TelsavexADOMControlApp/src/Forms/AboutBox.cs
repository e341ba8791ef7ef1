using System.Windows.Forms;
using Telsavex.Adom.ControlApp.Controls;
using Telsavex.ADOM.Common;

namespace Telsavex.Adom.ControlApp.Forms
{
    /// <summary>
    /// Shows the product, its version and its licence.
    /// </summary>
    internal class AboutBox : AdomForm
    {
        private Label lblProduct;
        private Label lblVersion;
        private ActivationInformation activationInformation;
        private Button btnOk;

        public AboutBox()
        {
            InitializeComponent();

            lblVersion.Text = "Version " + GetType().Assembly.GetName().Version;
            activationInformation.DisplayInformation(SettingsManager.General.ActivationKey);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer method.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.activationInformation = new Telsavex.Adom.ControlApp.Controls.ActivationInformation();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.AutoSize = true;
            this.lblProduct.Location = new System.Drawing.Point(12, 12);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(380, 13);
            this.lblProduct.TabIndex = 0;
            this.lblProduct.Text = "TELSAVEX Object Manager 2009 for Microsoft® Active Directory";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(12, 32);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(52, 13);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = "Version";
            // 
            // activationInformation
            // 
            this.activationInformation.Location = new System.Drawing.Point(12, 52);
            this.activationInformation.Name = "activationInformation";
            this.activationInformation.Size = new System.Drawing.Size(400, 40);
            this.activationInformation.TabIndex = 2;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(326, 104);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(86, 28);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // AboutBox
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOk;
            this.ClientSize = new System.Drawing.Size(424, 144);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.activationInformation);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblProduct);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.Text = "About TELSAVEX Object Manager";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
