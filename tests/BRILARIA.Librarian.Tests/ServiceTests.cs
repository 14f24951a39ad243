/*
 * Runs the Librarian service end to end against the single temporary install shared by the
 * "Install" collection fixture. It covers the command-line entry that takes a tool file, service
 * start-up, and the WCF operations for user configuration, HVAC login and adding tools. Most tests
 * call TestInstall.StartService, which starts the service only once per run, so later tests see
 * the catalogs, UserConfig.Serial and log left by earlier ones. Results are checked through files
 * under Paths and through the log text returned by TestInstall.Log.
 */
using System;
using System.IO;
using System.Linq;
using BRILARIA.Library.Shared;
using BRILARIA.Library.Shared.XMLSerials;
using LibrarianService;
using Xunit;

namespace BRILARIA.Librarian.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so this class and SharedTests
    /// never race on the shared statics and files.
    /// </summary>
    [Collection("Install")]
    public class ServiceTests
    {
        [Fact]
        public void ToolsFileCommandWritesToolsAndMasterToolsFromTheGivenTool()
        {
            var tools = Path.Combine(Paths.XBFPath, "tools.xml");
            var masterTools = Path.Combine(Paths.XBFPath, "mastertools.xml");
            // Both files are removed first so that the absence checks below prove the missing-file
            // call wrote nothing; File.Delete does not throw when a file is already gone.
            File.Delete(tools);
            File.Delete(masterTools);

            // A tool path that does not exist must leave both tools.xml and mastertools.xml
            // unwritten.
            Program.Main(new[] { Path.Combine(TestInstall.Root, "no-such-tool.xml") });
            Assert.False(File.Exists(tools));
            Assert.False(File.Exists(masterTools));

            var tool = Path.Combine(TestInstall.Root, "LibrarianTool.xml");
            // The Installed elements here are empty, yet the assertions below expect "True", so
            // the command must mark every tool it writes as installed.
            File.WriteAllText(tool, "<?xml version=\"1.0\"?>\r\n<XBF110><Tools><Tool><Pdsg>LIB00</Pdsg><Version>1.0</Version><Installed /></Tool>" +
                "<Tool><Pdsg>LIB01</Pdsg><Version>2.0</Version><Installed /></Tool></Tools></XBF110>");
            Program.Main(new[] { tool });

            var written = LightningSerial.Deserialize<XBF110>(tools);
            Assert.Equal(new[] { "LIB00", "LIB01" }, written.Tools.Select(x => x.Pdsg));
            Assert.All(written.Tools, x => Assert.Equal("True", x.Installed));
            // The master copy must match tools.xml exactly, not just hold the same tools.
            Assert.Equal(File.ReadAllText(tools), File.ReadAllText(masterTools));
        }

        [Fact]
        public void ServiceStartCreatesTheCatalogsFetchesManifestsAndQueuesOutdatedTools()
        {
            // StartService installs RTU01 at 1.0 and deletes manifest_rtubuilder.xml before
            // starting, so the checks below show the service fetched the manifests again and
            // queued the newer RTUBuilder setup.
            TestInstall.StartService();

            Assert.NotNull(LibrarianServicer.Catalog);
            Assert.NotNull(LibrarianServicer.ComponentCatalog);
            Assert.True(File.Exists(Path.Combine(Paths.ManifestDirectory, "manifest_master.xml")));
            Assert.True(File.Exists(Path.Combine(Paths.ManifestDirectory, "manifest_rtubuilder.xml")));
            Assert.True(File.Exists(Path.Combine(Paths.ManifestDirectory, "manifest_components.xml")));
            // Port is the loopback port that TestInstall wrote into the sample site and the
            // settings.
            Assert.Contains("File Download Added: http://127.0.0.1:" + TestInstall.Port + "/software/RTUBuilderSetup.exe", TestInstall.Log());
        }

        [Fact]
        public void UserConfigurationOperationsReadAndReplaceTheConfiguration()
        {
            TestInstall.StartService();
            var wcf = new LibrarianService.LibrarianWCF();
            var config = wcf.GetUserConfiguration();
            // Assert.Same checks reference identity, so the WCF call must hand out the live
            // UserConfig.Serial object.
            Assert.Same(UserConfig.Serial, config);

            var replacement = new LibrarianUserConfig { Tools = config.Tools, LibrarianStatus = "Replaced" };
            Assert.True(wcf.SetUserConfiguration(replacement));
            Assert.Same(replacement, wcf.GetUserConfiguration());
            // Reading the saved file back shows the replacement was persisted and not only held in
            // memory.
            Assert.Equal("Replaced", LightningSerial.Deserialize<LibrarianUserConfig>(Path.Combine(Paths.ConfigurationDirectory, "LibrarianUserConfig.xml")).LibrarianStatus);
        }

        [Fact]
        public void UpdateHVACLoginRecordsWhetherALoginExistsAndLogsOn()
        {
            TestInstall.StartService();
            HVACLogin.Silent = true;
            var wcf = new LibrarianService.LibrarianWCF();

            // An empty WebUser carries no credentials, so the portal refuses it and no login is
            // recorded.
            Assert.Equal(HVACLoginStatus.NotLoggedIn, wcf.UpdateHVACLogin(new WebUser()));
            Assert.False(UserConfig.Serial.HasHVACLogin);

            // These are the credentials the portal in TestInstall was created with.
            Assert.Equal(HVACLoginStatus.LoggedIn, wcf.UpdateHVACLogin(new WebUser { UserName = TestInstall.User, Password = TestInstall.Password }));
            Assert.True(UserConfig.Serial.HasHVACLogin);
        }

        [Fact]
        public void GetNewToolAddsAKnownToolAndLogsAnUnknownOne()
        {
            TestInstall.StartService();
            // WriteTools waits for the watcher's reload, so tools.xml holds only RTU01 at 2.0
            // before the comparisons.
            TestInstall.WriteTools("RTU01", "2.0");
            var tools = Path.Combine(Paths.XBFPath, "tools.xml");
            var wcf = new LibrarianService.LibrarianWCF();

            var before = File.ReadAllText(tools);
            // For an unknown PDSG the failed lookup is logged with LINQ's no-matching-element
            // message, and tools.xml stays byte-identical.
            wcf.GetNewTool("NOPE9");
            Assert.Equal(before, File.ReadAllText(tools));
            Assert.Contains("Sequence contains no matching element", TestInstall.Log());

            wcf.GetNewTool("CHL04");
            var saved = LightningSerial.Deserialize<XBF110>(tools);
            // A known tool is added at version 0.0 and flagged UpdateSelf, while the existing
            // RTU01 entry keeps 2.0.
            Assert.Equal("0.0", saved.Tools.Single(x => x.Pdsg == "CHL04").Version);
            Assert.Equal("2.0", saved.Tools.Single(x => x.Pdsg == "RTU01").Version);
            Assert.True(UserConfig.Serial.Tools.Single(x => x.ID == "CHL04").UpdateSelf);
        }
    }
}
