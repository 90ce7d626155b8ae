/*
 * Holds one stage restriction type together with every value the server sent for it, and turns it
 * into display text and into hero and team checks. UIStageData creates one instance per type and
 * appends any further values. Group types (element, race, attack type, size) therefore carry a
 * list of allowed values, while the bound types use only values[0]. GetDescription, IsHeroValid
 * and IsMyTeamValid all branch on type.
 */
using System;
using System.Collections.Generic;

public class UIStageRestrictionData {

	public UIStageRestrictionData (StageRestrictSyncData stageRestrictionServerData) {
		this.stageRestrictionServerData = stageRestrictionServerData;
		// Seeds the list with this row's value; the caller appends values from later rows of the
		// same type.
		values.Add (stageRestrictionServerData.value);
	}
	
	public StageRestrictSyncData stageRestrictionServerData { get; private set; }

	public List<int> values = new List<int>();

	public Stage.StageRestrictionType type {
		get { return stageRestrictionServerData.type; }
	}

	public bool isTypeGroup {
		get { 
				return 
						type == Stage.StageRestrictionType.AOE_TYPE ||
						type == Stage.StageRestrictionType.ELEMENT ||
						type == Stage.StageRestrictionType.RACE ||
						type == Stage.StageRestrictionType.SIZE;
		}
	}

	/// <summary>
	/// Group types turn each value into its localized name and join the names with the translated
	/// separator. Other types print the first value, or an empty string when there is none.
	/// </summary>
	public string GetDescription () {
		if (isTypeGroup) {
			List<string> resultList = new List<String>();
			switch (type) {
			case Stage.StageRestrictionType.ELEMENT:
				foreach (int value in values) {
					resultList.Add (UIResource.GetElementName (value));
				}
				break;
			case Stage.StageRestrictionType.RACE:
				foreach (int value in values) {
					resultList.Add (UIResource.GetHeroRaceName (value));
				}
				break;
			case Stage.StageRestrictionType.AOE_TYPE:
				foreach (int value in values) {
					resultList.Add (UIResource.GetHeroAttackTypeName (value));
				}
				break;
			case Stage.StageRestrictionType.SIZE:
				foreach (int value in values) {
					resultList.Add (UIResource.GetHeroSizeName (value));
				}
				break;
			}
			return String.Join(Translate.T("STAGE_RESTRICTION_GROUP_SEPERATOR"), resultList.ToArray());
		} else {
			if (values.Count >= 1)
					return values [0].ToString ();
			return String.Empty;
		}
	}

	/// <summary>
	/// For the hero-based types, every filled slot (the leader and up to three members) must pass
	/// IsHeroValid on its own, and empty slots are skipped. Any other type, such as the user-level
	/// bounds, always passes here.
	/// </summary>
	public bool IsMyTeamValid (UITeamData teamData) {
		switch (type) {
		case Stage.StageRestrictionType.ELEMENT:
		case Stage.StageRestrictionType.RACE:
		case Stage.StageRestrictionType.AOE_TYPE:
		case Stage.StageRestrictionType.SIZE:
		case Stage.StageRestrictionType.MIN_TOTAL_COST:
		case Stage.StageRestrictionType.MAX_TOTAL_COST:
		case Stage.StageRestrictionType.MIN_TOTAL_LEVEL:
		case Stage.StageRestrictionType.MAX_TOTAL_LEVEL:
			
				if( teamData.haveLeaderHero && !IsHeroValid(teamData.leaderHero)){
						return false;
				}
				if (teamData.haveMemberHero1 && !IsHeroValid(teamData.memberHero1)) {
						return false;
				}
				if (teamData.haveMemberHero2 && !IsHeroValid(teamData.memberHero2)) {
						return false;
				}
				if (teamData.haveMemberHero3 && !IsHeroValid(teamData.memberHero3)) {
						return false;
				}
				
				return true;
		default:
			return true;
		}
	}

	/// <summary>
	/// Types without a hero check, including the user-level bounds, accept every hero.
	/// </summary>
	public bool IsHeroValid (UIHeroData heroData) {
		switch (type) {
		case Stage.StageRestrictionType.MIN_TOTAL_COST:
		case Stage.StageRestrictionType.MAX_TOTAL_COST:
			return CheckCost (heroData);
		case Stage.StageRestrictionType.MIN_TOTAL_LEVEL:
		case Stage.StageRestrictionType.MAX_TOTAL_LEVEL:
			return CheckLevel (heroData);
		case Stage.StageRestrictionType.ELEMENT:
			return CheckElement (heroData);
		case Stage.StageRestrictionType.RACE:
			return CheckRace (heroData);
		case Stage.StageRestrictionType.AOE_TYPE:
			return CheckAttackType (heroData);
		case Stage.StageRestrictionType.SIZE:
			return CheckSize (heroData);
		default:
			return true;
		}
	}

	/// <summary>
	/// Compares one hero's cost with the single bound: under MIN_TOTAL_COST 10, a hero of cost 12
	/// passes.
	/// </summary>
	bool CheckCost (UIHeroData heroData) {
		if (type == Stage.StageRestrictionType.MIN_TOTAL_COST) {
			return heroData.cost >= values [0];
		} else if (type == Stage.StageRestrictionType.MAX_TOTAL_COST) {
			return heroData.cost <= values [0];
		}
		return false;
	}
	bool CheckLevel (UIHeroData heroData) {
		if (type == Stage.StageRestrictionType.MIN_TOTAL_LEVEL) {
			return heroData.level >= values [0];
		} else if (type == Stage.StageRestrictionType.MAX_TOTAL_LEVEL) {
			return heroData.level <= values [0];
		}
		return false;
	}

	/// <summary>
	/// Passes when the hero's element, cast to int, equals any allowed value, so values [1, 3]
	/// accept 3; the race, attack-type and size checks below follow the same rule.
	/// </summary>
	bool CheckElement (UIHeroData heroData) {
		foreach (int value in values) {
			if ((int)heroData.element == value)
				return true;
		}
		return false;
	}
	bool CheckRace (UIHeroData heroData) {
		foreach (int value in values) {
			if ((int)heroData.race == value)
				return true;
		}
		return false;
	}
	bool CheckAttackType (UIHeroData heroData) {
		foreach (int value in values) {
			if ((int)heroData.aoeType == value)
				return true;
		}
		return false;
	}
	bool CheckSize (UIHeroData heroData) {
		foreach (int value in values) {
			if ((int)heroData.size == value)
				return true;
		}
		return false;
	}
}
