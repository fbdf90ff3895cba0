/*
 * Bridges COM connection-point events to .NET delegates. Each handler added to one of the
 * provider's three events gets its own sink object, which the provider registers with the COM
 * source through Advise and keeps in a list together with the returned cookie. The connection
 * point is looked up lazily on the first add. Removing the last sink unadvises it, releases the
 * connection point and clears the list, so a later add looks it up again. All add, remove and
 * finalize paths lock on the provider instance, and the finalizer unadvises any sinks still
 * registered.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;

namespace Autodesk.Private.WsCommCntrLib
{
    /// <summary>
    /// Receives calls on the COM events interface; the provider sets only one of its three delegate
    /// fields, so each callback is either forwarded to that handler or dropped when the field it
    /// reads is null.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ICommCntrManagerEvents_SinkHelper : _ICommCntrManagerEvents
    {
        /// <summary>
        /// Cookie returned by Advise, needed later to Unadvise this particular sink.
        /// </summary>
        public int m_dwCookie;
        public _ICommCntrManagerEvents_NewDataStateEventHandler m_NewDataStateDelegate;
        public _ICommCntrManagerEvents_OnDemandStateEventHandler m_OnDemandStateDelegate;
        public _ICommCntrManagerEvents_OnStateEventHandler m_OnStateDelegate;

        internal _ICommCntrManagerEvents_SinkHelper()
        {
        }

        #region _ICommCntrManagerEvents Members

        /// <summary>
        /// Passes the event argument through unchanged; with no handler set the notification is
        /// ignored.
        /// </summary>
        void _ICommCntrManagerEvents.NewDataState(int typeOfNewData)
        {
            if (m_NewDataStateDelegate != null)
            {
                m_NewDataStateDelegate(typeOfNewData);
            }
        }

        void _ICommCntrManagerEvents.OnState()
        {
            if (m_OnStateDelegate != null)
            {
                m_OnStateDelegate();
            }
        }

        void _ICommCntrManagerEvents.OnDemandState()
        {
            if (m_OnDemandStateDelegate != null)
            {
                m_OnDemandStateDelegate();
            }
        }

        #endregion
    }

    internal sealed class _ICommCntrManagerEvents_EventProvider : _ICommCntrManagerEvents_Event, IDisposable
    {

        ArrayList m_aEventSinkHelpers = null;
        System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint = null;
        System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer = null;

        /// <summary>
        /// The cast queries the COM object for IConnectionPointContainer and throws
        /// InvalidCastException if it is not supported; no connection is made until an event
        /// handler is added.
        /// </summary>
        public _ICommCntrManagerEvents_EventProvider(Object A_1)
        {
            this.m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)A_1;
        }

        /// <summary>
        /// Skipped once Dispose has run, because Dispose suppresses finalization. Whenever
        /// m_ConnectionPoint is set the sink list is set too, because Init assigns both and the
        /// last removal clears both. Every remaining cookie is unadvised before the connection
        /// point is released, and any exception is swallowed so finalization never throws.
        /// </summary>
        ~_ICommCntrManagerEvents_EventProvider()
        {
            Monitor.Enter(this);

            try
            {
                if (m_ConnectionPoint != null)
                {
                    int i = m_aEventSinkHelpers.Count;
                    int n = 0;
                    if (0 < i)
                    {
                        do
                        {
                            _ICommCntrManagerEvents_SinkHelper sinkHelper = (_ICommCntrManagerEvents_SinkHelper)m_aEventSinkHelpers[n];
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            n++;
                        }
                        while (n < i);
                    }

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                }
            }
            catch (Exception)
            { }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Builds the events interface ID from the fixed 16 bytes with the Guid(byte[]) constructor
        /// and asks the container for its connection point. A failing FindConnectionPoint surfaces
        /// as an exception before any field is assigned, which leaves the provider unconnected so
        /// the next add tries again.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP;
            byte[] _InterfaceIID = { 0x5e, 0xd5, 0xcb, 0xba, 0x53, 0xf4, 0x9e, 0x4d, 0x82, 0x17, 0x7d, 0x51, 0x60, 0x5b, 0x39, 0xfb };

            System.Guid iid_CommCntrManagerEvents = new Guid(_InterfaceIID);
            m_ConnectionPointContainer.FindConnectionPoint(ref iid_CommCntrManagerEvents, out ppCP);
            m_ConnectionPoint = ppCP;
            m_aEventSinkHelpers = new ArrayList();
        }

        public event _ICommCntrManagerEvents_NewDataStateEventHandler NewDataState
        {
            add
            {
                _ICommCntrManagerEvents_SinkHelper sinkHelper;
                int pdwCookie;

                Monitor.Enter(this);
                try
                {
                    // Init runs only while disconnected, that is on the first add or on the first
                    // add after the last handler was removed.
                    if (this.m_ConnectionPoint == null) this.Init();

                    sinkHelper = new _ICommCntrManagerEvents_SinkHelper();
                    pdwCookie = 0;
                    // Advise must succeed before the sink is recorded; if it throws, no sink is
                    // added and the finally still releases the lock, though a connection point
                    // found by Init stays held.
                    m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
                    sinkHelper.m_dwCookie = pdwCookie;
                    sinkHelper.m_NewDataStateDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
            remove
            {
                int count;
                int index;
                _ICommCntrManagerEvents_SinkHelper sinkHelper;

                Monitor.Enter(this);
                try
                {
                    // The list is null before the first add and after the last removal, in which
                    // case removing does nothing.
                    if (m_aEventSinkHelpers != null)
                    {
                        count = m_aEventSinkHelpers.Count;
                        index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                sinkHelper = (_ICommCntrManagerEvents_SinkHelper)m_aEventSinkHelpers[index];
                                // Only the first sink whose NewDataState handler equals the given
                                // delegate is removed, so a delegate added twice needs two
                                // removals, and a delegate that is not found is ignored.
                                if ((null != sinkHelper.m_NewDataStateDelegate) && (sinkHelper.m_NewDataStateDelegate.Equals(value)))
                                {
                                    m_aEventSinkHelpers.RemoveAt(index);
                                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                    // count is the size before removal, so this break keeps the
                                    // connection while other sinks remain: with 3 sinks, removing
                                    // one leaves 2 still advised. Only when the removed sink was
                                    // the sole one is the connection point released and both
                                    // fields cleared.
                                    if (1 < count) break;
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                    break;
                                }
                                index++;
                            }
                            while (index < count);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        public event _ICommCntrManagerEvents_OnDemandStateEventHandler OnDemandState
        {
            add
            {
                _ICommCntrManagerEvents_SinkHelper sinkHelper;
                int pdwCookie;

                Monitor.Enter(this);
                try
                {
                    // Same lazy connection as NewDataState; each add advises a separate sink even
                    // when the same delegate was added before.
                    if (m_ConnectionPoint == null) Init();

                    sinkHelper = new _ICommCntrManagerEvents_SinkHelper();
                    pdwCookie = 0;
                    m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
                    sinkHelper.m_dwCookie = pdwCookie;
                    sinkHelper.m_OnDemandStateDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
            remove
            {
                int count;
                int index;
                _ICommCntrManagerEvents_SinkHelper sinkHelper;

                Monitor.Enter(this);

                try
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        count = m_aEventSinkHelpers.Count;
                        index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                sinkHelper = (_ICommCntrManagerEvents_SinkHelper)m_aEventSinkHelpers[index];
                                // Sinks created for the other two events leave this field null, so
                                // only OnDemandState subscriptions can match here.
                                if ((null != sinkHelper.m_OnDemandStateDelegate) && (sinkHelper.m_OnDemandStateDelegate.Equals(value)))
                                {
                                    m_aEventSinkHelpers.RemoveAt(index);
                                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                    if (1 < count) break;
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                    break;
                                }
                                index++;
                            }
                            while (index < count);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        public event _ICommCntrManagerEvents_OnStateEventHandler OnState
        {
            add
            {
                _ICommCntrManagerEvents_SinkHelper sinkHelper;
                int pdwCookie;

                Monitor.Enter(this);
                try
                {
                    if (m_ConnectionPoint == null) Init();

                    sinkHelper = new _ICommCntrManagerEvents_SinkHelper();
                    pdwCookie = 0;
                    m_ConnectionPoint.Advise(sinkHelper, out pdwCookie);
                    sinkHelper.m_dwCookie = pdwCookie;
                    sinkHelper.m_OnStateDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
            remove
            {
                int count;
                int index;
                _ICommCntrManagerEvents_SinkHelper sinkHelper;

                Monitor.Enter(this);

                try
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        count = m_aEventSinkHelpers.Count;
                        index = 0;
                        if (0 < count)
                        {
                            do
                            {
                                sinkHelper = (_ICommCntrManagerEvents_SinkHelper)m_aEventSinkHelpers[index];
                                // As with the other events, only the first sink holding an equal
                                // OnState delegate is removed.
                                if ((null != sinkHelper.m_OnStateDelegate) && (sinkHelper.m_OnStateDelegate.Equals(value)))
                                {
                                    m_aEventSinkHelpers.RemoveAt(index);
                                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                    if (1 < count) break;
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                    break;
                                }
                                index++;
                            }
                            while (index < count);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Only suppresses the finalizer; it does not unadvise sinks or release the connection
        /// point.
        /// </summary>
        void IDisposable.Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
