/*
 * Panel that shows the stats and skill of the selected item with fuse and merge buttons, or a
 * description when nothing is selected. Setup must run before Refresh is called with an item,
 * because Setup wires both buttons and loads the skill icon that Refresh fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEquipmentBag_ActionPanel : iMono
{
	private UIEquipmentData equipmentData;

	// Main content
	public Text attrHP_Label;
	public Text attrATK_Label;
	public Text attrDEF_Label;
	public Text attrRCV_Label;
	public RectTransform skillContainer;
	private SkillIcon skillIcon;
	public UIEquipmentBag_ActionButton fuseButton;
	public UIEquipmentBag_ActionButton mergeButton;

	// Containers
	public GameObject mainContent_GO;
	public GameObject description_GO;

	// Etc
	private bool isButtonEnable = false;

	public void Setup()
	{
		fuseButton.Setup("EQUIPMENT_ACTION_FUSE", OnClicked_Fuse);
		mergeButton.Setup("EQUIPMENT_ACTION_MERGE", OnClicked_Merge);
		this.skillIcon = SkillIcon.Load(this.skillContainer);

		Refresh();
	}

	public void Refresh(UIEquipmentData equipmentData = null)
	{
		// Stores the item for the button handlers. A null item switches the panel to the
		// description view.
		this.equipmentData = equipmentData;

		if (equipmentData == null)
		{
			mainContent_GO.SetActive(false);
			description_GO.SetActive(true);
		} else
		{

			mainContent_GO.SetActive(true);
			description_GO.SetActive(false);

			this.attrHP_Label.text = equipmentData.modHp.ToString();
			this.attrATK_Label.text = equipmentData.modAtk.ToString();
			this.attrDEF_Label.text = equipmentData.modDef.ToString();
			this.attrRCV_Label.text = equipmentData.modRcv.ToString();
			this.skillIcon.Setup(equipmentData.skillData);
			// Fuse is enabled when GetCanFuse finds a partner in the bag; merge is enabled when
			// the fuse table has any row for this equipment id.
			fuseButton.SetEnable(GetCanFuse(equipmentData));
			mergeButton.SetEnable(Game.runtimeData.db.equipmentFuseTable.IsExists(data => data.equipmentID == equipmentData.equipmentID));
		}
	}

	public void OnClicked_Detail()
	{
	}

	public void OnClicked_Fuse()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
	
		// Passes the bag id of the item last given to Refresh as the page parameter.
		Game.mainUIController.PageShow(MainUIController.MainUIPage.EQUIPMENT_FUSE, this.equipmentData.bagID);
	}

	public void OnClicked_Merge()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");

		Game.mainUIController.PageShow(MainUIController.MainUIPage.EQUIPMENT_MERGE, this.equipmentData.bagID);
	}

	public void SetEnable(bool isButtonEnable)
	{
		this.isButtonEnable = isButtonEnable;
	}

	private bool GetCanFuse(UIEquipmentData equipmentData)
	{
		// Wildcards are never fuse targets. Otherwise the first bag item this one can fuse with is
		// enough to enable the button.
		if (equipmentData.isWildCard)
		{
			return false;
		}

		foreach (var potentialFuseMaterial in Game.runtimeData.db.equipmentBagTable.dataList)
		{
			if (equipmentData.CanFuseWith(potentialFuseMaterial))
			{
				return true;
			}
		}

		return false;
	}
}
