/*
 * Resolves file requests for one builder: callers pass a batch either as an XML string, which is
 * deserialized into LibrarianFileRequests, or as the object itself, and both paths end in the
 * DocumentCatalog held by the agent. A catalog must exist before any request is made; it is
 * created by the Builder constructor or by assigning BuilderID. GetFile validates the batch and
 * returns resolved path strings, while GetAvailableFiles maps catalog entries into FileList items.
 * GetBlankXML produces a template for callers to fill in, and Dispose releases the catalog.
 */
using System;
using System.Runtime.InteropServices;
using BRILARIA.Library.General;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Globalization;

namespace BRILARIA.Librarian
{
    /// <summary>
    /// The Library Agent is a COM interface for connecting remote
    /// applications to components, macros, drawings, and other SolidWorks 
    /// associations without a hard path on the network, or maintaining
    /// separate instances of files in each builder.
    /// </summary>
    [ComVisible(true)]
    [ProgId("BRILARIA.Librarian.LibraryAgent")]
    [Guid("bb300e26-e290-4544-9970-f334a5677d59")]
    public class LibraryAgent: IDisposable
    {
        /// <summary>
        /// Created by the Builder constructor or by BuilderID; it stays null after the
        /// parameterless constructor until BuilderID is assigned.
        /// </summary>
        DocumentCatalog _catalog;

        private string _builderID;

        public string BuilderID
        {
            get { return _builderID; }
            // Failures are logged and swallowed, so a bad builder leaves the earlier builder and
            // its catalog (or null) in place.
            set
            {
                try
                {
                    // The default log moves to the new builder before the catalog is built, so it
                    // has already switched even if the catalog constructor throws.
                    EventLogging.SetDefaultLog(value);
                    // Each assignment builds a fresh catalog and disposes the one it replaces.
                    var previous = _catalog;
                    // This is constructed before _builderID is assigned and before the old catalog
                    // is disposed, and that order is what keeps the earlier pair intact on
                    // failure.
                    _catalog = new DocumentCatalog(value);
                    _builderID = value;
                    if (previous != null)
                        previous.Dispose();
                    EventLogging.WriteLog("Librarian for " + value + " has Started");
                }
                catch (Exception Exception)
                {
                    EventLogging.WriteLog(Exception);
                }
            }
        }

        /// <summary>
        /// Leaves _catalog null, so BuilderID must be assigned before any request method is called.
        /// </summary>
        public LibraryAgent()
        {
            
        }

        /// <summary>
        /// Exceptions are logged and passed on, so a caller sees why the builder has no catalog.
        /// </summary>
        public LibraryAgent(string Builder)
        {
            try { 
                EventLogging.SetDefaultLog(Builder);
                _builderID = Builder;
                //Create a FileSet for the requested builder
                _catalog = new DocumentCatalog(Builder);
                EventLogging.WriteLog("Librarian for " + Builder + " has Started");
            }
            catch (Exception Exception)
            {
                EventLogging.WriteLog(Exception);
                throw;
            }
        }

        /// <summary>
        /// Unlike GetAvailableFiles(string), malformed XML surfaces as the serializer's own
        /// exception, neither wrapped nor logged here; errors after deserializing are logged by the
        /// object overload.
        /// </summary>
        [DispId(4)]
        public string[] GetFile(string XMLParameters)
        {
            EventLogging.WriteLog("File Request Recieved.");
            //Deserialize XMLPArameters to object
            XmlSerializer RequestSerializer = new XmlSerializer(typeof(LibrarianFileRequests));
            StringReader Reader = new StringReader(XMLParameters);
            try { 
                LibrarianFileRequests Requests=(LibrarianFileRequests) RequestSerializer.Deserialize(Reader);

                return GetFile(Requests);
            }
            catch
            {
                throw;
            }
        }

        [DispId(3)]
        public string[] GetFile(LibrarianFileRequests Requests)
        {
            //returns resolved path
            try
            { 
                // An invalid batch becomes an exception, which is caught just below, logged and
                // rethrown to the caller.
                if (ValidateRequests(Requests))
                {
                    // The catalog resolves the whole batch at once, and each returned path is
                    // logged before the list becomes an array.
                    List<String> ReturnString = _catalog.GetFile(Requests);
                    ReturnString.ForEach(x =>
                    {
                        EventLogging.WriteLog("Returning File: " + x);
                    });

                    return ReturnString.ToArray();
                }
                else
                {
                    throw new Exception("Request is invalid. Please check the provided parameters.");
                }

            }
            catch (Exception Exception)
            {
                EventLogging.WriteLog(Exception);
                throw;
            }
        }

        /// <summary>
        /// A request fails only when both Source and FileType are empty, so Source empty with
        /// FileType set passes, and one failing request marks the whole batch invalid. A null
        /// request array throws NullReferenceException at the foreach.
        /// </summary>
        private static bool ValidateRequests(LibrarianFileRequests Requests)
        {
            bool ValidRequest = true;
            
            foreach (var Request in Requests.LibrarianFileRequest)
            {
                if(string.IsNullOrEmpty(Request.Source) || string.IsNullOrEmpty(Request.Source))
                {
                    if(string.IsNullOrEmpty(Request.Source) && string.IsNullOrEmpty(Request.FileType))
                    {
                        ValidRequest = false;
                    }
                }
            }

            return ValidRequest;
        }

        [DispId(1)]
        public ComArrayList GetAvailableFiles(LibrarianFileRequests Requests)
        {
            try
            {
                EventLogging.WriteLog("Get Available Files Request recieved.");
                // Each catalog entry is copied into a FileList carrying only FileName, Description
                // and Title, and the result is a ComArrayList whose GetByIndex gives COM callers
                // positional access.
                ComArrayList ReturnArray = new ComArrayList();
                
                var Files = _catalog.GetAvailableFiles(Requests);
                foreach (var File in Files)
                {
                    FileList FL = new FileList{
                        FileName = File.FileName,
                        Description = File.Description,
                        Title = File.Title
                    };
                    ReturnArray.Add(FL);
                }
                return ReturnArray;

            }
            catch (Exception Exception)
            {
                EventLogging.WriteLog(Exception);
                throw;
            }
        }

        [DispId(2)]
        public ComArrayList GetAvailableFiles(string XMLParameters)
        {
            try { 
                //Deserialize XMLPArameters to object
                XmlSerializer RequestSerializer = new XmlSerializer(typeof(LibrarianFileRequests));
                StringReader Reader = new StringReader(XMLParameters);
                LibrarianFileRequests Requests = null;
                try
                {
                    Requests = (LibrarianFileRequests)RequestSerializer.Deserialize(Reader);
                }
                catch (Exception Exception)
                {
                    // The serializer's exception is kept as InnerException under a fixed message,
                    // and the outer catch then logs the wrapper and rethrows it.
                    throw new Exception("Request XML is not valid.", Exception);
                }

                return GetAvailableFiles(Requests);
            }
            catch (Exception Exception)
            {
                EventLogging.WriteLog(Exception);
                throw;
            }
        }

        /// <summary>
        /// Serializes the GetEmptyXML template into a string that can be filled in and passed back
        /// to GetFile or GetAvailableFiles.
        /// </summary>
        public string GetBlankXML()
        {
            LibrarianFileRequests FileList = GetEmptyXML();

            XmlSerializer ItemSerializer = new XmlSerializer(typeof(LibrarianFileRequests));
            var sb = new StringBuilder();
            // A StringWriter reports UTF-16, so the XML declaration names utf-16 regardless of the
            // culture passed here.
            var writer = new StringWriter(sb, CultureInfo.InstalledUICulture);
            ItemSerializer.Serialize(writer, FileList);
            
            return sb.ToString();
        }

        /// <summary>
        /// Every string is set to empty rather than left null, because XmlSerializer omits null
        /// string elements; this way every element appears in the template. RequiresLogin defaults
        /// to true.
        /// </summary>
        public LibrarianFileRequests GetEmptyXML()
        {
            LibrarianFileRequests Requests = new LibrarianFileRequests();
            Requests.Builder = "";

                LibrarianFileRequest Request = new LibrarianFileRequest();
                Request.Brand = "";
                Request.Destination = "";
                Request.FileType = "";
                Request.Model = "";
                Request.PreviousVersion = "";
                Request.ShellExecute = "";
                Request.Size = "";
                Request.Source = "";
                Request.Voltage = "";
                Request.Frequency = "";
                Request.ControllerType = "";
                Request.RequiresLogin = true;

            Requests.LibrarianFileRequest = new LibrarianFileRequest[] {Request};

            return Requests;
        }


        /// <summary>
        /// When no catalog was ever created, as after the parameterless constructor with no
        /// BuilderID, only finalization is suppressed.
        /// </summary>
        public void Dispose()
        {
            if (_catalog != null)
            {
                _catalog.Dispose();
            }
            GC.SuppressFinalize(this);
        }
    }
}
