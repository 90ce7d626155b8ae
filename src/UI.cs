/// <summary>
/// Base of the scene-wide panels that UIController shows and hides (loading indicator, account
/// creation, download popup): Show, Hide and the back action, which the panels override.
/// </summary>
public class UI : iMono
{
	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	/// <summary>Shows the panel.</summary>
	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	/// <summary>Hides the panel.</summary>
	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>The back key while the panel is up: hides it.</summary>
	public virtual void onClickBack()
	{
		Hide();
	}
}
