/*
 * Connects the control's event interface to the provider's add_ and remove_ methods, and tears
 * down its COM connection. The add and remove accessors of each event pass the handler straight
 * on. Finalize takes a lock on the provider, unadvises the cookie of every sink helper in the
 * list, releases the connection point, and clears both fields.
 */
namespace MSPaintCaller
{
    
    
    internal sealed partial class __MsPaintCallerCtrl_EventProvider
    {
        
        event __MsPaintCallerCtrl_PaintUpdatedEventHandler __MsPaintCallerCtrl_Event.PaintUpdated
        {
            add
            {
                this.add_PaintUpdated(value);
            }
            remove
            {
                this.remove_PaintUpdated(value);
            }
        }
        
        event __MsPaintCallerCtrl_PaintClosedEventHandler __MsPaintCallerCtrl_Event.PaintClosed
        {
            add
            {
                this.add_PaintClosed(value);
            }
            remove
            {
                this.remove_PaintClosed(value);
            }
        }
        
        // Not the runtime's finalizer: Dispose calls it to drop every subscription still advised.
        public void Finalize()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint != null))
                {
                    foreach (__MsPaintCallerCtrl_SinkHelper sinkHelper in this.m_aEventSinkHelpers)
                    {
                        // If Unadvise throws, as the stub does for an unknown cookie, the release
                        // and clearing below are skipped, but the finally still exits the lock.
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    // Once the point is null, a second call skips the whole block.
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
