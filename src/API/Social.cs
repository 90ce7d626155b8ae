using System;

namespace API
{
	/// <summary>
	/// Friend requests.
	/// </summary>
	public static class Social
	{
		/// <summary>
		/// Sends a friend request to the player; onSuccess after the server took it.
		/// </summary>
		public class FriendRequestSend : Request
		{
			private Action onSuccess;

			public FriendRequestSend(FriendData friendData, Action onSuccess)
			{
				this.onSuccess = onSuccess;
				Send(ServerEvent.FRIEND_REQUEST, () => ServerConnection.GetInstance().RequestFriendRequest(friendData.userID));
			}

			protected override void OnSuccess(ServerEvent e)
			{
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
		}

		/// <summary>
		/// Syncs the friend list, at most once per SYNC_INTERVAL seconds: a call within that time
		/// after the last sync calls onSuccess at once with the list already held.
		/// CleanLastCallTime makes the next call sync again (e.g. after a battle changed friends'
		/// states).
		/// </summary>
		public class FriendSync : Request
		{
			public const float SYNC_INTERVAL = 60f;

			private static float lastCallTime = -1f;

			private Action onSuccess;

			public FriendSync(Action onSuccess)
			{
				this.onSuccess = onSuccess;
				if (lastCallTime >= 0f && UnityEngine.Time.realtimeSinceStartup - lastCallTime < SYNC_INTERVAL)
				{
					if (onSuccess != null)
					{
						onSuccess();
					}
					return;
				}
				Send(ServerEvent.FRIEND_LIST_SYNC, () => ServerConnection.GetInstance().SyncFriendList());
			}

			protected override void OnSuccess(ServerEvent e)
			{
				lastCallTime = UnityEngine.Time.realtimeSinceStartup;
				if (onSuccess != null)
				{
					onSuccess();
				}
			}

			public static void CleanLastCallTime()
			{
				lastCallTime = -1f;
			}
		}

		/// <summary>
		/// As FriendSync, for the extended friend list ("friendMore": friends and other players
		/// to pick as partner).
		/// </summary>
		public class FriendSyncAll : Request
		{
			public const float SYNC_INTERVAL = 60f;

			private static float lastCallTime = -1f;

			private Action onSuccess;

			public FriendSyncAll(Action onSuccess)
			{
				this.onSuccess = onSuccess;
				if (lastCallTime >= 0f && UnityEngine.Time.realtimeSinceStartup - lastCallTime < SYNC_INTERVAL)
				{
					if (onSuccess != null)
					{
						onSuccess();
					}
					return;
				}
				Send(ServerEvent.FRIEND_LIST_SYNC, () => ServerConnection.GetInstance().SyncAllFriendList());
			}

			protected override void OnSuccess(ServerEvent e)
			{
				lastCallTime = UnityEngine.Time.realtimeSinceStartup;
				if (onSuccess != null)
				{
					onSuccess();
				}
			}

			public static void CleanLastCallTime()
			{
				lastCallTime = -1f;
			}
		}
	}
}
