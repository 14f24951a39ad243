using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using BRILARIA.Library.Shared;

namespace BRILARIA.Librarian
{
    /// <summary>
    /// The HVAC Partners log-on. The session's cookies go with downloads that need a login. The
    /// log-on address is the HVACLogin setting. The user name and password are saved, protected,
    /// in the configuration folder.
    /// </summary>
    public static class HVACLogin
    {
        private static string _userName;
        private static string _password;
        private static HVACLoginStatus _userStatus = HVACLoginStatus.NotLoggedIn;
        private static CookieContainer _cookies = new CookieContainer();
        private static readonly object _loginLock = new object();

        /// <summary>
        /// When false, a failed log-on is also shown to the user.
        /// </summary>
        public static bool Silent { get; set; }

        public static HVACLoginStatus UserStatus
        {
            get { return _userStatus; }
        }

        public static CookieContainer Cookies
        {
            get { return _cookies; }
        }

        /// <summary>
        /// Takes the new user name and password and logs on with them.
        /// </summary>
        public static HVACLoginStatus UpdateHVACLogin(WebUser NewUserInfo)
        {
            lock (_loginLock)
            {
                _userName = NewUserInfo.UserName;
                _password = NewUserInfo.Password;
                Save();
                LogOff();
                return LogOn();
            }
        }

        public static HVACLoginStatus LogOn()
        {
            lock (_loginLock)
            {
                if ((string.IsNullOrEmpty(_userName) || string.IsNullOrEmpty(_password)) && UserConfig.Serial.HasHVACLogin)
                {
                    Load();
                }
                if (string.IsNullOrEmpty(_userName) || string.IsNullOrEmpty(_password))
                {
                    _userStatus = HVACLoginStatus.NeedsLogin;
                }
                else
                {
                    _userStatus = Post();
                }

                EventLogging.WriteLog("HVAC Login Status: " + _userStatus);
                if (!Silent && _userStatus != HVACLoginStatus.LoggedIn)
                {
                    MessageBox.Show("HVAC Partners login failed: " + _userStatus + ".", "HVAC Partners", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return _userStatus;
            }
        }

        /// <summary>
        /// The saved log-on, so that the service after a restart and a builder's own process have
        /// it too. It is protected for this machine, not for one user, so both can read it.
        /// </summary>
        private static string SavedLogin
        {
            get { return Path.Combine(Paths.ConfigurationDirectory, "HVACLogin.dat"); }
        }

        private static void Save()
        {
            try
            {
                var plain = Encoding.UTF8.GetBytes(_userName + "\n" + _password);
                File.WriteAllBytes(SavedLogin, ProtectedData.Protect(plain, null, DataProtectionScope.LocalMachine));
            }
            catch (Exception ex)
            {
                EventLogging.WriteLog(ex);
            }
        }

        private static void Load()
        {
            try
            {
                if (File.Exists(SavedLogin))
                {
                    var login = Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(SavedLogin), null, DataProtectionScope.LocalMachine)).Split(new[] { '\n' }, 2);
                    _userName = login[0];
                    _password = login.Length > 1 ? login[1] : null;
                }
            }
            catch (Exception ex)
            {
                EventLogging.WriteLog(ex);
            }
        }

        public static void LogOff()
        {
            _cookies = new CookieContainer();
            _userStatus = HVACLoginStatus.NotLoggedIn;
        }

        /// <summary>
        /// Sends the user name and password as a form; the cookies the answer sets become the
        /// session. A refusal asks for a new login, no answer at all counts as a time-out.
        /// </summary>
        private static HVACLoginStatus Post()
        {
            var cookies = new CookieContainer();
            try
            {
                var address = DownloadFile.CheckProtocol(Configurations.Library.Single(x => x.Name == "HVACLogin").Value);
                var request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.CookieContainer = cookies;
                request.Timeout = 30000;
                var form = Encoding.UTF8.GetBytes("username=" + Uri.EscapeDataString(_userName) + "&password=" + Uri.EscapeDataString(_password));
                request.ContentLength = form.Length;
                using (Stream body = request.GetRequestStream())
                {
                    body.Write(form, 0, form.Length);
                }
                using (request.GetResponse())
                {
                    _cookies = cookies;
                    return HVACLoginStatus.LoggedIn;
                }
            }
            catch (WebException ex)
            {
                EventLogging.WriteLog(ex);
                using (var response = ex.Response as HttpWebResponse)
                {
                    if (response == null)
                        return HVACLoginStatus.Timeout;
                    if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                        return HVACLoginStatus.ProxyError;
                    return HVACLoginStatus.NeedsLogin;
                }
            }
            catch (Exception ex)
            {
                EventLogging.WriteLog(ex);
                return HVACLoginStatus.NeedsLogin;
            }
        }
    }
}
