using System;

/// <summary>
/// Saved state of one prop (see Props.save / load).
/// </summary>
[Serializable]
public class PropsSaveData
{
	public int pID;
	public float x;
	public float y;
	public float z;
	public bool active;
	public int i1;
	public float f1;
	public bool b1;
}
