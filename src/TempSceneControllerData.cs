/*
 * Holds, as plain serializable fields, the running state of a battle scene: combo, wave, turn,
 * money and seed counters, lists of heroes, summons, monsters, bombs and props, magic circle data,
 * item-use counts and flags. It has no methods, so any serializer that honours System.Serializable
 * can write and read it whole.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TempSceneControllerData
{
	public int turnCombo;
	public int accumulateCombo;
	public int mCurrentWave;
	public int mMoveCount;
	public int mCurrentTurn;
	public int mMoney;
	public int mChest;
	public int mSeed;
	/// <summary>
	/// Most lists start out empty, but mMagicCircleList, mMonsterMagicCircleList, usedItemPerRound
	/// and playerCurrentHeroIndex have no initializer and stay null until they are assigned or
	/// filled by a serializer.
	/// </summary>
	public List<BattleObjectData> mHeroesList=new List<BattleObjectData>();
	public List<BattleObjectData> mSummonList=new List<BattleObjectData>();
	public List<BattleObjectData> mKilledMonsterList=new List<BattleObjectData>();
	public List<BattleObjectData> mGoAwayMonsterList=new List<BattleObjectData>();
	public List<BattleObjectData> mMonsterList=new List<BattleObjectData>();
	public List<BattleObjectData> mBombList=new List<BattleObjectData>();
	public List<PropsSaveData> mPropsList = new List<PropsSaveData> ();
	public int mCurrentHeroID;
	public int nextWaveEnemyEnteringCount;
	public List<MagicCircleData> mMagicCircleList;
	public List<MonsterMagicCircleData> mMonsterMagicCircleList;
	public int mBombRoundNext;
	public int mWindRoundNext;
	public bool spawnBomb;
	public int mMaxChain;
	public List<BattleObjectData> ghostList = new List<BattleObjectData> ();
	public List<BattleObjectData> heroNpcList = new List<BattleObjectData> ();
	public ResponseObstacleBaseData spikedData;
	public StatisticControllerData statisticController;
	public int allHeroBlockRemain;
	public bool usingBomb;
	public bool usingSp;
	public bool usingHp;
	public bool usingBlock;
	/// <summary>
	/// These flags and counters are given explicit starting values of false and zero, the same as
	/// their defaults, so a new instance starts with no item uses.
	/// </summary>
	public bool isOverPowerDamage = false;
	public float moveAgainFactor = 0f;
	public int itemUsedTime_Hp = 0;
	public int itemUsedTime_Sp = 0;
	public int itemUsedTime_Bomb = 0;
	/// <summary>
	/// 2.8.5 - item block
	/// </summary>
	public int itemUsedTime_Block = 0;
	public List<UserAsset.Type> usedItemPerRound;

	public bool isRandomMagicCircleShowing;

	/// <summary>
	/// key = player index, value = current player hero index
	/// </summary>
	public List<int> playerCurrentHeroIndex;

	public int reRanMagicCircle;
}
