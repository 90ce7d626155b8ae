/*
 * Holds public static string keys that name battle statistics, grouped by the game mode named in
 * each group's comment. Code that records or reads a statistic uses the stored string value as its
 * key, not the field name. The fields are neither const nor readonly, so any code can reassign a
 * key at runtime, and every user of that field then sees the new value. All fifty-one values are
 * distinct, so no two statistics share a key.
 */
using UnityEngine;

public class BattleStatName  {

	// used for HuoGuang
	public static string Number_Of_Turn = "turn";
	public static string Land_On_Circle = "landOnCircle";
	public static string Hit_Boss = "hitBoss";
	public static string Hit_By_Boss = "hitByBoss";
	public static string Number_Of_Died = "died";
	public static string Number_Of_Prop_Destroy = "propDestroy";
	public static string Number_Of_NPC_Died = "npcDie";
	public static string Number_Of_Attacked = "numberOfAttacked";
	/// <summary>
	/// Key casing is not uniform, as in "numberOfbeingAttacked" with a lowercase b. Case-sensitive
	/// string lookups must match the value exactly.
	/// </summary>
	public static string Number_Of_BeingAttacked  = "numberOfbeingAttacked";
	public static string Max_Number_Of_Combo = "maxNumberOfCombo";
	public static string Max_Number_Of_Accumulated_Combo ="maxNumberOfAccumulatedCombo";
	public static string Max_Attacked_Damage_Value ="maxAttackedDamageValue";
	/// <summary>
	/// The value begins "maxbeing" in lowercase, unlike the field name, so exact string comparison
	/// must use this form.
	/// </summary>
	public static string Max_BeingAttacked_Damage_Value = "maxbeingAttackedDamageValue";
	
	// use for Bushido
	public static string Number_Of_Missed = "miss";
	public static string Number_Of_Killed =  "killed";
	public static string Number_Of_Skill_Used = "skillUsed";
	public static string Team_Killed = "teamKilled";
	public static string Enemies_Moved="enemiesMoved";
	public static string Instant_Killed ="instantKilled";


	// used for HuoQiu
	public static string Number_Of_Move = "move";
	public static string Clean_Flower = "cleanFlower";
	public static string Land_On_Lava = "landOnLava";
	public static string Clean_Bug = "cleanBug";
	public static string Perfect_Land = "perfectLand";
	public static string Perfect_Melee = "perfectMelee";
	public static string Perfect_Range = "perfectRange";
	public static string Team_Bonus      =        "teamBonus";
	public static string Collide_With_Team = "collideWithTeam";
	public static string Collide_With_Monster = "collideWithMonster";
	public static string Great_Land = "greatLand";
	public static string Total_Combo = "totalCombo";
	public static string Bomb_Hit  =    "bombHit";
	public static string Bomb_Hit_Monster="bombHitMonster";

    public static string Total_Wave = "wave";
    public static string Total_SP = "spGain";
    public static string Bug_Magic_Circle_Stopped = "bugMagicCircleStopped";


    public static string COLLIDE_TOWER_THUNDER = "collideThunder";
    public static string COLLIDE_TOWER_LAVA = "collideLava";
    public static string COLLIDE_TOWER_FROZEN = "collideFrozen";
    /// <summary>
    /// Unlike its neighbours, this value starts with a capital letter, "AddStatus".
    /// </summary>
    public static string ADD_STATUS = "AddStatus";



	// used for Gundog
	public static string Enemy_Land_On_Circle = "enemyLandOnCircle";
	public static string Closed_Bug_Damage_Circle = "closedBugDamageCircle";
	/// <summary>
	/// Field names and values differ here: Hero_Hp_Object_Killed stores "heroObjectDie", not a form
	/// of "Killed".
	/// </summary>
	public static string Hero_Hp_Object_Killed = "heroObjectDie";
	public static string Enemy_Hp_Object_Killed  = "enemyObjectDie";
	public static string Hero_Land_On_Circle = "heroLandOnCircle";
	/// <summary>
	/// Get_Item stores the plural "getItems".
	/// </summary>
	public static string Get_Item = "getItems";
	public static string Destroy_Object = "destroyObject";
	public static string Push_Object = "pushObject";
	public static string Get_Object = "getObject";
	public static string Stop_At = "stopAt";
	
	//used for Black Star
	public static string Max_Chain = "maxChain";    // Most chain

}
