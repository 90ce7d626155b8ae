using System;

/// <summary>A hero's profile picture, with where it sits in the profile page, its shadow, and in dialogues.</summary>
[Serializable]
public class HeroProfile_TextureRawBundle : TextureRawBundle
{
	public float profileOffsetX;
	public float profileOffsetY;
	public float shadowWidth;
	public float shadowHeight;
	public float dialogueOffsetX;
	public float dialogueOffsetY;
}
