// Stand-in for Ultimate Mobile's local notification record: one notification scheduled through
// UM_NotificationController.
using System;

/// <summary>
/// A scheduled local notification.
/// </summary>
public class UM_LocalNotification
{
	public readonly int Id;
	public readonly string Title;
	public readonly string Message;
	public readonly DateTime FireDate;

	public UM_LocalNotification(int id, string title, string message, DateTime fireDate)
	{
		Id = id;
		Title = title;
		Message = message;
		FireDate = fireDate;
	}
}
