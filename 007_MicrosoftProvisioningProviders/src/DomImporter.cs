/*
 * Replaces the contents of the executeData element under an MSXML node with a copy of the
 * executeData element parsed from an XML string. ImportExecuteData parses the string, finds both
 * executeData elements, empties the target and calls CopyElementContents. CopyElementContents then
 * recursively copies attributes, text, CDATA and child elements into the target's document. Any
 * missing input, parse failure or absent executeData makes it return without changing the node.
 */
namespace Microsoft.Provisioning.Providers
{
	using System.Collections;
	using System.Web.Services;

    using MSXML2;

    using IDictionary = System.Collections.IDictionary;
    using Microsoft.Provisioning.Providers;

    //=================================================
	public class DomImporter
	{
		static public void ImportExecuteData( IXMLDOMNode node, string str )
		{
            if ( node == null || str == null || str == string.Empty ) return;

            DOMDocument refDoc = new DOMDocumentClass();

            // External DTDs and entities are not fetched while the string is parsed.
            refDoc.resolveExternals = false;
            if ( !refDoc.loadXML( str ) ) return;
            IXMLDOMElement parent = (IXMLDOMElement)node.selectSingleNode( "executeData" );
            IXMLDOMElement refDocEl = (IXMLDOMElement)refDoc.documentElement.selectSingleNode( "executeData" );

            // Both lookups are relative. The node needs a direct executeData child, and the parsed
            // string needs one directly under its root, so a string whose root is itself
            // executeData has nothing to copy.
            if ( parent == null || refDocEl == null ) return;

            // remove all child nodes of the parent
            IXMLDOMNode child = parent.firstChild;
            // Takes firstChild again after each removal, since a removed node's nextSibling no
            // longer links into parent.
            while ( child != null )
            {
                parent.removeChild( child );
                child = parent.firstChild;
            }

            CopyElementContents( refDocEl, parent );
		}

        // copies the attributes and contents of a source element into a destination element
        protected static void CopyElementContents( IXMLDOMElement src, IXMLDOMElement dest )
        {
            // Copies are created by the destination's own document, because nodes owned by the
            // parsed reference document cannot be appended here directly.
            IXMLDOMDocument doc = dest.ownerDocument;
            IXMLDOMNode child = src.firstChild;
            
            IXMLDOMNamedNodeMap srcAttributes = src.attributes;
            int srcLen = srcAttributes.length;
            for ( int i = 0; i < srcLen; i++ )
            {
                IXMLDOMNode srcAttr = srcAttributes.get_item( i );
                // Only the exact name xmlns is skipped; prefixed declarations such as xmlns:x are
                // copied as ordinary attributes.
                if ( srcAttr.nodeName != "xmlns" )
                    dest.setAttribute( srcAttr.nodeName, srcAttr.nodeValue );
            }


            while ( child != null )
            {
                switch ( child.nodeType )
                {
                    case DOMNodeType.NODE_TEXT:
                        dest.appendChild( doc.createTextNode( child.text ) );
                        break;

                    case DOMNodeType.NODE_CDATA_SECTION:
                        dest.appendChild( doc.createCDATASection( child.nodeValue.ToString() ) );
                        break;

                    case DOMNodeType.NODE_ELEMENT:
                        IXMLDOMElement childElem = (IXMLDOMElement)child;
                        IXMLDOMElement newChild = doc.createElement( childElem.nodeName );
                        dest.appendChild( newChild );
                        CopyElementContents( childElem, newChild );
                        break;


                    // Comments, processing instructions and every other node type are dropped from
                    // the copy.
                    default:
                        break;
                }

                child = child.nextSibling;
            }
        }
    }
}
