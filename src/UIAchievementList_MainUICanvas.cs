/*
 * Achievement page with two tabs, ongoing and completed, whose lists are rebuilt from the server
 * connection every time a tab is shown. Setup configures a single list view, preloads row text,
 * and opens the completed tab when something is claimable. Switching fades the list out, swaps the
 * data set and fades it back in. Scroll positions for each tab are kept in static fields that
 * outlive the page object. Claiming one reward or all of them calls the collect API, then runs
 * SwitchMode on the current tab to reload the lists and show the reward popup.
 */
using API;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementList_MainUICanvas : MainUICanvas
{
	public enum Mode
	{
		NONE,
		ONGOING,
		COMPLETED
	}

	public GameObject listViewObjectPrefab;

	public RectTransform listViewParent_RT;

	private ListView<UIAchievementList_ListViewData, UIAchievementList_ListViewObject> listView;

	private Mode currentMode;

	private List<UIAchievementList_ListViewData> incompleteList = new List<UIAchievementList_ListViewData>();

	private List<UIAchievementList_ListViewData> completedList = new List<UIAchievementList_ListViewData>();

	public Image selectedPanel_Image;

	public CanvasGroup listRectCanvasGroup;

	/// <summary>
	/// Normalized scroll position for each tab. Both start at 1 and are updated by OnScrollUpdate.
	/// </summary>
	private static float onGoingList_cachedPosition = 1f;

	private static float completedList_cachedPosition = 1f;

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		return new MainUITitleBar.Setting(StringDefine.TITLE_ACHIEVEMENTS).SetExtraButton(delegate
		{
			OnClicked_CollectAll();
		}, MainUITitleBar.ExtraButtonType.COLLECT);
	}

	public override void Setup()
	{
		ListViewSetting listViewSetting = new ListViewSetting(listViewObjectPrefab, listViewParent_RT);
		listViewSetting.objectsPadding = 5f;
		listViewSetting.SetOverflow(100f, 100f);
		listViewSetting.SetOnPositionUpdate(OnScrollUpdate);
		listView = new ListView<UIAchievementList_ListViewData, UIAchievementList_ListViewObject>(listViewParent_RT, listViewSetting);
		// The lists must be built before the preload loops below, which read their titles and
		// descriptions.
		RefreshList();
		foreach (UIAchievementList_ListViewData incomplete in incompleteList)
		{
			PreloadTextManager.Add20(incomplete.titleText);
			PreloadTextManager.Add20(incomplete.descriptionText);
		}
		foreach (UIAchievementList_ListViewData completed in completedList)
		{
			PreloadTextManager.Add20(completed.titleText);
			PreloadTextManager.Add20(completed.descriptionText);
		}
		PreloadTextManager.Commit();
		// Opens on the completed tab if any completed achievement is still unclaimed, otherwise on
		// the ongoing tab.
		SwitchMode(completedList.Exists((UIAchievementList_ListViewData x) => x.canClaim) ? Mode.COMPLETED : Mode.ONGOING);
		base.Setup();
	}

	private void OnScrollUpdate(float normalizedPosition, float fixedPosition)
	{
		// Only the tab currently shown records its position, so each tab reopens where it was
		// left.
		if (currentMode == Mode.ONGOING)
		{
			onGoingList_cachedPosition = normalizedPosition;
		}
		else if (currentMode == Mode.COMPLETED)
		{
			completedList_cachedPosition = normalizedPosition;
		}
	}

	private void RefreshList()
	{
		incompleteList = new List<UIAchievementList_ListViewData>();
		completedList = new List<UIAchievementList_ListViewData>();
		// false returns the ongoing achievements and true returns the completed ones. Each call
		// replaces both lists with new data items.
		foreach (AchievementPopupData achievement in ServerConnection.GetInstance().GetAchievement(false))
		{
			UIAchievementList_ListViewData item = new UIAchievementList_ListViewData(achievement, OnClickGet);
			incompleteList.Add(item);
		}
		foreach (AchievementPopupData achievement2 in ServerConnection.GetInstance().GetAchievement(true))
		{
			UIAchievementList_ListViewData item2 = new UIAchievementList_ListViewData(achievement2, OnClickGet);
			completedList.Add(item2);
		}
		// The collect-all button in the title bar is shown only while some completed achievement
		// can be claimed. Nothing happens while titleBar is null.
		if (completedList.FindAll((UIAchievementList_ListViewData x) => x.canClaim).Count() > 0)
		{
			if (titleBar != null)
			{
				titleBar.ShowExtraButton();
			}
		}
		else if (titleBar != null)
		{
			titleBar.HideExtraButton();
		}
	}

	private void SwitchMode(Mode mode)
	{
		currentMode = mode;
		// The lists are rebuilt on every switch, so a tab change or a claim always reflects the
		// server connection's current data.
		RefreshList();
		if (currentMode == Mode.ONGOING)
		{
			// The selection highlight moves to x = -60 for the ongoing tab and x = 60 for the
			// completed tab, keeping its y.
			selectedPanel_Image.rectTransform.anchoredPosition = new Vector2(-60f, selectedPanel_Image.rectTransform.anchoredPosition.y);
			listView.Setup(incompleteList.ToArray(), onGoingList_cachedPosition);
		}
		if (currentMode == Mode.COMPLETED)
		{
			selectedPanel_Image.rectTransform.anchoredPosition = new Vector2(60f, selectedPanel_Image.rectTransform.anchoredPosition.y);
			listView.Setup(SortList(completedList).ToArray(), completedList_cachedPosition);
		}
	}

	public List<UIAchievementList_ListViewData> SortList(List<UIAchievementList_ListViewData> list)
	{
		List<UIAchievementList_ListViewData> list2 = new List<UIAchievementList_ListViewData>();
		foreach (UIAchievementList_ListViewData item2 in list)
		{
			list2.Add(item2);
		}
		// Sorts a copy in descending canClaim order, so claimable items come first. List.Sort is
		// not stable, so order within each group may change.
		list2.Sort((UIAchievementList_ListViewData x, UIAchievementList_ListViewData y) => y.canClaim.CompareTo(x.canClaim));
		return list2;
	}

	public override void OnBeforeShow()
	{
		if (completedList.FindAll((UIAchievementList_ListViewData x) => x.canClaim).Count() > 0)
		{
			if (titleBar != null)
			{
				titleBar.ShowExtraButton();
			}
		}
		else if (titleBar != null)
		{
			titleBar.HideExtraButton();
		}
		base.OnBeforeShow();
	}

	public void OnClicked_Switch()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/stage_stage_toggle");
		// Input is held through the fade-out, the switch and the fade-in, and released only in the
		// final callback, so clicks cannot land mid-transition.
		EventSystemManager.AddHold(this);
		Tween.Add(base.gameObject, 0.26f, delegate(float offset)
		{
			listRectCanvasGroup.alpha = 1f - offset;
		}, delegate
		{
			if (currentMode == Mode.ONGOING)
			{
				SwitchMode(Mode.COMPLETED);
			}
			else if (currentMode == Mode.COMPLETED)
			{
				SwitchMode(Mode.ONGOING);
			}
			Tween.Add(base.gameObject, 0.2f, delegate(float offset)
			{
				listRectCanvasGroup.alpha = offset;
			}, delegate
			{
				EventSystemManager.RemoveHold(this);
			});
		});
	}

	public override void OnClickBack()
	{
		Game.mainUIController.PageShow(MainUIController.MainUIPage.GAME_MENU);
	}

	private void OnClickGet(UIAchievementList_ListViewObject listObject)
	{
		int achievementID = listObject.achievementPopupData.achievementID;
		int listViewIndex = listObject.listViewIndex;
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		new API.Achievement.Collect(listObject.achievementPopupData, delegate(UserAssetCollection userAssetCollection)
		{
			// Reloading the current tab takes the claim button off the collected row and sorts the
			// completed list again.
			SwitchMode(currentMode);
			MainUIConfig.GetInstance().GetRewardPopup().SetupAndShow(userAssetCollection.SetDescription(StringDefine.REWARD_DESCRIPTION_ACHIEVEMENT));
			AudioController.Play("Sounds/SFX Master/ogg/UI/General/main_collect_all_gift");
		}, delegate
		{
			Game.mainUIController.ShowBothSlotFullPopup(delegate
			{
			});
		});
	}

	private void OnClicked_CollectAll()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		new API.Achievement.CollectAll(delegate(UserAssetCollection userAssetCollection)
		{
			SwitchMode(currentMode);
			MainUIConfig.GetInstance().GetRewardPopup().SetupAndShow(userAssetCollection.SetDescription(StringDefine.REWARD_DESCRIPTION_ACHIEVEMENT));
			AudioController.Play("Sounds/SFX Master/ogg/UI/General/main_collect_all_gift");
		}, delegate
		{
			Game.mainUIController.ShowBothSlotFullPopup(delegate
			{
			});
		});
	}
}
