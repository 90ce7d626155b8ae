/*
 * Holds a UI-side copy of a four-slot team (a leader plus three members), built from a server Team
 * and turned back into one by GetAsServerTeam. Heroes fill the slots front to back, and most
 * members walk the four slots in fixed order, skipping empty ones. Two caches are built from the
 * heroes: equippedBagIDs and the 16-entry passiveSkills array. The constructor, ReplaceMembers and
 * SetEquipments rebuild both caches, SelectOrDeselectHero rebuilds only the passive skills, and
 * Clear and Restructure rebuild neither. Cost checks compare the summed hero cost with the cost
 * value in the player profile held by GlobalData.
 */
using System.Collections.Generic;

public class UITeamData
{
	public Team teamServerData { get; private set; }
	public int teamID { get; private set; }
	public int teamNo { get; private set; }
	public UIHeroData leaderHero { get; private set; }
	public UIHeroData memberHero1 { get; private set; }
	public UIHeroData memberHero2 { get; private set; }
	public UIHeroData memberHero3 { get; private set; }

	/// <summary>
	/// Four entries per hero in team order: 0-3 for the leader, 4-7 for member 1, 8-11 for member 2
	/// and 12-15 for member 3, written by UpdatePassiveSkill.
	/// </summary>
	public UISkillData[] passiveSkills = new UISkillData[16];
	/// <summary>
	/// Bag IDs of the equipment worn by the team's heroes, in slot order and then in each hero's
	/// equipments order.
	/// </summary>
	public List<int> equippedBagIDs = new List<int>();

	public bool haveLeaderHero
	{
		get { return leaderHero != null; }
	}

	public bool haveMemberHero1
	{
		get { return memberHero1 != null; }
	}

	public bool haveMemberHero2
	{
		get { return memberHero2 != null; }
	}

	public bool haveMemberHero3
	{
		get { return memberHero3 != null; }
	}

	/// <summary>
	/// Cost budget read live from the player profile; isCostValid and costLeft both measure against
	/// it.
	/// </summary>
	public int userCost
	{
		get { return GlobalData.GetInstance().playerProfile.cost; }
	}

	public int totalCost
	{
		get
		{
			var totalCost = 0;
			if (haveLeaderHero) {
				totalCost += leaderHero.cost;
			}
			if (haveMemberHero1) {
				totalCost += memberHero1.cost;
			}
			if (haveMemberHero2) {
				totalCost += memberHero2.cost;
			}
			if (haveMemberHero3) {
				totalCost += memberHero3.cost;
			}
			return totalCost;
		}
	}

	public int memberCount
	{
		get
		{
			var count = 0;
			if (haveLeaderHero) {
				++count;
			}
			if (haveMemberHero1) {
				++count;
			}
			if (haveMemberHero2) {
				++count;
			}
			if (haveMemberHero3) {
				++count;
			}
			return count;
		}
	}

	public bool isCostValid
	{
		get { return totalCost <= userCost; }
	}

	/// <summary>
	/// Can go negative when the team is over budget; for example, a budget of 50 with heroes
	/// costing 20, 20 and 15 gives -5.
	/// </summary>
	public int costLeft
	{
		get { return userCost - totalCost; }
	}

	public int totalLevel
	{
		get
		{
			var totalLevel = 0;
			if (haveLeaderHero) {
				totalLevel += leaderHero.level;
			}
			if (haveMemberHero1) {
				totalLevel += memberHero1.level;
			}
			if (haveMemberHero2) {
				totalLevel += memberHero2.level;
			}
			if (haveMemberHero3) {
				totalLevel += memberHero3.level;
			}
			return totalLevel;
		}
	}

	/// <summary>
	/// Copies the first four ordered passive skills of each present hero into that hero's block of
	/// four. Blocks for empty slots are left untouched.
	/// </summary>
	private void UpdatePassiveSkill()
	{
		if (haveLeaderHero) {
			for (var i = 0; i < 4; ++i) {
				passiveSkills[i] = leaderHero.GetOrderedPassiveSkill(i);
			}
		}
		if (haveMemberHero1) {
			for (var i = 0; i < 4; ++i) {
				passiveSkills[i + 4] =
					memberHero1.GetOrderedPassiveSkill(i);
			}
		}
		if (haveMemberHero2) {
			for (var i = 0; i < 4; ++i) {
				passiveSkills[i + 8] =
					memberHero2.GetOrderedPassiveSkill(i);
			}
		}
		if (haveMemberHero3) {
			for (var i = 0; i < 4; ++i) {
				passiveSkills[i + 12] =
					memberHero3.GetOrderedPassiveSkill(i);
			}
		}
	}

	/// <summary>
	/// Returns null for an index that Common.IsArrayIndexExist rejects, and also for an entry that
	/// was never written.
	/// </summary>
	public UISkillData GetPassiveSkillByIndex(int index)
	{
		if (Common.IsArrayIndexExist(passiveSkills, index)) {
			return passiveSkills[index];
		}
		return null;
	}

	/// <summary>
	/// Index 0 is the leader and 1-3 are the members; an empty slot or any other index gives null.
	/// </summary>
	public UIHeroData GetHeroesByIndex(int index)
	{
		if (index == 0 && haveLeaderHero) {
			return leaderHero;
		}
		if (index == 1 && haveMemberHero1) {
			return memberHero1;
		}
		if (index == 2 && haveMemberHero2) {
			return memberHero2;
		}
		if (index == 3 && haveMemberHero3) {
			return memberHero3;
		}
		return null;
	}

	/// <summary>
	/// equipmentIndex 0 maps to equipment1 and 1 to equipment2; the result is null when the hero
	/// slot is empty, the index is neither 0 nor 1, or that equipment slot is empty.
	/// </summary>
	public UIEquipmentData GetEquipmentByIndex(int heroIndex,
	                                           int equipmentIndex)
	{
		var heroData = GetHeroesByIndex(heroIndex);
		if (heroData != null) {
			if (heroData.haveEquipment1 || heroData.haveEquipment2) {
				if (equipmentIndex == 0 && heroData.haveEquipment1) {
					return heroData.equipment1;
				}
				if (equipmentIndex == 1 && heroData.haveEquipment2) {
					return heroData.equipment2;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Assigns a new list rather than clearing the old one, so a list read earlier from
	/// equippedBagIDs keeps its old contents.
	/// </summary>
	private void CacheEquipmentIds()
	{
		equippedBagIDs = new List<int>();
		if (haveLeaderHero) {
			foreach (var equipment in leaderHero.equipments) {
				equippedBagIDs.Add(equipment.bagID);
			}
		}
		if (haveMemberHero1) {
			foreach (var equipment in memberHero1.equipments) {
				equippedBagIDs.Add(equipment.bagID);
			}
		}
		if (haveMemberHero2) {
			foreach (var equipment in memberHero2.equipments) {
				equippedBagIDs.Add(equipment.bagID);
			}
		}
		if (haveMemberHero3) {
			foreach (var equipment in memberHero3.equipments) {
				equippedBagIDs.Add(equipment.bagID);
			}
		}
	}

	/// <summary>
	/// Leaves every hero slot null, giving an empty team for which isValid is false.
	/// </summary>
	public UITeamData()
	{
		teamServerData = null;
		teamID = 0;
		teamNo = 0;
		passiveSkills = new UISkillData[16];
	}

	/// <summary>
	/// Copies at most the first four server heroes into the slots in list order and ignores any
	/// further heroes. The caches are built last because both read the filled slots.
	/// </summary>
	public UITeamData(Team teamServerData)
	{
		this.teamServerData = teamServerData;
		teamID = teamServerData.teamId;
		teamNo = teamServerData.teamNo;
		if (teamServerData.heroes.Count > 0) {
			leaderHero = new UIHeroData(teamServerData.heroes[0]);
		}
		if (teamServerData.heroes.Count > 1) {
			memberHero1 = new UIHeroData(teamServerData.heroes[1]);
		}
		if (teamServerData.heroes.Count > 2) {
			memberHero2 = new UIHeroData(teamServerData.heroes[2]);
		}
		if (teamServerData.heroes.Count > 3) {
			memberHero3 = new UIHeroData(teamServerData.heroes[3]);
		}

		passiveSkills = new UISkillData[16];
		CacheEquipmentIds();
		UpdatePassiveSkill();
	}

	/// <summary>
	/// Takes the other team's hero objects themselves, so both teams then share them; teamID and
	/// teamNo stay this team's own.
	/// </summary>
	public void ReplaceMembers(UITeamData teamData)
	{
		leaderHero = teamData.leaderHero;
		memberHero1 = teamData.memberHero1;
		memberHero2 = teamData.memberHero2;
		memberHero3 = teamData.memberHero3;

		CacheEquipmentIds();
		UpdatePassiveSkill();
	}

	/// <summary>
	/// Empties the slots only; equippedBagIDs and passiveSkills keep their current contents.
	/// </summary>
	public void Clear()
	{
		leaderHero = null;
		memberHero1 = null;
		memberHero2 = null;
		memberHero3 = null;
	}

	/// <summary>
	/// Closes gaps by moving heroes forward while keeping their order; for example, slots [A,
	/// empty, B, C] become [A, B, C, empty]. The caches are not rebuilt.
	/// </summary>
	public void Restructure()
	{
		var heroList = new List<UIHeroData>();
		if (haveLeaderHero) {
			heroList.Add(leaderHero);
		}
		if (haveMemberHero1) {
			heroList.Add(memberHero1);
		}
		if (haveMemberHero2) {
			heroList.Add(memberHero2);
		}
		if (haveMemberHero3) {
			heroList.Add(memberHero3);
		}
		leaderHero = null;
		memberHero1 = null;
		memberHero2 = null;
		memberHero3 = null;
		if (heroList.Count > 0) {
			leaderHero = heroList[0];
		}
		if (heroList.Count > 1) {
			memberHero1 = heroList[1];
		}
		if (heroList.Count > 2) {
			memberHero2 = heroList[2];
		}
		if (heroList.Count > 3) {
			memberHero3 = heroList[3];
		}
	}

	/// <summary>
	/// List entries map to heroes in pairs: 0-1 to the leader, 2-3 to member 1, 4-5 to member 2 and
	/// 6-7 to member 3. Null entries, entries past index 7 and entries for empty slots are skipped.
	/// Each present hero's equipment is cleared first, so the list replaces it entirely.
	/// </summary>
	public void SetEquipments(List<UIEquipmentData> equipmentDatas)
	{
		if (haveLeaderHero) {
			leaderHero.ClearEquipments();
		}
		if (haveMemberHero1) {
			memberHero1.ClearEquipments();
		}
		if (haveMemberHero2) {
			memberHero2.ClearEquipments();
		}
		if (haveMemberHero3) {
			memberHero3.ClearEquipments();
		}
		for (var i = 0; i < equipmentDatas.Count; ++i) {
			if (equipmentDatas[i] != null) {
				switch (i) {
				case 0:
				case 1:
					if (haveLeaderHero) {
						leaderHero.SelectOrDeselectEquipment(
							equipmentDatas[i]);
					}
					break;
				case 2:
				case 3:
					if (haveMemberHero1) {
						memberHero1.SelectOrDeselectEquipment(
							equipmentDatas[i]);
					}
					break;
				case 4:
				case 5:
					if (haveMemberHero2) {
						memberHero2.SelectOrDeselectEquipment(
							equipmentDatas[i]);
					}
					break;
				case 6:
				case 7:
					if (haveMemberHero3) {
						memberHero3.SelectOrDeselectEquipment(
							equipmentDatas[i]);
					}
					break;
				}
			}
		}

		CacheEquipmentIds();
		UpdatePassiveSkill();
	}

	/// <summary>
	/// A team counts as usable as soon as it has a leader, whatever the member slots hold.
	/// </summary>
	public bool isValid
	{
		get { return haveLeaderHero; }
	}

	public bool isFull
	{
		get { return haveLeaderHero && haveMemberHero1 && haveMemberHero2 && haveMemberHero3; }
	}

	/// <summary>
	/// Fails when all four slots are taken, when the hero is null, or when the hero's cost exceeds
	/// costLeft; for example, costLeft 10 accepts cost 10 but not 11.
	/// </summary>
	public bool CanJoin(UIHeroData heroData)
	{
		if (isFull) {
			return false;
		}
		return heroData != null && heroData.cost <= costLeft;
	}

	/// <summary>
	/// A hero whose bagID matches a filled slot is removed from that slot, which leaves a gap;
	/// removal skips the cost check. Any other hero goes into the first empty slot if CanJoin
	/// allows it.
	/// </summary>
	public bool SelectOrDeselectHero(UIHeroData heroData)
	{
		//Deselect
		if (haveLeaderHero && leaderHero.bagID == heroData.bagID) {
			leaderHero = null;
		}
		else if (haveMemberHero1 && memberHero1.bagID == heroData.bagID) {
			memberHero1 = null;
		}
		else if (haveMemberHero2 && memberHero2.bagID == heroData.bagID) {
			memberHero2 = null;
		}
		else if (haveMemberHero3 && memberHero3.bagID == heroData.bagID) {
			memberHero3 = null;
		}
		//Select
		else {
			if (!CanJoin(heroData)) {
				return false;
			}
			if (!haveLeaderHero) {
				leaderHero = heroData;
			}
			else if (!haveMemberHero1) {
				memberHero1 = heroData;
			}
			else if (!haveMemberHero2) {
				memberHero2 = heroData;
			}
			else if (!haveMemberHero3) {
				memberHero3 = heroData;
			}
			else {
				return false;
			}
		}
		UpdatePassiveSkill();
		return true;
	}

	/// <summary>
	/// Builds the server form with the present heroes packed in slot order, the current totalCost
	/// and an empty member sync list.
	/// </summary>
	public Team GetAsServerTeam()
	{
		var heroes = new List<BagHeroes>();
		if (haveLeaderHero) {
			heroes.Add(leaderHero.GetAsServerHero());
		}
		if (haveMemberHero1) {
			heroes.Add(memberHero1.GetAsServerHero());
		}
		if (haveMemberHero2) {
			heroes.Add(memberHero2.GetAsServerHero());
		}
		if (haveMemberHero3) {
			heroes.Add(memberHero3.GetAsServerHero());
		}
		return new Team(teamID, teamNo, totalCost, new List<MemberSyncData>(),
			heroes);
	}

	/// <summary>
	/// Two teams are equal when their joined hero hashes match, so hero order counts but gaps do
	/// not: [A, empty, B] equals [A, B].
	/// </summary>
	public bool IsEqualTo(UITeamData teamData)
	{
		var hashVal = GetHash();
		var compareHashVal = teamData.GetHash();
		return hashVal == compareHashVal;
	}

	/// <summary>
	/// Joins the hash of each present hero with '#' in slot order.
	/// </summary>
	private string GetHash()
	{
		var heroHashes = new List<string>();
		if (haveLeaderHero) {
			heroHashes.Add(leaderHero.GetHash());
		}
		if (haveMemberHero1) {
			heroHashes.Add(memberHero1.GetHash());
		}
		if (haveMemberHero2) {
			heroHashes.Add(memberHero2.GetHash());
		}
		if (haveMemberHero3) {
			heroHashes.Add(memberHero3.GetHash());
		}
		return string.Join("#", heroHashes.ToArray());
	}

	public List<UIHeroData> GetAllHeroDatas()
	{
		var heroList = new List<UIHeroData>();
		if (haveLeaderHero) {
			heroList.Add(leaderHero);
		}
		if (haveMemberHero1) {
			heroList.Add(memberHero1);
		}
		if (haveMemberHero2) {
			heroList.Add(memberHero2);
		}
		if (haveMemberHero3) {
			heroList.Add(memberHero3);
		}
		return heroList;
	}
}
