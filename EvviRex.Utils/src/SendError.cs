/*
 * Files a crash report in a Mantis bug tracker through MantisConnect. The constructor connects and
 * fills in the issue's project, category, severity, assignee and reporter. Callers then set
 * summary and description and call SubmitError; AddComment and AttachFile act only after that has
 * produced a positive issue id. A failed setup leaves the session null, which turns every later
 * tracker call into a no-op.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Futureware.MantisConnect;
using Ionic.Zip;

namespace EvviRex.Utils
{
    public class SendError
    {
        Session session;
        Issue issue;

        int issueID = -1;
        bool init = false;


        public SendError()
        {
            issue = new Issue();
        
            try
            {
                session = new Session("https://bugtracker.example/mantis/api/soap/mantisconnect.php", "<mantis-user>", "<mantis-password>", null);
                session.Connect();
                
                // The project is chosen by substring match on the lowercased executable file name,
                // with a fallback project for any other name.
                String filename = Path.GetFileName(Application.ExecutablePath).ToLower();
                if (filename.Contains("modelconverterx"))
                {
                    issue.Project = new ObjectRef("ModelConverterX");
                }
                else if (filename.Contains("scenproc"))
                {
                    issue.Project = new ObjectRef("scenProc");
                }
                else
                {
                    issue.Project = new ObjectRef("Other");
                }

                issue.AssignedTo = new User();
                issue.AssignedTo.Name = "maintainer";
                issue.ReportedBy = new User();
                issue.ReportedBy.Name = session.Username;
                issue.Category = new ObjectRef("other");
                issue.Severity = new ObjectRef("crash");
                init = true;
            }
            catch
            {
                // Any exception during connection or setup lands here; init stays false, so
                // InitializedOK reports the failure.
                this.session = null;
            }
        }


        public bool InitializedOK()
        {
            return init;
        }

        public void SetSummary(String sum)
        {
            issue.Summary = sum;
        }

        public void SetDescription(String desc)
        {
            issue.Description = desc;
        }
    
        public void SubmitError()
        {
            if (session != null)
            { 
                // Stores the id the tracker returns; AddComment and AttachFile require it to be
                // positive.
                issueID = session.Request.IssueAdd(this.issue);
            }
        }

        public void AddComment(String email, String comment)
        {
            if (issueID > 0 && session != null)
            {
                // email and comment each become a separate note, posted only when non-empty;
                // neither may be null.
                if (email.Length > 0)
                {
                    IssueNote in1 = new IssueNote();
                    in1.Author = new User();
                    in1.Author.Name = session.Username;
                    in1.Text = email;
                    session.Request.IssueNoteAdd(issueID, in1);
                }

                if (comment.Length > 0)
                {
                    IssueNote in1 = new IssueNote();
                    in1.Author = new User();
                    in1.Author.Name = session.Username;
                    in1.Text = comment;
                    session.Request.IssueNoteAdd(issueID, in1);
                }
            }
        }

        public void AttachFile(String filename)
        {
            if (issueID > 0 && session != null)
            {
                // The file is zipped into a temporary file, uploaded under its own name plus .zip,
                // and the temporary file is then deleted.
                String tempfilename = Path.GetTempFileName();
                ZipFile zip = new ZipFile();
                zip.AddFile(filename, ".");
                zip.Save(tempfilename);
                session.Request.IssueAttachmentAdd(issueID, tempfilename, Path.GetFileName(filename + ".zip"));
                File.Delete(tempfilename);
            }
        }
    }
}
