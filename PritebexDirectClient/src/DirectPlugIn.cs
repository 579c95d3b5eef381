using System;

namespace Pritebex.DirectClient
{

/** 
 * Enum used for Service type for Direct Connection
 */
public enum ServiceType {
    /** Any Direct Connection */
    Any,
    /** Direct Display Connection */
    DirectDisplay
};

/**
This is interface callbacked by DirectClient application.
DirectClient application should call IDirectConnect in order to communicate with DirectConnect Framework. 
 */
public interface IDirectConnect {
   
   /** 
	  * connect to the new device, or with no device start this computer's own group.  
	  * @param[in] device to be connected
	  * @param[in] scenario how the connection is made
	  * @param[in] persist whether the connection is persistent
	  * @return 	DCResult
	  */
	  	 DCResult ConnectDevice(DirectDevice conn, ConnectionScenario scenario, bool persist);
	  	
    /** 
	   * Cancel connection 
	   * @param[in] disconnect whether to drop a connection already made
	   * @return DCResult
	   */
	  	 DCResult CancelConnect(bool disconnect);
	  	 
   /** 
	  * Disconnect only the wifi direct connection not the Wifi connection 
	   * @param[in] conn to remote device
	   * @return 	DCResult
	   */
	  	 DCResult Disconnect(DirectDevice conn);
	  	
    /**
     * Set the display information to DC Service SDK
     * @ param[in]DDWFDInfo - device info
     * @return DCResult */
     	 DCResult SetWFDInformation(DDWFDInfo ddInfo) ;
     
     /** 
          * Set device pin
          * @param [in] pin
          * @return DCResult
          */
          	 DCResult SetDevicePin(DirectDevice device, string pin);
     		
    
    /** 
	   * Start discovering devices so that they will be reported. Discovery is automatically terminated after connection.
	   * @param[in] force discover even while Wi-Fi Direct is disabled
	   * @return 	DCResult
	   */ 
	    DCResult StartDiscovery(bool force);    
	  	 
    /** 
	   * Save the connection so that it will be  automatically reconnectable database
	   * @param[in] conn to device to be saved in the connection from GetConnection  method @return 	DCResult
	   */
	    DCResult SaveConnection(DirectDevice conn);
	  	 
	  /**
	   * Return connected devices
	   */
	  	DirectDevice[] GetConnectedDevices();

	  /**
	   * Return the devices saved for the service
	   */
	  	DirectDevice[] GetSavedDevices(ServiceType type);

	  /**
	   * All devices found or connected, kept up to date
	   */
	  	ReadOnlyDirectDeviceList allDevices { get; }

	  /**
	   * Forget a device: it is no longer reconnected
	   */
	  	DCResult RemoveDevice(DirectDevice device);

	  /**
	   * How strongly this computer asks to be group owner
	   */
	  	int GOIntentionLevel { get; set; }
	  	 
	  	 
     /** 
	   * removes the device from devices which are saved for future connection
	   * @param[in] conn to device to be removed from the connection	 */
	    DCResult DeleteConnection(DirectDevice conn);

     /** Check DC enable/disable state.
      * @return value "off" if service is disabled.
      *                     "on"   if service is enabled.
      */
         String IsDCAvailable();
        
};

/**
This is interface which should be implemented by DirectClient application.
DirectClient manages DirectPlugIn. DirectPlugIn does not know DirectClient application.
DirectPlugIn posts notification to all the registered Clients  
*/
public interface IDCDeviceNotificationSink {

    /** 
	 * Device Found on the land, this method has to be called.  
	 * @param[in] dev - constant reference to device */
	 void OnDeviceFound(DirectDevice device);

/** 
	 * WFD connection to the device has been successfully established.  
	 * @param[in] connObj reference to the device for which the connection was successful*/
	void OnConnectionSuccessful(DirectDevice connObj);

/** 
	 * WFD connection to the device could not be established.  
	 * @param[in] connObj reference to the device for which the connection attempt failed */
	void OnConnectionFailed(DirectDevice connObj);

/** 
	  * WFD connection to the device has been closed.  
	  * @param[in] connObj reference to the device for which the connection was closed */
	 void OnDisconnect(DirectDevice connObj);         

/**
	  *  Provides the latest status to the client.  
	  *  Clients can display UI in response to status
	  *  @param[in] status of connect
	  */
	void OnConnectionReqStatusChange(ConnectionReqStatus status, DirectDevice device);  

/** 
	  * WFD connection to the device is about to be closed.  
	  * @param[in] connObj reference to the device, or null for the current connection */
	 void OnDisconnecting(DirectDevice connObj);
    
  };

/**
 * IDirectConnectPlugInMgr 
 * This interface is given to DC App in OnInit(). This allows DC App to get IDirectConnect 
 * interface and pass DC UI specific information to the main DC App container
 */
public interface IDirectConnectPlugInMgr {
    IDirectConnect Register(IDCDeviceNotificationSink dcClient,ServiceType service);
    bool Unregister(IDCDeviceNotificationSink dcClient,ServiceType service);
    /**
     *  Registers UI with DCManager using IDirectClientUI
     */
    bool RegisterUI(IDirectClientUI win,String cmd );
    
  };

/**
 * Interface to be implemented by the DirectClientApplication to initialize and uninitialize the Application
 * Under the DirectConnectPlugInMgr framework.
 */
     public interface IDirectClient {
        	  Boolean Initialize(IDirectConnectPlugInMgr plugInMgr);
        	  void Uninitialize();
        };

}
