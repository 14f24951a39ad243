/*
 * Tests the shared library code against the same temporary install. It covers paths and settings
 * read through the registry, fetching manifests or keeping local ones, saving user configuration,
 * keeping unread tools.xml elements, and checking downloads and source protocols. Several tests
 * change shared files and statics such as the settings file, UserConfig.Serial and tools.xml.
 * Those that point the settings elsewhere restore them in finally blocks, so later tests still
 * reach the portal.
 */
using System;
using System.IO;
using System.Linq;
using BRILARIA.Library.Shared;
using BRILARIA.Library.Shared.XMLSerials;
using Xunit;

namespace BRILARIA.Librarian.Tests
{
    /// <summary>
    /// Sharing the collection with ServiceTests makes both classes run in sequence over the same
    /// static state.
    /// </summary>
    [Collection("Install")]
    public class SharedTests
    {
        [Fact]
        public void SettingsAreReadFromTheInstallFoundInTheRegistry()
        {
            // The registry's BinPath is Root/E20-II/XBF/CODE, and the library path is expected at
            // Root/E20-II/ENVIRO/Library beside it.
            Assert.Equal(Path.Combine(TestInstall.Root, "E20-II", "ENVIRO", "Library"), Paths.LibraryPath);
            // Other tests rewrite the settings file, so the settings are reloaded before being
            // read.
            Configurations.Reload();
            Assert.Equal("127.0.0.1:" + TestInstall.Port, Configurations.Library.Single(x => x.Name == "DocumentDomain").Value);
            Assert.Equal("XBF", Configurations.FrameworkPDSG);
        }

        [Fact]
        public void MasterManifestIsFetchedWhenTheLocalCopyIsMissing()
        {
            // fetches that fail after the portal answered give their connection back
            for (int i = 0; i < 3; i++)
                LightningSerial.GetFile<master>("127.0.0.1:" + TestInstall.Port + "/library/manifest_master.xml", Path.Combine(TestInstall.Root, "no-such-folder", "manifest_master.xml"));

            // Deleting the local copy forces Reload to download it again; the manifest's single
            // entry, with Builder RTUBuilder, comes from the sample site.
            var local = Path.Combine(Paths.ManifestDirectory, "manifest_master.xml");
            File.Delete(local);
            ManifestMaster.Reload();
            Assert.True(File.Exists(local));
            Assert.Equal("RTUBuilder", ManifestMaster.Serial.manifest.Single().Builder);
        }

        [Fact]
        public void ComponentManifestKeepsTheLocalCopyWhenTheServerIsMissing()
        {
            var local = Path.Combine(Paths.ManifestDirectory, "manifest_components.xml");
            var settings = Path.Combine(Paths.ConfigurationDirectory, "LibrarianConfigurations.xml");
            // The first Reload makes sure a local copy exists before it is aged.
            ComponentManifest.Reload();
            Assert.True(File.Exists(local));
            // Setting the local copy two days back makes it look stale, so the next Reload tries
            // the server.
            File.SetLastWriteTime(local, DateTime.Now.AddDays(-2));
            try
            {
                // PortalSettings(1) points every address at port 1 on loopback, where nothing
                // listens, so the fetch fails.
                File.WriteAllText(settings, TestInstall.PortalSettings(1));
                Configurations.Reload();
                ComponentManifest.Reload();
                // The four components still come from the local copy, and its write time staying
                // over a day old shows it was not overwritten.
                Assert.Equal(4, ComponentManifest.Serial.Components.Length);
                Assert.True(File.GetLastWriteTime(local) < DateTime.Now.AddDays(-1));
            }
            finally
            {
                // Restores the real port even when an assertion failed, since later tests need the
                // portal.
                File.WriteAllText(settings, TestInstall.PortalSettings());
                Configurations.Reload();
            }
        }

        [Fact]
        public void UserConfigurationIsSavedReadBackAndAnnounced()
        {
            var raised = 0;
            EventHandler counter = (s, e) => raised++;
            UserConfig.UpdateEvent += counter;
            try
            {
                // The live Serial object is changed in place and then passed back for saving.
                var config = UserConfig.Serial;
                config.DebugMode = true;
                // Any TEST9 left by an earlier run is dropped first, so the tool list holds
                // exactly one such entry.
                config.Tools = config.Tools.Where(x => x.ID != "TEST9")
                    .Concat(new[] { new LibrarianUserConfigTool { ID = "TEST9", Status = ComponentStatus.Requires_Login } }).ToArray();
                Assert.True(UserConfig.SetUserConfiguration(config));
                // Each successful save raises UpdateEvent exactly once.
                Assert.Equal(1, raised);

                var saved = LightningSerial.Deserialize<LibrarianUserConfig>(Path.Combine(Paths.ConfigurationDirectory, "LibrarianUserConfig.xml"));
                Assert.True(saved.DebugMode);
                Assert.Equal(ComponentStatus.Requires_Login, saved.Tools.Single(x => x.ID == "TEST9").Status);

                // after a new login, tools no longer wait for one
                UserConfig.PurgeLoginErrors();
                // The Requires_Login status saved above is expected to become Pending_Download.
                Assert.Equal(ComponentStatus.Pending_Download, UserConfig.Serial.Tools.Single(x => x.ID == "TEST9").Status);
            }
            finally
            {
                // UpdateEvent is static, so the handler is removed to stop it counting events
                // raised by other tests.
                UserConfig.UpdateEvent -= counter;
            }
        }

        [Fact]
        public void ToolsFileKeepsElementsTheLibrarianDoesNotRead()
        {
            File.WriteAllText(Path.Combine(Paths.XBFPath, "tools.xml"),
                "<XBF110><Tools><Tool><Pdsg>RTU01</Pdsg><Name>RTU Builder</Name><Version>2.5</Version></Tool></Tools></XBF110>");
            // This polls for up to five seconds (50 × 100 ms) until the watcher has reloaded
            // version 2.5, so AddEntry works from the file just written.
            for (int i = 0; i < 50 && (InstalledTools.Serial == null || !InstalledTools.Serial.Tools.Any(x => x.Version == "2.5")); i++)
                System.Threading.Thread.Sleep(100);
            // AddEntry rewrites tools.xml, and the Name element must survive although the
            // librarian never reads it.
            InstalledTools.AddEntry(new XBFComponentsComponent { Pdsg = "CHL04" });

            Assert.Contains("<Name>RTU Builder</Name>", File.ReadAllText(Path.Combine(Paths.XBFPath, "tools.xml")));
        }

        [Fact]
        public void DownloadsAreValidatedBySizeAndProgramWatermark()
        {
            var folder = Path.Combine(TestInstall.Root, "validation");
            Directory.CreateDirectory(folder);
            // The cases are an empty file, a missing file, an .exe without the "MZ" executable
            // header, one that has it, and truncated XML.
            File.WriteAllText(Path.Combine(folder, "empty.pdf"), "");
            File.WriteAllText(Path.Combine(folder, "setup.exe"), "not a program");
            File.WriteAllText(Path.Combine(folder, "good.exe"), "MZ program");
            File.WriteAllText(Path.Combine(folder, "broken.xml"), "<XBF><Components>");

            Assert.False(FileValidation.Validate(Path.Combine(folder, "empty.pdf")));
            Assert.False(FileValidation.Validate(Path.Combine(folder, "missing.pdf")));
            Assert.False(FileValidation.Validate(Path.Combine(folder, "setup.exe")));
            Assert.True(FileValidation.Validate(Path.Combine(folder, "good.exe")));
            Assert.False(FileValidation.ValidateXML<XBF>(Path.Combine(folder, "broken.xml")));
            // The sample site's components file is well-formed and must deserialize as XBF.
            Assert.True(FileValidation.ValidateXML<XBF>(Path.Combine(TestInstall.Site, "software", "XBFComponents.xml")));
        }

        [Fact]
        public void SourcesWithoutProtocolAreTakenAsHttp()
        {
            Assert.Equal("http://host/a.xml", DownloadFile.CheckProtocol("host/a.xml"));
            Assert.Equal("https://host/a.xml", DownloadFile.CheckProtocol("https://host/a.xml"));
        }
    }
}
