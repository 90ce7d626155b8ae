using System;
using System.Collections.Generic;

/// <summary>
/// Saved state of one CommonBoss action (one entry per action, see CommonBoss.getSave): charge
/// flags and lists of values such as aim positions.
/// </summary>
[Serializable]
public class CommonBossData
{
	public bool b1;
	public List<bool> b2;
	public List<float> fList1;
	public List<float> fList2;
	public List<float> fList3;
}
