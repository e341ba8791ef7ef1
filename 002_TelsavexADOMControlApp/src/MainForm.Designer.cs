namespace Telsavex.Adom.ControlApp
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.trayIconClickedContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miCheckPasswordExpiration = new System.Windows.Forms.ToolStripMenuItem();
            this.miViewPasswordPolicy = new System.Windows.Forms.ToolStripMenuItem();
            this.miChangePassword = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.miCheckForDownloads = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miPurchaseNow = new System.Windows.Forms.ToolStripMenuItem();
            this.miRegister = new System.Windows.Forms.ToolStripMenuItem();
            this.miPreferences = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.miAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.miClose = new System.Windows.Forms.ToolStripMenuItem();
            this.trayIcon = new Telsavex.Adom.ControlApp.Controls.LoadingAnimationTrayIcon(this.components);
            this.trayIconClickedContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // trayIconClickedContextMenu
            // 
            this.trayIconClickedContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miCheckPasswordExpiration,
            this.miViewPasswordPolicy,
            this.miChangePassword,
            this.toolStripSeparator3,
            this.miCheckForDownloads,
            this.toolStripSeparator1,
            this.miPurchaseNow,
            this.miRegister,
            this.miPreferences,
            this.toolStripSeparator2,
            this.miAbout,
            this.miClose});
            this.trayIconClickedContextMenu.Name = "trayIconClickedContextMenu";
            this.trayIconClickedContextMenu.Size = new System.Drawing.Size(282, 220);
            // 
            // miCheckPasswordExpiration
            // 
            this.miCheckPasswordExpiration.Name = "miCheckPasswordExpiration";
            this.miCheckPasswordExpiration.Size = new System.Drawing.Size(281, 22);
            this.miCheckPasswordExpiration.Text = "Password Expiration";
            this.miCheckPasswordExpiration.Click += new System.EventHandler(this.miCkeckPasswordExpiration_Click);
            // 
            // miViewPasswordPolicy
            // 
            this.miViewPasswordPolicy.Name = "miViewPasswordPolicy";
            this.miViewPasswordPolicy.Size = new System.Drawing.Size(281, 22);
            this.miViewPasswordPolicy.Text = "Password Policy";
            this.miViewPasswordPolicy.ToolTipText = "View the password policy of the domain";
            this.miViewPasswordPolicy.Click += new System.EventHandler(this.miViewPasswordPolicy_Click);
            // 
            // miChangePassword
            // 
            this.miChangePassword.Name = "miChangePassword";
            this.miChangePassword.Size = new System.Drawing.Size(281, 22);
            this.miChangePassword.Text = "Change Password..";
            this.miChangePassword.ToolTipText = "Change a user's password";
            this.miChangePassword.Click += new System.EventHandler(this.miChangePassword_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(278, 6);
            // 
            // miCheckForDownloads
            // 
            this.miCheckForDownloads.Name = "miCheckForDownloads";
            this.miCheckForDownloads.Size = new System.Drawing.Size(281, 22);
            this.miCheckForDownloads.Text = "Download And Run tasks manager..";
            this.miCheckForDownloads.Click += new System.EventHandler(this.miCheckForDownloads_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(278, 6);
            // 
            // miPurchaseNow
            // 
            this.miPurchaseNow.Name = "miPurchaseNow";
            this.miPurchaseNow.Size = new System.Drawing.Size(281, 22);
            this.miPurchaseNow.Text = "Purchase Now...";
            this.miPurchaseNow.Click += new System.EventHandler(this.miPurchaseNow_Click);
            // 
            // miRegister
            // 
            this.miRegister.Name = "miRegister";
            this.miRegister.Size = new System.Drawing.Size(281, 22);
            this.miRegister.Text = "Register...";
            this.miRegister.Click += new System.EventHandler(this.miRegister_Click);
            // 
            // miPreferences
            // 
            this.miPreferences.Name = "miPreferences";
            this.miPreferences.Size = new System.Drawing.Size(281, 22);
            this.miPreferences.Text = "Preferences...";
            this.miPreferences.Click += new System.EventHandler(this.miPreferences_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(278, 6);
            // 
            // miAbout
            // 
            this.miAbout.Name = "miAbout";
            this.miAbout.Size = new System.Drawing.Size(281, 22);
            this.miAbout.Text = "About Object Manager...";
            this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
            // 
            // miClose
            // 
            this.miClose.Name = "miClose";
            this.miClose.Size = new System.Drawing.Size(281, 22);
            this.miClose.Text = "Close";
            this.miClose.Click += new System.EventHandler(miClose_Click);
            // 
            // trayIcon
            // 
            this.trayIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.trayIcon.BalloonTipText = "Adom has started";
            this.trayIcon.BalloonTipTitle = "";
            this.trayIcon.ContextMenu = null;
            this.trayIcon.ContextMenuStrip = this.trayIconClickedContextMenu;
            this.trayIcon.Icon = null;
            this.trayIcon.LoadingAnimatedImage = Telsavex.Adom.ControlApp.Properties.Resources.ajax_loader;
            this.trayIcon.Tag = null;
            this.trayIcon.Text = "Object Manager by TELSAVEX";
            this.trayIcon.Visible = true;
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(368, 317);
            this.Name = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChangePasswordMainForm_FormClosing);
            this.trayIconClickedContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip trayIconClickedContextMenu;
        private System.Windows.Forms.ToolStripMenuItem miCheckPasswordExpiration;
        private System.Windows.Forms.ToolStripMenuItem miViewPasswordPolicy;
        private System.Windows.Forms.ToolStripMenuItem miChangePassword;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem miClose;
        private Telsavex.Adom.ControlApp.Controls.LoadingAnimationTrayIcon trayIcon;
        private System.Windows.Forms.ToolStripMenuItem miAbout;
        private System.Windows.Forms.ToolStripMenuItem miPurchaseNow;
        private System.Windows.Forms.ToolStripMenuItem miRegister;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem miPreferences;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem miCheckForDownloads;
    }
}
