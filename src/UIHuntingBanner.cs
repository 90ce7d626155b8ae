/*
 * Fills the banner's art and title from UIHuntingData once in Setup. Update then recomputes the
 * remaining-time label every frame against the TimerController clock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The banner of a hunting boss on the hunting pages: its art, name and the time left to hunt it.
/// </summary>
public class UIHuntingBanner : iMono
{
	public RawImage banner_RawImage;
	public Text title_Label;
	public Text remainTime_Label;

	private UIHuntingData huntingData;

	public void Setup(UIHuntingData huntingData)
	{
		this.huntingData = huntingData;
		// With null data the earlier art and title stay as they were, and Update stops refreshing
		// the time.
		if (huntingData == null)
			return;

		TextureRawBundle bundle = DLC.Loader.GetTextureRawBundle(huntingData.bannerSpriteName);
		if (bundle != null && banner_RawImage != null)
			banner_RawImage.texture = bundle.GetTexture();
		if (title_Label != null)
			title_Label.text = huntingData.title;
		RefreshRemainTime();
	}

	void Update()
	{
		if (huntingData != null)
			RefreshRemainTime();
	}

	void RefreshRemainTime()
	{
		if (remainTime_Label == null)
			return;
		// An endDate of DateTime.MaxValue means the hunt has no end, so the label is left blank.
		if (huntingData.endDate == DateTime.MaxValue)
		{
			remainTime_Label.text = string.Empty;
			return;
		}
		TimeSpan left = huntingData.endDate - TimerController.getInstance().getCurrentTime();
		// One day or more left uses DDHHMM, for example 2 days 3 hours. Less than a day switches
		// to HHMMSS so the seconds can be seen.
		remainTime_Label.text = TimerController.FormatTime(left, left.TotalDays >= 1 ? TimerController.TimeStringType.DDHHMM : TimerController.TimeStringType.HHMMSS);
	}
}
