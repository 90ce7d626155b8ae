/// <summary>Which scene a scene controller (UIController) runs.</summary>
public enum SceneID
{
	NONE = 0,
	COVER,
	REGISTER,
	LOADING,
	MAIN,
	STORY,
	BATTLE,
	HUNTER
}
