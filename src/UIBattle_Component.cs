/*
 * Base for battle HUD parts. Setup stores the controller and game data, looks up the stage's UI
 * data, then calls Init, so Init can use all three fields.
 */
using UnityEngine;

public abstract class UIBattle_Component : iMono
{
	protected BattleUIController battleUI;

	protected GameData gameData;

	protected UIStageData stageData;

	protected bool isHunting => stageData.worldData.worldType == World.WorldType.HUNTING;

	public void Setup(BattleUIController battleUI, GameData gameData)
	{
		this.gameData = gameData;
		this.battleUI = battleUI;
		stageData = UIStageData.Get(gameData.stageInfo.stageID);
		Init();
	}

	protected abstract void Init();

	public abstract void Refresh(TempSceneControllerData battleData);
}
