using UnityEngine;

/// <summary>
/// The battle item popup: picks an item (HP, SP, shield, bomb), asks the scene to spend it and,
/// once the server agreed, applies it through the scene.
/// </summary>
public class BattleItemPopup : MonoBehaviour
{
	public GameObject panel;

	public void show()
	{
		TempSceneController scene = TempSceneController.GetInstance();
		if (scene == null || !scene.canUseItem())
			return;
		BattleUIController.getInstance().setBattleUIFlow(BattleUIController.BattleUIFlow.ITEM, false);
		if (panel != null)
			panel.SetActive(true);
	}

	public void hide()
	{
		if (panel != null)
			panel.SetActive(false);
	}

	/// <summary>
	/// The player picked an item: it is spent if uses are left.
	/// </summary>
	public void onClickItem(Stage.RewardType type, UserAsset.Type itemType)
	{
		TempSceneController scene = TempSceneController.GetInstance();
		if (scene == null || !scene.canUseItem() || scene.canUseItemTime(itemType) <= 0)
			return;
		if (itemType == UserAsset.Type.BATTLE_BOMB && !scene.canUseBomb())
			return;
		hide();
		scene.submitUseBattleItem(type);
	}

	/// <summary>
	/// The item was spent: its effect is applied.
	/// </summary>
	public void _useItemCallback(Stage.RewardType type, UserAsset.Type itemType)
	{
		hide();
		TempSceneController scene = TempSceneController.GetInstance();
		if (scene == null)
			return;
		switch (type)
		{
		case Stage.RewardType.HP:
			scene.useHpItem();
			break;
		case Stage.RewardType.SP:
			scene.useSpItem();
			break;
		case Stage.RewardType.SHIELD:
			scene.useBlockItem();
			break;
		case Stage.RewardType.BOMBTICKET:
			scene.useBombItem();
			break;
		}
	}
}
