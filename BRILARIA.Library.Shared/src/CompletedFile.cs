namespace BRILARIA.Library.Shared {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A downloaded installer or patch that waits for installation. It is saved as XML in the user
    /// configuration and sent to the controller over WCF.
    /// </summary>
    [Serializable]
    public class CompletedFile {
        public string Pdsg { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Full local path of the downloaded file.
        /// </summary>
        public string FileName { get; set; }
        public string InstalledVersion { get; set; }
        public string Version { get; set; }
        public FileClassification FileClass { get; set; }
        public List<string> Exes { get; set; }

        public CompletedFile() {
            Exes = new List<string>();
        }

        public CompletedFile(string Pdsg, string Name, string FileName, string InstalledVersion, string Version, FileClassification FileClass, List<string> Exes) {
            this.Pdsg = Pdsg;
            this.Name = Name;
            this.FileName = FileName;
            this.InstalledVersion = InstalledVersion;
            this.Version = Version;
            this.FileClass = FileClass;
            this.Exes = Exes ?? new List<string>();
        }
    }
}
