/// <summary>
/// What the loading scene does: the scene to load next, whether to download the DLC that scene
/// needs first, and the parameter to hand to it.
/// </summary>
public class SwitchSceneParam
{
	public string nextScene = string.Empty;
	public bool handleDLC;
	public object paramsToNextScene;
	// Read by the loading scene next to nextScene (it sets no behaviour there).
	public bool b;
}
