using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hunting entry page: connects the hunting session, lists the bosses open in the district as
/// banners, and opens the hunting home page of the one tapped.
/// </summary>
public class UIHuntingChapterSelection_MainUICanvas : HuntingUICanvas
{
	public GameObject bannerPrefab;
	public RectTransform bannerContainer_RT;

	private List<UIHuntingBanner> banners = new List<UIHuntingBanner>();

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		return new MainUITitleBar.Setting("HUNTING_CHAPTER_SELECTION_TITLE");
	}

	public override void Setup()
	{
		huntingController.Connect(() =>
		{
			RefreshLayout();
			base.Setup();
		});
	}

	void RefreshLayout()
	{
		foreach (UIHuntingBanner banner in banners)
		{
			if (banner != null)
				Destroy(banner.gameObject);
		}
		banners.Clear();

		foreach (UIHuntingData huntingData in huntingRuntime.huntingDatas)
		{
			if (!huntingData.isOpen)
				continue;
			UIHuntingBanner banner = iMono.InstantiateAt<UIHuntingBanner>(bannerPrefab, bannerContainer_RT);
			banner.Setup(huntingData);
			Button button = banner.GetComponent<Button>();
			if (button == null)
				button = banner.gameObject.AddComponent<Button>();
			UIHuntingData selected = huntingData;
			button.onClick.AddListener(() => OnClicked_Hunting(selected));
			banners.Add(banner);
		}
	}

	void OnClicked_Hunting(UIHuntingData huntingData)
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		huntingRuntime.currentHuntingData = huntingData;
		Game.mainUIController.PageShow(MainUIController.MainUIPage.HUNTING_HOME, true);
	}

	/// <summary>The open bosses changed (a boss push).</summary>
	protected override void OnRoomCountUpdate()
	{
		if (isShown)
			RefreshLayout();
		base.OnRoomCountUpdate();
	}
}
