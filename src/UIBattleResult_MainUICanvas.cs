/*
 * Runs the battle result screen as a chain of callbacks. It obtains a result, wraps it in
 * UIBattleResult_Data, and shows the loot, ranking, team or hunting popup that the data's flow
 * calls for. It then walks the shared follow-up chain (auto rewards, level up, friend, chapter
 * unlock) before leaving the screen. resultData is set once per show and read by every step, and
 * each popup is created under content_RT and reports back through its completion callback.
 */
using UnityEngine;

public class UIBattleResult_MainUICanvas : MainUICanvas {

	public RectTransform	content_RT;
	public GameObject		lootPopup_Prefab;
	public GameObject		teamPopup_Prefab;
	public GameObject		rankPopup_Prefab;
	public GameObject		huntingPopup_Prefab;

	private UIBattleResult_Loot_Popup		lootPopUp;
	private UIBattleResult_Ranking_Popup	rankPopup;
	private UIBattleResult_Team_Popup		teamPopup;
	private UIBattleResult_Hunting_Popup	huntingPopup;

	private MatchResultReturnServerData		resultServerData;
	private UIBattleResult_Data				resultData;

	public GameObject	mainUIRewardPopup_GO;

	public override void OnBeforeShow ()
	{
		// This Canvas Is Open with No Animation
	}

	/// <summary>
	/// A stored hunting result takes priority: it is wrapped without auto rewards and cleared from
	/// global state, so a later show submits the normal match result instead.
	/// </summary>
	public override void OnAfterShow ()
	{
		if(GlobalData.GetInstance().hunterMatchResultData != null) {
			resultServerData	= new MatchResultReturnServerData(GlobalData.GetInstance().hunterMatchResultData);
			resultData			= new UIBattleResult_Data(resultServerData, null);
			GlobalData.GetInstance().hunterMatchResultData = null;
			ShowHuntingPopup();
			return;
		}
		// The server answers the submitted match result, and everything after runs inside this
		// callback, so no popup appears until the reply arrives.
		new API.Battle.SubmitMatchResult(GlobalData.GetInstance().matchResultServerData, (resultServerData, autoRewards) => {
			this.resultServerData	= resultServerData;
			resultData				= new UIBattleResult_Data(resultServerData, autoRewards);

			switch(resultData.flow) {
			case UIBattleResult_Data.Flow.NORMAL:
				AudioController.PlayBGM("Sounds/SFX Master/ogg/Music/Heroes Flick Score Board Music", true, 0, 0);
				ShowLootPopup();
				break;
			case UIBattleResult_Data.Flow.RANKING:
				AudioController.PlayBGM("Sounds/SFX Master/ogg/Music/Heroes Flick Score Board Music", true, 0, 0);
				ShowRankingPopup();
				break;
			// Mini-game results skip the result popups and go straight to the follow-up chain.
			case UIBattleResult_Data.Flow.NO_RESULT:
				AdvancePopups();
				break;
			}
		});
	}

	/// <summary>
	/// Forwards the skip to every popup created during this show; popups never created stay null
	/// and are passed over.
	/// </summary>
	public void SkipPlease() {
		if(lootPopUp != null) {
			lootPopUp.SkipPlease();
		}
		if(rankPopup != null) {
			rankPopup.SkipPlease();
		}
		if(teamPopup != null) {
			teamPopup.SkipPlease();
		}
		if(huntingPopup != null) {
			huntingPopup.SkipPlease();
		}
	}

	private void ShowHuntingPopup() {
		huntingPopup		= InstantiateAt<UIBattleResult_Hunting_Popup>(huntingPopup_Prefab, content_RT);
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_slide_back");	// 不揃え
		huntingPopup.Show(resultData, () => {
			AdvancePopups();
		});
	}

	private void ShowLootPopup() {
		lootPopUp			= InstantiateAt<UIBattleResult_Loot_Popup>(lootPopup_Prefab, content_RT);
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_slide_back");	// 不揃え
		lootPopUp.Show(resultData, () => {
			// Hunting mode ends after the loot popup; other modes go on to the team exp popup.
			if(resultData.isHuntingMode == true) {
				AdvancePopups();
			}
			else {
				ShowTeamPopup();
			}
		});
	}

	private void ShowRankingPopup() {
		rankPopup			= InstantiateAt<UIBattleResult_Ranking_Popup>(rankPopup_Prefab, content_RT);
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_slide_back");	// 不揃え
		rankPopup.Show(resultData, () => {
			ShowTeamPopup();
		});
	}

	private void ShowTeamPopup() {
		// The team popup appears only when the player gained stage exp; otherwise the chain
		// continues at once.
		if(resultData.expData.stageExpGet > 0) {
			teamPopup		= InstantiateAt<UIBattleResult_Team_Popup>(teamPopup_Prefab, content_RT);
			AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_slide_back");	// 不揃え
			teamPopup.Show(resultData, () => {
				AdvancePopups();
			});
		}
		else {
			AdvancePopups();
		}
	}

	/// <summary>
	/// Order matters: each popup starts only when the previous one completes, and FlowEnd runs
	/// last.
	/// </summary>
	private void AdvancePopups() {
		ShowAchievementPopup(() => {
			ShowLevelUpPopup(() => {
				ShowFriendPopup(() => {
					ShowChapterUnlockPopup(() => {
						FlowEnd();
					});
				});
			});
		});
	}

	private void FlowEnd() {
		// The stage loader is released here, after the data constructor has already read its
		// rating rewards.
		StageDataLoader.DestroyMe();

		if(resultData.haveStageStory == true) {
			// Stories with at least two chapters load the story scene, which returns to the main
			// screen; shorter ones go to the normal after-battle handling.
			if(ServerConnection.GetInstance().GetStoryChapters(resultData.stageStory) >= 2) {
				AutoFade.LoadLevelAsync(ScreenId.STORY_SCENE, 0.0f, 0, Color.black, true, new StorySceneParam { nextScene = ScreenId.MAIN_SCREEN, autoNextScript = false,scriptId = 1,scriptName = resultData.stageStory }, true);
			}
			else {
				Game.mainUIController.afterBattleResult();
			}
		}
		else {
			// ステージストーリーがない
			Game.mainUIController.afterBattleResult();
		}
	}

	private void ShowLevelUpPopup(System.Action onComplete) {
		UserLevelUpPopup.Get().SetupAndShow(resultData.resultData, () => {
			onComplete();
		});
	}

	private void ShowChapterUnlockPopup(System.Action onComplete) {
		MainUIChapterUnlockPopup.Get().SetupAndShow(Game.runtimeData.db.stageTable.GetNewStages(), () => {
			onComplete();
		});
	}

	private void ShowFriendPopup(System.Action onComplete) {
		// Shown only when pal was gained and a partner is known. Existing friends or pending
		// requests get a plain notice; others are offered a friend request.
		if (resultData.palGained > 0 && resultData.friendData != null) {
			if(resultData.friendData.isFriend == true || ServerConnection.GetInstance().IsFriendRequest(resultData.friendData.userID)	== true) {
				MainUIPopUpController.ShowSimple(
					Translate.T("BATTLE_RESULT_PARTNER_FRIEND", StringDefine.GetNameHighlight(resultData.friendData.name), StringDefine.GetGainHighlight(resultData.palGained.ToNumberString())),
					"OK",
					() => {
						onComplete();
					}
				);
			}
			else {

				MainUIPopupData		popup_data	= new MainUIPopupData( Translate.T("BATTLE_RESULT_PARTNER_NOT_FRIEND", StringDefine.GetNameHighlight(resultData.friendData.name), StringDefine.GetGainHighlight(resultData.palGained.ToNumberString())));
				popup_data.SetButton01(new MainUIGeneralPopup_ButtonData("NOT_NOW", () => { onComplete(); }, true).SetBackAction(true).SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK));
				popup_data.SetButton02(new MainUIGeneralPopup_ButtonData("ADD_FRIEND", () =>
					{
						// The chain resumes only after the request call reports back.
						new API.Social.FriendRequestSend(resultData.friendData, () => {
							onComplete();
						});
					}
					, true));
				MainUIPopUpController.Show(popup_data);
			}
		}
		else		onComplete();
	}

	public void ShowAchievementPopup(System.Action onComplete) {
		// Shows the auto rewards in the reward popup, which is handed onComplete; with no rewards
		// the chain goes straight on.
		if(resultData.haveAutoRewards) {
			MainUIRewardVideoPopup	reward_popup	= InstantiateAtStaging<MainUIRewardVideoPopup>(mainUIRewardPopup_GO);
			reward_popup.SetupAndShow(resultData.autoRewardCollection, onComplete);
			AudioController.Play("Sounds/SFX Master/ogg/UI/Fuse/fuse_success");		// 不揃え
		}
		else {
			onComplete();
		}
	}
}
