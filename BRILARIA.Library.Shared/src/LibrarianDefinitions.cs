using System;

namespace BRILARIA.Library.Shared
{
    // IMPORTANT NOTE ABOUT ENUMS:
    // Enums should ALWAYS have NEW values entered at the bottom of the list.
    // Otherwise, if the Enum is saved to UserConfig, the data will be incorrect.
    // Never remove or change values in an Enum.

    #region Enums

    [Flags]
    public enum CatalogStatuses
    {
        None = 0,
        LoggingIn = 1,
        RequiresLogin = 2,
        DownloadingFiles = 3,
        Idle = 4,
        FilesReady = 5,
        StartingUp = 6,
    }

    public enum HVACLoginStatus
    {
        // This value means the user has not logged in to HVAC Service.
        //
        NotLoggedIn = 0,

        // This value means the user has logged in to HVAC Service and there were no errors.
        //
        LoggedIn = 1,

        // This value means the user needs to log in to HVAC Service.
        //
        NeedsLogin = 2,

        // This value means the HVAC Service password has expired.
        //
        ExpiredPassword = 3,

        // This value means the user is locked out of HVAC Service.
        //
        AccountLocked = 4,

        // This value means the user session with HVAC Service timed out.
        //
        Timeout = 5,

        // This value means there is a proxy problem and User must add Librarian.exe to exceptions list.
        //
        ProxyError = 6,
    }

    public enum ComponentStatus
    {
        Current = 0,
        Pending_Download = 1,
        Requires_Login = 2,
        Downloading = 3,
        Pending_Installation = 4,
        Installing = 5,
        Not_Installed = 6,
        Update_Not_Found = 7,
        // The direction a user chose for a tool.
        Install = 8,
        Upgrade = 9,
        UpdateSelf = 10,
        Uninstall = 11,
    }

    [Flags]
    public enum FileClassification
    {
        Document = 0,
        Installation = 1,
        Patch = 2,
    }

    [Flags]
    public enum ConnectionStates
    {
        InternetConnectionModem = 1,
        InternetConnectionLan = 2,
        InternetConnectionProxy = 4,
        InternetRasInstalled = 16,
        InternetConnectionOffline = 32,
        InternetConnectionConfigured = 64
    }

    /// <summary>
    /// Values that indicate a boolean value as an integer where -1 is True and 0 is False.
    /// </summary>
    public enum TrueFalseAsInt
    {
        True = -1,
        False = 0
    }

    #endregion Enums
}
