using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A battle scene for moving only (the practice field): the team is flicked around the map with
/// no monsters, and the field's lava, water and flower effects do not apply (Coins checks for
/// this scene). The battle never ends on its own; the menu leaves it.
/// </summary>
public class MoveSceneController : TempSceneController
{
	protected override void SetUpMonsters()
	{
		mMonsterList.Clear();
		mMonsterSpawnPosition.Clear();
		UpdateBattleStates((int)mBattleState + 1);
	}

	protected override IEnumerator MonsterStart()
	{
		UpdateRoundStates((int)RoundStates.ROUNDEND);
		yield break;
	}

	protected override ObscuredBool CheckEndWave()
	{
		return false;
	}

	protected override ObscuredBool CheckWinGame()
	{
		return false;
	}

	protected override ObscuredBool CheckLostGame()
	{
		return false;
	}
}
