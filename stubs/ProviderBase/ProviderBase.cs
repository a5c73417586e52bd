// Stand-in for the engine's managed provider base: ManagedBase implements IProvProvider and hands
// each request to the public method whose ProviderMethodAttribute names the request's procedure
// (context/executeContext/@procedure) and the handler type (Execute or Rollback).
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MPFProviderLib;
using MSXML2;

namespace Microsoft.Provisioning.ProviderBase
{
    public enum ProviderHandlerType
    {
        Execute,
        Rollback
    }

    public enum ProviderAccessType
    {
        AnyThread,
        ReadWrite
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ProviderMethodAttribute : Attribute
    {
        public ProviderMethodAttribute(string procedure, ProviderHandlerType type)
        {
            Procedure = procedure;
            HandlerType = type;
        }

        public string Procedure { get; }
        public ProviderHandlerType HandlerType { get; }
        public string Description { get; set; }
        public ProviderAccessType AccessType { get; set; }
    }

    public class ManagedBase : IProvProvider
    {
        public ManagedBase() { }

        /// <summary>The helper handed to ActivateProvider; it keeps the current step's rollback data.</summary>
        public IProvHelper ProviderHelper { get; private set; }

        public void ActivateProvider(IProvHelper helper) { ProviderHelper = helper; }
        public void DeactivateProvider() { ProviderHelper = null; }
        public void ProcessRequest(IXMLDOMNode node) { Dispatch(node, ProviderHandlerType.Execute); }
        public void PrepareRequest(IXMLDOMNode node) { }
        public void CommitRequest(IXMLDOMNode node) { }
        public void RollbackRequest(IXMLDOMNode node) { Dispatch(node, ProviderHandlerType.Rollback); }

        private void Dispatch(IXMLDOMNode node, ProviderHandlerType type)
        {
            IXMLDOMNode procedureNode = node.selectSingleNode("context/executeContext/@procedure");
            if (procedureNode == null)
                throw new ArgumentException("The request names no procedure (context/executeContext/@procedure)");
            string procedure = procedureNode.text;
            bool known = false;
            foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                foreach (ProviderMethodAttribute attribute in method.GetCustomAttributes(typeof(ProviderMethodAttribute), true))
                {
                    if (attribute.Procedure != procedure) continue;
                    known = true;
                    if (attribute.HandlerType != type) continue;
                    try
                    {
                        method.Invoke(this, new object[] { node });
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    return;
                }
            }
            // A procedure without a Rollback handler has nothing to undo.
            if (!known || type == ProviderHandlerType.Execute)
                throw new NotSupportedException("Procedure '" + procedure + "' has no " + type + " handler in " + GetType().FullName);
        }
    }
}
