using System;
using System.Collections ;
using System.Xml;

using System.Management;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
///
/// OVERVIEW
/// 
/// This file encapsulates the resource type methods in managed code.
///
/// The resource types are implemented as:
/// 
/// ResourceRecordObject.GetResourceRecord()
/// ResourceRecordObject.CreateResourceRecord()
/// ResourceRecordObject.DeleteResourceRecord()
/// ResourceRecordObject.ModifyResourceRecord()
/// 
/// where 
/// 
/// ResourceRecordObject is DnsResourceRecord_A, DnsResourceRecord_CNAME,
/// DnsResourceRecord_MX or DnsResourceRecord_SOA
/// 
/// The methods return status or error text in their status parameter.
/// </summary>

namespace Microsoft.Provisioning.Providers
{	
	/// <summary>
	/// Each subclass sets _CLASS in its constructor. Every WMI lookup and class path is built from
	/// it, so it must be set before any operation runs.
	/// </summary>
	public abstract class DnsResourceRecord
		{
		/// <summary>
		/// Global last error message
		/// </summary>
		protected string _strLastError = string.Empty;
		/// <summary>
		/// Record Type
		/// </summary>
		protected string _CLASS;

		private DnsPropertyTree _DnsPropertyTree = null ;

		/// <summary>
		/// Construct the DnsResourceRecord Object.
		/// </summary>
		public DnsResourceRecord()
		{
			_strLastError = string.Empty;
			_DnsPropertyTree = new DnsPropertyTree();
		}

        /// <summary>
		/// construct the full class name based on the record type
		/// </summary>
		/// <returns>Class name for use in WMI calls for MicrosoftDNS provider</returns>
		public string ClassName()
		{
			// For example, "A" gives "MicrosoftDNS_AType".
			return "MicrosoftDNS_" + _CLASS + "Type";
		}
		/// <summary>
		/// Build the record type name from a MicrosoftDNS_xType class name
		/// </summary>
		/// <param name="DNSClassName">A string containing the DNS class name</param>
		/// <returns>A string containing the normalized variant of the DNSRecord name</returns>
		public static string GetClassName( string DNSClassName )
		{
			string DNSRecordClassName = string.Empty ;
			if (DNSClassName == null)
			{
				return DNSRecordClassName;
			}
			int iClassOffset = DNSClassName.IndexOf("MicrosoftDNS_") ;
			if (iClassOffset == -1)
			{
				return DNSRecordClassName;
			}
			// This assumes a four-character suffix. For example, "MicrosoftDNS_MXType" loses
			// "Type" to become "MicrosoftDNS_MX", then skips the 13 characters of "MicrosoftDNS_"
			// to leave "MX".
			DNSClassName = DNSClassName.Substring(0,DNSClassName.Length - 4) ;
			DNSRecordClassName = DNSClassName.Substring(iClassOffset+13) ;
			return DNSRecordClassName ;
		}

		public virtual void GetResourceRecord( string xi_strServerIdentifier,
												string xi_strUserName,
												string xi_strPassword,
												string xi_strZoneName,
												string xi_strRRType,
												string xi_strRRName,
												DnsManagement.DEBUGLEVEL xi_enumDebugLevel,
												string PropertyTree,
												out string xo_strOperationStatus,
												out string xo_strPropertyTreeXML )
		{
			xo_strOperationStatus = string.Empty;
			xo_strPropertyTreeXML = string.Empty;
			_strLastError = string.Empty;

            // The supplied tree adds extra equality filters to the query, so it must narrow the
            // match to exactly one record.
            ManagementObject DNSRRComputerManagementObject =
                GetRRObject(xi_strServerIdentifier, xi_strUserName, xi_strPassword, xi_strZoneName, xi_strRRType, xi_strRRName, new DnsPropertyTree(PropertyTree));

            if (DNSRRComputerManagementObject != null)
			{
				xo_strPropertyTreeXML = GetPropertyTree(DNSRRComputerManagementObject);
				DNSRRComputerManagementObject.Dispose();
				DNSRRComputerManagementObject = null;
			}
			else
			{
				xo_strOperationStatus = _strLastError;
				// Failure both sets the status and throws, so callers see the message either way.
				throw new Exception(_strLastError);
			}
		}	
		/// <summary>
		/// Create a Resource Record
		/// The data should be pulled from the Property Bag
		/// *NOTE* 
		///        SUCCEEDS EVEN IF ZONE DOESN'T EXIST
		/// </summary>
		/// <param name="xi_strServerIdentifier">IDENTIFIES THE DNS SERVER.</param>
		/// <param name="xi_strUserName">USERNAME TO CONNECT TO SERVER.</param>
		/// <param name="xi_strPassword">PASSWORD TO CONNECT TO SERVER.</param>
		/// <param name="xi_strZoneName">ZONE NAME.</param>
		/// <param name="xi_strRRType">RESOURCE RECORD TYPE.</param>
		/// <param name="xi_enumCommitFlag">INDICATES IF EACH OPERATION SHOULD BE COMMITED.</param>
		/// <param name="xi_enumDebugLevel">INDICATES THE AMOUNT OF DEBUG TO COLLECT FOR THIS OPERATION.</param>
		/// <param name="xo_strOperationStatus">STATUS OF OPERATION. EITHER ZERO => OPERATION SUCCESSFULLY COMPLETED;
		/// OTHERWISE A DESCRIPTIVE ERROR.</param>
		public virtual void CreateResourceRecord(string xi_strServerIdentifier,
			string xi_strUserName,
			string xi_strPassword,
			string xi_strZoneName,
			string xi_strRRType,
			string xi_enumCommitFlag,
			string xi_enumDebugLevel,
			string PropertyTree,
			out string xo_strOperationStatus)
		{
			xo_strOperationStatus = string.Empty;

			_strLastError = string.Empty;

			ManagementClass DNSRRComputerManagementObject = null ;

            // Creation works on the WMI class, not an instance. The record itself comes from the
            // static CreateInstanceFromPropertyData method.
            DNSRRComputerManagementObject = GetRRClassInstance(xi_strServerIdentifier, xi_strUserName, xi_strPassword);

			if (DNSRRComputerManagementObject == null)
			{
				_strLastError = "Couldn't get object";
				throw new Exception(_strLastError);
			}

			try
			{
				ManagementBaseObject inParams = DNSRRComputerManagementObject.GetMethodParameters("CreateInstanceFromPropertyData");

				DnsPropertyTree dnsPropertyTree = new DnsPropertyTree(PropertyTree) ;
				// Every property in the tree becomes an input parameter. A name the method does
				// not define makes the indexer throw, which is reported by the catch below.
				foreach (XmlNode param in dnsPropertyTree)
				{
                    // *NOTE* not checkin properties against schema 
                    // *NOTE* Can't Create records that have read-only properties

					string PropertyName = param.Attributes.GetNamedItem("name").Value.ToString() ;

					inParams[PropertyName] = dnsPropertyTree.GetValue(PropertyName);

				}
				ManagementBaseObject outParams = DNSRRComputerManagementObject.InvokeMethod("CreateInstanceFromPropertyData",inParams, null);
			}
			catch(Exception Ex)
			{
				// Every failure is rethrown as a plain Exception carrying the zone name; the
				// original exception type is not kept.
				_strLastError = string.Format("Error in CreateResourceRecord method for zone {0}: {1}",xi_strZoneName,Ex.Message);
				xo_strOperationStatus = _strLastError;
				DNSRRComputerManagementObject.Dispose();
				throw new Exception(_strLastError);
			}
			DNSRRComputerManagementObject.Dispose();

		}
		/// <summary>
		/// Modify a Resource Record
		/// The data should be pulled from the Property Bag
		/// *NOTE* SAME AS CREATE 
		///        SUCCEEDS EVEN IF ZONE DOESN'T EXIST
		/// 
		/// </summary>
		/// <param name="xi_strServerIdentifier">IDENTIFIES THE DNS SERVER.</param>
		/// <param name="xi_strUserName">USERNAME TO CONNECT TO SERVER.</param>
		/// <param name="xi_strPassword">PASSWORD TO CONNECT TO SERVER.</param>
		/// <param name="xi_strZoneName">ZONE NAME.</param>
		/// <param name="xi_strRRType">RESOURCE RECORD TYPE.</param>
		/// <param name="xi_strRRName">RESOURCE RECORD NAME.</param>
		/// <param name="xi_enumCommitFlag">INDICATES IF EACH OPERATION SHOULD BE COMMITED.</param>
		/// <param name="xi_enumDebugLevel">INDICATES THE AMOUNT OF DEBUG TO COLLECT FOR THIS OPERATION.</param>
		/// <param name="xo_strOperationStatus">STATUS OF OPERATION. EITHER ZERO => OPERATION SUCCESSFULLY COMPLETED;
		/// OTHERWISE A DESCRIPTIVE ERROR.</param>
		public virtual void ModifyResourceRecord (
			string xi_strServerIdentifier,
			string xi_strUserName,
			string xi_strPassword,
			string xi_strZoneName,
			string xi_strRRType,
			string xi_strRRName,
			DnsManagement.COMMITTYPE xi_enumCommitFlag,
			DnsManagement.DEBUGLEVEL xi_enumDebugLevel,
			string PropertyTree,
			out string xo_strOperationStatus,
			out string PropertyTreeXML
			)
		{
			xo_strOperationStatus = String.Empty;
			PropertyTreeXML = string.Empty;

			// The current section selects the existing record; the update section supplies the new
			// values.
			DnsModifyPropertyTree dnsModifyPropertyTree = new DnsModifyPropertyTree(PropertyTree) ;

            ManagementObject DNSRRComputerManagementObject = GetRRObject(xi_strServerIdentifier, xi_strUserName, xi_strPassword, xi_strZoneName, xi_strRRType, xi_strRRName, dnsModifyPropertyTree);

			if (DNSRRComputerManagementObject == null)
			{
				xo_strOperationStatus = _strLastError;
				throw new Exception(_strLastError);
			}

			try		// Update the record
			{
				ManagementClass DNSRecordClass = GetRRClassInstance(xi_strServerIdentifier, xi_strUserName, xi_strPassword);
				if (DNSRecordClass == null)
				{
					_strLastError = "Couldn't get object";
					throw new Exception(_strLastError);
				}

				ManagementBaseObject inParams = DNSRecordClass.GetMethodParameters("Modify");
				DNSRecordClass.Dispose();

				// The switch to the update section must come after GetRRObject, because the lookup
				// enumerates whichever section is selected.
				dnsModifyPropertyTree.RecordDirection = DnsModifyPropertyTree.RECORDDIRECTIONTYPE.RECORDUPDATE;
                
                foreach(XmlNode param in dnsModifyPropertyTree.Nodes)
				{
                    // *NOTE* not checkin properties against schema 
                    // *NOTE* Can't Update records that have read-only properties

                    string PropertyName = param.Attributes.GetNamedItem("name").Value.ToString();

                    // A name the record does not have gives a null PropertyData, and the exception
                    // is reported through the catch.
                    PropertyData pd = DNSRRComputerManagementObject.Properties[PropertyName];
					object localPropertyValue = param.InnerText.ToString();

                    // Values are converted to match the CIM type. Types not listed are sent as
                    // strings.
                    switch(pd.Type)
                    {
                        case System.Management.CimType.String:
							if (pd.IsArray)
							{
								localPropertyValue = string.Empty ;

								object[] localPropertyValueArray = null;
								// String arrays come from the nested <value> elements. With no
								// children, the parameter is set to null.
								if (param.ChildNodes.Count > 0)
								{
									localPropertyValueArray = new object[param.ChildNodes.Count] ;
									for (int i = 0; i <= localPropertyValueArray.GetUpperBound(0); i++)
									{
										localPropertyValueArray[i] = param.ChildNodes[i].InnerText;
									}
								}
								localPropertyValue = localPropertyValueArray ;
							}
							else
							{
								localPropertyValue = localPropertyValue.ToString() ;
							}
                            break;
                        case System.Management.CimType.UInt32:
                            // Non-numeric or non-boolean text makes Parse throw, and the exception
                            // is reported through the catch.
                            localPropertyValue = UInt32.Parse(localPropertyValue.ToString());
                            break;
                        case System.Management.CimType.Boolean:
                            localPropertyValue = Boolean.Parse(localPropertyValue.ToString());
                            break;
                    }

                    inParams[PropertyName] = localPropertyValue;
				}
				
				// The parameter definition comes from the class, but Modify is invoked on the
				// found instance.
				ManagementBaseObject outParams = DNSRRComputerManagementObject.InvokeMethod("Modify",inParams, null);
				PropertyTreeXML = GetPropertyTree(DNSRRComputerManagementObject);
			}
			catch(Exception Ex)
			{
				_strLastError = string.Format("Error in ModifyResourceRecord method for {0} in zone {1}\r\n{2}",xi_strRRName, xi_strZoneName, Ex.Message);
				xo_strOperationStatus = _strLastError;
				DNSRRComputerManagementObject.Dispose();
				throw new Exception(xo_strOperationStatus);
			}

			DNSRRComputerManagementObject.Dispose();

		}
		/// <summary>
		/// Delete a Resource Record
		/// The data is not to be used
		/// This command DOES NOT SUPPORT MULTIPLE RECORDS
		/// 
		/// </summary>
		/// <param name="xi_strServerIdentifier">IDENTIFIES THE DNS SERVER.</param>
		/// <param name="xi_strUserName">USERNAME TO CONNECT TO SERVER.</param>
		/// <param name="xi_strPassword">PASSWORD TO CONNECT TO SERVER.</param>
		/// <param name="xi_strZoneName">ZONE NAME.</param>
		/// <param name="xi_strRRType">RESOURCE RECORD TYPE.</param>
		/// <param name="xi_strRRName">RESOURCE RECORD NAME.</param>
		/// <param name="xi_enumCommitFlag">INDICATES IF EACH OPERATION SHOULD BE COMMITED.</param>
		/// <param name="xi_enumDebugLevel">INDICATES THE AMOUNT OF DEBUG TO COLLECT FOR THIS OPERATION.</param>
		/// <param name="xo_strOperationStatus">STATUS OF OPERATION. EITHER ZERO => OPERATION SUCCESSFULLY COMPLETED;
		/// OTHERWISE A DESCRIPTIVE ERROR.</param>
		public virtual void DeleteResourceRecord(
			string xi_strServerIdentifier,
			string xi_strUserName,
			string xi_strPassword,
			string xi_strZoneName,
			string xi_strRRType,
			string xi_strRRName,
			DnsManagement.COMMITTYPE xi_enumCommitFlag,
			DnsManagement.DEBUGLEVEL xi_enumDebugLevel,
			string PropertyTree,
			out string xo_strOperationStatus)
		{

			xo_strOperationStatus = string.Empty;

            ManagementObject DNSRRComputerManagementObject =
                GetRRObject(xi_strServerIdentifier, xi_strUserName, xi_strPassword, xi_strZoneName, xi_strRRType, xi_strRRName, new DnsPropertyTree(PropertyTree));

            if (DNSRRComputerManagementObject != null)
			{
				try
				{
					// Only the single record matched by GetRRObject is removed.
					DNSRRComputerManagementObject.Delete();
				}
				catch (Exception e)
				{
					xo_strOperationStatus = e.Message;
					throw new Exception (xo_strOperationStatus);
				}
				finally
				{
					DNSRRComputerManagementObject.Dispose();
					DNSRRComputerManagementObject = null;
				}
			}
			else
			{
				// This path sets the status without throwing, unlike Get and Modify.
				xo_strOperationStatus = _strLastError;
			}
		}


		public static DnsResourceRecord CreateInstance( string name )
		{
			try
			{
				// Type.GetType needs an assembly-qualified name unless the type is in this
				// assembly or mscorlib. Every failure is reported with the same message.
				return (DnsResourceRecord) Activator.CreateInstance( Type.GetType( name ) );
			}
			catch
			{
				throw new Exception( "Couldn't create instance of " + name + "type Resource Record" );
			}
		}

        private static string EscapeWqlValue(string value)
        {
            if (value == null)
            {
                return value;
            }
            // Backslashes are doubled first so the escapes added for quotes are not doubled again.
            // For example, a"b\c becomes a\"b\\c.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        private static bool IsWqlPropertyName(string name)
        {
            // Property names go into the query unquoted, so only identifiers are accepted: a
            // letter or underscore, then letters, digits or underscores.
            if (string.IsNullOrEmpty(name) || !(char.IsLetter(name[0]) || name[0] == '_'))
            {
                return false;
            }
            foreach (char c in name)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_'))
                {
                    return false;
                }
            }
            return true;
        }

        private static string FormatResourceRecordSelectQuery(string DNSServername, string ResourceRecordClass, string ResourceRecordName, DnsPropertyTree dnsAdditonalPropertiesTree)
		{
            string SQLQuery = "SELECT * from MicrosoftDNS_ResourceRecord where __CLASS=\"{0}\" and {1}=\"{2}\"";
            string OwnerNamePropertyName = "OwnerName";         // The name of Owner Name property for WMI
			SQLQuery = String.Format(SQLQuery,
				EscapeWqlValue(ResourceRecordClass),
                OwnerNamePropertyName,
				EscapeWqlValue(ResourceRecordName)
				);
            if (dnsAdditonalPropertiesTree != null)
            {
                string PropertyName = null;
                // Enumeration uses the tree's own enumerator, so for a DnsModifyPropertyTree only
                // the selected section adds filters.
                foreach (XmlNode param in dnsAdditonalPropertiesTree)
                {
                    PropertyName = param.Attributes.GetNamedItem("name").Value.ToString();
                    if (!PropertyName.Equals(OwnerNamePropertyName))
                    {
                        if (!IsWqlPropertyName(PropertyName))
                        {
                            throw new Exception(string.Format("Invalid property name: {0}", PropertyName));
                        }
                        SQLQuery += string.Format(" and {0}=\"{1}\"", PropertyName, EscapeWqlValue(dnsAdditonalPropertiesTree.GetValue(PropertyName)));
                    }
                }
            }
			return SQLQuery;
		}

		private ManagementObject GetRRObject (string DNSServer, string UserName, string Password, string ZoneName, string RRType, string RRName, DnsPropertyTree dnsPropertyTree)
		{
			ConnectionOptions options = new ConnectionOptions();
			options.Username = UserName ;
			options.Password = Password ;

			ManagementScope scope=new ManagementScope
				("\\\\"+DNSServer+"\\root\\MicrosoftDNS",options);

            string FinalRRName = ZoneName;
            if (!RRName.Equals(string.Empty))
            {
                FinalRRName = RRName + "." + ZoneName;
            }
            string wmiQueryString = FormatResourceRecordSelectQuery(DNSServer, ClassName(), FinalRRName, dnsPropertyTree);

		    System.Diagnostics.Trace.WriteLine("**WMIQUERY**");
		    System.Diagnostics.Trace.WriteLine("WMI Query: " + wmiQueryString) ;
			ObjectQuery query=new ObjectQuery(wmiQueryString);
			ManagementObjectSearcher searcher = new
				ManagementObjectSearcher(scope,query);
			ManagementObjectCollection queryCollection = searcher.Get();
			ManagementObjectCollection.ManagementObjectEnumerator moe = queryCollection.GetEnumerator();
		
			ManagementObject recordObject = null;
			try
			{
				// Exactly one match is required. Zero or several matches throw, and the catch
				// rewraps the message with "Object not found".
				switch(queryCollection.Count)
				{
					case 0: /* Unable to locate exact target; */
						_strLastError = "Unable to locate object";
						throw new Exception(_strLastError);
					case 1: /* Success; */
						if (moe.MoveNext())
						{
							recordObject = (ManagementObject) moe.Current;
						}
						break;
						/* It is not expected a query will provide multiple hits.
							* In this case, the qualifiers list may not define a 
							*  unique DNS record object. */
					default:
						_strLastError = string.Format("Unable to get unique object: {0} matches found.",queryCollection.Count);
						throw new Exception(_strLastError);
				}
			}
			catch (Exception Ex)
			{
				_strLastError = "Object not found";
				_strLastError = _strLastError +  "\r\nError:" + Ex.Message;
				throw new Exception(_strLastError);
			}
			finally
			{
				if (searcher != null)
				{
					searcher.Dispose();
				}
				if (queryCollection != null)
				{
					queryCollection.Dispose();
				}
			}
			return recordObject;
		}

		private ManagementClass GetRRClassInstance(string DNSServer, string UserName, string Password)
		{
			ConnectionOptions options = new ConnectionOptions();
			options.Username = UserName ;
			options.Password = Password ;

			ManagementScope scope=new ManagementScope("\\\\"+DNSServer+"\\root\\MicrosoftDNS",options);


			// The path is only the class name, resolved inside the root\MicrosoftDNS scope.
			ManagementPath path=new ManagementPath(ClassName());

			return new ManagementClass(scope,path,null);

		}

		/// <summary>
		/// Get the attributes for a managemnet object
		/// Use the _DNSPropertyTree
		/// </summary>
		/// <param name="managementObject">The Managed Object we want to retrieve attributes from.</param>
		/// <returns>The XML string returned to the client</returns>
		protected string GetPropertyTree( ManagementObject managementObject)
		{
			string strPropertyTreeXML = string.Empty ;
			if (managementObject == null)
			{
				return strPropertyTreeXML;
			}
			// The tree is shared per instance and cleared on each call, so one instance should not
			// serve overlapping calls.
			_DnsPropertyTree.Clear() ;
            foreach (PropertyData PRecordData in managementObject.Properties)
			{
				string PropertyValue = string.Empty;
                bool isValueArray = false;
                // Only string arrays get expanded item entries. Other values are stored as their
                // ToString text.
                isValueArray = ( (PRecordData.Value != null) && (PRecordData.Value.GetType().Equals(System.Type.GetType("System.String[]"))));
				if (PRecordData.Value != null)
				{
					PropertyValue = PRecordData.Value.ToString();
                    if (isValueArray)
                    {
                        // String-array properties keep no text value; their items are added
                        // below as one <value> element each.
                        PropertyValue = string.Empty;
                        
                    }
 				}
                if (isValueArray)
                {
                    _DnsPropertyTree.Add(PRecordData.Name, (string[])PRecordData.Value);
                }
                else
                {
                    _DnsPropertyTree.Add(PRecordData.Name,PropertyValue) ;
                }
			}
			strPropertyTreeXML = _DnsPropertyTree.ToString() ;
			return strPropertyTreeXML  ;
		}


	}

	public class DnsResourceRecord_SOA : DnsResourceRecord
	{
		/// <summary>
		/// Constructor for DnsResourceRecord_SOA.
		/// </summary>
		public DnsResourceRecord_SOA()
		{
			_CLASS = "SOA";
		}

		/// <summary>
		/// Create a Resource Record
		/// Overrides base class -- not to be implemented for SOA
		/// </summary>
		/// <param name="xi_strServerIdentifier">IDENTIFIES THE DNS SERVER.</param>
		/// <param name="xi_strUserName">USERNAME TO CONNECT TO SERVER.</param>
		/// <param name="xi_strPassword">PASSWORD TO CONNECT TO SERVER.</param>
		/// <param name="xi_strZoneName">ZONE NAME.</param>
		/// <param name="xi_strRRType">RESOURCE RECORD TYPE.</param>
		/// <param name="xi_enumCommitFlag">INDICATES IF EACH OPERATION SHOULD BE COMMITED.</param>
		/// <param name="xi_enumDebugLevel">INDICATES THE AMOUNT OF DEBUG TO COLLECT FOR THIS OPERATION.</param>
		/// <param name="xo_strOperationStatus">STATUS OF OPERATION. EITHER ZERO => OPERATION SUCCESSFULLY COMPLETED;
		/// OTHERWISE A DESCRIPTIVE ERROR.</param>
		public override void CreateResourceRecord(string xi_strServerIdentifier,
			string xi_strUserName,
			string xi_strPassword,
			string xi_strZoneName,
			string xi_strRRType,
			string xi_enumCommitFlag,
			string xi_enumDebugLevel,
			string PropertyTree,
			out string xo_strOperationStatus)
		{
			string RecordTypeName = _CLASS;

			// SOA records cannot be created or deleted here; these overrides always throw. Get and
			// Modify are inherited unchanged.
			xo_strOperationStatus = string.Format("DNS records of type {0} can not be created.",RecordTypeName) ;
			throw new Exception(xo_strOperationStatus);
		}
		/// <summary>
		/// Delete a Resource Record
		/// Overrides base class -- not to be implemented for SOA
		/// The data is not to be used
		/// This command DOES NOT SUPPORT MULTIPLE RECORDS
		/// 
		/// </summary>
		/// <param name="xi_strServerIdentifier">IDENTIFIES THE DNS SERVER.</param>
		/// <param name="xi_strUserName">USERNAME TO CONNECT TO SERVER.</param>
		/// <param name="xi_strPassword">PASSWORD TO CONNECT TO SERVER.</param>
		/// <param name="xi_strZoneName">ZONE NAME.</param>
		/// <param name="xi_strRRType">RESOURCE RECORD TYPE.</param>
		/// <param name="xi_strRRName">RESOURCE RECORD NAME.</param>
		/// <param name="xi_enumCommitFlag">INDICATES IF EACH OPERATION SHOULD BE COMMITED.</param>
		/// <param name="xi_enumDebugLevel">INDICATES THE AMOUNT OF DEBUG TO COLLECT FOR THIS OPERATION.</param>
		/// <param name="xo_strOperationStatus">STATUS OF OPERATION. EITHER ZERO => OPERATION SUCCESSFULLY COMPLETED;
		/// OTHERWISE A DESCRIPTIVE ERROR.</param>
        public override void DeleteResourceRecord(string xi_strServerIdentifier,
            string  xi_strUserName,
            string  xi_strPassword,
            string  xi_strZoneName,
            string  xi_strRRType,
            string  xi_strRRName,
            DnsManagement.COMMITTYPE   xi_enumCommitFlag,
            DnsManagement.DEBUGLEVEL   xi_enumDebugLevel,
			string PropertyTree,
			out string xo_strOperationStatus)
		{
			string RecordTypeName = _CLASS;
			xo_strOperationStatus = string.Format("DNS records of type {0} can not be deleted.",RecordTypeName);
			throw new Exception(xo_strOperationStatus);
		}
	} // end of class DnsResourceRecord_SOA

	public class DnsResourceRecord_CNAME : DnsResourceRecord
	{
		/// <summary>
		/// Constructor for the DnsResourceRecord_CNAME class.
		/// </summary>
		public DnsResourceRecord_CNAME()
		{
			_CLASS = "CNAME";
		}
	} // end of class DnsResourceRecord_CNAME

	public class DnsResourceRecord_A : DnsResourceRecord
	{
		/// <summary>
		/// Constructor for the DnsResourceRecord_A class.
		/// </summary>
		public DnsResourceRecord_A()
		{
			_CLASS = "A";
		}
	} // end of class DnsResourceRecord_A

    public class DnsResourceRecord_MX : DnsResourceRecord
    {
        public DnsResourceRecord_MX()
        {
            _CLASS = "MX";
        }
    }

} // end of namespace
