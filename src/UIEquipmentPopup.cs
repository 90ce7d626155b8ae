/*
 * Shows one equipment's details in a popup that Get creates from a prefab and SetupAndShow then
 * fills, reusing its slot and skill icons across calls and registering the popup last. In
 * INVENTORY mode it also fills in the wearer and the bag count, and it shows the favourite button
 * only when actions are asked for. OnClicked_Favourite flips the equipment's modified favourite
 * flag and redraws the mark, and OnDestroy unloads whichever icons were loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Equipment info popup (opened by a long tap on an equipment icon): icon, name, level, stats
/// and skill. In INVENTORY mode (an equipment of the player's bag) it also tells which hero wears
/// it and how many of it the bag holds, and with actions shown offers the favourite toggle.
/// </summary>
public class UIEquipmentPopup : MainUIPopUp
{
	public enum Mode
	{
		INVENTORY,
		PREVIEW
	}

	public const string PREFAB_PATH = "Prefabs/UI/MainUIEquipmentPopup";

	public RectTransform slotIconContainer_RT;
	public Text name_Label;
	public Text level_Label;
	public Text attrHP_Label;
	public Text attrATK_Label;
	public Text attrDEF_Label;
	public Text attrRCV_Label;
	public RectTransform skillContainer_RT;
	public Text skillName_Label;
	public Text skillDescription_Label;
	public GameObject inventoryPanel_GO;
	public Text equippedHero_Label;
	public Text owned_Label;
	public GameObject favouriteButton_GO;
	public GameObject favouriteOn_GO;

	private SlotIcon slotIcon;
	private SkillIcon skillIcon;
	private UIEquipmentData equipmentData;

	public Mode mode { get; private set; }

	public static UIEquipmentPopup Get()
	{
		GameObject prefab = Resources.Load<GameObject>(PREFAB_PATH);
		GameObject go = (GameObject)Instantiate(prefab, Game.mainUIController.mainContentStagingLayer_RT, false);
		go.SetActive(true);
		UIEquipmentPopup popup = go.GetComponent<UIEquipmentPopup>();
		// If the prefab has no such component, one is added so Get never returns null.
		if (popup == null)
		{
			popup = go.AddComponent<UIEquipmentPopup>();
		}
		return popup;
	}

	public void SetupAndShow(UIEquipmentData equipmentData, Mode mode, bool isShowActions, Action onAfterDismiss = null)
	{
		// Callbacks accumulate: each call that passes one adds another handler to onAfterDismiss.
		if (onAfterDismiss != null)
		{
			this.onAfterDismiss += onAfterDismiss;
		}
		this.equipmentData = equipmentData;
		this.mode = mode;

		// Each icon is loaded once and only set up again on later calls.
		if (slotIcon == null)
		{
			slotIcon = SlotIcon.Load(slotIconContainer_RT);
		}
		slotIcon.Setup(new SlotIconData(equipmentData, true, false));

		if (skillIcon == null)
		{
			skillIcon = SkillIcon.Load(skillContainer_RT);
		}
		skillIcon.Setup(equipmentData.skillData);

		name_Label.text = equipmentData.name;
		level_Label.text = equipmentData.levelText;
		attrHP_Label.text = equipmentData.modHp.ToString();
		attrATK_Label.text = equipmentData.modAtk.ToString();
		attrDEF_Label.text = equipmentData.modDef.ToString();
		attrRCV_Label.text = equipmentData.modRcv.ToString();
		skillName_Label.text = equipmentData.passiveSkillName;
		skillDescription_Label.text = equipmentData.passiveSkillDescription;

		bool isInventory = mode == Mode.INVENTORY;
		inventoryPanel_GO.SetActive(isInventory);
		if (isInventory)
		{
			// "--" is shown when no hero wears the equipment.
			equippedHero_Label.text = equipmentData.attachedHeroData != null ? equipmentData.attachedHeroData.translatedName : "--";
			// Counts every bag row with the same equipmentID, so three copies of one equipment
			// show "3" whichever copy was opened.
			owned_Label.text = Game.runtimeData.db.equipmentBagTable.FindAll(x => x.equipmentID == equipmentData.equipmentID).Count.ToString();
		}
		favouriteButton_GO.SetActive(isInventory && isShowActions);
		// The mark follows isFavourited in both modes, even while the button itself is hidden.
		favouriteOn_GO.SetActive(equipmentData.isFavourited);

		// BACK only unregisters the popup and also serves as its back action.
		SetupButton(new MainUIGeneralPopup_ButtonData("BACK", () => { Unregister(); }, true)
			.SetBackAction(true)
			.SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK));

		// Registration comes after every label, icon and button has been set.
		Register();
	}

	/// <summary>
	/// Toggles the favourite mark locally; the bag sends the favourites when it is left.
	/// </summary>
	public void OnClicked_Favourite()
	{
		// Taps before setup or in PREVIEW mode do nothing.
		if (equipmentData == null || mode != Mode.INVENTORY)
		{
			return;
		}
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		// The toggle changes isModifiedFavourited, but the mark is redrawn from isFavourited.
		equipmentData.isModifiedFavourited = !equipmentData.isModifiedFavourited;
		favouriteOn_GO.SetActive(equipmentData.isFavourited);
	}

	void OnDestroy()
	{
		// Either icon is null if SetupAndShow never ran.
		if (slotIcon != null)
		{
			slotIcon.Unload();
		}
		if (skillIcon != null)
		{
			skillIcon.Unload();
		}
	}
}
