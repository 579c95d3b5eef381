using System.Runtime.CompilerServices;
using System.Windows;
using System.Net.NetworkInformation;

namespace Pritebex.DirectClient
{
/** 
 * Structure used to communicate with DirectClient Display Information 
 */
public struct DDDisplayDeviceInfo {
	 public int type;
	 public bool coupledSinkByWFDSink;/**< Source is requesting sink to be discovered during session establishment */
	 public bool coupledSinkByWFDSource;/**< Sink is requesting Source to be discovered during session establishment */
	 public bool sessionAvailable;/**< Set to true if Device is capable and available for establishing session */
	 public bool supportWSD;/**< Set to True if device supports WSD Service Protocol */
	 public bool preferP2P;/**< Set to True if device needs P2P group */
	 public bool supportHDCP;/**< Set to True if device supports HDCP */
	 public bool supportSync;/**< Set to True if device supports timestamp based AV Sync */
	 public int tcpPortNumber;/**< Set to TCP Port Number used to establish Session */
	 public int maxAverageThroughput;/**< Maximum MACTX Thruput */
};


}
