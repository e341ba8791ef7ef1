namespace Telsavex.Adom.ControlApp.Forms
{
	partial class DownloadAndRunTasksManagerForm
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
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listTasks = new System.Windows.Forms.ListBox();
			this.pnlTaskDesiredStatus = new System.Windows.Forms.GroupBox();
			this.chkDesireToDelete = new System.Windows.Forms.CheckBox();
			this.chkDesireToDownload = new System.Windows.Forms.CheckBox();
			this.chkDesireToRun = new System.Windows.Forms.CheckBox();
			this.pnlInialStatus = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.chkDelete = new System.Windows.Forms.CheckBox();
			this.chkDownload = new System.Windows.Forms.CheckBox();
			this.chkRun = new System.Windows.Forms.CheckBox();
			this.btnRun = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnMoreInfo = new System.Windows.Forms.Button();
			this.backgroundWorkerTaskExecution = new System.ComponentModel.BackgroundWorker();
			this.pnlTaskDesiredStatus.SuspendLayout();
			this.pnlInialStatus.SuspendLayout();
			this.SuspendLayout();
			// 
			// listTasks
			// 
			this.listTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.listTasks.DisplayMember = "ID";
			this.listTasks.FormattingEnabled = true;
			this.listTasks.Location = new System.Drawing.Point(12, 12);
			this.listTasks.Name = "listTasks";
			this.listTasks.Size = new System.Drawing.Size(331, 264);
			this.listTasks.TabIndex = 0;
			this.listTasks.SelectedIndexChanged += new System.EventHandler(this.listTasks_SelectedIndexChanged);
			// 
			// pnlTaskDesiredStatus
			// 
			this.pnlTaskDesiredStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlTaskDesiredStatus.Controls.Add(this.chkDesireToDelete);
			this.pnlTaskDesiredStatus.Controls.Add(this.chkDesireToDownload);
			this.pnlTaskDesiredStatus.Controls.Add(this.chkDesireToRun);
			this.pnlTaskDesiredStatus.Location = new System.Drawing.Point(349, 12);
			this.pnlTaskDesiredStatus.Name = "pnlTaskDesiredStatus";
			this.pnlTaskDesiredStatus.Size = new System.Drawing.Size(156, 100);
			this.pnlTaskDesiredStatus.TabIndex = 1;
			this.pnlTaskDesiredStatus.TabStop = false;
			this.pnlTaskDesiredStatus.Text = "Desired Status";
			// 
			// chkDesireToDelete
			// 
			this.chkDesireToDelete.AutoSize = true;
			this.chkDesireToDelete.Location = new System.Drawing.Point(6, 66);
			this.chkDesireToDelete.Name = "chkDesireToDelete";
			this.chkDesireToDelete.Size = new System.Drawing.Size(63, 17);
			this.chkDesireToDelete.TabIndex = 2;
			this.chkDesireToDelete.Text = "Delete";
			this.chkDesireToDelete.UseVisualStyleBackColor = true;
			this.chkDesireToDelete.CheckedChanged += new System.EventHandler(this.chkDesire_CheckedChanged);
			// 
			// chkDesireToDownload
			// 
			this.chkDesireToDownload.AutoSize = true;
			this.chkDesireToDownload.Location = new System.Drawing.Point(6, 20);
			this.chkDesireToDownload.Name = "chkDesireToDownload";
			this.chkDesireToDownload.Size = new System.Drawing.Size(82, 17);
			this.chkDesireToDownload.TabIndex = 0;
			this.chkDesireToDownload.Text = "Download";
			this.chkDesireToDownload.UseVisualStyleBackColor = true;
			this.chkDesireToDownload.CheckedChanged += new System.EventHandler(this.chkDesire_CheckedChanged);
			// 
			// chkDesireToRun
			// 
			this.chkDesireToRun.AutoSize = true;
			this.chkDesireToRun.Location = new System.Drawing.Point(6, 43);
			this.chkDesireToRun.Name = "chkDesireToRun";
			this.chkDesireToRun.Size = new System.Drawing.Size(48, 17);
			this.chkDesireToRun.TabIndex = 1;
			this.chkDesireToRun.Text = "Run";
			this.chkDesireToRun.UseVisualStyleBackColor = true;
			this.chkDesireToRun.CheckedChanged += new System.EventHandler(this.chkDesire_CheckedChanged);
			// 
			// pnlInialStatus
			// 
			this.pnlInialStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlInialStatus.Controls.Add(this.label3);
			this.pnlInialStatus.Controls.Add(this.label2);
			this.pnlInialStatus.Controls.Add(this.label1);
			this.pnlInialStatus.Controls.Add(this.chkDelete);
			this.pnlInialStatus.Controls.Add(this.chkDownload);
			this.pnlInialStatus.Controls.Add(this.chkRun);
			this.pnlInialStatus.Location = new System.Drawing.Point(349, 118);
			this.pnlInialStatus.Name = "pnlInialStatus";
			this.pnlInialStatus.Size = new System.Drawing.Size(156, 100);
			this.pnlInialStatus.TabIndex = 3;
			this.pnlInialStatus.TabStop = false;
			this.pnlInialStatus.Text = "Initial Status";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(27, 67);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(44, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Delete";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(27, 44);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(29, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Run";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(25, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(63, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "Download";
			// 
			// chkDelete
			// 
			this.chkDelete.AutoSize = true;
			this.chkDelete.Enabled = false;
			this.chkDelete.Location = new System.Drawing.Point(6, 66);
			this.chkDelete.Name = "chkDelete";
			this.chkDelete.Size = new System.Drawing.Size(15, 14);
			this.chkDelete.TabIndex = 2;
			this.chkDelete.UseVisualStyleBackColor = true;
			// 
			// chkDownload
			// 
			this.chkDownload.AutoSize = true;
			this.chkDownload.Enabled = false;
			this.chkDownload.Location = new System.Drawing.Point(6, 20);
			this.chkDownload.Name = "chkDownload";
			this.chkDownload.Size = new System.Drawing.Size(15, 14);
			this.chkDownload.TabIndex = 0;
			this.chkDownload.UseVisualStyleBackColor = true;
			// 
			// chkRun
			// 
			this.chkRun.AutoSize = true;
			this.chkRun.Enabled = false;
			this.chkRun.Location = new System.Drawing.Point(6, 43);
			this.chkRun.Name = "chkRun";
			this.chkRun.Size = new System.Drawing.Size(15, 14);
			this.chkRun.TabIndex = 1;
			this.chkRun.UseVisualStyleBackColor = true;
			// 
			// btnRun
			// 
			this.btnRun.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRun.Location = new System.Drawing.Point(349, 253);
			this.btnRun.Name = "btnRun";
			this.btnRun.Size = new System.Drawing.Size(75, 23);
			this.btnRun.TabIndex = 5;
			this.btnRun.Text = "&Run Tasks";
			this.btnRun.UseVisualStyleBackColor = true;
			this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(430, 253);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 6;
			this.btnClose.Text = "&Close";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// btnMoreInfo
			// 
			this.btnMoreInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMoreInfo.Enabled = false;
			this.btnMoreInfo.Location = new System.Drawing.Point(349, 224);
			this.btnMoreInfo.Name = "btnMoreInfo";
			this.btnMoreInfo.Size = new System.Drawing.Size(75, 23);
			this.btnMoreInfo.TabIndex = 4;
			this.btnMoreInfo.Text = "&MoreInfo..";
			this.btnMoreInfo.UseVisualStyleBackColor = true;
			this.btnMoreInfo.Visible = false;
			this.btnMoreInfo.Click += new System.EventHandler(this.btnMoreInfo_Click);
			// 
			// backgroundWorkerTaskExecution
			// 
			this.backgroundWorkerTaskExecution.WorkerSupportsCancellation = true;
			this.backgroundWorkerTaskExecution.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerTaskExecution_DoWork);
			this.backgroundWorkerTaskExecution.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerTaskExecution_RunWorkerCompleted);
			// 
			// DownloadAndRunTasksManagerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(508, 290);
			this.Controls.Add(this.btnMoreInfo);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnRun);
			this.Controls.Add(this.pnlInialStatus);
			this.Controls.Add(this.pnlTaskDesiredStatus);
			this.Controls.Add(this.listTasks);
			this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.MinimumSize = new System.Drawing.Size(516, 317);
			this.Name = "DownloadAndRunTasksManagerForm";
			this.Text = "TELSAVEX Object Manager 2009 - Download And Run Tasks Manager";
			this.Load += new System.EventHandler(this.DownloadAndRunTasksManagerForm_Load);
			this.pnlTaskDesiredStatus.ResumeLayout(false);
			this.pnlTaskDesiredStatus.PerformLayout();
			this.pnlInialStatus.ResumeLayout(false);
			this.pnlInialStatus.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.ListBox listTasks;
		private System.Windows.Forms.GroupBox pnlTaskDesiredStatus;
		private System.Windows.Forms.CheckBox chkDesireToDelete;
		private System.Windows.Forms.CheckBox chkDesireToDownload;
		private System.Windows.Forms.CheckBox chkDesireToRun;
		private System.Windows.Forms.GroupBox pnlInialStatus;
		private System.Windows.Forms.CheckBox chkDelete;
		private System.Windows.Forms.CheckBox chkDownload;
		private System.Windows.Forms.CheckBox chkRun;
		private System.Windows.Forms.Button btnRun;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnMoreInfo;
		private System.ComponentModel.BackgroundWorker backgroundWorkerTaskExecution;
	}
}
