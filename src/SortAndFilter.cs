using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The saved sort order and filter of each list (hero lists, equipment bag, friends), kept in
/// PlayerPrefs, and the sorting of heroes, equipments and friends by an order.
/// </summary>
public static class SortAndFilter
{
	public enum Type
	{
		HERO_UPGRADE,
		EQUIP,
		FRIEND,
		PARTNER
	}

	private static string OrderKey(Type type)
	{
		return "SortAndFilter_Order_" + type;
	}

	private static string FilterKey(Type type)
	{
		return "SortAndFilter_Filter_" + type;
	}

	/// <summary>
	/// Order a list starts with before the player picks one.
	/// </summary>
	public static UIDefine.ListOrder GetDefaultOrdering(Type type)
	{
		switch (type)
		{
			case Type.FRIEND:
				return UIDefine.ListOrder.ACTIVE;
			case Type.PARTNER:
				return UIDefine.ListOrder.LEVEL;
			default:
				return UIDefine.ListOrder.LATEST;
		}
	}

	/// <summary>
	/// Orders the player can pick for the list.
	/// </summary>
	public static UIDefine.ListOrder[] GetOrderingOptions(Type type)
	{
		switch (type)
		{
			case Type.EQUIP:
				return new UIDefine.ListOrder[] { UIDefine.ListOrder.LATEST, UIDefine.ListOrder.LEVEL, UIDefine.ListOrder.RARE,
					UIDefine.ListOrder.HP, UIDefine.ListOrder.ATK, UIDefine.ListOrder.DEF, UIDefine.ListOrder.RCV, UIDefine.ListOrder.FAV };
			case Type.FRIEND:
			case Type.PARTNER:
				return new UIDefine.ListOrder[] { UIDefine.ListOrder.ACTIVE, UIDefine.ListOrder.RANK, UIDefine.ListOrder.LEVEL, UIDefine.ListOrder.RARE,
					UIDefine.ListOrder.HP, UIDefine.ListOrder.ATK, UIDefine.ListOrder.DEF, UIDefine.ListOrder.RCV };
			default:
				return new UIDefine.ListOrder[] { UIDefine.ListOrder.LATEST, UIDefine.ListOrder.LEVEL, UIDefine.ListOrder.RARE, UIDefine.ListOrder.COST,
					UIDefine.ListOrder.HP, UIDefine.ListOrder.ATK, UIDefine.ListOrder.DEF, UIDefine.ListOrder.RCV, UIDefine.ListOrder.FEED_EXP, UIDefine.ListOrder.FAV };
		}
	}

	/// <summary>
	/// Whether the list offers hero filters (element, race, attack type).
	/// </summary>
	public static bool HaveFiltering(Type type)
	{
		return type != Type.EQUIP;
	}

	public static UIDefine.ListOrder GetSavedOrdering(Type type)
	{
		return (UIDefine.ListOrder)PlayerPrefs.GetInt(OrderKey(type), (int)GetDefaultOrdering(type));
	}

	public static void SetSavedOrdering(Type type, UIDefine.ListOrder order)
	{
		PlayerPrefs.SetInt(OrderKey(type), (int)order);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Saved hero filter of the list; NO (0) when nothing is filtered.
	/// </summary>
	public static HeroFilter GetSavedFiltering(Type type)
	{
		return (HeroFilter)PlayerPrefs.GetInt(FilterKey(type), (int)HeroFilter.NO);
	}

	public static void SetSavedFiltering(Type type, HeroFilter filter)
	{
		PlayerPrefs.SetInt(FilterKey(type), (int)filter);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Text of an order (the "SORTING_*" string).
	/// </summary>
	public static string GetOrderingText(UIDefine.ListOrder order)
	{
		return Translate.T("SORTING_" + order);
	}

	/// <summary>
	/// The hero value hero icons of the list show: the stat the list is sorted by, else the level.
	/// </summary>
	public static SlotIcon.HeroValueType GetHeroIconValueType(Type type)
	{
		switch (GetSavedOrdering(type))
		{
			case UIDefine.ListOrder.HP: return SlotIcon.HeroValueType.HP;
			case UIDefine.ListOrder.ATK: return SlotIcon.HeroValueType.ATK;
			case UIDefine.ListOrder.DEF: return SlotIcon.HeroValueType.DEF;
			case UIDefine.ListOrder.RCV: return SlotIcon.HeroValueType.RCV;
			default: return SlotIcon.HeroValueType.LEVEL;
		}
	}

	// Compares so that larger values come first.
	private static int Desc(long x, long y)
	{
		return y.CompareTo(x);
	}

	private static int CompareHeroes(UIHeroData x, UIHeroData y, UIDefine.ListOrder order)
	{
		int result = 0;
		switch (order)
		{
			case UIDefine.ListOrder.LATEST:
			case UIDefine.ListOrder.ADDED: result = y.getDate.CompareTo(x.getDate); break;
			case UIDefine.ListOrder.GET: result = x.getDate.CompareTo(y.getDate); break;
			case UIDefine.ListOrder.LEVEL: result = Desc(x.level, y.level); break;
			case UIDefine.ListOrder.RARE: result = Desc(x.rarity, y.rarity); break;
			case UIDefine.ListOrder.COST: result = Desc(x.cost, y.cost); break;
			case UIDefine.ListOrder.HP: result = Desc(x.modHp, y.modHp); break;
			case UIDefine.ListOrder.ATK: result = Desc(x.modAtk, y.modAtk); break;
			case UIDefine.ListOrder.DEF: result = Desc(x.modDef, y.modDef); break;
			case UIDefine.ListOrder.RCV: result = Desc(x.modRcv, y.modRcv); break;
			case UIDefine.ListOrder.SIZE: result = ((int)x.size).CompareTo((int)y.size); break;
			case UIDefine.ListOrder.ELEMENT: result = ((int)x.element).CompareTo((int)y.element); break;
			case UIDefine.ListOrder.RACE: result = ((int)x.race).CompareTo((int)y.race); break;
			case UIDefine.ListOrder.AOE_TYPE: result = ((int)x.aoeType).CompareTo((int)y.aoeType); break;
			case UIDefine.ListOrder.FAV: result = y.isFavourite.CompareTo(x.isFavourite); break;
			case UIDefine.ListOrder.FEED_EXP: result = Desc(x.feedExp, y.feedExp); break;
			case UIDefine.ListOrder.SELL_COIN: result = Desc(x.sellPrice, y.sellPrice); break;
			case UIDefine.ListOrder.TEAM: result = y.isHasTeam.CompareTo(x.isHasTeam); break;
		}
		if (result == 0)
		{
			result = x.cardID.CompareTo(y.cardID);
		}
		if (result == 0)
		{
			result = x.bagID.CompareTo(y.bagID);
		}
		return result;
	}

	/// <summary>
	/// Heroes sorted by order; those matching filter come before those that do not (which lists
	/// show dimmed).
	/// </summary>
	public static List<UIHeroData> GetSortedHeroes(List<UIHeroData> heroes, UIDefine.ListOrder order, HeroFilter filter)
	{
		List<UIHeroData> sorted = new List<UIHeroData>(heroes);
		Dictionary<UIHeroData, bool> match = new Dictionary<UIHeroData, bool>();
		foreach (UIHeroData hero in sorted)
		{
			match[hero] = hero.IsMatchFilter(filter);
		}
		sorted.Sort((x, y) =>
		{
			int result = match[y].CompareTo(match[x]);
			return result != 0 ? result : CompareHeroes(x, y, order);
		});
		return sorted;
	}

	/// <summary>
	/// Friends sorted by the saved friend order (matching the saved friend filter first).
	/// </summary>
	public static List<UIFriendData> GetSortedFriends(List<UIFriendData> friends)
	{
		UIDefine.ListOrder order = GetSavedOrdering(Type.FRIEND);
		HeroFilter filter = GetSavedFiltering(Type.FRIEND);
		List<UIFriendData> sorted = new List<UIFriendData>(friends);
		Dictionary<UIFriendData, bool> match = new Dictionary<UIFriendData, bool>();
		foreach (UIFriendData friend in sorted)
		{
			match[friend] = friend.IsMatchFilter(filter);
		}
		sorted.Sort((x, y) =>
		{
			int result = match[y].CompareTo(match[x]);
			if (result != 0)
			{
				return result;
			}
			switch (order)
			{
				case UIDefine.ListOrder.ACTIVE: result = y.lastLoginDate.CompareTo(x.lastLoginDate); break;
				case UIDefine.ListOrder.RANK: result = Desc(x.rank, y.rank); break;
				default: result = CompareHeroes(x, y, order); break;
			}
			return result != 0 ? result : x.userID.CompareTo(y.userID);
		});
		return sorted;
	}

	/// <summary>
	/// Equipments sorted by order (ties by equipment, then bag id).
	/// </summary>
	public static List<UIEquipmentData> GetSortedEquipments(List<UIEquipmentData> equipments, UIDefine.ListOrder order)
	{
		List<UIEquipmentData> sorted = new List<UIEquipmentData>(equipments);
		sorted.Sort((x, y) =>
		{
			int result = 0;
			switch (order)
			{
				case UIDefine.ListOrder.LATEST:
				case UIDefine.ListOrder.ADDED: result = y.getDate.CompareTo(x.getDate); break;
				case UIDefine.ListOrder.GET: result = x.getDate.CompareTo(y.getDate); break;
				case UIDefine.ListOrder.LEVEL: result = Desc(x.level, y.level); break;
				case UIDefine.ListOrder.RARE: result = Desc(x.rarity, y.rarity); break;
				case UIDefine.ListOrder.HP: result = Desc(x.modHp, y.modHp); break;
				case UIDefine.ListOrder.ATK: result = Desc(x.modAtk, y.modAtk); break;
				case UIDefine.ListOrder.DEF: result = Desc(x.modDef, y.modDef); break;
				case UIDefine.ListOrder.RCV: result = Desc(x.modRcv, y.modRcv); break;
				case UIDefine.ListOrder.FAV: result = y.isFavourited.CompareTo(x.isFavourited); break;
				case UIDefine.ListOrder.SELL_COIN: result = Desc(x.sellPrice, y.sellPrice); break;
			}
			if (result == 0)
			{
				result = x.equipmentID.CompareTo(y.equipmentID);
			}
			return result != 0 ? result : x.bagID.CompareTo(y.bagID);
		});
		return sorted;
	}
}
