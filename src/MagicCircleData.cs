using System;

/// <summary>
/// A magic circle on the field, saved with a battle in progress: its area data, whether heroes
/// made it (a super skill), its element, owner team, extra value, turns left and whether it shows.
/// </summary>
[Serializable]
public class MagicCircleData
{
	public FunctionalAreaServerData area;
	public bool isHero;
	public Nature.Element element;
	public int teamID;
	public float param2;
	public int remainTurn;
	public bool isShowing;
}
