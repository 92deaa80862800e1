/*
 * Lets managed code subscribe to the COM object's OnMessage events over the connection-point
 * protocol. The constructor stores the container, and the first add_OnMessage runs Init to locate
 * the connection point and create the helper list. Each add creates a new sink helper, advises it
 * and records its cookie and handler. Each remove finds the helper whose delegate equals the
 * handler, unadvises it by cookie and drops it. Both operations lock on this instance.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
namespace dotnettidy
{
    internal sealed partial class  _ITidyDocumentEvents_EventProvider : dotnettidy._ITidyDocumentEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Set once by the constructor from the object it is given; Init queries it for the
        /// connection point.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per added handler. It is null before the first add and after the
        /// last helper is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means Init has not run, or has to run again; add_OnMessage checks this before
        /// advising.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;
        #region Event _ITidyDocumentEvents_Event member
        private void Init()
        {
            System.Runtime.InteropServices.UCOMIConnectionPoint connectionPoint = null;
            // The GUID built from these bytes is the interface identifier that FindConnectionPoint
            // looks up.
            System.Guid eventsGuid = new System.Guid(new byte[] {
                177,
                49,
                29,
                211,
                206,
                198,
                138,
                79,
                144,
                67,
                26,
                17,
                139,
                185,
                242,
                50});
            this.m_ConnectionPointContainer.FindConnectionPoint(ref eventsGuid, out connectionPoint);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.UCOMIConnectionPoint)(connectionPoint));
            // A fresh list goes with each new connection point, so cookies in the list always
            // belong to the current one.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        public void add_OnMessage(dotnettidy._ITidyDocumentEvents_OnMessageEventHandler handler)
        {
            // Add and remove share this monitor, so the list and the connection point cannot
            // change under one another.
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                dotnettidy._ITidyDocumentEvents_SinkHelper sinkHelper = new dotnettidy._ITidyDocumentEvents_SinkHelper();
                int cookie = 0;
                // Advise registers the helper as a sink and returns the cookie that Unadvise needs
                // later.
                this.m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                // Combining with the helper's null delegate returns the handler itself, so each
                // helper holds exactly one handler, which is what the Equals test in remove relies
                // on.
                sinkHelper.m_OnMessageDelegate = ((dotnettidy._ITidyDocumentEvents_OnMessageEventHandler)(System.Delegate.Combine(sinkHelper.m_OnMessageDelegate, handler)));
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_OnMessage(dotnettidy._ITidyDocumentEvents_OnMessageEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_aEventSinkHelpers == null))
                {
                    return;
                }
                int count = this.m_aEventSinkHelpers.Count;
                int index = 0;
                // The scan stops at the first match, so a handler added twice needs two removes.
                if ((0 < count))
                {
                    do
                    {
                        dotnettidy._ITidyDocumentEvents_SinkHelper sinkHelper = ((dotnettidy._ITidyDocumentEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        if (((sinkHelper.m_OnMessageDelegate != null) 
                                    && sinkHelper.m_OnMessageDelegate.Equals(handler)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // With a single helper, count is 1 and both fields are reset to null
                            // after its removal, so the next add runs Init again.
                            if ((count > 1))
                            {
                                break;
                            }
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                            break;
                        }
                        index = (index + 1);
                    }
                    while ((index < count));
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        #endregion
        #region  Constructor
        public _ITidyDocumentEvents_EventProvider(object connectionPointContainer)
        {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.UCOMIConnectionPointContainer)(connectionPointContainer));
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Only suppresses finalization; sinks stay advised until they are taken out through
        /// remove_OnMessage.
        /// </summary>
        public void Dispose()
        {
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
