using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The battle UI of a hunting (co-op) battle: everything of BattleUIController plus the four
/// player slots (hero, SP, moved mark, chat bubbles), the pass button, the turn timer, the
/// progress text, the mid-join loading cover and the chat log with its message and emoji input.
/// </summary>
public class BattleUIController_Hunter : BattleUIController
{
	const int MAX_CHAT_LOG = 50;

	/// <summary>
	/// The four player slots, 1P to 4P.
	/// </summary>
	public UIBattle_HuntingSlotIcon[] huntingSlotIcons;
	public GameObject passButtonGO;
	public Button passButton;
	public GameObject timerGO;
	public Text timerLabel;
	public GameObject progressGO;
	public Text progressLabel;
	public Color progressNaturalColor = Color.white;
	public Color progressWarningColor = Color.red;
	public GameObject midJoinLoadingGO;
	public GameObject chatPanelGO;
	public InputField chatInput;
	public Text chatLogLabel;

	/// <summary>
	/// The chat of this battle, oldest first (at most MAX_CHAT_LOG lines).
	/// </summary>
	public List<HunterChatData> chatDataList = new List<HunterChatData>();

	private HunterGameData hunterGameData;

	/// <summary>
	/// The scene's battle UI (it registers itself in Awake), when it is the hunting one.
	/// </summary>
	public static BattleUIController_Hunter instance
	{
		get
		{
			BattleUIController_Hunter hunter = mInstance as BattleUIController_Hunter;
			if (hunter == null)
			{
				hunter = FindObjectOfType<BattleUIController_Hunter>();
				if (hunter != null)
				{
					mInstance = hunter;
				}
			}
			return hunter;
		}
	}

	private TempSceneController_Hunter sceneController
	{
		get { return TempSceneController_Hunter.hunterInstance; }
	}

	/// <summary>
	/// Sets up the player slots, then the common battle UI in its hunting form (whose SP gauges reach
	/// the slots), then the other hunting parts.
	/// </summary>
	public void setup(HunterGameData data)
	{
		setupHunterUI(data);
		setup(data, true);
		hidePass(false);
		hideProgressText();
		if (chatPanelGO != null)
		{
			chatPanelGO.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the four player slots from the seats (an empty seat shows the empty slot).
	/// </summary>
	public void setupHunterUI(HunterGameData data)
	{
		hunterGameData = data;
		int myIndex = sceneController != null ? sceneController.myPlayerIndex : -1;
		for (int i = 0; i < huntingSlotIcons.Length; i++)
		{
			if (huntingSlotIcons[i] == null)
			{
				continue;
			}
			HunterUserData user = (data != null && data.users != null && i < data.users.Count) ? data.users[i] : null;
			huntingSlotIcons[i].Setup(user, i, i == myIndex);
		}
	}

	/// <summary>
	/// Shows each seat's current hero in its slot.
	/// </summary>
	public void updateBattleUIHunterTeammate(List<Heros> heroesList)
	{
		if (heroesList == null)
		{
			return;
		}
		for (int i = 0; i < huntingSlotIcons.Length && i < heroesList.Count; i++)
		{
			if (huntingSlotIcons[i] != null && heroesList[i] != null)
			{
				huntingSlotIcons[i].UpdateHero(heroesList[i]);
			}
		}
	}

	/// <summary>
	/// Highlights the slot of the seat whose turn it is.
	/// </summary>
	public void setTeammateCurrent(int index)
	{
		for (int i = 0; i < huntingSlotIcons.Length; i++)
		{
			if (huntingSlotIcons[i] != null)
			{
				huntingSlotIcons[i].SetCurrent(i == index);
			}
		}
	}

	/// <summary>
	/// Refreshes the moved marks of the slots from the seats.
	/// </summary>
	public void UpdateUserStatus(List<HunterUserData> users)
	{
		if (users == null)
		{
			return;
		}
		for (int i = 0; i < huntingSlotIcons.Length && i < users.Count; i++)
		{
			if (huntingSlotIcons[i] != null)
			{
				huntingSlotIcons[i].UpdateUserStatus(users[i]);
			}
		}
	}

	/// <summary>
	/// The hero's SP also moves its seat's slot gauge (through the hunting scene).
	/// </summary>
	public override void updateSp(Heros hero)
	{
		base.updateSp(hero);
		if (hero != null && hero.mSuperSkillControl != null)
		{
			sceneController.UpdateSP(hero);
		}
	}

	/// <summary>
	/// Moves the SP gauge of the slot whose seat owns the hero.
	/// </summary>
	public void UpdateSP(Heros hero)
	{
		int seat = getSeatOfHero(hero);
		if (seat >= 0 && seat < huntingSlotIcons.Length && huntingSlotIcons[seat] != null)
		{
			huntingSlotIcons[seat].UpdateSP(hero);
		}
	}

	private int getSeatOfHero(Heros hero)
	{
		if (hero == null || sceneController == null)
		{
			return -1;
		}
		List<List<Heros>> seats = sceneController.hunterHeroList;
		for (int i = 0; i < seats.Count; i++)
		{
			if (seats[i] != null && seats[i].Contains(hero))
			{
				return i;
			}
		}
		return -1;
	}

	public void showMessage(int playerIndex, string text)
	{
		if (playerIndex >= 0 && playerIndex < huntingSlotIcons.Length && huntingSlotIcons[playerIndex] != null)
		{
			huntingSlotIcons[playerIndex].ShowMessage(text);
		}
	}

	public void showEmoji(int playerIndex, int emoji)
	{
		if (playerIndex >= 0 && playerIndex < huntingSlotIcons.Length && huntingSlotIcons[playerIndex] != null)
		{
			huntingSlotIcons[playerIndex].ShowEmotion(emoji);
		}
	}

	/// <summary>
	/// Adds a line to the chat log (the oldest line goes once the log is full).
	/// </summary>
	public void setchatData(HunterChatData data)
	{
		if (data == null)
		{
			return;
		}
		chatDataList.Add(data);
		while (chatDataList.Count > MAX_CHAT_LOG)
		{
			chatDataList.RemoveAt(0);
		}
		refreshChatLog();
	}

	private void refreshChatLog()
	{
		if (chatLogLabel == null)
		{
			return;
		}
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int i = 0; i < chatDataList.Count; i++)
		{
			HunterChatData d = chatDataList[i];
			sb.Append(d.i + 1).Append("P ").Append(d.userName).Append(": ");
			if (d.isEmoji)
			{
				sb.Append("[emoji ").Append(d.emoji).Append("]");
			}
			else
			{
				sb.Append(d.text);
			}
			sb.Append('\n');
		}
		chatLogLabel.text = sb.ToString();
	}

	/// <summary>
	/// A slot was tapped: opens or closes the chat panel (log, message and emoji input).
	/// </summary>
	public void onClickTeammate()
	{
		if (chatPanelGO != null)
		{
			chatPanelGO.SetActive(!chatPanelGO.activeSelf);
			if (chatPanelGO.activeSelf)
			{
				refreshChatLog();
			}
		}
	}

	/// <summary>
	/// Send button of the chat panel.
	/// </summary>
	public void onClickSendMessage()
	{
		if (chatInput == null || string.IsNullOrEmpty(chatInput.text) || sceneController == null)
		{
			return;
		}
		sceneController.sendMessage(chatInput.text);
		chatInput.text = string.Empty;
	}

	/// <summary>
	/// Emoji buttons of the chat panel.
	/// </summary>
	public void onClickEmoji(int emoji)
	{
		if (sceneController != null)
		{
			sceneController.sendEmoji(emoji);
		}
	}

	/// <summary>
	/// Shows the pass button at the start of the local player's turn; it works only when the
	/// room allows passing.
	/// </summary>
	public void showPass()
	{
		if (passButtonGO != null)
		{
			passButtonGO.SetActive(true);
		}
		if (passButton != null)
		{
			passButton.interactable = hunterGameData == null || hunterGameData.canPass;
		}
		if (timerGO != null)
		{
			timerGO.SetActive(true);
		}
	}

	/// <summary>
	/// Hides the pass button; the turn timer stays only when keepTimer is set.
	/// </summary>
	public void hidePass(bool keepTimer)
	{
		if (passButtonGO != null)
		{
			passButtonGO.SetActive(false);
		}
		if (!keepTimer && timerGO != null)
		{
			timerGO.SetActive(false);
		}
	}

	/// <summary>
	/// Leaves the pass button shown but not usable.
	/// </summary>
	public void disablePass()
	{
		if (passButton != null)
		{
			passButton.interactable = false;
		}
	}

	/// <summary>
	/// Pass button.
	/// </summary>
	public void onClickPass()
	{
		if (sceneController != null && (hunterGameData == null || hunterGameData.canPass))
		{
			sceneController.pass();
		}
	}

	/// <summary>
	/// Closes the local player's turn controls: the pass button and the chat panel.
	/// </summary>
	public void hideAllUI()
	{
		hidePass(true);
		if (chatPanelGO != null)
		{
			chatPanelGO.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the seconds left of the turn, rounded up (nothing below zero).
	/// </summary>
	public void setTimer(float timeLeft)
	{
		if (timerLabel != null)
		{
			timerLabel.text = Mathf.Max(0, Mathf.CeilToInt(timeLeft)).ToString();
		}
	}

	public void ShowProgressText(string text, HudHuntingProgressType type)
	{
		if (progressLabel != null)
		{
			progressLabel.text = text;
			progressLabel.color = type == HudHuntingProgressType.WARNING ? progressWarningColor : progressNaturalColor;
		}
		if (progressGO != null)
		{
			progressGO.SetActive(!string.IsNullOrEmpty(text));
		}
	}

	public void hideProgressText()
	{
		if (progressGO != null)
		{
			progressGO.SetActive(false);
		}
	}

	public void showMidJoinLoading()
	{
		if (midJoinLoadingGO != null)
		{
			midJoinLoadingGO.SetActive(true);
		}
	}

	public void hideMidJoinLoading()
	{
		if (midJoinLoadingGO != null)
		{
			midJoinLoadingGO.SetActive(false);
		}
	}
}
