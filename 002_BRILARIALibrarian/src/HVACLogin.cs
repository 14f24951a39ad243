using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using BRILARIA.Library.Shared;

namespace BRILARIA.Librarian
{
    /// <summary>
    /// The HVAC Partners log-on. The session's cookies go with downloads that need a login. The
    /// log-on address is the HVACLogin setting.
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
                LogOff();
                return LogOn();
            }
        }

        public static HVACLoginStatus LogOn()
        {
            lock (_loginLock)
            {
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
