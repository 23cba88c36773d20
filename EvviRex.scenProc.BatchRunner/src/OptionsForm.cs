/*
 * Edits the batch runner's options in a dialog. The constructor first replaces a missing log
 * folder, then copies each value from the shared default settings object into its control, and
 * finally sets which controls are enabled. Each checkbox handler re-runs that enable step, and the
 * browse button fills the folder box. Apply writes every control back to the same settings object
 * before closing. A separate button starts another copy of the executable in worker mode.
 */
namespace EvviRex.scenProc.BatchRunner
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using EvviRex.scenProcBatchRunner;
    using EvviRex.Utils;
    using System.Diagnostics;

    public class OptionsForm : FormMemory
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button cmdApply;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown txtJobTime;
        private System.Windows.Forms.CheckBox chkAutoSaveLog;
        private System.Windows.Forms.Button cmdLogFolder;
        private System.Windows.Forms.TextBox txtLogFolder;
        private System.Windows.Forms.CheckBox chkEmailProgress;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtSMTPServer;
        private System.Windows.Forms.TextBox txtSMTPUser;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtSMTPPassword;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown txtNotificationInterval;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtEmailAddress;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown txtPubPort;
        private System.Windows.Forms.CheckBox chkAutoRequeueFailed;
        private System.Windows.Forms.NumericUpDown txtRequeueCount;
        private System.Windows.Forms.Label label8;
        private Button cmdWorkerOptions;
        private NumericUpDown txtSubPort;
        private Label label9;

        /// <summary>
        /// Creates a new instance of <see cref="OptionsForm"/>.
        /// </summary>
        public OptionsForm() : base(411, 535)
        {
            //
            // Required for Windows Form Designer support.
            //
            this.InitializeComponent();
            // Must run before LogFileFolder is copied into txtLogFolder below, so the box shows
            // the fallback path rather than the missing one.
            CheckLogFolderSet();
            // NumericUpDown.Value throws ArgumentOutOfRangeException when the stored number lies
            // outside the control's Minimum to Maximum range. For example, a MaxJobTime of 0 fails
            // against the designer's 1 to 4500 range, so stored settings must already fit these
            // limits.
            this.txtSubPort.Value = Convert.ToDecimal(scenProcBatchRunnerSettings.Default.SubscribePort);
            this.txtPubPort.Value = Convert.ToDecimal(scenProcBatchRunnerSettings.Default.PublishPort);
            this.txtJobTime.Value = Convert.ToDecimal(scenProcBatchRunnerSettings.Default.MaxJobTime);
            this.chkAutoRequeueFailed.Checked = scenProcBatchRunnerSettings.Default.AutoRequeueFailed;
            this.txtRequeueCount.Value = Convert.ToDecimal(scenProcBatchRunnerSettings.Default.RequeueCount);
            this.chkAutoSaveLog.Checked = scenProcBatchRunnerSettings.Default.AutoSaveLogs;
            this.txtLogFolder.Text = scenProcBatchRunnerSettings.Default.LogFileFolder;
            this.chkEmailProgress.Checked = scenProcBatchRunnerSettings.Default.EmailNotifications;
            this.txtEmailAddress.Text = scenProcBatchRunnerSettings.Default.EmailAddress;
            this.txtSMTPServer.Text = scenProcBatchRunnerSettings.Default.SMTPServer;
            this.txtSMTPUser.Text = scenProcBatchRunnerSettings.Default.SMTPUser;
            this.txtSMTPPassword.Text = scenProcBatchRunnerSettings.Default.SMTPPassword;
            this.txtNotificationInterval.Value = Convert.ToDecimal(scenProcBatchRunnerSettings.Default.NotificationInterval);
            // Called last because a CheckedChanged handler fires only when a checkbox's value
            // actually changes. A setting that stays false never triggers one, so this call sets
            // the initial enabled state.
            this.UpdateEnabled();
        }

        /// <summary>
        /// Replaces the stored log folder with a "lastLogs" folder beside the executable when the
        /// stored one doesn't exist; Directory.Exists is also false for an empty or null path. It
        /// writes to the settings object directly, so the change stays in memory even if the dialog
        /// closes without Apply, and it creates no folder. Example: an executable at
        /// C:\Tools\runner.exe gives C:\Tools\lastLogs.
        /// </summary>
        private static void CheckLogFolderSet()
        {
            if (!System.IO.Directory.Exists(scenProcBatchRunnerSettings.Default.LogFileFolder))
            {
                // Fall back to a folder beside our executable.
                var rootPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                // GetDirectoryName returns null or empty for a root path, and the setting is then
                // left unchanged.
                if (string.IsNullOrEmpty(rootPath))
                    return;
                scenProcBatchRunnerSettings.Default.LogFileFolder = System.IO.Path.Combine(rootPath, "lastLogs");
            }
        }

        /// <summary>
        /// Copies every control back, including ones that UpdateEnabled has disabled, so their last
        /// values are kept. The spinners hold whole numbers, so Convert.ToInt32 converts them
        /// exactly.
        /// </summary>
        private void CmdApplyClick(object sender, System.EventArgs e)
        {
            scenProcBatchRunnerSettings.Default.PublishPort = Convert.ToInt32(this.txtPubPort.Value);
            scenProcBatchRunnerSettings.Default.SubscribePort = Convert.ToInt32(this.txtSubPort.Value);
            scenProcBatchRunnerSettings.Default.MaxJobTime = Convert.ToInt32(this.txtJobTime.Value);
            scenProcBatchRunnerSettings.Default.AutoRequeueFailed = this.chkAutoRequeueFailed.Checked;
            scenProcBatchRunnerSettings.Default.RequeueCount = Convert.ToInt32(this.txtRequeueCount.Value);
            scenProcBatchRunnerSettings.Default.AutoSaveLogs = this.chkAutoSaveLog.Checked;
            scenProcBatchRunnerSettings.Default.LogFileFolder = this.txtLogFolder.Text;
            scenProcBatchRunnerSettings.Default.EmailNotifications = this.chkEmailProgress.Checked;
            scenProcBatchRunnerSettings.Default.EmailAddress = this.txtEmailAddress.Text;
            scenProcBatchRunnerSettings.Default.SMTPServer = this.txtSMTPServer.Text;
            scenProcBatchRunnerSettings.Default.SMTPUser = this.txtSMTPUser.Text;
            scenProcBatchRunnerSettings.Default.SMTPPassword = this.txtSMTPPassword.Text;
            scenProcBatchRunnerSettings.Default.NotificationInterval = Convert.ToInt32(this.txtNotificationInterval.Value);
            // Closes only after all values are written. The settings change in memory here, and
            // nothing in this method saves them.
            Close();
        }

        /// <summary>
        /// Keeps each dependent control's Enabled in step with its checkbox. Auto-save governs the
        /// folder box and browse button, auto-requeue governs the count, and email governs the
        /// address, SMTP fields and interval.
        /// </summary>
        private void UpdateEnabled()
        {
            this.txtLogFolder.Enabled = this.chkAutoSaveLog.Checked;
            this.cmdLogFolder.Enabled = this.chkAutoSaveLog.Checked;
            this.txtRequeueCount.Enabled = this.chkAutoRequeueFailed.Checked;
            this.txtEmailAddress.Enabled = this.chkEmailProgress.Checked;
            this.txtSMTPServer.Enabled = this.chkEmailProgress.Checked;
            this.txtSMTPUser.Enabled = this.chkEmailProgress.Checked;
            this.txtSMTPPassword.Enabled = this.chkEmailProgress.Checked;
            this.txtNotificationInterval.Enabled = this.chkEmailProgress.Checked;
        }

        /// <summary>
        /// The dialog starts at the current folder text; on cancel the text is left as it was.
        /// </summary>
        private void CmdLogFolderClick(object sender, System.EventArgs e)
        {
                // Browse for the log folder.
            FolderBrowserDialog fd = new FolderBrowserDialog();
            fd.Description = "Select log file folder";
            fd.SelectedPath = this.txtLogFolder.Text;
            if (fd.ShowDialog() == DialogResult.OK)
                this.txtLogFolder.Text = fd.SelectedPath;
        }

        private void ChkAutoSaveLogCheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdateEnabled();
        }

        private void ChkEmailProgressCheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdateEnabled();
        }

        private void ChkAutoRequeueFailedCheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdateEnabled();
        }

        /// <summary>
        /// Starts another instance of this same executable with the arguments "worker --options"
        /// and doesn't wait for it. FileName holds only the file name, and the working directory is
        /// set to the executable's folder when that folder is known.
        /// </summary>
        private void cmdWorkerOptions_Click(object sender, System.EventArgs e)
        {
            Process worker = new Process();
            var rootPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            if (!string.IsNullOrEmpty(rootPath))
                worker.StartInfo.WorkingDirectory = rootPath;
            worker.StartInfo.FileName = System.IO.Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);
            worker.StartInfo.Arguments = "worker --options";
            worker.Start();
        }

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsForm));
            cmdApply = new Button();
            label1 = new Label();
            txtJobTime = new NumericUpDown();
            chkAutoSaveLog = new CheckBox();
            cmdLogFolder = new Button();
            txtLogFolder = new TextBox();
            chkEmailProgress = new CheckBox();
            label2 = new Label();
            txtSMTPServer = new TextBox();
            txtSMTPUser = new TextBox();
            label3 = new Label();
            txtSMTPPassword = new TextBox();
            label4 = new Label();
            txtNotificationInterval = new NumericUpDown();
            label5 = new Label();
            txtEmailAddress = new TextBox();
            label6 = new Label();
            label7 = new Label();
            txtPubPort = new NumericUpDown();
            chkAutoRequeueFailed = new CheckBox();
            txtRequeueCount = new NumericUpDown();
            label8 = new Label();
            label9 = new Label();
            txtSubPort = new NumericUpDown();
            cmdWorkerOptions = new Button();
            ((System.ComponentModel.ISupportInitialize)txtJobTime).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtNotificationInterval).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtPubPort).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtRequeueCount).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txtSubPort).BeginInit();
            SuspendLayout();
            // 
            // cmdApply
            // 
            cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            cmdApply.Location = new System.Drawing.Point(287, 459);
            cmdApply.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            cmdApply.Name = "cmdApply";
            cmdApply.Size = new System.Drawing.Size(88, 23);
            cmdApply.TabIndex = 0;
            cmdApply.Text = "Apply";
            cmdApply.UseVisualStyleBackColor = true;
            cmdApply.Click += new System.EventHandler(CmdApplyClick);
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(21, 85);
            label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(189, 15);
            label1.TabIndex = 1;
            label1.Text = "Job timeout (minutes):";
            // 
            // txtJobTime
            // 
            txtJobTime.Location = new System.Drawing.Point(283, 83);
            txtJobTime.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            txtJobTime.Maximum = new decimal(new int[] { 4500, 0, 0, 0 });
            txtJobTime.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            txtJobTime.Name = "txtJobTime";
            txtJobTime.Size = new System.Drawing.Size(96, 23);
            txtJobTime.TabIndex = 2;
            txtJobTime.Value = new decimal(new int[] { 90, 0, 0, 0 });
            // 
            // chkAutoSaveLog
            // 
            chkAutoSaveLog.Location = new System.Drawing.Point(13, 177);
            chkAutoSaveLog.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkAutoSaveLog.Name = "chkAutoSaveLog";
            chkAutoSaveLog.Size = new System.Drawing.Size(368, 17);
            chkAutoSaveLog.TabIndex = 3;
            chkAutoSaveLog.Text = "Automatically save job log files to folder:";
            chkAutoSaveLog.UseVisualStyleBackColor = true;
            chkAutoSaveLog.CheckedChanged += new System.EventHandler(ChkAutoSaveLogCheckedChanged);
            // 
            // cmdLogFolder
            // 
            cmdLogFolder.Location = new System.Drawing.Point(346, 203);
            cmdLogFolder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            cmdLogFolder.Name = "cmdLogFolder";
            cmdLogFolder.Size = new System.Drawing.Size(33, 23);
            cmdLogFolder.TabIndex = 4;
            cmdLogFolder.Text = "...";
            cmdLogFolder.UseVisualStyleBackColor = true;
            cmdLogFolder.Click += new System.EventHandler(CmdLogFolderClick);
            // 
            // txtLogFolder
            // 
            txtLogFolder.Location = new System.Drawing.Point(15, 204);
            txtLogFolder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            txtLogFolder.Name = "txtLogFolder";
            txtLogFolder.Size = new System.Drawing.Size(323, 23);
            txtLogFolder.TabIndex = 5;
            // 
            // chkEmailProgress
            // 
            chkEmailProgress.Location = new System.Drawing.Point(15, 237);
            chkEmailProgress.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkEmailProgress.Name = "chkEmailProgress";
            chkEmailProgress.Size = new System.Drawing.Size(368, 17);
            chkEmailProgress.TabIndex = 6;
            chkEmailProgress.Text = "Sent email progress notifications";
            chkEmailProgress.UseVisualStyleBackColor = true;
            chkEmailProgress.CheckedChanged += new System.EventHandler(ChkEmailProgressCheckedChanged);
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(19, 297);
            label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(130, 15);
            label2.TabIndex = 7;
            label2.Text = "SMTP server:";
            // 
            // txtSMTPServer
            // 
            txtSMTPServer.Location = new System.Drawing.Point(187, 297);
            txtSMTPServer.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            txtSMTPServer.Name = "txtSMTPServer";
            txtSMTPServer.Size = new System.Drawing.Size(192, 23);
            txtSMTPServer.TabIndex = 8;
            // 
            // txtSMTPUser
            // 
            txtSMTPUser.Location = new System.Drawing.Point(187, 330);
            txtSMTPUser.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            txtSMTPUser.Name = "txtSMTPUser";
            txtSMTPUser.Size = new System.Drawing.Size(192, 23);
            txtSMTPUser.TabIndex = 10;
            // 
            // label3
            // 
            label3.Location = new System.Drawing.Point(19, 330);
            label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(130, 15);
            label3.TabIndex = 9;
            label3.Text = "SMTP user:";
            // 
            // txtSMTPPassword
            // 
            txtSMTPPassword.Location = new System.Drawing.Point(187, 363);
            txtSMTPPassword.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            txtSMTPPassword.Name = "txtSMTPPassword";
            txtSMTPPassword.PasswordChar = '*';
            txtSMTPPassword.Size = new System.Drawing.Size(192, 23);
            txtSMTPPassword.TabIndex = 12;
            // 
            // label4
            // 
            label4.Location = new System.Drawing.Point(19, 363);
            label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(148, 15);
            label4.TabIndex = 11;
            label4.Text = "SMTP password:";
            // 
            // txtNotificationInterval
            // 
            txtNotificationInterval.Location = new System.Drawing.Point(308, 396);
            txtNotificationInterval.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            txtNotificationInterval.Maximum = new decimal(new int[] { 4500, 0, 0, 0 });
            txtNotificationInterval.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            txtNotificationInterval.Name = "txtNotificationInterval";
            txtNotificationInterval.Size = new System.Drawing.Size(73, 23);
            txtNotificationInterval.TabIndex = 14;
            txtNotificationInterval.Value = new decimal(new int[] { 90, 0, 0, 0 });
            // 
            // label5
            // 
            label5.Location = new System.Drawing.Point(19, 398);
            label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(249, 15);
            label5.TabIndex = 13;
            label5.Text = "Notification interval (minutes):";
            // 
            // txtEmailAddress
            // 
            txtEmailAddress.Location = new System.Drawing.Point(187, 264);
            txtEmailAddress.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            txtEmailAddress.Name = "txtEmailAddress";
            txtEmailAddress.Size = new System.Drawing.Size(192, 23);
            txtEmailAddress.TabIndex = 16;
            // 
            // label6
            // 
            label6.Location = new System.Drawing.Point(19, 264);
            label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(130, 15);
            label6.TabIndex = 15;
            label6.Text = "Email address:";
            // 
            // label7
            // 
            label7.Location = new System.Drawing.Point(21, 22);
            label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(189, 15);
            label7.TabIndex = 17;
            label7.Text = "Publish port:";
            // 
            // txtPubPort
            // 
            txtPubPort.Location = new System.Drawing.Point(285, 18);
            txtPubPort.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            txtPubPort.Maximum = new decimal(new int[] { 65536, 0, 0, 0 });
            txtPubPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            txtPubPort.Name = "txtPubPort";
            txtPubPort.Size = new System.Drawing.Size(96, 23);
            txtPubPort.TabIndex = 18;
            txtPubPort.Value = new decimal(new int[] { 8000, 0, 0, 0 });
            // 
            // chkAutoRequeueFailed
            // 
            chkAutoRequeueFailed.Location = new System.Drawing.Point(21, 117);
            chkAutoRequeueFailed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkAutoRequeueFailed.Name = "chkAutoRequeueFailed";
            chkAutoRequeueFailed.Size = new System.Drawing.Size(368, 17);
            chkAutoRequeueFailed.TabIndex = 19;
            chkAutoRequeueFailed.Text = "Automatically requeue failed jobs";
            chkAutoRequeueFailed.UseVisualStyleBackColor = true;
            chkAutoRequeueFailed.CheckedChanged += new System.EventHandler(ChkAutoRequeueFailedCheckedChanged);
            // 
            // txtRequeueCount
            // 
            txtRequeueCount.Location = new System.Drawing.Point(283, 144);
            txtRequeueCount.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            txtRequeueCount.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            txtRequeueCount.Name = "txtRequeueCount";
            txtRequeueCount.Size = new System.Drawing.Size(96, 23);
            txtRequeueCount.TabIndex = 21;
            txtRequeueCount.Value = new decimal(new int[] { 5, 0, 0, 0 });
            // 
            // label8
            // 
            label8.Location = new System.Drawing.Point(19, 145);
            label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(256, 15);
            label8.TabIndex = 20;
            label8.Text = "Maximum requeue count:";
            // 
            // label9
            // 
            label9.Location = new System.Drawing.Point(24, 55);
            label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(150, 15);
            label9.TabIndex = 22;
            label9.Text = "Subscribe port:";
            // 
            // txtSubPort
            // 
            txtSubPort.Location = new System.Drawing.Point(285, 51);
            txtSubPort.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            txtSubPort.Maximum = new decimal(new int[] { 65536, 0, 0, 0 });
            txtSubPort.Name = "txtSubPort";
            txtSubPort.Size = new System.Drawing.Size(98, 23);
            txtSubPort.TabIndex = 23;
            txtSubPort.Value = new decimal(new int[] { 8001, 0, 0, 0 });
            // 
            // cmdWorkerOptions
            // 
            cmdWorkerOptions.Location = new System.Drawing.Point(21, 425);
            cmdWorkerOptions.Name = "cmdWorkerOptions";
            cmdWorkerOptions.Size = new System.Drawing.Size(157, 23);
            cmdWorkerOptions.TabIndex = 24;
            cmdWorkerOptions.Text = "Worker options...";
            cmdWorkerOptions.UseVisualStyleBackColor = true;
            cmdWorkerOptions.Click += cmdWorkerOptions_Click;
            // 
            // OptionsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(395, 496);
            Controls.Add(cmdWorkerOptions);
            Controls.Add(txtSubPort);
            Controls.Add(label9);
            Controls.Add(txtRequeueCount);
            Controls.Add(label8);
            Controls.Add(chkAutoRequeueFailed);
            Controls.Add(txtPubPort);
            Controls.Add(label7);
            Controls.Add(txtEmailAddress);
            Controls.Add(label6);
            Controls.Add(txtNotificationInterval);
            Controls.Add(label5);
            Controls.Add(txtSMTPPassword);
            Controls.Add(label4);
            Controls.Add(txtSMTPUser);
            Controls.Add(label3);
            Controls.Add(txtSMTPServer);
            Controls.Add(label2);
            Controls.Add(chkEmailProgress);
            Controls.Add(txtLogFolder);
            Controls.Add(cmdLogFolder);
            Controls.Add(chkAutoSaveLog);
            Controls.Add(txtJobTime);
            Controls.Add(label1);
            Controls.Add(cmdApply);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            Text = "Options";
            ((System.ComponentModel.ISupportInitialize)txtJobTime).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtNotificationInterval).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtPubPort).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtRequeueCount).EndInit();
            ((System.ComponentModel.ISupportInitialize)txtSubPort).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
    }
}
