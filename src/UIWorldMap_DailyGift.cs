using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily gift display: while the next gift time is ahead it counts down to it; once the time
/// has come it shows the gift as ready to collect.
/// </summary>
public class UIWorldMap_DailyGift : iMono
{
	public GameObject timer_GO;
	public Text timer_Label;
	public GameObject ready_GO;

	private TimerComponent timer;

	public DateTime giftTime { get; private set; }

	public void Setup(DateTime giftTime)
	{
		this.giftTime = giftTime;

		if (timer == null)
		{
			timer = gameObject.GetComponent<TimerComponent>();
			if (timer == null)
				timer = gameObject.AddComponent<TimerComponent>();
		}

		if (giftTime.IsPast())
		{
			timer.enable = false;
			ShowReady();
		}
		else
		{
			timer_GO.SetActive(true);
			ready_GO.SetActive(false);
			timer.addTimer(text => timer_Label.text = text, giftTime, TimerController.TimeStringType.HHMMSS, ShowReady);
		}
	}

	private void ShowReady()
	{
		timer_GO.SetActive(false);
		ready_GO.SetActive(true);
	}
}
