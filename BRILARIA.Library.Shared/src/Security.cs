using System;
using System.ServiceModel;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Diagnostics;

using BRILARIA.Library.Shared.Configuration;

namespace BRILARIA.Library.Shared
{
    /// <summary>
    /// Qualifies access token
    /// </summary>
    public enum SECURITY_IMPERSONATION_LEVEL
    {
        /// <summary>
        /// Numeric values match the Win32 SECURITY_IMPERSONATION_LEVEL enumeration, so they must
        /// not be renumbered.
        /// </summary>
        SecurityAnonymous = 0,
        SecurityIdentification = 1,
        SecurityImpersonation = 2,
        SecurityDelegation = 3
    }    

    /// <summary>
    /// The SID_AND_ATTRIBUTES structure represents a security identifier (SID)
    /// and its attributes. SIDs are used to uniquely identify users or groups.
    /// </summary>
    public struct SID_AND_ATTRIBUTES
    {
        /// <summary>
        /// Specifies a pointer to a SID structure.
        /// </summary>
        public IntPtr Sid;
        /// <summary>
        /// Specifies attributes of the SID. This value contains up to 32
        /// one-bit flags. Its meaning depends on the definition and use of the
        /// SID.
        /// </summary>
        public uint Attributes;
    }   

    /// <summary>
    /// The TOKEN_MANDATORY_LABEL structure specifies the mandatory integrity  
    /// label for the Process/Thread/Resource
    /// </summary>
    public struct TOKEN_MANDATORY_LABEL
    {

        public SID_AND_ATTRIBUTES Label;
    }

    public enum TOKEN_ELEVATION_TYPE
    {
        /// <summary>
        /// Starts at 1, so Full is 2 and Limited is 3, as in Win32; reordering members changes
        /// those values.
        /// </summary>
        TokenElevationTypeDefault = 1,
        TokenElevationTypeFull,
        TokenElevationTypeLimited
    }

    public struct TOKEN_ELEVATION
    {
        /// <summary>
        /// Nonzero when the token is elevated; a 32-bit field keeps the struct four bytes.
        /// </summary>
        public Int32 TokenIsElevated;
    }
}
