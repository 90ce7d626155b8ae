using System;
using System.Collections.Generic;

/// <summary>A row of the skill table: one skill at one level.</summary>
[Serializable]
public class SkillSyncData
{
	public int skillID;
	public int level = 1;
	public int type;
	public string name = string.Empty;
	public string description = string.Empty;
	public string param = string.Empty;
	// Cooldown in turns (super skills).
	public int cd;
}
