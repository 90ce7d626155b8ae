using System;
using UnityEngine;

/// <summary>
/// Base of the main scene's pages (the *_MainUICanvas classes). MainUIController.PageShow creates
/// the page, hands it its parameters and calls Setup; the page builds its content and calls
/// base.Setup when ready, which sets up the title bar (SetupTitleBar) and shows the page
/// (OnBeforeShow, fade in, OnAfterShow). Leaving asks ShouldDismiss, then OnBeforeDismiss, the
/// page is destroyed, and OnAfterDismiss.
/// </summary>
public class MainUICanvas : iMono
{
	public MainUIController.MainUIPage pageId { get; private set; }
	object[] parameters = new object[0];

	/// <summary>The title bar showing this page's setting; null when the page has none.</summary>
	public MainUITitleBar titleBar { get; set; }

	/// <summary>True once the page has been shown (base.Setup may run more than once).</summary>
	public bool isShown { get; set; }

	/// <summary>Called by MainUIController before Setup.</summary>
	public void Init(MainUIController.MainUIPage pageId, object[] parameters)
	{
		this.pageId = pageId;
		this.parameters = parameters ?? new object[0];
	}

	/// <summary>
	/// The page parameter at index as T; default(T) when there is none or it is of another type.
	/// </summary>
	public T GetParameter<T>(int index = 0)
	{
		if (parameters == null || index < 0 || index >= parameters.Length)
			return default(T);
		object value = parameters[index];
		if (value is T)
			return (T)value;
		if (value != null && typeof(T).IsEnum && value is int)
			return (T)Enum.ToObject(typeof(T), value);
		if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)) && !typeof(T).IsEnum)
		{
			try
			{
				return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
			}
		}
		return default(T);
	}

	/// <summary>
	/// The page's scroll position, kept across visits of this page for the session.
	/// </summary>
	public float storedScrollPosition
	{
		get
		{
			float position;
			if (Game.runtimeData != null && Game.runtimeData.storedMainUICanvasScrollPosition.TryGetValue(pageId, out position))
				return position;
			return 1f;
		}
		set
		{
			if (Game.runtimeData != null)
				Game.runtimeData.storedMainUICanvasScrollPosition[pageId] = value;
		}
	}

	#region Overridables
	/// <summary>The page's title bar; null for a page without one.</summary>
	public virtual MainUITitleBar.Setting SetupTitleBar()
	{
		return null;
	}

	/// <summary>Builds the page. Pages call base.Setup once their content is ready.</summary>
	public virtual void Setup()
	{
		Game.mainUIController.OnCanvasReady(this);
	}

	public virtual void OnBeforeShow()
	{
	}

	public virtual void OnAfterShow()
	{
	}

	/// <summary>Whether the page may be left for nextCanvasId now (false: the page will change later itself).</summary>
	public virtual bool ShouldDismiss(MainUIController.MainUIPage nextCanvasId, params object[] parameters)
	{
		return true;
	}

	public virtual void OnBeforeDismiss()
	{
	}

	public virtual void OnAfterDismiss()
	{
	}

	/// <summary>Back from the title bar or the device: the previous page.</summary>
	public virtual void OnClickBack()
	{
		Game.mainUIController.PageBack();
	}

	/// <summary>The classroom lesson group about this page (0: none).</summary>
	public virtual int GetLivClassroomGroupID()
	{
		return 0;
	}
	#endregion

	#region Helpers
	/// <summary>Instantiates prefab in the popup layer over the page and returns its T.</summary>
	public T Instantiate<T>(GameObject prefab) where T : Component
	{
		return InstantiateAtStaging<T>(prefab);
	}

	/// <summary>Opens the sorting popup of a list.</summary>
	public void ShowSortingPopUp(MainUISortingPopup.Setting setting)
	{
		MainUIConfig.GetInstance().GetSortingPopup().SetupAndShow(setting);
	}

	/// <summary>Queues the texture bundle name for the next DownloadAssets.</summary>
	public void AddDownloadTextureRawBundle(string name)
	{
		if (!string.IsNullOrEmpty(name))
			DLC.Controller.AddAsset(new DLC.TextureRawBundleAsset(name));
	}

	/// <summary>Downloads what was queued, then runs onDone.</summary>
	public void DownloadAssets(Action onDone)
	{
		DLC.Controller.StartDownload(assets =>
		{
			if (onDone != null)
				onDone();
		}, DLC.DownloadType.SHORT_DOWNLOAD);
	}
	#endregion
}
