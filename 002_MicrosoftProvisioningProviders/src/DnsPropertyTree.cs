using System;
using System.Diagnostics;
using System.Reflection;
using System.Xml ;
using System.Collections ;
using System.Xml.Schema;
using System.ComponentModel;

namespace Microsoft.Provisioning.Providers
{	
	/// <summary>
	/// A collection of properties and values backed by an XML dataset.
	/// </summary>
	public class DnsPropertyTree
	{
		#region Constructors

		/// <summary>
		/// The root element is always "properties" and every property sits beneath it. Clear is
		/// virtual, so a subclass override already runs here, during base construction.
		/// </summary>
		public DnsPropertyTree()
		{
            _xmlDocument = new XmlDocument();
            _xmlRootNode = _xmlDocument.AppendChild(_xmlDocument.CreateElement("properties"));
            Clear();
		}
		
		/// <summary>
		/// If the XML is null, empty or unparsable, the tree stays empty rather than throwing.
		/// </summary>
		public DnsPropertyTree(string PropertyTreeXML) : this()
		{
			this.Initialize(PropertyTreeXML) ;
		}
		#endregion

		protected XmlDocument _xmlDocument = null;
		protected XmlNode     _xmlRootNode = null;

        /// <summary>
        /// Add an element to the associated XML document 
        /// specified by the xi_strPropertyName.
        /// </summary>
        /// <param name="xi_strPropertyName">Property name of element to add.</param>
        /// <param name="xi_strPropertyValue">Property value of element to add.</param>
        /// <returns>Returns false on error; true on success.</returns>
        public virtual bool Add(string xi_strPropertyName,string xi_strPropertyValue)
        {
            bool PropertyAdded = false;
            if (xi_strPropertyName == null)
            {
                return PropertyAdded;
            }
            if (xi_strPropertyName.Equals(string.Empty))
            {
                return PropertyAdded;
            }
            if (xi_strPropertyValue == null)
            {
                return PropertyAdded;
            }
            if (_xmlRootNode == null)
            {
                return PropertyAdded;
            }

            // Each call appends a new element, for example <property name="TTL">3600</property>.
            // Duplicate names are not merged, and lookups by name return the first one.
            XmlNode   xmlPropertyNode = _xmlDocument.CreateElement("property");
            xmlPropertyNode.InnerText = xi_strPropertyValue;

            XmlAttribute xmlNameAttribute = _xmlDocument.CreateAttribute("name");
            xmlNameAttribute.InnerText = xi_strPropertyName;
            
            xmlPropertyNode.Attributes.Append(xmlNameAttribute);
            _xmlRootNode.AppendChild(xmlPropertyNode);

            PropertyAdded = true;
            return PropertyAdded;
        }

        /// <summary>
        /// Add an array of elements to the associated XML document 
        /// specified by the xi_strPropertyName.
        /// </summary>
        /// <param name="xi_strPropertyName">Property name of element to add.</param>
        /// <param name="xi_strPropertyValueArray">Array of property values of element to add.</param>
        /// <returns>Returns false on error; true on success.</returns>
        public virtual bool Add(string xi_strPropertyName, string[] xi_strPropertyValueArray)
        {
            System.Diagnostics.Trace.WriteLine("Entering Add");
            System.Diagnostics.Trace.WriteLine("xi_strPropertyName: " + xi_strPropertyName);
            System.Diagnostics.Trace.WriteLine("xi_strPropertyValueArray[] " + xi_strPropertyValueArray);

            bool PropertyAdded = false;
            if (xi_strPropertyName == null)
            {
                return PropertyAdded;
            }
            if (xi_strPropertyName.Equals(string.Empty))
            {
                return PropertyAdded;
            }
            if (xi_strPropertyValueArray == null)
            {
                return PropertyAdded;
            }
            if (_xmlRootNode == null)
            {
                return PropertyAdded;
            }

            // The array form nests one <value> per item, for example <property
            // name="X"><value>a</value><value>b</value></property>. An empty array still adds the
            // property with no values.
            XmlNode xmlPropertyNode = _xmlDocument.CreateElement("property");

            XmlAttribute xmlNameAttribute = _xmlDocument.CreateAttribute("name");
            xmlNameAttribute.InnerText = xi_strPropertyName;
            xmlPropertyNode.Attributes.Append(xmlNameAttribute);
            System.Diagnostics.Trace.WriteLine("xmlPropertyNode : " + xmlPropertyNode.OuterXml.ToString());

            // Null items become empty <value/> elements, so positions are kept.
            foreach (string xi_strPropertyValue in xi_strPropertyValueArray)
            {
                XmlNode xmlValueNode = _xmlDocument.CreateElement("value");
                xmlValueNode.InnerText = xi_strPropertyValue;
                xmlPropertyNode.AppendChild(xmlValueNode);
                System.Diagnostics.Trace.WriteLine("xmlPropertyNode : " + xmlPropertyNode.OuterXml.ToString());
            }

            _xmlRootNode.AppendChild(xmlPropertyNode);
            System.Diagnostics.Trace.WriteLine("_xmlRootNode : " + _xmlRootNode.OuterXml.ToString());

            PropertyAdded = true;
            return PropertyAdded;
        }

        /// <summary>
        /// Add an element to the associated XML document 
        /// specified by the xi_strPropertyName, Beneath the Parrent node
        /// </summary>
        /// <param name="xi_ParentNodeName"> Parent Node</param>
        /// <param name="xi_strPropertyName">Property name of element to add.</param>
        /// <param name="xi_strPropertyValue">Property value of element to add.</param>
        /// <returns>Returns false on error; true on success.</returns>
        public virtual bool Add(string xi_ParentNodeName, string xi_strPropertyName, string xi_strPropertyValue)
        {
            bool Added = false;
            if (xi_ParentNodeName == null)
            {
                xi_ParentNodeName = string.Empty;
            }
            if (xi_ParentNodeName.Equals(string.Empty))
            {
                return Added;
            }
            if (xi_strPropertyName == null)
            {
                return Added;
            }
            if (xi_strPropertyName.Equals(string.Empty))
            {
                return Added;
            }
            if (xi_strPropertyValue == null)
            {
                return Added;
            }
            if (_xmlRootNode == null)
            {
                return Added;
            }

            // The parent is found by using the name as an XPath relative to the root, which
            // matches by element name, not by the name attribute. No match returns false and
            // nothing is added.
            XmlNode xmlParentNode = _xmlRootNode.SelectSingleNode(xi_ParentNodeName);
            if (xmlParentNode == null)
            {
                return Added;
            }

            XmlNode xmlPropertyNode = _xmlDocument.CreateElement("property");
            xmlPropertyNode.InnerText = xi_strPropertyValue;

            XmlAttribute xmlNameAttribute = _xmlDocument.CreateAttribute("name");
            xmlNameAttribute.InnerText = xi_strPropertyName;

            xmlPropertyNode.Attributes.Append(xmlNameAttribute);
            xmlParentNode.AppendChild(xmlPropertyNode);

            Added = true;
            return Added;
        }

        /// <summary>
        /// Delete an element with the given property name.
        /// </summary>
        /// <param name="xi_strPropertyName">Property name of element to delete.</param>
        /// <returns>Returns false on error; true on success.</returns>
        public virtual bool Delete(string xi_strPropertyName)
        {
            bool Deleted = false;
            if (xi_strPropertyName == null)
            {
                return Deleted;
            }
            if (xi_strPropertyName.Equals(string.Empty))
            {
                return Deleted;
            }
            if (_xmlRootNode == null)
            {
                return Deleted;
            }

            // Selection is by the name attribute among the root's properties, and only the first
            // match is removed.
            XmlNode xmlPropertyNode = _xmlRootNode.SelectSingleNode(string.Format("property[@name='{0}']", xi_strPropertyName));
            if (xmlPropertyNode == null)
            {
                return Deleted;
            }

            _xmlRootNode.RemoveChild(xmlPropertyNode);

            Deleted = true;                                 
            return Deleted;
        }

        /// <summary>
        /// Update the value of the named element with the given property value.
        /// </summary>
        /// <param name="xi_strPropertyName">Property name of element to update.</param>
        /// <param name="xi_strPropertyValue">Property value with which to update.</param>
        /// <returns>Returns false on error; true on success.</returns>
        public bool Update(string xi_strPropertyName,string xi_strPropertyValue)
        {
            bool Updated = false;
            if (xi_strPropertyName == null)
            {
                return Updated;
            }
            if (xi_strPropertyName.Equals(string.Empty))
            {
                return Updated;
            }
            if (_xmlRootNode == null)
            {
                return Updated;
            }

            XmlNode xmlPropertyNode = _xmlRootNode.SelectSingleNode(string.Format("property[@name='{0}']", xi_strPropertyName));
            if (xmlPropertyNode == null)
            {
                return Updated;
            }

            // Setting InnerText replaces all child content, including any <value> elements, with
            // one text node. A null value leaves the element empty.
            xmlPropertyNode.InnerText = xi_strPropertyValue;

            Updated = true;
            return Updated;
        }

        /// <summary>
        /// Clears the XMLDocument.
        /// </summary>
        /// <returns>Returns false on error; true on success.</returns>
        public virtual bool Clear()
        {
            bool Cleared = false;
            if (_xmlRootNode == null)
            {
                return Cleared;
            }

            _xmlRootNode.RemoveAll();

            Cleared = true;
            return Cleared;
        }

        /// <summary>
        /// Clears all values from the properties
		/// The nodes are intact.
        /// </summary>
        /// <returns>Returns false on error; true on success.</returns>
        public bool ClearAllValues()
        {
            bool ClearedAllValues = false;
            if (_xmlRootNode == null)
            {
                return ClearedAllValues;
            }
            // Only direct children of the root are visited; their attributes survive but any
            // nested elements are dropped along with the text.
            foreach (XmlNode xmlNode in _xmlRootNode.ChildNodes)
            {
                xmlNode.InnerText = string.Empty;
            }
            ClearedAllValues = true;
            return ClearedAllValues;
        }

		/// <summary>
		/// Initializes the XMLDocument with the properties from a String Array.
		/// </summary>
		/// <param name="xi_arrProperties">A String Array of the form {{Property, Value}*}</param>
		/// <returns>Returns false on error; true on success.</returns>
        public bool Initialize(string[,] xi_arrProperties)
        {
            bool Initialized = false;
            if (_xmlRootNode == null)
            {
                return Initialized;
            }
            // The array must have exactly two columns (upper bound 1), for example new string[3,2]
            // with {name, value} rows. Rows with a null or empty name, or a null value, are
            // skipped by Add while the method still returns true.
            if (xi_arrProperties.GetUpperBound(1) != 1)
            {
                return Initialized;
            }
            this.Clear();
            // GetUpperBound(0) is inclusive, hence <=; a [3,2] array yields rows 0 through 2.
            for (int i = 0, n = xi_arrProperties.GetUpperBound(0); i <= n; i++)
            {
                this.Add(xi_arrProperties[i, 0], xi_arrProperties[i, 1]);
            }
            Initialized = true;
            return Initialized;
        }

        /// <summary>
        /// Initializes the XMLDocument with the properties from an XML string
        /// </summary>
        /// <param name="xi_PropertyTreeXML">XML string containing all of the properties
        /// </param>
        /// <returns>Returns false on error; true on success
        /// </returns>
        public virtual bool Initialize(string xi_PropertyTreeXML)
        {
            bool Cleared = false;
            if (_xmlRootNode == null)
            {
                return Cleared;
            }

            if (xi_PropertyTreeXML == null)
            {
                xi_PropertyTreeXML = string.Empty;
            }
            // Empty input returns false before Clear, so existing content is kept in that case.
            if (xi_PropertyTreeXML.Equals(string.Empty))
            {
                return Cleared;
            }

            this.Clear();
            try
            {
                XmlDocument localDoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while parsing.
                localDoc.XmlResolver = null;
                localDoc.LoadXml(xi_PropertyTreeXML);
                // Only the content of the document element is copied, so the outer element's name
                // is never checked against "properties".
                _xmlRootNode.InnerXml = localDoc.DocumentElement.InnerXml;
                Cleared = true;
            }
            catch
            {
                // Ignore
            }

            return Cleared;

        }
				
		/// <summary>
		/// Parses a properties XML string into the DnsPropertyTree
		/// </summary>
		/// <param name="PropertyTreeXML">A properties XML string</param>
		/// <returns>Returns false on error; true on success.</returns>
        public virtual bool InitializeTree(string PropertyTreeXML)
        {
		    XmlValidatingReader reader = null;
            XmlTextReader propertyTreeReader = null;
            bool Cleared = false;
            try
            {
                // The string is parsed as XML text, not as a file name or URL. Unlike Initialize,
                // parse errors propagate to the caller, and the tree is not cleared first.
                propertyTreeReader = new XmlTextReader(PropertyTreeXML, XmlNodeType.Document, null);
                propertyTreeReader.XmlResolver = null;
                reader = new XmlValidatingReader(propertyTreeReader);
                reader.XmlResolver = null;
                reader.ValidationType = ValidationType.None;
                XmlDocument document = new XmlDocument();

                lock (typeof(bool))
                {
                    Cleared = true;
                }

                document.Load(reader);
                _xmlRootNode.InnerXml = document.DocumentElement.InnerXml;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

            }
            return Cleared;
        }


		/// <summary>
		/// Creates an XML string from the propertyTree
		/// </summary>
		/// <returns>Returns an XML string.</returns>
		public override string ToString() 
		{
			// The output includes the outer <properties> element, so it can be passed back to the
			// string constructor.
			return _xmlDocument.InnerXml;
		}

        /// <summary>
        /// Get an element with the given property name.
        /// </summary>
        /// <param name="PropertyName">Property name of element to retrieve.</param>
        /// <returns>empty string or element value on success</returns>
        public virtual string GetValue(string PropertyName)
        {
            string PropertyValue = string.Empty;
            if (_xmlRootNode == null)
            {
                return PropertyValue;
            }
            // An empty root returns the empty string, the same result as a missing name or an
            // empty value. Callers cannot tell these cases apart.
            if (_xmlRootNode.FirstChild == null)
            {
                return PropertyValue;
            }

            // The name is placed inside single quotes in the XPath, so it must not contain an
            // apostrophe.
            XmlNode xmlPropertyNode = _xmlRootNode.SelectSingleNode(string.Format("property[@name='{0}']", PropertyName));
            if (xmlPropertyNode == null)
            {
                return PropertyValue;
            }

            PropertyValue = xmlPropertyNode.InnerText;            
            
            return PropertyValue;
        }


        /// <summary>
        /// Get an element values array with the given property name.
        /// </summary>
        /// <param name="PropertyName">Property name of element to retrieve.</param>
        /// <returns>null or element array on success</returns>
        public virtual string[] GetArrayValue(string PropertyName)
        {
            string[] PropertyValueArray = null;
            if (_xmlRootNode == null)
            {
                return PropertyValueArray;
            }
            if (_xmlRootNode.FirstChild == null)
            {
                return PropertyValueArray;
            }

            XmlNode xmlPropertyNode = _xmlRootNode.SelectSingleNode(string.Format("property[@name='{0}']", PropertyName));
            if (xmlPropertyNode == null)
            {
                return PropertyValueArray;
            }

            // ChildNodes include the plain text node, so a scalar property yields a one-item array
            // holding its text. An empty property yields a zero-length array.
            XmlNodeList propertyValueList = xmlPropertyNode.ChildNodes;
            if (propertyValueList == null)
            {
                return PropertyValueArray;
            }

            int i = 0;
            PropertyValueArray = new string[propertyValueList.Count];
            foreach (XmlNode item in propertyValueList)
            {
                PropertyValueArray[i++] = item.InnerText;
            }
            return PropertyValueArray;
        }

		/// <summary>
		/// Provides enumeration over the nodes of the DNSPropertyTree class.
		/// </summary>
		/// <returns>An IEnumerator interface that contains all elements of this DNSPropertyTree.</returns>		
		public virtual IEnumerator GetEnumerator()
		{
			return new enumeratorDnsPropertyTree(this);
		}

        /// <summary>
        /// Gets the number of elements contained in this DnsPropertyTree.
        /// </summary>
        /// <value>The number of elements contained in the DnsPropertyTree</value>
        public virtual int Count
        {
            get
            {
                if (_xmlRootNode == null)
                {
                    return 0;
                }
                // Counts direct children of the root, which includes every duplicate entry.
                return _xmlRootNode.ChildNodes.Count;
            }
        }
        /// <summary>
        /// Gets the XmlNodeList contained in this DnsPropertyTree.
        /// </summary>
        /// <value>The nodes contained in the DnsPropertyTree</value>
        public virtual XmlNodeList Nodes
        {
            get
            {
                if (_xmlRootNode == null)
                {
                    return null;
                }
                return _xmlRootNode.ChildNodes;
            }
        }
	}	

	
	/// <summary>
	/// Property list with a notion of whether the current record is being updated
	/// </summary>
	public class DnsModifyPropertyTree : DnsPropertyTree 
	{
		/// <summary>
		/// The Description strings are the element names of the two sections, read by
		/// RecordDirectionTypeToString.
		/// </summary>
		public enum RECORDDIRECTIONTYPE
		{
			[Description("recordCurrent")]
			RECORDCURRENT,
			[Description("recordUpdate")]
			RECORDUPDATE
		}
		/// <summary>
		/// Current is the default, so reads, Count, Nodes and enumeration use the current section
		/// until RecordDirection is changed.
		/// </summary>
		private RECORDDIRECTIONTYPE _RecordDirection = RECORDDIRECTIONTYPE.RECORDCURRENT;

		public DnsModifyPropertyTree () : base ()
		{
				if (_xmlRootNode == null)
				{
					return;
				}

			// The base constructor already called this override, so this repeats the same reset.
			this.Clear() ;
		}

		public DnsModifyPropertyTree(string PropertyTreeXML) : this()
		{
			this.Initialize(PropertyTreeXML) ;
		}
		/// <summary>
		/// The layout is
		/// &lt;properties&gt;&lt;recordCurrent/&gt;&lt;recordUpdate/&gt;&lt;/properties&gt;. Order
		/// matters: GetValue, Count and Nodes choose the section by FirstChild or LastChild, not by
		/// name.
		/// </summary>
		public override bool Clear()
		{
			bool Cleared = false ;
			if (_xmlRootNode == null)
			{
				return Cleared;
			}
			this._xmlRootNode.RemoveAll() ;
			XmlNode xmlNode = _xmlDocument.CreateElement(RecordDirectionTypeToString(RECORDDIRECTIONTYPE.RECORDCURRENT)) ;
			this._xmlRootNode.AppendChild(xmlNode) ;
			xmlNode = _xmlDocument.CreateElement(RecordDirectionTypeToString(RECORDDIRECTIONTYPE.RECORDUPDATE)) ;
			this._xmlRootNode.AppendChild(xmlNode) ;
			Cleared = true ;
			return Cleared;
		}

		/// <summary>
		/// Get an element with the given property name.
		/// </summary>
		/// <param name="PropertyName">Property name of element to retrieve.</param>
		/// <returns>empty string or element value on success</returns>
		public override string GetValue(string PropertyName)
		{
			string PropertyValue = string.Empty ;
			if (_xmlRootNode == null)
			{
				return PropertyValue;
			}

			// Relies on the current section being first and the update section last.
			XmlNode propertyNode = _xmlRootNode.FirstChild;
			if (RecordDirection == RECORDDIRECTIONTYPE.RECORDUPDATE)
			{
				propertyNode = _xmlRootNode.LastChild;
			}
			if (propertyNode == null)
			{
				return PropertyValue;
			}

			XmlNode xmlPropertyNode = propertyNode.SelectSingleNode(string.Format("property[@name='{0}']", PropertyName)) ;
			if (xmlPropertyNode == null)
			{
				return PropertyValue;
			}

			PropertyValue = xmlPropertyNode.InnerText ;			
			return PropertyValue;
		}

		/// <summary>
		/// Get an element values array with the given property name from the current record direction.
		/// </summary>
		/// <param name="PropertyName">Property name of element to retrieve.</param>
		/// <returns>null or element array on success</returns>
		public override string[] GetArrayValue(string PropertyName)
		{
			XmlNode recordDirectionNode = RecordDirectionNode(RecordDirection) ;
			if (recordDirectionNode == null)
			{
				return null;
			}
			// The section's properties are read as a plain tree of their own.
			return new DnsPropertyTree(recordDirectionNode.OuterXml).GetArrayValue(PropertyName) ;
		}

        /// <summary>
        /// Add an element to the associated XML document 
        /// specified by the xi_strPropertyName.
        /// </summary>
        /// <param name="xi_strPropertyName">Property name of element to add.</param>
        /// <param name="xi_strPropertyValue">Property value of element to add.</param>
        /// <returns>Returns false on error; true on success.</returns>
		public override bool Add(string xi_strPropertyName,string xi_strPropertyValue)
		{
			// Two-argument adds always target the current section, so the inherited
			// Initialize(string[,]) fills only the current section.
			return Add (RECORDDIRECTIONTYPE.RECORDCURRENT, xi_strPropertyName, xi_strPropertyValue);
		}

        /// <summary>
        /// Add an element to the associated XML document 
        /// specified by the xi_strPropertyName.
        /// </summary>
        /// <param name="xi_strPropertyName">Property name of element to add.</param>
        /// <param name="xi_strPropertyValueArray">Property values of element to add.</param>
        /// <returns>Returns false on error; true on success.</returns>
		public override bool Add(string xi_strPropertyName,string[] xi_strPropertyValueArray)
		{
			return Add(RECORDDIRECTIONTYPE.RECORDCURRENT, xi_strPropertyName, xi_strPropertyValueArray) ;
		}
		/// <summary>
		/// Add an element to the associated XML document 
		/// specified by the xi_strPropertyName.
		/// </summary>
		/// <param name="recordDirection">RECORDDIRECTIONTYPE.RECORDCURRENT or RECORDDIRECTIONTYPE.RECORDUPDATE</param>
		/// <param name="xi_strPropertyName">Property name of element to add.</param>
		/// <param name="xi_strPropertyValue">Property value of element to add.</param>
		/// <returns>Returns false on error; true on success.</returns>
        public bool Add(RECORDDIRECTIONTYPE recordDirection, string xi_strPropertyName, string xi_strPropertyValue)
		{
			bool PropertyAdded = false;
			if (xi_strPropertyName == null)
			{
				return PropertyAdded;
			}
			if (xi_strPropertyName.Equals(string.Empty))
			{
				return PropertyAdded;
			}
			if (xi_strPropertyValue == null)
			{
				return PropertyAdded;
			}
			if (_xmlRootNode == null)
			{
				return PropertyAdded;
			}
			// Unlike the readers, the section here is found by element name. A tree loaded from
			// XML lacking that section makes Add return false.
			XmlNode localNode = RecordDirectionNode(recordDirection) ;
			if (localNode == null)
			{
				return PropertyAdded;
			}
			XmlNode xmlPropertyNode = _xmlDocument.CreateElement("property");
			xmlPropertyNode.InnerText = xi_strPropertyValue;

			XmlAttribute xmlNameAttribute = _xmlDocument.CreateAttribute("name");
			xmlNameAttribute.InnerText = xi_strPropertyName;

			xmlPropertyNode.Attributes.Append(xmlNameAttribute);
			localNode.AppendChild(xmlPropertyNode);
			PropertyAdded = true;
			return PropertyAdded;
		}
		/// <summary>
		/// Add an array of elements to the associated XML document 
		/// specified by the xi_strPropertyName.
		/// </summary>
		/// <param name="recordDirection">RECORDDIRECTIONTYPE.RECORDCURRENT or RECORDDIRECTIONTYPE.RECORDUPDATE</param>
		/// <param name="xi_strPropertyName">Property name of element to add.</param>
		/// <param name="xi_strPropertyValueArray">Array of property values of element to add.</param>
		/// <returns>Returns false on error; true on success.</returns>
        public bool Add(RECORDDIRECTIONTYPE recordDirection, string xi_strPropertyName, string[] xi_strPropertyValueArray)
		{
			bool PropertyAdded = false;
			if (xi_strPropertyName == null)
			{
				return PropertyAdded;
			}
			if (xi_strPropertyName.Equals(string.Empty))
			{
				return PropertyAdded;
			}
			if (xi_strPropertyValueArray == null)
			{
				return PropertyAdded;
			}
			if (_xmlRootNode == null)
			{
				return PropertyAdded;
			}

			// The element is created before the section lookup, but it is only attached after the
			// lookup succeeds.
			XmlNode xmlPropertyNode = _xmlDocument.CreateElement("property");

			XmlNode localNode = RecordDirectionNode(recordDirection) ;
			if (localNode == null)
			{
				return PropertyAdded;
			}

			XmlAttribute xmlNameAttribute = _xmlDocument.CreateAttribute("name");
			xmlNameAttribute.InnerText = xi_strPropertyName;
			xmlPropertyNode.Attributes.Append(xmlNameAttribute);
			foreach (string xi_strPropertyValue in xi_strPropertyValueArray)
			{
				XmlNode xmlValueNode = _xmlDocument.CreateElement("value");
				xmlValueNode.InnerText = xi_strPropertyValue;
				xmlPropertyNode.AppendChild(xmlValueNode);
			}

			localNode.AppendChild(xmlPropertyNode);
			PropertyAdded = true;
			return PropertyAdded;
		}

		/// <summary>
		/// Get the description of a RRecord Direction
		/// </summary>
		/// <param name="xi_RecordDirectionType">The record direction.</param>
        /// <returns>A string containg the description attribute.</returns>
        private static string RecordDirectionTypeToString(RECORDDIRECTIONTYPE xi_RecordDirectionType)
		{
			// The enum member's field is read through reflection to get its Description. Without a
			// Description attribute, the member name itself is used.
			FieldInfo localfieldInfo = xi_RecordDirectionType.GetType().GetField(xi_RecordDirectionType.ToString()) ;
			DescriptionAttribute[] attributeArray = (DescriptionAttribute[])localfieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false) ;
			if (attributeArray.Length <= 0)
			{
				return xi_RecordDirectionType.ToString() ;
			}
			else
			{
				return attributeArray[0].Description ;
			}
			
		}
		/// <summary>
		/// Retrieve the Record Direction Node specified.
		/// </summary>
		/// <param name="RecordDirection">RECORDDIRECTIONTYPE.RECORDCURRENT or RECORDDIRECTIONTYPE..RECORDUPDATE</param>
		/// <returns>null xor a recordDirectionNode.</returns>
		public XmlNode RecordDirectionNode(RECORDDIRECTIONTYPE RecordDirection)
		{
			XmlNode recordDirectionNode = null ;
			if (_xmlRootNode == null)
			{
				return recordDirectionNode ;
			}
			recordDirectionNode = _xmlRootNode.SelectSingleNode(RecordDirectionTypeToString(RecordDirection)) ;
			return recordDirectionNode ;
		}
		/// <summary>
		/// The access for _RecordDirection property
		/// </summary>
		public RECORDDIRECTIONTYPE RecordDirection
		{
			get
			{
				return _RecordDirection ;
			}
			set
			{
				_RecordDirection = value ;
			}
		}
		/// <summary>
		/// Provides enumeration over the nodes of the current record direction.
		/// </summary>
		/// <returns>A IEnumerator interface that allows for enumeration.</returns>
		public override IEnumerator GetEnumerator()
		{
			return new enumeratorDnsModifyPropertyTree(this) ;
		}
		/// <summary>
		/// Report a count of the elements in the current node
		/// </summary>
		public override int Count
		{
			get
			{
				if (_xmlRootNode == null)
				{
					return 0 ;
				}
				else
				{
					if (RecordDirection == RECORDDIRECTIONTYPE.RECORDUPDATE)
					{
						// This needs both section elements to be present. On a tree loaded from
						// XML without them, FirstChild or LastChild is null and this throws.
						return _xmlRootNode.LastChild.ChildNodes.Count ;
					}
					else
					{
						return _xmlRootNode.FirstChild.ChildNodes.Count ;
					}
				}
			}
		}
		/// <summary>
		/// Report the XmlNodeList of the current record direction
		/// </summary>
		public override XmlNodeList Nodes
		{
			get
			{
				if (_xmlRootNode == null)
				{
					return null ;
				}
				else
				{
					if (RecordDirection == RECORDDIRECTIONTYPE.RECORDUPDATE)
					{
						return _xmlRootNode.LastChild.ChildNodes ;
					}
					else
					{
						return _xmlRootNode.FirstChild.ChildNodes ;
					}
				}
			}
		}

	}

	/// <summary>
	/// Provide an Iterator for the DNSPropertyTree objectype.
	/// </summary>
	class enumeratorDnsPropertyTree : IEnumerator
	{
		private DnsPropertyTree _dnsPropertyTree  = null;
		private int CurrentNode = 0;

		/// <summary>
		/// A constructor for the enumeratorDnsPropertyTree class.
		/// </summary>
		/// <param name="dnsPropertyTree">DnsPropertyTree instance</param>
		public enumeratorDnsPropertyTree (DnsPropertyTree dnsPropertyTree)
		{
			// Starts before the first node, so the first MoveNext lands on index 0.
			CurrentNode = -1;
			_dnsPropertyTree = dnsPropertyTree ;
		}

		/// <summary>
		/// Get the current XmlNode during enumeration.
		/// </summary>
		public object Current
		{
			get
			{
				// Nodes is read again on every access, so changing RecordDirection mid-loop
				// switches which section is indexed.
				return _dnsPropertyTree.Nodes[CurrentNode];
			}
		}

		/// <summary>
		/// Move next in list and indicate if last node has been passed.
		/// </summary>
		/// <returns>False is end-of-list has been exceeded, otherwise list the next element.</returns>
		public bool MoveNext()
		{
			// Uses the virtual Nodes, so for a DnsModifyPropertyTree this base logic already walks
			// the selected section.
			if(CurrentNode < _dnsPropertyTree.Nodes.Count - 1)
			{
				CurrentNode ++ ;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reset the enumeration to start from the beginning of the list.
		/// </summary>
		public void Reset()
		{
			CurrentNode = -1;
		}
	}

	/// <summary>
	/// Provide an Iterator for the DNSMOdifyPropertyTree objectype.
	/// </summary>
	class enumeratorDnsModifyPropertyTree : enumeratorDnsPropertyTree
	{
		/// <summary>
		/// These members hide the base ones. Code that goes through IEnumerator reaches the base
		/// implementation, which reads the same virtual Nodes.
		/// </summary>
		private DnsModifyPropertyTree _dnsModifyPropertyTree  = null;
		private int CurrentNode = 0;

		/// <summary>
		/// A constructor for the enumeratorDnsModifyPropertyTree class.
		/// </summary>
		/// <param name="dnsModifyPropertyTree">DnsModifyPropertyTree instance</param>
		public enumeratorDnsModifyPropertyTree (DnsModifyPropertyTree dnsModifyPropertyTree): base (dnsModifyPropertyTree)
		{
			CurrentNode = -1;
			_dnsModifyPropertyTree = dnsModifyPropertyTree ;
		}

		/// <summary>
		/// Get the current XmlNode during enumeration.
		/// </summary>
		public new object Current
		{
			get
			{
				return _dnsModifyPropertyTree.Nodes[CurrentNode];
			}
		}

		/// <summary>
		/// Move next in list and indicate if last node has been passed.
		/// </summary>
		/// <returns>False is end-of-list has been exceeded, otherwise list the next element.</returns>
		public new bool MoveNext()
		{
			if(CurrentNode < _dnsModifyPropertyTree.Nodes.Count - 1)
			{
				CurrentNode ++ ;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reset the enumeration to start from the beginning of the list.
		/// </summary>
		public new void Reset()
		{
			CurrentNode = -1;
		}
	}
}
