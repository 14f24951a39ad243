/*
 * Main runs in one of two modes: given an argument, it rewrites a tools file and exits; given
 * none, it runs LibrarianServicer as a Windows service. File mode keeps the text from the first
 * <Tool> to the end of the last </Tool>, wraps it in XBF110 and Tools elements, and writes
 * tools.xml and mastertools.xml under Paths.XBFPath. LibrarianWCF answers named-pipe calls by
 * reading or saving UserConfig.Serial and by passing tool and HVAC login requests to
 * LibrarianServicer.ComponentCatalog and HVACLogin. ServerCommunications hosts LibrarianWCF and
 * rebuilds its ServiceHost when it faults or is not open.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using BRILARIA.Library.Shared;
using BRILARIA.Librarian;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Configuration.Install;

namespace LibrarianService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Any argument selects file mode; a missing file does nothing, every exception is
            // logged, and Main then returns without starting the service.
            if (args.Length > 0)
            {
                try
                {
                    if (File.Exists(args[0]))
                    {
                        EventLogging.SetDefaultLog("ToolsWriter");
                        Paths.Reload();
                        string destFile = Path.Combine(Paths.XBFPath, "tools.xml");
                        string masterDestFile = Path.Combine(Paths.XBFPath, "mastertools.xml");

                        EventLogging.WriteLog("Received request for a tools file -> " + destFile);
                        string newTools = "";
                        using (StreamReader reader = new StreamReader(args[0]))
                        {
                            newTools = reader.ReadToEnd();
                        }
                        // Self-closing Installed elements become explicit True values before the
                        // tool span is cut out.
                        newTools = newTools.Replace("<Installed />", "<Installed>True</Installed>");
                        int pos1 = newTools.IndexOf("<Tool>");
                        // Adding 7, the length of </Tool>, keeps the closing tag: with <Tool> at
                        // 10 and the last </Tool> at 90, pos2 is 97 and Substring(10, 87) spans
                        // both tags. A missing <Tool> gives pos1 -1, so Substring throws and the
                        // catch logs it.
                        int pos2 = newTools.LastIndexOf("</Tool>") + 7;

                        newTools = "<XBF110>" + Environment.NewLine + "<Tools>" + Environment.NewLine + newTools.Substring(pos1, pos2 - pos1) + Environment.NewLine + "</Tools>" + Environment.NewLine + "</XBF110>";
                        EventLogging.WriteLog("Writing Initial Tools file.");

                        if (!Directory.Exists(Path.GetDirectoryName(destFile)))
                            Directory.CreateDirectory(Path.GetDirectoryName(destFile));

                        using (StreamWriter writer = new StreamWriter(destFile))
                        {
                            writer.Write(newTools);
                        }
                        // The master copy is overwritten, so it matches the tools.xml just
                        // written.
                        File.Copy(destFile, masterDestFile, true);
                    }
                }
                catch (Exception ex)
                {
                    EventLogging.WriteLog(ex);
                }
                return;
            }
            else
            {
                try
                {
                    // ServiceBase.Run blocks for the life of the service; exceptions it throws are
                    // logged.
                    ServiceBase[] services = new ServiceBase[] { new LibrarianServicer() };
                    ServiceBase.Run(services);
                }
                catch (Exception ex)
                {
                    EventLogging.WriteLog(ex);
                }
            }
        }
    }

    /// <summary>
    /// One instance serves every client and handles one call at a time, so calls into this class
    /// never run concurrently; exception details are returned in faults.
    /// </summary>
    [ServiceBehaviorAttribute(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true, MaxItemsInObjectGraph = int.MaxValue)]
    class LibrarianWCF : BRILARIA.Library.Shared.LibrarianWCF
    {
        public override BRILARIA.Library.Shared.XMLSerials.LibrarianUserConfig GetUserConfiguration()
        {
            if (UserConfig.Serial.DebugMode)
                EventLogging.WriteLog("Received user config request.");

            return UserConfig.Serial;
        }

        public override bool SetUserConfiguration(BRILARIA.Library.Shared.XMLSerials.LibrarianUserConfig NewUserConfig)
        {
            if (UserConfig.Serial.DebugMode)
                EventLogging.WriteLog("Received set user config request.");

            return UserConfig.SetUserConfiguration(NewUserConfig);
        }

        public override HVACLoginStatus UpdateHVACLogin(WebUser NewUserInfo)
        {
            EventLogging.WriteLog("Received new HVAC Login.");
            // The login flag is saved first, so it persists even if the catalog cleanse below
            // fails; that failure is logged and the method continues.
            UserConfig.Serial.HasHVACLogin = NewUserInfo.HasLogin;
            UserConfig.SetUserConfiguration(UserConfig.Serial);

            try
            {
                LibrarianServicer.ComponentCatalog.CleanseDisabledItems();
            }
            catch (Exception ex)
            {
                EventLogging.WriteLog("Null Catalog");
                EventLogging.WriteLog(ex);
            }

            // HVACLogin is consulted only when the new user info reports a login; otherwise
            // NotLoggedIn is returned without contacting it.
            if (UserConfig.Serial.HasHVACLogin)
                return HVACLogin.UpdateHVACLogin(NewUserInfo);
            else
                return HVACLoginStatus.NotLoggedIn;
        }

        public override void GetNewTool(string ToolName)
        {
            if (UserConfig.Serial.DebugMode)
                EventLogging.WriteLog("Received get new tool request.");

            LibrarianServicer.ComponentCatalog.GetNewTool(ToolName);
        }
    }

    class ServerCommunications : IDisposable
    {
        ServiceHost Host;
        /// <summary>
        /// Thirty seconds, used for the pipe's send and receive timeouts and for opening the host.
        /// </summary>
        readonly TimeSpan Timeout = new TimeSpan(0, 0, 30);

        public ServerCommunications()
        {
            EventLogging.WriteLog("Server Communications Construction.");
            SetHost();
        }

        /// <summary>
        /// Close and rebuild run in separate try blocks, so a failed Close still leads to a new
        /// host; the faulted host is replaced, not reopened.
        /// </summary>
        void Host_Faulted(object sender, EventArgs e)
        {
            EventLogging.WriteLog("Host Faulted, attempting reset");
            try
            {
                Host.Close();
            }
            catch (Exception x)
            {
                EventLogging.WriteLog("Host Fault - Close Failure");
                EventLogging.WriteLog(x);
            }
            try
            {
                SetHost();
            }
            catch (Exception x)
            {
                EventLogging.WriteLog("Host Fault - Reset Failure");
                EventLogging.WriteLog(x);
            }
        }

        /// <summary>
        /// Builds a new ServiceHost on each call and stores it in Host; its own catch logs any
        /// failure, so callers such as OpenListener see no exception and must check Host.State
        /// instead.
        /// </summary>
        void SetHost()
        {
            try
            {
                EventLogging.WriteLog("Setting WCF Host");
                NetNamedPipeBinding pipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                pipeBinding.SendTimeout = Timeout;
                pipeBinding.ReceiveTimeout = Timeout;

                Host = new ServiceHost(typeof(LibrarianWCF));
                Host.Faulted += new EventHandler(Host_Faulted);
                Host.AddServiceEndpoint(typeof(ILibrarianWCF), pipeBinding, "net.pipe://localhost/LibrarianService/LibrarianWCF");
                Host.Open(Timeout);
                GC.KeepAlive(Host);
            }
            catch (Exception e)
            {
                EventLogging.WriteLog("Host communications not working.");
                EventLogging.WriteLog(e);
            }
        }

        public void OpenListener()
        {
            EventLogging.WriteLog("Opening Listener.");

            // Retries SetHost with no delay or retry limit until the host reports Opened or
            // Opening.
            while (Host.State != CommunicationState.Opened && Host.State != CommunicationState.Opening)
            {
                try
                {
                    SetHost();
                }
                catch (Exception e)
                {
                    EventLogging.WriteLog("Failed to open listener.");
                    EventLogging.WriteLog(e);
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Closes the current host; a failure to close is logged and not rethrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                EventLogging.WriteLog("Closing Service Listener");
                Host.Close();
            }
            catch (Exception x)
            {
                EventLogging.WriteLog(x);
            }
        }
        #endregion
    }
}
