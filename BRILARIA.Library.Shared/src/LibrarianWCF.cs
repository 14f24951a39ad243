/*
 * Abstract base for the Librarian WCF service; subclasses supply the user-configuration, HVAC
 * login and tool-request operations.
 */
namespace BRILARIA.Library.Shared {
    using System.ServiceModel;
    using BRILARIA.Library.Shared.XMLSerials;
    /// <summary>
    /// One service instance serves every call, and single concurrency lets only one call run on it
    /// at a time.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, MaxItemsInObjectGraph = int.MaxValue, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public abstract class LibrarianWCF : ILibrarianWCF {
        public abstract LibrarianUserConfig GetUserConfiguration();
        public abstract bool SetUserConfiguration(LibrarianUserConfig NewUserConfig);
        public abstract HVACLoginStatus UpdateHVACLogin(WebUser NewUserInfo);
        public abstract void GetNewTool(string ToolName);
    }
}
