using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One passive skill of a unit. param holds the skill's effects by key (e.g. "afterAttackHeal",
/// "buffByMove"); the Coins code reads the keys it handles at the moment they apply. Install
/// adds the skill's lasting stat bonuses (the keys hp, atk, def, rcv, range, cri, criDamage,
/// bounce, hit and ignoreAttack at the top level, each a fraction of the stat), and the round
/// keys are handled at the end of each round.
/// </summary>
public class PassiveSkills
{
	public object param;
	public SkillServerData skill;

	protected Coins mOwner;
	protected bool attackedThisRound;

	public Coins owner
	{
		get { return mOwner; }
	}

	public PassiveSkills(Coins owner, SkillServerData skill)
	{
		mOwner = owner;
		this.skill = skill;
		param = ReadParam(skill != null ? skill.param : null);
	}

	public PassiveSkills(Coins owner, Dictionary<string, object> param)
	{
		mOwner = owner;
		this.param = param ?? new Dictionary<string, object>();
	}

	/// <summary>
	/// A skill parameter as a dictionary: it may come as one already or as its JSON text.
	/// </summary>
	public static Dictionary<string, object> ReadParam(object raw)
	{
		Dictionary<string, object> dict = raw as Dictionary<string, object>;
		if (dict != null)
			return dict;
		string json = raw as string;
		if (!string.IsNullOrEmpty(json))
		{
			dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if (dict != null)
				return dict;
		}
		return new Dictionary<string, object>();
	}

	float read(Dictionary<string, object> p, string key)
	{
		return p.ContainsKey(key) ? Parser.JsonParse<float>(p[key]) : 0f;
	}

	/// <summary>
	/// Adds the lasting bonuses of the skill to the owner's passive percentages (when the owner
	/// meets the skill's ele/race/type/size conditions).
	/// </summary>
	public void Install()
	{
		Dictionary<string, object> p = param as Dictionary<string, object>;
		if (p == null || mOwner == null || !mOwner.checkCanApplyPassive(mOwner, p))
			return;
		float hp = read(p, "hp");
		if (hp != 0)
		{
			float before = mOwner.maxHP;
			mOwner.mPassiveBuffHPPercent += hp;
			mOwner.mHP += mOwner.maxHP - before;
		}
		mOwner.mPassiveBuffAtkPercent += read(p, "atk");
		mOwner.mPassiveBuffDefPercent += read(p, "def");
		mOwner.mPassiveBuffRecPercent += read(p, "rcv");
		float range = read(p, "range");
		mOwner.mPassiveBuffRangePercent += range;
		mOwner.mPassiveBuffRange2Percent += range;
		mOwner.mPassiveBuffCriticalChance += read(p, "cri") * 100f;
		mOwner.mPassiveBuffCriticalDamage += read(p, "criDamage");
		mOwner.mPassiveAttackBounce += read(p, "bounce");
		mOwner.mPassiveAttackHitPercent += read(p, "hit");
		mOwner.mPassiveIgnoreAttackPercent += read(p, "ignoreAttack");
		if (range != 0)
			mOwner.UpdateDisplayRange();
	}

	/// <summary>
	/// End of the owner's round: a hero with "noAttackBuff" that did not attack this round gets
	/// the buff at the start of the next one.
	/// </summary>
	public void OnEndSelfRound()
	{
		Dictionary<string, object> p = param as Dictionary<string, object>;
		if (p != null && p.ContainsKey("noAttackBuff") && !attackedThisRound && mOwner is Heros)
			(mOwner as Heros).buffnextround = true;
		attackedThisRound = false;
	}

	/// <summary>
	/// Each hit the owner deals: counted for the round; "afterHitStatus" may put a status on the
	/// target ({status, remain, chance}).
	/// </summary>
	public void onAttack(BattleObject target, float damage, bool isCri, bool isDoubleHit, bool isFirstHit)
	{
		attackedThisRound = true;
		Dictionary<string, object> p = param as Dictionary<string, object>;
		if (p == null || !p.ContainsKey("afterHitStatus"))
			return;
		Dictionary<string, object> d = p["afterHitStatus"] as Dictionary<string, object>;
		Coins coin = target as Coins;
		if (d == null || coin == null || coin.isDie())
			return;
		float chance = d.ContainsKey("chance") ? Parser.JsonParse<float>(d["chance"]) : 1f;
		if (TempSceneController.GetInstance().getRandomValue() > chance)
			return;
		CoinsStatus.status id = (CoinsStatus.status)(d.ContainsKey("status") ? Parser.JsonParse<int>(d["status"]) : 0);
		int remain = d.ContainsKey("remain") ? Parser.JsonParse<int>(d["remain"]) : 3;
		if (id != CoinsStatus.status.no)
			coin.AddStatus(mOwner, id, remain);
	}
}
