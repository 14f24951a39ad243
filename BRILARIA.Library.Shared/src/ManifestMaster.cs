/*
 * Holds one process-wide copy of the master manifest. The static constructor reads the
 * DocumentDomain setting and then calls Reload. Reload keeps manifest_master.xml in the manifest
 * directory unless the file is missing or its last write is at least one day old; in that case it
 * fetches from the configured ManifestMaster path before reading the local file. Serial exposes
 * the last deserialized manifest, and LastMaster holds that file's write time.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace BRILARIA.Library.Shared
{
    public static class ManifestMaster
    {
        private static master _masterManifest;
        private static DateTime _lastMaster;
        public static DateTime LastMaster
        {
            get { return _lastMaster; }
        }
        /// <summary>
        /// Host part of the manifest URL. It is set once in the static constructor and reused by
        /// every Reload.
        /// </summary>
        static string DocumentUrl;

        static ManifestMaster()
        {
            try 
            {
                // does the web.config have a mapping to get to manifest maasters?
                // 1. DocumentDomain - required - where to get the documents from
                //
                DocumentUrl = Configurations.Library.Single(x => x.Name == "DocumentDomain").Value;
            
                Reload();
            }
            catch(Exception ex) 
            {
                EventLogging.WriteLog(ex);
                // Rethrowing from a type initializer leaves the class unusable: every later access
                // throws TypeInitializationException. Only a missing or duplicate DocumentDomain
                // entry reaches here, since Reload catches its own errors.
                throw;
            }
        }
        public static void Reload()
        {
            try
            {
                var load_new = false;

                // check if local file is out of date
                // if so, then load new one(s)
                //
                var masterManifestPath = Path.Combine(Paths.ManifestDirectory, @"manifest_master.xml");
                EventLogging.WriteLog("ProcessManifestMaster path: " + masterManifestPath);
                if (!File.Exists(masterManifestPath)) load_new = true;
                else
                {
                    // is it older than 1 day?
                    var masterfileinfo = new FileInfo(masterManifestPath);
                    var now = DateTime.Now;
                    // Set only when the file exists; if it is missing and the download fails,
                    // LastMaster stays default(DateTime).
                    _lastMaster = masterfileinfo.LastWriteTime;
                    var age = now - _lastMaster;
                    // Days truncates to whole days, so a file 23h59m old gives 0 and is kept,
                    // while one 24h old gives 1 and triggers a fetch.
                    var days = age.Days;
                    if (days >= 1)
                        load_new = true;
                }

                if (load_new)
                {
                    try
                    {
                        var ManifestSource = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "http://{0}{1}",
                            DocumentUrl,
                            Configurations.Library.Single(x => x.Name == "ManifestMaster").Value
                        );

                        EventLogging.WriteLog("Manifest Source: " + ManifestSource);

                        _masterManifest = LightningSerial.Deserialize<master>(ManifestSource, masterManifestPath);
                        EventLogging.WriteLog("New Master Manifest Aquired from: " + ManifestSource + " -> " + masterManifestPath);
                        var masterfileinfo = new FileInfo(masterManifestPath);
                        _lastMaster = masterfileinfo.LastWriteTime;
                    }
                    catch (Exception ex)
                    {
                        // On failure, control falls through to reading whatever local file exists,
                        // even a stale one.
                        EventLogging.WriteLog("Error in updating master manifest. Attempting to use local.");
                        EventLogging.WriteLog(ex);
                    }
                }
                else
                {
                    EventLogging.WriteLog("Local Master Manifest Loaded: " + masterManifestPath);
                }

                // When the file exists it is always read last, so Serial reflects the disk copy
                // rather than the download result.
                if (File.Exists(masterManifestPath))
                {
                    _masterManifest = LightningSerial.Deserialize<master>(masterManifestPath);
                }
                else
                {
                    // The previous manifest is kept here, which is null on the first load.
                    EventLogging.WriteLog("Master manifest not available.");
                }
            }
            catch (Exception ex)
            {
                EventLogging.WriteLog(ex);
            }
        }



        /// <summary>
        /// May be null if no manifest has ever been loaded.
        /// </summary>
        public static master Serial
        {
            get
            {
                return _masterManifest;
            }
        }
    }
}
