/// <summary>
/// One page of a SnapView. Subclasses hold what their page object shows.
/// </summary>
public class SnapViewData
{
	/// <summary>
	/// Position of this page in the view it was last set up in.
	/// </summary>
	public int snapViewIndex;
}
