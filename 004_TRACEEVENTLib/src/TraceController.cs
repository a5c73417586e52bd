/*
 * Declares the COM interface TraceController, which joins ITraceController with a TraceEvent
 * event, and the event plumbing behind it. Sink helpers hold the subscribed delegates and their
 * advise cookies, and the event provider unadvises them through its connection point when it is
 * cleaned up.
 */
namespace TRACEEVENTLib
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// CoClass lets new TraceController() create a TraceControllerClass.
    /// </summary>
    [ComImport, Guid("1B63FEE7-CAB1-471A-B50C-0211F6D36894"), CoClass(typeof(TraceControllerClass))]
    public interface TraceController : ITraceController, _ITraceControllerEvents_Event
    {
    }

    [ComEventInterface(typeof(_ITraceControllerEvents), typeof(_ITraceControllerEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _ITraceControllerEvents_Event
    {
        event _ITraceControllerEvents_TraceEventEventHandler TraceEvent;
    }

    public partial class TraceControllerClass
    {
        public virtual extern event _ITraceControllerEvents_TraceEventEventHandler TraceEvent;
    }

    internal sealed partial class _ITraceControllerEvents_SinkHelper : _ITraceControllerEvents
    {
        public _ITraceControllerEvents_TraceEventEventHandler m_TraceEventDelegate;
    }

    internal sealed partial class _ITraceControllerEvents_EventProvider
    {
        ~_ITraceControllerEvents_EventProvider()
        {
            Cleanup();
        }

        // Unadvises every sink still connected and lets the connection point go.
        private void Cleanup()
        {
            lock (this)
            {
                // A null connection point means cleanup already ran, so repeated calls, including
                // the one from the finalizer, do nothing.
                if (m_ConnectionPoint == null)
                    return;
                foreach (_ITraceControllerEvents_SinkHelper helper in m_aEventSinkHelpers)
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                m_aEventSinkHelpers.Clear();
                // ReleaseComObject drops the runtime wrapper's reference to the connection point.
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
