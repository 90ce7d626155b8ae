using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Graphic that draws nothing: it only gives its RectTransform an area that takes pointer
/// raycasts (an invisible click area).
/// </summary>
public class NonDrawingGraphic : Graphic
{
	public override void SetMaterialDirty() { return; }
	public override void SetVerticesDirty() { return; }
}
