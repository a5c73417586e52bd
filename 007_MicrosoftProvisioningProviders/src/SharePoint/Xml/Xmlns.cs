/*
 * Provides an XmlNamespaceManager that binds the prefix ns to a node's namespace, plus helpers for
 * SharePoint SOAP traffic. One pulls the errorstring text from a SoapException detail, and the
 * other gathers the inner XML of the nodes an XPath matches.
 */
using System;
using System.Xml;
using System.Web.Services.Protocols;

namespace Microsoft.Provisioning.Providers.SharePoint.Xml
{
    public class Xmlns : XmlNamespaceManager
    {
        public const string ns = "ns";
        public Xmlns( XmlNode node ) : base( node.OwnerDocument.NameTable )
        {
            // Queries must use the ns: prefix, for example ns:List, because unprefixed XPath names
            // match only elements in no namespace.
            AddNamespace( ns, node.NamespaceURI );
        }


        // returns the error string from a WSS SOAP Exception
        public static string CrackWssError( SoapException e )
        {
            XmlNode n = e.Detail;

            XmlNamespaceManager nsm = new XmlNamespaceManager( n.OwnerDocument.NameTable );
            nsm.AddNamespace( ns, "http://schemas.microsoft.com/sharepoint/soap/" );

            XmlNode child = e.Detail.SelectSingleNode( "ns:errorstring", nsm );
            // The detail must contain an errorstring element in the SharePoint SOAP namespace;
            // otherwise child is null here.
            return child.InnerXml;
        }

        // Collects name values from soap results
        public static StringCollectionEx CollectNames( string xPath, XmlNode node )
        {
            Xmlns nsm = new Xmlns( node );
            XmlNodeList spNodes = node.SelectNodes( xPath, nsm );

            StringCollectionEx sc = new StringCollectionEx();
            foreach( XmlNode spn in spNodes ) sc.Add( spn.InnerXml );
            return sc;
        }
    }
}
