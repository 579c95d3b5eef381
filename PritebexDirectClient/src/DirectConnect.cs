using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;

namespace Pritebex.DirectClient
{
/**
 * WifiDirect Device Information. Returned to Client with OnDeviceFound();
 */
public interface DirectDevice : INotifyPropertyChanged {
    /**
     *  Display name of WFDD Device
     */
    	 string name { get; }

    /**
     *  Device Services description available for the WFDD device
     */
    	 string serviceDescription { get; }

    /**
     *  MAC Address of the WFDD device
     */
     	 PhysicalAddress address { get; }

    /**
     * IP Address of the WFDD device
     */
    	 IPAddress ipAddress { get; }

    /**
     * WiFi Direct Service Installed for Connection
     */
     	 ServiceType service { get; }

    /**
     * Current status of the WiFi Direct Device
     */
     DirectDeviceStatus status { get; }

    /*
     * DC Client can store own data here. DC Manager never use this tag
     */
     Object Tag { get;  }
     }
     
     /**
	  * Device Status return 
	  */
     	 public enum DirectDeviceStatus {
    
     		Connnected,
           	NotConnected,
           	Connecting,
     };

     public class DirectDeviceList : ReadOnlyObservableCollection<DirectDevice> {
     	    public DirectDeviceList(ObservableCollection<DirectDevice> _list) : base(_list) {
           	}	
     };

public enum DCConnectionEventType {
    DirectDeviceFound,
    DirectDeviceConnected ,
    DirectDeviceConnectionFailed,
    DirectDeviceDisconnected
};

/**
 * ConnectionStatus 
 */
     public enum ConnectionReqStatus
     {
        PinEntry,	    ///Ready to accept pin entry
       	InvitationSent,		///Invitation Sent
  		Discovering,	/// Discovering the Device used for earlier successful connections
	  	DiscoverFail, 	/// Unable to discover the WFDD device
	  	Connecting,		/// Negotiating Connection
	  	Connected,		/// Successful Connection
	  	ConnectFail,	/// Unable to connect to the device
		Timeout,		/// Connection timed out.
		Canceled,		/// Connection request canceled
		DeviceCapabilityMissMatch	/// The device lacks a capability the connection needs
      };

/**
 * Notification Event Arg for all the notification callbacks.
 */
public class DCNotificationArg {
	public DCConnectionEventType reason ;
	public Object  connObj ;  /**< cast to DirectDevice for the following events:
                   	  reason                       | connObj
          DirectDeviceFound            | DirectDevice 
      	  DirectDeviceConnected        | DirectDevice 
      	  DirectDeviceConnectionFailed | DirectDevice 
      	  DirectDeviceDisconnected     | DirectDevice 	*/
};


}
