/*
 * Stage details popup opened before a battle. It shows stage content, an optional ticket count,
 * the team and friend panel, and either Back alone or Back with Battle Start. The public
 * SetupAndShow and SetupAndPreview overloads all lead into one private SetupAndShow, which stores
 * the stage, team, friend and dismissal callback, builds the panels and registers the popup.
 * OnClickStart checks slots, restrictions, level, AP and ticket limits in turn. It either shows a
 * blocking popup or records the selection and starts the battle after this popup is dismissed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIStageInfo_PopUp : MainUIPopUp
{
	public UIStageData stageData { get; private set; }
	public UIChapterData chapterData { get { return stageData.chapterData; } }
	#region [-] Friend & Team
	bool isShowTeam = true;
	UIFriendData friendData;
	List<UISelectTeam_MyTeam_SnapViewData> teamSnapViewDatas = new List<UISelectTeam_MyTeam_SnapViewData>();
	UITeamData __teamData;
	/// <summary>
	/// Returns the team selected in the snap view when its list has entries; otherwise it falls
	/// back to the value assigned through the setter, which is what SetupAndShow stores.
	/// </summary>
	UITeamData teamData { get { return (teamSnapViewDatas != null && teamSnapViewDatas.Count > 0) ? teamSnapViewDatas[snapView.currentIndex].teamData : __teamData; } set { __teamData = value; } }


	#endregion [-] Friend & Team

	#region [-] StageInfo Contents
	public GameObject[] contentComponentPrefabs;
	public RectTransform contentComponentContainerRT;
	List<UIStageInfoPopup_Base> contentComponents;
	#endregion [-] StageInfo Contents

	#region [-] UI
	public UIStageInfo_PopUp_SingleTeamPanel teamPanel;
	public RectTransform teamSelectPanel_RT;
	public GameObject leftButton_GO;
	public GameObject rightButton_GO;

	public RectTransform timesTicket_RT;
	public Image timesTicket_Image;
	public Text timesTicketCount_Label;
	#endregion [-] UI

	#region [-] MyTeam
	public GameObject snapViewObjectPrefab;
	public RectTransform snapViewParent_RT;
	SnapView<UISelectTeam_MyTeam_SnapViewData, UISelectTeam_MyTeam_SnapViewObject> snapView;
	#endregion [-] MyTeam


	#region [-] Monobehaviour
	void FixedUpdate()
	{
		// isBusy keeps the expiry check from running again once the popup has started closing.
		if (isBusy)
			return;

		// Only rank-world stages expire: once their end date is past, the popup closes itself.
		if(stageData.chapterData.worldType == World.WorldType.RANK && stageData.endDate.IsPast())
        {
            isBusy = true;
            stageData = null;
            Unregister();
        }
	}
	#endregion [-] Monobehaviour

	#region [-] Setup
	public void SetupAndShow(UIStageData stageData, Action onAfterDismiss = null)
	{
		SetupAndShow(stageData, null, null, true, onAfterDismiss);
	}
	/// <summary>
	/// Preview passes showBattleButton as false, so SetupControl offers only the Back button.
	/// </summary>
	public void SetupAndPreview(UIStageData stageData, Action onAfterDismiss = null)
	{
		isShowTeam = false;
		SetupAndShow(stageData, null, null, false, onAfterDismiss);
	}
	public void SetupAndShow(UIStageData stageData, UIFriendData friendData, UITeamData teamData, Action onAfterDismiss = null)
	{
		SetupAndShow(stageData, friendData, teamData, true, onAfterDismiss);
	}
	void SetupAndShow(UIStageData stageData, UIFriendData friendData, UITeamData teamData, bool showBattleButton, Action onAfterDismiss)
	{
		this.stageData = stageData;
		this.teamData = teamData;
		this.friendData = friendData;
		this.onAfterDismiss = onAfterDismiss;

		// stageData, teamData and friendData are assigned above because these builders read them.
		// The buttons are set before Register.
		SetupStageInfo();
		SetupTeamInfo();
		SetupControl(showBattleButton);

		Register();
	}

	void SetupStageInfo()
	{
		// For limited-play stages, the ticket badge shows how many tickets of the stage's ticket
		// currency the player holds.
		if (stageData.isTimesLimitedStage)
		{
			timesTicketCount_Label.text = stageData.ticketCurrency.userHoldingCount.ToString();
			timesTicket_Image.sprite = stageData.ticketCurrency.sprite;
			timesTicket_RT.gameObject.SetActive(true);
		}
		else
		{
			timesTicket_RT.gameObject.SetActive(false);
		}

		foreach (var content in contentComponentPrefabs)
		{
			var newContent = InstantiateAt<UIStageInfoPopup_Base>(content, contentComponentContainerRT);
			newContent.Setup(stageData);
		}

		teamSelectPanel_RT.gameObject.SetActive(false);
	}
	public void SetupTeamInfo()
	{
		// The team panel appears only when the stage needs team selection and both a team and a
		// friend were passed. The plain SetupAndShow and preview pass null for both, so there it
		// stays hidden.
		if (stageData.shouldSelectTeam && teamData != null && friendData != null)
		{
			teamPanel.SetActive(true);
			teamPanel.Setup(stageData, teamData, friendData);
		}
		else
		{
			teamPanel.SetActive(false);
		}
	}
	public void SetupControl(bool showBattleButton)
	{
		var backButtonData = new MainUIGeneralPopup_ButtonData(StringDefine.BACK, () =>
		{
			Unregister();
		}).SetBackAction(true).SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK);

		var battleStartButtonData = new MainUIGeneralPopup_ButtonData(StringDefine.BATTLE_START, () =>
		{
			this.OnClickStart();
		});


		if (showBattleButton)
		{
			// Battle Start is withheld only when no team is set and the stage requires both a team
			// and a friend. For example, a stage needing no friend still gets Battle Start with a
			// null team.
			if (teamData == null && stageData.shouldSelectTeam && stageData.shouldSelectFriend)
			{
				SetupButton(backButtonData);
			}
			else
			{
				SetupButton(backButtonData, battleStartButtonData);
            }
		}
		else
		{
			SetupButton(backButtonData);
		}
	}
	public void OnClickStart()
	{
		var playerProfile = GlobalData.GetInstance().playerProfile;
		

		//캐릭터 슬롯 체크
		if(playerProfile.heroSlot < ServerConnection.GetInstance().NumberOfHeroes())
		{
			Game.mainUIController.ShowHeroSlotFullPopup (()=>{
			});
			return;
		}

		//장비 슬롯 체크
		if(playerProfile.equipSlot < ServerConnection.GetInstance().NumberOfEquips())
		{
			Game.mainUIController.ShowEquipSlotFullPopup(() => {

			});
			return;
		}

		// The selection is written to the main UI controller and global data before the
		// restriction checks, so it stays set even when a check below stops the start.
		Game.mainUIController.selectedWorldId = (int)stageData.chapterData.worldData.worldId;
		Game.mainUIController.selectedIslandId1 = (int)stageData.chapterData.chapterId;
		Game.mainUIController.selectedStageId = (int)stageData.stageId;

		Game.mainUIController.isHardMode = stageData.chapterData.isHardMode;


		// A missing team or friend is recorded as ID 0.
		GlobalData.GetInstance().currentTeamId = teamData == null ? (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)0 : (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)teamData.teamID;
		GlobalData.GetInstance().partnerUserId = friendData == null ? (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)0 : (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)friendData.userID;
		GlobalData.GetInstance().partnerTeamId = friendData == null ? (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)0 : (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)friendData.friendTeamID;
		
		// 스테이지 제한 처리 추가 - 2016.08.31
		if (!stageData.IsTeamMatchRestruction(teamData))
		{
			MainUIPopUpController.ShowSimple("STAGE_RESTRICTED_MY_TEAM");
		}
		else if (friendData != null && !stageData.IsHeroMatchRestriction(friendData))
		{
			MainUIPopUpController.ShowSimple("STAGE_RESTRICTED_PARTNER");
		}
		else if (stageData.haveUserLevelRequirement && !stageData.isReachedUserLevelRequirement)
		{
			if (!stageData.isReachedMinUserLevelRequirement)
			{
				MainUIPopUpController.ShowSimple(Translate.T("STAGE_RESTRICTION_MIN_USER_LEVEL", stageData.minUserLevelRequired));
			}
			else if (!stageData.isReachedMaxUserLevelRequirement)
			{
				MainUIPopUpController.ShowSimple(Translate.T("STAGE_RESTRICTION_MAX_USER_LEVEL", stageData.maxUserLevelRequired));
			}
		}
		else if (!stageData.requiredAp.IsEnoughAP())
		{
			// After the not-enough-AP popup, a stage info popup is opened again with the same
			// stage, team, friend and dismissal callback.
			Game.mainUIController.ShowNotEnoughApPopup(() =>
			{
				UIStageInfo_PopUp stageInfoPopUp = MainUIConfig.GetInstance().GetStageInfoPopup();
				stageInfoPopUp.SetupAndShow(stageData, friendData, teamData, onAfterDismiss);
			});
		}
		else if (stageData.isTimesLimitedStage && stageData.isTimesLimitedExcced)
		{
			// When the play limit is used up, the recover popup's OK path clears the friend sync
			// call times, unregisters popups and loads the battle scene. Its Back path reopens
			// stage info with the same data.
			MainUIConfig.GetInstance().GetStageLimitRecoverPopup().SetupAndShow(stageData.ticketCurrency.type, () =>
			{
				API.Social.FriendSync.CleanLastCallTime();
				API.Social.FriendSyncAll.CleanLastCallTime();
				MainUIPopUpController.Unregister(null);
				Game.mainUIController.GoBattleScene();
				AudioController.Play("Sounds/SFX Master/ogg/UI/General/stage_start");
			}, () =>
			{
				UIStageInfo_PopUp stageInfoPopUp = MainUIConfig.GetInstance().GetStageInfoPopup();
				stageInfoPopUp.SetupAndShow(stageData, friendData, teamData, onAfterDismiss);
			});
		}
		else
		{
			// A hold is placed on the event system with this popup as owner. The callback that
			// runs after dismissal releases it before loading the battle scene.
			EventSystemManager.AddHold(this);
			onAfterDismiss += () =>
			{
				API.Social.FriendSync.CleanLastCallTime();
				API.Social.FriendSyncAll.CleanLastCallTime();
				EventSystemManager.RemoveHold(this);
				Game.mainUIController.GoBattleScene();
				AudioController.Play("Sounds/SFX Master/ogg/UI/General/stage_start");
 			};
			Unregister();
		}
	}

	#endregion [-] Setup
	#region [-] [-] SetupMyTeams
	void SetupMyTeams()
	{
		var snapViewSetting = new SnapViewSetting(SnapViewSetting.Mode.HORIZONTAL, snapViewObjectPrefab, snapViewParent_RT);
		snapViewSetting.haveMask = false;
		snapViewSetting.canLoop = true;
		snapViewSetting.SetOnStandBy(() =>
		{
			OnSnapViewChange(snapView.currentIndex);
		});
		snapView = new SnapView<UISelectTeam_MyTeam_SnapViewData, UISelectTeam_MyTeam_SnapViewObject>(snapViewSetting);

		var teams = ServerConnection.GetInstance().GetTeamList();
		teamSnapViewDatas = new List<UISelectTeam_MyTeam_SnapViewData>();

		var count = teams.FindAll(x => x.heroes != null && x.heroes.Count > 0 && x.heroes[0] != null).Count;
		for (var i = 0; i < teams.Count; ++i)
		{
			var uiTeamData = new UITeamData(teams[i]);
			if (uiTeamData.haveLeaderHero)
			{
				teamSnapViewDatas.Add(new UISelectTeam_MyTeam_SnapViewData(i, count, stageData, uiTeamData));
			}
		}
		var defaultIndex = Mathf.Clamp((int)GlobalData.GetInstance().gameSetting.lastTeam, 0, teams.Count - 1);
		var index = teamSnapViewDatas.FindIndex(x => x.serverIndex == defaultIndex);
		var defaultIndex1 = Mathf.Clamp(index, 0, teamSnapViewDatas.Count - 1);
		snapView.Setup(teamSnapViewDatas.ToArray(), defaultIndex1);
		snapView.snapViewCore.layer = snapViewParent_RT.gameObject.layer;



		var ticket = new UserAsset(UserAsset.Type.STAGETIMES_TICKET);
		var haveTicketCount = ticket.userHoldingCount;
		var ticketSprite = ticket.sprite;


		leftButton_GO.SetActive(teamSnapViewDatas.Count > 1);
		rightButton_GO.SetActive(teamSnapViewDatas.Count > 1);
	}
	void OnSnapViewChange(int index)
	{
		GlobalData.GetInstance().gameSetting.lastTeam = teamSnapViewDatas[index].serverIndex;
        GlobalData.GetInstance().Save( "lastTeamNo", teamSnapViewDatas[index].serverIndex.ToString() );
	}
	/// <summary>
	/// These do nothing while no snap view has been built.
	/// </summary>
	public void SwitchTeamPrev()
	{
		if (snapView != null)
			snapView.Prev();
	}
	public void SwitchTeamNext()
	{
		if (snapView != null)
			snapView.Next();
	}
	public void OnClicked_Ticket()
	{
		// The item popup opens only for an actual ticket currency, not for a null one or the NONE
		// type.
		if (stageData.ticketCurrency != null && stageData.ticketCurrency.type != UserAsset.Type.NONE)
			UIItemPopup.Get().SetupAndShow(stageData.ticketCurrency);
	}
	
	#endregion [-] [-] SetupMyTeams
}
