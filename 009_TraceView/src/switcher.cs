	/// <summary>
	/// Callback signature with an int and three uint arguments, returning an int.
	/// </summary>
	public delegate int WndProcFunc(int hwnd,uint msg,uint wParam,uint lParam);

namespace TraceView	
{
	public struct TraceConnection
	{
		public string m_Computer;
		public bool m_bActive;
	}
}
