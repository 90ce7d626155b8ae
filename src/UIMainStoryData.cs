/// <summary>
/// One entry of the main story: a normal chapter and its hard-mode twin (null when the hard chapter
/// is not available).
/// </summary>
public class UIMainStoryData
{
	public UIChapterData normalChapter { get; private set; }
	public UIChapterData hardChapter { get; private set; }

	public UIMainStoryData(UIChapterData normalChapter, UIChapterData hardChapter)
	{
		this.normalChapter = normalChapter;
		this.hardChapter = hardChapter;
	}
}
