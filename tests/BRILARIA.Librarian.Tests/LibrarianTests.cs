/*
 * Each test runs against the local portal at TestInstall.Port and works on process-wide static
 * state, such as UserConfig.Serial, the HVACLogin session and the tools file. For that reason,
 * each test first sets the state it relies on, for example by writing the tools file or logging on
 * with a known password. The helpers build portal URLs, log on without message boxes, and create
 * installer downloads whose target under TestInstall.Root is removed first. The remaining tests
 * call the version, URL, file-check and queue helpers directly with worked values.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BRILARIA.Library.Shared;
using BRILARIA.Librarian.XMLSerials;
using Xunit;

namespace BRILARIA.Librarian.Tests
{
    /// <summary>
    /// xUnit does not run tests of one collection in parallel, so these tests cannot change the
    /// shared static configuration and log-on under each other.
    /// </summary>
    [Collection("Install")]
    public class LibrarianTests
    {
        /// <summary>
        /// Portal("") gives the site root, which the log-on test uses to look up the session
        /// cookie.
        /// </summary>
        private static string Portal(string path)
        {
            return "http://127.0.0.1:" + TestInstall.Port + "/" + path;
        }

        /// <summary>
        /// The result is the status UpdateHVACLogin returns for TestInstall.User. Passing "wrong"
        /// is how tests reach NeedsLogin.
        /// </summary>
        private static HVACLoginStatus LogOn(string password)
        {
            // an interactive Updater, as LibraryAgent's, makes failed log-ons show a message box
            HVACLogin.Silent = true;
            return HVACLogin.UpdateHVACLogin(new WebUser { UserName = TestInstall.User, Password = password });
        }

        /// <summary>
        /// Deleting the target first stops a file from an earlier test being taken as a partial
        /// download and resumed. The empty last argument leaves the URL unhashed, as the URLParser
        /// test shows.
        /// </summary>
        private static DownloadFile Installer(string path, string pdsg, bool requiresLogin)
        {
            var outPath = Path.Combine(TestInstall.Root, "downloads", Path.GetFileName(path));
            if (File.Exists(outPath)) File.Delete(outPath);
            return new DownloadFile(Portal(path), outPath, requiresLogin, 0,
                new CompletedFile(pdsg, pdsg, outPath, "1.0", "2.0", FileClassification.Installation, null), FileClassification.Installation, "");
        }

        /// <summary>
        /// The tools file lists RTU01 at 1.0 and AHU02 at 3.0. The check must queue a full
        /// installer for the first and a patch for the second, and mark RTU01 as Pending_Download.
        /// </summary>
        [Fact]
        public void ComponentCheckQueuesTheInstallerOfAnOutdatedToolAndThePatchOfOneWithAPatch()
        {
            TestInstall.WriteTools("RTU01", "1.0", "AHU02", "3.0");
            ComponentManifest.Reload();
            using (var catalog = new ComponentCatalog())
            {
                // let the downloader's thread take its first turn, find nothing queued and sleep
                for (int i = 0; i < 50 && catalog.GetStatus().Status == "Ready"; i++)
                    System.Threading.Thread.Sleep(100);
                catalog.Reload();
                // The queue is only reachable through the catalog's private _updater field, so it
                // is read by reflection.
                var updater = (Updater)typeof(ComponentCatalog).GetField("_updater", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(catalog);
                var queued = updater.FileQueue.ToList();

                var installer = queued.Single(x => x.CompletedInfo.Pdsg == "RTU01");
                Assert.Equal(Portal("software/RTUBuilderSetup.exe"), installer.Source);
                Assert.Equal(FileClassification.Installation, installer.CompletedInfo.FileClass);
                var patch = queued.Single(x => x.CompletedInfo.Pdsg == "AHU02");
                Assert.Equal(Portal("software/AHUBuilderPatch.exe"), patch.Source);
                Assert.Equal(FileClassification.Patch, patch.CompletedInfo.FileClass);
                Assert.Equal(ComponentStatus.Pending_Download, UserConfig.Serial.Tools.Single(x => x.ID == "RTU01").Status);
            }
        }

        [Fact]
        public void DownloadCompletesValidatesAndIsListedReady()
        {
            TestInstall.WriteTools("AHU02", "3.0");
            // A failed log-on clears any session left by another test, so the secure download
            // below has no working log-on.
            LogOn("wrong");
            var updater = new Updater(true);
            try
            {
                var file = Installer("software/AHUBuilderPatch.exe", "AHU02", false);
                // Marking the file as a patch is what moves AHU02 to Pending_Installation once the
                // download is complete.
                file.CompletedInfo.FileClass = FileClassification.Patch;
                updater.Download(file);
                Assert.Contains(file.CompletedInfo, updater.ReadyFiles);
                Assert.Equal(File.ReadAllText(Path.Combine(TestInstall.Site, "software", "AHUBuilderPatch.exe")), File.ReadAllText(file.OutPath));
                // the patched tool now waits for its installation, which the controller offers
                var tool = UserConfig.Serial.Tools.Single(x => x.ID == "AHU02");
                Assert.Equal(ComponentStatus.Pending_Installation, tool.Status);
                Assert.Same(file.CompletedInfo, tool.CompleteFile);

                // a newer version for the same path replaces the older complete file, not resumes it
                var portalPatch = Path.Combine(TestInstall.Site, "software", "AHUBuilderPatch.exe");
                // The portal file is made longer than the one already downloaded. If the new
                // version resumed at the old length, the result would be old bytes followed by the
                // new tail, and the equality check below would fail.
                File.WriteAllText(portalPatch, "MZ sample installer AHUBuilderPatch 2.1 with more bytes");
                var newer = new DownloadFile(file.Source, file.OutPath, false, 0,
                    new CompletedFile("AHU02", "AHU02", file.OutPath, "1.0", "2.1", FileClassification.Patch, null), FileClassification.Installation, "");
                updater.Download(newer);
                Assert.Equal(File.ReadAllText(portalPatch), File.ReadAllText(file.OutPath));

                // a log-on-only file without a working log-on is kept queued and the status asks for a login
                var secure = Installer("secure/SecureToolSetup.exe", "SEC03", true);
                updater.Download(secure);
                Assert.Equal(CatalogStatuses.RequiresLogin, updater.CurrentStatus.Enumeration);
                Assert.False(File.Exists(secure.OutPath));
                Assert.Contains(secure, updater.FileQueue);
                Assert.DoesNotContain(secure.CompletedInfo, updater.ReadyFiles);

                // a builder's own download that the portal refuses ends without an error and leaves no empty file
                using (var interactive = new Updater(false))
                {
                    HVACLogin.Silent = true;
                    var refused = Installer("secure/SecureToolSetup.exe", "SEC03", false);
                    interactive.Download(refused);
                    Assert.False(File.Exists(refused.OutPath));
                }
            }
            finally
            {
                // Disposing in finally releases the updater even when an assertion fails.
                updater.Dispose();
            }
        }

        [Fact]
        public void DownloadResumesFromThePartOnDiskAndFetchesLogOnFilesWithTheSession()
        {
            // Asserting the log-on first separates a sign-in failure from a download failure.
            Assert.Equal(HVACLoginStatus.LoggedIn, LogOn(TestInstall.Password));
            var updater = new Updater(true);
            try
            {
                var file = Installer("secure/SecureToolSetup.exe", "SEC03", true);
                var whole = File.ReadAllText(Path.Combine(TestInstall.Site, "secure", "SecureToolSetup.exe"));
                Directory.CreateDirectory(Path.GetDirectoryName(file.OutPath));
                // Only the first 10 characters are on disk, so a correct resume must fetch the
                // rest with the session cookie.
                File.WriteAllText(file.OutPath, whole.Substring(0, 10));
                // paused by the user after the resumed part, in the downloader's turns: the next
                // resume starts at the file's end
                var current = typeof(Updater).GetField("_currentFile", BindingFlags.NonPublic | BindingFlags.Instance);
                UserConfig.Serial.DisableAll = true;
                current.SetValue(updater, file);
                updater.Download(file);
                UserConfig.Serial.DisableAll = false;
                // Taking the queue's head back out and making it current repeats what the
                // downloader's next turn would do before the download continues.
                current.SetValue(updater, updater.FileQueue.Dequeue());
                updater.Download(file);
                // The whole file only matches if the second attempt continued from the part on
                // disk and did not duplicate or skip bytes.
                Assert.Equal(whole, File.ReadAllText(file.OutPath));
                Assert.Contains(file.CompletedInfo, updater.ReadyFiles);
            }
            finally
            {
                updater.Dispose();
            }
        }

        [Fact]
        public void HVACLoginAcceptsTheRightPasswordOnly()
        {
            Assert.Equal(HVACLoginStatus.LoggedIn, LogOn(TestInstall.Password));
            // Exactly one cookie for the site root means the sign-in set a single session.
            Assert.Single(HVACLogin.Cookies.GetCookies(new Uri(Portal(""))));
            Assert.Equal(HVACLoginStatus.NeedsLogin, LogOn("wrong"));
            Assert.Equal(HVACLoginStatus.NeedsLogin, HVACLogin.UserStatus);
            // A failed log-on also discards the session of the earlier successful one.
            Assert.Empty(HVACLogin.Cookies.GetCookies(new Uri(Portal(""))));
        }

        [Fact]
        public void LibraryAgentListsAndFetchesABuildersFiles()
        {
            // a local copy written before the file's date in the manifest is replaced, not appended to
            var local = Path.Combine(Paths.LibraryPath, "RTUBuilder", "RT100_ProductData.pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllText(local, "stale");
            // The old write time makes the local copy older than the manifest's date for the file,
            // so it must be fetched again in full.
            File.SetLastWriteTime(local, new DateTime(2025, 1, 1));
            using (var agent = new LibraryAgent("RTUBuilder"))
            {
                // The model is given in lower case. Model matching ignores case, as
                // SingleCheck("RT100", "rt100") shows below.
                var available = agent.GetAvailableFiles("<LibrarianFileRequests><LibrarianFileRequest><Model>rt100</Model><Voltage>460</Voltage></LibrarianFileRequest></LibrarianFileRequests>");
                // Sorting the names means the test does not depend on the order of the listing.
                Assert.Equal(new[] { "RT100_ProductData.pdf", "RT100_Wiring.dwg" }, available.Cast<FileList>().Select(x => x.FileName).OrderBy(x => x));

                var files = agent.GetFile("<LibrarianFileRequests><LibrarianFileRequest><Source>RT100_ProductData.pdf</Source><Model>RT100</Model></LibrarianFileRequest></LibrarianFileRequests>");
                Assert.Equal(new[] { local }, files);
                // The file comes from folder 07, the same two-digit folder that URLParser derives
                // for RT100_ProductData.pdf.
                Assert.Equal(File.ReadAllText(Path.Combine(TestInstall.Site, "files", "07", "RT100_ProductData.pdf")), File.ReadAllText(local));

                // a file type stands in for the source
                var drawings = agent.GetFile("<LibrarianFileRequests><LibrarianFileRequest><Model>RT100</Model><FileType>dwg</FileType></LibrarianFileRequest></LibrarianFileRequests>");
                Assert.Equal(new[] { Path.Combine(Paths.LibraryPath, "RTUBuilder", "RT100_Wiring.dwg") }, drawings);

                // an outdated copy that the portal no longer serves is still returned
                File.WriteAllText(drawings[0], "old drawing");
                File.SetLastWriteTime(drawings[0], new DateTime(2025, 1, 1));
                // Removing the portal copy makes any fetch fail, so the assertions below prove the
                // stale local file is returned unchanged.
                File.Delete(Path.Combine(TestInstall.Site, "files", "0C", "RT100_Wiring.dwg"));
                Assert.Equal(drawings, agent.GetFile("<LibrarianFileRequests><LibrarianFileRequest><Source>RT100_Wiring.dwg</Source></LibrarianFileRequest></LibrarianFileRequests>"));
                Assert.Equal("old drawing", File.ReadAllText(drawings[0]));

                // the log-on the controller gave the service serves a builder's process, which holds
                // none of its own; the file goes to the destination the request names
                HVACLogin.Silent = true;
                Assert.Equal(HVACLoginStatus.LoggedIn, new LibrarianService.LibrarianWCF().UpdateHVACLogin(new WebUser { UserName = TestInstall.User, Password = TestInstall.Password }));
                // The saved log-on file must not hold the password as plain text.
                Assert.DoesNotContain(TestInstall.Password, File.ReadAllText(Path.Combine(Paths.ConfigurationDirectory, "HVACLogin.dat")));
                // Clearing both static fields by reflection and logging off leaves this process
                // with neither credentials nor a session before the log-on-only request below.
                foreach (var field in new[] { "_userName", "_password" })
                    typeof(HVACLogin).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                HVACLogin.LogOff();
                var destination = Path.Combine(TestInstall.Root, "project", "RT100_Guide.pdf");
                var guide = agent.GetFile("<LibrarianFileRequests><LibrarianFileRequest><Source>RT100_Guide.pdf</Source><Destination>" + destination +
                    "</Destination><RequiresLogin>true</RequiresLogin></LibrarianFileRequest></LibrarianFileRequests>");
                Assert.Equal(new[] { destination }, guide);
                Assert.Equal(File.ReadAllText(Path.Combine(TestInstall.Site, "files", "0F", "RT100_Guide.pdf")), File.ReadAllText(destination));
                Assert.Equal(HVACLoginStatus.LoggedIn, HVACLogin.UserStatus);

                // Assert.Throws matches the exact type, so a blank request must throw Exception
                // itself and not a subclass.
                var refused = Assert.Throws<Exception>(() => agent.GetFile(agent.GetBlankXML()));
                Assert.Equal("Request is invalid. Please check the provided parameters.", refused.Message);
            }
        }

        /// <summary>
        /// Examples of how the comparison works: "1.5" is older than "1.10" because 5 &lt; 10 as
        /// numbers, and "10A" is not older than "9A" for the same reason. "1.2" is older than
        /// "1.2.1" because the missing segment counts as lower. "1.2A" is older than "1.2B" by
        /// character. A null version is always outdated, and so is "0.0" even against "0.0", which
        /// is the version AddEntry records to get the installer queued.
        /// </summary>
        [Fact]
        public void VersionsCompareByNumberThenSegmentThenCharacter()
        {
            Assert.True(Calculations.Outdated("1.5", "2.0"));
            Assert.False(Calculations.Outdated("2.0", "2.0"));
            Assert.False(Calculations.Outdated("2.1", "2.0"));
            Assert.True(Calculations.Outdated("0.0", "0.0"));
            Assert.True(Calculations.Outdated(null, "1.0"));
            Assert.True(Calculations.Outdated("1.2.3", "1.2.10"));
            Assert.False(Calculations.Outdated("1.2.10", "1.2.9"));
            Assert.True(Calculations.Outdated("1.2A", "1.2B"));
            Assert.False(Calculations.Outdated("1.2B", "1.2A"));
            Assert.True(Calculations.Outdated("1.5", "1.10"));
            Assert.True(Calculations.Outdated("1.2", "1.2.1"));
            Assert.False(Calculations.Outdated("10A", "9A"));
        }

        /// <summary>
        /// Doubled slashes are collapsed, but the scheme's own "//" and a UNC path's leading "\\"
        /// are kept. When a file name is given, %TwoDigitHashCode% becomes a two-digit folder taken
        /// from that name, giving "07" and "06" here, and ".exe" becomes ".aspx" in the source.
        /// With no name, the placeholder stays unchanged.
        /// </summary>
        [Fact]
        public void URLParserHashesTheFileNameIntoTheSourceAndCleansSlashes()
        {
            var document = URLParser.Parse(new DownloadFile("http://host//files//%TwoDigitHashCode%/RT100_ProductData.pdf", "out//a.pdf", false, 0, null, FileClassification.Document, "RT100_ProductData.pdf"));
            Assert.Equal("http://host/files/07/RT100_ProductData.pdf", document.Source);
            Assert.Equal("out/a.pdf", document.OutPath);

            var program = URLParser.Parse(new DownloadFile("http://host/%TwoDigitHashCode%/Tool.exe", "Tool.exe", false, 0, null, FileClassification.Document, "Tool.exe"));
            Assert.Equal("http://host/06/Tool.aspx", program.Source);

            var share = URLParser.Parse(new DownloadFile("http://host/a.pdf", @"\\server\share\\a.pdf", false, 0, null, FileClassification.Document, ""));
            Assert.Equal(@"\\server\share\a.pdf", share.OutPath);

            var unnamed = URLParser.Parse(new DownloadFile("http://host/%TwoDigitHashCode%/Tool.exe", "Tool.exe", false, 0, null, FileClassification.Document, ""));
            Assert.Equal("http://host/%TwoDigitHashCode%/Tool.exe", unnamed.Source);
        }

        /// <summary>
        /// An empty or whitespace argument matches anything, even a null value. A value that is
        /// asked for never matches a null or empty field.
        /// </summary>
        [Fact]
        public void LibraryFileChecksTreatAnEmptyArgumentAsAnyValue()
        {
            Assert.True(LibraryFiles.FileCheck("a.pdf", null));
            Assert.True(LibraryFiles.FileCheck("a.pdf", "a.pdf"));
            Assert.False(LibraryFiles.FileCheck("a.pdf", "b.pdf"));
            Assert.False(LibraryFiles.FileCheck(null, "a.pdf"));

            Assert.True(LibraryFiles.SingleCheck("RT100", "rt100"));
            Assert.False(LibraryFiles.SingleCheck(null, "RT100"));

            var voltages = new[] { new Valued { Value = "460" } };
            Assert.True(LibraryFiles.ArrayCheck(null, " "));
            Assert.True(LibraryFiles.ArrayCheck(voltages, "460"));
            Assert.False(LibraryFiles.ArrayCheck(voltages, "230"));
            Assert.False(LibraryFiles.ArrayCheck(null, "460"));
            Assert.False(LibraryFiles.ArrayCheck(new Valued[0], "460"));
        }

        /// <summary>
        /// Dequeue(false) skips the log-on file and takes the first plain file. Dequeue(true) takes
        /// the log-on file. Once no log-on file is left, Dequeue(true) gives null. Dequeue() with
        /// no argument returns whatever file remains first.
        /// </summary>
        [Fact]
        public void QueueHandsOutTheFirstFileOfTheAskedLoginKind()
        {
            var queue = new QueueList();
            var login = new DownloadFile("a", "a", true, 0, null, FileClassification.Installation, "");
            var plain = new DownloadFile("b", "b", false, 0, null, FileClassification.Installation, "");
            var later = new DownloadFile("c", "c", false, 0, null, FileClassification.Installation, "");
            queue.Enqueue(login);
            queue.Enqueue(plain);
            queue.Enqueue(later);

            Assert.Same(plain, queue.Dequeue(false));
            Assert.Same(login, queue.Dequeue(true));
            Assert.Null(queue.Dequeue(true));
            Assert.Same(later, queue.Dequeue());
        }
    }
}
