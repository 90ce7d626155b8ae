/// <summary>The names of the game's scenes.</summary>
public static class ScreenId
{
	/// <summary>
	/// Each value is a scene name, so it must match the scene's name exactly. Being const, the text
	/// is copied into calling code at compile time, so a change needs those callers rebuilt.
	/// </summary>
	public const string COVER_PAGE = "CoverPage";
	public const string REGISTER_SCREEN = "Register";
	public const string MAIN_SCREEN = "Main";
	public const string LOADING_SCREEN = "Loading";
	public const string BATTLE_SCREEN = "Battle";
	public const string HUNTER = "Hunter";
	public const string STORY_SCENE = "Story";
	public const string MINI_GAME = "MiniGame";
	public const string PRACTICE_MODE = "PracticeMode";
	public const string NEWTUTORIAL = "NewTutorial";
	public const string TUTORIAL = "Tutorial";
	public const string TUTORIAL1 = "Tutorial1";
	public const string TUTORIAL2 = "Tutorial2";
	public const string TUTORIAL3 = "Tutorial3";
	public const string TUTORIAL4 = "Tutorial4";
	public const string TUTORIAL5 = "Tutorial5";
}
