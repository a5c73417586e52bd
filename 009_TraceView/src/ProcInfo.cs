/*
 * Reads one trace record from a TextReader and exposes its fields. LoadFromStreamer joins lines
 * until one holds DESC_CHAR. It keeps the rest of that line as the description and hands the
 * joined text to MiniParseString, which stores it and pulls out the FIELD_CHAR-separated pid, tid
 * and tag fields. A missing field or a bad number makes parsing throw, and LoadFromStreamer
 * reports that as false. Items are built on first access and serve both GetProperty and the Xml
 * export.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Buffer = System.Byte[];
using Hashtable = System.Collections.Hashtable;

namespace TraceView
{

public struct ItemInfo
{
	public string m_name, m_value;
	
	public ItemInfo( string name, string val )
	{
		m_name = name; m_value = val;
	}
}

public partial class ProcInfo
{
	protected const char DESC_CHAR    = '\x04';
	protected const char FIELD_CHAR   = '\x03'; 

	protected char[]     FIELD_CHAR_ARR = new char[] { FIELD_CHAR };
	protected ItemInfo[] m_items        = null;

	protected DateTime m_datetime;
	protected uint     m_dwThreadId, m_dwProcId;
	protected string   m_traceValue, m_tag, m_desc;
	protected int      m_iDescBegin;

	public ItemInfo[] Items
	{
		get
		{
			// Built once on first read; later reads reuse the same array.
			if( m_items == null )
				LoadItems(); 
			return m_items; 
		}
	}

	public string Description
	{
		get { return m_desc; }
	}

	public string Tag
	{
		get { return m_tag; }
	}

	public uint ThreadId
	{
		get { return m_dwThreadId; }
	}
		
	public uint ProcId
	{
		get { return m_dwProcId; }
	}

	public DateTime Time
	{
		get { return m_datetime; }
	}

	public string GetProperty( string name )
	{
		// Returns the first match when a name repeats, and an empty string when none matches.
		foreach( ItemInfo kv in Items )
			if( kv.m_name == name ) return kv.m_value; 
		return "";
	}
	

public string Xml 
{
	get
	{
XmlDocument doc=new XmlDocument();
doc.LoadXml("<values/>");
XmlElement values=doc.DocumentElement;
XmlElement value;
foreach(ItemInfo kv in Items)
{
	value = doc.CreateElement("value");
	value.SetAttribute("name",kv.m_name);
	// Values are inserted as markup; a value that is not well-formed XML is kept as text.
	try { value.InnerXml = kv.m_value; }
	catch( XmlException ) { value.InnerText = kv.m_value; }
	values.AppendChild(value);
}
return doc.OuterXml;
	}
}

public ProcInfo()
{
}

public bool LoadFromStreamer( TextReader reader )
{
	StringBuilder buf = new StringBuilder();
	int i;
	while( reader.Peek()>-1 )
	{
		string line = reader.ReadLine();
		// Lines are joined without a separator, and the record ends at the first line that holds
		// DESC_CHAR.
		if( (i=line.IndexOf(DESC_CHAR))!=-1 )
		{
			m_desc=line.Substring( i+1 );
			buf.Append( line.Substring(0,i) );
			try
			{
				MiniParseString(buf.ToString());
				return true;
			} 
			catch
			{
				return false;
			}
		}
		buf.Append(line);
	}
	return false;
}

protected string ExtractItem( string name )
{
	// Matches the first field that begins with "name=", so "xpid=" does not satisfy a lookup of
	// "pid". The search runs with a FIELD_CHAR put before the value, so the index it finds is
	// that of the name in the value.
	int i= (FIELD_CHAR+m_traceValue).IndexOf(FIELD_CHAR+name+"=");	
	if( i!=-1 ) 
	{
		// Skips the name and '=', so for "pid=0x1A" at the start of the value, i moves from 0 to
		// 4.
		i+=name.Length+1;
		int j= m_traceValue.IndexOf( FIELD_CHAR, i );
		if( j==-1 ) 
			return m_traceValue.Substring(i);
		else 
			return m_traceValue.Substring(i,j-i); 
	}
	return "";
}

protected void MiniParseString( string val )
{
	m_traceValue= val;
	string pid= ExtractItem("pid");
	string tid= ExtractItem("tid");
	m_tag= ExtractItem("tag");

	if( pid.Length>0 && tid.Length>0 && m_tag.Length>0 )
	{
		// Two leading characters are dropped before hex parsing, so "0x1A" gives 26; a
		// one-character value throws, which LoadFromStreamer turns into false.
		m_dwProcId = UInt32.Parse(pid.Substring(2), System.Globalization.NumberStyles.HexNumber);
		m_dwThreadId = UInt32.Parse(tid.Substring(2), System.Globalization.NumberStyles.HexNumber);
	}
	else
		throw new InvalidProcInfo("No pid/tid/tag found.");
}

}

public class InvalidProcInfo : Exception
{
	public InvalidProcInfo( string val ) : base( val ) { }
}

}
