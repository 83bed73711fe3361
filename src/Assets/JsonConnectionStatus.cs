/*
 * Lists the states a JSON request can report, from in progress to each failure.
 */
namespace JALNEDOR.Json
{
	/// <summary>
	/// 通信の状態
	/// </summary>
	public enum JsonConnectionStatus
	{
		Connecting,
		Success,
		Failure,
		TimeOut,
		WWWError,
		JsonLack,
		JsonDeserializationFailure,
	}
}
