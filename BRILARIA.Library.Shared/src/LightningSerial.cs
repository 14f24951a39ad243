/*
 * Reads and writes XML documents with XmlSerializer. Deserialize loads a whole local file and
 * parses it; the two-argument form first calls GetFile, which downloads to a .TEMP file, validates
 * it as T and only then replaces the local copy. Serialize and GetFile log failures instead of
 * throwing, while Deserialize lets read and parse errors propagate.
 */
namespace BRILARIA.Library.Shared {
    using System;
    using System.Xml.Serialization;
    using System.IO;
    using System.Net;

    public static class LightningSerial {
        #region Deserialization Methods
        public static T Deserialize<T>(string Document) {
            var xmlSerial = new XmlSerializer(typeof(T));
            return (T)xmlSerial.Deserialize(new StringReader(SyphonFile(Document)));
        }
        public static T Deserialize<T>(string Source, string Document) {
            // GetFile only logs its failures, so when the download or validation fails the
            // previously saved copy at Document is parsed instead.
            GetFile<T>(Source, Document);
            var xmlSerial = new XmlSerializer(typeof(T));
            return (T)xmlSerial.Deserialize(new StringReader(SyphonFile(Document)));
        }
        public static bool Serialize<T>(string Document, T XmlSerial) {
            try {
                var serialFormat = new System.Xml.Serialization.XmlSerializer(typeof(T));
                // StreamWriter replaces any existing file; a false result means the failure was
                // written to the log.
                using (var stream = new StreamWriter(Document)) {
                    serialFormat.Serialize(stream, XmlSerial);
                }
                return true;
            } catch (Exception ex) {
                EventLogging.WriteLog(ex);
                return false;
            }
        }
        private static string SyphonFile(string Filename) {
            EventLogging.WriteLog("Opening file: " + Filename);
            // The whole file is read into memory before parsing, and the two log lines bracket
            // that read.
            var stream = new StreamReader(Filename);
            var returnString = stream.ReadToEnd();
            stream.Close();
            stream.Dispose();
            EventLogging.WriteLog("Closed file: " + Filename);
            return returnString;
        }

        public static void GetFile<T>(string Source, string Destination) {
            try {
                // normalize the source protocol
                Source = DownloadFile.CheckProtocol(Source);
                var sourceURI = new Uri(Source);
                // make web request for file
                var request = (HttpWebRequest)WebRequest.Create(sourceURI);
                // assign default user credentials
                request.Credentials = CredentialCache.DefaultCredentials;
                // get the response source; it is closed however the download ends
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var inputStream = response.GetResponseStream()) {
                    // create temp object
                    var tempFilePath = Destination + ".TEMP";
                    if (File.Exists(tempFilePath)) {
                        File.Delete(tempFilePath);
                    }
                    // create the file writer, closed even when the read fails midway
                    using (Stream outputFile = new FileStream(tempFilePath, FileMode.Create)) {
                        var bytesCopied = 0;
                        var temporaryBuffer = new byte[4096];
                        // Copies in 4096-byte chunks until Read returns 0, which marks the end of
                        // the response body.
                        while ((bytesCopied = inputStream.Read(temporaryBuffer, 0, temporaryBuffer.Length)) > 0) {
                            outputFile.Write(temporaryBuffer, 0, bytesCopied);
                            outputFile.Flush();
                        }
                    }
                    // A download that fails validation never touches Destination; the invalid
                    // .TEMP file stays until the next download deletes it.
                    if (FileValidation.ValidateXML<T>(tempFilePath)) {
                        // transfer file
                        if (File.Exists(Destination)) {
                            // File.Move throws when the target exists, so the old copy is deleted
                            // first.
                            File.Delete(Destination);
                        }
                        File.Move(tempFilePath, Destination);
                    } else {
                        EventLogging.WriteLog("XML File Download is invalid: " + tempFilePath);
                    }
                }
            } catch (Exception ex) {
                // Source here is the value after CheckProtocol, not the caller's original string.
                EventLogging.WriteLog("Unable to get file: " + Source + " - " + Destination);
                EventLogging.WriteLog(ex);
            }
        }
        #endregion
    }
}
