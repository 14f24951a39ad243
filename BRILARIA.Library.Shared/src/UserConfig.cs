namespace BRILARIA.Library.Shared {
    using System;
    using System.IO;
    using System.Linq;
    using BRILARIA.Library.Shared.XMLSerials;

    /// <summary>
    /// The user configuration, kept in LibrarianUserConfig.xml in the configuration folder. A new,
    /// empty one is used when the file is absent.
    /// </summary>
    public static class UserConfig {
        private static LibrarianUserConfig _serial;
        private static readonly object _saveLock = new object();

        /// <summary>
        /// Raised after a new configuration was taken.
        /// </summary>
        public static event EventHandler UpdateEvent;

        static UserConfig() {
            try {
                if (File.Exists(ConfigFile)) {
                    _serial = LightningSerial.Deserialize<LibrarianUserConfig>(ConfigFile);
                }
            } catch (Exception ex) {
                EventLogging.WriteLog("User configuration unreadable, starting a new one.");
                EventLogging.WriteLog(ex);
            }
            if (_serial == null) {
                _serial = new LibrarianUserConfig();
            }
        }

        private static string ConfigFile {
            get { return Path.Combine(Paths.ConfigurationDirectory, "LibrarianUserConfig.xml"); }
        }

        public static LibrarianUserConfig Serial {
            get { return _serial; }
        }

        /// <summary>
        /// Saves the new configuration, takes it and raises UpdateEvent. False when it could not be
        /// saved.
        /// </summary>
        public static bool SetUserConfiguration(LibrarianUserConfig NewUserConfig) {
            _serial = NewUserConfig;
            var saved = Save();
            var handler = UpdateEvent;
            if (handler != null) {
                handler(null, EventArgs.Empty);
            }
            return saved;
        }

        /// <summary>
        /// Clears the list of tools the user does not want installed.
        /// </summary>
        public static void PurgeNotInstalledList() {
            _serial.ToolsNotInstalled = new LibrarianUserConfigToolNotInstalled[0];
            Save();
        }

        /// <summary>
        /// After a new HVAC login, tools that waited for a login wait for their download again.
        /// </summary>
        public static void PurgeLoginErrors() {
            _serial.Tools.Where(x => x.Status == ComponentStatus.Requires_Login).ToList().ForEach(x => x.Status = ComponentStatus.Pending_Download);
            Save();
        }

        /// <summary>
        /// Gives each installed tool that has no entry one, set to update itself.
        /// </summary>
        internal static void AddInstalledTools(XBF110 Installed) {
            var missing = Installed.Tools.Select(x => x.Pdsg).Distinct()
                .Where(x => !_serial.Tools.Any(y => y.ID == x))
                .Select(x => new LibrarianUserConfigTool { ID = x, UpdateSelf = true, Status = ComponentStatus.Current }).ToList();
            if (missing.Any()) {
                _serial.Tools = _serial.Tools.Concat(missing).ToArray();
                Save();
            }
        }

        private static bool Save() {
            lock (_saveLock) {
                return LightningSerial.Serialize(ConfigFile, _serial);
            }
        }
    }
}
