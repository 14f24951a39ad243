/*
 * Declares the WCF service contract for the librarian: reading and replacing the user
 * configuration, updating the HVAC login and getting back its status, and requesting a tool by
 * name.
 */
using System.ServiceModel;

namespace BRILARIA.Library.Shared
{
    [ServiceContract(Namespace = "http://localhost/LibrarianService")]
    public interface ILibrarianWCF
    {
        [OperationContract]
        BRILARIA.Library.Shared.XMLSerials.LibrarianUserConfig GetUserConfiguration();

        [OperationContract]
        bool SetUserConfiguration(BRILARIA.Library.Shared.XMLSerials.LibrarianUserConfig NewUserConfig);

        [OperationContract]
        HVACLoginStatus UpdateHVACLogin(WebUser NewUserInfo);

        [OperationContract]
        void GetNewTool(string ToolName);
    }
}
