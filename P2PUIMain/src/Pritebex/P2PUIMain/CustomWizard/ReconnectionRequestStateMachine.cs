/*
 * Declares the states and transitions of the reconnection flow, which can leave NotInited in three
 * ways: StartDiscover to Discovering, StartInvite straight to Inviting, or RecoverConnect to
 * Recovering. Discovering can still go on to Inviting or Recovering. Inviting can go to
 * Connecting, Recovering or Failed. Recovering leads only to WaitForPin. Every state from
 * Discovering to Connecting has a timer to Timeout, and no transition leaves Connected, Failed or
 * Timeout.
 */
using System.Threading;
using Pritebex.Trace;
using Pritebex.P2PUIMain.ObjLib;
using Pritebex.DCWlan;

namespace Pritebex.P2PUIMain.CustomWizard
{
    class ReconnectionRequestStateMachine : StateMachine<ReconnectionRequestStates, ReconnectionRequestTriggers>
    {
        public ReconnectionRequestStateMachine()
            : base("ReconnectionRequest StateMachine", ReconnectionRequestStates.NotInited, ReconnectionRequestTriggers.Timeout)
        {
            AddStateTransfer(ReconnectionRequestStates.NotInited, ReconnectionRequestStates.Discovering, ReconnectionRequestTriggers.StartDiscover);
            AddStateTransfer(ReconnectionRequestStates.NotInited, ReconnectionRequestStates.Inviting, ReconnectionRequestTriggers.StartInvite);
            AddStateTransfer(ReconnectionRequestStates.NotInited, ReconnectionRequestStates.Recovering, ReconnectionRequestTriggers.RecoverConnect);

            AddStateTransfer(ReconnectionRequestStates.Discovering, ReconnectionRequestStates.Inviting, ReconnectionRequestTriggers.StartInvite);
            AddStateTransfer(ReconnectionRequestStates.Discovering, ReconnectionRequestStates.Recovering, ReconnectionRequestTriggers.RecoverConnect);
            // Timer values are written as seconds times 1000: 80 for Discovering, 20 for Inviting
            // and Recovering, 120 for WaitForPin and 60 for Connecting.
            AddStateTimer(ReconnectionRequestStates.Discovering, ReconnectionRequestStates.Timeout, 80 * 1000);
            
            AddStateTransfer(ReconnectionRequestStates.Inviting, ReconnectionRequestStates.Connecting, ReconnectionRequestTriggers.StartConnect);
            AddStateTransfer(ReconnectionRequestStates.Inviting, ReconnectionRequestStates.Recovering, ReconnectionRequestTriggers.RecoverConnect);
            AddStateTransfer(ReconnectionRequestStates.Inviting, ReconnectionRequestStates.Failed, ReconnectionRequestTriggers.Failed);
            AddStateTimer(ReconnectionRequestStates.Inviting, ReconnectionRequestStates.Timeout, 20 * 1000);

            AddStateTransfer(ReconnectionRequestStates.Recovering, ReconnectionRequestStates.WaitForPin, ReconnectionRequestTriggers.RequestPin);
            AddStateTimer(ReconnectionRequestStates.Recovering, ReconnectionRequestStates.Timeout, 20 * 1000);

            AddStateTransfer(ReconnectionRequestStates.WaitForPin, ReconnectionRequestStates.Connecting, ReconnectionRequestTriggers.StartConnect);
            AddStateTimer(ReconnectionRequestStates.WaitForPin, ReconnectionRequestStates.Timeout, 120 * 1000);
            
            AddStateTransfer(ReconnectionRequestStates.Connecting, ReconnectionRequestStates.Connected, ReconnectionRequestTriggers.Connected);
            // Connecting is the only state that can go back, to WaitForPin. That allows a path
            // such as Recovering, WaitForPin, Connecting, WaitForPin, Connecting.
            AddStateTransfer(ReconnectionRequestStates.Connecting, ReconnectionRequestStates.WaitForPin, ReconnectionRequestTriggers.RequestPin);
            AddStateTransfer(ReconnectionRequestStates.Connecting, ReconnectionRequestStates.Failed, ReconnectionRequestTriggers.Failed);
            AddStateTimer(ReconnectionRequestStates.Connecting, ReconnectionRequestStates.Timeout, 60 * 1000);
        }
    }
}
