using System.Net.Http;

namespace EvviRex.Utils
{
    /// <summary>
    /// Looks in the background for a newer release of the running program and offers its download
    /// page. The release file holds the latest version on its first line and the download link on
    /// its second. Any network or format failure is ignored: the check is never needed.
    /// </summary>
    public class CheckForUpdate
    {
        const string ReleaseFolderUrl = "https://www.scenerydesign.org/latest-release/";

        public CheckForUpdate()
        {
        }

        public CheckForUpdate(bool unstable) => Perform(unstable);

        public void Perform(bool unstable)
        {
            string current = VersionInformation.GetExecutingAssemblyVersion(Application.ExecutablePath);
            string releaseFile = ReleaseFolderUrl + Application.ProductName.ToLowerInvariant() + (unstable ? "-unstable" : "") + ".txt";
            Task.Run(async () =>
            {
                try
                {
                    using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
                    string[] lines = (await client.GetStringAsync(releaseFile).ConfigureAwait(false)).Split('\n');
                    if (lines.Length > 1 && Version.Parse(lines[0].Trim()) > Version.Parse(current) &&
                        MessageBox.Show($"Version {lines[0].Trim()} is available (this is {current}). Open its download page?",
                            Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        OpenFileLink.Open(lines[1].Trim());
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Update check failed: " + e.Message);
                }
            });
        }
    }
}
