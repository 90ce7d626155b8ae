/*
 * Prepares one monster entry of a stage for display: the hero card behind it, its stats and the
 * loot it can drop. The first constructor takes everything from a server StageMonsterDisplayData
 * row, turning the monster id into a hero card and parsing each reward into lootCollection. The
 * second constructor uses hero card 1 with fixed stat numbers and four loot entries of 100 each.
 * The stat getters read the stored row on every access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIStageMonsterDisplayData {

	public UIStageMonsterDisplayData( UIStageData stageData, StageMonsterDisplayData stageMonsterDisplayServerData ) {
		this.stageData = stageData;
		this.stageMonsterDisplayServerData = stageMonsterDisplayServerData;
		this.heroData = new UIHeroData (ServerConnection.GetInstance().GetHeroCard( stageMonsterDisplayServerData.monsterID, 1));

		lootCollection = new UserAssetCollection (false);
		foreach (RewardSyncData reward in stageMonsterDisplayServerData.rewards) {
			lootCollection.AddAsset(UserAsset.Parse(reward),true);
		}
	}
	
    public UIStageMonsterDisplayData(UIStageData stageData) {
		this.stageData = stageData;
		this.heroData = new UIHeroData (ServerConnection.GetInstance().GetHeroCard(1, 1));
		this.stageMonsterDisplayServerData = new StageMonsterDisplayData (stageData.stageId, heroData.cardID, 9999f, 8888, 7777, 6666, heroData.cardID, heroData.cardID, 1, new List<RewardSyncData> ());
		lootCollection = new UserAssetCollection (false);
		lootCollection.AddAsset(new UserAsset( UserAsset.Type.CANDY, new long[]{100}), true);
		lootCollection.AddAsset(new UserAsset( UserAsset.Type.BATTLE_BOMB, new long[]{100}), true);
		lootCollection.AddAsset(new UserAsset( UserAsset.Type.COIN, new long[]{100}), true);
		lootCollection.AddAsset(new UserAsset( UserAsset.Type.DIAMOND, new long[]{100}), true);
    }

	public UIStageData stageData {	get; private set; }
	public StageMonsterDisplayData stageMonsterDisplayServerData { get; private set; }
	
	public UIHeroData heroData { get; private set; }
	public UserAssetCollection lootCollection = new UserAssetCollection(false);

	/// <summary>
	/// hp is held as a float and is floored to an int for display.
	/// </summary>
	public int	hp	{ get { return Mathf.FloorToInt( stageMonsterDisplayServerData.hp); } }
	public int	def	{ get { return stageMonsterDisplayServerData.def; }	}
	public int	atk	{ get { return stageMonsterDisplayServerData.attack; }	}
	public int rcv	{ get { return stageMonsterDisplayServerData.recover;} }
}
