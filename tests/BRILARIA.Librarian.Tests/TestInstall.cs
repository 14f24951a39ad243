using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BRILARIA.Library.Shared;
using DealerPortal;
using Xunit;

namespace BRILARIA.Librarian.Tests
{
    /// <summary>
    /// One temporary install for the whole run: Mono's registry points Paths at it, the shipped
    /// settings point at a dealer portal stand-in on 127.0.0.1 that serves the sample site.
    /// </summary>
    public class TestInstall : IDisposable
    {
        public const string User = "dealer";
        public const string Password = "s3cret";
        public static string Root { get; private set; }
        public static int Port { get; private set; }
        public static string Site { get; private set; }
        private static Portal _portal;
        private static bool _serviceStarted;

        public TestInstall()
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            Root = Path.Combine(Path.GetTempPath(), "brilaria-tests-" + Guid.NewGuid().ToString("N"));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Site = Path.Combine(Root, "portal");
            foreach (var file in Directory.GetFiles(Path.Combine(here, "portal-site"), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(Site, file.Substring(Path.Combine(here, "portal-site").Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllText(target, File.ReadAllText(file).Replace("127.0.0.1:8765", "127.0.0.1:" + Port));
            }
            _portal = new Portal(Port, Site, User, Password);
            _portal.Start();

            var registry = Path.Combine(Root, "registry", "LocalMachine", "software", "carrier", "xbf11");
            Directory.CreateDirectory(registry);
            File.WriteAllText(Path.Combine(registry, "values.xml"),
                "<values><value name=\"BinPath\" type=\"string\">" + Path.Combine(Root, "E20-II", "XBF", "CODE") + "</value></values>");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));

            var configuration = Path.Combine(Root, "E20-II", "ENVIRO", "Library", "Configuration");
            Directory.CreateDirectory(configuration);
            File.WriteAllText(Path.Combine(configuration, "LibrarianConfigurations.xml"), PortalSettings());
            EventLogging.SetDefaultLog("Tests");
        }

        /// <summary>
        /// The shipped settings with their addresses pointing at the portal stand-in.
        /// </summary>
        public static string PortalSettings(int? port = null)
        {
            var host = "127.0.0.1:" + (port ?? Port);
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", "LibrarianConfigurations.xml"))
                .Replace("https://dealerportal.example", "http://" + host).Replace("files.dealerportal.example", host);
        }

        /// <summary>
        /// Writes the framework's tools file with the given PDSG/version pairs.
        /// </summary>
        public static void WriteTools(params string[] pdsgAndVersion)
        {
            var tools = string.Concat(Enumerable.Range(0, pdsgAndVersion.Length / 2).Select(i =>
                "<Tool><Pdsg>" + pdsgAndVersion[2 * i] + "</Pdsg><Version>" + pdsgAndVersion[2 * i + 1] + "</Version><Installed>True</Installed></Tool>"));
            // the watcher reloads InstalledTools and gives installed tools their user entries; wait
            // until it has, even when the file's content did not change
            using (var changed = new ManualResetEventSlim())
            {
                EventHandler handler = (s, e) => changed.Set();
                InstalledTools.UpdateEvent += handler;
                // the watcher may still be reading the file after an earlier write
                for (int tries = 0; ; tries++)
                {
                    try
                    {
                        File.WriteAllText(Path.Combine(Paths.XBFPath, "tools.xml"), "<XBF110><Tools>" + tools + "</Tools></XBF110>");
                        break;
                    }
                    catch (IOException) when (tries < 50)
                    {
                        Thread.Sleep(100);
                    }
                }
                changed.Wait(5000);
                InstalledTools.UpdateEvent -= handler;
            }
            var expected = string.Join(";", Enumerable.Range(0, pdsgAndVersion.Length / 2).Select(i => pdsgAndVersion[2 * i] + "=" + pdsgAndVersion[2 * i + 1]));
            for (int i = 0; i < 50 && (InstalledTools.Serial == null ||
                string.Join(";", InstalledTools.Serial.Tools.Select(x => x.Pdsg + "=" + x.Version)) != expected); i++)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Starts the service once, as the service manager would, with an outdated tool installed,
        /// and waits until it has created its catalogs and opened its host.
        /// </summary>
        public static void StartService()
        {
            lock (typeof(TestInstall))
            {
                if (_serviceStarted)
                {
                    return;
                }
                // an outdated tool to queue, and a document manifest to fetch
                WriteTools("RTU01", "1.0");
                File.Delete(Path.Combine(Paths.ManifestDirectory, "manifest_rtubuilder.xml"));
                new LibrarianService.LibrarianServicer().Start();
                for (int i = 0; i < 600 && !Log().Contains("Service Host active. Awaiting connection."); i++)
                {
                    Thread.Sleep(100);
                }
                _serviceStarted = true;
            }
        }

        public static string Log()
        {
            using (var stream = new FileStream(EventLogging.LogFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            _portal.Dispose();
        }
    }

    [CollectionDefinition("Install")]
    public class InstallCollection : ICollectionFixture<TestInstall>
    {
    }
}
