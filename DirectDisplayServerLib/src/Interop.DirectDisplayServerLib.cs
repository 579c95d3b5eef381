/*
 * Connects managed code to the streaming server's COM objects. The two combined interfaces pair
 * each role's commands with its progress event, the enums and the rect struct give the value
 * layouts the server uses, and each role has a dispatch event interface, a delegate, a helper and
 * a provider. When a handler is added, the provider looks up the connection point for that role's
 * event interface the first time, advises a new helper holding the handler, and keeps the helper
 * with its cookie in a list. The server then calls the helper's DirectDisplayEvent, which forwards
 * to the delegate. Removing the handler unadvises that helper, and removing the last one releases
 * the connection point.
 */
namespace DirectDisplayServerLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Ties the sink interface to DirectDisplaySinkClass and merges its commands with event
    /// subscription, so one reference can drive a receiving session and also listen for its
    /// progress.
    /// </summary>
    [TypeLibImportClassAttribute(typeof(DirectDisplaySinkClass))]
    public interface DirectDisplaySink : IDirectDisplaySink, _IDirectDisplaySinkEvents_Event
    {
    }
    
    /// <summary>
    /// Same pairing for the sending side: the source commands and the source progress event on one
    /// reference, tied to DirectDisplaySourceClass.
    /// </summary>
    [TypeLibImportClassAttribute(typeof(DirectDisplaySourceClass))]
    public interface DirectDisplaySource : IDirectDisplaySource, _IDirectDisplaySourceEvents_Event
    {
    }
    
    /// <summary>
    /// Callback interface the server fires into; Init passes this GUID to FindConnectionPoint, so
    /// it must match the server's outgoing interface exactly.
    /// </summary>
    [ComImport()]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [GuidAttribute("5F81178F-AEE0-46FC-8B80-F2C191AE73E2")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FDispatchable)]
    public interface _IDirectDisplaySinkEvents
    {
        /// <summary>
        /// Called by the server under dispatch ID 1 with the session id as a BSTR; hresult arrives
        /// unsigned, so a failure code (high bit set, 0x80000000 and above) must be cast to int
        /// before comparing it with negative HRESULT constants.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void DirectDisplayEvent(
                        [InAttribute()]
                        [MarshalAsAttribute(UnmanagedType.BStr)]
                        string bstrSessionId, 
                        [InAttribute()]
                        tag_dds_event eventType, 
                        [InAttribute()]
                        uint hresult);
    }

    /// <summary>
    /// Same callback shape as the sink events but under its own GUID, so sink and source
    /// subscriptions reach different connection points.
    /// </summary>
    [ComImport()]
    [GuidAttribute("C0A8C21D-861C-481D-866D-DBDF0C9ACD3D")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FDispatchable)]
    public interface _IDirectDisplaySourceEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void DirectDisplayEvent(
                        [InAttribute()]
                        [MarshalAsAttribute(UnmanagedType.BStr)]
                        string bstrSessionId, 
                        [InAttribute()]
                        tag_dds_event eventType, 
                        [InAttribute()]
                        uint hresult);
    }

    /// <summary>
    /// Like the other enums here, the MAX member is one past the last real value, here 4 after AUTO
    /// = 3, so it works as an exclusive upper bound.
    /// </summary>
    public enum tag_dds_audio_encoder_type
    {
        
        DDS_AUDIO_ENCODER_MPEG = 0,
        
        DDS_AUDIO_ENCODER_AAC = 1,
        
        DDS_AUDIO_ENCODER_LPCM = 2,
        
        DDS_AUDIO_ENCODER_AUTO = 3,
        
        DDS_AUDIO_ENCODER_MAX = 4,
    }
    
    /// <summary>
    /// Progress steps passed to DirectDisplayEvent; the server sends them as numbers, so the values
    /// must stay as they are. Values 0 to 10 are real events and DDS_EVENT_MAX = 11 is their count,
    /// so a table indexed by event needs 11 slots.
    /// </summary>
    public enum tag_dds_event
    {
        
        DDS_EVENT_RTSP_STARTED = 0,
        
        DDS_EVENT_OPEN_COMPLETE = 1,
        
        DDS_EVENT_GET_COMPLETE = 2,
        
        DDS_EVENT_INTERSECT_COMPLETE = 3,
        
        DDS_EVENT_SET_COMPLETE = 4,
        
        DDS_EVENT_SETUP_COMPLETE = 5,
        
        DDS_EVENT_PLAY_COMPLETE = 6,
        
        DDS_EVENT_STOP_COMPLETE = 7,
        
        DDS_EVENT_TEARDOWN_COMPLETE = 8,
        
        DDS_EVENT_CLOSE_COMPLETE = 9,
        
        DDS_EVENT_RTSP_STOPPED = 10,
        
        DDS_EVENT_MAX = 11,
    }
    
    /// <summary>
    /// Sequential layout with Pack=4 puts left, top, right and bottom at byte offsets 0, 4, 8 and
    /// 12, 16 bytes in all, matching a native struct of four 32-bit ints; reordering the fields
    /// would change that layout.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack=4)]
    [GuidAttribute("6509F3A1-3B1A-4A06-8889-9D0891456D92")]
    public struct tag_dds_rect
    {
        
        public int left;
        
        public int top;
        
        public int right;
        
        public int bottom;
    }
    
    public enum tag_dds_rtsp_mode
    {
        
        DDS_RTSP_MODE_SOURCE = 0,
        
        DDS_RTSP_MODE_SINK = 1,
        
        DDS_RTSP_MODE_COUPLED_PRIMARY_SINK = 2,
        
        DDS_RTSP_MODE_COUPLED_SECONDARY_SINK = 3,
        
        DDS_RTSP_MODE_MAX = 4,
    }
    
    public enum tag_dds_session_mgmt_type
    {
        
        DDS_SESSION_MGMT_SDP = 0,
        
        DDS_SESSION_MGMT_RTSP = 1,
        
        DDS_SESSION_MGMT_MAX = 2,
    }
    
    public enum tag_dds_transport_type
    {
        
        DDS_TRANSPORT_UDP = 0,
        
        DDS_TRANSPORT_RTP = 1,
        
        DDS_TRANSPORT_MAX = 2,
    }
    
    public enum tag_dds_video_encoder_type
    {
        
        DDS_VIDEO_ENCODER_MPEG2 = 0,
        
        DDS_VIDEO_ENCODER_AVC = 1,
        
        DDS_VIDEO_ENCODER_IntelH264 = 2,
        
        DDS_VIDEO_ENCODER_MAX = 3,
    }

    /// <summary>
    /// Handler type with the same parameters as the callback; ComVisible(false) keeps it out of
    /// what COM sees, because only the helper is handed to the server.
    /// </summary>
    [ComVisibleAttribute(false)]
    public delegate void _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler(
                    [InAttribute()]
                    [MarshalAsAttribute(UnmanagedType.BStr)]
                    string bstrSessionId, 
                    [InAttribute()]
                    tag_dds_event eventType, 
                    [InAttribute()]
                    uint hresult);

    /// <summary>
    /// The object actually passed to Advise; one instance exists per added handler, and its stored
    /// cookie is what later lets that exact subscription be unadvised.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    public sealed class _IDirectDisplaySinkEvents_SinkHelper : _IDirectDisplaySinkEvents
    {
        
        /// <summary>
        /// Set only after Advise returns, so a callback arriving in between finds it null and is
        /// dropped by the check in DirectDisplayEvent.
        /// </summary>
        public _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler m_DirectDisplayEventDelegate;
        
        /// <summary>
        /// Connection cookie returned by Advise; it stays 0 until Advise succeeds.
        /// </summary>
        public int m_dwCookie;
        
        public void DirectDisplayEvent(string bstrSessionId, tag_dds_event eventType, uint hresult)
        {
            // A null delegate means no handler is attached yet, or a null one was added, so the
            // event is discarded instead of throwing.
            if ((this.m_DirectDisplayEventDelegate != null))
            {
                this.m_DirectDisplayEventDelegate(bstrSessionId, eventType, hresult);
            }
        }
        
        internal _IDirectDisplaySinkEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_DirectDisplayEventDelegate = null;
        }
    }
    
    internal sealed partial class _IDirectDisplaySinkEvents_EventProvider : _IDirectDisplaySinkEvents_Event, System.IDisposable
    {
        
        /// <summary>
        /// Kept for the provider's whole lifetime so Init can run again after the last handler has
        /// been removed.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds one helper per added handler; it is null both before the first add and after the
        /// last remove, which is why remove checks it before scanning.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers = null;
        
        /// <summary>
        /// Null means not connected; add calls Init on that basis, and remove resets it to null
        /// once the list is empty.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint = null;
        
        /// <summary>
        /// Called only from add while the lock is held; it finds the connection point by the event
        /// interface's GUID and starts a fresh helper list.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            System.Guid g = typeof(_IDirectDisplaySinkEvents).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            this.m_ConnectionPoint = pCP;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Every call advises a new helper, even for a handler already added, so adding the same
        /// handler twice gives two subscriptions and two calls per event. A null handler is advised
        /// too: its events are dropped, and remove never finds it because remove skips helpers with
        /// null delegates.
        /// </summary>
        public void add_DirectDisplayEvent(_IDirectDisplaySinkEvents_DirectDisplayEventEventHandler handler)
        {
            // lock(this) serializes add and remove, so the list, the connection point and the
            // first-time Init stay consistent across threads.
            lock (this)
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                _IDirectDisplaySinkEvents_SinkHelper helper = new _IDirectDisplaySinkEvents_SinkHelper();
                int cookie = 0;
                // If Advise throws, the helper never reaches the list, so nothing is left behind
                // to unadvise.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_DirectDisplayEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
        }
        
        /// <summary>
        /// Removes only the first helper whose delegate equals the handler, so one call undoes one
        /// add; a handler that was never added, or a remove before any add, does nothing.
        /// </summary>
        public void remove_DirectDisplayEvent(_IDirectDisplaySinkEvents_DirectDisplayEventEventHandler handler)
        {
            lock (this)
            {
                if ((this.m_aEventSinkHelpers != null))
                {
                    int index = 0;
                    int cnt = this.m_aEventSinkHelpers.Count;
                    if ((0 < cnt))
                    {
                        do 
                        {
                            _IDirectDisplaySinkEvents_SinkHelper helper = ((_IDirectDisplaySinkEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((helper.m_DirectDisplayEventDelegate != null) 
                                        && helper.m_DirectDisplayEventDelegate.Equals(handler)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                // Uses the cookie stored in this helper, so only this one
                                // subscription ends.
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // cnt was read before RemoveAt, so cnt == 1 means the list is now
                                // empty. Example: after two adds, the first remove sees cnt 2 and
                                // keeps the connection; the second sees cnt 1, releases it and
                                // nulls both fields, so the next add runs Init again.
                                if ((cnt == 1))
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
        }
        
        public _IDirectDisplaySinkEvents_EventProvider(object pContainer)
        {
            // The cast throws InvalidCastException if pContainer does not implement
            // IConnectionPointContainer; no connection is made until the first add.
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(pContainer));
        }
        
        /// <summary>
        /// Runs the finalizer cleanup directly and then suppresses finalization, so the garbage
        /// collector does not run it a second time.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// Source-side delegate; the helper and provider below follow the same add, forward and remove
    /// rules as the sink ones, but against the source events' connection point.
    /// </summary>
    [ComVisibleAttribute(false)]
    public delegate void _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler(
                    [InAttribute()]
                    [MarshalAsAttribute(UnmanagedType.BStr)]
                    string bstrSessionId, 
                    [InAttribute()]
                    tag_dds_event eventType, 
                    [InAttribute()]
                    uint hresult);
    
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    public sealed class _IDirectDisplaySourceEvents_SinkHelper : _IDirectDisplaySourceEvents
    {
        
        /// <summary>
        /// Stays null until after Advise, so an early callback is dropped.
        /// </summary>
        public _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler m_DirectDisplayEventDelegate;
        
        public int m_dwCookie;
        
        public void DirectDisplayEvent(string bstrSessionId, tag_dds_event eventType, uint hresult)
        {
            if ((this.m_DirectDisplayEventDelegate != null))
            {
                this.m_DirectDisplayEventDelegate(bstrSessionId, eventType, hresult);
            }
        }
        
        internal _IDirectDisplaySourceEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_DirectDisplayEventDelegate = null;
        }
    }
    
    internal sealed partial class _IDirectDisplaySourceEvents_EventProvider : _IDirectDisplaySourceEvents_Event, System.IDisposable
    {
        
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        private System.Collections.ArrayList m_aEventSinkHelpers = null;
        
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint = null;
        
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // The source events GUID keeps these subscriptions apart from the sink's connection
            // point.
            System.Guid g = typeof(_IDirectDisplaySourceEvents).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            this.m_ConnectionPoint = pCP;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public void add_DirectDisplayEvent(_IDirectDisplaySourceEvents_DirectDisplayEventEventHandler handler)
        {
            lock (this)
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                _IDirectDisplaySourceEvents_SinkHelper helper = new _IDirectDisplaySourceEvents_SinkHelper();
                int cookie = 0;
                // A throw here leaves the list unchanged.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_DirectDisplayEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
        }
        
        public void remove_DirectDisplayEvent(_IDirectDisplaySourceEvents_DirectDisplayEventEventHandler handler)
        {
            lock (this)
            {
                if ((this.m_aEventSinkHelpers != null))
                {
                    int index = 0;
                    int cnt = this.m_aEventSinkHelpers.Count;
                    if ((0 < cnt))
                    {
                        do 
                        {
                            _IDirectDisplaySourceEvents_SinkHelper helper = ((_IDirectDisplaySourceEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((helper.m_DirectDisplayEventDelegate != null) 
                                        && helper.m_DirectDisplayEventDelegate.Equals(handler)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // cnt is the count before removal, so 1 means the list is now
                                // empty and the connection is released until the next add.
                                if ((cnt == 1))
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index = (index + 1);
                        }
                        while ((index < cnt));
                    }
                }
            }
        }
        
        public _IDirectDisplaySourceEvents_EventProvider(object pContainer)
        {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(pContainer));
        }
        
        public void Dispose()
        {
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}
