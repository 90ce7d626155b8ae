/// <summary>Error codes the client itself puts on replies it cannot use.</summary>
public enum ErrorCode
{
	// The reply carried an error message without a code, or could not be read.
	CLIENT_ERROR = 2002,
	// The reply had neither an error nor the expected result.
	UNKNOWN_ERROR = 2004
}
