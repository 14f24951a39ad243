using System;
using System.IO;
using System.Linq;
using BRILARIA.Library.Shared.XMLSerials;

namespace BRILARIA.Library.Shared
{
    /// <summary>
    /// The tools the framework has installed, from tools.xml in the framework folder. The file is
    /// watched, so an install that the framework finishes is seen at once.
    /// </summary>
    public static class InstalledTools
    {
        private static XBF110 _tools;
        private static FileSystemWatcher _watcher;
        private static readonly object _toolsLock = new object();

        /// <summary>
        /// Raised when the tools file has changed.
        /// </summary>
        public static event EventHandler UpdateEvent;

        static InstalledTools()
        {
            Load();
            try
            {
                _watcher = new FileSystemWatcher(Paths.XBFPath, "tools.xml");
                _watcher.Changed += ToolsFileChanged;
                _watcher.Created += ToolsFileChanged;
                _watcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                EventLogging.WriteLog("Tools file cannot be watched.");
                EventLogging.WriteLog(ex);
            }
        }

        private static string ToolsFile
        {
            get { return Path.Combine(Paths.XBFPath, "tools.xml"); }
        }

        /// <summary>
        /// Null while there is no tools file.
        /// </summary>
        public static XBF110 Serial
        {
            get { return _tools; }
        }

        /// <summary>
        /// Records a tool as not yet installed, version "0.0", so that the next check queues its
        /// full installer.
        /// </summary>
        public static void AddEntry(XBFComponentsComponent Component)
        {
            lock (_toolsLock)
            {
                var tools = _tools ?? new XBF110 { Tools = new XBF110ToolsTool[0] };
                if (tools.Tools.Any(x => x.Pdsg == Component.Pdsg))
                {
                    EventLogging.WriteLog("Tool already listed: " + Component.Pdsg);
                    return;
                }
                tools.Tools = tools.Tools.Concat(new[] {
                    new XBF110ToolsTool { Pdsg = Component.Pdsg, Version = "0.0", Installed = "False" } }).ToArray();
                EventLogging.WriteLog("Tool added to the installed list: " + Component.Pdsg);
                LightningSerial.Serialize(ToolsFile, tools);
                _tools = tools;
                UserConfig.AddInstalledTools(_tools);
            }
        }

        private static void ToolsFileChanged(object sender, FileSystemEventArgs e)
        {
            EventLogging.WriteLog("Tools file changed: " + e.FullPath);
            Load();
            var handler = UpdateEvent;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A file that cannot be read, as while the framework still writes it, leaves the list read
        /// before in place.
        /// </summary>
        private static void Load()
        {
            lock (_toolsLock)
            {
                try
                {
                    if (!File.Exists(ToolsFile))
                    {
                        EventLogging.WriteLog("No tools file: " + ToolsFile);
                        _tools = null;
                        return;
                    }
                    var tools = LightningSerial.Deserialize<XBF110>(ToolsFile);
                    tools.Tools = tools.Tools ?? new XBF110ToolsTool[0];
                    _tools = tools;
                    UserConfig.AddInstalledTools(_tools);
                }
                catch (Exception ex)
                {
                    EventLogging.WriteLog(ex);
                }
            }
        }
    }
}
