/*
 * Declares the transitions for the group-owner PIN flow that NewConnReqGODevicePinManager drives.
 * The path is a single line: NotInited, Discovering, WaitForGOReady, Inviting, WaitForPin,
 * Connecting, and then Connected or Failed. Each state from Discovering to Connecting is also
 * paired with a timer leading to Timeout. Only Connecting can branch to Failed. No transition
 * leaves Connected, Failed or Timeout, and the manager resets the machine when it reaches any of
 * them.
 */
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.DCWlan;
using Pritebex.Trace;
using Pritebex.DirectClient;

namespace Pritebex.P2PUIMain.CustomWizard
{
    class NewConnReqGODevicePinStateMachine : StateMachine<NewConnReqGODevicePinStates, NewConnReqGODevicePinTriggers>
    {
        public NewConnReqGODevicePinStateMachine() :
            base("NewConnRequestGODevicePin StateMachine", NewConnReqGODevicePinStates.NotInited, NewConnReqGODevicePinTriggers.Timeout)
        {
            AddStateTransfer(NewConnReqGODevicePinStates.NotInited, NewConnReqGODevicePinStates.Discovering, NewConnReqGODevicePinTriggers.StartDiscover);
            AddStateTransfer(NewConnReqGODevicePinStates.Discovering, NewConnReqGODevicePinStates.WaitForGOReady, NewConnReqGODevicePinTriggers.StartGO);
            // Timer values are written as seconds times 1000: 60 here and for Connecting, 30 for
            // WaitForGOReady and Inviting. The longest is WaitForPin at 120.
            AddStateTimer(NewConnReqGODevicePinStates.Discovering, NewConnReqGODevicePinStates.Timeout, 60 * 1000);
            AddStateTransfer(NewConnReqGODevicePinStates.WaitForGOReady, NewConnReqGODevicePinStates.Inviting, NewConnReqGODevicePinTriggers.StartInvite);
            AddStateTimer(NewConnReqGODevicePinStates.WaitForGOReady, NewConnReqGODevicePinStates.Timeout, 30 * 1000);          
            AddStateTransfer(NewConnReqGODevicePinStates.Inviting, NewConnReqGODevicePinStates.WaitForPin, NewConnReqGODevicePinTriggers.RequestPin);
            AddStateTimer(NewConnReqGODevicePinStates.Inviting, NewConnReqGODevicePinStates.Timeout, 30 * 1000);
            AddStateTransfer(NewConnReqGODevicePinStates.WaitForPin, NewConnReqGODevicePinStates.Connecting, NewConnReqGODevicePinTriggers.StartConnect);
            AddStateTimer(NewConnReqGODevicePinStates.WaitForPin, NewConnReqGODevicePinStates.Timeout, 120 * 1000);
            AddStateTransfer(NewConnReqGODevicePinStates.Connecting, NewConnReqGODevicePinStates.Connected, NewConnReqGODevicePinTriggers.Connected);
            AddStateTransfer(NewConnReqGODevicePinStates.Connecting, NewConnReqGODevicePinStates.Failed, NewConnReqGODevicePinTriggers.Failed);            
            AddStateTimer(NewConnReqGODevicePinStates.Connecting, NewConnReqGODevicePinStates.Timeout, 60 * 1000);
        }
    }
}
