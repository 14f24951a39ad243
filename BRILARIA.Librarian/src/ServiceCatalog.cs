using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BRILARIA.Library.Shared;
using BRILARIA.Librarian.XMLSerials;

namespace BRILARIA.Librarian
{
    /// <summary>
    /// The service's document catalog: keeps each builder's document manifest that the master
    /// manifest names current in the manifest folder, for the builders' LibraryAgents to read.
    /// </summary>
    public class ServiceCatalog
    {
        private readonly Dictionary<string, LibraryFiles> _manifests = new Dictionary<string, LibraryFiles>();

        /// <summary>
        /// Fetches each builder's manifest that is missing here or that the master manifest says
        /// was updated after the local copy was written; a failed fetch keeps the local copy.
        /// </summary>
        public void Reload()
        {
            if (ManifestMaster.Serial == null || ManifestMaster.Serial.manifest == null)
            {
                EventLogging.WriteLog("No master manifest, document manifests not checked.");
                return;
            }

            foreach (var entry in ManifestMaster.Serial.manifest)
            {
                try
                {
                    var local = LocalManifest(entry);
                    var info = new FileInfo(local);
                    DateTime updated;
                    if (!info.Exists || (DateTime.TryParse(entry.updated, CultureInfo.InvariantCulture, DateTimeStyles.None, out updated) && updated > info.LastWriteTime))
                    {
                        EventLogging.WriteLog("Document manifest update: " + entry.filename);
                        LightningSerial.GetFile<LibraryFiles>(ManifestSource(entry), local);
                    }

                    if (File.Exists(local))
                    {
                        _manifests[entry.Builder ?? entry.filename] = LightningSerial.Deserialize<LibraryFiles>(local);
                    }
                }
                catch (Exception ex)
                {
                    EventLogging.WriteLog("Document manifest failed: " + entry.filename);
                    EventLogging.WriteLog(ex);
                }
            }
            EventLogging.WriteLog("Document manifests current: " + _manifests.Count);
        }

        /// <summary>
        /// Drops the manifests read, after the master manifest was fetched again.
        /// </summary>
        public void Recycle()
        {
            _manifests.Clear();
        }

        /// <summary>
        /// The service's local copy of a builder's manifest.
        /// </summary>
        internal static string LocalManifest(masterManifestV2 Entry)
        {
            return Path.Combine(Paths.ManifestDirectory, Entry.filename);
        }

        /// <summary>
        /// Builder manifests stand beside the master manifest on its server.
        /// </summary>
        internal static string ManifestSource(masterManifestV2 Entry)
        {
            var master = Configurations.Library.Single(x => x.Name == "ManifestMaster").Value;
            return "http://" + Configurations.Library.Single(x => x.Name == "DocumentDomain").Value +
                master.Substring(0, master.LastIndexOf('/') + 1) + Entry.filename;
        }
    }
}
