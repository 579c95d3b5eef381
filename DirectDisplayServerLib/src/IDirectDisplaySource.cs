/*
 * Declares the sending side's command set and the class that creates its COM object; calls on the
 * class go through the runtime to that object. The dispatch IDs on the interface and on the class
 * must agree with each other and with the server. Events arrive through the source events
 * interface named in ComSourceInterfaces, which the interop helper and provider subscribe to.
 */
namespace DirectDisplayServerLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// COM identifies the interface by this GUID, so changing it breaks binding to the server's
    /// object.
    /// </summary>
    [GuidAttribute("AC9D8922-9855-4AFF-B132-F51AA82A5FA5")]
    [TypeLibTypeAttribute((short)4288)]
    [ComImport()]
    public interface IDirectDisplaySource
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void StartSession();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void StopSession();
        
        /// <summary>
        /// On the source, Play and Stop take dispatch IDs 3 and 4 and the view methods take 5 and
        /// 6, the reverse of the sink, so the IDs must be kept per interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void Play();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void Stop();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void CreateFilterGraphView();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void DeleteFilterGraphView();
        // Session settings, read by StartSession.
        [DispId(7)]
        string ConfigFilePath { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(8)]
        string DestIpAddress { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(9)]
        string DestIpAddress2 { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(10)]
        string SourceIpAddress { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(11)]
        int CoupledSinkEnable { get; set; }
        [DispId(12)]
        uint RtspPort { get; set; }
        [DispId(13)]
        tag_dds_session_mgmt_type SessionManagementType { get; set; }
        [DispId(14)]
        tag_dds_video_encoder_type VideoEncoderType { get; set; }
        [DispId(15)]
        tag_dds_audio_encoder_type AudioEncoderType { get; set; }
        [DispId(16)]
        tag_dds_transport_type TransportType { get; set; }
        [DispId(17)]
        tag_dds_rect CaptureRect { get; set; }
    }

    /// <summary>
    /// The runtime creates the COM object by this class GUID; ComSourceInterfaces names only the
    /// source events, with the doubled null ending the list.
    /// </summary>
    [GuidAttribute("3EEEE389-0065-4158-9A00-CC42D70F6A91")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComSourceInterfacesAttribute("DirectDisplayServerLib._IDirectDisplaySourceEvents\0\0")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ComImportAttribute()]
    public class DirectDisplaySourceClass : IDirectDisplaySource, DirectDisplaySource, _IDirectDisplaySourceEvents_Event
    {
        
        public virtual extern event _IDirectDisplaySourceEvents_DirectDisplayEventEventHandler DirectDisplayEvent;

        // NOTE: The following methods are implemented 
        // automatically at run-time.

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        public extern virtual void StartSession();
                
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        public extern virtual void StopSession();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        public extern virtual void Play();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        public extern virtual void Stop();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public extern virtual void CreateFilterGraphView();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        public extern virtual void DeleteFilterGraphView();
        // Session settings, read by StartSession.
        [DispId(7)]
        public extern virtual string ConfigFilePath { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(8)]
        public extern virtual string DestIpAddress { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(9)]
        public extern virtual string DestIpAddress2 { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(10)]
        public extern virtual string SourceIpAddress { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][param: MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(11)]
        public extern virtual int CoupledSinkEnable { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] set; }
        [DispId(12)]
        public extern virtual uint RtspPort { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] set; }
        [DispId(13)]
        public extern virtual tag_dds_session_mgmt_type SessionManagementType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] set; }
        [DispId(14)]
        public extern virtual tag_dds_video_encoder_type VideoEncoderType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] set; }
        [DispId(15)]
        public extern virtual tag_dds_audio_encoder_type AudioEncoderType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] set; }
        [DispId(16)]
        public extern virtual tag_dds_transport_type TransportType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] set; }
        [DispId(17)]
        public extern virtual tag_dds_rect CaptureRect { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] set; }
    }
}
