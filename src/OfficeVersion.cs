using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace StagSP {
    class OfficeVersion {
        /// <summary>
        /// A version key name such as "16.0"; null when no Office version is installed.
        /// </summary>
        internal string VersionNumber { get; private set; }

        /// <summary>
        /// The newest numeric version key under HKEY_LOCAL_MACHINE\Software\Microsoft\Office, read
        /// afresh on every call. It never reads the user's Office key, which openSecurityKey holds
        /// open while it asks for this.
        /// </summary>
        internal static OfficeVersion CurrentOfficeVersion {
            get {
                using (RegistryKey r = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Office"))
                    return new OfficeVersion {
                        VersionNumber = r?.GetSubKeyNames()
                            .Where(k => double.TryParse(k, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                            .OrderByDescending(k => double.Parse(k, CultureInfo.InvariantCulture))
                            .FirstOrDefault()
                    };
            }
        }

        internal static bool IsOffice2003() {
            return CurrentOfficeVersion.VersionNumber == "11.0";
        }
    }
}
