/// <summary>
/// An item of a shop for the shop pages: what it gives, its price and whether it can still be
/// bought.
/// </summary>
public class UIShopItemData
{
	public ShopItemData shopItemServerData { get; private set; }

	public int shopItemID { get { return shopItemServerData.shopItemID; } }
	public int shopID { get { return shopItemServerData.shopID; } }
	public int order { get { return shopItemServerData.order; } }

	/// <summary>
	/// A maxPurchase of 0 or less means no limit; otherwise the item is sold out once it has been
	/// bought maxPurchase times.
	/// </summary>
	public bool isInStock
	{
		get { return shopItemServerData.maxPurchase <= 0 || shopItemServerData.purchaseTimes < shopItemServerData.maxPurchase; }
	}

	public UIShopItemData(ShopItemData shopItemServerData)
	{
		this.shopItemServerData = shopItemServerData;
	}
}
