using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using StagSP;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RegistryUtilsTests {
    const string Oracle = @"SOFTWARE\ORACLE", Wow = @"SOFTWARE\Wow6432Node\ORACLE", Office = @"Software\Microsoft\Office\";

    static readonly string Sid;
    static readonly string Virt;

    static RegistryUtilsTests() {
        // Mono reads this on first registry use, so the whole run gets a fresh, empty registry.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        Sid = (string)typeof(RegistryUtils).GetField("sid", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Virt = Sid + @"\SOFTWARE\Classes\VirtualStore\MACHINE\" + Wow;
    }

    public RegistryUtilsTests() {
        Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
        Registry.Users.DeleteSubKeyTree(Sid, false);
    }

    static void Set(RegistryKey hive, string path, string name = null, object value = null) {
        using (RegistryKey k = hive.CreateSubKey(path))
            if (name != null)
                k.SetValue(name, value);
    }

    static void Install(string version, bool word = true) {
        Set(Registry.LocalMachine, Office + version + @"\Common");
        Set(Registry.LocalMachine, Office + version + @"\Excel");
        if (word)
            Set(Registry.LocalMachine, Office + version + @"\Word");
        Set(Registry.Users, Sid + @"\" + Office + version);
    }

    static void Security(string version, string app, string name, int value) {
        Set(Registry.Users, Sid + @"\" + Office + version + @"\" + app + @"\Security", name, value);
    }

    static string Home(string name) {
        return name == "ORACLE_HOME" ? RegistryUtils.GetOracleHome() : RegistryUtils.GetAplHome();
    }

    [Theory]
    [InlineData("ORACLE_HOME")]
    [InlineData("APL_HOME")]
    public void HomeIsReadFromMachineKey(string name) {
        Set(Registry.LocalMachine, Oracle, name, "/opt/" + name);
        Assert.Equal("/opt/" + name, Home(name));
    }

    [Theory]
    [InlineData("ORACLE_HOME")]
    [InlineData("APL_HOME")]
    public void HomeFallsBackToWow6432NodeThenVirtualStore(string name) {
        Set(Registry.LocalMachine, Wow, name, "/wow");
        Set(Registry.Users, Virt, name, "/virt");
        Assert.Equal("/wow", Home(name));

        // An empty value falls through like a missing key.
        Set(Registry.LocalMachine, Oracle, name, "");
        Set(Registry.LocalMachine, Wow, name, "");
        Assert.Equal("/virt", Home(name));

        Set(Registry.LocalMachine, Oracle, name, "/ora");
        Assert.Equal("/ora", Home(name));
    }

    [Fact]
    public void OfficeVersionsAreTheUsersInstalledOnes() {
        Assert.Empty(RegistryUtils.GetOfficeVersions());

        Install("16.0");
        Install("15.0", word: false);
        Install("Outlook");
        Assert.Equal(new[] { "16.0" }, RegistryUtils.GetOfficeVersions());
    }

    [Fact]
    public void ProductVersionIsCurrentVersionsLastProduct() {
        Install("9.0");
        Set(Registry.LocalMachine, Office + @"16.0\Common\ProductVersion", "LastProduct", "16.0.4266.1001");
        Assert.Equal("16.0.4266.1001", RegistryUtils.GetOfficeProductVersion());

        Set(Registry.LocalMachine, Office + @"16.0\Common\ProductVersion", "LastProduct", "");
        Assert.Null(RegistryUtils.GetOfficeProductVersion());
    }

    [Fact]
    public void VBAWarningsAreReadForExcelAndWord() {
        Install("16.0");
        Security("16.0", "Excel", "VBAWarnings", 2);
        Security("16.0", "Word", "VBAWarnings", 3);
        Assert.Equal(2u, RegistryUtils.GetVBAWarnings(true));
        Assert.Equal(3u, RegistryUtils.GetVBAWarnings(false));
    }

    [Fact]
    public void VBAWarningsOfOffice2003AreItsLevelAndZeroWithoutSecurityKey() {
        Install("11.0");
        Security("11.0", "Excel", "Level", 4);
        Security("11.0", "Excel", "VBAWarnings", 1);
        Assert.Equal(4u, RegistryUtils.GetVBAWarnings(true));
        Assert.Equal(0u, RegistryUtils.GetVBAWarnings(false));
    }
}
