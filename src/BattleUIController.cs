using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The battle HUD: hero icons (current, moved, dead, low HP, SP), combo, wave and turn banners,
/// the flick force bar, the item popup, the continue popup after a loss, alerts and system
/// messages. One per battle scene (BattleUIController_Hunter in a hunting battle).
/// </summary>
public class BattleUIController : MonoBehaviour
{
	public enum BattleUIFlow
	{
		NORMAL = 0,
		SKILL,
		ITEM,
		REVIVE,
		CONTINUE,
		MENU,
	}

	public enum IconState
	{
		NORMAL = 0,
		CURRENT,
		MOVED,
		DIE,
	}

	protected static BattleUIController mInstance;

	public static BattleUIController getInstance()
	{
		if (mInstance == null)
			mInstance = new GameObject("BattleUIController").AddComponent<BattleUIController>();
		return mInstance;
	}

	public Camera mCamera;
	public BattleUIHud hud;
	public BattleItemPopup battleItemPopup;
	public GameObject preloading;
	public GameObject forceBar;
	public GameObject monsterTurn;
	public GameObject continuePopup;
	// The battle menu (UIStageInfo_InGame_PopUp), made anew each time it opens.
	public GameObject menuPopup_Prefab;
	public GameObject cutScene;
	public GameObject fullScreenEffectRoot;
	public Text bannerText;
	public Text comboText;
	public Text systemMessageText;

	public bool isHunter;
	public BattleUIFlow flow = BattleUIFlow.NORMAL;
	protected GameData gameData;

	protected Dictionary<Heros, IconState> iconState = new Dictionary<Heros, IconState>();
	protected Dictionary<Heros, bool> iconLowHp = new Dictionary<Heros, bool>();
	protected Dictionary<Heros, float> iconSp = new Dictionary<Heros, float>();
	protected List<UIBattle_Component> components = new List<UIBattle_Component>();

	/// <summary>
	/// The shop item bought to continue after a loss (from the stage's continue offer).
	/// </summary>
	public int continueShopID;
	public int continueShopItemID;
	/// <summary>
	/// Seconds a banner (stage start, next wave, your turn) stays on screen.
	/// </summary>
	public float bannerTime = 1.2f;

	protected virtual void Awake()
	{
		mInstance = this;
		if (hud == null)
			hud = gameObject.AddComponent<BattleUIHud>();
		if (battleItemPopup == null)
			battleItemPopup = gameObject.AddComponent<BattleItemPopup>();
	}

	protected virtual void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	/// <summary>
	/// Fills the HUD for the stage: hero icons, wave, and the battle components under this UI.
	/// </summary>
	public virtual void setup(GameData gameData, bool isHunter)
	{
		this.gameData = gameData;
		this.isHunter = isHunter;
		iconState.Clear();
		iconLowHp.Clear();
		iconSp.Clear();
		TempSceneController scene = TempSceneController.GetInstance();
		if (scene != null)
		{
			foreach (Heros h in scene.heroesList)
			{
				if (h == null)
					continue;
				iconState[h] = IconState.NORMAL;
				updateSp(h);
			}
			hud.SetWave(1, Mathf.Max(1, (int)scene.totalWave));
		}
		components.Clear();
		components.AddRange(GetComponentsInChildren<UIBattle_Component>(true));
		foreach (UIBattle_Component c in components)
			c.Setup(this, gameData);
		setBattleUIFlow(BattleUIFlow.NORMAL, false);
	}

	/// <summary>
	/// Lets every battle component show a saved state.
	/// </summary>
	public void refresh(TempSceneControllerData data)
	{
		foreach (UIBattle_Component c in components)
			c.Refresh(data);
	}

	#region hero icons

	public IconState getIconState(Heros hero)
	{
		IconState s;
		return hero != null && iconState.TryGetValue(hero, out s) ? s : IconState.NORMAL;
	}

	public void setIconNormal(Heros hero)
	{
		if (hero != null)
			iconState[hero] = IconState.NORMAL;
	}

	public void setIconCurrent(Heros hero)
	{
		if (hero == null)
			return;
		// Only one icon is current at a time.
		foreach (Heros h in new List<Heros>(iconState.Keys))
		{
			if (iconState[h] == IconState.CURRENT)
				iconState[h] = IconState.NORMAL;
		}
		iconState[hero] = IconState.CURRENT;
	}

	public void setIconMoved(Heros hero)
	{
		if (hero != null)
			iconState[hero] = IconState.MOVED;
	}

	public void setIconDie(Heros hero)
	{
		if (hero != null)
		{
			iconState[hero] = IconState.DIE;
			iconLowHp[hero] = false;
		}
	}

	/// <summary>
	/// Marks the icon of a hero under a fifth of its HP.
	/// </summary>
	public void checkIconLowHp(Heros hero)
	{
		if (hero == null)
			return;
		float max = (float)hero.maxHP;
		iconLowHp[hero] = max > 0f && (float)hero.hP > 0f && (float)hero.hP < max * 0.2f;
	}

	public bool isIconLowHp(Heros hero)
	{
		bool low;
		return hero != null && iconLowHp.TryGetValue(hero, out low) && low;
	}

	/// <summary>
	/// The SP gauge of the hero's icon, from 0 to 1.
	/// </summary>
	public virtual void updateSp(Heros hero)
	{
		if (hero == null || hero.mSuperSkillControl == null)
			return;
		float max = (float)hero.mSuperSkillControl.maxSP;
		iconSp[hero] = max > 0f ? Mathf.Clamp01((float)hero.mSuperSkillControl.currentSP / max) : 0f;
	}

	public float getSp(Heros hero)
	{
		float v;
		return hero != null && iconSp.TryGetValue(hero, out v) ? v : 0f;
	}

	public void playIconGainSpAnim(Heros hero)
	{
		updateSp(hero);
		if (hero != null)
			AttackEffectController.getInstance().PlayEffect("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_sp_up", 1f, hero.transform);
	}

	#endregion

	#region HUD state

	public void setCombo(int combo)
	{
		if (comboText != null)
		{
			comboText.text = combo > 1 ? combo + " COMBO" : string.Empty;
			comboText.gameObject.SetActive(combo > 1);
		}
	}

	public void setMonsterTurn(bool on)
	{
		if (monsterTurn != null)
			monsterTurn.SetActive(on);
	}

	public void showForceBar(bool show)
	{
		if (forceBar != null)
			forceBar.SetActive(show);
	}

	public virtual void setBattleUIFlow(BattleUIFlow flow, bool showForceBar)
	{
		this.flow = flow;
		this.showForceBar(showForceBar && flow == BattleUIFlow.NORMAL);
		if (flow != BattleUIFlow.ITEM && battleItemPopup != null)
			battleItemPopup.hide();
		if (flow != BattleUIFlow.CONTINUE && continuePopup != null)
			continuePopup.SetActive(false);
	}

	public void showPreloading()
	{
		if (preloading != null)
			preloading.SetActive(true);
	}

	public void hidePreloading()
	{
		if (preloading != null)
			preloading.SetActive(false);
	}

	public void ShowSystemMessage(string text)
	{
		StopCoroutine("hideSystemMessage");
		if (systemMessageText != null)
		{
			systemMessageText.text = text;
			systemMessageText.gameObject.SetActive(true);
		}
		StartCoroutine("hideSystemMessage");
	}

	IEnumerator hideSystemMessage()
	{
		yield return new WaitForSeconds(3f);
		if (systemMessageText != null)
			systemMessageText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Puts an effect over the whole screen (behind the HUD when bottom).
	/// </summary>
	public void playFullScreenEffect(Transform effect, bool bottom = false)
	{
		if (effect == null)
			return;
		Transform root = fullScreenEffectRoot != null ? fullScreenEffectRoot.transform : transform;
		effect.SetParent(root, false);
		effect.localPosition = new Vector3(0f, 0f, bottom ? 10f : -10f);
		if (bottom)
			effect.SetAsFirstSibling();
		else
			effect.SetAsLastSibling();
		effect.gameObject.SetActive(true);
	}

	#endregion

	#region banners

	protected IEnumerator showBanner(string text, float time)
	{
		if (bannerText != null)
		{
			bannerText.text = text;
			bannerText.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(time);
		if (bannerText != null)
			bannerText.gameObject.SetActive(false);
	}

	/// <summary>
	/// The stage banner with its name and main objective.
	/// </summary>
	public IEnumerator startGame()
	{
		string text = gameData != null && gameData.stageInfo != null ? gameData.stageInfo.stageName : string.Empty;
		if (gameData != null)
		{
			foreach (StageObjectiveServerData o in gameData.objectives)
			{
				if (o.isMain)
				{
					text += "\n" + o.translatedDescription;
					break;
				}
			}
		}
		yield return StartCoroutine(showBanner(text, bannerTime));
	}

	public IEnumerator showNextWave(int wave, int totalWave)
	{
		hud.SetWave(wave, totalWave);
		yield return StartCoroutine(showBanner("WAVE " + wave + "/" + totalWave, bannerTime));
	}

	public IEnumerator showBossWave()
	{
		yield return StartCoroutine(showBanner("BOSS", bannerTime));
	}

	public void showYourTurn()
	{
		StartCoroutine(showBanner(Translate.T("HUNTER_YOUR_TURN"), bannerTime));
	}

	/// <summary>
	/// The skill cut-in: the hero's picture and the skill name.
	/// </summary>
	public IEnumerator showCutScene(SkillServerData skill, int characterID, Nature.Element element)
	{
		if (cutScene != null)
			cutScene.SetActive(true);
		string name = skill != null ? skill.name : string.Empty;
		yield return StartCoroutine(showBanner(name, 1f));
		if (cutScene != null)
			cutScene.SetActive(false);
	}

	/// <summary>
	/// The win or lose banner at the end of the battle.
	/// </summary>
	public IEnumerator showEndGame(bool isWin)
	{
		setBattleUIFlow(BattleUIFlow.NORMAL, false);
		yield return StartCoroutine(showBanner(isWin ? "STAGE CLEAR" : "FAILED", bannerTime * 2f));
	}

	#endregion

	#region popups

	public void showAlertPopup(string textKey, string okText, Action callback, string title)
	{
		UIController.getInstance().showAlertPopup(Translate.T(textKey), okText, () => {
			if (callback != null)
				callback();
		}, title);
	}

	public void closePopup()
	{
		if (battleItemPopup != null)
			battleItemPopup.hide();
		if (continuePopup != null)
			continuePopup.SetActive(false);
		flow = BattleUIFlow.NORMAL;
	}

	public void PromptDownloadError()
	{
		UIController.getInstance().PromptDownloadError();
	}

	/// <summary>
	/// The lose popup: buy a continue or give up.
	/// </summary>
	public void showContinue()
	{
		flow = BattleUIFlow.CONTINUE;
		showForceBar(false);
		if (continuePopup != null)
			continuePopup.SetActive(true);
	}

	public void hideContinue()
	{
		if (continuePopup != null)
			continuePopup.SetActive(false);
		if (flow == BattleUIFlow.CONTINUE)
			flow = BattleUIFlow.NORMAL;
	}

	public void onClickContinue()
	{
		TempSceneController.GetInstance().submitContinue(continueShopID, continueShopItemID);
	}

	public void onClickGiveUpContinue()
	{
		hideContinue();
		TempSceneController.GetInstance().Continue(false);
	}

	/// <summary>
	/// The answer to buying a continue: the team comes back, or the refusal shows (closing it ends
	/// the request) and the popup stays up.
	/// </summary>
	public void buyCallback(ServerEvent e)
	{
		if (e != null && e.result == ServerEvent.ServerResultCode.SUCCESS)
		{
			hideContinue();
			TempSceneController.GetInstance().Continue(true);
		}
		else
		{
			UIController.getInstance().showErrorPopup(e == null ? null : e.error);
			showContinue();
		}
	}

	/// <summary>
	/// A rebirth ticket was spent: the chosen dead hero comes back where the acting hero stands.
	/// </summary>
	public void reviveOneCallback(Heros current, Heros revive)
	{
		if (revive == null)
			return;
		TempSceneController scene = TempSceneController.GetInstance();
		if (!revive.surival)
		{
			Vector3 pos = current != null ? current.transform.position : revive.mWhereIDied;
			revive.gameObject.SetActive(true);
			revive.transform.localScale = new Vector3(1f, 1f, 1f);
			revive.setPosition(pos.x, pos.y);
			revive.Revive(revive.maxHP);
		}
		setIconNormal(revive);
		// The revived hero is named by its team slot.
		scene.afterReviveOne((int)revive.teamID);
	}

	#region super skill (the HUD's hero icons and skill buttons)

	SuperSkillsController superSkills
	{
		get
		{
			TempSceneController scene = TempSceneController.GetInstance();
			return scene != null ? scene.GetComponent<SuperSkillsController>() : null;
		}
	}

	/// <summary>
	/// A tap on a hero's icon: with its gauge full, on the player's turn, the hero's super skill is
	/// armed and its range shown for aiming. Returns whether it was armed.
	/// </summary>
	public bool onClickHeroIcon(Heros hero)
	{
		int heroID = TempSceneController.GetInstance().heroesList.IndexOf(hero);
		return superSkills != null && heroID >= 0 && hero.mSuperSkillControl != null && superSkills.UseSkill(heroID, hero.mSuperSkillControl);
	}

	/// <summary>Fires the armed skill at what its range holds. Returns whether it fired.</summary>
	public bool onClickConfirmSkill()
	{
		return superSkills != null && superSkills.ConfirmUseSkill();
	}

	/// <summary>Puts the armed skill away before it fires.</summary>
	public void onClickCancelSkill()
	{
		if (superSkills != null)
			superSkills.CancelUseSkill();
	}

	#endregion

	/// <summary>
	/// The HUD's menu button: the battle menu (chapter, stage, wave; back closes it, give up ends
	/// the battle).
	/// </summary>
	public void onClickMenu()
	{
		setBattleUIFlow(BattleUIFlow.MENU, false);
		iMono.InstantiateAt<UIStageInfo_InGame_PopUp>(menuPopup_Prefab, transform).Show(() =>
		{
			if (flow == BattleUIFlow.MENU)
				flow = BattleUIFlow.NORMAL;
		});
	}

	/// <summary>
	/// The menu's give up: the battle ends as lost.
	/// </summary>
	public void onClickMenuGiveUp()
	{
		closePopup();
		TempSceneController.GetInstance().GiveUp();
	}

	#endregion
}
