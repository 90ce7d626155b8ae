using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Equipment fuse page (opened from the equipment bag with the target's bag id): the player
/// builds a fuse plan (UIEquipFuseData) by picking a target and a material of the same level,
/// applies the step (or applies all equal copies at once), undoes steps, sees the coin cost, and
/// sends the plan as one upgrade request.
/// </summary>
public class UIEquipFuse_MainUICanvas : MainUICanvas
{
	public GameObject gridViewObjectPrefab;
	public RectTransform gridViewParent_RT;
	private GridView<UIEquipFuseSelection_GridViewData, UIEquipFuseSelection_GridViewObject> gridView;

	public RectTransform targetIconContainer_RT;
	public RectTransform materialIconContainer_RT;
	public RectTransform resultIconContainer_RT;
	public Text cost_Label;
	public Text steps_Label;
	public Text description_Label;

	public Button apply_Button;
	public Button applyAll_Button;
	public Button undo_Button;
	public Button confirm_Button;

	private SlotIcon targetIcon;
	private SlotIcon materialIcon;
	private SlotIcon resultIcon;

	private int targetBagID;
	private UIEquipFuseData fuseData;

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		return new MainUITitleBar.Setting("EQUIPMENT_ACTION_FUSE");
	}

	public override void Setup()
	{
		targetBagID = GetParameter<int>();

		var gridViewSetting = GridViewPreset.GetPreset(GridViewPreset.Type.EQUIPMENT_BASIC, gridViewObjectPrefab, gridViewParent_RT);
		gridViewSetting.SetOnPositionUpdate((np, ap) => storedScrollPosition = np);
		gridView = new GridView<UIEquipFuseSelection_GridViewData, UIEquipFuseSelection_GridViewObject>(gridViewSetting);

		targetIcon = SlotIcon.Load(targetIconContainer_RT);
		materialIcon = SlotIcon.Load(materialIconContainer_RT);
		resultIcon = SlotIcon.Load(resultIconContainer_RT);

		apply_Button.onClick.AddListener(OnClicked_Apply);
		applyAll_Button.onClick.AddListener(OnClicked_ApplyAll);
		undo_Button.onClick.AddListener(OnClicked_Undo);
		confirm_Button.onClick.AddListener(OnClicked_Confirm);

		CreateFuseData();
		RefreshList(storedScrollPosition);
		RefreshUI();

		base.Setup();
	}

	// A new plan over the bag as it is now (the target may be gone after a fuse).
	private void CreateFuseData()
	{
		var target = Game.runtimeData.db.equipmentBagTable.FindByKey(targetBagID);
		fuseData = target != null ? new UIEquipFuseData(target.equipmentServerData) : null;
	}

	private void RefreshList(float? position = null)
	{
		var datas = new List<UIEquipFuseSelection_GridViewData>();
		if (fuseData != null)
		{
			foreach (var equipment in fuseData.equipmentDataList)
			{
				datas.Add(new UIEquipFuseSelection_GridViewData(equipment, () => fuseData, OnEquipmentSelect));
			}
		}
		if (position.HasValue)
		{
			gridView.Setup(datas.ToArray(), position.Value);
		}
		else
		{
			gridView.Refresh(datas.ToArray());
		}
	}

	private void RefreshUI()
	{
		bool havePlan = fuseData != null;
		var history = havePlan && fuseData.haveCurrentHistory ? fuseData.currentHistory : null;

		if (history != null)
		{
			targetIcon.Setup(new SlotIconData(history.equipA, true, false));
			if (history.equipB != null)
			{
				materialIcon.Setup(new SlotIconData(history.equipB, true, false));
			}
			else
			{
				materialIcon.SetupEmpty();
			}
			if (history.predictedEquip != null)
			{
				resultIcon.Setup(new SlotIconData(history.predictedEquip, true, false));
			}
			else
			{
				resultIcon.SetupEmpty();
			}
		}
		else
		{
			targetIcon.SetupEmpty();
			materialIcon.SetupEmpty();
			resultIcon.SetupEmpty();
		}

		int cost = havePlan ? fuseData.totalCost : 0;
		cost_Label.text = cost.ToNumberString();
		// The cost turns red when the player cannot pay the applied steps.
		cost_Label.color = !havePlan || fuseData.hasEnoughCoins ? Color.white : Color.red;
		steps_Label.text = (havePlan ? fuseData.histories.Count : 0).ToString();
		description_Label.text = Translate.T(history == null ? "EQUIPMENT_FUSE_SELECT_TARGET" : "EQUIPMENT_FUSE_SELECT_MATERIAL");

		apply_Button.interactable = history != null && history.canFusion;
		applyAll_Button.interactable = havePlan && fuseData.canApplyAll;
		undo_Button.interactable = havePlan && (fuseData.haveCurrentHistory || fuseData.haveHistories);
		confirm_Button.interactable = havePlan && fuseData.haveHistories;
	}

	private void OnEquipmentSelect(UIEquipmentData equipmentData)
	{
		if (fuseData != null && fuseData.Select(equipmentData.bagID))
		{
			AudioController.Play("Sounds/SFX Master/ogg/UI/General/character_weapon_select");
		}
		gridView.UpdateAll();
		RefreshUI();
	}

	public void OnClicked_Apply()
	{
		if (fuseData == null)
		{
			return;
		}
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		fuseData.Apply();
		RefreshList();
		RefreshUI();
	}

	public void OnClicked_ApplyAll()
	{
		if (fuseData == null)
		{
			return;
		}
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		fuseData.ApplyAll();
		RefreshList();
		RefreshUI();
	}

	public void OnClicked_Undo()
	{
		if (fuseData == null)
		{
			return;
		}
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/character_weapon_deselect");
		fuseData.Undo();
		RefreshList();
		RefreshUI();
	}

	/// <summary>
	/// Sends the applied steps when the player has the coins; afterwards a new plan starts from
	/// the updated bag.
	/// </summary>
	public void OnClicked_Confirm()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		if (fuseData == null || !fuseData.haveHistories)
		{
			return;
		}
		var cost = new UICurrencyData(UserAsset.Type.COIN, fuseData.totalCost);
		if (!cost.isEnough)
		{
			MainUIPopUpController.ShowSimple(cost.insufficientMessage);
			return;
		}
		new API.Equipment.Upgrade(new List<UIEquipFuseHistory>(fuseData.histories), result =>
		{
			AudioController.Play("Sounds/SFX Master/ogg/UI/2.0/UI_Hero_strengthen_normal");
			// The target may have been used up as material; then the upgraded equipment is the
			// new target.
			if (Game.runtimeData.db.equipmentBagTable.FindByKey(targetBagID) == null && result != null && result.equipBagID > 0)
			{
				targetBagID = result.equipBagID;
			}
			CreateFuseData();
			RefreshList();
			RefreshUI();
		});
	}

	public override void OnClickBack()
	{
		Game.mainUIController.PageShow(MainUIController.MainUIPage.EQUIPMENT_BAG, targetBagID);
	}

	void OnDestroy()
	{
		if (targetIcon != null) targetIcon.Unload();
		if (materialIcon != null) materialIcon.Unload();
		if (resultIcon != null) resultIcon.Unload();
	}
}
