using System.Collections.Generic;

/// <summary>
/// A shop for the shop pages with its items (filled by RuntimeDB.UpdateShopData) and the classroom
/// lesson group shown from it.
/// </summary>
public class UIShopData
{
	public ShopData shopServerData { get; private set; }

	public int shopID { get { return shopServerData.shopID; } }
	public ShopData.ShopType shopType { get { return shopServerData.type; } }

	public int livClassroomGroupID;

	/// <summary>The shop's items in display order (by their order field, then id).</summary>
	public List<UIShopItemData> shopItemDatas { get; private set; }

	public UIShopData(ShopData shopServerData)
	{
		this.shopServerData = shopServerData;
		shopItemDatas = new List<UIShopItemData>();
	}

	public void UpdateShopItems(List<UIShopItemData> items)
	{
		List<UIShopItemData> sorted = items == null ? new List<UIShopItemData>() : new List<UIShopItemData>(items);
		sorted.Sort((a, b) => a.order != b.order ? a.order.CompareTo(b.order) : a.shopItemID.CompareTo(b.shopItemID));
		shopItemDatas = sorted;
	}
}
