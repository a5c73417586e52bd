/*
 * Connects .NET handlers to a COM object's TraceEvent connection point. The first add looks up the
 * point and creates the helper list. Each add then advises one new sink helper per handler and
 * keeps its cookie. Remove unadvises the first helper whose delegate is equal, and removing the
 * last helper resets the provider so the next add initializes it again. Both add and remove run
 * under a lock on the instance.
 */
namespace TRACEEVENTLib {
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    internal sealed partial class _ITraceControllerEvents_EventProvider : IDisposable
    {
        private UCOMIConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private UCOMIConnectionPoint m_ConnectionPoint;
        
        private void Init()
        {
            // Identifies the event interface whose connection point the container is asked for.
            Guid g = new Guid(new byte[] { 239, 39, 106, 255, 8, 78, 15, 70, 167, 240, 221, 194, 231, 245, 25, 39 });
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out m_ConnectionPoint);
            m_aEventSinkHelpers = new ArrayList();
        }

        public void add_TraceEvent(_ITraceControllerEvents_TraceEventEventHandler handler)
        {
            lock (this)
            {
                // A null point means no sink is connected, either before the first add or after a
                // remove emptied the list, so Init runs first.
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _ITraceControllerEvents_SinkHelper helper = new _ITraceControllerEvents_SinkHelper();
                int cookie;
                // Advise connects the helper as a sink and returns the cookie that Unadvise needs
                // later.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_TraceEventDelegate = handler;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        public void remove_TraceEvent(_ITraceControllerEvents_TraceEventEventHandler handler)
        {
            int index;
            lock (this)
            {
                // no sink is connected before the first add or after the last remove
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                for (index = 0; index < count; index++)
                {
                    _ITraceControllerEvents_SinkHelper helper = (_ITraceControllerEvents_SinkHelper)m_aEventSinkHelpers[index];
                    // Only the first equal delegate is removed, so a handler added twice needs two
                    // removes.
                    if ((helper.m_TraceEventDelegate != null) && helper.m_TraceEventDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(index);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // The count was read before RemoveAt, so a value of 1 means the list is
                        // now empty.
                        if (count == 1)
                        {
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        return;
                    }
                }
            }
        }

        public _ITraceControllerEvents_EventProvider(Object container)
        {
            // The cast throws InvalidCastException if the container does not implement
            // UCOMIConnectionPointContainer.
            m_ConnectionPointContainer = (UCOMIConnectionPointContainer)container;
        }

        // IDisposable
        public void Dispose() {
            Cleanup();
            GC.SuppressFinalize(this);
        }
	}
}
