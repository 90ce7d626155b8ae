using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A helper character placed as a stage prop: it stands on the field with the heroes' side and
/// can be hurt by monsters; it never acts on its own turn. Its values come from the prop's param
/// (hp, def, atk, element, size, charNo).
/// </summary>
public class HeroNpc : Monster
{
	public PropsServerData propsData;

	public void setup(PropsServerData data)
	{
		propsData = data;
		Dictionary<string, object> p = data.param ?? new Dictionary<string, object>();
		float hp = p.ContainsKey("hp") ? Parser.JsonParse<float>(p["hp"]) : 1000f;
		int def = p.ContainsKey("def") ? Parser.JsonParse<int>(p["def"]) : 10;
		int atk = p.ContainsKey("atk") ? Parser.JsonParse<int>(p["atk"]) : 0;
		int element = p.ContainsKey("element") ? Parser.JsonParse<int>(p["element"]) : 0;
		int size = p.ContainsKey("size") ? Parser.JsonParse<int>(p["size"]) : (int)BattleDefine.CoinSize.M;
		int charNo = Common.getIntByKey(p, "charNo", -1);
		SetUp(data.id, 0f, 1f, atk, Coins.AttackType.NO, 0f, 0f, hp, def, (Nature.Element)element, size, charNo,
			data.reward, 0f, false, 0, 0f, (int)AItype.Stay, null, p);
		isAutoSpawn = true;
		setPosition(data.x, data.y);
	}

	protected override void setBattleObjectType()
	{
		battleObjectType = BattleObjectType.HERO_NPC;
	}

	/// <summary>
	/// The helper does not act: its statuses run and its turn ends.
	/// </summary>
	protected override IEnumerator MonsterAction(bool isActionAgain = false)
	{
		yield return null;
		EndSelfRound();
	}

	protected override void AfterKilled()
	{
		base.AfterKilled();
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Number_Of_NPC_Died, 1);
	}
}
