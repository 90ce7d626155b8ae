/*
 * Fills the popup from a UserAssetCollection and shows it with a single OK button that also
 * answers the back action. Fill sets the title, falling back to a translated default, and hides
 * the description when it is empty. It then loads one slot icon per asset into the container. The
 * icons are kept in slotIcons so OnDestroy can unload them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the assets of a reward (gift, achievement, daily gift ...) with the collection's title
/// and description; OK closes it, then onAfterDismiss runs.
/// </summary>
public class MainUIRewardPopup : MainUIPopUp
{
	public Text title_Label;
	public Text description_Label;
	public RectTransform slotIconContainer_RT;

	protected readonly List<SlotIcon> slotIcons = new List<SlotIcon>();

	public void SetupAndShow(UserAssetCollection userAssetCollection, Action onAfterDismiss = null)
	{
		// The handler is added rather than assigned, so handlers set earlier still run.
		if (onAfterDismiss != null)
			this.onAfterDismiss += onAfterDismiss;

		Fill(userAssetCollection);
		SetupButton(new MainUIGeneralPopup_ButtonData("OK", null, true).SetBackAction(true));
		Register();
	}

	protected void Fill(UserAssetCollection userAssetCollection)
	{
		string title = userAssetCollection.collectionTitle;
		title_Label.text = string.IsNullOrEmpty(title) ? Translate.T("REWARD_POPUP_TITLE") : title;
		description_Label.text = userAssetCollection.collectionDescription ?? string.Empty;
		description_Label.gameObject.SetActive(!string.IsNullOrEmpty(userAssetCollection.collectionDescription));

		foreach (UserAsset userAsset in userAssetCollection.GetAssets())
		{
			SlotIcon slotIcon = SlotIcon.Load(slotIconContainer_RT);
			slotIcon.Setup(new SlotIconData(userAsset).SetItemLayoutType(SlotIcon.ItemLayoutType.QUANTITY_AND_NAME));
			slotIcons.Add(slotIcon);
		}
	}

	void OnDestroy()
	{
		foreach (SlotIcon slotIcon in slotIcons)
		{
			// Icons already destroyed by Unity compare equal to null and are skipped.
			if (slotIcon != null)
				slotIcon.Unload();
		}
	}
}
