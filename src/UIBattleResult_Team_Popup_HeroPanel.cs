using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One hero of the team exp popup: icon, level, exp bar and level-up mark, counting gained exp
/// upward in steps and rolling over one level at a time. An empty team slot shows the empty panel.
/// </summary>
public class UIBattleResult_Team_Popup_HeroPanel : iMono
{
	public RectTransform heroIcon_RT;
	public GameObject main_GO;
	public GameObject empty_GO;

	public Text level_Label;
	public Text expNext_Label;
	public Image levelProgressImage;
	public Image levelUpImage;

	private UIBattleResult_Data.ExpData.HeroData heroData;
	private SlotIcon slotIcon;
	private int expGained;

	public bool isEmptySlot { get { return heroData == null || heroData.isEmptySlot; } }

	public void Setup(UIBattleResult_Data.ExpData.HeroData heroData)
	{
		this.heroData = heroData;

		main_GO.SetActive(!isEmptySlot);
		empty_GO.SetActive(isEmptySlot);
		levelUpImage.gameObject.SetActive(false);
		if (isEmptySlot)
			return;

		slotIcon = SlotIcon.Load(heroIcon_RT);
		slotIcon.Setup(new SlotIconData(heroData.heroData, false, false));

		Draw(heroData.GetExpProgress(heroData.levelFrom, heroData.expFrom));
	}

	/// <summary>
	/// Adds one animation step and reports whether more exp remains and whether this step crossed
	/// into a new level.
	/// </summary>
	public void Refresh(int expGain, out bool haveExpLeft, out bool isLevelUp)
	{
		haveExpLeft = false;
		isLevelUp = false;
		if (isEmptySlot)
			return;

		expGained += expGain;
		// GetExpProgress moves the hero one level up when the exp reaches the level's cap.
		UIBattleResult_Data.ExpData.HeroData.Progress progress = heroData.GetExpProgress(0, heroData.expFrom + Mathf.Min(expGained, heroData.expGain));
		Draw(progress);
		if (progress.isMax)
			return;

		haveExpLeft = expGained < heroData.expGain;
		isLevelUp = progress.isLevelUp;
		if (isLevelUp)
		{
			levelUpImage.gameObject.SetActive(true);
			// Several levels in one step are counted on the next steps, one at a time.
			haveExpLeft = true;
		}
	}

	/// <summary>
	/// Jumps to the final level and exp; returns whether the hero levelled up in this battle.
	/// </summary>
	public bool ForceDone()
	{
		if (isEmptySlot)
			return false;

		expGained = heroData.expGain;
		UIBattleResult_Data.ExpData.HeroData.Progress progress = heroData.GetExpProgress(0, heroData.expTo);
		// Each call rolls over one level at most; the bound only guards against bad data.
		for (int i = 0; i < 1000 && progress.isLevelUp; ++i)
		{
			progress = heroData.GetExpProgress(0, heroData.expTo);
		}
		Draw(progress);
		levelUpImage.gameObject.SetActive(heroData.isLevelUp);
		return heroData.isLevelUp;
	}

	private void Draw(UIBattleResult_Data.ExpData.HeroData.Progress progress)
	{
		level_Label.text = heroData.heroData.level.ToString();
		if (progress.isMax)
		{
			levelProgressImage.fillAmount = 1;
			expNext_Label.text = "MAX";
		}
		else
		{
			// A zero exp span gives NaN or infinity, so the bar is shown as full.
			levelProgressImage.fillAmount = (float.IsNaN(progress.progress) || float.IsInfinity(progress.progress)) ? 1 : progress.progress;
			expNext_Label.text = progress.expRequiredToNext.ToNumberString();
		}
	}

	void OnDestroy()
	{
		if (slotIcon != null)
			slotIcon.Unload();
	}
}
