/*
 * Drives the equipment bag, merge, fuse and hero upgrade pages end to end against the in-process
 * GS game server. Each test seeds a player on the server, logs the client in with his stored id
 * and secret, loads the main scene and opens a page through MainUIController. Presses go straight
 * to the handlers a touch would reach: grid cell clicks, button onClick and popup OK. Pump steps
 * the engine loop until the expected state appears or 20 seconds pass. Results are checked on both
 * sides: server tables read under GS.Store.Lock, and the client's equipment list, local DB,
 * profile coins and page labels.
 */
extern alias GameServerStandIn;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using GS = GameServerStandIn::GameServer;

namespace GameTests
{
	/// <summary>
	/// The equipment bag, the equipment fuse plan and the hero upgrade: a player on the game-server stand-in
	/// (in-process, free port) logs in with stored credentials (the token reply syncs his state into the
	/// local DB), the main scene is loaded as the host registers it, the page is opened with
	/// MainUIController.PageShow and its buttons, grid cells and popup buttons are pressed as a player would.
	/// </summary>
	public class EquipmentAndHeroPagesTests : IDisposable
	{
		const string Key = "equip-hero-pages-key";
		/// <summary>
		/// A fresh GUID-named folder under the temp directory for each test instance, so no test
		/// sees another's local data; Dispose deletes it.
		/// </summary>
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "j345-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The server-side user made by Login; its tables are read back under GS.Store.Lock.
		/// </summary>
		GS.UserState player;
		/// <summary>
		/// The main scene's controller, set by Login once the scene is loaded; every page is opened
		/// and left through it.
		/// </summary>
		MainUIController main;

		public EquipmentAndHeroPagesTests()
		{
			// Reset comes first so no state from an earlier test survives, and both variables are
			// in place before the final TestWorld call.
			TestWorld.Reset();
			Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
			Environment.SetEnvironmentVariable("GAME_CIPHER_KEY", Key);
			TestWorld.UseServerStandIn();
		}

		public void Dispose()
		{
			// Undoes the constructor: quits the world, clears the server URL and cipher key
			// variables and removes this test's data folder.
			TestWorld.Quit();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Environment.SetEnvironmentVariable("GAME_CIPHER_KEY", null);
			// Deletion is best effort: any exception is swallowed so clean-up never fails the
			// test.
			try { Directory.Delete(dataPath, true); } catch (Exception) { }
		}

		/// <summary>
		/// Runs engine frames until done returns true, checking done before each frame so a
		/// condition that already holds costs no frame; after 20 seconds the assertion fails with
		/// the description, e.g. "login did not happen within 20 s".
		/// </summary>
		static void Pump(Func<bool> done, string what)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 20, what + " did not happen within 20 s");
				EngineLoop.Step();
				// The 1 ms sleep gives other threads time to run between frames.
				Thread.Sleep(1);
			}
		}

		#region Player, scene and pages

		/// <summary>A new player with coins and the equipment (id, level, favourite; his starting equipment sold, or kept when null) and heroes (card ids) given, on the home page.</summary>
		void Login(int coins, int[][] equips, int[] heroes)
		{
			// Every change to the server's user happens under the store lock, as do all later
			// reads of server tables in this class.
			lock (GS.Store.Lock)
			{
				player = GS.NewUser.Create("Neo", "test");
				player.Row["coin"] = coins;
				// An empty array still clears the bag, so the player holds exactly the listed
				// items; only null keeps the starting set.
				if (equips != null)
					player.Table("equipBag").Clear();
				// The reply only serves as the context the reward helpers write into; it is not
				// used afterwards.
				GS.Reply r = new GS.Reply(new GS.Session { userID = player.userID, User = player });
				foreach (int[] e in equips ?? new int[0][])
					GS.Rewards.NewEquip(r, e[0], e[1])["favourite"] = e.Length > 2 && e[2] == 1;
				foreach (int cardID in heroes)
					GS.Rewards.NewHero(r, cardID, 1);
			}
			PlayerPrefs.SetInt("UserId", player.userID);
			PlayerPrefs.SetString("Secret", player.secret);
			PlayerPrefs.Save();
			ServerConnection.GetInstance().MemberLogin();
			// Waits for the local DB user as well as the login flag, so the synced state is in
			// place before any page opens.
			Pump(() => ServerConnection.GetInstance().PassedLogin() && DB.GetInstance().getUser() != null, "login");
			SceneManager.LoadScene(ScreenId.MAIN_SCREEN);
			main = MainUIController.GetInstance();
			// Waiting for the fade to end keeps the next PageShow from being issued
			// mid-transition.
			Pump(() => main.currentPage == MainUIController.MainUIPage.MAIN && !main.fading, "home page");
		}

		/// <summary>
		/// Shows a page with optional parameters (the target's bag id for the merge and fuse pages)
		/// and returns its canvas once it is of type T, shown and no longer fading; the cast cannot
		/// fail because the wait checked the type.
		/// </summary>
		T Open<T>(MainUIController.MainUIPage page, params object[] parameters) where T : MainUICanvas
		{
			main.PageShow(page, parameters);
			Pump(() => !main.fading && main.currentCanvas is T && main.currentCanvas.isShown, page + " page");
			return (T)main.currentCanvas;
		}

		/// <summary>The hero bag page (the home page's button opens it) and a tap on the hero: his upgrade page.</summary>
		UIHeroUpgrade_MainUICanvas OpenUpgrade(int bagID)
		{
			Tap(Open<UIHeroBag_MainUICanvas>(MainUIController.MainUIPage.HERO_BAG), bagID);
			// Tapping a hero starts another page change, so the same wait is repeated for the
			// upgrade canvas.
			Pump(() => !main.fading && main.currentCanvas is UIHeroUpgrade_MainUICanvas && main.currentCanvas.isShown, "upgrade page");
			return (UIHeroUpgrade_MainUICanvas)main.currentCanvas;
		}

		/// <summary>Taps the grid cell (under page) whose slot icon shows the bag id.</summary>
		static void Tap(MainUICanvas page, int bagID)
		{
			// Single throws unless exactly one listed cell shows this bag id, so a missing or
			// duplicated item fails the test here.
			SlotIcon icon = Cells(page).Single(x => BagID(x.data) == bagID);
			// The handler is called directly with null event data, skipping the event system's hit
			// testing.
			icon.OnPointerClick(null);
		}

		static IEnumerable<SlotIcon> Cells(MainUICanvas page)
		{
			// Only slot icons under grid views count, and cells without data are skipped, so the
			// count equals the listed items.
			return page.GetComponentsInChildren<GridViewObject>().SelectMany(c => c.GetComponentsInChildren<SlotIcon>()).Where(s => s.data != null);
		}

		static int BagID(SlotIconData data)
		{
			// Equipment data wins when present; a cell with neither equipment nor hero data would
			// throw.
			return data.equipmentData != null ? data.equipmentData.bagID : data.heroData.bagID;
		}

		/// <summary>Presses OK (button 2) of the open popup T once it is shown.</summary>
		static void PressOK<T>() where T : MainUIPopUp
		{
			// The popup must already exist when this is called; the press then waits until it is
			// no longer busy and the event system no longer holds input for a popup.
			T popup = UnityEngine.Object.FindObjectOfType<T>();
			Assert.NotNull(popup);
			Pump(() => !popup.isBusy && !EventSystemManager.isPopupHolding, typeof(T).Name + " shown");
			MainUIGeneralPopup_ButtonControl buttons = popup.GetComponentInChildren<MainUIGeneralPopup_ButtonControl>();
			// button02 is the OK button; its onClick is invoked directly, as a press would.
			buttons.button02.onClick.Invoke();
		}

		List<int> ServerEquips()
		{
			lock (GS.Store.Lock)
				return player.Table("equipBag").Select(x => GS.P.Int(x, "equipBagID")).ToList();
		}

		Dictionary<string, object> ServerRow(string table, string key, int id)
		{
			lock (GS.Store.Lock)
				return player.Find(table, key, id);
		}

		/// <summary>
		/// Bag ids of the client's items with this equipment id, sorted ascending, so index 0 is
		/// the lowest id and the list compares directly with sorted cell ids.
		/// </summary>
		List<int> BagOf(int equipmentID)
		{
			return ServerConnection.GetInstance().GetEquipmentList().Where(x => x.equipmentID == equipmentID).Select(x => x.equipBagID).OrderBy(x => x).ToList();
		}

		#endregion

		#region equipment bag

		/// <summary>
		/// Selling the +3 shield takes the coins from 1000 to 1300, so this sale pays 300; the
		/// favourite set afterwards is checked on the server only once the fuse page is shown.
		/// </summary>
		[Fact]
		public void EquipmentBag_SellOneWithConfirmation_ThenFavouriteIsSentOnLeavingForTheFusePage()
		{
			Login(1000, new[] { new[] { 1, 1 }, new[] { 1, 1 }, new[] { 2, 3 } }, new int[0]);
			List<int> swords = BagOf(1);
			int shield = BagOf(2).Single();
			// The page opens in the mode stored in runtime data, so the mode is set first.
			Game.runtimeData.equipmentBagMode = EquipmentBagMode.ALL_EQUIPMENTS;
			UIEquipmentBag_MainUICanvas page = Open<UIEquipmentBag_MainUICanvas>(MainUIController.MainUIPage.EQUIPMENT_BAG);
			EquipmentListContainer list = page.GetComponentInChildren<EquipmentListContainer>();
			Assert.Equal(3, Cells(page).Count());
			// Sell stays disabled while nothing is selected.
			Assert.False(list.sell_Button.interactable);

			Tap(page, shield);
			Assert.True(page.actionPanel.mainContent_GO.activeSelf);
			Assert.Equal("280", page.actionPanel.attrHP_Label.text);
			list.sell_Button.onClick.Invoke();
			PressOK<UIEquipmentSell_Confirmation>();
			// Waits on both sides: the server row gone and the page relisted with the two swords.
			Pump(() => !ServerEquips().Contains(shield) && Cells(page).Count() == 2, "sell");
			Assert.Null(ServerConnection.GetInstance().GetEquipmentList().Find(x => x.equipBagID == shield));
			Assert.Equal(1300, GlobalData.GetInstance().playerProfile.coin);
			Assert.False(page.actionPanel.mainContent_GO.activeSelf);

			Tap(page, swords[1]);
			list.favourite_Button.onClick.Invoke();
			Assert.True(list.favouriteOn_GO.activeSelf);
			// Marking a favourite disables sell at once, since a favourite cannot be sold.
			Assert.False(list.sell_Button.interactable);
			page.actionPanel.fuseButton.OnClicked();
			UIEquipFuse_MainUICanvas fuse = null;
			Pump(() => (fuse = main.currentCanvas as UIEquipFuse_MainUICanvas) != null && fuse.isShown, "fuse page");
			// The fuse page's parameter is the selected sword's bag id, so that sword opens as its
			// target.
			Assert.Equal(swords[1], fuse.GetParameter<int>());
			Assert.True(GS.P.Bool(ServerRow("equipBag", "equipBagID", swords[1]), "favourite"));
			Assert.True(ServerConnection.GetInstance().GetEquipmentList().Find(x => x.equipBagID == swords[1]).favourite);
		}

		/// <summary>
		/// Bag id of the single +3 sword (equipment 1, level 3) in the client's list.
		/// </summary>
		static int Sword3()
		{
			return ServerConnection.GetInstance().GetEquipmentList().Single(x => x.equipmentID == 1 && x.level == 3).equipBagID;
		}

		/// <summary>
		/// Fuse mode lists only the two +1 swords, leaving out the +3 sword, the shield and the
		/// wild card; merge mode lists all three swords.
		/// </summary>
		[Fact]
		public void EquipmentBag_Modes_ListAllOrFusableTargetsOrMergeable_AndSwitchingClearsTheSelection()
		{
			// Two swords +1, a sword +3 (merge recipe, no partner), a shield +2 (no partner), a wild card +1.
			Login(1000, new[] { new[] { 1, 1 }, new[] { 1, 1 }, new[] { 1, 3 }, new[] { 2, 2 }, new[] { 4, 1 } }, new int[0]);
			List<int> swords = BagOf(1);
			Game.runtimeData.equipmentBagMode = EquipmentBagMode.ALL_EQUIPMENTS;
			UIEquipmentBag_MainUICanvas page = Open<UIEquipmentBag_MainUICanvas>(MainUIController.MainUIPage.EQUIPMENT_BAG);
			EquipmentListContainer list = page.GetComponentInChildren<EquipmentListContainer>();
			Assert.Equal(5, Cells(page).Count());
			Tap(page, swords[0]);
			Assert.True(page.actionPanel.mainContent_GO.activeSelf);

			// Switching mode drops the selection made in the all-items mode and shows every listed
			// cell in its normal look.
			list.modeFuse_Button.onClick.Invoke();
			// swords is sorted and filtering keeps its order, so it compares with the sorted cell
			// ids.
			Assert.Equal(swords.Where(id => id != Sword3()), Cells(page).Select(x => BagID(x.data)).OrderBy(x => x));
			Assert.False(page.actionPanel.mainContent_GO.activeSelf);
			Assert.False(list.sell_Button.interactable);
			Assert.All(Cells(page), x => Assert.Equal(SlotIcon.VisibleType.NORMAL, x.data.visibleType));

			list.modeMerge_Button.onClick.Invoke();
			Assert.Equal(swords, Cells(page).Select(x => BagID(x.data)).OrderBy(x => x));
			Assert.True(list.modeMergeSelected_GO.activeSelf);
			Assert.False(list.modeFuseSelected_GO.activeSelf);
		}

		[Fact]
		public void EquipmentBag_AFavouriteCannotBeSold_AndBackClearsTheSelectionBeforeLeavingWithoutARequest()
		{
			Login(1000, new[] { new[] { 2, 1, 1 }, new[] { 1, 1 } }, new int[0]);
			int shield = BagOf(2).Single();
			Game.runtimeData.equipmentBagMode = EquipmentBagMode.ALL_EQUIPMENTS;
			UIEquipmentBag_MainUICanvas page = Open<UIEquipmentBag_MainUICanvas>(MainUIController.MainUIPage.EQUIPMENT_BAG);
			EquipmentListContainer list = page.GetComponentInChildren<EquipmentListContainer>();

			Tap(page, shield);
			Assert.True(list.favouriteOn_GO.activeSelf);
			Assert.False(list.sell_Button.interactable);
			list.sell_Button.onClick.Invoke();
			// One frame gives a confirmation the chance to appear; none does, since the favourite
			// disabled sell.
			EngineLoop.Step();
			Assert.Null(UnityEngine.Object.FindObjectOfType<UIEquipmentSell_Confirmation>());

			// The first back only clears the selection and stays on this page; the second leaves
			// for home.
			main.onClickBack(false);
			Assert.Same(page, main.currentCanvas);
			Assert.False(page.actionPanel.mainContent_GO.activeSelf);
			main.onClickBack(false);
			Pump(() => main.currentPage == MainUIController.MainUIPage.MAIN && !main.fading, "home page");
			// No ServerEventListener remains, which is how these tests see that no request was
			// started.
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<API.ServerEventListener>());
			Assert.Contains(shield, ServerEquips());
			// The shield was favourite from the start, so this shows that leaving did not reset
			// it.
			Assert.True(GS.P.Bool(ServerRow("equipBag", "equipBagID", shield), "favourite"));
		}

		/// <summary>
		/// The shield's server row is favourite from login and the shield is never listed in fuse
		/// mode; leaving must add the sword's favourite and keep the shield's.
		/// </summary>
		[Fact]
		public void EquipmentBag_LeavingAFilteredMode_SendsTheFavouritesOfEveryMode()
		{
			// A favourite shield (no fuse partner: not listed in the fuse mode) and two swords.
			Login(1000, new[] { new[] { 2, 1, 1 }, new[] { 1, 1 }, new[] { 1, 1 } }, new int[0]);
			int shield = BagOf(2).Single();
			int sword = BagOf(1)[0];
			Game.runtimeData.equipmentBagMode = EquipmentBagMode.CAN_FUSE;
			UIEquipmentBag_MainUICanvas page = Open<UIEquipmentBag_MainUICanvas>(MainUIController.MainUIPage.EQUIPMENT_BAG);
			Assert.DoesNotContain(shield, Cells(page).Select(x => BagID(x.data)));

			Tap(page, sword);
			page.GetComponentInChildren<EquipmentListContainer>().favourite_Button.onClick.Invoke();
			// Two backs: one clears the selection, the other leaves the page.
			main.onClickBack(false);
			main.onClickBack(false);
			Pump(() => main.currentPage == MainUIController.MainUIPage.MAIN && !main.fading, "home page");
			Assert.True(GS.P.Bool(ServerRow("equipBag", "equipBagID", sword), "favourite"));
			Assert.True(GS.P.Bool(ServerRow("equipBag", "equipBagID", shield), "favourite"));
		}

		/// <summary>
		/// Null keeps the starting equipment, which holds the sword and the shields the recipe
		/// needs; the 1,000-coin cost takes 5000 down to 4000.
		/// </summary>
		[Fact]
		public void EquipmentMerge_ANewPlayersSwordAndTwoShields_MeetTheRecipeRowByRow_AndTheMergeIsSent()
		{
			Login(5000, null, new int[0]);
			int sword = BagOf(1)[0];
			UIEquipmentMerge_MainUICanvas page = Open<UIEquipmentMerge_MainUICanvas>(MainUIController.MainUIPage.EQUIPMENT_MERGE, sword);
			Assert.Equal("1,000", page.cost_Label.text);
			Assert.True(page.merge_Button.interactable);

			page.merge_Button.onClick.Invoke();
			Pump(() => BagOf(3).Count == 1, "merge");
			// The merged equipment 3 takes over the sword's bag id, and no equipment 2 is left.
			Assert.Equal(new[] { sword }, BagOf(3));
			Assert.Empty(BagOf(2));
			Assert.Equal(4000, GlobalData.GetInstance().playerProfile.coin);
		}

		#endregion

		#region equipment fuse plan

		/// <summary>
		/// Three +1 swords and a shield, which is not offered. One applied step costs 400, so
		/// confirming takes 1000 to 600; after apply two swords are listed, the target and the
		/// unused copy.
		/// </summary>
		[Fact]
		public void EquipmentFuse_PickMaterialApplyAndConfirm_SendsThePlan_AndANewPlanStartsOnTheUpgradedTarget()
		{
			Login(1000, new[] { new[] { 1, 1 }, new[] { 1, 1 }, new[] { 1, 1 }, new[] { 2, 1 } }, new int[0]);
			List<int> swords = BagOf(1);
			UIEquipFuse_MainUICanvas page = Open<UIEquipFuse_MainUICanvas>(MainUIController.MainUIPage.EQUIPMENT_FUSE, swords[0]);
			// Only copies of the target (and wild cards) are offered; the target opens selected.
			Assert.Equal(swords, Cells(page).Select(x => BagID(x.data)).OrderBy(x => x));
			// selection 1 marks the plan's target.
			Assert.Equal(swords[0], Cells(page).Single(x => x.data.selection == 1).data.equipmentData.bagID);
			Assert.False(page.apply_Button.interactable);
			Assert.False(page.confirm_Button.interactable);

			Tap(page, swords[1]);
			Assert.True(page.apply_Button.interactable);
			page.apply_Button.onClick.Invoke();
			Assert.Equal("400", page.cost_Label.text);
			Assert.Equal("1", page.steps_Label.text);
			Assert.Equal(2, Cells(page).Count());
			page.confirm_Button.onClick.Invoke();
			// Waits until the consumed material is gone on the server and confirm is disabled
			// again, which marks the plan as reset.
			Pump(() => !ServerEquips().Contains(swords[1]) && !page.confirm_Button.interactable, "upgrade");

			Assert.Equal(2, GS.P.Int(ServerRow("equipBag", "equipBagID", swords[0]), "level"));
			Assert.Equal(2, ServerConnection.GetInstance().GetEquipmentList().Find(x => x.equipBagID == swords[0]).level);
			Assert.Equal(600, GlobalData.GetInstance().playerProfile.coin);
			// After confirm a new plan starts on the upgraded sword at zero cost.
			Assert.Equal("0", page.cost_Label.text);
			SlotIcon target = Cells(page).Single(x => x.data.selection == 1);
			Assert.Equal(swords[0], target.data.equipmentData.bagID);
			Assert.Equal(2, target.data.equipmentData.level);
		}


		/// <summary>
		/// Four +1 swords: apply all pairs them into two +2 swords in two steps of 400, 800 in all;
		/// one undo restores all four cells with the original target still selected.
		/// </summary>
		[Fact]
		public void EquipmentFuse_ApplyAllPairsEveryFreeCopy_AndOneUndoTakesTheWholeChainBack()
		{
			Login(5000, new[] { new[] { 1, 1 }, new[] { 1, 1 }, new[] { 1, 1 }, new[] { 1, 1 } }, new int[0]);
			List<int> swords = BagOf(1);
			UIEquipFuse_MainUICanvas page = Open<UIEquipFuse_MainUICanvas>(MainUIController.MainUIPage.EQUIPMENT_FUSE, swords[0]);
			// Apply all is enabled without any picked material.
			Assert.True(page.applyAll_Button.interactable);

			page.applyAll_Button.onClick.Invoke();
			Assert.Equal("2", page.steps_Label.text);
			Assert.Equal("800", page.cost_Label.text);
			Assert.Equal(new[] { 2, 2 }, Cells(page).Select(x => x.data.equipmentData.level));
			Assert.Contains(swords[0], Cells(page).Select(x => BagID(x.data)));

			page.undo_Button.onClick.Invoke();
			Assert.Equal("0", page.steps_Label.text);
			Assert.Equal("0", page.cost_Label.text);
			Assert.Equal(4, Cells(page).Count());
			Assert.Equal(swords[0], Cells(page).Single(x => x.data.selection == 1).data.equipmentData.bagID);
			Assert.False(page.confirm_Button.interactable);

			// The next undo drops the step in progress; then there is nothing left to undo.
			page.undo_Button.onClick.Invoke();
			// After the second undo no cell is selected, so undo is disabled.
			Assert.DoesNotContain(Cells(page), x => x.data.selection != 0);
			Assert.False(page.undo_Button.interactable);
		}

		[Fact]
		public void EquipmentFuse_CostAboveTheCoins_ShowsRed_AndConfirmIsRefusedWithoutARequest()
		{
			// 300 coins against a 400-coin step.
			Login(300, new[] { new[] { 1, 1 }, new[] { 1, 1 } }, new int[0]);
			List<int> swords = BagOf(1);
			UIEquipFuse_MainUICanvas page = Open<UIEquipFuse_MainUICanvas>(MainUIController.MainUIPage.EQUIPMENT_FUSE, swords[0]);
			Tap(page, swords[1]);
			page.apply_Button.onClick.Invoke();
			Assert.Equal("400", page.cost_Label.text);
			// The cost turns red because it exceeds the coins.
			Assert.Equal(Color.red, page.cost_Label.color);

			page.confirm_Button.onClick.Invoke();
			// Confirm opens a popup instead of sending.
			Assert.NotNull(MainUIPopUpController.currentPopup);
			// Five frames give a request time to start; none does, and the server keeps both
			// swords.
			EngineLoop.Run(5);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<API.ServerEventListener>());
			Assert.Equal(swords, ServerEquips());
			// The refused confirm leaves the plan in place at one step.
			Assert.Equal("1", page.steps_Label.text);
		}

		/// <summary>
		/// The target is plain and the material favourite: after apply the favourite is the only
		/// cell, since the plan keeps it and consumes the plain target.
		/// </summary>
		[Fact]
		public void EquipmentFuse_AFavouriteMaterialSurvivesAndTheTargetIsConsumed_ThenTheSurvivorIsTheNewTarget()
		{
			Login(1000, new[] { new[] { 1, 1 }, new[] { 1, 1, 1 } }, new int[0]);
			List<int> swords = BagOf(1);
			// The plain sword is the one whose client entry is not favourite.
			int plain = swords.Single(id => !ServerConnection.GetInstance().GetEquipmentList().Find(x => x.equipBagID == id).favourite);
			int favourite = swords.Single(id => id != plain);
			UIEquipFuse_MainUICanvas page = Open<UIEquipFuse_MainUICanvas>(MainUIController.MainUIPage.EQUIPMENT_FUSE, plain);
			Tap(page, favourite);
			page.apply_Button.onClick.Invoke();
			Assert.Equal(new[] { favourite }, Cells(page).Select(x => BagID(x.data)));

			page.confirm_Button.onClick.Invoke();
			Pump(() => !ServerEquips().Contains(plain) && !page.confirm_Button.interactable, "upgrade");
			Dictionary<string, object> survivor = ServerRow("equipBag", "equipBagID", favourite);
			Assert.Equal(2, GS.P.Int(survivor, "level"));
			Assert.True(GS.P.Bool(survivor, "favourite"));
			// The surviving favourite becomes the next plan's selected target.
			Assert.Equal(favourite, Cells(page).Single(x => x.data.selection == 1).data.equipmentData.bagID);
		}

		#endregion

		#region hero upgrade

		/// <summary>
		/// Bag id of the player's only hero with this card id in the server's bag table; the tests
		/// pass card 1, which the new user already holds.
		/// </summary>
		int StartingHero(int cardID)
		{
			lock (GS.Store.Lock)
				return GS.P.Int(player.Table("bag").Single(x => GS.P.Int(x, "cardID") == cardID), "bagID");
		}

		/// <summary>
		/// Two materials at 100 coins each cost 200, taking 1000 to 800.
		/// </summary>
		[Fact]
		public void HeroUpgrade_PickTwoMaterials_PreviewCostAndLevel_ConfirmPowersUp_AndTheResultRefreshesThePage()
		{
			// Card 1 (element 1) in the team is the target; a new card 2 (element 2, 100 exp) and card 6 (element 1,
			// 200 x 1.5) are fed: 400 exp, just the exp of level 5, which the hero reaches only above it.
			Login(1000, new int[0][], new[] { 2, 6 });
			int target = StartingHero(1);
			UIHeroUpgrade_MainUICanvas page = OpenUpgrade(target);
			// Materials come from the local DB: heroes outside the team with card 2 or 6, in DB
			// order, which is also the order they are tapped and shown in the picked slots.
			List<int> materials = DB.GetInstance().getBag(player.userID, true).Where(x => !x.hasTeam && (x.cardID == 2 || x.cardID == 6)).Select(x => x.bagID).ToList();
			// The list fills after the page opens, so the test waits for it.
			Pump(() => Cells(page).Count() == materials.Count, "materials listed");
			// The team's heroes cannot be fed: only the two new ones are listed.
			Assert.Equal(materials.OrderBy(x => x), Cells(page).Select(x => BagID(x.data)).OrderBy(x => x));
			// With nothing picked the action button is disabled.
			Assert.False(page.actionButton.interactable);

			Tap(page, materials[0]);
			Tap(page, materials[1]);
			Assert.Equal("200", page.cost_Label.text);
			Assert.Equal("1", page.heroLevelFrom_Label.text);
			Assert.Equal("4", page.heroLevelTo_Label.text);
			Assert.Equal("+400", page.exp_Label.text);
			Assert.Equal(materials, page.selectHeroesContainer_RTs.Take(2).Select(rt => rt.GetComponentInChildren<SlotIcon>().data.heroData.bagID));
			// The highlight is on because the coins cover the cost.
			Assert.True(page.actionButtonHighlightGO.activeSelf);

			page.OnClicked_Confirmed();
			PressOK<UIHeroUpgrade_Confirmation>();
			// The first wait is for the server's reply to reach the page, the second for the
			// result display to finish and release input.
			Pump(() => page.resultLevelInfoRT.gameObject.activeSelf, "power-up reply");
			Pump(() => page.actionPanel.activeSelf && !EventSystemManager.isPopupHolding, "result");

			// The server levels the hero as the preview does, past a level's exp and not at it (a great success
			// may have raised the gain).
			BagHeroes hero = DB.GetInstance().getBag(player.userID, true).Single(x => x.bagID == target);
			// For example, if the level's exp were 300 and the next level's 600, the hero's exp
			// must lie between 301 and 600.
			Assert.InRange(hero.exp, DB.GetInstance().heroExp(hero.cardID, hero.level) + 1, DB.GetInstance().heroExp(hero.cardID, hero.level + 1));
			Assert.Equal(GS.P.Int(ServerRow("bag", "bagID", target), "exp"), hero.exp);
			Assert.Equal(800, GlobalData.GetInstance().playerProfile.coin);
			Assert.Equal(hero.level.ToString(), page.heroLevelFrom_Label.text);
			// The bar shows the part of the level's exp the hero holds.
			int levelExp = DB.GetInstance().heroExp(hero.cardID, hero.level);
			// With those numbers and 400 exp the bar is (400 − 300) / (600 − 300) ≈ 0.333,
			// compared to three decimal places.
			Assert.Equal((hero.exp - levelExp) / (float)(DB.GetInstance().heroExp(hero.cardID, hero.level + 1) - levelExp), page.levelControl.progressImage.fillAmount, 3);
			// Both materials were consumed and team heroes are never listed, so no cell remains
			// and the picked slots are emptied.
			Assert.Empty(Cells(page));
			Assert.Equal("0", page.cost_Label.text);
			Assert.All(page.selectHeroesContainer_RTs, rt => Assert.Null(rt.GetComponentInChildren<SlotIcon>().data));

			// Back returns to the hero bag.
			page.OnClickBack();
			Pump(() => !main.fading && main.currentCanvas is UIHeroBag_MainUICanvas && main.currentCanvas.isShown, "hero bag");
		}

		/// <summary>
		/// Six materials, two of them card 4: once five are picked a sixth tap is ignored and the
		/// cost is 5 × 100 = 500; dropping the first brings it to 400 and moves the other four up a
		/// slot.
		/// </summary>
		[Fact]
		public void HeroUpgrade_AtMostFiveMaterials_AndTappingAPickedOneAgainDropsIt()
		{
			Login(5000, new int[0][], new[] { 4, 5, 6, 7, 8, 4 });
			UIHeroUpgrade_MainUICanvas page = OpenUpgrade(StartingHero(1));
			// At least six waits for the list to fill; the equality check then proves no more than
			// six are listed.
			Pump(() => Cells(page).Count() >= 6, "materials listed");
			List<int> materials = Cells(page).Select(x => BagID(x.data)).ToList();
			Assert.Equal(6, materials.Count);

			foreach (int id in materials)
				Tap(page, id);
			Assert.Equal("500", page.cost_Label.text);
			Assert.Equal("5/5", page.GetComponentInChildren<HeroListContainer>().count_Label.text);
			Assert.Equal(materials.Take(5), page.selectHeroesContainer_RTs.Select(rt => rt.GetComponentInChildren<SlotIcon>().data.heroData.bagID));
			// selection 0 means the sixth hero was not picked.
			Assert.Equal(0, Cells(page).Single(x => BagID(x.data) == materials[5]).data.selection);

			Tap(page, materials[0]);
			Assert.Equal("400", page.cost_Label.text);
			Assert.Equal(materials.Skip(1).Take(4), page.selectHeroesContainer_RTs.Take(4).Select(rt => rt.GetComponentInChildren<SlotIcon>().data.heroData.bagID));
			Assert.Null(page.selectHeroesContainer_RTs[4].GetComponentInChildren<SlotIcon>().data);
		}

		[Fact]
		public void HeroUpgrade_NotEnoughCoins_ShowsAMessageInsteadOfTheConfirmation_AndSendsNothing()
		{
			// 50 coins against a 100-coin material.
			Login(50, new int[0][], new[] { 4 });
			UIHeroUpgrade_MainUICanvas page = OpenUpgrade(StartingHero(1));
			Pump(() => Cells(page).Any(), "material listed");
			int material = Cells(page).Single().data.heroData.bagID;
			Tap(page, material);
			Assert.Equal("100", page.cost_Label.text);
			Assert.True(page.actionButton.interactable);
			// The action button stays enabled; only the missing highlight shows the coins fall
			// short.
			Assert.False(page.actionButtonHighlightGO.activeSelf);

			page.OnClicked_Confirmed();
			// Five frames give the page time to react; a popup appears but not the confirmation,
			// no request starts and the material stays in the server's bag.
			EngineLoop.Run(5);
			Assert.NotNull(MainUIPopUpController.currentPopup);
			Assert.Null(UnityEngine.Object.FindObjectOfType<UIHeroUpgrade_Confirmation>());
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<API.ServerEventListener>());
			Assert.NotNull(ServerRow("bag", "bagID", material));
		}

		#endregion
	}
}
