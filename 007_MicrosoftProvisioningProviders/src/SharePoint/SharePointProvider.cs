/*
 * Maps a COM provisioning provider interface onto a local proxy that works on XML strings. Each
 * request method serializes the DOM node and calls the matching IMpfLocalProxy method on one
 * provider instance. It turns a SoapException into a plain Exception and imports the returned XML
 * back into the node. The target and rollback array live in the activated helper under keys "s"
 * and "x". So ActivateProvider must come first, and a non-read ProcessRequest must precede the
 * other phases. RollbackData flattens strings and string lists into one array.
 */
using System.Collections.Specialized;
using Microsoft.Win32;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Xml.Schema;
using System;
using System.Diagnostics;
using MSXML2;
using System.Runtime.InteropServices;
using Microsoft.Provisioning.Providers;
using System.Web.Services.Protocols;
using MPFProviderLib;
using System.Web.Services;
using System.Web.Services.Description;
namespace Microsoft.Provisioning.Providers.SharePoint {
		/// <summary>
		/// Packs a fixed number of strings and string lists into one flat array and back;
		/// constructor and GetArray must agree on both counts.
		/// </summary>
		public class RollbackData {
				public readonly string[] Strings;
				public readonly System.Collections.Specialized.StringCollection[] Collections;
				public RollbackData(int stringCount, int stringCollectionCount) {
						Strings = new string[stringCount];
						Collections = new System.Collections.Specialized.StringCollection[stringCollectionCount];
						for (int i = 0; i < stringCollectionCount; i++) {
								Collections[i] = new System.Collections.Specialized.StringCollection();
						}
				}
				/// <summary>
				/// Reads the layout GetArray writes: the first stringCount entries, then for each
				/// list a decimal count followed by that many items. With counts 1 and 1,
				/// ["a","2","x","y"] gives Strings ["a"] and one list ["x","y"]. A short array or a
				/// non-numeric count throws.
				/// </summary>
				public RollbackData(int stringCount, int stringCollectionCount, string[] rollback) {
						Strings = new string[stringCount];
						Collections = new System.Collections.Specialized.StringCollection[stringCollectionCount];
						int i;
						for (i = 0; i < stringCount; ++i) {
								Strings[i] = rollback[i];
						}
						int curIndex = stringCount;
						for (i = 0; i < stringCollectionCount; i++) {
								int count = System.Convert.ToInt32(rollback[curIndex]);
								++curIndex;
								Collections[i] = new System.Collections.Specialized.StringCollection();
								for (int ii = 0; ii < count; ii++) {
										Collections[i].Add(rollback[curIndex]);
										++curIndex;
								}
						}
				}
				/// <summary>
				/// Flattens in the same order: Strings ["a"] with lists ["x","y"] and [] gives
				/// ["a","2","x","y","0"], so an empty list still takes one slot.
				/// </summary>
				public string[] GetArray() {
						System.Collections.Specialized.StringCollection coll = new System.Collections.Specialized.StringCollection();
						foreach (String s in Strings) {
								coll.Add(s);
						}
						foreach (System.Collections.Specialized.StringCollection part in Collections) {
								int count = part.Count;
								coll.Add(count.ToString());
								for (int i = 0; i < count; i++) {
										coll.Add(part[i]);
								}
						}
						string[] list = new string[coll.Count];
						coll.CopyTo(list, 0);
						return list;
				}
		}
		[System.Runtime.InteropServices.ComVisibleAttribute(true)]
		public class SharePointProvider: MPFProviderLib.IProvProvider {
				#region Private members.
				protected readonly Provider provider = new Provider();
				#endregion
				private MPFProviderLib.IProvHelper activeProviderHelper;
				#region Utility methods.
				/// <summary>
				/// The new exception's message is the inner text of the fault's Detail element, and
				/// the SoapException is not attached as its inner exception.
				/// </summary>
				protected void Rethrow(System.Web.Services.Protocols.SoapException exIn) {
						throw new Exception(exIn.Detail.InnerText);
				}
				#endregion
				#region IProvProvider Members
				[System.CLSCompliantAttribute(false)]
				public void ActivateProvider(MPFProviderLib.IProvHelper activeProviderHelper) {
						// Every request method and the RollbackData property go through this
						// helper, so calls before activation fail.
						this.activeProviderHelper = activeProviderHelper;
				}
				public void DeactivateProvider() {
				}
				[System.CLSCompliantAttribute(false)]
				public void ProcessRequest(MSXML2.IXMLDOMNode node) {
						// Check for read flag.
						IXMLDOMNode typeNode = node.selectSingleNode("context/executeContext/@type");
						CallType callType = CallType.Process;
						// Any other type value counts as a processing call, whose target and
						// rollback data are saved below.
						if (typeNode.text == "read") callType = CallType.ProcessRead;
						#region Get arguments.
						// Find @target node.
						IXMLDOMNode targetNode = node.selectSingleNode("executeData/target");
						// Must exist.
						if (targetNode == null) {
								throw new Exception("Missing required 'target' node");
						}
						string target = targetNode.text;
						if (target == string.Empty) {
								throw new Exception("Required 'target' node is empty");
						}
						// Serialize node.
						string strXML = node.xml;
						// Call provider processing - get back rollback data.
						string[] rollbackData = new string[] {
								string.Empty
						};
						#endregion
						// Rollback starts as one empty string, the same placeholder the
						// RollbackData setter stores in place of null.
						try {
								((IMpfLocalProxy)provider).ProcessRequest(ref strXML, ref rollbackData, target);
						} catch (System.Web.Services.Protocols.SoapException ex) {
								this.Rethrow(ex);
						}
						// Test if processRequest is called from read or process context
						if (callType == CallType.Process) {
								// Reads skip this, so the target and rollback data of an earlier
								// processing call stay as they were. Later phases read the target
								// back from slot "s".
								activeProviderHelper.SetRollbackData("s", target);
								this.RollbackData = rollbackData;
						}
						// Runs for reads too, so the node always receives the XML the proxy handed
						// back.
						DomImporter.ImportExecuteData(node, strXML);
				}
				[System.CLSCompliantAttribute(false)]
				public void PrepareRequest(MSXML2.IXMLDOMNode node) {
						#region Get arguments.
						// Serialize node.
						string strXML = NodeXML(node);
						string[] rollbackData = this.RollbackData;
						// The target comes from slot "s" written by ProcessRequest, not from the
						// node passed in.
						string target = activeProviderHelper.GetRollbackData("s").ToString();
						#endregion
						// Call provider post processing.
						try {
								((IMpfLocalProxy)provider).PrepareRequest(ref strXML, ref rollbackData, target);
						} catch (System.Web.Services.Protocols.SoapException ex) {
								this.Rethrow(ex);
						}
						// Stores the array the proxy returned, so changes made here reach the
						// commit or rollback phase.
						this.RollbackData = rollbackData;
						DomImporter.ImportExecuteData(node, strXML);
				}
				[System.CLSCompliantAttribute(false)]
				public void CommitRequest(MSXML2.IXMLDOMNode node) {
						#region Get arguments.
						// Serialize node.
						string strXML = NodeXML(node);
						string[] rollbackData = this.RollbackData;
						string target = activeProviderHelper.GetRollbackData("s").ToString();
						#endregion
						// Call provider post processing.
						try {
								((IMpfLocalProxy)provider).CommitRequest(ref strXML, ref rollbackData, target);
						} catch (System.Web.Services.Protocols.SoapException ex) {
								this.Rethrow(ex);
						}
						this.RollbackData = rollbackData;
						DomImporter.ImportExecuteData(node, strXML);
				}
				[System.CLSCompliantAttribute(false)]
				public void RollbackRequest(MSXML2.IXMLDOMNode node) {
						#region Get arguments.
						// Serialize node.
						string strXML = NodeXML(node);
						string[] rollbackData = this.RollbackData;
						string target = activeProviderHelper.GetRollbackData("s").ToString();
						#endregion
						// Call provider post processing.
						try {
								((IMpfLocalProxy)provider).RollbackRequest(ref strXML, ref rollbackData, target);
						} catch (System.Web.Services.Protocols.SoapException ex) {
								this.Rethrow(ex);
						}
						// Unlike prepare and commit, this phase does not save the returned
						// rollback array.
						DomImporter.ImportExecuteData(node, strXML);
				}
				/// <summary>
				/// A null node yields a null string rather than an exception, and that null is
				/// passed on to the proxy.
				/// </summary>
				protected string NodeXML(MSXML2.IXMLDOMNode node) {
						if (node == null) {
								return null;
						} else {
								return node.xml;
						}
				}
				#endregion
				#region Utility methods.
				/// <summary>
				/// Backs the rollback array with the helper's "x" slot. The getter returns an empty
				/// array when nothing is stored and casts anything else to string[], which throws
				/// for other types. The setter replaces null with a one-element array holding an
				/// empty string, so null is never stored.
				/// </summary>
				protected string[] RollbackData {
						get {
								object data = activeProviderHelper.GetRollbackData("x");
								if (data != null) {
										return (string[])data;
								} else {
										return new string[] {
										};
								}
						}
						set {
								if (value == null) {
										value = new string[] {
												""
										};
								}
								activeProviderHelper.SetRollbackData("x", value);
						}
				}
				#endregion
				protected enum CallType {
						ProcessRead = 0, 
						Process = 1, 
						PostProcess = 2, 
				}
		}
}
