namespace BRILARIA.Library.Shared {
    using System;

    /// <summary>
    /// One file to fetch: where from, where to, and what it is once complete.
    /// </summary>
    public class DownloadFile {
        public string Source { get; set; }
        public string OutPath { get; set; }
        public bool RequiresLogin { get; set; }
        /// <summary>
        /// Byte offset to resume from; 0 asks for the whole file.
        /// </summary>
        public long StartPoint { get; set; }
        public CompletedFile CompletedInfo { get; set; }
        public FileClassification FileClass { get; set; }
        /// <summary>
        /// The file's own name, hashed into a %TwoDigitHashCode% placeholder of the source.
        /// </summary>
        public string FileName { get; set; }

        public DownloadFile(string Source, string OutPath, bool RequiresLogin, long StartPoint, CompletedFile CompletedInfo, FileClassification FileClass, string FileName) {
            this.Source = Source;
            this.OutPath = OutPath;
            this.RequiresLogin = RequiresLogin;
            this.StartPoint = StartPoint;
            this.CompletedInfo = CompletedInfo;
            this.FileClass = FileClass;
            this.FileName = FileName;
        }

        /// <summary>
        /// Normalizes the source protocol: a source without one is taken as http.
        /// </summary>
        public static string CheckProtocol(string Source) {
            if (string.IsNullOrEmpty(Source) || Source.Contains("://")) {
                return Source;
            }
            return "http://" + Source.TrimStart('/', '\\');
        }
    }
}
