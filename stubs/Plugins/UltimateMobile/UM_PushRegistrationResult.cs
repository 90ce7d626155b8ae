// Stand-in for Ultimate Mobile's UM_PushRegistrationResult: the answer to a device push id request.
public class UM_PushRegistrationResult
{
	private readonly string _deviceId;
	private readonly bool _isSucceeded;

	public UM_PushRegistrationResult(string deviceId, bool isSucceeded)
	{
		_deviceId = deviceId;
		_isSucceeded = isSucceeded;
	}

	public string deviceId
	{
		get { return _deviceId; }
	}

	public bool IsSucceeded
	{
		get { return _isSucceeded; }
	}
}
