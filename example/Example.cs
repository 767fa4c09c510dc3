using System;

namespace StagSP {
    static class Example {
        static void Main() {
            Console.WriteLine("CurrentOfficeVersion: " + OfficeVersion.CurrentOfficeVersion.VersionNumber);
            Console.WriteLine("GetOracleHome: " + RegistryUtils.GetOracleHome());
            Console.WriteLine("GetAplHome: " + RegistryUtils.GetAplHome());
            Console.WriteLine("GetOfficeVersions: " + string.Join(", ", RegistryUtils.GetOfficeVersions()));
            Console.WriteLine("GetOfficeProductVersion: " + RegistryUtils.GetOfficeProductVersion());
            Console.WriteLine("GetVBAWarnings(excel): " + RegistryUtils.GetVBAWarnings(true));
            Console.WriteLine("GetVBAWarnings(word): " + RegistryUtils.GetVBAWarnings(false));
        }
    }
}
