using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Text;
using Microsoft.Win32;
using System.Threading;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Xml.XPath;

namespace TraceView
{
	/// <summary>
	/// Filter node class; corresponds to one element of the xml watch definition.
	/// Represents the action that should occur when a trace event matches
	/// a profile, stuff like "make the stack trace end here;" "include this
	/// extra information in the stack frame," and "goto the top of the stack,
	/// instead of the bottom."
	/// </summary>
	public class TraceWatch
	{
		/// <summary>
		/// Description of that part of TVLog(...) that has to match
		/// for this log to count
		/// </summary>
		public string m_tag;
		/// <summary>
		/// Description of that part of TVLog(...) that has to match
		/// for this log to count
		/// </summary>
		public string m_desc;
		/// <summary>
		/// Info XML elements; describes "extra information" that can be included in a stack frame.
		/// </summary>
		public TraceWatch[] m_info;
		/// <summary>
		/// The object that describes the consequences of a "text display" xml element-
		/// what to change the color of the text to, whether to concatenate it on
		/// the end of the tree node or to replace it.
		/// </summary>
		public string m_display;
		/// <summary>
		/// Color.FromArgb(0) has alpha 0. A "color" attribute is parsed as a full ARGB hex value,
		/// so "FFFF0000" gives opaque red, while a six-digit "FF0000" leaves alpha at 0.
		/// </summary>
		public Color m_color = Color.FromArgb(0);
		protected bool m_bAddToDisplay = false;
		public UnwindWatch m_unwindTo;
		/// <summary>
		/// Transfom that turns the stack frame node XML 
		/// document into the text in the display area.
		/// </summary>
		public XslTransform m_xslDisplay;

		/// <summary>
		/// Places that produce left-hand pane (trace view) output according
		/// to this watch's xml "display" element knowledge call this function
		/// to determine if it's safe to ignore this watch; if this watch is
		/// going to do the display, then DO NOT ignore it.  Discriminates
		/// between the `watch' xml profile element, and `info' and `unwindTo'
		/// elements within it; those handle themselves differently because
		/// their structure and meaning is different.
		/// </summary>
		public bool HasNonDefaultDisplay
		{
			get
			{
				return (m_display != null || m_xslDisplay != null);
			}
		}
		/// <summary>
		/// Places that produce left-hand pane (trace view) output according
		/// to this watch's xml "display" element call this function to
		/// get the text that the watch has computed from the user-specified
		/// XSL and XML to put on the tree node.
		/// </summary>
		/// <param name="info">The event that's displaying</param>
		/// <returns></returns>
		public string GetInfoDisplay	(ProcInfo info)
		{
			if	(m_display != null)
				return (m_display);
			if	(m_xslDisplay == null)
				return (info.Description);
			else
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(info.Xml);
				// The frame's own XML is transformed, and the text content of the first output
				// element becomes the node text.
				XmlReader r = m_xslDisplay.Transform(doc, null);
				r.MoveToContent();
				return (r.ReadString());
			}
		}
		/// <summary>
		/// Places that produce left-hand pane (trace view) output according
		/// to this watch's xml "display" element call this function to
		/// let the watch compute all attributes of the display according
		/// to the XML... including adding initial text to the event's tree
		/// node (and thereby, by definition, visually closing the stack
		/// frame when it's drawn); changing the tree node's color;
		/// changing the font; and any further disambiguating control text
		/// due to the event's `processing.'
		/// </summary>
		/// <param name="node"></param>
		/// <param name="info"></param>
		public void SetTreeNodeDisplay(TreeNode node, ProcInfo info)
		{
			string display = GetInfoDisplay(info);
			node.Text = display;
			if (m_color.ToArgb() != 0)
				node.ForeColor = m_color;
			// A parent's parent is null only when the new node sits directly under the root. Only
			// top-level frames get the " - processing" suffix. The node must already be attached
			// to the tree, or this dereference fails.
			if	(node.Parent.Parent == null)
				node.Text += " - processing";
		}

		/// <summary>
		/// Similar to the default display function, except it changes
		/// information which has already been stamped on the tree node
		/// instead of replacing it; and doesn't add `processing' or
		/// anything else on initial display.  Used for matched effects.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="info"></param>
		public void UpdateTreeNodeDisplay(TreeNode node, ProcInfo info)
		{
			// Watches with no display element leave the node untouched.
			if (!HasNonDefaultDisplay)
				return;
			string display = GetInfoDisplay(info);
			if (m_bAddToDisplay)
				node.Text += display;
			else
				node.Text = display;
			if (m_color.ToArgb() != 0)
				node.ForeColor = m_color;
		}


		/// <summary>
		/// Load up the object from an XML element out of the app's xml watch definition
		/// </summary>
		/// <param name="elem"></param>
		public virtual void Init(XmlElement elem)
		{
			m_tag = elem.GetAttribute("tag");
			m_desc = elem.GetAttribute("desc");

			XmlNodeList nl = elem.SelectNodes("info");
			if	(nl.Count == 0)
				m_info = null;
			else
			{
				m_info = new TraceWatch[nl.Count];
				for	(int i=0; i<nl.Count; i++)
				{
					XmlElement infoNode = (XmlElement) (nl[i]);
					m_info[i] = new TraceWatch();
					m_info[i].Init(infoNode);
				}
			}

			XmlElement unwindElem = (XmlElement) (elem.SelectSingleNode("unwindTo"));
			if	(unwindElem == null)
				m_unwindTo = null;
			else
			{
				m_unwindTo = new UnwindWatch();
				m_unwindTo.Init(unwindElem);
			}

			XmlElement displayElem = (XmlElement) (elem.SelectSingleNode("display"));
			if	(displayElem == null)
			{
				m_xslDisplay = null;
				return;
			}

			XmlNode child = displayElem.FirstChild;
			string strcolor = displayElem.GetAttribute("color");
			string stradd = displayElem.GetAttribute("add");

			// An empty color attribute leaves the previous color in place.
			if (strcolor != "")
				m_color = Color.FromArgb(Int32.Parse(strcolor, System.Globalization.NumberStyles.HexNumber));
			
			// Only the exact string "true" turns on appending. With appending on,
			// UpdateTreeNodeDisplay adds text to the node instead of replacing it.
			m_bAddToDisplay = (stradd == "true");

			// The display element is literal text when it has no children or when its first child
			// is a text node, whitespace included. When the first child is an element, the content
			// is treated as XSLT.
			if	(child == null || child.NodeType == XmlNodeType.Text)
			{
					// specifies a `standard' text output format
					// (may include escapes)
				m_display = displayElem.InnerText;
				return;
			}
			else
			{
					// specifies an xslt that generates the display
				string xsl = string.Format("<xsl:stylesheet xmlns:xsl='http://www.w3.org/1999/XSL/Transform' version='1.0'><xsl:template match='/'><xsl:apply-templates/></xsl:template>{0}</xsl:stylesheet>", displayElem.InnerXml);
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xsl);
				m_xslDisplay = new XslTransform();
				m_xslDisplay.Load(doc);
			}
		}

		public bool DoesUnwind { get { return m_unwindTo != null; } }
		public bool UnwindToTop { get { return m_unwindTo.UnwindToTop; } }

		public bool ProcInfoMatchesUnwind(ProcInfo info)
		{
			return m_unwindTo.ProcInfoMatches(info);
		}
		
		public bool ProcInfoMatches(ProcInfo info)
		{
			return (info.Tag == m_tag &&
				info.Description.IndexOf(m_desc) != -1);
		}

		public TraceWatch ProcInfoMatchesExtraInfo(ProcInfo info)
		{
			if	(m_info != null)
				for	(int i=0; i<m_info.Length; i++)
				{
					// The first matching info element wins, in document order.
					if	(m_info[i].ProcInfoMatches(info))
						return (m_info[i]);
				}
			return (null);

		}
	}

	public class UnwindWatch : TraceWatch
	{
		public UnwindWatch()
		{
		}
		public override void Init(XmlElement elem)
		{
			// A top="1" unwind skips base initialization, so its tag and description are never
			// read.
			if	(elem.GetAttribute("top") == "1")
			{
				m_bTop = true;
			}
			else
			{
				base.Init(elem);
			}
		}

		public bool UnwindToTop { get { return m_bTop; } }
		private bool m_bTop = false;
	}

	/// <summary>
	/// Corresponds to an XML "watch" element in the app XML watches file.
	/// </summary>
	public class ProcWatch	// filter summary
	{
		public TraceWatch[] m_beginProcs;
		public TraceWatch[] m_endProcs;

		protected bool m_beginsStack;
		public bool BeginsStack	{ get { return m_beginsStack; } }

		/// <summary>
		/// Initialize from an `xml watch. element'
		/// </summary>
		/// <param name="elem"></param>
		public void Init(XmlElement elem)
		{
			XmlNodeList begins = elem.SelectNodes("begin");
			XmlNodeList ends = elem.SelectNodes("end");

			// Only the exact value "true" sets this flag.
			if	(elem.GetAttribute("beginsStack") == "true")
			{
				m_beginsStack = true;
				
			}

			// A watch with no begin elements gets an empty array and never matches a begin event.
			m_beginProcs = new TraceWatch[begins.Count];

			for	(int i=0; i<begins.Count; i++)
			{
				XmlElement watchNode = (XmlElement) (begins[i]);
				m_beginProcs[i] = new TraceWatch();
				m_beginProcs[i].Init(watchNode);
			}

			if	(ends.Count != 0)
			{
				m_endProcs = new TraceWatch[ends.Count];
				for	(int i=0; i<ends.Count; i++)
				{
					XmlElement watchNode = (XmlElement) (ends[i]);
					m_endProcs[i] = new TraceWatch();
					m_endProcs[i].Init(watchNode);
				}
			}
			else
				m_endProcs = null;
		}

		public bool HasEnds { get { return m_endProcs != null; } }

		public int ProcInfoMatchesBegin(ProcInfo info)
		{
			for	(int i=0; i<m_beginProcs.Length; i++)
			{
				if	(m_beginProcs[i].ProcInfoMatches(info))
					return(i);
			}

			return (-1);
		}

		public TraceWatch ProcInfoMatchesExtraInfoBegin(ProcInfo info)
		{
			for	(int i=0; i<m_beginProcs.Length; i++)
			{
				TraceWatch watch = m_beginProcs[i].ProcInfoMatchesExtraInfo(info);
				if	(watch != null)
					return (watch);
			}

			return (null);
		}

		public int ProcInfoMatchesEnd(ProcInfo info)
		{
			if	(m_endProcs == null)
				return (-1);

			for	(int i=0; i<m_endProcs.Length; i++)
			{
				if	(m_endProcs[i].ProcInfoMatches(info))
					return(i);
			}

			return (-1);
		}
		public TraceWatch ProcInfoMatchesExtraInfoEnd(ProcInfo info)
		{
			if	(m_endProcs == null)
				return (null);

			for	(int i=0; i<m_endProcs.Length; i++)
			{
				TraceWatch watch = m_endProcs[i].ProcInfoMatchesExtraInfo(info);
				if	(watch != null)
					return (watch);
			}

			return (null);
		}
			
	}

	/// <summary>
	/// Every tree node has a `tag'; this static base class is the tag object of all
	/// nodes that correspond to an actual trace event, be it in a routine
	/// header, or in an additional info node.
	/// </summary>
	public class StackFrame		// tree node data tag
	{
		/// <summary>
		/// This is shared by all frames. InitHTMLDisplayStuff sets it to null when defaults.xsl
		/// fails to load.
		/// </summary>
		public static XslTransform m_xslPrettyXml = new XslTransform();

		/// <summary>
		/// The watch profile whose begin event opened this frame.
		/// </summary>
		public ProcWatch m_procWatching;
		/// <summary>
		/// The beginning event of a routine that contains all the
		/// information about what happened when that routine executed,
		/// calls, logs, and sends output events.
		/// </summary>
		public ProcInfo m_procInfoBegin;
		/// <summary>
		/// The event that matches the beginning event of the routine;
		/// contains roll-up information matching that of the beginning
		/// event, such as total time in routine, etc.
		/// </summary>
		public ProcInfo m_procInfoEnd;
		/// <summary>
		/// Events that match info= elements that are specified in the
		/// ProcWatch whose beginning event this is.  Stuff like "log the number of bytes read,"
		/// "log the number of nodes found," or stuff like that.  Relevant only
		/// in STACK routines.
		/// </summary>
		public ArrayList m_procBeginExtraInfo = new ArrayList();
		/// <summary>
		/// Events that match info= elements that are specified in the
		/// ProcWatch whose ending event this is.  Stuff like "log the bytes
		/// read from the file," "log the total valid records found," or
		/// stuff like that.  Relevant only in STACK routines.
		/// </summary>
		public ArrayList m_procEndExtraInfo = new ArrayList();

		/// <summary>
		/// The string of HTML loaded from header.htm
		/// that, at the right time, makes a stack frame summation
		/// of all the beginning, ending, and extra information.
		/// </summary>
		public static string m_displayFormat;
		/// <summary>
		/// The XHTML that displays a particular procEvent within
		/// the stack frame info box.
		/// </summary>
		public const string m_itemFormat = 
			"<tr>" +
				"<td valign='top'>" + 
					"<b>{0}</b>" + 
				"</td>" + 
				"<td valign='top'>" + 
					"{1}" + 
				"</td>" + 
			"</tr>";

		public const int HMTL_BUILDER_SIZE = 262144;
		public const int RENDER_BUILDER_SIZE = 65536;

			// initialize renderer to render this app,
			// from header.htm and defaults.xsl
		public static void InitHTMLDisplayStuff()
		{
			XmlDocument doc = new XmlDocument();
			string appStyle = MainForm.GetAppRelativeFile("header.htm");
			StreamReader styleReader;
			try
			{
				styleReader = new StreamReader (appStyle);
				m_displayFormat = styleReader.ReadToEnd();
				styleReader.Close();
			}
			catch (Exception e)
			{
				MainForm.ShowError(string.Format("Failed to load display file {0}:\n\n{1}\n\nThe right-hand pane will not display information until the problem is corrected.", appStyle, e.Message));
				// A null format is what makes RenderToFile skip output.
				m_displayFormat = null;
			}

			string pretty = MainForm.GetAppRelativeFile("defaults.xsl");
			try
			{
				m_xslPrettyXml.Load(pretty);
			}
			catch (Exception e)
			{
				MainForm.ShowError(string.Format("Failed to load display file {0}:\n\n{1}\n\nThe right-hand pane will not display information until the problem is corrected.", pretty, e.Message));
				m_xslPrettyXml = null;
			}
		}

			// is this node is named as string `find' or if
			// find String is found within its name?
		public bool DoesMatchFind(TreeNode node, string find)
		{
			string nodetext = node.Text.ToUpper();
			// Only the node text is uppercased, so the caller must pass find already in upper case
			// for the comparison to work.
			return (nodetext.IndexOf(find) != -1);
		}


			// render this frame into a document available to the right-hand pane
		public void RenderToFile(string file)
		{
			// If either header.htm or defaults.xsl failed to load, no file is written, and the
			// pane keeps whatever file it had.
			if	(m_displayFormat == null || m_xslPrettyXml == null)
				return;

			// The target file is overwritten, not appended to.
			StreamWriter writer = new StreamWriter(file, false, System.Text.Encoding.UTF8);

			//
			// Take all of the stack frame info and build up the html. First take
			// all the begin stuff, then all the extrainfo, then all the end stuff.
			//
			StringBuilder sb = new StringBuilder();

			sb.Append(RenderInfoToString(m_procInfoBegin));

			for	(int i=0; i<m_procBeginExtraInfo.Count; i++)
			{
				ProcInfo info = (ProcInfo) m_procBeginExtraInfo[i];
				sb.Append(RenderInfoToString(info));
			}
			
			for	(int i=0; i<m_procEndExtraInfo.Count; i++)
			{
				ProcInfo info = (ProcInfo) m_procEndExtraInfo[i];
				sb.Append(RenderInfoToString(info));
			}

			if	(m_procInfoEnd != null)
			{
				sb.Append(RenderInfoToString(m_procInfoEnd));
			}

			//
			// Now that we have the html all built up, we shove it into the m_displayFormat
			// (after replacing the {0} with the value) and then that's what we write
			// out to the html browser. do it.
			//
			writer.Write(m_displayFormat.Replace("{0}", sb.ToString()));
			writer.Close();
		}

		public string RenderInfoToString (ProcInfo info)
		{
			
			//
			// All the following output is "standard puffiness" that is the same for any xml document.
			// The begin proc, the ending proc, any what not.
			//
			StringBuilder sb = new StringBuilder();

			sb.Append(
				"<div class='traceDiv'>" + 
					// the width=100%, we can change that to whatever we need to.
					"<table border=0 cellpadding=1 cellspacing=1 width='100%' " + 
					"   class='traceTable' ID='Table1'>" + 
					"<col width='100'/>" + 
					"<col/>");

			sb.AppendFormat(m_itemFormat, "Time", HtmlText(info.GetProperty("time")));
			sb.AppendFormat(m_itemFormat, "Tag", HtmlText(info.GetProperty("tag")));
			sb.AppendFormat(m_itemFormat, "Log Level", HtmlText(info.GetProperty("logLevel")));
			sb.AppendFormat(m_itemFormat, "Process ID", HtmlText(info.GetProperty("pid")));
			sb.AppendFormat(m_itemFormat, "Thread ID", HtmlText(info.GetProperty("tid")));
			sb.AppendFormat(m_itemFormat, "Description", HtmlText(info.Description));

				// beginning at item 8 so that we skip all the
				// built-in elements
			for (int i = 8; i < info.Items.Length; i++)
			{
				ItemInfo item = info.Items[i];
				string renderedText;

				// An item value that fails to load as XML is shown HTML-encoded instead of
				// transformed.
				try	// the XML we get might not be xml; it might only be a character
				{	// sub-block, which would normally cause the load to throw an exception.
					// protect us and just give him the raw data if that happens.
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(item.m_value);

					XmlReader r = m_xslPrettyXml.Transform(doc, null);
					r.MoveToContent();
					renderedText = r.ReadOuterXml();
				}
				catch
				{
					renderedText = HtmlText(item.m_value);
				}

				// A value that renders to nothing gets no row.
				if (renderedText.Length != 0)
					sb.AppendFormat(m_itemFormat, HtmlText(item.m_name), renderedText);
			}

			sb.Append("</table>" + 
				"</div>" + 
				"<br/>");

			return sb.ToString();
		}

		private static string HtmlText(object value)
		{
			return System.Net.WebUtility.HtmlEncode(Convert.ToString(value));
		}
	}

	/// <summary>
	/// A class that functions as the static tag of the running
	/// tree node in the left-hand pane (it's a construct of MY
	/// program; technically calling it a static base class is inconstent
	/// because there are no statics in here.  Sorry about that.)
	/// </summary>
	public class StackTraceState // tree node data tag
	{
			/// <summary>
			/// Current navigated-to tree tag node.
			/// </summary>
		public TreeNode m_nodeCurrent;
		public StackFrame m_frame;

		/// <summary>
		/// Used to tag tree tag nodes that aren't the top-level
		/// node representing a routine in a process.  Not relevant
		/// for string traces, but relevant for stacks.
		/// </summary>
		/// <returns></returns>
		public bool ItemBelongsToStackTrace(ProcInfo info)
		{
			// An event belongs to this trace only when both its process ID and thread ID equal
			// those of the frame's begin event.
			return m_frame.m_procInfoBegin.ProcId == info.ProcId &&
				m_frame.m_procInfoBegin.ThreadId == info.ThreadId;
		}
				
		/// <summary>
		/// Used to tag tree tag nodes that aren't the top-level
		/// node representing a routine in a process; the stack
		/// watch may contain watches for `extra information' that
		/// should be rendered (and tagged) as children of the
		/// top level routine.
		/// </summary>
		protected bool m_bBrokenStack = false;

		public bool IsExtraItem (ProcInfo info)
		{
			// The frame opened by BeginBrokenStack, directly under the root, has an empty ProcWatch,
			// so extra info is never attached to it; the frames pushed below it keep theirs.
			if	(!m_bBrokenStack || m_nodeCurrent.Parent.Parent != null)
			{
				// Begin extra-info watches are checked before end ones. An event matching both is
				// stored only with the begin list.
				TraceWatch watch = m_frame.m_procWatching.ProcInfoMatchesExtraInfoBegin(info);
				if	(watch != null)
				{
					watch.UpdateTreeNodeDisplay(m_nodeCurrent, info);
					m_frame.m_procBeginExtraInfo.Add(info);
					return true;
				}

				watch = m_frame.m_procWatching.ProcInfoMatchesExtraInfoEnd(info);
				if	(watch != null)
				{
					watch.UpdateTreeNodeDisplay(m_nodeCurrent, info);
					m_frame.m_procEndExtraInfo.Add(info);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// O Really big leapin Lizards, its a routine!
		/// </summary>
		/// <param name="info">A procedure infor that's being tested to see if it's a begin event</param>
		/// <param name="procWatch">xml profile loaded from the user</param>
		/// <returns>true if the tested procedure info begins a routine according to profile</returns>
		public bool CheckForStackFrameChange
			(ProcInfo info, ProcWatch procWatch)
		{
			int iWhichBegin = procWatch.ProcInfoMatchesBegin(info);
			if	(iWhichBegin != -1)
			{
				//
				// Before we insert the new node, we handle unwind-to elements.  If the item
				// we've matched unwinds to other items, we stop displaying the tree node and
				// swing back to the item we specify.  Otherwise nothing extraordinary is done.
				//
				TraceWatch watch = procWatch.m_beginProcs[iWhichBegin];
				if	(watch.DoesUnwind)
				{
					TreeNode searchNode = m_nodeCurrent;
					// This walks up from the current frame and stops before the top-level frame,
					// so a top-level frame is never tested; on the root itself there is nothing to
					// unwind. On a match, the new frame is pushed under the matched frame's parent,
					// which makes it a sibling of the match and closes the frames in between.
					while (searchNode.Parent != null && searchNode.Parent.Parent != null)
					{
						StackFrame tag = (StackFrame) searchNode.Tag;

						if	(watch.ProcInfoMatchesUnwind(tag.m_procInfoBegin))
						{
							m_nodeCurrent = searchNode.Parent;
							break;
						}

						searchNode = searchNode.Parent;
					}
				}

				PushStackFrame(info, procWatch, iWhichBegin);

				return true;
			}
			return false;
		}

		/// <summary>
		/// O what the heck, it's another really big jungle cat passing by me
		/// </summary>
		/// <param name="info">The routine begin event that matches this end event</param>
		/// <param name="iWhichEnd">Which end do I mean?  Since there's a list ordinarily, it's an index</param>
		/// <returns></returns>
		public bool PopStackFrame (ProcInfo info, int iWhichEnd)
		{
			// The frame's parent becomes the new current node. When that parent is the root, the
			// current frame is top-level: the method returns true and m_nodeCurrent is left
			// unchanged.
			TreeNode node = m_nodeCurrent.Parent;

			// The end event is recorded before the root check, so a top-level frame still keeps
			// its end info.
			if (iWhichEnd != -1)
				m_frame.m_procInfoEnd = info;

			if (node.Parent == null)
				return true;

			if (iWhichEnd != -1)
			{
				TraceWatch watch = m_frame.m_procWatching.m_endProcs[iWhichEnd];

				//
				// If this looks strange, know that first we find the node that matches this
				// end node, and update it with this end node info.  If we had found it before,
				// this node below us should be null-adjusted when it's time to pop.
				//
				watch.UpdateTreeNodeDisplay(m_nodeCurrent, info);

				if (watch.DoesUnwind)
				{
					//
					// If we're unwinding to top, we go up the parent chain until we find
					// the item that's parented at root: yep the top of the parent chain.
					// The thing about doing it as a nested loop is that we can guarantee we're
					// at the top, because the inner loop is the test for being at the top.
					//
					if	(watch.UnwindToTop)
					{
						// This climbs to the top-level frame, the node whose parent is the root.
						while (node.Parent.Parent != null)
							node = node.Parent;
					}
					else
					{
						while	(node.Parent.Parent != null)
						{
							//
							// If we're unwinding, we look at each node above the one containing this event
							// node.  One of them will match the criteria of the unwind node, and we choose
							// that node as the new destination node.
							//
							StackFrame unwindToFrameTag = (StackFrame) node.Tag;

							// When a frame matches, the loop stops on that frame itself, and it
							// becomes the current frame, so it stays open. This differs from the
							// unwind on a begin event, which moves to the match's parent.
							if	(watch.ProcInfoMatchesUnwind(unwindToFrameTag.m_procInfoBegin))
								break;
							node = node.Parent;
						}
					}
				}
			}

			m_nodeCurrent = node;

			// The new current node must carry a StackFrame tag. The nodes reached here are either
			// frames or the top-level frame.
			m_frame = (StackFrame) node.Tag;

			return (false);
		}


		/// <summary>
		/// What m_bBrokenStack means is that the very first event logged in this procid
		/// was not desceribed as `beginning a routine.'  This happens entirely too often
		/// because the profiler sees events in such random order... a lot of times the
		/// setup scatters routines and events out of chronological order.
		/// </summary>
		public void BeginBrokenStack (ProcInfo info)
		{
			TreeNode node = m_nodeCurrent;
			// This is true only on the first frame added to an empty root. That root is then
			// expanded and renamed once.
			bool bnew = (node.Parent == null && node.Nodes.Count == 0);

			m_bBrokenStack = true;
			m_frame = new StackFrame();

			m_nodeCurrent = m_nodeCurrent.Nodes.Add ("(Top of stack not found.)");
			
			// The unmatched event is used as the begin event, so later events from the same
			// process and thread still group under this node.
			m_frame.m_procInfoBegin = info;
			m_frame.m_procWatching = new ProcWatch();

			m_nodeCurrent.Tag = m_frame;

			if (bnew == true)
			{
				node.Expand();
				node.Text = "Stack Traces";
			}
		}

		/// <summary>
		/// For a match in the xml spec of a beginning routine event, pushes
		/// and saves a stack frame in memory according to guidelines that
		/// the user defined.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="watch"></param>
		/// <param name="iWhichBegin"></param>
		public void PushStackFrame (ProcInfo info, ProcWatch watch, int iWhichBegin)
		{
			TreeNode node = m_nodeCurrent;
			bool bnew = (node.Parent == null && node.Nodes.Count == 0);

			TraceWatch traceWatch = watch.m_beginProcs[iWhichBegin];

			m_frame = new StackFrame();
			TreeNode ftNode = m_nodeCurrent.Nodes.Add ("");
			traceWatch.SetTreeNodeDisplay (ftNode, info);

			m_nodeCurrent = ftNode;
			m_frame.m_procInfoBegin = info;
			m_frame.m_procWatching = watch;

			m_nodeCurrent.Tag = m_frame;
			if	(bnew == true)
			{
				node.Expand();
				node.Text = "Stack Traces";
			}

			// A profile without end elements closes each frame as soon as it opens. Passing -1
			// means no end event is recorded and no end display is applied.
			if	(!watch.HasEnds)
			{
				PopStackFrame(info, -1);
			}
		}
	}

	/// <summary>
	/// Most-recently-used list kept in a combo box or string collection
	/// and persisted in the registry.
	/// </summary>
	class MRUListHelper
	{
		public MRUListHelper(ComboBox box)
		{
			m_list = box.Items;
		}
		public MRUListHelper(StringCollection list)
		{
			m_list = list;
		}

		public object m_list;
		public int m_iMaxItems = 10;

		public void UseItem(string item)
		{
			// The comparison ignores case. An entry already at the front is left as it is, and any
			// other match is moved to the front, keeping the newly supplied spelling.
			string itemUp = item.ToUpper();
			for (int i = 0; i < ((IList)m_list).Count; i++)
				if (itemUp == ((string)((IList)m_list)[i]).ToUpper())
				{
					if (i == 0)
						return;
					((IList)m_list).RemoveAt(i);
					break;
				}

			((IList)m_list).Insert(0, item);
			// After an insert into a full list, Count is m_iMaxItems + 1, so removing index
			// m_iMaxItems drops the oldest entry. With 10 items, index 10 is removed.
			if (((IList)m_list).Count > m_iMaxItems)
				((IList)m_list).RemoveAt(m_iMaxItems);
		}

		public void LoadFromRegistry (string key)
		{
			RegistryKey regKey = Registry.CurrentUser.OpenSubKey(key);
			if (regKey == null)
				return;

			// Values are read as I0, I1 and so on. Reading stops at the first missing name or at
			// m_iMaxItems, and entries are appended to whatever the list already holds.
			for (int i = 0; i < m_iMaxItems; i++)
			{
				string val = (string) regKey.GetValue("I" + i.ToString());

				if (val == null)
					break;

				((IList)m_list).Add (val);
			}
			regKey.Close();
		}

		public void SaveToRegistry (string key)
		{
			// delete it the first time if it's there, 'cuz we want to write it all out again
			// in case we bottomed out of the MRU count...
			try
			{
				// The key is deleted first so that values from a longer earlier list do not
				// survive. For example, an old I9 would remain after saving 5 items. The catch
				// covers a key that does not exist yet.
				Registry.CurrentUser.DeleteSubKey (key);
			}
			catch {}

			//
			// If there was no key, create and write it on the way out...
			//
			RegistryKey regKey = Registry.CurrentUser.CreateSubKey(key);

			for (int i = 0; i < ((IList)m_list).Count; i++)
			{
				string val = (string) ((IList)m_list)[i];

				regKey.SetValue("I" + i.ToString(), val);
			}
			regKey.Close();
		}
	}

	/// <summary>
	/// Combo box that catches Enter in its edit control and raises KeyPress
	/// itself, so the key doesn't ding.
	/// </summary>
	class NoDingComboBox : ComboBox
	{
		[System.Runtime.InteropServices.DllImport ("user32", EntryPoint = "GetWindow")] public static extern int GetWindow(int hwnd, int cmd);
		[System.Runtime.InteropServices.DllImport ("user32", EntryPoint = "GetParent")] public static extern int GetParentExtern(int hwnd);
		[System.Runtime.InteropServices.DllImport ("user32", EntryPoint = "GetWindowLong")] public static extern int GetWindowLong(int hwnd, int cmd);
		[System.Runtime.InteropServices.DllImport ("user32", EntryPoint = "SetWindowLong")] public static extern int SetWindowProc(int hwnd, int cmd, WndProcFunc val);
		[System.Runtime.InteropServices.DllImport ("user32", EntryPoint = "GetWindowLong")] public static extern int GetWindowLongExtern(int hwnd, int cmd);
		[System.Runtime.InteropServices.DllImport ("user32", EntryPoint = "CallWindowProc")] public static extern int CallWindowProc(uint lpPrevWndFunc, int hWnd, uint Msg, uint wParam, uint lParam);
		private const int GW_CHILD = 5;
		private const int WM_KEYFIRST = 0x100;
		private const int WM_KEYDOWN = WM_KEYFIRST;
		private const int WM_KEYUP = 0x101;
		private const int WM_CHAR = 0x102;
		private const int GWL_WNDPROC = -4;
		public WndProcFunc newWndProcFunc;
		public uint pPrevWndFunc = 0;

		public int EditWndProcFunc (int hwnd, uint msg, uint wParam, uint lParam)
		{
			switch (msg)
			{
				case WM_KEYDOWN:
				case WM_KEYUP:
				case WM_CHAR:
				{
					// For key-down and key-up messages, wParam is a virtual key code; for WM_CHAR
					// it is a character. Keys.Enter and the carriage-return character share the
					// value 13, so all three messages match.
					char ch = (char) wParam;

					if (ch == (char) System.Windows.Forms.Keys.Enter)
					{
						KeyPressEventArgs ev = new KeyPressEventArgs (ch);
						if (msg == WM_CHAR)
							OnKeyPress (ev);
						// Returning 0 keeps Enter from reaching the edit control. OnKeyPress is
						// raised for the char message only, so a handler sees one press once;
						// key-down and key-up are swallowed.
						return 0;
					}
					break;
				}
			}
			return CallWindowProc(pPrevWndFunc, hwnd, msg, wParam, lParam);
		}
		protected override void OnCreateControl()
		{
			base.OnCreateControl ();
			// Off Windows there is no user32 edit window to subclass; the combo box raises KeyPress for Enter itself.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return;
			
			// GW_CHILD returns the combo box's child edit window, which is where the keys arrive.
			int hWndEdit = GetWindow ((int)Handle, GW_CHILD);

			// The delegate is kept in a field so it stays alive while the native edit window holds
			// a pointer to it.
			newWndProcFunc = new WndProcFunc(EditWndProcFunc);
			// The previous window procedure is saved before subclassing, because every unhandled
			// message is passed on to it.
			pPrevWndFunc = (uint) GetWindowLongExtern(hWndEdit, GWL_WNDPROC);
			SetWindowProc(hWndEdit, GWL_WNDPROC, newWndProcFunc);
		}
	}
}
