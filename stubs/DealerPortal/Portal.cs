// Stand-in for the dealer portal: its file server and the HVAC Partners sign-in. A small HTTP
// server on 127.0.0.1 that serves a folder, with byte ranges, and a sign-in at POST /login that
// accepts only the user name and password it was started with. Files under secure/ need the
// session cookie that sign-in sets (403 otherwise).
//   mono DealerPortal.exe PORT FOLDER USER PASSWORD
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace DealerPortal
{
    public class Portal : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root;
        private readonly string _user;
        private readonly string _password;
        private readonly HashSet<string> _sessions = new HashSet<string>();

        public Portal(int Port, string Root, string User, string Password)
        {
            _root = Path.GetFullPath(Root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            _user = User;
            _password = Password;
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        }

        public static void Main(string[] args)
        {
            var portal = new Portal(int.Parse(args[0]), args[1], args[2], args[3]);
            portal.Start();
            Console.WriteLine("Dealer portal stand-in serving " + args[1] + " on http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> " + context.Response.StatusCode);
                try { context.Response.Close(); } catch (Exception) { }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
            if (path == "login" && request.HttpMethod == "POST")
            {
                SignIn(request, response);
                return;
            }

            var file = Path.GetFullPath(Path.Combine(_root, path));
            if (!file.StartsWith(_root, StringComparison.Ordinal) || !File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }
            if (path.StartsWith("secure/", StringComparison.OrdinalIgnoreCase) && !SignedIn(request))
            {
                response.StatusCode = 403;
                return;
            }
            SendFile(file, request.Headers["Range"], response);
        }

        private void SignIn(HttpListenerRequest request, HttpListenerResponse response)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream))
            {
                body = reader.ReadToEnd();
            }
            var form = HttpUtility.ParseQueryString(body);
            if (form["username"] != _user || form["password"] != _password)
            {
                response.StatusCode = 401;
                return;
            }
            var session = Guid.NewGuid().ToString("N");
            lock (_sessions)
            {
                _sessions.Add(session);
            }
            response.AppendCookie(new Cookie("session", session, "/"));
        }

        private bool SignedIn(HttpListenerRequest request)
        {
            var cookie = request.Cookies["session"];
            lock (_sessions)
            {
                return cookie != null && _sessions.Contains(cookie.Value);
            }
        }

        /// <summary>
        /// Sends the whole file, or from the first byte of a "bytes=N-" range on; a range that starts
        /// past the end is refused with 416.
        /// </summary>
        private static void SendFile(string file, string range, HttpListenerResponse response)
        {
            var bytes = File.ReadAllBytes(file);
            long start = 0;
            var match = range == null ? null : Regex.Match(range, @"^bytes=(\d+)-$");
            if (match != null && match.Success)
            {
                start = long.Parse(match.Groups[1].Value);
                if (start >= bytes.Length && bytes.Length > 0)
                {
                    response.StatusCode = 416;
                    response.AddHeader("Content-Range", "bytes */" + bytes.Length);
                    return;
                }
                response.StatusCode = 206;
                response.AddHeader("Content-Range", "bytes " + start + "-" + (bytes.Length - 1) + "/" + bytes.Length);
            }
            response.ContentLength64 = bytes.Length - start;
            response.OutputStream.Write(bytes, (int)start, (int)(bytes.Length - start));
        }
    }
}
