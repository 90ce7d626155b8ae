using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gacha result page (after GachaController's animation): the drawn heroes, the new ones
/// marked. Parameters: the List of GachaData and whether the draw was the tutorial's. OK goes back
/// to the gacha page (or home after the tutorial); a hero opens its profile.
/// </summary>
public class UIGachaResult_MainUICanvas : MainUICanvas
{
	public RectTransform slotIconContainer_RT;
	public Text result_Label;
	public GameObject newMark_Prefab;

	readonly List<SlotIcon> slotIcons = new List<SlotIcon>();
	bool isFromTutorial;

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		return new MainUITitleBar.Setting("TITLE_GACHA_RESULT").SetHaveBackButton(!isFromTutorial);
	}

	public override void Setup()
	{
		List<GachaData> drawn = GetParameter<List<GachaData>>(0) ?? new List<GachaData>();
		isFromTutorial = GetParameter<bool>(1);

		result_Label.text = string.Format(StringDefine.GACHA_RESULT_TEXT, drawn.Count);
		foreach (GachaData gachaData in drawn)
		{
			if (gachaData == null || gachaData.heroInfo == null)
				continue;
			UIHeroData heroData = new UIHeroData(gachaData.heroInfo);
			SlotIcon slotIcon = SlotIcon.Load(slotIconContainer_RT);
			slotIcon.Setup(new SlotIconData(heroData, true), () => UIHeroProfilePopup.Get().SetupAndShow(heroData));
			if (gachaData.isNew && newMark_Prefab != null)
				iMono.InstantiateAt<Transform>(newMark_Prefab, slotIcon.transform, true);
			slotIcons.Add(slotIcon);
		}

		base.Setup();
	}

	public void OnClicked_OK()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		OnClickBack();
	}

	public override void OnClickBack()
	{
		Game.mainUIController.PageShow(isFromTutorial ? MainUIController.MainUIPage.MAIN : MainUIController.MainUIPage.GACHA);
	}

	void OnDestroy()
	{
		foreach (SlotIcon slotIcon in slotIcons)
		{
			if (slotIcon != null)
				slotIcon.Unload();
		}
	}
}
