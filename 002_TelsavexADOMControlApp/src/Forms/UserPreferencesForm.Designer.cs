using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telsavex.Adom.ControlApp.Forms
{
    partial class UserPreferencesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            SettingsSaved = null;
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabExpirationNotification = new System.Windows.Forms.TabPage();
            this.chkAlwaysNotify = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod = new Telsavex.Adom.ControlApp.Controls.TimeSpanInputControl();
            this.groupBoxNotifications = new System.Windows.Forms.GroupBox();
            this.chkShowImminentNotificationOnly = new System.Windows.Forms.CheckBox();
            this.chkShowAccountNotification = new System.Windows.Forms.CheckBox();
            this.chkShowPasswordNotification = new System.Windows.Forms.CheckBox();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.chkDisplayCloseButton = new System.Windows.Forms.CheckBox();
            this.tabDownloadAndRun = new System.Windows.Forms.TabPage();
            this.chkShowErrorMessages = new System.Windows.Forms.CheckBox();
            this.chkShowDownloadAndRunManagerButton = new System.Windows.Forms.CheckBox();
            this.pnlRunSubphase = new System.Windows.Forms.GroupBox();
            this.chkNotifyRunFinishes = new System.Windows.Forms.CheckBox();
            this.chkNotifyRunStarts = new System.Windows.Forms.CheckBox();
            this.pnlDownloadSubphase = new System.Windows.Forms.GroupBox();
            this.chkNotifyDownloadFinishes = new System.Windows.Forms.CheckBox();
            this.chkNotifyDownloadStarts = new System.Windows.Forms.CheckBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.chkNotifyUponMachineUnlock = new System.Windows.Forms.CheckBox();
            this.tabControl1.SuspendLayout();
            this.tabExpirationNotification.SuspendLayout();
            this.groupBoxNotifications.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.tabDownloadAndRun.SuspendLayout();
            this.pnlRunSubphase.SuspendLayout();
            this.pnlDownloadSubphase.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(412, 335);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(331, 335);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabExpirationNotification);
            this.tabControl1.Controls.Add(this.tabGeneral);
            this.tabControl1.Controls.Add(this.tabDownloadAndRun);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(579, 329);
            this.tabControl1.TabIndex = 6;
            // 
            // tabExpirationNotification
            // 
            this.tabExpirationNotification.Controls.Add(this.chkNotifyUponMachineUnlock);
            this.tabExpirationNotification.Controls.Add(this.chkAlwaysNotify);
            this.tabExpirationNotification.Controls.Add(this.label1);
            this.tabExpirationNotification.Controls.Add(this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod);
            this.tabExpirationNotification.Controls.Add(this.groupBoxNotifications);
            this.tabExpirationNotification.Location = new System.Drawing.Point(4, 22);
            this.tabExpirationNotification.Name = "tabExpirationNotification";
            this.tabExpirationNotification.Padding = new System.Windows.Forms.Padding(3);
            this.tabExpirationNotification.Size = new System.Drawing.Size(571, 303);
            this.tabExpirationNotification.TabIndex = 0;
            this.tabExpirationNotification.Text = "Expiration Notification";
            this.tabExpirationNotification.UseVisualStyleBackColor = true;
            // 
            // chkAlwaysNotify
            // 
            this.chkAlwaysNotify.AutoSize = true;
            this.chkAlwaysNotify.Location = new System.Drawing.Point(15, 161);
            this.chkAlwaysNotify.Name = "chkAlwaysNotify";
            this.chkAlwaysNotify.Size = new System.Drawing.Size(103, 17);
            this.chkAlwaysNotify.TabIndex = 3;
            this.chkAlwaysNotify.Text = "Always Notify";
            this.chkAlwaysNotify.UseVisualStyleBackColor = true;
            this.chkAlwaysNotify.CheckedChanged += new System.EventHandler(this.chkAlwaysNotify_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(5, 131);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(305, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Notify when password/account expires in less than";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // timeSpanUserPasswordExpirationMaximumNotifieblePeriod
            // 
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.Location = new System.Drawing.Point(308, 125);
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.MaxMinutes = ((long)(525600));
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.MinimumSize = new System.Drawing.Size(229, 27);
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.MinMinutes = ((long)(1440));
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.Name = "timeSpanUserPasswordExpirationMaximumNotifieblePeriod";
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.SelectedMetric = Telsavex.Adom.ControlApp.Controls.TimeSpanInputControl.TimeSpanInputControlMetrics.Days;
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.Size = new System.Drawing.Size(245, 27);
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.TabIndex = 4;
            this.timeSpanUserPasswordExpirationMaximumNotifieblePeriod.Value = System.TimeSpan.Parse("14.00:00:00");
            // 
            // groupBoxNotifications
            // 
            this.groupBoxNotifications.Controls.Add(this.chkShowImminentNotificationOnly);
            this.groupBoxNotifications.Controls.Add(this.chkShowAccountNotification);
            this.groupBoxNotifications.Controls.Add(this.chkShowPasswordNotification);
            this.groupBoxNotifications.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBoxNotifications.Location = new System.Drawing.Point(3, 3);
            this.groupBoxNotifications.Name = "groupBoxNotifications";
            this.groupBoxNotifications.Size = new System.Drawing.Size(565, 110);
            this.groupBoxNotifications.TabIndex = 3;
            this.groupBoxNotifications.TabStop = false;
            this.groupBoxNotifications.Text = "Notifications";
            // 
            // chkShowImminentNotificationOnly
            // 
            this.chkShowImminentNotificationOnly.AutoSize = true;
            this.chkShowImminentNotificationOnly.Location = new System.Drawing.Point(12, 72);
            this.chkShowImminentNotificationOnly.Name = "chkShowImminentNotificationOnly";
            this.chkShowImminentNotificationOnly.Size = new System.Drawing.Size(387, 17);
            this.chkShowImminentNotificationOnly.TabIndex = 2;
            this.chkShowImminentNotificationOnly.Text = "Show Imminent Notification Only (The one that comes sooner )";
            this.chkShowImminentNotificationOnly.UseVisualStyleBackColor = true;
            // 
            // chkShowAccountNotification
            // 
            this.chkShowAccountNotification.AutoSize = true;
            this.chkShowAccountNotification.Location = new System.Drawing.Point(12, 26);
            this.chkShowAccountNotification.Name = "chkShowAccountNotification";
            this.chkShowAccountNotification.Size = new System.Drawing.Size(451, 17);
            this.chkShowAccountNotification.TabIndex = 0;
            this.chkShowAccountNotification.Text = "Show Account Expire Time Notification when password expiration is shown";
            this.chkShowAccountNotification.UseVisualStyleBackColor = true;
            // 
            // chkShowPasswordNotification
            // 
            this.chkShowPasswordNotification.AutoSize = true;
            this.chkShowPasswordNotification.Location = new System.Drawing.Point(12, 49);
            this.chkShowPasswordNotification.Name = "chkShowPasswordNotification";
            this.chkShowPasswordNotification.Size = new System.Drawing.Size(254, 17);
            this.chkShowPasswordNotification.TabIndex = 1;
            this.chkShowPasswordNotification.Text = "Show Password Expire Time Notification";
            this.chkShowPasswordNotification.UseVisualStyleBackColor = true;
            // 
            // tabGeneral
            // 
            this.tabGeneral.Controls.Add(this.chkDisplayCloseButton);
            this.tabGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabGeneral.Name = "tabGeneral";
            this.tabGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabGeneral.Size = new System.Drawing.Size(571, 303);
            this.tabGeneral.TabIndex = 1;
            this.tabGeneral.Text = "General";
            this.tabGeneral.UseVisualStyleBackColor = true;
            // 
            // chkDisplayCloseButton
            // 
            this.chkDisplayCloseButton.AutoSize = true;
            this.chkDisplayCloseButton.Location = new System.Drawing.Point(8, 15);
            this.chkDisplayCloseButton.Name = "chkDisplayCloseButton";
            this.chkDisplayCloseButton.Size = new System.Drawing.Size(278, 17);
            this.chkDisplayCloseButton.TabIndex = 1;
            this.chkDisplayCloseButton.Text = "Display the Close option in the System Tray";
            this.chkDisplayCloseButton.UseVisualStyleBackColor = true;
            // 
            // tabDownloadAndRun
            // 
            this.tabDownloadAndRun.Controls.Add(this.chkShowErrorMessages);
            this.tabDownloadAndRun.Controls.Add(this.chkShowDownloadAndRunManagerButton);
            this.tabDownloadAndRun.Controls.Add(this.pnlRunSubphase);
            this.tabDownloadAndRun.Controls.Add(this.pnlDownloadSubphase);
            this.tabDownloadAndRun.Location = new System.Drawing.Point(4, 22);
            this.tabDownloadAndRun.Name = "tabDownloadAndRun";
            this.tabDownloadAndRun.Padding = new System.Windows.Forms.Padding(3);
            this.tabDownloadAndRun.Size = new System.Drawing.Size(571, 303);
            this.tabDownloadAndRun.TabIndex = 2;
            this.tabDownloadAndRun.Text = "Download And Run";
            this.tabDownloadAndRun.UseVisualStyleBackColor = true;
            // 
            // chkShowErrorMessages
            // 
            this.chkShowErrorMessages.AutoSize = true;
            this.chkShowErrorMessages.Location = new System.Drawing.Point(14, 135);
            this.chkShowErrorMessages.Name = "chkShowErrorMessages";
            this.chkShowErrorMessages.Size = new System.Drawing.Size(316, 17);
            this.chkShowErrorMessages.TabIndex = 7;
            this.chkShowErrorMessages.Text = "Show Error messages upon manual task execution";
            this.chkShowErrorMessages.UseVisualStyleBackColor = true;
            // 
            // chkShowDownloadAndRunManagerButton
            // 
            this.chkShowDownloadAndRunManagerButton.AutoSize = true;
            this.chkShowDownloadAndRunManagerButton.Location = new System.Drawing.Point(14, 112);
            this.chkShowDownloadAndRunManagerButton.Name = "chkShowDownloadAndRunManagerButton";
            this.chkShowDownloadAndRunManagerButton.Size = new System.Drawing.Size(316, 17);
            this.chkShowDownloadAndRunManagerButton.TabIndex = 6;
            this.chkShowDownloadAndRunManagerButton.Text = "Show Download and Run task manager menu item";
            this.chkShowDownloadAndRunManagerButton.UseVisualStyleBackColor = true;
            // 
            // pnlRunSubphase
            // 
            this.pnlRunSubphase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlRunSubphase.Controls.Add(this.chkNotifyRunFinishes);
            this.pnlRunSubphase.Controls.Add(this.chkNotifyRunStarts);
            this.pnlRunSubphase.Location = new System.Drawing.Point(290, 6);
            this.pnlRunSubphase.Name = "pnlRunSubphase";
            this.pnlRunSubphase.Size = new System.Drawing.Size(273, 100);
            this.pnlRunSubphase.TabIndex = 6;
            this.pnlRunSubphase.TabStop = false;
            this.pnlRunSubphase.Text = "Run (Execution) subphase";
            // 
            // chkNotifyRunFinishes
            // 
            this.chkNotifyRunFinishes.AutoSize = true;
            this.chkNotifyRunFinishes.Location = new System.Drawing.Point(6, 43);
            this.chkNotifyRunFinishes.Name = "chkNotifyRunFinishes";
            this.chkNotifyRunFinishes.Size = new System.Drawing.Size(199, 17);
            this.chkNotifyRunFinishes.TabIndex = 5;
            this.chkNotifyRunFinishes.Text = "Notify when execution finishes";
            this.chkNotifyRunFinishes.UseVisualStyleBackColor = true;
            // 
            // chkNotifyRunStarts
            // 
            this.chkNotifyRunStarts.AutoSize = true;
            this.chkNotifyRunStarts.Location = new System.Drawing.Point(6, 20);
            this.chkNotifyRunStarts.Name = "chkNotifyRunStarts";
            this.chkNotifyRunStarts.Size = new System.Drawing.Size(188, 17);
            this.chkNotifyRunStarts.TabIndex = 4;
            this.chkNotifyRunStarts.Text = "Notify when execution starts";
            this.chkNotifyRunStarts.UseVisualStyleBackColor = true;
            // 
            // pnlDownloadSubphase
            // 
            this.pnlDownloadSubphase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDownloadSubphase.Controls.Add(this.chkNotifyDownloadFinishes);
            this.pnlDownloadSubphase.Controls.Add(this.chkNotifyDownloadStarts);
            this.pnlDownloadSubphase.Location = new System.Drawing.Point(8, 6);
            this.pnlDownloadSubphase.Name = "pnlDownloadSubphase";
            this.pnlDownloadSubphase.Size = new System.Drawing.Size(276, 100);
            this.pnlDownloadSubphase.TabIndex = 3;
            this.pnlDownloadSubphase.TabStop = false;
            this.pnlDownloadSubphase.Text = "Download subphase";
            // 
            // chkNotifyDownloadFinishes
            // 
            this.chkNotifyDownloadFinishes.AutoSize = true;
            this.chkNotifyDownloadFinishes.Location = new System.Drawing.Point(6, 43);
            this.chkNotifyDownloadFinishes.Name = "chkNotifyDownloadFinishes";
            this.chkNotifyDownloadFinishes.Size = new System.Drawing.Size(198, 17);
            this.chkNotifyDownloadFinishes.TabIndex = 5;
            this.chkNotifyDownloadFinishes.Text = "Notify when download finishes";
            this.chkNotifyDownloadFinishes.UseVisualStyleBackColor = true;
            // 
            // chkNotifyDownloadStarts
            // 
            this.chkNotifyDownloadStarts.AutoSize = true;
            this.chkNotifyDownloadStarts.Location = new System.Drawing.Point(6, 20);
            this.chkNotifyDownloadStarts.Name = "chkNotifyDownloadStarts";
            this.chkNotifyDownloadStarts.Size = new System.Drawing.Size(187, 17);
            this.chkNotifyDownloadStarts.TabIndex = 4;
            this.chkNotifyDownloadStarts.Text = "Notify when download starts";
            this.chkNotifyDownloadStarts.UseVisualStyleBackColor = true;
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(492, 335);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 7;
            this.btnApply.Text = "&Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // chkNotifyUponMachineUnlock
            // 
            this.chkNotifyUponMachineUnlock.AutoSize = true;
            this.chkNotifyUponMachineUnlock.Location = new System.Drawing.Point(15, 280);
            this.chkNotifyUponMachineUnlock.Name = "chkNotifyUponMachineUnlock";
            this.chkNotifyUponMachineUnlock.Size = new System.Drawing.Size(430, 17);
            this.chkNotifyUponMachineUnlock.TabIndex = 6;
            this.chkNotifyUponMachineUnlock.Text = "Show Password Expire Time Notification when the machine is unlocked";
            this.chkNotifyUponMachineUnlock.UseVisualStyleBackColor = true;
            // 
            // UserPreferencesForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(579, 378);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Name = "UserPreferencesForm";
            this.Text = "TELSAVEX Object Manager 2009 – User Preferences";
            this.tabControl1.ResumeLayout(false);
            this.tabExpirationNotification.ResumeLayout(false);
            this.tabExpirationNotification.PerformLayout();
            this.groupBoxNotifications.ResumeLayout(false);
            this.groupBoxNotifications.PerformLayout();
            this.tabGeneral.ResumeLayout(false);
            this.tabGeneral.PerformLayout();
            this.tabDownloadAndRun.ResumeLayout(false);
            this.tabDownloadAndRun.PerformLayout();
            this.pnlRunSubphase.ResumeLayout(false);
            this.pnlRunSubphase.PerformLayout();
            this.pnlDownloadSubphase.ResumeLayout(false);
            this.pnlDownloadSubphase.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabExpirationNotification;
        private System.Windows.Forms.TabPage tabGeneral;
        private System.Windows.Forms.CheckBox chkDisplayCloseButton;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.CheckBox chkShowAccountNotification;
        private System.Windows.Forms.CheckBox chkShowImminentNotificationOnly;
        private System.Windows.Forms.CheckBox chkShowPasswordNotification;
        private System.Windows.Forms.GroupBox groupBoxNotifications;
        private System.Windows.Forms.Label label1;
        private Controls.TimeSpanInputControl timeSpanUserPasswordExpirationMaximumNotifieblePeriod;
        private System.Windows.Forms.TabPage tabDownloadAndRun;
        private System.Windows.Forms.GroupBox pnlRunSubphase;
        private System.Windows.Forms.CheckBox chkNotifyRunFinishes;
        private System.Windows.Forms.CheckBox chkNotifyRunStarts;
        private System.Windows.Forms.GroupBox pnlDownloadSubphase;
        private System.Windows.Forms.CheckBox chkNotifyDownloadFinishes;
        private System.Windows.Forms.CheckBox chkNotifyDownloadStarts;
        private System.Windows.Forms.CheckBox chkShowErrorMessages;
        private System.Windows.Forms.CheckBox chkShowDownloadAndRunManagerButton;
        private System.Windows.Forms.CheckBox chkAlwaysNotify;
        private System.Windows.Forms.CheckBox chkNotifyUponMachineUnlock;
    }
}
