using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A bomb on the field: a hero (or a push) setting it off makes it explode, hitting every monster
/// within its range (rangeFactor across) with its attack, as a mage attack; then it is gone.
/// </summary>
public class Bomb : Coins
{
	protected bool exploded;

	public void SetUp(int theid, float searchDist, int theRound, int attack, Coins.AttackType attackType, float range, float range2,
		float theHP, int theDef, Nature.Element theElement, int theSize, int theCharacterID)
	{
		SetUp(theid, attack, attackType, range, range2, theHP > 0 ? theHP : 1f, theDef, theElement, theSize > 0 ? theSize : (int)BattleDefine.CoinSize.M, theCharacterID, 0, null);
		ResetAllBuffs();
		exploded = false;
		spawned = false;
	}

	protected override void setBattleObjectType()
	{
		battleObjectType = BattleObjectType.BOMB;
	}

	public override ObscuredFloat attack { get { return mAtk; } }
	public override ObscuredFloat rangeFactor { get { return mRangeFactor; } }

	/// <summary>
	/// The bomb drops in: it grows to its size.
	/// </summary>
	public IEnumerator StartEffect()
	{
		Vector3 scale = transform.localScale;
		if (scale == Vector3.zero)
			scale = Vector3.one;
		transform.localScale = Vector3.zero;
		float time = 0f;
		const float duration = 0.3f;
		while (time < duration)
		{
			time += Time.deltaTime;
			transform.localScale = scale * Mathf.Clamp01(time / duration);
			yield return null;
		}
		transform.localScale = scale;
		spawned = true;
		updateZ();
	}

	protected override void OnCollisionEnter2D(Collision2D coll)
	{
		base.OnCollisionEnter2D(coll);
		if (coll.gameObject.GetComponent<Heros>() != null)
		{
			StatisticController.GetInstance().AddToBattleStat(BattleStatName.Bomb_Hit, 1);
			Explode();
		}
	}

	/// <summary>
	/// A hit on the bomb sets it off too.
	/// </summary>
	protected override void AfterAttacked(Coins from, float damage, float fromHp)
	{
		Explode();
	}

	/// <summary>
	/// Hits every living monster in range, then removes the bomb.
	/// </summary>
	public void Explode()
	{
		if (exploded || !gameObject.activeInHierarchy)
			return;
		exploded = true;
		StartCoroutine(explode());
	}

	IEnumerator explode()
	{
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Utilities/combo_exploded");
		attackEffectController.playEffectByPath("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Circle/SkillFireCircle", transform.position, 1.5f);
		List<BattleObject> targets = Ranger.checkInRange(transform.position, (float)rangeFactor / 2f, GetMonsterInBattleObject());
		yield return new WaitForSeconds(0.3f);
		foreach (BattleObject target in targets)
		{
			if (target == null || !target.surival)
				continue;
			float damage = Nature.elementEffectDamage(element, target.element, (float)attack);
			target.Attacked(this, damage, false, false, true);
			StatisticController.GetInstance().AddToBattleStat(BattleStatName.Bomb_Hit_Monster, 1);
		}
		mHP = 0;
		mSurival = false;
		if (mBattleScene != null && mBattleScene.bombList != null)
			mBattleScene.bombList.Remove(this);
		gameObject.SetActive(false);
	}

	public override BattleObjectData save()
	{
		BattleObjectData data = base.save();
		data.bossData = new List<BossData>();
		BossData b = new BossData();
		b.i1 = (int)(float)mAtk;
		b.f1 = mRangeFactor;
		b.b1 = exploded;
		data.bossData.Add(b);
		return data;
	}

	public override void load(BattleObjectData data)
	{
		base.load(data);
		if (data.bossData != null && data.bossData.Count > 0)
		{
			mAtk = data.bossData[0].i1;
			mRangeFactor = data.bossData[0].f1;
			exploded = data.bossData[0].b1;
		}
	}
}
