/// <summary>
/// What ParseManager.CallTask hands a callback when the cloud call fails: the error details
/// (completed, success and message set to a failure), or only "faulted" with no other data.
/// </summary>
public enum TaskResultErrorBehaviour
{
	DisplayMessageAndCallbackWithError,
	ForwardWithErrorAndEmptyDataToCallback
}
