/*
 * Process-wide append-only text log. Assigning LogFileName, directly or through SetDefaultLog,
 * turns a base name into a dated file: it creates the folder, deletes dated files older than 30
 * days and opens an auto-flushing writer. WriteLog drops lines while no writer is open, and the
 * first write after the opening day reassigns the base name so output moves to a new dated file.
 * Logging errors are swallowed, so callers never see them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BRILARIA.Library.Shared;

/// <summary>
/// Shared log for an application instance
/// </summary>
public static class EventLogging
{
    #region VARIABLES

    /// <summary>
    ///     The LOG FILE
    /// </summary>
    private static string _RawLogFile;

    /// <summary>
    /// Dated file actually written; the base name is kept in _RawLogFile so rollover can derive the
    /// next day's file.
    /// </summary>
    private static string _LogFile;
    /// <summary>
    /// Guards the LogFileName setter; the only nesting is _writeLock then _objectLock, when
    /// WriteLog rolls over.
    /// </summary>
    private static object _objectLock = new object();
    private static object _writeLock = new object();
    private static StreamWriter _Writer;
    private static DateTime LogDate;

    #endregion VARIABLES

    #region CONFIGURE LOG

    /// <summary>
    /// Attempts to set the log file to a location the running user has access to
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    public static void SetDefaultLog(string BuilderID = "")
    {
        try {
            // An empty BuilderID selects the shared service log; otherwise each builder writes its
            // own Librarian_<BuilderID> file.
            if (string.IsNullOrEmpty(BuilderID)) {
                // create the base name
                LogFileName = Paths.LibraryPath + "\\Log\\LibraryService.log";
            } else {
                LogFileName = Paths.LibraryPath + "\\Log\\Librarian_" + BuilderID + ".log";
            }
        } catch {
            // fall back to the default log path
            LogFileName = @"C:\E20-II\ENVIRO\Library\Log\LibraryService.log";
        }
    }
    /// <summary>
    ///     Writes the specified text to the log.
    ///     format: MM/DD/YYYY HH:mm:ss.ffff - String
    /// </summary>
    /// <param name="Line">The line.</param>
    [System.Diagnostics.DebuggerStepThrough]
    public static void WriteLog(string Line)
    {
        try {
            lock (_writeLock) {
                if (_Writer != null) {
                    // LogDate is midnight of the opening day, so this is true from the next
                    // midnight on: a writer opened at 15:00 rolls over on the first write after
                    // 00:00 the following day.
                    if (LogDate.AddDays(1) < DateTime.Now) {
                        LogFileName = _RawLogFile;
                    }
                    _Writer.WriteLine(DateTime.Now.ToString("MM/dd/yyyy : HH:mm:ss.ffff", CultureInfo.InvariantCulture) + " - " + Line);
                }
            }
        } catch {
        }
    }
    /// <summary>
    ///     Writes the specified EX.
    /// </summary>
    /// <param name="ex">The ex.</param>
    [System.Diagnostics.DebuggerStepThrough]
    public static void WriteLog(Exception ex)
    {
        try {
            if (_Writer != null) {
                WriteLog(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        } catch {
        }
    }
    /// <summary>
    ///     Gets or sets the name of the log file.
    /// </summary>
    /// <value>The name of the log file.</value>
    public static string LogFileName
    {
        get { return _LogFile; }
        set
        {
            try {
                lock (_objectLock) {
                    _RawLogFile = value;

                    if (!Directory.Exists(Path.GetDirectoryName(_RawLogFile))) {
                        Directory.CreateDirectory(Path.GetDirectoryName(_RawLogFile));
                    }

                    var File = _RawLogFile;
                    // For a base of Log\LibraryService.log this gives
                    // Log\LibraryService_MMddyyyy.log with today's date in invariant culture.
                    File = Path.Combine(Path.GetDirectoryName(File), Path.GetFileNameWithoutExtension(File) + "_" + DateTime.Now.ToString("MMddyyyy", CultureInfo.InvariantCulture) + System.IO.Path.GetExtension(File));

                    _LogFile = File;

                    // clears old log files
                    CleanLogFiles(_RawLogFile);

                    if (_Writer != null) {
                        _Writer.Close();
                        _Writer.Dispose();
                    }

                    // Opened in append mode, so setting the same base name again on the same day
                    // continues the existing file.
                    _Writer = new StreamWriter(_LogFile, true);
                    _Writer.AutoFlush = true;
                    LogDate = DateTime.Parse(DateTime.Now.ToShortDateString());
                }
            } catch {
            }
        }
    }
    [System.Diagnostics.DebuggerStepThrough]
    public static void Destroy()
    {
        // Expects a writer to be open. The field still points at the closed writer afterwards, so
        // later WriteLog calls fail inside their catch until LogFileName is set again.
        _Writer.Flush();
        _Writer.Close();
        _Writer.Dispose();
    }
    [System.Diagnostics.DebuggerStepThrough]
    private static void CleanLogFiles(string FileString)
    {
        var x = new DirectoryInfo(Path.GetDirectoryName(FileString));

        // Matches base_*ext, e.g. LibraryService_*.log, and deletes those last written more than
        // 30 days ago; an exception here ends the setter before the old writer is replaced.
        x.GetFiles(Path.GetFileNameWithoutExtension(FileString) + "_*" + Path.GetExtension(FileString)).Where(n => n.LastWriteTime < DateTime.Now.AddDays(-30)).ToList().ForEach(n => File.Delete(n.FullName));
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static void Merge(string Original, string Destination)
    {
        try {
            // Prepends Original's text to Destination and rewrites Destination; Original is left
            // as is. With Original "A" and Destination "B", Destination becomes "AB". Failures are
            // logged, not thrown.
            var strRead = new StreamReader(Original);
            var Content = strRead.ReadToEnd();
            strRead.Close();
            strRead.Dispose();

            var strRead2 = new StreamReader(Destination);
            var Content2 = Content + strRead2.ReadToEnd();
            strRead2.Close();
            strRead2.Dispose();

            var strWrite = new StreamWriter(Destination);
            strWrite.Write(Content2);
            strWrite.Flush();
            strWrite.Close();
            strWrite.Dispose();
        } catch (Exception ex) {
            WriteLog(ex);
        }

    }


    #endregion CONFIGURE LOG
}
