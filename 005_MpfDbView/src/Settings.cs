/*
 * Holds the program's user settings in static objects for the window, the batch manager panes and
 * the server options. They are persisted as one XML string, stored as a registry value under the
 * current user. Save builds the XML through each section's save method. Load reads the string
 * back, resets every section to defaults, and then lets each section overwrite what its element
 * contains. Store supplies node writing, typed reading with fallback defaults, and an XML
 * pretty-printer, and a path helper looks for resource files beside the executable and in two
 * fixed locations relative to it.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MpfDbView
{
	public class Settings
	{
		private Settings()
		{
			// this class all static,
			// so make constructor private
		}


		//
		// data members
		//
		private const string strRegKey   = @"SOFTWARE\Microsoft\Provisioning\MpfDbView";
		private const string strRegValue = "Settings";


		//
		// public data
		//
		public static SettingsUi			ui			   = new SettingsUi();
		public static SettingsBatchManager	batchManager   = new SettingsBatchManager();
		public static SettingsOptions       options        = new SettingsOptions();


		//
		// methods
		//
		private static void SetDefault()
		{
			ui.SetDefault();
			batchManager.SetDefault();
			options.SetDefault();
		}



		//**********************************************************
		// Xml
		//**********************************************************
		private static XmlDocument saveXml()
		{
			XmlDocument	xmlDoc    = new XmlDocument();
			// The root element is MpfDbView, with one child per section in the order ui,
			// batchManager, options.
			xmlDoc.LoadXml("<MpfDbView/>");
			XmlElement	xmlRoot   = xmlDoc.DocumentElement;

			// ui
			//
			XmlElement xmlChild = xmlDoc.CreateElement("ui");
			xmlRoot.AppendChild(xmlChild);
			ui.save(xmlChild);

			// batchManager
			//
			xmlChild = xmlDoc.CreateElement("batchManager");
			xmlRoot.AppendChild(xmlChild);
			batchManager.save(xmlChild);

			//options
			//

			xmlChild = xmlDoc.CreateElement("options");
			xmlRoot.AppendChild(xmlChild);
			options.save(xmlChild);

			return xmlDoc;
		}


		private static void loadXml(XmlDocument xmlDoc)
		{
			// Resetting first means any section, or any value inside one, that is absent from the
			// stored XML ends up at its default rather than keeping an earlier value.
			SetDefault();

			// root 
			//
			XmlElement	xmlRoot   = xmlDoc.DocumentElement;
			XmlElement	xmlChild;

			// ui
			//
			xmlChild  = (XmlElement)xmlRoot.SelectSingleNode("ui");
			// A missing section element leaves that section at the defaults just set.
			if (xmlChild != null) ui.load(xmlChild);

			// batchManager
			//
			xmlChild  = (XmlElement)xmlRoot.SelectSingleNode("batchManager");
			if (xmlChild != null) batchManager.load(xmlChild);

			// options
			//
			xmlChild  = (XmlElement)xmlRoot.SelectSingleNode("options");
			if(xmlChild != null) options.load(xmlChild);
		}



		//**********************************************************
		// Save
		//**********************************************************
		public static void Save()
		{
			XmlDocument xmlDoc        = saveXml();
			// The whole document is stored as a single string value. CreateSubKey opens the key,
			// or creates it if it is absent.
			string      strSettings   = xmlDoc.InnerXml;
			RegistryKey regProvKey    = Registry.CurrentUser.CreateSubKey(strRegKey);

			if (regProvKey != null)
			{
				regProvKey.SetValue(strRegValue, strSettings);
				regProvKey.Close();
			}
		}


		//**********************************************************
		// Load
		//**********************************************************
		public static void Load()
		{
			// When the key or value is missing or empty, nothing changes and the static objects
			// keep their current values.
			RegistryKey regProvKey  = Registry.CurrentUser.OpenSubKey(strRegKey);

			if (regProvKey != null)
			{
				object objSettings = regProvKey.GetValue(strRegValue);
				regProvKey.Close();

				if (objSettings != null)
				{
					string strSettings = objSettings.ToString();
			
					if (strSettings != null && strSettings != "")
					{
						XmlDocument xmlDoc = new XmlDocument();
						// With no resolver, external resources referenced by the stored XML are
						// not fetched during parsing.
						xmlDoc.XmlResolver = null;

						try
						{
							xmlDoc.LoadXml(strSettings);
							loadXml(xmlDoc);
						}
						catch (XmlException)
						{
							// Stored text that is not well-formed XML resets every section to
							// defaults.
							SetDefault();
						}
					}
				}
			}
		}




		//**********************************************************
		// Path
		//**********************************************************

		public static string BMFilterPath
		{ 
			// Both paths go through descriptionPath, which can return a path whose file does not
			// exist.
			get { return descriptionPath("BmFilter.xml"); }
		}


		public static string BMColumnsPath
		{ 
			get { return descriptionPath("BmColumns.xml"); }
		}


		// hack to get the absolute path of any one of the resource files,
		// totally dependent on the deployment scenario
		//
		private static string descriptionPath(string strFileName)
		{
			// Tries three candidates in turn and returns the first that exists, or the third if
			// none do. Example for an executable at X\a\b\c\app.exe: first X\a\b\c\name, then
			// X\a\name, then X\private\maps\Tools\MpfDbView\name.
			string strFilePath;
			string strSep = new string(System.IO.Path.DirectorySeparatorChar, 1);

			strFilePath = System.IO.Path.GetFullPath(
				System.IO.Path.GetDirectoryName(Application.ExecutablePath)
				+strSep+strFileName
			);

			if (!File.Exists(strFilePath))
			{
				// probably located in \MPF\enterprise_build\bin\MpfDbView
				// so strip off the last 2 path segments, and retry
				strFilePath = Application.ExecutablePath;
				strFilePath = System.IO.Path.GetDirectoryName(strFilePath);
				strFilePath = System.IO.Path.GetDirectoryName(strFilePath);
				strFilePath = System.IO.Path.GetDirectoryName(strFilePath);
				strFilePath = System.IO.Path.GetFullPath(strFilePath+strSep+strFileName);
			}

			if (!File.Exists(strFilePath))
			{
				// probably located in C:\Program Files\Microsoft Provisioning Framework\MpfDbView
				// so strip off the last 3 path segments, and add the old 'prov_build' path instead
				strFilePath = Application.ExecutablePath;
				strFilePath = System.IO.Path.GetDirectoryName(strFilePath);
				strFilePath = System.IO.Path.GetDirectoryName(strFilePath);
				strFilePath = System.IO.Path.GetDirectoryName(strFilePath);
				strFilePath = System.IO.Path.GetDirectoryName(strFilePath);
				strFilePath = strFilePath+strSep+"private";
				strFilePath = strFilePath+strSep+"maps";
				strFilePath = strFilePath+strSep+"Tools";
				strFilePath = strFilePath+strSep+"MpfDbView";
				strFilePath = System.IO.Path.GetFullPath(strFilePath+strSep+strFileName);
			}

			return strFilePath;
		}

	}
	


	//**********************************************************
	// SettingsUi
	//**********************************************************
	public partial class SettingsUi
	{
		//
		// public data
		//
		public FormWindowState	FrameState;
		public Size				FrameSize;



		//
		// construction
		//
		public SettingsUi()
		{
			SetDefault();
		}


		//
		// methods
		//
		public void save(XmlElement xmlRoot)
		{
			// FrameState is stored as the enum's integer, and FrameSize as width and height
			// separated by a space, for example 800 600, which is the form load parses.
			Store.addNode(xmlRoot, "frameState", ((int)FrameState).ToString());
			Store.addNode(xmlRoot, "frameSize",  Store.text(FrameSize));
		}


		public void load(XmlElement xmlRoot)
		{
			// A missing or unparsable value keeps the current state or size.
			FrameState = (FormWindowState)Store.nodeInt(xmlRoot, "frameState", (int)FrameState);
			FrameSize  = Store.nodeSize(xmlRoot, "frameSize", FrameSize);
		}
	}



	//**********************************************************
	// SettingsBatchManager
	//**********************************************************
	public class SettingsBatchManager
	{
		//
		// public data
		//
		public int			FilterHeight;
		
		/// <summary>
		/// These are the column sets for the batch and action lists and their two detail panes.
		/// </summary>
		public ColumnArray	BatchList;
		public ColumnArray	ActionList;
		public ColumnArray	BatchDetail;
		public ColumnArray	ActionDetail;
		public int			ActionRequestHeight;
		
		public bool			AllRecords;
		public string		PageSize;
		public bool			AllBatches;


		//
		// construction
		//
		public SettingsBatchManager()
		{
			// The two list column sets take their defaults from the batchList and actionList
			// elements of the column description; both detail panes use a fixed name and value
			// pair.
			XmlDocument	columnDescription = MpfQuery.BatchManagerColumnDescription;
			XmlElement	xmlBatchList      = (XmlElement)columnDescription.SelectSingleNode("/columns/batchList");
			XmlElement	xmlActionList     = (XmlElement)columnDescription.SelectSingleNode("/columns/actionList");

			BatchList   = new ColumnArray(160, ColumnArray.loadDefault(xmlBatchList));
			ActionList  = new ColumnArray(160, ColumnArray.loadDefault(xmlActionList));
			BatchDetail = new ColumnArray(200, new Column[]
			{
				new Column("name",  "Field Name",  true, 200, 0),
				new Column("value", "Field Value", true, 200, 1)
			});
			ActionDetail = new ColumnArray(160, new Column[]
			{
				new Column("name",  "Field Name",  true, 200, 0),
				new Column("value", "Field Value", true, 200, 1)
			});

			// SetDefault has to follow the ColumnArray construction, because those constructors
			// leave Columns unset.
			SetDefault();
		}


		//
		// methods
		//
		public void SetDefault()
		{
			FilterHeight = 160;

			BatchList.SetDefault();
			ActionList.SetDefault();
			BatchDetail.SetDefault();
			ActionDetail.SetDefault();
			ActionRequestHeight = 160;

			AllRecords = false;
			// The page size is kept as text.
			PageSize   = "100";
			AllBatches = false;
		}


		public void save(XmlElement xmlRoot)
		{
			Store.addNode(xmlRoot, "filterHeight",        FilterHeight.ToString());
			Store.addNode(xmlRoot, "actionRequestHeight", ActionRequestHeight.ToString());
			
			// Each ColumnArray writes its own child element, and load finds it again under the
			// same name.
			BatchList.save(xmlRoot,   "batchList");
			ActionList.save(xmlRoot,  "actionList");
			BatchDetail.save(xmlRoot, "batchDetail");
			ActionDetail.save(xmlRoot,"actionDetail");

			Store.addNode(xmlRoot, "allRecords", Store.text(AllRecords));
			Store.addNode(xmlRoot, "pageSize",   PageSize);
			Store.addNode(xmlRoot, "allBatches", Store.text(AllBatches));
		}


		public void load(XmlElement xmlRoot)
		{
			FilterHeight        = Store.nodeInt(xmlRoot, "filterHeight",        FilterHeight);
			ActionRequestHeight = Store.nodeInt(xmlRoot, "actionRequestHeight", ActionRequestHeight);

			BatchList.load(xmlRoot,   "batchList");
			ActionList.load(xmlRoot,  "actionList");
			BatchDetail.load(xmlRoot, "batchDetail");
			ActionDetail.load(xmlRoot,"actionDetail");

			AllRecords = Store.nodeBool(xmlRoot,   "allRecords", AllRecords);
			PageSize   = Store.nodeString(xmlRoot, "pageSize",   PageSize);
			AllBatches = Store.nodeBool(xmlRoot,   "allBatches", AllBatches);
		}
	}


	//**********************************************************
	// SettingsOptions
	//**********************************************************

	public class SettingsOptions
	{
		//
		// privates
		//
		private string	strConfigServer;
		/// <summary>
		/// iCurrentTranServer indexes astrTranServer and is reset to 0 whenever the list is
		/// replaced.
		/// </summary>
		private string[]astrTranServer;
		private int		iCurrentTranServer;

		//
		// publics
		//
		public string ConfigServer
		{
			set { strConfigServer = value; }
			get { return strConfigServer; }
		}

		public string[] TranServer
		{
			set
			{
				iCurrentTranServer = 0;
				astrTranServer = value;
			}
			get { return astrTranServer; }
		}

		public string CurrentTranServer
		{
			set
			{
				// Selects the first entry equal to value; a value that is not in the list leaves
				// the index unchanged. Assigning TranServer resets the index to 0, so TranServer
				// must be assigned before this setter.
				for (int i=0; i<astrTranServer.Length; i++)
				{
					if (value == astrTranServer[i])
					{
						iCurrentTranServer = i;
						break;
					}
				}
			}
			get { return astrTranServer[iCurrentTranServer]; }
		}


		//
		// construction
		//
		public SettingsOptions()
		{
			SetDefault();
		}


		//
		// methods
		//
		public void SetDefault()
		{
			ConfigServer = "(local).MPFConfig";

			string[] astrTranServer = {"(local).MPFTranLogData"};
			// The default is a one-entry list whose only entry is current.
			TranServer = astrTranServer;
		}
		

		public void save(XmlElement xmlRoot)
		{
			if (xmlRoot != null)
			{
				Store.addNode(xmlRoot, "configServer", ConfigServer);

				XmlDocument xmlDoc = xmlRoot.OwnerDocument;
				XmlElement	xmlChild;
				// Servers are written as server elements under tranServer, followed by a default
				// element naming the current one; load reads both from that same element.
				xmlChild = xmlDoc.CreateElement("tranServer");
				xmlRoot.AppendChild(xmlChild);

				for (int i=0; i<TranServer.Length; i++)
				{
					Store.addNodeArrayItem(xmlChild,"server", TranServer[i]);
				}
				
				Store.addNode(xmlChild, "default", CurrentTranServer);
			}
		}


		public void load(XmlElement xmlRoot)
		{
			ConfigServer = Store.nodeString(xmlRoot, "configServer", ConfigServer);

			XmlElement xmlChild;
			xmlChild = (XmlElement)xmlRoot.SelectSingleNode("tranServer");
			
			if (xmlChild != null)
			{
				XmlNodeList xmlList = xmlChild.SelectNodes("server");

				if (xmlList != null)
				{
					// A tranServer element with no server children leaves the list and the current
					// server untouched.
					if (xmlList.Count > 0)
					{
						string[] astrTranServer = new string[xmlList.Count];
						
						for (int i=0; i<astrTranServer.Length; i++)
						{
							// The path . reads the server element's own text, and an empty element
							// becomes the built-in default name.
							astrTranServer[i] = 
								Store.nodeString(xmlList[i], ".", "(local).MPFTranLogData");
						}

						// If the stored default is missing or not in the list, the index stays at
						// 0 and the first server is current.
						string strDefault = Store.nodeString(xmlChild, "default", 
							"(local).MPFTranLogData");

						this.TranServer = astrTranServer;

						this.CurrentTranServer = strDefault;
					}
				}
			}
		}

		/// <summary>
		/// Replaces the list with the box's entries in box order and makes the selected entry
		/// current. The list is assigned first because that assignment resets the current index.
		/// </summary>
		public void SaveTranServerList(ListBox listBox)
		{
			string[] astrTranServer = new string[listBox.Items.Count];
			
			for (int i=0; i<astrTranServer.Length; i++)
			{
				astrTranServer[i] = listBox.Items[i].ToString();
			}

			TranServer = astrTranServer;
			CurrentTranServer = listBox.SelectedItem.ToString();
		}


		public void RestoreTranServerList(ListBox listBox)
		{
			listBox.Items.Clear();
			listBox.Items.AddRange(TranServer);
			// The entry matching the current server is selected.
			listBox.SelectedItem = CurrentTranServer;
		}
	}



	//**********************************************************
	// Store
	//**********************************************************

	public class Store
	{
		private Store()
		{
			// this class all static,
			// so make constructor private
		}

		/// <summary>
		/// Above this length, FormatXml breaks attribute lists and long attribute values across
		/// lines.
		/// </summary>
		private const int iMaxStringLength = 128;


		//**********************************************************
		// set value
		//**********************************************************
		public static XmlElement addNode(XmlElement xmlRoot, string strNodeName, string strNodeValue)
		{
			// Appends an element with one text child holding strNodeValue and returns the element.
			// addNodeArrayItem below does the same and is used for repeated items.
			XmlDocument	xmlDoc  = xmlRoot.OwnerDocument;
			XmlElement	xmlNode = xmlDoc.CreateElement(strNodeName);

			xmlRoot.AppendChild(xmlNode);
			xmlNode.AppendChild(xmlDoc.CreateTextNode(strNodeValue));

			return xmlNode;
		}

		public static XmlElement addNodeArrayItem(XmlElement xmlRoot, string strNodeName, string strNodeValue)
		{
			XmlDocument	xmlDoc  = xmlRoot.OwnerDocument;
			XmlElement	xmlNode = xmlDoc.CreateElement(strNodeName);

			xmlRoot.AppendChild(xmlNode);
			xmlNode.AppendChild(xmlDoc.CreateTextNode(strNodeValue));

			return xmlNode;
		}


		public static string text(bool bValue)
		{
			// These lowercase words are the only ones nodeBool accepts back.
			return bValue ? "true" : "false";
		}


		public static string text(Size size)
		{
			// Writes width and height separated by a space, for example 800 600, which is the form
			// nodeSize splits.
			return size.Width.ToString() + " " + size.Height.ToString();
		}


		//**********************************************************
		// get value
		//**********************************************************
		public static string nodeString(System.Xml.XmlNode nodeRoot, string strXPath, string strDefault)
		{
			if (nodeRoot != null)
			{
				// strXPath is evaluated relative to nodeRoot, so a plain name finds a direct child
				// and . finds the node itself; only the first match counts.
				XmlNode	node = nodeRoot.SelectSingleNode(strXPath);
			
				if (node != null)
				{
					string strNodeValue = node.InnerText;

					// Empty text is treated like a missing node, so both cases return the default.
					if (strNodeValue != null && strNodeValue != "")
					{
						return strNodeValue;
					}
				}
			}

			return strDefault;
		}


		public static int nodeInt(System.Xml.XmlNode nodeRoot, string strXPath, int iDefault)
		{
			// The default goes in as text and is parsed like a stored value, and any parse
			// failure, overflow included, returns iDefault. Example: 12a gives iDefault.
			string strNodeValue = nodeString(nodeRoot, strXPath, iDefault.ToString());

			try
			{
				return int.Parse(strNodeValue);
			}
			catch (Exception)
			{}

			return iDefault;
		}


		public static bool nodeBool(System.Xml.XmlNode nodeRoot, string strXPath, bool bDefault)
		{
			string strNodeValue = nodeString(nodeRoot, strXPath, text(bDefault));

			// The match is case-sensitive, so True or FALSE gives bDefault.
			switch (strNodeValue)
			{
				case "true":  return true;
				case "false": return false;
			}

			return bDefault;
		}


		public static Size nodeSize(System.Xml.XmlNode nodeRoot, string strXPath, Size sizeDefault)
		{
			string strNodeValue = nodeString(nodeRoot, strXPath, text(sizeDefault));
			// Example: 640 480 gives Size(640, 480). Other separators or doubled spaces, as in
			// 640x480 or 640 and 480 with two spaces between, split into something other than two
			// tokens, and the default is returned.
			string[] tokens = strNodeValue.Split(' ');

			if (tokens.Length == 2)
			{
				try
				{
					return new Size(int.Parse(tokens[0]), int.Parse(tokens[1]));
				}
				catch(Exception)
				{}
			}

			return sizeDefault;
		}

	
		//**********************************************************
		// FormatXml
		//**********************************************************
		public static string FormatXml(string strXmlSource)
		{
			// Empty input gives empty output, and input that does not parse is returned unchanged.
			// Otherwise only the root element is emitted again, so an XML declaration or any nodes
			// outside the root are not kept.
			if (strXmlSource == null || strXmlSource == "") return "";

			XmlDocument	xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;

			try
			{
				xmlDoc.LoadXml(strXmlSource);
			}
			catch (XmlException)
			{
				return strXmlSource;
			}

			return formatNode(xmlDoc.DocumentElement, 0);
		}


		private static string formatAttributeValue(string strValue, int iIndent)
		{
			// Values of up to 128 characters come back unchanged. Longer ones are cut into blocks
			// that each end just after a delimiter: the furthest one within 128 characters of the
			// block start, or the first one beyond that if none lies closer. Each block after the
			// first starts on a new line one tab deeper.
			if (strValue.Length > iMaxStringLength)
			{
				string	strEndOfLine   = "\r\n" + new string('\t', iIndent+1);
				char[]	delimiter      = {' ', '\t', '\n', '(', ')', '{', '}', '[', ']'};
				string	strDestination = "";
				int		iSourceFrom    = 0;

				while (true)
				{
					int	iDelimiter;
					int	iDelimiterFound;

					// find the first delimiter that ends a text block longer than maxLen
					iDelimiter = iDelimiterFound = iSourceFrom;
				
					while (iDelimiter >= 0)
					{
						iDelimiter = strValue.IndexOfAny(delimiter, iDelimiter+1);
						if (iDelimiter-iSourceFrom > iMaxStringLength) break;
						iDelimiterFound = iDelimiter;
					}

					// A negative index means no delimiter remains, which ends the split; the text
					// after the last cut is appended after the loop.
					if (iDelimiter <= 0) break; // string reached 

					// With no delimiter within the limit, the block runs to the first one past it.
					if (iDelimiterFound == iSourceFrom) iDelimiterFound = iDelimiter;

					// add eol char, and preceding text to strXmlBuf

					if (iSourceFrom > 0) strDestination += strEndOfLine;
					
					strDestination += strValue.Substring(iSourceFrom, iDelimiterFound-iSourceFrom+1);
						
					iSourceFrom = iDelimiterFound+1;	// set start of next text block
				}

				// The tail goes on its own line, and the trailing break and indent put the closing
				// quote in line with the attribute block.
				strDestination = strDestination + strEndOfLine + strValue.Substring(iSourceFrom) + "\r\n" + new string('\t', iIndent);

				return strDestination;
			}

			return strValue;
		}


		private static string formatNodeAttributes(XmlNode xmlNode, int iIndent)
		{
			string	strAttributeBuf = "";

			for (int i=0; i<xmlNode.Attributes.Count; i++)
			{
				// add attribute and preceding text to strXmlBuf
				strAttributeBuf += " " + xmlNode.Attributes[i].Name + "=\"" + xmlNode.Attributes[i].Value + "\"";
			}

			// Attributes stay on one line unless together they exceed 128 characters and there are
			// at least two. In that case each attribute goes on its own line one tab deeper, with
			// long values wrapped.
			if (strAttributeBuf.Length > iMaxStringLength && xmlNode.Attributes.Count > 1)
			{
				strAttributeBuf         = "";
				string strEndOfLine = "\r\n" + new string('\t', iIndent+1);

				for (int i=0; i<xmlNode.Attributes.Count; i++)
				{
					strAttributeBuf +=
						strEndOfLine
						+ xmlNode.Attributes[i].Name 
						+ "=\"" 
						+ formatAttributeValue(xmlNode.Attributes[i].Value, iIndent+1)
						+ "\"";
				}

				strAttributeBuf = strAttributeBuf + "\r\n" + new string('\t', iIndent);
			}

			return strAttributeBuf;
		}


		private static string formatNode(XmlNode xmlNode, int iIndent)
		{
			string	indent       = new string('\t', iIndent);
			string	strXmlBuf    = indent + "<" + xmlNode.LocalName + formatNodeAttributes(xmlNode, iIndent);

			// With more than one child, each element child starts a new line one tab deeper, while
			// every other child is appended inline as its raw Value.
			if (xmlNode.ChildNodes.Count > 1)
			{
				// if multiple children, print 1 on each line

				strXmlBuf += ">";

				for (int i=0; i<xmlNode.ChildNodes.Count; i++)
				{
					XmlNode xmlChild = xmlNode.ChildNodes[i];

					// The exact type test means only XmlElement nodes recurse; comments, CDATA and
					// whitespace all take the text branch.
					if (xmlChild.GetType() == typeof(XmlElement))
					{
						// child element
						strXmlBuf += "\r\n" + formatNode(xmlChild, iIndent+1);
					}
					else
					{
						// child text
						strXmlBuf += xmlChild.Value;
					}
				}
				
				strXmlBuf += "\r\n" + indent + "</" + xmlNode.LocalName + ">";
			}
			else if (xmlNode.ChildNodes.Count == 1)
			{
				// single child

				XmlNode xmlChild = xmlNode.ChildNodes[0];

				// A lone element child goes on its own line between the tags, while a lone text
				// child stays inline, as in <width>200</width>.
				if (xmlChild.GetType() == typeof(XmlElement))
				{
					// single child element (single line)
					strXmlBuf +=
						">\r\n"
						+ formatNode(xmlChild, iIndent+1)
						+ "\r\n"
						+ indent + "</" + xmlNode.LocalName + ">";
				}
				else
				{
					// single child text
					strXmlBuf += ">" + xmlChild.InnerText + "</" + xmlNode.LocalName + ">";
				}
			}
			else
			{
				// no children
				strXmlBuf += "/>";
			}

			return strXmlBuf;
		}
	}
}
