using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Equipment merge page (opened from the equipment bag with the main equipment's bag id): shows
/// the merge recipes of that equipment (UIEquipmentFuseData, one at a time), the materials each
/// needs as found in the bag, the result and the coin cost, and merges by the shown recipe.
/// </summary>
public class UIEquipmentMerge_MainUICanvas : MainUICanvas
{
	public RectTransform mainIconContainer_RT;
	public RectTransform resultIconContainer_RT;
	public RectTransform materialIconsContainer_RT;
	public Text cost_Label;
	public Text requireLevel_Label;
	public Text recipe_Label;
	public Button prev_Button;
	public Button next_Button;
	public Button merge_Button;

	private SlotIcon mainIcon;
	private SlotIcon resultIcon;
	private List<SlotIcon> materialIcons = new List<SlotIcon>();

	private int mainBagID;
	private UIEquipmentData mainEquipment;
	private List<UIEquipmentFuseData> recipes = new List<UIEquipmentFuseData>();
	private int recipeIndex;
	// Bag items picked for the shown recipe's requirements (null where none is in the bag).
	private List<UIEquipmentData> materials = new List<UIEquipmentData>();

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		return new MainUITitleBar.Setting("EQUIPMENT_ACTION_MERGE");
	}

	public override void Setup()
	{
		mainBagID = GetParameter<int>();

		mainIcon = SlotIcon.Load(mainIconContainer_RT);
		resultIcon = SlotIcon.Load(resultIconContainer_RT);

		prev_Button.onClick.AddListener(OnClicked_Prev);
		next_Button.onClick.AddListener(OnClicked_Next);
		merge_Button.onClick.AddListener(OnClicked_Merge);

		RefreshData();
		RefreshUI();

		base.Setup();
	}

	private void RefreshData()
	{
		mainEquipment = Game.runtimeData.db.equipmentBagTable.FindByKey(mainBagID);
		recipes = mainEquipment != null
			? Game.runtimeData.db.equipmentFuseTable.FindAll(x => x.equipmentID == mainEquipment.equipmentID)
			: new List<UIEquipmentFuseData>();
		recipeIndex = Mathf.Clamp(recipeIndex, 0, Mathf.Max(0, recipes.Count - 1));
		PickMaterials();
	}

	private UIEquipmentFuseData currentRecipe
	{
		get { return recipes.Count > 0 ? recipes[recipeIndex] : null; }
	}

	// For each requirement, a bag item of that equipment at the level or above that is not the
	// main one, not picked already, and neither favourited nor worn.
	private void PickMaterials()
	{
		materials = new List<UIEquipmentData>();
		if (currentRecipe == null)
		{
			return;
		}
		foreach (var requirement in currentRecipe.requirements)
		{
			var found = Game.runtimeData.db.equipmentBagTable.Find(x =>
				x.equipmentID == requirement.equipmentID &&
				x.level >= requirement.level &&
				x.bagID != mainBagID &&
				x.canDissolve &&
				!materials.Exists(m => m != null && m.bagID == x.bagID));
			materials.Add(found);
		}
	}

	private bool haveAllMaterials
	{
		get { return currentRecipe != null && !materials.Contains(null); }
	}

	private bool isLevelEnough
	{
		get { return currentRecipe != null && mainEquipment != null && mainEquipment.level >= currentRecipe.requireLevel; }
	}

	private void RefreshUI()
	{
		materialIcons.UnloadAll();
		var recipe = currentRecipe;
		if (mainEquipment != null)
		{
			mainIcon.Setup(new SlotIconData(mainEquipment, true, false).SetIsAutoLongTapAction(true));
		}
		else
		{
			mainIcon.SetupEmpty();
		}

		if (recipe == null)
		{
			resultIcon.SetupEmpty();
			cost_Label.text = "0";
			requireLevel_Label.text = string.Empty;
			recipe_Label.text = string.Empty;
			merge_Button.interactable = false;
			prev_Button.interactable = false;
			next_Button.interactable = false;
			return;
		}

		resultIcon.Setup(new SlotIconData(UIEquipmentData.Create(recipe.targetEquipmentID, recipe.targetLevel), true, false).SetIsAutoLongTapAction(true));

		for (int i = 0; i < recipe.requirements.Count; i++)
		{
			var requirement = recipe.requirements[i];
			var icon = SlotIcon.Load(materialIconsContainer_RT);
			// Missing materials are shown as the required equipment, dimmed.
			var shown = materials[i] ?? UIEquipmentData.Create(requirement.equipmentID, requirement.level);
			icon.Setup(new SlotIconData(shown, true, false)
				.SetIsAutoLongTapAction(true)
				.SetVisibleType(materials[i] != null ? SlotIcon.VisibleType.NORMAL : SlotIcon.VisibleType.DIM));
			materialIcons.Add(icon);
		}

		var cost = new UICurrencyData(UserAsset.Type.COIN, recipe.requireMoney);
		cost_Label.text = recipe.requireMoney.ToNumberString();
		cost_Label.color = cost.isEnough ? Color.white : Color.red;
		requireLevel_Label.text = "+" + recipe.requireLevel;
		requireLevel_Label.color = isLevelEnough ? Color.white : Color.red;
		recipe_Label.text = (recipeIndex + 1) + "/" + recipes.Count;

		prev_Button.interactable = recipes.Count > 1;
		next_Button.interactable = recipes.Count > 1;
		merge_Button.interactable = haveAllMaterials && isLevelEnough;
	}

	public void OnClicked_Prev()
	{
		if (recipes.Count < 2) return;
		recipeIndex = (recipeIndex + recipes.Count - 1) % recipes.Count;
		PickMaterials();
		RefreshUI();
	}

	public void OnClicked_Next()
	{
		if (recipes.Count < 2) return;
		recipeIndex = (recipeIndex + 1) % recipes.Count;
		PickMaterials();
		RefreshUI();
	}

	public void OnClicked_Merge()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		var recipe = currentRecipe;
		if (recipe == null || !haveAllMaterials || !isLevelEnough)
		{
			return;
		}
		var cost = new UICurrencyData(UserAsset.Type.COIN, recipe.requireMoney);
		if (!cost.isEnough)
		{
			MainUIPopUpController.ShowSimple(cost.insufficientMessage);
			return;
		}
		new API.Equipment.Merge(recipe, mainEquipment, new List<UIEquipmentData>(materials), result =>
		{
			AudioController.Play("Sounds/SFX Master/ogg/UI/2.0/UI_Hero_strengthen_normal");
			// The merged equipment is the main one unless the server gave it a new bag entry.
			if (result != null && result.equipBagID > 0)
			{
				mainBagID = result.equipBagID;
			}
			RefreshData();
			RefreshUI();
		});
	}

	public override void OnClickBack()
	{
		Game.mainUIController.PageShow(MainUIController.MainUIPage.EQUIPMENT_BAG, mainBagID);
	}

	void OnDestroy()
	{
		if (mainIcon != null) mainIcon.Unload();
		if (resultIcon != null) resultIcon.Unload();
		materialIcons.UnloadAll();
	}
}
