/*
 * Shows a popup offering to spend one ticket of the given type to recover a stage whose play limit
 * is used up. If the player holds at least one ticket, SetupAndShow builds a Back/OK pair;
 * otherwise it builds a single OK button. It then registers the popup. Each button adds its
 * callback to onAfterDismiss and unregisters, so the callback runs only after the popup has been
 * dismissed.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MainUIStageLimitRecoverPopup : MainUIPopUp
{
	public GameObject option_Prefab;
	public RectTransform optionContainer_RT;
	public Image assetImage;
	public Text assetTitle;
	public Text assetDescription;

	Action onRecovered;
	Action onBack;
	
	UserAsset ticket;
	public GameObject recoverDescription_GO;
	public GameObject recoverTicket_GO;
	public void SetupAndShow(UserAsset.Type ticketType, Action onRecovered, Action onBack)
	{
		this.ticket = new UserAsset(ticketType, 1);

		// With zero tickets, the description and ticket panels are hidden and the lone OK button
		// behaves like Back, calling onBack.
		if (ticket.userHoldingCount >= 1)
		{
			recoverDescription_GO.SetActive(true);
			recoverTicket_GO.SetActive(true);
			assetImage.sprite = ticket.sprite;
			assetTitle.text = ticket.titleFull;
			assetDescription.text = Translate.T("STAGE_TIMELIMIT_RECOVER_DESCRIPTION", ticket.titleFull);
			SetupAssetPanel(false, ticket.type, UserAsset.Type.NONE);


			var backButtonData = new MainUIGeneralPopup_ButtonData(StringDefine.BACK, () =>
			{
				onAfterDismiss += () =>
				{
					onBack();
				};
				Unregister();
			}).SetBackAction(true).SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK);

			var okButtonData = new MainUIGeneralPopup_ButtonData(StringDefine.OK, () =>
			{
				onAfterDismiss += () =>
				{
					onRecovered();
				};
				Unregister();
			});

			SetupButton(backButtonData, okButtonData);
		}
		else
		{
			recoverDescription_GO.SetActive(false);
			recoverTicket_GO.SetActive(false);
			var okButtonData = new MainUIGeneralPopup_ButtonData(StringDefine.OK, () =>
			{
				onAfterDismiss += () =>
				{
					onBack();
				};
				Unregister();
			}).SetBackAction(true);

			SetupButton(okButtonData);
		}

		Register();
	}
}
