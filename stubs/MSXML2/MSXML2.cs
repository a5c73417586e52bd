// Stand-in for the COM XML DOM (MSXML2) that the provider plug-ins use: the interfaces and the
// document class they call, written over System.Xml. Element nodes come back as IXMLDOMElement,
// selectSingleNode gives null when nothing matches, and loadXML reports bad XML by returning false.
using System.Collections;
using System.Xml;

namespace MSXML2
{
    /// <summary>
    /// Only four node types are named here. Any other type that nodeType reads, such as a comment
    /// or the document itself, comes back as an unnamed value of this enum, whereas MSXML names all
    /// of them.
    /// </summary>
    public enum DOMNodeType
    {
        NODE_ELEMENT = 1,
        NODE_ATTRIBUTE = 2,
        NODE_TEXT = 3,
        NODE_CDATA_SECTION = 4
    }

    public interface IXMLDOMNode
    {
        string nodeName { get; }
        DOMNodeType nodeType { get; }
        object nodeValue { get; set; }
        string text { get; set; }
        string xml { get; }
        IXMLDOMDocument ownerDocument { get; }
        IXMLDOMNode firstChild { get; }
        IXMLDOMNode nextSibling { get; }
        IXMLDOMNodeList childNodes { get; }
        IXMLDOMNamedNodeMap attributes { get; }
        IXMLDOMNode appendChild(IXMLDOMNode newChild);
        IXMLDOMNode removeChild(IXMLDOMNode childNode);
        IXMLDOMNode selectSingleNode(string queryString);
        IXMLDOMNodeList selectNodes(string queryString);
    }

    public interface IXMLDOMElement : IXMLDOMNode
    {
        object getAttribute(string name);
        void setAttribute(string name, object value);
    }

    public interface IXMLDOMDocument : IXMLDOMNode
    {
        IXMLDOMElement documentElement { get; }
        bool resolveExternals { get; set; }
        /// <summary>
        /// A failed load leaves no reason to read, because there is no parseError here, unlike
        /// MSXML, whose document reports the error's reason and position through parseError.
        /// </summary>
        bool loadXML(string bstrXML);
        IXMLDOMElement createElement(string tagName);
        IXMLDOMNode createTextNode(string data);
        IXMLDOMNode createCDATASection(string data);
    }

    public interface DOMDocument : IXMLDOMDocument
    {
    }

    /// <summary>
    /// Besides its length, this list can only be enumerated: there is no item() or nextNode() as in
    /// MSXML's node list.
    /// </summary>
    public interface IXMLDOMNodeList : IEnumerable
    {
        int length { get; }
    }

    public interface IXMLDOMNamedNodeMap
    {
        int length { get; }
        IXMLDOMNode get_item(int index);
    }

    /// <summary>A DOM node over a System.Xml node.</summary>
    public class XMLDOMNode : IXMLDOMNode
    {
        internal XmlNode Node;

        internal XMLDOMNode(XmlNode node) { Node = node; }

        internal static IXMLDOMNode Wrap(XmlNode node)
        {
            if (node == null) return null;
            if (node is XmlDocument) return new DOMDocumentClass((XmlDocument)node);
            if (node is XmlElement) return new XMLDOMElement((XmlElement)node);
            return new XMLDOMNode(node);
        }

        internal static XmlNode Unwrap(IXMLDOMNode node) { return node == null ? null : ((XMLDOMNode)node).Node; }

        public string nodeName { get { return Node.Name; } }
        public DOMNodeType nodeType { get { return (DOMNodeType)(int)Node.NodeType; } }
        public object nodeValue { get { return Node.Value; } set { Node.Value = value == null ? null : value.ToString(); } }
        public string text { get { return Node.InnerText; } set { Node.InnerText = value; } }
        public string xml { get { return Node.OuterXml; } }
        public IXMLDOMDocument ownerDocument { get { return (IXMLDOMDocument)Wrap(Node.OwnerDocument); } }
        public IXMLDOMNode firstChild { get { return Wrap(Node.FirstChild); } }
        public IXMLDOMNode nextSibling { get { return Wrap(Node.NextSibling); } }
        public IXMLDOMNodeList childNodes { get { return new XMLDOMNodeList(Node.ChildNodes); } }
        public IXMLDOMNamedNodeMap attributes { get { return Node.Attributes == null ? null : new XMLDOMNamedNodeMap(Node.Attributes); } }

        public IXMLDOMNode appendChild(IXMLDOMNode newChild)
        {
            // An element made by a prefixed name (createElement("rs:data")) takes the namespace that its new parent declares for the prefix.
            XmlElement e = Unwrap(newChild) as XmlElement;
            string ns = e != null && e.Prefix != "" && e.NamespaceURI == "" && !e.HasAttributes && !e.HasChildNodes ? Node.GetNamespaceOfPrefix(e.Prefix) : "";
            if (ns != "") ((XMLDOMNode)newChild).Node = e.OwnerDocument.CreateElement(e.Prefix, e.LocalName, ns);
            Node.AppendChild(Unwrap(newChild)); return newChild;
        }
        public IXMLDOMNode removeChild(IXMLDOMNode childNode) { Node.RemoveChild(Unwrap(childNode)); return childNode; }
        /// <summary>
        /// A prefixed name in the query makes System.Xml throw, since no namespace manager is
        /// passed. MSXML instead resolves such prefixes from its SelectionNamespaces property,
        /// which this stub lacks; the same holds for selectNodes.
        /// </summary>
        public IXMLDOMNode selectSingleNode(string queryString) { return Wrap(Node.SelectSingleNode(queryString)); }
        public IXMLDOMNodeList selectNodes(string queryString) { return new XMLDOMNodeList(Node.SelectNodes(queryString)); }
    }

    public class XMLDOMElement : XMLDOMNode, IXMLDOMElement
    {
        internal XMLDOMElement(XmlElement element) : base(element) { }

        public object getAttribute(string name)
        {
            XmlElement element = (XmlElement)Node;
            return element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        public void setAttribute(string name, object value)
        {
            ((XmlElement)Node).SetAttribute(name, value == null ? "" : value.ToString());
        }
    }

    public class DOMDocumentClass : XMLDOMNode, DOMDocument
    {
        private bool resolve = true;

        public DOMDocumentClass() : this(new XmlDocument()) { }

        internal DOMDocumentClass(XmlDocument document) : base(document) { }

        private XmlDocument Document { get { return (XmlDocument)Node; } }

        public IXMLDOMElement documentElement { get { return (IXMLDOMElement)Wrap(Document.DocumentElement); } }

        public bool resolveExternals
        {
            get { return resolve; }
            set { resolve = value; Document.XmlResolver = value ? new XmlUrlResolver() : null; }
        }

        public bool loadXML(string bstrXML)
        {
            try
            {
                Document.LoadXml(bstrXML ?? "");
                return true;
            }
            catch (XmlException)
            {
                Document.RemoveAll();
                return false;
            }
        }

        public IXMLDOMElement createElement(string tagName) { return (IXMLDOMElement)Wrap(Document.CreateElement(tagName)); }
        public IXMLDOMNode createTextNode(string data) { return Wrap(Document.CreateTextNode(data)); }
        public IXMLDOMNode createCDATASection(string data) { return Wrap(Document.CreateCDataSection(data)); }
    }

    internal class XMLDOMNodeList : IXMLDOMNodeList
    {
        private readonly XmlNodeList list;

        internal XMLDOMNodeList(XmlNodeList list) { this.list = list; }

        public int length { get { return list.Count; } }

        public IEnumerator GetEnumerator()
        {
            foreach (XmlNode node in list) yield return XMLDOMNode.Wrap(node);
        }
    }

    internal class XMLDOMNamedNodeMap : IXMLDOMNamedNodeMap
    {
        private readonly XmlAttributeCollection map;

        internal XMLDOMNamedNodeMap(XmlAttributeCollection map) { this.map = map; }

        public int length { get { return map.Count; } }
        /// <summary>
        /// An index out of range throws from the System.Xml attribute collection, while MSXML's
        /// item gives null.
        /// </summary>
        public IXMLDOMNode get_item(int index) { return XMLDOMNode.Wrap(map[index]); }
    }
}
