using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The HP bar over a unit: the fill follows HP (sliding down over a short time unless told not
/// to), the number shows the HP left, a bug bar marks the HP cap of a bugged hero and a row of
/// icons shows the unit's statuses.
/// </summary>
public class HpBar : MonoBehaviour
{
	/// <summary>Fill of the bar, scaled on x from 0 to 1.</summary>
	public Transform hpFill;
	/// <summary>Bar marking the HP cap set by a Bug status.</summary>
	public Transform bugBar;
	/// <summary>The HP left, as a number.</summary>
	public Text remainText;
	/// <summary>Icons of the unit's statuses, in list order.</summary>
	public List<SpriteRenderer> statusIcons = new List<SpriteRenderer>();

	public const float ANIM_TIME = 0.3f;

	protected float shownRatio = 1f;
	protected List<CoinsStatus.status> shownStatus = new List<CoinsStatus.status>();

	public List<CoinsStatus.status> currentStatus
	{
		get { return shownStatus; }
	}

	public float currentRatio
	{
		get { return shownRatio; }
	}

	// The bug cap shows only while a Bug status holds it (ShowBugHpBar).
	void Awake()
	{
		HideBugHpBar();
	}

	public void UpdateHpBar(BattleObject unit, bool noAnim = false)
	{
		if (unit == null)
			return;
		float max = (float)unit.maxHP;
		float ratio = max > 0 ? Mathf.Clamp01((float)unit.hP / max) : 0f;
		if (remainText != null)
			remainText.text = ((int)(float)unit.hP).ToString();
		if (noAnim || !gameObject.activeInHierarchy)
		{
			StopAllCoroutines();
			setFill(ratio);
		}
		else
		{
			StopAllCoroutines();
			StartCoroutine(slide(shownRatio, ratio));
		}
	}

	public void UpdateHpBarWithoutAnim(BattleObject unit)
	{
		UpdateHpBar(unit, true);
	}

	IEnumerator slide(float from, float to)
	{
		float time = 0f;
		while (time < ANIM_TIME)
		{
			time += Time.deltaTime;
			setFill(Mathf.Lerp(from, to, Mathf.Clamp01(time / ANIM_TIME)));
			yield return null;
		}
		setFill(to);
	}

	protected void setFill(float ratio)
	{
		shownRatio = ratio;
		if (hpFill != null)
		{
			Vector3 s = hpFill.localScale;
			hpFill.localScale = new Vector3(ratio, s.y == 0 ? 1f : s.y, s.z == 0 ? 1f : s.z);
		}
	}

	/// <summary>
	/// Shows the bug cap at the unit's capped HP.
	/// </summary>
	public void ShowBugHpBar(Coins coin)
	{
		if (bugBar == null || coin == null)
			return;
		bugBar.gameObject.SetActive(true);
		float max = (float)coin.maxHP;
		float ratio = max > 0 ? Mathf.Clamp01((float)coin.mFPBug / max) : 0f;
		Vector3 s = bugBar.localScale;
		bugBar.localScale = new Vector3(ratio, s.y == 0 ? 1f : s.y, s.z == 0 ? 1f : s.z);
	}

	public void HideBugHpBar()
	{
		if (bugBar != null)
			bugBar.gameObject.SetActive(false);
	}

	/// <summary>
	/// One icon per status (as many as there are icon places), the rest of the places hidden.
	/// </summary>
	public void UpdateCoinStatus(List<CoinsStatus> statusList)
	{
		shownStatus.Clear();
		if (statusList != null)
		{
			foreach (CoinsStatus s in statusList)
			{
				if (s != null && !shownStatus.Contains(s.theStatus))
					shownStatus.Add(s.theStatus);
			}
		}
		for (int i = 0; i < statusIcons.Count; i++)
		{
			if (statusIcons[i] == null)
				continue;
			if (i < shownStatus.Count)
			{
				statusIcons[i].gameObject.SetActive(true);
				statusIcons[i].sprite = Common.LoadSprite("CoinsStatus/status_" + (int)shownStatus[i]);
			}
			else
			{
				statusIcons[i].gameObject.SetActive(false);
			}
		}
	}
}
