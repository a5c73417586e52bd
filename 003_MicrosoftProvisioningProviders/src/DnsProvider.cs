/*
 * Exposes DNS zone and resource-record operations to the provisioning framework as paired execute
 * and rollback handlers. Every handler reads its inputs from /executeXml/executeData of the
 * request node and opens a remoting proxy to a DnsManagement object on the named server. It then
 * makes its remote calls and appends the results as child elements of that same executeData
 * element. Reversible execute handlers save their inputs with ProviderHelper.SetRollbackData once
 * the remote work succeeds, and the rollback registered under the same name reads them back by key
 * to run the inverse call. Each handler brackets its work with InitializeTracing and
 * TerminateTracing.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Runtime.Remoting.Channels;
using Microsoft.Provisioning;
using Microsoft.Provisioning.ProviderBase;
using MSXML2;

namespace Microsoft.Provisioning.Providers
{
    /// <summary>
    /// The fields declared here all serve the optional trace file, so this class keeps no DNS state
    /// between handler calls. Whatever an execute handler must hand to its rollback goes through
    /// ProviderHelper's rollback data instead.
    /// </summary>
    public class DnsProvider : ManagedBase
    {
        /// <summary>
        /// InitializeTracing sets this from the enableTrace config value. TerminateTracing checks
        /// it, together with listener registration, before it closes anything.
        /// </summary>
        private bool enableExternalTrace = false;
        /// <summary>
        /// Path from the traceFile config value, handed to the ProviderTrace listener; an empty
        /// path keeps tracing off even when enableTrace is true.
        /// </summary>
        private string traceFilePath = "";
        /// <summary>
        /// This instance's listener in the process-wide Trace.Listeners collection. It stays null
        /// until tracing is first enabled, and after each handler TerminateTracing closes and
        /// removes it, so the next handler builds a new one.
        /// </summary>
        private ProviderTrace myProviderListener = null;

        /// <summary>
        /// Needs no setup: configuration is read from the .config file each time a value is needed,
        /// and tracing is set up anew inside each handler call.
        /// </summary>
        public DnsProvider() 
        { 
        }

        //*****************************************
        // create dns zone
        //*****************************************

        [ProviderMethodAttribute("CreateDNSZone", ProviderHandlerType.Execute, Description = "Allows MPF to create a DNS Zone", AccessType = ProviderAccessType.AnyThread)]
        public void CreateDNSZoneExecute(IXMLDOMNode node)
        {
            // Receives the zone file name from the remote CreateDNSZone call through its out
            // parameter. It is returned to the caller as a zoneFileName element and is not saved
            // for rollback.
            string zoneFileName = "";
            // Status text reported by the remote call; on success it becomes an operationStatus
            // element appended to executeData.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            // Tracing is set up before any input is read, so when the trace file is enabled, the
            // value traces below already reach it.
            Trace.WriteLine("Entering CreateDNSZoneExecute");
            
            Trace.WriteLine("Getting executeDataNode");
            // The leading slash makes the path start at the root of the document that contains
            // node, whichever node of it is passed. If there is no executeData element, the result
            // is null and the first GetRequiredElementValue call fails with a
            // NullReferenceException.
            IXMLDOMNode executeDataNode = node.selectSingleNode("/executeXml/executeData");
            Trace.WriteLine("executeData Node Retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string zoneType;
            string adminEmail;
            string commitFlag;
            string debugLevel;
            string propertyTree;

            Trace.WriteLine("Get the required elements");
            // Required values are read before the try block, so a missing or empty element throws
            // straight to the caller with its own message. It skips the catch block's trace,
            // rewrap and TerminateTracing.
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            // zoneName is also saved for rollback, so the value given here is the name
            // CreateDNSZoneRollback later deletes.
            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName: " + zoneName);
            
            // zoneType, like adminEmail and commitFlag below, is passed to the server as the
            // request's text; no value is checked or converted here.
            zoneType = GetRequiredElementValue(executeDataNode, @"zoneType");
            Trace.WriteLine("zoneType: " + zoneType);

            Trace.WriteLine("Get the optional elements");
            // An absent userName comes back as an empty string, which makes CreateRemoteDnsObject
            // send the process's default credentials instead of a user and password.
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);
            
            // Read like the other optional values but, unlike them, never written to the trace.
            password = GetOptionalElementValue(executeDataNode, @"password");

            // adminEmail is optional; when the request has none, the server receives an empty
            // string.
            adminEmail = GetOptionalElementValue(executeDataNode, "adminEmail");
            Trace.WriteLine("adminEmail: " + adminEmail);
            
            // commitFlag stays a string here; whatever meaning it has is decided by the remote
            // method.
            commitFlag = GetOptionalElementValue(executeDataNode, "commitFlag");
            Trace.WriteLine("commitFlag: " + commitFlag);
            
            // The path ends in an attribute, so this reads the logging attribute of a debugLevel
            // child element. A debugLevel element without that attribute also yields an empty
            // string.
            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);

            Trace.WriteLine("Get the propertyTree");
            // GetOptionalXmlString returns outer XML, so the server gets the whole <properties>
            // element with its tags, or an empty string when the request has none.
            propertyTree = GetOptionalXmlString(executeDataNode, @"properties");
            Trace.WriteLine("propertyTree: " + propertyTree);

            // From proxy creation on, every failure lands in the catch below, which traces it and
            // ends tracing before rethrowing.
            try
            {
                Trace.WriteLine("Create the RemoteDNS Object");
                // Only builds a proxy; the server is first contacted by the CreateDNSZone call, so
                // a wrong host, port or URI surfaces there.
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDNSObject dnsManager Created");

                // make method call to component here
                Trace.WriteLine("Calling remote object");
                // The server identifier and credentials already set the proxy's URL and channel,
                // and they are passed again here as arguments, so the remote method receives them
                // as well.
                dnsManager.CreateDNSZone(serverIdentifier, userName, password, zoneName, zoneType, adminEmail,
                                            commitFlag, debugLevel, propertyTree,
                                            out operationStatus, out zoneFileName);
                Trace.WriteLine("Returnining from remote object");

                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                // Output elements are created through executeData's ownerDocument so they belong
                // to the same document before being appended. Each lands after the existing
                // children, and here zoneFileName follows.
                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);
                Trace.WriteLine("operationStatus: " + operationStatus);

                // Appended after operationStatus, so readers find the two outputs in that order at
                // the end of executeData.
                IXMLDOMElement zoneFileNameNode = executeDataNode.ownerDocument.createElement("zoneFileName");
                zoneFileNameNode.text = zoneFileName;
                executeDataNode.appendChild(zoneFileNameNode);
                Trace.WriteLine("zoneFileName: " + zoneFileName);
                
                // save data for rollback
                Trace.WriteLine("Save data for rollback");
                // Rollback data is saved only after the remote call and the outputs have
                // succeeded, so a failed create leaves nothing for CreateDNSZoneRollback. Each key
                // here must match the one that handler reads.
                ProviderHelper.SetRollbackData(@"server", serverIdentifier);
                Trace.WriteLine("RollbackData - server: " + serverIdentifier);

                // The zone the rollback deletes is found again under this key.
                ProviderHelper.SetRollbackData(@"zoneName", zoneName);
                Trace.WriteLine("RollbackData - zoneName: " + zoneName);
                
                // The credentials are saved because the rollback runs without this request's
                // values and must open its own channel to the same server.
                ProviderHelper.SetRollbackData(@"userName", userName);
                Trace.WriteLine("RollbackData - userName: " + userName);

                // Saved for the rollback's channel like userName, and as elsewhere kept out of the
                // trace.
                ProviderHelper.SetRollbackData(@"password", password);

                // Keeps the logging level so the rollback's delete reports at the same level as
                // the create.
                ProviderHelper.SetRollbackData(@"debugLevel", debugLevel);
                Trace.WriteLine("RollbackData - debugLevel: " + debugLevel);

                // terminate tracing
                Trace.WriteLine("Leaving CreateDNSZoneExecute");
                // Closes and removes this call's trace listener. Only the success path reaches
                // this line; the catch below has its own call.
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving CreateDNSZoneExecute");
                TerminateTracing();
                // A new Exception carrying only the message, so catchers see neither the original
                // exception type nor its stack trace or inner exception.
                throw new Exception(ex.Message);
            }
        }

        
        /// <summary>
        /// Tied to CreateDNSZoneExecute by the shared "CreateDNSZone" name and the Rollback handler
        /// type. It undoes the create by deleting the zone, using only values that handler saved.
        /// </summary>
        [ProviderMethodAttribute("CreateDNSZone", ProviderHandlerType.Rollback, Description = "Allows MPF to rollback the dns zone that was created", AccessType = ProviderAccessType.AnyThread)]
        public void CreateDNSZoneRollback(IXMLDOMNode node)
        {
            // Status from the remote DeleteDNSZone call, appended to the rollback request's
            // executeData.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering CreateDNSZoneRollback Method");

            Trace.WriteLine("Getting executeDataNode");
            // Outputs go to the executeData of the node handed to this rollback call, not to the
            // document of the original execute request.
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string debugLevel;

            Trace.WriteLine("Get values saved for rollback");
            // Inputs come from rollback data, not from the request XML. They exist only if
            // CreateDNSZoneExecute got past its remote call and outputs, since it saves them last.
            serverIdentifier = ProviderHelper.GetRollbackData(@"server").ToString();
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);


            // Must read the same key, "zoneName", that the execute handler wrote.
            zoneName = ProviderHelper.GetRollbackData(@"zoneName").ToString();
            Trace.WriteLine("zoneName: " + zoneName);

            // An empty stored userName again selects default credentials in CreateRemoteDnsObject.
            userName = ProviderHelper.GetRollbackData(@"userName").ToString();
            Trace.WriteLine("userName: " + userName);

            password = ProviderHelper.GetRollbackData(@"password").ToString();

            // The saved logging level. zoneType, adminEmail, commitFlag and the property tree were
            // never saved, because the delete does not take them.
            debugLevel = ProviderHelper.GetRollbackData(@"debugLevel").ToString();
            Trace.WriteLine("debugLevel: " + debugLevel);


            try
            {
                Trace.WriteLine("Creating the RemoteDNSObject");
                // Builds the proxy from the saved server identifier, so the delete goes to the
                // server the zone was created on.
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDNSOject dnsManager created");

                // pass the values out to the COM wrapper
                Trace.WriteLine("Calling remote object");
                // Deleting is the inverse of creating; the same remote method also serves
                // DeleteDNSZoneExecute.
                dnsManager.DeleteDNSZone(serverIdentifier, userName, password, zoneName, debugLevel, out operationStatus);
                Trace.WriteLine("Returning from remote object");
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                // Status element for the rollback, built the same way as in the execute handlers.
                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);
                Trace.WriteLine("operationStatus: " + operationStatus);

                // terminate tracing
                Trace.WriteLine("Exiting CreateDNSZoneRollback method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving CreateDNSZoneRollback method");
                TerminateTracing();
                // Rethrowing lets a failed rollback reach the caller as an error rather than as a
                // normal return.
                throw new Exception(ex.Message);
            }
        }

        //*****************************************
        // reset secondaries
        //*****************************************

        [ProviderMethodAttribute("ResetSecondaries", ProviderHandlerType.Execute, Description = "Allows MPF to change the secondaries for a DNS Zone", AccessType = ProviderAccessType.AnyThread)]
        public void ResetSecondariesExecute(IXMLDOMNode node)
        {
            // Written twice, first by the snapshot read and then by the reset; only the reset's
            // value reaches the output.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering ResetSecondariesExecute method");
            
            Trace.WriteLine("Getting executeDataNode");
            // Same executeData lookup as the other handlers; this call's outputs are appended to
            // it.
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string secureSecondaries;
            string notify;
            string debugLevel;
            string notifyServers;
            string secondaryServers;
            string propertyTree;

            Trace.WriteLine("Get the required elements");
            // Required, and saved for rollback under the key "server".
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName"); 
            Trace.WriteLine("zoneName: " + zoneName);
            
            // Matched by the name attribute of a property element under properties, and it must
            // exist with non-empty text. The value is only traced, because the server receives it
            // inside propertyTree.
            secureSecondaries = GetRequiredElementValue(executeDataNode, @"properties/property[@name='SecureSecondaries']");
            Trace.WriteLine("SecureSecondaries: " + secureSecondaries);
            
            // Notify is required in the same way; together with SecureSecondaries it is the least
            // a reset request must carry.
            notify = GetRequiredElementValue(executeDataNode, @"properties/property[@name='Notify']");
            Trace.WriteLine("Notify: " + notify);

            Trace.WriteLine("Get the optional elements");
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);
            
            password = GetOptionalElementValue(executeDataNode, @"password");
            
            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);

            // NotifyServers may be absent or empty. Like SecondaryServers below, its value is
            // traced but reaches the server only as part of propertyTree.
            notifyServers = GetOptionalElementValue(executeDataNode, @"properties/property[@name='NotifyServers']");
            Trace.WriteLine("NotifyServers: " + notifyServers);
            
            secondaryServers = GetOptionalElementValue(executeDataNode, @"properties/property[@name='SecondaryServers']");
            Trace.WriteLine("SecondaryServers: " + secondaryServers);

            Trace.WriteLine("Get the propertyTree");
            // The full <properties> element, including every property read above, is what both
            // remote calls actually receive; when absent it becomes an empty string.
            propertyTree = GetOptionalXmlString(executeDataNode, @"properties");
            Trace.WriteLine("propertyTree: " + propertyTree);


            try
            {
                Trace.WriteLine("Create the RemoteDNS Object");
                // One proxy serves both the snapshot read and the reset.
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDNSObject dnsManager created");

                // the zone before the reset holds the settings the rollback sets back
                string zoneBefore;
                // The snapshot read also gets the request's propertyTree. Its XML answer is kept
                // as a raw string, not parsed, and never placed in the output.
                dnsManager.GetDNSZone(serverIdentifier, userName, password, zoneName, debugLevel, propertyTree, out operationStatus, out zoneBefore);

                // pass the values out to the COM wrapper
                Trace.WriteLine("Calling Remote object");
                // Runs only after the snapshot call returned, so a failed read stops the handler
                // before any secondaries change; this call overwrites operationStatus.
                dnsManager.ResetSecondaries(serverIdentifier, userName, password, zoneName, debugLevel, propertyTree, out operationStatus);
                Trace.WriteLine("Returning from remote object");
                
                // place returned values (out parameters) in the output XML...
                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                // Only the reset's status is reported; the snapshot's status is not kept.
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);
                Trace.WriteLine("operationStatus: " + operationStatus);
                
                // save data for rollback
                ProviderHelper.SetRollbackData(@"server", serverIdentifier);
                Trace.WriteLine("Rollback Data - server: " + serverIdentifier);

                // The stored keys match those ResetSecondariesRollback reads, "server" included.
                ProviderHelper.SetRollbackData(@"zoneName", zoneName);
                Trace.WriteLine("Rollback Data - zoneName: " + zoneName);

                ProviderHelper.SetRollbackData(@"userName", userName);
                Trace.WriteLine("Rollback Data - userName: " + userName);

                // Stored for the rollback's channel and left out of the trace.
                ProviderHelper.SetRollbackData(@"password", password);

                ProviderHelper.SetRollbackData(@"debugLevel", debugLevel);
                Trace.WriteLine("Rollback Data - debugLevel: " + debugLevel);

                // The zone's properties from before the reset: ResetSecondariesRollback sends back
                // their SecureSecondaries, Notify, SecondaryServers and NotifyServers.
                ProviderHelper.SetRollbackData(@"propertyTree", zoneBefore);
                // The whole snapshot text goes to the trace along with the other rollback values.
                Trace.WriteLine("Rollback Data - propertyTree: " + zoneBefore);

                // terminate tracing
                Trace.WriteLine("Exiting ResetSecondariesExecute method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving ResetSecondariesExecute");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Registered as the rollback for "ResetSecondaries". It sends the snapshot taken before
        /// the reset back through the same ResetSecondaries remote method, so one method both
        /// applies and restores the settings.
        /// </summary>
        [ProviderMethodAttribute("ResetSecondaries", ProviderHandlerType.Rollback, Description = "Allows MPF to rollback a call to ResetSecondaries", AccessType = ProviderAccessType.AnyThread)]
        public void ResetSecondariesRollback(IXMLDOMNode node)
        {
            // Status of the restoring call, appended to this rollback's executeData.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering ResetSecondariesRollback Method");

            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string debugLevel;
            string propertyTree;


            Trace.WriteLine("Get values saved for rollback");
            // All six values come from rollback data written by ResetSecondariesExecute after its
            // reset succeeded.
            serverIdentifier = ProviderHelper.GetRollbackData(@"server").ToString();
            Trace.WriteLine("serverIdentifer: " + serverIdentifier);
            
            zoneName = ProviderHelper.GetRollbackData(@"zoneName").ToString();
            Trace.WriteLine("zoneName: " + zoneName);

            userName = ProviderHelper.GetRollbackData(@"userName").ToString();
            Trace.WriteLine("userName: " + userName);

            password = ProviderHelper.GetRollbackData(@"password").ToString();

            debugLevel = ProviderHelper.GetRollbackData(@"debugLevel").ToString();
            Trace.WriteLine("debugLevel: " + debugLevel);

            // This is the GetDNSZone output string saved by the execute handler, not the request's
            // <properties> element, and it goes to the server unchanged.
            propertyTree = ProviderHelper.GetRollbackData(@"propertyTree").ToString();
            Trace.WriteLine("propertyTree: " + propertyTree);

            try
            {
                Trace.WriteLine("Creating the RemoteDnsObject");
                // Same server and credentials as the reset being undone.
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // pass the values out to the COM wrapper
                Trace.WriteLine("Calling the remote object");
                // Unlike PauseDNSZoneRollback, this undo calls the same remote method as its
                // execute handler, only with the earlier settings as its tree.
                dnsManager.ResetSecondaries(serverIdentifier, userName, password, zoneName, debugLevel, propertyTree, out operationStatus);
                Trace.WriteLine("Returning from the remote object");
                // place returned values (out parameters) in the output XML...
                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                
                executeDataNode.appendChild(outputOperationStatusNode);
                Trace.WriteLine("operationStatus: " + operationStatus);

                // terminate tracing
                Trace.WriteLine("Exiting ResetSecondariesRollback method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving ResetSecondariesRollback");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }


        //*****************************************
        // delete dns zone
        //*****************************************

        [ProviderMethodAttribute("DeleteDNSZone", ProviderHandlerType.Execute, Description = "Allows MPF to delete a dns zone", AccessType = ProviderAccessType.AnyThread)]
        public void DeleteDNSZoneExecute(IXMLDOMNode node)
        {
            // Status from the remote delete, the only output of this handler.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering DeleteDNSZoneExecute method");

            Trace.WriteLine("Getting the executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string debugLevel;

            Trace.WriteLine("Get the required elements");
            // Required, like zoneName below; both fail before any remote call when missing or
            // empty.
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName" + zoneName);

            Trace.WriteLine("Get the optional elements");
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);
            
            password = GetOptionalElementValue(executeDataNode, @"password");

            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);

            try
            {
                Trace.WriteLine("Creating the RemoteDnsObject");
                // Proxy to the server that holds the zone.
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // pass the values out to the COM wrapper
                Trace.WriteLine("Calling the remote object");
                // Saves no rollback data, and no rollback handler in this class is registered for
                // "DeleteDNSZone", so the deletion stands once this call returns.
                dnsManager.DeleteDNSZone(serverIdentifier, userName, password, zoneName, debugLevel, out operationStatus);
                Trace.WriteLine("Returning from the remote object");
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                // The status element is the only thing appended to executeData.
                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);
                Trace.WriteLine("operationStatus: " + operationStatus);

                // terminate tracing
                Trace.WriteLine("Exiting DeleteDNSZoneExecute method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving DeleteDNSZoneExecute");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        //*****************************************
        // get dns zone
        //*****************************************
        [ProviderMethodAttribute("GetDNSZone", ProviderHandlerType.Execute, Description = "Allows MPF to get a dns zone", AccessType = ProviderAccessType.AnyThread)]
        public void GetDNSZoneExecute(IXMLDOMNode node)
        {
            // Status from GetDNSZone.
            string operationStatus = "";
            // XML text of the zone's properties as the server returns it; AddPropertiesToOutput
            // parses it into the output.
            string outputProperties = "";

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string debugLevel;
            string propertyTree;
            

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering GetDNSZoneExecute Method");

            Trace.WriteLine("Getting the executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            Trace.WriteLine("Get the required elements");
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName: " + zoneName);

            Trace.WriteLine("Get the optional elements");
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);
            
            password = GetOptionalElementValue(executeDataNode, @"password");

            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);
            
            Trace.WriteLine("Get the propertyTree");
            // Optional here, unlike in the resource-record create and modify handlers. The element
            // is passed as given, or as an empty string when absent.
            propertyTree = GetOptionalXmlString(executeDataNode, @"properties");
            Trace.WriteLine("propertyTree: " + propertyTree);

            try
            {
                Trace.WriteLine("Creating the RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // pass the values out to the COM wrapper
                Trace.WriteLine("Calling the remote object");
                // A read only; nothing is saved for rollback.
                dnsManager.GetDNSZone(serverIdentifier, userName, password, zoneName, debugLevel, propertyTree, out operationStatus, out outputProperties);
                Trace.WriteLine("Returning from the remote object");
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                // Replaces the request's <properties> element with one built from the server's
                // answer, so the caller finds the zone's properties where it put its own. This
                // element comes before operationStatus at the end of executeData.
                AddPropertiesToOutput(ref executeDataNode, outputProperties);
                Trace.WriteLine("propertyTree: " + outputProperties);

                // Appended after the properties element.
                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                
                executeDataNode.appendChild(outputOperationStatusNode);
                Trace.WriteLine("operationStatus: " + operationStatus);

                // terminate tracing
                Trace.WriteLine("Exiting GetDNSZoneExecute method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving CreateDNSZoneExecute");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        //*****************************************
        // pause dns zone
        //*****************************************

        [ProviderMethodAttribute("PauseDNSZone", ProviderHandlerType.Execute, Description = "Allows MPF to pause a DNS Zone", AccessType = ProviderAccessType.AnyThread)]
        public void PauseDNSZoneExecute(IXMLDOMNode node)
        {
            // Status from PauseDNSZone.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering PauseDNSZoneExecute Method");

            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string debugLevel;

            Trace.WriteLine("Get Required elements");
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName: " + zoneName);

            Trace.WriteLine("Get the optional elements");
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);
            
            password = GetOptionalElementValue(executeDataNode, @"password");

            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);

            try
            {
                Trace.WriteLine("Creating the RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // make method call to component here
                Trace.WriteLine("Calling Remote object");
                // The pause is undone by PauseDNSZoneRollback, which resumes the zone with the
                // values saved below.
                dnsManager.PauseDNSZone(serverIdentifier, userName, password, zoneName, debugLevel, out operationStatus);
                Trace.WriteLine("Returning from remote object");
                
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                // The status is traced before its element is created; the order has no effect on
                // the output.
                Trace.WriteLine("operationStatus: " + operationStatus);

                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);
                
                // save data for rollback
                Trace.WriteLine("Saving Data for rollback");

                // Same key names as ResumeDNSZoneExecute saves, each read back by the rollback
                // registered under the same method name.
                ProviderHelper.SetRollbackData(@"server", serverIdentifier);
                Trace.WriteLine("serverIdentifier: " + serverIdentifier);

                ProviderHelper.SetRollbackData(@"zoneName", zoneName);
                Trace.WriteLine("zoneName: " + zoneName);

                ProviderHelper.SetRollbackData(@"userName", userName);
                Trace.WriteLine("userName: " + userName);
                
                ProviderHelper.SetRollbackData(@"password", password);
                
                ProviderHelper.SetRollbackData(@"debugLevel", debugLevel);
                Trace.WriteLine("debugLevel: " + debugLevel);

                // terminate tracing
                Trace.WriteLine("Exiting PauseDNSZoneExecute Method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving PauseDNSZoneExecute");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        
        /// <summary>
        /// Undoes a pause by resuming the zone; unlike PauseDNSZoneExecute, it also reports the
        /// server's zoneWasModified flag.
        /// </summary>
        [ProviderMethodAttribute("PauseDNSZone", ProviderHandlerType.Rollback, Description = "Allows MPF to roll back the pause of the DNS Zone", AccessType = ProviderAccessType.AnyThread)]
        public void PauseDNSZoneRollback(IXMLDOMNode node)
        {
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering PauseDNSZoneRollback Method");

            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string debugLevel;

            Trace.WriteLine("Get values that were saved for rollback");
            // All values come from the rollback data PauseDNSZoneExecute saved.
            serverIdentifier = ProviderHelper.GetRollbackData(@"server").ToString();
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = ProviderHelper.GetRollbackData(@"zoneName").ToString();
            Trace.WriteLine("zoneName: " + zoneName);

            userName = ProviderHelper.GetRollbackData(@"userName").ToString();
            Trace.WriteLine("userName: " + userName);

            password = ProviderHelper.GetRollbackData(@"password").ToString();

            debugLevel = ProviderHelper.GetRollbackData(@"debugLevel").ToString();
            Trace.WriteLine("debugLevel: " + debugLevel);

            try
            {
                Trace.WriteLine("Creating RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // pass the values out to the COM wrapper
                bool zoneWasModified = false;
                Trace.WriteLine("Calling Remote Object");
                // The resume's second out parameter tells whether the zone changed; the initial
                // false is replaced by whatever the server reports.
                dnsManager.ResumeDNSZone(serverIdentifier, userName, password, zoneName, debugLevel, out operationStatus, out zoneWasModified);
                Trace.WriteLine("Returning from Remote Object");
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                Trace.WriteLine("operationStatus: " + operationStatus);

                // operationStatus is appended first, then zoneWasModified.
                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                
                executeDataNode.appendChild(outputOperationStatusNode);
                Trace.WriteLine("zoneWasModified: " + zoneWasModified.ToString());

                IXMLDOMElement zoneModifiedNode = executeDataNode.ownerDocument.createElement("zoneWasModified");
                // bool.ToString writes "True" or "False" with a capital first letter, so output
                // readers must compare against those spellings.
                zoneModifiedNode.text = zoneWasModified.ToString();
                
                executeDataNode.appendChild(zoneModifiedNode);
                
                // terminate tracing
                Trace.WriteLine("Exiting PauseDNSZoneRollback Method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving PauseDNSZoneRollback");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }


        //*****************************************
        // resume dns zone
        //*****************************************

        [ProviderMethodAttribute("ResumeDNSZone", ProviderHandlerType.Execute, Description = "Allows MPF to resume a DNS Zone", AccessType = ProviderAccessType.AnyThread)]
        public void ResumeDNSZoneExecute(IXMLDOMNode node)
        {
            // Status from ResumeDNSZone.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering ResumeDNSZoneExecute method");
            
            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string debugLevel;

            Trace.WriteLine("Get the required elements");
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName: " + zoneName);

            Trace.WriteLine("Get the optional elements");
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);
            
            password = GetOptionalElementValue(executeDataNode, @"password");

            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);

            // Declared before the try though used only inside it; as an out argument it is always
            // assigned when the remote call returns normally.
            bool zoneWasModified = false;

            try
            {
                Trace.WriteLine("Creating RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // make method call to component here
                Trace.WriteLine("Calling remote object");
                // The same remote call PauseDNSZoneRollback makes; here the values are then saved
                // so ResumeDNSZoneRollback can pause the zone again.
                dnsManager.ResumeDNSZone(serverIdentifier, userName, password, zoneName, debugLevel, out operationStatus, out zoneWasModified);
                Trace.WriteLine("Returning from remote object");
                
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                Trace.WriteLine("operationStatus: " + operationStatus);

                // Output order matches PauseDNSZoneRollback: operationStatus, then
                // zoneWasModified.
                IXMLDOMElement operationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                operationStatusNode.text = operationStatus;
                executeDataNode.appendChild(operationStatusNode);
                Trace.WriteLine("zoneWasModified: " + zoneWasModified.ToString());

                IXMLDOMElement zoneModifiedNode = executeDataNode.ownerDocument.createElement("zoneWasModified");
                // Example: a server report of true gives the element text "True".
                zoneModifiedNode.text = zoneWasModified.ToString();
                executeDataNode.appendChild(zoneModifiedNode);

                // save data for rollback
                Trace.WriteLine("Save Data for rollback");
                // Same key names as PauseDNSZoneExecute uses.
                ProviderHelper.SetRollbackData(@"server", serverIdentifier);
                Trace.WriteLine("serverIdentifier: " + serverIdentifier);

                ProviderHelper.SetRollbackData(@"zoneName", zoneName);
                Trace.WriteLine("zoneName: " + zoneName);
                
                ProviderHelper.SetRollbackData(@"userName", userName);
                Trace.WriteLine("userName: " + userName);

                // Password and debugLevel are saved one after the other; only debugLevel is
                // traced.
                ProviderHelper.SetRollbackData(@"password", password);
                ProviderHelper.SetRollbackData(@"debugLevel", debugLevel);

                Trace.WriteLine("debugLevel: " + debugLevel);

                // terminate tracing
                Trace.WriteLine("Exiting ResumeDNSZoneExecute Method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving ResumeDNSZoneExecute");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Undoes a resume by pausing the zone again. PauseDNSZone returns only a status, so no
        /// zoneWasModified element is written.
        /// </summary>
        [ProviderMethodAttribute("ResumeDNSZone", ProviderHandlerType.Rollback, Description = "Allows MPF to rollback a resume DNS Zone call", AccessType = ProviderAccessType.AnyThread)]
        public void ResumeDNSZoneRollback(IXMLDOMNode node)
        {
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering ResumeDNSZoneRollback method");

            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string debugLevel;

            Trace.WriteLine("Get values that were saved for rollback");
            // Values come from ResumeDNSZoneExecute's rollback data.
            serverIdentifier = ProviderHelper.GetRollbackData(@"server").ToString();
            Trace.WriteLine("server: " + serverIdentifier);

            zoneName = ProviderHelper.GetRollbackData(@"zoneName").ToString();
            Trace.WriteLine("zoneName: " + zoneName);

            userName = ProviderHelper.GetRollbackData(@"userName").ToString();
            Trace.WriteLine("userName: " + userName);

            password = ProviderHelper.GetRollbackData(@"password").ToString();

            debugLevel = ProviderHelper.GetRollbackData(@"debugLevel").ToString();
            Trace.WriteLine("debugLevel: " + debugLevel);

            try
            {
                Trace.WriteLine("Creating RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // pass the values out to the COM wrapper
                Trace.WriteLine("Calling Remote Object");
                // Pausing is the inverse of the resume being rolled back.
                dnsManager.PauseDNSZone(serverIdentifier, userName, password, zoneName, debugLevel, out operationStatus);
                Trace.WriteLine("Returning from Remote Object");
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                Trace.WriteLine("operationStatus: " + operationStatus);

                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);

                // terminate tracing
                Trace.WriteLine("Exiting PauseDNSZoneRollback method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving PauseDNSZoneRollback");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }


        //*****************************************
        // reload dns zone
        //*****************************************

        [ProviderMethodAttribute("ReloadDNSZone", ProviderHandlerType.Execute, Description = "Allows MPF to reload the DNS Zone", AccessType = ProviderAccessType.AnyThread)]
        public void ReloadDNSZoneExecute(IXMLDOMNode node)
        {
            // Status from ReloadDNSZone.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();
            
            Trace.WriteLine("Entering ReloadDNSZoneExecute Method");

            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string debugLevel;


            Trace.WriteLine("Get Required Elements");
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName: " + zoneName);

            Trace.WriteLine("Get the Optional Elements");
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);
            
            password = GetOptionalElementValue(executeDataNode, @"password");

            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);

            try
            {
                Trace.WriteLine("Creating RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // make method call to component here
                Trace.WriteLine("Calling remote object");
                // The reload returns only a status and saves no rollback data; no rollback handler
                // here is registered for "ReloadDNSZone".
                dnsManager.ReloadDNSZone(serverIdentifier, userName, password, zoneName, debugLevel, out operationStatus);
                Trace.WriteLine("Returning from remote object");
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                Trace.WriteLine("operationStatus: " + operationStatus);

                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);

                // terminate tracing
                Trace.WriteLine("Exiting ReloadDNSZoneExecute Method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving ReloadDNSZoneExecute");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        //*****************************************
        // refresh dns zone
        //*****************************************

        [ProviderMethodAttribute("RefreshDNSZone", ProviderHandlerType.Execute, Description = "Allows MPF to refresh the DNS Zone", AccessType = ProviderAccessType.AnyThread)]
        public void RefreshDNSZoneExecute(IXMLDOMNode node)
        {
            // Status from RefreshDNSZone.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering RefreshDNSZoneExecute Method");
            
            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string debugLevel;

            Trace.WriteLine("Get the Required elements");
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName: " + zoneName);

            Trace.WriteLine("Get the optional elements");
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);

            password = GetOptionalElementValue(executeDataNode, @"password");
            
            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);

            try
            {
                Trace.WriteLine("Creating the RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager Created");
                
                // make method call to component here
                Trace.WriteLine("Calling the Remote Object");
                // Same inputs and output shape as ReloadDNSZoneExecute; only the remote method
                // differs, and nothing is saved for rollback.
                dnsManager.RefreshDNSZone(serverIdentifier, userName, password, zoneName, debugLevel, out operationStatus);
                Trace.WriteLine("Returning from remote object");
                
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                Trace.WriteLine("operationStatus: " + operationStatus);
                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);

                // terminate tracing
                Trace.WriteLine("Exiting RefreshDNSZoneExecute Method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving RefreshDNSZoneExecute");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        //*****************************************
        // create resource record
        //*****************************************

        [ProviderMethodAttribute("CreateResourceRecord", ProviderHandlerType.Execute, Description = "Allows MPF to create a resource record", AccessType = ProviderAccessType.AnyThread)]
        public void CreateResourceRecordExecute(IXMLDOMNode node)
        {
            // Status from CreateResourceRecord.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();
            
            Trace.WriteLine("Entering CreateResourceRecordExecute method");
            
            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string rrType;
            string commitFlag;
            string debugLevel;
            string rrName;
            string propertyTree;


            Trace.WriteLine("Get the required elements");
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName: " + zoneName);

            // rrType is required by every resource-record handler in this class and is passed on
            // as the request's text.
            rrType = GetRequiredElementValue(executeDataNode, @"rrType");
            Trace.WriteLine("rrType: " + rrType);

            Trace.WriteLine("Get the Optional Elements");
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);
            
            password = GetOptionalElementValue(executeDataNode, @"password");

            // Optional and passed as text. It is saved below so the rollback's delete receives the
            // same value.
            commitFlag = GetOptionalElementValue(executeDataNode, @"commitFlag");
            Trace.WriteLine("commitFlag: " + commitFlag);
           
            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);
            
            // Optional at create time but saved regardless, so the rollback's delete gets an empty
            // name when the request had none.
            rrName = GetOptionalElementValue(executeDataNode, @"rrName");
            Trace.WriteLine("rrName: " + rrName);

            Trace.WriteLine("Get the Property Tree");
            // Unlike the zone handlers, the record's properties are required: a request without a
            // <properties> element throws before any remote call.
            propertyTree = GetRequiredXmlString(executeDataNode, @"properties");
            Trace.WriteLine("propertyTree: " + propertyTree);

            try
            {
                Trace.WriteLine("Creating RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // make method call to component here
                Trace.WriteLine("Calling remote object");
                // The create returns only a status; the request's own propertyTree is what later
                // identifies the record to the rollback.
                dnsManager.CreateResourceRecord(serverIdentifier, userName, password, zoneName, rrType, commitFlag, debugLevel, propertyTree, out operationStatus);
                Trace.WriteLine("returning from remote object");
                // save data for rollback
                Trace.WriteLine("Saving data for rollback");

                // Saved under "serverIdentifier", not "server" as most handlers use.
                // CreateResourceRecordRollback reads this same key, so the two must change
                // together.
                ProviderHelper.SetRollbackData(@"serverIdentifier", serverIdentifier);
                Trace.WriteLine("serverIdentifier: " + serverIdentifier);

                ProviderHelper.SetRollbackData(@"zoneName", zoneName);
                Trace.WriteLine("zoneName: " + zoneName);

                // rrType travels to the delete unchanged.
                ProviderHelper.SetRollbackData(@"rrType", rrType);
                Trace.WriteLine("rrType: " + rrType);

                ProviderHelper.SetRollbackData(@"userName", userName);
                Trace.WriteLine("userName: " + userName);
                // Saved for the rollback's channel without being traced.
                ProviderHelper.SetRollbackData(@"password", password);

                ProviderHelper.SetRollbackData(@"commitFlag", commitFlag);
                Trace.WriteLine("commitFlag: " + commitFlag);

                ProviderHelper.SetRollbackData(@"debugLevel", debugLevel);
                Trace.WriteLine("debugLevel: " + debugLevel);
                
                // The request's full <properties> element is saved as given and becomes the
                // property tree of the rollback's delete.
                ProviderHelper.SetRollbackData(@"propertyTree", propertyTree);
                Trace.WriteLine("propertyTree: " + propertyTree);
                
                ProviderHelper.SetRollbackData(@"rrName", rrName);
                Trace.WriteLine("rrName: " + rrName);

                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add operationStatus to output");
                Trace.WriteLine("operationStatus: " + operationStatus);

                // Here rollback data is saved before the status element is appended, so a failure
                // while building the output throws after the data was stored.
                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;

                executeDataNode.appendChild(outputOperationStatusNode);

                // terminate tracing
                Trace.WriteLine("Exiting CreateResourceRecordExecute Method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving CreateResourceRecordExecute");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        //*****************************************
        // create resource record
        //*****************************************

        [ProviderMethodAttribute("CreateResourceRecord", ProviderHandlerType.Rollback, Description = "Allows MPF to rollback the rr just created", AccessType = ProviderAccessType.AnyThread)]
        public void CreateResourceRecordRollback(IXMLDOMNode node)
        {
            // Status from DeleteResourceRecord.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering CreateResourceRecordRollback Method");

            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string rrType;
            string commitFlag;
            string debugLevel;
            string propertyTree;
            string rrName;
            
            Trace.WriteLine("Get data saved for rollback");

            // Reads "serverIdentifier", matching the key CreateResourceRecordExecute wrote rather
            // than the "server" key of the other pairs.
            serverIdentifier = ProviderHelper.GetRollbackData(@"serverIdentifier").ToString();
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);
            
            // The extra parentheses around the call change nothing; the stored object's ToString
            // gives the value.
            zoneName = (ProviderHelper.GetRollbackData(@"zoneName")).ToString();
            Trace.WriteLine("zoneName: " + zoneName);

            userName = (ProviderHelper.GetRollbackData(@"userName")).ToString();
            Trace.WriteLine("userName: " + userName);
           
            password = ProviderHelper.GetRollbackData(@"password").ToString();
            
            rrType = (ProviderHelper.GetRollbackData(@"rrType")).ToString();
            Trace.WriteLine("rrType: " + rrType);

            // commitFlag goes to the delete unchanged.
            commitFlag = ProviderHelper.GetRollbackData(@"commitFlag").ToString();
            Trace.WriteLine("commitFlag: " + commitFlag);

            debugLevel = ProviderHelper.GetRollbackData(@"debugLevel").ToString();
            Trace.WriteLine("debugLevel: " + debugLevel);

            // The create request's original <properties> element, now passed to the delete.
            propertyTree = ProviderHelper.GetRollbackData(@"propertyTree").ToString();
            Trace.WriteLine("propertyTree: " + propertyTree);

            // Empty when the create request had no rrName.
            rrName = ProviderHelper.GetRollbackData(@"rrName").ToString();
            Trace.WriteLine("rrName: " + rrName);
            
            try
            {
                Trace.WriteLine("Creating the RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager Created");

                // pass the values out to the COM wrapper
                Trace.WriteLine("Calling remote Object");
                // The delete gets the same zone, type, name, commitFlag, logging level and
                // property tree that the create sent. Its argument order differs from
                // CreateResourceRecord's, with rrName right after rrType.
                dnsManager.DeleteResourceRecord(serverIdentifier, userName, password, zoneName, rrType, rrName, commitFlag, debugLevel, propertyTree, out operationStatus);
                Trace.WriteLine("Returning from Remote object");
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                Trace.WriteLine("operationStatus: " + operationStatus);

                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);

                // terminate tracing
                Trace.WriteLine("Exiting CreateResourceRecordRollback method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
               
                // terminate tracing
                Trace.WriteLine("Leaving CreateResourceRecordRollback");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        //*****************************************
        // modify resource record
        //*****************************************

        [ProviderMethodAttribute("ModifyResourceRecord", ProviderHandlerType.Execute, Description = "Allows MPF to modify a resource record", AccessType = ProviderAccessType.AnyThread)]
        public void ModifyResourceRecordExecute(IXMLDOMNode node)
        {
            // Status text, written by the snapshot read and then overwritten by the modify.
            string operationStatus = "";
            // Holds first the record's properties before the change, then the server's answer to
            // the modify.
            string outputProperties = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering ModifyResourceRecordExecute method");
            
            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string rrType;
            string rrName;
            string commitFlag;
            string debugLevel;
            string propertyTree;

            Trace.WriteLine("Get the Required elements");
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName: " + zoneName);

            rrType = GetRequiredElementValue(executeDataNode, @"rrType");
            Trace.WriteLine("rrType: " + rrType);

            Trace.WriteLine("Get the optional elements");
            // Optional; an empty name goes to the read, the modify and the rollback alike.
            rrName = GetOptionalElementValue(executeDataNode, @"rrName");
            Trace.WriteLine("rrName: " + rrName);
            
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);
            
            password = GetOptionalElementValue(executeDataNode, @"password");
            
            commitFlag = GetOptionalElementValue(executeDataNode, @"commitFlag");
            Trace.WriteLine("commitFlag: " + commitFlag);
            
            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);

            Trace.WriteLine("Get the Property Tree");
            // Required. It is read below as having recordCurrent and recordUpdate children, from
            // which the rollback tree is built.
            propertyTree = GetRequiredXmlString(executeDataNode, @"properties");
            Trace.WriteLine("propertyTree: " + propertyTree);

            try
            {
                Trace.WriteLine("Creating RemoteDnsObject");
                // One proxy serves both the snapshot read and the modify.
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // the record before the change holds the values the rollback sets back
                dnsManager.GetResourceRecord(serverIdentifier, userName, password, zoneName, rrType, rrName, debugLevel, GetOptionalXmlString(executeDataNode, @"properties/recordCurrent"), out operationStatus, out outputProperties);
                // The read above filters by the request's properties/recordCurrent element, or by
                // an empty string when there is none. Its answer is parsed here so single
                // properties can later be looked up by name; loadXML's result is not checked.
                DOMDocument recordBefore = new DOMDocumentClass();
                recordBefore.loadXML(outputProperties);

                // make method call to component here
                Trace.WriteLine("Calling remote object");
                // Overwrites operationStatus and outputProperties from the read; the snapshot is
                // already held in recordBefore.
                dnsManager.ModifyResourceRecord(serverIdentifier, userName, password, zoneName, rrType, rrName, commitFlag, debugLevel, propertyTree, out operationStatus, out outputProperties);
                Trace.WriteLine("Returning from remote object");
                // place returned values (out parameters) in the output XML..
                Trace.WriteLine("Add output variables to output");
                Trace.WriteLine("propertyTreeXml: " + outputProperties);
                // Puts the record's properties after the change into the output, replacing the
                // request's <properties> element.
                AddPropertiesToOutput(ref executeDataNode, outputProperties);
                Trace.WriteLine("operationStatus: " + operationStatus);
                
                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);

                // save data for rollback
                Trace.WriteLine("Save data for rollback");
                ProviderHelper.SetRollbackData(@"server", serverIdentifier);
                Trace.WriteLine("serverIdentifier: " + serverIdentifier);

                ProviderHelper.SetRollbackData(@"zoneName", zoneName);
                Trace.WriteLine("zoneName: " + zoneName);
                
                ProviderHelper.SetRollbackData(@"userName", userName);
                Trace.WriteLine("userName: " + userName);

                ProviderHelper.SetRollbackData(@"password", password);

                ProviderHelper.SetRollbackData(@"rrType", rrType);
                Trace.WriteLine("rrType: " + rrType);

                ProviderHelper.SetRollbackData(@"rrName", rrName);
                Trace.WriteLine("rrName: " + rrName);

                ProviderHelper.SetRollbackData(@"commitFlag", commitFlag);
                Trace.WriteLine("commitFlag: " + commitFlag);

                ProviderHelper.SetRollbackData(@"debugLevel", debugLevel);
                Trace.WriteLine("debugLevel: " + debugLevel);

                // The rollback selects the record by the request's filters with the values set here,
                // and sets back the values these properties had before the change.
                DOMDocument request = new DOMDocumentClass();
                // The request's tree is parsed again. As outer XML it begins with the <properties>
                // element itself, which is why the paths below start with properties/.
                request.loadXML(propertyTree);
                // Will describe the record as it is after the change, so the rollback can match
                // it.
                string recordCurrent = "";
                // Will hold the values the updated properties had before the change.
                string recordUpdate = "";
                // Selects, in document order, every recordCurrent property whose name is not also
                // in recordUpdate, together with every recordUpdate property. Example:
                // recordCurrent A=1, B=2 and recordUpdate B=3 yield A=1 and B=3.
                foreach (IXMLDOMNode property in request.selectNodes(@"properties/recordCurrent/property[not(@name = ../../recordUpdate/property/@name)] | properties/recordUpdate/property"))
                {
                    // .xml gives each property's full markup, so the pieces concatenate into child
                    // elements for the new recordCurrent.
                    recordCurrent += property.xml;
                }
                // For each updated name, the snapshot supplies the earlier property; in the
                // example, B=2.
                foreach (IXMLDOMNode property in request.selectNodes(@"properties/recordUpdate/property"))
                {
                    // The name is placed between single quotes in the XPath. A name the snapshot
                    // lacks makes selectSingleNode return null and the .xml access throw, sending
                    // control to the catch after the modify has already run.
                    recordUpdate += recordBefore.selectSingleNode(@"properties/property[@name='" + ((IXMLDOMElement)property).getAttribute("name") + "']").xml;
                }
                // In the example the tree becomes <recordCurrent> with A=1 and B=3, then
                // <recordUpdate> with B=2. That is the same shape as a request, so the rollback
                // can hand it to ModifyResourceRecord as is.
                propertyTree = "<properties><recordCurrent>" + recordCurrent + "</recordCurrent><recordUpdate>" + recordUpdate + "</recordUpdate></properties>";
                // Stored last, after all other rollback values.
                ProviderHelper.SetRollbackData(@"propertyTree", propertyTree);
                Trace.WriteLine("propertyTree: " + propertyTree);

                // terminate tracing
                Trace.WriteLine("Exiting ModifyResourceRecordExecute Method");
                TerminateTracing();

            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving ModifyResourceRecordExecute");
                TerminateTracing();
                throw new Exception(ex.Message);

            }
        }

        /// <summary>
        /// Registered as the rollback for "ModifyResourceRecord"; it calls the same remote method
        /// with the tree rebuilt by the execute handler. That tree's recordCurrent matches the
        /// record after the change, and its recordUpdate holds the earlier values.
        /// </summary>
        [ProviderMethodAttribute("ModifyResourceRecord", ProviderHandlerType.Rollback, Description = "Allows MPF to rollback the ModifyResouceRecord call", AccessType = ProviderAccessType.AnyThread)]
        public void ModifyResourceRecordRollback(IXMLDOMNode node)
        {
            // Status of the restoring modify.
            string operationStatus = "";
            // The server's answer to the restoring modify, put into this rollback's output.
            string outputProperties = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering ModifyResourceRollback Method");

            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string rrType;
            string rrName;
            string commitFlag;
            string debugLevel;
            string propertyTree;

            Trace.WriteLine("Get values that were saved for rollback");
            // Values come from ModifyResourceRecordExecute's rollback data, read under the same
            // keys.
            serverIdentifier = ProviderHelper.GetRollbackData(@"server").ToString();
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = ProviderHelper.GetRollbackData(@"zoneName").ToString();
            Trace.WriteLine("zoneName: " + zoneName);

            userName = ProviderHelper.GetRollbackData(@"userName").ToString();
            Trace.WriteLine("userName: " + userName);

            password = ProviderHelper.GetRollbackData(@"password").ToString();

            rrType = ProviderHelper.GetRollbackData(@"rrType").ToString();
            Trace.WriteLine("rrType: " + rrType);

            // May be empty if the modify request had no rrName.
            rrName = ProviderHelper.GetRollbackData(@"rrName").ToString();
            Trace.WriteLine("rrName: " + rrName);

            commitFlag = ProviderHelper.GetRollbackData(@"commitFlag").ToString();
            Trace.WriteLine("commitFlag: " + commitFlag);

            debugLevel = ProviderHelper.GetRollbackData(@"debugLevel").ToString();
            Trace.WriteLine("debugLevel: " + debugLevel);

            // The rebuilt tree, not the request's original <properties> element.
            propertyTree = ProviderHelper.GetRollbackData(@"propertyTree").ToString();
            Trace.WriteLine("propertyTree: " + propertyTree);


            try
            {
                Trace.WriteLine("Creating RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // pass the values out to the COM wrapper
                Trace.WriteLine("Calling remote Object");
                dnsManager.ModifyResourceRecord(serverIdentifier, userName, password, zoneName, rrType, rrName, commitFlag, debugLevel, propertyTree, out operationStatus, out outputProperties);
                Trace.WriteLine("Returning from remote object");
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                Trace.WriteLine("propertyTreeXml: " + outputProperties);
                // The rollback's output gets the record's properties as the server reports them
                // after the restore, replacing any <properties> element in its own request.
                AddPropertiesToOutput(ref executeDataNode, outputProperties);
                Trace.WriteLine("operationStatus: " + operationStatus);

                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);

                // terminate tracing
                Trace.WriteLine("Exiting ModifyResourceRecordRollback Method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving ModifyResourceRecordRollback");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        //*****************************************
        // delete resource record
        //*****************************************

        [ProviderMethodAttribute("DeleteResourceRecord", ProviderHandlerType.Execute, Description = "Allows MPF to delete a resource record", AccessType = ProviderAccessType.AnyThread)]
        public void DeleteResourceRecordExecute(IXMLDOMNode node)
        {
            // Status from DeleteResourceRecord.
            string operationStatus = "";

            // initialize tracing
            InitializeTracing();

            Trace.WriteLine("Entering DeleteResourceRecordExecute Method");

            Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string rrType;
            string rrName;
            string commitFlag;
            string debugLevel;
            string propertyTree;

            Trace.WriteLine("Get the required elements");
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName: " + zoneName);

            rrType = GetRequiredElementValue(executeDataNode, @"rrType");
            Trace.WriteLine("rrType: " + rrType);

            Trace.WriteLine("Get the optional elements");
            rrName = GetOptionalElementValue(executeDataNode, @"rrName");
            Trace.WriteLine("rrName: " + rrName);
            
            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);
            
            password = GetOptionalElementValue(executeDataNode, @"password");
            
            commitFlag = GetOptionalElementValue(executeDataNode, @"commitFlag");
            Trace.WriteLine("commitFlag: " + commitFlag);

            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);

            Trace.WriteLine("Get propertyTree");
            // Optional here, although CreateResourceRecordExecute requires it; when absent, the
            // delete receives an empty string.
            propertyTree = GetOptionalXmlString(executeDataNode, @"properties");
            Trace.WriteLine("propertyTree: " + propertyTree);

            try
            {
                Trace.WriteLine("Creating RemoteDnsObject");
                DnsManagement dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager Created");

                // pass the values out to the COM wrapper
                Trace.WriteLine("Calling remote object");
                // Saves no rollback data, and no rollback handler here is registered for
                // "DeleteResourceRecord", so the removal stands once this returns.
                dnsManager.DeleteResourceRecord(serverIdentifier, userName, password, zoneName, rrType, rrName, commitFlag, debugLevel, propertyTree, out operationStatus);
                Trace.WriteLine("Returning from RemoteObject");
                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                Trace.WriteLine("operationStatus: " + operationStatus);

                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);

                // terminate tracing
                Trace.WriteLine("Exiting DeleteResourceRecordExecute method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving DeleteResourceRecordExecute");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        //*****************************************
        // get resource record
        //*****************************************
        [ProviderMethodAttribute("GetResourceRecord", ProviderHandlerType.Execute, Description = "Allows MPF to get the properties of the resource record", AccessType = ProviderAccessType.AnyThread)]
        public void GetResourceRecordExecute(IXMLDOMNode node)
        {
            // Status from GetResourceRecord.
            string operationStatus = "";
            // XML text of the record's properties as the server returns it.
            string outputProperties = "";

            // initialize tracing
            InitializeTracing();

             Trace.WriteLine("Entering GetResourceRecordExecute method");

           Trace.WriteLine("Getting executeDataNode");
            IXMLDOMNode executeDataNode = node.selectSingleNode(@"/executeXml/executeData");
            Trace.WriteLine("executeDataNode retrieved");

            string serverIdentifier;
            string userName;
            string password;
            string zoneName;
            string rrType;
            string rrName;
            string debugLevel;
            string propertyTree;


            Trace.WriteLine("Get the Required Elements");
            serverIdentifier = GetRequiredElementValue(executeDataNode, @"serverIdentifier");
            Trace.WriteLine("serverIdentifier: " + serverIdentifier);

            zoneName = GetRequiredElementValue(executeDataNode, @"zoneName");
            Trace.WriteLine("zoneName: " + zoneName);

            rrType = GetRequiredElementValue(executeDataNode, @"rrType");
            Trace.WriteLine("rrType: " + rrType);

            Trace.WriteLine("Get optional elements");
            // Optional; passed to the read as given.
            rrName = GetOptionalElementValue(executeDataNode, @"rrName");
            Trace.WriteLine("rrName: " + rrName);

            userName = GetOptionalElementValue(executeDataNode, @"userName");
            Trace.WriteLine("userName: " + userName);

            password = GetOptionalElementValue(executeDataNode, @"password");
            
            debugLevel = GetOptionalElementValue(executeDataNode, @"debugLevel/@logging");
            Trace.WriteLine("debugLevel: " + debugLevel);

            Trace.WriteLine("Get the propertyTree");
            // Optional tree passed to the read; empty when absent.
            propertyTree = GetOptionalXmlString(executeDataNode, @"properties");
            Trace.WriteLine("propertyTree: " + propertyTree);

            try
            {
                Trace.WriteLine("Creating RemoteDnsObject");
                // The proxy is declared and assigned in two steps, with the same effect as the
                // other handlers' single line.
                DnsManagement dnsManager;
                dnsManager = CreateRemoteDnsObject(serverIdentifier, userName, password);
                Trace.WriteLine("RemoteDnsObject dnsManager created");

                // pass the values out to the COM wrapper
                Trace.WriteLine("Calling Remote object");
                // A read only: nothing is saved for rollback.
                dnsManager.GetResourceRecord(serverIdentifier, userName, password, zoneName, rrType, rrName, debugLevel, propertyTree, out operationStatus, out outputProperties);
                Trace.WriteLine("Returning from remote object");
                Trace.WriteLine("Error occurred in calling remote object");

                // place returned values (out parameters) in the output XML...
                Trace.WriteLine("Add output variables to output");
                
                Trace.WriteLine("propertyTreeXml: " + outputProperties);
                // Replaces the request's <properties> element with the record's properties from
                // the server, placed before operationStatus.
                AddPropertiesToOutput(ref executeDataNode, outputProperties);
                Trace.WriteLine("operationStatus: " + operationStatus);

                IXMLDOMElement outputOperationStatusNode = executeDataNode.ownerDocument.createElement("operationStatus");
                outputOperationStatusNode.text = operationStatus;
                executeDataNode.appendChild(outputOperationStatusNode);

                // terminate tracing
                Trace.WriteLine("Exiting GetResourceRecordExecute method");
                TerminateTracing();
            }
            catch (Exception ex)
            {
                // output the error
                Trace.WriteLine("Error: " + ex.Message.ToString());
                operationStatus = ex.Message.ToString();
                // rethrow so process is interrupted and proper rollbacks occur.
                // terminate tracing
                Trace.WriteLine("Leaving GetResourceRecordExecute");
                TerminateTracing();
                throw new Exception(ex.Message);
            }
        }

        //*****************************************
        // add properties method
        //*****************************************
        private void AddPropertiesToOutput(ref IXMLDOMNode mpfXml, string wmiProperties)
        {
            // Rebuilds the <properties> child of mpfXml from the server's property XML. mpfXml is
            // passed by ref but never reassigned; the change is made to the node itself, which the
            // caller's reference shares.
            Trace.WriteLine("Entering AddPropertiesToOutput Method");
            
            IXMLDOMElement outputPropertiesNode = null;

            Trace.WriteLine("outputPropertiesNode created");

            // Look for the existing <properties> element
            outputPropertiesNode = (IXMLDOMElement)mpfXml.selectSingleNode("properties");
            Trace.WriteLine("outputPropertiesNode set to current XML blob if one existed");
            
            // if the <properties> element exists, remove it.
            if(null != outputPropertiesNode)
            {
                // Removing the old element keeps a single <properties> child; the request's input
                // tree is discarded, not merged with the server's.
                mpfXml.removeChild(outputPropertiesNode);
            }
            Trace.WriteLine("If an XML Blob existed, it was removed");

            // Created through the owner document so it can be appended to mpfXml.
            outputPropertiesNode = mpfXml.ownerDocument.createElement("properties");
            Trace.WriteLine("new properties node created");
            
            // The server's text is parsed into a separate document. Only names and texts are
            // copied across, so no node moves between documents.
            DOMDocument doc = new DOMDocumentClass();
            // loadXML's result is not checked. Text that does not parse leaves the document empty,
            // no property matches below, and an empty <properties> element replaces the old one.
            doc.loadXML(wmiProperties);
            Trace.WriteLine("Return from WMI loaded into XML Document");

            // Only property elements directly under a root properties element are copied; any
            // other structure in the answer is dropped.
            IXMLDOMNodeList wmiPropertyList = doc.selectNodes("properties/property");
            Trace.WriteLine("Collection of property nodes obtained");
            foreach (IXMLDOMNode wmiProperty in wmiPropertyList)
            {
                // One new property element per source property, in source order.
                IXMLDOMElement newPropertyNode = mpfXml.ownerDocument.createElement("property");
                Trace.WriteLine("Create a new node for the output document");

                // Only the name attribute is copied; other attributes on the source property are
                // left out.
                newPropertyNode.setAttribute("name", ((IXMLDOMElement)wmiProperty).getAttribute("name"));
                Trace.WriteLine("Set the name of the attribute to match current node");

                // set the value of the node
                Trace.WriteLine("Set the value of the node to match that of the current node");
                // A text node counts as a child, so a property holding plain text also enters this
                // branch and is handled by the zero-values case below.
                if (wmiProperty.childNodes.length > 0)
                {
                    Trace.WriteLine("child nodes: " + wmiProperty.childNodes.length);
                    
                    // Only direct <value> children count as a list.
                    IXMLDOMNodeList wmiValueList = wmiProperty.selectNodes("value");
                    Trace.WriteLine("Getting the value nodes");
                    if (0 == wmiValueList.length)
                    {
                        // Example: a property whose only content is the text 3600 has one child
                        // and no <value>, so the copy gets the text 3600. Other child elements are
                        // flattened into their combined text.
                        newPropertyNode.text = wmiProperty.text;
                    }
                    else
                    {
                        // Example: two <value> children with texts a and b become two new <value>
                        // elements with those texts, in order. Any markup inside a value is
                        // reduced to its text.
                        foreach (IXMLDOMNode wmiValue in wmiValueList)
                        {
                            IXMLDOMElement newValueNode = mpfXml.ownerDocument.createElement("value");
                            Trace.WriteLine("Create a new node for the output doc");

                            newValueNode.text = wmiValue.text;
                            Trace.WriteLine("Set the text of the node");

                            newPropertyNode.appendChild(newValueNode);
                            Trace.WriteLine("Adding the new node to the outputPropertyNode");
                        }
                    }
                }
                else
                {
                    // No children means an empty property, so the copy gets empty text.
                    newPropertyNode.text = wmiProperty.text;
                }

                // add the new node to the output stream
                outputPropertiesNode.appendChild(newPropertyNode);
                Trace.WriteLine("Newly-created node to the output stream");
            }
            // add properties to the stream
            mpfXml.appendChild(outputPropertiesNode);
            // The new <properties> lands after all existing children, so elements the caller
            // appends later, such as operationStatus, follow it.
            Trace.WriteLine("outputProperties appended to the output stream");
            Trace.WriteLine("Exiting AddPropertiesToOutput Method");
        }



        //*****************************************
        // helper method GetRequiredElementValue
        //-------------------------------------
        private string GetRequiredElementValue(IXMLDOMNode currentRoot, string nodeToGet)
        {
            // Returns the text of the first node nodeToGet selects below currentRoot. An absent
            // node and an empty text both throw, naming the path, e.g. "The required element
            // 'zoneName' is missing".
            Trace.WriteLine("Entering GetRequiredElementValue method");
            string returnValue = "";            
            // The path is relative to currentRoot, which every caller passes as executeData. So
            // "zoneName" means a direct child, and a path like properties/property[@name='Notify']
            // reaches deeper.
            IXMLDOMNode foundNode = currentRoot.selectSingleNode(nodeToGet);
            Trace.WriteLine("Set foundNode to " + nodeToGet);
            if (null == foundNode)
            {
                throw new Exception("The required element '" + nodeToGet + "' is missing");
            }
            // string.ToString with a format provider returns the same string, so this is the node
            // text as MSXML gives it. For an element, that is the combined text of all its
            // descendants.
            returnValue = foundNode.text.ToString(System.Globalization.CultureInfo.CurrentUICulture);
            // An element that exists but holds no text throws with the "must not be empty"
            // message.
            if (returnValue.Length == 0)
            {
                throw new Exception("The required element '" + nodeToGet + "' must not be empty");
            }
            Trace.WriteLine("Required Element: " + returnValue);
            Trace.WriteLine("Exiting GetRequiredElementValue Method");
            return returnValue;
        }


        //*****************************************
        // helper method GetRequiredXmlString
        //-------------------------------------
        private string GetRequiredXmlString(IXMLDOMNode currentRoot, string nodeToGet)
        {
            
            // Returns the selected node's outer XML, its own tags included, e.g.
            // "<properties>...</properties>", so receivers get a complete element rather than its
            // contents.
            Trace.WriteLine("Entering GetRequiredXmlString Method");
            string returnValue = "";
            IXMLDOMNode foundNode = currentRoot.selectSingleNode(nodeToGet);
            Trace.WriteLine("Set foundNode to " + nodeToGet);
            // Both messages speak of the properties tree whatever nodeToGet is; the handlers here
            // call this only for "properties".
            if (null == foundNode)
            {
                throw new Exception("The required properties tree is missing");
            }
            returnValue = foundNode.xml.ToString(System.Globalization.CultureInfo.CurrentUICulture);
            if (returnValue.Length == 0)
            {
                throw new Exception("The required properties tree must not be empty");
            }
            Trace.WriteLine("Required Xml String: " + returnValue);
            Trace.WriteLine("Exiting GetRequiredXmlString Method");
            return returnValue;
        }

        /* ++++++++++++++++++++++++++++++++++++++++++++++++++ */
        /* HELPER METHOD GetOptionalXmlString               */
        /* ++++++++++++++++++++++++++++++++++++++++++++++++++ */
        private string GetOptionalXmlString(IXMLDOMNode currentRoot, string nodeToGet)
        {
            
            // Same as GetRequiredXmlString, but an absent node gives an empty string instead of an
            // exception; it is also used for the nested properties/recordCurrent path.
            Trace.WriteLine("Entering GetOptionalXmlString Method");
            string returnValue = "";
            IXMLDOMNode foundNode = currentRoot.selectSingleNode(nodeToGet);
            Trace.WriteLine("Set foundNode to " + nodeToGet);
            if (null == foundNode)
            {
                returnValue = "";
            }
            else
            {
                // Outer XML again, so an empty <properties/> element still returns its tag text,
                // not an empty string.
                returnValue = foundNode.xml.ToString(System.Globalization.CultureInfo.CurrentUICulture);
            }
            Trace.WriteLine("Optional Xml String: " + returnValue);
            Trace.WriteLine("Exiting GetOptionalXmlString Method");
            return returnValue;
        }
        /* ---------------------------------------------------------
        * helper method GetOptionalElementValue
        * ------------------------------------------------------- */
        private string GetOptionalElementValue(IXMLDOMNode currentRoot, string nodeToGet)
        {
            // Relies on the NullReferenceException from reading .text of a null selectSingleNode
            // result to detect an absent node. Absent and empty both give an empty string, so
            // callers cannot tell them apart.
            Trace.WriteLine("Entering GetOptionalElementValue method");
            string returnValue="";
            try
            {
                // For an attribute path such as debugLevel/@logging, the text is the attribute
                // value.
                returnValue = currentRoot.selectSingleNode(nodeToGet).text.ToString(System.Globalization.CultureInfo.CurrentUICulture);
            }
            catch (NullReferenceException)
            {
                returnValue = "";
            }
            Trace.WriteLine("Optional Element: " + returnValue);
            Trace.WriteLine("Exiting GetOptionalElementValue method");
            return returnValue;
        }//GetOptionalElementValue

        /// <summary>
        /// Returns a remoting proxy for the DnsManagement object on serverName, with credentials
        /// set on its channel. Every handler calls it inside its try block, so failures here are
        /// traced and rethrown there.
        /// </summary>
        private DnsManagement CreateRemoteDnsObject(string serverName, string userName, string password)
        {
            Trace.WriteLine("Entering CreateRemoteDnsObject Method");
            DnsManagement dnsManager;
            // Activator.GetObject only builds a transparent proxy from the URL that BuildClientURL
            // assembles; nothing is sent until the first method call.
            dnsManager = (DnsManagement)Activator.GetObject(typeof(DnsManagement), BuildClientURL(serverName));
            Trace.WriteLine("Get the proxy object to the remote object");
            // Only NotSupportedException is caught; any other error while setting channel
            // properties goes to the calling handler's catch.
            try
            {
            // A non-empty userName sends an explicit user and password; an absent name arrives
            // from GetOptionalElementValue as an empty string.
            if (userName.Length > 0)
            {
                Trace.WriteLine("Adding Credentials");
                IDictionary channelProperties = ChannelServices.GetChannelSinkProperties(dnsManager);
                // The username is traced; the password is not.
                channelProperties["username"] = userName;
                Trace.WriteLine("Username: " + userName);
                channelProperties["password"] = password;
            }
            else
            {
                // With no userName, the process's own identity is sent through
                // CredentialCache.DefaultCredentials.
                IDictionary channelProperties = ChannelServices.GetChannelSinkProperties(dnsManager);
                channelProperties["credentials"] = CredentialCache.DefaultCredentials;
                Trace.WriteLine("Using Default Credentials");
            }
            }
            catch (NotSupportedException e)
            {
                // A channel that takes no credentials (Mono's) refuses the property; the call goes on without it.
                Trace.WriteLine("Channel refuses credentials, calling without them: " + e.Message);
            }
            Trace.WriteLine("Returning dnsManager");
            Trace.WriteLine("Exiting CreateRemoteDnsObject method");
            // The proxy goes back without having contacted the server; the caller's first remote
            // call is where reachability and credentials are put to use.
            return dnsManager;
        }

        /* ---------------------------------------------------------
        * helper method BuildClientURL
        * ------------------------------------------------------- */
        private string BuildClientURL(string serverName)
        {
            Trace.WriteLine("Entering BuildClientURL method");
            string clientUrl = GetConfigValue("remotingProtocol") + "://";
            Trace.WriteLine("Getting Configuration Value 'remotingProtocol' for clientUrl");
            // The request's serverIdentifier is used as the host part exactly as given.
            clientUrl += serverName + ":" + GetConfigValue("remotingPort") + "/";
            Trace.WriteLine("Adding serverName & remotingPort to clientUrl");
            // Each GetConfigValue call reloads the config file, so building one URL reads it three
            // times.
            clientUrl += GetConfigValue("remotingUri");
            Trace.WriteLine("Adding remotingUri to clientUrl");
            Trace.WriteLine("ClientUrl: " + clientUrl);
            Trace.WriteLine("Exiting BuildClientUrl method");
            return clientUrl;
        }

        /* ---------------------------------------------------------
        * helper method GetConfigValue
        * ------------------------------------------------------- */
        private string GetConfigValue(string key)
        {
            // Looks up an appSettings entry in the file beside this assembly, e.g. Provider.dll
            // reads Provider.dll.config. The file is parsed anew on every call.
            string dllPath = System.Reflection.Assembly.GetExecutingAssembly().Location.ToString();
            string configFile = dllPath + ".config";

            XmlDocument doc = new XmlDocument();
            // A missing or malformed config file throws here.
            doc.Load(configFile);
            // The key is placed in single quotes in the XPath. A missing key makes
            // SelectSingleNode return null and .Value throw a NullReferenceException, which
            // InitializeTracing swallows and the handlers' catch blocks rethrow.
            return doc.SelectSingleNode("configuration/appSettings/add[@key='" + key + "']/@value").Value.ToString();
        }


        /// <summary>
        /// Adds a file trace listener when enableTrace is true and traceFile is non-empty. Any
        /// failure leaves tracing off without an error, such as a missing config file or an
        /// enableTrace value that Convert.ToBoolean rejects.
        /// </summary>
        private void InitializeTracing()
        {
            try
            {
                // Skips the setup while this instance's listener is still registered, so one
                // instance does not add its listener twice.
                if (false == Trace.Listeners.Contains(myProviderListener))
                {
                    // check to see if tracing is turned on
                    enableExternalTrace = System.Convert.ToBoolean(GetConfigValue("enableTrace"));
                    traceFilePath = GetConfigValue("traceFile");
                    // Both conditions must hold; enableTrace with an empty path adds nothing.
                    if ((enableExternalTrace) && (traceFilePath.Length != 0))
                    {
                        // AutoFlush is a process-wide Trace setting and stays on after
                        // TerminateTracing.
                        Trace.AutoFlush = true;
                        myProviderListener = new ProviderTrace(traceFilePath);
                        // Trace.Listeners is shared by the whole process, so while registered this
                        // listener also receives trace output written by other code.
                        Trace.Listeners.Add(myProviderListener);
                    }//if (enableExternalTrace && traceFilePath.Length>0)
                }//if (!Trace.Listeners.Contains(myProviderListener) )
            }
            catch
            {
                //want this to fail silently
            }

        }//InitializeTracing

        /// <summary>
        /// Undoes InitializeTracing only when this instance's listener is registered and tracing
        /// was enabled; otherwise it has no effect.
        /// </summary>
        private void TerminateTracing()
        {
            //First, see if need to do anything
            if ((Trace.Listeners.Contains(myProviderListener) && enableExternalTrace))
            {
                //flush the Trace buffer
                Trace.Flush();
                //close my listener, not the other listeners of the process
                myProviderListener.Close();
                //remove my listener
                if (null != myProviderListener)
                {
                    // Once removed, the next InitializeTracing finds the listener absent, reads
                    // the config again and builds a new one.
                    Trace.Listeners.Remove(myProviderListener);
                }
            }//if (Trace.Listeners.Contains(myProviderListener) && enableExternalTrace)
        }//method: TerminateTracing
    }
}
