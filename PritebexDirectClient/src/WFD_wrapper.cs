using System.ComponentModel;
using System.Windows.Threading;
using Pritebex.DirectClient;



namespace Pritebex.DirectClient
{
    /// <summary>
    /// Value type, so every assignment or return yields a separate copy and changing one copy never
    /// updates another.
    /// </summary>
    public struct DDWFDInfo
    {
        /// <summary>
        /// the type of WFD device: Source or Sink
        /// </summary>
        public int type; 

        /// <summary>
        /// true--this dongle is sink but it coupled sink by WFD sink
        /// </summary>
        public bool coupledSinkByWFDSink;

        /// <summary>
        /// true--this dongle is sink but it is coupled to source by WFD source.
        /// </summary>
        public bool coupledSinkByWFDSource;

        /// <summary>
        /// Only fields shown without a summary; their meaning rests on whoever fills this record.
        /// </summary>
        public bool sessionAvailable;

        /// <summary>
        /// true--could be used in WSD
        /// </summary>
        public bool supportWSD;

        /// <summary>
        /// true--could be used in PD
        /// </summary>
        public bool preferP2P;

        /// <summary>
        /// true--support HDCP 
        /// </summary>
        public bool supportHDCP;

        /// <summary>
        /// true--could be sink in WFD to sync.
        /// </summary>
        public bool supportSync;

        /// <summary>
        /// TCP port number. Used to start RTSP session
        /// </summary>
        public int tcpPortNumber;

        public int maxAverageThroughput;
    }

    /// <summary>
    /// Members appear in the order a device passes through them, from not initialized to streaming.
    /// </summary>
    public enum DisplayDeviceState
    {
        NotInited,
        CommandPending,
        SessionStarted,
        StreamStared,
        P2PDisplayResInvalid,
        P2PDisplayResIndeterminate,
    }

    /// <summary>
    /// Combines a direct device with property-change notification so bindings can follow
    /// CurrentState.
    /// </summary>
    public interface DirectDisplayDevice : DirectDevice,INotifyPropertyChanged
    {
        /// <summary>
        /// Takes the TCP port used to start the RTSP session.
        /// </summary>
        bool StartSession(uint port);
        bool StopSession();
        bool StartStream();
        bool StopStream();

        bool OpenFilterGraphView();
        bool CloseFilterGraphView();

        DirectDevice SecondaryDevice { get; set; }
        DisplayDeviceState CurrentState { get; }
    }
}
