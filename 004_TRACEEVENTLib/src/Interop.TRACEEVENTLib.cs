/*
 * Declares the managed view of a COM trace-controller component. It has three parts: a dual
 * interface with eight commands (attach, detach, start, stop, pause, resume, filter and key
 * settings), a dispatch-only event interface with one string callback, and a creatable class whose
 * extern methods the runtime routes to the COM object. Incoming TraceEvent callbacks reach the
 * sink helper, which passes the string to its stored delegate, so event data flows from the COM
 * object through the helper to a managed handler. Each class method's DispId must equal the one on
 * its matching interface member, because late-bound calls are dispatched by that number.
 */
#pragma warning disable CS1591

namespace TRACEEVENTLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [ClassInterface(ClassInterfaceType.None)]
    internal sealed partial class _ITraceControllerEvents_SinkHelper
    {
        /// <summary>
        /// Public so other code can set and read it; the constructor leaves it at zero.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Both fields start empty, so TraceEvent ignores any callback that arrives before a
        /// handler is assigned.
        /// </summary>
        internal _ITraceControllerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_TraceEventDelegate = null;
        }

        public void TraceEvent(string strData)
        {
            // Copying the field into a local before the null test means a handler cleared by
            // another thread between the test and the call cannot cause a null invocation.
            _ITraceControllerEvents_TraceEventEventHandler traceEventDelegate = this.m_TraceEventDelegate;
            if (traceEventDelegate != null)
            {
                traceEventDelegate(strData);
            }
        }
    }

    /// <summary>
    /// As an IDispatch-only interface, callbacks arrive through Invoke and are matched by DispId 1,
    /// not by vtable slot.
    /// </summary>
    [ComImport, Guid("FF6A27EF-4E08-460F-A7F0-DDC2E7F51927"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _ITraceControllerEvents
    {
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void TraceEvent([In, MarshalAs(UnmanagedType.BStr)] string strData);
    }

    /// <summary>
    /// FDual lets clients call either through the vtable or through IDispatch using the DispIds
    /// below.
    /// </summary>
    [ComImport, Guid("1B63FEE7-CAB1-471A-B50C-0211F6D36894"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ITraceController
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AttachToServer([In, MarshalAs(UnmanagedType.BStr)] string server);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DetachFromServer([In, MarshalAs(UnmanagedType.BStr)] string server);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Start();
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Stop();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Pause();
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetFilter([In, MarshalAs(UnmanagedType.BStr)] string filterXML);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Resume();
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetTraceKeyInfo([In, MarshalAs(UnmanagedType.BStr)] string keyName, [In, MarshalAs(UnmanagedType.BStr)] string valueNames, [In] bool leaveOtherSettings);
    }

    /// <summary>
    /// Hidden from COM because it serves only managed subscribers; its string parameter mirrors the
    /// BStr passed by the event interface.
    /// </summary>
    [ComVisible(false)]
    public delegate void _ITraceControllerEvents_TraceEventEventHandler([In, MarshalAs(UnmanagedType.BStr)] string strData);

    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ComSourceInterfaces("TRACEEVENTLib._ITraceControllerEvents\0\0"), ClassInterface(ClassInterfaceType.None), Guid("A0334D0A-685A-4F06-A01A-2EDC51E04298")]
    public partial class TraceControllerClass : ITraceController, TraceController, _ITraceControllerEvents_Event
    {
        /// <summary>
        /// None of these extern members has a managed body; MethodCodeType.Runtime hands each call
        /// to the runtime, which forwards it to the underlying COM object.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AttachToServer([In, MarshalAs(UnmanagedType.BStr)] string server);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DetachFromServer([In, MarshalAs(UnmanagedType.BStr)] string server);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Start();
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Stop();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Pause();
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetFilter([In, MarshalAs(UnmanagedType.BStr)] string filterXML);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Resume();
        /// <summary>
        /// The key name, value names and flag are passed through as given, with no checking on the
        /// managed side.
        /// </summary>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetTraceKeyInfo([In, MarshalAs(UnmanagedType.BStr)] string keyName, [In, MarshalAs(UnmanagedType.BStr)] string valueNames, [In] bool leaveOtherSettings);
    }
}
