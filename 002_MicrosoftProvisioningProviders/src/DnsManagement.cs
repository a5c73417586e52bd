namespace Microsoft.Provisioning.Providers
{
    using System;
    using System.Management;
    using System.Text;
    using System.Diagnostics;
    using System.Collections;
    using System.Reflection;
    using Microsoft.Win32;
    using System.ComponentModel;


    /// <summary>
    /// This class manages DNS Zone commands
    /// </summary>
    /// <remarks>Zone operations are implemented. The following zone RRs are supported:
    /// SOA A CNAME MX NS PTR SRV RP SIG WKS HINFO KX KEY AAAA TXT AFSDB ATMA NAPTR 
    /// MB MG MINFO MR RT PX X25 ISDN MD MF LOC NXT</remarks>
    public class DnsManagement : MarshalByRefObject 
    {
        #region public enums

        /// <summary>
        /// Error logging levels
        /// </summary>
        /// <remarks></remarks>
        public enum DEBUGLEVEL
        {
            /// <summary> Show nothing</summary>
            [Description("none")] NONE = 0,
            /// <summary> Show Error</summary>
            [Description("low")] LOW = 1,
            /// <summary> Show Error and Source</summary>
            [Description("medium")] MEDIUM = 2,
            /// <summary> Show Error, Source, StackTrace</summary>
            [Description("high")] HIGH = 3
        }

        /// <summary>
        /// Commit flag. The commit option will write any changes being made to disk
        /// providing a permanent modification. The nocommit option specifies the
        /// changes should not be written back to disk.
        /// </summary>
        /// <remarks></remarks>
        public enum COMMITTYPE
        {
            /// <summary> commit the change to disk</summary>
            [Description("commit")] COMMIT = 1,
            /// <summary> do not commit the changes to disk</summary>
            [Description("nocommit")] NOCOMMIT = 0
        }

        /// <summary>
        /// DNS Zone type. A zone can be one of the following: 
        // |primary|local|master server manages the information for this zone|
        // |secondary|remote|secondary server has a copy of the info for this zone|
        // |forward|remote|this server forwards queries for this zone|
        /// </summary>
        /// <remarks></remarks>
        public enum DNSZONETYPE
        {
            /// <summary> Unknown type</summary>
            [Description("unknown")] UNKNOWN = -1,
            /// <summary> master server manages the information for this zone</summary>
            [Description("primary")] PRIMARY = 0,
            /// <summary> secondary server has a copy of the info for this zone</summary>
            [Description("secondary")] SECONDARY = 1,
            /// <summary> this server forwards queries for this zone</summary>
            [Description("forward")] FORWARD = 2
        }

        /// <summary>
        /// Zone Property IPList Name. Valid IPList names include:
        // |"masterip"| list of master ips |
        // |"secondaryip"| list of secondary ips |
        // |"notifyip"| notify ips |
        /// </summary>
        /// <remarks></remarks>
        public enum IPLISTNAMETYPE
        {
            /// <summary> Unknown type</summary>
            [Description("unknown")] UNKNOWN = -1,
            /// <summary> list of master ips</summary>
            [Description("masterip")] MASTERIP = 1,
            /// <summary> list of secondary ips</summary>
            [Description("secondaryip")] SECONDARYIP = 2,
            /// <summary> notify ips</summary>
            [Description("notifyip")] NOTIFYIP = 3
        }
        
        /// <summary>
        /// RR Record type Value. Valid RR record names include:
        // "a | cname | mx | ns | ptr | srv"
        /// </summary>
        /// <remarks></remarks>
        public enum RRRECORDTYPE
        {
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_SOAType")] SOA = 0,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_AType")] A = 1,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_CNAMEType")] CNAME = 2,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_MXType")] MX = 3,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_NSType")] NS = 4,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_PTRType")] PTR = 5,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_SRVType")] SRV = 6,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_RPType")] RP = 7,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_SIGType")] SIG = 8,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_WKSType")] WKS = 9,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_HINFOType")] HINFO = 10,
            /// <summary> rr type</summary>
            [Description("<no specific WMI support>")] KX = 11,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_KEYType")] KEY = 12,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_AAAAType")] AAAA = 13,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_TXTType")] TXT = 14,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_AFSDBType")] AFSDB = 15,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_ATMAType")] ATMA = 16,
            /// <summary> rr type</summary>
            [Description("<no specific WMI support>")] NAPTR = 17,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_MBType")] MB = 18,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_MGType")] MG = 19,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_MINFOType")] MINFO = 20,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_MRType")] MR = 21,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_RTType")] RT = 22,
            /// <summary> rr type</summary>
            [Description("<no specific WMI support>")] PX = 23,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_X25Type")] X25 = 24,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_ISDNType")] ISDN = 25,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_MDType")] MD = 26,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_MFType")] MF = 27,
            /// <summary> rr type</summary>
            [Description("<no specific WMI support>")] LOC = 28,
            /// <summary> rr type</summary>
            [Description("MicrosoftDNS_NXTType")] NXT = 29
        }
      #endregion //end public enums

        #region public statics

        /// <summary>
        /// Converts a DNSZONETYPE Enum to a humanly readable string 
        /// </summary>
        /// <returns>The humanly readable string for a DNSZONETYPE Enum or the enum name if there is no corresponding string</returns>
        /// <param name="xi_DNSZoneType">the given zone type</param>
        /// <remarks> </remarks>
        public static string DNSZoneTypeToString(DNSZONETYPE xi_DNSZoneType)
        {
            // The name comes from the enum's Description attribute. For example, SECONDARY gives
            // "secondary" and FORWARD gives "forward". A value without the attribute falls back to
            // its enum name.
            Type type = xi_DNSZoneType.GetType();
            FieldInfo fieldInfo = type.GetField(xi_DNSZoneType.ToString());
            DescriptionAttribute[] attrs =
                (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attrs.Length > 0)
            {
                return attrs[0].Description;
            }
            return xi_DNSZoneType.ToString();
        }

        /// <summary>
        /// Converts a given zone type string to the DNSZONETYPE Enum
        /// </summary>
        /// <param name="xi_DNSZoneType">The given zone type string</param>
        /// <returns>A DNSZONETYPE Enum for the given string or DNSZONETYPE.UNKNOWN if there is no corresponding DNSZONETYPE</returns>
        /// <remarks></remarks>
        public static DNSZONETYPE StringToDNSZoneType(string xi_DNSZoneType)
        {
            DNSZONETYPE result = DNSZONETYPE.UNKNOWN;
            // The scan covers PRIMARY..FORWARD by incrementing the value, so those members must
            // stay contiguous. UNKNOWN is never matched and is only the fallback.
            for (DNSZONETYPE cl = DNSZONETYPE.PRIMARY; cl <= DNSZONETYPE.FORWARD; cl++)
            {
                Type type = cl.GetType();
                FieldInfo fieldInfo = type.GetField(cl.ToString());
                DescriptionAttribute[] attrs =
                    (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                // Descriptions are lowercase and the input is lowered before comparing, so
                // "Primary" matches PRIMARY. A null input throws here.
                if (attrs[0].Description.Equals(xi_DNSZoneType.ToLower()))
                {
                    return cl;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts a given debug level type string to the DEBUGLEVEL Enum
        /// </summary>
        /// <param name="xi_DebugLevelType">The given debug level type string</param>
        /// <returns>A DEBUGLEVEL Enum for the given string or DEBUGLEVEL.NONE if there is no corresponding DEBUGLEVEL</returns>
        /// <remarks></remarks>
        public static DEBUGLEVEL StringToDebugLevel(string xi_DebugLevelType)
        {
            DEBUGLEVEL result = DEBUGLEVEL.NONE;
            // NONE..HIGH are contiguous, 0 through 3. Any unmatched text falls back to NONE, which
            // suppresses error detail in ErrorLoggingData.
            for (DEBUGLEVEL cl = DEBUGLEVEL.NONE; cl <= DEBUGLEVEL.HIGH; cl++)
            {
                Type type = cl.GetType();
                FieldInfo fieldInfo = type.GetField(cl.ToString());
                DescriptionAttribute[] attrs =
                    (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs[0].Description.Equals(xi_DebugLevelType.ToLower()))
                {
                    return cl;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts a given commit type string to the COMMITTYPE Enum
        /// </summary>
        /// <param name="xi_CommitType">The given commit type string</param>
        /// <returns>A COMMITTYPE Enum for the given commit type string or COMMITTYPE.NOCOMMIT if there is no corresponding COMMITTYPE</returns>
        /// <remarks></remarks>
        public static COMMITTYPE StringToCommitType(string xi_CommitType)
        {
            COMMITTYPE result = COMMITTYPE.NOCOMMIT;
            // NOCOMMIT = 0 and COMMIT = 1, so the scan starts at NOCOMMIT. Unrecognised text is
            // treated as "nocommit".
            for (COMMITTYPE cl = COMMITTYPE.NOCOMMIT; cl <= COMMITTYPE.COMMIT; cl++)
            {
                Type type = cl.GetType();
                FieldInfo fieldInfo = type.GetField(cl.ToString());
                DescriptionAttribute[] attrs =
                    (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs[0].Description.Equals(xi_CommitType.ToLower()))
                {
                    return cl;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts a given IPList name string to the IPLISTNAMETYPE Enum
        /// </summary>
        /// <param name="xi_IPListNameType">The given IPList name string</param>
        /// <returns>A IPLISTNAMETYPE Enum for the given IPList name string or IPLISTNAMETYPE.UNKNOWN if there is no corresponding IPLISTNAMETYPE</returns>
        /// <remarks></remarks>
        public static IPLISTNAMETYPE StringToIPListNameType(string xi_IPListNameType)
        {
            IPLISTNAMETYPE result = IPLISTNAMETYPE.UNKNOWN;
            // MASTERIP..NOTIFYIP are contiguous, 1 through 3. Any other text maps to UNKNOWN.
            for (IPLISTNAMETYPE cl = IPLISTNAMETYPE.MASTERIP; cl <= IPLISTNAMETYPE.NOTIFYIP; cl++)
            {
                Type type = cl.GetType();
                FieldInfo fieldInfo = type.GetField(cl.ToString());
                DescriptionAttribute[] attrs =
                    (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs[0].Description.Equals(xi_IPListNameType.ToLower()))
                {
                    return cl;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts a COMMITTYPE Enum to a humanly readable string 
        /// </summary>
        /// <returns>The humanly readable string for a COMMITTYPE Enum or the enum name if there is no corresponding string</returns>
        /// <param name="xi_CommitType">the given commit type</param>
        /// <remarks> </remarks>
        public static string CommitTypeToString(COMMITTYPE xi_CommitType)
        {
            Type type = xi_CommitType.GetType();
            FieldInfo fieldInfo = type.GetField(xi_CommitType.ToString());
            DescriptionAttribute[] attrs =
                (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attrs.Length > 0)
            {
                return attrs[0].Description;
            }
            return xi_CommitType.ToString();
        }

        /// <summary>
        /// Converts a DEBUGLEVEL Enum to a humanly readable string 
        /// </summary>
        /// <returns>The humanly readable string for a DEBUGLEVEL Enum or the enum name if there is no corresponding string</returns>
        /// <param name="xi_DebugLevelType">the given debug level</param>
        /// <remarks> </remarks>
        public static string DebugLevelToString(DEBUGLEVEL xi_DebugLevelType)
        {
            Type type = xi_DebugLevelType.GetType();
            FieldInfo fieldInfo = type.GetField(xi_DebugLevelType.ToString());
            DescriptionAttribute[] attrs =
                (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attrs.Length > 0)
            {
                return attrs[0].Description;
            }
            return xi_DebugLevelType.ToString();
        }

        /// <summary>
        /// Converts a IPLISTNAMETYPE Enum to a humanly readable string 
        /// </summary>
        /// <returns>The humanly readable string for a IPLISTNAMETYPE Enum or the enum name if there is no corresponding string</returns>
        /// <param name="xi_IPListNameType">the given IP List name Type</param>
        /// <remarks> </remarks>
        public static string IPListNameTypeToString(IPLISTNAMETYPE xi_IPListNameType)
        {
            Type type = xi_IPListNameType.GetType();
            FieldInfo fieldInfo = type.GetField(xi_IPListNameType.ToString());
            DescriptionAttribute[] attrs =
                (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attrs.Length > 0)
            {
                return attrs[0].Description;
            }
            return xi_IPListNameType.ToString();
        }

        /// <summary>
        /// Converts a RR Record Type Enum to a humanly readable string 
        /// </summary>
        /// <returns>The humanly readable string for a RRRECORDTYPE Enum or the enum name if there is no corresponding string</returns>
        /// <param name="xi_RRRecordType">the given RRRECORDTYPE</param>
        /// <remarks> </remarks>
        public static string RRRecordTypeToString(RRRECORDTYPE xi_RRRecordType)
        {
            Type type = xi_RRRecordType.GetType();
            FieldInfo fieldInfo = type.GetField(xi_RRRecordType.ToString());
            DescriptionAttribute[] attrs =
                (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attrs.Length > 0)
            {
                return attrs[0].Description;
            }
            return xi_RRRecordType.ToString();
        }
 
        #endregion //end public statics


        #region constants
        /// <summary>DNS namespace</summary>
        public const string DNSWMINAMESPACE = @"root\MicrosoftDNS";
    
        /// <summary>registry key needed by the tracing infrastructure</summary>
        private const string TRACE_REGKEY_NAME =
            @"Software\Microsoft\Provisioning\Providers\DnsProvider\DnsManagement";

        /// <summary>property name for the zone's master server addresses</summary>
        private const string ZONEIPADDRESSESARRAYNAME = "MasterServers";
        #endregion  //end constants
        
        #region privates

        private string _strLastError;

        private DnsPropertyTree _DnsPropertyTree;

        private TraceSwitch generalSwitch = new System.Diagnostics.TraceSwitch("General", "Entire application");
        private TraceSwitch specialSwitch = new TraceSwitch("Special", "Special Tracing");
        private string traceFilePath = "";
        private DnsManagementTrace myTextListener = null;
 
        #endregion //end privates

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the DnsManagement class
        /// </summary>
        public DnsManagement()
        {
            _strLastError = string.Empty;
            _DnsPropertyTree = new DnsPropertyTree();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Create a new DNS zone file
        /// </summary>
        /// <remarks>get and set zone property calls are internal</remarks>
        public void CreateDNSZone(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                  string xi_strUserName,        // for WMI auth
                                  string xi_strPassword,        // for WMI auth
                                  string xi_strZoneName,        // zone name
                                  string xi_enumZoneType,       // Zonetype
                                  string xi_strAdminEmail,      // Emailname
                                  string xi_enumCommitFlag,     // commit changes to disk?
                                  string xi_enumDebugLevel,     // used to set level of error messages
                                  string PropertyTree,          // option property tree
                                  out string xo_strOperationStatus,// status to calling proc
                                  out string xo_strZoneFileName // data file name of the new zone
                                  )
        {
            InitializeTracing();
                  
            xo_strOperationStatus = string.Empty;
            xo_strZoneFileName = string.Empty;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "CreateDNSZone called");

            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(xi_enumZoneType);
                arblst.Add(xi_strAdminEmail);
                arblst.Add(xi_enumCommitFlag);
                arblst.Add(xi_enumDebugLevel);
                arblst.Add(PropertyTree);
                arblst.Add(string.Empty);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("CreateDNSZone",arblst));
            }

            ConnectionOptions connOptions = new ConnectionOptions();
            connOptions.Username = xi_strUserName;
            connOptions.Password = xi_strPassword;
            // The zone class is reached as \\server\root\MicrosoftDNS with the given user name and
            // password.
            ManagementScope mscope = new ManagementScope(@"\\" + xi_strServerIdentifier + @"\"+ DNSWMINAMESPACE,connOptions);
            ManagementPath mpath = new ManagementPath ("MicrosoftDNS_Zone");
            ManagementClass DnsZoneClass = new ManagementClass (mscope,mpath,null);
            DnsPropertyTree zonePropertyTree = new DnsPropertyTree(PropertyTree);

            bool DsIntegrated = false;
            try 
            {
                // DSIntegrated is optional. If it is missing, empty or not a valid boolean, the
                // zone is created as file-backed (false) and the problem is only traced.
                string sDsIntegrated = zonePropertyTree.GetValue("DSIntegrated");
                if ( sDsIntegrated.Length > 0 )
                {
                    DsIntegrated=System.Boolean.Parse( sDsIntegrated );
                }
            }
            catch
            {
                Trace.WriteLineIf(generalSwitch.TraceError,  "Couldn't get value for 'DSIntegrated' property");
            }

            DEBUGLEVEL debugLevel = DnsManagement.StringToDebugLevel( xi_enumDebugLevel );
            try
            {
                ManagementBaseObject DnsZoneMethodObj = DnsZoneClass.GetMethodParameters("CreateZone");

                // An unrecognised zone type string becomes UNKNOWN (-1), which is passed on to the
                // server as is.
                DNSZONETYPE dnsZoneType = DnsManagement.StringToDNSZoneType( xi_enumZoneType );

                DnsZoneMethodObj["ZoneName"]					= xi_strZoneName;
                // The enum's numeric value (0, 1 or 2) is what the WMI CreateZone ZoneType
                // parameter receives.
                DnsZoneMethodObj["ZoneType"]					= dnsZoneType;
                DnsZoneMethodObj["DsIntegrated"]				= DsIntegrated;
                DnsZoneMethodObj["AdminEmailName"]				= xi_strAdminEmail;

                switch ( dnsZoneType ) 
                {
                    case DNSZONETYPE.SECONDARY:
                        // Only a secondary zone is given a master address. The single IpAddr value
                        // is wrapped in a one-element array because the parameter is an array, and
                        // it is left unset when empty.
                        string ipAddr = zonePropertyTree.GetValue("IpAddr");
                        if ( !ipAddr.Equals(string.Empty) )
                        {
                            DnsZoneMethodObj["IpAddr"] = new string[] { ipAddr };
                        }
                        break;

                    case DNSZONETYPE.FORWARD:
                    default:
                        break;
                }

                // issue CreateZone command
                DnsZoneClass.InvokeMethod("CreateZone", DnsZoneMethodObj, null);
                
                // after zone is created, read the zone back to get its data file name
                PropertyTree = string.Empty;
                string strTmpProperty = "";

                // The zone is read back after creation to learn its data file name. GetDNSZone
                // runs its own tracing start and stop inside this call.
                GetDNSZone(
                                xi_strServerIdentifier,
                                xi_strUserName,
                                xi_strPassword,
                                xi_strZoneName,
                                xi_enumDebugLevel,
                                PropertyTree,
                                out xo_strOperationStatus,
                                out strTmpProperty);

                DnsPropertyTree  myDnsPropertyTree = new DnsPropertyTree(strTmpProperty);
                // DataFile is copied out as the created zone's file name, and is empty if the
                // server reports none.
                xo_strZoneFileName		= myDnsPropertyTree.GetValue("DataFile").ToString();
            }
            catch(System.Exception e)
            {
                // Every failure from parameter setup through the read-back is reported as a
                // CreateZone error, with detail controlled by the caller's debug level.
                _strLastError = string.Format("Error calling CreateZone method for zone {0}\r\n{1}", xi_strZoneName, this.ErrorLoggingData(e, debugLevel));
                xo_strOperationStatus = _strLastError;
                Trace.WriteLineIf(generalSwitch.TraceError, xo_strOperationStatus);
                throw (new System.Exception(_strLastError));
            }

            Trace.WriteLineIf(generalSwitch.TraceInfo, "CreateDNSZone exited");
            TerminateTracing();
            return;
        }

        /// <summary>
        /// Delete an existing DNS zone
        /// </summary>
        /// <remarks></remarks>
        public void DeleteDNSZone(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                  string xi_strUserName,        // for WMI auth
                                  string xi_strPassword,        // for WMI auth
                                  string xi_strZoneName,        // zone name
                                  string xi_strDebugLevel,      // used to set level of error messages
                                  out string xo_strOperationStatus// status to calling proc
                                  )
        {
            InitializeTracing();
            xo_strOperationStatus = string.Empty;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "DeleteDNSZone called");

            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(xi_strDebugLevel);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("DeleteDNSZone",arblst));
            }


            // When the lookup fails, _strLastError already holds the reason ("Unable to locate
            // object" or "Unable to get unique object"), and that reason is both returned and
            // thrown.
            ManagementObject zoneObject = GetZoneObject(xi_strServerIdentifier, xi_strUserName, xi_strPassword, xi_strZoneName);
            if( zoneObject == null )
            {
                xo_strOperationStatus = _strLastError;
                throw new System.Exception(_strLastError);
            }

            // The zone is deleted on the server before the local wrapper is disposed.
            zoneObject.Delete();
            zoneObject.Dispose();

            Trace.WriteLineIf(generalSwitch.TraceInfo, "DeleteDNSZone exited");
            TerminateTracing();
            return;
        }

        /// <summary>
        /// Get DNS zone
        /// </summary>
        /// <remarks></remarks>
        public void GetDNSZone(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                               string xi_strUserName,        // for WMI auth
                               string xi_strPassword,        // for WMI auth
                               string xi_strZoneName,        // zone name
                               string xi_strDebugLevel,      // used to set level of error messages
                               string PropertyTree,          // option property tree
                               out string xo_strOperationStatus,   // status to calling proc
                               out string xo_strPropertyTreeXML  // returning PropertyTree after get
                               )
        {
            InitializeTracing();
            xo_strOperationStatus = string.Empty;
            xo_strPropertyTreeXML = string.Empty;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "GetDNSZone called");
            
            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(xi_strDebugLevel);
                arblst.Add(PropertyTree);
                arblst.Add(string.Empty);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("GetDNSZone",arblst));
            }

            ManagementObject zoneObject = GetZoneObject(xi_strServerIdentifier, xi_strUserName, xi_strPassword, xi_strZoneName);
            if( zoneObject == null )
            {
                xo_strOperationStatus = _strLastError;
                throw new System.Exception(_strLastError);
            }

            // The output is the serialised tree of every property of the zone, not only the ones
            // named in the input tree.
            xo_strPropertyTreeXML = GetPropertyTree(zoneObject);
            zoneObject.Dispose();

            Trace.WriteLineIf(generalSwitch.TraceInfo, "GetDNSZone exited");
            TerminateTracing();
            return;
        }


        /// <summary>
        /// Reset secondaries for a DNS zone
        /// </summary>
        /// <remarks></remarks>
        public void ResetSecondaries(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                     string xi_strUserName,        // for WMI auth
                                     string xi_strPassword,        // for WMI auth
                                     string xi_strZoneName,        // zone name
                                     string xi_strDebugLevel,      // used to set level of error messages
                                     string PropertyTree,          // option property tree
                                     out string xo_strOperationStatus   // status to calling proc
                                     )
        { 
            InitializeTracing();    
            xo_strOperationStatus = string.Empty;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "ResetSecondaries called");

            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(xi_strDebugLevel);
                arblst.Add(PropertyTree);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("ResetSecondaries",arblst));
            }

            ManagementObject zoneObject = GetZoneObject(xi_strServerIdentifier, xi_strUserName, xi_strPassword, xi_strZoneName);
            if( zoneObject == null )
            {
                xo_strOperationStatus = _strLastError;
                throw new System.Exception(_strLastError);
            }

            DnsPropertyTree  myDnsPropertyTree = new DnsPropertyTree(PropertyTree);
            // The debug level for this operation is read from the property tree, not from the
            // xi_strDebugLevel argument.
            DEBUGLEVEL debugLevel = DnsManagement.StringToDebugLevel( myDnsPropertyTree.GetValue("debugLevel") );

            ManagementBaseObject methodObj = zoneObject.GetMethodParameters("ResetSecondaries");
            // SecureSecondaries and Notify must be present as integers. A missing or non-numeric
            // value throws before the method is invoked.
            methodObj["SecureSecondaries"] = int.Parse(myDnsPropertyTree.GetValue("SecureSecondaries"));
            methodObj["Notify"] =	int.Parse(myDnsPropertyTree.GetValue("Notify"));
            // The server lists are passed exactly as read from the tree, and together they replace
            // the zone's current secondary and notify settings.
            methodObj["SecondaryServers"] =	myDnsPropertyTree.GetArrayValue("SecondaryServers");
            methodObj["NotifyServers"] = myDnsPropertyTree.GetArrayValue("NotifyServers");
            zoneObject.InvokeMethod("ResetSecondaries", methodObj, null);
            zoneObject.Dispose();
            Trace.WriteLineIf(generalSwitch.TraceInfo, "ResetSecondaries exited");
            TerminateTracing();
            return;
        }

        /// <summary>
        /// Pause a DNS zone
        /// </summary>
        /// <remarks>stops processing queries and zone transfers for the requested DNS zone</remarks>
        public void PauseDNSZone(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                 string xi_strUserName,        // for WMI auth
                                 string xi_strPassword,        // for WMI auth
                                 string xi_strZoneName,        // zone name
                                 string xi_strDebugLevel,      // used to set level of error messages
                                 out string xo_strOperationStatus // status to calling proc
                                 )
        {
            InitializeTracing();
            xo_strOperationStatus = string.Empty;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "PauseDNSZone called");

            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(xi_strDebugLevel);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("PauseDNSZone",arblst));
            }


            ManagementObject zoneObject = GetZoneObject(xi_strServerIdentifier, xi_strUserName, xi_strPassword, xi_strZoneName);
            if( zoneObject == null )
            {
                xo_strOperationStatus = _strLastError;
                throw new System.Exception(_strLastError);
            }

            DEBUGLEVEL debugLevel = DnsManagement.StringToDebugLevel( xi_strDebugLevel );
            try
            {
                // PauseZone takes no arguments. Any failure is rethrown with detail at the
                // caller's debug level.
                zoneObject.InvokeMethod("PauseZone", (object[])null);
            }
            catch(System.Exception e)
            {
                _strLastError = string.Format("Error calling PauseZone method for zone {0}\r\n{1}", xi_strZoneName, this.ErrorLoggingData(e, debugLevel));
                xo_strOperationStatus = _strLastError;
                zoneObject.Dispose();
                throw new System.Exception(_strLastError);
            }

            zoneObject.Dispose();
            Trace.WriteLineIf(generalSwitch.TraceInfo, "PauseDNSZone exited");
            TerminateTracing();
            return;
        }
        
        /// <summary>
        /// Resume a DNS zone
        /// </summary>
        /// <remarks>starts processing queries and zone transfers for the requested DNS zone</remarks>
        public void ResumeDNSZone(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                  string xi_strUserName,        // for WMI auth
                                  string xi_strPassword,        // for WMI auth
                                  string xi_strZoneName,        // zone name
                                  string xi_strDebugLevel,      // used to set level of error messages
                                  out string xo_strOperationStatus,  // status to calling proc
                                  out bool xo_blnZoneWasModifed // zone was modified?
                                  )
        {
            InitializeTracing();
            xo_strOperationStatus = string.Empty;
            // The modified flag is initialised to false and is not changed by anything in this
            // method.
            xo_blnZoneWasModifed = false;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "ResumeDNSZone called");

            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(xi_strDebugLevel);
                arblst.Add(string.Empty);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("ResumeDNSZone",arblst));
            }

            ManagementObject zoneObject = GetZoneObject(xi_strServerIdentifier, xi_strUserName, xi_strPassword, xi_strZoneName);
            if( zoneObject == null )
            {
                xo_strOperationStatus = _strLastError;
                throw new System.Exception(_strLastError);
            }

            DEBUGLEVEL debugLevel = DnsManagement.StringToDebugLevel( xi_strDebugLevel );
            try
            {
                zoneObject.InvokeMethod("ResumeZone", (object[])null);
            }
            catch(System.Exception e)
            {
                _strLastError = string.Format("Error calling ResumeZone method for zone {0}\r\n{1}", xi_strZoneName, this.ErrorLoggingData(e, debugLevel));
                xo_strOperationStatus = _strLastError;
                zoneObject.Dispose();
                throw new System.Exception(_strLastError);
            }

            zoneObject.Dispose();
            Trace.WriteLineIf(generalSwitch.TraceInfo, "ResumeDNSZone exited");
            TerminateTracing();
            return;
        }

        /// <summary>
        /// Reload a DNS zone
        /// </summary>
        /// <remarks>reloads the zone data for the requested DNS zone</remarks>
        public void ReloadDNSZone(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                  string xi_strUserName,        // for WMI auth
                                  string xi_strPassword,        // for WMI auth
                                  string xi_strZoneName,        // zone name
                                  string strDebugLevel,      // used to set level of error messages
                                  out string xo_strOperationStatus  // status to calling proc
                                  )
        {

            InitializeTracing();
            xo_strOperationStatus = string.Empty;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "ReloadDNSZone called");

            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(strDebugLevel);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("ReloadDNSZone",arblst));
            }

            ManagementObject zoneObject = GetZoneObject(xi_strServerIdentifier, xi_strUserName, xi_strPassword, xi_strZoneName);
            if( zoneObject == null )
            {
                xo_strOperationStatus = _strLastError;
                throw new System.Exception(_strLastError);
            }

            DEBUGLEVEL debugLevel = DnsManagement.StringToDebugLevel( strDebugLevel );
            try
            {
                zoneObject.InvokeMethod("ReloadZone", (object[])null);
            }
            catch(System.Exception e)
            {
                _strLastError = string.Format("Error calling ReloadZone method for zone {0}\r\n{1}", xi_strZoneName, this.ErrorLoggingData(e, debugLevel));
                xo_strOperationStatus = _strLastError;
                zoneObject.Dispose();
                throw new System.Exception(_strLastError);
            }

            zoneObject.Dispose();
            Trace.WriteLineIf(generalSwitch.TraceInfo, "ReloadDNSZone exited");
            TerminateTracing();
            return;
        }

        /// <summary>
        /// Refresh a DNS zone
        /// </summary>
        public void RefreshDNSZone(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                   string xi_strUserName,        // for WMI auth
                                   string xi_strPassword,        // for WMI auth
                                   string xi_strZoneName,        // zone name
                                   string strDebugLevel,      // used to set level of error messages
                                   out string xo_strOperationStatus // status to calling proc
                                   )
        {
            InitializeTracing();
            xo_strOperationStatus = string.Empty;
            _strLastError = string.Empty;

            Trace.WriteLineIf(generalSwitch.TraceInfo,  "RefreshDNSZone called");
            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(strDebugLevel);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("RefreshDNSZone",arblst));
            }

            ManagementObject zoneObject = GetZoneObject(xi_strServerIdentifier, xi_strUserName, xi_strPassword, xi_strZoneName);
            if( zoneObject == null )
            {
                xo_strOperationStatus = _strLastError;
                throw new System.Exception(_strLastError);
            }

            DEBUGLEVEL debugLevel = DnsManagement.StringToDebugLevel( strDebugLevel );
            try
            {
                // ForceRefresh is invoked with no input parameters and no invoke options.
                zoneObject.InvokeMethod("ForceRefresh", null, null);
            }
            catch(System.Exception e)
            {
                _strLastError = string.Format("Error calling ForceRefresh method for zone {0}\r\n{1}", xi_strZoneName, this.ErrorLoggingData(e, debugLevel));
                xo_strOperationStatus = _strLastError;
                zoneObject.Dispose();
                throw new System.Exception(_strLastError);
            }

            zoneObject.Dispose();
            Trace.WriteLineIf(generalSwitch.TraceInfo, "RefreshDNSZone exited");
            TerminateTracing();
            return;
        }

        /// <summary>
        /// Create a new Resource Record
        /// </summary>
        /// <remarks></remarks>
        public void CreateResourceRecord(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                         string xi_strUserName,        // for WMI auth
                                         string xi_strPassword,        // for WMI auth
                                         string xi_strZoneName,        // zone name
                                         string xi_strRRType,          // RR Record type
                                         string xi_enumCommitFlag,     // commit changes to disk?
                                         string xi_strDebugLevel,      // used to set level of error messages
                                         string PropertyTree,          // option property tree
                                         out string xo_strOperationStatus  // status to calling proc
                                         )
        {
            InitializeTracing();
            xo_strOperationStatus = string.Empty;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "CreateResourceRecord called");

            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(xi_strRRType);
                arblst.Add(xi_enumCommitFlag);
                arblst.Add(xi_strDebugLevel);
                arblst.Add(PropertyTree);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("CreateResourceRecord",arblst));
            }

            DnsPropertyTree myDnsPropertyTree = new DnsPropertyTree(PropertyTree);
            // The handler class is found by name: the type's class name is appended to the
            // "DnsResourceRecord_" prefix in this namespace. A record type with no such class
            // gives null and fails here.
            DnsResourceRecord myDnsResourceRecord = DnsResourceRecord.CreateInstance("Microsoft.Provisioning.Providers.DnsResourceRecord_" + DnsResourceRecord.GetClassName(xi_strRRType));
            if ( null == myDnsResourceRecord )
            {
                _strLastError = "Could not create an instance of class for Record Type " + xi_strRRType;
                throw new System.Exception(_strLastError);
            }
            // Creation is delegated entirely to the per-type handler, which receives the raw
            // commit and debug strings.
            myDnsResourceRecord.CreateResourceRecord(xi_strServerIdentifier,
                                                     xi_strUserName,
                                                     xi_strPassword,
                                                     xi_strZoneName,
                                                     xi_strRRType,
                                                     xi_enumCommitFlag,
                                                     xi_strDebugLevel,
                                                     PropertyTree,
                                                     out xo_strOperationStatus);
            Trace.WriteLineIf(generalSwitch.TraceVerbose, "DnsResourceRecord.CreateResourceRecord returned: " + xo_strOperationStatus);
            myDnsResourceRecord  = null;
            // The status returned to the caller is replaced by this object's _strLastError after
            // the handler's status has been traced.
            xo_strOperationStatus = _strLastError;

            Trace.WriteLineIf(generalSwitch.TraceInfo, "CreateResourceRecord exited");
            TerminateTracing();
            return;
        }

        /// <summary>
        /// Modify an existing resource record
        /// </summary>
        /// <remarks></remarks>
        public void ModifyResourceRecord(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                         string xi_strUserName,        // for WMI auth
                                         string xi_strPassword,        // for WMI auth
                                         string xi_strZoneName,        // zone name
                                         string xi_strRRType,          // RR Record type
                                         string xi_strRRName,          // RR name
                                         string CommitFlag,     // commit changes to disk?
                                         string DebugLevel,      // used to set level of error messages
                                         string PropertyTree,          // option property tree
                                         out string xo_strOperationStatus,  // status to calling proc
                                         out string xo_strPropertyTreeXML)    // returning PropertyTree after modify
        {
            InitializeTracing();
            xo_strOperationStatus = string.Empty;
            xo_strPropertyTreeXML = string.Empty;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "ModifyResourceRecord called");

            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(xi_strRRName);
                arblst.Add(CommitFlag);
                arblst.Add(DebugLevel);
                arblst.Add(PropertyTree);
                arblst.Add(string.Empty);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("ModifyResourceRecord",arblst));
            }

            DnsResourceRecord myDnsResourceRecord = DnsResourceRecord.CreateInstance("Microsoft.Provisioning.Providers.DnsResourceRecord_" + DnsResourceRecord.GetClassName(xi_strRRType));
            if ( null == myDnsResourceRecord )
            {
                _strLastError = "Could not create an instance of class for Record Type " + xi_strRRType;
                throw new System.Exception(_strLastError);
            }

            myDnsResourceRecord.ModifyResourceRecord(xi_strServerIdentifier,
                                                     xi_strUserName,
                                                     xi_strPassword,
                                                     xi_strZoneName,
                                                     xi_strRRType,
                                                     xi_strRRName,
                                                     DnsManagement.StringToCommitType(CommitFlag),
                                                     DnsManagement.StringToDebugLevel(DebugLevel),
                                                     PropertyTree,
                                                     out xo_strOperationStatus,
                                                     out xo_strPropertyTreeXML);

            Trace.WriteLineIf(generalSwitch.TraceVerbose, "DnsResourceRecord.ModifyResourceRecord returned: " + xo_strOperationStatus);
            myDnsResourceRecord  = null;
            xo_strOperationStatus = _strLastError;

            Trace.WriteLineIf(generalSwitch.TraceInfo, "ModifyResourceRecord exited");
            TerminateTracing();
            return;
        }

        /// <summary>
        /// Delete an existing DNS resource record
        /// </summary>
        /// <remarks></remarks>
        public void DeleteResourceRecord(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                         string xi_strUserName,        // for WMI auth
                                         string xi_strPassword,        // for WMI auth
                                         string xi_strZoneName,        // zone name
                                         string xi_strRRType,          // RR Record type
                                         string xi_strRRName,          // RR name
                                         string CommitFlag,     // commit changes to disk?
                                         string DebugLevel,      // used to set level of error messages
                                         string PropertyTree,          // option property tree
                                         out string xo_strOperationStatus  // status to calling proc
                                         )
        {
            InitializeTracing();
            xo_strOperationStatus = string.Empty;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "DeleteResourceRecord called");

            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(xi_strRRType);
                arblst.Add(xi_strRRName);
                arblst.Add(CommitFlag);
                arblst.Add(DebugLevel);
                arblst.Add(PropertyTree);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("DeleteResourceRecord",arblst));
            }

            DnsResourceRecord myDnsResourceRecord = DnsResourceRecord.CreateInstance("Microsoft.Provisioning.Providers.DnsResourceRecord_" + DnsResourceRecord.GetClassName(xi_strRRType));
            if ( null == myDnsResourceRecord )
            {
                _strLastError = "Could not create an instance of class for Record Type " + xi_strRRType;
                throw new System.Exception(_strLastError);
            }

            myDnsResourceRecord.DeleteResourceRecord(xi_strServerIdentifier,
                                                     xi_strUserName,
                                                     xi_strPassword,
                                                     xi_strZoneName,
                                                     xi_strRRType,
                                                     xi_strRRName,
                                                     DnsManagement.StringToCommitType(CommitFlag),
                                                     DnsManagement.StringToDebugLevel(DebugLevel),
                                                     PropertyTree,
                                                     out xo_strOperationStatus);

            Trace.WriteLineIf(generalSwitch.TraceVerbose, "DnsResourceRecord.DeleteResourceRecord returned: " + xo_strOperationStatus);
            myDnsResourceRecord  = null;
            xo_strOperationStatus = _strLastError;

            Trace.WriteLineIf(generalSwitch.TraceInfo, "DeleteResourceRecord exited");
            TerminateTracing();
            return;
        }

        /// <summary>
        /// Get resource record
        /// </summary>
        /// <remarks></remarks>
        public void GetResourceRecord(string xi_strServerIdentifier, // goes in \\xxx\root\MicrosoftDNS
                                      string xi_strUserName,        // for WMI auth
                                      string xi_strPassword,        // for WMI auth
                                      string xi_strZoneName,        // zone name
                                      string xi_strRRType,          // RR Record type
                                      string xi_strRRName,          // RR name
                                      string debugLevel,      // used to set level of error messages
                                      string PropertyTree,          // option property tree
                                      out string xo_strOperationStatus,  // status to calling proc
                                      out string xo_strPropertyTreeXML)  // returning PropertyTree after get
        {
            InitializeTracing();
            xo_strOperationStatus = string.Empty;
            xo_strPropertyTreeXML = string.Empty;
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo,  "GetResourceRecord called");

            if( generalSwitch.TraceVerbose )
            {
                ArrayList arblst = new ArrayList(11);
                arblst.Add(xi_strServerIdentifier);
                arblst.Add(xi_strUserName);
                arblst.Add(xi_strZoneName);
                arblst.Add(xi_strRRType);
                arblst.Add(xi_strRRName);
                arblst.Add(debugLevel);
                arblst.Add(PropertyTree);
                arblst.Add(string.Empty);
                arblst.Add(string.Empty);
                Trace.WriteLine(GetParameterInfo("GetResourceRecord",arblst));
            }


            DnsPropertyTree myDnsPropertyTree = new DnsPropertyTree(PropertyTree);
            DnsResourceRecord myDnsResourceRecord = DnsResourceRecord.CreateInstance("Microsoft.Provisioning.Providers.DnsResourceRecord_" + DnsResourceRecord.GetClassName(xi_strRRType));
            if ( null == myDnsResourceRecord )
            {
                _strLastError = string.Format("Could not create an instance of class for Record Type {0}", xi_strRRType);
                xo_strOperationStatus = _strLastError;
                throw new System.Exception(_strLastError);
            }
            // Here the handler's status and property tree are returned unchanged, without being
            // replaced by _strLastError.
            myDnsResourceRecord.GetResourceRecord(xi_strServerIdentifier,
                                                  xi_strUserName,
                                                  xi_strPassword,
                                                 xi_strZoneName,
                                                 xi_strRRType,
                                                 xi_strRRName,
                                                 DnsManagement.StringToDebugLevel(debugLevel),
                                                 PropertyTree,
                                                 out xo_strOperationStatus,
                                                 out xo_strPropertyTreeXML);
            Trace.WriteLineIf(generalSwitch.TraceVerbose, "DnsResourceRecord.GetResourceRecord returned: " + xo_strOperationStatus);
            myDnsResourceRecord  = null;

            Trace.WriteLineIf(generalSwitch.TraceInfo, "GetResourceRecord exited");
            TerminateTracing();
            return;
        }


        #endregion // End Public Methods

        #region Helpers

        /// <summary>
        /// Builds the WQL query that selects a single MicrosoftDNS_Zone by name. The server name
        /// and property tree arguments do not affect the query text.
        /// </summary>
        private static string FormatZoneSelectQuery(
            string DNSServername,
            string ZoneName, 
            string PropertyTree) 
        {
            // escape the zone name for a WQL string literal
            string safeZoneName = (ZoneName ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");

            // build the WQL Select
            string selectQuery = string.Format(
                @"SELECT * FROM MicrosoftDNS_Zone WHERE Name=""{0}""", 
                safeZoneName);

            // Backslashes are escaped before quotes, so the backslash added in front of a quote is
            // not doubled again. For example, a"b becomes a\"b and a\b becomes a\\b. A null zone
            // name becomes an empty literal.
            return selectQuery;
        }

        /// <summary>
        /// Get the ManagementObject for a given DNS Server
        /// </summary>
        /// <remarks></remarks>
        private ManagementObject GetManagementObject(
            string DNSServer, 
            string UserName, 
            string Password, 
            string WMISelectQuery)
        {
            // Callers check only for a null return and then throw using _strLastError, so this
            // reset must happen before any path that can set an error.
            _strLastError = string.Empty;
            Trace.WriteLineIf(generalSwitch.TraceInfo, "GetManagementObject called");

            ManagementObjectCollection moc = 
                GetManagementObjectCollection(DNSServer, UserName, Password, WMISelectQuery);
            if (null == moc)
            {
                return null;
            }

            ManagementObject mo = null;
            ManagementObjectCollection.ManagementObjectEnumerator moe = moc.GetEnumerator();
            try {
                // Count runs the query against the server, so connection and query failures
                // surface here and are caught below. Only an exactly single match yields an
                // object. Zero or several matches return null and leave the reason in
                // _strLastError for the caller to report.
                switch(moc.Count)
                {
                    case 0:
                        _strLastError = "Unable to locate object";
                        break;
                    case 1:
                        if( moe.MoveNext() )
                        {
                            mo =  (ManagementObject)moe.Current;
                        }
                        break;  
                    default:
                        // not happy if query returns more than 1 object
                        _strLastError = "Unable to get unique object";
                        break;
                }
            }
            catch(System.Exception e)
            {
                _strLastError = string.Format("Error calling ManagementObject with {0}\r\n{1}", WMISelectQuery, this.ErrorLoggingData(e, DnsManagement.DEBUGLEVEL.HIGH));
            }

            if (_strLastError.Length > 0)
            {
                Trace.WriteLineIf(generalSwitch.TraceError, "GetManagementObject error. " + _strLastError);
            }

            Trace.WriteLineIf(generalSwitch.TraceInfo, "GetManagementObject exited");
            return mo;
        }

        /// <summary>
        /// Get the ManagementObjectCollection for a given DNS Server
        /// </summary>
        /// <remarks></remarks>
        private ManagementObjectCollection GetManagementObjectCollection(
            string DNSServer, 
            string UserName, 
            string Password, 
            string WMISelectQuery)
        {
            ConnectionOptions connOptions = new ConnectionOptions();
            connOptions.Username = UserName;
            connOptions.Password = Password;

            ManagementScope mscope = new ManagementScope(
                @"\\" + DNSServer + @"\"+ DNSWMINAMESPACE,connOptions);
            SelectQuery query = new SelectQuery(WMISelectQuery);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(mscope, query);

            // The scope connects with the given user name and password.
            return searcher.Get();
        }

        /// <summary>
        /// Get the zone management object for a given zone name
        /// </summary>
        /// <remarks></remarks>
        private ManagementObject GetZoneObject( 
            string DNSServer, 
            string UserName, 
            string Password, 
            string ZoneName)
        {
            // build the WQL Select
            string selectQuery = FormatZoneSelectQuery(DNSServer, ZoneName, null);

            // Get the management object
            return GetManagementObject(DNSServer, UserName, Password, selectQuery);
        }

        /// <summary>
        /// Gets all the properties from the managed object and add them to our property tree
        /// </summary>
        /// <remarks></remarks>
        private string GetPropertyTree(ManagementObject managementObject)
        {
            // The tree is an instance field shared by every call on this object, so it is cleared
            // first to stop properties from a previous zone leaking into this result.
            _DnsPropertyTree.Clear();			
            foreach (PropertyData pd in managementObject.Properties)
            {
                string strValue = string.Empty;
                bool bIsStringArray = false;
                // Only string arrays are stored as lists. Any other array type falls through and
                // is stored as its ToString text. A null property value is stored as an empty
                // string, so every property name is always present in the result.
                bIsStringArray = (pd.Value != null) && pd.Value.GetType().Equals(Type.GetType("System.String[]"));
                
                if( bIsStringArray )
                {
                    _DnsPropertyTree.Add(pd.Name, (string[])pd.Value);
                }
                else
                {
                    if( pd.Value != null )
                    {
                        strValue = pd.Value.ToString();
                        if( bIsStringArray )
                        {
                            strValue = string.Empty;
                        }
                    }
                    _DnsPropertyTree.Add(pd.Name, strValue);
                }
            }
            
            return _DnsPropertyTree.ToString();
        }

        /// <summary>
        /// A formatted error message for the events and traces
        /// </summary>
        /// <remarks></remarks>
        protected string ErrorLoggingData(
            System.Exception exception, 
            DnsManagement.DEBUGLEVEL DebugLevel)
        {
            // Detail is cumulative by level. NONE returns empty, LOW gives the message, MEDIUM
            // adds the source, and HIGH adds the stack trace. A null exception always returns
            // empty.
            string errorMessage = string.Empty;

            if( null == exception )
            {
                return errorMessage;
            }

            if( DebugLevel == DnsManagement.DEBUGLEVEL.NONE )
            {
                return errorMessage;
            }

            errorMessage = "Error: " + exception.Message;
            if( DebugLevel == DnsManagement.DEBUGLEVEL.LOW )
            {
                return errorMessage;
            }

            errorMessage += "\r\nSource: " + exception.Source;
            if( DebugLevel == DnsManagement.DEBUGLEVEL.MEDIUM )
            {
                return errorMessage;
            }

            errorMessage += "\r\nStackTrace: " + exception.StackTrace;

            return errorMessage;
        }
 
        /// <summary>
        /// Builds the parameter information for a given method call
        /// </summary>
        /// <remarks>Out parameters are reported as &lt;out&gt;</remarks>
        private string GetParameterInfo(string MethodName, ArrayList ParameterValues)
        {
            StringBuilder Parameters = new StringBuilder(100);
            try
            {
                // get our type information
                Type type = typeof(DnsManagement);
                // GetMethod finds public methods by name only, and an unknown name returns an
                // empty string instead of throwing.
                MethodInfo objMethod = type.GetMethod(MethodName);
                if (null == objMethod)
                {
                    return Parameters.ToString();
                }
            
                // build converter type array
                ParameterInfo[] aParameterInfo = objMethod.GetParameters();
                Parameters.Append("Parameter information for " + MethodName + ":");
                {
                    int NextValue=0;
                    string ValueAsString;
                    // Values are consumed in order, one for each parameter that is not an out
                    // parameter. Out parameters print "<out>" and take no value. Running past the
                    // end of the list throws, which the catch turns into an "Exception :" line
                    // instead of failing the operation.
                    foreach (ParameterInfo param in aParameterInfo)
                    {
                        if (param.IsOut)
                        {
                            ValueAsString="<out>";
                        }
                        else
                        {
                            ValueAsString = ParameterValues[NextValue++].ToString();
                        }
                        Parameters.AppendFormat("\r\n\t\t\t{0}({1}) = {2}", param.Name, param.ParameterType, ValueAsString);
                    }
                }
            }
            catch(Exception e)
            {
                Parameters.AppendFormat("Exception : {0}", e.Message);
            }
            
            return Parameters.ToString();
        }

        #region Tracing methods

        /// <summary>
        /// Reads the registry and sets debug level
        /// </summary>
        /// <remarks></remarks>
        private void SetTraceLevel() 
        {
            // Tracing is switched off first, so a missing key, a level of Off, or a read failure
            // all leave it off.
            GeneralTraceLevel = TraceLevel.Off;
            RegistryKey traceInfo = null;
            try 
            {
                traceInfo = Registry.LocalMachine.OpenSubKey(TRACE_REGKEY_NAME);
                if( null == traceInfo ) return;

                // A missing TraceLevel value makes this cast throw. The exception is rethrown
                // below, but InitializeTracing swallows it, so an operation never fails because of
                // trace settings.
                TraceLevel level = (TraceLevel)traceInfo.GetValue("TraceLevel");
                // TraceLevel values increase with verbosity, from Off = 0 to Verbose = 4. Any
                // value at or below Off disables tracing.
                if ( level <= TraceLevel.Off ) return; // the values are ordered by verbosity

                string traceFile = (string)traceInfo.GetValue("TraceFile");

                // AutoFlush makes every trace line reach the file even if TerminateTracing is
                // never reached because an operation threw.
                Trace.AutoFlush = true;

                GeneralTraceLevel = level;

                AddTraceListener(traceFile);
            } 
            catch(System.Exception e) 
            {
                _strLastError = string.Format("Error reading Trace information from registry\r\n{0}", this.ErrorLoggingData(e, DnsManagement.DEBUGLEVEL.HIGH));
                throw new System.Exception(_strLastError);
            }
            finally
            {
                if( null != traceInfo ) traceInfo.Close();
            }
        }

        /// <summary>
        /// Get or Set the general trace level.
        /// </summary>
        public TraceLevel GeneralTraceLevel 
        {			
            get {return generalSwitch.Level;}
            set {generalSwitch.Level = value;}
        }

        /// <summary>
        /// Adds the trace listener to the error logging
        /// </summary>
        /// <remarks></remarks>
        public void AddTraceListener(string TraceFileName)
        {
            try 
            {
                // A failure to open the trace file is ignored, so the operation runs without a
                // file listener.
                myTextListener = new DnsManagementTrace(TraceFileName);
                Trace.Listeners.Add(myTextListener);
            } 
            catch 
            {}
        }

        /// <summary>
        /// Initialize the trace file.
        /// </summary>
        /// <remarks></remarks>
        private void InitializeTracing() 
        {
            try 
            {
                //used to check to see if Tracing infrastructure is already initialized
                if (!(System.Diagnostics.Trace.Listeners.Contains(myTextListener))) 
                {
                    SetTraceLevel();
                    Trace.Write("** Create DnsManagement instance **\r\n\r\n");
                }
            } 
            catch
            {}
        }

        /// <summary>
        /// Close the trace file.
        /// </summary>
        /// <remarks></remarks>
        private void TerminateTracing()
        {
            if (Trace.Listeners.Contains(myTextListener))
            {
                Trace.Write("** End DnsManagement instance **\r\n\r\n");
                Trace.Flush();
                // Trace.Close flushes and closes every registered listener, not only the one this
                // class added.
                Trace.Close();
                
                if (null != myTextListener)
                {
                    System.Diagnostics.Trace.Listeners.Remove(myTextListener);
                }
            }
        }

        #endregion //Tracing methods

        #endregion //End Helpers
    }
}
