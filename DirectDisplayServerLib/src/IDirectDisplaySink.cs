/*
 * Declares the receiving side's command set and the class that creates its COM object; calls on
 * the class go through the runtime to that object. The dispatch IDs on the interface and on the
 * class must agree with each other and with the server. Events come from the server through the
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
    [GuidAttribute("590CCA83-58C5-4A77-B28C-34F9927CAE36")]
    [TypeLibTypeAttribute((short)4288)]
    [ComImport()]
    public interface IDirectDisplaySink
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void StartSession();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void StopSession();
        
        /// <summary>
        /// On the sink, the view methods take dispatch IDs 3 and 4 and Play and Stop take 5 and 6,
        /// the reverse of the source, so the two cannot share one ID table.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void CreateFilterGraphView();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void DeleteFilterGraphView();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void Play();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void Stop();
    }

    /// <summary>
    /// The runtime creates the COM object by this class GUID; the ComSourceInterfaces string names
    /// only the sink events, with the doubled null ending the list.
    /// </summary>
    [GuidAttribute("5E3ABCEE-6CDC-43FA-AD30-F98470842BF7")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComSourceInterfacesAttribute("DirectDisplayServerLib._IDirectDisplaySinkEvents\0\0")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ComImportAttribute()]
    public class DirectDisplaySinkClass : IDirectDisplaySink, DirectDisplaySink, _IDirectDisplaySinkEvents_Event
    {
        
        public virtual extern event _IDirectDisplaySinkEvents_DirectDisplayEventEventHandler DirectDisplayEvent;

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
        public extern virtual void CreateFilterGraphView();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        public extern virtual void DeleteFilterGraphView();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public extern virtual void Play();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        public extern virtual void Stop();
    }
}
