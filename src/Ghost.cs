using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A ghost wandering the stage: it cannot be hurt, takes no fire from others, and on its turn
/// drifts toward the nearest hero and curses the heroes it touches with its status (param
/// "status", default Stopped) for "remain" rounds. Its data is a JSON text of the stage
/// (x, y, range, movement, status, remain).
/// </summary>
public class Ghost : Monster
{
	protected CoinsStatus.status curseStatus = CoinsStatus.status.Stopped;
	protected int curseRemain = 1;

	public void setup(string json)
	{
		Dictionary<string, object> p = MiniJSON.Json.Deserialize(json ?? string.Empty) as Dictionary<string, object>;
		if (p == null)
			p = new Dictionary<string, object>();
		float range = p.ContainsKey("range") ? Parser.JsonParse<float>(p["range"]) : 2f;
		float move = p.ContainsKey("movement") ? Parser.JsonParse<float>(p["movement"]) : 0.5f;
		curseStatus = (CoinsStatus.status)(p.ContainsKey("status") ? Parser.JsonParse<int>(p["status"]) : (int)CoinsStatus.status.Stopped);
		curseRemain = p.ContainsKey("remain") ? Parser.JsonParse<int>(p["remain"]) : 1;
		SetUp(0, 100f, 1f, 0, Coins.AttackType.NO, range, 0f, 1f, 1, Nature.Element.DARK, (int)BattleDefine.CoinSize.M, -1,
			null, 0f, false, 0, move, (int)AItype.Chase, null, p);
		setColliderEnable(false);
		float x = p.ContainsKey("x") ? Parser.JsonParse<float>(p["x"]) : 0f;
		float y = p.ContainsKey("y") ? Parser.JsonParse<float>(p["y"]) : 0f;
		setPosition(x, y);
		AddStatus(this, CoinsStatus.status.AttackNoDamage, CoinsStatus.PERMANENT);
	}

	protected override void setBattleObjectType()
	{
		battleObjectType = BattleObjectType.GHOST;
	}

	/// <summary>
	/// Drifts toward the nearest hero, then curses every hero within its range.
	/// </summary>
	protected override IEnumerator MonsterAction(bool isActionAgain = false)
	{
		Heros target = FindClosetHero();
		if (target != null)
		{
			Vector3 from = transform.position;
			Vector3 to = Vector3.Lerp(from, target.transform.position, Mathf.Clamp01((float)movement));
			float time = 0f;
			const float duration = 0.5f;
			while (time < duration)
			{
				time += Time.deltaTime;
				Vector3 p = Vector3.Lerp(from, to, Mathf.Clamp01(time / duration));
				setPosition(p.x, p.y);
				yield return null;
			}
		}
		foreach (Heros hero in mBattleScene.heroesList)
		{
			if (hero != null && !hero.isDie() && Ranger.CheckInRange(this, hero))
				hero.AddStatus(this, curseStatus, curseRemain);
		}
		yield return new WaitForSeconds(0.2f);
		EndSelfRound();
	}

	public override bool canInfectFire(Coins coin)
	{
		return false;
	}
}
