/*
 * Camp hub screen. Setup wires five home buttons to their handlers, starts the daily gift timer
 * display, and then defers to the base canvas setup. Once its time has passed, the plant button
 * collects the daily gift through the server, shows the returned rewards and refreshes the timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICamp_MainUICanvas : MainUICanvas {

	public UIHome_Button teamButton;
	public UIHome_Button foxShopButton;
	public UIHome_Button miniGameButton;
	public UIHome_Button collectBoxButton;
	public UIHome_Button plantButton;

	public UIWorldMap_DailyGift dialyGiftControl;

	public RuntimeData runtimeData { get { return Game.runtimeData; } }
	public RuntimeDB runtimeDB { get { return runtimeData.db; } }

	public override void Setup ()
	{
		// The buttons below are bound by index, so the order of this list must match them.
		List<UIHome_Button.Setting> settings = new List<UIHome_Button.Setting>
		{
			new UIHome_Button.Setting("TITLE_TEAM_FROMATION", OnClicked_Team),
			new UIHome_Button.Setting("TITLE_SPECIAL_SHOP", OnClicked_FoxShop),
			new UIHome_Button.Setting("TITLE_MINIGAME", OnClicked_MiniGame),
			new UIHome_Button.Setting("TITLE_COLLECTBOX", OnClicked_CollectBox),
			new UIHome_Button.Setting("TITLE_PLANT", OnClicked_Plant),
		};

		teamButton.Setup(settings[0]);
		foxShopButton.Setup(settings[1]);
		miniGameButton.Setup(settings[2]);
		collectBoxButton.Setup(settings[3]);
		plantButton.Setup(settings[4]);

		dialyGiftControl.Setup(runtimeData.dailyGiftTime);

		base.Setup ();
	}

	private void OnClicked_Team() {
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/main_mystery_buyer");
		Game.mainUIController.PageShow(MainUIController.MainUIPage.TEAM_OVERVIEW, true);
	}

	private void OnClicked_FoxShop() {
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/main_mystery_buyer");
		Game.mainUIController.PageShow(MainUIController.MainUIPage.SHOP_GENERAL, true, ShopData.ShopType.SPECIAL);
	}

	private void OnClicked_MiniGame() {
		// Opens chapter selection for the game world from the runtime database.
		Game.mainUIController.PageShow(MainUIController.MainUIPage.CHAPTER_SELECTION , true, runtimeDB.gameWorld);
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
	}

	private void OnClicked_CollectBox() {
	}

	private void OnClicked_Plant() {
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		// Nothing is requested until the gift time has passed.
		if (Game.runtimeData.dailyGiftTime.IsPast()) {
			new API.Gift.CollectDailyGift(userAssetCollection => {
				userAssetCollection.SetTitle(StringDefine.GIFT_REWARD_POPUP_TITLE);
				MainUIConfig.GetInstance().GetRewardPopup().SetupAndShow(userAssetCollection);
				AudioController.Play("Sounds/SFX Master/ogg/UI/General/main_collect_all_gift");

				// Re-run with the updated gift time so the timer shows the next wait.
				dialyGiftControl.Setup(Game.runtimeData.dailyGiftTime);
			});
		}
	}

	public override MainUITitleBar.Setting SetupTitleBar ()
	{
		return new MainUITitleBar.Setting("HOME_TITLE_CAMP");
	}
}
