// Stand-in for Windows' WinNT account provider, which Mono lacks (its DirectoryEntry.InvokeGet
// throws NotImplementedException). It answers only InvokeGet("objectSID"): the binary SID of the
// Unix user named last in "WinNT://domain/user", mapped from its uid in /etc/passwd as Samba maps
// Unix users, S-1-22-1-<uid>; null for a user that is not there.
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace System.DirectoryServices {
    class DirectoryEntry {
        readonly string path;

        public DirectoryEntry(string path) {
            this.path = path;
        }

        public object InvokeGet(string propertyName) {
            if (propertyName != "objectSID")
                throw new NotSupportedException(propertyName);
            string user = path.Substring(path.LastIndexOf('/') + 1);
            string[] entry = File.ReadLines("/etc/passwd").Select(l => l.Split(':'))
                .FirstOrDefault(f => f.Length > 2 && f[0] == user);
            if (entry == null)
                return null;
            var sid = new SecurityIdentifier("S-1-22-1-" + entry[2]);
            byte[] b = new byte[sid.BinaryLength];
            sid.GetBinaryForm(b, 0);
            return b;
        }
    }
}
