/*
 * Shows one player's slot in the hunting battle HUD: hero icon, player number, moved mark, chat
 * bubbles and a round SP gauge, or an empty placeholder when no user is given. UpdateSP sets a
 * target fill, and FixedUpdate moves the displayed value toward it at a fixed rate, rotating the
 * gauge image to match. Public updates return early while no user is set, so an empty slot ignores
 * hero, status, SP and chat calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattle_HuntingSlotIcon : iMono
{
	private HunterUserData userData;

	private Heros heroData;

	private bool isMe;

	private int index = -1;

	public Animator animator;

	public Image heroIconImage;

	public Sprite[] playerNumberPanelSprites;

	public Image playerNumberPanelImage;

	public GameObject mainGO;

	public GameObject emptyGO;

	public GameObject movedGO;

	public Text playerNumberLabel;

	public Text emptyNumberLabel;

	private UIBattle_ChatBubble_Base currentChatBubble;

	public RectTransform chatBubbleContainerRT;

	public GameObject chatBubbleMessagePrefab;

	public GameObject chatBubbleEmotionPrefab;

	public Image spImage;

	public Sprite[] spBarSprites;

	/// <summary>
	/// Team of the hero the gauge follows. It is -1 until Setup or UpdateHero sets it, and UpdateSP
	/// ignores heroes of any other team.
	/// </summary>
	private int currentTeamID = -1;

	private float spOffsetPerSecond = 1f;

	/// <summary>
	/// Both values start at -1, so FixedUpdate changes nothing until UpdateSP supplies a real
	/// value.
	/// </summary>
	private float currentSP = -1f;

	private float displaySP = -1f;

	public RectTransform rescaler_RT;

	private float lastRectSize = -1f;

	public void Setup(HunterUserData userData, int index, bool isMe)
	{
		this.userData = userData;
		if (userData != null)
		{
			if (userData.stageHero.Count > 0)
			{
				// The first stage hero sets the initial icon and gauge sprite, and the gauge is
				// tied to team 0.
				UpdateHeroSprite((int)userData.stageHero[0].cardNo);
				UpdateSpBarSprite(userData.stageHero[0].element);
				currentTeamID = 0;
			}
			// The index is zero-based, so index 0 shows "1P".
			playerNumberLabel.text = index + 1 + "P";
			UpdateUserStatus(userData);
			// The flag is recomputed from the battle's own player index. Sprite 0 marks the local
			// player, and sprite 1 everyone else.
			isMe = (index == TempSceneController.GetInstance().getMyPlayerIndex());
			playerNumberPanelImage.sprite = playerNumberPanelSprites[(!isMe) ? 1 : 0];
			animator.SetBool("isActivate", false);
		}
		else
		{
			emptyNumberLabel.text = index + 1 + "P";
			animator.SetBool("isActivate", false);
		}
		mainGO.SetActive(userData != null);
		emptyGO.SetActive(userData == null);
	}

	public void UpdateHero(Heros heroData)
	{
		if (userData == null)
		{
			return;
		}
		this.heroData = heroData;
		currentTeamID = (int)heroData.teamID;
		UpdateHeroSprite((int)heroData.characterID);
		UpdateSpBarSprite(heroData.element);
		// SP is applied without animation, so a hero change snaps the gauge instead of sliding
		// from the previous hero's value.
		UpdateSP(heroData, false);
	}

	private void UpdateHeroSprite(int heroID)
	{
		heroIconImage.sprite = UIHeroData.GetHeroSprite(heroID, UIHeroData.SpriteType.ICON);
	}

	private void UpdateSpBarSprite(Nature.Element element)
	{
		// The element value is shifted down by one, so element 1 uses sprite 0.
		spImage.sprite = spBarSprites[(int)(element - 1)];
	}

	public void SetCurrent(bool isCurrent)
	{
		if (userData == null)
		{
			return;
		}
		animator.SetBool("isActivate", isCurrent);
	}

	public void UpdateUserStatus(HunterUserData userData)
	{
		if (userData == null)
		{
			return;
		}
		this.userData = userData;
		movedGO.SetActive(userData.moved);
	}

	public void ShowEmotion(int emotionID)
	{
		if (userData == null)
		{
			return;
		}
		// Only one bubble is shown at a time: the previous one is hidden before the new one is
		// created.
		CheckRemoveCurrentBubble();
		UIBattle_ChatBubble_Emotion uIBattle_ChatBubble_Emotion = InstantiateAt<UIBattle_ChatBubble_Emotion>(chatBubbleEmotionPrefab, chatBubbleContainerRT, false);
		uIBattle_ChatBubble_Emotion.SetupAndShow(emotionID);
		currentChatBubble = uIBattle_ChatBubble_Emotion;
	}

	public void ShowMessage(string message)
	{
		if (userData == null)
		{
			return;
		}
		CheckRemoveCurrentBubble();
		UIBattle_ChatBubble_Message uIBattle_ChatBubble_Message = InstantiateAt<UIBattle_ChatBubble_Message>(chatBubbleMessagePrefab, chatBubbleContainerRT, false);
		uIBattle_ChatBubble_Message.SetupAndShow(userData.name, message);
		currentChatBubble = uIBattle_ChatBubble_Message;
	}

	private void CheckRemoveCurrentBubble()
	{
		if (currentChatBubble != null)
		{
			currentChatBubble.Hide();
			currentChatBubble = null;
		}
	}

	public void OnClicked()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		BattleUIController_Hunter.instance.onClickTeammate();
	}

	public void UpdateSP(Heros heroData, bool haveAnimation = true)
	{
		if (userData == null)
		{
			return;
		}
		if ((int)heroData.teamID == currentTeamID)
		{
			// Fill ratio clamped to 0..1; for example, 30 of 120 SP gives 0.25. With animation on,
			// the displayed value then moves toward it in FixedUpdate.
			currentSP = Mathf.Clamp((float)heroData.mSuperSkillControl.currentSP / (float)heroData.mSuperSkillControl.maxSP, 0f, 1f);
			if (!haveAnimation)
			{
				displaySP = currentSP;
				RefreshSpDisplay();
			}
		}
	}

	private void FixedUpdate()
	{
		if (displaySP != currentSP)
		{
			// At 1 unit per second, going from empty to full takes one second, and going from 0.2
			// to 0.8 takes 0.6 s.
			float num = spOffsetPerSecond * Time.deltaTime;
			if (displaySP > currentSP)
			{
				// Max and Min stop each step at the target, so the displayed value never
				// overshoots.
				displaySP = Mathf.Max(currentSP, displaySP - num);
			}
			else if (displaySP < currentSP)
			{
				displaySP = Mathf.Min(currentSP, displaySP + num);
			}
			RefreshSpDisplay();
		}
	}

	private void RefreshSpDisplay()
	{
		// Maps 0 to 180 degrees and 1 to 0 degrees; 0.5 gives 90.
		spImage.rectTransform.localEulerAngles = new Vector3(0f, 0f, Mathf.Lerp(180f, 0f, displaySP));
	}

	/// <summary>
	/// Uniform scale that fits rescaler_RT inside this object's rect. For example, a 200 by 100
	/// rect over a 100 by 100 child gives min(2, 1) = 1.
	/// </summary>
	private float scale => Mathf.Min(rectWidth / rescaler_RT.rect.width, rectHeight / rescaler_RT.rect.height);

	private float rectSize => rectWidth * rectHeight;

	private void OnRectTransformDimensionsChange()
	{
		// Rescales only when the rect area differs from the last area seen.
		if (lastRectSize != rectSize)
		{
			lastRectSize = rectSize;
			rescaler_RT.localScale = new Vector3(scale, scale, scale);
		}
	}
}
