namespace Pritebex.DirectClient
{
/// Result of DC operation
public enum DCResult { 
    ///Server Busy
    ServerBusy,
    ///DC Operation returns right away. Result Callback will happen when the operation is successfully completed or failed
    OperationStarted,
    ///DC Operation successfully has been completed
    OperationSuccessful,
    ///DC Operation has been intentionally canceled
    OperationCanceled,
    ///DC Operation is failed
    OperationFailed
};

}
