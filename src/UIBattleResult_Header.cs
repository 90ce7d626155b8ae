/*
 * Result header that only shows the stage and chapter names. It has no animation, so Play waits
 * one frame and ForceDone has nothing to finish.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleResult_Header : UIBattleResult_Component
{
	public Text stageName_Label;

	public Text chapterName_Label;

	public override void Setup(UIBattleResult_Data resultData)
	{
		stageName_Label.text = resultData.stageName;
		chapterName_Label.text = resultData.chapterName;
	}

	public override IEnumerator Play()
	{
		yield return null;
	}

	public override void ForceDone()
	{
	}
}
