// Stand-in for UnityEngine.ThreadPriority (priority of background loading work).
namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}
}
