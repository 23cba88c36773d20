// Stand-in for Futureware.MantisConnect (a bug-tracker SOAP client): only the members SendError calls.
// There is no bug-tracker server here, so connecting always fails as an unreachable server does.
using System.Net;

namespace Futureware.MantisConnect
{
    public class ObjectRef
    {
        public ObjectRef(string name) => Name = name;

        public string Name { get; set; }
    }

    public class User
    {
        public string Name { get; set; }
    }

    public class Issue
    {
        public ObjectRef Project { get; set; }
        public User AssignedTo { get; set; }
        public User ReportedBy { get; set; }
        public ObjectRef Category { get; set; }
        public ObjectRef Severity { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
    }

    public class IssueNote
    {
        public User Author { get; set; }
        public string Text { get; set; }
    }

    public class Request
    {
        readonly string url;

        internal Request(string url) => this.url = url;

        /// <summary>
        /// Every call throws this connect failure, even without Connect, before it reads any
        /// argument.
        /// </summary>
        public int IssueAdd(Issue issue) => throw Unreachable(url);

        public void IssueNoteAdd(int issueId, IssueNote note) => throw Unreachable(url);

        public void IssueAttachmentAdd(int issueId, string fileName, string name) => throw Unreachable(url);

        internal static WebException Unreachable(string url) =>
            new WebException("The bug-tracker server can not be reached: " + url, WebExceptionStatus.ConnectFailure);
    }

    public class Session
    {
        readonly string url;

        /// <summary>
        /// The password and credential are dropped here; the real session keeps them for its
        /// requests.
        /// </summary>
        public Session(string url, string username, string password, NetworkCredential credential)
        {
            this.url = url;
            Username = username;
            Request = new Request(url);
        }

        public string Username { get; }

        public Request Request { get; }

        public void Connect() => throw Request.Unreachable(url);
    }
}
