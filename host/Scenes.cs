// What each scene holds (its root objects and their components, one line each) and the layout of
// the prefabs beyond the engine stand-in's blank placeholders: the parts a prefab's lists hold,
// the size of the areas its lists are drawn in, the parts a popup or unit carries. The start
// (Program) and the tests register them alike.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Scenes
{
	/// <summary>The developer test screen's scene (no ScreenId: started with --scene DB_Test).</summary>
	public const string DB_TEST = "DB_Test";

	public static void Register()
	{
		Layout();
		SceneManager.Register(ScreenId.COVER_PAGE, CoverPage);
		SceneManager.Register(ScreenId.REGISTER_SCREEN, CoverPage);
		SceneManager.Register(ScreenId.LOADING_SCREEN, () => new GameObject("Loading").AddComponent<UILoadingController>());
		SceneManager.Register(ScreenId.MAIN_SCREEN, () => new GameObject("Main", typeof(EventSystem), typeof(MainUIConfig), typeof(MainUIController)));
		SceneManager.Register(ScreenId.BATTLE_SCREEN, () => new GameObject("Battle").AddComponent<TempSceneController>());
		SceneManager.Register(ScreenId.HUNTER, () =>
		{
			new GameObject("BattleUI").AddComponent<BattleUIController_Hunter>();
			new GameObject("Hunter").AddComponent<TempSceneController_Hunter>();
		});
		SceneManager.Register(ScreenId.STORY_SCENE, () => new GameObject("Story").AddComponent<StoryDialogueHandler>());
		SceneManager.Register(DB_TEST, () => new GameObject("DB_Test", typeof(EventSystem), typeof(DB_Test_Controller)));
	}

	// The cover page, and what it keeps across loads: the version label and the cheat overlay.
	static void CoverPage()
	{
		new GameObject("Version").AddComponent<Version2>();
		new GameObject("Cheat").AddComponent<Cheat>();
		new GameObject("CoverPage").AddComponent<CoverPageController>();
	}

	static void Layout()
	{
		// Lists drawn in a scroll area: the area of a phone screen's list.
		PrefabLayout.Size(typeof(HeroListContainer), "container", 640f, 1000f);
		PrefabLayout.Size(typeof(EquipmentListContainer), "container", 640f, 1000f);
		PrefabLayout.Size(typeof(UIEquipFuse_MainUICanvas), "gridViewParent_RT", 640f, 1000f);
		PrefabLayout.Size(typeof(UIAchievementList_MainUICanvas), "listViewParent_RT", 640f, 1000f);
		PrefabLayout.Size(typeof(UIHuntingInvitationList_MainUICanvas), "listViewParent_RT", 640f, 1000f);
		PrefabLayout.Size(typeof(UIHuntingInviteFriend_MainUICanvas), "listViewParent_RT", 640f, 1000f);

		// Hero upgrade: HP, ATK, DEF, RCV, and five material slots.
		PrefabLayout.Parts(typeof(UIHeroUpgrade_MainUICanvas), "valueControls", 4);
		PrefabLayout.Parts(typeof(UIHeroUpgrade_MainUICanvas), "selectHeroesContainer_RTs", 5);

		// Hero profile: five stars, three break marks, four skill and two equipment slots; its
		// more-info panel: four boosts, four favourite equipment slots with their owned counts.
		PrefabLayout.Parts(typeof(UIHeroProfilePopup_Attribute), "starImages", 5);
		PrefabLayout.Parts(typeof(UIHeroProfilePopup_Attribute), "breakThroughImages", 3);
		PrefabLayout.Parts(typeof(UIHeroProfilePopup_Attribute), "skillIconContainer_RTs", 4);
		PrefabLayout.Parts(typeof(UIHeroProfilePopup_Attribute), "equipmentContainer_RTs", 2);
		PrefabLayout.Parts(typeof(UIHeroProfilePopup_MoreInfo), "boost_Labels", 4);
		PrefabLayout.Parts(typeof(UIHeroProfilePopup_MoreInfo), "owned_Labels", 4);
		PrefabLayout.Parts(typeof(UIHeroProfilePopup_MoreInfo), "equipmentContainer_RTs", 4);

		// Gacha: a pattern and eyes per kind (friend, currency), the first hero slot (the rest are
		// cloned from it), three nut break emitters.
		PrefabLayout.Parts(typeof(GachaController), "pattern", 2);
		PrefabLayout.Parts(typeof(GachaController), "eyes2", 2);
		PrefabLayout.Parts(typeof(GachaController), "heroSlotList", 1);
		PrefabLayout.Parts(typeof(GachaController), "nutBreakParticleList", 3);

		// Hunting: the room options' ticks, the lobby's four seats, and the battle HUD's four player
		// slots (1P to 4P).
		PrefabLayout.Parts(typeof(UIHuntingHome_Create_Popup), "tickImages", 2);
		PrefabLayout.Parts(typeof(UIHuntingLobby_MainUICanvas), "memberName_Labels", 4);
		PrefabLayout.Parts(typeof(UIHuntingLobby_MainUICanvas), "memberReady_GOs", 4);
		PrefabLayout.Parts(typeof(UIHuntingLobby_MainUICanvas), "memberLeader_GOs", 4);
		PrefabLayout.Parts(typeof(BattleUIController_Hunter), "huntingSlotIcons", 4);

		// Battle result popups: the header and the panels each one plays.
		PrefabLayout.Child(typeof(UIBattleResult_Loot_Popup), "header", typeof(UIBattleResult_HeaderWithStars));
		PrefabLayout.Child(typeof(UIBattleResult_Loot_Popup), "loot", typeof(UIBattleResult_Loot));
		PrefabLayout.Child(typeof(UIBattleResult_Ranking_Popup), "header", typeof(UIBattleResult_HeaderWithStars));
		PrefabLayout.Child(typeof(UIBattleResult_Team_Popup), "header", typeof(UIBattleResult_Header));
		PrefabLayout.Parts(typeof(UIBattleResult_Team_Popup), "heroPanels", 4);
		PrefabLayout.Child(typeof(UIBattleResult_Hunting_Popup), "header", typeof(UIBattleResult_Header));
		PrefabLayout.Child(typeof(UIBattleResult_Hunting_Popup), "transcript", typeof(UIBattleResult_HuntingTranscript));
		PrefabLayout.Child(typeof(UIBattleResult_Hunting_Popup), "loot", typeof(UIBattleResult_Loot));
		PrefabLayout.Parts(typeof(UIBattleResult_HuntingTranscript), "value_Labels", 6);

		// Battle units: a round body carrying its unit script and no other.
		PrefabLayout.Prefab("Prefabs/Hero", typeof(Heros), typeof(CircleCollider2D), typeof(Rigidbody2D));
		PrefabLayout.Prefab("Prefabs/Monster", typeof(Monster), typeof(CircleCollider2D), typeof(Rigidbody2D));
		PrefabLayout.Prefab("Prefabs/Summon", typeof(Summon), typeof(CircleCollider2D), typeof(Rigidbody2D));
		PrefabLayout.Prefab("Prefabs/HeroNpc", typeof(HeroNpc), typeof(CircleCollider2D), typeof(Rigidbody2D));
		PrefabLayout.Prefab("Prefabs/Bomb", typeof(Bomb), typeof(CircleCollider2D), typeof(Rigidbody2D));
		// The monsters (in Resources/Prefabs/Monster or their download), by the class each one's
		// prefab carries: plain monsters, a data-driven boss, the bubble, the ice pellets, Isabella,
		// and the hunting boss's breakable part.
		foreach (string monster in new[] { "char_0101", "char_0102", "char_0103" })
			PrefabLayout.Prefab(monster, typeof(Monster), typeof(CircleCollider2D), typeof(Rigidbody2D));
		PrefabLayout.Prefab("char_0104", typeof(CommonBoss), typeof(CircleCollider2D), typeof(Rigidbody2D));
		PrefabLayout.Prefab("char_0105", typeof(GiantBubble), typeof(CircleCollider2D), typeof(Rigidbody2D));
		PrefabLayout.Prefab("char_0106", typeof(IcePellets), typeof(CircleCollider2D), typeof(Rigidbody2D));
		PrefabLayout.Prefab("char_0107", typeof(Isabella), typeof(CircleCollider2D), typeof(Rigidbody2D));
		PrefabLayout.Prefab("char_0108", typeof(HunterBossPart), typeof(CircleCollider2D), typeof(Rigidbody2D));
		// A chest: a body the heroes bump into (its prop class comes from its stage data).
		PrefabLayout.Prefab("props_chest", typeof(CircleCollider2D));

		// A super skill's range shows the base its caster (or summon) would land on.
		foreach (SuperSkillRangeType range in Enum.GetValues(typeof(SuperSkillRangeType)))
			PrefabLayout.Child("Prefabs/Range/SkillRange_" + range, "base", typeof(SpriteRenderer));

		// The version label is the root it keeps across loads.
		PrefabLayout.Root(typeof(Version2), "myRoot");
	}
}
