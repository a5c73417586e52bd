using System;

namespace TraceView
{

public partial class ProcInfo
{
	/// <summary>
	/// Splits the record's value at FIELD_CHAR into its name/value items, in order, each at its
	/// first '='.
	/// </summary>
	protected void LoadItems()
	{
		string[] fields = m_traceValue.Split( FIELD_CHAR_ARR );
		ItemInfo[] items = new ItemInfo[fields.Length];
		for( int i=0; i<fields.Length; i++ )
		{
			int j = fields[i].IndexOf('=');
			items[i] = j==-1 ? new ItemInfo( fields[i], "" ) : new ItemInfo( fields[i].Substring(0,j), fields[i].Substring(j+1) );
		}
		m_items = items;
	}
}

}
