/*
 * Shows a report dialog for an exception and sends the report, with any attachments, through
 * SendError. The parameterless instance is the reporter that callers use. Its ReportError builds a
 * second, fully initialised instance, shows it modally and disposes it. Either filled-in
 * constructor loads the saved e-mail, stores the exception and may pick attachment paths.
 * SetErrorMessage, which must run after sendError and m_exception are set, fills the visible text
 * and hands SendError a summary and a longer description. Send report submits the report, adds the
 * comment and attachments, and saves the e-mail; Continue only closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Utils.Error
{
	/// <summary>
	/// Modal-style report dialog; it has no close box, so it is left through Continue or Send
	/// report.
	/// </summary>
	public class ErrorHandler : Form, IErrorReporter
	{
        /// <summary>
        /// Exception shown as the error; SetErrorMessage reads its message and stack trace and
        /// walks its inner exceptions.
        /// </summary>
        private Exception m_exception;
        private System.Windows.Forms.Button cmdContinue;
        private System.Windows.Forms.TextBox txtError;
        private System.Windows.Forms.Button cmdSendError;
        private System.Windows.Forms.CheckBox chkUploadFile;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtComment;
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Main file to attach; it stays null when the two-argument constructor is used.
        /// </summary>
        string attachedFileName;
        string attachedFileName2;
        /// <summary>
        /// Created in each filled-in constructor; it gets the summary and description before the
        /// user can click Send report.
        /// </summary>
        SendError sendError;
        
        /// <summary>
        /// The reporter that processing code is handed (IErrorReporter); it is never shown itself.
        /// </summary>
        public ErrorHandler()
        {
        }

        /// <summary>
        /// Each reported exception opens its own report dialog: the exception's message as the
        /// context, its inner exception as the error, and a file it names offered for upload.
        /// </summary>
        public void ReportError(Exception exception)
        {
            // For a wrapper holding an IOException, the wrapper's message becomes the context and
            // the IOException becomes the error shown; without an inner exception the same
            // exception serves as both.
            Exception cause = exception.InnerException ?? exception;
            // The property pattern matches only a FileProcessException whose FilePath is not null;
            // any other exception gets the constructor without a file, so upload stays disabled.
            using (ErrorHandler dialog = exception is FileProcessException { FilePath: not null } fileException
                ? new ErrorHandler(cause, exception.Message, fileException.FilePath)
                : new ErrorHandler(cause, exception.Message))
            {
                // Blocks until Continue or Send report closes the dialog; a modal form is not
                // disposed by Close, so the using block releases it.
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Without a file the upload checkbox is disabled, although it stays checked.
        /// </summary>
        public ErrorHandler(Exception e, string message)
        {
            InitializeComponent();

            // Prefills the e-mail field with the address saved by an earlier Send report.
            UtilsSettings settings = new UtilsSettings();
            this.txtEmail.Text = settings.EmailAddress;
            
            // Must exist before SetErrorMessage, which calls SetSummary and SetDescription on it.
            sendError = new SendError();
            this.m_exception = e;
            chkUploadFile.Enabled = false;
            SetErrorMessage(message);
        }
        /// <summary>
        /// Up to one companion file is attached, picked in the order .xanim, .mtl, .txt; only the
        /// first that exists is used.
        /// </summary>
        public ErrorHandler(Exception e, string message, string filename)
        {
            InitializeComponent();

            UtilsSettings settings = new UtilsSettings();
            this.txtEmail.Text = settings.EmailAddress;
            
            sendError = new SendError();
            this.m_exception = e;
            chkUploadFile.Enabled = true;
            // Stored without an existence check; it is attached whenever the box stays checked.
            this.attachedFileName = filename;
            
            // also send additional file .xanim for 3ds files...
            if (System.IO.File.Exists(System.IO.Path.ChangeExtension(filename, ".xanim")))
            {
                // ChangeExtension swaps only the extension, so "model.3ds" is checked as
                // "model.xanim".
                this.attachedFileName2 = System.IO.Path.ChangeExtension(filename, ".xanim");
            }
            else if (System.IO.File.Exists(System.IO.Path.ChangeExtension(filename, ".mtl")))
            {
                this.attachedFileName2 = System.IO.Path.ChangeExtension(filename, ".mtl");
            }
            else if (System.IO.File.Exists(System.IO.Path.ChangeExtension(filename, ".txt")))
            {
                // Road networks create .txt files with texture names...
                this.attachedFileName2 = System.IO.Path.ChangeExtension(filename, ".txt"); 
            }
            
            SetErrorMessage(message);
        }

        /// <summary>
        /// Appends each nested InnerException message, each followed by a blank line, recursing
        /// down to the innermost one.
        /// </summary>
        private string AddInnerExceptionMessage(string description, Exception m_exception)
        {
            // The recursion stops at the first exception with no inner one; for A wrapping B
            // wrapping C it appends the messages of B and C, and A's own message is left to the
            // caller.
            if (m_exception.InnerException != null)
            {
                description = description + m_exception.InnerException.Message + "\r\n\r\n";
                description = AddInnerExceptionMessage(description, m_exception.InnerException);
            }
            return description;
        }

        /// <summary>
        /// m_exception must be set before this call, because it is read here.
        /// </summary>
        private void SetErrorMessage(string message)
        {
            // With message "Load failed" the box shows "Load failed", a blank line, "Error:" and
            // then the exception's message on its own line.
            txtError.Text = string.Format("{0}{1}{1}Error:{1}{2}", message, System.Environment.NewLine, m_exception.Message);
            sendError.SetSummary(m_exception.Message);
            
            // Application.ProductVersion comes from the entry assembly's version attributes.
            string wm_version = "Version " + Application.ProductVersion;
            // The revision number and date are included in the report description.
            string wm_revision = string.Format("Rev {0} created {1}", Revision.GetRevisionNumber(), Revision.GetRevisionDate());
            
            System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();
            // Working set in whole MB; integer division rounds down, so 1,572,864 bytes gives 1.
            long mem = p.WorkingSet64 / 1024 / 1024;
            string mem_used = string.Format("Memory used {0} MB", mem);
            
            // Layout: version, revision and memory lines, a blank line, the context message, the
            // error message, a blank line, the stack trace and a blank line.
            string description = 
                wm_version + System.Environment.NewLine +
                wm_revision + System.Environment.NewLine +
                mem_used + System.Environment.NewLine +
                System.Environment.NewLine +
                message + System.Environment.NewLine +
                m_exception.Message + System.Environment.NewLine +
                System.Environment.NewLine +
                m_exception.StackTrace + System.Environment.NewLine +
                System.Environment.NewLine;
            // Only the messages of the nested inner exceptions are added, not their stack traces.
            description = AddInnerExceptionMessage(description, m_exception);
            
            sendError.SetDescription(description);
            // Send report is enabled only when SendError reports that it initialised.
            cmdSendError.Enabled = sendError.InitializedOK();
        }

		/// <summary>
		/// Closes without sending anything; SendError gets no comment and no attachments.
		/// </summary>
		private void cmdContinue_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		#region Dispose
		/// <summary>
		/// The base call disposes the child controls; components is disposed only when disposing is
		/// true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                if (components != null) 
                {
                    components.Dispose();
                }
			}
			base.Dispose(disposing);
		}
		#endregion


        /// <summary>
        /// The report is submitted before the comment and attachments are added, so SendError has
        /// to accept additions after SubmitError.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            sendError.SubmitError();
            // The e-mail and comment are passed as typed, even when empty.
            sendError.AddComment(txtEmail.Text, txtComment.Text);
            UtilsSettings settings = new UtilsSettings();
            // The e-mail address is saved so it is filled in next time.
            settings.EmailAddress = this.txtEmail.Text;
            settings.Save();
            // Attachments are added only when the box is checked, and each file path only if it
            // was set.
            if (chkUploadFile.Checked)
            {
                // In the two-argument case the box is checked but disabled, so these null checks
                // keep anything from being attached.
                if (attachedFileName != null)
                {
                    sendError.AttachFile(attachedFileName);
                }
                if (attachedFileName2 != null)
                {
                    sendError.AttachFile(attachedFileName2);
                }
            }
            
            // Closing here ends the ShowDialog call in ReportError.
            this.Close();
        }

        /// <summary>
        /// Equal minimum and maximum sizes and ControlBox set to false fix the window at 389 by 400
        /// with no close box; Continue has the first tab index.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdContinue = new System.Windows.Forms.Button();
            this.txtError = new System.Windows.Forms.TextBox();
            this.cmdSendError = new System.Windows.Forms.Button();
            this.chkUploadFile = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtComment = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // cmdContinue
            // 
            this.cmdContinue.Location = new System.Drawing.Point(292, 341);
            this.cmdContinue.MaximumSize = new System.Drawing.Size(75, 23);
            this.cmdContinue.MinimumSize = new System.Drawing.Size(75, 23);
            this.cmdContinue.Name = "cmdContinue";
            this.cmdContinue.Size = new System.Drawing.Size(75, 23);
            this.cmdContinue.TabIndex = 0;
            this.cmdContinue.Text = "Continue";
            this.cmdContinue.UseVisualStyleBackColor = true;
            this.cmdContinue.Click += new System.EventHandler(this.cmdContinue_Click);
            // 
            // txtError
            // 
            this.txtError.Location = new System.Drawing.Point(12, 25);
            this.txtError.Multiline = true;
            this.txtError.Name = "txtError";
            this.txtError.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtError.Size = new System.Drawing.Size(355, 95);
            this.txtError.TabIndex = 3;
            // 
            // cmdSendError
            // 
            this.cmdSendError.Location = new System.Drawing.Point(211, 341);
            this.cmdSendError.Name = "cmdSendError";
            this.cmdSendError.Size = new System.Drawing.Size(75, 23);
            this.cmdSendError.TabIndex = 4;
            this.cmdSendError.Text = "Send report";
            this.cmdSendError.UseVisualStyleBackColor = true;
            this.cmdSendError.Click += new System.EventHandler(this.button1_Click);
            // 
            // chkUploadFile
            // 
            this.chkUploadFile.AutoSize = true;
            this.chkUploadFile.Checked = true;
            this.chkUploadFile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUploadFile.Location = new System.Drawing.Point(15, 345);
            this.chkUploadFile.Name = "chkUploadFile";
            this.chkUploadFile.Size = new System.Drawing.Size(140, 17);
            this.chkUploadFile.TabIndex = 5;
            this.chkUploadFile.Text = "Upload file causing error";
            this.chkUploadFile.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(164, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "An unexpected problem occured:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 123);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(319, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Please consider to send an error report to help us improve the tool.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 136);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(302, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "You can try to continue, if problems stay please restart the tool.";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 172);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(351, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "If you provide your email address below, I can contact you about this bug";
            // 
            // txtEmail
            // 
            this.txtEmail.Location = new System.Drawing.Point(12, 188);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(355, 20);
            this.txtEmail.TabIndex = 10;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 221);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(261, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Use the texbox below to provide additional information";
            // 
            // txtComment
            // 
            this.txtComment.Location = new System.Drawing.Point(12, 237);
            this.txtComment.Multiline = true;
            this.txtComment.Name = "txtComment";
            this.txtComment.Size = new System.Drawing.Size(355, 98);
            this.txtComment.TabIndex = 12;
            // 
            // ErrorHandler
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(383, 376);
            this.ControlBox = false;
            this.Controls.Add(this.txtComment);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkUploadFile);
            this.Controls.Add(this.cmdSendError);
            this.Controls.Add(this.txtError);
            this.Controls.Add(this.cmdContinue);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(389, 400);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(389, 400);
            this.Name = "ErrorHandler";
            this.ShowInTaskbar = false;
            this.Text = "Error Handler";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
	}

}
