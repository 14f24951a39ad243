/*
 * Installs and runs a Windows service that keeps two static catalogs reloaded on a timer and opens
 * a listener thread for clients. ProjectInstaller prepares the machine when it is constructed. If
 * the service is already registered, it stops it, points its binary at the library bin folder and
 * moves old logs. Otherwise it builds the service installers. After install it places setup files,
 * starts the service and launches the controller for the signed-in user. LibrarianServicer waits
 * one second after start, then loads the catalogs, opens the listener and starts an hourly recheck
 * timer, which pause, stop and power events halt or resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Timers;
using BRILARIA.Library.Shared;
using BRILARIA.Librarian;

namespace LibrarianService
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find and instantiate this class.
    /// </summary>
    [RunInstaller(true)]
    [DesignerCategory("code")]
    public class ProjectInstaller : Installer
    {
        /// <summary>
        /// Set only when the service is not yet registered; otherwise the two installer fields stay
        /// null and are never added to Installers.
        /// </summary>
        private ServiceProcessInstaller ProcessInstaller;
        private ServiceInstaller Installer;
        /// <summary>
        /// Must equal the ServiceName set in LibrarianServicer.InitializeComponent, or starting,
        /// stopping and reconfiguring by name would target a different service.
        /// </summary>
        private string ServiceName = "CarrierLibrarianService";
        private string ServiceDisplayName = "Carrier Librarian Service";

        /// <summary>
        /// All of this work runs whenever the class is constructed, before any Install or Uninstall
        /// call. Each step has its own try/catch, so a failing step is logged and the later steps
        /// still run.
        /// </summary>
        public ProjectInstaller()
        {
            try
            {
                EventLogging.SetDefaultLog("Installer");
                // Paths must be loaded before the bin-path checks, the sc reconfiguration and the
                // log move below.
                Paths.Reload();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Cannot create installer log!" + Environment.NewLine + e.Message + Environment.NewLine +
                    e.StackTrace, "Installer Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error
                    );
                
            };

            try
            {
                if (Context.Parameters != null)
                {
                    EventLogging.WriteLog("Install Parameters:");
                    // Context.Parameters is a StringDictionary, so each entry comes out as a
                    // DictionaryEntry of key and value strings.
                    foreach (DictionaryEntry dp in Context.Parameters)
                    {
                        EventLogging.WriteLog("Key: " + dp.Key + " Value: " + dp.Value);
                    };
                };
            }
            catch (Exception e)
            {
                EventLogging.WriteLog("Problem with listing parameters");
                EventLogging.WriteLog(e);
            };

            
            // lets delete stale tlb files
            try
            {
                // With no bin path, the type library deletion is skipped entirely instead of
                // searching the current directory.
                if (!string.IsNullOrEmpty(Paths.LibraryBinPath))
                {
                    DirectoryInfo librarydir = new DirectoryInfo(Paths.LibraryBinPath);
                    // GetFiles with an exact name matches at most one file, which is deleted so
                    // the new install lays down its own copy.
                    librarydir.GetFiles("BRILARIA.Library.tlb").ToList().ForEach(x =>
                        {
                            EventLogging.WriteLog("Deleting File: " + x.FullName);
                            File.Delete(x.FullName);
                        });
                };
            }
            catch (Exception e)
            {
                EventLogging.WriteLog(e);
                EventLogging.WriteLog("Problem with TBL scrubbing." + Environment.NewLine + e.Message);
            };
            
            try
            {
                // Any running controller is killed before the service is handled.
                List<Process> controllers = Process.GetProcessesByName("LibrarianController").ToList();
                if (controllers.Any())
                {
                    // Single kills exactly one process; if two or more share the name it throws,
                    // the catch logs it, and none is killed.
                    controllers.Single().Kill();
                };
            }
            catch (Exception e)
            {
                EventLogging.WriteLog("Unable to kill controller process.");
                EventLogging.WriteLog(e);
            };

            ServiceController[] services;
            services = ServiceController.GetServices();

            // Branch point: for a registered service, stop it, repoint its binary and migrate
            // logs, with no service installer added. For an unregistered one, only the installers
            // are built, and base.Install then registers the service.
            if (services.Any(x => x.ServiceName == this.ServiceName))
            {
                EventLogging.WriteLog("Service is present - Constructor");
                ServiceController[] services1;
                // A fresh GetServices snapshot is taken for the controller that is stopped and
                // queried below.
                services1 = ServiceController.GetServices();
                ServiceController service = services1.Single(x => x.ServiceName == this.ServiceName);
                try
                {
                    EventLogging.WriteLog("Current status: " + service.Status);
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        EventLogging.WriteLog("Service is running - Constructor");
                        // A service already in StopPending is only waited on, so Stop is not
                        // called for it a second time.
                        if (service.Status != ServiceControllerStatus.StopPending)
                        {
                            service.Stop();
                        };

                        // Waits at most 15 seconds. A timeout throws, and the catch below then
                        // falls back to killing the process by name.
                        service.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 15));
                        if (service.Status == ServiceControllerStatus.Stopped)
                        {
                            EventLogging.WriteLog("Service is stopped - Constructor");
                        }
                        else
                        {
                            EventLogging.WriteLog("Service is taking too long to stop - Constructor");
                        };
                    };
                }
                catch (Exception e)
                {
                    EventLogging.WriteLog(e);
                    EventLogging.WriteLog("Constructor problem, service will not stop.");
                    try
                    {
                        EventLogging.WriteLog("Attempting to force service to terminate");
                        // The forced path kills the process by name. The status check after this
                        // catch decides whether the binary path is changed.
                        List<Process> p = Process.GetProcessesByName("LibrarianService").ToList();
                        if (p.Any())
                        {
                            p.Single().Kill();
                        };

                        EventLogging.WriteLog("Forced service termination successful.");
                    }
                    catch (Exception ee)
                    {
                        EventLogging.WriteLog("Forced service termination unsuccessful.");
                        EventLogging.WriteLog(ee);
                    };
                };

                try
                {
                    EventLogging.WriteLog("Current status: " + service.Status);
                    // The binary path is changed only once the service reports Stopped. A service
                    // still running after a failed stop keeps its old registration.
                    if (service.Status == ServiceControllerStatus.Stopped)
                    {
                        EventLogging.WriteLog("Adjusting service binary -> " + Path.Combine(Paths.LibraryBinPath, "LibrarianService.exe"));
                        Process p = new Process();
                        p.StartInfo.FileName = "sc";
                        // sc config needs a space after each "binpath=" and "obj=" token. The path
                        // is quoted so spaces in LibraryBinPath stay in one argument. obj sets the
                        // service account to LocalSystem, matching the fresh-install branch.
                        p.StartInfo.Arguments = "config " + ServiceName + " binpath= \"" + Path.Combine(Paths.LibraryBinPath, "LibrarianService.exe") + "\" obj= \"LOCALSYSTEM\"";
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                        p.Start();
                        // Waiting for sc to exit keeps the registry change ahead of the log move
                        // and any later install steps.
                        p.WaitForExit();
                    };
                }
                catch (Exception e)
                {
                    EventLogging.WriteLog(e);
                };

                try
                {
                    // This folder lies inside the folder that LegacyCleanup deletes recursively
                    // when the service starts. Logs are moved out here first, so that deletion
                    // does not lose them.
                    string logFolder = Path.Combine(Paths.EnviroPath, "BRILARIA", "BRILARIALibrarian", "Log");
                    string newLogFolder = Path.Combine(Paths.LibraryPath, "Log");
                    var logs = new DirectoryInfo(logFolder);
                    
                    if (logs.Exists)
                    {
                        logs.GetFiles().ToList().ForEach(x =>
                        {
                            string filename = Path.Combine(newLogFolder, x.Name);
                            // A log that already exists at the destination is merged and its
                            // source deleted. Otherwise the file is moved. For example, a.log in
                            // both folders is merged, while b.log only in the old folder is moved.
                            if (File.Exists(filename))
                            {
                                EventLogging.WriteLog("Merging file: " + x.FullName + " -> " + filename);
                                EventLogging.Merge(x.FullName, filename);
                                File.Delete(x.FullName);
                            }
                            else
                            {
                                EventLogging.WriteLog("Moving file: " + x.FullName + " -> " + filename);
                                // File.Move throws if newLogFolder does not exist. The outer catch
                                // then logs once and stops the loop for the remaining files.
                                File.Move(x.FullName, filename);
                            };
                        });

                    };
                }
                catch (Exception e)
                {
                    EventLogging.WriteLog(e);
                };

            }
            else
            {
                try
                {
                    EventLogging.WriteLog("Creating service installer.");
                    this.ProcessInstaller = new ServiceProcessInstaller();
                    this.Installer = new ServiceInstaller();
                    // LocalSystem needs no credentials, so Username and Password stay null.
                    this.ProcessInstaller.Account = ServiceAccount.LocalSystem;
                    this.ProcessInstaller.Password = null;
                    this.ProcessInstaller.Username = null;
                    this.Installer.DisplayName = this.ServiceDisplayName;
                    this.Installer.ServiceName = this.ServiceName;
                    this.Installer.Description = "XBuilder Librarian Service";
                    this.Installer.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
                    // Automatic start with a delay after boot, and only once both listed services
                    // can start, since Windows starts dependencies first.
                    this.Installer.DelayedAutoStart = true;
                    this.Installer.ServicesDependedOn = new string[] { "DNS Client", "DHCP Client" };
                    this.Installers.Add(ProcessInstaller);
                    this.Installers.Add(Installer);
                }
                catch (Exception e)
                {
                    EventLogging.WriteLog("Service installer failed.");
                    EventLogging.WriteLog(e);
                };
            };


            try
            {
                EventLogging.WriteLog("Attaching events.");
                // AfterInstall fires only after base.Install succeeds, so StartProject runs after
                // registration. BeforeUninstall lets StopProject stop the service before it is
                // removed.
                this.AfterInstall += this.StartProject;
                this.BeforeUninstall += this.StopProject;
            }
            catch (Exception e)
            {
                EventLogging.WriteLog(e);
            };
        }

        /// <summary>
        /// Order matters: setup files and configuration are placed first, then the service is
        /// started so it reads them, then the controller is launched.
        /// </summary>
        private void StartProject(object sender, InstallEventArgs e)
        {
            // start service
            SoloInstallItems();

            try
            {
                // Up to five rounds of at most 15 seconds each, about 75 seconds in all. The loop
                // leaves early once the service reports Running.
                for (int i = 0; i < 5; i++)
                {
                    EventLogging.WriteLog("Attempting to start service. Round: " + i);
                    // A new ServiceController for each round gets fresh status, and disposing it
                    // releases its handle before the next round.
                    using (ServiceController service = new ServiceController(this.ServiceName))
                    {
                        EventLogging.WriteLog("Current status: " + service.Status);
                        // Start is skipped while the service is starting, running or stopping.
                        // Calling it on a service that is not stopped would throw and end all
                        // rounds through the outer catch.
                        if (service.Status != ServiceControllerStatus.StartPending && service.Status != ServiceControllerStatus.Running && service.Status != ServiceControllerStatus.StopPending)
                        {
                            service.Start();
                        };
                        // If the service does not reach Running within the timeout, WaitForStatus
                        // throws; the round counts as failed and the next round runs.
                        try
                        {
                            service.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 15));
                        }
                        catch (System.ServiceProcess.TimeoutException)
                        {
                        };
                        // WaitForStatus refreshes Status, so this test sees the state reached
                        // within the wait.
                        if (service.Status == ServiceControllerStatus.Running)
                        {
                            EventLogging.WriteLog("Service started - StartProject");
                            break;
                        }
                        else
                        {
                            EventLogging.WriteLog("Service Failed to Start - StartProject");
                        };
                    };
                };
            }
            catch (Exception err)
            {
                EventLogging.WriteLog(err);
                EventLogging.WriteLog("Service Failed to Start" + Environment.NewLine + err.Message + Environment.NewLine + err.StackTrace);
            };
            // end service

            try
            {
                string p = Path.Combine(Paths.LibraryBinPath, "LibrarianController.exe");
                // If the controller is not found, Paths is reloaded once and the path rebuilt, in
                // case the bin path changed during install.
                if (!File.Exists(p))
                {
                    Paths.Reload();
                    p = Path.Combine(Paths.LibraryBinPath, "LibrarianController.exe");
                };

                EventLogging.WriteLog("Controller Path - " + p);
                if (File.Exists(p))
                {
                    // The controller's working directory is set to the bin folder before launch.
                    Directory.SetCurrentDirectory(Paths.LibraryBinPath);
                    // The controller runs in the signed-in user's session rather than under the
                    // installer's account.
                    InstallHelper.CreateProcessAsCurrentUser(p + " /n");
                }
                else
                {
                    EventLogging.WriteLog("Controller file not where expected.");
                }
            }
            catch (Exception err)
            {
                EventLogging.WriteLog(err);
                EventLogging.WriteLog("Controller Failed to Start" + Environment.NewLine + err.Message + Environment.NewLine + err.StackTrace);
            };
        }

        /// <summary>
        /// Puts setup files in place: database files, the tools entry and the configuration file.
        /// Each step logs its own failure and goes on to the next.
        /// </summary>
        private void SoloInstallItems()
        {
            string xbfsecure = Path.Combine(Paths.XBFPath, "XBF11_SECURE.MDB");
            string xbfworkspace = Path.Combine(Paths.XBFPath, "XBF11.MDW");

            // The database files are moved only when absent, so an existing copy is kept. Because
            // Move removes the source, a second install finds nothing left to move.
            if (!File.Exists(xbfsecure))
            {
                string originalFile = Path.Combine(Paths.LibraryBinPath, "SetupAccessories", "XBF11_SECURE.MDB");
                try
                {
                    File.Move(originalFile, xbfsecure);
                }
                catch (Exception e)
                {
                    EventLogging.WriteLog("Unable to move secure database.");
                    EventLogging.WriteLog(e);
                };
            };

            if (!File.Exists(xbfworkspace))
            {
                string originalFile = Path.Combine(Paths.LibraryBinPath, "SetupAccessories", "XBF11.MDW");
                try
                {
                    File.Move(originalFile, xbfworkspace);
                }
                catch (Exception e)
                {
                    EventLogging.WriteLog("Unable to move secure database workspace.");
                    EventLogging.WriteLog(e);
                };
            };

            string toolsXml = Path.Combine(Paths.XBFPath, "Tools.xml");
            string masterToolsXml = Path.Combine(Paths.XBFPath, "MasterTools.xml");
            string xmlUtility = Path.Combine(Paths.XBFPath, "XMLUtility.exe");
            string configurationUtility = Path.Combine(Paths.LibraryBinPath, "SetupAccessories", "LibrarianTool.xml");

            // When XMLUtility.exe is present, it writes the tool definition into both
            // MasterTools.xml and Tools.xml. Otherwise the service executable is run with the
            // definition path as its only argument.
            if (File.Exists(xmlUtility))
            {
                try
                {
                    Process utility = new Process();
                    utility.StartInfo.CreateNoWindow = true;
                    utility.StartInfo.FileName = xmlUtility;
                    utility.StartInfo.Arguments = "LocalConfigFile1;" + configurationUtility + ";" + masterToolsXml + ";Tools;Tool";
                    utility.Start();
                    utility.WaitForExit();
                    // The same Process object is started again after the first run exits, with
                    // only the target file changed from MasterTools.xml to Tools.xml.
                    utility.StartInfo.Arguments = "LocalConfigFile1;" + configurationUtility + ";" + toolsXml + ";Tools;Tool";
                    utility.Start();
                    utility.WaitForExit();
                }
                catch (Exception e)
                {
                    EventLogging.WriteLog("Unable to write tools file with utility");
                    EventLogging.WriteLog(e);
                };
            }
            else
            {
                try
                {
                    Process librarian = new Process();
                    librarian.StartInfo.CreateNoWindow = true;
                    librarian.StartInfo.FileName = Path.Combine(Paths.LibraryBinPath, "LibrarianService.exe");
                    librarian.StartInfo.Arguments = configurationUtility;
                    librarian.Start();
                    librarian.WaitForExit();
                }
                catch (Exception e)
                {
                    EventLogging.WriteLog("Unable to write tools file with Librarian");
                    EventLogging.WriteLog(e);
                };
            };

            try
            {
                // The overwrite flag is true, so each install replaces the configuration already
                // in ConfigurationDirectory with the packaged one.
                File.Copy(Path.Combine(Paths.LibraryBinPath, "Configuration", "LibrarianConfigurations.xml"), Path.Combine(Paths.ConfigurationDirectory, "LibrarianConfigurations.xml"), true);
                EventLogging.WriteLog("New configuration installed.");
            }
            catch (Exception e)
            {
                EventLogging.WriteLog("Unable to overwrite configuration.");
                EventLogging.WriteLog(e);
            };
        }

        private void StopProject(object sender, InstallEventArgs e)
        {
            // Looks the service up by name, so an unregistered service is only logged and
            // uninstall goes on.
            if (ServiceController.GetServices().Any(x => x.ServiceName == this.ServiceName))
            {
                EventLogging.WriteLog("Service is present - Stop Project");
                try
                {
                    ServiceController[] services1 = ServiceController.GetServices();
                    ServiceController service = services1.Single(x => x.ServiceName == this.ServiceName);
                    EventLogging.WriteLog("Current status: " + service.Status);
                    // A service already Stopped or StopPending is left alone, and Close and
                    // Dispose then run only in the branch that stopped it.
                    if (service.Status != ServiceControllerStatus.Stopped && service.Status != ServiceControllerStatus.StopPending)
                    {
                        EventLogging.WriteLog("Service is running - Stop Project");

                        service.Stop();
                        // Up to 30 seconds, twice the installer constructor's wait. A timeout
                        // throws into the catch, which logs and lets uninstall continue.
                        service.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
                        if (service.Status == ServiceControllerStatus.Stopped)
                        {
                            EventLogging.WriteLog("Service is stopped - Stop Project");
                        };
                        service.Close();
                        service.Dispose();
                    };
                }
                catch (Exception err)
                {
                    EventLogging.WriteLog(err);
                };
            }
            else
            {
                EventLogging.WriteLog("Service unrecognized - Stop Project");
            };
        }

        #region Install
        /// <summary>
        /// These four overrides only delegate to the base class. The install-time work lives in the
        /// constructor and in the AfterInstall and BeforeUninstall handlers.
        /// </summary>
        public override void Install(System.Collections.IDictionary savedState)
        {
            base.Install(savedState);
        }
        #endregion

        #region Commit
        public override void Commit(System.Collections.IDictionary savedState)
        {
            base.Commit(savedState);
        }
        #endregion

        #region Rollback
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            base.Rollback(savedState);
        }
        #endregion

        #region Uninstall
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
        }
        #endregion


    }

    [DesignerCategory("code")]
    public class LibrarianServicer : ServiceBase
    {
        #region Vars
        /// <summary>
        /// One hour. It is both the RerunTimer interval and the offset used in CheckMain's recycle
        /// tests.
        /// </summary>
        private readonly static TimeSpan RecycleTime = new TimeSpan(1, 0, 0);
        /// <summary>
        /// Each lock covers only the reading of its catalog reference in the properties below.
        /// CheckMain assigns the fields without taking these locks.
        /// </summary>
        private static Object _catalogLock = new Object();
        private static Object _componentCatalogLock = new Object();
        private System.ComponentModel.IContainer components;
        private ServerCommunications ServerComm;
        private System.Threading.Thread ListenerThread;
        private bool ServiceCommunicationActive;
        /// <summary>
        /// Static, so the catalogs are shared by every caller of Catalog and ComponentCatalog in
        /// the process.
        /// </summary>
        private static ServiceCatalog _catalog;
        private static ComponentCatalog _componentCatalog;
        /// <summary>
        /// Hourly recheck timer. It is created in OnStart but first started in RecheckConnection,
        /// after the initial load.
        /// </summary>
        private Timer RerunTimer;
        /// <summary>
        /// One-shot startup timer. It stops and disposes itself in its first Elapsed handler.
        /// </summary>
        private Timer ConnectionOffRerunTimer;
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            };

            // ServerComm is also disposed in OnStop and OnShutdown, so by this point it may
            // already have been disposed.
            if (disposing && ServerComm != null)
            {
                ServerComm.Dispose();
            };
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "CarrierLibrarianService";
        }
        #endregion


        #region Properties
        internal static ServiceCatalog Catalog
        {
            get
            {
                lock (_catalogLock)
                {
                    return _catalog;
                };
            }
        }

        internal static ComponentCatalog ComponentCatalog
        {
            get
            {
                lock (_componentCatalogLock)
                {
                    return _componentCatalog;
                };
            }
        }
        #endregion


        #region Master Constructor
        public LibrarianServicer()
        {
            InitializeComponent();
            // Without this flag the service control manager does not deliver power events, and
            // OnPowerEvent would never run.
            this.CanHandlePowerEvent = true;
        }
        #endregion


        #region Recheck
        /// <summary>
        /// The timer is stopped while the check runs and restarted afterward, so a slow reload
        /// cannot overlap the next tick. When DisableAll is set, the tick is skipped and the timer
        /// keeps running.
        /// </summary>
        private void CheckMain(object sender, EventArgs e)
        {
            if (!UserConfig.Serial.DisableAll)
            {
                RerunTimer.Stop();
                CheckMain();
                RerunTimer.Start();
            };
        }

        /// <summary>
        /// Runs about one second after OnStart, so the service reports started before the first
        /// catalog load. The catalogs are loaded before the listener thread opens, and only then
        /// does the hourly timer begin.
        /// </summary>
        private void RecheckConnection(object sender, EventArgs e)
        {
            ConnectionOffRerunTimer.Stop();
            ConnectionOffRerunTimer.Dispose();
            CheckMain();
            if (!ServiceCommunicationActive)
            {
                // Opens the listener only once. After a successful start,
                // ServiceCommunicationActive stays true and later calls skip this block.
                ServiceCommunicationActive = StartListener();
                if (ServiceCommunicationActive)
                {
                    EventLogging.WriteLog("Service Host active. Awaiting connection.");
                }
                else
                {
                    EventLogging.WriteLog("Service Host inactive. Configuration not available.");
                };
            };

            RerunTimer.Start();
            return;
        }
        #endregion


        #region Start
        /// <summary>
        /// Start this instance for Console
        /// </summary>
        /// 
        public void Start()
        {
            // Lets the service logic run outside the service control manager with no arguments.
            OnStart(null);
        }
        
        protected override void OnStart(string[] args)
        {
            EventLogging.SetDefaultLog(string.Empty);
            
            EventLogging.WriteLog("Initializing Library Service");
            Paths.Reload();
            CheckShortcut();
            // The hourly timer is wired here but not started. Starting it is left to
            // RecheckConnection.
            RerunTimer = new Timer(RecycleTime.TotalMilliseconds);
            RerunTimer.Elapsed += CheckMain;
            if (EventLogging.LogFileName == null)
            {
                EventLogging.SetDefaultLog(string.Empty);
                EventLogging.WriteLog("Log did not initialize properly.");
            };
            // Runs after the logs are set up, so deletions of the legacy folders are logged.
            LegacyCleanup();
            ConnectionOffRerunTimer = new Timer(1000);
            ConnectionOffRerunTimer.Elapsed += RecheckConnection;
            EventLogging.WriteLog("Starting Library Service");
            try
            {
                // If setting the status throws, the startup timer is never started, and no catalog
                // load or listener follows for this run.
                UserConfig.Serial.LibrarianStatus = "Starting Up";
                ConnectionOffRerunTimer.Start();
            }
            catch (Exception e)
            {
                EventLogging.WriteLog(e);
            };
        }
        #endregion

        /// <summary>
        /// Creates the controller startup shortcut only when neither the user's nor the all-users
        /// Startup folder has one. It always creates it in the all-users folder.
        /// </summary>
        private void CheckShortcut()
        {
            try
            {
                string userStartup = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                string commonStartup = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);
                string userInitializer = "Librarian Controller.lnk";


                if (File.Exists(Path.Combine(userStartup, userInitializer)) ||
                    File.Exists(Path.Combine(commonStartup, userInitializer)))
                {
                    return;
                }
                else
                {
                    EventLogging.WriteLog("Startup Shortcut doesn't exist");
                    IWshRuntimeLibrary.WshShell wshell = new IWshRuntimeLibrary.WshShell();
                    try
                    {
                        IWshRuntimeLibrary.IWshShortcut wl =
                            (IWshRuntimeLibrary.IWshShortcut) wshell.CreateShortcut(Path.Combine(commonStartup, userInitializer));
                        // The target is LibrarianController.exe next to the running service
                        // assembly, not Paths.LibraryBinPath.
                        wl.TargetPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "LibrarianController.exe");
                        wl.IconLocation = "shell32.dll, 1";
                        wl.Save();
                        return;

                    }
                    catch (Exception e)
                    {
                        EventLogging.WriteLog(e);
                    };
                };
            }
            catch (Exception e)
            {
                EventLogging.WriteLog(e);
            };
        }

        private void LegacyCleanup()
        {
            try
            {
                // The legacy folder is deleted recursively with all its contents. Its parent is
                // then removed only when fully empty, so other content under it survives.
                string legacyFolder = Path.Combine(Paths.EnviroPath, "BRILARIA", "BRILARIALibrarian");
                if (Directory.Exists(legacyFolder))
                {
                    EventLogging.WriteLog("Legacy Cleanup Engaged: " + legacyFolder);
                    Directory.Delete(legacyFolder,true);
                };

                string brilariaFolder = Path.Combine(Paths.EnviroPath, "BRILARIA");
                if (Directory.Exists(brilariaFolder))
                {
                    DirectoryInfo d = new DirectoryInfo(brilariaFolder);
                    if (!d.GetFiles().Any() && !d.GetDirectories().Any())
                    {
                        EventLogging.WriteLog("Legacy Cleanup Engaged: " + brilariaFolder);
                        Directory.Delete(brilariaFolder);
                    };
                };
            }
            catch (Exception e)
            {
                EventLogging.WriteLog(e);
            };
        }

        #region StartListener
        /// <summary>
        /// Returns true once the listener thread starts. A failure in constructing
        /// ServerCommunications or starting the thread is logged and returns false, so
        /// RecheckConnection logs the host as inactive.
        /// </summary>
        private bool StartListener()
        {
            try
            {
                this.ServerComm = new ServerCommunications();
                this.ListenerThread = new System.Threading.Thread(ServerComm.OpenListener);
                System.GC.KeepAlive(this.ServerComm);
                System.GC.KeepAlive(this.ListenerThread);
                this.ListenerThread.Start();
                return true;
            }
            catch (Exception e)
            {
                EventLogging.WriteLog(e);
                return false;
            };
        }
        #endregion


        #region CheckMain
        /// <summary>
        /// Creates each catalog on the first call and reloads it after that. The document and
        /// component steps are guarded separately, so a failure in one does not block the other.
        /// </summary>
        private static void CheckMain()
        {
            try
            {
                Configurations.Reload();

                if (_catalog != null)
                {
                    // True whenever LastMaster is earlier than one hour from now. For example,
                    // with LastMaster 09:00 and now 10:00, 09:00 is before 11:00, so the manifest
                    // reloads and the catalog recycles before reloading.
                    if (ManifestMaster.LastMaster < DateTime.Now.Add(RecycleTime))
                    {
                        ManifestMaster.Reload();
                        EventLogging.WriteLog("Rechecking for masters. (Documents)");
                        _catalog.Recycle();
                        _catalog.Reload();
                    }
                    else
                    {
                        EventLogging.WriteLog("Checking in, no recycle. (Documents)");
                        _catalog.Reload();
                    };
                }
                else
                {
                    EventLogging.WriteLog("Creating Document Catalog");
                    _catalog = new ServiceCatalog();
                    _catalog.Reload();
                };
            }
            catch (Exception e)
            {
                EventLogging.WriteLog("Error in recycling Document Catalog");
                EventLogging.WriteLog(e);
            };

            try
            {
                if (_componentCatalog != null)
                {
                    // Also reloads the manifest when LastMaster is more than 36 hours ahead. For
                    // example, a LastMaster 48 hours ahead takes this branch. Both branches reload
                    // the catalog; only this one reloads ComponentManifest first.
                    if ((ComponentManifest.LastMaster < DateTime.Now.Add(RecycleTime)) ||
                        (ComponentManifest.LastMaster > DateTime.Now.AddHours(36)))
                    {
                        ComponentManifest.Reload();
                        EventLogging.WriteLog("Rechecking for masters. (Components)");
                        _componentCatalog.Reload();
                    }
                    else
                    {
                        EventLogging.WriteLog("Checking in, no recycle. (Components)");
                        _componentCatalog.Reload();
                    };
                }
                else
                {
                    EventLogging.WriteLog("Creating Component Catalog");
                    _componentCatalog = new ComponentCatalog();
                    _componentCatalog.Reload();
                };
            }
            catch (Exception e)
            {
                EventLogging.WriteLog("Error in recycling Component Catalog");
                EventLogging.WriteLog(e);
            };
        }
        #endregion

        #region OnStop
        protected override void OnStop()
        {
            EventLogging.WriteLog("Service called to stop");
            // The timer is stopped first so no recheck starts while the listener and catalogs are
            // being disposed.
            RerunTimer.Stop();
            if (ServerComm != null)
            {
                ServerComm.Dispose();
            };
            // the downloader's threads end at their next turn, so the process can exit
            if (_componentCatalog != null)
            {
                _componentCatalog.Dispose();
            };
            EventLogging.WriteLog("Service has stopped");
            // Called last, so the stop messages above are written before the log is torn down.
            EventLogging.Destroy();
        }
        #endregion

        #region OnPause
        protected override void OnPause()
        {
            // Pause and continue affect only the hourly timer. The listener thread keeps running.
            RerunTimer.Stop();
            base.OnPause();
        }
        #endregion


        #region OnContinue
        protected override void OnContinue()
        {
            RerunTimer.Start();
            base.OnContinue();
        }
        #endregion

        #region OnShutdown
        protected override void OnShutdown()
        {
            EventLogging.WriteLog("Shutdown Called");
            // Unlike OnStop, shutdown disposes only the listener, leaving the component catalog
            // and the log alone.
            RerunTimer.Stop();
            if (ServerComm != null)
            {
                ServerComm.Dispose();
            };
            base.OnShutdown();
        }
        #endregion

        #region OnPowerEvent
        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            // Plain power-status changes are ignored. Every other event is logged, but only the
            // cases below change the timer.
            if (powerStatus != PowerBroadcastStatus.PowerStatusChange)
            {
                EventLogging.WriteLog("Power status changed: " + powerStatus);
                switch (powerStatus)
                {
                    case PowerBroadcastStatus.QuerySuspend:
                    case PowerBroadcastStatus.Suspend:
                        EventLogging.WriteLog("Computer is being put to sleep.");
                        try
                        {
                            RerunTimer.Stop();
                        }
                        catch (Exception e)
                        {
                            EventLogging.WriteLog(e);
                        };
                        break;
                    // A failed suspend query restarts the timer that QuerySuspend stopped, as each
                    // resume event does.
                    case PowerBroadcastStatus.QuerySuspendFailed:
                    case PowerBroadcastStatus.ResumeSuspend:
                    case PowerBroadcastStatus.ResumeAutomatic:
                    case PowerBroadcastStatus.ResumeCritical:
                        EventLogging.WriteLog("Computer revived.");
                        try
                        {
                            RerunTimer.Start();
                        }
                        catch (Exception e)
                        {
                            EventLogging.WriteLog(e);
                        };
                        break;
                };
            };
            return base.OnPowerEvent(powerStatus);
        }
        #endregion



    }
}
