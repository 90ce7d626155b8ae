/*
 * Builds a summoned unit from a hero's server data, scales it with settings parsed from a JSON
 * string, and keeps a turn cooldown. setup reads param3, picks the hero data (a hunter scene
 * supplies its own) and passes the scaled stats to the base SetUp. SP gain and the after-kill hook
 * do nothing. save and load keep summonHeroId, param3 and the cooldown in one SummonData entry, so
 * the unit can be rebuilt.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System;
using MiniJSON;

[Serializable]
public class SummonData{

	public int summonHeroId;
	public string param3;
	public int summonCd;
}

public class Summon : Heros {

	protected int summonHeroId;

	protected string param3;

    public GameObject sixFlower;

	protected int summonCd=1;

	public void setup(int summonHeroId, string param3 , Heros Mmaster)
	{
		// 召喚怪至少需要的參數
		//summonHeroId
		// atkType攻擊類型
		// range1
		// range2
		// id 那一隻怪

		// size 大小，如果沒有size設定就是1

		// CostumRank，怪有第幾階段 如果沒有就是1
		this.summonHeroId = summonHeroId;
		this.param3 = param3;

		// param3 must hold buffValue, atkType, range1, range2, id, size and cd; a missing key
		// makes the dictionary indexer throw.
		Dictionary<string,object> jsonData = (Dictionary<string,object>) Json.Deserialize(param3);

		float buffValue = Parser.JsonParse<float>(jsonData["buffValue"]);
		int atkType = Parser.JsonParse<int>(jsonData["atkType"]);
		float range1 = Parser.JsonParse<float>(jsonData["range1"]);
		float range2 = Parser.JsonParse<float>(jsonData["range2"]);
		int heroId = Parser.JsonParse<int>(jsonData["id"]);
		if (heroId == 0) {
			heroId= Mmaster.characterID; //跟隨玩家
		}
		int size = Parser.JsonParse<int>(jsonData["size"]);
		summonCd = Parser.JsonParse<int>(jsonData["cd"]);
        BattleHeroServerData heroData_ = TempSceneController.GetInstance().gameData.heroesList[summonHeroId];
        if (TempSceneController.GetInstance() is TempSceneController_Hunter)
        {
            heroData_ = TempSceneController.GetInstance().hunterHeroList_Data();
        }

        List<SkillServerData> tmpPassiveskill = heroData_.passiveskill;
        // Card 756 is set up with no passive skills.
        if ((int)heroData_.cardID==756)
        {
            tmpPassiveskill = null;
        }

        // Stats are cast to int before scaling and truncated after it: atk 1000 with buffValue
        // 0.75 gives 750, and rcv 333 with 0.5 gives 166.
        SetUp(0, 1, 1, 1, tmpPassiveskill,
		         (int)((int)heroData_.rcv * buffValue),
		         (int)((int)heroData_.atk * buffValue),
		         (Coins.AttackType)atkType,
		         range1,
		         range2,
		         (int)heroData_.hp*buffValue,
		         (int)((int)heroData_.def*buffValue), 
		         heroData_.element, 
		         size,
		         heroId,
		         summonHeroId,
		         heroData_.bagID,
		         heroData_.equipments,
		         (Race)heroData_.race, 
		         heroData_.baseData);

		objectDisplay.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Base/base_0");

		attackEffectController.playEffectByPath("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Circle/skillMagicCircle", Vector3.zero , 3 , transform , 0.0f);
		updateZ();
	}

    protected override void GainSP(int value, Vector3 position, bool addStat,bool withEffect=false)
    {
        //Do nothing
    }

    protected override void AfterKilled2()
	{
        //Do nothing
	}

	/// <summary>
	/// Each call lowers a positive cooldown by one and reports true once it is zero: cd 2 gives
	/// false, then true, then true on every later call.
	/// </summary>
	public bool checkCdIsZero()
	{
		if (summonCd > 0) {
			summonCd--;
		}
		if (summonCd == 0) {
			return true;
		}

		return false;
	}

	protected override void setBattleObjectType()
	{
		battleObjectType = BattleObjectType.SUMMON;
	}

	public override BattleObjectData save()
	{
		BattleObjectData data = base.save();
		data.summonData = new List<SummonData>();
		data.summonData.Add(new SummonData());
		data.summonData[0].summonHeroId = summonHeroId;
		data.summonData[0].param3 = param3;
		data.summonData[0].summonCd = summonCd;
		return data;
	}

	/// <summary>
	/// Reads entry 0, which matches the single entry that save writes.
	/// </summary>
	public override void load(BattleObjectData data)
	{
		base.load(data);
		summonHeroId = data.summonData[0].summonHeroId;
		param3 = data.summonData[0].param3;
		summonCd = data.summonData[0].summonCd;
	}
}
