using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BRILARIA.Library.Shared;
using BRILARIA.Librarian;
using BRILARIA.Librarian.XMLSerials;

namespace BRILARIA.Library.General
{
    /// <summary>
    /// One builder's documents: its manifest, found through the master manifest, and the files it
    /// lists, kept under the library folder in a folder named after the builder.
    /// </summary>
    public class DocumentCatalog : IDisposable
    {
        private readonly string _builder;
        private LibraryFiles _files;
        private Updater _updater;

        /// <summary>
        /// Throws when the master manifest names no manifest for the builder or it cannot be read.
        /// </summary>
        public DocumentCatalog(string Builder)
        {
            _builder = Builder;
            var entry = ManifestMaster.Serial.manifest.Single(x => x.Builder == Builder);
            var local = ServiceCatalog.LocalManifest(entry);
            if (!File.Exists(local))
            {
                // the service keeps the copy; fetch it only when it has none yet
                LightningSerial.GetFile<LibraryFiles>(ServiceCatalog.ManifestSource(entry), local);
            }
            _files = LightningSerial.Deserialize<LibraryFiles>(local);
        }

        public List<LibraryFileInfo> GetAvailableFiles(LibrarianFileRequests Requests)
        {
            return _files.GetInfoByRequest(Requests.LibrarianFileRequest);
        }

        /// <summary>
        /// Local paths of the files that match the requests. A request may name a file type, such
        /// as "pdf", instead of a source. A missing file, or one last written before its date in the
        /// manifest, is fetched from the manifest's file store first; one that still cannot be had
        /// is left out. A request that names a destination gets a copy there, and that path.
        /// </summary>
        public List<string> GetFile(LibrarianFileRequests Requests)
        {
            var files = new List<string>();
            foreach (var request in Requests.LibrarianFileRequest)
            {
                var matches = _files.GetFilesByRequest(request).Where(x => string.IsNullOrEmpty(request.FileType) ||
                    string.Equals(Path.GetExtension(x.Source).TrimStart('.'), request.FileType.TrimStart('.'), StringComparison.OrdinalIgnoreCase));
                foreach (var match in matches)
                {
                    var local = Path.Combine(Paths.LibraryPath, _builder, match.Source);
                    if (!File.Exists(local))
                    {
                        Fetch(match, local);
                    }
                    else if (File.GetLastWriteTime(local) < ManifestDate(match.Source))
                    {
                        Refetch(match, local);
                    }
                    if (File.Exists(local))
                    {
                        if (!string.IsNullOrEmpty(request.Destination))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(request.Destination)));
                            File.Copy(local, request.Destination, true);
                            local = request.Destination;
                        }
                        files.Add(local);
                    }
                    else
                    {
                        EventLogging.WriteLog("File unavailable: " + match.Source);
                    }
                }
            }
            return files;
        }

        /// <summary>
        /// The date the manifest gives the file; a file without a readable one is never outdated.
        /// </summary>
        private DateTime ManifestDate(string FileName)
        {
            DateTime date;
            var info = _files.LibraryFileInfo.FirstOrDefault(x => x.FileName == FileName);
            return info != null && DateTime.TryParse(info.Date, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }

        /// <summary>
        /// Fetches a newer copy beside the local one, since a download resumes onto an existing
        /// file, and puts it in place only once it passes validation; while the fetch fails, the
        /// old copy stays.
        /// </summary>
        private void Refetch(LibrarianFileRequest Request, string LocalPath)
        {
            var fresh = LocalPath + ".new";
            File.Delete(fresh);
            Fetch(Request, fresh);
            if (FileValidation.Validate(fresh))
            {
                File.Delete(LocalPath);
                File.Move(fresh, LocalPath);
            }
            else
            {
                File.Delete(fresh);
            }
        }

        private void Fetch(LibrarianFileRequest Request, string LocalPath)
        {
            // a document belongs to no tool, so its download leaves the tools' statuses alone
            var download = new DownloadFile(_files.filestore + "/" + Request.Source, LocalPath, Request.RequiresLogin, 0,
                new CompletedFile(null, Request.Source, LocalPath, null, null, FileClassification.Document, null), FileClassification.Document, Request.Source);
            if (_updater == null)
            {
                _updater = new Updater(false);
            }
            _updater.Download(URLParser.Parse(download));
        }

        public void Dispose()
        {
            if (_updater != null)
            {
                _updater.Dispose();
            }
            _files = null;
        }
    }
}
