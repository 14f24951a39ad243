namespace BRILARIA.Library.Shared {
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Checks on downloaded files before they replace or join the local copies.
    /// </summary>
    public static class FileValidation {
        /// <summary>
        /// True when the file parses as T.
        /// </summary>
        public static bool ValidateXML<T>(string Document) {
            try {
                using (var reader = new StreamReader(Document)) {
                    new XmlSerializer(typeof(T)).Deserialize(reader);
                }
                return true;
            } catch (Exception ex) {
                EventLogging.WriteLog(ex);
                return false;
            }
        }

        /// <summary>
        /// A finished download is good when it is not empty and, for a program, carries the
        /// executable watermark "MZ" at its start.
        /// </summary>
        public static bool Validate(string FileName) {
            try {
                var info = new FileInfo(FileName);
                if (!info.Exists || info.Length == 0) {
                    return false;
                }
                if (!string.Equals(info.Extension, ".exe", StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
                using (var stream = info.OpenRead()) {
                    return stream.ReadByte() == 'M' && stream.ReadByte() == 'Z';
                }
            } catch (Exception ex) {
                EventLogging.WriteLog(ex);
                return false;
            }
        }
    }
}
