namespace BRILARIA.Library.Shared {
    using System;
    using System.IO;
    using BRILARIA.Library.Shared.Configuration;

    /// <summary>
    /// The librarian's settings, read from LibrarianConfigurations.xml in the configuration folder.
    /// Paths' static constructor can get here, so loading uses only what Paths has already set.
    /// </summary>
    public static class Configurations {
        private static LibrarianConfigurations _serial = new LibrarianConfigurations();

        static Configurations() {
            Reload();
        }

        /// <summary>
        /// Reads the settings file again. A missing or broken file is logged and the settings read
        /// before are kept.
        /// </summary>
        public static void Reload() {
            try {
                var file = Path.Combine(Paths.ConfigurationDirectory, "LibrarianConfigurations.xml");
                _serial = LightningSerial.Deserialize<LibrarianConfigurations>(file);
            } catch (Exception ex) {
                EventLogging.WriteLog("Librarian configurations unavailable.");
                EventLogging.WriteLog(ex);
            }
        }

        /// <summary>
        /// The name/value settings; empty when none were read.
        /// </summary>
        public static LibrarianConfigurationsSetting[] Library {
            get { return _serial.Library ?? new LibrarianConfigurationsSetting[0]; }
        }

        /// <summary>
        /// The framework's folder under the E20-II root.
        /// </summary>
        public static string FrameworkPDSG {
            get { return _serial.FrameworkPDSG; }
        }
    }
}
