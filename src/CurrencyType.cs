/// <summary>The asset types a price or ticket can be paid in; NONE: no currency.</summary>
public static class CurrencyType
{
	public const UserAsset.Type NONE = UserAsset.Type.NONE;
}
