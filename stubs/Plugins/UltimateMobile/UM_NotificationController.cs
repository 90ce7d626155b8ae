// Stand-in for Ultimate Mobile's UM_NotificationController: local notifications are kept in a
// list with their fire time (a due one is taken off the list and written to the log, as the
// device would show it); push registration answers "not registered", as there is no push service.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
	// Ids continue across runs (the game keeps them in PlayerPrefs to cancel them later).
	private const string NEXT_ID_KEY = "UM_NotificationController.NextId";

	private readonly List<UM_LocalNotification> _localNotifications = new List<UM_LocalNotification>();

	public event Action<UM_PushRegistrationResult> OnPushIdLoaded = delegate { };

	/// <summary>
	/// The local notifications scheduled and not yet due, in scheduling order.
	/// </summary>
	public IList<UM_LocalNotification> LocalNotifications
	{
		get { return _localNotifications.AsReadOnly(); }
	}

	public void RetrieveDevicePushId()
	{
		OnPushIdLoaded(new UM_PushRegistrationResult(string.Empty, false));
	}

	/// <summary>
	/// Schedules a notification to fire after the given seconds and returns its id (never 0).
	/// </summary>
	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		int id = PlayerPrefs.GetInt(NEXT_ID_KEY, 1);
		if (id <= 0)
			id = 1;
		PlayerPrefs.SetInt(NEXT_ID_KEY, id + 1);
		PlayerPrefs.Save();

		_localNotifications.Add(new UM_LocalNotification(id, title, message, DateTime.Now.AddSeconds(seconds)));
		return id;
	}

	public void CancelLocalNotification(int id)
	{
		_localNotifications.RemoveAll(n => n.Id == id);
	}

	public void CancelAllLocalNotifications()
	{
		_localNotifications.Clear();
	}

	private void Update()
	{
		DateTime now = DateTime.Now;
		for (int i = 0; i < _localNotifications.Count; i++)
		{
			UM_LocalNotification notification = _localNotifications[i];
			if (notification.FireDate <= now)
			{
				_localNotifications.RemoveAt(i);
				i--;
				Debug.Log("Local notification " + notification.Id + ": " + notification.Title + " - " + notification.Message);
			}
		}
	}
}
