namespace BRILARIA.Library.Shared {
    using System;

    /// <summary>
    /// The HVAC Partners user name and password, sent by the controller.
    /// </summary>
    [Serializable]
    public class WebUser {
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// True when both a user name and a password are given.
        /// </summary>
        public bool HasLogin {
            get { return !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password); }
        }
    }
}
