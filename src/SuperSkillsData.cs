using System;
using UnityEngine;

/// <summary>
/// Saved state of one hero's SuperSkills component, for battle save and resume: SP, the effect
/// keys, the placement of the range display and the aim angles. Written by SuperSkills.WriteData
/// and read back by SuperSkills.LoadData.
/// </summary>
[Serializable]
public class SuperSkillsData
{
	/// <summary>
	/// Local position and scale of a saved transform.
	/// </summary>
	[Serializable]
	public class TransformData
	{
		public Vector3 localPosition = Vector3.zero;
		public Vector3 localScale = Vector3.one;
	}

	public int mMaxSP;
	public int mCurrentSP;
	public string chargeEffectKey;
	public string skillEffectKey;
	public TransformData rotateObject = new TransformData();
	public TransformData displayObject = new TransformData();
	public float rangeAngle;
	public float rangeDistance;
	public float changeAngle;
	public float touchRotate;
	public float lastRotate;
	public float setRotate;
	public float newAngle;
}
