using System;
using System.IO;
using System.Linq;
using BRILARIA.Library.Shared.XMLSerials;

namespace BRILARIA.Library.Shared
{
    /// <summary>
    /// The component manifest: every tool and its latest version. Kept like the master manifest, a
    /// local copy in the manifest folder that is fetched again when missing or a day old.
    /// </summary>
    public static class ComponentManifest
    {
        private static XBF _componentManifest;
        private static DateTime _lastMaster;

        public static DateTime LastMaster
        {
            get { return _lastMaster; }
        }

        public static XBF Serial
        {
            get { return _componentManifest; }
        }

        static ComponentManifest()
        {
            Reload();
        }

        public static void Reload()
        {
            try
            {
                var manifestPath = Path.Combine(Paths.ManifestDirectory, @"manifest_components.xml");
                var manifestInfo = new FileInfo(manifestPath);
                if (!manifestInfo.Exists || (DateTime.Now - manifestInfo.LastWriteTime).Days >= 1)
                {
                    // a failed fetch is only logged and the local copy, if any, stays in use
                    var source = Configurations.Library.Single(x => x.Name == "DefaultSoftwareRepository").Value +
                        Configurations.Library.Single(x => x.Name == "ComponentManifest").Value;
                    EventLogging.WriteLog("Component Manifest Source: " + source);
                    LightningSerial.GetFile<XBF>(source, manifestPath);
                }

                if (File.Exists(manifestPath))
                {
                    _componentManifest = LightningSerial.Deserialize<XBF>(manifestPath);
                    _lastMaster = new FileInfo(manifestPath).LastWriteTime;
                    EventLogging.WriteLog("Component Manifest Loaded: " + manifestPath);
                }
                else
                {
                    EventLogging.WriteLog("Component manifest not available.");
                }
            }
            catch (Exception ex)
            {
                EventLogging.WriteLog(ex);
            }
        }
    }
}
