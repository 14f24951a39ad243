/*
 * Runs a background download queue that fetches files over HTTP, resumes partial files with byte
 * ranges, checks each finished file and collects it in a ready list for installation. AddFile
 * fills the queue, skipping requests already queued, in progress or ready unless they are
 * outdated. In service mode the constructor starts two loops: DiskStateRunner samples disk
 * idleness into _diskPause every minute, and LifeThread checks internet, pause and login state
 * before it dequeues a file and calls Download. The queue, ready list, current file and status are
 * fields shared by these threads and by callers, and Dispose sets _destroy so that both loops
 * return at their next check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Linq;

using BRILARIA.Library.Shared;

namespace BRILARIA.Librarian
{
    /// <summary>
    /// This class handles all updates and user interaction.
    /// </summary>
    class Updater : IDisposable
    {
        //----------------------------------------------------------------------------
        // *** DECLARATIONS
        //----------------------------------------------------------------------------
        #region Declarations

        private const int _bufferSize = 32768;
        
        /// <summary>
        /// List of Files to Download
        /// </summary>
        private QueueList _localProcessing = null;

        /// <summary>
        /// Files recently downloaded and currently valid
        /// Files are moved to the install process.
        /// </summary>
        private List<CompletedFile> _readyFiles = null;

        /// <summary>
        /// Keeps track of the file being downloaded.
        /// </summary>
        private DownloadFile _currentFile = null;

        /// <summary>
        /// Keeps track of the connection state using WIN API.
        /// </summary>
        private ConnectionStates _description;

        /// <summary>
        /// Keeps track or the current download information
        /// </summary>
        private CatalogStatus _currentStatus = null;
        /// <summary>
        /// UpdateStatusForm creates this on first use, and only outside service mode.
        /// HideStatusForm hides it and does not dispose it, so the same form is reused for later
        /// downloads until Dispose.
        /// </summary>
        private StatusForm _statusForm = null;
        /// <summary>
        /// Runs LifeThread. Both threads are created in every case but started only in service
        /// mode.
        /// </summary>
        private Thread _currentThread = null;
        /// <summary>
        /// Runs DiskStateRunner, which shares _diskPause with LifeThread and Download.
        /// </summary>
        private Thread _diskStateThread = null;

        /// <summary>
        /// returns true if a Network Interface Card is connected to a network and Internet is Available
        /// </summary>
        private bool _networkIsAvailable;

        /// <summary>
        /// returns true if the download has a working connection to the Internet
        /// </summary>
        private bool _internetIsAvailable;

        /// <summary>
        /// These hold the request and response of the download in progress. DiskStateRunner treats
        /// a non-null _currentResponse as a running download and picks the lower idle threshold for
        /// it.
        /// </summary>
        private HttpWebRequest _currentRequest;
        private HttpWebResponse _currentResponse;

        /// <summary>
        /// The response body and the local target file. The local file is opened with Create for a
        /// new file and Append to resume one.
        /// </summary>
        private Stream _incommingStream;
        private Stream _localStream;

        /// <summary>
        /// DiskStateRunner writes this once a minute. LifeThread reads it before starting a file,
        /// and Download reads it between chunks.
        /// </summary>
        private bool _diskPause = false;
        /// <summary>
        /// A new Idler is created every minute, with settings that depend on whether a download is
        /// running.
        /// </summary>
        private Idler _idleCheck;

        /// <summary>
        /// Dispose sets this. Each loop returns only when it comes back to its top check, so the
        /// exit may wait out a sleep of up to fifteen minutes. The generic catch in Download also
        /// reads it and keeps the partial file while the updater is being disposed.
        /// </summary>
        private bool _destroy = false;

        /// <summary>
        /// Service mode requeues failed or paused files and sleeps after errors. Interactive mode
        /// shows the status form and message boxes and does not requeue.
        /// </summary>
        private bool _asService;

        #endregion Declarations

        //----------------------------------------------------------------------------
        // *** ENTRY
        //----------------------------------------------------------------------------
        #region Entry

        public bool Pause
        {
            // Reads the user configuration on every access, so a change to DisableAll takes effect
            // at the next check without a restart.
            get { return UserConfig.Serial.DisableAll; }
        }

        internal QueueList FileQueue
        {
            // Returns the live queue object, so callers enqueue into the same queue the worker
            // thread reads.
            get { return _localProcessing; }
        }

        /// <summary>
        /// Initialize Updater
        /// </summary>
        public Updater(bool AsService)
        {
            EventLogging.WriteLog("Updater Loading As Service: " + AsService);

            // This runs before _readyFiles and _currentStatus are created. UpdateStatus builds its
            // own CatalogStatus, QueuedFiles is set to the still-null list, and the Idle call at
            // the end of the constructor replaces this status.
            this.UpdateStatus(CatalogStatuses.None, "");

            _asService = AsService;
            HVACLogin.Silent = AsService;
            _localProcessing = new QueueList();
            _readyFiles = new List<CompletedFile>();
            _currentStatus = new CatalogStatus();

            NetworkInterface.GetAllNetworkInterfaces();

            // Counts a network as present if any interface other than loopback or tunnel is Up.
            // For example, a machine with only a loopback adapter and a disconnected Ethernet card
            // leaves _networkIsAvailable false.
            if (NetworkInterface.GetAllNetworkInterfaces().Any(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                                                                nic.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
                                                                nic.OperationalStatus == OperationalStatus.Up))
            {
                _networkIsAvailable = true;
            }

            // Subscribes to the static NetworkChange event. The handler keeps both availability
            // flags current between LifeThread passes.
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChangeNetworkAvailabilityChanged);

            // With no network, _internetIsAvailable stays false here. LifeThread queries it again
            // on its first pass in any case.
            if(_networkIsAvailable)
            {
                _internetIsAvailable = NativeMethods.InternetState(ref this._description, 0);
            }

            _diskStateThread = new Thread(new ThreadStart(DiskStateRunner));
            _currentThread = new Thread(new ThreadStart(LifeThread));
            
            // Outside service mode neither loop runs, so nothing in this class takes files from
            // the queue on its own. Files are then downloaded only through direct calls to
            // Download.
            if (AsService)
            {
                this._diskStateThread.Start();
                this._currentThread.Start(); 
            }

            _destroy = false;
            UpdateStatus(CatalogStatuses.Idle, "Ready");
        }

        private void DiskStateRunner()
        {
            // Samples disk idleness once a minute until _destroy is set. It checks the flag only
            // at the top of the loop, so after Dispose it may take up to a minute to return.
            while (true)
            {
                if (_destroy)
                    return;

                // While a response is open, a download is running and the Idler is built with 20.0
                // instead of 40.0, so a download already in progress is held to a lower threshold
                // than a new one.
                if (_currentResponse == null)
                    _idleCheck = new Idler(10, 40.0); // 40% is needed to kick off a new download;
                else
                    _idleCheck = new Idler(10, 20.0);

                // When QueryDisk reports false, downloads pause: LifeThread stops taking new
                // files, and a running service download breaks off after its current chunk.
                _diskPause = !_idleCheck.QueryDisk();
                Thread.Sleep(new TimeSpan(0, 1, 0));
            }
        }

        public void AddFile(DownloadFile QueueFile)
        {
            // Handles the request in one of three cases, tried in order. If it is new, it is
            // enqueued. If a matching entry is already queued, all such entries are replaced when
            // outdated or when the output file is missing. If a ready file has the same Pdsg, it
            // is moved back to the queue under the same conditions. A request that matches only
            // the file now downloading falls through every case and is dropped.
            try
            {
                // The conditions short-circuit, so the ready-list check runs only for a request
                // that is neither queued nor in progress. If CompletedInfo is null while ready
                // files exist, the Pdsg comparison throws, and the outer catch enqueues the
                // request anyway.
                if (!_localProcessing.Any(x => x.OutPath == QueueFile.OutPath && x.Source == QueueFile.Source && x.RequiresLogin == QueueFile.RequiresLogin)
                    && (_currentFile == null || !(_currentFile.OutPath == QueueFile.OutPath && _currentFile.Source == QueueFile.Source && _currentFile.RequiresLogin == QueueFile.RequiresLogin))
                    && !_readyFiles.Any(x => x.Pdsg == QueueFile.CompletedInfo.Pdsg))
                {
                    _localProcessing.Enqueue(QueueFile);
                }
                else if (_localProcessing.Any(x => x.OutPath == QueueFile.OutPath && x.Source == QueueFile.Source && x.RequiresLogin == QueueFile.RequiresLogin))
                {
                    #region Update previous request
                    try
                    {
                        var ComponentInQueue = from x in _localProcessing
                                               where x.OutPath == QueueFile.OutPath
                                               && x.Source == QueueFile.Source
                                               && x.RequiresLogin == QueueFile.RequiresLogin
                                               select x;

                        // Calculations.Outdated compares the queued entry's CompletedInfo with the
                        // new one. A missing output file also forces a replacement, so that the
                        // new request's data is what gets downloaded.
                        if (ComponentInQueue.Any(x => Calculations.Outdated(x.CompletedInfo, QueueFile.CompletedInfo)) ||
                            !File.Exists(QueueFile.OutPath) || ComponentInQueue.Any(x => x.Source != QueueFile.Source))
                            //Either the PDSG number dosen't match, the file doesn't exist
                            //or the request has another source
                            //Then get rid of previous entries with this output path
                        {
                            // ToList takes a copy of the matches first, so entries are removed
                            // from the queue after the query has finished reading it. The new
                            // request then goes in as the only entry for that key.
                            _localProcessing.Where(x => x.OutPath == QueueFile.OutPath
                                                        && x.Source == QueueFile.Source
                                                        && x.RequiresLogin == QueueFile.RequiresLogin).ToList().ForEach(x => _localProcessing.Remove(x));
                            _localProcessing.Enqueue(QueueFile);
                        }
                    }
                    #endregion
                    catch (Exception e) { EventLogging.WriteLog(e); }
                }
                else if (_readyFiles.Any(x => x.Pdsg == QueueFile.CompletedInfo.Pdsg))
                {
                    #region Update Complete Files
                    try
                    {
                        var ComponentInQueue = from x in _readyFiles
                                               where x.Pdsg == QueueFile.CompletedInfo.Pdsg
                                               select x;

                        // A ready file is sent back for download only when the new request is
                        // newer or its output file is gone. Otherwise the ready entry stays and
                        // the request is ignored.
                        if (ComponentInQueue.Any(x => Calculations.Outdated(x, QueueFile.CompletedInfo)) || !File.Exists(QueueFile.OutPath))
                        {
                            // ToList copies the matches before removal, because changing a List
                            // while its Where query is still being enumerated would throw
                            // InvalidOperationException.
                            _readyFiles.Where(x => x.Pdsg == QueueFile.CompletedInfo.Pdsg).ToList().ForEach(x => 
                            {
                                if (_readyFiles.Contains(x))
                                    _readyFiles.Remove(x);
                            });

                            _localProcessing.Enqueue(QueueFile);
                        }
                    } 
                    #endregion
                    catch (Exception e) { EventLogging.WriteLog(e); }
                }
            }
            catch (Exception x) 
            { 
                EventLogging.WriteLog(x);
                // If any check throws, the request is queued without deduplication rather than
                // lost.
                _localProcessing.Enqueue(QueueFile);
            }
        }

        #endregion Entry

        //----------------------------------------------------------------------------
        // *** EXECUTE
        //----------------------------------------------------------------------------
        #region Execute

        /// <summary>
        /// Outer life of the updater thread.
        /// </summary>
        private void LifeThread()
        {
            // The checks run in a fixed order on each pass: disposal, internet, disk activity,
            // user pause, empty queue, then login. The first check that fails sleeps and restarts
            // the pass, so a file is taken only when all of them allow it.
            while (true)
            {
                if (_destroy)
                    return;

                _internetIsAvailable = NativeMethods.InternetState(ref this._description, 0);

                if (!_internetIsAvailable)
                {
                    _currentStatus = new CatalogStatus(CatalogStatuses.Idle, "Paused from lack of internet connectivity.");
                    Thread.Sleep(new TimeSpan(0, 1, 0));
                    continue;
                }
                // The status text is set after the sleep, so for that first minute CurrentStatus
                // still shows the previous value. The same holds for the user-pause branch with
                // its five-minute sleep.
                if (_diskPause)
                {
                    Thread.Sleep(new TimeSpan(0, 1, 0));
                    _currentStatus = new CatalogStatus(CatalogStatuses.Idle, "Paused from user activity.");
                    continue;
                }
                if (Pause)
                {
                    Thread.Sleep(new TimeSpan(0, 5, 0));
                    _currentStatus = new CatalogStatus(CatalogStatuses.Idle, "Paused from user configuration.");
                    continue;
                }
                if (_localProcessing.Count == 0)
                {
                    // Reports FilesReady only when nothing is downloading. Otherwise the status is
                    // set to Idle even if ready files exist.
                    if (_readyFiles.Any() &&
                        _currentFile == null)
                    {
                        UpdateStatus(CatalogStatuses.FilesReady, "Updates Available");
                    }
                    else
                    {
                        _currentStatus = new CatalogStatus(CatalogStatuses.Idle, "Idle.");
                    }
                    Thread.Sleep(new TimeSpan(0, 1, 0));
                    continue;
                }
                else if (_localProcessing.Count > 0)
                {
                    // A login attempt is made only for these six HVACLogin states, and only when
                    // the file at the head of the queue requires login. If the head file does not
                    // require login, the pass falls through and dequeues normally even while
                    // logged out.
                    if ((HVACLogin.UserStatus == HVACLoginStatus.NeedsLogin) || (HVACLogin.UserStatus == HVACLoginStatus.NotLoggedIn) || (HVACLogin.UserStatus == HVACLoginStatus.AccountLocked) || (HVACLogin.UserStatus == HVACLoginStatus.ExpiredPassword) || (HVACLogin.UserStatus == HVACLoginStatus.ProxyError) || (HVACLogin.UserStatus == HVACLoginStatus.Timeout))
                    {
                        if (_localProcessing.Any() && _localProcessing.First().RequiresLogin)
                        {
                            // The login result decides how long the thread waits: ten minutes
                            // after a rejected, locked or expired login, one minute after a proxy
                            // error and fifteen minutes after a timeout. After a successful login,
                            // the status goes back to Idle.
                            switch (HVACLogin.LogOn())
                            {
                                case HVACLoginStatus.NeedsLogin:
                                    this.UpdateStatus(CatalogStatuses.RequiresLogin, "HVAC Partners login failed. Please update HVAC Login information using button below.");
                                    Thread.Sleep(new TimeSpan(0, 10, 0)); //wait 10 min between attempts on login valid login fails.
                                    break;
                                case HVACLoginStatus.AccountLocked:
                                case HVACLoginStatus.ExpiredPassword: //check if password was changed if we know it's locked.
                                    this.UpdateStatus(CatalogStatuses.RequiresLogin, "HVAC Partners login failed. Please navigate to dealerportal.example to update your credentials, then update HVAC Login information using button below.");
                                    Thread.Sleep(new TimeSpan(0, 10, 0)); //wait 10 min between attempts on login valid login fails.
                                    break;
                                case HVACLoginStatus.ProxyError:
                                    EventLogging.WriteLog("HVAC Login Status: " + HVACLogin.UserStatus.ToString().Replace('_', ' ') + ". Trying again.");
                                    Thread.Sleep(new TimeSpan(0, 1, 0));
                                    break;
                                case HVACLoginStatus.Timeout:
                                    EventLogging.WriteLog("HVAC Login Status: " + HVACLogin.UserStatus.ToString().Replace('_', ' ') + ". Trying again.");
                                    Thread.Sleep(new TimeSpan(0, 15, 0));
                                    break;
                                case HVACLoginStatus.LoggedIn:
                                    UpdateStatus(CatalogStatuses.Idle, "HVAC Partners login successful.");
                                    break;
                            }
                            //Even if the update has been failed, try to update some files that we can first.
                            if (_currentStatus.Enumeration == CatalogStatuses.RequiresLogin)
                            {
                                if (_localProcessing.Any(x => !x.RequiresLogin))
                                {
                                    _currentFile = _localProcessing.Dequeue(false);
                                    Download(CurrentFile);
                                }
                            }
                            // The pass ends here even after a successful login, so the file that
                            // requires login is taken on a later pass.
                            continue;
                        }
                    }
                    // This is the normal path: the next file becomes _currentFile, and Download
                    // runs on this same thread, so no other file starts until it returns.
                    _currentFile = _localProcessing.Dequeue();
                    Download(CurrentFile);
                }
            }
        }

        /// <summary>
        /// Begin a Download
        /// </summary>
        internal void Download(DownloadFile CurrentFile)
        {
            // Prepares the request, logs in when needed and picks a resume point from the file on
            // disk. It then streams the response to disk chunk by chunk, checking for pause. A
            // finished file is validated and marked ready; a paused or failed file is cleaned up
            // and, in service mode, requeued.
            try
            {
                UpdateStatusForm("Initializing download -> " + CurrentFile.Source);
                // Creates the output directory if it is missing, so the FileStream below can open
                // the file.
                if(!Directory.Exists(Path.GetDirectoryName(CurrentFile.OutPath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(CurrentFile.OutPath));

                this._currentRequest = (HttpWebRequest)HttpWebRequest.Create(CurrentFile.Source);

                this._currentRequest.Referer = "http://files.dealerportal.example/blank.htm";
                this._currentRequest.AllowAutoRedirect = true;
                // The proxy authenticates with the process's default Windows credentials.
                this._currentRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
                // With automatic decompression on, the bytes written to disk are the decoded
                // content.
                this._currentRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                if (CurrentFile.RequiresLogin)
                {
                    UpdateStatusForm("Logging in to HVAC Partners ->" + CurrentFile.Source);
                    HVACLoginStatus LoginCheck = HVACLogin.LogOn();
                    // LoggedIn, Timeout and ProxyError pass this switch, and the two checks below
                    // handle the last two. Any other result ends the attempt and marks the
                    // component as Requires_Login. Each early return skips the hide-and-clear at
                    // the end of the method, so each early exit calls HideStatusForm itself.
                    switch (LoginCheck)
                    {
                        case HVACLoginStatus.LoggedIn:
                            break;
                        case HVACLoginStatus.Timeout:
                            break;
                        case HVACLoginStatus.ProxyError:
                            break;
                        default:
                            UpdateStatus(CatalogStatuses.RequiresLogin, "HVAC Partners Login Locked");
                            HideStatusForm();
                            _currentStatus.Enumeration = CatalogStatuses.RequiresLogin;
                            UpdateComponentStatus(CurrentFile, ComponentStatus.Requires_Login);
                            if (_asService)
                                _localProcessing.Enqueue(CurrentFile);
                            return;
                    }
                    if (LoginCheck == HVACLoginStatus.Timeout)
                    {
                        UpdateStatus(CatalogStatuses.Idle, "Login has timed out.");
                        EventLogging.WriteLog("Login has timed out.");
                        if (_asService)
                            _localProcessing.Enqueue(CurrentFile);
                        HideStatusForm();
                        _currentFile = null;
                        return;
                    }
                    if(LoginCheck == HVACLoginStatus.ProxyError)
                    {
                        UpdateStatus(CatalogStatuses.Idle, "Login has run into a proxy error.");
                        if (_asService)
                            _localProcessing.Enqueue(CurrentFile);
                        HideStatusForm();
                        _currentFile = null;
                        return;
                    }
                    UpdateStatusForm("Logged in to HVAC Partners ->" + CurrentFile.Source);
                    // Attaches the cookies from HVACLogin so that this request is sent with the
                    // logged-in session.
                    this._currentRequest.CookieContainer = HVACLogin.Cookies;
                }

                // Counts only the bytes received in this session, not the StartPoint already on
                // disk.
                long size = 0;
                string header = "";

                // A file that an older version of this tool left at the same path is not a partial
                // of this one, so it is downloaded anew instead of resumed.
                var previous = UserConfig.Serial.Tools.Where(x => CurrentFile.CompletedInfo != null && x.ID == CurrentFile.CompletedInfo.Pdsg).Select(x => x.CompleteFile).FirstOrDefault();
                // The partial file is discarded only when the tool's recorded CompleteFile has the
                // same path and is older than the requested one.
                if (previous != null && previous.FileName == CurrentFile.OutPath && Calculations.Outdated(previous, CurrentFile.CompletedInfo))
                {
                    File.Delete(CurrentFile.OutPath);
                    CurrentFile.StartPoint = 0;
                }

                // If the file exists and StartPoint is 0, the start is taken from the file length.
                // For example, 5,242,880 bytes on disk make the request ask for the range from
                // byte 5,242,880 to the end.
                if (!File.Exists ( CurrentFile.OutPath ))
                {
                    header = "Downloading:" + Environment.NewLine + CurrentFile.OutPath;
                    this._localStream = new FileStream(CurrentFile.OutPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                }
                else
                {
                    header = "Resuming download of:" + Environment.NewLine + CurrentFile.OutPath;
                    this._localStream = new FileStream(CurrentFile.OutPath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.None);

                    //we resumed download but don't have a start point, so make one.
                    if (CurrentFile.StartPoint == 0)
                        CurrentFile.StartPoint = _localStream.Length;
                }

                UpdateStatusForm(header);

                // AddRange asks for the bytes from StartPoint to the end, even when StartPoint is
                // 0. A StartPoint at or past the server's length makes GetResponse throw with 416,
                // which the first WebException branch handles.
                this._currentRequest.AddRange(CurrentFile.StartPoint);
                this._currentResponse = (HttpWebResponse)this._currentRequest.GetResponse();
                // For a range response, ContentLength is the number of remaining bytes, and it is
                // -1 when unknown. With StartPoint 4 MB on a 10 MB file it is 6 MB, so 3 MB into
                // this session shows 50.0%.
                long totalSize = this._currentResponse.ContentLength;
                this._incommingStream = this._currentResponse.GetResponseStream();
                int count;
                byte[] buffer = new byte[_bufferSize];

                bool paused = false;

                UpdateStatus(CatalogStatuses.DownloadingFiles, "Download File(s)... " + CurrentFile.Source);
                this.UpdateComponentStatus(CurrentFile, ComponentStatus.Downloading);
                EventLogging.WriteLog("Download File... " + CurrentFile.Source);
                while ((count = this._incommingStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    this._localStream.Write(buffer, 0, count);
                    // Each chunk is flushed as soon as it is written, so the file length always
                    // includes every byte counted, which an Append resume depends on.
                    this._localStream.Flush();
                    size += count;
                    UpdateStatusForm(header + Environment.NewLine + DownloadProgress(size, totalSize));

                    //check for base activity only
                    if (_diskPause || Pause)
                    {
                        if (_asService)
                        {
                            // With a pause, the component goes to Pending_Download. For example,
                            // StartPoint 4 MB plus 2 MB from this session makes the next resume
                            // start at 6 MB.
                            UpdateComponentStatus(CurrentFile, ComponentStatus.Pending_Download, size, totalSize);
                            // The bytes from this session are added to the start point, so it
                            // stays the file's length.
                            CurrentFile.StartPoint += size;
                            paused = true;
                            break;
                        }
                    }
                    UpdateComponentStatus(CurrentFile, ComponentStatus.Downloading, size, totalSize);
                }
                // Setting _currentResponse to null lets DiskStateRunner go back to the 40.0
                // threshold on its next sample.
                this._localStream.Close();
                this._currentResponse.Close();
                this._currentResponse = null;
                if (!paused)
                {
                    // Validation runs only when the stream has ended without a pause.
                    if (FileValidation.Validate(CurrentFile.OutPath))
                    {
                        if (_readyFiles != null && _asService)
                        {
                            // A valid file is added to the ready list only once, and not if its
                            // Pdsg is in ToolsNotInstalled. In that case the file stays on disk
                            // and only a log line records it.
                            if (!_readyFiles.Contains(CurrentFile.CompletedInfo) &&
                                !UserConfig.Serial.ToolsNotInstalled.Any(x => x.ID == CurrentFile.CompletedInfo.Pdsg))
                            {
                                _readyFiles.Add(CurrentFile.CompletedInfo);
                                EventLogging.WriteLog("File download complete: " + Path.GetFileName(CurrentFile.OutPath));
                                this.UpdateComponentStatus(CurrentFile, ComponentStatus.Pending_Installation);
                            }
                            else if (UserConfig.Serial.ToolsNotInstalled.Any(x => x.ID == CurrentFile.CompletedInfo.Pdsg))
                            {
                                EventLogging.WriteLog("File download complete but the user has unchecked the box: " 
                                                        + Path.GetFileName(CurrentFile.OutPath));
                            }
                        }
                        else
                        {
                            EventLogging.WriteLog("File download complete: " + Path.GetFileName(CurrentFile.OutPath));
                        }
                    }
                    else //we have a bum file, either a watermark check or a wrong size error.
                    {
                        EventLogging.WriteLog("File validation failed: " + Path.GetFileName(CurrentFile.OutPath));
                        //if service, the file will be re-downloaded from start.
                        if (_asService)
                        {
                            // In service mode the bad file is deleted and requeued from byte 0. In
                            // interactive mode the file is only logged and left on disk.
                            File.Delete(CurrentFile.OutPath);
                            this.CurrentFile.StartPoint = 0;
                            this.UpdateComponentStatus(this.CurrentFile, ComponentStatus.Pending_Download);
                            this.FileQueue.Enqueue(this.CurrentFile);
                        }
                    }
                }
                else
                {
                    // Only the service branch above sets paused, so a paused file is always
                    // requeued here.
                    EventLogging.WriteLog("File paused: " + Path.GetFileName(CurrentFile.OutPath));
                    this.UpdateComponentStatus(CurrentFile, ComponentStatus.Pending_Download);
                    if (_asService)
                        this.FileQueue.Enqueue(this.CurrentFile);
                }
                // Idle is set after every path that did not throw, including paused and failed
                // validation.
                this.UpdateStatus(CatalogStatuses.Idle, "Idle");
            }
            catch (System.Net.WebException WebExp)
            {
                // the error's own response holds a connection to the host until it is closed
                if (WebExp.Response != null)
                    WebExp.Response.Close();
                // The HTTP status is matched by the code in parentheses in the exception message,
                // for example "(416)". A 416 means the range start is not before the server's
                // length, so the file is treated as complete and is added to the ready list
                // without validation.
                if (WebExp.Message.Contains("(416)"))
                {
                    // GetResponse threw before _currentResponse was assigned for this request.
                    this._localStream.Close();
                    this._currentResponse = null;
                    EventLogging.WriteLog("File is already downloaded. " + CurrentFile.OutPath);
                    //File is downloaded, but is still in list (for somereason PDSG is 100% but still in queue)
                    UpdateComponentStatus(CurrentFile, ComponentStatus.Pending_Installation);

                    //This is for the download monitor to update download statuses without making a new file request.
                    if (this._readyFiles != null && !_readyFiles.Contains(CurrentFile.CompletedInfo) && CurrentFile.CompletedInfo != null)
                        this._readyFiles.Add(CurrentFile.CompletedInfo);
                    UpdateStatus(CatalogStatuses.Idle, "Idle");
                }
                else if (WebExp.Message.Contains("(403)"))
                {
                    // On a 403 the file is requeued in service mode, and the session of a file
                    // that requires login is ended. A partial file is deleted only if it is empty,
                    // so any bytes already received stay for a later resume.
                    EventLogging.WriteLog("Forbidden from remote server: " + CurrentFile.Source);
                    if (CurrentFile.RequiresLogin)
                        HVACLogin.LogOff();

                    this._localStream.Close();
                    if (this._currentResponse != null)
                    {
                        this._currentResponse.Close();
                        this._currentResponse = null;
                    }

                    FileInfo TheFile = new FileInfo(CurrentFile.OutPath);
                    if (TheFile.Exists && TheFile.Length == 0)
                        File.Delete(CurrentFile.OutPath);

                    if (_asService)
                        this._localProcessing.Enqueue(this._currentFile);
                }
                else if (WebExp.Message.Contains("(404)"))
                {
                    // A 404 is not requeued, so the file leaves the queue with status
                    // Update_Not_Found. An empty output file is deleted.
                    EventLogging.WriteLog("File not found on remote server: " + CurrentFile.Source);

                    this._localStream.Close();
                    if (this._currentResponse != null)
                    {
                        this._currentResponse.Close();
                        this._currentResponse = null;
                    }
                    UpdateComponentStatus(CurrentFile, ComponentStatus.Update_Not_Found);

                    FileInfo TheFile = new FileInfo(CurrentFile.OutPath);
                    if (TheFile.Exists && TheFile.Length == 0)
                        File.Delete(CurrentFile.OutPath);
                }
                else if (WebExp.Message.Contains("(407)"))
                {
                    // A 407 deletes the output file whatever its length, so the next attempt
                    // starts from scratch. The stream may still be unset here, which is why this
                    // branch checks it for null.
                    EventLogging.WriteLog("Proxy Authentication problem: " + CurrentFile.Source);
                    EventLogging.WriteLog(WebExp);

                    if(this._localStream != null)
                        this._localStream.Close();
                    if (this._currentResponse != null)
                    {
                        this._currentResponse.Close();
                        this._currentResponse = null;
                    }
                    
                    if (File.Exists(CurrentFile.OutPath))
                        File.Delete(CurrentFile.OutPath);

                    if (_asService)
                    {
                        this._localProcessing.Enqueue(this._currentFile);
                        // The sleep runs on the calling thread, which in service mode is
                        // LifeThread, so no other file downloads for fifteen minutes.
                        Thread.Sleep(new TimeSpan(0, 15, 0));
                    }
                    else
                    {
                        MessageBox.Show("Proxy returned an error." + Environment.NewLine +
                            "Open up Internet Explorer, navigate to dealerportal.example then try your request again.", "Proxy Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else if (WebExp.Message.Contains("forcibly closed by the remote host"))
                {
                    // A dropped connection keeps the partial file, so the requeued file resumes
                    // where it stopped.
                    EventLogging.WriteLog(WebExp);
                    try
                    {
                        this._localStream.Close();
                        if (this._currentResponse != null)
                            this._currentResponse.Close();
                        this._currentResponse = null;
                        if (_asService)
                        {
                            this._localProcessing.Enqueue(this._currentFile);
                            Thread.Sleep(new TimeSpan(0, 15, 0));
                        }
                    }
                    catch (Exception e) { EventLogging.WriteLog(e); }
                }
                else
                {
                    // Any other web error deletes the partial file and ends the session for a file
                    // that requires login. In service mode it then requeues and waits five
                    // minutes.
                    EventLogging.WriteLog("General download exception");
                    EventLogging.WriteLog(WebExp);
                    try
                    {
                        this._localStream.Close();
                        if (this._currentResponse != null)
                        {
                            this._currentResponse.Close();
                            this._currentResponse = null;
                        }
                        if (File.Exists(CurrentFile.OutPath))
                            File.Delete(CurrentFile.OutPath);

                        if (CurrentFile.RequiresLogin)
                            HVACLogin.LogOff();

                        if (_asService)
                        {
                            this._localProcessing.Enqueue(this._currentFile);
                            Thread.Sleep(new TimeSpan(0, 5, 0));
                        }
                    }
                    catch (Exception E) { EventLogging.WriteLog(E); }
                }
            }
            catch (Exception E)
            {
                EventLogging.WriteLog("General download exception");
                EventLogging.WriteLog(E);

                try
                {
                    // If Dispose disposed _localStream during a write, the resulting exception
                    // lands here, and because _destroy is true the partial file is kept.
                    this._localStream.Close();
                    if (this._currentResponse != null)
                        this._currentResponse.Close();
                    this._currentResponse = null;
                    // Any non-web exception also discards the partial file before requeueing,
                    // except when the updater is being disposed, which keeps it for the next resume.
                    if(File.Exists(CurrentFile.OutPath) && !_destroy)
                        File.Delete(CurrentFile.OutPath);
                    if (_asService)
                    {
                        this._localProcessing.Enqueue(this._currentFile);
                        Thread.Sleep(new TimeSpan(0, 5, 0));
                    }
                }
                catch (Exception Ex) { EventLogging.WriteLog(Ex); }
            }
            // This is the common exit for every path that did not return early. It hides the form
            // and frees _currentFile so that AddFile and LifeThread see no download in progress.
            this.HideStatusForm();
            this._currentFile = null;

        }

        private void UpdateComponentStatus( DownloadFile CurrentFile, 
                                            ComponentStatus ComponentStatus, 
                                            long CurrentPostion = 0, 
                                            long TotalSize = 0)
        {
            try
            {
                // Only Installation, Patch and Document files with a non-empty Pdsg are reported.
                // Other files change no status.
                if (CurrentFile.CompletedInfo.FileClass == FileClassification.Installation ||
                    CurrentFile.CompletedInfo.FileClass == FileClassification.Patch ||
                    CurrentFile.CompletedInfo.FileClass == FileClassification.Document)
                {
                    if (!string.IsNullOrEmpty(CurrentFile.CompletedInfo.Pdsg))
                    {
                        //Update Service Status
                        if (ComponentStatus == ComponentStatus.Downloading)
                        {
                            // Example: position 1,536 gives "1.5KB", and position 3,145,728 of
                            // 6,291,456 gives "3.0MB of 6.0MB 50.0%". Any status other than
                            // Downloading, including Pending_Download on a pause, sets the text to
                            // "Idle".
                            UserConfig.Serial.LibrarianStatus = "Downloading: " + Path.GetFileName(CurrentFile.OutPath);
                            if (CurrentPostion > 0)
                            {
                                UserConfig.Serial.LibrarianStatus += " - " + ((CurrentPostion < 1048576) ?
                                                                (((float)CurrentPostion / 1024).ToString("0.0", CultureInfo.InstalledUICulture) + "KB") :
                                                                (((float)CurrentPostion / 1048576).ToString("0.0", CultureInfo.CurrentUICulture) + "MB"));

                                if (TotalSize > 0)
                                {
                                    float percentage = ((float)CurrentPostion * 100) / TotalSize;
                                    UserConfig.Serial.LibrarianStatus += " of " + (((float)TotalSize / 1048576).ToString("0.0", CultureInfo.InstalledUICulture)) + "MB";
                                    UserConfig.Serial.LibrarianStatus += " " + percentage.ToString("0.0", CultureInfo.CurrentUICulture) + "%";
                                }
                            }
                        }
                        else UserConfig.Serial.LibrarianStatus = "Idle";

                        //Update Component Status
                        UserConfig.Serial.Tools.Single(x => x.ID == CurrentFile.CompletedInfo.Pdsg).Status = ComponentStatus;
                        // Single throws unless exactly one tool has this ID. The catch logs the
                        // exception, so the service text may already be written while the tool
                        // entry stays unchanged.
                        UserConfig.Serial.Tools.Single(x => x.ID == CurrentFile.CompletedInfo.Pdsg).CompleteFile = CurrentFile.CompletedInfo;
                    }
                }
            }
            catch (Exception e) { EventLogging.WriteLog(e); }
        }

        private static string DownloadProgress(long CurrentPostion, long TotalSize)
        {
            // The percentage is computed before TotalSize is checked. Float division by zero or by
            // -1 does not throw, and the value is shown only when TotalSize is positive.
            float percentage = ((float)CurrentPostion * 100) / TotalSize;
            string progress = "";

            progress += (CurrentPostion < 1048576) ? (((float)CurrentPostion / 1024).ToString("0.0", CultureInfo.InstalledUICulture) + "KB") :
                                (((float)CurrentPostion / 1048576).ToString("0.0", CultureInfo.CurrentUICulture) + "MB");

            // An unknown length of -1 gives, for example, "512.0KB of unknown" for 524,288 bytes.
            if (TotalSize > 0)
            {
                progress += " of " + (((float)TotalSize / 1048576).ToString("0.0", CultureInfo.InstalledUICulture)) + "MB";
                progress += " " + percentage.ToString("0.0", CultureInfo.CurrentUICulture) + "%";
            }
            else progress += " of unknown";

            return progress;
        }
        #endregion Execute
         
        //----------------------------------------------------------------------------
        // *** USER INTERFACE
        //----------------------------------------------------------------------------
        #region User Interface

        private void UpdateStatus(CatalogStatuses StatusEnum, string SuggestedStatusText)
        {
            // A new CatalogStatus is built on each call, so a reader holding an earlier
            // CurrentStatus keeps the old values.
            _currentStatus = new CatalogStatus();
            _currentStatus.Enumeration = StatusEnum;
            _currentStatus.Status = SuggestedStatusText;
            if (_currentFile != null)
            {
                if (_currentFile.CompletedInfo.FileClass == FileClassification.Installation ||
                    _currentFile.CompletedInfo.FileClass == FileClassification.Patch ||
                    _currentFile.CompletedInfo.FileClass == FileClassification.Document)
                {
                    // RequiresLogin is the only status that is passed on to the component of the
                    // file in progress.
                    switch (StatusEnum)
                    {
                        case CatalogStatuses.RequiresLogin:
                            UpdateComponentStatus(this.CurrentFile, ComponentStatus.Requires_Login);
                            break;
                    }
                }
            }

            // QueuedFiles shares the live ready list instead of a copy.
            _currentStatus.QueuedFiles = _readyFiles;
        }

        public void HideStatusForm()
        {
            // The form is only hidden, so the next UpdateStatusForm shows the same instance again.
            if (_statusForm != null)
            {
                try { _statusForm.Hide(); }
                catch (Exception e) { EventLogging.WriteLog(e); }
            }
        }

        public void UpdateStatusForm(string NewStatus)
        {
            // In service mode there is no form, and status text goes only to the status and
            // component entries.
            if (!_asService)
            {
                if (_statusForm == null)
                    _statusForm = new StatusForm();

                _statusForm.Show();
                _statusForm.ShowStatus(NewStatus);
            }
        }

        #endregion User Interface

        //----------------------------------------------------------------------------
        // *** COMMUNICATION
        //----------------------------------------------------------------------------
        #region Communication

        public bool ReturnInstallations(List<CompletedFile> InstalledFiles)
        {
            try
            {
                // List.Remove ignores entries that are not present. A null argument throws, and
                // the catch reports it as false.
                InstalledFiles.ForEach(x => _readyFiles.Remove(x));
                return true;
            }
            catch (Exception e)
            {
                EventLogging.WriteLog(e);
                return false;
            }
        }

        #endregion Communication

        internal List<CompletedFile> ReadyFiles
        {
            // Returns the live list, so the caller sees later additions and removals.
            get { return _readyFiles; }
        }

        internal DownloadFile CurrentFile
        {
            get { return _currentFile; }
        }

        internal CatalogStatus CurrentStatus
        {
            get { return _currentStatus; }
        }

        #region Event Handlers

        private void NetworkChangeNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            EventLogging.WriteLog("Network Status has changed - " + e.IsAvailable);
            // The assignment stores the new availability and tests it at once. When the network is
            // lost, _internetIsAvailable keeps its value until LifeThread queries it again.
            if (_networkIsAvailable = e.IsAvailable)
            {
                this._internetIsAvailable = NativeMethods.InternetState(ref this._description, 0);
                EventLogging.WriteLog("Internet Status - " + this._internetIsAvailable);
            }
        }

        #endregion Event Handlers

        public void Dispose()
        {
            // Only the flag, the form and the local stream are handled here. The worker threads
            // stop on their own at their next check of _destroy.
            this._destroy = true;
            if (this._statusForm != null)
                this._statusForm.Dispose();
            if (this._localStream != null)
                this._localStream.Dispose();
        }

        internal void CleanseDisabledItems()
        {
            // Keeps only the ready files whose Pdsg matches a configured tool with UpdateSelf set,
            // and stores them in a new list. References taken earlier still point at the old list.
            _readyFiles = _readyFiles.Where(x => UserConfig.Serial.Tools.Any(y => y.ID == x.Pdsg && y.UpdateSelf)).ToList();
        }
    }
}
