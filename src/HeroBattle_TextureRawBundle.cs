using System;

/// <summary>A hero's in-battle picture (normal or hurt), with its offset on the coin.</summary>
[Serializable]
public class HeroBattle_TextureRawBundle : TextureRawBundle
{
	public float battleOffsetX;
	public float battleOffsetY;
	public float battleScale = 1f;
}
