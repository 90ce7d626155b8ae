using System;

/// <summary>
/// Free save slots of a boss (kept in BattleObjectData.bossData): each boss kind stores its own
/// state in them, e.g. GiantBubble its bubble scale in f1, Isabella its skill phase in b1.
/// </summary>
[Serializable]
public class BossData
{
	public int i1;
	public int i2;
	public int i3;
	public float f1;
	public float f2;
	public float f3;
	public bool b1;
	public bool b2;
	public bool b3;
}
