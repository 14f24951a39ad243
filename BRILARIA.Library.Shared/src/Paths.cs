/*
 * Resolves the product's folder layout once per process and again whenever Reload is called. The
 * framework path comes from the registry; the E20-II root is cut from it or, failing that, found
 * by scanning drives. From the root it sets and creates ENVIRO, Library, Librarian, Configuration,
 * Manifest and the framework folder, and writes a derived framework path back to the registry when
 * none was stored. If no root is found the folder properties stay unset, and Reload overwrites
 * only what it can resolve.
 */
namespace BRILARIA.Library.Shared {
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Linq;
    using Microsoft.Win32;

    public static class Paths {
        #region Path Properties
        /// <summary>
        /// Framework path directory
        /// </summary>
        public static string XBFPath { get { return _xbfPath; } }
        /// <summary>
        /// E20 path directory
        /// </summary>
        public static string E20Path { get { return _e20Path; } }
        /// <summary>
        /// ENVIRO path directory
        /// </summary>
        public static string EnviroPath { get { return _enviroPath; } }
        /// <summary>
        /// Library path directory
        /// </summary>
        public static string LibraryPath { get { return _libraryPath; } }
        /// <summary>
        /// Librarian binary path directory
        /// </summary>
        public static string LibraryBinPath { get { return _libraryBinPath; } }
        /// <summary>
        /// Configuration path directory
        /// </summary>
        public static string ConfigurationDirectory { get { return _configDirectory; } }
        /// <summary>
        /// Manifest path directory
        /// </summary>
        public static string ManifestDirectory { get { return _manifestDirectory; } }
        #endregion
        #region Fields
        private static string _xbfPath;
        private static string _e20Path;
        private static string _enviroPath;
        private static string _libraryPath;
        private static string _libraryBinPath;
        private static string _configDirectory;
        private static string _manifestDirectory;
        /// <summary>
        /// The static constructor loops while this is set; Reload never sets it, so that loop runs
        /// Reload once.
        /// </summary>
        private static bool _requiresReload = true;
        #endregion
        #region Constructor and Behavior
        /// <summary>
        /// Runs before first use of any member. Log calls made here are dropped unless a log file
        /// is already open, since EventLogging writes nothing without a writer.
        /// </summary>
        static Paths() {
            // setup paths
            while (_requiresReload) {
                _requiresReload = false;
                Reload();
            }
        }

        public static void Reload() {
            // Kept open across all three steps so the write-back step knows the key exists; closed
            // at the end.
            RegistryKey regKey = null;
            // check for installer path definitions
            try {
                regKey = Registry.LocalMachine.OpenSubKey(XBuilderConstants.RootRegistryKey);
                if (regKey != null) {
                    // A missing value makes GetValue return null and ToString throw; the catch
                    // logs it, _xbfPath keeps its earlier value, and regKey stays set so the key
                    // can still be written below.
                    _xbfPath = regKey.GetValue(XBuilderConstants.BinPathRegistryKey).ToString();

                } else {
                    // If creating the key fails, regKey stays null and the later registry
                    // write-back is skipped.
                    regKey = Registry.LocalMachine.CreateSubKey(XBuilderConstants.RootRegistryKey);
                }
            } catch (Exception ex) {
                EventLogging.WriteLog("Registry unavailable for path definitions.");
                EventLogging.WriteLog(ex);
            }
            // setup default paths
            try {
                if (string.IsNullOrEmpty(_xbfPath) || !_xbfPath.Contains("E20-II")) {
                    // The first drive, in drive-letter order, that has an E20-II folder wins. If
                    // none has one, _e20Path stays unset and no other folder is set up. A framework
                    // path outside an E20-II folder gives no root either, so the drives are searched.
                    var drives = Directory.GetLogicalDrives();
                    // Drives whose check fails count as having no folder, since Directory.Exists
                    // returns false on errors.
                    foreach (var str in drives.Where(drive => Directory.Exists(Path.Combine(drive, "E20-II")))) {
                        _e20Path = Path.Combine(str, "E20-II");
                        break;
                    }
                } else {
                    // This keeps everything up to and including "E20-II". For example,
                    // "C:\E20-II\XBF\CODE" gives "C:\E20-II".
                    _e20Path = _xbfPath.Substring(0, _xbfPath.IndexOf("E20-II") + 6);
                }
            } catch (Exception ex) {
                EventLogging.WriteLog("Cannot access drives for path definitions.");
                EventLogging.WriteLog(ex);
            }
            // setup extension paths
            try {
                // Without a root nothing below runs, so on the first load every property except
                // possibly XBFPath stays null.
                if (!string.IsNullOrEmpty(_e20Path)) {
                    EventLogging.WriteLog("Paths Setting: " + _e20Path);
                    _enviroPath = Path.Combine(_e20Path, "ENVIRO");
                    DirectoryCheck(_enviroPath);
                    EventLogging.WriteLog("Enviro: " + _enviroPath);
                    _libraryPath = Path.Combine(_enviroPath, "Library");
                    DirectoryCheck(_libraryPath);
                    EventLogging.WriteLog("Library: " + _libraryPath);
                    _libraryBinPath = Path.Combine(_libraryPath, "Librarian");
                    DirectoryCheck(_libraryBinPath);
                    EventLogging.WriteLog("Binary: " + _libraryBinPath);
                    _configDirectory = Path.Combine(_libraryPath, "Configuration");
                    DirectoryCheck(_configDirectory);
                    EventLogging.WriteLog("Configuration: " + _configDirectory);
                    _manifestDirectory = Path.Combine(_libraryPath, "Manifest");
                    DirectoryCheck(_manifestDirectory);
                    EventLogging.WriteLog("Manifest: " + _manifestDirectory);
                    if (string.IsNullOrEmpty(_xbfPath)) {
                        // Builds <root>\<FrameworkPDSG>\CODE, e.g. C:\E20-II\<FrameworkPDSG>\CODE
                        // for a root found on C:.
                        _xbfPath = Path.Combine(_e20Path, Configurations.FrameworkPDSG, "CODE");
                        if (regKey != null) {
                            try {
                                // the key read above may be open for reading only
                                using (var writable = Registry.LocalMachine.CreateSubKey(XBuilderConstants.RootRegistryKey)) {
                                    writable.SetValue(XBuilderConstants.BinPathRegistryKey, _xbfPath);
                                }
                            } catch (Exception ex) {
                                // A failed write is shown in a dialog rather than logged; _xbfPath
                                // keeps the derived value either way.
                                MessageBox.Show(ex.Message);
                            }
                        }
                    }
                    // Runs for a registry-supplied path as well, so the framework folder exists
                    // whichever way it was found.
                    DirectoryCheck(_xbfPath);
                    EventLogging.WriteLog("Framework: " + _xbfPath);
                }
            } catch (Exception ex) {
                EventLogging.WriteLog("Extension path definitions failed.");
                EventLogging.WriteLog(ex);
            }
            // Closes the key whether it came from OpenSubKey or CreateSubKey.
            if (regKey != null) {
                regKey.Close();
            }
        }

        private static void DirectoryCheck(string Path) {
            // An empty path is ignored and creation errors are only logged, so Reload goes on to
            // the next folder and the property still holds the path.
            try {
                if (!String.IsNullOrEmpty(Path)) {
                    if (!Directory.Exists(Path)) {
                        Directory.CreateDirectory(Path);
                        EventLogging.WriteLog("Created directory: " + Path);
                    }
                }
            } catch (Exception ex) {
                EventLogging.WriteLog("Failed to create directory: " + Path);
                EventLogging.WriteLog(ex);
            }
        }
        #endregion
    }
}
