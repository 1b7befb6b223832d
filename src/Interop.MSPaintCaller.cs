/*
 * Wraps a COM control so that .NET code can drive it and receive its events. Callers set a
 * starting picture path, start editing and request a save through the `_MsPaintCallerCtrl`
 * methods. The control reports a changed picture or its own closing through the
 * `__MsPaintCallerCtrl` source interface. The event provider connects to that interface the first
 * time a handler is added, and gives each handler its own sink object and cookie. It drops the
 * connection point when the last sink is removed.
 */
namespace MSPaintCaller
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Receives the control's outgoing calls and forwards each one to the delegate stored for that
    /// event kind. Every instance is built for a single handler, so only one of its two delegate
    /// fields is set and the other stays null.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class __MsPaintCallerCtrl_SinkHelper : __MsPaintCallerCtrl
    {
        
        public __MsPaintCallerCtrl_PaintUpdatedEventHandler m_PaintUpdatedDelegate;
        
        public __MsPaintCallerCtrl_PaintClosedEventHandler m_PaintClosedDelegate;
        
        /// <summary>
        /// Cookie returned by `IConnectionPoint.Advise`; `Unadvise` needs this exact value to
        /// disconnect this sink.
        /// </summary>
        public int m_dwCookie;
        
        public void PaintUpdated(ref stdole.StdPicture NewPicture)
        {
            // The null check turns the call into a no-op on a sink that serves the other event, or
            // on one that is advised but has no handler assigned yet.
            if ((m_PaintUpdatedDelegate != null))
            {
                this.m_PaintUpdatedDelegate(ref NewPicture);
            }
        }
        
        public void PaintClosed()
        {
            if ((m_PaintClosedDelegate != null))
            {
                this.m_PaintClosedDelegate();
            }
        }
        
        internal __MsPaintCallerCtrl_SinkHelper()
        {
            m_dwCookie = 0;
            m_PaintUpdatedDelegate = null;
            m_PaintClosedDelegate = null;
        }
    }
    
    internal sealed partial class __MsPaintCallerCtrl_EventProvider : __MsPaintCallerCtrl_Event, System.IDisposable
    {
        
        /// <summary>
        /// The wrapped COM object viewed as a connection point container, set once by the
        /// constructor.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds one sink per added handler, of either event kind. It is null until the first
        /// `Init`, and again after the last sink is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Looks up the connection point by the GUID of the `__MsPaintCallerCtrl` source interface,
        /// which every sink implements. It also starts an empty sink list, so later `Add` and
        /// `Unadvise` calls have both objects.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
            System.Guid _uuid = typeof(__MsPaintCallerCtrl).GUID;
            this.m_ConnectionPointContainer.FindConnectionPoint(ref _uuid, out pConnectionPoint);
            m_ConnectionPoint = pConnectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public void add_PaintUpdated(__MsPaintCallerCtrl_PaintUpdatedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // A null connection point means nothing is connected yet, or the last handler was
                // removed, so the lookup runs again here.
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                __MsPaintCallerCtrl_SinkHelper sinkHelper = new __MsPaintCallerCtrl_SinkHelper();
                // `Advise` runs before the handler is assigned. If the control fires in that gap,
                // the sink's null check ignores the call.
                this.m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_PaintUpdatedDelegate = handler;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Finds the first sink whose `PaintUpdated` delegate equals the handler, using delegate
        /// equality (same target and method). It disconnects and removes only that sink. A handler
        /// added twice has two sinks, so it needs two removals. A handler that was never added
        /// changes nothing.
        /// </summary>
        public void remove_PaintUpdated(__MsPaintCallerCtrl_PaintUpdatedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            __MsPaintCallerCtrl_SinkHelper sinkHelper = ((__MsPaintCallerCtrl_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // Sinks made for `PaintClosed` have a null `PaintUpdated` delegate and
                            // are skipped here.
                            if (((sinkHelper.m_PaintUpdatedDelegate != null) 
                                        && sinkHelper.m_PaintUpdatedDelegate.Equals(handler)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // `cnt` is the count before `RemoveAt`. A value of 1 means the
                                // list is now empty, so the connection point is released and both
                                // fields go back to null for the next `Init`.
                                if ((cnt <= 1))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                // Breaking right after `RemoveAt` keeps the loop from reading
                                // indexes that the removal has shifted.
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Same steps as `add_PaintUpdated`, but this stores the handler in the sink's
        /// `PaintClosed` delegate.
        /// </summary>
        public void add_PaintClosed(__MsPaintCallerCtrl_PaintClosedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_ConnectionPoint == null))
                {
                    Init();
                }
                __MsPaintCallerCtrl_SinkHelper sinkHelper = new __MsPaintCallerCtrl_SinkHelper();
                this.m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_PaintClosedDelegate = handler;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Same search and teardown as `remove_PaintUpdated`, matching on the `PaintClosed`
        /// delegate.
        /// </summary>
        public void remove_PaintClosed(__MsPaintCallerCtrl_PaintClosedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((m_aEventSinkHelpers != null))
                {
                    int cnt = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if ((0 < cnt))
                    {
                        do
                        {
                            __MsPaintCallerCtrl_SinkHelper sinkHelper = ((__MsPaintCallerCtrl_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((sinkHelper.m_PaintClosedDelegate != null) 
                                        && sinkHelper.m_PaintClosedDelegate.Equals(handler)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                if ((cnt <= 1))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Receives the COM object whose events are wanted. The cast throws `InvalidCastException`
        /// if that object does not implement `IConnectionPointContainer`. No connection is made
        /// until the first handler is added.
        /// </summary>
        public __MsPaintCallerCtrl_EventProvider(object pContainer)
        {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(pContainer));
        }
        
        public void Dispose()
        {
            // Runs the finalizer's cleanup directly, then suppresses finalization so that cleanup
            // does not run a second time.
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// The COM class to create. Its methods and events are bound at run time to the control with
    /// this class GUID. The events are routed through `__MsPaintCallerCtrl_EventProvider` by way of
    /// `__MsPaintCallerCtrl_Event`.
    /// </summary>
    [Guid("12A08002-9386-41F9-907D-D9D9E3625067")]
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FControl)]
    [ComSourceInterfaces("MSPaintCaller.__MsPaintCallerCtrl\0\0")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MsPaintCallerCtrlClass : _MsPaintCallerCtrl, MsPaintCallerCtrl, __MsPaintCallerCtrl_Event
    {
        /// <summary>
        /// The path is passed by reference as a `BStr`, so the control may write a changed string
        /// back into the caller's variable.
        /// </summary>
        [DispId(1610809348)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetInitialPictureFilePath([In, Out, MarshalAs(UnmanagedType.BStr)] ref string strFilePath);
        [DispId(1610809349)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void DoEdit();
        [DispId(1610809350)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void DoSavePicture();
        public virtual extern event __MsPaintCallerCtrl_PaintUpdatedEventHandler PaintUpdated;
        public virtual extern event __MsPaintCallerCtrl_PaintClosedEventHandler PaintClosed;
    }
    
    /// <summary>
    /// Because of the `CoClass` attribute, `new MsPaintCallerCtrl()` in C# creates
    /// `MsPaintCallerCtrlClass`. The one interface gives callers both the methods and the events.
    /// </summary>
    [Guid("6144A354-A0F3-41FC-B72B-392217F7118B")]
    [CoClass(typeof(MsPaintCallerCtrlClass))]
    [ComImport()]
    public interface MsPaintCallerCtrl : _MsPaintCallerCtrl, __MsPaintCallerCtrl_Event
    {
    }
    
    /// <summary>
    /// A dual interface, so the three methods can be called through the vtable or by DispId through
    /// `IDispatch`.
    /// </summary>
    [Guid("6144A354-A0F3-41FC-B72B-392217F7118B")]
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface _MsPaintCallerCtrl
    {
        
        [DispId(1610809348)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetInitialPictureFilePath([In, Out, MarshalAs(UnmanagedType.BStr)] ref string strFilePath);
        
        [DispId(1610809349)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DoEdit();
        
        [DispId(1610809350)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DoSavePicture();
    }
    
    /// <summary>
    /// `ComEventInterface` tells the runtime to implement these events with
    /// `__MsPaintCallerCtrl_EventProvider`, built over the COM object, instead of normal .NET event
    /// storage.
    /// </summary>
    [ComEventInterface(typeof(__MsPaintCallerCtrl), typeof(__MsPaintCallerCtrl_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface __MsPaintCallerCtrl_Event
    {
        
        event __MsPaintCallerCtrl_PaintUpdatedEventHandler PaintUpdated;
        
        event __MsPaintCallerCtrl_PaintClosedEventHandler PaintClosed;
    }
    
    [ComVisible(false)]
    public delegate void __MsPaintCallerCtrl_PaintClosedEventHandler();
    
    /// <summary>
    /// The picture is passed by reference, so a handler may replace the object it was given.
    /// </summary>
    [ComVisible(false)]
    public delegate void __MsPaintCallerCtrl_PaintUpdatedEventHandler([In, Out, MarshalAs(UnmanagedType.Interface)] ref stdole.StdPicture NewPicture);
    
    /// <summary>
    /// The source interface the control calls into, using DispIds 1 and 2.
    /// `__MsPaintCallerCtrl_SinkHelper` implements it, and its GUID is the one `Init` uses to find
    /// the connection point.
    /// </summary>
    [Guid("8D3BA959-A107-45C6-92C5-0E7FC76E3111")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface __MsPaintCallerCtrl
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PaintUpdated([In, Out, MarshalAs(UnmanagedType.Interface)] ref stdole.StdPicture NewPicture);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PaintClosed();
    }
}
