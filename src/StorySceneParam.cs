/// <summary>What the story scene plays (a script by name or id) and the scene that follows it.</summary>
public class StorySceneParam
{
	public string scriptName = string.Empty;
	public int scriptId;
	// Whether the next script of the chapter starts by itself when this one ends.
	public bool autoNextScript;
	public string nextScene = string.Empty;
}
