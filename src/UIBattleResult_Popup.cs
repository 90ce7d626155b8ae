using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the battle result popups (loot, ranking, team exp, hunting). Show sets up every result
/// panel the popup holds, pops the popup in and plays the panels one after another. The first
/// SkipPlease jumps every panel to its end state; once all is shown, SkipPlease closes the popup
/// and the flow goes on through onComplete.
/// </summary>
public class UIBattleResult_Popup : iMono
{
	public RectTransform mainContent_RT;
	/// <summary>
	/// The "tap to continue" hint, shown once everything has played.
	/// </summary>
	public GameObject next_GO;
	/// <summary>
	/// The popup's full-size tap area: skips the animation, then goes on.
	/// </summary>
	public Button skip_Button;

	protected UIBattleResult_Data resultData;
	protected List<UIBattleResult_Component> components = new List<UIBattleResult_Component>();

	private Action onComplete;
	private Coroutine playRoutine;

	public bool isPlaying { get; private set; }
	public bool isClosing { get; private set; }

	public void Show(UIBattleResult_Data resultData, Action onComplete)
	{
		this.resultData = resultData;
		this.onComplete = onComplete;

		components.Clear();
		components.AddRange(GetComponentsInChildren<UIBattleResult_Component>(true));
		foreach (UIBattleResult_Component component in components)
		{
			component.Setup(resultData);
		}
		OnSetup();

		next_GO.SetActive(false);
		skip_Button.onClick.RemoveListener(SkipPlease);
		skip_Button.onClick.AddListener(SkipPlease);
		isPlaying = true;
		playRoutine = StartCoroutine(PlayAll());
	}

	/// <summary>
	/// Popup-specific setup after the panels were set up.
	/// </summary>
	protected virtual void OnSetup()
	{
	}

	/// <summary>
	/// Popup-specific animation after the panels have played.
	/// </summary>
	protected virtual IEnumerator PlayExtra()
	{
		yield break;
	}

	/// <summary>
	/// Puts the popup-specific parts in their end state.
	/// </summary>
	protected virtual void ForceDoneExtra()
	{
	}

	private IEnumerator PlayAll()
	{
		// Pop-in: fades in while the content shrinks from 1.5 to its size with a small bounce.
		const float popInTime = 0.26f;
		for (float t = 0; t < popInTime; t += Time.deltaTime)
		{
			float offset = t / popInTime;
			alpha = offset;
			float scale = Easing.easeOutBack(1.5f, 1f, offset);
			mainContent_RT.localScale = new Vector3(scale, scale, scale);
			yield return null;
		}
		alpha = 1f;
		mainContent_RT.localScale = Vector3.one;

		foreach (UIBattleResult_Component component in components)
		{
			yield return component.Play();
			// Panels that animate on their own report through GetCanSkip until they are done.
			while (component.GetCanSkip())
			{
				yield return null;
			}
		}
		yield return PlayExtra();

		playRoutine = null;
		OnPlayDone();
	}

	private void OnPlayDone()
	{
		isPlaying = false;
		alpha = 1f;
		mainContent_RT.localScale = Vector3.one;
		next_GO.SetActive(true);
	}

	public void SkipPlease()
	{
		if (isClosing)
			return;

		if (isPlaying)
		{
			if (playRoutine != null)
			{
				StopCoroutine(playRoutine);
				playRoutine = null;
			}
			foreach (UIBattleResult_Component component in components)
			{
				component.ForceDone();
			}
			ForceDoneExtra();
			OnPlayDone();
		}
		else
		{
			Close();
		}
	}

	private void Close()
	{
		isClosing = true;
		next_GO.SetActive(false);
		StartCoroutine(CloseRoutine());
	}

	private IEnumerator CloseRoutine()
	{
		const float closeTime = 0.2f;
		for (float t = 0; t < closeTime; t += Time.deltaTime)
		{
			float offset = t / closeTime;
			alpha = 1f - offset;
			float scale = Easing.easeInCubic(1f, 0f, offset);
			mainContent_RT.localScale = new Vector3(scale, scale, scale);
			yield return null;
		}
		alpha = 0f;
		Destroy(gameObject);

		if (onComplete != null)
			onComplete();
	}
}
