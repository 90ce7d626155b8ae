/// <summary>The easing curves a Tween can run along.</summary>
public enum EaseType
{
	linear,
	easeInCubic,
	easeOutCubic,
	easeInOutCubic,
	easeOutBack,
}
