using UnityEngine;

/// <summary>
/// Base of the content blocks of the stage info popups (in the world map and in battle): each
/// block is a prefab instantiated into the popup's content container and set up with the stage.
/// </summary>
public class UIStageInfoPopup_Base : iMono
{
	public UIStageData stageData { get; protected set; }

	/// <summary>
	/// Keeps the stage this block shows; blocks that draw more override it and call the base.
	/// </summary>
	public virtual void Setup(UIStageData stageData)
	{
		this.stageData = stageData;
	}
}
