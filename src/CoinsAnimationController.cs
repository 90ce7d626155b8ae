using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays a coin's attack and hurt animations and runs its normal attack: melee hits each target
/// in turn, range shoots a bullet at each, mage casts one spell on all; every hit reaches
/// Coins.ReportDoDamageOn. A target listed twice is hit twice (a double hit).
/// </summary>
public class CoinsAnimationController : MonoBehaviour
{
	public Animation actor;
	public SpriteRenderer CoinSprite;

	public const string ATTACK_CLIP = "attack";
	public const string HURT_CLIP = "hurt";
	/// <summary>Pause between two melee hits.</summary>
	public const float MELEE_HIT_TIME = 0.15f;

	protected Coins mCoin;

	public void SetUp()
	{
		mCoin = GetComponent<Coins>();
		if (actor != null)
			actor.gameObject.SetActive(true);
	}

	public void PlayHurtAnim()
	{
		play(HURT_CLIP);
	}

	public void PlayAttackAnim()
	{
		play(ATTACK_CLIP);
	}

	void play(string clip)
	{
		if (actor == null || !actor.gameObject.activeInHierarchy)
			return;
		if (actor.GetClip(clip) != null)
			actor.Play(clip);
	}

	/// <summary>
	/// The normal attack of from on the targets. Returns once every hit is dealt.
	/// </summary>
	public IEnumerator PlayNormalAttack(Coins from, List<BattleObject> targets)
	{
		if (from == null || targets == null || targets.Count == 0)
			yield break;

		// Distinct targets in order, with how many times each is listed.
		List<BattleObject> distinct = new List<BattleObject>();
		Dictionary<BattleObject, int> hits = new Dictionary<BattleObject, int>();
		foreach (BattleObject t in targets)
		{
			if (t == null) continue;
			if (hits.ContainsKey(t))
				hits[t]++;
			else
			{
				hits.Add(t, 1);
				distinct.Add(t);
			}
		}
		from.numOfAttackEnemies = distinct.Count;
		PlayAttackAnim();

		AttackEffectController effects = AttackEffectController.getInstance();
		switch (from.attackType)
		{
			case Coins.AttackType.RANGE:
				{
					float wait = 0f;
					foreach (BattleObject t in distinct)
					{
						int n = Mathf.Min(hits[t], 3);
						for (int h = 0; h < n; h++)
						{
							float time = effects.PlayRangeNormalAttackEffect(from, t, n, h == 0);
							wait = Mathf.Max(wait, time);
						}
					}
					yield return new WaitForSeconds(wait + 0.1f);
					break;
				}
			case Coins.AttackType.MAGE:
				{
					List<BattleObject> castList = new List<BattleObject>();
					foreach (BattleObject t in distinct)
					{
						castList.Add(t);
						if (hits[t] > 1 && distinct.Count == 1)
							castList.Add(t);
					}
					float time = effects.PlayMageNormalAttackEffect(from, castList);
					yield return new WaitForSeconds(Mathf.Max(time, 1.0f) + 0.1f * castList.Count + 0.1f);
					break;
				}
			default:
				{
					bool first = true;
					foreach (BattleObject t in distinct)
					{
						if (t == null || !t.gameObject.activeSelf)
							continue;
						int n = Mathf.Min(hits[t], 3);
						for (int h = 0; h < n; h++)
						{
							AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_special_skill_hit_enemy");
							from.ReportDoDamageOn(t, from, n, h == 0, true, first);
							first = false;
							yield return new WaitForSeconds(MELEE_HIT_TIME);
						}
					}
					break;
				}
		}
	}
}
