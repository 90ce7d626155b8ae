/*
 * Fills the stage info team panel: four hero icons from the team, the friend's hero in the last
 * icon slot, both leader skill labels, and a mask shown when the team or friend fails the stage
 * restrictions.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIStageInfo_PopUp_SingleTeamPanel : iMono
{

	public UIStageData stageData { get; private set; }
	UIFriendData friendData;
	UITeamData teamData;

	#region [-] UI
	public RectTransform[] teamHeroesIcon_RTs;

	public Text myLeaderSkill_Label;
	public Text partnerLeaderSkill_Label;

	public GameObject mask_GO;
	#endregion [-] UI


	List<SlotIcon> slotIcons = new List<SlotIcon>();


	#region [-] Setup
	public void Setup(UIStageData stageData, UITeamData teamData, UIFriendData friendData)
	{
		this.stageData = stageData;
		// Slots 0 to 3 come from the team and are shown empty when GetHeroesByIndex returns null.
		for (var i = 0; i < 4; ++i)
		{
			var slotIcon = SlotIcon.Load(teamHeroesIcon_RTs[i]);

			if (teamData.GetHeroesByIndex(i) == null)
				slotIcon.SetupEmpty();
			else
				slotIcon.Setup(new SlotIconData(teamData.GetHeroesByIndex(i), false, false).SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_2), null);

			slotIcons.Add(slotIcon);
		}

		// 프렌드
		var friendHeroSlotIcon = SlotIcon.Load(teamHeroesIcon_RTs[teamHeroesIcon_RTs.Length - 1]);
		friendHeroSlotIcon.Setup(new SlotIconData(friendData as UIHeroData, false, false).SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_2), null);
		slotIcons.Add(friendHeroSlotIcon);

		// "-" is shown when the team has no leader or the leader has no leader skill.
		string myleaderskillname = "-";
		if (teamData.haveLeaderHero && teamData.leaderHero.haveLeaderSkill)
		{
			myleaderskillname = teamData.leaderHero.leaderSkillName;
		}
		string friendleaderskillname = friendData.haveLeaderSkill ? friendData.leaderSkillName : "-";

		myLeaderSkill_Label.text = myleaderskillname;

		// 상대 팀 리더스킬 보이기 처리 - 2016.08.31
		partnerLeaderSkill_Label.text = friendData.isLeaderSkillActive ? friendleaderskillname : Translate.T("STAGEINFO_LEADERSKILL_INACTIVE");
		// The mask appears if either restriction check fails; these are the same two checks that
		// block starting the battle.
		mask_GO.SetActive(!stageData.IsHeroMatchRestriction(friendData) || !stageData.IsTeamMatchRestruction(teamData));
	}

	#endregion [-] Setup
}
