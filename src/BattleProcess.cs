using UnityEngine;

/// <summary>
/// Base of the battle scene controller: the two state machines the battle runs through. The
/// battle states go from the setup steps (each one advances the state by one when done) through
/// the waves to the end; inside ROUNDLOOP the round states go from the start of a turn through
/// the hero's move and the monsters' move to the end of the round.
/// </summary>
public class BattleProcess : MonoBehaviour
{
	public enum BattleStates
	{
		LOADDATA = 0,
		SETUPSCENE,
		SETUPHEROES,
		SETUPNPC,
		SETUPPROPS,
		SETUPMONSTERS,
		ENDSETUPMONSTERS,
		MONSTERSPAWN,
		DISPLAYOBJECTIVE,
		ENTERWAVE,
		ROUNDLOOP = 10,
		ENDWAVE = 11,
		ENDGAME,
	}

	public enum RoundStates
	{
		STARTTURN = 0,
		STARTROUND = 1,
		HEROSTART = 2,
		SHOWOUTSKILLRANGE,
		HEROSKILLUSE,
		CHECKENDGAME,
		HEROINACTION,
		HEROEND,
		CHECKENDMONSTERSPAWNING,
		MONSTERLOOP,
		ROUNDEND,
		CHANGINGWAVE,
	}
}
