/*
 * Pools and plays battle visual effects and their sounds through one lazily created component
 * reached by getInstance. Preload calls fill effectDict, which is keyed by resource path, with
 * inactive instances parented under the scene controller. Each later play call asks a GetEffect
 * overload for an inactive pooled instance and clones a new one when none is free. The play
 * helpers then position or parent that instance, and the PlayEffect coroutines activate it, wait
 * its duration plus 0.1 s, deactivate it and reparent it under this controller, which hands it
 * back to the pool; a duration of -1 leaves it to the caller. Range and mage normal attacks also
 * schedule damage reports on the attacking Coins so hits land in step with the projectile or
 * spell, and a static table caches boss prefabs for the current stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Added to a GameObject that getInstance creates, so its own transform is where finished effects
/// are parked and it is the host that runs every effect coroutine (StartCoroutine).
/// </summary>
public class AttackEffectController : MonoBehaviour {
	private const string BATTLE_FX_PATH = "EffectsFX/Prefabs/BattleAttack/";
	private const string COINS_STATUS_FX_PATH = "EffectsFX/Prefabs/BattleStatus/";

	/// <summary>
	/// Instance counts for the preload loops. At 1 each preloaded pool holds a single instance at
	/// index 0. Because the GetEffect lookups start scanning at index 1, that copy mostly serves as
	/// the template that later instances are cloned from.
	/// </summary>
	private const int RANGE_ATTACK_AMOUNT = 1;
	private const int MAGE_ATTACK_AMOUNT = 1;
	private const int SUPER_CHARGE_AMOUNT = 1;
	private const int SUPER_ATTACK_AMOUNT = 1;
	private const int COMBO_TEXT_AMOUNT = 1;
	private const int COMBO_MARK_AMOUNT = 1;
	private const int DAMAGE_AMOUNT = 1;
	private const int PERFECT_TEXT_AMOUNT = 1;

	public bool finalChain = false;
	public bool showChain = false;

    /// <summary>
    /// Switches that only this class stores and returns, through
    /// setEnableComboEffect/getEnableComboEffect and setEnableHyperEffect/getEnableHyperEffect.
    /// Unlike getEnableEffect, they are not read from the global game settings.
    /// </summary>
    private bool COMBO_EFFECT_ON = true;
    private bool _HYPER_EFFECT_ON = true;

	/// <summary>
	/// Selects which pooled effect a request means. GetResName(step) maps DAMAGE, COMBOTEXT,
	/// COMBOMARK, PERFECT, GREAT and GOOD to fixed paths. CHARGE and ATTACK are resolved through
	/// the skill and attack-type overloads. COMBOHIT has no case in either mapping, so it resolves
	/// to an empty name.
	/// </summary>
	public enum AttackEffectStep{
		CHARGE,
		ATTACK,
		COMBOHIT,

		DAMAGE,
		COMBOTEXT,
		COMBOMARK,

		PERFECT,
		GREAT,
		GOOD,
	}
	//--------------------------------
	private const string RANGE_ATTACK = "EffectsFX/Prefabs/BattleAttack/NormalAttack/Range/LongAttack";
	private const string RANGE_ATTACK_HIT = "EffectsFX/Prefabs/BattleAttack/NormalAttack/Range/LongAttackHit";
	/// <summary>
	/// Seconds a range projectile takes to cover 150 world units. The flight time scales linearly
	/// with distance in PlayRangeNormalAttackEffect.
	/// </summary>
	private const float RANGE_ATTACK_TIME = 3.3f;
	//--------------------------------
	private const string MAGE_ATTACK = "EffectsFX/Prefabs/BattleAttack/NormalAttack/Mage/MagicAttack";
	/// <summary>
	/// Fixed duration of a mage normal attack. It is both the effect's lifetime and the value
	/// returned to callers as the attack duration.
	/// </summary>
	private const float MAGE_ATTACK_TIME = 1.5f;
	//--------------------------------
	private const string SUPER_CHARGE = "EffectsFX/Prefabs/BattleAttack/SuperSkillCharge/SkillCharge";
	//--------------------------------
	public const string SUPER_ATTACK = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/";
	//--------------------------------
	private const string COMBO_TEXT = "EffectsFX/Prefabs/BattleFX_combo/fx_combo_popup";
	private const float COMBO_TEXT_TIME = 1.2f;
	//--------------------------------
	private const string COMBO_MARK = "EffectsFX/Prefabs/BattleAttack/ComboAttack/Battle Combo Mark";
	private const string COMBO_TEXT1 = "EffectsFX/Prefabs/BattleFX_combo/fx_combo_popup_lv1";
	private const string COMBO_TEXT2 = "EffectsFX/Prefabs/BattleFX_combo/fx_combo_popup_lv2";
	private const string COMBO_TEXT3 = "EffectsFX/Prefabs/BattleFX_combo/fx_combo_popup_lv3";
	private const string COMBO_TEXT4 = "EffectsFX/Prefabs/BattleFX_combo/fx_combo_popup_lv3";

	private const string COMBO_EFFECT1 = "EffectsFX/Prefabs/BattleFX_combo/fx_combo_popup_blue_lv1";
	private const string COMBO_EFFECT2 = "EffectsFX/Prefabs/BattleFX_combo/fx_combo_popup_blue_lv2";
	private const string COMBO_EFFECT3 = "EffectsFX/Prefabs/BattleFX_combo/fx_combo_popup_blue_lv3";
	//--------------------------------
	private const string DAMAGE = "EffectsFX/Prefabs/BattleAttack/DamageDisplay";
	private const string CRI_SPRITE = "EffectsFX/Prefabs/BattleAttack/CriSprite";
	public const string HEAL_TEXT = "Prefabs/BattleUI/HealDisplay";

	//--------------------------------
	private const string BOSS_PREFAB_PATH = "Prefabs/Boss";

	/// <summary>
	/// Static cache from prefab name to the loaded boss prefab, which is not instantiated.
	/// Preload(heroList) replaces it with a new dictionary, so getBossPrefab needs that call to
	/// have run at least once before it is used.
	/// </summary>
	private static Dictionary<string,Transform> bossPrefabDict;
	//--------------------------------
	private const string PERFECT_EFFECT = "EffectsFX/Prefabs/BattleFX_MagicCircle/fx_perfect";
	private const string PERFECT_TEXT = "EffectsFX/Prefabs/BattleFX_MagicCircle/fx_text_perfect";
	private const string GREAT_TEXT = "EffectsFX/Prefabs/BattleFX_MagicCircle/fx_text_great";
	private const string GOOD_TEXT = "EffectsFX/Prefabs/BattleFX_MagicCircle/fx_text_good";
	private const float PERFECT_TEXT_TIME = 1.5f;
	private const float PERFECT_EFFECT_TIME = 1.5f;
    //--------------------------------
    private const string GUARD_EFFECT = "EffectsFX/Prefabs/BattleFX_guard/fx_guard";
    private const string HEAL_EFFECT = "EffectsFX/Prefabs/BattleStatus/Status_Recover";
    private const string CLEARFLOWER_EFFECT = "EffectsFX/Prefabs/BattleStatus/Status_Clear";
    private const string CLEARFIRE_EFFECT = "EffectsFX/Prefabs/BattleStatus/Status_Burn_disappear";
    private const string BURN_EFFECT = "EffectsFX/Prefabs/BattleStatus/Status_Burn_hurt";
    private const string INFLOWERCIRCLE_EFFECT = "EffectsFX/Prefabs/BattleStatus/Status_Dust_appear";
    private const string INATKCIRCLE_EFFECT = "EffectsFX/Prefabs/BattleStatus/Status_AttackUp";
    private const string DEBUG_EFFECT = "EffectsFX/Prefabs/BattleStatus/Status_bug_appear";
    private const string TELE_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Additional/Teleport";
    private const string PULL_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Additional/absorb";
    private const string SixPuLL_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/6starskill/skillLightCircle_6star2";
    private const string PUSH_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Additional/dash";
    private const string FLEE_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Additional/fleeAway";
    private const string THURDER_EFFECT = "EffectsFX/Prefabs/thunder_hit";
    private const string SUCK_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Additional/bloodsuck";
    private const string SUCK_HP_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Additional/bloodTrail";
	
	private const string MISS_EFFECT = "EffectsFX/Prefabs/BattleFX_combo/fx_miss";
	private const string MISS_RETURN_EFFECT = "EffectsFX/Prefabs/Red_hit";
    private const string FROZEN_DISAPPEAR_EFFECT = "EffectsFX/Prefabs/BattleStatus/Status_frozen_disappear";

    /// <summary>
    /// The boss paths ending in an underscore are completed with GetElementString, for example
    /// BossAttack_ + "Fire".
    /// </summary>
    private const string BOSS_ATTACK_EFFECT = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttack_";
    private const string BOSS_ATTACK_FULL_SCREEN_EFFECT = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackFullScreen_";
    private const string BOSS_ATTACK_CIRCLE_EFFECT = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackCircle_";
    private const string BOSS_ATTACK_CIRCLE_L_EFFECT = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackCircle_L_";
    private const string BOSS_ATTACK_SPIK_ACTION_EFFECT = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackSkipAction";
    private const string BOSS_ATTACK_CLEAR_SP_EFFECT = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackSpClear";
    private const string BOSS_HEAL = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossHeal";
    private const string BOSS_ATTACK_RUSH_EFFECT = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackRush_";
    private const string BOSS_ATTACK_RUSH_POISON_EFFECT = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackRush_Poison";
    private const string BOSS_ATTACK_PULL_FROZEN_EFFECT = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttack_Pull_Frozen";
    private const string BOSS_ATTACK_CIRCLE_POISON_EFFECT = "EffectsFx/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackCircle_Poison";
    private const string REVIVE_EFFECT = "EffectsFX/Prefabs/BattleStatus/Status_Revive";
    private const string CALL_MONSTER_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Circle/skillMagicCircle";
    private const string JUMP_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Boss/Gound_Smoke";

    private const string CIRCLE_CLEAR_EFFECT = "EffectsFX/Prefabs/range_disappear";
    private const string CHAIN_LV1_EFFECT = "EffectsFX/Prefabs/BattleFX_combo/fx_chain_text_lv1";
    private const string CHAIN_LV2_EFFECT = "EffectsFX/Prefabs/BattleFX_combo/fx_chain_text_lv2";
    private const string CHAIN_LV3_EFFECT = "EffectsFX/Prefabs/BattleFX_combo/fx_chain_text_lv3";
    private const string CHAIN_LV4_EFFECT = "EffectsFX/Prefabs/BattleFX_combo/fx_chain_text_lv4";
    private const string CHAIN_EFFECT = "EffectsFX/Prefabs/BattleFX_combo/fx_chain_text_all";
    private const string FLICK_START_EFFECT = "EffectsFX/Prefabs/fx_flick_start";

    private const string _STATUS_POSION = "EffectsFX/Prefabs/BattleStatus/Status_Posion";
    private const string _STATUS_STUNNED = "EffectsFX/Prefabs/BattleStatus/Status_stun";
    private const string _STATUS_STOPPED = "EffectsFX/Prefabs/BattleStatus/Status_stop";
    private const string _STATUS_ATKUP = "EffectsFX/Prefabs/BattleStatus/Status_AttackUp_type2";
    private const string _STATUS_ATKDOWN = "EffectsFX/Prefabs/BattleStatus/Status_AttackDown";
    private const string _STATUS_DEFUP = "EffectsFX/Prefabs/BattleStatus/Status_Defense_type2";
    private const string _STATUS_DEFDOWN = "EffectsFX/Prefabs/BattleStatus/Status_DefenseDown";
    private const string _STATUS_FLOWERPOWDER = "EffectsFX/Prefabs/BattleStatus/Status_Dust";
    private const string _STATUS_BUG = "EffectsFX/Prefabs/BattleStatus/Status_bug";
    private const string _STATUS_ELEMENTDAMAGEDOWN_WATER = "EffectsFX/Prefabs/BattleStatus/Status_Defense_Water";
    private const string _STATUS_ELEMENTDAMAGEDOWN_FIRE = "EffectsFX/Prefabs/BattleStatus/Status_Defense_Fire";
    private const string _STATUS_ELEMENTDAMAGEDOWN_WOOD = "EffectsFX/Prefabs/BattleStatus/Status_Defense_Wood";
    private const string _STATUS_ELEMENTDAMAGEDOWN_LIGHT = "EffectsFX/Prefabs/BattleStatus/Status_Defense_Light";
    private const string _STATUS_ELEMENTDAMAGEDOWN_DARK = "EffectsFX/Prefabs/BattleStatus/Status_Defense_Dark";
    private const string _STATUS_ELEMENTNODAMAGE_WATER = "EffectsFX/Prefabs/BattleStatus/Status_Defense_Water";
    private const string _STATUS_ELEMENTNODAMAGE_FIRE = "EffectsFX/Prefabs/BattleStatus/Status_Defense_Fire";
    private const string _STATUS_ELEMENTNODAMAGE_WOOD = "EffectsFX/Prefabs/BattleStatus/Status_Defense_Wood";
    private const string _STATUS_ELEMENTNODAMAGE_LIGHT = "EffectsFX/Prefabs/BattleStatus/Status_Defense_Light";
    private const string _STATUS_ELEMENTNODAMAGE_DARK = "EffectsFX/Prefabs/BattleStatus/Status_Defense_Dark";
    private const string _STATUS_STOPPED_DARK = "EffectsFX/Prefabs/BattleStatus/Status_stop_dark";
    private const string _STATUS_STOPPED_LIGHT = "EffectsFX/Prefabs/BattleStatus/Status_stop_light";
    private const string _STATUS_FROZEN = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Additional/Base_frozen";
    private const string _STATUS_FIRE = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Additional/Base_fire";
    private const string _STATUS_DAMAGEDOWN_MELEE = "EffectsFX/Prefabs/BattleStatus/Status_Guard_melee";
    private const string _STATUS_DAMAGEDOWN_RANGE = "EffectsFX/Prefabs/BattleStatus/Status_Guard_range";
    private const string _STATUS_DAMAGEDOWN_MAGE = "EffectsFX/Prefabs/BattleStatus/Status_Guard_mage";
    private const string _STATUS_ELEMENTDAMAGEDOWN_ALL = "EffectsFX/Prefabs/BattleStatus/status_defense_all";
    private const string _STATUS_CRIUP = "EffectsFX/Prefabs/BattleStatus/Status_AttackUp_type2";
    private const string _STATUS_BLEED = "EffectsFX/Prefabs/BattleStatus/Status_bleed";
    private const string PROPS_BUG_DAMAGE_CIRCLE_DISAPPEAR_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Additional/BugCircleDisappear";

    private const string _DOUBLE_HIT = "EffectsFX/Prefabs/BattleFX_combo/fx_double_hit";
    private const string _TRIPLE_HIT = "EffectsFX/Prefabs/BattleFX_combo/fx_triple_hit";
    private const string _QUADRA_HIT = "EffectsFX/Prefabs/BattleFX_combo/fx_quadra_hit";
    private const string _PENTA_HIT = "EffectsFX/Prefabs/BattleFX_combo/fx_penta_hit";
    private const string _MOVE_AGAIN = "EffectsFX/Prefabs/BattleFX_combo/fx_buff_move_chi";

    /// <summary>
    /// Prefix completed with an element name ("water" in playHeroHyperDamageEffect). The
    /// _HYPER_EFFECT prefix below is completed with a size letter S, M or L.
    /// </summary>
    private const string _HYPER_DAMAGE_EFFECT = "EffectsFX/Prefabs/BattleFX_combo/fx_hyper_hit_";
    private const string _HYPER_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/HyperSkill/fx_hyper_fire_";
    private const string _HYPER_SKILL_MELEE = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/HyperSkill/hyperSkillLight_melee";
    private const string _HYPER_SKILL_HIT_MELEE = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/HyperSkill/hyperSkillfire_melee";
    private const string _HYPER_SKILL_RANGE = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/HyperSkill/hyperSkillWater_Range";
    private const string _HYPER_SKILL_RANGE2 = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/HyperSkill/hyperSkillWater_Range_Trails";
    private const string _HYPER_SKILL_HIT_RANGE = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/HyperSkill/hyperSkillWater_Range_hit";
    private const string _HYPER_SKILL_MAGE = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/HyperSkill/hyperSkillWater_Full";
    private const string _HYPER_SKILL_HIT_MAGE = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/HyperSkill/hyperSkillWater_Full_hit";
    private const string _HYPER_SKILL_STEP = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/HyperSkill/fx_hyper_step";

    private const string _HYPER_HIT_COUNT_EFFECT = "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/HyperSkill/hyper_count";

    private const string Hit_COUNT_LABEL = "EffectsFX/Prefabs/BattleAttack/HitCountLabel";

    private const string SP_IN_EFFECT = "EffectsFX/Prefabs/soulPoint_in";

    /// <summary>
    /// Single reusable critical-flash sprite built by PreloadCri. PlayCri restarts its alpha
    /// animation rather than pooling copies, so PreloadCri must run before PlayCri.
    /// </summary>
    private Animation criSpriteAnim;
	/// <summary>
	/// Effect pools keyed by resource path. An instance that is inactive (activeSelf false) counts
	/// as free. Entry 0 of each list is the source that GetRes and GetEffect clone from when they
	/// grow the pool.
	/// </summary>
	private Dictionary<string, List<Transform>> effectDict = new Dictionary<string, List<Transform>>();
	private TempSceneController sceneController;
	/// <summary>
	/// Holds the lazily created controller. It is set only inside getInstance.
	/// </summary>
	private static AttackEffectController instance;
	/// <summary>
	/// Creates the controller GameObject on first use and captures TempSceneController at that
	/// moment. Every preload parents its instances under that scene controller, so the scene
	/// controller must exist before the first call.
	/// </summary>
	public static AttackEffectController getInstance(){
		if(instance == null){
			instance = (new GameObject("AttackEffectController")).AddComponent<AttackEffectController>();;
			instance.sceneController = TempSceneController.GetInstance();
		}
		return instance;
	}

    //----------------------damege数字的准备-----------------
    private void PreloadDamage() {
        string resName = GetResName(AttackEffectStep.DAMAGE);

        if (resName.CompareTo(string.Empty) != 0)
        {
            List<Transform> effects = new List<Transform>();
            for(int i=0;i<DAMAGE_AMOUNT;i++){
                Transform effect = GetRes(resName);
                effect.SetParent(this.sceneController.transform);
                effect.gameObject.SetActive(false);
                effect.GetComponent<DamageText>().Setup();
                effects.Add(effect);
            }
            // Add throws if the key is already present. Calling this a second time on the same
            // controller (for example through Preload(heroList)) fails here unless the dictionary
            // has been cleared.
            effectDict.Add(resName, effects);
        }
    }

    //显示Damage数字
    public void DisplayDamage(Vector3 fromPos,int damage, Nature.Element element, DamageText.DamageType damageType, int isEffectDamage, string clipName){
		DamageText damageTextController = GetEffect(AttackEffectStep.DAMAGE).GetComponent<DamageText>();
		damageTextController.Play(fromPos, damage, element, damageType, isEffectDamage, clipName);
		if(damageType == DamageText.DamageType.BLOCK
            || damageType == DamageText.DamageType.BLOCKCRI){
			AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/fx_guard");
			playGuardEffect(fromPos);
		}
	}

	/// <summary>
	/// Fetches a pooled DamageText only to read its animation count. GetEffect leaves the instance
	/// inactive, so it stays free for the next damage display.
	/// </summary>
	public int getANIM_AMOUNT(){
		return GetEffect(AttackEffectStep.DAMAGE).GetComponent<DamageText>().getANIM_AMOUNT();
	}
	//-------------------------------------------------------------------
	//--------------------战斗中英雄使用的特效在这里创建------------------
	//-------------------------------------------------------------------
	//一次性创建英雄和里面所有怪物的攻击方式的特效
	public void Preload(List<Heros> heroList){

		foreach(Heros hero in heroList){
			if(hero != null){
				Preload(true, hero.element, hero.attackType);
		    }
		}

        // Rebuilt on every call, so prefabs cached for an earlier stage are dropped and only the
        // current stage's wave data is used.
        bossPrefabDict = new Dictionary<string,Transform>();
        foreach (WaveServerData waveData in StageDataLoader.GetInstance().GetGameData().waves)
        {
            foreach (EnermyServerData spData in waveData.enermyList)
            {
                if (spData.prefab.ToUpper().CompareTo("MONSTER") != 0)
                {
                    preloadBossPrefab(spData.prefab);
                }
            }
        }


		//Preload New Path
		PreloadCombo ();
		PreloadDamage ();
		PreloadCri();

		preloadPrefect ();

		preload (HEAL_TEXT);
	}

    /// <summary>
    /// Loads a boss prefab the first time its name is asked for and returns the cached reference
    /// afterwards, so each name triggers at most one resource load per cache lifetime.
    /// </summary>
    private Transform preloadBossPrefab(string prefabName) {

        Transform prefab=null;

        if (!bossPrefabDict.ContainsKey(prefabName))
        {
            prefab = Common.GetResources(BOSS_PREFAB_PATH + "/" + prefabName);
            bossPrefabDict.Add(prefabName, prefab);
        }
        else {
            prefab = bossPrefabDict[prefabName];
        }

        return prefab;
    }

    /// <summary>
    /// Static entry point for other classes. A name that was not preloaded is loaded on demand
    /// through the singleton, which also adds it to the cache.
    /// </summary>
    public static Transform getBossPrefab(string prefabName) {
        if (bossPrefabDict.ContainsKey(prefabName))
        {
            return bossPrefabDict[prefabName];
        }
        else {
            return AttackEffectController.getInstance().preloadBossPrefab(prefabName);
        }
    }

	//-------------------Perfect Effect-----------
	public void preloadPrefect(){

		string perfect = GetResName(AttackEffectStep.PERFECT);
		string great = GetResName(AttackEffectStep.GREAT);
		string good = GetResName(AttackEffectStep.GOOD);

		if(perfect.CompareTo(string.Empty) != 0)
		{
			List<Transform> effects = new List<Transform>();
			for(int i = 0; i < PERFECT_TEXT_AMOUNT; i++){
				Transform effect = GetRes(perfect);
				effect.SetParent(this.sceneController.transform);
				effect.gameObject.SetActive(false);
				effects.Add(effect);
			}
			effectDict.Add(perfect, effects);
		}

		if(great.CompareTo(string.Empty) != 0)
		{
			List<Transform> effects = new List<Transform>();
			for(int i = 0; i < PERFECT_TEXT_AMOUNT; i++){
				Transform effect = GetRes(great);
				effect.SetParent(this.sceneController.transform);
				effect.gameObject.SetActive(false);
				effects.Add(effect);
			}
			effectDict.Add(great, effects);
		}

		if(good.CompareTo(string.Empty) != 0)
		{
			List<Transform> effects = new List<Transform>();
			for(int i = 0; i < PERFECT_TEXT_AMOUNT; i++){
				Transform effect = GetRes(good);
				effect.SetParent(this.sceneController.transform);
				effect.gameObject.SetActive(false);
				effects.Add(effect);
			}
			effectDict.Add(good, effects);
		}

	}
    //-----------------------------------英雄攻击时的Critical-----------------------------
    void PreloadCri()
    {
        // Builds a 0.1 s flash by hand: the sprite's alpha goes from 0 up to 0.7 at 0.05 s and
        // back to 0 at 0.1 s. It is a legacy clip, so the Animation component can play it.
        criSpriteAnim = GetRes(CRI_SPRITE).gameObject.AddComponent<Animation>();
        AnimationCurve transCurve = new AnimationCurve();
        transCurve.AddKey(0, 0);
        transCurve.AddKey(0.05f, 0.7f);
        transCurve.AddKey(0.1f, 0f);

        AnimationClip clip = new AnimationClip();
        clip.legacy = true;
        clip.SetCurve(string.Empty, typeof(SpriteRenderer), "m_Color.a", transCurve);
        criSpriteAnim.AddClip(clip, "anim");

        // Parented to the battle UI at local z 5 and set to fully transparent, so it stays
        // invisible until PlayCri runs the clip.
        criSpriteAnim.transform.SetParent(BattleUIController.getInstance().transform);
        criSpriteAnim.transform.localPosition = new Vector3(0, 0, 5f);
        criSpriteAnim.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
    }

    public void PlayCri() {
        // Stop comes before Play so a critical that arrives while the flash is still running
        // restarts it from alpha 0.
        criSpriteAnim.Stop();
        criSpriteAnim.Play("anim");
    }

	//超必杀技的准备
	public void PreloadSkill(List<Heros> heroList){
		foreach(Heros hero in heroList){
			if(hero != null){
				PreloadSkill(hero);
			}
		}    
    }

	/// <summary>
	/// Shared helper behind most play methods. With a parent the position is taken as local to it;
	/// without one it is a world position. The scale is reset to 1 because a pooled instance may
	/// still carry a scale from an earlier use. It returns null when the path is empty, otherwise
	/// the instance that PlayEffect will release after time + 0.1 s. A time of -1 leaves the
	/// instance active for the caller to release.
	/// </summary>
	public Transform playEffectByPath(string path,Vector3 pos,float time,Transform t = null,float startDelay=0){
		Transform effect = GetEffect(path);
		if (effect == null)
			return null;

		if(t != null){
			effect.SetParent(t);
			effect.localPosition = pos;
		}else{
			effect.position = pos;
		}

		effect.localScale = new Vector3 (1, 1, 1);
		StartCoroutine(PlayEffect(effect, time, startDelay));

		return effect;
	}

	/// <summary>
	/// Hands the instance to BattleUIController for full-screen display after the delay. Unlike
	/// playEffectByPath there is no null check, so the path must be non-empty.
	/// </summary>
	public void playEffectByPath_FullScreen(string path,float time,float startDelay=0){
		Transform effect = GetEffect(path);
		effect.localScale = new Vector3 (1, 1, 1);
		StartCoroutine(PlayEffect_FullScreen(effect, time, startDelay));
	}
	
	public void playEffectByPath_FullScreen_Bottom(string path,float time,float startDelay=0){
		Transform effect = GetEffect(path);
		effect.localScale = new Vector3 (1, 1, 1);
		StartCoroutine(PlayEffect_FullScreen(effect, time, startDelay, true));
	}


	//根据不同的英雄属性创建不同的超必杀技效果
	//一次把该英雄的所有超必杀效果都创建出来Charge + Attack
	private void PreloadSkill(Heros hero){
		SuperSkillData superSkillData = SuperSkillDefine.GetSuperSkillData((int)hero.teamID);
		if(superSkillData.skillId == 0){
			return;
		}

		string chargeResName = GetSkillResName(superSkillData, AttackEffectStep.CHARGE, hero.element);
		string attackResName = GetSkillResName(superSkillData, AttackEffectStep.ATTACK);

		if(chargeResName.CompareTo(string.Empty) != 0 && !effectDict.ContainsKey(chargeResName)){
			List<Transform> effects = new List<Transform>();
			for(int i=0;i<SUPER_CHARGE_AMOUNT;i++){
				Transform effect = GetRes(chargeResName);
				effect.SetParent(this.sceneController.transform);
				effect.gameObject.SetActive(false);
				effects.Add(effect);
			}
			effectDict.Add(chargeResName, effects);
		}

		if(attackResName.CompareTo(string.Empty) != 0 && !effectDict.ContainsKey(attackResName)){
			List<Transform> effects = new List<Transform>();
			for(int i=0;i<SUPER_ATTACK_AMOUNT;i++){
				//历史遗留问题，先检查Server Data，拿不到再Load Local
				UnityEngine.Object effectPrefab= StageDataLoader.GetInstance().getSuperSKillEffect(attackResName);

				Transform effect=null;
				if (effectPrefab == null) {
					// Fallback when the server data has no prefab. Only the text after the last
					// "/" is kept and used as both the bundle name and the asset name, for example
					// "a/b" gives "b".
					string fileName=superSkillData.effectPrefab;
					int lastIndex = fileName.LastIndexOf("/");
					if(lastIndex != -1){
						fileName = fileName.Substring(lastIndex + 1);	
					}
					effect = AssetBundleController.GetInstance ().GetAsset<GameObject> (fileName, fileName).GetComponent<Transform> ();
				} else {
					// A server-supplied prefab is instantiated directly. The local fallback above
					// uses the object returned by AssetBundleController as it is.
					effect = ((GameObject)Instantiate(effectPrefab)).GetComponent<Transform>();
				}

				effect.SetParent(this.sceneController.transform);
				effect.gameObject.SetActive(false);
				effects.Add(effect);
			}
			effectDict.Add(attackResName, effects);
		}
	}
	//-----------------------Combo Label特效的准备-------------
	private void PreloadCombo()
    {
		//英雄出COMBO的时候出来的英文字
		string comboText = GetResName(AttackEffectStep.COMBOTEXT);
		//出COMBO的时候画面最边缘会出鼠红色的边边
		string comboMark = GetResName(AttackEffectStep.COMBOMARK);

		if(comboText.CompareTo(string.Empty) != 0)
		{
			List<Transform> effects = new List<Transform>();
			for(int i=0;i<COMBO_TEXT_AMOUNT;i++){
				Transform effect = GetRes(comboText);
				effect.SetParent(this.sceneController.transform);
				effect.gameObject.SetActive(false);
				effects.Add(effect);
			}
			effectDict.Add(comboText, effects);
		}

		if(comboMark.CompareTo(string.Empty) != 0)
		{
			List<Transform> effects = new List<Transform>();
			for(int i=0;i<COMBO_MARK_AMOUNT;i++){
				Transform effect = GetRes(comboMark);
				effect.SetParent(this.sceneController.transform);
                // The mark's scale is set from COMBO_TEXT_TIME, which makes it 1.2 × 1.2 in x and
                // y.
                effect.localScale = new Vector3(COMBO_TEXT_TIME, COMBO_TEXT_TIME, 1);
				effect.gameObject.SetActive(false);
				effects.Add(effect);
			}
			effectDict.Add(comboMark, effects);
		}
	}
    //------------------------------------------------------------
    //根据不同属性和不同攻击类型一次创建英雄和里面所有怪物的攻击方式的特效
	private void Preload(bool isHero, Nature.Element element, Coins.AttackType attackType){
		int attackAmount = 0;
		string resName = GetResName(element, attackType, AttackEffectStep.ATTACK);

		switch(attackType){
			case Coins.AttackType.MELEE: attackAmount = 0;
				break;
			case Coins.AttackType.RANGE: attackAmount = RANGE_ATTACK_AMOUNT;
				break;
			case Coins.AttackType.MAGE:  attackAmount = MAGE_ATTACK_AMOUNT;
				break;
		}

		//防止为Monster加载重复的Effect。
			if(resName.CompareTo(string.Empty) != 0){
				List<Transform> effects = null;
				if(!effectDict.ContainsKey(resName)){
					effects = new List<Transform>();
				}else if(isHero){
					effects = effectDict[resName];
				}
				if(effects != null){
					for(int i = 0; i < attackAmount; i++){
						Transform effect = (Transform)GetRes(resName);
						effect.SetParent(this.sceneController.transform);
						effect.gameObject.SetActive(false);
						effects.Add(effect);
					}

					if(!effectDict.ContainsKey(resName)){
						effectDict.Add(resName, effects);
					}
				}
			}
	}

	/// <summary>
	/// Grows the pool for resName until it holds amount instances. A new path gets amount
	/// instances. An existing pool is topped up only by the shortfall: with 2 instances and amount
	/// 5, three are added. When the pool is already at amount or more, nothing happens.
	/// </summary>
	public void Preload(string resName, int amount = 1){
		if(resName.CompareTo(string.Empty) != 0){
			List<Transform> effects = null;
			if(!effectDict.ContainsKey(resName)){
				effects = new List<Transform>();
			}else if(amount > effectDict[resName].Count){
				effects = effectDict[resName];
			}
			if(effects != null){
				amount -= effects.Count;
				for(int i = 0; i < amount; i++){
					Transform effect = GetRes(resName);
					effect.SetParent(this.sceneController.transform);
					effect.gameObject.SetActive(false);
					effects.Add(effect);
				}
				if(!effectDict.ContainsKey(resName)){
					effectDict.Add(resName, effects);
				}
			}
		}
	}

	//Combo头上显示的特效 后来没有调用
	public void PlayComboMark(BattleObject battleObject){
	}

	public void RemoveComboMark(){
	}



	/// <summary>
	/// Centres the combo popup on the coin's face sprite with z forced to 0, plays it for
	/// COMBO_TEXT_TIME and plays the combo sound.
	/// </summary>
	public void PlayComboText(BattleObject battleObject, int combo){
		Vector3 p = battleObject.GetComponent<Coins>().displayController.CoinFaceSprite.transform.position;

		Transform t = GetEffect(AttackEffectStep.COMBOTEXT);
		t.position = new Vector3(p.x, p.y, 0);

		StartCoroutine(PlayEffect(t, COMBO_TEXT_TIME, 0));

		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Utilities/combo_exploded");
	}

	//attack range的普通攻击演出
	public float PlayRangeNormalAttackEffect(Props from, BattleObject to, int isDoubleHit) {
		Vector3 thisPos = from.transform.position;
		Vector3 toPos = to.transform.position;

		Transform effect = GetEffect(from, AttackEffectStep.ATTACK);

		float timeScale = PlayRangeNormalAttackEffect (thisPos, toPos, isDoubleHit, effect);

		return timeScale;
	}


	//attack range的普通攻击演出
	public float PlayRangeNormalAttackEffect(Coins from, BattleObject to, int isDoubleHit, bool isFirstHit) {
		Vector3 thisPos = from.transform.position;
		Vector3 toPos = to.transform.position;

		Transform effect = GetEffect(from, AttackEffectStep.ATTACK);

		float timeScale = PlayRangeNormalAttackEffect (thisPos, toPos, isDoubleHit, effect);

		StartCoroutine (ReportDamage (timeScale, from, to, isDoubleHit, isFirstHit, true));

		StartCoroutine (playLongAttackHit (timeScale, to.transform));

		return timeScale;
	}

	/// <summary>
	/// Flight time grows linearly with distance: at 75 units it is 75 / 150 × 3.3 = 1.65 s. Both
	/// keyframes use z 0, and the curves write the endpoint coordinates into localPosition. The
	/// rotation points the effect along the line from fromPos to toPos.
	/// </summary>
	public float PlayRangeNormalAttackEffect(Vector3 fromPos, Vector3 toPos, int isDoubleHit, Transform attackEffect) {



		attackEffect.position = new Vector3(fromPos.x, fromPos.y, 0);
		attackEffect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Common.getAngle(fromPos, toPos)));

		Animation anim = attackEffect.GetComponent<Animation>();
		// Pooled instances may come without an Animation component, so one is added on first use.
		// Later uses then register a new "anim" clip for the new path.
		if(anim == null){
			anim = attackEffect.gameObject.AddComponent<Animation>();
		}

		AnimationClip clip = new AnimationClip();
		clip.legacy = true;
		
		float time = Vector3.Distance(fromPos,toPos) / 150f * RANGE_ATTACK_TIME;

		AnimationCurve curveX = new AnimationCurve();
		AnimationCurve curveY = new AnimationCurve();
		AnimationCurve curveZ = new AnimationCurve();

		
		
		curveX.AddKey(0f, fromPos.x);
		curveX.AddKey(time, toPos.x);
		curveY.AddKey(0f, fromPos.y);
		curveY.AddKey(time, toPos.y);
		curveZ.AddKey(0f, 0f);
		curveZ.AddKey(time, 0f);
		clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", curveX);
		clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", curveY);
		clip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", curveZ);
		anim.AddClip(clip, "anim");
		anim.Play("anim");
		
		// The effect's lifetime equals the flight time, so it is deactivated about 0.1 s after
		// reaching the target.
		StartCoroutine(PlayEffect(attackEffect, time,0));

		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/far_field_attack");
		return time;
	}

    
	/// <summary>
	/// Props variant: plays the spell at the caster with element-specific and hit sounds. Unlike
	/// the Coins variant it schedules no damage reports.
	/// </summary>
	public float PlayMageNormalAttackEffect(Props from, List<BattleObject> targetList) {
		Transform effect = GetEffect(from, AttackEffectStep.ATTACK);
		effect.position = from.transform.position;
		
		StartCoroutine(PlayEffect(effect, MAGE_ATTACK_TIME, 0));


		// The lower-case element name builds the sound path. For an element with no name the path
		// ends in "magic_attack_".
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/5 Magic Attack/magic_attack_"+GetElementString2(from.element));

		//Magic Attack Sound
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_special_skill_hit_enemy", 1f);

		return MAGE_ATTACK_TIME;
	}



	/// <summary>
	/// Plays the spell at the caster and starts the delayed damage reports. It returns
	/// MAGE_ATTACK_TIME at once, before those reports run.
	/// </summary>
	public float PlayMageNormalAttackEffect(Coins from, List<BattleObject> targetList) {
		Transform effect = GetEffect(from, AttackEffectStep.ATTACK);
		effect.position = from.transform.position;

		StartCoroutine(PlayEffect(effect, MAGE_ATTACK_TIME, 0));


		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/5 Magic Attack/magic_attack_"+GetElementString2(from.element));
		StartCoroutine (mageNormalAttackReportDamage (from, targetList));

		//Magic Attack Sound
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_special_skill_hit_enemy", 1f);

		return MAGE_ATTACK_TIME;
	}

    /// <summary>
    /// Waits 1 s into the spell, then reports damage. A list of two identical entries is a double
    /// hit. If a passive skill has "muiAtkHit" in that case, the target is hit hittimes times 0.1 s
    /// apart, and only the first hit is marked as the first: hittimes 3 gives hits at 1.0, 1.1 and
    /// 1.2 s. Otherwise a double hit reports twice 0.1 s apart, and any other list reports once per
    /// target. Afterwards the current hero's randomAttackList targets are each hit once.
    /// </summary>
    private IEnumerator mageNormalAttackReportDamage(Coins from, List<BattleObject> targetList)
    {

        yield return new WaitForSeconds(1.0f);

        bool isDoubleHit = (targetList.Count == 2 && targetList[0] == targetList[1]);
        bool moreThanDoubleHit = false;

        foreach (PassiveSkills skill in from.passiveList)
        {
            Dictionary<string, object> skillParam = (Dictionary<string, object>)(skill.param);
            if (skillParam.ContainsKey("muiAtkHit"))
            {
                Dictionary<string, object> pSkill = (Dictionary<string, object>)skillParam["muiAtkHit"];
                // hittimes defaults to 0 when the key is missing. In that case the loop below
                // reports nothing, and because moreThanDoubleHit is true the plain double-hit
                // branch is skipped as well.
                int hittimes = Parser.JsonParse<int>(pSkill.ContainsKey("hittimes") ? pSkill["hittimes"] : 0);

                if (isDoubleHit)
                {
                    moreThanDoubleHit = true;

                    for (int i = 0; i < hittimes; i++)
                    {
                        if (i == 0)
                        {
                            ReportDamage(from, targetList[1], hittimes, true, true);
                        }
                        else
                        {
                            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_special_skill_hit_enemy", 0.1f);
                            yield return new WaitForSeconds(0.1f);
                            ReportDamage(from, targetList[1], hittimes, false, true);
                        }
                    }
                }
                else
                {
                    moreThanDoubleHit = false;
                }
            }
        }

        if (!moreThanDoubleHit)
        {
            if (isDoubleHit)
            {
                ReportDamage(from, targetList[0], 2, true, true);
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_special_skill_hit_enemy", 0.1f);
                yield return new WaitForSeconds(0.1f);
                ReportDamage(from, targetList[1], 2, false, true);
            }
            else
            {
                for (int i = 0; i < targetList.Count; i++)
                {
                    ReportDamage(from, targetList[i], 1, false, true);
                }
            }
        }

        if (from.battleObjectType == BattleObject.BattleObjectType.HERO)
        {
            Heros hero = (Heros)from;
            // Random follow-up attacks fire only for the hero whose teamID matches the scene's
            // current hero. The 0.4 s wait lets the weakness effect start before those hits are
            // reported.
            if(hero.teamID == TempSceneController.GetInstance().currentHeroID){
                if (hero.randomAttackList.Count > 0)
                {
                    playHeroRandomAttackEffect(hero);
                    yield return new WaitForSeconds(0.4f);
                    for (int i = 0; i < hero.randomAttackList.Count; i++)
                    {
                        from.weinrandatk = true;
                        ReportDamage(from, hero.randomAttackList[i], 2, false, true);
                    }
                }
            }
        }
    }

	/// <summary>
	/// The int named isDoubleHit carries the hit count (1, 2 or hittimes) through to
	/// ReportDoDamageOn.
	/// </summary>
	private void ReportDamage(Coins from, BattleObject to, int isDoubleHit, bool isFirstHit, bool checkHyperAttackSkill=false){
		from.ReportDoDamageOn(to, from, isDoubleHit, isFirstHit, checkHyperAttackSkill);
	}

	/// <summary>
	/// Delays a damage report by the given time, so that range projectiles report on arrival.
	/// </summary>
	private IEnumerator ReportDamage(float time, Coins from, BattleObject to, int isDoubleHit, bool isFirstHit, bool checkHyperAttackSkill=false) {
		yield return new WaitForSeconds(time);
		ReportDamage (from, to, isDoubleHit, isFirstHit, checkHyperAttackSkill);
	}

	/// <summary>
	/// Shows the rating text one unit below the coin, keeping the coin's z, for PERFECT_TEXT_TIME.
	/// </summary>
	public void playPerfectEffect(Coins coin, AttackEffectStep step){
		Transform t = GetEffect(step);
		t.position = new Vector3(coin.transform.position.x, coin.transform.position.y-1, coin.transform.position.z);

		StartCoroutine(PlayEffect(t, PERFECT_TEXT_TIME, 0));
	}

	//播放一次特效后SetActive(false).SetParent  传入的effectTime为-1则不进行Destroy
	private IEnumerator PlayEffect(Transform effect, float effectTime = 4, float startDelay = 0){
		if (startDelay > 0)
		{
			yield return new WaitForSeconds(startDelay);
		}
		effect.gameObject.SetActive(true);
		yield return new WaitForSeconds(effectTime + 0.1f);

		if(effectTime != -1){
			effect.gameObject.SetActive(false);
			effect.transform.SetParent(transform);
		}
	}

	/// <summary>
	/// Same lifetime rules as PlayEffect, but display is handed to BattleUIController. bottom
	/// selects its bottom-anchored variant.
	/// </summary>
	private IEnumerator PlayEffect_FullScreen(Transform effect, float effectTime = 4, float startDelay = 0,bool bottom=false) {
		if (startDelay > 0)
		{
			yield return new WaitForSeconds(startDelay);
		}

		if(bottom){
			BattleUIController.getInstance().playFullScreenEffect(effect,true);
		}else{
			BattleUIController.getInstance().playFullScreenEffect(effect);
		}

		yield return new WaitForSeconds(effectTime + 0.1f);
		
		if(effectTime != -1){
			effect.gameObject.SetActive(false);
			effect.transform.SetParent(transform);
		}
	}

	/// <summary>
	/// Returns an inactive instance for the path, creating the pool if needed. The scan starts at
	/// index 1. When nothing is free, it clones entry 0, or loads from resources if the pool is
	/// empty; the new instance is appended and returned inactive under the scene controller. The
	/// very first instance of an empty pool becomes entry 0 and is handed out once. An empty path
	/// returns null.
	/// </summary>
	public Transform GetEffect(string resName){
		if (resName.CompareTo (string.Empty) == 0) {
			return null;
		}

		List<Transform> effects = null;
		if(effectDict.ContainsKey(resName)){
			effects = effectDict[resName];
		}else{
			effects = new List<Transform>();
			effectDict.Add(resName, effects);
		}

		//不使用effects[0]  先找有效的，没有有效的再用effects[0]
		Transform effect = null;
		for(int i = 1; i < effects.Count; i++){
			if(!effects[i].gameObject.activeSelf){
				effect = effects[i];
				break;
			}
		}
		if(effect == null){
			if (effects != null && effects.Count > 0) {
				effect = ((Transform)Instantiate (effects [0]));
			} else {
				effect = GetRes(resName);
			}
			effect.gameObject.SetActive(false);
			effect.SetParent(this.sceneController.transform);
			effects.Add(effect);
		}
		return effect;
	}

	/// <summary>
	/// Same pooling as GetEffect(string), keyed by the Props' element and attack type. A new
	/// instance comes from GetRes, which clones entry 0 when the pool already has one.
	/// </summary>
	private Transform GetEffect(Props coin, AttackEffectStep step){
		List<Transform> effects = null;
		string resName = GetResName(coin, step);
		if(effectDict.ContainsKey(resName))
        {
			effects = effectDict[resName];
		}else{
			effects = new List<Transform>();
			effectDict.Add(resName, effects);
		}
		
		//不使用effects[0]  先找有效的，没有有效的再用effects[0]
		Transform effect = null;
		for(int i = 1; i < effects.Count; i++)
        {
			if(!effects[i].gameObject.activeSelf)
            {
				effect = effects[i];
				break;
			}
		}
		if(effect == null)
        {

			effect = GetRes(GetResName(coin.element, coin.attackType, step));
			effect.gameObject.SetActive(false);
			effect.SetParent(this.sceneController.transform);
			effects.Add(effect);
		}
		return effect;
	}

	/// <summary>
	/// Coins counterpart of the Props overload, with identical lookup and growth.
	/// </summary>
	private Transform GetEffect(Coins coin, AttackEffectStep step){
		List<Transform> effects = null;
		string resName = GetResName(coin, step);
		if(effectDict.ContainsKey(resName)){
			effects = effectDict[resName];
		}else{
			effects = new List<Transform>();
			effectDict.Add(resName, effects);
		}

		//不使用effects[0]  先找有效的，没有有效的再用effects[0]
		Transform effect = null;
		for(int i = 1; i < effects.Count; i++){
			if(!effects[i].gameObject.activeSelf){
				effect = effects[i];
				break;
			}
		}
		if(effect == null){

			effect = GetRes(GetResName(coin.element, coin.attackType, step));
			effect.gameObject.SetActive(false);
			effect.SetParent(this.sceneController.transform);
			effects.Add(effect);
		}
		return effect;
	}

	/// <summary>
	/// Fixed-step variant. Any DAMAGE instance created here also gets DamageText.Setup, so a pool
	/// grown during play matches the preloaded one.
	/// </summary>
	private Transform GetEffect(AttackEffectStep step){
		List<Transform> effects = null;
		string resName = GetResName(step);
		if(effectDict.ContainsKey(resName)){
			effects = effectDict[GetResName(step)];
		}else{
			effects = new List<Transform>();
			effectDict.Add(resName, effects);
		}
		
		//不使用effects[0]  先找有效的，没有有效的再用effects[0]
		Transform effect = null;
		for(int i = 1; i < effects.Count; i++){
			if(!effects[i].gameObject.activeSelf){
				effect = effects[i];
				break;
			}
		}
		if(effect == null){
			effect = GetRes(GetResName(step));
			effect.gameObject.SetActive(false);
			effect.SetParent(this.sceneController.transform);
			effects.Add(effect);
			if(step == AttackEffectStep.DAMAGE){
				effect.GetComponent<DamageText>().Setup();
			}
		}
		return effect;
	}

    private string GetResName(Coins coin, AttackEffectStep step){
        return GetResName(coin.element, coin.attackType, step);
    }
    private string GetResName(Props coin, AttackEffectStep step)
    {
        return GetResName(coin.element, coin.attackType, step);
    }


	//取得技能释放时的特效名字
	public string GetSkillResName(SuperSkillData superSkillData, AttackEffectStep step, Nature.Element element = Nature.Element.NO){
		switch(step){
			case AttackEffectStep.CHARGE: return SUPER_CHARGE + GetElementString(element);
			case AttackEffectStep.ATTACK: return superSkillData.effectPrefab == null ? string.Empty : SUPER_ATTACK+(superSkillData.effectPrefab.CompareTo(string.Empty)==0? "skillLightCircle_M":superSkillData.effectPrefab);

		}
		return string.Empty;
	}


	private string GetResName(AttackEffectStep attackEffectStep){
		switch(attackEffectStep){
		//Damage Display
		case AttackEffectStep.DAMAGE: return DAMAGE;
		case AttackEffectStep.COMBOTEXT: return COMBO_TEXT;
		case AttackEffectStep.COMBOMARK: return COMBO_MARK;

		case AttackEffectStep.PERFECT: return PERFECT_TEXT;
		case AttackEffectStep.GREAT: return GREAT_TEXT;
		case AttackEffectStep.GOOD: return GOOD_TEXT;
		}

		return string.Empty;
	}

	/// <summary>
	/// Only RANGE and MAGE attacks have a path: the base path plus the element, for example WATER
	/// range gives ".../LongAttackWater". Every other combination returns an empty string.
	/// </summary>
	private string GetResName(Nature.Element element, Coins.AttackType attackType, AttackEffectStep step, int item = 0, bool isKey = false){
		switch(attackType){
			//Melee是使用Animation的。不需要预加载Effect
			case Coins.AttackType.MELEE: switch(step){
				case AttackEffectStep.ATTACK: return string.Empty;
			}
				break;
			case Coins.AttackType.RANGE: switch(step){
				case AttackEffectStep.ATTACK: return RANGE_ATTACK + GetElementString(element);
			}
				break;
			case Coins.AttackType.MAGE: switch(step){
				case AttackEffectStep.ATTACK: return MAGE_ATTACK + GetElementString(element);
			}
				break;
		}
		return string.Empty;
	}

	/// <summary>
	/// When the path already has a pool, the new instance is cloned from entry 0, so a configured
	/// instance is copied rather than the raw prefab. Otherwise the prefab is loaded through
	/// Common.GetResources and instantiated. It returns null when nothing loads, and the instance
	/// comes back active unless the source was inactive.
	/// </summary>
	private Transform GetRes(string path){
		if (effectDict.ContainsKey (path) && effectDict[path].Count>0) {
			Transform pool = ((Transform)Instantiate (effectDict[path][0]));
			return pool;
		}
		Transform effect = Common.GetResources (path);
		if (effect == null) {
			return null;
		}
		Transform effect1 = Instantiate(effect);
		return effect1;
	}

	//英文词头char大写，用于路径地址
	public static string GetElementString(Nature.Element element){
		switch(element){
		case Nature.Element.DARK: return "Dark";
		case Nature.Element.LIGHT: return "Light";
		case Nature.Element.FIRE: return "Fire";
		case Nature.Element.WATER: return "Water";
		case Nature.Element.WOOD: return "Wood";
		}
		return string.Empty;
	}

	//英文词头char小写，用于声音地址
	public static string GetElementString2(Nature.Element element){
		switch(element){
		case Nature.Element.DARK: return "dark";
		case Nature.Element.LIGHT: return "light";
		case Nature.Element.FIRE: return "fire";
		case Nature.Element.WATER: return "water";
		case Nature.Element.WOOD: return "wood";
		}
		return string.Empty;
	}

	//-------------------------------------------------
	//-------------------事件相关-----------------------
    public void PlayEffect(string effectKey, float effectTime, Vector3 effectPos) {
            PlayEffect(effectKey, effectTime, effectPos, Quaternion.Euler(0, 0, 0));
	}

    /// <summary>
    /// Sets local position and rotation without reparenting. The coordinates are therefore relative
    /// to whatever parent the pooled instance has: the scene controller when newly created, this
    /// controller after an earlier release.
    /// </summary>
    public void PlayEffect(string effectKey, float effectTime, Vector3 effectPos, Quaternion angle) {
        Transform effect = GetEffect(effectKey);
        effect.localPosition = effectPos;
        effect.localRotation = angle;
        StartCoroutine(PlayEffect(effect, effectTime, 0));
    }

    /// <summary>
    /// Attaches a pooled effect to the parent at its origin. For the stopped, dark-stopped,
    /// light-stopped and fire statuses, coin must be non-null because its cSize sets the scale,
    /// with 0 treated as 1. Fire scales the whole effect by 0.7 × size (size 2 gives 1.4). The
    /// stopped variants scale only the "vineObj" child. All other keys reset the scale to 1.
    /// </summary>
    public Transform PlayEffect(string effectKey, float effectTime, Transform parent, Coins coin=null){
		if (effectKey == string.Empty) {
			return null;
		}
		Transform effect = GetEffect (effectKey);
		effect.SetParent(parent);
		effect.localPosition = new Vector3(0, 0, 0);

		if (effectKey == _STATUS_STOPPED||effectKey == _STATUS_STOPPED_DARK||effectKey == _STATUS_STOPPED_LIGHT || effectKey == _STATUS_FIRE) {
			float theSize=((float)coin.cSize);
			if(theSize==0){
				theSize=1;
			}
			if(effectKey==_STATUS_FIRE){
				effect.localScale=new Vector3 (theSize*0.7f, theSize*0.7f, 1);
			}else{
				effect.FindChild("vineObj").localScale=new Vector3 (theSize, theSize, 1);
			}

		} else {
			effect.localScale=new Vector3 (1, 1, 1);
		}

		StartCoroutine(PlayEffect(effect, effectTime,0));
		return effect;
	}

    /// <summary>
    /// Maps a status to its effect and sound. effectTime starts at -1, so most status effects stay
    /// attached until RemoveStatusEffect. AttackTypeDamageDown alone runs for 2 s and reads the
    /// element argument as a Coins.AttackType. Marking and MissAttack leave the key empty, so
    /// nothing plays and null is returned.
    /// </summary>
    public Transform PlayStatusEffect(CoinsStatus.status status, Coins coin, Nature.Element element=0){
		string effectKey = string.Empty;
		float effectTime = -1;
		switch(status){
		case CoinsStatus.status.Posion: effectKey = _STATUS_POSION; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/Poison"); break;
		case CoinsStatus.status.Stunned: effectKey = _STATUS_STUNNED; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/status_dizzy"); break;
		case CoinsStatus.status.Stopped: effectKey = _STATUS_STOPPED; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/root"); break;
		case CoinsStatus.status.AtkUp: effectKey = _STATUS_ATKUP; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_powerup"); break;
		case CoinsStatus.status.AtkDown: effectKey = _STATUS_ATKDOWN; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_down"); break;
		case CoinsStatus.status.DefUp: effectKey = _STATUS_DEFUP; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_up"); break;
		case CoinsStatus.status.DefDown: effectKey = _STATUS_DEFDOWN; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/sheild_break"); break;
		case CoinsStatus.status.FlowerPowder: effectKey = _STATUS_FLOWERPOWDER; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/flower_pollen_stepped_on"); break;
		case CoinsStatus.status.Bug: effectKey = _STATUS_BUG; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/move_bugg_chi"); break;
		case CoinsStatus.status.ElementDamageDown: 
			switch(element){
			case Nature.Element.WATER: 
				effectKey = _STATUS_ELEMENTDAMAGEDOWN_WATER;
				break;
			case Nature.Element.FIRE: 
				effectKey = _STATUS_ELEMENTDAMAGEDOWN_FIRE;
				break;
			case Nature.Element.WOOD: 
				effectKey = _STATUS_ELEMENTDAMAGEDOWN_WOOD;
				break;
			case Nature.Element.LIGHT: 
				effectKey = _STATUS_ELEMENTDAMAGEDOWN_LIGHT;
				break;
			case Nature.Element.DARK: 
				effectKey = _STATUS_ELEMENTDAMAGEDOWN_DARK;
				break;
			case Nature.Element.NO: 
				effectKey = _STATUS_ELEMENTDAMAGEDOWN_ALL;
				break;
			}
			AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/hf_spskill_2096");
			break;
		// Uses the same element keys as ElementDamageDown.
		case CoinsStatus.status.ElementNoDamage:
			switch(element){
			case Nature.Element.WATER: effectKey = _STATUS_ELEMENTDAMAGEDOWN_WATER;break;
			case Nature.Element.FIRE: effectKey = _STATUS_ELEMENTDAMAGEDOWN_FIRE;break;
			case Nature.Element.WOOD: effectKey = _STATUS_ELEMENTDAMAGEDOWN_WOOD;break;
			case Nature.Element.LIGHT: effectKey = _STATUS_ELEMENTDAMAGEDOWN_LIGHT;break;
			case Nature.Element.DARK: effectKey = _STATUS_ELEMENTDAMAGEDOWN_DARK;break;
		    case Nature.Element.NO: effectKey = _STATUS_ELEMENTDAMAGEDOWN_ALL; break;
			}
			AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/hf_spskill_2096");
			break;
		case CoinsStatus.status.Stopped_Dark: effectKey = _STATUS_STOPPED_DARK; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/dark_stop"); break;
		case CoinsStatus.status.Stopped_Light: effectKey = _STATUS_STOPPED_LIGHT; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/light_stop"); break;
		case CoinsStatus.status.Frozen: effectKey = _STATUS_FROZEN;AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/status_frozen_in"); break;
		case CoinsStatus.status.Fire: effectKey = _STATUS_FIRE; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/status_burn"); break;
		case CoinsStatus.status.RaceDamageDown: effectKey = _STATUS_FIRE; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/hf_spskill_2096"); break;
		case CoinsStatus.status.AttackTypeDamageDown:
			// The element parameter is cast to an attack type here. Callers pass the attack type
			// through the element argument, and the default 0 selects whichever AttackType has the
			// value 0.
			switch((Coins.AttackType)element){
			case Coins.AttackType.MELEE: effectKey = _STATUS_DAMAGEDOWN_MELEE;break;
			case Coins.AttackType.RANGE: effectKey = _STATUS_DAMAGEDOWN_RANGE;break;
			case Coins.AttackType.MAGE : effectKey = _STATUS_DAMAGEDOWN_MAGE;break;
			}
			effectTime = 2;
			AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/hf_spskill_2096");
			break;
		case CoinsStatus.status.CriUp: effectKey = _STATUS_CRIUP; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_powerup"); break;
		case CoinsStatus.status.Bleeding: effectKey = _STATUS_BLEED; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/character_status_bleed"); break;
		case CoinsStatus.status.Marking: break;
		case CoinsStatus.status.Confusion: effectKey = _STATUS_STUNNED; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/status_dizzy"); break;
		case CoinsStatus.status.MissAttack: break;
		case CoinsStatus.status.SkipSkill: effectKey = _STATUS_STOPPED; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/root"); break;
		case CoinsStatus.status.HealSuckDown: effectKey = _STATUS_BLEED; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/root"); break;
		case CoinsStatus.status.Taunt: effectKey = _STATUS_FIRE; AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/root"); break;
		}
		return PlayEffect(effectKey, effectTime, coin.transform, coin);
	}

	/// <summary>
	/// Like most helpers below, this places the effect at a world position for 2 s and plays its
	/// own sound; the caller does nothing else.
	/// </summary>
	public void playGuardEffect(Vector3 pos){
		playEffectByPath (GUARD_EFFECT, pos, 2f);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/fx_guard");
    }

	public void playHealEffect(Vector3 pos){
		playEffectByPath (HEAL_EFFECT, pos, 2f);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_healing");
    }

	public void playLavaEffect(Vector3 pos){
		playEffectByPath (BURN_EFFECT, pos, 2f);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/status_burn");
    }

	public void playClearFlowerEffect(Vector3 pos){
		playEffectByPath (CLEARFLOWER_EFFECT, pos, 2f);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_healing");
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/dash_absorb");
    }

	public void playReviveEffect(Vector3 pos){
		playEffectByPath (REVIVE_EFFECT, pos, 2f);
	}

	public void playCallMonsterEffect(Vector3 pos){
		playEffectByPath(CALL_MONSTER_EFFECT,pos, 2f);
	}

	public void playClearFireStatus(Vector3 pos){
		playEffectByPath (CLEARFIRE_EFFECT, pos, 2f);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_healing");
    }

    public void playInFlowerCircleEffect(Vector3 pos){
		playEffectByPath (INFLOWERCIRCLE_EFFECT, pos, 2f);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/flower_pollen_stepped_on");
    }

	public void playInAtkCircleEffect(Vector3 pos){
		playEffectByPath (INATKCIRCLE_EFFECT, pos, 2f);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_powerup");
    }

    public void playDebugEffect(Vector3 pos){
		playEffectByPath (DEBUG_EFFECT, pos, 2f);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_healing");
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/dash_absorb");
    }

	/// <summary>
	/// When global special effects are turned off, the "fire" and "GlowWhite" children of this
	/// double-hit instance are hidden. It plays 5 units toward the camera (z -5) on t.
	/// </summary>
	public void playDoubleHitEffect(Transform t){
        if (!getEnableEffect())
        {
            Transform effect = playEffectByPath(_DOUBLE_HIT, new Vector3(0, 0, -5f), 2f, t);
            effect.gameObject.transform.FindChild("fire").gameObject.SetActive(false);
            effect.gameObject.transform.FindChild("GlowWhite").gameObject.SetActive(false);
        }
        else {
            playEffectByPath(_DOUBLE_HIT, new Vector3(0, 0, -5f), 2f, t);
        }
		AudioController.Play ("Sounds/SFX Master/ogg/GamePlay/Status/double_hit_buff");
	}

	public void playTrupleHitEffect(Transform t){
		playEffectByPath(_TRIPLE_HIT, new Vector3(0, 0, -5f), 2f, t);
		AudioController.Play ("Sounds/SFX Master/ogg/GamePlay/Status/double_hit_buff");
	}

	public void playQuadraHitEffect(Transform t){
		playEffectByPath(_QUADRA_HIT, new Vector3(0, 0, -5f), 2f, t);
		AudioController.Play ("Sounds/SFX Master/ogg/GamePlay/Status/double_hit_buff");
	}

	public void playPentaHitEffect(Transform t){
		playEffectByPath(_PENTA_HIT, new Vector3(0, 0, -5f), 2f, t);
		AudioController.Play ("Sounds/SFX Master/ogg/GamePlay/Status/double_hit_buff");
	}

    /// <summary>
    /// Starts a coroutine so the text and sound can be delayed by delay seconds.
    /// </summary>
    public void playMoveAgainTextEffect(Transform t,float delay=0) {
		StartCoroutine (_playMoveAgainTextEffect (t,delay));
    }

	private IEnumerator _playMoveAgainTextEffect(Transform t,float delay=0){
	    yield return new WaitForSeconds(delay);

		AudioController.Play ("Sounds/SFX Master/ogg/GamePlay/Characters/move_again_energy_ball_eat");
		playEffectByPath(_MOVE_AGAIN, new Vector3(0f, 0f, 0f), 2f,t);
	}

	/// <summary>
	/// Releases an effect that was kept active, for example a status effect with time -1: it is
	/// deactivated and reparented here, which returns it to its pool. Null is ignored.
	/// </summary>
	public void RemoveStatusEffect(Transform effect){
		if(effect != null){
			effect.gameObject.SetActive(false);
			effect.SetParent(transform);
		}
	}

    public void playTeleportEffect(Vector2 pos) {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/tp");
        playEffectByPath(TELE_EFFECT, pos, 2f);
    }

    public void playPullEffect(Vector2 pos) {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/dash_absorb");
		playEffectByPath(PULL_EFFECT, pos, 2f);
    }

	public void playSixpullEffect(Vector2 pos) {
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/dash_absorb");
		playEffectByPath(SixPuLL_EFFECT, pos, 2f);
	}

    public void playPushEffect(Vector2 pos)
    {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/dash_absorb_blow");
        playEffectByPath(PUSH_EFFECT, pos, 2f);
    }

    public void playFleeEffect(Vector2 pos)
    {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/tp");
        playEffectByPath(FLEE_EFFECT, pos, 2f);
    }

    public void playThurderEffect(Coins coin) {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Obstacle/lightingwood");
        playEffectByPath(THURDER_EFFECT, new Vector3(0, 0, 0), 1.5f, coin.transform);
    }

	public void playFrozenDisappearEffect(Transform tran){
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/status_frozen_break");
		playEffectByPath(FROZEN_DISAPPEAR_EFFECT, new Vector3(0, 0, 0), 1.5f, tran);
	}

	public void playSuckHpEffect(Coins from, Coins to, float hp) {
		StartCoroutine(_playSuckHpEffect (from, to, hp));
	}

	/// <summary>
	/// Sends a blood trail from the attacker to the healed coin. The trail is parented to the
	/// healed coin and starts at the offset between them raised by 1. Halfway, x is halved and y is
	/// the offset +4, which makes an arc; it ends at local (0, 1, 0). The duration is 0.12 × the
	/// distance to the start point: an offset of (3, 3) gives start (3, 4), distance 5, 0.6 s. When
	/// it ends the trail is deactivated but not reparented.
	/// </summary>
	private IEnumerator _playSuckHpEffect(Coins from, Coins to, float hp) {
		Transform effect = GetEffect (SUCK_HP_EFFECT);
        effect.SetParent (to.transform);
        Animation anim = effect.GetComponent<Animation>();
		if(anim == null){
			anim = effect.gameObject.AddComponent<Animation>();
		}

        AnimationCurve curveX = new AnimationCurve();
        AnimationCurve curveY = new AnimationCurve();
        AnimationCurve curveZ = new AnimationCurve();

        Vector3 fromPos = from.transform.position - to.transform.position;

        float startFromX = fromPos.x;
        float startFromY = fromPos.y + 1;
        float startFromZ = fromPos.z;

        float startFromX2 = startFromX * 0.5f;
        float startFromY2 = fromPos.y + 4;
        float startFromZ2 = startFromZ * 0.5f;

        float startToX = 0;
        float startToY = 1;
        float startToZ = 0;

		float animTime = Vector2.Distance(new Vector2(0,0),new Vector2(startFromX,startFromY)) * 0.12f;

        curveX.AddKey(0, startFromX);
        curveY.AddKey(0, startFromY);
        curveZ.AddKey(0, startFromZ);

        curveX.AddKey(animTime * 0.5f, startFromX2);
        curveY.AddKey(animTime * 0.5f, startFromY2);
        curveZ.AddKey(animTime * 0.5f, startFromZ2);
        
        curveX.AddKey(animTime, startToX);
        curveY.AddKey(animTime, startToY);
        curveZ.AddKey(animTime, startToZ);

        AnimationClip animationClip = new AnimationClip();
        animationClip.legacy = true;
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", curveX);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", curveY);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", curveZ);
        anim.AddClip(animationClip, "anim");

        effect.gameObject.SetActive(true);
        anim.Play("anim");

		AudioController.Play ("Sounds/SFX Master/ogg/GamePlay/Utilities/character_blood_absorb_from_enemy",animTime);

		yield return new WaitForSeconds(animTime+0.01f);

		effect.gameObject.SetActive (false);

        // Each status may change the heal amount, and each receives the previous status's result,
        // so the list order decides the final value passed to Heal.
        for (int i = 0; i < to.statusList.Count; i++)
        {
            hp = to.statusList[i].OnBeforeHeal(hp);
        }

		to.Heal (hp,true);
	}

	//Miss播放在BO身上
	public void playMissEffect(Transform target, float startDelay=0){
		playEffectByPath (MISS_EFFECT, new Vector3(0, 0, 0), 1.5f, target, startDelay);
	}

	//miss反转后的播放
	public void playMissReturn(Transform target, float startDelay=0){
		playEffectByPath (MISS_RETURN_EFFECT, new Vector3 (0, 0, 0), 1.5f, target, startDelay);
	}


	//为Star Chip预加载特效
	//resPath –> EffectsFX/Prefabs/BattleStatus/...
	public Transform preload(string resPath){
		if (effectDict.ContainsKey (resPath)) {
			return null;
		}
		List<Transform> effects = new List<Transform> ();
		Transform effect = GetRes (resPath);
		effect.SetParent (sceneController.transform);
		effect.gameObject.SetActive (false);
		effects.Add (effect);
		effectDict.Add (resPath, effects);
		return effect;
	}



    /// <summary>
    /// Pulls a pooled heal number, starts its 3 s lifetime and then attaches it to the battle
    /// object. The text shows the value truncated toward zero, so 12.7 displays as 12.
    /// </summary>
    public void playHealText(BattleObject battleObject,float value) {
        Transform t = GetEffect(HEAL_TEXT);
        StartCoroutine(PlayEffect(t, 3));
        t.SetParent(battleObject.transform);
        t.localPosition = new Vector3(0,0, 0);
		t.localScale = new Vector3 (1, 1, 1);
        t.GetComponent<tk2dTextMesh>().text = (int)value + string.Empty;
    }

    public void playPropsBugDamageCircleEffect(Vector3 pos) {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/5fanSkill_type3_2/fan_skill_dark_type03");
        playEffectByPath(AttackEffectController.PROPS_BUG_DAMAGE_CIRCLE_DISAPPEAR_EFFECT, pos, 2f);
    }

	/// <summary>
	/// Element-specific charge effect parented to t with a matching sound. It uses the same path as
	/// the charge pool filled by PreloadSkill.
	/// </summary>
	public void playChargeEffect(Nature.Element element, Vector3 pos,Transform t){
        playEffectByPath(AttackEffectController.SUPER_CHARGE + GetElementString(element), pos, 2f,t);

        switch (element) {
            case Nature.Element.WATER: 
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_water");
                break;
            case Nature.Element.FIRE: 
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_fire_v02");
                break;
            case Nature.Element.WOOD: 
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_wood_v02");
                break;
            case Nature.Element.LIGHT: 
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_light");
                break;
            case Nature.Element.DARK: 
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_dark");
                break;
        }
	}

	public void playJumpEffect(Vector3 pos){
		playEffectByPath (JUMP_EFFECT, pos, 3f);
	}

	public void playBossHeal(Vector3 pos){
		playEffectByPath (BOSS_HEAL, pos, 2f);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Boss Carol Skills/boss_skill_carol_heal");
    }

	public void playBossAttackCircleEffect(Nature.Element element, Vector3 pos){
		playEffectByPath (BOSS_ATTACK_CIRCLE_EFFECT + GetElementString (element), pos, 2f);

        switch (element)
        {
            case Nature.Element.WATER:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/fan_skill_water_type01_m");
                break;
            case Nature.Element.FIRE:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/5fans_fire_skill_type01");
                break;
            case Nature.Element.WOOD:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/fan_skill_wood_type01_m");
                break;
            case Nature.Element.LIGHT:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/5fans_light_skill_type01");
                break;
            case Nature.Element.DARK:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/5fans_dark_skill_type01");
                break;
        }
    }

    public void playBossAttackCircleEffect_L(Nature.Element element, Vector3 pos,Transform parent=null)
    {
        playEffectByPath(BOSS_ATTACK_CIRCLE_L_EFFECT + GetElementString(element), pos, 2f, parent);

        switch (element)
        {
            case Nature.Element.WATER:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/fan_skill_water_type01_m");
                break;
            case Nature.Element.FIRE:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/5fans_fire_skill_type01");
                break;
            case Nature.Element.WOOD:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/fan_skill_wood_type01_m");
                break;
            case Nature.Element.LIGHT:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/5fans_light_skill_type01");
                break;
            case Nature.Element.DARK:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/5fans_dark_skill_type01");
                break;
        }
    }

	public void playBossAttackEffect(Nature.Element element, Vector3 pos,Transform t){
		playEffectByPath (BOSS_ATTACK_EFFECT + GetElementString (element), pos, 2f,t);

        switch (element)
        {
            case Nature.Element.WATER:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/5fanSkill_type3_2/fan_skill_water_type03");
                break;
            case Nature.Element.FIRE:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/5fanSkill_type3_2/fan_skill_fire_type03");
                break;
            case Nature.Element.WOOD:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/5fanSkill_type3_2/fan_skill_wood_type03");
                break;
            case Nature.Element.LIGHT:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/5fanSkill_type3_2/fan_skill_light_type03");
                break;
            case Nature.Element.DARK:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/5fanSkill_type3_2/fan_skill_dark_type03");
                break;
        }
    }

	/// <summary>
	/// Duration -1: the rush effect stays active, and the caller must release it with
	/// RemoveStatusEffect or by deactivating it.
	/// </summary>
	public Transform playBossRush(Nature.Element element, Vector3 pos,Transform t){
		return playEffectByPath (BOSS_ATTACK_RUSH_EFFECT + GetElementString (element), pos, -1,t);
	}

	public Transform playBossRushPoison(Vector3 pos,Transform t){
		return playEffectByPath (BOSS_ATTACK_RUSH_POISON_EFFECT, pos, -1,t);
	}

    public void playBossPullFrozen(Vector3 pos) {
        playEffectByPath(BOSS_ATTACK_PULL_FROZEN_EFFECT, pos, 2f);
    }

	public void playBossAttackCirclePoison(Vector3 pos){
		playEffectByPath (BOSS_ATTACK_CIRCLE_POISON_EFFECT, pos, 2f);
	}

	public void playBossSkipActionEffect(Vector3 pos,Transform t){
		playEffectByPath (BOSS_ATTACK_SPIK_ACTION_EFFECT, pos, 2f,t);
	}

	public void playBossClearSpEffect(Vector3 pos,Transform t){
		playEffectByPath (BOSS_ATTACK_CLEAR_SP_EFFECT, pos, 2f,t);
	}

	/// <summary>
	/// Plays the element's full-screen boss attack for 3 s through BattleUIController, with the
	/// same element sounds as the circle attack.
	/// </summary>
	public void playBossFullScreenEffect(Nature.Element element){

		playEffectByPath_FullScreen(BOSS_ATTACK_FULL_SCREEN_EFFECT + GetElementString (element),3,0);
        switch (element)
        {
            case Nature.Element.WATER:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/fan_skill_water_type01_m");
                break;
            case Nature.Element.FIRE:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/5fans_fire_skill_type01");
                break;
            case Nature.Element.WOOD:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/fan_skill_wood_type01_m");
                break;
            case Nature.Element.LIGHT:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/5fans_light_skill_type01");
                break;
            case Nature.Element.DARK:
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Fan Skills/5fans_dark_skill_type01");
                break;
        }
        
	}


    public void playCircleClearEffect(Vector3 pos) {
        playEffectByPath(CIRCLE_CLEAR_EFFECT, pos, 2f);
        AudioController.Play("Sounds/SFX Master/ogg/UI/Fuse/fuse_success");
    }

    /// <summary>
    /// Levels 1 to 4 pick the chain text. Any other level leaves the path empty, and
    /// playEffectByPath then returns null without playing.
    /// </summary>
    public Transform playChainEffect(int lv, Vector3 pos,bool final){
		string url = string.Empty;

		if (lv == 1)
			url = CHAIN_LV1_EFFECT;
		if (lv == 2)
			url = CHAIN_LV2_EFFECT;
		if (lv == 3)
			url = CHAIN_LV3_EFFECT;
		if (lv == 4)
			url = CHAIN_LV4_EFFECT;

		return playEffectByPath (url, pos, 2f);
	}

	/// <summary>
	/// Stays active (time -1) until the caller releases it.
	/// </summary>
	public Transform playFlickStartEffect(Vector3 pos){
		return playEffectByPath (FLICK_START_EFFECT, pos, -1f);
	}

    //-------Hyper-------
    public void playHeroHyperDamageEffect(Coins from)
    {
        playEffectByPath(_HYPER_DAMAGE_EFFECT + "water", new Vector3(0,0,0), 2f, from.tempAttackAnimator.CoinSprite.transform);
    }

    /// <summary>
    /// cSize 0, 1 and 2 select the S, M and L variants; any other size appends nothing. The effect
    /// sits 0.5 below the sprite with time -1, so the caller owns the returned GameObject.
    /// </summary>
    public GameObject playHeroHyperEffect(Coins from, int hyperLevel) {

        string sizeString = string.Empty;
        if ((int)from.cSize == 0)
        {
            sizeString += "S";
        }
        else if ((int)from.cSize == 1)
        {
            sizeString += "M";
        }
        else if ((int)from.cSize == 2)
        {
            sizeString += "L";
        }

        Vector3 pos = new Vector3(0, -0.5f, 0);
        return playEffectByPath(_HYPER_EFFECT + sizeString, pos, -1, from.tempAttackAnimator.CoinSprite.transform).gameObject;
    }

    /// <summary>
    /// Hands out a pooled range marker. It stays inactive until the caller activates it.
    /// </summary>
    public Transform getHyperSkillRange_Melee() {
        return GetEffect("AttackRange/HeroMeleeRange");
	}

    public void playHyperSkillEffect_Melee(Vector2 pos) {
        playEffectByPath(_HYPER_SKILL_MELEE, pos, 2f);
    }

    public void playHyperSkillHitEffect_Melee(BattleObject target) {
        playEffectByPath(_HYPER_SKILL_HIT_MELEE, new Vector3(0, 0, 0), 2f, target.transform);
    }

    public void playHyperSkillEffect_Range(Coins from) {
        playEffectByPath(_HYPER_SKILL_RANGE, from.transform.position, 2f);
    }

    /// <summary>
    /// Coroutine that callers must start themselves. The trail runs from the source, converted into
    /// the target's local space, to the target's origin. It takes distance / 25 × 1.25 s, so a
    /// distance of 10 takes 0.5 s. The hit effect starts 0.1 s before arrival, and the trail is
    /// deactivated at arrival. Below 0.1 s the first wait is skipped.
    /// </summary>
    public IEnumerator playHyperSkillEffect2_Range(Vector2 _fromPos, BattleObject to) {
        Transform effect = GetEffect(_HYPER_SKILL_RANGE2);
        effect.transform.SetParent(to.transform);

        effect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, Common.getAngle(_fromPos, to.transform.position)));
        effect.gameObject.SetActive(true);

        Animation anim = effect.transform.GetComponent<Animation>();
        if (anim == null)
        {
            anim = effect.gameObject.AddComponent<Animation>();
        }

        AnimationClip clip = new AnimationClip();
        clip.legacy = true;

        AnimationCurve curveX = new AnimationCurve();
        AnimationCurve curveY = new AnimationCurve();
        AnimationCurve curveZ = new AnimationCurve();

        Vector2 fromPos = (Vector2)to.transform.InverseTransformPoint(_fromPos);
        Vector2 toPos = new Vector2(0, 0);

        float time = Vector2.Distance(fromPos, toPos) / 25f * 1.25f;

        curveX.AddKey(0, fromPos.x);
        curveY.AddKey(0, fromPos.y);
        curveZ.AddKey(0, 0);

        curveX.AddKey(time, toPos.x);
        curveY.AddKey(time, toPos.y);
        curveZ.AddKey(time, 0);

        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", curveX);
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", curveY);
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", curveZ);
        anim.AddClip(clip, "anim");

        anim.Play("anim");

        if (time - 0.1f > 0)
        {
            yield return new WaitForSeconds(time - 0.1f);
        }

        playEffectByPath(_HYPER_SKILL_HIT_RANGE, new Vector3(0, 0, 0), 2f, to.transform);

        yield return new WaitForSeconds(0.1f);

        effect.gameObject.SetActive(false);
    }

    public void playHyperSkillEffect_Mage(Coins from) {
        playEffectByPath(_HYPER_SKILL_MAGE, new Vector3(0, 0, 0), 2f, from.transform);
    }

    public void playHyperSkillHitEffect_Mage(BattleObject target) {
        playEffectByPath(_HYPER_SKILL_HIT_MAGE, new Vector3(0f, 0f, 0f), 2f, target.transform);
    }

    /// <summary>
    /// Not pooled: each call creates a new instance, or a clone of entry 0 if the path was pooled,
    /// and the caller owns it.
    /// </summary>
    public HitCountLabel getHitCountLabel() {
        return GetRes(Hit_COUNT_LABEL).GetComponent<HitCountLabel>();
    }
    /// <summary>
    /// Like getHitCountLabel, this returns a new instance on every call rather than a pooled one.
    /// </summary>
    public Transform getComboRange()
    {
        return GetRes("AttackRange/HeroMeleeRange");
    }

    public HyperStepEffect getHyperStepEffect()
    {
        return GetEffect(_HYPER_SKILL_STEP).GetComponent<HyperStepEffect>();
    }

    /// <summary>
    /// The combo count picks the effect level: up to 50 gives level 1, 51 to 100 gives level 2,
    /// above 100 gives level 3, so 75 plays level 2. Without withEffect a plain text popup plays
    /// instead, and the laser sound plays in both cases.
    /// </summary>
    public void playComboDamageEffect(Transform target, int combo, bool withEffect) {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/combo_attack_blue_laser");

        string resName = string.Empty;
        if (combo <= 50)
        {
            resName = COMBO_EFFECT1;
        }
        else if (combo <= 100)
        {
            resName = COMBO_EFFECT2;
        }
        else {
            resName = COMBO_EFFECT3;
        }

        if (withEffect)
        {
            playEffectByPath(resName, Vector3.zero, 2f, target);
        }
        else {
            playEffectByPath("EffectsFX/Prefabs/BattleFX_combo/fx_combo_popup_text", Vector3.zero, 2f, target);
        }
	}

	/// <summary>
	/// Skipped entirely when the global special-effects setting is off.
	/// </summary>
	public void playSpInEffect(Transform parent){
        if (getEnableEffect())
        {
            playEffectByPath(SP_IN_EFFECT, new Vector3(0, 0, 0), 1f, parent);
        }
	}


	/// <summary>
	/// Started by the Coins range attack with the flight time, so the hit appears at the target's
	/// position at the moment of impact.
	/// </summary>
	public IEnumerator playLongAttackHit(float delay, Transform to){
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		playEffectByPath (RANGE_ATTACK_HIT, to.position, 2f);
	}


    public Transform getHitCountEffect() {
        return GetEffect(_HYPER_HIT_COUNT_EFFECT);
    }

	public void playBossSpawnEffect(Vector2 pos){
		playEffectByPath ("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Boss/Boss_Smoke", pos, 2f);
	}

	/// <summary>
	/// The overkill text stays on the target (time -1) until the caller releases it.
	/// </summary>
	public Transform playOverKillEffect(BattleObject to) {
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_1_hit_kill");
		return playEffectByPath ("EffectsFX/Prefabs/BattleFX_MagicCircle/fx_text_OverPower", new Vector3(-0.5f,2f,0), -1, to.transform);
	}

	public Transform playOverKillHitEffect(BattleObject to) {
		return playEffectByPath ("EffectsFX/Prefabs/BattleFX_combo/hyper_hit_melee", new Vector3(0f,0f,0f), 1.5f, to.transform);
	}

	/// <summary>
	/// Needs a Heros, because the object is cast in order to reach its attack animator's sprite.
	/// </summary>
	public void playHeroSpaceEffect(BattleObject from) {
        playEffectByPath("EffectsFX/Prefabs/BattleFX_combo/fx_hyper_space2", new Vector3(0, 0, 0.5f), 1.5F, (from as Heros).tempAttackAnimator.CoinSprite.transform);
    }

    /// <summary>
    /// For each passive skill that has "randomAtkbuffPer", the coin shows an attack-buff icon with
    /// that skill's "atk" value (0 if missing). The see-through effect needs special effects on,
    /// but the weakness text always plays.
    /// </summary>
    public void playHeroRandomAttackEffect(BattleObject bo)
    {
        foreach (PassiveSkills p in (bo as Coins).passiveList)
        {
            Dictionary<string, object> data = (Dictionary<string, object>)p.param;

            if (data.ContainsKey("randomAtkbuffPer"))
            {
                Dictionary<string, object> skillData = (Dictionary<string, object>)data["randomAtkbuffPer"];
                float atkBuffPer = Parser.JsonParse<float>(skillData.ContainsKey("atk") ? skillData["atk"] : 0);
                (bo as Coins).showStatusIcon(0f, atkBuffPer, 0f, 0f, 0f, 0, 0);
            }
        }

        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_hit_again");
        if (getEnableEffect())
        {
            this.playEffectByPath("EffectsFX/Prefabs/BattleFX_combo/seethrough", new Vector3(0f, 1f, 0f), 2f, bo.transform);
        }
        this.playEffectByPath("EffectsFX/Prefabs/BattleFX_MagicCircle/fx_text_weakness", Vector3.zero, 1f, bo.transform);
    }

    public void playSoulPointRingEffect(Transform tran) {
        if (getEnableEffect())
        {
            playEffectByPath("EffectsFX/Prefabs/Soul_ring", new Vector3(0f, 0f, 0f), 0.5f, tran);
        }
    }

    public void playOverPowerSoul(BattleObject from, BattleObject to) {

        StartCoroutine(_playOverPowerSoul(from, to));
    }

    /// <summary>
    /// The soul effect stays active (time -1) and is parented to the target at the attacker's
    /// offset. Its "Trails" child is reset to the origin and toggled off and on to restart it, then
    /// moved over 0.7 s by the target-minus-attacker offset, which cancels the effect's own offset
    /// and ends at the target. The child must already carry an Animation component. The effect is
    /// deactivated afterwards but not reparented.
    /// </summary>
    public IEnumerator _playOverPowerSoul(BattleObject from, BattleObject to)
    {

        AudioController.OverridePlay("Sounds/SFX Master/ogg/GamePlay/Characters/move_again_energy_ball_appear");
        Transform effect = playEffectByPath("EffectsFX/Prefabs/BattleFX_MagicCircle/OP_soul", from.transform.position - to.transform.position, -1, to.transform);
        Transform tail = effect.FindChild("Trails");

        tail.gameObject.SetActive(false);
        tail.localPosition = new Vector3(0, 0, 0);
        tail.gameObject.SetActive(true);

        Vector2 fromPos = new Vector2(0, 0);
        Vector2 toPos = (Vector2)to.transform.position - (Vector2)from.transform.position;

        Animation anim = tail.GetComponent<Animation>();

        AnimationCurve curveX = new AnimationCurve();
        AnimationCurve curveY = new AnimationCurve();
        AnimationClip clip = new AnimationClip();
        clip.legacy = true;

        curveX.AddKey(0, fromPos.x);
        curveX.AddKey(0.7f, toPos.x);
        curveY.AddKey(0, fromPos.y);
        curveY.AddKey(0.7f, toPos.y);

        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", curveX);
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", curveY);
        anim.AddClip(clip, "anim");

        anim.Play("anim");

        yield return new WaitForSeconds(0.7f);

        effect.gameObject.SetActive(false);
    }

    public void playHyperWakeUpText(Transform from)
    {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_hyper_status");
        this.playEffectByPath("EffectsFX/Prefabs/BattleFX_combo/fx_hyper_text", new Vector3(0f, 0f, 0.1f), 1.5f, from);
    }

    public void playHyperAttackSkillEffect_Melee(Vector3 pos)
    {
        AudioController.OverridePlay("Sounds/SFX Master/ogg/GamePlay/Characters/character_hyper_melee");
        this.playEffectByPath("EffectsFX/Prefabs/BattleFX_combo/hyper_hit_melee", pos, 1.5f);
    }

    public void playHyperAttackSkillEffect_Range(Vector3 pos)
    {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_hyper_status");
        this.playEffectByPath("EffectsFX/Prefabs/BattleFX_combo/fx_hyper_text", pos, 1.5f);
    }

    public void playHyperAttackSkillEffect_Mage(Vector3 pos)
    {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_hyper_status");
        this.playEffectByPath("EffectsFX/Prefabs/BattleFX_combo/fx_hyper_text", pos, 1.5f);
    }

    public void playGlobalMagicCircleEffect(Vector2 pos)
    {
        this.playEffectByPath("EffectsFX/Prefabs/BattleFX_MagicCircle/magicCircle_effective", pos, 1.5f);
    }

    //-----------控制连击-------------
    public void setEnableComboEffect(bool _enable) {
        this.COMBO_EFFECT_ON = _enable;
    }

    public bool getEnableComboEffect() {
        return this.COMBO_EFFECT_ON;
    }

    //跳连击
    public void setEnableHyperEffect(bool _enable) {
        this._HYPER_EFFECT_ON = _enable;
    }

    public bool getEnableHyperEffect() {
        return this._HYPER_EFFECT_ON;
    }

    /// <summary>
    /// Read from the global game settings on every call, so a settings change takes effect without
    /// restarting the controller.
    /// </summary>
    public bool getEnableEffect() {
        return (bool)GlobalData.GetInstance().gameSetting.specialEffects;
    }

    /// <summary>
    /// Also read live from the global game settings.
    /// </summary>
    public bool getIsForceFlickMode() { 
        return GlobalData.GetInstance().gameSetting.isForceFlick;
    }
}
