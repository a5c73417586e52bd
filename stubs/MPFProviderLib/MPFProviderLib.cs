// Stand-in for the provisioning engine's provider contract (COM): the interface a provider
// implements and the helper the engine hands it, which keeps a step's rollback data.
using MSXML2;

namespace MPFProviderLib
{
    public interface IProvHelper
    {
        void SetRollbackData(string name, object value);
        object GetRollbackData(string name);
    }

    public interface IProvProvider
    {
        void ActivateProvider(IProvHelper helper);
        void DeactivateProvider();
        void ProcessRequest(IXMLDOMNode node);
        void PrepareRequest(IXMLDOMNode node);
        void CommitRequest(IXMLDOMNode node);
        void RollbackRequest(IXMLDOMNode node);
    }
}
