/*
 * Wraps one equipment bag entry from the server for UI use, adding derived stats, fusion rules and
 * display names. When built with an attached hero, it checks whether that hero is the equipment's
 * exclusive wearer. It does this through a static per-equipment cache of favourite card IDs,
 * fetched from the server once per ID. That flag drives the bonus added to each base stat. A
 * pending favourite toggle is tracked locally by inverting the server flag.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UIEquipmentData
{ 
    /// <summary>
    /// Maps an equipment ID to the card IDs that favour it; filled on first use per ID, with an
    /// empty list when the server returns null, and nothing in this class removes entries.
    /// </summary>
    private static Dictionary<int, List<int>> cachedEquipFavDict = new Dictionary<int, List<int>>();

    public UIEquipmentData(EquipBagSyncData equipmentServerData, BagHeroes attachedHeroData = null) {
        this.equipmentServerData = equipmentServerData;
        this.attachedHeroData = attachedHeroData;

        if (attachedHeroData != null) {
            if (!cachedEquipFavDict.ContainsKey(this.equipmentID)) {
                var favouriteCardList = ServerConnection.GetInstance().GetFavouriteCardByEquipmentID(this.equipmentID);
                if (favouriteCardList == null) favouriteCardList = new List<int>();
                cachedEquipFavDict.Add(this.equipmentID, favouriteCardList);
            }
            // Exclusive when the attached hero's card ID is in that list; without an attached hero
            // the flag stays false.
            isAttachedExclusiveHero = cachedEquipFavDict[this.equipmentID].Contains(attachedHeroData.cardID);
        }

        skillData = null;
        // Skill data exists only for a skill with a positive ID; otherwise haveSkill is false and
        // placeholder texts are shown.
        if (equipmentServerData.skill != null && equipmentServerData.skill.skillID > 0) {
            skillData = new UISkillData(equipmentServerData.skill);
            skillData.ownerType = UISkillData.OwnerType.EQUIPMENT;
        }
    }

    public EquipBagSyncData equipmentServerData { get; private set; }
    public UISkillData skillData { get; private set; }
    public BagHeroes attachedHeroData { get; private set; }
    public bool isAttachedExclusiveHero { get; private set; }

    public bool isModifiedFavourited = false;

    public bool isOwned {
        get {
            // Checks the equipment history table by equipment ID, not by bag entry.
            return Game.runtimeData.db.equipmentHistoryTable.dataList.Contains(this.equipmentID);
        }
    }

    public int sellPrice {
        get { return Mathf.Clamp(equipmentServerData.sellPrice, 0, int.MaxValue); }
    }

    public string name {
        get { return equipmentServerData.translatedName; }
    }

    public int equipmentID {
        get { return equipmentServerData.equipmentNo; }
    }

    public int equipmentNo {
        get { return equipmentServerData.equipmentNo; }
    }

    public int bagID {
        get { return equipmentServerData.equipBagID; }
    }

    public int level {
        get { return equipmentServerData.level; }
    }

    public int minLevel {
        get { return equipmentServerData.minLevel; }
    }

    public int maxLevel {
        get { return equipmentServerData.maxLevel; }
    }

    public bool isMinLevel {
        get { return equipmentServerData.level <= equipmentServerData.minLevel; }
    }

    public bool isMaxLevel {
        get { return equipmentServerData.level >= equipmentServerData.maxLevel; }
    }

    public string levelText {
        get { return "+" + level.ToString(); }
    }

    public DateTime getDate {
        get { return equipmentServerData.getDateTime; }
    }

    public int rarity {
        // Clamped to 0..4, e.g. a server rarity of 6 reads as 4.
        get { return Mathf.Clamp(equipmentServerData.rarity, 0, 4); }
    }

    public bool tempCanSelect = false;

    public bool isFavourited {
        // While isModifiedFavourited is set, the effective value is the server flag inverted.
        get { return isModifiedFavourited ? !equipmentServerData.favourite : equipmentServerData.favourite; }
    }

    public bool isWildCard {
        get { return equipmentServerData.isWildCard; }
    }

    public bool isEquipped {
        get { return equipmentServerData.isEquipped; }
    }

    public int baseHp {
        get { return this.equipmentServerData.hp; }
    }

    public int baseAtk {
        get { return this.equipmentServerData.atk; }
    }

    public int baseDef {
        get { return this.equipmentServerData.def; }
    }

    public int baseRcv {
        get { return this.equipmentServerData.rcv; }
    }

    public int exclusiveHp {
        // A floored percentage bonus for the exclusive hero, e.g. base 250 with an increment of 10
        // gives floor(250 × 10 × 0.01) = 25, so modAtk reads 275.
        get { return this.isAttachedExclusiveHero ? Mathf.FloorToInt(this.baseHp * Game.runtimeData.favouriteEquipmentIncrement * 0.01f) : 0; }
    }

    public int exclusiveAtk {
        get { return this.isAttachedExclusiveHero ? Mathf.FloorToInt(this.baseAtk * Game.runtimeData.favouriteEquipmentIncrement * 0.01f) : 0; }
    }

    public int exclusiveDef {
        get { return this.isAttachedExclusiveHero ? Mathf.FloorToInt(this.baseDef * Game.runtimeData.favouriteEquipmentIncrement * 0.01f) : 0; }
    }

    public int exclusiveRcv {
        get { return this.isAttachedExclusiveHero ? Mathf.FloorToInt(this.baseRcv * Game.runtimeData.favouriteEquipmentIncrement * 0.01f) : 0; }
    }

    public int modHp {
        get { return this.baseHp + this.exclusiveHp; }
    }

    public int modAtk {
        get { return this.baseAtk + this.exclusiveAtk; }
    }

    public int modDef {
        get { return this.baseDef + this.exclusiveDef; }
    }

    public int modRcv {
        get { return this.baseRcv + this.exclusiveRcv; }
    }

    public string iconSpriteName {
        get { return GetIconSpriteName(this); }
    }

    public string passiveSkillName {
        get { return haveSkill ? skillData.skillName : Translate.T("NO2"); }
    }

    public string passiveSkillDescription {
        get { return haveSkill ? skillData.skillDescription : "--"; }
    }

    public bool haveSkill {
        get { return !(skillData == null); }
    }

	public bool isClean {
		get { return this.level <= 0; }
	}

	public bool canSell {
	    get { return !isFavourited && !isEquipped; }
	}

    public bool canDissolve {
        get { return !isFavourited && !isEquipped; }
    }

    public string GetEquipmentHash() {
        // Combines ID and level, e.g. ID 37 at level 5 gives "37|5", so copies at the same level
        // share a hash.
        return equipmentID + "|" + level;
    }

    public bool haveMerge {
        get { return Game.runtimeData.db.equipmentFuseTable.IsExists(x => x.equipmentID == equipmentID); }
    }

    public static UIEquipmentData Create(int equipmentID, int level = 0) {
        // Builds an instance from the server's equipment lookup with no attached hero, so no
        // exclusive bonus applies.
        return new UIEquipmentData(ServerConnection.GetInstance().GetEquipByID(equipmentID, level));
    }

    public int GetUpgradeCost() {
        // Zero at max level, otherwise the server's money cost for reaching level + 1.
        return isMaxLevel ? 0 : ServerConnection.GetInstance().GetEquipRequiredMoney(equipmentID, level + 1);
    }

    public bool CanFuseWith(UIEquipmentData targetEquipment) {
        // Rejects here only when neither piece can be dissolved, that is, when both are favourited
        // or equipped.
        if (!canDissolve && !targetEquipment.canDissolve) return false;
        // A bag entry cannot fuse with itself, this piece must be below max level, and both pieces
        // must share a level.
        if (isMaxLevel || targetEquipment.bagID == bagID || level != targetEquipment.level) return false;
        // Different equipment needs a wildcard target, and so does the same equipment at target
        // level 10 or above. E.g. ID 12 level 3 with another ID 12 level 3 passes, while a
        // non-wildcard ID 40 fails.
        if (equipmentID != targetEquipment.equipmentID && !targetEquipment.isWildCard) return false;
        if (equipmentID == targetEquipment.equipmentID && targetEquipment.level >= 10 && !targetEquipment.isWildCard) return false;
        return true;
    }

    public bool CanFuseWith(List<UIEquipmentData> equipments) {
        // True if any candidate in the list passes the pairwise check.
        return equipments.Exists(x => CanFuseWith(x));
    }

    public static string GetIconSpriteName(UIEquipmentData equipmentData) {
        return GetIconSpriteName(equipmentData.equipmentID);
    }

    public static string GetIconSpriteName(int equipmentID) {
        // Zero-padded to four digits, e.g. ID 37 gives equipment_0037.
        return string.Format("equipment_{0:D4}", equipmentID);
    }

    public string GetSpriteName() {
        return GetIconSpriteName(equipmentID);
    }
}
