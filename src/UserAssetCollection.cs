/*
 * Accumulates UserAssets for display and merges entries that stand for the same thing. AddAsset
 * copies each incoming asset, looks for a match with FindIndex, and either adds its quantity to
 * the existing entry or appends it; shouldGroupIgnoreLevel widens hero and equipment matching to
 * the id alone. The match-result constructor also keeps experience data, and GetAssets returns
 * entries filtered by group. The title and description setters translate their keys and return the
 * collection for chaining.
 */
using System;
using System.Collections.Generic;

public class UserAssetCollection
{
    /// <summary>
    /// Set by the constructors before any asset is added; entries already stored keep the levels
    /// they were stored with if it changes later.
    /// </summary>
    public bool shouldGroupIgnoreLevel;
    public List<UserAsset> userAssets = new List<UserAsset>();

    public enum AssetGroup
    {
        ALL = 0, HERO, EQUIPMENT, ITEM
    }

    public UserAssetCollection(bool shouldGroupIgnoreLevel = false)
    {
        this.shouldGroupIgnoreLevel = shouldGroupIgnoreLevel;
    }

    public UserAssetCollection(List<UserAsset> _userAssets, bool shouldGroupIgnoreLevel = false)
    {
        this.shouldGroupIgnoreLevel = shouldGroupIgnoreLevel;
        foreach (UserAsset userAsset in _userAssets)
            AddAsset(userAsset);
    }

    public UserAssetCollection(List<UIRewardData> _rewardDatas, bool shouldGroupIgnoreLevel = false)
    {
        this.shouldGroupIgnoreLevel = shouldGroupIgnoreLevel;
        foreach (UIRewardData rewardData in _rewardDatas)
            AddAsset(rewardData);
    }

    /// <summary>
    /// Only positive wallet amounts are added. The cards are read only after checking them for
    /// null.
    /// </summary>
    public UserAssetCollection(MatchResultReturnServerData matchResultReturnServerData, bool shouldGroup = true)
    {
        // Wallet amounts always merge by type, while cards, equipment, bases and titles follow
        // shouldGroup; this constructor does not set shouldGroupIgnoreLevel, so it stays false.
        foreach (KeyValuePair<MainUIConfig.WalletData, int> walletData in matchResultReturnServerData.wallets)
            AssignFromResultServerData(walletData.Key.userAssetType, walletData.Value);

        if (matchResultReturnServerData.cards != null)
            foreach (ServerCardResultData card in matchResultReturnServerData.cards)
                AddAsset(new UserAsset(UserAsset.Type.HERO, card.cardID, card.level, 1), shouldGroup);

        if (matchResultReturnServerData.equipments != null)
            foreach (ServerEquipmentResultData equipment in matchResultReturnServerData.equipments)
                AddAsset(new UserAsset(UserAsset.Type.EQUIP, equipment.equipmentID, equipment.level, 1), shouldGroup);

        if (matchResultReturnServerData.bases != null)
            foreach (BaseData _base in matchResultReturnServerData.bases)
                AddAsset(new UserAsset(UserAsset.Type.BASE, _base.baseID), shouldGroup);

        if (matchResultReturnServerData.titles != null)
            foreach (TitleData title in matchResultReturnServerData.titles)
                AddAsset(new UserAsset(UserAsset.Type.TITLE, title.titleID), shouldGroup);

        // Experience data is created only when the user's experience changed, so haveExpData is
        // false for a match with no gain.
        if(matchResultReturnServerData.user != null && matchResultReturnServerData.user.fromExp != matchResultReturnServerData.user.toExp)
        {
            expData = new UIBattleResult_Data.ExpData(matchResultReturnServerData);
        }
    }

    public bool haveAssets
    {
        get
        {
            return userAssets.Count > 0;
        }
    }

    public UIBattleResult_Data.ExpData expData { get; private set; }
    public bool haveExpData { get { return expData != null; } }

    #region Title & Description
    public string collectionTitle { get; private set; }

    public string collectionDescription { get; private set; }

    public UserAssetCollection SetTitle(string collectionTitle)
    {
        this.collectionTitle = Translate.T(collectionTitle);
        return this;
    }

    public UserAssetCollection SetDescription(string collectionDescription)
    {
        this.collectionDescription = Translate.T(collectionDescription);
        return this;
    }
    #endregion

    /// <summary>
    /// NONE assets are dropped. With grouping, the incoming asset is copied first, so later
    /// AddQuantity calls change only the collection's entry and never the caller's object.
    /// </summary>
    public void AddAsset(UserAsset _userAsset, bool shouldGroup = true)
    {
        if (_userAsset.type != UserAsset.Type.NONE)
        {
            if (shouldGroup)
            {
                _userAsset = new UserAsset(_userAsset);

                int index = FindIndex(_userAsset);
                // A match absorbs the incoming quantity, and a duplicate of a type with no count
                // is discarded. Example: if the wallet counts COIN in value1, adding 100 and then
                // 50 coins leaves one entry with value1 150.
                if (index >= 0)
                {
                    if (_userAsset.haveQuantity)
                        userAssets[index].AddQuantity(_userAsset.quantity);
                }
                else
                {
                    // When levels are ignored, the stored entry's value2 is normalized to 1 for
                    // heroes and to 0 for every other type, so one entry stands for all levels of
                    // that id.
                    if (shouldGroupIgnoreLevel && _userAsset.type == UserAsset.Type.HERO)
                        userAssets.Add(new UserAsset(_userAsset.type, _userAsset.value1, 1, _userAsset.value3));
                    else if(shouldGroupIgnoreLevel)
                        userAssets.Add(new UserAsset(_userAsset.type, _userAsset.value1, 0, _userAsset.value3));
                    else
                        userAssets.Add(_userAsset);
                }
            }
            else
            {
                // Without grouping every asset is kept as given, duplicates included, and the
                // caller's own object is stored.
                userAssets.Add(_userAsset);
            }
        }
    }
    /// <summary>
    /// ALL returns the internal list itself, so changing it changes the collection; the other
    /// groups return new filtered lists. ITEM covers every type except heroes and equipment.
    /// </summary>
    public List<UserAsset> GetAssets(AssetGroup assetGroup = AssetGroup.ALL)
    {
        if (userAssets != null)
        {
            switch (assetGroup)
            {
                case AssetGroup.ALL:
                    return userAssets;
                case AssetGroup.EQUIPMENT:
                    return userAssets.FindAll(x => x.type == UserAsset.Type.EQUIP);
                case AssetGroup.HERO:
                    return userAssets.FindAll(x => x.type == UserAsset.Type.HERO);
                case AssetGroup.ITEM:
                    return userAssets.FindAll(x => x.type != UserAsset.Type.EQUIP && x.type != UserAsset.Type.HERO);
            }
        }
        return new List<UserAsset>();
    }

    /// <summary>
    /// Heroes and equipment match on the ids of their loaded details, plus level unless levels are
    /// ignored, which may load details from ServerConnection; bases and titles match on id. Any
    /// other type matches on type alone, so grouped additions of such a type always go to its first
    /// entry.
    /// </summary>
    private int FindIndex(UserAsset _userAsset)
    {
        int result = -1;
        if (_userAsset.type == UserAsset.Type.HERO)
        {
            if(shouldGroupIgnoreLevel)
                result = userAssets.FindIndex(x => x.type == _userAsset.type && x.hero.cardID == _userAsset.hero.cardID);
            else
                result = userAssets.FindIndex(x => x.type == _userAsset.type && x.hero.cardID == _userAsset.hero.cardID && x.hero.level == _userAsset.hero.level);
        }
        else if (_userAsset.type == UserAsset.Type.EQUIP)
        {
            if(shouldGroupIgnoreLevel)
                result = userAssets.FindIndex(x => x.type == _userAsset.type && x.equip.equipmentID == _userAsset.equip.equipmentID);
            else
                result = userAssets.FindIndex(x => x.type == _userAsset.type && x.equip.equipmentID == _userAsset.equip.equipmentID && x.equip.level == _userAsset.equip.level);
        }
        else if (_userAsset.type == UserAsset.Type.BASE)
        {
            result = userAssets.FindIndex(x => x.type == _userAsset.type && x.baseData.baseID == _userAsset.baseData.baseID);
        }
        else if (_userAsset.type == UserAsset.Type.TITLE)
        {
            result = userAssets.FindIndex(x => x.type == _userAsset.type && x.titleData.titleID == _userAsset.titleData.titleID);
        }
        else
        {
            result = userAssets.FindIndex(x => x.type == _userAsset.type);
        }
        return result;
    }

    private void AssignFromResultServerData(UserAsset.Type assetType, int value)
    {
        if (value > 0) AddAsset(new UserAsset(assetType, value));
    }

    /// <summary>
    /// Each entry's titleFull goes on its own line, and the joined text is inserted into the gift
    /// message template.
    /// </summary>
    public string ToString()
    {
        string rewardString = string.Empty;
        foreach (UserAsset userAsset in userAssets)
        {
            rewardString += "\n" + userAsset.titleFull;
        }
        return String.Format(StringDefine.GIFT_MESSAGE, rewardString);
    }
}
