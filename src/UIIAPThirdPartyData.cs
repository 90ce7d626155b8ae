/// <summary>
/// A package sold through a third-party payment channel instead of the platform store, keyed by its
/// package id.
/// </summary>
public class UIIAPThirdPartyData
{
	public int packageID;
}
