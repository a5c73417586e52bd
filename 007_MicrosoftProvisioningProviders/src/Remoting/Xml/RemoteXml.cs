/*
 * Maps operation data between XML elements and typed wrapper objects, and produces XDR schema text
 * that describes them. An XmlDataTypeBase subclass builds its item wrappers (TextElement and
 * TextElementCollection variants) by passing itself, so each wrapper registers in the container.
 * Read and Write then walk the wrappers in registration order against an executeData element. Each
 * item's Options value decides whether a missing element throws, is left alone or is created on
 * write, and dirty flags keep unchanged values from overwriting existing XML.
 * RemotedGetSchemaBase, a MarshalByRefObject exposing IDictionary, finds a data class by name
 * among the loaded assemblies and returns its ToSchema text.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;

namespace Microsoft.Provisioning.Providers.Remoting.Xml
{
    //--------------------------------------------------
    public class RemotedGetSchemaBase : System.MarshalByRefObject, IDictionary
    {
        /// <summary>
        /// Only the getter does work. The key is a class name in this namespace, tried as an
        /// assembly-qualified name against each assembly in the current AppDomain until
        /// Type.GetType resolves it. For key "DeleteSite_Data", a new DeleteSite_Data is created
        /// and its schema string returned; an unknown name returns null. The class needs a public
        /// parameterless constructor, and a resolved type not derived from XmlDataTypeBase makes
        /// the cast throw InvalidCastException.
        /// </summary>
        public object this [object key]
        {
            get 
            {
                AppDomain domain = AppDomain.CurrentDomain;
                Assembly[] assemblies = domain.GetAssemblies();

                Type dataClass = null;

                string typeName = "Microsoft.Provisioning.Providers.Remoting.Xml." + key.ToString() + ",";
                foreach ( Assembly a in assemblies )
                {
                    // a.GetName() is an AssemblyName, so the concatenation appends its full
                    // display name after the comma.
                    string fullName = typeName + a.GetName();
                    dataClass = Type.GetType( fullName );
                    if ( dataClass != null ) break;
                }

                if ( dataClass == null ) return null;

                XmlDataTypeBase dataType = (XmlDataTypeBase)System.Activator.CreateInstance( dataClass );
                if ( dataType != null )
                {
                    return dataType.ToSchema();
                }
                else
                {
                    return null;
                }
            }

            set 
            {}
        }
        public bool IsReadOnly
        {
            get{return false;}
        }
        public IDictionaryEnumerator GetEnumerator()
        {
            return null;
        }
        public void Remove( Object key ) 
        {}
        public bool Contains( Object key )
        {
            return false;
        }
        public void Clear()
        {}
        public ICollection Values
        {
            get{return null;}
        }
        public void Add( Object key, Object value )
        {}
        public ICollection Keys
        {
            get{return null;}
        }
        public bool IsFixedSize
        {
            get{return false;}
        }
        public bool IsSynchronized
        {
            get{return false;}
        }
        public int Count
        {
            get{return 0;}
        }
        public void CopyTo( Array array, int index )
        {}
        public object SyncRoot
        {
            get{return null;}
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return null;
        }
    }

    //------------------------------------------------------------------

    // wrapper for XML variant data
    public abstract class XmlDataItem
    {
        public readonly string Name;
        /// <summary>
        /// Registering here means the order in which a container creates its items is the order
        /// Read and Write visit them. parent must not be null, or the Add call throws.
        /// </summary>
        public XmlDataItem( XmlDataTypeBase parent, string name )
        {
            Name = name;
            parent.Add( this );
        }
        public abstract void Read( XmlElement parent );
        public abstract void Write( XmlElement parent );
        /// <summary>
        /// Appends ElementType declarations to b. dups holds names already declared, so a name
        /// shared by several items is emitted once.
        /// </summary>
        public abstract void AddSchemaTypes( StringBuilder b, StringCollection dups );
        public abstract Options Option { get; }
        /// <summary>
        /// ToSchema sends items reporting false to a separate duplicate list and leaves them out of
        /// the executeData content model; every item type shown here keeps true.
        /// </summary>
        public virtual bool IsElement
        {
            get{ return true; }
        }

    }

    public abstract class StringCollectionValue : XmlDataItem
    {
        protected StringCollection value = null;
        private bool isDirty = false;

        public StringCollectionValue( XmlDataTypeBase parent, string name ) 
            : base( parent, name ) {}
        public StringCollection Value
        {
            get
            {
                // Returns a fresh copy, so editing it changes neither the stored value nor the
                // dirty flag; a null stored value yields an empty collection.
                StringCollection v = new StringCollection();
                if ( value != null ) foreach( string s in value ) v.Add( s );
                return v;
            }
            set
            {
                // Stores the given reference and marks dirty even when the contents are the same
                // as before.
                this.value = value;
                isDirty = true;
            }
        }
        public bool IsDirty{ get{ return isDirty; } }
    }

    public abstract class StringValue : XmlDataItem
    {
        protected string value = null;
        private bool isDirty = false;

        public StringValue( XmlDataTypeBase parent, string name ) 
            : base( parent, name ) {}
        public string Value
        {
            get{ return value; }
            set 
            { 
                // Marks dirty only on an actual change. Read assigns the field directly, so loaded
                // values start clean.
                if ( value != this.value ) 
                {
                    this.value = value;
                    isDirty = true;
                }
            }
        }
        public bool BoolValue
        {
            // Only the exact text "1" reads as true; null, "0" and "true" all read as false. The
            // setter stores "1" or "0".
            get{ return value == "1"; }
            set 
            {
                string s = "0";
                if ( value ) s = "1";
                if ( s != this.value )
                {
                    this.value = s;
                    isDirty = true;
                }
            }
        }
        public int IntValue
        {
            // Convert.ToInt32 returns 0 for a null value and throws FormatException for
            // non-numeric text. The setter stores the number as text, for example 42 becomes "42".
            get{ return Convert.ToInt32(value); }
            set
            {
                string s = value.ToString();
                if ( s != this.value )
                {
                    this.value = s;
                    isDirty = true;
                }
            }
        }
        public string SafeValue
        {
            get
            {
                return value == null ? string.Empty : value;
            }
        }
        public bool IsDirty{ get{ return isDirty; } }
    }

    public class TextElement : StringValue
    {
        public override Options Option
        {
            get{ return Options.Required; }
        }
        public TextElement( XmlDataTypeBase parent, string name ) 
            : base( parent, name ) {}

        /// <summary>
        /// SelectSingleNode(Name) finds the first direct child with that name in no namespace, and
        /// its InnerText replaces value. When the child is absent, Required throws, while Optional
        /// and OutputOnly keep whatever value was held before.
        /// </summary>
        public override void Read( XmlElement parent )
        {
            XmlElement child = (XmlElement)parent.SelectSingleNode( Name );
            if ( child != null )
            {
                value = child.InnerText;
                return;
            }
            if ( Option == Options.Required ) Xml.ThrowMissingNode( parent, Name );
        }
        /// <summary>
        /// An existing element is rewritten only when the value is dirty. A missing one throws for
        /// Required, is always created for OutputOnly, and is created for Optional only when dirty;
        /// otherwise nothing is written. A null value is written as empty text.
        /// </summary>
        public override void Write( XmlElement parent )
        {
            XmlElement child = (XmlElement)parent.SelectSingleNode( Name );
            if ( child != null )
            {
                if ( ! IsDirty ) return;
            }
            else
            {
                if ( Option == Options.Required ) Xml.ThrowMissingNode( parent, Name );
                if ( Option == Options.OutputOnly  ||  IsDirty )
                {
                    child = Xml.CreateChildElement( parent, Name );
                }
            }
            if ( child == null ) return;
            child.InnerText = SafeValue;
        }
        /// <summary>
        /// For Name "site", appends a line declaring ElementType site as closed and textOnly,
        /// unless dups already holds site.
        /// </summary>
        public override void AddSchemaTypes( StringBuilder b, StringCollection dups  )
        {
            if ( dups.Contains( Name ) ) return;
            dups.Add( Name );

            b.Append( "            <ElementType name=\"" );
            b.Append( Name );
            b.Append( "\" model=\"closed\" content=\"textOnly\"/>\r\n" );
        }
    }

    public class OptionalTextElement : TextElement
    {
        public override Options Option
        {
            get{ return Options.Optional; }
        }
        public OptionalTextElement( XmlDataTypeBase parent, string name ) 
            : base( parent, name ) {}
    }

    public class OutputOnlyTextElement : TextElement
    {
        public override Options Option
        {
            get{ return Options.OutputOnly; }
        }
        public OutputOnlyTextElement( XmlDataTypeBase parent, string name ) 
            : base( parent, name ) {}
    }


    
    // wrapper for XML collection data
    public class TextElementCollection : StringCollectionValue
    {
        public readonly string SubName;
        public override Options Option
        {
            get{ return Options.Required; }
        }

        public TextElementCollection
            (   XmlDataTypeBase parent, // required
                string name,            // tag for collection
                string subName )        // tag for collection elements
            : base( parent, name )
        {
            SubName = subName;
        }
        /// <summary>
        /// Replaces value with a new collection holding the InnerText of each SubName child, in
        /// document order. An existing element with no such children gives an empty collection, not
        /// null. A missing container throws only for Required.
        /// </summary>
        public override void Read( XmlElement parent )
        {
            XmlElement child = (XmlElement)parent.SelectSingleNode( Name );
            if ( child != null )
            {
                value = new StringCollection();

                XmlNodeList subElems = child.SelectNodes( SubName );
                foreach ( XmlNode subElem in subElems )
                {
                    value.Add( subElem.InnerText );
                }
            }
            else if ( Option == Options.Required ) Xml.ThrowMissingNode( parent, Name );
        }
        public override void Write( XmlElement parent )
        {
            XmlElement child = (XmlElement)parent.SelectSingleNode( Name );
            if ( child != null )
            {
                if ( ! IsDirty ) return;
            }
            else
            {
                if ( Option == Options.Required ) Xml.ThrowMissingNode( parent, Name );
                if ( Option == Options.OutputOnly  ||  IsDirty )
                {
                    child = Xml.CreateChildElement( parent, Name );
                }
            }
            if ( child == null ) return;

            // RemoveAll drops every existing child and attribute of the container before it is
            // rebuilt, so the written list matches value exactly; a null value leaves the
            // container empty.
            child.RemoveAll();
            if ( value != null )
            {
                foreach( string s in value )
                {
                    XmlElement subElem = Xml.CreateChildElement( child, SubName );
                    subElem.InnerText = s;
                }
            }
        }

        /// <summary>
        /// For Name "sites" and SubName "site", emits a textOnly declaration for site (unless
        /// already declared), then an eltOnly declaration for sites allowing zero or more site
        /// elements. Returning early on a duplicate Name also skips the SubName declaration.
        /// </summary>
        public override void AddSchemaTypes( StringBuilder b, StringCollection dups  )
        {
            if ( dups.Contains( Name ) ) return;
            dups.Add( Name );

            if ( ! dups.Contains( SubName ) )
            {
                dups.Add( SubName );

                b.Append( "            <ElementType name=\"" );
                b.Append( SubName );
                b.Append( "\" model=\"closed\" content=\"textOnly\"/>\r\n" );
            }

            b.Append( "            <ElementType name=\"" );
            b.Append( Name );
            b.Append( "\" model=\"closed\" content=\"eltOnly\">\r\n" );

            b.Append( "                <element type=\"" );
            b.Append( SubName );
            b.Append( "\" minOccurs=\"0\" maxOccurs=\"*\"/>\r\n" );

            b.Append( "            </ElementType>\r\n" );
        }
    }

    public class OptionalTextElementCollection : TextElementCollection
    {
        public OptionalTextElementCollection
            (   XmlDataTypeBase parent, // required
                string name,            // tag for collection
                string subName )        // tag for collection elements
            : base( parent, name, subName ) {}
        public override Options Option
        {
            get{ return Options.Optional; }
        }
    }

    public class OutputOnlyTextElementCollection : TextElementCollection
    {
        public OutputOnlyTextElementCollection
            (   XmlDataTypeBase parent, // required
                string name,            // tag for collection
                string subName )        // tag for collection elements
            : base( parent, name, subName ) {}
        public override Options Option
        {
            get{ return Options.OutputOnly; }
        }
    }

    public class Xml
    {
        /// <summary>
        /// Builds a slash path by walking ParentNode upward and stops at the first node named
        /// executeData, so a list element under it gives "executeData/list". The node must be
        /// executeData or lie beneath one, because otherwise the walk passes the document node to a
        /// null parent.
        /// </summary>
        public static string XPath( XmlNode elem )
        {
            if ( elem.Name == "executeData" ) return elem.Name;
            return XPath( elem.ParentNode ) + "/" + elem.Name;
        }
        public static void ThrowMissingNode( XmlNode parent, string name )
        {
            // With parent executeData and name "site", the message ends "executeData/site".
            throw new Exception( "Missing required node: " +  XPath( parent ) + "/" + name );
        }
        public static XmlElement CreateChildElement( XmlElement parent, string name )
        {
                // The child is created in the parent's owner document with no namespace and
                // appended after any existing children.
                XmlElement child = parent.OwnerDocument.CreateElement( name );
                parent.AppendChild( child );
            return child;
        }
    }


    // the base type for all XML data
    public class XmlDataTypeBase  
    {
        /// <summary>
        /// Holds the registered items. It doubles when full (1, 2, 4, 8...), and count tracks how
        /// many slots are in use.
        /// </summary>
        private XmlDataItem[] children = new XmlDataItem[1];  // temporary value
        private int count = 0;

        /// <summary>
        /// No duplicate check is made; registering the same item twice makes Read and Write visit
        /// it twice.
        /// </summary>
        public void Add( XmlDataItem child )
        {
            if ( count == children.GetLength(0) )
            {
                XmlDataItem[] a = new XmlDataItem[ count*2 ];
                children.CopyTo( a, 0 );
                children = a;
            }
            children[count] = child;
            count++;
        }

        public void Read( XmlElement parent )
        {
            // A missing Required element throws and stops the loop, leaving items earlier in the
            // order already read.
            for ( int i = 0;  i < count;  i++ ) children[i].Read( parent );
        }
        public void Write( XmlElement parent )
        {
            for ( int i = 0;  i < count;  i++ ) children[i].Write( parent );
        }
        /// <summary>
        /// Works from the public instance fields found by reflection rather than from the
        /// registered array, so only items held in public fields appear in the schema. The first
        /// pass emits type declarations, keeping element names and non-element names in separate
        /// duplicate lists. The second pass lists each element item in the executeData model with
        /// minOccurs 1 for Required, 0 otherwise, and maxOccurs 1.
        /// </summary>
        public string ToSchema()
        {
            StringBuilder b = new StringBuilder();

            // descend through the children
            Type type = GetType();
            FieldInfo[] fields = type.GetFields( BindingFlags.Instance | BindingFlags.Public );

            // Build XDR-specific schema attributes
            StringCollection elemDups = new StringCollection();
            StringCollection attrDups = new StringCollection();
            foreach ( FieldInfo f in fields )
            {
                // Every public instance field must hold an XmlDataItem or null, since any other
                // type makes this cast throw.
                XmlDataItem dataItem = (XmlDataItem)f.GetValue( this );
                if ( dataItem != null ) 
                {
                    if ( dataItem.IsElement ) 
                    {
                        dataItem.AddSchemaTypes( b, elemDups );
                    }
                    else 
                    {
                        dataItem.AddSchemaTypes( b, attrDups );
                    }
                }
            }

            // build the schema element now
            b.Append( "            <ElementType name=\"executeData\" model=\"closed\" content=\"eltOnly\" order=\"many\">\r\n" );
            foreach ( FieldInfo f in fields )
            {
                XmlDataItem dataItem = (XmlDataItem)f.GetValue( this );
                if ( dataItem != null  &&  dataItem.IsElement ) 
                {
                    b.Append( "                <element type=\"" );
                    b.Append( dataItem.Name );
                    b.Append( "\" minOccurs=\"" );
                    if ( dataItem.Option == Options.Required )
                    {
                        b.Append( "1" );
                    }
                    else
                    {
                        b.Append( "0" );
                    }
                    b.Append( "\" maxOccurs=\"1\"/>\r\n" );
                }
            }
            b.Append( "            </ElementType>\r\n" );

            return b.ToString();
        }
    }
}
