/*
 * Base for battle result sections: Setup fills data, Play animates, and ForceDone finishes at
 * once. Skipping defaults to off.
 */
using System.Collections;
using UnityEngine;

public abstract class UIBattleResult_Component : iMono
{
	public abstract void Setup(UIBattleResult_Data battleResult_Data);

	public abstract IEnumerator Play();

	public abstract void ForceDone();

	public virtual bool GetCanSkip()
	{
		return false;
	}
}
