using System;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.DirectoryServices;
using Microsoft.Win32;

namespace StagSP {
    static class RegistryUtils {
        static string getUserSid() {
            DirectoryEntry e = new DirectoryEntry(string.Format("WinNT://{0}/{1}", Environment.UserDomainName, Environment.UserName));
            object b = e?.InvokeGet("objectSID");
            SecurityIdentifier r = b == null ? null : new SecurityIdentifier((byte[])b, 0);
            return r == null ? null : r.Value;            
        }

        /// <summary>
        /// Read once, when the class is first used; every HKEY_USERS path below is built from this
        /// value.
        /// </summary>
        static readonly string sid = getUserSid();

        /// <summary>
        /// The leading backslash lets this follow the SID directly; Substring(1) drops it for
        /// HKEY_LOCAL_MACHINE paths.
        /// </summary>
        const string cOfficePath = @"\Software\Microsoft\Office";
        const string cCommon = @"\Common";
        const string cProductVersion = @"\ProductVersion";
        const string cLastProduct = @"LastProduct";
        const string cExcel = @"\Excel";
        const string cWord = @"\Word";
        const string cSecurity = @"\Security";
        const string cVBAWarnings = "VBAWarnings";
        const string cLevel = "Level";

        const string swOraKey = @"SOFTWARE\ORACLE";
        const string swOraKey64 = @"SOFTWARE\Wow6432Node\ORACLE";
        const string swOraKeyVirt = @"SOFTWARE\Classes\VirtualStore\MACHINE\";

        internal static string GetOracleHome() {
            string H = null;
            using (RegistryKey r = Registry.LocalMachine.OpenSubKey(swOraKey))
                H = (r != null ? r.GetValue("ORACLE_HOME", string.Empty) : H)?.ToString();

            // The 32-bit view and then the per-user store are tried only while no non-empty value
            // has been found.
            if (Environment.Is64BitOperatingSystem) {
                if (string.IsNullOrEmpty(H))
                    using (RegistryKey r = Registry.LocalMachine.OpenSubKey(swOraKey64))
                        H = (r != null ? r.GetValue("ORACLE_HOME", string.Empty) : H)?.ToString();

                // The last fallback is the current user's VirtualStore copy, where Windows
                // redirects 32-bit machine-key writes made without elevation.
                if (string.IsNullOrEmpty(H))
                    using (RegistryKey r = Registry.Users.OpenSubKey($"{sid}\\SOFTWARE\\Classes\\VirtualStore\\MACHINE\\SOFTWARE\\Wow6432Node\\ORACLE"))
                        H = (r != null ? r.GetValue("ORACLE_HOME", string.Empty) : H)?.ToString();
            }
            return H;
        }

        internal static string GetAplHome() {
            string H = null;

            using (RegistryKey r = Registry.LocalMachine.OpenSubKey(swOraKey))
                H = (r != null ? r.GetValue("APL_HOME", string.Empty) : H)?.ToString();

            if (Environment.Is64BitOperatingSystem) {
                if (string.IsNullOrEmpty(H))
                    using (RegistryKey r = Registry.LocalMachine.OpenSubKey(swOraKey64))
                        H = (r != null ? r.GetValue("APL_HOME", string.Empty) : H)?.ToString();

                // This composes the same path as in GetOracleHome:
                // "<sid>\SOFTWARE\Classes\VirtualStore\MACHINE\SOFTWARE\Wow6432Node\ORACLE".
                if (string.IsNullOrEmpty(H))
                    using (RegistryKey r = Registry.Users.OpenSubKey($"{sid}\\{swOraKeyVirt}{swOraKey64}"))
                        H = (r != null ? r.GetValue("APL_HOME", string.Empty) : H)?.ToString();
            }

            return H;
        }

        static RegistryKey openSecurityKey(bool excel, bool writable = false) {
            RegistryKey r = Registry.Users.OpenSubKey(sid + cOfficePath);

            // The security key is opened only when the current version's subkey exists for this
            // user; otherwise null is returned. The caller must dispose the result.
            if (r != null && !string.IsNullOrEmpty(r.GetSubKeyNames().FirstOrDefault(k => k == OfficeVersion.CurrentOfficeVersion.VersionNumber)))
                r = r.OpenSubKey(OfficeVersion.CurrentOfficeVersion.VersionNumber + (excel ? cExcel : cWord) + cSecurity, writable);

            else {
                r?.Close();
                r?.Dispose();
                r = null;
            }

            return r;
        }

        internal static uint GetVBAWarnings(bool excel = false) {
            uint warn = 0;

            using (var r = openSecurityKey(excel))
                if (r != null) {
                    // Office 2003 keeps the level under "Level" rather than "VBAWarnings"; a
                    // missing key or value yields 0.
                    var w = r.GetValue(OfficeVersion.IsOffice2003() ? cLevel : cVBAWarnings, (uint)0);
                    if (w != null)
                        warn = Convert.ToUInt32(w);
                }

            return warn;
        }

        internal static string GetOfficeProductVersion() {
            string ver = null;
            RegistryKey r = Registry.LocalMachine.OpenSubKey(cOfficePath.Substring(1) + '\\' + OfficeVersion.CurrentOfficeVersion.VersionNumber + cCommon + cProductVersion);

            try {
                ver = r?.GetValue(cLastProduct, string.Empty).ToString();
            } finally {
                r?.Dispose();
            }

            // An empty LastProduct value is returned as null.
            return !string.IsNullOrEmpty(ver) ? ver : null;
        }

        /// <summary>
        /// Keeps only numeric subkey names, such as "16.0", that also have Common, Excel and Word
        /// keys under HKEY_LOCAL_MACHINE. The result is empty when the user has no Office key.
        /// </summary>
        internal static string[] GetOfficeVersions() {
            string[] ver = new string[0];

            using (RegistryKey r = Registry.Users.OpenSubKey(sid + cOfficePath)) {
                float vn;
                if (r != null)
                    ver = r.GetSubKeyNames().Where(k => 
                        float.TryParse(k, NumberStyles.Float, CultureInfo.InvariantCulture, out vn) &&
                        Registry.LocalMachine.OpenSubKey(cOfficePath.Substring(1) + '\\' + k + cCommon) != null &&
                        Registry.LocalMachine.OpenSubKey(cOfficePath.Substring(1) + '\\' + k + cExcel) != null && 
                        Registry.LocalMachine.OpenSubKey(cOfficePath.Substring(1) + '\\' + k + cWord) != null
                        ).ToArray();
            }

            return ver;
        }
    }
}
