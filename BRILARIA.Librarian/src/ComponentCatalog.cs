/*
 * Keeps a Tools download folder under the library path and compares the component manifest with
 * the installed tools and the user configuration, queuing installer or patch downloads into an
 * Updater. It also deletes finished installer files once the matching install is reported. The
 * constructor prunes old files, creates the Updater and then subscribes to two static events.
 * Every user-config update runs Reload, and every installed-tools update runs
 * CleanseCompletedFileList. Dispose must be called to drop those static subscriptions and release
 * the Updater.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRILARIA.Library.Shared;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using BRILARIA.Librarian;

namespace BRILARIA.Librarian
{
    /// <summary>
    /// Static events hold a reference to each subscribed instance, so an undisposed catalog stays
    /// alive and keeps reacting to config and install updates.
    /// </summary>
    public class ComponentCatalog : IDisposable
    {
        /// <summary>
        /// Set once in the constructor; every download OutPath built by Reload is combined under
        /// this folder.
        /// </summary>
        private readonly string _toolsfolder;
        private Updater _updater;
        /// <summary>
        /// Nothing in this class reads or writes it except the LastMaster pass-through.
        /// </summary>
        private DateTime _lastMaster;
        /// <summary>
        /// In-memory copy behind LastCheck; the public setter keeps it in step with the user
        /// configuration.
        /// </summary>
        private DateTime _lastCheck { get; set; }

        public DateTime LastMaster { get { return _lastMaster; } set { _lastMaster = value; } }

        public DateTime LastCheck
        {
            get { return _lastCheck; }
            // Set only at the end of a Reload that found both the manifest and the installed-tools
            // list, so a skipped scan leaves the previous time in place.
            private set
            {
                _lastCheck = value;
                // Mirrored into the user configuration so the check time is visible there as well
                // as on this object.
                UserConfig.Serial.LastCheck = value;
            }
        }
        /// <summary>
        /// Serializes CleanseCompletedFileList, so overlapping install events cannot iterate and
        /// remove from ReadyFiles at the same time.
        /// </summary>
        private object _cleanseLock = new Object();
        public ComponentCatalog()
        {
            try
            {
                _toolsfolder = Path.Combine(Paths.LibraryPath, "Tools");

                if (!Directory.Exists(_toolsfolder))
                {
                    Directory.CreateDirectory(_toolsfolder);
                }
                else
                {
                    try
                    {
                        var clearfiles = new DirectoryInfo(_toolsfolder);
                        // Only top-level files are pruned, with a cutoff of one calendar month
                        // back; for example, on March 31 AddMonths(-1) gives the end of February,
                        // so a file last written on February 27 is deleted. If one delete throws,
                        // the rest of the pruning stops, but the constructor carries on.
                        clearfiles.EnumerateFiles().Where(x => x.LastWriteTime < DateTime.Now.AddMonths(-1)).ToList().ForEach(x =>
                        {
                            EventLogging.WriteLog("Catalog Deleting File: " + x.FullName);
                            File.Delete(x.FullName);
                        });
                    }
                    catch (Exception Ex)
                    {
                        EventLogging.WriteLog(Ex);
                    }
                }

                // Any exception here is logged and passed on, so no catalog without an updater
                // is handed out.
                _updater = new Updater(true);
                // Both handlers dereference _updater, so they are attached only after it exists.
                UserConfig.UpdateEvent += UserConfig_UpdateEvent;
                // manual events from the core when an install has been completed
                InstalledTools.UpdateEvent += CleanseCompletedFileList;
            }
            catch (Exception ex)
            {
                EventLogging.WriteLog("Error in constructor");
                EventLogging.WriteLog(ex);
                throw;
            }
        }

        void UserConfig_UpdateEvent(object sender, EventArgs e)
        {
            // Any change to the user configuration triggers a full rescan and may queue new
            // downloads.
            Reload();
        }

        public void Dispose()
        {
            // Handlers are detached before the Updater is disposed, so a later event cannot reach
            // a disposed updater.
            UserConfig.UpdateEvent -= UserConfig_UpdateEvent;
            InstalledTools.UpdateEvent -= CleanseCompletedFileList;
            _updater.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns a map from Pdsg to display name for every non-obsolete component classified as
        /// Builder; the installed-tools list is not consulted. It returns null when no manifest is
        /// loaded or on any exception, for example Dictionary.Add throwing on a duplicate Pdsg. It
        /// returns an empty map when nothing matches, so callers must tell null apart from empty.
        /// </summary>
        public static Dictionary<string, string> GetToolsNotInstalled()
        {
            try
            {
                Dictionary<string, string> ReturnList = new Dictionary<string, string>();

                if (ComponentManifest.Serial != null)
                {
                    ComponentManifest.Serial.Components.Where(x => x.Classification == "Builder" && x.Obsolete != (int)TrueFalseAsInt.True).ToList().ForEach(y => ReturnList.Add(y.Pdsg, y.Name));
                }

                else
                {
                    return null;
                }

                return ReturnList;
            }
            catch (Exception Ex)
            {
                EventLogging.WriteLog(Ex);
                return null;
            }
        }

        public void GetNewTool(string ToolName)
        {
            try
            {
                // Single throws when no component, or more than one, has this Pdsg; the catch then
                // logs it, and neither the purge nor the AddEntry runs.
                var item = ComponentManifest.Serial.Components.Single(x => x.Pdsg == ToolName);

                // The purge happens before the entry is added, so a failing AddEntry still leaves
                // the not-installed list purged.
                UserConfig.PurgeNotInstalledList();
                InstalledTools.AddEntry(item);
            }
            catch (Exception Ex)
            {
                EventLogging.WriteLog(Ex);
            }
        }

        /// <summary>
        /// Runs after an install completes. A ready file qualifies for deletion only when its tool
        /// is installed at exactly the same version string and that version is not "0.0". For
        /// example, a ready file at "2.1" with "2.1" installed is marked Current and deleted, while
        /// one with "2.0" installed is kept for a later pass.
        /// </summary>
        private void CleanseCompletedFileList(object sender, EventArgs e)
        {
            lock (_cleanseLock)
            {

                if (_updater.ReadyFiles.Any())
                {
                    var SanitationList = new List<CompletedFile>();

                    // Qualifying files are only collected here, because removing from a List
                    // inside its own ForEach throws; removal happens in the second pass below.
                    _updater.ReadyFiles.ForEach(x => {

                        if (InstalledTools.Serial.Tools.Any(y => y.Pdsg == x.Pdsg))
                        {
                            try
                            {
                                if (x.Version == InstalledTools.Serial.Tools.Single(y => y.Pdsg == x.Pdsg).Version)
                                {
                                    if (InstalledTools.Serial.Tools.Single(y => y.Pdsg == x.Pdsg).Version != "0.0")
                                    {
                                        // Single throws if the tool has no entry in the user
                                        // configuration; the catch below logs it, and that file is
                                        // not queued for deletion.
                                        UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status = ComponentStatus.Current;
                                        SanitationList.Add(x);
                                        EventLogging.WriteLog("File queued for deletion: " + x.FileName);
                                    }
                                }
                            }

                            catch (Exception Ex)
                            {
                                EventLogging.WriteLog("Something wrong with the cleanser");
                                EventLogging.WriteLog(Ex);
                            }
                            
                        }
                        else
                        {
                            EventLogging.WriteLog("Completed File missing from tools: " + x.FileName);
                        }
                    });

                    // Deletion retries every five seconds for a minute, because a file still held
                    // open by the finishing installer cannot be deleted yet; a file that cannot be
                    // deleted by then stays listed for the next cleanse.
                    SanitationList.ForEach(x =>
                    {
                        // A successful delete or an already-missing file exits on the first pass.
                        // A file that stays locked costs up to 12 sleeps of 5 seconds, and the
                        // lock is held throughout.
                        for (int tries = 0; tries < 12; tries++)
                        {
                            try
                            {
                                if (File.Exists(x.FileName))
                                {
                                    File.Delete(x.FileName);
                                    EventLogging.WriteLog("File deleted: " + x.FileName);
                                }

                            }
                            catch (Exception)
                            {
                                Thread.Sleep(new TimeSpan(0, 0, 5));
                                continue;
                            }

                            break;
                        }
                        // Removal depends on the file really being gone from disk, not on whether
                        // a delete call succeeded.
                        if (!File.Exists(x.FileName))
                            _updater.ReadyFiles.Remove(x);
                    });
                }
            }
        }

        /// <summary>
        /// For each manifest component that has a user-config entry with UpdateSelf set, an
        /// installed tool is checked for an available update and for obsolescence. A configured
        /// tool that is not installed has its config entry removed instead. Downloads are collected
        /// first and handed to the Updater only after the whole scan, then LastCheck is stamped. If
        /// either serial list is missing, nothing is queued and LastCheck is unchanged.
        /// </summary>
        public void Reload()
        {
            var FilesToDownload = new List<DownloadFile>();
            if (InstalledTools.Serial != null && ComponentManifest.Serial != null)
            {
                bool LibrarianOutdated = false;
                bool FrameworkOutdated = false;

                // ToList takes a snapshot, so the loop walks a fixed sequence while the
                // user-config array is replaced inside it.
                ComponentManifest.Serial.Components.ToList().ForEach(x =>
                {
                    if (UserConfig.Serial.Tools.Any(y => y.ID == x.Pdsg))
                    {
                        // These lookups lie outside the try below, so a duplicate ID in the user
                        // configuration throws out of Reload itself.
                        if (UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).UpdateSelf)
                        {
                            if (InstalledTools.Serial.Tools.Any(y => y.Pdsg == x.Pdsg))
                            {
                                try
                                {
                                    // When Pdsg values are unique this is the same component as x;
                                    // it is looked up again by key.
                                    var MasterItem = ComponentManifest.Serial.Components.Single(y => y.Pdsg == x.Pdsg);
                                    var InstalledItem = InstalledTools.Serial.Tools.Single(y => y.Pdsg == x.Pdsg).Version;
                                    var MasterVersion = MasterItem.Version;

                                    if (Calculations.Outdated(InstalledItem, MasterVersion))
                                    {
                                        if (MasterItem.Obsolete != (int)TrueFalseAsInt.True)
                                        {
                                            EventLogging.WriteLog("Tool is outdated: " + x.Pdsg + " " + InstalledItem + " -> " + MasterVersion);

                                            string InstallFile = "";

                                            FileClassification fileclass;

                                            // A patch is chosen only when a patch exe exists, the
                                            // installed version is not "0.0" and the master item
                                            // is time-available. Otherwise a full installation is
                                            // used. Example: installed "0.0", not time-available,
                                            // and PreviousInstallExe "tool_old" gives an
                                            // installation of tool_old. If nothing matches,
                                            // InstallFile stays empty and no download is built.
                                            if (!string.IsNullOrEmpty(x.PatchExe) && InstalledItem != "0.0" && Calculations.TimeAvailable(MasterItem))
                                            {
                                                InstallFile = x.PatchExe;
                                                fileclass = FileClassification.Patch;
                                            }
                                            else
                                            {
                                                if (InstalledItem == "0.0" && !Calculations.TimeAvailable(x) && !string.IsNullOrEmpty(x.PreviousInstallExe))
                                                {
                                                    InstallFile = x.PreviousInstallExe;
                                                }

                                                else if (Calculations.TimeAvailable(MasterItem))
                                                {
                                                    InstallFile = x.InstallExe;
                                                }

                                                fileclass = FileClassification.Installation;
                                            }

                                            if (!string.IsNullOrEmpty(InstallFile))
                                            {
                                                // Source, OutPath and CompletedInfo are all assigned
                                                // below, so only RequiresLogin and the remaining
                                                // constructor values survive from this initializer.
                                                var ReturnFile = new DownloadFile("", "", false, 0, null, FileClassification.Document, "")
                                                {

                                                    RequiresLogin = (x.LoginRequired ?? 0) == (int)TrueFalseAsInt.True
                                                };

                                                if (!string.IsNullOrEmpty(x.URL))
                                                {
                                                    // The exe name is appended directly, so the URL must
                                                    // already end with its path separator.
                                                    ReturnFile.Source = x.URL + InstallFile;
                                                }

                                                else
                                                {
                                                    // Single throws if the DefaultSoftwareRepository
                                                    // entry is missing or duplicated; the surrounding
                                                    // try then logs it and skips this tool.
                                                    ReturnFile.Source = Configurations.Library.Single(y => y.Name == "DefaultSoftwareRepository").Value + InstallFile;
                                                }

                                                // ChangeExtension forces an .exe name on disk; for
                                                // example, "setup.zip" is saved as Tools\setup.exe.
                                                ReturnFile.OutPath = Path.Combine(_toolsfolder, Path.ChangeExtension(InstallFile, ".exe"));

                                                var exes = new List<string>();

                                                if (x.EXEs != null)
                                                {
                                                    exes.AddRange(x.EXEs.Select(y => y.Value));
                                                }

                                                // Records the tool key, the installed and master
                                                // versions, the file kind and its exe names, so the
                                                // install step knows what the file updates.
                                                ReturnFile.CompletedInfo = new CompletedFile(x.Pdsg, x.Name, ReturnFile.OutPath, InstalledItem, MasterVersion, fileclass, exes);


                                                // If this tool was selected to download (or is in the autoupdate group) (or is new) it won't have a direction, grab the install info immediately
                                                if (UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status != ComponentStatus.Install && UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status != ComponentStatus.Upgrade && UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status != ComponentStatus.UpdateSelf && UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status != ComponentStatus.Uninstall)
                                                {
                                                    // The status becomes Pending_Download before
                                                    // ValidFileDownload is checked, so it is set even
                                                    // when the file is not queued.
                                                    UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status = ComponentStatus.Pending_Download;
                                                }

                                                if (ValidFileDownload(ReturnFile) && !LibrarianOutdated && !FrameworkOutdated)
                                                {
                                                    EventLogging.WriteLog("File Download Added: " + ReturnFile.Source + " -> " + ReturnFile.OutPath);
                                                    FilesToDownload.Add(ReturnFile);
                                                }

                                                else if (LibrarianOutdated)
                                                {
                                                    EventLogging.WriteLog("File Download Not Added, Librarian is out of date: " + ReturnFile.Source + " -> " + ReturnFile.OutPath);
                                                }
                                                else if (FrameworkOutdated)
                                                {
                                                    EventLogging.WriteLog("File Download Not Added, Framework is out of date: " + ReturnFile.Source + " -> " + ReturnFile.OutPath);
                                                }
                                                else
                                                {
                                                    EventLogging.WriteLog("File Download Not Added: " + x.Pdsg);
                                                }
                                            }

                                        }
                                    }

                                    // Runs for every installed obsolete tool, whether or not the
                                    // outdated branch above ran.
                                    if (ComponentManifest.Serial.Components.Single(y => y.Pdsg == x.Pdsg).Obsolete == (int)TrueFalseAsInt.True)
                                    {
                                        EventLogging.WriteLog("Tool is obsolete: " + x.Pdsg + ".");

                                        if (!string.IsNullOrEmpty(ComponentManifest.Serial.Components.Single(y => y.Pdsg == x.Pdsg).UpgradePDSG))
                                        {
                                            var UpgradePDSG = ComponentManifest.Serial.Components.Single(y => y.Pdsg == x.Pdsg).UpgradePDSG;
                                            EventLogging.WriteLog("Upgrade Tool Available: " + UpgradePDSG + ".");

                                            // A replacement download is built only while the
                                            // upgrade target is not yet installed.
                                            if (!InstalledTools.Serial.Tools.Any(z => z.Pdsg == UpgradePDSG))
                                            {
                                                EventLogging.WriteLog("Upgrade Tool Not Installed: " + UpgradePDSG + ".");
                                                var UpgradeItem = ComponentManifest.Serial.Components.Single(z => z.Pdsg == ComponentManifest.Serial.Components.Single(y => y.Pdsg == x.Pdsg).UpgradePDSG);
                                                var InstallFile = UpgradeItem.InstallExe;


                                                var upgradefile = new DownloadFile("", "", false, 0, null, FileClassification.Document, "")
                                                {

                                                    RequiresLogin = (UpgradeItem.LoginRequired ?? 0) == (int)TrueFalseAsInt.True
                                                };

                                                if (!String.IsNullOrEmpty(UpgradeItem.URL))
                                                {
                                                    upgradefile.Source = UpgradeItem.URL + InstallFile;
                                                }

                                                else
                                                {
                                                    upgradefile.Source = Configurations.Library.Single(y => y.Name == "DefaultSoftwareRepository").Value + InstallFile;
                                                }

                                                // Unlike the outdated branch, the InstallExe name is
                                                // kept as-is for the output path.
                                                upgradefile.OutPath = Path.Combine(_toolsfolder, InstallFile);

                                                var exes = new List<string>();

                                                if (x.EXEs != null)
                                                {
                                                    exes.AddRange(x.EXEs.Select(y => y.Value));
                                                }

                                                // Keyed by the obsolete tool's Pdsg, versions and
                                                // exe list, with the upgrade item's name.
                                                upgradefile.CompletedInfo = new CompletedFile(x.Pdsg, UpgradeItem.Name, upgradefile.OutPath, InstalledItem, MasterVersion, FileClassification.Installation, exes);

                                                if (UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status != ComponentStatus.Install && UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status != ComponentStatus.Upgrade && UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status != ComponentStatus.UpdateSelf && UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status != ComponentStatus.Uninstall)
                                                {
                                                    UserConfig.Serial.Tools.Single(y => y.ID == x.Pdsg).Status = ComponentStatus.Pending_Download;
                                                }

                                                if (ValidFileDownload(upgradefile) && !LibrarianOutdated && !FrameworkOutdated)
                                                {
                                                    EventLogging.WriteLog("File Download Added: " + upgradefile.Source + " -> " + upgradefile.OutPath);
                                                    FilesToDownload.Add(upgradefile);
                                                }
                                                else if (LibrarianOutdated)
                                                {
                                                    EventLogging.WriteLog("File Download Not Added, Librarian is out of date: " + upgradefile.Source + " -> " + upgradefile.OutPath);
                                                }
                                                else if (FrameworkOutdated)
                                                {
                                                    EventLogging.WriteLog("File Download Not Added, Framework is out of date: " + upgradefile.Source + " -> " + upgradefile.OutPath);
                                                }
                                                else
                                                {
                                                    EventLogging.WriteLog("File Download Not Added: " + x.Pdsg);
                                                }
                                            }

                                            else
                                            {
                                                EventLogging.WriteLog("Upgrade Tool Already Installed: " + UpgradePDSG + ".");
                                            }
                                        }
                                    }
                                }

                                catch (Exception ex)
                                {
                                    EventLogging.WriteLog(ex);
                                }
                            }

                            else
                            {
                                // Drops config entries for tools that are no longer installed;
                                // later Any and Single calls see the new array.
                                UserConfig.Serial.Tools = UserConfig.Serial.Tools.Where(y => y.ID != x.Pdsg).ToArray();
                            }
                        }
                    }
                });

                // Each file is passed through URLParser.Parse before it is queued, and only files
                // that passed ValidFileDownload reach this point.
                FilesToDownload.ForEach(x => _updater.AddFile(URLParser.Parse(x)));
                LastCheck = DateTime.Now;
            }
            else
            {
                EventLogging.WriteLog("Machine has no tools installed. Update policy cannot proceed.");
            }
        }


        private bool ValidFileDownload(DownloadFile ReturnFile)
        {
            // A download is valid when no queued file has the same Source and either no ready file
            // uses this OutPath or that path is gone from disk. For example, a ready entry whose
            // file was deleted is downloaded again, while one still on disk is rejected.
            var ValidDownload = !_updater.FileQueue.Any(x => x.Source == ReturnFile.Source) &&
            (!_updater.ReadyFiles.Any(y => y.FileName == ReturnFile.OutPath) ||
            !File.Exists(ReturnFile.OutPath));

            // Login-gated files are rejected whenever the user configuration reports no HVAC
            // login.
            if ((ReturnFile.RequiresLogin && !UserConfig.Serial.HasHVACLogin) && (ReturnFile.RequiresLogin && !UserConfig.Serial.HasHVACLogin))
            {
                ValidDownload = false;
            }

            return ValidDownload;
        }

        public CatalogStatus GetStatus()
        {
            // Reports the Updater's current state; the catalog keeps no status of its own.
            return _updater.CurrentStatus;
        }

        /// <summary>
        /// Exceptions are logged and turned into false, so callers cannot tell a failure from the
        /// Updater returning false.
        /// </summary>
        public bool ReturnInstallations(List<CompletedFile> InstalledFiles)
        {
            try
            {
                return _updater.ReturnInstallations(InstalledFiles);
            }

            catch (Exception Ex)
            {
                EventLogging.WriteLog(Ex);
                return false;
            }


        }

        public void CleanseDisabledItems()
        {
            try
            {
                // Login errors are purged first; if the purge throws, the Updater's own cleanse is
                // skipped.
                UserConfig.PurgeLoginErrors();
                _updater.CleanseDisabledItems();
            }
            catch (Exception Ex)
            {
                EventLogging.WriteLog(Ex);
            }
        }
    }
}
