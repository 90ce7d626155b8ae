using UnityEngine;

/// <summary>
/// A prop with HP (a breakable object): its body is the PropsHpObject on the same object. Heroes
/// may hit it only when _HERO_CAN_ATTACK is set (param "heroCanAttack").
/// </summary>
public class Props_HpObject : Props
{
	public bool _HERO_CAN_ATTACK = true;
	public bool _MONSTER_CAN_ATTACK = false;

	public override void setup(PropsServerData data)
	{
		base.setup(data);
		_HERO_CAN_ATTACK = getBool("heroCanAttack", true);
		_MONSTER_CAN_ATTACK = getBool("monsterCanAttack", false);
		PropsHpObject body = GetComponent<PropsHpObject>();
		if (body != null)
			body.SetUpProps(this, getFloat("hp", 100f), getFloat("def", 1f));
	}

	public bool isDie()
	{
		PropsHpObject body = GetComponent<PropsHpObject>();
		return body == null || body.isDie();
	}
}
