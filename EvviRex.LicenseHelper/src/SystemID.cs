/*
 * Produces a text identifier of the current machine that a license's AllowedIDs must contain.
 */
namespace EvviRex.LicenseHelper
{
    using System;
    using System.DirectoryServices;
    using System.Linq;
    using System.Security.Principal;

    public static class SystemID
    {
        public static string SID
        {
            get
            {
                // Mono has no WinNT directory provider; there the computer is named by its host name.
                if (Environment.OSVersion.Platform == PlatformID.Unix) return Environment.MachineName;
                DirectoryEntry dirEntry = new DirectoryEntry(string.Format("WinNT://{0},Computer", Environment.MachineName));
                DirectoryEntries dirEntries = dirEntry.Children;
                // Takes the SID of the first child entry; its AccountDomainSid drops the trailing
                // relative ID, leaving the machine part. First throws if the computer has no child
                // entries, and every read queries again.
                SecurityIdentifier sid = new SecurityIdentifier((byte[])dirEntries.Cast<DirectoryEntry>().First().InvokeGet("objectSID"), 0);
                return sid.AccountDomainSid.Value;
            }
        }
    }
}
