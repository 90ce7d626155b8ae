using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Team card of the stage info popup's carousel: four hero slots, an over-cost or stage
/// restriction overlay, and one page dot per team.
/// </summary>
public class UISelectTeam_MyTeam_SnapViewObject : SnapViewObject
{
	private SlotIcon[] slotIcons;
	public GameObject mask_GO;
	public RectTransform overCost_RT;
	public RectTransform restricted_RT;
	public RectTransform dotContainer_RT;
	public Image dot_Image;
	private List<Image> dotImages;

	/// <summary>
	/// Containers of the leader and the three members' icons, in team order.
	/// </summary>
	public RectTransform[] heroIcon_RTs = new RectTransform[4];

	protected override void Refresh(SnapViewData snapViewData)
	{
		UISelectTeam_MyTeam_SnapViewData dataWrapper = (UISelectTeam_MyTeam_SnapViewData)snapViewData;
		var team = dataWrapper.teamData;

		// Icons are loaded once and reused each time the card shows another team.
		if (slotIcons == null)
		{
			slotIcons = new SlotIcon[4];
			for (int i = 0; i < 4; i++)
			{
				slotIcons[i] = SlotIcon.Load(heroIcon_RTs[i]);
			}
		}

		for (int i = 0; i < 4; i++)
		{
			var hero = team.GetHeroesByIndex(i);
			if (hero == null)
			{
				slotIcons[i].SetupEmpty();
			}
			else
			{
				slotIcons[i].Setup(new SlotIconData(hero)
					.SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_2)
					.SetIsAutoLongTapAction(true, false)
					.SetShadow(true));
			}
		}

		// Overlays are reset first because the card is reused across teams; over-cost wins over
		// the stage restriction.
		overCost_RT.gameObject.SetActive(false);
		restricted_RT.gameObject.SetActive(false);
		mask_GO.SetActive(false);
		if (!team.isCostValid)
		{
			overCost_RT.gameObject.SetActive(true);
			mask_GO.SetActive(true);
		}
		else if (dataWrapper.stageData != null && !dataWrapper.stageData.IsTeamMatchRestruction(team))
		{
			restricted_RT.gameObject.SetActive(true);
			mask_GO.SetActive(true);
		}

		if (dotImages == null)
		{
			dotImages = new List<Image>();
			for (int i = 0; i < dataWrapper.totalTeams; i++)
			{
				dotImages.Add(iMono.InstantiateAt<Image>(dot_Image.gameObject, dotContainer_RT));
			}
		}
		for (int i = 0; i < dotImages.Count; i++)
		{
			dotImages[i].gameObject.SetActive(true);
			dotImages[i].color = Common.Hex2Color(i == dataWrapper.serverIndex ? "#94672c" : "#fdf3cf");
		}
	}

	void OnDestroy()
	{
		if (slotIcons != null)
		{
			foreach (var slotIcon in slotIcons)
			{
				slotIcon.Unload();
			}
		}
	}
}
