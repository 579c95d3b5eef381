/*
 * Runs one client-side connection request to a peer device that needs a PIN, as a state machine
 * fed by both the caller and adapter events. IssueNewConnectionRequest disconnects, resets and
 * steps the machine through Discovering into WaitForPinReq, whose entry starts a connect attempt
 * with no PIN. AdapterEventHandler turns adapter events into triggers, and OnDisplayPinReturned
 * supplies the user's PIN, which moves the machine to Connecting and a second attempt with that
 * PIN. Each state change lands in OnMyStateChanged, which reports a status to the
 * ConnectionReqManager. The Connected, Failed and Timeout handlers call FireFinishEvent, which
 * resets the machine and raises OnFinish.
 */
using System;
using System.Linq;
namespace Pritebex.P2PUIMain.CustomWizard {
	enum NewConnReqClientDevicePinStates {
		NotInited,
		Discovering,
		WaitForPinReq,
		WaitForPin,
		Connecting,
		Connected,
		Failed,
		Timeout
	};

	enum NewConnReqClientDevicePinTriggers {
		Reset,
		StartDiscover,
		RequestShowPin,
		AskUserEnterPin,//request user input the pin
		StartConnect,
		Connected,
		Timeout,
		Failed,
		Success,
	};

	/// <summary>
	/// Declares the allowed transitions and per-state timers; transitions not added here are not
	/// defined by this table.
	/// </summary>
	class NewConnReqClientDevicePinStateMachine : StateMachine<NewConnReqClientDevicePinStates, NewConnReqClientDevicePinTriggers> {
		public NewConnReqClientDevicePinStateMachine()
				: base("NewConnReqClientDevicePin StateMachine",
				NewConnReqClientDevicePinStates.NotInited, NewConnReqClientDevicePinTriggers.Timeout) {
			//transfers
			AddStateTransfer(NewConnReqClientDevicePinStates.NotInited,
					NewConnReqClientDevicePinStates.Discovering,
					NewConnReqClientDevicePinTriggers.StartDiscover);

			// IssueNewConnectionRequest fires RequestShowPin right after StartDiscover, so
			// Discovering is normally left at once.
			AddStateTransfer(NewConnReqClientDevicePinStates.Discovering,
					NewConnReqClientDevicePinStates.WaitForPinReq,
					NewConnReqClientDevicePinTriggers.RequestShowPin);

			// A timeout from Discovering is reported as CONNREQ_FAILED_NO_DEVICE in
			// OnMyStateChanged; other timeouts are CONNREQ_FAILED.
			AddStateTimer(NewConnReqClientDevicePinStates.Discovering,
				NewConnReqClientDevicePinStates.Timeout, 60*1000);


			AddStateTransfer(NewConnReqClientDevicePinStates.WaitForPinReq,
					NewConnReqClientDevicePinStates.WaitForPin,
					NewConnReqClientDevicePinTriggers.AskUserEnterPin);

			// 120*1000 = 120000, twice the 60000 given to Discovering and Connecting.
			AddStateTimer(NewConnReqClientDevicePinStates.WaitForPinReq,
				NewConnReqClientDevicePinStates.Timeout, 120*1000);


			AddStateTransfer(NewConnReqClientDevicePinStates.WaitForPin,
					NewConnReqClientDevicePinStates.Connecting,
					NewConnReqClientDevicePinTriggers.StartConnect);

			AddStateTimer(NewConnReqClientDevicePinStates.WaitForPin,
				NewConnReqClientDevicePinStates.Timeout, 120*1000);


			// Connected and Failed are added only as exits from Connecting.
			AddStateTransfer(NewConnReqClientDevicePinStates.Connecting,
					NewConnReqClientDevicePinStates.Connected,
					NewConnReqClientDevicePinTriggers.Connected);

			AddStateTransfer(NewConnReqClientDevicePinStates.Connecting,
					NewConnReqClientDevicePinStates.Failed,
					NewConnReqClientDevicePinTriggers.Failed);

			AddStateTimer(NewConnReqClientDevicePinStates.Connecting,
				NewConnReqClientDevicePinStates.Timeout, 60*1000);
		}
	};

	/// <summary>
	/// Binds the state machine to the connection core and main manager, turning state entries into
	/// connect calls and status events.
	/// </summary>
	class NewConnReqClientDevicePinManager : NewConnReqClientDevicePinStateMachine {
		ObjLib.DCMainObj m_p2pConnecitonCore;
		ConnectionReqManager m_mainManager;
		DCWlan.DCP2PDevice m_currPendingDevice;
		DirectClient.DirectDevice m_currPendingDDDevie;
		/// <summary>
		/// Empty until OnDisplayPinReturned stores a non-empty PIN; cleared at the start of each
		/// request.
		/// </summary>
		private string m_pin = "";
		public EventHandler OnFinish;
		public NewConnReqClientDevicePinManager(ObjLib.DCMainObj dcCore, ConnectionReqManager mainManager) {
			m_p2pConnecitonCore = dcCore;
			m_mainManager = mainManager;
			this.OnStateChanged += OnMyStateChanged;
		}
		public bool IssueNewConnectionRequest(DirectClient.DirectDevice devInf) {
			if (devInf == null || devInf.Tag == null) {
				Trace.AthTrace.Error("Issued a new conection request with null parameter");
				return false;
			}
			// The Tag's runtime type must implement DCP2PDevice, which is what makes the cast
			// below succeed.
			if (!devInf.Tag.GetType().GetInterfaces().Contains<System.Type>(typeof(DCWlan.DCP2PDevice))) {
				Trace.AthTrace.Error("Issued a new conection request with wrong type of parameter");
				return false;
			}
			// Only one request may run at a time; a request in progress has to finish or be
			// cancelled first.
			if (this.State != NewConnReqClientDevicePinStates.NotInited) {
				Trace.AthTrace.Error("Issued a new conection request when the request manager is still in process");
				return false;
			}
			//disconnect 
			m_p2pConnecitonCore.P2PDisconnect();
			this.Reset(); m_pin = "";
			m_currPendingDDDevie = devInf;
			m_currPendingDevice = (DCWlan.DCP2PDevice)devInf.Tag;
			UpdateState(NewConnReqClientDevicePinTriggers.StartDiscover);
			// These two calls run back to back, so entering WaitForPinReq starts the first connect
			// attempt before this method returns true.
			UpdateState(NewConnReqClientDevicePinTriggers.RequestShowPin);
			return true;
		}
		/// <summary>
		/// Reset runs before OnFinish is raised, so handlers see the machine already reset.
		/// </summary>
		new protected void FireFinishEvent() {
			this.Reset();
			if (this.OnFinish != null)
				this.OnFinish(this, null);
		}
		public void AdapterEventHandler(object sender, DCWlan.DCEventArgs e) {
			Trace.AthTrace.Debug("NewConnReqClientDevicePinManager handler:" + e.type);
			switch (e.type) {
				// Both PIN events lead to the same trigger, which asks the user for a PIN.
				case DCWlan.DCEventType.ERR_DEV_GO_NEG_NEED_CONNECT_PIN:
				case DCWlan.DCEventType.ERR_DEV_GO_NEG_NEED_DISPLAY_PIN:
					UpdateState(NewConnReqClientDevicePinTriggers.AskUserEnterPin);
					break;

				case DCWlan.DCEventType.DEV_GO_NEG_FAILED:
					UpdateState(NewConnReqClientDevicePinTriggers.Failed);
					break;

				case DCWlan.DCEventType.P2P_EVENT_CONNECTED:
					UpdateState(NewConnReqClientDevicePinTriggers.Connected);
					break;

				default:
					break;
			}
		}
		void OnMyStateChanged(NewConnReqClientDevicePinStates currState, NewConnReqClientDevicePinStates lastState, NewConnReqClientDevicePinTriggers trigger) {
			switch (currState) {
				case NewConnReqClientDevicePinStates.WaitForPinReq:
					// First attempt carries a null PIN; the adapter is expected to answer with one
					// of the PIN events handled in AdapterEventHandler.
					m_p2pConnecitonCore.P2PConnectPeer(m_currPendingDevice,
									SimpleConnectWizard.ConnectionTypes.UseTheirPin,
									null,
									null
					);
					break;

				case NewConnReqClientDevicePinStates.WaitForPin:
					m_mainManager.FireConnectionReqStatusChangeEvent(DirectClient.ConnectionReqStatus.CONNREQ_NEED_PIN);
					break;

				case NewConnReqClientDevicePinStates.Connecting:
					m_mainManager.FireConnectionReqStatusChangeEvent(DirectClient.ConnectionReqStatus.CONNREQ_CONNECTING);
					// Second attempt repeats the call with the PIN the user entered.
					m_p2pConnecitonCore.P2PConnectPeer(m_currPendingDevice,
									SimpleConnectWizard.ConnectionTypes.UseTheirPin, m_pin,
									null
					);
					break;

				case NewConnReqClientDevicePinStates.Connected:
					m_mainManager.FireConnectionReqStatusChangeEvent(DirectClient.ConnectionReqStatus.CONNREQ_CONNECTED);
					this.AddDirectDisplayDevice();
					this.FireFinishEvent();
					break;

				case NewConnReqClientDevicePinStates.Timeout:
					// Which state timed out decides the failure status.
					switch (lastState) {
						case NewConnReqClientDevicePinStates.Discovering:
							m_mainManager.FireConnectionReqStatusChangeEvent(DirectClient.ConnectionReqStatus.CONNREQ_FAILED_NO_DEVICE);
							break;
						default:
							m_mainManager.FireConnectionReqStatusChangeEvent(DirectClient.ConnectionReqStatus.CONNREQ_FAILED);
							break;
					}
					this.FireFinishEvent();
					break;

				case NewConnReqClientDevicePinStates.Failed:
					m_mainManager.FireConnectionReqStatusChangeEvent(DirectClient.ConnectionReqStatus.CONNREQ_FAILED);
					this.FireFinishEvent();
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Looks up the pending device among neighbors by MAC, saves the first match's network
		/// info, and logs its name and IP, falling back to the pending device's name and an empty
		/// IP.
		/// </summary>
		void AddDirectDisplayDevice() {
			//find its device info, and try set it down
			string name = m_currPendingDevice.name;
			string ip = "";
			string mac = m_currPendingDevice.Address.ToString();
			foreach (DCWlan.DCDevice dev in m_p2pConnecitonCore.neighbors) {
				if (ConnectionReqManager.IfMacAddressMatch(m_currPendingDevice.Address, dev.Address)) {
					m_p2pConnecitonCore.SaveDeviceNetworkInfo(dev);
					if (dev.name != "")
						name = dev.name;
					if (dev.ipAddress != null && dev.ipAddress.ToString() != "" && dev.ipAddress.ToString() != "0.0.0.0") {
						ip = dev.ipAddress.ToString();
					}
					break;
				} 
			}
			Trace.AthTrace.Debug("Successfully added a new device. name:" + name + " mac:" + mac + " ip:" + ip);
		}

		public void OnDisplayPinReturned(DirectClient.DirectDevice devInf, string pin) {
			// The device is compared by reference with the one given to IssueNewConnectionRequest;
			// a different device or an empty PIN re-reports CONNREQ_NEED_PIN instead.
			if (devInf == m_currPendingDDDevie && pin != "") {
				m_pin = pin;
				UpdateState(NewConnReqClientDevicePinTriggers.StartConnect);
			}
			else
				m_mainManager.FireConnectionReqStatusChangeEvent(DirectClient.ConnectionReqStatus.CONNREQ_NEED_PIN);
		}
		/// <summary>
		/// Cancelling ends the request through FireFinishEvent without sending any connection
		/// status.
		/// </summary>
		public void CancelConnectionRequest() {
			if (this.State != NewConnReqClientDevicePinStates.NotInited) {
				this.FireFinishEvent();
			}
		}
	}
}
